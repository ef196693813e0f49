/*
 * Compresses a list of entries into a zip archive and reads one back for extraction. For writing,
 * ExecuteOperation builds activeSink around an encoder from CreateCompressor, and SaveEntry then
 * runs for each included entry. SaveEntry calls WriteEntry, which flushes a header and copies the
 * data. For reading, OpenArchive builds the Writer reader, and LoadEntries copies its headers into
 * entries through the overridable CreateEntry. ProcessEntry extracts one entry at a time and
 * retries on a password error. writerState lets activeSink stay open across runs.
 */
namespace SqlFunctions {
	internal class ZipArchive : ArchiveFileSet, IByteSink {
		/// <summary>
		/// Reader over the opened archive, kept suspended between uses. FinishArchive and
		/// CheckPassword call Reload on it, CompleteArchive and CheckPassword call Suspend, and
		/// FlushWriter calls Resume.
		/// </summary>
		protected internal ZipArchiveReader Writer;

		/// <summary>
		/// Receives bytes from a ZipStreamWriter that ExecuteOperation built with this object as
		/// its IByteSink, and reports them through WriteBlock with the running bytesProcessed
		/// total.
		/// </summary>
		public void Write(byte[] buffer, int offset, int count)
		{
			this.WriteBlock(buffer, count, archiveName, base.bytesProcessed);
		}
		
		public void SetStartingOffset(long offset)
		{
			startingOffset = offset;
		}
		
		public long GetStartingOffset()
		{
			return startingOffset;
		}
		
		/// <summary>
		/// Stores the archive password, with null becoming empty, and copies it to every current
		/// entry. In WriteEntry, a non-empty archive password overrides each entry's own password,
		/// algorithm and unique-key choice.
		/// </summary>
		public virtual void RunOnList(string value)
		{
			password = value == null ? "" : value;
			for (int i = 0; i < entries.F(); i++) {
				((ZipEntry)entries.K(i)).J(password);
			}
		}
		
		public bool GetCloseArchiveAfterCompress()
		{
			return closeArchiveAfterCompress;
		}
		
		public void SetCloseArchiveAfterCompress(bool value)
		{
			closeArchiveAfterCompress = value;
		}
		
		/// <summary>
		/// Returns compressionMethod, which selects the encoder in CreateCompressor and the header
		/// method in WriteEntry: 0 gives 8, 1 gives 98 and 2 gives 12.
		/// </summary>
		public int Abort()
		{
			return compressionMethod;
		}
		
		public void SetCompressionMethod(int value)
		{
			compressionMethod = value;
		}
		
		public int GetSubAllocSize()
		{
			return subAllocSize;
		}
		
		public void SetCompressionLevel(int value)
		{
			subAllocSize = value;
		}
		
		/// <summary>
		/// Returns maximumModelOrder (default 16), the first PpmdStreamEncoder argument;
		/// GetOption's writetoprogressevent branch calls IsOutputToStream through an
		/// ArchiveOperationBase cast instead of this method.
		/// </summary>
		public int IsOutputToStream()
		{
			return maximumModelOrder;
		}
		
		public void SetMaximumModelOrder(int value)
		{
			maximumModelOrder = value;
		}
		
		public void SetComment(string value)
		{
			if (value == null) {
				value = "";
			}
			Comment = value;
		}
		
		public HeaderList GetEntries()
		{
			return entries;
		}

		protected internal override void CreateEntry()
		{
			entries.Add(new CloneableState());
		}
		
		private byte[] GetPasswordBytes(string value)
		{
			byte[] bytes;
			if (value.Equals("")) {
				bytes = new byte[0];
			} else if (encodingName.Equals("")) {
				bytes = StringHelper.ta(value);
			} else {
				bytes = StringHelper.Cd(value, encodingName);
			}
			return bytes;
		}
		
		public void SetMarkAsText(bool value)
		{
			markAsText = value;
		}

		public bool GetMarkAsText()
		{
			return markAsText;
		}

		public void SetStreamingEncryption(bool value)
		{
			streamingEncryption = value;
		}

