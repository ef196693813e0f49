using 
	EvdeFen.Sql;

namespace MongoDbProvider {

	/// <summary>
	/// Wraps the next data-access layer J. Queries and catalog calls throw "Feature is not
	/// supported." when J is null, while transaction, setting and connection calls quietly do
	/// nothing.
	/// </summary>
	internal sealed class DataAccessWrapper : OAuthManager,
			EvdeFen.Sql.IDataAccess {

		public bool GetAutoCommit() {
			bool result;
			bool missing = J == null;
			if(!missing) {
				result = J.GetAutoCommit();
			} else {
				throw new ResolverException("", MessageFormatter.v("Feature is not supported.",new object[0]));
			}
			return result;
		}
		public void SetAutoCommit(bool value) {
			bool missing = J == null;
			if(!missing) {
				J.SetAutoCommit(value);
			}
		}
		public void BeginTransaction() {
			bool missing = J == null;
			if(!missing) {
				J.BeginTransaction();
			}
		}
		public void CommitTransaction() {
			bool missing = J == null;
			if(!missing) {
				J.CommitTransaction();
			}
		}
		public void RollbackTransaction() {
			bool missing = J == null;
			if(!missing) {
				J.RollbackTransaction();
			}
		}
		public EvdeFen.Sql.IDataAccess GetNext() {
			EvdeFen.Sql.IDataAccess next = J;
			return next;
		}
		public int GetIsolationLevel() {
			bool missing = J == null;
			if(!missing) {
				return J.GetIsolationLevel();
			}
			throw new ResolverException("", MessageFormatter.v("Feature is not supported.",new object[0]));
		}
		public void SetIsolationLevel(int level) {
			bool missing = J == null;
			if(!missing) {
				J.SetIsolationLevel(level);
			}
		}
		public void CancelQuery(EvdeFen.Sql.IDataStatement statement) {
			bool missing = J == null;
			if(!missing) {
				J.CancelQuery(statement);
			}
		}
		/// <summary>
		/// Intentionally does nothing; the wrapper keeps no state of its own to reset.
		/// </summary>
		public void Reset() {
		}
		public EvdeFen.Sql.CatalogInfo[] GetCatalogs() {
			EvdeFen.Sql.CatalogInfo[] result;
			bool missing = J == null;
			if(!missing) {
				result = J.GetCatalogs();
			} else {
				throw new ResolverException("", MessageFormatter.v("Feature is not supported.",new object[0]));
			}
			return result;
		}
		public EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog) {
			EvdeFen.Sql.SchemaInfo[] result;
			bool missing = J == null;
			if(!missing) {
				result = J.GetSchemas(catalog);
			} else {
				throw new ResolverException("", MessageFormatter.v("Feature is not supported.",new object[0]));
			}
			return result;
		}
		public EvdeFen.Sql.TableInfo[] GetTables(string catalog,string schema,string table,string[] types) {
			EvdeFen.Sql.TableInfo[] result;
			bool missing = J == null;
			if(!missing) {
				result = J.GetTables(catalog,schema,table,types);
			} else {
				throw new ResolverException("", MessageFormatter.v("Feature is not supported.",new object[0]));
			}
			return result;
		}
		public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog,string schema,string table) {
			EvdeFen.Sql.ColumnInfo[] result;
			bool missing = J == null;
			if(!missing) {
				result = J.GetColumns(catalog,schema,table);
			} else {
				throw new ResolverException("", MessageFormatter.v("Feature is not supported.",new object[0]));
			}
			return result;
		}
		public EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog,string schema,string table,int kind) {
			EvdeFen.Sql.ForeignKeyInfo[] result;
			bool missing = J == null;
			if(!missing) {
				result = J.GetForeignKeys(catalog,schema,table,kind);
			} else {
				throw new ResolverException("", MessageFormatter.v("Feature is not supported.",new object[0]));
			}
			return result;
		}
		public EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog,string schema,string table) {
			EvdeFen.Sql.IndexInfo[] result;
			bool missing = J == null;
			if(!missing) {
				result = J.GetIndexes(catalog,schema,table);
			} else {
				throw new ResolverException("", MessageFormatter.v("Feature is not supported.",new object[0]));
			}
			return result;
		}
		public EvdeFen.Sql.SpInfo[] GetProcedures(string catalog,string schema,string procedure) {
			EvdeFen.Sql.SpInfo[] result;
			bool missing = J == null;
			if(!missing) {
				result = J.GetProcedures(catalog,schema,procedure);
			} else {
				throw new ResolverException("", MessageFormatter.v("Feature is not supported.",new object[0]));
			}
			return result;
		}
		public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog,string schema,string procedure) {
			EvdeFen.Sql.SpParameterInfo[] result;
			bool missing = J == null;
			if(!missing) {
				result = J.GetProcedureParameters(catalog,schema,procedure);
			} else {
				throw new ResolverException("", MessageFormatter.v("Feature is not supported.",new object[0]));
			}
			return result;
		}
		public EvdeFen.Sql.IDataStatement CreateStatement(EvdeFen.Sql.SQLQuery query) {
			EvdeFen.Sql.IDataStatement result;
			bool missing = J == null;
			if(!missing) {
				result = J.CreateStatement(query);
			} else {
				throw new ResolverException("", MessageFormatter.v("Feature is not supported.",new object[0]));
			}
			return result;
		}
		public EvdeFen.Sql.PreparedResult PrepareQuery(EvdeFen.Sql.IDataStatement statement) {
			EvdeFen.Sql.PreparedResult result;
			bool missing = J == null;
			if(!missing) {
				result = J.PrepareQuery(statement);
			} else {
				throw new ResolverException("", MessageFormatter.v("Feature is not supported.",new object[0]));
			}
			return result;
		}
		public EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement statement,EvdeFen.Sql.QueryParameterCollection parameters,int options) {
			EvdeFen.Sql.IResultSet result;
			bool missing = J == null;
			if(!missing) {
				result = J.ExecuteQuery(statement,parameters,options);
			} else {
				throw new ResolverException("", MessageFormatter.v("Feature is not supported.",new object[0]));
			}
			return result;
		}
		public void TestConnection() {
			// The retry below authenticates again with the expiry setting just written.
			AuthenticateWithMode(CommandBehavior2.Test);
			bool missing;
			try {
				missing = J == null;
				if(!missing) {
					J.TestConnection();
				}
			} catch(ResolverException ex) {
				// Retries only when the failure is an AuthenticationException and the initiate
				// mode is nonzero; any other failure, or mode zero, is rethrown unchanged.
				missing = !StringUtil.vt(ex,typeof(AuthenticationException)) || GetInitiateMode() == 0;
				if(!missing) {
					// Setting the expiry to "1" makes the stored token count as expired so the
					// second attempt signs in again; a failure of that attempt goes to the caller.
					Connection.q("oauthexpiresin",(object) "1");
					AuthenticateWithMode(CommandBehavior2.Test);
					if(J != null) {
						J.TestConnection();
					}
				}else{
					throw;
				}
			}
		}
		/// <summary>
		/// Authenticates before the inner layer connects, so the inner layer never connects without
		/// a sign-in attempt.
		/// </summary>
		public void Connect() {
			Authenticate();
			bool missing = J == null;
			if(!missing) {
				J.Connect();
			}
		}
		public void Disconnect() {
			bool missing = J == null;
			if(!missing) {
				J.Disconnect();
			}
		}
	}

	internal class ColumnNameComparer : ArrayBackedCollection<ResultRow> {

		/// <summary>
		/// Orders rows by the "ColumnName" value only. A null row on either side compares equal,
		/// and a lookup failure leaves the comparison found so far, which is 0 if the first column
		/// fails.
		/// </summary>
		public override int WX(ResultRow first,ResultRow second) {
			string[] columns;
			int comparison,index;
			string left,right;
			int result;
			bool flag = first == null || second == null;
			if(!flag) {
				string[] names = new string[1];
				names[0] = "ColumnName";
				columns = names;
				comparison = 0;
				try {
					index = 0;
					while(index < columns.Length) {
						left = first.lC(columns[index]);
						right = second.lC(columns[index]);
						// A null column value on the left throws NullReferenceException here; the
						// catch below only handles ResolverException.
						comparison = left.CompareTo(right);
						flag = comparison == 0;
						if(!flag) {
							break;
						}
						index++;
					}
				} catch(ResolverException) {
				}
				result = comparison;
			} else {
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// A row without a "ColumnName" value is keyed as the empty string, so all such rows share
		/// one key.
		/// </summary>
		protected internal override string hs(ResultRow row) {
			string name;
			try {
				name = row.lC("ColumnName");
			} catch(ResolverException) {
				name = "";
			}
			return name;
		}
	}

	internal abstract class SqlExceptionBase : ResolverException {

		public int GetErrorCode() {
			int code = C;
			return code;
		}
	}

	internal sealed class ModeFlags : ModeBase {

		internal static int First;
		internal static int Second;
		internal static int Third;
		static ModeFlags() {
			First = 0;
			Second = 1;
			Third = 2;
		}
	}

	internal sealed class GzipTrailer : ChecksumBase {

		// The size of the gzip trailer.
		//
		internal static long trailerSize;

		// Verifies the CRC-32 checksum stored in the gzip trailer.
		//
		protected internal override void VerifyChecksum() {
			// Read the gzip trailer.
			//
			byte[] trailer = J(trailerSize);

			// Obtain the CRC-32 checksum from the trailer. Use the low order 32 bits.
			//
			long checksum = v(trailer,0,4) & (0xffffffffL);
			// The stored value is masked to its low 32 bits before comparing, so sign extension
			// from the read cannot cause a false mismatch.
			bool matches = checksum == K.Qs();
			if(!matches) {
				throw new ExceptionFormatter(127,"The CRC-32 checksum is incorrect.");
			}
		}

		// Finishes the stream.
		//
		public override void Finish() {
			// e guards against a second Finish; checks and the downstream finish run only once.
			bool pending = !e;
			if(pending) {

				// Verify the CRC checksum, if one was reported.
				//
				bool skip = cwy == 0;
				// A reported checksum of zero, or no checksum engine K, means no check is made.
				if(!skip) {
					skip = K == null;
					if(!skip) {
						skip = (uint) cwy == K.Qs();
						if(!skip) {
							throw new ExceptionFormatter(127,"The CRC checksum is incorrect.");
						}
					}
				}

				// Pass the finish signal downstream.
				//
				skip = !c;
				// The downstream stream is finished only when c is set.
				if(!skip) {
					cwz.Finish();
				}
				e = true;
			}
		}
		static GzipTrailer() {
			trailerSize = 8;
		}
	}

	internal sealed class ForwardingWriter : ForwardingBase,
			IBitWriter {

		public void SetCompressed(bool value) {
			e.SetCompressed(value);
		}

		public void SetEncrypted(bool value) {
			e.SetEncrypted(value);
		}

		/// <summary>
		/// Finishes the base first and then the inner writer, so anything the base still holds
		/// reaches e before e closes.
		/// </summary>
		public override void Finish() {
			base.Finish();
			e.Finish();
		}

		// Writes out any pending value before passing the header down.
		//
		public void ResetPosition(RecordHeader header) {
			// A nonzero pending value B is written and cleared before the header is passed on, so
			// it lands before the new record; zero means nothing is pending.
			bool isEmpty = this.B == 0L;
			if(!isEmpty) {
				ResourceTracker.p(this.B);
				S.w(this.B);
				e.WriteLong(this.B);
				e.T();
				this.B = 0L;
			}
			e.ResetPosition(header);
		}

		public void WriteBytes(byte[] buffer,int offset,int count) {
			e.WriteBytes(buffer,offset,count);
		}

		public void WriteInt(int value) {
			e.WriteInt(value);
		}

		public void WriteByte(int value) {
			e.WriteByte(value);
		}

		public void WriteNewLine() {
			e.WriteNewLine();
		}

		public void Flush() {
			e.Flush();
		}

		public void WriteString(string value) {
			e.WriteString(value);
		}

		public void WriteLong(long value) {
			e.WriteLong(value);
		}
	}

	internal sealed class CursorPageResultSet2 : ResponseReaderBase,
			IRecordCursor {

		// Moves to the next row of the current page.
		//
		public bool Advance() {
			PageCursor cursor;
			bool hasRow;
			// h is the index of the current row, and -1 means before the first row. A row is
			// available while h + 1 is below the page row count.
			bool flag = h + 1 < o.P.IP();
			if(!flag) {
				// The page is released as soon as it is used up, before the watcher is told.
				o.P.IU();
				// A server cursor id of zero means no further page exists, so the watcher is not
				// called.
				flag = o.k == 0L;
				if(!flag) {
					flag = null != this.n;
					if(!flag) {
						throw new ResolverException("CursorPageResultSet","NextPageWatcher is not specified.");
					}
					// The closed cursor description sent to the watcher carries the cursor id and
					// E with position 0.
					cursor = new PageCursor(o.k,0,o.E);
					cursor.SetClosed(true);
					try {
						this.n.OnPageEnd(new PageInfo(cursor.ToString()));
					} catch(System.Exception ex) {
						// Any watcher failure is rethrown as a ResolverException, so callers only
						// ever handle that one type.
						throw new ResolverException("CursorPageResultSet",StringUtil.Pd(ex));
					}
				}
				// Resets to before the first row, so a later page starts at index 0.
				h = -1;
				hasRow = false;
			}else{
				h++;
				hasRow = true;
			}
			return hasRow;
		}

		// Retrieves column value from current row of this result set.
		//
		public object GetFieldValue(int index) {
			// Valid only after Advance returned true; with h at -1 the row lookup gets an
			// out-of-range index.
			object value = o.P.ey(h)[index];
			return value;
		}

		// Returns the count of rows in the current result page.
		//
		public int GetRowCount() {
			int count = o.P.IP();
			return count;
		}

		// Closes current result set and frees associated resources.
		//
		public void ReleaseAll() {
			// o is nulled after release, so a second call does nothing; other members read o
			// without a null check and fail after this.
			bool closed = o == null;
			if(!closed) {
				o.P.IU();
				o = null;
			}
		}

		/// <summary>
		/// This cursor only goes forward, row by row, so chunk moves and rewinding always report
		/// false.
		/// </summary>
		public bool NextChunk() {
			bool result = false;
			return result;
		}

		public bool SeekWithinChunk(int position) {
			bool result = false;
			return result;
		}

		public bool RewindToFirst() {
			bool result = false;
			return result;
		}

		// Sets the next pagination page watcher.
		//
		public void SetNextPageWatcher(INextPageWatcher watcher) {
			this.n = watcher;
		}
	}

	internal sealed class AuthSessionFactory : SettingsFactoryBase<ComparerCache,ScanState,CursorInfo> {

		protected internal override ComparerCache CreateClientSettings() {
			ComparerCache settings = new ComparerCache();
			return settings;
		}

		protected internal override ScanState CreateUserSettings() {
			ScanState settings = new ScanState();
			return settings;
		}

		protected internal override CursorInfo CreateServiceSettings() {
			CursorInfo settings = new CursorInfo();
			return settings;
		}

		protected internal override CertificateList GetDefaultStore() {
			CertificateList store = R;
			return store;
		}

		protected internal override CertificateList GetPrimaryStore() {
			CertificateList store = this.n;
			return store;
		}

		protected internal override CertificateList GetSecondaryStore() {
			CertificateList store = f;
			return store;
		}

		// Handles the Google project id and OAuth authorization values.
		//
		protected internal override string ResolveAuthorizationValue(QueryContext request) {
			// For either setting name, a read returns the stored value and a write stores
			// request.g() and returns an empty string; any other name goes to the base class.
			bool skip = !request.x("GoogleProjectId");
			if(!skip) {
				skip = !request.H();
				if(!skip) {
					return this.k();
				}
				this.k(request.g());
			}else{
				skip = !request.x("OAuthAuthorization");
				if(!skip) {
					skip = !request.H();
					if(!skip) {
						return v();
					}
					q(request.g());
				}else{
					return base.ResolveAuthorizationValue(request);
				}
			}
			return "";
		}

		/// <summary>
		/// All log writes are dropped when no log target l is set.
		/// </summary>
		public override void WriteLogEntry(string arg1,string arg2,string arg3,string arg4) {
			bool missing = l == null;
			if(!missing) {
				l.WX(arg1,arg2,arg3,arg4);
			}
		}

		public override void WriteArrayEntry(int arg1,int arg2,bool[] flags) {
			bool missing = l == null;
			if(!missing) {
				l.Xy(arg1,arg2,flags);
			}
		}

		public override void WriteKeyValue(string key,string value) {
			bool missing = l == null;
			if(!missing) {
				l.dV(key,value);
			}
		}

		public override void WriteFullEntry(string arg1,string arg2,string arg3,long arg4,string arg5,string arg6,string arg7,string arg8,string arg9,bool arg10,bool arg11) {
			bool missing = l == null;
			if(!missing) {
				l.h(arg1,arg2,arg3,arg4,arg5,arg6,arg7,arg8,arg9,arg10,arg11);
			}
		}

		public override void WriteEntry(int arg1,string arg2,string arg3,long arg4,string arg5,string arg6,string arg7) {
			bool missing = l == null;
			if(!missing) {
				l.W(arg1,arg2,arg3,arg4,arg5,arg6,arg7);
			}
		}

		public override void WriteNamedValue(string name,string value) {
			bool missing = l == null;
			if(!missing) {
				l.dI(name,value);
			}
		}
	}

	internal sealed class MimeDecryptStream : DecryptStreamBase,
			IDecompressOutput {
		// Services incoming decrypted data, reads its headers and starts
		// decompression if the headers call for it.
		//
		public void WriteDecryptedChunk(byte[] data,int offset,int count,bool isFinal) {
			// Data is passed through three stages, decrypt, decompress and verify, in either
			// order. s is true when decompression follows verification and false when it follows
			// decryption, and each stage reads its own header block once.
			bool skip = euz == null;
			if(!skip) {
				LogData(".decrypt",data,offset,count);
			}

			// Read the headers of the decrypted content.
			//
			skip = !x || w;
			if(!skip) {
				data = ExtractHeaders(data,offset,count,isFinal);
				offset = 0;
				count = data.Length;
				skip = w;
				if(!skip) {
					return;
				}
				skip = ByteUtilities.ni(p);
				if(!skip) {
					Log(b,2,"FoundDecryptedHeaders: \r\n-----\r\n" + p + "\r\n-----");
				}
			}

			// If decompression or verification has not commenced, then test for need to
			// initiate decompression.
			//
			skip = eva != null || evb != null;
			if(!skip) {
				// With no headers at all and T set, decompression is started even without a
				// content type.
				skip = (p.Length != 0 || !this.T) && 
					(p.ToLower().IndexOf("application/pkcs7-mime") == -1 || 
					p.ToLower().IndexOf("compressed-data") == -1);
				if(!skip) {

					// Save the header so the decompression stream can use it.
					//
					this.n = p;

					// Remember that this message was decompressed after decrypting.
					//
					r = true;
					// s is false, so the decompressed output goes back into WriteDecompressed, and
					// later verification is handled there.
					s = false;

					// Create a new decompression stream.
					//
					eva = new DecompressionStream(this,p,s);

					// Reset the header state.
					//
					p = "";

					// Create the message digest.
					//
					CreateDigest();

					Log(b,1,"Beginning decompression");
				}
			}

			// Send the message through the decompression stream if it was started here.
			//
			skip = s || eva == null;
			// The stream calls WriteDecompressed back with its output; data not being decompressed
			// here goes straight to WriteDecompressed.
			if(!skip) {
				eva.ReadDecompressed(data,offset,count);
			}else{
				WriteDecompressed(data,offset,count,isFinal);
			}
		}

		// Services incoming decompressed data and starts verification if the
		// headers call for it.
		//
		public void WriteDecompressed(byte[] data,int offset,int count,bool isFinal) {
			string message;
			bool skip = s || eva == null;
			if(!skip) {
				LogData(".decompress",data,offset,count);
			}

			// Read the headers of the decompressed content.
			//
			skip = !r || s || eur;
			if(!skip) {
				data = ExtractHeaders(data,offset,count,isFinal);
				offset = 0;
				count = data.Length;
				skip = eur;
				if(!skip) {
					return;
				}
				skip = ByteUtilities.ni(p);
				if(!skip) {
					Log(b,1,"FoundDecompressedHeaders: \r\n-----\r\n" + p + "\r\n-----");
				}
			}

			// If the Content-Type header specifies signed, then initiate the
			// verification step.
			//
			skip = evb != null;
			if(!skip) {
				// Verification starts when G is already set, or when euq is set and the headers
				// name signed content.
				skip = !this.G && (
					!euq || (p.ToLower().IndexOf("multipart/signed") == -1 && 
					p.ToLower().IndexOf("signed-data") == -1));
				if(!skip) {

					Log(b,1,"Beginning verification");

					// Save the header so that it can be compared to the headers in the
					// verified message.
					//
					c = p;

					// Mark that verification has started.
					//
					this.G = true;

					evb = new VerificationStream(eve,this,eux,p,evf);

					// Pass on the event handlers.
					//
					evb.k(m);
					evb.B(a);
					evb.q(N);
					evb.J(b);
					evb.R(o);
					evb.S(this.P);

					// Reset the header state.
					//
					p = "";
				}else{
					// When q is set, missing signed content is an error instead of passing the
					// data on unverified.
					skip = !q;
					if(!skip) {
						message = "A signature was expected and not provided.";
						throw new CryptoException(773,message);
					}
				}
			}

			// If verification has commenced then send the message though the
			// verification stream.
			//
			skip = evb == null;
			if(!skip) {
				evb.E(data,offset,count);
			}else{
				WriteVerified(data,offset,count,isFinal);
			}
		}

		// Services incoming verified data and starts decompression if the
		// headers call for it.
		//
		public void WriteVerified(byte[] data,int offset,int count,bool isFinal) {
			bool skip = evb == null;
			if(!skip) {
				LogData(".verify",data,offset,count);
			}

			// Read the headers of the verified content.
			//
			skip = !this.G || j;
			if(!skip) {
				data = ExtractHeaders(data,offset,count,isFinal);
				offset = 0;
				count = data.Length;
				skip = j;
				if(!skip) {
					return;
				}
				skip = ByteUtilities.ni(p);
				if(!skip) {
					Log(b,2,"FoundVerifiedHeaders: \r\n-----\r\n" + p + "\r\n-----");
				}
			}

			// If the Content-Type header specifies compressed, then save the header and
			// initiate the decompression step.
			//
			skip = eva != null || evb == null;
			if(!skip) {
				// Checks for compression only after verification has started and only once, since
				// eva is set here.
				skip = p.ToLower().IndexOf("application/pkcs7-mime") == -1 ||
					p.ToLower().IndexOf("compressed-data") == -1;
				if(!skip) {

					// Save the header so the decompression stream can use it.
					//
					this.n = p;

					// Remember that this message was decompressed after verifying.
					//
					r = true;
					// s is true, so output from this decompression goes to WriteMimeSection and
					// not back into verification.
					s = true;

					// Create a new decompression stream.
					//
					eva = new DecompressionStream(this,p,s);

					// Reset the header state.
					//
					p = "";

					// Create the message digest.
					//
					CreateDigest();

					Log(b,1,"Beginning decompression");
				}
			}

			// Send the message through the decompression stream if it was started here.
			//
			skip = !s || eva == null;
			if(!skip) {
				eva.ReadDecompressed(data,offset,count);
			}else{
				WriteMimeSection(data,offset,count,isFinal);
			}
		}

		// Decodes the content and writes out the message parts.
		//
		public void WriteMimeSection(byte[] data,int offset,int count,bool isFinal) {
			IDataSink logSink;
			bool skip = !s || eva == null;
			if(!skip) {
				LogData(".decompress",data,offset,count);
			}

			// Read the headers of the content that was decompressed after verifying.
			//
			skip = !s || eur;
			if(!skip) {
				data = ExtractHeaders(data,offset,count,isFinal);
				offset = 0;
				count = data.Length;
				skip = eur;
				if(!skip) {
					return;
				}
			}

			// Update the message digest.
			//
			skip = this.G || V == 0;
			if(!skip) {
				skip = eus;
				if(!skip) {
					UpdateDigest(ByteUtilities.no(p + "\r\n\r\n"));
					eus = true;
				}
				// The range is copied first so the digest sees exactly count bytes from offset.
				data = ByteUtilities.L(data,offset,count);
				offset = 0;
				count = data.Length;
				UpdateDigestRange(data,offset,count);
			}

			// If the encapsulated message is Base64 encoded, then decode the bytes.
			//
			skip = !evc;
			// The encoding is chosen from the first section's headers only; evc and i are cleared
			// so later chunks keep the same decoder.
			if(!skip) {
				skip = !p.ToLower().Contains("content-transfer-encoding: base64") || eut;
				if(!skip) {
					evd = new Base64Decoder();
					Log(b,2,"The encapsulated message is Base64 encoded");
				}
				evc = false;
			}
			skip = evd == null;
			if(!skip) {
				data = evd.Decode(data,offset,count);
				offset = 0;
				count = data.Length;
			}

			// Convert quoted-printable to text.
			//
			skip = !this.i;
			if(!skip) {
				skip = !p.ToLower().Contains("content-transfer-encoding: quoted-printable") || eut;
				if(!skip) {
					y = new QuotedPrintableDecoder();
					Log(b,2,"The encapsulated message is quoted-printable encoded");
				}
				this.i = false;
			}
			skip = y == null;
			if(!skip) {
				data = y.R(data,offset,count);
				offset = 0;
				count = data.Length;
			}

			// Write out the message parts.
			//
			skip = !eut;
			// The part reader is built on the first call only and is passed the previous reader E.
			if(!skip) {
				eut = false;
				logSink = b != null ? new LoggingOutputStream(null,b,".dat") : null;
				E = new MimePartReader(euv,p,h,logSink,E,eve,euu,u);
			}
			try {
				E.WriteRange(data,offset,count);
			} catch(System.IO.IOException ex) {
				throw new CryptoException(304,"Error writing data (" + CryptoException.J(ex,true) + ").");
			}
		}

		// Used to store an initial header block.
		//
		public void SetHeaders(string headers) {
			p = headers;
		}

		// Create a message digest object.
		//
		private void CreateDigest() {
			try {
				// Determine which algorithm is used.
				//
				bool skip = V != 2 || DisposableBase.e;
				// The algorithm picked by V: 1 sha1, 2 md5 unless DisposableBase.e is set, 3
				// sha-224, 4 sha-256, 5 sha-384, 6 sha-512. Any other value leaves euy null and
				// turns the digest off.
				if(!skip) {
					euy = new HashAlgorithm2("md5");
				}
				skip = V != 1;
				if(!skip) {
					euy = new HashAlgorithm2("sha1");
				}
				skip = V != 4;
				if(!skip) {
					euy = new HashAlgorithm2("sha-256");
				}
				skip = V != 5;
				if(!skip) {
					euy = new HashAlgorithm2("sha-384");
				}
				skip = V != 6;
				if(!skip) {
					euy = new HashAlgorithm2("sha-512");
				}
				skip = V != 3;
				if(!skip) {
					euy = new HashAlgorithm2("sha-224");
				}

				// Initialize the digest object.
				//
				skip = euy == null;
				if(!skip) {
					euy.L();
				}
			} catch(System.Exception ex) {
				throw new CryptoException(220,"Unknown crypto error: " + CryptoException.n(ex));
			}
		}

		// Update the message digest with some bytes.
		//
		private void UpdateDigest(byte[] bytes) {
			bool skip = euy == null;
			if(!skip) {
				euy.S(bytes);
			}
		}

		// Update the message digest object.
		//
		private void UpdateDigestRange(byte[] bytes,int offset,int count) {
			bool skip = euy == null;
			if(!skip) {
				euy.F(bytes,offset,count);
			}
		}

		// Converts header bytes to a string.
		//
		private string DecodeHeaderText(byte[] bytes) {
			// Test for ASCII.
			//
			bool isAscii = true;
			int index = 0;
			while(index < bytes.Length) {
				bool ascii = (bytes[index] & 0x80) == 0;
				if(!ascii) {
					isAscii = false;
					break;
				}
				index++;
			}

			// If some bytes are not ASCII, then first try to decode from UTF-8.
			//
			string decoded;
			byte[] reencoded;
			string result;
			bool skip = isAscii;
			if(!skip) {
				// The UTF-8 result is used only if encoding it again gives back the same bytes;
				// otherwise the other decoding of nh is used.
				decoded = ByteUtilities.nm(bytes);
				reencoded = ByteUtilities.nC(decoded);
				skip = !ByteUtilities.u(bytes,reencoded);
				if(!skip) {
					return decoded;
				}
			}

			result = ByteUtilities.nh(bytes);
			return result;
		}

		// Buffers the bytes until the header block is found and returns the bytes that follow it.
		//
		private byte[] ExtractHeaders(byte[] data,int offset,int count,bool isFinal) {
			int delimiterIndex;
			byte[] remaining,result;

			// Create the buffer if needed.
			//
			bool flag = euw != null;
			if(!flag) {
				euw = new ByteArrayUtil();
			}

			euw.B(data,offset,count);

			// Find the delimiter that ends the header block.
			//
			delimiterIndex = euw.q(DisposableBase.dqk);
			remaining = new byte[0];

			// A delimiter at index 0 means an empty header block and counts as not found.
			flag = delimiterIndex <= 0;
			if(!flag) {
				flag = !IsValidHeaderBytes(euw.p(0,delimiterIndex),true);
				if(!flag) {
					// Store the header block.
					//
					p = DecodeHeaderText(euw.p(0,delimiterIndex));

					// Return the bytes after the delimiter.
					//
					remaining = euw.Ik(delimiterIndex + 4);
				}else{
					// When the bytes before the delimiter are not a header block, all buffered
					// bytes are passed on as content.
					remaining = euw.x();
				}

				euw = null;
				MarkHeadersRead();
			}else{
				// Keeps buffering while more data may come and the buffer holds at most 4096 bytes
				// or still looks like a partial header. Otherwise, or on the final chunk, the
				// buffer is passed on as content.
				flag = !isFinal && (euw.D() <= 4096 || IsValidHeaderBytes(euw.x(),false));
				if(!flag) {
					remaining = euw.x();
					euw = null;
					MarkHeadersRead();
				}
			}
			result = remaining;
			return result;
		}

		// Marks the headers of the current stage as read.
		//
		private void MarkHeadersRead() {
			// The first stage still waiting for its headers is marked done, using the same order
			// of conditions as the three write methods.
			bool flag = !x || w;
			if(!flag) {
				w = true;
			}else{
				flag = !r || s || eur;
				if(!flag) {
					eur = true;
				}else{
					flag = !this.G || j;
					if(!flag) {
						j = true;
					}else{
						eur = true;
					}
				}
			}
		}

		// Determines if it is possible that the bytes in the array specified are a header block.
		//
		public static bool IsValidHeaderBytes(byte[] bytes,bool complete) {
			int end;
			bool isAscii;
			string text;
			int index;
			string decoded;
			byte[] reencoded;
			CertificateList headers;
			string[] errors;
			string value;
			int position;
			char ch;
			bool result;
			bool flag = complete;
			if(!flag) {
				// Find the boundary of the headers.
				//
				end = ByteArrayUtil.c(bytes,DisposableBase.h);
				flag = end >= 0;
				if(!flag) {
					return false;
				}
				bytes = ByteUtilities.L(bytes,0,end);
			}

			// Test for ASCII.
			//
			isAscii = true;
			text = "";
			index = 0;
			while(index < bytes.Length) {
				flag = (bytes[index] & 0x80) == 0;
				if(!flag) {
					isAscii = false;
					break;
				}
				index++;
			}

			// If some bytes are not ASCII, then first decode from UTF-8.
			//
			flag = isAscii;
			if(!flag) {
				decoded = ByteUtilities.nm(bytes);
				reencoded = ByteUtilities.nC(decoded);
				// Bytes that are not ASCII and do not decode as valid UTF-8 are rejected.
				flag = !ByteUtilities.u(bytes,reencoded);
				if(!flag) {
					text = decoded;
				}else{
					return false;
				}
			}else{
				text = ByteUtilities.nh(bytes);
			}
			headers = new CertificateList();
			string[] parseErrors = new string[1];
			errors = parseErrors;

			// Split the decoded bytes into headers.
			//
			HeaderParser.ParseHeaders(headers,text,errors);

			// Test to determine if any of the strings has characters that are not
			// in the range of characters usually permitted in headers.
			//
			flag = errors[0] == null && headers.g() != 0;
			if(!flag) {
				result = false;
			}else{
				index = 0;
				while(index < headers.g()) {
					value = ((Header) headers.v(index)).J();
					position = 0;
					while(position < value.Length) {
						ch = value[position];
						// Allows printable ASCII, CR, LF, tab and characters above 0xFF; control
						// characters and 0x7F-0xFF fail.
						flag = (ch >= 0x20 && (ch <= 0x7e || ch > 0xff)) ||
							(ch == '\r' || ch == '\n' || ch == '\t');
						if(!flag) {
							return false;
						}
						position++;
					}
					index++;
				}
				result = true;
			}
			return result;
		}

		// Writes a message to the logger.
		//
		private static void Log(ILogger2 logger,int level,string message) {
			bool skip = logger == null || logger.I() < level || !logger.n();
			if(!skip) {
				logger.Q(level,message,"INFO");
			}
		}

		// Writes raw data to the logger.
		//
		private void LogData(string name,byte[] data,int offset,int count) {
			bool skip = b == null || !b.n();
			if(!skip) {
				b.x(name,data,offset,count);
			}
		}

		// Scans the bytes for characters that are not expected in text.
		//
		// Returns true if no such characters are found, false otherwise.
		//
		public static bool IsTextContent(byte[] bytes,int offset,int count) {
			// Scan up to 5K.
			//
			int limit = 5000;
			// Scans min(count, 5000) bytes starting at offset.
			bool flag = count >= 5000;
			if(!flag) {
				limit = count;
			}

			int index = offset;
			while(index < offset + limit) {
				// Allows bytes 0x2B through 0x7A plus space, CR, LF and tab.
				flag = (bytes[index] >= 0x2b || bytes[index] == 0x20 || bytes[index] == 0x0d || bytes[index] == 0x0a || bytes[index] == 0x09) &&
					!(bytes[index] > 0x7a);
				if(!flag) {
					return false;
				}
				index++;
			}
			return true;
		}

		static MimeDecryptStream() {
			W = new byte[] { 0x3a };
		}
	}
}
