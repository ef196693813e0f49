/*
 * Writes and reads ZIP archives, plus a JAR variant, on top of an ArchiveComponent base. Save
 * walks the pending entries. For each one, ProcessEntry asks the listener about skipping and
 * passwords, then BuildEntry fills an EntryHeader, hands it to the shared IEncoderSink and streams
 * the entry's data through it; the sink's compressor comes from CreateCompressor. Open builds an
 * ArchiveCore from a stream, a byte buffer or a file name and copies its headers into the entry
 * list, which ExtractEntry later reads through that same core. The validation field lets several
 * Save calls share one open writer, and JarArchiver inserts META-INF/ and manifest entries before
 * handing off to the ZIP logic.
 */
using System;
using System.IO;

namespace RedshiftProvider
{
	internal class ZipArchiver : ArchiveComponent, IByteSink
	{
		/// <summary>
		/// The two values the validation field moves between: Idle means the next Save starts a new
		/// writer, and Session means a writer from an earlier Save is still open and is continued.
		/// </summary>
		private static int Idle = 0;
		private static int Session = 1;

		/// <summary>
		/// Reader built by Open. ExtractEntry, ApplyPassword, Finish and Flush all go through it,
		/// so Open must run before any of them.
		/// </summary>
		protected internal ArchiveCore archiveCore;
		/// <summary>
		/// Buffer Open reads from when no read stream is set and the buffer is non-empty.
		/// SetPassword clears it.
		/// </summary>
		private byte[] archiveData = null;
		/// <summary>
		/// Comment written at the start of each new Save session, and replaced by the archive's
		/// comment when entries are loaded.
		/// </summary>
		protected internal string archiveComment = "";

		internal bool markedAsText = false;
		internal bool streamingEncryption = false;
		internal bool aesGenerateUniqueKeys = false;

		private bool ignoreVersion = false;
		
		private bool useFileModifiedByte = false;
		
		private bool inheritPermissions = false;
		
		/// <summary>
		/// Archive-wide value that SetComment pushes to every entry as its password. When it is
		/// non-empty, BuildEntry uses it instead of each entry's own password, unique-keys flag and
		/// encryption algorithm.
		/// </summary>
		private string assignedComment = "";

		/// <summary>
		/// Algorithm BuildEntry uses whenever assignedComment is non-empty. A value of 0 selects
		/// the CRC or modified-time check path.
		/// </summary>
		private int encryptionAlgorithm = 0;
		
		/// <summary>
		/// Value written as a long at the start of every new Save session, exposed as the
		/// StartingOffset property.
		/// </summary>
		private long offset = 0L;
		
		/// <summary>
		/// 0 selects Deflate, 1 PPMd and 2 BZip2, both in BuildEntry's header method and in
		/// CreateCompressor; any other value makes CreateCompressor return the store compressor.
		/// </summary>
		private int compressionMethod = 0;
		
		private int subAllocSize = 64;
		
		private int maximumModelOrder = 16;
		
		private int blockSize = 9;
		
		/// <summary>
		/// Backs CloseArchiveAfterCompress. When false, Save leaves the writer open and sets
		/// validation to Session, so later Save calls append to the same archive.
		/// </summary>
		private bool readOnEntry = true;

		private int validation = Idle;
		
		private bool forceZip64Format = false;

		private bool entriesLoaded = false;
		
		private bool usePlatformCompressionApi = false;

		/// <summary>
		/// Writer shared across Save calls in a session. It is set to null only when the archive is
		/// closed.
		/// </summary>
		internal IEncoderSink streamWriter = null;

		/// <summary>
		/// A parent that implements IStringWriter becomes the listener, and RaisePasswordRequest
		/// talks to it.
		/// </summary>
		public ZipArchiver(object parentControl, object settings)
			: base(settings)
		{
			if (parentControl is IStringWriter)
				listener = (IStringWriter)parentControl;
		}

		public void WriteBytes(byte[] buffer, int offset, int count)
		{
			// Forwards the buffer and count to DoEvents together with the archive file name and
			// the running bytesRead total.
			DoEvents(buffer, count, archiveFile, bytesRead);
		}

		public void SetStreamOffset(long value)
		{
			offset = value;
		}

		public long GetStreamOffset()
		{
			return this.offset;
		}

		/// <summary>
		/// Null becomes empty. Every entry already in the list gets the value as its password, so
		/// later calls must repeat this step for entries added afterwards.
		/// </summary>
		public virtual void SetComment(string value)
		{
			assignedComment = value == null ? "" : value;
			for (int i = 0; i < entries.GetCount(); i++)
			{
				((ArchiveEntryBase)entries.GetItemAt(i)).SetPassword(assignedComment);
			}
		}

		public bool IsCloseArchiveAfterCompress()
		{
			return this.readOnEntry;
		}
		
		/// <summary>Routine used to set the effect on the archive after compression.</summary>
		public void SetCloseArchiveAfterCompress(bool value)
		{
			readOnEntry = value;
		}

		public int GetCompressionMethod()
		{
			return this.compressionMethod;
		}
		
		/// <summary>Routine used to set the current compression method.</summary>
		public void SetCompressionMethod(int value)
		{
			compressionMethod = value;
		}

		public int GetSubAllocSize()
		{
			return this.subAllocSize;
		}
		
		/// <summary>Routine used to set the suballocation size.</summary>
		public void SetSubAllocSize(int value)
		{
			subAllocSize = value;
		}
		
		public int GetMaximumModelOrder()
		{
			return this.maximumModelOrder;
		}
		