		/// <summary>
		/// Returns streamingEncryption; the busy checks in OpenArchive and JarArchive call IsBusy
		/// through base or an ArchiveOperationBase cast instead of this method.
		/// </summary>
		public bool IsBusy()
		{
			return streamingEncryption;
		}

		public void SetAesGenerateUniqueKeys(bool value)
		{
			aesGenerateUniqueKeys = value;
			for (int i = 0; i < entries.F(); i++) {
				((ZipEntry)entries.K(i)).b(value);
			}
		}
		
		public bool GetAesGenerateUniqueKeys()
		{
			return aesGenerateUniqueKeys;
		}
		
		public override void SetArchiveName(string value)
		{
			base.SetArchiveName(value);
			archiveBytes = null;
		}

		/// <summary>
		/// For each known key, a setting with no assignment returns the current value as text,
		/// while an assignment stores the value and returns an empty string. Unknown keys go to the
		/// base. Files.* keys address an entry by setting.GetIndex(). Files.FileHash and
		/// VerifyPassword only answer reads.
		/// </summary>
		protected internal override string GetOption(IniSetting setting)
		{
			byte[] salt;
			if (setting.KeyMatches("StartingOffset")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(GetStartingOffset());
				}
				SetStartingOffset(setting.GetLong());
			} else if (setting.KeyMatches("markastext")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(this.GetMarkAsText());
				}
				this.SetMarkAsText(setting.GetBool());
			} else if (setting.KeyMatches("writetoprogressevent")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(((ArchiveOperationBase)this).IsOutputToStream());
				}
				SetOutputToStream(setting.GetBool());
			} else if (setting.KeyMatches("enablestreamingencryption")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(IsBusy());
				}
				SetStreamingEncryption(setting.GetBool());
			} else if (setting.KeyMatches("aesgenerateuniquekeys")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(GetAesGenerateUniqueKeys());
				}
				SetAesGenerateUniqueKeys(setting.GetBool());
			} else if (setting.KeyMatches("ignoreversion")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(ignoreVersion);
				}
				ignoreVersion = setting.GetBool();
			} else if (setting.KeyMatches("Files.CompressionLevel")) {
				if (setting.HasNoAssignment() && setting.GetIndex() < entries.F()) {
					return string.Concat(((CloneableState)entries.K(setting.GetIndex())).K());
				}
				((CloneableState)entries.K(setting.GetIndex())).U(setting.GetInt());
			} else if (setting.KeyMatches("Files.Salt")) {
				if (setting.HasNoAssignment() && setting.GetIndex() < entries.F()) {
					salt = ((CloneableState)entries.K(setting.GetIndex())).z();
					return StringHelper.tU(StringHelper.l(8, salt));
				}
				salt = StringHelper.C(8, StringHelper.tl(setting.GetStringValue()));
				((CloneableState)entries.K(setting.GetIndex())).h(salt);
			} else if (setting.KeyMatches("UseFileModifiedByte")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(this.useFileModifiedByte);
				}
				this.useFileModifiedByte = setting.GetBool();
			} else if (setting.KeyMatches("InheritPermissions")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(inheritPermissions);
				}
				inheritPermissions = setting.GetBool();
			} else if (setting.KeyMatches("CompressionMethod")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(this.Abort());
				}
				SetCompressionMethod(setting.GetInt());
			} else if (setting.KeyMatches("SubAllocSize")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(this.GetSubAllocSize());
				}
				SetCompressionLevel(setting.GetInt());
			} else if (setting.KeyMatches("MaximumModelOrder")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(this.IsOutputToStream());
				}
				this.SetMaximumModelOrder(setting.GetInt());
			} else if (setting.KeyMatches("BlockSize")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(blockSize);
				}
				blockSize = setting.GetInt();
			} else if (setting.KeyMatches("CloseArchiveAfterCompress")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(GetCloseArchiveAfterCompress());
				}
				this.SetCloseArchiveAfterCompress(setting.GetBool());
			} else if (setting.KeyMatches("Files.FileHash")) {
				if (setting.HasNoAssignment() && setting.GetIndex() < entries.F()) {
					return ((CloneableState)entries.K(setting.GetIndex())).lx();
				}
			} else if (setting.KeyMatches("forceZip64Format")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(forceZip64);
				}
				forceZip64 = setting.GetBool();
			} else if (setting.KeyMatches("usePlatformCompressionApi")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(usePlatformCompressionApi);
				}
				usePlatformCompressionApi = setting.GetBool();
			} else if (setting.KeyMatches("EnableDeleteFileEvents")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(this.enableDeleteFileEvents);
				}
				this.enableDeleteFileEvents = setting.GetBool();
			} else if (setting.KeyMatches("VerifyPassword")) {
				if (setting.HasNoAssignment()) {
					int index = setting.GetIndex();
					return string.Concat(this.CheckPassword(index));
				}
			} else if (setting.KeyMatches("UseIBM437AsDefaultEncoding")) {
				if (setting.HasNoAssignment()) {
					return string.Concat(useIbm437);
				}
				useIbm437 = setting.GetBool();
			} else {
				return base.GetOption(setting);
			}
			return "";
		}

		private byte[] archiveBytes = null;
		protected internal string Comment = "";
		internal bool markAsText = false;
		internal bool streamingEncryption = false;
		internal bool aesGenerateUniqueKeys = false;
		private bool ignoreVersion = false;
		private bool useFileModifiedByte = false;
		private bool inheritPermissions = false;
		private string password = "";
		private int encryptionAlgorithm = 0;
		private long startingOffset = 0L;
		private int compressionMethod = 0;
		private int subAllocSize = 64;
		private int maximumModelOrder = 16;
		private int blockSize = 9;
		private bool closeArchiveAfterCompress = true;
		/// <summary>
		/// With idleState, the next ExecuteOperation builds a new sink; with openState, activeSink
		/// is kept for further calls.
		/// </summary>
		private int writerState = idleState;
		private bool forceZip64 = false;
		private bool useIbm437 = false;
		private bool entriesLoaded = false;
		private bool enableDeleteFileEvents = false;
		private bool usePlatformCompressionApi = false;
		internal IStreamWriter2 activeSink = null;
		
		/// <summary>
		/// progressHandler is kept only for an IRemoteReader owner, which SetEntryPassword asks for
		/// passwords; it is also handed to each ZipArchiveReader.
		/// </summary>
		public ZipArchive(object owner, object config) : base(config)
		{
			if (owner is IRemoteReader) {
				progressHandler = (IRemoteReader)owner;
			}
		}
		
		/// <summary>
		/// With no stream, the file at path is read until wD returns -1 and then closed. With a
		/// stream, the bytes read are counted and the negated total is passed to tP. After that, a
		/// false jw() raises error 106, because WriteEntry reads the same stream again to write the
		/// data.
		/// </summary>
		private long ComputeCrc(string path, IStreamSource stream)
		{
			byte[] buffer = new byte[BufferSize];
			int read = 0;
			Crc32Calculator crc = new Crc32Calculator();
			if (stream == null) {
				FileInput input = new FileInput(path);
				while ((read = input.wD(buffer, 0, BufferSize)) != -1) {
					crc.wO(buffer, 0, read);
				}
				input.ji();
			} else {
				long total = 0L;
				while ((read = stream.wD(buffer, 0, BufferSize)) != -1) {
					total += read;
					crc.wO(buffer, 0, read);
				}
				stream.tP(-total);
				if (!stream.jw()) {
					throw new CryptoException(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
				}
			}
			return crc.js();
		}
		
		public EntryHeader WriteEntry(string entryName, string filePath, int attributes, string comment, IStreamSource stream, long modifiedTime, IStreamWriter2 sink, int algorithm, string entryPassword, bool uniqueKeys, int level, bool fromFile, byte[] salt)
		{
			// Only these sink types get per-chunk progress calls here; a ZipStreamWriter is handed
			// this object as its IByteSink instead.
			bool reportProgress = sink is ZipWriterAdapter || sink is ForwardingStream2;
			EntryHeader header = new EntryHeader(entryName);
			if (stream == null && fromFile) {
				header.fW(new FileEntry2(filePath).GetLastWriteUnixMillis());
			} else {
				header.fW(modifiedTime);
			}
			header.fQ(attributes);
			header.ft(comment);
			header.fa(this.GetMarkAsText());
			if (this.FileExists(filePath) || (attributes & 16) == 16) {
				header.y(0);
				header.fx(10);
				header.b(0L);
				header.I(0L);
				sink.FlushPending(header);
				return header;
			}
			// A negative level means the archive-wide compressionLevel, and a resulting 0 skips
			// the method switch and stores y(0); for example, level -1 with compressionLevel 0
			// takes that path.
			if (level < 0) {
				level = compressionLevel;
			}
			header.a(level);
			if (level == 0) {
				header.y(0);
				header.fx(10);
			} else {
				switch (compressionMethod) {
				case 0:
					header.y(8);
					sink.SetOffset(level);
					break;
				case 1:
					header.y(98);
					break;
				case 2:
					header.y(12);
					break;
				}
			}
			// Example: archive password "a" with entry password "b" uses "a",
			// aesGenerateUniqueKeys and encryptionAlgorithm; with an empty archive password, "b",
			// uniqueKeys and the algorithm argument are used.
			if (!password.Equals("") || !entryPassword.Equals("")) {
				header.fg(encodingName);
				header.ff(password.Equals("") ? entryPassword : password);
				header.o(true);
				header.p(password.Equals("") ? uniqueKeys : aesGenerateUniqueKeys);
				header.z(salt);
				algorithm = password.Equals("") ? algorithm : encryptionAlgorithm;
				// With algorithm 0, the CRC from ComputeCrc goes into the header before any data,
				// unless useFileModifiedByte selects W(true) instead.
				if (algorithm == 0) {
					if (!this.useFileModifiedByte) {
						header.C(ComputeCrc(filePath, stream));
					} else {
						header.W(true);
					}
				} else {
					header.K(algorithm);
				}
			}
			// A size of 4,200,000,000 bytes, taken from the stream's J length or else from the
			// file's size, is the threshold for v(true); forceZip64 sets it regardless of size.
			if (stream != null && stream.J.Length > 4200000000L) {
				header.v(true);
			} else if (new FileEntry2(filePath).Size() > 4200000000L) {
				header.v(true);
			}
			if (forceZip64) {
				header.v(true);
			}
			sink.FlushPending(header);
			if (stream == null && fromFile) {
				stream = new FileInput(filePath);
			}
			if (stream != null) {
				System.Security.Cryptography.HashAlgorithm hash = null;
				if (!StringHelper.nn(GetHashAlgorithm())) {
					try {
						hash = CipherFactory.C(GetHashAlgorithm());
					} catch (System.Security.Cryptography.CryptographicException) {
						throw new CryptoException(300, string.Concat("Not supported hash algorithm:", GetHashAlgorithm()));
					}
				}
				byte[] buffer = new byte[BufferSize];
				int read = 0;
				try {
					byte[] hashOutput = new byte[BufferSize];
					// The loop ends when wD returns -1 or aborted is set. Each chunk is added to
					// bytesProcessed, hashed when a hash exists, written to the sink and followed
					// by tm(0).
					while ((read = stream.wD(buffer, 0, BufferSize)) != -1 && !aborted) {
						base.bytesProcessed += read;
						if (reportProgress) {
							this.WriteBlock((byte[])null, 0, archiveName, base.bytesProcessed);
						}
						if (read > 0 && hash != null) {
							try {
								hash.TransformBlock(buffer, 0, read, hashOutput, 0);
							} catch (System.Security.Cryptography.CryptographicException ex) {
								throw new CryptoException(301, string.Concat("Error computing hash:", CryptoException.W(ex)));
							}
						}
						sink.WriteBlock(buffer, 0, read);
						tm(0);
					}
					if (hash != null) {
						try {
							hash.TransformFinalBlock(CryptoSettingsBase.L, 0, 0);
						} catch (System.Security.Cryptography.CryptographicException ex) {
							throw new CryptoException(301, string.Concat("Error computing hash:", CryptoException.W(ex)));
						}
						header.x(hash.Hash);
					}
				} finally {
					stream.ji();
				}
			}
			// An aborted copy returns null without calling Finish, and SaveEntry checks aborted
			// before reading the header.
			if (aborted) {
				return null;
			}
			sink.Finish();
			return header;
		}
		
		protected internal virtual void SaveEntry(int index, IStreamWriter2 sink)
		{
			bool[] status = new bool[1];
			// NotifyEntryStatus receives the same array, and the value left in it decides the
			// outcome: true skips the entry.
			status[0] = this.ValidateInputFile(((ZipEntry)entries.x(index)).o(), index);
			this.NotifyEntryStatus(index, status);
			if (status[0]) {
				return;
			}
			// When ll() is null and FileExists holds for o(), the entry's attributes are refreshed
			// from the file with GetAttributes before r() is read.
			if (((ZipEntry)entries.x(index)).ll() == null && this.FileExists(((ZipEntry)entries.x(index)).o())) {
				int fileAttributes = GetAttributes(new FileEntry2(((ZipEntry)entries.x(index)).o()), true);
				((ZipEntry)entries.x(index)).W(fileAttributes);
			}
			int attributes = ((ZipEntry)entries.x(index)).r();
			string entryPassword = ((ZipEntry)entries.x(index)).a();
			if (entryPassword == null) {
				entryPassword = "";
			}
			// The one-slot array lets SetEntryPassword supply a different password; the reply is
			// used for this write only and is not stored on the entry.
			string[] passwords = new string[1];
			passwords[0] = entryPassword;
			this.SetEntryPassword(index, passwords);
			if (!entryPassword.Equals(passwords[0])) {
				entryPassword = passwords[0];
			}
			EntryHeader header = this.WriteEntry(((ZipEntry)entries.x(index)).F(), ((ZipEntry)entries.x(index)).o(), attributes, ((ZipEntry)entries.x(index)).b(), ((ZipEntry)entries.x(index)).ll(), UnixTimeConverter.ToUnixMilliseconds(((ZipEntry)entries.x(index)).I()), sink, ((ZipEntry)entries.x(index)).T(), entryPassword, ((ZipEntry)entries.K(index)).l(), ((ZipEntry)entries.K(index)).K(), ((ZipEntry)entries.K(index)).x(), ((ZipEntry)entries.K(index)).z());
			// On success, values from the returned header are copied back to the entry before
			// NotifyEntryDone.
			if (!aborted) {
				((ZipEntry)entries.K(index)).y(header.n());
				((ZipEntry)entries.x(index)).G(header.I());
				((ZipEntry)entries.x(index)).T(header.G());
				((ZipEntry)entries.x(index)).v(true);
				((ZipEntry)entries.x(index)).q(header.K());
				base.NotifyEntryDone(index);
			}
		}
		
		public void SetInputStream(IStreamSource stream)
		{
			outputStream = stream;
		}

		/// <summary>
		/// Must agree with WriteEntry's method codes; any value other than 0, 1 or 2 falls back to
		/// DeflateEncoder.
		/// </summary>
		public EncoderBase CreateCompressor()
		{
			EncoderBase encoder;
			switch (compressionMethod) {
			case 0:
				encoder = new DeflateEncoder();
				break;
			case 1:
				encoder = new PpmdStreamEncoder(this.IsOutputToStream(), this.GetSubAllocSize());
				break;
			case 2:
				encoder = new PpmdEncoder(blockSize);
				break;
			default:
				encoder = new DeflateEncoder();
				break;
			}
			return encoder;
		}
		
		public override void ExecuteOperation()
		{
			try {
				// A new sink is built only in idleState; in openState, the existing activeSink is
				// reused and PrepareEntries runs instead.
				if (writerState == idleState) {
					if (!ValidateOutput()) {
						return;
					}
					// State 2 marks the run as busy, which JarArchive.SetManifestText checks;
					// state returns to 0 when the run ends or fails.
					state = 2;
					FileEntry2 archiveFile = !archiveName.Equals("") ? new FileEntry2(archiveName) : null;
					EncoderBase encoder = CreateCompressor();
					// With base.inputStream set, the writer targets that stream and gets this
					// object as its IByteSink only when outputToStream is set. With outputToStream
					// and no archive name, there is no target stream. With a name, it targets a
					// FileWriteStream. Otherwise a ZipWriterAdapter opens the file "rw".
					if (base.outputToStream && base.inputStream != null) {
						activeSink = new ZipStreamWriter(base.inputStream, encoder, encodingName, this);
					} else if (base.inputStream != null) {
						activeSink = new ZipStreamWriter(base.inputStream, encoder, encodingName, (IByteSink)null);
					} else if (base.outputToStream && archiveFile == null) {
						activeSink = new ZipStreamWriter((IStreamSource)null, encoder, encodingName, this);
					} else if (base.outputToStream) {
						activeSink = new ZipStreamWriter((IStreamSource)new FileWriteStream(archiveFile), encoder, encodingName, this);
					} else {
						activeSink = new ZipWriterAdapter(new ByteSink(archiveFile, "rw"), encoder, encodingName);
					}
					activeSink.SetLength(GetStartingOffset());
					activeSink.SetTrailing(true);
					activeSink.SetName(Comment);
					// SetLeading(true) follows from totalBytes over 4,200,000,000, from
					// forceZip64, or from 65534 or more entries; for example, 70,000 small entries
					// set it by count alone.
					if (totalBytes > 4200000000L || forceZip64) {
						activeSink.SetLeading(true);
					}
					if (entries.F() >= 65534) {
						activeSink.SetLeading(true);
					}
					// A password combined with any stream target needs streamingEncryption;
					// otherwise error 106 is raised.
					if (!password.Equals("") && (base.outputToStream || base.inputStream != null)) {
						if (!streamingEncryption) {
							ThrowError(106, "Streaming not supported while encrypting zip files.");
						}
					}
					// With CloseArchiveAfterCompress false, the sink stays open in openState, so a
					// later call adds further entries to the same archive.
					if (!GetCloseArchiveAfterCompress()) {
						writerState = openState;
					}
				} else {
					PrepareEntries();
				}
				for (int i = 0; i < entries.F(); i++) {
					if (entryIncluded[i] && !aborted) {
						this.SaveEntry(i, activeSink);
					}
				}
				// Flush is skipped after an abort, and the sink is closed unless it wraps a caller
				// stream and closeStreamAfterCompress is false.
				if (GetCloseArchiveAfterCompress()) {
					if (!aborted) {
						activeSink.Flush();
					}
					if (base.inputStream == null || this.closeStreamAfterCompress) {
						activeSink.Close();
					}
					activeSink = null;
					writerState = idleState;
				}
			} catch (System.Exception ex) {
				// A failure returns to idleState and tries to close the sink, ignoring errors from
				// that close. IOExceptions are wrapped, CryptoExceptions are rethrown, and
				// anything else becomes error 700 carrying its type name.
				writerState = idleState;
				try {
					if ((base.inputStream == null || this.closeStreamAfterCompress) && activeSink != null) {
						activeSink.Close();
					}
				} catch (System.Exception) {
				}
				state = 0;
				if (ex is System.IO.IOException) {
					ThrowWrapped(ex);
				} else {
					if (ex is CryptoException) {
						throw (CryptoException)ex;
					}
					string typeName = ex.GetType().Name;
					string message = "Unknown exception type (" + typeName + "): " + CryptoException.W(ex);
					throw new CryptoException(700, message);
				}
			}
			state = 0;
			// After an abort, the partly written archive file is deleted with failures ignored,
			// and Reset runs, including any subclass override.
			if (aborted) {
				try {
					new FileEntry2(archiveName).TryDelete();
				} catch (System.Exception) {
				}
				Reset();
			}
		}
		
		private string GetArchiveEncoding()
		{
			if (StringHelper.nn(encodingName) && useIbm437) {
				return "IBM437";
			}
			return encodingName;
		}

		private void LoadEntries(ZipArchiveReader reader)
		{
			// Rebuilding through the overridable CreateEntry gives each entry the subclass's type;
			// since the list starts empty, entries.x(i) is the entry just added.
			entries.Clear();
			for (int i = 0; i < reader.EntryCount; i++) {
				EntryHeader header = reader.GetEntry(i);
				CreateEntry();
				((ZipEntry)entries.x(i)).e(UnixTimeConverter.FromUnixMilliseconds(header.Bq()));
				((ZipEntry)entries.x(i)).a(ToArchivePath(header.p()).Replace('\u00A0', '\u00E1'));
				((ZipEntry)entries.x(i)).x(ToSystemPath(header.p()).Replace('\u00A0', '\u00E1'));
				((ZipEntry)entries.x(i)).G(header.I());
				((ZipEntry)entries.x(i)).T(header.G());
				((ZipEntry)entries.x(i)).W(header.Bn());
				((ZipEntry)entries.x(i)).I(header.BG());
				((ZipEntry)entries.x(i)).J(password);
				((ZipEntry)entries.x(i)).o(header.W());
				((ZipEntry)entries.x(i)).y(header.n());
				((ZipEntry)entries.x(i)).C(header.e() ? header.z() : 0);
				((ZipEntry)entries.x(i)).v(true);
			}
			Comment = reader.Comment;
			entriesLoaded = true;
		}
		
		public override void OpenArchive()
		{
			if (base.IsBusy()) {
				ThrowError(125, "Component is busy.");
			}
			state = 1;
			try {
				// A Writer from an earlier open is resumed through FlushWriter before a new one
				// replaces it.
				if (Writer != null) {
					this.FlushWriter();
				}
				// Sources are tried in order: outputStream, then non-empty archiveBytes, then
				// archiveName, where an empty name raises error 119.
				if (outputStream != null) {
					Writer = new ZipArchiveReader(outputStream, GetArchiveEncoding(), progressHandler, ignoreVersion);
				} else if (archiveBytes != null && archiveBytes.Length != 0) {
					Writer = new ZipArchiveReader(archiveBytes, GetArchiveEncoding(), progressHandler, ignoreVersion);
				} else {
					if (archiveName.Equals("")) {
						ThrowError(119, "A valid archive filename must be specified.");
					}
					Writer = new ZipArchiveReader(archiveName, GetArchiveEncoding(), progressHandler, ignoreVersion);
				}
				Writer.SetKeepStreamOpen(usePlatformCompressionApi);
				LoadEntries(Writer);
				Writer.Suspend();
			} catch (System.Exception ex) {
				entries.Clear();
				((ArchiveOperationBase)this).CleanUpAfterError();
				ThrowWrapped(ex);
			}
		}
		
		protected internal override void OnBeforeEntry(int index)
		{
			string entryPassword = ((ZipEntry)entries.K(index)).a();
			if (!entryPassword.Equals("")) {
				Writer.SetPassword(GetPasswordBytes(entryPassword));
			}
		}
		
		protected internal override void FinishArchive()
		{
			Writer.Reload();
		}
		
		protected internal override void CompleteArchive()
		{
			Writer.Suspend();
		}
		
		protected internal void FlushWriter()
		{
			if (Writer != null) {
				Writer.Resume();
			}
		}
		
		private bool IsWithinBaseDirectory(string relativePath)
		{
			try {
				// Example: baseDirectory /out/ and entry ../x resolve to /x, which lacks the /out/
				// prefix and is refused. An empty baseDirectory uses the current directory, and
				// any exception counts as outside.
				string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? System.IO.Directory.GetCurrentDirectory() + System.IO.Path.DirectorySeparatorChar : baseDirectory);
				string target = System.IO.Path.GetFullPath(baseDirectory + relativePath);
				return target.StartsWith(root, System.StringComparison.OrdinalIgnoreCase);
			} catch (System.Exception) {
				return false;
			}
		}
		
		protected internal override void ProcessEntry(int index)
		{
			try {
				string entryPath = ((ZipEntry)entries.x(index)).o();
				// The containment check applies only when extracting to files with a non-empty
				// entry path, and a failed check raises error 113.
				if (writeToFile && entryPath.Length > 0 && !IsWithinBaseDirectory(entryPath)) {
					ThrowError(113, "Entry path is outside of the extraction directory.");
				}
				EntryHeader header = Writer.GetEntry(index);
				// When attribute bit 16 is set in the stored header, only a missing directory
				// under baseDirectory is created, and a failure to create it raises error 113.
				if ((header.Bn() & 16) != 0) {
					if (((ZipEntry)entries.x(index)).o().Length > 0 && writeToFile) {
						string directory = baseDirectory + ((ZipEntry)entries.x(index)).o();
						if (!new FileEntry2(directory).Exists()) {
							if (!new FileEntry2(directory).TryCreateDirectory()) {
								ThrowError(113, "Failed to create necessary directories.");
							}
						}
					}
				} else {
					bool extracted = AddEntry(((ZipEntry)entries.x(index)).o(), ((ZipEntry)entries.x(index)).F(), Writer.OpenEntryStream(index), Writer.GetEntry(index).Bq(), index);
					// Attributes are applied only after AddEntry reports success, with no abort,
					// with file output and with a non-empty path.
					if (extracted && !aborted && writeToFile && !((ZipEntry)entries.x(index)).o().Equals("")) {
						this.SetAttributes(new FileEntry2(baseDirectory + ((ZipEntry)entries.x(index)).o()), ((ZipEntry)entries.x(index)).r());
					}
				}
			} catch (System.IO.IOException ex) {
				ThrowWrapped(ex);
			} catch (CryptoException ex) {
				// Error 105 asks the handler for a password, and an empty reply rethrows.
				// Otherwise the password is stored on the entry and applied to the reader, and
				// extraction is retried, repeating while replies keep coming.
				if (ex.o() == 105) {
					string[] passwords = new string[1];
					passwords[0] = "";
					this.SetEntryPassword(index, passwords);
					if (passwords[0].Length == 0) {
						throw ex;
					}
					((ZipEntry)entries.K(index)).J(passwords[0]);
					OnBeforeEntry(index);
					ProcessEntry(index);
				} else {
					throw ex;
				}
			}
		}
		
		protected internal override void CloseStreams()
		{
			if (Writer != null) {
				this.FlushWriter();
			}
		}
		
		public override void Reset()
		{
			// Clears the password on every entry and the comment, and returns the listed fields to
			// their defaults; clearing entriesLoaded makes the next CheckPassword reopen the
			// archive.
			base.Reset();
			this.RunOnList("");
			SetComment("");
			this.SetMarkAsText(false);
			startingOffset = 0L;
			entriesLoaded = false;
			usePlatformCompressionApi = false;
			forceZip64 = false;
			this.enableDeleteFileEvents = false;
			writerState = idleState;
		}
		
		public bool CheckPassword(int index)
		{
			bool valid = true;
			if (!entriesLoaded) {
				OpenArchive();
			}
			try {
				try {
					Writer.Reload();
					for (int i = 0; i < Writer.Entries.Length; i++) {
						// A negative index tests every entry, otherwise only that one. Only
						// entries whose header W() is true are tried, by applying the entry
						// password and opening a stream.
						if (index < 0 || index == i) {
							EntryHeader header = Writer.Entries[i];
							OnBeforeEntry(i);
							if (header.W()) {
								IStreamSource stream = null;
								try {
									stream = Writer.OpenEntryStream(i);
								} catch (System.Exception) {
									// A failure to open marks the result invalid and stops the
									// loop; other exceptions are caught by the outer handler and
									// leave valid as it was.
									valid = false;
								} finally {
									if (stream != null) {
										try {
											stream.ji();
										} catch (System.Exception) {
										}
									}
								}
								if (!valid) {
									break;
								}
							}
						}
					}
				} catch (System.Exception) {
				}
			} finally {
				try {
					Writer.Suspend();
				} catch (System.Exception) {
				}
			}
			return valid;
		}
		
		public void SetEntryPassword(int index, string[] passwords)
		{
			// Without an IRemoteReader handler, the array comes back unchanged, so callers keep
			// their current password.
			if (progressHandler != null && progressHandler is IRemoteReader) {
				((IRemoteReader)progressHandler).o(index, passwords);
			}
		}

		private static int idleState = 0;
		private static int openState = 1;
	}
}
