/*
 * Selects which entries of an item list an archive operation handles, and drives the work on each
 * entry through abstract hooks that a subclass supplies. Extract and SetThreadUICulture both enter
 * RunExtraction. It calls BeginOperation when State is not 1, then InitializeItems, marks entries
 * in Skipped, sums TotalBytes, and loops in ProcessItems, calling ExtractItem for each chosen
 * entry before CompleteOperation. PrepareOutput instead fills Skipped through ShouldProcess. Items
 * and Skipped share indexes, and a true Skipped slot marks a selected entry. AddEntry writes one
 * extracted entry beneath BaseDirectory through the base ProcessEntry.
 */
namespace SqlFunctions {
    using System;

    using System.IO;


    internal abstract class ArchiveFilteredOperation : ArchiveOperationBase {

        protected internal abstract void ExtractItem(int p0);

        public abstract void Run();

        public abstract void BeginOperation();

        protected internal abstract void InitializeItems();

        protected internal abstract void CompleteOperation();

        /// <summary>
        /// When true, a wildcard pattern with a directory part in MatchesFilter also matches names
        /// in subdirectories of that directory.
        /// </summary>
        protected internal bool ExpandDirectories;
        /// <summary>
        /// Prefix for AddEntry target paths. SetBaseDirectory keeps it either empty or ending in a
        /// separator, so plain concatenation gives a valid path.
        /// </summary>
        protected internal string BaseDirectory = "";
        protected internal ObjectList Items = new ObjectList();
        /// <summary>
        /// Grown to Items' count when too short but never shrunk, so slots past the count may hold
        /// old values. Only indexes below the count are read.
        /// </summary>
        protected internal bool[] Skipped = new bool[0];
        /// <summary>
        /// A '|'-separated pattern list, read by MatchesFilter.
        /// </summary>
        protected internal string ExcludeFilter = "";
        /// <summary>
        /// Bit mask using the bits ComputeFileFlags produces (1 R, 2 H, 4 S, 32 A). Any overlap
        /// with an entry's attributes leaves that entry out.
        /// </summary>
        protected internal int ExcludedAttributes = 0;
        /// <summary>
        /// Returned by the IsBusy declared here. When true, ProcessItems strips directory parts
        /// from names.
        /// </summary>
        private bool extractFilesOnly = false;

        /// <summary>
        /// Overwriting is allowed and directory expansion is on by default; Reset restores both
        /// values.
        /// </summary>
        public ArchiveFilteredOperation(object aa) : base(aa){
          OverwriteAllowed = true;
          ExpandDirectories = true;
        }

        /// <summary>
        /// Resets every entry's dates and releases any writing state before the new path is stored.
        /// An IOException raised here is rethrown as ExceptionFormatter by HandleException.
        /// </summary>
        public override void SetOutputPath(string aa){
            bool ac = !base.IsBusy();
            if (!ac) {
                this.ThrowError(125, "Component is busy.");
            }
            try {
                this.ResetItemTimes();
                Release();
                base.SetOutputPath(aa);
            }
            catch (System.IO.IOException ab) {
                HandleException(ab);
            }
        }

        /// <summary>
        /// Writes -1 to both dates of every entry.
        /// </summary>
        protected internal void ResetItemTimes(){
            for (int aa = 0; aa < Items.GetCount(); aa++) {
                ((CompressionBase)Items.GetAt(aa)).SetCompressedDate(-1L);
                ((CompressionBase)Items.GetAt(aa)).SetDecompressedDate(-1L);
            }
        }

