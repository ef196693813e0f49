/*
 * Takes a MIME part's body through the IDataSink write methods and sends it, decoded if needed, to
 * a supplied sink, a new file or memory, and also feeds data through a streaming Pkcs7SignedData
 * for decompression. MimePartReader settles the decoder, file name and destination in its
 * constructor and reports them to an IPartCallback. It then buffers writes in 64 KiB blocks, which
 * FlushBuffer copies raw to copySink and decoded to outputSink. DecompressionStream removes a PEM
 * wrapper and Base64 when present, keeps bytes the inflater has not consumed between
 * ReadDecompressed calls, and sends written data through an InputWindow to one of two output
 * methods.
 */
namespace MongoDbProvider {
	internal sealed class MimePartReader : IDataSink {
		private IDataSink copySink=null;
		private IDataSink outputSink=null;
		private int bufferLength=0;
		private byte[] buffer=new byte[65536];
		private string contentType="";
		private string outputPath="";
		private string fileName="";
		private Base64Decoder base64Decoder=null;
		private QuotedPrintableDecoder quotedPrintableDecoder=null;
		private byte[] memoryData=new byte[0];
		public MimePartReader(string directory, string headers, bool decodeQuotedPrintable, IDataSink copy, IDataSink output, DecryptionEvents events, string outerHeaders, int nameSource) {
			copySink=copy;
			CertificateList headerList=new CertificateList();
			HeaderParser.Parse(headerList, headers);
			string transferEncoding=global::HeaderParser.q(headerList, "Content-Transfer-Encoding").ToLower();
			bool nameMissing, nameChanged, nameDuplicated;
			string name;
			CertificateList outerHeaderList;
			string originalName;
			LocalFile folder;
			string extension, basePath;
			int dotIndex;
			LocalFile file;
			// Base64 is decoded whenever it is declared. Quoted-printable is decoded only when
			// decodeQuotedPrintable is true. Any other encoding is written as received.
			bool flag=(!(transferEncoding.Equals("base64")));
			if (!(flag)) {
				base64Decoder=new Base64Decoder();
			}
			else {
				flag=((!(decodeQuotedPrintable))||(!(transferEncoding.Equals("quoted-printable"))));
				if (!(flag)) {
					quotedPrintableDecoder=new QuotedPrintableDecoder();
				}
			}
			contentType=global::HeaderParser.q(headerList, "Content-Type").ToLower();
			nameMissing=false;
			nameChanged=false;
			nameDuplicated=false;
			name=GetFileName(global::HeaderParser.q(headerList, "Content-Disposition"));
			nameMissing=ByteUtilities.ni(name);
			// A missing name has two fallbacks. For nameSource 2 or -1, the part's Content-Type is
			// tried for filename and then name. For nameSource 1 or -1, the outer headers are
			// tried next. Exceptions in these fallbacks are ignored and leave nameMissing as it
			// was.
			flag=((!(nameMissing))||((nameSource != 2)&&(!(nameSource == -1))));
			if (!(flag)) {
				try {
					name=GetFileName(global::HeaderParser.q(headerList, "Content-Type"));
					flag=(!(ByteUtilities.ni(name)));
					if (!(flag)) {
						name=GetParameter(global::HeaderParser.q(headerList, "Content-Type"), "name");
					}
					nameMissing=ByteUtilities.ni(name);
				}
				catch (System.Exception) {
				}
			}
			flag=((!(nameMissing))||(ByteUtilities.ni(outerHeaders))||((nameSource != 1)&&(!(nameSource == -1))));
			if (!(flag)) {
				try {
					outerHeaderList=new CertificateList();
					HeaderParser.Parse(outerHeaderList, outerHeaders);
					name=GetFileName(global::HeaderParser.q(outerHeaderList, "Content-Disposition"));
					flag=(!(ByteUtilities.ni(name)));
					if (!(flag)) {
						name=GetParameter(global::HeaderParser.q(outerHeaderList, "Content-Type"), "name");
					}
					nameMissing=ByteUtilities.ni(name);
				}
				catch (System.Exception) {
				}
			}
			originalName=name;
			// nameChanged reports whether SanitizeFileName altered a name that was found.
			name=SanitizeFileName(name);
			flag=nameMissing;
			if (!(flag)) {
				nameChanged=(!(originalName.Equals(name)));
			}
			flag=(directory.Length <= 0);
			if (!(flag)) {
				folder=new LocalFile(directory);
				folder.H();
			}
			extension="";
			basePath="";
			// The extension is chosen from Content-Type, checked in order: x12, edifact, xml, else
			// .edi. It survives only when no file name was found.
			flag=(contentType.IndexOf("x12") <= -1);
			if (!(flag)) {
				extension=".x12";
			}
			else {
				flag=(contentType.IndexOf("edifact") <= -1);
				if (!(flag)) {
					extension=".edifact";
				}
				else {
					flag=(contentType.IndexOf("xml") <= -1);
					if (!(flag)) {
						extension=".xml";
					}
					else {
						extension=".edi";
					}
				}
			}
			flag=((name == null)||(name.Equals("")));
			if (!(flag)) {
				dotIndex=0;
				// The split is at the first dot, so for "report.tar.gz" dotIndex is 6. A name
				// without a dot gets no extension.
				flag=((dotIndex=name.IndexOf("."))==-1);
				if (!(flag)) {
					basePath=System.IO.Path.Combine(directory, ByteUtilities.R(name, 0, dotIndex));
					extension=ByteUtilities.dV(name, dotIndex);
				}
				else {
					basePath=System.IO.Path.Combine(directory, name);
					extension="";
				}
			}
			else {
				basePath=System.IO.Path.Combine(directory, DateFormatter.c(""));
			}
			fileName=name;
			// Certificate-exchange parts skip the file, the caller's sink and the callback, and
			// fall through to a MemoryDataSink.
			flag=(contentType.ToLower().IndexOf("application/ediint-cert-exchange+xml") <= -1);
			if (!(flag)) {
				fileName="";
				directory="";
				events=null;
				output=null;
			}
			flag=(output == null);
			if (!(flag)) {
				outputSink=output;
			}
			else {
				flag=directory.Equals("");
				if (!(flag)) {
					try {
						// nameDuplicated is true when GetUniquePath had to add a -duplicate-
						// suffix.
						outputPath=GetUniquePath(basePath, extension);
						outputSink=new FileDataSink(outputPath);
						nameDuplicated=(!(outputPath.Equals(basePath + extension)));
					}
					catch (System.Exception ex) {
						throw new CryptoException(304, CryptoException.n(ex));
					}
				}
				else {
					outputSink=new MemoryDataSink();
				}
			}
			try {
				// A CryptoException from the callback undoes the setup. The sink is closed, Y is
				// called on any existing file at outputPath, and the exception is rethrown. Errors
				// from closing or cleanup are ignored.
				flag=((events == null)||(!(events is IPartCallback)));
				if (!(flag)) {
					((IPartCallback)events).M(fileName, contentType, nameMissing, nameChanged, nameDuplicated);
				}
			}
			catch (CryptoException ex) {
				try {
					outputSink.Close();
				}
				catch (System.IO.IOException) {
				}
				try {
					flag=ByteUtilities.ni(outputPath);
					if (!(flag)) {
						file=new LocalFile(outputPath);
						flag=(!(file.p()));
						if (!(flag)) {
							file.Y();
						}
					}
				}
				catch (System.Exception) {
				}
				throw ex;
			}
		}
		public override void WriteByte(int value) {
			// A full buffer is flushed before storing, so at most 65536 bytes are held.
			bool hasRoom=bufferLength < buffer.Length;
			if (!(hasRoom)) {
				FlushBuffer();
			}
			byte[] target=buffer;
			int index;
			bufferLength =(index =bufferLength) +1;
			target[index]=(byte) value;
		}
		public override void WriteBytes(byte[] data) {
			WriteRange(data, 0, data.Length);
		}
		public override void WriteRange(byte[] data, int offset, int count) {
			int written=0;
			while (written < count) {
				int chunk;
				bool hasRoom=bufferLength < buffer.Length;
				if (!(hasRoom)) {
					FlushBuffer();
				}
				// Each pass copies as much as fits. For example, 70000 bytes into an empty buffer
				// go in as 65536, then a flush on the next pass, then 4464.
				chunk=System.Math.Min(buffer.Length - bufferLength, count - written);
				ArrayUtil.m(data, offset, buffer, bufferLength, chunk);
				bufferLength+=chunk;
				offset+=chunk;
				written+=chunk;
			}
		}
		private void FlushBuffer() {
			// copySink receives the bytes as written, before decoding. outputSink receives the
			// decoded form, or the same bytes when no decoder was chosen.
			bool flag=(copySink == null);
			if (!(flag)) {
				copySink.WriteRange(buffer, 0, bufferLength);
			}
			flag=(base64Decoder == null);
			if (!(flag)) {
				outputSink.WriteBytes(base64Decoder.Decode(buffer, 0, bufferLength));
			}
			else {
				flag=(quotedPrintableDecoder == null);
				if (!(flag)) {
					outputSink.WriteBytes(quotedPrintableDecoder.R(buffer, 0, bufferLength));
				}
				else {
					outputSink.WriteRange(buffer, 0, bufferLength);
				}
			}
			bufferLength=0;
		}
		public override void Flush() {
			FlushBuffer();
			bool flag=(copySink == null);
			if (!(flag)) {
				copySink.Flush();
			}
			outputSink.Flush();
		}
		public override void Close() {
			try {
				// Flush errors are swallowed so the sinks still get closed. The contents of a
				// memory sink are kept in memoryData before it is closed.
				Flush();
			}
			catch (System.Exception) {
			}
			bool flag=(!(outputSink is MemoryDataSink));
			if (!(flag)) {
				memoryData=((MemoryDataSink)outputSink).u();
			}
			flag=(copySink == null);
			if (!(flag)) {
				copySink.Close();
			}
			outputSink.Close();
		}
		private string GetFileName(string header) {
			string name=GetParameter(header, "filename");
			return name;
		}
		private string GetParameter(string header, string parameter) {
			int separator=header.IndexOf(";");
			CertificateList parameters;
			string value;
			// Everything after the first ';' is parsed as parameters. A ';' at index 0, or none at
			// all, leaves the header whole.
			bool flag=(separator <= 0);
			if (!(flag)) {
				header=ByteUtilities.dV(header, separator + 1);
			}
			parameters=HeaderValueParser.n(header);
			value=HeaderValueParser.Y(parameters, parameter);
			return value;
		}
		private string GetUniquePath(string basePath, string extension) {
			string path=(basePath + extension);
			LocalFile file=new LocalFile(path);
			int index;
			string result;
			// A path is usable when p() is false and g() is true. The candidates run from
			// basePath-duplicate-1 to basePath-duplicate-1000 plus the extension. If none is
			// usable, the last candidate is returned.
			bool unusable=((file.p())||(!(file.g())));
			if (!(unusable)) {
				result=path;
			}
			else {
				for(index=1; (index <= 1000); index++) {
					object[] parts=new object[4];
					parts[0]=basePath;
					parts[1]="-duplicate-";
					parts[2]=index;
					parts[3]=extension;
					path=string.Concat(parts);
					file=new LocalFile(path);
					unusable=((file.p())||(!(file.g())));
					if (!(unusable)) {
						break;
					}
				}
				result=path;
			}
			return result;
		}
		private string SanitizeFileName(string name) {
			TextBuffer3 text=new TextBuffer3();
			text.D(name);
			int backslash=text.ko('\\');
			int slash=text.ko('/');
			int last=(backslash > slash) ? backslash : slash;
			string result;
			bool flag=(last < 0);
			if (!(flag)) {
				text.Y(last + 1);
			}
			text.H("?", "");
			text.H("<", "");
			text.H(">", "");
			text.H(":", "");
			text.H("*", "");
			text.H("|", "");
			text.H("\"", "");
			result=text.n();
			return result;
		}
	}
	/// <summary>
	/// Bytes the inflater has not consumed stay in pending and are placed before the next input.
	/// </summary>
	internal sealed class DecompressionStream : DecryptorBase {
		private IDecompressOutput output=null;
		private Pkcs7SignedData inflater=null;
		private byte[] pending=new byte[0];
		private int bufferedLength=0;
		private byte[] buffer=new byte[65536];
		private InputWindow inputWindow=new InputWindow();
		private Base64Decoder base64Decoder=null;
		private PemCmsReader pemReader=new PemCmsReader();
		private bool useAlternateOutput=false;
		internal DecompressionStream(IDecompressOutput output, string headers, bool alternate) {
			this.output=output;
			useAlternateOutput=alternate;
			inflater=new Pkcs7SignedData(this);
			// The headers are lowercased first, so the base64 check ignores case but still needs
			// exactly one space after the colon.
			headers=headers.ToLower();
			bool flag=(!(headers.Contains("content-transfer-encoding: base64")));
			if (!(flag)) {
				base64Decoder=new Base64Decoder();
			}
		}
		public int ReadDecompressed(byte[] data, int offset, int count) {
			byte[] combined;
			int consumed, result;
			bool flag;
			try {
				// When the PEM reader takes a chunk, its output replaces the input, and an empty
				// output returns 0. Once the reader reports complete, a Base64 decoder is created
				// if none exists, so later chunks are decoded as well.
				flag=(!(pemReader.ProcessChunk(data, offset, count)));
				if (!(flag)) {
					data=pemReader.GetData();
					offset=pemReader.GetOffset();
					count=pemReader.GetLength();
					flag=(!(count == 0));
					if (!(flag)) {
						result=0;
						return result;
					}
					flag=((base64Decoder != null)||(!(pemReader.IsComplete())));
					if (!(flag)) {
						base64Decoder=new Base64Decoder();
					}
				}
				flag=(base64Decoder == null);
				if (!(flag)) {
					data=base64Decoder.Decode(data, offset, count);
					offset=0;
					count=data.Length;
				}
				// For example, 10 pending bytes plus 100 new bytes give 110. If oo consumes 90,
				// the other 20 become pending and 90 is returned.
				combined=new byte[pending.Length + count];
				ArrayUtil.m(pending, 0, combined, 0, pending.Length);
				ArrayUtil.m(data, offset, combined, pending.Length, count);
				consumed=inflater.oo(combined, 0);
				pending=new byte[combined.Length - consumed];
				ArrayUtil.m(combined, consumed, pending, 0, combined.Length - consumed);
				result=consumed;
			}
			catch (System.Exception ex) {
				// A CryptoException with code 447 becomes DecodingException 447 "Missing data.",
				// and every other failure becomes 501.
				flag=((!(ex is CryptoException))||(!(((CryptoException)ex).R() == 447)));
				if (!(flag)) {
					throw new DecodingException(ex, 447, "Missing data.");
				}
				throw new DecodingException(ex, 501, "Decompression failed.");
			}
			return result;
		}
		public void Write(byte[] data, int offset, int count) {
			byte[] combined;
			// Data is held while the total stays below 65536. Otherwise the buffered and new bytes
			// are joined and processed as non-final; for example, 65000 buffered plus 600 new
			// sends 65600 bytes.
			bool fits=(bufferedLength + count <buffer.Length );
			if (!(fits)) {
				combined=new byte[bufferedLength + count ];
				ArrayUtil.m(buffer, 0, combined, 0, bufferedLength);
				ArrayUtil.m(data, offset, combined, bufferedLength, count);
				ProcessData(combined, 0, combined.Length, false);
				bufferedLength=0;
			}
			else {
				ArrayUtil.m(data, offset, buffer, bufferedLength, count );
				bufferedLength+=count;
			}
		}
		private void ProcessData(byte[] data, int offset, int count, bool isFinal) {
			inputWindow.u(data, offset, count);
			int read=0;
			byte[] chunk=new byte[65536];
			// inputWindow is drained in 65536-byte reads until T returns 0 or less.
			// useAlternateOutput picks WA instead of Wo for every chunk.
			while ((read =inputWindow.T(chunk, 0, chunk.Length)) > 0) {
				bool flag=(!(useAlternateOutput));
				if (!(flag)) {
					output.WA(chunk, 0, read, isFinal);
				}
				else {
					output.Wo(chunk, 0, read, isFinal);
				}
			}
		}
	}
}
