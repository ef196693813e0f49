    /*
     * Turns one text column of the current source row into rows keyed by column name. Load parses
     * the column with EX into a NestedListSink, which takes the first list as header names and
     * each later non-empty list as a row. MoveNext loads on first use, then steps the sink's
     * position. GetValue finds the name in the header and returns that row's item. Reset(true)
     * makes the next MoveNext parse the source row again, and any Reset rewinds to before the
     * first row.
     */
    using EvdeFen.Sql;

    namespace SqlFunctions
    {
        /*
		 * For delimited lists whose first list holds the column names
		 */
        internal sealed class DelimitedListCursor : ColumnReader
        {
            private IResultSet resultSet;
            private int ordinal;
            private SqlCrossApply crossApply;

            /// <summary>
            /// Cleared by Reset(true); the old sink is kept until the next Load replaces it.
            /// </summary>
            private bool loaded;
            private NestedListSink sink;

            public DelimitedListCursor(IResultSet resultSet, int ordinal, SqlCrossApply crossApply) {
                this.resultSet = resultSet;
                this.ordinal = ordinal;
                this.crossApply = crossApply;
            }

            public void Reset(bool full) {
                if (full) {
                    loaded = false;
                }

                if (sink != null) {
                    sink.Reset();
                }
            }

            /// <summary>
            /// Never loads; before the first MoveNext the sink is null and false is returned.
            /// </summary>
            public bool MovePrevious() {
                bool result;

                if (sink != null) {
                    result = sink.MovePrevious();
                } else {
                    result = false;
                }

                return result;
            }

            public bool MoveNext() {
                bool result;

                if (!loaded) {
                    Load();
                }

                if (sink != null) {
                    result = sink.MoveNext();
                } else {
                    result = false;
                }

                return result;
            }

            public string GetValue(string name) {
                string result;

                if (sink != null) {
                    result = sink.GetItemByKey(name);
                } else {
                    result = null;
                }

                return result;
            }

            public SqlColumnDefinition GetColumnDefinition(SqlColumn column) {
                SqlColumnDefinition result = crossApply.GetColumnDef(column);
                return result;
            }

            public bool IsForCrossApply(SqlCrossApply other) {
                bool result = (object)this.crossApply == (object)other;
                return result;
            }

            private string GetDelimiter() {
                string path = CrossApplyHelper.GetRootPathArgument(this.crossApply);

                //Fix for empty function parameter
                string result;

                if (Utilities.IsNullOrEmpty(path)) {
                    result = ",";
                } else {
                    result = path;
                }

                return result;
            }

            /// <summary>
            /// A sink is created even for null or empty text; it holds no rows, so MoveNext returns
            /// false.
            /// </summary>
            private void Load() {
                loaded = true;
                string text = (string)resultSet.GetValue(this.ordinal);
                sink = new NestedListSink();

                if (!Utilities.IsNullOrEmpty(text)) {
                    // The RootPath argument doubles as the delimiter, "," when it is null or
                    // empty.
                    EX parser = new EX(sink, GetDelimiter(), true);
                    parser.J(text);
                    parser.nT();
                }
            }

            private sealed class NestedListSink : EN
            {
                /// <summary>
                /// False until the first list closes; every item before that is a header name.
                /// </summary>
                private bool headerRead;
                /// <summary>
                /// Maps each lowercased header name to its column index; GetItemByKey lowercases
                /// the requested name too, so lookups ignore case.
                /// </summary>
                private PropertyMap columnIndexes;
                private TypedList<TypedList<string>> rows;
                private TypedList<string> currentRow;
                private int position;
                private int headerCount;

                public NestedListSink() {
                    headerRead = false;
                    columnIndexes = new PropertyMap();
                    rows = new TypedList<TypedList<string>>();
                    position = -1;
                }

                public int GetListCount() {
                    int result = rows.GetCount();
                    return result;
                }

                public bool MoveNext() {
                    position++;
                    bool result = position < GetListCount();
                    return result;
                }

                public bool MovePrevious() {
                    position--;
                    bool result = position >= 0;
                    return result;
                }

                public void Reset() {
                    position = -1;
                }

                /// <summary>
                /// Example: after items "Id", "Name", CloseList, "7", "x", CloseList, the header is
                /// {id: 0, name: 1} and there is one row ["7", "x"]. With position 0,
                /// GetItemByKey("NAME") gives "x". An unknown name, or an index past the end of a
                /// short row, gives null.
                /// </summary>
                public string GetItemByKey(string key) {
                    string result;

                    if (position < 0 || position >= GetListCount()) {
                        result = null;
                    } else {
                        TypedList<string> row = rows.GetElement(position);
                        key = Utilities.ToLowerInvariantCulture(key);
                        result = null;

                        if (columnIndexes.ContainsKey(key)) {
                            int column = (int)columnIndexes.GetValue(key);

                            if (column >= 0 && column < row.GetCount()) {
                                result = row.GetElement(column);
                            }
                        }
                    }

                    return result;
                }

                public void AddItem(string item) {
                    if (headerRead) {
                        if (currentRow == null) {
                            currentRow = new TypedList<string>();
                        }

                        currentRow.Add(item);
                    } else {
                        // headerCount numbers header items in order of arrival, starting at 0.
                        columnIndexes.ReplaceValue(Utilities.ToLowerInvariantCulture(item), headerCount++);
                    }
                }

                public void CloseList() {
                    headerRead = true;

                    // A list that added no items is not kept as a row.
                    if (currentRow != null && currentRow.GetCount() > 0) {
                        rows.Add(currentRow);
                    }

                    currentRow = null;
                }
            }
        }
    }
