/*
 * Defines interop structs, handler delegates, interfaces and a holder of static lookup tables,
 * plus three JsonStream subclasses that turn parsed JSON tokens into path-keyed values through
 * base.Path. JsonIndexedWriter keeps a stack of path segments in ain next to the base path and
 * writes counter values as containers open and close. JsonAggregateWriter extends it so that, for
 * paths listed in ElementMap, a value is handed to Path.j when the matching "]" or "}" arrives.
 * JsonFlattenWriter keeps its own segment stack in ais and emits values under their full path,
 * with array indexes capped by M. In each writer, ProcessToken handles container openings,
 * LogWarning handles "]", "}" and other end messages, and WriteNodeValue handles values.
 * Exceptions are stored in PendingError rather than thrown, and every ProcessToken returns at once
 * after that.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace SqlFunctions
{
    /// <summary>
    /// Every field is public and several are raw pointers, so code that reads this struct must be
    /// unsafe; C# lays the fields out in declaration order, so reordering them changes the layout.
    /// </summary>
    internal struct CertContextInfo
    {
        public int Flags;
        public unsafe nsoftware.Sys.Internal.Public.CERT_CONTEXT* CertContext;
        public nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS TrustStatus;
        public IntPtr Reserved;
        public unsafe NativeBuffer* ParentChain;
        public unsafe NativeBuffer* ChildChain;
        public unsafe char* NamePtr;
    }

    internal struct NativeBuffer2
    {
        public int Kind;
        public int Size;
        public unsafe void* Handle;
    }

    /// <summary>
    /// StructLayout pads the struct to at least 512 bytes, whatever its declared fields add up to.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 512)]
    internal struct FindFileData
    {
        public unsafe char* FileName;
        public unsafe char* AlternateName;
        public uint Attributes;
        public uint SizeHigh;
        public uint SizeLow;
        public unsafe void* Reserved;
        public uint Tag;
    }

    internal struct NativeArrayHeader
    {
        internal int Count;
        internal int Capacity;
        internal int Length;
        /// <summary>
        /// Items is a pointer to an array of untyped pointers; nothing here ties its extent to
        /// Count, Capacity or Length.
        /// </summary>
        internal unsafe void** Items;
    }

    internal struct EntryWrapper
    {
        public int Index;
        public TypedRecord Entry;
    }

    internal struct NativeStringInfo
    {
        public int Kind;
        public uint Offset;
        public uint Size;
        public unsafe char* Text;
    }

    internal struct CertChainInfo
    {
        public int Count;
        public nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS TrustStatus;
        public int Flags;
        public unsafe NativeCertInfo** Elements;
    }

    internal struct TypedRecord
    {
        public uint Id;
        public NativeBuffer Record;
    }

    internal struct IntPair
    {
        internal int Row;
        internal int Column;
    }

    internal struct CryptBlobInfo
    {
        public int Mode;
        public unsafe sbyte* Data;
        public unsafe char* Label;
        public int Width;
        public int Height;
        public nsoftware.Sys.Internal.Public.CRYPT_BLOB Blob;
    }

    /// <summary>
    /// These match the parameter shapes of the System.Data.Common row-update events, with sender
    /// and the RowUpdatingEventArgs or RowUpdatedEventArgs instance.
    /// </summary>
    internal delegate void RowUpdatingHandler(object sender, RowUpdatingEventArgs e);

    internal delegate void RowUpdatedHandler(object sender, RowUpdatedEventArgs e);

    /// <summary>
    /// None of the static dictionaries is initialised here, so each is null until assigned
    /// elsewhere and a lookup before then throws.
    /// </summary>
    internal sealed class LookupTables
    {
        internal static Dictionary<string, int> KeywordIndex;
        internal static Dictionary<string, int> TypeNameIndex;
        internal static Dictionary<string, int> FunctionIndex;
        internal static Dictionary<string, int> OperatorIndex;
        internal static Dictionary<string, int> ClauseIndex;
        internal static Dictionary<string, int> AliasIndex;
        internal static Dictionary<string, int> PropertyIndex;
    }

    internal interface ICursorProvider : IReaderOwner, IKeyParameters, IBinaryPayload
    {
        FactorFormatter GetCursor();
    }

    internal interface IRowBuffer : IRowMapper, IKeyData, IBinaryPayload, IValueSink
    {
        FactorFormatter BeginRow();
        FactorFormatter EndRow();
        FactorFormatter ReadHeader();
        FactorFormatter ReadFooter();
        FactorFormatter Flush();
        FactorFormatter ResetBuffer();
    }

    internal interface IFieldReader
    {
        FactorFormatter ReadValue();
        FactorFormatter PeekValue();
        FactorFormatter SkipValue();
    }

    internal interface IBlobSource : IKeyParameters, IBinaryPayload, IEntryProvider
    {
        EcAffinePoint GetBlob();
    }

    internal interface IRowWriter : IKeyParameters, IBinaryPayload, IValueSink
    {
        FactorFormatter NextRow();
    }

    internal interface IRowMapper : IKeyData, IBinaryPayload, IValueSink
    {
        FactorFormatter MapRow();
    }

    internal interface IReaderOwner
    {
        IFieldReader GetReader();
    }

    internal interface IBinaryPayload
    {
        byte[] GetPayload();
    }

    internal interface ISegmentSource : IReaderOwner, IKeyData, IBinaryPayload
    {
        FactorFormatter GetSegment();
    }

    internal interface IValueSink
    {
        FactorFormatter WriteValue();
    }

    internal interface IEntryProvider
    {
        EcDomainParameters2 GetEntries();
    }

    internal interface IValueSource : IKeyData, IBinaryPayload, IEntryProvider
    {
        FactorFormatter ReadSegment();
    }

    internal interface IJsonWriter
    {
        void WriteNamed(int index, string name);
        void WriteRaw(string text);
        void WriteComment(string text);
        void WriteText(string text);
        void WriteAttribute(string text);
        void WriteEvdeFen(string text);
    }

    internal interface IQueryRunner
    {
        void Reset();
        ItemList<ResultRow> GetResults();
    }

    internal interface IConnectionProvider
    {
        bool Open(EvdeFen.Sql.IDataConnection connection);
        IQueryBuilder GetConnectionString();
        IQueryBuilder CreateCommand();
    }

    internal interface IRecordSource
    {
        PooledConnection ReadRecord();
    }

    internal interface IColumnSchema
    {
        EvdeFen.Sql.ColumnInfo[] GetColumns();
    }

    internal interface IEventListener
    {
        void HandleChange(RequestContext context, MirorelItem item);
    }

    internal interface IDepthTracker
    {
        void Advance(int depth);
    }

    internal interface ITransformListener
    {
        void OnTransforming(EvdeFen.Sql.TransformEventArgs e);
        void OnTransformed(EvdeFen.Sql.TransformEventArgs e);
    }

    internal interface IAttributeResolver
    {
        Attribute ResolveAttribute(Attribute attribute);
    }

    internal interface IPathWriter
    {
        void WritePath(string path);
    }

    internal interface IFileUploader
    {
        void OnTextReceived(string text);
        void OnDataReceived(byte[] data, string name, string contentType, string encoding, bool[] flags);
    }

    internal interface IStreamWriter2
    {
        void WriteBytes(byte[] buffer, int offset, int count);
    }

    internal interface ILineWriter
    {
        void WriteIndented(string line, int indent);
    }

    internal interface ICharWriter
    {
        void WriteChars(char[] buffer, int offset, int count);
    }

    internal partial class JsonIndexedWriter : JsonStream
    {
        /// <summary>
        /// After the base class takes the map, reads each key from ElementMap.GetKeys() while
        /// IsDirty() holds and sets two flags: j when a key ends with "]", and r when a key has "["
        /// after its first character. For example, "a[0]" sets both, while "[0]" sets only j.
        /// WriteNodeValue reads j and r to decide whether indexed or partial-path keys need a
        /// lookup.
        /// </summary>
        public override void SetPropertyMap(PropertyMap map)
        {
            base.SetPropertyMap(map);
            if (HasNameMap)
            {
                IObjectHolder keys = base.ElementMap.GetKeys();
                while (keys.IsDirty())
                {
                    string key = (string)keys.GetObject();
                    // The flags are only ever set here, never cleared, so calling this again with
                    // a map that lacks such keys leaves earlier true values in place.
                    if (!j && key.EndsWith("]"))
                    {
                        j = true;
                    }
                    if (!r && key.IndexOf('[') > 0)
                    {
                        r = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the base token handling first, then only acts while base.Path.U() holds. Each
        /// accepted opening pushes exactly one segment onto the ain stack so that LogWarning's pop
        /// on a non-empty closing message stays paired with it.
        /// </summary>
        public override void ProcessToken(string token)
        {
            if (PendingError != null)
            {
                return;
            }
            base.ProcessToken(token);
            if (!base.Path.U())
            {
                return;
            }
            try
            {
                // When ain.B() already exceeds the length of base.Path.c(), nesting continues
                // below the tracked path: containers push an index or empty segment, and other
                // tokens push "/" followed by the token.
                if (ain.B() > base.Path.c().Length)
                {
                    if (ArrayOpen || ObjectOpen)
                    {
                        PushContainerSegment();
                    }
                    else
                    {
                        PushSegment("/", token);
                    }
                }
                else
                {
                    // An array opening nested inside another array still extends the stack; any
                    // other case at or above the tracked length restarts it.
                    if (ArrayOpen && JsonParserBase.IsNestedInArray(Reader, Reader.Q() - 1))
                    {
                        PushContainerSegment();
                    }
                    else
                    {
                        // Restarts the stack: l = -1 empties it, ain.U(0) is called, and the
                        // single new segment is PathBuffer rendered by PathResolver.J, so its
                        // saved base lands in g[0].
                        l = -1;
                        ain.U(0);
                        PushSegment(PathResolver.J(PathBuffer));
                    }
                }
                // Counters are written only after the push, because WriteIndexes compares ain.B()
                // against the path length that the push just produced.
                if (e && ObjectOpen)
                {
                    WriteIndexes();
                }
            }
            catch (Exception ex)
            {
                // Storing the exception makes later ProcessToken and LogWarning calls return early
                // instead of failing mid-stream.
                PendingError = ex;
            }
        }

        /// <summary>
        /// Base handling runs before the stack is touched. Every non-empty message pops one
        /// segment. An empty message pops nothing, and it writes counters when e is set and
        /// PathBuffer.B() equals the length of base.Path.c().
        /// </summary>
        public override void LogWarning(string message)
        {
            if (PendingError != null)
            {
                return;
            }
            try
            {
                base.LogWarning(message);
                if (!Utilities.IsNullOrEmpty(message))
                {
                    PopSegment();
                }
                if (e && base.Path.U() && Utilities.IsNullOrEmpty(message) && PathBuffer.B() == base.Path.c().Length)
                {
                    WriteIndexes(false);
                }
            }
            catch (Exception ex)
            {
                PendingError = ex;
            }
        }

        /// <summary>
        /// Runs up to three lookups before writing the value. First, with j set and an empty value,
        /// it builds an indexed key: if PathResolver.J(ain) gives "/a" and Reader.I gives 2, the
        /// key is "/a[2]", recorded through base.Path.j under its mapped name. Second, with r set,
        /// a mapped ain path is recorded and the method returns early. Third, with PreserveValues,
        /// the value is kept through base.Path.y. base.WriteNamedValue(value, true) runs last,
        /// unless the second step returned early.
        /// </summary>
        protected internal override void WriteNodeValue(string value)
        {
            if (j && Utilities.IsNullOrEmpty(value))
            {
                int index = Reader.Q() - 1;
                string key = string.Concat(PathResolver.J(ain), "[", Reader.I(index), "]");
                if (base.ElementMap.ContainsKey(key))
                {
                    base.Path.j(key, (string)base.ElementMap.GetValue(key), PendingValue);
                }
            }
            if (r)
            {
                string path = PathResolver.J(ain);
                if (base.ElementMap.ContainsKey(path))
                {
                    base.Path.j(path, (string)base.ElementMap.GetValue(path), PendingValue);
                    // The value is also passed to WriteNamedValue only when the mapped path has
                    // "[" after its first character and its length differs from PathBuffer.B(); in
                    // every case this branch returns, skipping the PreserveValues step below.
                    if (path.IndexOf("[") > 0 && path.Length != PathBuffer.B())
                    {
                        base.WriteNamedValue(value, true);
                    }
                    return;
                }
            }
            if (PreserveValues && base.Path.U())
            {
                // Repeat paths go straight to the base WriteNodeValue and skip the WriteNamedValue
                // call at the end.
                if (HasRepeats && RepeatPaths.Contains(base.Path.c()))
                {
                    base.WriteNodeValue(value);
                    return;
                }
                string current = PathResolver.J(ain);
                // A path that ElementMap maps is left to the mapped writes above, so base.Path.y
                // only receives unmapped paths.
                if (!HasNameMap || !base.ElementMap.ContainsKey(current))
                {
                    base.Path.y(current, PendingValue);
                }
            }
            base.WriteNamedValue(value, true);
        }

        /// <summary>
        /// For each pass while base.Path.A() holds, flushes a page and fills a ResultRow from
        /// Context.db() with base.Path.e() and base.Path.g(). The row's context then goes to
        /// Sink.nn, or to Context.dk() when Sink is null.
        /// </summary>
        protected internal override void FlushPending()
        {
            while (base.Path.A())
            {
                FlushPage();
                ResultRow row = Context.db();
                row.uu(true);
                row.uG(base.Path.e());
                row.uP(base.Path.g());
                // && binds tighter than ||, so the test reads b != 2, or aio empty, or (v >= 0 and
                // row.uT(v) non-empty). In mode b == 2 with aio set, a row is passed on only after
                // WriteCounters has set v and that column holds a value; otherwise it is dropped.
                if (b != 2 || Utilities.IsNullOrEmpty(aio) || v >= 0 && !Utilities.IsNullOrEmpty(row.uT(v)))
                {
                    if (Sink == null)
                    {
                        Context.dk();
                    }
                    else
                    {
                        Sink.nn(Context);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the marker two reader levels down; a "[" there produces a segment such as "[3]"
        /// when Reader.I gives 3.
        /// </summary>
        private void PushContainerSegment()
        {
            int index = Reader.Q() - 2;
            if (Reader.l(index).Equals("["))
            {
                PushSegment("[", Utilities.IntToString(Reader.I(index)), "]");
            }
            else
            {
                // An empty segment still takes a stack slot, so the later pop for this container
                // restores the right value.
                PushSegment("");
            }
        }

        /// <summary>
        /// Saves ain.B() at the new top index before appending, so PopSegment can hand that value
        /// back to ain.U and undo exactly this push. The three overloads differ only in how many
        /// pieces they append.
        /// </summary>
        private void PushSegment(string segment)
        {
            l++;
            g[l] = ain.B();
            ain.uS(segment);
        }

        private void PushSegment(string separator, string name)
        {
            l++;
            g[l] = ain.B();
            ain.uS(separator).uS(name);
        }

        private void PushSegment(string open, string index, string close)
        {
            l++;
            g[l] = ain.B();
            ain.uS(open).uS(index).uS(close);
        }

        /// <summary>
        /// The l &gt;= 0 guard makes a pop on an empty stack do nothing.
        /// </summary>
        private void PopSegment()
        {
            if (l >= 0)
            {
                ain.U(g[l]);
                l--;
            }
        }

        private void WriteIndexes()
        {
            WriteIndexes(false);
        }

        /// <summary>
        /// Does nothing unless e is set and b is non-zero. It also stops unless ain.B() matches the
        /// length of base.Path.c(), or that path is a repeat path. Mode 2 counts by path length
        /// against k, and mode 1 keeps one counter per distinct base.Path.c() value.
        /// </summary>
        private void WriteIndexes(bool closing)
        {
            if (!e || b == 0)
            {
                return;
            }
            if (ain.B() != base.Path.c().Length && (!HasRepeats || !RepeatPaths.Contains(base.Path.c())))
            {
                return;
            }
            if (b == 2)
            {
                // At the start of the stack (ain.B() of 0) with repeats on, the full PathBuffer is
                // used, because ain has nothing in it yet.
                string path = ain.B() == 0 && HasRepeats ? PathResolver.J(PathBuffer) : PathResolver.J(ain);
                int length = path.Length;
                if (length < k)
                {
                    return;
                }
                // A path exactly k long bumps i[0], the count that WriteCounters writes under aio.
                // A path as long as base.Path.c() (two shorter when closing is set) writes both
                // counters. Any other path is retried against its wildcard form.
                if (length == k)
                {
                    this.i[0]++;
                }
                else if (path.Length + (closing ? 2 : 0) == base.Path.c().Length)
                {
                    WriteCounters(path, path);
                }
                else
                {
                    // Replaces the last segment with the wildcard marker, so "/a/b" becomes "/a/"
                    // followed by JsonParserBase.WildcardMarker; counters are written only if that
                    // equals base.Path.c().
                    string wildcard = string.Concat(StringSlicer.g(path, 0, path.LastIndexOf("/")), "/", JsonParserBase.WildcardMarker);
                    if (base.Path.c().Equals(wildcard))
                    {
                        WriteCounters(base.Path.c(), wildcard);
                    }
                }
            }
            else if (b == 1)
            {
                int slot;
                // A path seen for the first time takes the next slot from aip.h(), growing the
                // arrays when the slot would fall past their end. Its counter starts at 0 and its
                // column name is built from the path, N and p.
                if (!aip.ContainsKey(base.Path.c()))
                {
                    slot = aip.h();
                    if (slot >= this.i.Length)
                    {
                        GrowBuffers();
                    }
                    aip.t(base.Path.c(), slot);
                    this.i[slot] = 0;
                    U[slot] = string.Concat(PathHelper2.ResolveName(base.Path.c(), N, HasRepeats), N, p);
                    // When repeats are on and an earlier slot already has the same column name,
                    // the name is rebuilt with ResolveNameWithFlag set to true.
                    if (HasRepeats)
                    {
                        for (int previous = slot - 1; previous >= 0; previous--)
                        {
                            if (U[slot].Equals(U[previous]))
                            {
                                U[slot] = string.Concat(PathHelper2.ResolveNameWithFlag(base.Path.c(), N, HasRepeats, true), N, p);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    slot = aip.t(base.Path.c());
                }
                // The increment comes after slot setup, so the first visit to a path writes 1, the
                // second writes 2, and so on.
                this.i[slot]++;
                string key;
                if (HasRepeats && RepeatPaths.Contains(base.Path.c()))
                {
                    key = string.Concat(base.Path.c(), "/", p);
                }
                else
                {
                    key = string.Concat(PathResolver.J(ain), "/", p);
                }
                WriteIndexValue(key, U[slot], this.i[slot]);
            }
        }

        /// <summary>
        /// Writes i[0] under ownerPath/aio+p when aio is set. It then increments i[1] and writes it
        /// under indexPath/p, with p as the default name.
        /// </summary>
        private void WriteCounters(string ownerPath, string indexPath)
        {
            if (!Utilities.IsNullOrEmpty(aio))
            {
                WriteIndexValue(string.Concat(ownerPath, "/", aio, p), string.Concat(aio, p), this.i[0]);
            }
            this.i[1]++;
            string name = WriteIndexValue(string.Concat(indexPath, "/", p), p, this.i[1]);
            // v is assigned only while it is negative, so the first column name found in
            // base.Path.g() fixes the value FlushPending filters on.
            if (v < 0 && base.Path.g().ContainsKey(name))
            {
                v = (int)base.Path.g().p(name);
            }
        }

        /// <summary>
        /// A name mapped in ElementMap overrides the fallback; the count is written as text, and
        /// the chosen name is returned to the caller.
        /// </summary>
        private string WriteIndexValue(string key, string fallback, int count)
        {
            string name = base.ElementMap.ContainsKey(key) ? (string)base.ElementMap.GetValue(key) : fallback;
            base.Path.j(key, name, Utilities.IntToString(count));
            return name;
        }

        /// <summary>
        /// Doubles both arrays together so i and U stay the same length, copying only the aip.h()
        /// slots already in use; for example, 4 slots grow to 8.
        /// </summary>
        private void GrowBuffers()
        {
            int size = this.i.Length * 2;
            int[] counts = new int[size];
            string[] names = new string[size];
            for (int index = 0; index < aip.h(); index++)
            {
                counts[index] = this.i[index];
                names[index] = U[index];
            }
            this.i = counts;
            U = names;
        }
    }

    internal partial class JsonAggregateWriter : JsonIndexedWriter
    {
        /// <summary>
        /// After the base sets j and r, fills x with every ElementMap key mapped to "", and sets T.
        /// WriteNodeValue removes a key from x each time a value arrives at that path, and clears T
        /// once x is empty.
        /// </summary>
        public override void SetPropertyMap(PropertyMap map)
        {
            base.SetPropertyMap(map);
            if (HasNameMap)
            {
                x = new PropertyMap(ElementMap.GetCount());
                IObjectHolder keys = ElementMap.GetKeys();
                while (keys.IsDirty())
                {
                    x.ReplaceValue((string)keys.GetObject(), "");
                }
                T = true;
            }
            else
            {
                T = false;
            }
        }

        /// <summary>
        /// Keeps the message in D only while j.O() is false; D is then passed to j.U by LogWarning
        /// and cleared in that method's finally block.
        /// </summary>
        public override void LogInfo(string message)
        {
            if (PendingError != null)
            {
                return;
            }
            base.LogInfo(message);
            try
            {
                // The j used in this class is its own member and hides the inherited bool flag,
                // which WriteNodeValue reaches as base.j.
                if (!j.O())
                {
                    D = message;
                }
            }
            catch (Exception ex)
            {
                PendingError = ex;
            }
        }

        /// <summary>
        /// JsonIndexedWriter.ProcessToken runs first, so the ain stack already includes this
        /// token's segment. Array openings exactly at the tracked path length are skipped unless
        /// the previous reader level is inside an array.
        /// </summary>
        public override void ProcessToken(string token)
        {
            if (PendingError != null)
            {
                return;
            }
            base.ProcessToken(token);
            if (!Path.U() && !J)
            {
                return;
            }
            if (ArrayOpen && PathBuffer.B() == Path.c().Length && !JsonParserBase.IsInArray(Reader, Reader.Q() - 1))
            {
                return;
            }
            try
            {
                // While T holds, each container opening checks PathBuffer, then its wildcard form,
                // then (with r) the ain path against ElementMap. A match calls j.r and sets x to
                // null, which turns off the key removal in WriteNodeValue.
                if (T)
                {
                    if (ArrayOpen || ObjectOpen)
                    {
                        string path = PathResolver.J(PathBuffer);
                        if (ElementMap.ContainsKey(path))
                        {
                            // For example, with j.s() equal to "/a", an opening at "/a/b" does not
                            // call j.r again, but one at "/c" does.
                            if (j.O() || !path.StartsWith(j.s()))
                            {
                                j.r(path);
                                x = null;
                            }
                        }
                        else if (j.O() && (ObjectOpen || JsonParserBase.IsInArray(Reader, Reader.Q() - 1)) && ElementMap.ContainsKey(string.Concat(path, "/", JsonParserBase.WildcardMarker)))
                        {
                            path = string.Concat(path, "/", JsonParserBase.WildcardMarker);
                            j.r(path);
                            x = null;
                        }
                        if (r)
                        {
                            string current = PathResolver.J(ain);
                            if (ElementMap.ContainsKey(current) && (j.O() || !j.s().Equals(current)))
                            {
                                j.r(current);
                                x = null;
                            }
                        }
                    }
                    // After any such call, while j.O() is false, the marker two levels down in the
                    // reader goes to j.x for arrays or j.A for objects.
                    if (!j.O())
                    {
                        if (ArrayOpen)
                        {
                            j.x(Reader.l(Reader.Q() - 2));
                        }
                        else if (ObjectOpen)
                        {
                            j.A(Reader.l(Reader.Q() - 2));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PendingError = ex;
            }
        }

        /// <summary>
        /// While j.O() is false, "]" and "}" go to j.N or j.f. When j.x() then holds, j.g() is
        /// recorded through Path.j under the mapped name of j.s(). Other end messages go to j.U
        /// with the text saved by LogInfo. The base handling runs after all of this.
        /// </summary>
        public override void LogWarning(string message)
        {
            if (PendingError != null)
            {
                return;
            }
            try
            {
                if (!j.O())
                {
                    if (message.Equals("]"))
                    {
                        j.N();
                        if (j.x())
                        {
                            Path.j(j.s(), (string)ElementMap.GetValue(j.s()), j.g());
                            j.Q();
                            IsContainerOpen = false;
                        }
                    }
                    else if (message.Equals("}"))
                    {
                        j.f();
                        if (j.x())
                        {
                            Path.j(j.s(), (string)ElementMap.GetValue(j.s()), j.g());
                            j.Q();
                        }
                    }
                    else if (Utilities.IsNullOrEmpty(message) || Reader.w() != 0 && Reader.w() != 1)
                    {
                        // M records that j.U ran, so a WriteNodeValue reached during the rest of
                        // this call takes its reduced path.
                        if (!j.x())
                        {
                            j.U(message, D);
                            M = true;
                        }
                    }
                }
                base.LogWarning(message);
            }
            catch (Exception ex)
            {
                PendingError = ex;
            }
            finally
            {
                // Clearing D and M in finally keeps each limited to a single LogWarning call, even
                // when an exception was stored.
                D = null;
                M = false;
            }
        }

        /// <summary>
        /// With M set and an empty value, only the inherited indexed-key lookup runs and the base
        /// WriteNodeValue is skipped. Otherwise, each value path still in x is removed before the
        /// base write.
        /// </summary>
        protected internal override void WriteNodeValue(string value)
        {
            if (M && Utilities.IsNullOrEmpty(value))
            {
                if (base.j)
                {
                    int index = Reader.Q() - 1;
                    string key = string.Concat(PathResolver.J(ain), "[", Reader.I(index), "]");
                    if (ElementMap.ContainsKey(key))
                    {
                        Path.j(key, (string)ElementMap.GetValue(key), PendingValue);
                    }
                }
            }
            else
            {
                if (T && x != null && x.GetCount() > 0)
                {
                    string path = PathResolver.J(PathBuffer);
                    if (x.ContainsKey(path))
                    {
                        x.Remove(path);
                    }
                    if (r)
                    {
                        string current = PathResolver.J(ain);
                        if (x.ContainsKey(current))
                        {
                            x.Remove(current);
                        }
                    }
                    // Once every ElementMap key has seen a value, x is dropped and T turns false,
                    // which ends ProcessToken's map matching for the rest of the stream.
                    if (x.GetCount() == 0)
                    {
                        x = null;
                        T = false;
                    }
                }
                base.WriteNodeValue(value);
            }
        }
    }

    internal partial class JsonFlattenWriter : JsonStream
    {
        /// <summary>
        /// Holds the stack index of the first segment pushed beyond the depth limit, or -1 when
        /// none; while it is set, no properties are emitted from ais.
        /// </summary>
        private int excludedSegment = -1;

        /// <summary>
        /// Returns base.Path.B() without change.
        /// </summary>
        public override TypedHashtable<string, string> GetFlattenedRows()
        {
            TypedHashtable<string, string> rows = base.Path.B();
            return rows;
        }

        /// <summary>
        /// Always throws, so an element map can never be set on this writer.
        /// </summary>
        public override void SetPropertyMap(PropertyMap map)
        {
            throw new DetailedException("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
        }

        /// <summary>
        /// Unlike ProcessToken, this does not check PendingError first. While aiq.O() is false, the
        /// message is appended to air, which LogWarning passes to aiq.U and then resets.
        /// </summary>
        public override void LogInfo(string message)
        {
            base.LogInfo(message);
            try
            {
                if (!aiq.O())
                {
                    air.uS(message);
                }
            }
            catch (Exception ex)
            {
                PendingError = ex;
            }
        }

        /// <summary>
        /// With aiq.O() true, deep openings go to aiq.r, and array openings also push a segment
        /// when a depth limit is set. Otherwise, once ais has content, containers push an index
        /// segment ("[i]" or ""), and other tokens push "/" followed by the token.
        /// </summary>
        public override void ProcessToken(string token)
        {
            if (PendingError != null)
            {
                return;
            }
            base.ProcessToken(token);
            if (!base.Path.U())
            {
                return;
            }
            // With repeats on, an array opening exactly at the tracked path length is left alone.
            if (HasRepeats && ArrayOpen && base.Path.U() && PathBuffer.B() == base.Path.c().Length)
            {
                return;
            }
            try
            {
                if (aiq.O())
                {
                    if (ObjectOpen && !J)
                    {
                        if (PathBuffer.B() > base.Path.c().Length)
                        {
                            aiq.r(PathBuffer.ToString());
                        }
                    }
                    else if (ArrayOpen)
                    {
                        if (PathBuffer.B() > base.Path.c().Length)
                        {
                            aiq.r(PathBuffer.ToString());
                            if (HasDepthLimit())
                            {
                                if (ais.B() > 0)
                                {
                                    // With ais already holding segments, only "/" and the marker
                                    // two levels down are appended; otherwise ais starts from the
                                    // whole PathBuffer text.
                                    PushSegment(string.Concat("/", Reader.l(Reader.Q() - 2)));
                                }
                                else
                                {
                                    PushSegment(PathBuffer.ToString());
                                }
                            }
                        }
                    }
                }
                else if (ais.B() > 0)
                {
                    if (ArrayOpen || ObjectOpen)
                    {
                        // Walks down from two levels below the top while the level is inside an
                        // array, so the index tested against M is that of the outermost of the
                        // consecutive array levels.
                        int level = Reader.Q() - 2;
                        while (JsonParserBase.IsInArray(Reader, level))
                        {
                            level--;
                        }
                        if (WithinDepthLimit(Reader.I(level)))
                        {
                            if (Reader.l(level).Equals("["))
                            {
                                PushSegment(string.Concat("[", Reader.I(level), "]"));
                            }
                            else
                            {
                                PushSegment("");
                            }
                            // aiq.r is called only while aiq.J() is below 2 and no excluded
                            // segment is active.
                            if (aiq.J() < 2 && excludedSegment < 0)
                            {
                                if (ObjectOpen && !J)
                                {
                                    aiq.r(ais.ToString());
                                }
                                else if (ArrayOpen && HasDepthLimit())
                                {
                                    aiq.r(ais.ToString());
                                }
                            }
                        }
                        else
                        {
                            // Beyond the depth limit the element is marked as excluded, so it
                            // builds no columns and the enclosing path is kept.
                            PushSegment("");
                            // Only the first segment past the limit is recorded, so deeper ones
                            // stay excluded until the stack is popped back below it.
                            if (excludedSegment < 0)
                            {
                                excludedSegment = this.Q;
                            }
                        }
                    }
                    else
                    {
                        PushSegment(string.Concat("/", token));
                    }
                }
                // After any call to aiq.r, the opening marker two levels down goes to aiq.x for
                // arrays or aiq.A for objects.
                if (!aiq.O())
                {
                    if (ArrayOpen)
                    {
                        aiq.x(Reader.l(Reader.Q() - 2));
                    }
                    else if (ObjectOpen)
                    {
                        aiq.A(Reader.l(Reader.Q() - 2));
                    }
                }
            }
            catch (Exception ex)
            {
                PendingError = ex;
            }
        }

        /// <summary>
        /// Emits flattened properties on closings. "]" and "}" pass aiq.s() and aiq.g() to
        /// EmitProperty once aiq.x() holds. Other end messages emit the ais path with PendingValue.
        /// An empty message at exactly the tracked length emits PathBuffer with an index. Non-empty
        /// messages then pop a segment before the base handling.
        /// </summary>
        public override void LogWarning(string message)
        {
            try
            {
                bool isEmpty = Utilities.IsNullOrEmpty(message);
                if (!aiq.O())
                {
                    if (message.Equals("]"))
                    {
                        aiq.N();
                        if (aiq.x())
                        {
                            EmitProperty(aiq.s(), aiq.g());
                            aiq.Q();
                            IsContainerOpen = false;
                        }
                    }
                    else if (message.Equals("}"))
                    {
                        aiq.f();
                        if (aiq.x())
                        {
                            EmitProperty(aiq.s(), aiq.g());
                            aiq.Q();
                        }
                    }
                    else if (isEmpty || Reader.w() != 0 && Reader.w() != 1)
                    {
                        // Emission needs aiq.J() below 2, a non-empty ais and no excluded segment.
                        if (aiq.J() < 2 && ais.B() > 0 && excludedSegment < 0)
                        {
                            // An empty message emits an indexed name: with ais "/a/b" and Reader.I
                            // giving 1, the name is "/a/b[1]", provided 1 is within the limit.
                            if (isEmpty)
                            {
                                int index = Reader.I(Reader.Q() - 1);
                                if (WithinDepthLimit(index))
                                {
                                    EmitProperty(string.Concat(ais.ToString(), "[", index, "]"), PendingValue);
                                }
                            }
                            else
                            {
                                EmitProperty(ais.ToString(), PendingValue);
                            }
                        }
                        if (!aiq.x())
                        {
                            aiq.U(message, air.ToString());
                        }
                    }
                }
                else if (isEmpty && PathBuffer.B() == base.Path.c().Length)
                {
                    // Same indexed form, built on PathBuffer instead of ais.
                    int index = Reader.I(Reader.Q() - 1);
                    if (WithinDepthLimit(index))
                    {
                        EmitProperty(string.Concat(PathBuffer.ToString(), "[", index, "]"), PendingValue);
                    }
                }
                if (!isEmpty)
                {
                    PopSegment();
                }
                base.LogWarning(message);
            }
            catch (Exception ex)
            {
                PendingError = ex;
            }
            finally
            {
                // air is reset in finally so text collected by LogInfo never carries over to the
                // next closing.
                air.U(0);
            }
        }

        /// <summary>
        /// Records PendingValue under the full PathBuffer text, but only while base.Path.U() and
        /// aiq.O() hold; other values are emitted from LogWarning instead.
        /// </summary>
        protected internal override void WriteNodeValue(string value)
        {
            if (base.Path.U() && aiq.O())
            {
                base.Path.y(PathBuffer.ToString(), PendingValue);
            }
        }

        /// <summary>
        /// Every property this writer emits passes through here, so an override can redirect all of
        /// them.
        /// </summary>
        protected internal virtual void EmitProperty(string name, string value)
        {
            base.Path.y(name, value);
        }

        private bool HasDepthLimit()
        {
            return M != 0;
        }

        /// <summary>
        /// A negative M means no limit; with M = 3, indexes 0, 1 and 2 pass and 3 does not.
        /// </summary>
        private bool WithinDepthLimit(int index)
        {
            return M < 0 || index < M;
        }

        /// <summary>
        /// Same push scheme as JsonIndexedWriter, but using Q, i and ais: the saved ais.B() lets
        /// PopSegment hand it back to ais.U.
        /// </summary>
        private void PushSegment(string segment)
        {
            this.Q++;
            this.i[this.Q] = ais.B();
            ais.uS(segment);
        }

        private void PopSegment()
        {
            if (this.Q >= 0)
            {
                ais.U(this.i[this.Q]);
                this.Q--;
                // Popping below the recorded mark clears it: if excludedSegment is 4, a pop from 4
                // to 3 resets it to -1 and emission resumes.
                if (this.Q < excludedSegment)
                {
                    excludedSegment = -1;
                }
            }
        }
    }
}