		/// <summary>Routine used to the set the value of the maximum order size.</summary>
		public void SetMaximumModelOrder(int value)
		{
			maximumModelOrder = value;
		}

		public void SetArchiveComment(string value)
		{
			if (value == null)
				value = "";
			archiveComment = value;
		}

		public ObjectList GetEntries()
		{
			return entries;
		}

		protected internal override void AddEntry()
		{
			entries.Add(new ZipEntry());
		}

		/// <summary>
		/// Empty passwords map to an empty array. The component's charset is used only when one is
		/// set; otherwise the default ArchiveUtil encoding applies.
		/// </summary>
		private byte[] GetPasswordBytes(string value)
		{
			if (value.Equals(""))
				return new byte[0];
			if (charset.Equals(""))
				return ArchiveUtil.GetBytes(value);
			return ArchiveUtil.GetBytes(value, charset);
		}

		public void SetMarkAsText(bool value)
		{
			markedAsText = value;
		}

		public bool IsMarkedAsText()
		{
			return markedAsText;
		}

		public void SetStreamingEncryption(bool value)
		{
			streamingEncryption = value;
		}

		public bool IsStreamingEncryption()
		{
			return streamingEncryption;
		}

		/// <summary>
		/// Also copied to each existing entry, so the flag holds for entries loaded before the
		/// call.
		/// </summary>
		public void SetAesGenerateUniqueKeys(bool value)
		{
			aesGenerateUniqueKeys = value;
			for (int i = 0; i < entries.GetCount(); i++)
			{
				((ArchiveEntryBase)entries.GetItemAt(i)).SetGenerateUniqueKeys(value);
			}
		}

		public bool IsAesGenerateUniqueKeys()
		{
			return aesGenerateUniqueKeys;
		}

		public override void SetPassword(string value)
		{
			base.SetPassword(value);
			// Dropping the buffered archive makes the next Open fall through to the read stream or
			// the file name.
			archiveData = null;
		}

		/// <summary>
		/// Named-property dispatcher. A get returns the value as a string, while a set applies the
		/// value and falls through to the empty-string return at the end. Names not matched here go
		/// to the base class.
		/// </summary>
		protected internal override string GetPropertyValue(ArchiveProperty property)
		{
			if (property.Matches("StartingOffset"))
			{
				if (property.IsGet())
					return GetStreamOffset().ToString();
				SetStreamOffset(property.GetLong());
			}
			else if (property.Matches("markastext"))
			{
				if (property.IsGet())
					return IsMarkedAsText().ToString();
				SetMarkAsText(property.GetBool());
			}
			else if (property.Matches("writetoprogressevent"))
			{
				if (property.IsGet())
					return GetWriteToProgressEvent().ToString();
				SetWriteToProgressEvent(property.GetBool());
			}
			else if (property.Matches("enablestreamingencryption"))
			{
				if (property.IsGet())
					return IsStreamingEncryption().ToString();
				SetStreamingEncryption(property.GetBool());
			}
			else if (property.Matches("aesgenerateuniquekeys"))
			{
				if (property.IsGet())
					return IsAesGenerateUniqueKeys().ToString();
				SetAesGenerateUniqueKeys(property.GetBool());
			}
			else if (property.Matches("ignoreversion"))
			{
				if (property.IsGet())
					return ignoreVersion.ToString();
				ignoreVersion = property.GetBool();
			}
			else if (property.Matches("Files.CompressionLevel"))
			{
				// Indexed get only when the index is within the entry list; every other case takes
				// the setter line below.
				if (property.IsGet() && property.GetIndex() < entries.GetCount())
					return ((ZipEntry)entries.GetItemAt(property.GetIndex())).GetCompressionLevel().ToString();
				((ZipEntry)entries.GetItemAt(property.GetIndex())).SetCompressionLevel(property.GetInt());
			}
			else if (property.Matches("Files.Salt"))
			{
				byte[] salt;
				if (property.IsGet() && property.GetIndex() < entries.GetCount())
				{
					salt = ((ZipEntry)entries.GetItemAt(property.GetIndex())).GetSalt();
					// Salts are exposed as hex of at most their first 8 bytes, so a 16-byte salt
					// reads back as 16 hex characters.
					return ArchiveUtil.ToHex(ArchiveUtil.FirstBytes(8, salt));
				}
				// Hex input is decoded and padded to 8 bytes before being stored on the entry.
				salt = ArchiveUtil.PadBytes(8, ArchiveUtil.FromHex(property.GetString()));
				((ZipEntry)entries.GetItemAt(property.GetIndex())).SetSalt(salt);
			}
			else if (property.Matches("UseFileModifiedByte"))
			{
				if (property.IsGet())
					return useFileModifiedByte.ToString();
				useFileModifiedByte = property.GetBool();
			}
			else if (property.Matches("InheritPermissions"))
			{
				if (property.IsGet())
					return inheritPermissions.ToString();
				inheritPermissions = property.GetBool();
			}
			else if (property.Matches("CompressionMethod"))
			{
				if (property.IsGet())
					return GetCompressionMethod().ToString();
				SetCompressionMethod(property.GetInt());
			}
			else if (property.Matches("SubAllocSize"))
			{
				if (property.IsGet())
					return GetSubAllocSize().ToString();
				SetSubAllocSize(property.GetInt());
			}
			else if (property.Matches("MaximumModelOrder"))
			{
				if (property.IsGet())
					return GetMaximumModelOrder().ToString();
				SetMaximumModelOrder(property.GetInt());
			}
			else if (property.Matches("BlockSize"))
			{
				if (property.IsGet())
					return blockSize.ToString();
				blockSize = property.GetInt();
			}
			else if (property.Matches("CloseArchiveAfterCompress"))
			{
				if (property.IsGet())
					return IsCloseArchiveAfterCompress().ToString();
				SetCloseArchiveAfterCompress(property.GetBool());
			}
			else if (property.Matches("Files.FileHash"))
			{
				// Read-only: there is no setter, so a set, or a get past the end of the list,
				// returns an empty string.
				if (property.IsGet() && property.GetIndex() < entries.GetCount())
					return ((ZipEntry)entries.GetItemAt(property.GetIndex())).GetFileHash();
			}
			else if (property.Matches("forceZip64Format"))
			{
				if (property.IsGet())
					return forceZip64Format.ToString();
				forceZip64Format = property.GetBool();
			}
			else if (property.Matches("usePlatformCompressionApi"))
			{
				if (property.IsGet())
					return usePlatformCompressionApi.ToString();
				usePlatformCompressionApi = property.GetBool();
			}
			else
			{
				return base.GetPropertyValue(property);
			}
			return "";
		}

