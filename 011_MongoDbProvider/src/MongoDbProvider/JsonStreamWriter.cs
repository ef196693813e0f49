/*
 * Turns streamed JSON text into result rows, and also builds JSON text back from XPath-style
 * paths. JsonStreamWriter passes each chunk to a JsonTokenReader, which calls back SetValue,
 * HandleStart and HandleValue. These callbacks keep a slash-separated current path in PathBuffer
 * with a mark stack. They collect values in ValueStore (under RootPath) or RowStore (under
 * ArrayPath) and emit rows through RecordSink or ResultTarget, with nested containers inside a row
 * gathered whole by a ContainerStack. XPathTreeBuilder grows a JsonNode tree from path/value pairs
 * and prints it, TreeSerializer prints a node list, and ErrorResolver builds formatted exceptions.
 */
namespace MongoDbProvider {
    using System;
    using System.Data.CData.MongoDB;

    /// <summary>
    /// Stream handler that works in two phases. Until NeedsRootReset is set, values under RootPath
    /// go to ValueStore and names under RowPath become Columns. After that, values under ArrayPath
    /// go to RowStore as positional or named row values. Callbacks never throw: they store the
    /// first exception in PendingError and ignore later events, and WriteChars and Finish call
    /// CheckError so the stored error reaches the caller.
    /// </summary>
    internal class JsonStreamWriter : JsonStreamBase, IStreamHandler, ITreeWriter {
        /// <summary>
        /// Column names found during the value phase, in discovery order; after the root reset
        /// WriteValueAt names row values by indexing this list with ColumnPosition.
        /// </summary>
        protected internal ColumnCollection<string> Columns;
        /// <summary>
        /// Path whose container starts ValueStore; HandleValue can shorten it to its parent when a
        /// scalar lands exactly on it.
        /// </summary>
        protected internal string RootPath;
        protected internal string RowPath;
        /// <summary>
        /// Path whose containers start RowStore; in array mode, concrete paths are first mapped
        /// onto it by ResolveArrayPath.
        /// </summary>
        protected internal string ArrayPath;
        /// <summary>
        /// When set, only values at this path (or wildcard matches in array mode) count as row
        /// columns, and each closing "}" of a row adds a null slot.
        /// </summary>
        protected internal string CurrentColumn;
        protected internal ParameterMap ColumnMap;
        protected internal ParameterMap ColumnNameMap;
        /// <summary>
        /// Attribute name passed to ValueStore.AddNamedValue when a column name is recorded.
        /// </summary>
        private string columnAttribute;
        /// <summary>
        /// Prefix joined with ":" to column names that have no alias.
        /// </summary>
        private string columnPrefix;
        protected internal PathTracker ValueStore;
        protected internal PathTracker RowStore;
        protected internal string PendingName;
        /// <summary>
        /// Captures a nested array or object inside a row, so it can be written as one text value
        /// once the capture completes.
        /// </summary>
        private ContainerStack containers;
        /// <summary>
        /// Last name seen while a capture is running; it is passed with the next captured scalar
        /// and cleared after every HandleValue call.
        /// </summary>
        private string pendingKey;
        /// <summary>
        /// PathBuffer holds the current path; pathMarks[markIndex] is the buffer length before the
        /// latest pushed segment, so PopPath can cut back to it.
        /// </summary>
        protected internal TextBuffer PathBuffer;
        private int[] pathMarks;
        private int markIndex;
        /// <summary>
        /// True only when the column map given to SetColumnMap had entries; while false,
        /// WriteValueAt never consults ColumnMap.
        /// </summary>
        protected internal bool HasRows;
        protected internal bool UseAliases;
        /// <summary>
        /// Set to SkipIndex when a row container starts before the root reset; FlushRows then
        /// rebuilds the name-to-index map for each row.
        /// </summary>
        private int columnMode;
        /// <summary>
        /// Marks the end of the value phase. From then on HandleStart no longer starts ValueStore,
        /// FlushRows emits rows, and WriteValueAt names row values from Columns.
        /// </summary>
        internal bool NeedsRootReset;
        /// <summary>
        /// Index of the current column within a row; set to -1 when a row ends and incremented as
        /// each value or slot is seen.
        /// </summary>
        internal int ColumnPosition;
        /// <summary>
        /// Reader depth whose item count bounds the null slots added for CurrentColumn in
        /// HandleValue.
        /// </summary>
        internal int ColumnDepth;
        internal bool IsArrayMode;
        /// <summary>
        /// Cache from concrete paths to ArrayPath, filled by ResolveArrayPath so wildcard matching
        /// runs once per path.
        /// </summary>
        protected internal ParameterMap ColumnAliases;
        /// <summary>
        /// Set when an array opens inside an active row; HandleValue then lets RowStore advance to
        /// the next value set when the row closes.
        /// </summary>
        protected internal bool IsValueComplete;
        protected internal ISymbolTable RecordSink;
        protected internal JsonTokenReader JsonReader;
        protected internal INodeVisitor ResultTarget;
        protected internal bool IsObjectStart;
        protected internal bool IsArrayStart;

