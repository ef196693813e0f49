/*
 * Supporting services for the SQL function code. It localizes and formats messages into
 * DetailedException objects, and picks an in-process or a named cross-process reader/writer lock
 * behind one interface. It expands %APPDATA% and %PROGRAMFILES% path prefixes and matches text
 * against wildcard patterns with '*', '?' and '<...>' character sets. It interns substrings of a
 * TextBuilder in a chained hash table. It streams bytes to chars and chars to bytes through
 * decoder and encoder objects that keep partial sequences between calls. The static culture in
 * Localizer and the lazily built alias list in PathResolver are the only state shared across
 * callers.
 */
using System;
using System.Text;
using System.Threading;

namespace SqlFunctions {
    /// <summary>
    /// Holds one process-wide current culture that every Localize call reads; it starts as
    /// DefaultCulture, so no translation happens until SetCulture picks another value.
    /// </summary>
    internal class Localizer {
        /// <summary>
        /// Replaces the culture string that later Localize and BuildMessage calls compare against
        /// DefaultCulture.
        /// </summary>
        public static void SetCulture(string a) {
            lock (currentCulture)
            {
                currentCulture = a;
            }
        }

        /// <summary>
        /// Yields an empty string when Utilities.IsNullOrEmpty reports the template empty;
        /// otherwise it applies string.Format, e.g. "Row {0} of {1}" with [3, 10] gives "Row 3 of
        /// 10".
        /// </summary>
        private static string FormatMessage(string a, object[] b) {
            string d = "";
            string e;
            if (!Utilities.IsNullOrEmpty(a)) {
                d = string.Format(a, b);
            }
            e = d;
            return e;
        }

        /// <summary>
        /// Translates first and formats second, so the translated text must keep the same {n}
        /// placeholders as the original.
        /// </summary>
        public static string Localize(ITextTransform a, string b, object[] d) {
            string e = b;
            string f;
            // Translation is skipped when no transform is supplied or the culture is still "en",
            // and the text b is then used as given.
            if (a != null && !currentCulture.Equals(DefaultCulture)) {
                e = a.Localize(currentCulture, e);
            }
            // With an empty argument array the text is returned unformatted, so literal braces
            // such as "{0}" stay as written and cannot raise a format error.
            if (d.Length > 0) {
                e = FormatMessage(e, d);
            }
            f = e;
            return f;
        }

        /// <summary>
        /// Same as BuildMessage with no inner exception, so the result carries only the localized
        /// message.
        /// </summary>
        public static DetailedException CreateMessage(ITextTransform a, string b, string d, object[] e) {
            DetailedException f = BuildMessage(a, b, d, null, e);
            return f;
        }

        /// <summary>
        /// The localized text becomes the exception's message; b and the inner exception e pass
        /// straight to the DetailedException constructor.
        /// </summary>
        public static DetailedException BuildMessage(ITextTransform a, string b, string d, Exception e, object[] f) {
            string m = Localize(a, d, f);
            DetailedException n = new DetailedException(b, m, e);
            DetailedException o;
            // When there is an inner exception, its stack trace text from
            // Utilities.GetExceptionStackTrace is stored as the full message.
            if (e != null) {
                n.SetFullMessage(Utilities.GetExceptionStackTrace(e));
            }
            o = n;
            return o;
        }

        /// <summary>
        /// Localize compares the current culture with this value using Equals, so the match is
        /// exact and case-sensitive.
        /// </summary>
        public static string DefaultCulture = "en";
        public static string JapaneseCulture = "jp";
        private static string currentCulture = DefaultCulture;
    }

    /// <summary>
    /// Error built with an empty first argument; the Exception overload reuses the inner
    /// exception's Message as its own and keeps the exception as the cause.
    /// </summary>
    internal class LocalizedError : DetailedException {
        public LocalizedError(string a) : base("", a) {
        }

        public LocalizedError(Exception a) : base("", a.Message, a) {
        }
    }

