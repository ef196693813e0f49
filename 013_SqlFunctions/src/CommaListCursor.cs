    /*
     * Turns one text column of the current source row into rows of single values. Load reads the
     * column at ordinal and hands it to EX together with a ListSink and the delimiter, and only
     * the items of the first list are kept. MoveNext and MovePrevious load on first use, then step
     * position through those items. GetValue returns the item at position, whatever name is asked
     * for. Reset(true) drops the items so the next move reads the source row again, while
     * Reset(false) only rewinds.
     */
    using EvdeFen.Sql;

    namespace SqlFunctions
    {

        /**
		 * For a single delimited list without column names
		 */
        internal sealed class CommaListCursor : ColumnReader
        {
            /// <summary>
            /// The source result set is read again on each load, so the cursor follows whatever row
            /// the source currently sits on.
            /// </summary>
            private IResultSet resultSet;
            private int ordinal;
            private SqlCrossApply crossApply;

            private TypedList<string> items;
            /// <summary>
            /// -1 means before the first item; MoveNext makes it 0 for the first row.
            /// </summary>
            private int position;

            public CommaListCursor(IResultSet resultSet, int ordinal, SqlCrossApply crossApply) {
                this.resultSet = resultSet;
                this.ordinal = ordinal;
                this.crossApply = crossApply;
                this.items = null;
            }

            public void Reset(bool full) {
                if (full) {
                    this.items = null;
                }

                position = -1;
            }

            public bool MovePrevious() {
                if (this.items == null) {
                    this.Load();
                }

                position--;
                bool result = position >= 0;
                return result;
            }

            public bool MoveNext() {
                if (this.items == null) {
                    this.Load();
                }

                position++;
                bool result = position < this.items.GetCount();
                return result;
            }

            public string GetValue(string name) {
                string result;

                // A missing list or a position outside 0..count-1 gives null instead of an error,
                // for example before the first MoveNext.
                if (this.items != null && position >= 0 && position < this.items.GetCount()) {
                    string item = this.items.GetElement(position);

                    result = item;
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
                bool result = (object)crossApply == (object)other;
                return result;
            }

            /// <summary>
            /// The RootPath argument, the function's second parameter, serves as the delimiter
            /// here, with "," when it is null or empty. A non-constant argument makes
            /// GetRootPathArgument throw.
            /// </summary>
            private string GetDelimiter() {
                string path = CrossApplyHelper.GetRootPathArgument(this.crossApply);

                //Fix for empty function parameter
                string result;

                if (Utilities.IsNullOrEmpty(path))  {
                    result = ",";
                } else {
                    result = path;
                }

                return result;
            }

            private void Load() {
                string text = (string)resultSet.GetValue(ordinal);

                // Null or empty text gives an empty list, so the first MoveNext returns false and
                // the source row yields no rows.
                if (!Utilities.IsNullOrEmpty(text)) {
                    string delimiter = this.GetDelimiter();
                    ListSink sink = new ListSink();
                    EX parser = new EX(sink, delimiter, true);
                    parser.J(text);
                    parser.nT();
                    this.items = sink.GetItems();
                } else {
                    this.items = new TypedList<string>();
                }
            }

            private sealed class ListSink : EN
            {
                /// <summary>
                /// Set by CloseList, after which AddItem ignores any further items; so when the
                /// input holds several lists, only the first list's items become rows.
                /// </summary>
                private bool closed = false;
                private TypedList<string> items = new TypedList<string>();

                public TypedList<string> GetItems() {
                    TypedList<string> result = this.items;
                    return result;
                }

                public void AddItem(string item) {
                    if (!closed) {
                        this.items.Add(item);
                    }
                }

                public void CloseList() {
                    closed = true;
                }
            }
        }
    }