        /// <summary>
        /// Entry point for each chunk of JSON text. Parse errors whose message contains "Invalid
        /// JSON" are rethrown through ErrorResolver with an explanatory message; any other parse
        /// failure becomes a ResolverException with code "500" and the original message.
        /// </summary>
        public void WriteChars(char[] buffer, int offset, int count) {
            this.CheckError();
            EnsureStarted();
            try {
                JsonReader.Parse(buffer, offset, count);
            } catch (System.Exception ex) {
                if (StringUtil.GetMessage(ex).Contains("Invalid JSON")) {
                    throw ErrorResolver.CreateException("500", "{0} Expected json, but could not parse the response.", StringUtil.GetMessage(ex));
                }
                throw new ResolverException("500", StringUtil.GetMessage(ex));
            }
        }

        /// <summary>
        /// Must follow the last chunk. The row store is closed before CheckError, so an error
        /// stored during closing is still thrown.
        /// </summary>
        public void Finish() {
            RowStore.Close();
            this.CheckError();
        }

        /// <summary>
        /// The map is normalized with the base IgnoreCase setting; a null or empty map leaves
        /// HasRows false.
        /// </summary>
        public virtual void SetColumnMap(ParameterMap map) {
            ColumnMap = this.NormalizeMap(map, base.IgnoreCase);
            this.HasRows = map != null && map.Count() > 0;
        }

        /// <summary>
        /// Stores the text of the current token for the following HandleStart/HandleValue call.
        /// Token type 5, which MapTokenType below treats as Null, clears it. Type 2, treated there
        /// as String, is unquoted. Other types are kept verbatim.
        /// </summary>
        public virtual void SetValue(string value) {
            if (PendingError != null) {
                return;
            }
            try {
                if (JsonReader.TokenType() == 5) {
                    PendingName = null;
                } else if (JsonReader.TokenType() == 2) {
                    PendingName = StringUtil.Unquote(value, true);
                } else {
                    PendingName = value;
                }
                // While a capture is running, the raw token is also kept as the key for the next
                // captured value.
                if (!containers.IsIdle()) {
                    pendingKey = value;
                }
                IsValueComplete = false;
            } catch (System.Exception ex) {
                PendingError = ex;
            }
        }

        /// <summary>
        /// Called as a member name or a container opens. A name extends the path; an opening brace
        /// or bracket may flush finished values and start ValueStore, RowStore or a capture.
        /// </summary>
        public virtual void HandleStart(string token) {
            if (PendingError != null) {
                return;
            }
            IsValueComplete = false;
            try {
                // Checked before PushPath increments markIndex, so the next mark always has a slot
                // even when no segment is pushed this time.
                if (markIndex == pathMarks.Length - 1) {
                    GrowMarks();
                }
                IsObjectStart = false;
                IsArrayStart = false;
                if (token.Equals("{")) {
                    IsObjectStart = true;
                } else if (token.Equals("[")) {
                    IsArrayStart = true;
                } else {
                    // A member name becomes a path segment, e.g. "/a" plus "b" gives "/a/b".
                    PushPath("/" + token);
                }
                if (IsObjectStart || IsArrayStart) {
                    // Before a new container starts, values already collected by an idle store are
                    // emitted: values during the value phase, otherwise rows, which FlushRows only
                    // releases after the root reset.
                    if (!ValueStore.IsActive() && !NeedsRootReset) {
                        FlushValues();
                    } else if (!RowStore.IsActive()) {
                        FlushRows();
                    }
                    string path = this.PathBuffer.ToString();
                    // A container at RootPath starts the value phase, but only until the root
                    // reset.
                    if (!NeedsRootReset && RootPath.Equals(path)) {
                        ValueStore.Start(path);
                    } else {
                        // Array mode swaps the concrete path for ArrayPath when it matches, or for
                        // an empty string, so the check below fails.
                        if (IsArrayMode) {
                            path = ResolveArrayPath(path);
                        }
                        if (ArrayPath.Equals(path)) {
                            RowStore.Start(path);
                            // An object sits one level deeper than its array, so one more is
                            // subtracted for "{".
                            ColumnDepth = JsonReader.Depth() - 1;
                            if (IsObjectStart) {
                                ColumnDepth--;
                            }
                            // A row container that is itself an element of an array at the level
                            // above starts a capture and counts as one column.
                            if (containers.IsIdle() && JsonStreamBase.IsInArray(JsonReader, JsonReader.Depth() - 1)) {
                                containers.Begin(path);
                                ColumnPosition++;
                            }
                            // Only rows that start during the value phase rebuild their column map
                            // in FlushRows.
                            if (!NeedsRootReset) {
                                columnMode = SkipIndex;
                            }
                        }
                    }
                    if (IsArrayStart && RowStore.IsActive()) {
                        IsValueComplete = true;
                    }
                    // During a capture, every nested container is recorded with the token two
                    // levels up the reader stack.
                    if (!containers.IsIdle()) {
                        if (IsArrayStart) {
                            containers.OpenArray(JsonReader.TokenAt(JsonReader.Depth() - 2));
                        } else if (IsObjectStart) {
                            containers.OpenObject(JsonReader.TokenAt(JsonReader.Depth() - 2));
                        }
                    }
                }
                // Cleared so a name stored by SetValue is not written as a value later.
                PendingName = null;
            } catch (System.Exception ex) {
                PendingError = ex;
            }
        }

