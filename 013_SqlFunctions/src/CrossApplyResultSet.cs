    /*
     * Produces the rows of a query with cross applies. For each source row it steps the column
     * readers through their rows and emits one output row per step, fetching the next source row
     * when the readers cannot move on. Output columns come from the value readers, whose order
     * fixes the column indexes. Readers with HasValue read straight from the source, while the
     * others give text that ConvertValue converts to the requested type. The two reader stacks and
     * needNext carry the stepping state between Next calls, and the result set only moves forward.
     */
    using System;
    using System.Data.Common;
    using EvdeFen.Sql;

    namespace SqlFunctions
    {
        /*
		 * Combines each row of the source result set with the rows produced by its cross-apply readers.
		 */
        internal sealed class CrossApplyResultSet : ResultSetBase2
        {
            private IResultSet source;

            private ValueReader[] valueReaders;
            private ColumnReader[] columnReaders;
            /// <summary>
            /// True when the current source row has nothing left and Next must fetch another source
            /// row first.
            /// </summary>
            private bool needNext;
            private ValueStack<ColumnReader> readersToInit;
            private ValueStack<ColumnReader> readersToAdvance;
            /// <summary>
            /// Index of the last row returned by Next; -1 before the first.
            /// </summary>
            private int rowIndex;

            private bool convertDateTimeToGmt;

            public CrossApplyResultSet(IResultSet source, IConnectionExt connectionExt, ValueReader[] valueReaders, ColumnReader[] columnReaders) : base(null, connectionExt, null) {
                this.source = source;
                this.valueReaders = valueReaders;
                this.columnReaders = columnReaders;
                needNext = true;
                readersToInit = new ValueStack<ColumnReader>();
                readersToAdvance = new ValueStack<ColumnReader>();
                rowIndex = -1;
                base.columnInfos = this.BuildColumnInfos();
                convertDateTimeToGmt = connectionExt.GetFlag("convertdatetimetogmt", false);
            }

            public override bool Previous() {
                bool result = false;
                return result;
            }

            public override bool Next() {
                bool fetched;
                bool advanced;

                // On the first call, or after the previous source row ran out, a new source row is
                // fetched; the end of the source ends the result set.
                if (this.needNext) {
                    fetched = FetchSourceRow();

                    if (!fetched) {
                        return false;
                    }
                }

                advanced = this.AdvanceReaders();
                this.needNext = !advanced;

                // Keeps fetching source rows until AdvanceReaders succeeds or the source ends, so
                // a source row for which AdvanceReaders returns false produces no output row.
                while (this.needNext) {
                    advanced = FetchSourceRow();

                    if (advanced) {
                        advanced = this.AdvanceReaders();
                        this.needNext = !advanced;
                    }
                }

                if (advanced) {
                    rowIndex++;
                }

                return advanced;
            }

            public override bool Absolute(int row) {
                bool result = false;
                return result;
            }

            public override void Close() {
                source.Close();
            }

            public override int CurrentRow() {
                int result = rowIndex;
                return result;
            }

            public override int GetRowsAffected() {
                int result = source.GetRowsAffected();
                return result;
            }

            public override void AddNextPageWatcher(INextPageWatcher watcher) {
                source.AddNextPageWatcher(watcher);
            }

            /// <summary>
            /// A new result set over the same source and readers, with rowIndex back at -1 and
            /// fresh stepping state.
            /// </summary>
            public override ResultSetBase2 GetInnerResult() {
                ResultSetBase2 result = new CrossApplyResultSet(source, connection, valueReaders, columnReaders);
                return result;
            }

            protected internal override object ConvertValue(int index, int dataType, int flags) {
                object value;

                // Indexes outside the value readers give null instead of an error.
                if (index >= 0 && index < valueReaders.Length) {
                    ValueReader reader = valueReaders[index];

                    if (reader.HasValue()) {
                        value = reader.ReadValue(source, dataType);
                    } else {
                        string text = reader.GetSourceName(source);

                        // A dataType of -99 is replaced by the type recorded in the column info
                        // for this index.
                        if (dataType == -99) {
                            dataType = base.columnInfos[index].GetDataType();
                        }

                        try {
                            value = this.valueConverter.p(text, dataType, flags, convertDateTimeToGmt);
                        } catch (Exception ex) {
                            // A conversion failure for a type that IsIgnoredType accepts is logged
                            // when a logger exists and becomes null; for any other type the
                            // exception propagates.
                            if (this.IsIgnoredType(dataType)) {
                                if (connection != null) {
                                    ILogger logger = connection.GetLogger();

                                    if (logger != null) {
                                        logger.Log(0, "", ExceptionFormatter.L(ex));
                                    }
                                }

                                value = null;
                            } else {
                                throw ex;
                            }
                        }
                    }
                } else {
                    value = null;
                }

                return value;
            }

            /// <summary>
            /// Builds one ColumnInfo per value reader in the same order, so ConvertValue's index
            /// lines up with base.columnInfos.
            /// </summary>
            private ColumnInfo[] BuildColumnInfos() {
                ColumnInfo[] infos = new ColumnInfo[valueReaders.Length];

                for (int i = 0; i < infos.Length; i++) {
                    infos[i] = valueReaders[i].GetColumnInfo();
                }

                return infos;
            }

            /// <summary>
            /// Takes readers from readersToAdvance with D until one moves; that reader is handed
            /// back to readersToAdvance and true is returned. A reader that cannot move is rewound
            /// with Reset(false) and handed to readersToInit, so it starts again from its first
            /// row. False means no pending reader could move, which ends the current source row.
            /// </summary>
            private bool AdvancePendingReaders() {
                for (;
                    !readersToAdvance.r();) {
                    ColumnReader reader = readersToAdvance.D();
                    bool moved = reader.MoveNext();

                    if (moved) {
                        readersToAdvance.p(reader);
                        return true;
                    }

                    reader.Reset(false);
                    this.readersToInit.p(reader);
                }

                return false;
            }

            /// <summary>
            /// Each reader taken from readersToInit gets MoveNext and, if it moved, is handed to
            /// readersToAdvance. When readersToInit.r() is true at the start, a pending reader is
            /// advanced first. A reader that cannot move is rewound, handed back to readersToInit
            /// and a pending reader is advanced instead; if none can move, false is returned.
            /// </summary>
            private bool AdvanceReaders() {
                ColumnReader reader;
                bool moved;

                if (this.readersToInit.r()) {
                    if (!AdvancePendingReaders()) {
                        return false;
                    }
                }

                for (;
                    this.readersToInit.A() > 0;) {
                    reader = this.readersToInit.D();
                    moved = reader.MoveNext();

                    if (!moved) {
                        reader.Reset(false);
                        this.readersToInit.p(reader);

                        if (!AdvancePendingReaders()) {
                            return false;
                        }

                        continue;
                    }

                    readersToAdvance.p(reader);
                }

                return true;
            }

            /// <summary>
            /// Fully resets every column reader so each reloads from the new source row, and hands
            /// them to readersToInit from last to first after both stacks are passed to f. Returns
            /// whether the source had another row; needNext is cleared here and Next sets it again
            /// if needed.
            /// </summary>
            private bool FetchSourceRow() {
                needNext = false;
                bool fetched = source.Next();
                this.readersToInit.f();
                readersToAdvance.f();

                for (int i = columnReaders.Length - 1; i >= 0; i--) {
                    columnReaders[i].Reset(true);
                    this.readersToInit.p(columnReaders[i]);
                }

                return fetched;
            }
        }
    }