        /// <summary>
        /// Stores ExcludeFilter after the State-based busy check. Reset passes "" to clear it.
        /// </summary>
        public void GetProperty(string aa){
            bool ab = !base.IsBusy();
            if (!ab) {
                this.ThrowError(125, "Component is busy.");
            }
            ExcludeFilter = aa;
        }
        private void SetExcludedAttributes(int aa){
            bool ab = !base.IsBusy();
            if (!ab) {
                this.ThrowError(125, "Component is busy.");
            }
            this.ExcludedAttributes = aa;
        }
        /// <summary>
        /// First tries AttributeConverter.Parse. When that throws, it falls back to finding letters
        /// anywhere in the uppercased text: H→2, S→4, A→32, R→1. Example: "hr" gives 2|1 = 3, and
        /// text with none of these letters gives 0, which clears the mask. A busy component throws
        /// code 125 in both paths, because the first throw is caught and the fallback calls
        /// SetExcludedAttributes again.
        /// </summary>
        private void ParseExcludedAttributes(string aa){
            int ab;
            bool ac;
            try {
                ab = AttributeConverter.Parse(aa);
                SetExcludedAttributes(ab);
                ac = true;
            }
            catch (System.Exception) {
                ac = false;
            }
            if (ac) {
                return;
            }
            int ad = 0;
            aa = aa.ToUpper();
            bool ae = aa.IndexOf('H') == -1;
            if (!ae) {
                ad |= 2;
            }
            ae = aa.IndexOf('S') == -1;
            if (!ae) {
                ad |= 4;
            }
            ae = aa.IndexOf('A') == -1;
            if (!ae) {
                ad |= 32;
            }
            ae = aa.IndexOf('R') == -1;
            if (!ae) {
                ad |= 1;
            }
            SetExcludedAttributes(ad);
        }

        /// <summary>
        /// Formats ExcludedAttributes back into letters in the fixed order H, S, A, R, dropping any
        /// other bits. Example: mask 35 (32|2|1) gives "HAR". Through this type the name resolves
        /// here, not to the base method that sets Aborted.
        /// </summary>
        public string IsAbsoluteTimeout(){
            string aa = "";
            string ab;
            bool ac = !((this.ExcludedAttributes & 2) == 2);
            if (!ac) {
                aa += "H";
            }
            ac = !((this.ExcludedAttributes & 4) == 4);
            if (!ac) {
                aa += "S";
            }
            ac = !((this.ExcludedAttributes & 32) == 32);
            if (!ac) {
                aa += "A";
            }
            ac = !((this.ExcludedAttributes & 1) == 1);
            if (!ac) {
                aa += "R";
            }
            ab = aa;
            return ab;
        }

        /// <summary>
        /// Returns extractFilesOnly rather than testing State. Members in this class that need the
        /// busy test call base.IsBusy explicitly.
        /// </summary>
        public bool IsBusy(){
            bool aa = extractFilesOnly;
            return aa;
        }

        public void SetExtractFilesOnly(bool aa){
            extractFilesOnly = aa;
        }

        /// <summary>
        /// Sets OverwriteAllowed, the default answer PrepareOutputFile gives the listener for an
        /// existing file. The base SetForceOverwrite sets a different field, ForceOverwrite.
        /// </summary>
        public void SetForceOverwrite(bool aa){
            OverwriteAllowed = aa;
        }

        public void SetExpandDirectories(bool aa){
            bool ab = !base.IsBusy();
            if (!ab) {
                this.ThrowError(125, "Component is busy.");
            }
            ExpandDirectories = aa;
        }

        /// <summary>
        /// Turns '/' into DirectorySeparator and appends a separator unless the input is empty or
        /// already ends in '/' or '\'. Example: "out" becomes "out" plus DirectorySeparator. An
        /// empty value stays empty, so AddEntry paths stay relative to the current directory.
        /// </summary>
        public virtual void SetBaseDirectory(string aa){
            BaseDirectory = NormalizePath(aa);
            bool ab = aa.Equals("") || GetDirectory(aa);
            if (!ab) {
                BaseDirectory = BaseDirectory + ArchiveOperationBase.DirectorySeparator;
            }
        }

