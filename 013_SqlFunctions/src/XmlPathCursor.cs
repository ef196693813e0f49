    /*
     * Turns an XML text column of the current source row into rows. Load gives the text to an
     * ArchiveWrapper, and each row passes rootPath with an index appended to SetPassword; an
     * exception there ends the rows. GetValue first searches entries when flags allow. If that
     * gives null or empty and flags allow, it then reads GetPath with the name set through
     * SetPassword. Reset(true) forces a reload from the source row, while Reset(false) only
     * rewinds to before the first row.
     */
    using System;
    using EvdeFen.Sql;

    namespace SqlFunctions
    {
        /*
		 * For Fixed XML Paths
		 */
        internal sealed class XmlPathCursor : ColumnReader
        {
            private IResultSet resultSet;
            private int ordinal;
            private SqlCrossApply crossApply;
            private string rootPath;
            /// <summary>
            /// Taken from the Flags argument: 0 searches both entries and paths, 1 only entries and
            /// 2 only paths. Any other value makes GetValue return null for every name.
            /// </summary>
            private int flags;

            private ArchiveWrapper document;
            private bool loaded;
            private int position;

            private bool exhausted;

            public XmlPathCursor(IResultSet resultSet, int ordinal, SqlCrossApply crossApply) {
                this.resultSet = resultSet;
                this.ordinal = ordinal;
                rootPath = CrossApplyHelper.GetRootPathArgument(crossApply);
                this.crossApply = crossApply;
                flags = CrossApplyHelper.GetFlagsArgument(crossApply);

                if (Utilities.IsNullOrEmpty(rootPath)) {
                    // Default path when RootPath is null or empty.
                    rootPath = "/*/*";
                }
            }

            public void Reset(bool full) {
                if (full) {
                    document = null;
                    loaded = false;
                }

                position = 0;
                this.exhausted = false;
            }

            public bool MovePrevious() {
                bool result = false;
                return result;
            }

            public bool MoveNext() {
                bool result;

                if (!loaded) {
                    Load();
                    result = !this.exhausted;
                } else {
                    Advance();
                    result = !this.exhausted;
                }

                return result;
            }

            public string GetValue(string name) {
                string value, result;

                if (document == null) {
                    result = null;
                } else {
                    value = null;

                    if (!this.exhausted)
                    {
                        if (this.IncludesElements())
                        {
                            value = FindElementValue(name);
                        }

                        if (Utilities.IsNullOrEmpty(value) && this.IncludesAttributes())
                        {
                            value = this.FindPathValue(name);
                        }
                    }

                    result = value;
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

            private bool IncludesElements() {
                bool result = flags == 1 || flags == 0;
                return result;
            }

            private bool IncludesAttributes() {
                bool result = flags == 2 || flags == 0;
                return result;
            }

            /// <summary>
            /// Returns the comment of the first entry whose name equals name under EqualsInvariant,
            /// or null when no entry matches.
            /// </summary>
            private string FindElementValue(string name) {
                int index = 0;

                for (; index < document.GetEntryCount(); index++) {
                    if (Utilities.EqualsInvariant(name, document.GetEntryName(index))) {
                        string value = document.GetEntryComment(index);
                        return value;
                    }
                }

                return null;
            }

            /// <summary>
            /// Any exception gives null for that name. The finally block always sets the indexed
            /// path for the current position back, so later lookups again work from the current
            /// row.
            /// </summary>
            private string FindPathValue(string name) {
				try {
                    document.SetPassword(name);
                    return document.GetPath();
                } catch (Exception) {
                    return null;
                } finally {
                    document.SetPassword(IndexedPath(rootPath, position));
                }
            }

            private void Load() {
                loaded = true;

                if (ordinal >= 0) {
                    position = 0;
                    this.exhausted = false;
                    string xml = (string)resultSet.GetValue(ordinal);
                    // Null or empty XML means no rows: the first MoveNext returns false.
                    this.exhausted = Utilities.IsNullOrEmpty(xml);

                    if (!Utilities.IsNullOrEmpty(xml)) {
                        document = new ArchiveWrapper();
                        document.SetCompressed(true);
                        document.SetArchiveName(xml);
                        document.Commit();
                        // Advance here moves to index 1, so the first MoveNext already sits on the
                        // first row.
                        Advance();
                    }
                }
            }

            private string IndexedPath(string path, int index) {
                string result = path + "[" + index + "]";
                return result;
            }

            private void Advance() {
                position++;

                try {
                    document.SetPassword(IndexedPath(rootPath, position));
                } catch (Exception) {
                    this.exhausted = true;
                }
            }
        }
    }