		/// <summary>
		/// CRC-32 of the entry data, which the encryption == 0 path needs before any bytes are
		/// written. With no stream, it reads the local file at path in defaultStreamBufferSize
		/// chunks until Read returns -1.
		/// </summary>
		private long calculateHash(string path, ContentStream da)
		{
			Crc32Hasher c32;
			if (da == null)
			{
				FileContentStream dr = new FileContentStream(path);
				byte[] bf = new byte[defaultStreamBufferSize];
				int bytesRead = 0;
				c32 = new Crc32Hasher();
				while ((bytesRead = dr.Read(bf, 0, defaultStreamBufferSize)) != -1)
				{
					c32.Update(bf, 0, bytesRead);
				}
				dr.Close();
				return c32.GetValue();
			}
			else
			{
				long bytesProcessed = 0;
				byte[] bf = new byte[defaultStreamBufferSize];
				int bytesRead = 0;
				c32 = new Crc32Hasher();
				while ((bytesRead = da.Read(bf, 0, defaultStreamBufferSize)) != -1)
				{
					bytesProcessed += bytesRead;
					c32.Update(bf, 0, bytesRead);
				}
				// Moves the stream back by the number of bytes consumed, so BuildEntry can read
				// the same data again when it writes the entry.
				da.Seek(-bytesProcessed);
				if (!da.IsSeekable())
					throw new ArchiveException(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
				else
					return c32.GetValue();
			}
		}

		/// <summary>Routine used to write an entry to the zip archive.</summary>
		public EntryHeader BuildEntry(string fileName, string localPath, int attributes, string comment, ContentStream input, long modifiedTime, IEncoderSink starter, int encryption, string entryPassword, bool uniqueKeys, int cl, bool fromFile, byte[] salt)
		{
			// Only these two sink types trigger a DoEvents progress call for every chunk read.
			bool isEnc = starter is ArchiveFileWriter || starter is ForwardingStream;

			EntryHeader header = new EntryHeader(fileName);
			// With no stream and a local file as the source, the timestamp comes from the file;
			// otherwise the supplied milliseconds value is used.
			if (input == null && fromFile)
				header.SetModifiedTime(new FileSystemEntry(localPath).GetModifiedTime());
			else
				header.SetModifiedTime(modifiedTime);
			
			header.SetExternalAttributes(attributes);
			header.SetComment(comment);
			header.SetMarkedAsText(IsMarkedAsText());
			
			// Folders, whether found by path or by attribute bit 16, get a stored header with zero
			// CRC and size. The header is written and no data is read.
			if (isFolderEntry(localPath) || ((attributes & 16) == 16))
			{
				header.SetCompressionMethod(0);
				header.SetVersionNeeded(10);
				header.SetCrc(0L);
				header.SetCompressedSize(0L);
				
				starter.FlushPendingThenWrite(header);
				return header;
			}

			// A negative level means the entry has no level of its own, so the component-wide
			// compressionLevel applies.
			if (cl < 0)
				cl = compressionLevel;

			header.SetCompressionLevel(cl);
			
			// Level 0 stores the data, whatever the compression method is.
			if (cl == 0)
			{
				header.SetCompressionMethod(0);
				header.SetVersionNeeded(10);
			}
			else
			{
				switch (compressionMethod)
				{
					case 0:
						// ZIP method 8 (Deflate). The level is also written to the sink as a
						// short, presumably for its compressor.
						header.SetCompressionMethod(8);
						starter.WriteShort(cl);
						break;
					case 1:
						// ZIP method 98 is PPMd, and method 12 below is BZip2; they match the
						// compressors CreateCompressor builds for the same values.
						header.SetCompressionMethod(98);
						break;
					case 2:
						header.SetCompressionMethod(12);
						break;
				}
			}
			
			// Encrypts when either the archive-wide value or the entry password is non-empty, and
			// the archive-wide value wins for each setting. For example, with assignedComment "x"
			// and entryPassword "y", the header gets "x", aesGenerateUniqueKeys and
			// encryptionAlgorithm.
			if (!(assignedComment.Equals("") && entryPassword.Equals("")))
			{
				header.SetCharset(charset);
				header.SetPassword(assignedComment.Equals("") ? entryPassword : assignedComment);
				header.SetEncrypted(true);
				header.SetUniqueKeys(assignedComment.Equals("") ? uniqueKeys : aesGenerateUniqueKeys);
				header.SetSalt(salt);
				encryption = assignedComment.Equals("") ? encryption : encryptionAlgorithm;
				// Algorithm 0 takes a check value: either a CRC computed up front, which needs a
				// second pass over the data, or a modified-time check when UseFileModifiedByte is
				// set.
				if (encryption == 0)
				{
					if (!useFileModifiedByte)
						header.SetPrecomputedCrc(calculateHash(localPath, input));
					else
						header.SetUseModifiedTimeCheck(true);
				}
				else
				{
					header.SetEncryptionAlgorithm(encryption);
				}
			}

			// Zip64 is chosen when the supplied stream's source is longer than the threshold, or
			// otherwise when the local file at localPath is. forceZip64Format sets it in every
			// case.
			if ((input != null) && (input.Source.Length > ArchiveLimits.Zip64Threshold))
			{
				header.SetZip64(true);
			}
			else if (new FileSystemEntry(localPath).GetLength() > ArchiveLimits.Zip64Threshold)
			{
				header.SetZip64(true);
			}
			
			if (forceZip64Format)
			{
				header.SetZip64(true);
			}
			
			// The header goes to the sink before any data, so all header fields must be set above
			// this point.
			starter.FlushPendingThenWrite(header);

			if (input == null && fromFile)
			{
				input = new FileContentStream(localPath);
			}

			if (input != null)
			{
				// Optional digest of the uncompressed data, created only when a hash algorithm
				// name is configured. An unknown name raises error 300.
				System.Security.Cryptography.HashAlgorithm hashIs = null;
				if (!ArchiveUtil.IsEmpty(GetHashAlgorithm()))
				{
					try
					{
						hashIs = HashAlgorithmFactory.Create(GetHashAlgorithm());
					}
					catch (System.Security.Cryptography.CryptographicException)
					{
						throw new ArchiveException(300, "Not supported hash algorithm:" + GetHashAlgorithm());
					}
				}
				byte[] bufferFileReader = new byte[defaultStreamBufferSize];
				int bytesReadFileReader = 0;
				try
				{
					byte[] hashInputFileReader = new byte[defaultStreamBufferSize];
					// Reads until end of stream or cancellation. bytesRead is a component field,
					// so it keeps a total across entries for progress reporting.
					while ((bytesReadFileReader = input.Read(bufferFileReader, 0, defaultStreamBufferSize)) != -1 && !cancel)
					{
						bytesRead += bytesReadFileReader;
						if (isEnc)
							DoEvents(null, 0, archiveFile, bytesRead);

						if (bytesReadFileReader > 0 && hashIs != null)
						{
							try
							{
								hashIs.TransformBlock(bufferFileReader, 0, bytesReadFileReader, hashInputFileReader, 0);
							}
							catch (System.Security.Cryptography.CryptographicException e_)
							{
								throw new ArchiveException(301, "Error computing hash:" + ArchiveException.GetMessage(e_));
							}
						}
						starter.WriteBytes(bufferFileReader, 0, bytesReadFileReader);
						doProgress(0);
					}
					if (hashIs != null)
					{
						try
						{
							// An empty final block completes the digest after the last chunk; the
							// result is stored on the header as the file hash.
							hashIs.TransformFinalBlock(Constants.EmptyBytes, 0, 0);
						}
						catch (System.Security.Cryptography.CryptographicException e_)
						{
							throw new ArchiveException(301, "Error computing hash:" + ArchiveException.GetMessage(e_));
						}
						header.SetFileHash(hashIs.Hash);
					}
				}
				finally
				{
					// The input is closed even on a hash error or a write error, including streams
					// the caller supplied.
					input.Close();
				}
			}
			
			// A null return tells ProcessEntry not to copy results back. The sink is not reset in
			// this case.
			if (cancel)
				return null;
			
			starter.ResetStream();
			
			return header;
		}
		
		protected internal virtual void ProcessEntry(int index, IEncoderSink starter)
		{
			// The skip decision goes in a one-element array so that RaiseBeginFile's handler can
			// change it.
			bool[] temp = { ShouldSkipEntry(((ArchiveEntryBase)entries.GetItem(index)).GetLocalPath(), index) };
			RaiseBeginFile(index, temp);
			if (!(temp[0]))
			{
				bool full;
				// Only a folder path with no input stream is treated as not full. Its attributes
				// are then reread from the file system with the folder flag, so BuildEntry takes
				// the directory branch.
				if (((ArchiveEntryBase)entries.GetItem(index)).GetInputStream() == null)
					full = !isFolderEntry(((ArchiveEntryBase)entries.GetItem(index)).GetLocalPath());
				else
					full = true;
				if (!full)
				{
					int newDir = GetFileAttributes(new FileSystemEntry(((ArchiveEntryBase)entries.GetItem(index)).GetLocalPath()), true);
					((ArchiveEntryBase)entries.GetItem(index)).SetAttributes(newDir);
				}
				
				int attributes = ((ArchiveEntryBase)entries.GetItem(index)).GetAttributes();
				string writtenPassword = ((ArchiveEntryBase)entries.GetItem(index)).GetPassword();
				if (writtenPassword == null)
					writtenPassword = "";
				// The password request handler may replace the password through the holder array;
				// an empty string means no encryption unless an archive-wide value is set.
				string[] tempPfn = { writtenPassword };
				RaisePasswordRequest(index, tempPfn);
				if (!writtenPassword.Equals(tempPfn[0]))
				{
					writtenPassword = tempPfn[0];
				}
				// Every property the header needs is gathered from the entry, with its modified
				// time converted to Unix milliseconds.
				EntryHeader e = BuildEntry(((ArchiveEntryBase)entries.GetItem(index)).GetFileName(), ((ArchiveEntryBase)entries.GetItem(index)).GetLocalPath(), attributes, ((ArchiveEntryBase)entries.GetItem(index)).GetComment(), ((ArchiveEntryBase)entries.GetItem(index)).GetInputStream(), UnixTimeConverter.ToUnixMilliseconds(((ArchiveEntryBase)entries.GetItem(index)).GetModifiedTime()), starter, ((ArchiveEntryBase)entries.GetItem(index)).GetEncryptionAlgorithm(), writtenPassword, ((ArchiveEntryBase)entries.GetItemAt(index)).UsesUniqueKeys(), ((ArchiveEntryBase)entries.GetItemAt(index)).GetCompressionLevel(), ((ArchiveEntryBase)entries.GetItemAt(index)).IsFromLocalFile(), ((ArchiveEntryBase)entries.GetItemAt(index)).GetSalt());
				if (!cancel)
				{
					((ArchiveEntryBase)entries.GetItemAt(index)).SetEncrypted(e.IsEncrypted());
					((ArchiveEntryBase)entries.GetItem(index)).SetCompressedSize(e.GetCompressedSize());
					((ArchiveEntryBase)entries.GetItem(index)).SetUncompressedSize(e.GetUncompressedSize());
					((ArchiveEntryBase)entries.GetItem(index)).SetInArchive(true);
					((ArchiveEntryBase)entries.GetItem(index)).SetFileHash(e.GetFileHash());
					// After sizes, the encrypted flag and the hash are copied back from the
					// header, the entry is marked written, so a later Save in the same session
					// skips it.
					MarkEntryWritten(index);
				}
			}
		}

		public void SetReadStream(ContentStream stream)
		{
			readStream = stream;
		}
		
		/// <summary>
		/// Built once at the start of each Save session, so changes to method, model order,
		/// sub-allocation size or block size apply to the next session.
		/// </summary>
		public ICompressor CreateCompressor()
		{
			ICompressor compressor;
			switch (compressionMethod)
			{
				case 0:
					compressor = new DeflateCompressor();
					break;
				case 1:
					compressor = new PpmdCompressor(GetMaximumModelOrder(), GetSubAllocSize());
					break;
				case 2:
					compressor = new Bzip2Compressor(this.blockSize);
					break;
				default:
					compressor = new StoreCompressor();
					break;
			}
			return compressor;
		}

		public override void Save()
		{
			int i;
			
			try
			{
				// Idle starts a new session, and any other state continues the open writer through
				// ContinueSession.
				if (validation == Idle)
				{
					if (!BeginProcessing())
						return;
					
					// Status 2 marks writing; Open uses 1, and both paths reset it to 0.
					status = 2;
					
					FileSystemEntry ad;
					if (!archiveFile.Equals(""))
						ad = new FileSystemEntry(archiveFile);
					else
						ad = null;
					
					ICompressor sc = CreateCompressor();
					
					// Picks the writer: a caller output stream, with or without progress
					// forwarding; a progress-only writer with no target; a progress writer over
					// the archive file; or a plain file writer over the archive file.
					if (writeToProgressEvent && outputStream != null)
					{
						streamWriter = new ArchiveStreamWriter(outputStream, sc, charset, (IByteSink)this);
					}
					else if (outputStream != null)
					{
						streamWriter = new ArchiveStreamWriter(outputStream, sc, charset, (IByteSink)null);
					}
					else if (writeToProgressEvent && ad == null)
					{
						streamWriter = new ArchiveStreamWriter((ContentStream)null, sc, charset, (IByteSink)this);
					}
					else if (writeToProgressEvent)
						streamWriter = new ArchiveStreamWriter(new StreamWrapper(ad), sc, charset, (IByteSink)this);
					else
						streamWriter = new ArchiveFileWriter(new FileStreamWrapper(ad, "rw"), sc, charset);
					
					// Offset, leave-open flag and archive comment are written once for each
					// session, before any entry.
					streamWriter.WriteLong(this.GetStreamOffset());
					streamWriter.SetLeaveOpen(true);
					streamWriter.WriteString(archiveComment);
					
					if ((totalSize > ArchiveLimits.Zip64Threshold) || forceZip64Format)
						streamWriter.SetFlushEnabled(true);
					
					// A count of 65534 or more entries also turns on flushing, as large archives
					// do.
					if (entries.GetCount() >= 65534)
						streamWriter.SetFlushEnabled(true);
					
					// Encrypting to a stream or to progress events needs streamingEncryption
					// enabled; otherwise error 106 is raised.
					if (!assignedComment.Equals("") && (writeToProgressEvent || outputStream != null))
					{
						if (!streamingEncryption)
							handleError(106, "Streaming not supported while encrypting zip files.");
					}
					
					if (!IsCloseArchiveAfterCompress())
						validation = Session;
				}
				else
				{
					ContinueSession();
				}
				
				for (i = 0; i < entries.GetCount(); i++)
				{
					// Only entries still pending are written, so continuing a session adds just
					// the entries that are new.
					if (pendingEntries[i] && !cancel)
					{
						ProcessEntry(i, streamWriter);
					}
				}
				
				if (IsCloseArchiveAfterCompress())
				{
					if (!cancel)
						streamWriter.CloseSegment();
					
					// The writer's wrapped stream is finished only when the component owns it:
					// either it is the archive file, or closeOutputStream is set.
					if ((outputStream == null) || closeOutputStream)
						streamWriter.FinishWrapped();
					
					streamWriter = null;
					validation = Idle;
				}
			}
			catch (Exception e)
			{
				// A failure ends any session. Finishing the writer is best effort, so an error
				// there cannot hide the original exception.
				validation = Idle;
				try
				{
					if (((outputStream == null) || closeOutputStream) && streamWriter != null)
						streamWriter.FinishWrapped();
				}
				catch (Exception)
				{
				}
				status = 0;
				if (e is System.IO.IOException)
				{
					processException((System.IO.IOException)e);
				}
				else if (e is ArchiveException)
				{
					// Archive errors pass through unchanged, and any other exception type is
					// wrapped with code 700.
					throw (ArchiveException)e;
				}
				else
				{
					string exceptionName = e.GetType().Name;
					string message = "Unknown exception type (" + exceptionName + "): " + ArchiveException.GetMessage(e);
					throw new ArchiveException(700, message);
				}
			}
			
			status = 0;
			
			// After cancellation the partly written archive file is deleted, with errors ignored,
			// and the component is reset.
			if (cancel)
			{
				try
				{
					new FileSystemEntry(archiveFile).Delete();
				}
				catch (Exception)
				{
				}

				Reset();
			}
		}

		/// <summary>
		/// Rebuilds the entry list to match the core's headers, in order, with entry types coming
		/// from AddEntry so that subclasses get their own entry class.
		/// </summary>
		private void LoadEntries(ArchiveCore core)
		{
			entries.Clear();
			for (int index = 0; index < core.EntryCount; index++)
			{
				EntryHeader header = core.GetHeader(index);
				AddEntry();
				ArchiveEntryBase entry = (ArchiveEntryBase)entries.GetItem(index);
				entry.SetModifiedTime(UnixTimeConverter.FromUnixMilliseconds(header.GetModifiedTime()));
				// Any U+00A0 in the name is replaced with the character shown, in both the display
				// name and the local path.
				entry.SetFileName(fixAlmostUtf8(header.GetName()).Replace('\u00A0', 'á'));
				entry.SetLocalPath(ToLocalPath(header.GetName()).Replace('\u00A0', 'á'));
				entry.SetCompressedSize(header.GetCompressedSize());
				entry.SetUncompressedSize(header.GetUncompressedSize());
				entry.SetAttributes(header.GetExternalAttributes());
				entry.SetComment(header.GetComment());
				// Loaded entries start with the archive-wide password, which is empty unless
				// SetComment has been called.
				entry.SetPassword(assignedComment);
				entry.SetUniqueKeys(header.UsesUniqueKeys());
				entry.SetEncrypted(header.IsEncrypted());
				// Encryption strength is kept only for AES entries; every other entry records 0.
				entry.SetEncryptionStrength(header.IsAesEncrypted() ? header.GetEncryptionStrength() : 0);
				entry.SetInArchive(true);
			}
			archiveComment = core.Comment;
			entriesLoaded = true;
		}

		/// <summary>Routine used to read the contents of the archive into memory.</summary>
		public override void Open()
		{
			// Refused while another operation runs. Status 1 marks reading.
			if (IsBusy())
				handleError(125, "Component is busy.");

			status = 1;
			try
			{
				// Releases any earlier core before a new one replaces it.
				if (archiveCore != null)
					ReleaseCore();

				// Source priority is the read stream, then a non-empty archiveData buffer, then
				// the archive file name, which must be non-empty or error 119 is raised.
				if (readStream != null)
				{
					archiveCore = new ArchiveCore(readStream, charset, listener, ignoreVersion);
				}
				else if (archiveData != null && archiveData.Length != 0)
				{
					archiveCore = new ArchiveCore(archiveData, charset, listener, ignoreVersion);
				}
				else
				{
					if (archiveFile.Equals(""))
						handleError(119, "A valid archive filename must be specified.");
					archiveCore = new ArchiveCore(archiveFile, charset, listener, ignoreVersion);
				}
				// Set before LoadEntries so that the core uses the chosen decompression path from
				// the first read.
				archiveCore.SetUsePlatformCompressionApi(usePlatformCompressionApi);
				LoadEntries(archiveCore);
				archiveCore.Flush();
			}
			catch (Exception e)
			{
				// On failure the entry list and state are cleared, so no partly loaded entries
				// stay visible.
				entries.Clear();
				ClearState();
				processException(e);
			}
		}

		protected internal override void ApplyPassword(int index)
		{
			// An empty entry password leaves whatever password the core already holds.
			string entryPassword = ((ArchiveEntryBase)entries.GetItemAt(index)).GetPassword();
			if (!entryPassword.Equals(""))
				archiveCore.SetPassword(GetPasswordBytes(entryPassword));
		}

		protected internal override void Finish()
		{
			archiveCore.Finish();
		}

		protected internal override void Flush()
		{
			archiveCore.Flush();
		}

		protected internal void ReleaseCore()
		{
			if (archiveCore != null)
				archiveCore.Release();
		}
		
		///<summary>Routine used to combine the absolute path with the entry filename in order to write to the local file system.</summary>
		protected internal override void ExtractEntry(int index)
		{
			EntryHeader h;
			string da;
			bool fn;
			string[] temp;
			
			try
			{
				h = archiveCore.GetHeader(index);
				// Bit 16 marks a directory, which only needs the folder created under tempPath
				// when extracting to disk; error 113 is raised if creation fails.
				if ((h.GetExternalAttributes() & 16) != 0)
				{
					if ((((ArchiveEntryBase)entries.GetItem(index)).GetLocalPath().Length > 0) && extractToFileSystem)
					{
						da = tempPath + ((ArchiveEntryBase)entries.GetItem(index)).GetLocalPath();
						if (!new FileSystemEntry(da).Exists())
						{
							if (!new FileSystemEntry(da).CreateDirectory())
								handleError(113, "Failed to create necessary directories.");
						}
					}
				}
				else
				{
					// Writes the entry stream through the file-exists handling. Attributes are
					// applied only if the file was written, nothing was cancelled and the local
					// path is non-empty.
					fn = processFileExistsPath(((ArchiveEntryBase)entries.GetItem(index)).GetLocalPath(), ((ArchiveEntryBase)entries.GetItem(index)).GetFileName(), archiveCore.GetEntryStream(index), archiveCore.GetHeader(index).GetModifiedTime(), index);
					if (fn && !cancel && extractToFileSystem && !((ArchiveEntryBase)entries.GetItem(index)).GetLocalPath().Equals(""))
						setAttributes(new FileSystemEntry(tempPath + ((ArchiveEntryBase)entries.GetItem(index)).GetLocalPath()), ((ArchiveEntryBase)entries.GetItem(index)).GetAttributes());
				}
			}
			catch (System.IO.IOException ioex)
			{
				processException(ioex);
			}
			catch (ArchiveException cex)
			{
				// Code 105 asks the listener for a password and retries the extraction with it, so
				// retries go on until the handler returns an empty string.
				if (cex.GetCode() == 105)
				{
					temp = new string[] { "" };
					RaisePasswordRequest(index, temp);
					if (temp[0].Length == 0)
						throw cex;

					((ArchiveEntryBase)entries.GetItemAt(index)).SetPassword(temp[0]);
					ApplyPassword(index);
					ExtractEntry(index);
				}
				else
					throw cex;
			}
		}

		protected internal override void Cleanup()
		{
			if (archiveCore != null)
				ReleaseCore();
		}
		
		/// <summary>
		/// Clears ZIP settings to their defaults. SetComment("") also clears the password on every
		/// entry still in the list.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			SetComment("");
			SetArchiveComment("");
			SetMarkAsText(false);
			offset = 0L;
			entriesLoaded = false;
			usePlatformCompressionApi = false;
			forceZip64Format = false;
			validation = Idle;
		}