        /// <summary>
        /// Handles three keys here: excludedattributes as letters, and GuiAvailable and
        /// ExtractFilesOnly as booleans. Any other key goes to the base. A config with no value set
        /// returns the current setting as text; otherwise the value is stored and "" is returned.
        /// </summary>
        protected internal override string GetConfigValue(ConnectionConfig aa){
            string ab;
            bool ac = !aa.Matches("excludedattributes");
            if (!ac) {
                ac = !aa.IsSet();
                if (!ac) {
                    ab = IsAbsoluteTimeout() + "";
                }
                else {
                    ParseExcludedAttributes(aa.GetValue());
                    ab = "";
                }
            }
            else {
                ac = !aa.Matches("GuiAvailable");
                if (!ac) {
                    ac = !aa.IsSet();
                    if (!ac) {
                        ab = IsGuiAvailable() + "";
                    }
                    else {
                        SetGuiAvailable(aa.GetBoolean());
                        ab = "";
                    }
                }
                else {
                    ac = !aa.Matches("ExtractFilesOnly");
                    if (!ac) {
                        ac = !aa.IsSet();
                        if (!ac) {
                            ab = IsBusy() + "";
                        }
                        else {
                            SetExtractFilesOnly(aa.GetBoolean());
                            ab = "";
                        }
                    }
                    else {
                        ab = base.GetConfigValue(aa);
                    }
                }
            }
            return ab;
        }

        /// <summary>
        /// aa is the relative target path, ab the entry name, ac the source, ad the write time in
        /// milliseconds and ae the entry index. An empty path or WriteToFile off skips all file
        /// checks and goes straight to ProcessEntry. Otherwise the path gets BaseDirectory as a
        /// prefix, must resolve inside it, and has its missing parent directories created. An
        /// existing directory at the target is accepted only when the entry name ends in '/'; then
        /// only its time is set and true is returned.
        /// </summary>
        protected internal bool AddEntry(string aa, string ab, StreamWrapper ac, long ad, int ae){
            bool ag;
            bool ah = aa.Equals("") || !WriteToFile;
            if (!ah) {
                aa = BaseDirectory + aa;
                ah = IsInsideBaseDirectory(aa);
                if (!ah) {
                    throw new ExceptionFormatter(112, "Can't write file " + aa + ": the path lies outside the base directory.");
                }
                EnsureDirectory(aa);
                ah = !FileExists(aa);
                if (!ah) {
                    ah = ab.EndsWith("/");
                    if (!ah) {
                        throw new ExceptionFormatter(112, "Can't write file " + aa + ": a directory of that name already exists.");
                    }
                    ah = !PreserveModifiedTime;
                    if (!ah) {
                        new FileHandle(aa).SetLastWriteTimeMillis(ad);
                    }
                    ag = true;
                    return ag;
                }
            }
            try {
                ag = this.ProcessEntry(aa, ab, ac, ad, ae, false);
            }
            catch (System.IO.IOException af) {
                HandleException(af);
                ag = false;
            }
            return ag;
        }