    /// <summary>
    /// A reader/writer lock that dispatches every call on mode: mode 1 uses a named
    /// CrossProcessRwLock, and any other mode uses a recursive ReaderWriterLockSlim, or a
    /// ReaderWriterLock if creating the slim lock throws.
    /// </summary>
    internal class HybridRwLock {
        private int mode;
        private CrossProcessRwLock crossProcessLock;
        private ReaderWriterLock legacyLock;
        private ReaderWriterLockSlim slimLock;
        public HybridRwLock() : this(0, (string)null) {
        }

        /// <summary>
        /// a selects the mode and b is the lock name, which only mode 1 uses; the default
        /// constructor passes mode 0 and a null name.
        /// </summary>
        public HybridRwLock(int a, string b) {
            this.mode = a;
            if (this.mode == 1) {
                this.crossProcessLock = new CrossProcessRwLock(b);
            }
            else {
                // If ReaderWriterLockSlim cannot be created, the legacy lock takes over and
                // slimLock stays null, which the enter and exit methods test to pick a path.
                try {
                    this.CreateSlimLock();
                }
                catch {
                    legacyLock = new ReaderWriterLock();
                }
            }
        }

        /// <summary>
        /// Waits up to 1000 ms on the paths that honor a timeout.
        /// </summary>
        public void EnterRead() {
            EnterReadWithTimeout(1000);
        }

        /// <summary>
        /// The timeout in milliseconds applies to the cross-process lock and to the legacy lock;
        /// the slim lock ignores it and waits without limit.
        /// </summary>
        public void EnterReadWithTimeout(int a) {
            if (this.mode == 1) {
                this.crossProcessLock.EnterRead(a);
            }
            else {
                if (slimLock != null) {
                    slimLock.EnterReadLock();
                }
                else {
                    legacyLock.AcquireReaderLock(a);
                }
            }
        }

        /// <summary>
        /// Must pair with an earlier read entry on the same path; each exit method picks its path
        /// with the same tests as the matching enter.
        /// </summary>
        public void ExitRead() {
            if (this.mode == 1) {
                this.crossProcessLock.ExitRead();
            }
            else {
                if (slimLock != null) {
                    slimLock.ExitReadLock();
                }
                else {
                    legacyLock.ReleaseReaderLock();
                }
            }
        }

        public void EnterWrite() {
            EnterWriteWithTimeout(1000);
        }

        /// <summary>
        /// On timeout, the cross-process path throws ApplicationException from WaitOrThrow, and
        /// ReaderWriterLock throws ApplicationException as well.
        /// </summary>
        public void EnterWriteWithTimeout(int a) {
            if (this.mode == 1) {
                this.crossProcessLock.EnterWrite(a);
            }
            else {
                if (slimLock != null) {
                    slimLock.EnterWriteLock();
                }
                else {
                    legacyLock.AcquireWriterLock(a);
                }
            }
        }

        public void ExitWrite() {
            if (this.mode == 1) {
                this.crossProcessLock.ExitWrite();
            }
            else {
                if (slimLock != null) {
                    slimLock.ExitWriteLock();
                }
                else {
                    legacyLock.ReleaseWriterLock();
                }
            }
        }

        /// <summary>
        /// Returns null in every case.
        /// </summary>
        public DetailedException GetError() {
            DetailedException a = null;
            return a;
        }

        /// <summary>
        /// SupportsRecursion lets a thread that already holds the lock enter it again, which the
        /// default policy would reject with an exception.
        /// </summary>
        private void CreateSlimLock() {
            slimLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        }
    }

