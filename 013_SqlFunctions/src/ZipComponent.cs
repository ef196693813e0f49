/*
 * Reads and writes ZIP archives for the component layer. Writing goes through Run, which picks an
 * IWriter from the output path, output stream and streaming flag and then calls WriteEntry for
 * each selected item. WriteEntry collects the item's settings, and BuildEntryHeader writes the
 * header, encryption settings, optional CRC and hash, and the data. Reading goes through
 * BeginOperation, which opens a ZipArchive from a source stream, in-memory bytes or the output
 * path and copies its entries into Items via LoadEntries. ExtractItem then writes each entry under
 * BaseDirectory after a containment check, and GetConfigValue exposes extra settings by key.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.IO.Compression;
using System.Security.Cryptography;


namespace SqlFunctions {
    internal class ZipComponent: ArchiveFilteredOperation, IRawWriteSink{
        /// <summary>
        /// Archive reader created by BeginOperation; ExtractItem, OnItemStarting, InitializeItems
        /// and CompleteOperation work through it, and the manifest subclass opens entry streams
        /// from it.
        /// </summary>
        protected internal ZipArchive Writer;
        /// <summary>
        /// Writer created by Run. It stays open across Run calls while closeArchiveAfterCompress is
        /// false, and is set back to null once the archive is finished.
        /// </summary>
        internal IWriter CurrentOutput = null;
        /// <summary>
        /// Passes owner to the base and keeps the listener only when it is an IStatusReporter, the
        /// type RaiseStatus requires.
        /// </summary>
        public ZipComponent(object listener, object owner): base(owner) {
            if (listener is IStatusReporter) {
                base.Listener = (IStatusReporter) listener;
                ;
            }
        }

        
        /// <summary>
        /// Callback for the IRawWriteSink role. Run passes this object as the sink when streaming,
        /// so each buffer the adapter produces is reported through ReportProgress with the output
        /// path and running byte count.
        /// </summary>
        public void WriteBytes(byte[] buffer, int offset, int count) {
            ReportProgress(buffer, count, OutputPath, BytesWritten);
        }
        
        /// <summary>
        /// startingOffset is passed to each new writer through oC in Run; GetCharsetMode reads it
        /// back, and the StartingOffset configuration key uses both.
        /// </summary>
        public void SetByteCount(long value) {
            startingOffset = value;
        }
        
        public long GetCharsetMode() {
            long value = startingOffset;
            return (value);
        }
        
        /// <summary>
        /// Null becomes the empty string. The value becomes the component-wide password and is
        /// copied onto every current item through A(); LoadEntries also copies it onto loaded
        /// items, and BuildEntryHeader prefers it over an item's own password.
        /// </summary>
        public virtual void SetEntryPrefix(string value) {
            this.password = value == null ? "" : value;
            for (int i = 0; i < Items.GetCount(); ++i) {
                ((CompressionBase) Items.GetItem(i)).A(this.password);
                ;
            }
        }
        
        /// <summary>
        /// Returns closeArchiveAfterCompress. When false, Run leaves the archive open after writing
        /// so a later Run can append more items before it is finished.
        /// </summary>
        public bool IsWindowsPlatform() {
            bool value = closeArchiveAfterCompress;
            return (value);
        }
        
        public void SetCloseArchiveAfterCompress(bool value) {
            closeArchiveAfterCompress = value;
        }
        
        /// <summary>
        /// Returns compressionMethod, the selector that both UsesManagedSecurity and
        /// BuildEntryHeader switch on.
        /// </summary>
        public int GetUseMasterThread() {
            int value = compressionMethod;
            return (value);
        }
        
        public void SetCompressionMethod(int value) {
            compressionMethod = value;
        }
        
        /// <summary>
        /// Passed to DeflateEncoderStream when compressionMethod is 2; reachable through the
        /// BlockSize key and left unchanged by Reset.
        /// </summary>
        private int blockSize = 9;
        
        /// <summary>
        /// subAllocSize and maxModelOrder configure the PpmdEncoderStream built when
        /// compressionMethod is 1.
        /// </summary>
        public int SubAllocSize() {
            int value = subAllocSize;
            return (value);
        }
        
        public void SetSubAllocSize(int value) {
            subAllocSize = value;
        }
        
        public int CaptureOwnerThread() {
            int value = maxModelOrder;
            return (value);
        }
        
        public void SetMaximumModelOrder(int value) {
            maxModelOrder = value;
        }
        
        /// <summary>
        /// Run writes Comment into the output, and LoadEntries replaces it with a loaded archive's
        /// comment.
        /// </summary>
        public void SetComment(string value) {
            if (value == null) {
                value = "";
                ;
            }
            Comment = value;
        }
        
        private bool forceZip64 = false;
        
        private bool archiveLoaded = false;
        
        public ObjectList ResetItemTimes() {
            ObjectList value = Items;
            return (value);
        }
        
        /// <summary>
        /// Default item factory used by LoadEntries and the base; the Files.* configuration keys
        /// cast items back to DeflateCodec.
        /// </summary>
        protected internal override void AddItem() {
            Items.Add((new DeflateCodec()));
        }
        
        /// <summary>
        /// Converts an item password for Writer.SetPassword. The empty string gives an empty array,
        /// an empty EncodingName uses Utf8Encoder.xM, and any other name is passed to
        /// Utf8Encoder.Fm.
        /// </summary>
        private byte[] GetPasswordBytes(string text) {
            byte[] bytes;
            if (text.Equals("")) {
                bytes = new byte[0];
                ;
            }
            else {
                if (EncodingName.Equals("")) {
                    bytes = Utf8Encoder.xM(text);
                    ;
                }
                else {
                    bytes = Utf8Encoder.Fm(text, EncodingName);
                    ;
                }
            }
            return (bytes);
        }

        
        protected internal string Comment = "";
        
        public void SetMarkAsText(bool value) {
            this.MarkAsText = value;
        }
        
        internal bool MarkAsText = false;
        
        public bool MarkAsText2() {
            bool value = this.MarkAsText;
            return (value);
        }
        
        /// <summary>
        /// Run accepts a component password together with streaming or an output stream only while
        /// StreamingEncryption2 is true; otherwise it raises error 106.
        /// </summary>
        public void SetStreamingEncryption(bool value) {
            StreamingEncryption2 = value;
        }
        
        internal bool StreamingEncryption2 = false;
        
        public bool GetThreadUICulture() {
            bool value  = StreamingEncryption2;
            return (value);
        }
        
        /// <summary>
        /// Stores the flag and pushes it to every current item through f(). BuildEntryHeader uses
        /// this component-level value only when the component password is set; otherwise each
        /// item's own value applies.
        /// </summary>
        public void SetGenerateAesKeys(bool value) {
            GenerateAesKeys = value;
            for (int i = 0; i < Items.GetCount(); ++i) {
                ((CompressionBase) Items.GetItem(i)).f(value);
                ;
            }
        }
        
        internal bool GenerateAesKeys = false;
        
        public bool Release() {
            bool value = GenerateAesKeys;
            return (value);
        }
        
        /// <summary>
        /// Clearing archiveData makes the next BeginOperation open the new path instead of bytes
        /// held from before.
        /// </summary>
        public override void SetOutputPath(string path) {
            base.SetOutputPath(path);
            archiveData = null;
            ;
        }
        
        /// <summary>
        /// Each key has two modes. When config.e() is true, the current value is returned as text.
        /// Otherwise a value is read from config (h() for booleans, U() for integers, W() for the
        /// offset, g() for text) and applied, and the result stays empty. Unmatched keys reach
        /// base.GetConfigValue at the end of the chain.
        /// </summary>
        protected internal override string GetConfigValue(ConnectionConfig config) {
            byte[] salt;
            string result = "";
            if (config.Q("StartingOffset")) {
                if (config.e()) {
                    result = "" + GetCharsetMode();
                    ;
                }
                else {
                    SetByteCount(config.W());
                }
                ;
            }
            else {
                if (config.Q("markastext")) {
                    if (config.e()) {
                        result = "" + MarkAsText2();
                        ;
                    }
                    else {
                        SetMarkAsText(config.h());
                    }
                    ;
                }
                else {
                    // This key reads IsStreaming but writes through SetForceManaged.
                    if (config.Q("writetoprogressevent")) {
                        if (config.e()) {
                            result = "" + IsStreaming();
                            ;
                        }
                        else {
                            SetForceManaged(config.h());
                        }
                        ;
                    }
                    else {
                        if (config.Q("enablestreamingencryption")) {
                            if (config.e()) {
                                result = "" + GetThreadUICulture();
                                ;
                            }
                            else {
                                SetStreamingEncryption(config.h());
                            }
                            ;
                        }
                        else {
                            if (config.Q("aesgenerateuniquekeys")) {
                                if (config.e()) {
                                    result = "" + Release();
                                    ;
                                }
                                else {
                                    SetGenerateAesKeys(config.h());
                                }
                                ;
                            }
                            else {
                                if (config.Q("ignoreversion")) {
                                    if (config.e()) {
                                        result = "" + ignoreVersion;
                                        ;
                                    }
                                    else {
                                        ignoreVersion = config.h();
                                    }
                                    ;
                                }
                                else {
                                    // Files.* keys address an item by config.r(). A read needs e()
                                    // to be true and the index to be below the item count;
                                    // otherwise the value is applied to the item at that index.
                                    if (config.Q("Files.CompressionLevel")) {
                                        if (config.e() && config.r() < Items.GetCount()) {
                                            result = "" + ((DeflateCodec) Items.GetItem(config.r())).h();
                                            ;
                                        }
                                        else {
                                            ((DeflateCodec) Items.GetItem(config.r())).g(config.U());
                                        }
                                        ;
                                    }
                                    else {
                                        // Salt is exchanged as text. A read converts the item's
                                        // salt with Utf8Encoder.c using 8 and then xa; a write
                                        // converts the text with xQ and then Utf8Encoder.e using
                                        // 8, and stores it with z().
                                        if (config.Q("Files.Salt")) {
                                            if (config.e() && config.r() < Items.GetCount()) {
                                                salt = ((DeflateCodec) Items.GetItem(config.r())).yE();
                                                result = Utf8Encoder.xa(Utf8Encoder.c(8, salt));
                                                ;
                                            }
                                            else {
                                                salt = Utf8Encoder.e(8, Utf8Encoder.xQ(config.g()));
                                                ((DeflateCodec) Items.GetItem(config.r())).z(salt);
                                            }
                                            ;
                                        }
                                        else {
                                            if (config.Q("UseFileModifiedByte")) {
                                                if (config.e()) {
                                                    result = "" + this.useFileModifiedByte;
                                                    ;
                                                }
                                                else {
                                                    this.useFileModifiedByte = config.h();
                                                }
                                                ;
                                            }
                                            else {
                                                if (config.Q("InheritPermissions")) {
                                                    if (config.e()) {
                                                        result = "" + inheritPermissions;
                                                        ;
                                                    }
                                                    else {
                                                        inheritPermissions = config.h();
                                                    }
                                                    ;
                                                }
                                                else {
                                                    if (config.Q("CompressionMethod")) {
                                                        if (config.e()) {
                                                            result = "" + GetUseMasterThread();
                                                            ;
                                                        }
                                                        else {
                                                            SetCompressionMethod(config.U());
                                                        }
                                                        ;
                                                    }
                                                    else {
                                                        if (config.Q("SubAllocSize")) {
                                                            if (config.e()) {
                                                                result = "" + SubAllocSize();
                                                                ;
                                                            }
                                                            else {
                                                                SetSubAllocSize(config.U());
                                                            }
                                                            ;
                                                        }
                                                        else {
                                                            if (config.Q("MaximumModelOrder")) {
                                                                if (config.e()) {
                                                                    result = "" + CaptureOwnerThread();
                                                                    ;
                                                                }
                                                                else {
                                                                    SetMaximumModelOrder(config.U());
                                                                }
                                                                ;
                                                            }
                                                            else {
                                                                if (config.Q("BlockSize")) {
                                                                    if (config.e()) {
                                                                        result = "" + blockSize;
                                                                        ;
                                                                    }
                                                                    else {
                                                                        blockSize = config.U();
                                                                    }
                                                                    ;
                                                                }
                                                                else {
                                                                    if (config.Q("CloseArchiveAfterCompress")) {
                                                                        if (config.e()) {
                                                                            result = "" + this.IsWindowsPlatform();
                                                                            ;
                                                                        }
                                                                        else {
                                                                            SetCloseArchiveAfterCompress(config.h());
                                                                        }
                                                                        ;
                                                                    }
                                                                    else {
                                                                        // Read-only key: a write, or a read with an index
                                                                        // past the end, leaves the result empty.
                                                                        if (config.Q("Files.FileHash")) {
                                                                            if (config.e() && config.r() < Items.GetCount()) {
                                                                                result = ((DeflateCodec) Items.GetItem(config.r())).yq();
                                                                                ;
                                                                            }
                                                                        }
                                                                        else {
                                                                            if (config.Q("forceZip64Format")) {
                                                                                if (config.e()) {
                                                                                    result = "" + this.forceZip64;
                                                                                    ;
                                                                                }
                                                                                else {
                                                                                    this.forceZip64 = config.h();
                                                                                }
                                                                                ;
                                                                            }
                                                                            else {
                                                                                if (config.Q("usePlatformCompressionApi")) {
                                                                                    if (config.e()) {
                                                                                        result = "" + usePlatformCompressionApi;
                                                                                        ;
                                                                                    }
                                                                                    else {
                                                                                        usePlatformCompressionApi = config.h();
                                                                                    }
                                                                                    ;
                                                                                }
                                                                                else {
                                                                                    result = base.GetConfigValue(config);
                                                                                    ;
                                                                                }
                                                                                ;
                                                                            }
                                                                            ;
                                                                        }
                                                                        ;
                                                                    }
                                                                    ;
                                                                }
                                                                ;
                                                            }
                                                            ;
                                                        }
                                                        ;
                                                    }
                                                    ;
                                                }
                                                ;
                                            }
                                            ;
                                        }
                                        ;
                                    }
                                    ;
                                }
                                ;
                            }
                            ;
                        }
                        ;
                    }
                    ;
                }
                ;
            }
            return (result);
        }
        
        /// <summary>
        /// Archive bytes that BeginOperation opens instead of a file when non-empty; SetOutputPath
        /// clears them.
        /// </summary>
        private byte[] archiveData = null;
        
        /// <summary>
        /// Passed to every ZipArchive that BeginOperation creates.
        /// </summary>
        private bool ignoreVersion = false;

        
        private bool useFileModifiedByte = false;
        
        private bool inheritPermissions = false;
        
        private string password = "";
        
        /// <summary>
        /// Mode used with the component password. Its initial 0 is the mode for which
        /// BuildEntryHeader sets a precomputed CRC or K(true).
        /// </summary>
        private int encryptionAlgorithm = 0;
        
        private long startingOffset = 0;
        
        private int compressionMethod = 0;
        
        private int subAllocSize = 64;
        
        private int maxModelOrder = 16;
        
        private bool closeArchiveAfterCompress = true;
        
        /// <summary>
        /// StateIdle means the next Run opens a new writer; StateOpen means a writer from an
        /// earlier Run is still open and further items are appended to it.
        /// </summary>
        private int callState = StateIdle;
        
        private static int StateIdle = 0;

        private static int StateOpen = 1;
        
        private bool usePlatformCompressionApi = false;



        
        /// <summary>
        /// Computes the entry's checksum with Crc32Calculator before the data is written. Without a
        /// stream, the file at path is read in BufferSize blocks and closed. With a stream, the
        /// data is read to the end while counting bytes and then moved back by that count so
        /// BuildEntryHeader can read it again; a 5000-byte stream is seeked by -5000.
        /// </summary>
        private long ComputeCrc(string path, StreamWrapper input) {
            long fileSize = 0;
            long crcValue;
            long position;
            if (input == null) {
                ChunkReader reader = new ChunkReader(path);
                byte[] data = new byte[ArchiveOperationBase.BufferSize];
                int i = 0;
                Crc32Calculator crc = new Crc32Calculator();
                while ((i = reader.ReadBlock(data, 0, ArchiveOperationBase.BufferSize)) != -1) {
                    crc.nn(data, 0, i);
                    ;
                }
                reader.Close();
                crcValue = crc.Pw();
            }
            else {
                byte[] data = new byte[ArchiveOperationBase.BufferSize];
                int i = 0;
                Crc32Calculator crc = new Crc32Calculator();
                while ((i = input.ReadBlock(data, 0, ArchiveOperationBase.BufferSize)) != -1) {
                    fileSize += i;
                    crc.nn(data, 0, i);
                    ;
                }
                position = input.Seek(-fileSize);
                // Seekability is checked after Seek has been called; a stream that cannot seek
                // ends with error 106.
                if (!input.IsSeekable()) {
                    throw new ExceptionFormatter(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
                }
                crcValue = crc.Pw();
                ;
            }
            return (crcValue);
        }

        /// <summary>
        /// Writes one entry to writer and returns the entry, or null when aborted while copying.
        /// Entries flagged as directories get a header only. Other entries get a method, optional
        /// encryption settings, a size-limit flag, the data and an optional hash. When input is
        /// null and readFile is true, the file at path is opened for the copy.
        /// </summary>
        public IZipEntry BuildEntryHeader(string name, string path, int attributes, string entryInfo, StreamWrapper input, long modifiedTime, IWriter writer, int encryptionMode, string itemPassword, bool uniqueKeys, int level, bool readFile, byte[] salt) {
            // ZipStreamWriter and ForwardingWriter get a progress report after each block read.
            bool streamingWriter = (writer is ZipStreamWriter || writer is ForwardingWriter);
            IZipEntry entry = new IZipEntry(name);
            // The supplied modifiedTime is used when a stream is given or the file is not read;
            // otherwise the file's last write time is taken.
            if (input != null || readFile == false) {
                entry.pL(modifiedTime);
            } else {
                entry.pL(new FileHandle(path).GetLastWriteTimeMillis());
            }

            entry.pd(attributes);
            entry.pa(entryInfo);
            entry.pe(MarkAsText2());
            // When FileExists(path) is true or the attributes hold the 0x0010 bit, only a header
            // is written: method 0, pY(10) and both sizes 0. No data and no bu() follow.
            if (FileExists(path) || ((attributes & 0x0010) == 0x0010)) {
                entry.p(0);
                entry.pY(10);
                entry.B(0);
                entry.I(0);
                writer.on(entry);
            }
            else {
                // A negative level means the component's CompressionLevel. Level 0 always stores
                // with method 0. Only selector 0 passes the level to the writer through oM.
                if (level < 0) {
                    level = CompressionLevel;
                }
                entry.e(level);
                if (level == 0) {
                    entry.p(0);
                    entry.pY(10);
                }
                else {
                    switch (compressionMethod) {
                    case 0:
                        entry.p(8);
                        writer.oM(level);
                        break;

                    case 1:
                        entry.p(98);
                        break;

                    case 2:
                        entry.p(12);
                        break;
                }
                ;
                }
                ;
                // Encryption applies when either password is set, and the component-level settings
                // win. With password "a" and item password "b", the entry uses "a",
                // GenerateAesKeys and encryptionAlgorithm; with only "b", it uses "b", uniqueKeys
                // and the item's encryptionMode.
                if (!password.Equals("") || !itemPassword.Equals("")) {
                    entry.V(EncodingName);
                    entry.c(password.Equals("") ? itemPassword : password);
                    entry.x(true);
                    entry.J(password.Equals("") ? uniqueKeys : GenerateAesKeys);
                    entry.O(salt);
                    encryptionMode = password.Equals("") ? encryptionMode : encryptionAlgorithm;
                    // For mode 0 the CRC is set on the entry before on() writes it, so ComputeCrc
                    // reads the data once ahead of the copy. With useFileModifiedByte, K(true) is
                    // set instead and no extra pass is made.
                    if (encryptionMode == 0) {
                        if (!this.useFileModifiedByte) {
                            entry.L(ComputeCrc(path, input));
                        } else {
                            entry.K(true);
                        }
                    } else {
                        entry.g(encryptionMode);
                        ;
                    }
                    ;
                }
                ;
                // W(true) is set when the stream is longer than ZipSizeLimits.MaxDataSize. Without
                // a stream, or when the stream is within the limit, the size of the file at path
                // is checked instead; forceZip64 sets it regardless.
                if (input != null && input.BaseStream.Length > ZipSizeLimits.MaxDataSize) {
                    entry.W(true);
                }
                else {
                    if (new FileHandle(path).GetSize() > ZipSizeLimits.MaxDataSize) {
                        entry.W(true);
                    }
                    ;
                }
                ;
                if (this.forceZip64) {
                    entry.W(true);
                }
                ;
                // The header is written only after method, encryption and size flags are on the
                // entry.
                writer.on(entry);
                if (input == null && readFile == true) {
                    input = new ChunkReader(path);
                }
                ;
                if (input != null) {
                    System.Security.Cryptography.HashAlgorithm hash = null;
                    // A hash is made only when Utf8Encoder.xP is false for
                    // ThrowPendingExceptions(). That value is passed to CryptoHelper.p to create
                    // the algorithm, and a CryptographicException there becomes error 300.
                    if (!Utf8Encoder.xP(ThrowPendingExceptions())) {
                        try {
                            hash = CryptoHelper.p(ThrowPendingExceptions());
                        }
                        catch (System.Security.Cryptography.CryptographicException e) {
                            throw new ExceptionFormatter(300, "Not supported hash algorithm:" + ThrowPendingExceptions());
                            ;
                        }
                        ;
                    }
                    ;
                    byte[] data = new byte[ArchiveOperationBase.BufferSize];
                    int i = 0;
                    try {
                        byte[] bytes = new byte[ArchiveOperationBase.BufferSize];
                        // Copies in BufferSize blocks until ReadBlock returns -1 or Aborted is
                        // set. Each block adds to BytesWritten, feeds the hash when non-empty,
                        // goes to the writer and then calls WaitForTimeout(0).
                        while (((i = input.ReadBlock(data, 0, ArchiveOperationBase.BufferSize)) != -1) && Aborted == false) {
                            BytesWritten += i;
                            if (streamingWriter) {
                                ReportProgress(null, 0, OutputPath, BytesWritten);
                                ;
                            }
                            ;
                            if ((i > 0) && (hash != null)) {
                                try {
                                    hash.TransformBlock(data, 0, i, bytes, 0);
                                }
                                catch (System.Security.Cryptography.CryptographicException er) {
                                    throw new ExceptionFormatter(301, "Error computing hash:" + ExceptionFormatter.L(er));
                                    ;
                                }
                                ;
                            }
                            ;
                            writer.Xo(data, 0, i);
                            WaitForTimeout(0);
                            ;
                        }
                        ;
                        // An empty final block completes the hash, and h() stores it on the entry;
                        // hashing failures here or in the loop become error 301.
                        if (hash != null) {
                            try {
                                hash.TransformFinalBlock(SessionBase.EmptyBytes, 0, 0);
                            }
                            catch (System.Security.Cryptography.CryptographicException er) {
                                throw new ExceptionFormatter(301, "Error computing hash:" + ExceptionFormatter.L(er));
                                ;
                            }
                            ;
                            entry.h(hash.Hash);
                            ;
                        }
                        ;
                    }
                    finally {
                        // The stream is closed even when the copy throws, including a stream the
                        // caller passed in.
                        input.Close();
                        ;
                    }
                    ;
                }
                ;
                // After an abort the entry is left without bu() and null is returned; WriteEntry
                // checks Aborted before using the result.
                if (Aborted) {
                    return (null);
                }
                else {
                    writer.bu();
                    ;
                }
                ;
            }
            ;
            return (entry);
        }
        
        /// <summary>
        /// Writes the item at pos unless it is excluded. The flag starts as the result of
        /// CanOpenInput for the item's path, and NotifyEntry receives the array so the listener can
        /// change it.
        /// </summary>
        protected internal virtual void WriteEntry(int pos, IWriter writer) {
            bool[] exclude = new bool[]{CanOpenInput(((CompressionBase) Items.GetAt(pos)).V(), pos)};
            NotifyEntry(pos, exclude);
            if (exclude[0]) {
                return;
            }
            ;
            // An item with no source stream whose path passes FileExists takes its attribute flags
            // from that file before the header is built.
            if (((CompressionBase) Items.GetAt(pos)).yT() == null && FileExists(((CompressionBase) Items.GetAt(pos)).V())) {
                int fileFlags = GetFileFlags(new FileHandle(((CompressionBase) Items.GetAt(pos)).V()), true);
                ((CompressionBase) Items.GetAt(pos)).U(fileFlags);
                ;
            }
            ;
            int attributes = ((CompressionBase) Items.GetAt(pos)).g();
            string itemPassword = ((CompressionBase) Items.GetAt(pos)).yn();
            if (itemPassword == null) {
                itemPassword = "";
                ;
            }
            ;
            // RaiseStatus hands the password to the listener in a one-element array; whatever the
            // array holds afterwards is what BuildEntryHeader uses.
            string[] passwordHolder = new string[]{itemPassword};
            RaiseStatus(pos, passwordHolder);
            if (!itemPassword.Equals(passwordHolder[0])) {
                itemPassword = passwordHolder[0];
                ;
            }
            ;
            IZipEntry entry = BuildEntryHeader(((CompressionBase) Items.GetAt(pos)).x(), ((CompressionBase) Items.GetAt(pos)).V(), attributes, ((CompressionBase) Items.GetAt(pos)).L(), ((CompressionBase) Items.GetAt(pos)).yT(), EpochTime.ToUtcMillis(((CompressionBase) Items.GetAt(pos)).O()), writer, ((CompressionBase) Items.GetAt(pos)).yS(), itemPassword, ((CompressionBase) Items.GetItem(pos)).A(), ((CompressionBase) Items.GetItem(pos)).h(), ((CompressionBase) Items.GetItem(pos)).y(), ((CompressionBase) Items.GetItem(pos)).yE());
            // On success, c(), e(), W() and D() of the written entry are copied back to the item,
            // K(true) is set and progress is reported. Nothing is copied after an abort.
            if (!Aborted) {
                ((CompressionBase) Items.GetItem(pos)).Q(entry.c());
                ((CompressionBase) Items.GetAt(pos)).y(entry.e());
                ((CompressionBase) Items.GetAt(pos)).N(entry.W());
                ((CompressionBase) Items.GetAt(pos)).K(true);
                ((CompressionBase) Items.GetAt(pos)).tb(entry.D());
                NotifyStep(pos);
                ;
            }
            ;
        }
        
        /// <summary>
        /// Stream that BeginOperation opens ahead of archiveData or OutputPath.
        /// </summary>
        public void SetSourceStream(StreamWrapper stream) {
            SecondaryStream = stream;
        }
        
        /// <summary>
        /// Creates the codec for compressionMethod: 0 or any unknown value gives OptionsTarget, 1
        /// gives PpmdEncoderStream with maxModelOrder and subAllocSize, and 2 gives
        /// DeflateEncoderStream with blockSize.
        /// </summary>
        public CodecStreamBase UsesManagedSecurity() {
            CodecStreamBase codec;
            switch (compressionMethod) {
            case 0:
                codec = new OptionsTarget();
                break;

            case 1:
                codec = new PpmdEncoderStream(CaptureOwnerThread(), SubAllocSize());
                break;

            case 2:
                codec = new DeflateEncoderStream(blockSize);
                break;

            default:
                codec = (new OptionsTarget());
                break;
            
            }
            ;
            return (codec);
        }
        
        /// <summary>
        /// A Run in StateIdle opens and configures a new writer; a Run in StateOpen reuses
        /// CurrentOutput and only recomputes totals. The archive is finished only when
        /// closeArchiveAfterCompress is true, and an aborted run deletes the output file and resets
        /// the component.
        /// </summary>
        public override void Run() {
            try {
                if (callState == StateIdle) {
                    // A false PrepareOutput ends the run before State is set to 2.
                    if (this.PrepareOutput() == false) {
                        return;
                    }
                    // State 2 marks writing; both the normal path and the error path return it to
                    // 0.
                    State = 2;
                    FileHandle outputFile = !OutputPath.Equals("") ? new FileHandle(OutputPath) : null;
                    CodecStreamBase codec = UsesManagedSecurity();
                    // An output stream gets a ZipStreamAdapter, with this object as sink only when
                    // streaming. Streaming with neither stream nor file uses an adapter without a
                    // stream, so data reaches only WriteBytes. Without streaming, a
                    // ZipStreamWriter opens the output file read-write. Streaming to a file wraps
                    // it in an OutputStream.
                    if (Streaming && OutputStream != null) {
                        CurrentOutput = new ZipStreamAdapter(OutputStream, codec, EncodingName, (IRawWriteSink) this);
                    }
                    else {
                        if (OutputStream != null) {
                            CurrentOutput = new ZipStreamAdapter(OutputStream, codec, EncodingName, (IRawWriteSink) null);
                        }
                        else {
                            if (Streaming && outputFile == null) {
                                CurrentOutput = new ZipStreamAdapter((StreamWrapper) null, codec, EncodingName, (IRawWriteSink) this);
                            }
                            else {
                                if (!Streaming) {
                                    CurrentOutput = new ZipStreamWriter(new IRawSink(outputFile, "rw"), codec, EncodingName);
                                }
                                else {
                                    CurrentOutput = new ZipStreamAdapter(new OutputStream(outputFile), codec, EncodingName, (IRawWriteSink) this);
                                }
                            }
                        }
                    }
                    CurrentOutput.oC(GetCharsetMode());
                    CurrentOutput.oa(true);
                    CurrentOutput.ow(Comment);
                    // oX(true) is set when TotalBytes exceeds ZipSizeLimits.MaxDataSize, when
                    // forceZip64 is set, or when there are at least 65534 items; 70000 small items
                    // still set it.
                    if (!(TotalBytes <= ZipSizeLimits.MaxDataSize && this.forceZip64 == false)) {
                        CurrentOutput.oX(true);
                    }
                    if (Items.GetCount() >= 65534) {
                        CurrentOutput.oX(true);
                    }
                    // A component password combined with streaming or an output stream raises
                    // error 106 unless StreamingEncryption2 is true.
                    if ((!password.Equals("") && (Streaming || OutputStream != null)) && StreamingEncryption2 == false) {
                        this.ThrowError(106, "Streaming not supported while encrypting zip files.");
                    }
                    // With the archive left open, the next Run skips this set-up and appends to
                    // the same writer.
                    if (this.IsWindowsPlatform() == false) {
                        callState = StateOpen;
                        ;
                    }
                    ;
                }
                else {
                    ComputeTotals();
                    ;
                }
                ;
                // Only items whose Skipped flag is true are written, and none once Aborted is set.
                for (int i = 0; i < Items.GetCount(); i++) {
                    if (Skipped[i] && Aborted == false) {
                        WriteEntry(i, CurrentOutput);
                        ;
                    }
                    ;
                }
                // bP() runs only when not aborted. dP() closes the output when this component
                // opened it, or when CloseStreamAfterCompress covers a caller's stream.
                if (this.IsWindowsPlatform()) {
                    if (Aborted == false) {
                        CurrentOutput.bP();
                        ;
                    }
                    ;
                    if (OutputStream == null || CloseStreamAfterCompress) {
                        CurrentOutput.dP();
                        ;
                    }
                    ;
                    CurrentOutput = null;
                    callState = StateIdle;
                }
                ;
            }
            catch (Exception e) {
                // The error path resets the session and closes the writer under the same ownership
                // rule, ignoring close failures, then sets State to 0. IOExceptions go to
                // HandleException, and ExceptionFormatter is rethrown. Anything else becomes error
                // 700 naming the type, e.g. "Unknown exception type (InvalidOperationException):
                // ...".
                callState = StateIdle;
                try {
                    if (OutputStream == null || CloseStreamAfterCompress == true) {
                        if (CurrentOutput != null) {
                            CurrentOutput.dP();
                        }
                        ;
                    }
                    ;
                }
                catch (Exception er) {
                    ;
                }
                ;
                State = 0;
                if (e is System.IO.IOException) {
                    HandleException((System.IO.IOException) e);
                    ;
                }
                else {
                    if (e is ExceptionFormatter) {
                        throw (ExceptionFormatter) e;
                        ;
                    }
                    else {
                        string typeName = e.GetType().Name;
                        string message = "Unknown exception type (" + typeName + "): " + ExceptionFormatter.L(e);
                        throw new ExceptionFormatter(700, message);
                        ;
                    }
                    ;
                }
                ;
            }
            ;
            State = 0;
            // An aborted run deletes the partial output, ignoring failures, and calls Reset, which
            // also returns callState to StateIdle.
            if (Aborted) {
                try {
                    new FileHandle(OutputPath).Delete();
                }
                catch (Exception er) {
                    ;
                }
                ;
                Reset();
                ;
            }
            ;
        }
        
        /// <summary>
        /// Replaces Items with one item per archive entry. Because Items is cleared and AddItem
        /// appends, item i matches entry i; the virtual AddItem lets a subclass choose the item
        /// type.
        /// </summary>
        private void LoadEntries(ZipArchive archive) {
            Items.Clear();
            for (int i = 0; i < archive.EntryCount; ++i) {
                IZipEntry entry = archive.GetEntry(i);
                // Each item gets the entry's time and its name via SetCharset and NormalizePath,
                // with (char)160 replaced by (char)225 in both. It also gets e(), W(), At(), AD(),
                // h(), c(), the component password, and AB() only when Al() is true, else 0.
                AddItem();
                ((CompressionBase) Items.GetAt(i)).V(EpochTime.FromUtcMillis(entry.Av()));
                ((CompressionBase) Items.GetAt(i)).I(SetCharset(entry.A()).Replace((char) 160, (char) 225));
                ((CompressionBase) Items.GetAt(i)).r(NormalizePath(entry.A()).Replace((char) 160, (char) 225));
                ((CompressionBase) Items.GetAt(i)).y(entry.e());
                ((CompressionBase) Items.GetAt(i)).N(entry.W());
                ((CompressionBase) Items.GetAt(i)).U(entry.At());
                ((CompressionBase) Items.GetAt(i)).J(entry.AD());
                ((CompressionBase) Items.GetAt(i)).A(password);
                ((CompressionBase) Items.GetAt(i)).m(entry.h());
                ((CompressionBase) Items.GetAt(i)).Q(entry.c());
                ((CompressionBase) Items.GetAt(i)).L(entry.Al() ? entry.AB() : 0);
                ((CompressionBase) Items.GetAt(i)).K(true);
                ;
            }
            ;
            // A following Run writes this comment back unless SetComment changes it.
            Comment = archive.Comment;
            archiveLoaded = true;
            ;
        }
        
        /// <summary>
        /// Opens an archive for reading and loads its entries. Sources are tried in order:
        /// SecondaryStream, non-empty archiveData, then OutputPath, which must be non-empty (error
        /// 119). Any failure clears Items, calls base.Release and goes to HandleException.
        /// </summary>
        public override void BeginOperation() {
            if (IsBusy()) {
                ThrowError(125, "Component is busy.");
                ;
            }
            ;
            // State 1 marks reading; the IsBusy check above refuses a call while busy.
            State = 1;
            try {
                // A reader left by an earlier call is reset before a new one replaces it.
                if (Writer != null) {
                    UpdateDeadline();
                    ;
                }
                ;
                if (SecondaryStream != null) {
                    Writer = new ZipArchive(SecondaryStream, EncodingName, Listener, ignoreVersion);
                    ;
                }
                else {
                    if (archiveData == null || archiveData.Length == 0) {
                        if (OutputPath.Equals("")) {
                            ThrowError(119, "A valid archive filename must be specified.");
                            ;
                        }
                        ;
                        Writer = new ZipArchive(OutputPath, EncodingName, Listener, ignoreVersion);
                        ;
                    }
                    else {
                        Writer = new ZipArchive(archiveData, EncodingName, Listener, ignoreVersion);
                    }
                    ;
                }
                ;
                // The platform-compression flag is applied before entries are read. Detach follows
                // the load; InitializeItems later calls Refresh and CompleteOperation calls Detach
                // again.
                Writer.SetStreaming(usePlatformCompressionApi);
                LoadEntries(Writer);
                Writer.Detach();
                ;
            }
            catch (Exception ex) {
                Items.Clear();
                base.Release();
                HandleException(ex);
                ;
            }
            ;
        }
        
        /// <summary>
        /// A non-empty item password is converted with GetPasswordBytes and set on Writer before
        /// extraction; an empty one leaves Writer's current password in place.
        /// </summary>
        protected internal override void OnItemStarting(int i) {
            string itemPassword = ((CompressionBase) Items.GetItem(i)).yn();
            if (!itemPassword.Equals("")) {
                Writer.SetPassword(GetPasswordBytes(itemPassword));
                ;
            }
            ;
        }
        
        protected internal override void InitializeItems() {
            Writer.Refresh();
            ;
        }
        
        protected internal override void CompleteOperation() {
            Writer.Detach();
            ;
        }
        
        /// <summary>
        /// Resets Writer when one exists; BeginOperation and FinishWriting call it.
        /// </summary>
        protected internal void UpdateDeadline() {
            if (Writer != null) {
                Writer.Reset();
                ;
            }
            ;
        }
        
        /// <summary>
        /// Checks that BaseDirectory + relativePath resolves inside the extraction root. The root
        /// is the current directory with a trailing separator when BaseDirectory is empty,
        /// otherwise the full form of BaseDirectory, and case is ignored. With BaseDirectory
        /// "C:\out\", "a\b.txt" gives "C:\out\a\b.txt" and passes, while "..\b.txt" gives
        /// "C:\b.txt" and fails.
        /// </summary>
        private bool IsInsideBaseDirectory(string relativePath) {
            string root;
            if (BaseDirectory.Length == 0) {
                root = Directory.GetCurrentDirectory();
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                    root += Path.DirectorySeparatorChar;
                }
            }
            else {
                root = Path.GetFullPath(BaseDirectory);
            }
            // The two parts are joined by plain concatenation, so no separator is inserted between
            // them.
            string target = Path.GetFullPath(BaseDirectory + relativePath);
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Entries with the 0x0010 attribute bit become directories under BaseDirectory. All others
        /// go to AddEntry with the entry's stream and time, and then get the item's attributes.
        /// Both paths refuse a location outside BaseDirectory with error 113 when writing to files.
        /// </summary>
        protected internal override void ExtractItem(int pos) {
            try {
                IZipEntry entry = Writer.GetEntry(pos);
                if (((entry.At() & (0x0010)) != 0)) {
                    if (((CompressionBase) Items.GetAt(pos)).V().Length > 0 && WriteToFile) {
                        if (!IsInsideBaseDirectory(((CompressionBase) Items.GetAt(pos)).V())) {
                            ThrowError(113, "Entry path is outside the extraction directory.");
                        }
                        string dirPath = BaseDirectory + ((CompressionBase) Items.GetAt(pos)).V();
                        if (!new FileHandle(dirPath).IsPresent()) {
                            if (new FileHandle(dirPath).CreateDirectory() == false) {
                                ThrowError(113, "Failed to create necessary directories.");
                                ;
                            }
                            ;
                        }
                        ;
                    }
                    ;
                }
                else {
                    // The containment check runs only when writing to files and the item path is
                    // non-empty.
                    if (WriteToFile && ((CompressionBase) Items.GetAt(pos)).V().Length > 0 && !IsInsideBaseDirectory(((CompressionBase) Items.GetAt(pos)).V())) {
                        ThrowError(113, "Entry path is outside the extraction directory.");
                    }
                    bool added = AddEntry(((CompressionBase) Items.GetAt(pos)).V(), ((CompressionBase) Items.GetAt(pos)).x(), Writer.OpenEntryStream(pos), Writer.GetEntry(pos).Av(), pos);
                    // Attributes are applied only when AddEntry succeeds, the run is not aborted,
                    // output goes to files and the item has a path.
                    if ((added && Aborted == false) && WriteToFile && !((CompressionBase) Items.GetAt(pos)).V().Equals("")) {
                        SetFileAttributes(new FileHandle(BaseDirectory + ((CompressionBase) Items.GetAt(pos)).V()), ((CompressionBase) Items.GetAt(pos)).g());
                        ;
                    }
                    ;
                }
                ;
            }
            catch (System.IO.IOException ex) {
                HandleException(ex);
                ;
            }
            catch (ExceptionFormatter ex) {
                // Error 105 asks the listener for a password, starting from an empty string, and
                // an empty answer rethrows the error. A non-empty answer is stored on the item and
                // applied through OnItemStarting, and extraction is retried recursively, which
                // prompts again if it fails.
                if (ex.W() == 105) {
                    string[] newPassword = new string[]{""};
                    RaiseStatus(pos, newPassword);
                    if (newPassword[0].Length == 0) {
                        throw ex;
                    }

                    ;
                    ((CompressionBase) Items.GetItem(pos)).A(newPassword[0]);
                    OnItemStarting(pos);
                    ExtractItem(pos);
                    ;
                }
                else {
                    throw ex;
                }
                ;
            }
            ;
        }
        
        /// <summary>
        /// After writing, the reader, if one exists, is reset.
        /// </summary>
        protected internal override void FinishWriting() {
            if (Writer != null) {
                UpdateDeadline();
                ;
            }
            ;
        }
        
        /// <summary>
        /// After base.Reset, clears the password (also on items), comment, MarkAsText, offset,
        /// archiveLoaded, usePlatformCompressionApi, forceZip64 and callState. compressionMethod,
        /// blockSize, subAllocSize, maxModelOrder, closeArchiveAfterCompress, StreamingEncryption2
        /// and GenerateAesKeys keep their values.
        /// </summary>
        public override void Reset() {
            base.Reset();
            SetEntryPrefix("");
            SetComment("");
            SetMarkAsText(false);
            startingOffset = 0;
            archiveLoaded = false;
            usePlatformCompressionApi = false;
            forceZip64 = false;
            callState = StateIdle;
        }

        /// <summary>
        /// An IStatusReporter listener can read or replace the password for the item at index
        /// through the array; with any other listener, or none, the array is left unchanged.
        /// </summary>
        public void RaiseStatus(int index, string[] password) {
            if (!(Listener == null) && Listener is IStatusReporter) {
                ((IStatusReporter) Listener).F(index, password);
                ;
            }
            ;
        }
    }
}