        /// <summary>
        /// Called for scalar values, empty tokens, and closing "}" or "]". It writes the value or
        /// ends the matching store, then pops the path segment.
        /// </summary>
        public virtual void HandleValue(string token) {
            if (PendingError != null) {
                return;
            }
            bool closedValue = false;
            // A depth of 0 means the token closes or sits at the top level of the document.
            int depth = JsonReader.Depth() - 1;
            try {
                // Capture handling: closing tokens close nested containers. Once the outermost one
                // closes, the whole captured text is written as one value and the method returns.
                // Scalars are added with pendingKey. Token types 0 and 1 are skipped here;
                // AddJsonValues treats those types as containers.
                if (!containers.IsIdle()) {
                    if (token.Equals("]")) {
                        containers.CloseArray();
                        if (containers.IsComplete()) {
                            this.WriteValueAt(containers.GetPath(), containers.GetText());
                            containers.Clear();
                            return;
                        }
                    } else if (token.Equals("}")) {
                        containers.CloseObject();
                        if (containers.IsComplete()) {
                            this.WriteValueAt(containers.GetPath(), containers.GetText());
                            containers.Clear();
                            return;
                        }
                    } else if (StringUtil.IsEmpty(token) || (JsonReader.TokenType() != 0 && JsonReader.TokenType() != 1)) {
                        if (!containers.IsComplete()) {
                            containers.AddValue(token, pendingKey);
                        }
                    }
                }
            } catch (System.Exception ex) {
                PendingError = ex;
            } finally {
                // Runs on the early returns and on errors too, so a key never carries over to the
                // next value.
                pendingKey = null;
            }
            string path = this.PathBuffer.ToString();
            // A closing token or a top-level value ends whichever store is collecting at this
            // path.
            if (token.Equals("}") || token.Equals("]") || depth == 0) {
                try {
                    // Ending the value phase: values are emitted. When RowPath is empty or equals
                    // RootPath, no separate row section is expected, so the root reset happens
                    // here.
                    if (ValueStore.IsActive() && path.Equals(ValueStore.CurrentPath())) {
                        ValueStore.End();
                        FlushValues();
                        if (StringUtil.IsEmpty(RowPath) || RowPath.Equals(RootPath)) {
                            NeedsRootReset = true;
                        }
                    } else if (RowStore.IsActive() && ((IsArrayMode && StringUtil.WildcardMatch(RowStore.CurrentPath(), path + "/" + JsonStreamBase.Wildcard)) || RowStore.CurrentPath().Equals(path))) {
                        // Without CurrentColumn, or on "]", the row ends. With CurrentColumn, each
                        // "}" instead adds a null slot while ColumnPosition is below the item
                        // count at ColumnDepth.
                        if (StringUtil.IsEmpty(this.CurrentColumn) || !token.Equals("}")) {
                            RowStore.End();
                            ColumnPosition = -1;
                            // Advances to the next value set only after an inner array completed,
                            // the store is idle with pending values, and the parent at this depth
                            // is not an array.
                            if (IsValueComplete && !RowStore.IsActive() && RowStore.HasPending() && !JsonStreamBase.IsArrayParent(JsonReader, depth)) {
                                RowStore.NextValues();
                            }
                        } else if (ColumnPosition < JsonReader.CountAt(ColumnDepth)) {
                            ColumnPosition++;
                            this.WriteValueAt(this.CurrentColumn, (string)null);
                        }
                    } else if (ValueStore.HasPending()) {
                        FlushValues();
                    }
                    IsValueComplete = false;
                    // At top level, remaining rows are emitted and the segment is popped before
                    // the early return.
                    if (depth == 0) {
                        FlushRows();
                        PopPath();
                    }
                } catch (System.Exception ex) {
                    PendingError = ex;
                }
                return;
            }
            // An empty token ends one value set: the value phase is flushed and restarted at the
            // same path, or the row column position moves on.
            if (StringUtil.IsEmpty(token)) {
                closedValue = true;
                if (ValueStore.IsActive() && path.Equals(ValueStore.CurrentPath())) {
                    try {
                        ValueStore.End();
                        FlushValues();
                        ValueStore.Start(path);
                    } catch (System.Exception ex) {
                        PendingError = ex;
                    }
                } else if (RowStore.IsActive()) {
                    ColumnPosition++;
                }
            } else if (RowStore.IsActive() && !StringUtil.IsEmpty(this.CurrentColumn)) {
                if (IsArrayMode && StringUtil.WildcardMatch(this.CurrentColumn, path)) {
                    ColumnPosition++;
                } else if (this.CurrentColumn.Equals(path)) {
                    ColumnPosition++;
                } else {
                    PopPath();
                    return;
                }
            }
            // A scalar exactly at RootPath before any columns exist moves the value phase up one
            // level, e.g. "/a/b" becomes "/a". If the value phase is already active or columns
            // exist, the root reset happens instead.
            if (!NeedsRootReset && !closedValue && path.Equals(RootPath)) {
                if (!ValueStore.IsActive() && Columns.Count() == 0) {
                    RootPath = NameEquality.Substring(RootPath, 0, RootPath.LastIndexOf('/'));
                    ValueStore.Start(RootPath);
                } else {
                    NeedsRootReset = true;
                }
            }
            // Tokens of types 0 and 1 are not written as values; only their path segment is
            // removed.
            if (!closedValue && (JsonReader.TokenType() == 1 || JsonReader.TokenType() == 0)) {
                PopPath();
            } else {
                try {
                    bool written = this.TryWriteCurrent();
                    // A successful write while a capture is open discards the capture.
                    if (written && !containers.IsIdle()) {
                        containers.Clear();
                    }
                } catch (System.Exception ex) {
                    PendingError = ex;
                }
                PendingName = null;
                // An empty token directly inside an array keeps the current path segment; every
                // other case pops it.
                if (!(closedValue && JsonReader.TokenAt(depth).Equals("["))) {
                    PopPath();
                }
            }
        }

