/*
 * Holds the settings and State shared by archive operations. Several setters check IsBusy, which
 * is true while State is 2 or 3, and throw code 125 then. Errors and decisions go to the optional
 * Listener through one-element bool arrays that carry a default the listener may change; with no
 * Listener the default stands. PrepareOutputFile and PrepareOutput decide whether a target may be
 * written. ProcessEntry copies a source stream into it in BufferSize blocks, reporting progress
 * against TotalBytes. Path helpers accept both '/' and '\' and honour IsCaseSensitive.
 */
namespace SqlFunctions {
    using System;

    using System.IO;


    internal abstract class ArchiveOperationBase : ScriptedSession {

        /// <summary>
        /// Called by Release and ReleaseResources to finish pending output.
        /// </summary>
        protected internal abstract void FinishWriting();

        // Checks if component is busy.
        protected internal bool IsBusy() {
            bool aa = State == 2 || State == 3;
            return aa;
        }

        protected internal long Offset = 0L;
        /// <summary>
        /// Release sets it to 0; ProcessItems uses 3 while running and 1 afterwards.
        /// </summary>
        protected internal int State = 0;
        protected internal string EncodingName = "";
        protected internal bool Aborted = false;
        /// <summary>
        /// When Aborted, ProcessEntry deletes the partly written file.
        /// </summary>
        protected internal bool DeleteOnAbort = true;
        protected internal bool CloseStreamAfterCompress = true;
        protected internal bool CloseStreamAfterExtract = true;
        /// <summary>
        /// When false, ProcessEntry still reads the source and reports progress but writes no file.
        /// </summary>
        protected internal bool WriteToFile = true;
        /// <summary>
        /// When true, ProcessEntry and AddEntry set the file's write time from the entry's time.
        /// </summary>
        protected internal bool PreserveModifiedTime = true;
        protected internal StreamWrapper OutputStream = null;
        protected internal StreamWrapper SecondaryStream = null;
        /// <summary>
        /// When true, the bytes read are compared with the RemainingLength taken before reading.
        /// </summary>
        protected internal bool VerifyChecksum = false;
        protected internal string HashAlgorithm = "";
        /// <summary>
        /// Receives every Notify call; may be null.
        /// </summary>
        internal IPacketWriter Listener = null;
        /// <summary>
        /// Default answer offered to the listener when a target file exists.
        /// </summary>
        protected internal bool OverwriteAllowed = true;
        /// <summary>
        /// Makes ValidateOutput default to going on instead of throwing.
        /// </summary>
        protected internal bool ForceOverwrite = false;
        protected internal bool OverwriteReadOnlyFiles = false;
        /// <summary>
        /// Kept within 0 to 6 by SetCompressionLevel.
        /// </summary>
        protected internal int CompressionLevel = 4;
        /// <summary>
        /// Sends data blocks to the listener. It also lets PrepareOutput and ProcessEntry run
        /// without an output path.
        /// </summary>
        protected internal bool Streaming = false;
        protected internal long BytesWritten = 0L;
        /// <summary>
        /// Divisor for progress percentages; 0 gives 0 percent.
        /// </summary>
        protected internal long TotalBytes = 0L;
        protected internal string OutputPath = "";
        public ArchiveOperationBase(object aa) : base(aa){
          SetRetryCount(0);
        }
        // EXTERNAL getFileAttributes
        protected internal int GetFileFlags(FileHandle aa, bool ab){
            // Always passes true as the third argument, so the caller's ab alone decides the
            // directory bit.
            int ac = ComputeFileFlags(aa, ab, true);
            return ac;
        }
        // INTERNAL getFileAttributes
        protected internal int ComputeFileFlags(FileHandle aa, bool ab, bool ac){
            // Builds a mask whose bits equal System.IO.FileAttributes values: 1 read-only, 2
            // hidden, 4 system, 16 directory, 32 archive. With ac false the directory bit is
            // looked up; otherwise ab is taken as given. Example: a hidden read-only file gives
            // 2|1 = 3.
            int ad = 0;
            System.IO.FileAttributes ae;
            int af;
            bool ag = ac;
            if (!ag) {
                ab = aa.DirectoryExists();
            }
            ag = !ab;
            if (!ag) {
                ad |= 16;
            }
            ae = new System.IO.FileInfo(aa.GetFullPath()).Attributes;
            ag = !((ae & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden);
            if (!ag) {
                ad |= 2;
            }
            ag = !((ae & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly);
            if (!ag) {
                ad |= 1;
            }
            ag = !((ae & System.IO.FileAttributes.Archive) == System.IO.FileAttributes.Archive);
            if (!ag) {
                ad |= 32;
            }
            ag = !((ae & System.IO.FileAttributes.System) == System.IO.FileAttributes.System);
            if (!ag) {
                ad |= 4;
            }
            af = ad;
            return af;
        }
        // EXTERNAL setFileAttributes
        protected internal void SetFileAttributes(FileHandle aa, int ab){
            // The mask is cast straight to FileAttributes, which works because its bits match that
            // enum. The file's attributes are replaced, not merged.
            new System.IO.FileInfo(aa.GetFullPath()).Attributes = (System.IO.FileAttributes)ab;
        }

        public void SetWriteToFile(bool aa){
            WriteToFile = aa;
        }

        public string ThrowPendingExceptions(){
            // Returns the configured HashAlgorithm text.
            string aa = this.HashAlgorithm;
            return aa;
        }

        protected internal void ThrowError(int aa, string ab){
            // Always throws; PrepareThrow runs first and does nothing.
            PrepareThrow();
            throw new ExceptionFormatter(aa, ab);
        }

        protected internal void HandleException(System.Exception aa){
            // Always throws: an ExceptionFormatter is rethrown as it is and any other exception is
            // wrapped, so statements after a call never run.
            PrepareThrow();
            bool ab = !(aa is ExceptionFormatter);
            if (!ab) {
                throw (ExceptionFormatter)aa;
            }
            throw new ExceptionFormatter(aa);
        }

        protected internal void ReportError(string aa, int ab, int ac, string ad){
            // Reports with a default of stopping unless ForceOverwrite is on.
            ValidateOutput(aa, ab, ac, ad, false);
        }

        protected internal void ValidateOutput(string aa, int ab, int ac, string ad, bool ae){
            // The default is true when ForceOverwrite is on, else ae, and the listener may change
            // it. A false result throws an ExceptionFormatter with the same code and message.
            // Example: with no Listener and ForceOverwrite off, ReportError throws; with
            // ForceOverwrite on it returns and the caller goes on.
            bool[] af = new bool[1];
            bool[] ah = af;
            int ai = 0;
            bool aj;
            if (!ForceOverwrite) {
                aj = ae;
            }
            else {
                aj = true;
            }
            ah[ai] = aj;
            this.NotifyError(aa, ab, ac, ad, af);
            bool ag = af[0];
            if (!ag) {
                throw new ExceptionFormatter(ab, aa);
            }
        }
        private void PrepareThrow(){
        }

        protected internal void Release(){
            // Finishes writing only when State is not already 0, ignoring IOExceptions, and always
            // ends with State 0, which IsBusy treats as idle.
            bool ab = State == 0;
            if (!ab) {
                try {
                    FinishWriting();
                }
                catch (System.IO.IOException) {
                }
            }
            State = 0;
        }

        public override void ReleaseResources(bool aa){
            // Calls FinishWriting only when aa is true and the object is not yet disposed. Every
            // exception is discarded, so the base release still runs.
            bool ac = !aa || IsDisposed;
            if (!ac) {
                try {
                    FinishWriting();
                }
                catch (System.Exception) {
                }
            }
            base.ReleaseResources(aa);
        }

        public virtual void SetCompressionLevel(int aa){
            // Clamps to 0..6: 9 becomes 6 and -2 becomes 0.
            CompressionLevel = aa;
            bool ab = CompressionLevel >= 0;
            if (!ab) {
                CompressionLevel = 0;
            }
            ab = CompressionLevel <= 6;
            if (!ab) {
                CompressionLevel = 6;
            }
        }

        public void SetForceOverwrite(bool aa){
            ForceOverwrite = aa;
        }

        public void SetForceManaged(bool aa){
            bool ab = !IsBusy();
            if (!ab) {
                this.ThrowError(125, "Component is busy.");
            }
            // Stored after the busy check.
            Streaming = aa;
        }

        public bool IsStreaming(){
            bool aa = Streaming;
            return aa;
        }

        protected internal void SetEncodingName(string aa){
            EncodingName = aa;
        }

        public virtual void SetOutputPath(string aa){
            bool ab = !IsBusy();
            if (!ab) {
                this.ThrowError(125, "Component is busy.");
            }
            OutputPath = aa;
        }

        public virtual void IsAbsoluteTimeout(){
            // Sets Aborted, which ProcessItems checks between entries and ProcessEntry checks for
            // each block.
            Aborted = true;
        }

        internal bool PrepareOutputFile(string[] aa, int ab, bool ac){
            // aa is a one-element array holding the target path, which the listener may replace
            // through NotifyFileCheck; ab is the entry index used in error reports. A missing
            // target gives true. For an existing target the listener is asked with
            // OverwriteAllowed as the default, and a changed path also counts as going ahead.
            bool ad = false;
            string ae = aa[0];
            FileHandle af = new FileHandle(aa[0]);
            bool[] ag;
            System.IO.FileInfo ah;
            OutputStream ai;
            bool ak;
            bool al = af.IsPresent();
            if (!al) {
                ad = true;
            }
            else {
                ag = new bool[1];
                ag[0] = OverwriteAllowed;
                this.NotifyFileCheck(aa, ag);
                ad = !ae.Equals(aa[0]) || ag[0];
            }
            af = new FileHandle(aa[0]);
            // If the target, possibly renamed, still exists and the answer is yes, a read-only
            // file has its flag cleared and is deleted when OverwriteReadOnlyFiles is set.
            // Otherwise the answer becomes false and ReportError may throw code 112. A writable
            // existing file is left for the writer.
            al = !af.IsPresent() || !ad;
            if (!al) {
                ah = new System.IO.FileInfo(aa[0]);
                al = !((ah.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly);
                if (!al) {
                    al = !OverwriteReadOnlyFiles;
                    if (!al) {
                        ah.Attributes &= ~System.IO.FileAttributes.ReadOnly;
                        af.Delete();
                    }
                    else {
                        ad = false;
                        ReportError("File " + aa[0] + " exists and is readonly.", 112, ab, aa[0]);
                    }
                }
            }
            // When going ahead and ac is false, an OutputStream is opened and closed as a trial. A
            // failure is reported and returns false.
            al = !ad ? true : ac;
            if (!al) {
                try {
                    ai = new OutputStream(aa[0]);
                    ai.Close();
                }
                catch (System.IO.IOException aj) {
                    ReportError("Unable to write file: " + ExceptionFormatter.Describe(aj), 112, ab, aa[0]);
                    return false;
                }
            }
            ak = ad;
            return ak;
        }

        protected internal virtual bool PrepareOutput(){
            // Resets BytesWritten and Aborted after the busy check. An empty OutputPath is
            // accepted only with an OutputStream or Streaming; otherwise code 119 is thrown. A set
            // path goes through PrepareOutputFile, which may rename it, and its parent directories
            // are created only when that agrees.
            string[] aa;
            bool ab, ad;
            bool ae = !IsBusy();
            if (!ae) {
                this.ThrowError(125, "Component is busy.");
            }
            BytesWritten = 0L;
            Aborted = false;
            ae = !OutputPath.Equals("");
            if (!ae) {
                ae = !(OutputStream == null);
                if (!ae) {
                    ae = Streaming;
                    if (!ae) {
                        this.ThrowError(119, "No output would be produced. Specify an archive or enable streaming.");
                    }
                }
                ad = true;
            }
            else {
                try {
                    aa = new string[1];
                    aa[0] = OutputPath;
                    ab = this.PrepareOutputFile(aa, 0, false);
                    OutputPath = aa[0];
                    ae = !ab;
                    if (!ae) {
                        EnsureDirectory(OutputPath);
                    }
                    ad = ab;
                }
                catch (System.IO.IOException ac) {
                    HandleException(ac);
                    ad = false;
                }
            }
            return ad;
        }
        // createDestPath
        protected internal void EnsureDirectory(string aa){
            // Uses the string GetDirectory, so "out/sub/a.zip" ensures "out/sub". A path with no
            // directory part needs nothing, and a failed creation throws code 113.
            string ab = GetDirectory(aa);
            FileHandle ac;
            bool ad;
            bool ae = ab != null && ab.Length != 0;
            if (ae) {
                ac = new FileHandle(ab);
                ae = ac.IsPresent();
                if (!ae) {
                    ad = CreateDirectories(ab);
                    ae = ad;
                    if (!ae) {
                        this.ThrowError(113, "Failed to create necessary directories.");
                    }
                }
            }
        }
        // createDirs
        private bool CreateDirectories(string aa){
            // Any exception, not only an IOException, gives false.
            string ab;
            bool ad;
            try {
                ab = new FileHandle(aa).GetFullPath();
                System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(ab));
            }
            catch (System.Exception) {
                ad = false;
                return ad;
            }
            ad = true;
            return ad;
        }
        // extractFile (by file name and passing the file name)
        internal bool ProcessEntry(string aa, string ab, StreamWrapper ac, long ad, int ae, bool af){
            // aa is the target path, ab the entry name for progress, ac the source, ad the write
            // time in milliseconds, ae the entry index for errors, and af is passed on to
            // PrepareOutputFile and OutputStream. Returns false when there is neither a path nor
            // Streaming, or when PrepareOutputFile declines; otherwise true. With an empty path or
            // WriteToFile off, the source is still read and progress reported, but nothing is
            // written.
            StreamWrapper ag;
            string[] ah;
            byte[] ai;
            int aj, ak, al;
            bool[] am;
            string an;
            System.Exception ap;
            bool @as, au;
            bool av = !aa.Equals("") || Streaming;
            if (!av) {
                au = false;
            }
            else {
                ag = null;
                av = aa.Equals("") || !WriteToFile;
                if (!av) {
                    av = OutputPath.Equals("");
                    if (!av) {
                        // A target equal to OutputPath by full path is refused with an
                        // IOException, with case handled per IsCaseSensitive.
                        av = !string.Equals(new FileHandle(aa).GetFullPath(), new FileHandle(OutputPath).GetFullPath(), IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
                        if (!av) {
                            throw new System.IO.IOException("Archive may not be overwritten when decompressing.");
                        }
                    }
                    ah = new string[1];
                    ah[0] = aa;
                    av = this.PrepareOutputFile(ah, ae, af);
                    if (!av) {
                        return false;
                    }
                    // The listener may have renamed the target inside PrepareOutputFile.
                    aa = ah[0];
                    ag = new OutputStream(aa, af);
                }
                try {
                    ai = new byte[BufferSize];
                    ak = 0;
                    al = 0;
                    av = !VerifyChecksum;
                    if (!av) {
                        // Taken before any read so it can be compared with the count in ak after
                        // the loop.
                        al = ac.RemainingLength();
                    }
                    // Once Aborted is set, the loop keeps reading to the end of the source but
                    // neither writes nor reports.
                    while ((aj = ac.ReadBlock(ai, 0, ai.Length)) > 0) {
                        av = !Aborted;
                        if (av) {
                            // A PositionedStream source reports its own position as BytesWritten
                            // unless SupportsSubPaths is true; then the bytes read are summed.
                            av = !(ac is PositionedStream) || this.SupportsSubPaths();
                            if (!av) {
                                BytesWritten = ((PositionedStream)ac).GetPosition();
                            }
                            else {
                                BytesWritten += aj;
                            }
                            // Only in Streaming mode does the listener receive the data; otherwise
                            // it gets null and a zero count.
                            av = !Streaming;
                            if (!av) {
                                ReportProgress(ai, aj, ab, BytesWritten);
                            }
                            else {
                                ReportProgress(null, 0, ab, BytesWritten);
                            }
                            ak += aj;
                            av = ag == null;
                            if (!av) {
                                ag.WriteBlock(ai, 0, aj);
                            }
                            this.WaitForTimeout(0);
                        }
                    }
                    // With TotalBytes 0 every percentage stays 0, so a final 100 percent notice
                    // with EmptyBytes is sent.
                    av = !(TotalBytes == 0L);
                    if (!av) {
                        NotifyWrite(SessionBase.EmptyBytes, ab, 0L, 100);
                    }
                    // A length mismatch is reported as code 156 with a default of stopping, which
                    // throws unless the listener allows going on. Aborted runs skip the check.
                    av = !VerifyChecksum || ak == al || Aborted;
                    if (!av) {
                        bool[] aw = new bool[1];
                        am = aw;
                        an = "Unexpected EOF in archive.";
                        this.NotifyError(an, 156, ae, aa, am);
                        av = am[0];
                        if (!av) {
                            this.ThrowError(156, an);
                        }
                    }
                }
                catch (System.Exception ao) {
                    // The output is closed before the rethrow, and close errors are discarded so
                    // the original exception propagates.
                    try {
                        av = ag == null;
                        if (!av) {
                            ag.Close();
                        }
                    }
                    catch (System.Exception bd) {
                        ap = bd;
                    }
                    HandleException(ao);
                }
                try {
                    // Crc32Checker and PassThroughStream sources are left open and others are
                    // closed. An ExceptionFormatter with code 127 from this is reported as a CRC
                    // mismatch unless aborted; any other code is rethrown after the output is
                    // closed.
                    av = ac is Crc32Checker || ac is PassThroughStream;
                    if (!av) {
                        ac.Close();
                    }
                }
                catch (ExceptionFormatter aq) {
                    try {
                        av = ag == null;
                        if (!av) {
                            ag.Close();
                        }
                    }
                    catch (System.Exception bg) {
                        ap = bg;
                    }
                    av = !(aq.GetCode() == 127);
                    if (!av) {
                        av = Aborted;
                        if (!av) {
                            ReportError("The CRC checksum is incorrect.", 127, ae, aa);
                        }
                    }
                    else {
                        throw aq;
                    }
                }
                // After the output closes, an aborted run with DeleteOnAbort removes the partial
                // file, ignoring failures. Otherwise the write time is set, and a failure is
                // reported as code 128.
                av = aa.Equals("") || !WriteToFile;
                if (!av) {
                    ag.Close();
                    av = !Aborted || !DeleteOnAbort;
                    if (!av) {
                        try {
                            new FileHandle(aa).Delete();
                        }
                        catch (System.Exception) {
                        }
                    }
                    else {
                        av = !PreserveModifiedTime;
                        if (!av) {
                            try {
                                @as = new FileHandle(aa).SetLastWriteTimeMillis(ad);
                                av = @as;
                                if (!av) {
                                    ReportError("Unable to set file date.", 128, ae, aa);
                                }
                            }
                            catch (System.Exception) {
                                ReportError("Unable to set file date.", 128, ae, aa);
                            }
                        }
                    }
                }
                au = true;
            }
            return au;
        }

        protected internal override string GetConfigValue(ConnectionConfig aa){
            // Each known key returns its current value as text when no value is set, and otherwise
            // stores it and returns "". encoding stores GetRawValue while fileHashAlgorithm stores
            // GetValue. Unknown keys go to the base.
            string ab;
            bool ac = !aa.Matches("encoding");
            if (!ac) {
                ac = !aa.IsSet();
                if (!ac) {
                    ab = EncodingName;
                }
                else {
                    SetEncodingName(aa.GetRawValue());
                    ab = "";
                }
            }
            else {
                ac = !aa.Matches("overwritereadonlyfiles");
                if (!ac) {
                    ac = !aa.IsSet();
                    if (!ac) {
                        ab = OverwriteReadOnlyFiles + "";
                    }
                    else {
                        OverwriteReadOnlyFiles = aa.GetBoolean();
                        ab = "";
                    }
                }
                else {
                    ac = !aa.Matches("DeleteOnAbort");
                    if (!ac) {
                        ac = !aa.IsSet();
                        if (!ac) {
                            ab = DeleteOnAbort + "";
                        }
                        else {
                            DeleteOnAbort = aa.GetBoolean();
                            ab = "";
                        }
                    }
                    else {
                        ac = !aa.Matches("CloseStreamAfterCompress");
                        if (!ac) {
                            ac = !aa.IsSet();
                            if (!ac) {
                                ab = CloseStreamAfterCompress + "";
                            }
                            else {
                                CloseStreamAfterCompress = aa.GetBoolean();
                                ab = "";
                            }
                        }
                        else {
                            ac = !aa.Matches("CloseStreamAfterExtract");
                            if (!ac) {
                                ac = !aa.IsSet();
                                if (!ac) {
                                    ab = CloseStreamAfterExtract + "";
                                }
                                else {
                                    CloseStreamAfterExtract = aa.GetBoolean();
                                    ab = "";
                                }
                            }
                            else {
                                ac = !aa.Matches("WriteToFile");
                                if (!ac) {
                                    ac = !aa.IsSet();
                                    if (!ac) {
                                        ab = WriteToFile + "";
                                    }
                                    else {
                                        WriteToFile = aa.GetBoolean();
                                        ab = "";
                                    }
                                }
                                else {
                                    ac = !aa.Matches("PreserveModifiedTime");
                                    if (!ac) {
                                        ac = !aa.IsSet();
                                        if (!ac) {
                                            ab = PreserveModifiedTime + "";
                                        }
                                        else {
                                            PreserveModifiedTime = aa.GetBoolean();
                                            ab = "";
                                        }
                                    }
                                    else {
                                        ac = !aa.Matches("fileHashAlgorithm");
                                        if (!ac) {
                                            ac = !aa.IsSet();
                                            if (!ac) {
                                                ab = (this.HashAlgorithm != null ? this.HashAlgorithm : "");
                                            }
                                            else {
                                                this.HashAlgorithm = aa.GetValue();
                                                ab = "";
                                            }
                                        }
                                        else {
                                            ab = base.GetConfigValue(aa);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ab;
        }

        public void ReportProgress(byte[] aa, int ab, string ac, long ad){
            // Percent is 100*ad/TotalBytes, e.g. 2048 of 8192 gives 25. When ab is positive and
            // shorter than aa, the first ab bytes are copied so the listener gets an exactly sized
            // array; otherwise aa is passed as it is, including null when ab is 0.
            long ae = 0L;
            byte[] af;
            bool ag = TotalBytes == 0L;
            if (!ag) {
                ae = 100L * ad / TotalBytes;
            }
            ag = ab == 0 || !(ab < aa.Length);
            if (!ag) {
                af = new byte[ab];
                SystemUtil.CopyArray(aa, 0, af, 0, ab);
                NotifyWrite(af, ac, ad, (int)ae);
            }
            else {
                NotifyWrite(aa, ac, ad, (int)ae);
            }
        }

        protected internal virtual void NotifyWrite(byte[] aa, string ab, long ac, int ad){
            // Each Notify method forwards only when Listener is set, so without one the bool
            // arrays keep their defaults.
            bool ae = this.Listener == null;
            if (!ae) {
                this.Listener.WriteChunk(aa, ab, ac, ad);
            }
        }

        public void NotifyFileCheck(string[] aa, bool[] ab){
            // The listener may replace the path in aa[0] and the answer in ab[0].
            bool ac = this.Listener == null;
            if (!ac) {
                this.Listener.OnExtractionStarted(aa, ab);
            }
        }

        public void NotifyError(string aa, int ab, int ac, string ad, bool[] ae){
            bool af = this.Listener == null;
            if (!af) {
                this.Listener.ReportFailure(aa, ab, ac, ad, ae);
            }
        }

        public void NotifyEntry(int aa, bool[] ab){
            bool ac = this.Listener == null;
            if (!ac) {
                this.Listener.OnFileStarted(aa, ab);
            }
        }

        public void NotifyStep(int aa){
            bool ab = this.Listener == null;
            if (!ab) {
                this.Listener.OnFileFinished(aa);
            }
        }

        protected internal string NormalizePath(string aa){
            // Turns '/' into DirectorySeparator; '\' is left unchanged.
            string ab = aa.Replace('/', DirectorySeparator);
            return ab;
        }

        protected internal string SetCharset(string aa){
            // Drops everything up to the last ':' and turns DirectorySeparator into '/'. Where the
            // separator is '\', "C:\dir\a.txt" becomes "/dir/a.txt".
            int ab = aa.LastIndexOf(':');
            string ac;
            bool ad = ab == -1;
            if (!ad) {
                aa = StringSlicer.SubstringFrom(aa, ab + 1);
            }
            ac = aa.Replace(DirectorySeparator, '/');
            return ac;
        }

        protected internal string GetDirectory(string aa){
            // Examples: "a/b/c" gives "a/b", "/a" gives "/", "C:\a" keeps the separator after the
            // drive colon and gives "C:\", and "a" gives "".
            int ab = LastSeparatorIndex(aa);
            string ac;
            bool ad = !(ab == 0);
            if (!ad) {
                ac = StringSlicer.Slice(aa, 0, 1);
            }
            else {
                ad = !(ab == -1);
                if (!ad) {
                    ac = "";
                }
                else {
                    ad = ab <= 1 || !(aa[ab - 1] == ':');
                    if (!ad) {
                        ac = StringSlicer.Slice(aa, 0, ab + 1);
                    }
                    else {
                        ac = StringSlicer.Slice(aa, 0, ab);
                    }
                }
            }
            return ac;
        }

        protected internal string GetFileName(string aa){
            // Returns the text after the last '/' or '\', or the whole text when there is none;
            // "a/b.txt" gives "b.txt".
            int ab = LastSeparatorIndex(aa);
            string ac;
            bool ad = !(ab == -1);
            if (!ad) {
                ac = aa;
            }
            else {
                ac = StringSlicer.SubstringFrom(aa, ab + 1);
            }
            return ac;
        }

        protected internal int LastSeparatorIndex(string aa){
            // Returns the larger of the two last indexes, so mixed separators work; -1 means
            // neither occurs.
            int ab = aa.LastIndexOf('\\');
            int ac = aa.LastIndexOf('/');
            int ad;
            bool ae = ab <= ac;
            if (!ae) {
                ac = ab;
            }
            ad = ac;
            return ad;
        }

        protected internal virtual bool SupportsSubPaths(){
            // False here, so ProcessEntry takes progress from a PositionedStream's position.
            bool aa = false;
            return aa;
        }

        /// <summary>
        /// Size of each block ProcessEntry reads and writes.
        /// </summary>
        protected internal static int BufferSize = 4096;

        protected internal static char DirectorySeparator = FileHandle.GetSeparatorChar();

        /// <summary>
        /// Paths are compared with case only where the separator is '/'.
        /// </summary>
        protected internal static bool IsCaseSensitive = '/' == DirectorySeparator;
    }
}
