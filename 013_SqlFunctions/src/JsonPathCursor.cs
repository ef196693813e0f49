    /*
     * Turns a JSON text column of the current source row into rows. Load parses it with JsonReader
     * and positions it at rootPath, which is "$" when RootPath is empty. For an array, each
     * MoveNext moves to the next element by appending the element index to the path. GetValue
     * looks a name up at the current position and returns its text. Reset(true) forces a fresh
     * parse on the next MoveNext.
     */
    using EvdeFen.Sql;

    namespace SqlFunctions
    {
        /*
		 * For Fixed JSON Paths
		 */
        internal sealed class JsonPathCursor : ColumnReader
        {
            private IResultSet resultSet;
            private SqlCrossApply crossApply;

            private bool isArray;
            private int index;
            /// <summary>
            /// Number of array elements; it stays 0 for a non-array, so index -1 &lt; 0 lets such a
            /// value report exactly one row.
            /// </summary>
            private int count;
            private JsonReader reader;
            private string rootPath;
            private int ordinal;
            private bool loaded;

            public JsonPathCursor(IResultSet resultSet, int ordinal, SqlCrossApply crossApply) {
                this.resultSet = resultSet;
                this.ordinal = ordinal;
                rootPath = CrossApplyHelper.GetRootPathArgument(crossApply);
                this.crossApply = crossApply;

                if (Utilities.IsNullOrEmpty(rootPath)) {
                    rootPath = "$";
                }

                loaded = false;
            }

            public void Reset(bool full) {
                // A non-array value is loaded again so that its single row is reported again.
                if (full || !this.isArray) {
                    this.reader = null;
                    this.isArray = false;
                    loaded = false;
                    count = 0;
                }

                // A partial reset of an array only rewinds, keeping the parsed document. index -1
                // means the cursor sits before the first element.
                index = -1;
            }

            public bool MoveNext() {
                bool result;

                // The first MoveNext reports no row without a document or for an empty array; an object
                // root is read as one row.
                if (!loaded) {
                    Load();
                    result = reader != null && index < count;
                } else {
                    Advance();
                    result = index < count;
                }

                return result;
            }

            /// <summary>
            /// Moving back is not supported; always false.
            /// </summary>
            public bool MovePrevious() {
                bool result = false;
                return result;
            }

            public string GetValue(string name) {
                string value, result;

                if (this.reader == null) {
                    result = null;
                } else {
                    // Once index reaches count the cursor is past its rows, and every name gives
                    // null.
                    if (index >= count) {
                        result = null;
                    } else if (!this.reader.x(name)) {
                        result = null;
                    } else {
                        value = null;

                        // The result of w() picks how the text is taken: for 4 and 3, K() is
                        // returned as read; for 2, it goes through StripQuotes; anything else
                        // gives null.
                        switch (this.reader.w())
                        {
                            case 4:
                                value = this.reader.K();
                                break;
                            case 3:
                                value = this.reader.K();
                                break;
                            case 2:
                                value = StripQuotes(this.reader.K());
                                break;
                            default:
                                value = null;
                                break;
                        }

                        this.reader.s("..");
                        result = value;
                    }
                }
               
				return result;
            }

            /// <summary>
            /// Passes positions 1 and Length - 1 to StringSlicer.g; null and empty text skip this
            /// and are returned unchanged.
            /// </summary>
            private string StripQuotes(string text) {
                string result;

                if (text == null || text.Length == 0) {
                    result = text;
                } else {
                    result = StringSlicer.g(text, 1, text.Length - 1);
                }

                return result;
            }

            public SqlColumnDefinition GetColumnDefinition(SqlColumn column) {
                SqlColumnDefinition result = this.crossApply.GetColumnDef(column);
                return result;
            }

            public bool IsForCrossApply(SqlCrossApply other) {
                bool result = (object)this.crossApply == (object)other;
                return result;
            }

            private void Load() {
                loaded = true;

                // A negative ordinal leaves reader null, so MoveNext and GetValue report nothing.
                if (ordinal >= 0) {
					string json = (string)resultSet.GetValue(ordinal);

                    // Null or empty JSON likewise leaves reader null and yields no row.
                    if (!Utilities.IsNullOrEmpty(json)) {
                        reader = new JsonReader();
                        reader.d(true);
                        reader.W(json);
                        reader.H();
                        reader.s(rootPath);

                        // For an array, Advance runs at once so the reader sits on element 0
                        // before the first MoveNext returns. Example: with rootPath "$" and count
                        // 3, rows are read at "$[0]", "$[1]" and "$[2]", and the fourth MoveNext
                        // finds index 3 and returns false.
                        if (reader.w() == 1) {
                            isArray = true;
                            count = reader.ue();
                            index = -1;
                            Advance();
                        } else if (reader.w() == 0)
                        {
                            isArray = false;
                            count = 0;
                            index = -1;
                        }
                    }
                }
            }

            private void Advance() {
                index++;

                // Only arrays move the reader; for a non-array, the index step alone ends the
                // single row.
                if (isArray) {
                    if (index < count) {
                        reader.s(rootPath + "[" + index + "]");
                    }
                }
            }
        }
    }