        /// <summary>
        /// Tree-writer callbacks that have no effect on this writer.
        /// </summary>
        public void OnLocation(int position, string text) {
        }

        public void OnString(string text) {
        }

        public void OnProperty(string name) {
        }

        public void OnEnd() {
        }

        public void OnStart() {
        }

        /// <summary>
        /// Writes the text stored by SetValue at the current path.
        /// </summary>
        protected internal virtual bool TryWriteCurrent() {
            bool written = this.WriteValueAt(this.PathBuffer.ToString(), PendingName);
            return written;
        }

        /// <summary>
        /// Returns true when a store accepted the value; returns false only when no store is active
        /// and the path is not mapped. Order matters: the value phase wins, then the explicit
        /// column map, then positional row values.
        /// </summary>
        protected internal virtual bool WriteValueAt(string path, string value) {
            if (ValueStore.IsActive()) {
                // A value at RowPath is a column name, not data. It is aliased when UseAliases
                // finds it in ColumnNameMap, otherwise prefixed, e.g. prefix "p" and name "x" give
                // "p:x". It is then added to Columns and recorded under columnAttribute.
                if (RowPath.Equals(path)) {
                    string name = PendingName;
                    if (UseAliases && ColumnNameMap.ContainsKey(name)) {
                        name = (string)ColumnNameMap.Get(name);
                    } else if (!StringUtil.IsEmpty(columnPrefix)) {
                        name = columnPrefix + ":" + name;
                    }
                    Columns.Add(name);
                    ValueStore.AddNamedValue(path, columnAttribute, name);
                    return true;
                }
                ValueStore.AddValue(path, value);
                return true;
            }
            // Mapped paths become named row values under the target column from ColumnMap.
            if (this.HasRows && ColumnMap.ContainsKey(path)) {
                RowStore.AddNamedValue(path, (string)ColumnMap.Get(path), value);
                return true;
            }
            // Row values are accepted only when no capture is open or the capture has just
            // completed.
            if (RowStore.IsActive() && (containers.IsIdle() || containers.IsComplete())) {
                if (!NeedsRootReset) {
                    // In the value phase, values are keyed by path and position, e.g. "/a/b[2]".
                    RowStore.AddValue(path + "[" + ColumnPosition + "]", value);
                } else {
                    // After the root reset, the position must name a discovered column; with 3
                    // columns, positions 0 to 2 pass and any other value throws.
                    if (ColumnPosition < 0 || ColumnPosition >= Columns.Count()) {
                        throw new ResolverException("JsonStreamRow", "Invalid column index (" + ColumnPosition + ") for the identified columns (size = " + Columns.Count() + ").");
                    }
                    if (IsArrayMode && !StringUtil.IsEmpty(this.CurrentColumn)) {
                        RowStore.AddNamedValue(this.CurrentColumn + "[" + ColumnPosition + "]", Columns.Get(ColumnPosition), value);
                    } else {
                        RowStore.AddNamedValue(path + "[" + ColumnPosition + "]", Columns.Get(ColumnPosition), value);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each PushPath must be paired with one PopPath. E.g. with "/a" in the buffer, pushing
        /// "/b" stores mark 2 and PopPath restores "/a".
        /// </summary>
        protected internal void PushPath(string segment) {
            markIndex++;
            pathMarks[markIndex] = this.PathBuffer.Length();
            this.PathBuffer.Append(segment);
        }

        protected internal void PopPath() {
            this.PathBuffer.SetLength(pathMarks[markIndex]);
            markIndex--;
        }

        /// <summary>
        /// Drains ValueStore, emitting one row per value set with the store's columns. Rows are
        /// committed directly, or passed to ResultTarget.OnRow when a target is set.
        /// </summary>
        private void FlushValues() {
            while (ValueStore.HasPending()) {
                ResultRow row = RecordSink.NewRow();
                row.SetActive(true);
                row.SetValues(ValueStore.NextValues());
                row.SetColumns(ValueStore.GetColumns());
                if (ResultTarget == null) {
                    RecordSink.CommitRow();
                } else {
                    ResultTarget.OnRow(RecordSink);
                }
            }
        }

        /// <summary>
        /// Rows stay buffered until the root reset, because their column names are only known after
        /// the value phase.
        /// </summary>
        private void FlushRows() {
            if (!NeedsRootReset) {
                return;
            }
            while (RowStore.HasPending()) {
                ResultRow row = RecordSink.NewRow();
                row.SetActive(true);
                row.SetValues(RowStore.NextValues());
                // Rebuilds the column map from Columns order, e.g. [id, name] gives {id:0,
                // name:1}. If RowStore has more columns than Columns, mapped target columns it
                // contains keep their RowStore index, lowercased when IgnoreCase is set.
                if (columnMode == SkipIndex) {
                    ParameterMap indexes = new ParameterMap();
                    for (int i = 0; i < Columns.Count(); i++) {
                        indexes.Put(Columns.Get(i), i);
                    }
                    if (this.HasRows && RowStore.GetColumns().Count() > Columns.Count()) {
                        IHolder keys = ColumnMap.Keys();
                        while (keys.MoveNext()) {
                            string key = (string)keys.Current();
                            string column = base.IgnoreCase ? ((string)ColumnMap.Get(key)).ToLower() : (string)ColumnMap.Get(key);
                            if (RowStore.GetColumns().ContainsKey(column)) {
                                indexes.Put(column, (int)RowStore.GetColumns().Get(column));
                            }
                        }
                    }
                    row.SetColumns(indexes);
                    RowStore.SetColumns(indexes);
                }
                row.SetColumns(RowStore.GetColumns());
                if (ResultTarget == null) {
                    RecordSink.CommitRow();
                } else {
                    ResultTarget.OnArrayRow(RecordSink);
                }
            }
        }

        /// <summary>
        /// Doubles capacity, e.g. from 8 to 16 slots, copying only the marks in use up to
        /// markIndex.
        /// </summary>
        private void GrowMarks() {
            int[] grown = new int[pathMarks.Length * 2];
            for (int i = 0; i <= markIndex; i++) {
                grown[i] = pathMarks[i];
            }
            pathMarks = grown;
        }

        /// <summary>
        /// Returns a cached alias first. A wildcard match becomes ArrayPath unless ArrayPath ends
        /// in the wildcard and MatchesPattern rejects the path. Accepted paths are cached; anything
        /// else returns an empty string.
        /// </summary>
        private string ResolveArrayPath(string path) {
            if (ColumnAliases.ContainsKey(path)) {
                return (string)ColumnAliases.Get(path);
            }
            if (StringUtil.WildcardMatch(ArrayPath, path)) {
                if (!(ArrayPath.EndsWith(JsonStreamBase.Wildcard) && !MatchesPattern(path, ArrayPath))) {
                    ColumnAliases.Put(path, ArrayPath);
                    return ArrayPath;
                }
            }
            return "";
        }

        /// <summary>
        /// Adapters that route writes from the stream interfaces to WriteChars.
        /// </summary>
        public void Write(char[] buffer) {
            this.WriteChars(buffer, 0, buffer.Length);
        }

        public void WriteBlock(char[] buffer, int offset, int count) {
            this.WriteChars(buffer, offset, count);
        }

        public void Reset() {
        }

        /// <summary>
        /// Completing the stream runs Finish, so buffered rows close and stored errors are thrown.
        /// </summary>
        public void Complete() {
            this.Finish();
        }

        /// <summary>
        /// SkipIndex is the columnMode value that makes FlushRows rebuild column indexes.
        /// </summary>
        public static string ColumnNameAttribute = "columnname";
        public static int InitialIndex = 0;
        public static int SkipIndex = 1;
    }

    /// <summary>
    /// Prints a list of JsonValueNode items into one string, passing IncludeValues to each node.
    /// </summary>
    internal class TreeSerializer {
        private RowValues nodes;
        protected internal bool EmitNulls = false;
        protected internal bool Indented = false;
        protected internal bool IncludeValues = true;

        public TreeSerializer() {
            nodes = new RowValues();
        }

        public override string ToString() {
            TextBuffer text = new TextBuffer();
            for (int i = 0; i < nodes.Count(); i++) {
                ((JsonValueNode)nodes.Get(i)).WriteTo("", text, IncludeValues);
            }
            // An output that is only "[]" or "{}" is returned as an empty string.
            if (text.ToString().Equals("[]") || text.ToString().Equals("{}")) {
                return "";
            }
            return text.ToString();
        }
    }

    /// <summary>
    /// Builds a JsonNode tree from XPath-like paths such as "/a/b[1]/c" and prints it as JSON.
    /// Bracketed indexes create array elements, padded with null placeholders. In simple mode,
    /// JSON-looking values are expanded into sub-paths.
    /// </summary>
    internal class XPathTreeBuilder {
        private RowValues roots;
        /// <summary>
        /// Cursor used while one path is applied; reset to null after each path, so every path
        /// starts from the roots.
        /// </summary>
        private JsonNode current;
        /// <summary>
        /// When true, "/Row[n]" is rewritten to "[n]" and "/Row" to "[0]", e.g. "/items/Row/name"
        /// becomes "/items[0]/name".
        /// </summary>
        protected internal bool RowMode = false;
        protected internal bool IncludeDefaults = true;
        protected internal bool IsSimpleMode = false;
        /// <summary>
        /// When true, an existing path is cleared before a JSON value is expanded into it, and a
        /// scalar replaces existing children instead of being ignored.
        /// </summary>
        protected internal bool SkipRowProbe = false;
        private TextBuffer output = new TextBuffer();
        private string lastPath = "";
        protected internal TextBuffer ScratchBuffer = new TextBuffer(1024);
        protected internal ColumnCollection<int> ColumnIndexes = new ColumnCollection<int>();

        public XPathTreeBuilder() {
            roots = new RowValues();
        }

        public void SetIncludeDefaults(bool value) {
            IncludeDefaults = value;
        }

        public void SetRowMode(bool value) {
            RowMode = value;
        }

        /// <summary>
        /// Adds a value with Unknown kind, which lets simple mode expand JSON-looking text.
        /// </summary>
        public void AddPath(string path, string value) {
            AddPathWithValue(path, value, NodeKind<JsonNode>.Unknown);
        }

        /// <summary>
        /// Walks the path segment by segment from the roots, creating missing nodes. A value is set
        /// only on the last segment, and never over an existing subtree unless SkipRowProbe is set.
        /// ResolverExceptions, such as bad index predicates, are rethrown as BsonFormatException.
        /// </summary>
        public void AddPathWithValue(string path, string value, int valueType) {
            try {
                if (IsSimpleMode && valueType == NodeKind<JsonNode>.Unknown) {
                    // Simple mode: text starting with "[" or "{" after trimming is parsed and each
                    // leaf is added under this path. "[]" is not expanded and falls through to be
                    // stored as text.
                    if (!StringUtil.IsEmpty(value) && value.Trim().Length > 0 && (value.Trim()[0] == '[' || value.Trim()[0] == '{')) {
                        if (SkipRowProbe) {
                            ClearPath(path);
                        }
                        if (!value.Trim().Equals("[]")) {
                            JsonTokenReader reader = new JsonTokenReader();
                            reader.SetOption("StringProcessingOptions=1");
                            reader.Load(value);
                            reader.Read();
                            AddJsonValues(reader, "$", path);
                            return;
                        }
                    }
                }
                path = XPathEscaper.Normalize(path);
                if (RowMode) {
                    path = StringUtil.ReplaceAll(path, "/Row[", "[");
                    path = StringUtil.ReplaceAll(path, "/Row", "[0]");
                }
                // Split on "/"; a segment that still contains "/" gets it escaped as "\/".
                string[] segments = StringUtil.Split(path, false, '/', true);
                for (int i = 0; i < segments.Length; i++) {
                    string segment = segments[i];
                    if (segment.Equals("")) {
                        continue;
                    }
                    if (segment.IndexOf('/') >= 0) {
                        segment = segment.Replace("/", "\\/");
                    }
                    bool isLast = i == segments.Length - 1;
                    string name = StripPredicate(segment);
                    // {-1} means no predicate. E.g. "a[1][2]" gives name "a" and indexes [1, 2]. A
                    // segment that starts with "[" is not parsed for indexes.
                    int[] indexes = new int[] { -1 };
                    if (segment.IndexOf('[') > 0) {
                        indexes = this.ParseIndexes(segment);
                    }
                    // An indexed segment is an array, an unindexed last segment a value, and
                    // anything else an object.
                    int kind = NodeKind<JsonNode>.Object;
                    if (indexes[0] >= 0) {
                        kind = NodeKind<JsonNode>.Array;
                    } else if (isLast) {
                        kind = NodeKind<JsonNode>.Value;
                    }
                    string nodeValue = "";
                    if (isLast) {
                        // JSON-looking values are stored trimmed; other values, including null,
                        // are kept as given.
                        if (StringUtil.IsEmpty(value) || value.Trim().Length <= 0 || (value.Trim()[0] != '[' && value.Trim()[0] != '{')) {
                            nodeValue = value;
                        } else {
                            nodeValue = value.Trim();
                        }
                    }
                    // The first segment finds a root by name or adds a new root.
                    if (current == null) {
                        foreach (object root in roots) {
                            if (((JsonNode)root).Name().Equals(name)) {
                                current = (JsonNode)root;
                                break;
                            }
                        }
                        if (current == null) {
                            current = new JsonNode(kind, name, "");
                            roots.Add(current);
                        }
                        if (indexes[0] >= 0) {
                            current.SetKind(NodeKind<JsonNode>.Array);
                            AddIndexedPath(indexes, isLast, kind, nodeValue, valueType);
                        } else if (isLast) {
                            // An existing node with children keeps them; the value is dropped.
                            if (current.Children().Count() == 0) {
                                current.SetKind(kind);
                                current.SetValue(nodeValue);
                            }
                        } else {
                            current.SetKind(NodeKind<JsonNode>.Object);
                        }
                    } else {
                        bool found = false;
                        int foundIndex = -1;
                        // The first child with a matching name is reused.
                        for (int c = 0; !found && c < current.Children().Count(); c++) {
                            if (current.ChildAt(c).Name().Equals(name)) {
                                found = true;
                                foundIndex = c;
                            }
                        }
                        if (!found) {
                            if (kind == NodeKind<JsonNode>.Array) {
                                JsonNode child = new JsonNode(NodeKind<JsonNode>.Array, name, "");
                                current.AddChild(child);
                                current = child;
                                AddIndexedPath(indexes, isLast, kind, nodeValue, valueType);
                            } else {
                                // A new non-array child carries the value and kind only when it is
                                // the last segment.
                                JsonNode child = new JsonNode(kind, name, isLast ? nodeValue : "", isLast ? valueType : NodeKind<JsonNode>.Unknown);
                                current.AddChild(child);
                                current = child;
                            }
                        } else if (indexes[0] >= 0) {
                            current = current.ChildAt(foundIndex);
                            AddIndexedPath(indexes, isLast, kind, nodeValue, valueType);
                        } else {
                            current = current.ChildAt(foundIndex);
                            if (isLast) {
                                if (current.Children().Count() == 0) {
                                    current.SetKind(kind);
                                    current.SetValue(nodeValue);
                                } else if (SkipRowProbe) {
                                    current.ClearChildren();
                                    current.SetKind(kind);
                                    current.SetValue(nodeValue);
                                }
                            }
                        }
                    }
                }
                // Not reached when a ResolverException is thrown, because the catch only converts
                // it.
                current = null;
            } catch (ResolverException ex) {
                throw new BsonFormatException("Error adding XPath: " + ex.Detail());
            }
        }

        /// <summary>
        /// Empties the tree and the print buffer so the builder can be reused.
        /// </summary>
        public void Reset() {
            for (int i = 0; i < roots.Count(); i++) {
                JsonNode node = (JsonNode)roots.Get(i);
                node.ClearChildren();
            }
            roots.Clear();
            current = null;
            lastPath = null;
            output.SetLength(0);
        }

        /// <summary>
        /// Applies the same normalization and Row rewriting as AddPathWithValue, so paths match,
        /// then clears the children of the node the path ends on. It returns quietly when any
        /// segment or index is missing. Index predicates are followed only below the first segment.
        /// </summary>
        private void ClearPath(string path) {
            path = XPathEscaper.Normalize(path);
            if (RowMode) {
                path = StringUtil.ReplaceAll(path, "/Row[", "[");
                path = StringUtil.ReplaceAll(path, "/Row", "[0]");
            }
            string[] segments = StringUtil.Split(path, false, '/', true);
            JsonNode node = null;
            for (int i = 0; i < segments.Length; i++) {
                string segment = segments[i];
                if (segment.Equals("")) {
                    continue;
                }
                if (segment.IndexOf('/') >= 0) {
                    segment = segment.Replace("/", "\\/");
                }
                bool isLast = i == segments.Length - 1;
                string name = this.StripPredicate(segment);
                int[] indexes = new int[] { -1 };
                if (segment.IndexOf('[') > 0) {
                    indexes = this.ParseIndexes(segment);
                }
                if (node == null) {
                    foreach (object root in roots) {
                        if (((JsonNode)root).Name().Equals(name)) {
                            node = (JsonNode)root;
                            break;
                        }
                    }
                    if (node == null) {
                        return;
                    }
                } else {
                    bool found = false;
                    int foundIndex = -1;
                    for (int c = 0; !found && c < node.Children().Count(); c++) {
                        if (node.ChildAt(c).Name().Equals(name)) {
                            found = true;
                            foundIndex = c;
                        }
                    }
                    if (!found) {
                        return;
                    }
                    node = node.ChildAt(foundIndex);
                    if (indexes[0] >= 0) {
                        for (int j = 0; j < indexes.Length; j++) {
                            if (indexes[j] >= node.Children().Count()) {
                                return;
                            }
                            node = node.ChildAt(indexes[j]);
                        }
                    }
                }
                if (isLast) {
                    node.ClearChildren();
                }
            }
        }

        /// <summary>
        /// Recursive walk over the reader's selected token. Array items extend the cursor with
        /// ".[i]" and the XPath with "[i]"; object members extend them with ".name" and "/name".
        /// E.g. {"a":[1,2]} under "/doc" adds "/doc/a[0]" and "/doc/a[1]". Leaves get a concrete
        /// kind from MapTokenType, which skips simple-mode expansion unless the kind is Unknown.
        /// </summary>
        private void AddJsonValues(JsonTokenReader reader, string jsonPath, string xpath) {
            string cursor = jsonPath;
            reader.Select(cursor);
            int count = reader.Count();
            for (int i = 0; i < count; i++) {
                if (reader.TokenType() == 1) {
                    cursor = cursor + ".[" + i + "]";
                    reader.Select(cursor);
                    if (reader.TokenType() == 1 || reader.TokenType() == 0) {
                        AddJsonValues(reader, cursor, xpath + "[" + i + "]");
                    } else {
                        AddPathWithValue(xpath + "[" + i + "]", reader.Value(), MapTokenType(reader.TokenType()));
                    }
                } else if (reader.TokenType() == 0) {
                    reader.Select(cursor + ".[" + i + "]");
                    cursor = cursor + "." + reader.Name();
                    if (reader.TokenType() == 1 || reader.TokenType() == 0) {
                        AddJsonValues(reader, cursor, xpath + "/" + reader.Name());
                    } else {
                        AddPathWithValue(xpath + "/" + reader.Name(), reader.Value(), MapTokenType(reader.TokenType()));
                    }
                }
                // The cursor and selection are reset after each item, because recursion and Select
                // move the reader elsewhere.
                cursor = jsonPath;
                reader.Select(cursor);
            }
        }

        /// <summary>
        /// Maps reader token types to node kinds; unmapped types become Unknown.
        /// </summary>
        private int MapTokenType(int tokenType) {
            switch (tokenType) {
            case 3:
                return NodeKind<JsonNode>.Number;
            case 4:
                return NodeKind<JsonNode>.Boolean;
            case 5:
                return NodeKind<JsonNode>.Null;
            case 2:
                return NodeKind<JsonNode>.String;
            default:
                return NodeKind<JsonNode>.Unknown;
            }
        }

        /// <summary>
        /// Fills with unnamed Null-typed nodes until the count reaches size, e.g. 1 child and size
        /// 3 adds 2 nodes, so index 3 can be appended next.
        /// </summary>
        private void PadChildren(JsonNode node, int size, int kind) {
            for (int i = node.Children().Count(); i < size; i++) {
                JsonNode child = new JsonNode(kind, "", (string)null, NodeKind<JsonNode>.Null);
                node.AddChild(child);
            }
        }

        /// <summary>
        /// Applies index predicates below current. A non-array node is first turned into an array
        /// whose element 0 is its old content: a value node keeps its value and kind, an object
        /// node takes over the children. Each index then pads the array and either appends a new
        /// element or descends into the existing one, setting its kind.
        /// </summary>
        private void AddIndexedPath(int[] indexes, bool isLast, int kind, string value, int valueType) {
            JsonNode node = null;
            if (current.Kind() != NodeKind<JsonNode>.Array) {
                if (current.Kind() == NodeKind<JsonNode>.Value) {
                    node = new JsonNode(NodeKind<JsonNode>.Value, "", current.Value(), current.ValueType());
                } else {
                    node = new JsonNode(NodeKind<JsonNode>.Object, "", "", NodeKind<JsonNode>.Unknown, current.Children());
                }
                current.SetKind(NodeKind<JsonNode>.Array);
                current.ClearChildren();
                current.AddChild(node);
                node = null;
            }
            for (int i = 0; i < indexes.Length; i++) {
                bool lastIndex = i == indexes.Length - 1;
                if (isLast) {
                    // The last index of the last segment pads with value placeholders; other
                    // levels pad with object or array placeholders.
                    this.PadChildren(current, indexes[i], lastIndex ? NodeKind<JsonNode>.Value : kind);
                } else {
                    this.PadChildren(current, indexes[i], lastIndex ? NodeKind<JsonNode>.Object : kind);
                }
                // An index equal to the child count is appended; after padding, a smaller index
                // descends into an existing child.
                if (indexes[i] == current.Children().Count()) {
                    if (lastIndex) {
                        if (isLast) {
                            node = null;
                            // A null value with a kind other than Null appends nothing, and
                            // current stays on the array.
                            if (value != null || valueType == NodeKind<JsonNode>.Null) {
                                node = new JsonNode(NodeKind<JsonNode>.Value, "", value, valueType);
                            }
                        } else {
                            node = new JsonNode(NodeKind<JsonNode>.Object, "", "");
                        }
                    } else {
                        node = new JsonNode(kind, "", "");
                    }
                    if (node != null) {
                        current.AddChild(node);
                        current = node;
                    }
                } else {
                    current = current.ChildAt(indexes[i]);
                    if (lastIndex) {
                        if (isLast) {
                            // An existing element with children keeps them, and the value is not
                            // set.
                            if (current.Children().Count() == 0) {
                                current.SetKind(NodeKind<JsonNode>.Value);
                                current.SetValue(value);
                                current.SetValueType(valueType);
                            }
                        } else {
                            current.SetKind(NodeKind<JsonNode>.Object);
                        }
                    } else {
                        current.SetKind(NodeKind<JsonNode>.Array);
                    }
                }
            }
        }

        /// <summary>
        /// Parses each "[n]" predicate, e.g. "a[1][2]" gives [1, 2]. Anything that does not parse
        /// as an integer throws ResolverException. A segment without "]" gives {-1}.
        /// </summary>
        private int[] ParseIndexes(string segment) {
            if (segment.IndexOf(']') > 0) {
                string[] parts = StringUtil.SplitKeep(segment, true, ']');
                int[] result = new int[parts.Length];
                for (int i = 0; i < parts.Length; i++) {
                    try {
                        int start = parts[i].IndexOf('[');
                        result[i] = StringUtil.ParseInt(parts[i].Substring(start + 1));
                    } catch (System.Exception) {
                        throw new ResolverException("JsonWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + segment);
                    }
                }
                return result;
            }
            return new int[] { -1 };
        }

        /// <summary>
        /// Returns the name before the first "[", e.g. "a[1]" gives "a"; segments without "[" are
        /// returned unchanged.
        /// </summary>
        private string StripPredicate(string segment) {
            int position = segment.IndexOf('[');
            if (position >= 0) {
                return NameEquality.Substring(segment, 0, position);
            }
            return segment;
        }

        /// <summary>
        /// Reuses the shared output buffer; an output that is only "[]" or "{}" is returned as an
        /// empty string.
        /// </summary>
        public override string ToString() {
            output.SetLength(0);
            for (int i = 0; i < roots.Count(); i++) {
                ((JsonNode)roots.Get(i)).WriteTo("", output, IncludeDefaults);
            }
            if (output.ToString().Equals("[]") || output.ToString().Equals("{}")) {
                return "";
            }
            return output.ToString();
        }
    }

    /// <summary>
    /// Message resolver used when building exceptions. Keys from MessageFormatter2's resource are
    /// swapped for a stored replacement when one exists.
    /// </summary>
    internal class ErrorResolver : IPathResolver {
        private TypedHashtable<string, string> replacements = null;

        protected internal ErrorResolver() {
            replacements = new TypedHashtable<string, string>();
        }

        /// <summary>
        /// Returns the key itself for any other resource, or when no non-empty replacement is
        /// stored.
        /// </summary>
        public string Localize(string resourceName, string key) {
            string result = key;
            if (resourceName.Equals(MessageFormatter2.ResourceName)) {
                string replacement = replacements.Get(key);
                if (!StringUtil.IsEmpty(replacement)) {
                    result = replacement;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the exception through MessageFormatter2, with the shared Instance as resolver,
        /// code as the error code, and args filling the message placeholders.
        /// </summary>
        public static ResolverException CreateException(string code, string message, params object[] args) {
            ResolverException exception = MessageFormatter2.Create(Instance, code, message, args);
            return exception;
        }

        public static ErrorResolver Instance = new ErrorResolver();
    }
}