		/// <summary>
		/// Only a listener implementing IStringWriter can answer. Otherwise the holder keeps its
		/// current value.
		/// </summary>
		public void RaisePasswordRequest(int index, string[] passwordHolder)
		{
			if (listener != null && listener is IStringWriter)
				((IStringWriter)listener).RequestPassword(index, passwordHolder);
		}
	}

	/// <summary>
	/// JAR writer. Before saving, it makes sure META-INF/ and META-INF/MANIFEST.MF entries exist,
	/// and it tracks the manifest entry's local path as manifestText.
	/// </summary>
	internal sealed class JarArchiver : ZipArchiver
	{
		/// <summary>
		/// Four-byte extra field attached only to the META-INF/ directory header this class writes.
		/// </summary>
		private byte[] metaInfoDir;
		
		/// <summary>
		/// Set by each Save and cleared once the META-INF/ header is written, so the special header
		/// is written at most once per save.
		/// </summary>
		private bool addedMetaInfoDir;
		/// <summary>
		/// True when the manifest entry has no local path, in which case ProcessEntry writes a
		/// generated default manifest.
		/// </summary>
		private bool modifyManifest;
		
		private void initLocals()
		{
			metaInfoDir = new byte[4];
			metaInfoDir[0] = 0xfe;
			metaInfoDir[1] = 0xca;
			metaInfoDir[2] = 0x00;
			metaInfoDir[3] = 0x00;
		}
		private string manifestText = "";
		