        /// <summary>
        /// Both paths go through Path.GetFullPath, so ".." segments collapse before the comparison;
        /// an empty BaseDirectory stands for the current directory. The trailing separator stops a
        /// sibling with a shared prefix from passing: with base "/data/out/", "/data/out2/f" fails
        /// and "/data/out/sub/f" passes. Case is ignored unless IsCaseSensitive.
        /// </summary>
        private bool IsInsideBaseDirectory(string aa){
            string ab = System.IO.Path.GetFullPath(BaseDirectory.Length == 0 ? "." : BaseDirectory);
            if (!ab.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !ab.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString())) {
                ab = ab + System.IO.Path.DirectorySeparatorChar;
            }
            string ac = System.IO.Path.GetFullPath(aa);
            return ac.StartsWith(ab, ArchiveOperationBase.IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns true when an entry is to be left out. That happens when one of its attributes is
        /// in ExcludedAttributes, when its full path equals OutputPath (so the output file is not
        /// taken as an input), or when its name matches ExcludeFilter with full-path resolution. An
        /// empty decompressed name returns false. ComputeTotals stores the negation in Skipped.
        /// </summary>
        protected internal bool ShouldProcess(int aa){
            string ab, ac;
            bool ad;
            bool ae = !((CompressionBase)Items.GetAt(aa)).GetDecompressedName().Equals("");
            if (!ae) {
                ad = false;
            }
            else {
                ae = (this.ExcludedAttributes & ((CompressionBase)Items.GetAt(aa)).GetAttributes()) == 0;
                if (!ae) {
                    ad = true;
                }
                else {
                    ae = OutputPath.Equals("");
                    if (!ae) {
                        ab = new FileHandle(((CompressionBase)Items.GetAt(aa)).GetDecompressedName()).GetFullPath();
                        ac = new FileHandle(OutputPath).GetFullPath();
                        ae = !ab.Equals(ac);
                        if (!ae) {
                            ad = true;
                            return ad;
                        }
                    }
                    ad = this.MatchesFilter(((CompressionBase)Items.GetAt(aa)).GetDecompressedName(), ExcludeFilter, true);
                }
            }
            return ad;
        }

        /// <summary>
        /// Returns false when the entry is usable: it carries an InputStream, its path is an
        /// existing directory, or a trial ChunkReader opens and closes. Returns true for an empty
        /// path, or when opening fails and the listener lets the run go on; otherwise ReportError
        /// throws. An InputStream entry without a compressed name throws code 124.
        /// </summary>
        protected internal bool CanOpenInput(string aa, int ab){
            ChunkReader ac;
            bool ae;
            bool af = ((CompressionBase)Items.GetAt(ab)).GetInputStream() == null;
            if (!af) {
                af = !(((CompressionBase)Items.GetAt(ab)).GetCompressedName().Length == 0);
                if (!af) {
                    throw new ExceptionFormatter(124, "Must specify a compressed name when using the InputStream functionality.");
                }
                ae = false;
            }
            else {
                af = !aa.Equals("");
                if (!af) {
                    ae = true;
                }
                else {
                    af = !new FileHandle(aa).DirectoryExists();
                    if (!af) {
                        ae = false;
                    }
                    else {
                        try {
                            ac = new ChunkReader(aa);
                            ac.Close();
                        }
                        catch (System.IO.IOException) {
                            ReportError("Could not open file for read.", 111, ab, aa);
                            ae = true;
                            return ae;
                        }
                        ae = false;
                    }
                }
            }
            return ae;
        }

        /// <summary>
        /// Entries without a compressed name take the file part of their decompressed name, e.g.
        /// "docs/a.txt" gets "a.txt". Each selected entry adds its InputStream's BaseStream length,
        /// or GetSize when it has no stream, to TotalBytes, which ReportProgress divides by. Always
        /// returns true.
        /// </summary>
        protected internal bool ComputeTotals(){
            int aa;
            bool ab, ac;
            bool ad = !base.IsBusy();
            if (!ad) {
                this.ThrowError(125, "Component is busy.");
            }
            Release();
            BytesWritten = 0L;
            TotalBytes = 0L;
            ad = Skipped.Length >= Items.GetCount();
            if (!ad) {
                Skipped = new bool[Items.GetCount()];
            }
            for (aa = 0; aa < Items.GetCount(); aa++) {
                ad = !((CompressionBase)Items.GetAt(aa)).GetCompressedName().Equals("");
                if (!ad) {
                    ((CompressionBase)Items.GetAt(aa)).SetCompressedName(GetFileName(((CompressionBase)Items.GetAt(aa)).GetDecompressedName()));
                }
                ab = ShouldProcess(aa);
                Skipped[aa] = !ab;
                ad = ab;
                if (!ad) {
                    ad = ((CompressionBase)Items.GetAt(aa)).GetInputStream() == null;
                    if (!ad) {
                        TotalBytes += ((CompressionBase)Items.GetAt(aa)).GetInputStream().BaseStream.Length;
                    }
                    else {
                        TotalBytes += ((CompressionBase)Items.GetAt(aa)).GetSize();
                    }
                }
            }
            ac = true;
            return ac;
        }
        /// <summary>
        /// Computes totals only when base.PrepareOutput agrees. A false result leaves Skipped and
        /// TotalBytes untouched.
        /// </summary>
        protected internal override bool PrepareOutput(){
            bool aa;
            bool ab = !base.IsBusy();
            if (!ab) {
                this.ThrowError(125, "Component is busy.");
            }
            Release();
            ab = base.PrepareOutput();
            if (!ab) {
                aa = false;
            }
            else {
                aa = ComputeTotals();
            }
            return aa;
        }
        /// <summary>
        /// aa true makes the loop honour Skipped; false offers every entry. State is 3 during the
        /// loop, which base.IsBusy treats as busy, and 1 afterwards. The loop stops at the first
        /// entry reached after Aborted is set.
        /// </summary>
        private void ProcessItems(bool aa){
            State = 3;
            for (int ab = 0; ab < Items.GetCount(); ab++) {
                bool[] ac;
                bool ae = !base.Aborted;
                if (!ae) {
                    break;
                }
                // The one-element array carries the skip decision to NotifyEntry, where the
                // listener may change it. True after the call skips the entry; unfiltered runs
                // start it as false.
                bool[] af = new bool[1];
                bool[] ag = af;
                int ah = 0;
                bool ai;
                if (!aa) {
                    ai = false;
                }
                else {
                    ai = !Skipped[ab];
                }
                ag[ah] = ai;
                ac = af;
                NotifyEntry(ab, ac);
                ae = !ac[0];
                if (!ae) {
                    continue;
                }
                // Entries whose attributes overlap ExcludedAttributes are skipped even when the
                // listener chose to process them.
                ae = (((CompressionBase)Items.GetAt(ab)).GetAttributes() & this.ExcludedAttributes) == 0;
                if (!ae) {
                    continue;
                }
                this.OnItemStarting(ab);
                try {
                    // With extractFilesOnly on, the stored decompressed name is cut to its file
                    // part before ExtractItem, e.g. "a/b/c.txt" becomes "c.txt".
                    ae = !IsBusy();
                    if (!ae) {
                        ((CompressionBase)Items.GetAt(ab)).SetDecompressedName(GetFileName(((CompressionBase)Items.GetAt(ab)).GetDecompressedName()));
                    }
                    this.ExtractItem(ab);
                }
                catch (ExceptionFormatter ad) {
                    // State drops to 1 while the error is reported, so base.IsBusy is false inside
                    // the listener's handler. If ReportError throws, State stays 1 and the
                    // exception leaves the loop.
                    State = 1;
                    ReportError(ad.GetMessage(), ad.GetCode(), ab, ((CompressionBase)Items.GetAt(ab)).GetDecompressedName());
                    State = 3;
                }
                // Also called after an entry whose error the listener let pass.
                NotifyStep(ab);
            }
            State = 1;
        }

        /// <summary>
        /// Hook run just before each entry is extracted; empty here.
        /// </summary>
        protected internal virtual void OnItemStarting(int aa){
        }
        /// <summary>
        /// aa selects filtered mode and ab is the include pattern list. In filtered mode an entry
        /// is selected when its compressed name matches ab but not ExcludeFilter, compared without
        /// full-path resolution, so an ab with no non-blank pattern selects nothing. Only selected
        /// entries add to TotalBytes. Any exception clears Items, releases state and is rethrown
        /// through HandleException.
        /// </summary>
        private void RunExtraction(bool aa, string ab){
            try {
                base.Aborted = false;
                int ac;
                bool ae = !base.IsBusy();
                if (!ae) {
                    this.ThrowError(125, "Component is busy.");
                }
                ae = State == 1;
                if (!ae) {
                    this.BeginOperation();
                }
                this.InitializeItems();
                BytesWritten = 0L;
                TotalBytes = 0L;
                ae = !aa;
                if (!ae) {
                    ae = Skipped.Length >= Items.GetCount();
                    if (!ae) {
                        Skipped = new bool[Items.GetCount()];
                    }
                    for (ac = 0; ac < Items.GetCount(); ac++) {
                        bool[] af = Skipped;
                        int ag = ac;
                        bool ah;
                        if (this.MatchesFilter(((CompressionBase)Items.GetAt(ac)).GetCompressedName(), ab, false)) {
                            ah = !this.MatchesFilter(((CompressionBase)Items.GetAt(ac)).GetCompressedName(), ExcludeFilter, false);
                        }
                        else {
                            ah = false;
                        }
                        af[ag] = ah;
                        ae = !Skipped[ac];
                        if (!ae) {
                            TotalBytes = TotalBytes + ((CompressionBase)Items.GetAt(ac)).GetSize();
                        }
                    }
                }
                else {
                    for (ac = 0; ac < Items.GetCount(); ac++) {
                        TotalBytes = TotalBytes + ((CompressionBase)Items.GetAt(ac)).GetSize();
                    }
                }
                ProcessItems(aa);
                this.CompleteOperation();
            }
            catch (System.Exception ad) {
                Items.Clear();
                Release();
                HandleException(ad);
            }
        }

        /// <summary>
        /// Processes every entry without filtering.
        /// </summary>
        public virtual void Extract(){
            RunExtraction(false, "");
        }

        /// <summary>
        /// Runs a filtered extraction with aa as the '|'-separated include patterns.
        /// </summary>
        public virtual void SetThreadUICulture(string aa){
            RunExtraction(true, aa);
        }

        /// <summary>
        /// Appends a default entry. Skipped is resized later, by ComputeTotals or RunExtraction.
        /// </summary>
        protected internal virtual void AddItem(){
            Items.Add(new CompressionBase());
        }

        /// <summary>
        /// SetOutputPath("") runs first: it throws code 125 while busy and otherwise calls Release,
        /// leaving State 0. base.SetForceOverwrite(false) clears ForceOverwrite, while
        /// this.SetForceOverwrite(true) sets OverwriteAllowed; they are different fields.
        /// </summary>
        public virtual void Reset(){
            SetOutputPath("");
            Items.Clear();
            SetExcludedAttributes(0);
            base.SetForceOverwrite(false);
            SetForceManaged(false);
            GetProperty("");
            SetBaseDirectory("");
            this.SetForceOverwrite(true);
            SetExpandDirectories(true);
            SetEncodingName("");
            base.Aborted = false;
        }

        /// <summary>
        /// Resets settings and entries before the base releases its resources.
        /// </summary>
        public override void ReleaseResources(bool aa){
            this.Reset();
            base.ReleaseResources(aa);
        }

        /// <summary>
        /// Tries each non-blank '|'-separated pattern in ab against the name aa and returns true at
        /// the first match. When ac is true, the directory parts of both are first resolved to full
        /// paths ending in a separator; an IOException there skips that pattern. Comparisons go
        /// through PathsEqual, PathStartsWith and MatchesWildcard, so case is ignored unless
        /// IsCaseSensitive.
        /// </summary>
        protected internal bool MatchesFilter(string aa, string ab, bool ac){
            Tokenizer ad = new Tokenizer(ab, "|");
            while (ad.HasMoreTokens()) {
                string ae = ad.NextToken().Trim();
                string af;
                string ah, ai;
                bool aj;
                bool ak = !(ae.Length == 0);
                if (!ak) {
                    continue;
                }
                ak = !ac;
                if (!ak) {
                    ak = base.GetDirectory(ae).Equals("");
                    if (!ak) {
                        try {
                            af = new FileHandle(base.GetDirectory(ae)).GetFullPath();
                            ak = GetDirectory(af);
                            if (!ak) {
                                af = af + ArchiveOperationBase.DirectorySeparator;
                            }
                            ae = af + GetFileName(ae);
                        }
                        catch (System.IO.IOException) {
                            continue;
                        }
                    }
                    ak = base.GetDirectory(aa).Equals("");
                    if (!ak) {
                        try {
                            af = new FileHandle(base.GetDirectory(aa)).GetFullPath();
                            ak = GetDirectory(af);
                            if (!ak) {
                                af = af + ArchiveOperationBase.DirectorySeparator;
                            }
                            aa = af + GetFileName(aa);
                        }
                        catch (System.IO.IOException) {
                            continue;
                        }
                    }
                }
                ak = !PathsEqual(aa, ae);
                if (!ak) {
                    aj = true;
                    return aj;
                }
                // A pattern ending in a separator matches any name under it by prefix, so "tmp/"
                // matches "tmp/a.txt". It also matches a name that equals it once a separator is
                // added, such as "tmp".
                ak = !GetDirectory(ae);
                if (!ak) {
                    ak = ae.Length > aa.Length;
                    if (!ak) {
                        ak = !PathsEqual(StringSlicer.Slice(aa, 0, ae.Length), ae);
                        if (!ak) {
                            aj = true;
                            return aj;
                        }
                    }
                    else {
                        ak = GetDirectory(aa);
                        if (!ak) {
                            ak = !PathsEqual(aa + "\\", ae) && !PathsEqual(aa + "/", ae);
                            if (!ak) {
                                aj = true;
                                return aj;
                            }
                        }
                    }
                }
                // A pattern with a directory part matches when its file part matches the name's
                // file part as a wildcard and either the directories are equal or, with
                // ExpandDirectories on and a wildcard in the pattern, the name's directory starts
                // with the pattern's. A pattern without a directory part matches only as a
                // wildcard: a plain "a.txt" matches the name "a.txt" but not "dir/a.txt".
                ah = GetFileName(ae);
                ak = ah.Equals(ae);
                if (!ak) {
                    ak = !PathsEqual(base.GetDirectory(ae), base.GetDirectory(aa)) && (!ExpandDirectories || !PathStartsWith(base.GetDirectory(aa), base.GetDirectory(ae)) || !SetRecordFileName(ae));
                    if (!ak) {
                        ai = GetFileName(aa);
                        ak = ai.Length <= 0;
                        if (!ak) {
                            ak = !MatchesWildcard(ai, ah);
                            if (!ak) {
                                aj = true;
                                return aj;
                            }
                        }
                    }
                }
                else {
                    ak = !SetRecordFileName(ae) || !MatchesWildcard(GetFileName(aa), ae);
                    if (!ak) {
                        aj = true;
                        return aj;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps DirectorySeparator to '/' in both strings and uppercases them unless
        /// IsCaseSensitive. Where the separator is '\', "A\b" and "a/B" compare equal.
        /// </summary>
        protected internal bool PathsEqual(string aa, string ab){
            aa = aa.Replace(ArchiveOperationBase.DirectorySeparator, '/');
            ab = ab.Replace(ArchiveOperationBase.DirectorySeparator, '/');
            bool ac;
            bool ad = ArchiveOperationBase.IsCaseSensitive;
            if (!ad) {
                aa = aa.ToUpper();
                ab = ab.ToUpper();
            }
            ac = aa.Equals(ab);
            return ac;
        }

        /// <summary>
        /// Unlike PathsEqual, only folds case and leaves separators as they are.
        /// </summary>
        protected internal bool PathStartsWith(string aa, string ab){
            bool ac;
            bool ad = ArchiveOperationBase.IsCaseSensitive;
            if (!ad) {
                aa = aa.ToUpper();
                ab = ab.ToUpper();
            }
            ac = aa.StartsWith(ab);
            return ac;
        }

        /// <summary>
        /// Applies the same case folding before WildcardMatcher.Matches.
        /// </summary>
        protected internal bool MatchesWildcard(string aa, string ab){
            bool ac;
            bool ad = ArchiveOperationBase.IsCaseSensitive;
            if (!ad) {
                aa = aa.ToUpper();
                ab = ab.ToUpper();
            }
            ac = WildcardMatcher.Matches(aa, ab);
            return ac;
        }

        /// <summary>
        /// Returns true as soon as the text holds '?', '*' or '&lt;'. MatchesFilter uses this to
        /// decide whether a pattern counts as a wildcard.
        /// </summary>
        protected internal bool SetRecordFileName(string aa){
            for (int ab = 0; ab < aa.Length; ab++) {
                char ac = aa[ab];
                bool ae = ac != '?' && ac != '*' && !(ac == '<');
                if (!ae) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when FileHandle reports an existing directory at the path; AddEntry uses it to find
        /// a directory in the way.
        /// </summary>
        protected internal bool FileExists(string aa){
            bool ab = new FileHandle(aa).DirectoryExists();
            return ab;
        }

        /// <summary>
        /// Hides the string-returning base.GetDirectory. It is true when the text ends in '/' or
        /// '\' and false for empty text, so members here call base.GetDirectory when they need the
        /// directory string.
        /// </summary>
        protected internal bool GetDirectory(string aa){
            char ab;
            bool ac;
            bool ad = !(aa.Length == 0);
            if (!ad) {
                ac = false;
            }
            else {
                ab = aa[aa.Length - 1];
                ac = ab == '/' || ab == '\\';
            }
            return ac;
        }
        /// <summary>
        /// Makes ProcessEntry count the bytes it reads instead of taking a PositionedStream's
        /// position.
        /// </summary>
        protected internal override bool SupportsSubPaths(){
            bool aa = true;
            return aa;
        }

        protected internal static int ProgressChunk = 256;
    }
}