    /// <summary>
    /// Writer-preferring reader/writer lock built from named kernel objects, so every process that
    /// opens the same base name shares one lock; readers hold a semaphore slot, and writers hold
    /// writerMutex while waiting for the readers to drain.
    /// </summary>
    internal sealed class CrossProcessRwLock {
        private Mutex writerMutex;
        private Mutex readerCounterMutex;
        private Semaphore readerCounter;
        private EventWaitHandle noReadersEvent;
        private string name;
        private bool isAvailable;
        /// <summary>
        /// Semaphore capacity equal to int.MaxValue; a count of MaxReaders means no reader holds a
        /// slot.
        /// </summary>
        private static int MaxReaders = 2147483647;
        /// <summary>
        /// The four handle names are the base name from Utilities.GetBaseName plus fixed suffixes,
        /// so two instances built from names with the same base name share state.
        /// </summary>
        public CrossProcessRwLock(string a) {
            try {
                string b = Utilities.GetBaseName(a);
                writerMutex = new Mutex(false, b + ".writerlock");
                // The manual-reset event starts signaled because no readers exist yet, which lets
                // the first writer pass at once.
                noReadersEvent = new EventWaitHandle(true, EventResetMode.ManualReset, b + ".waitreaders");
                readerCounterMutex = new Mutex(false, b + ".readercounterlock");
                readerCounter = new Semaphore(MaxReaders, MaxReaders, b + ".readercounter");
                name = a;
                isAvailable = true;
            }
            catch {
                writerMutex = null;
                noReadersEvent = null;
                readerCounterMutex = null;
                readerCounter = null;
                isAvailable = false;
            }
        }