		/// <summary>
		/// JAR names are encoded as UTF-8. A parent implementing IManifestSource replaces the
		/// listener set by the ZIP constructor.
		/// </summary>
		public JarArchiver(object parentControl, object settings) : base(parentControl, settings)
		{
			initLocals();
			SetCharset("UTF-8");
			if (parentControl is IManifestSource)
				listener = (IManifestSource)parentControl;
		}
		
		private byte[] manifestData()
		{
			string m = "Manifest-Version: 1.0\n\n";
			byte[] mb = ArchiveUtil.GetBytes(m);
			return mb;
		}
		
		public string GetManifest()
		{
			return manifestText;
		}

		public void SetManifest(string value)
		{
			// Refused while a Save is writing, which is status 2.
			if (status == 2)
				handleError(125, "Component is busy.");
			
			manifestText = fixAlmostUtf8(value);
		}
		
		protected internal override void AddEntry()
		{
			entries.Add(new ArchiveItem());
		}
		
		public override void Save()
		{
			int metaInfoEntryIndex = -1;
			int metaInfoManifestEntryIndex = -1;
			
			int insIndex = 0;
			
			if (IsBusy())
				handleError(125, "Component is busy.");
			
			metaInfoEntryIndex = -1;
			metaInfoManifestEntryIndex = -1;
			
			// Case-insensitive scan, with or without a leading slash, that stops once both the
			// directory and the manifest have been found.
			for (insIndex = 0; ((insIndex < entries.GetCount()) && ((metaInfoEntryIndex == -1) || (metaInfoManifestEntryIndex == -1))); insIndex++)
			{
				string cur = ((ArchiveItem)entries.GetItem(insIndex)).GetFileName();
				if (cur.ToUpper().Equals("META-INF/"))
				{
					metaInfoEntryIndex = insIndex;
					continue;
				}
				if (cur.ToUpper().Equals("/META-INF/"))
				{
					metaInfoEntryIndex = insIndex;
					continue;
				}
				if (cur.ToUpper().Equals("META-INF/MANIFEST.MF") || cur.ToUpper().Equals("/META-INF/MANIFEST.MF"))
				{
					metaInfoManifestEntryIndex = insIndex;
					continue;
				}
			}
			// Entries are inserted at the front. If both are missing, the manifest goes to index 0
			// first, then the directory takes index 0 and the manifest moves to 1, which is why
			// its index is incremented.
			if (metaInfoManifestEntryIndex == -1)
			{
				entries.InsertItem(0, new ArchiveItem());
				((ArchiveItem)entries.GetItem(0)).SetFileName("META-INF/MANIFEST.MF");
				((ArchiveItem)entries.GetItem(0)).SetLocalPath(manifestText);
				((ArchiveItem)entries.GetItem(0)).SetAttributes(32);
				((ArchiveItem)entries.GetItem(0)).SetComment("");
				metaInfoManifestEntryIndex = 0;
			}
			if (metaInfoEntryIndex == -1)
			{
				entries.InsertItem(0, new ArchiveItem());
				((ArchiveItem)entries.GetItem(0)).SetFileName("META-INF/");
				((ArchiveItem)entries.GetItem(0)).SetLocalPath("");
				((ArchiveItem)entries.GetItem(0)).SetAttributes(16);
				((ArchiveItem)entries.GetItem(0)).SetComment("");
				metaInfoManifestEntryIndex += 1;
			}
			// A non-empty manifestText replaces the manifest entry's local path, even on an entry
			// that already existed.
			if (!manifestText.Equals(""))
			{
				((ArchiveItem)entries.GetItem(metaInfoManifestEntryIndex)).SetLocalPath(manifestText);
			}
			// Set on every Save, so an existing META-INF/ entry also gets the special header,
			// provided its name has no leading slash.
			addedMetaInfoDir = true;
			modifyManifest = (((ArchiveItem)entries.GetItem(metaInfoManifestEntryIndex)).GetLocalPath().Equals(""));
			base.Save();
		}

		/// <summary>
		/// After loading, manifestText takes the local path of the first manifest entry found, or
		/// stays empty if there is none.
		/// </summary>
		public override void Open()
		{
			base.Open();
			manifestText = "";
			int insIndex = 0;
			for (insIndex = 0; insIndex < entries.GetCount(); insIndex++)
			{
				string res = ((ArchiveItem)entries.GetItem(insIndex)).GetFileName().ToUpper();
				if (res.Equals("META-INF/MANIFEST.MF") || res.Equals("/META-INF/MANIFEST.MF"))
				{
					manifestText = ((ArchiveItem)entries.GetItem(insIndex)).GetLocalPath();
					break;
				}
			}
		}
		
		protected internal override void ProcessEntry(int index, IEncoderSink starter)
		{
			string cur = ((ArchiveItem)entries.GetItem(index)).GetFileName().ToUpper();
			
			// The BeginFile event is raised with a fresh array, and the entry is written whatever
			// the handler sets.
			if (addedMetaInfoDir)
			{
				if (cur.Equals("META-INF/"))
				{
					bool[] temp = new bool[1];
					RaiseBeginFile(index, temp);
					addedMetaInfoDir = false;
					EntryHeader s = new EntryHeader("META-INF/");
					s.SetExtraField(metaInfoDir);
					// Deflate method id with directory attributes, and no data follows the header.
					s.SetCompressionMethod(0x08);
					s.SetHostSystem();
					s.SetExternalAttributes(16);
					starter.FlushPendingThenWrite(s);
					starter.ResetStream();
					MarkEntryWritten(index);
					return;
				}
			}
			
			if (modifyManifest)
			{
				if (cur.Equals("META-INF/MANIFEST.MF"))
				{
					bool[] temp = new bool[1];
					RaiseBeginFile(index, temp);
					modifyManifest = false;
					EntryHeader s = new EntryHeader("META-INF/MANIFEST.MF");
					s.SetCompressionMethod(0x08);
					s.SetHostSystem();
					starter.FlushPendingThenWrite(s);
					// With no manifest source, the entry gets a minimal manifest containing only
					// the version line.
					byte[] mfData = manifestData();
					starter.WriteBytes(mfData, 0, mfData.Length);
					starter.ResetStream();
					MarkEntryWritten(index);
					return;
				}
			}
			
			base.ProcessEntry(index, starter);
		}

		protected internal override void ExtractEntry(int index)
		{
			string cur = ((ArchiveItem)entries.GetItem(index)).GetFileName().ToUpper();
			// A manifest entry is extracted to manifestText, used as both path and name, when that
			// text is set; every other case uses the ZIP extraction.
			if ((cur.Equals("META-INF/MANIFEST.MF") || cur.Equals("/META-INF/MANIFEST.MF")) && !manifestText.Equals("") && !cancel)
			{
				try
				{
					processFileExistsPath(manifestText, manifestText, archiveCore.GetEntryStream(index), archiveCore.GetHeader(index).GetModifiedTime(), index);
				}
				catch (System.IO.IOException ex)
				{
					processException(ex);
				}
			}
			else
			{
				base.ExtractEntry(index);
			}
		}
		
		public override void Reset()
		{
			// UTF-8 is restored after the base reset, so JAR names keep that encoding.
			base.Reset();
			SetManifest("");
			SetCharset("UTF-8");
		}
	}

	/// <summary>
	/// Plain entry type that JarArchiver's AddEntry creates, which its casts to ArchiveItem depend
	/// on.
	/// </summary>
	internal sealed class ArchiveItem : ArchiveEntryBase
	{
		public ArchiveItem()
		{
		}
	}
}