        /// <summary>
        /// Does nothing when the lock is unavailable; otherwise it takes one reader slot and clears
        /// the no-readers event.
        /// </summary>
        public void EnterRead(int a) {
            bool b = isAvailable;
            if (!b) {
            }
            else {
                // Taking writerMutex briefly makes a new reader wait while a writer holds it, and
                // a writer holds it from EnterWrite until ExitWrite.
                WaitOrThrow(writerMutex, a);
                try {
                    WaitOrThrow(readerCounterMutex, -1);
                    try {
                        // Each reader takes one semaphore slot, and resetting the event under
                        // readerCounterMutex keeps the slot count and the event in step.
                        WaitOrThrow(readerCounter, a);
                        noReadersEvent.Reset();
                    }
                    finally {
                        readerCounterMutex.ReleaseMutex();
                    }
                }
                finally {
                    // writerMutex is released as soon as the slot is taken, so readers do not
                    // block each other while reading.
                    writerMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Returns one reader slot, and signals the event when that slot was the last one in use.
        /// </summary>
        public void ExitRead() {
            int a;
            bool b = isAvailable;
            if (!b) {
            }
            else {
                WaitOrThrow(readerCounterMutex, -1);
                try {
                    // Release returns the count before the increment; with one reader the count
                    // was MaxReaders - 1, so after the release it is back at MaxReaders and the
                    // event is set to free waiting writers.
                    a = readerCounter.Release();
                    b = !(a == MaxReaders - 1);
                    if (!b) {
                        noReadersEvent.Set();
                    }
                }
                finally {
                    readerCounterMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Holds writerMutex, which stops new readers, and then waits until the readers already
        /// inside have left; the mutex stays held until ExitWrite.
        /// </summary>
        public void EnterWrite(int a) {
            bool b = isAvailable;
            if (!b) {
            }
            else {
                WaitOrThrow(writerMutex, a);
                try {
                    // A timeout waiting for readers releases the mutex before rethrowing, so a
                    // failed writer does not leave readers locked out.
                    WaitOrThrow(noReadersEvent, a);
                }
                catch {
                    writerMutex.ReleaseMutex();
                    throw;
                }
            }
        }

        /// <summary>
        /// A Mutex can only be released by the thread that acquired it, so ExitWrite must run on
        /// the thread that called EnterWrite.
        /// </summary>
        public void ExitWrite() {
            bool a = isAvailable;
            if (!a) {
            }
            else {
                writerMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Turns a false WaitOne into an ApplicationException; a timeout of -1 waits without limit
        /// and so never throws from this check.
        /// </summary>
        private static void WaitOrThrow(WaitHandle a, int b) {
            bool c = a.WaitOne(b);
            if (!c) {
                throw new ApplicationException("This operation returned because the timeout period expired.");
            }
        }
    }

    /// <summary>
    /// Filter settings carried on a DetailedException: a field name, a value, a comparison that
    /// defaults to "EQUALS", a note, and integer bounds that default to -1.
    /// </summary>
    internal class FilterRule : DetailedException {
        private string fieldName = "";
        private string fieldValue = "";
        private string comparison = "EQUALS";
        private string note = "";
        private int lowerBound = -1;
        private int upperBound = -1;
        public FilterRule(string b) : base("", b) {
        }

        public FilterRule(string b, string c) : base(b, c) {
        }

        public void SetLowerBound(int b) {
            lowerBound = b;
        }

        /// <summary>
        /// Returns the lower bound set by SetLowerBound, or -1 if it was never set.
        /// </summary>
        public int GetFullMessage() {
            int b = lowerBound;
            return b;
        }

        public void SetUpperBound(int b) {
            upperBound = b;
        }

        public int GetUpperBound() {
            int b = upperBound;
            return b;
        }

        public void SetFieldName(string b) {
            this.fieldName = b;
        }

        public string GetFieldName() {
            string b = this.fieldName;
            return b;
        }

        public void SetFieldValue(string b) {
            fieldValue = b;
        }

        public string GetFieldValue() {
            string b = fieldValue;
            return b;
        }

        public void SetComparison(string b) {
            comparison = b;
        }

        public string GetComparison() {
            string b = comparison;
            return b;
        }

        public string GetNote() {
            string b = note;
            return b;
        }

        /// <summary>
        /// Overwrites all six settings with those of b, including the note; the exception message
        /// is not copied.
        /// </summary>
        public void CopyFrom(FilterRule b) {
            lowerBound = b.GetFullMessage();
            upperBound = b.GetUpperBound();
            this.fieldName = b.GetFieldName();
            fieldValue = b.GetFieldValue();
            comparison = b.GetComparison();
            note = b.GetNote();
        }
    }

    /// <summary>
    /// Expands a leading alias such as %APPDATA% into a real folder path; the alias list is built
    /// once, on first use, under SyncRoot.
    /// </summary>
    internal class PathResolver {
        private static ItemList<PathAlias> aliases;
        public static string GetAppDataFolder() {
            string a = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return a;
        }

        /// <summary>
        /// Null or empty input is returned unchanged. Other input is only expanded when it begins
        /// with an alias followed by a separator or by nothing; otherwise the separator-normalized
        /// path is returned.
        /// </summary>
        public static string ResolvePath(string a) {
            object m = default;
            string b;
            PathAlias c;
            string d, e;
            bool f;
            string g;
            if (Utilities.IsNullOrEmpty(a)) {
               g = a;
            }
            else {
               f = false;
               try {
                  // The lock ensures only one thread builds the alias list; enumeration below runs
                  // after the lock is released.
                  Monitor.Enter(m = SyncRoot, ref f);
                  if (aliases == null) {
                     aliases = new ItemList<PathAlias> ();
                     aliases.Add(new PathAlias("%APPDATA%", GetAppDataFolder()));
                     aliases.Add(new PathAlias("%PROGRAMFILES%", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)));
                  }
               }
               finally {
                  if (f) {
                     Monitor.Exit(m);
                  }
               }
               a = Utilities.NormalizePathSeparators(a);
               // The prefix is tested against an upper-cased copy, so "%appdata%" matches too,
               // while the remainder is cut from the original so its case is kept.
               b = a.ToUpper();
               using (SourceEnumerator<PathAlias> n = aliases.GetTypedEnumerator()) {
                  while (n.MoveNext()) {
                     c = n.Current;
                     if (b.StartsWith(c.prefix)) {
                        d = StringSlicer.Substring(a, c.prefix.Length);
                        // A character other than a separator right after the prefix, as in
                        // "%APPDATA%x", stops the search and leaves the path unexpanded.
                        if (d.Length > 0) {
                           if (d[0] != '/' && d[0] != '\\') {
                              break;
                           }
                           d = StringSlicer.Substring(d, 1);
                        }
                        e = c.folder;
                        // An empty folder for a matched alias also stops the search, and the path
                        // is returned without expansion.
                        if (Utilities.IsNullOrEmpty(e)) {
                           break;
                        }
                        // For "%appdata%/logs/a.txt" the remainder is "logs/a.txt", and the result
                        // is the folder without its trailing separator, then FileHandle's
                        // separator, then "logs/a.txt".
                        g = string.Concat(TrimTrailingSeparator(e), FileHandle.GetDirectorySeparator(), d);
                        return g;
                     }
                  }
               }
               g = a;
            }
            return g;
        }

        /// <summary>
        /// Removes at most one trailing '/' or '\\', so the join adds no doubled separator for a
        /// folder ending in one.
        /// </summary>
        private static string TrimTrailingSeparator(string a) {
            string b;
            if (a.EndsWith("/") || a.EndsWith("\\")) {
                a = StringSlicer.Slice(a, 0, a.Length - 1);
            }
            b = a;
            return b;
        }

        private static object SyncRoot = new object();
    }

    /// <summary>
    /// Alias pair; prefix is compared against an upper-cased path, so it only matches when written
    /// in upper case.
    /// </summary>
    internal sealed class PathAlias {
        public readonly string prefix;
        public readonly string folder;
        public PathAlias(string a, string b) {
            prefix = a;
            folder = b;
        }
    }

    /// <summary>
    /// Glob-style matching in which '*' matches any run, '?' matches one character, and
    /// '&lt;...&gt;' matches one character from a list of characters or ranges.
    /// </summary>
    internal class WildcardMatcher {
        internal static char NegateChar = '^';
        internal static char RangeOpen = '<';
        internal static char RangeClose = '>';

        /// <summary>
        /// Lower-cases both text and pattern before matching, so 'A' and 'a' compare equal, and
        /// range bounds compare in lower case too.
        /// </summary>
        public static bool IsMatchIgnoreCase(string a, string b) {
            bool d = IsMatch(a.ToLower(), b.ToLower());
            return d;
        }

        /// <summary>
        /// a is the text and b the pattern; e indexes the pattern and f the text, and both advance
        /// together until one runs out.
        /// </summary>
        public static bool IsMatch(string a, string b) {
            char d;
            int e = 0;
            int f = 0;
            for(;;) {
                if (b.Length == e) {
                    return a.Length == f;
                }
                // Once the text is used up, only '*' can still match, because it may match
                // nothing.
                if ((a.Length == f) && (b[e] != '*')) {
                    return false;
                }
                // A trailing '*' accepts the rest of the text. Otherwise each later text position
                // is tried recursively, e.g. "abc" against "a*c" tries "bc" against "c", then "c"
                // against "c", which matches.
                if (b[e] == '*') {
                    e++;
                    if (b.Length == e) {
                        return true;
                    }
                    while(true) {
                        if (IsMatch(a.Substring(f), b.Substring(e))) {
                            return true;
                        }
                        if (a.Length == f) {
                            return false;
                        }
                        f++;
                    }
                }
                // '?' consumes exactly one text character of any value.
                if (b[e] == '?') {
                    e++;
                    f++;
                    continue;
                }
                // Scans the set until an entry matches the current text character; reaching '>' or
                // the pattern's end without a match fails the whole match.
                if (b[e] == RangeOpen) {
                    e++;
                    while(true) {
                        if (b.Length == e || b[e] == RangeClose) {
                            return false;
                        }
                        else if (b[e] == a[f]) {
                            break;
                        }
                        else if (e + 1 < b.Length && b[e + 1] == '-') {
                            if (b.Length <= e + 2) {
                                return false;
                            }
                            d = b[e + 2];
                            if (((b[e] <= a[f]) && (d >= a[f])) || ((b[e] >= a[f]) && (d <= a[f]))) {
                                break;
                            }
                            e += 2;
                        }
                        e++;
                    }
                    // After a hit, the rest of the set is skipped up to '>', e.g. "<a-c>x" with
                    // "bx" stops at 'a', moves to '>', then steps past it to 'x'.
                    while(b.Length != e + 1) {
                        e++;
                        if (b[e] == RangeClose) {
                            break;
                        }
                    }
                    e++;
                    f++;
                    continue;
                }
                // Any other pattern character must equal the text character exactly.
                if (b[e] != a[f]) {
                    return false;
                }

                e++;
                f++;
            }
        }
    }

    /// <summary>
    /// Interns substrings of a TextBuilder, returning one shared string instance for equal text.
    /// Entries live in a power-of-two table of chained buckets indexed by hash &amp; mask.
    /// </summary>
    internal class StringPool {
        private PoolEntry[] buckets;
        private int count;
        private int mask;
        private int seed;
        private int hashKind;
        private int compareKind;
        public StringPool() : this(0, 0) {
        }

        /// <summary>
        /// a selects one of three hash functions and b the compare direction; the table starts with
        /// 32 buckets, so mask is 31.
        /// </summary>
        public StringPool(int a, int b) {
            hashKind = a;
            compareKind = b;
            this.mask = 31;
            buckets = new PoolEntry[this.mask + 1];
            // The seed comes from the current time in milliseconds, so hash values differ between
            // instances and runs but stay fixed within one pool.
            seed = (int)SystemUtil.GetUnixTimeMilliseconds();
        }

        public string Intern(TextBuilder a) {
            string b = this.InternRange(a, 0, a.GetLength());
            return b;
        }

        /// <summary>
        /// Looks up c characters starting at offset b; a hit returns the stored string, and a miss
        /// copies the slice and stores it.
        /// </summary>
        public string InternRange(TextBuilder a, int b, int c) {
            int d;
            PoolEntry g;
            string m, n;
            // Zero length returns "" at once, so the hash functions never read a character from an
            // empty range.
            if (c == 0) {
                n = "";
            }
            else {
                d = 0;
                switch (hashKind) {
                case 0:
                    d = HashForward(a, b, c);
                    break;
                case 1:
                    d = HashBackHalf(a, b, c);
                    break;
                case 2:
                    d = HashSampled(a, b, c);
                    break;
                default:
                    throw new System.ArgumentException("hashKind");
                }

                // Comparing the stored hash first skips the character comparison for most entries
                // that share a bucket but not a hash.
                for (g = buckets[d & this.mask]; g != null; g = g.Next) {
                    if (g.Hash == d && TextEquals(g.Text, a, b, c)) {
                        return g.Text;
                    }
                }

                // Only a miss allocates a new string; later lookups of the same text return this
                // instance.
                m = StringSlicer.Slice(a, b, b + c);
                n = AddEntry(m, a, d);
            }

            return n;
        }

        /// <summary>
        /// Mixes every character in the range into a value that starts from the seed plus the
        /// length, then folds the high bits down with shifted subtractions.
        /// </summary>
        private int HashForward(TextBuilder a, int b, int c) {
            int d = seed + c;
            d += a.CharAt(b) ^ d << 7;
            int g = b + 1;
            while(g < b + c) {
                d += a.CharAt(g) ^ d << 7;
                g++;
            }

            d -= d >> 17;
            d -= d >> 11;
            d -= d >> 5;
            int m = d;
            return m;
        }

        /// <summary>
        /// Hashes only the back half, from the last character down to index c / 2; for length 5
        /// that reads offsets 4, 3 and 2, so strings differing only in the front half share a hash.
        /// </summary>
        private int HashBackHalf(TextBuilder a, int b, int c) {
            int d = seed + c;
            int g = c - 1;
            while (g >= c / 2) {
                d += a.CharAt(b + g) ^ d << 7;
                g--;
            }

            d -= d >> 17;
            d -= d >> 11;
            d -= d >> 5;
            int m = d;
            return m;
        }

        /// <summary>
        /// Samples only the first, middle and last characters and the length, so it costs the same
        /// for any length, at the price of more collisions.
        /// </summary>
        private int HashSampled(TextBuilder a, int b, int c) {
            int d = seed;
            d = 31 * d * a.CharAt(b).GetHashCode();
            d = 31 * d * a.CharAt(b + c / 2).GetHashCode();
            d = 31 * d * a.CharAt(b + c - 1).GetHashCode();
            d = 31 * d * c;
            int g = d;
            return g;
        }

        /// <summary>
        /// New entries go to the head of their bucket. The test uses the count before adding, so
        /// the 32nd entry in a 32-bucket table triggers Grow and the next growth comes at the 64th.
        /// </summary>
        private string AddEntry(string a, TextBuilder b, int c) {
            int d = c & this.mask;
            PoolEntry g = new PoolEntry(a, c, buckets[d]);
            buckets[d] = g;
            string m;
            if (count++ == this.mask) {
                Grow();
            }

            m = a;
            return m;
        }

        /// <summary>
        /// Doubles the bucket count and moves every entry to the bucket hash &amp; newMask; stored
        /// hashes mean no text is hashed again.
        /// </summary>
        private void Grow() {
            int a = (this.mask << 1) + 1;
            PoolEntry[] b = new PoolEntry[a + 1];
            PoolEntry[] c = buckets;
            PoolEntry d, g;
            int m = 0;
            while (m < c.Length) {
                for (d = c[m]; d != null; d = g) {
                    int n = d.Hash & a;
                    g = d.Next;
                    d.Next = b[n];
                    b[n] = d;
                }
                m++;
            }

            buckets = b;
            this.mask = a;
        }

        /// <summary>
        /// Lengths must match before any character is read; compareKind 0 compares from the front,
        /// and any other value compares from the back.
        /// </summary>
        private bool TextEquals(string a, TextBuilder b, int c, int d) {
            int g;
            if (a.Length != d) {
                return false;
            }
            if (compareKind == 0) {
                for (g = 0; g < a.Length; g++) {
                    if (b.CharAt(c + g) != a[g]) {
                        return false;
                    }
                }
            }
            else {
                for (g = d - 1; g >= 0; g--) {
                    if (b.CharAt(c + g) != a[g]) {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Chain node holding the interned string, its full hash, and the next entry in the same
        /// bucket.
        /// </summary>
        internal sealed class PoolEntry {
            public string Text;
            public int Hash;
            public PoolEntry Next;
            public PoolEntry(string a, int b, PoolEntry c) {
                Text = a;
                Hash = b;
                this.Next = c;
            }
        }
    }

    /// <summary>
    /// Decodes a byte stream into chars in chunks and passes them to an ICharWriter. The Decoder
    /// keeps incomplete multi-byte sequences between calls, so input may be split at any byte.
    /// </summary>
    internal sealed class TextDecoderWriter {
        private ICharWriter output;
        private System.Text.Decoder decoder;
        private byte[] pending;
        private char[] chars;
        private char replacementChar;
        public TextDecoderWriter(string a, ICharWriter d) : this(4096, a, (string)null, d) {
        }

        /// <summary>
        /// a is the char buffer size, d the charset name, e an optional replacement string used for
        /// undecodable bytes, and f the output, which may be null.
        /// </summary>
        public TextDecoderWriter(int a, string d, string e, ICharWriter f) {
            output = f;
            if (string.IsNullOrEmpty(e)) {
                this.decoder = System.Text.Encoding.GetEncoding(Utilities.NormalizeCharsetName(d)).GetDecoder();
            }
            else {
                this.decoder = System.Text.Encoding.GetEncoding(Utilities.NormalizeCharsetName(d), new System.Text.EncoderExceptionFallback(), new System.Text.DecoderReplacementFallback(e)).GetDecoder();
            }

            this.chars = new char[a];
            // Only for "utf-8" with a replacement string, the first replacement character is also
            // written over any U+FFFD found in the output.
            if (Utilities.EqualsInvariant(d, "utf-8") && !string.IsNullOrEmpty(e)) {
                replacementChar = e[0];
            }
        }

        /// <summary>
        /// Any bytes saved by the previous call are decoded first, then the new range a[d..d+e) is
        /// converted.
        /// </summary>
        public void Write(byte[] a, int d, int e) {
            int f;
            bool l;
            int m, n;
            if (pending != null) {
                DecodePending();
            }

            f = e;
            l = false;
            // Convert with flush false fills at most one buffer per pass; the loop runs until the
            // decoder reports completion, and each pass emits what it produced.
            while(!l) {
                m = 0;
                n = 0;
                this.decoder.Convert(a, d, f, this.chars, 0, this.chars.Length, false, out m, out n, out l);
                d += m;
                f -= m;
                Emit(n);
            }

            // Bytes the loop did not consume are copied out and decoded at the start of the next
            // Write.
            if (f > 0) {
                pending = new byte[f];
                Array.Copy(a, d, pending, 0, f);
            }
            else {
                pending = null;
            }
        }

        public void Flush() {
            FlushDecoder(false);
        }

        /// <summary>
        /// true drops the saved bytes without decoding them; false calls Convert with flush true,
        /// emitting chars for any sequence the decoder still holds and clearing its state.
        /// </summary>
        public void FlushDecoder(bool a) {
            byte[] d;
            bool e;
            int f, l;
            if (a) {
                pending = null;
            }
            else {
                d = new byte[0];
                e = false;
                this.decoder.Convert(d, 0, 0, this.chars, 0, this.chars.Length, true, out f, out l, out e);
                Emit(l);
            }
        }

        private bool HasReplacementChar() {
            bool a = !(replacementChar == '\0');
            return a;
        }

        private void DecodePending() {
            bool a = false;
            int d, e;
            this.decoder.Convert(pending, 0, pending.Length, this.chars, 0, this.chars.Length, false, out d, out e, out a);
            Emit(e);
        }

        /// <summary>
        /// Emits nothing when there is no output or no chars were produced.
        /// </summary>
        private void Emit(int a) {
            int d;
            bool e = output == null || !(a > 0);
            if (!e) {
                d = 0;
                while (HasReplacementChar() && d < a) {
                    // 65533 is U+FFFD, the character the decoder produces for undecodable input.
                    if ((this.chars[d] == 65533))
                        this.chars[d] = replacementChar;
                    d++;
                }

                output.WriteChars(this.chars, 0, a);
            }
        }
    }

    /// <summary>
    /// Encodes chars to bytes in a fixed byte buffer and writes each filled chunk to an
    /// IStreamWriter2; the Encoder carries partial state such as a lone high surrogate between
    /// calls.
    /// </summary>
    internal sealed class TextEncoderWriter {
        private IStreamWriter2 output;
        private System.Text.Encoder encoder;
        private byte[] buffer;
        private char[] charBuffer;
        public TextEncoderWriter(string a, IStreamWriter2 d) : this(4096, a, d) {
        }

        public TextEncoderWriter(int a, string d, IStreamWriter2 e) {
            buffer = new byte[a];
            encoder = System.Text.Encoding.GetEncoding(Utilities.NormalizeCharsetName(d)).GetEncoder();
            output = e;
            charBuffer = new char[256];
        }


        public void Write(string a) {
            WriteChars(a.ToCharArray(), 0, a.Length);
        }

        /// <summary>
        /// Loops Convert with flush false until the encoder reports completion, advancing d by the
        /// chars used and writing each chunk of bytes as it is made.
        /// </summary>
        public void WriteChars(char[] a, int d, int e) {
            int f = e;
            bool g = false;
            while(!g) {
                int l = 0;
                int m = 0;
                encoder.Convert(a, d, f, buffer, 0, buffer.Length, false, out l, out m, out g);
                d += l;
                f -= l;
                Emit(m);
            }
        }

        public void ResetEncoder() {
            encoder.Reset();
        }

        /// <summary>
        /// Resets the encoder, clearing any carried state; no bytes are written.
        /// </summary>
        public void Finish() {
            ResetEncoder();
        }

        private void Emit(int a) {
            if (!(output == null || !(a > 0))) {
                output.WriteBytes(buffer, 0, a);
            }
        }
    }

    /// <summary>
    /// Read-only accessors over a System.Uri; the constructor throws UriFormatException for a
    /// relative or malformed string.
    /// </summary>
    internal class UriParts {
        private Uri uri;
        public UriParts(string a) {
            uri = new System.Uri(a);
        }

        public string GetHost() {
            string a = uri.Host;
            return a;
        }

        public string GetAbsolutePath() {
            string a = uri.AbsolutePath;
            return a;
        }

        public string GetLocalPath() {
            string a = uri.LocalPath;
            return a;
        }

        public int GetPort() {
            int a = uri.Port;
            return a;
        }

        public string GetScheme() {
            string a = uri.Scheme;
            return a;
        }

        /// <summary>
        /// True when the port is the scheme's standard one, e.g. 443 for https.
        /// </summary>
        public bool IsDefaultPort() {
            bool a = uri.IsDefaultPort;
            return a;
        }
    }
}
