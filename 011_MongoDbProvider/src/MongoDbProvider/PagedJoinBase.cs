/*
 * Runs one stage of a chained, paged join over a data source that subclasses open and read through
 * the abstract result methods, with each stage handing its rows to a downstream stage held in
 * child. The caller sets limits with SetPaging, links stages with SetParent, and then calls
 * Initialize on the first stage, which opens its source and initializes the rest of the chain with
 * the combined column list. HasJoinedRows drives the unjoined first stage: RunJoin reads its rows
 * one at a time and hands them to the child stages, where each joined stage combines a parent row
 * with its own source rows; the first stage then groups, filters, numbers and limits the results
 * in resultRows. Outer-join stages record matched and unmatched rows and emit the leftovers
 * through CollectPendingRows. CanAdvance and FillBuffer step joined stages through buffered blocks
 * of their source, and RowPacer tunes the block size from timing samples.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;


namespace MongoDbProvider {

    internal abstract class PagedJoinBase<TResult> : IPageProvider, IPageState {

        /// <summary>
        /// Current number of rows fetched
        /// </summary>
        private int fetchedRows = 0;
        /// <summary>
        /// Running number given to ungrouped rows in GroupRows; RunJoin resets it to 0 when restart
        /// is set.
        /// </summary>
        private int rowSequence = 0;
        /// <summary>
        /// Intermediate data result
        /// </summary>
        private TResult result = default(TResult);

        /// <summary>
        /// Source table of this stage; passed to OpenResult and XM, and its alias selects the join
        /// filter in FindJoinFilter.
        /// </summary>
        private EvdeFen.Sql.SqlTable table = null;
        /// <summary>
        /// Join type with previous joined table
        /// </summary>
        private EvdeFen.Sql.JoinType joinType;

        /// <summary>
        /// First join-bearing key node whose table alias equals this table's alias; when set,
        /// JoinRows keeps only combined rows for which it evaluates to MatchState.Skipped.
        /// </summary>
        private IColumnNode joinFilter = null;

        /// <summary>
        /// Keys are row CG() hashes and values are the shared rowMarker, so two rows with equal
        /// hashes count as the same row; PrepareOuterJoin allocates these only for join types that
        /// need them, and null means no tracking.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, object> matchedParents;
        private System.Collections.Generic.Dictionary<int, object> matchedChildren;
        /// <summary>
        /// Parents that produced no joined row so far; MarkMatched removes a parent again when a
        /// later buffered block matches it.
        /// </summary>
        private
        PendingRowMap unmatchedParents;

        /// <summary>
        /// 每次获取的行数
        /// </summary>
        private int fetchSize = 100;
        /// <summary>
        /// Row count at which the unjoined stage stops reading for this RunJoin call (unless
        /// fetchAll); SetPaging asserts it is at least 10.
        /// </summary>
        private int minRows;
        /// <summary>
        /// Specify getting all available row set
        /// </summary>
        private bool fetchAll = false;
        /// <summary>
        /// 是否获得全部已有结果集
        /// </summary>
        private bool takeAllGroups;
        /// <summary>
        /// Set by HasJoinedRows(reset); a true value makes RunJoin restart rowSequence and rewind
        /// or advance the chain from the beginning.
        /// </summary>
        private bool restart = false;

        /// <summary>
        /// 是否要遍历所有子页
        /// </summary>
        private bool traverseAllPages = false;
        /// <summary>
        /// 是否因为条件判等过滤而跳出得循环
        /// </summary>
        private bool filterBreak = false;
        /// <summary>
        /// Does intermediate data result support paging
        /// </summary>
        private bool freshResult = false;
        /// <summary>
        /// 抽象对象化表格
        /// </summary>
        private CursorBuilder cursorBuilder;
        /// <summary>
        /// the columns which will be mapped from this table
        /// </summary>
        private EvdeFen.Sql.ColumnInfo[] tableColumns = null;
        /// <summary>
        /// Columns produced by earlier stages; they go to OpenResult and RowBuffer2 and form the
        /// front of the list given to child.Initialize.
        /// </summary>
        private EvdeFen.Sql.ColumnInfo[] parentColumns = null;
        /// <summary>
        /// Primary key for join condition
        /// </summary>
        private ItemList<IColumnNode> keyNodes;
        /// <summary>
        /// 父表模糊主键
        /// </summary>
        private IColumnNode parentKey;
        /// <summary>
        /// Primary key for select list
        /// </summary>
        private ItemList<IColumnNode> parentKeyColumns = new ItemList<IColumnNode>();
        /// <summary>
        /// 子表主键
        /// </summary>
        private IColumnNode childKey;
        /// <summary>
        /// columns for select list
        /// </summary>
        private ItemList<IColumnNode> selectColumns = new ItemList<IColumnNode>();
        /// <summary>
        /// primary key count without null key;
        /// </summary>
        private int keyCount = -1;
        /// <summary>
        /// 一行主键和非主键列数之和
        /// </summary>
        private int columnCount;
        /// <summary>
        /// Offset at which this stage's own cells start in a combined row; CombineRow uses it to
        /// pad the parent side with nulls.
        /// </summary>
        private int parentColumnCount;

        /// <summary>
        /// One list reused by every call; RunJoin and FlushGroups clear it, so a list returned by
        /// GetResultRows changes on the next call and must be copied to be kept.
        /// </summary>
        private ItemList<IRowList> resultRows = new ItemList<IRowList>();
        /// <summary>
        /// 子表
        /// </summary>
        private IPageState child;

        /// <summary>
        /// Created by PrepareGrouping only when key nodes require grouping; while null, GroupRows
        /// emits numbered rows directly.
        /// </summary>
        private IGroupMap groupMap = null;
        /// <summary>
        /// Exists only when a child key was split off in Initialize; ApplyChildGrouping merges
        /// result rows into it by that key.
        /// </summary>
        private IMap<IOrderedList, IRowList> groupedRows;

        /// <summary>
        /// Cache for GetColumns, built on first call and returned unchanged afterwards.
        /// </summary>
        private EvdeFen.Sql.ColumnInfo[] keyColumns = null;

        /// <summary>
        /// 缓存
        /// </summary>
        private RowBuffer2 rowBuffer = null;
        /// <summary>
        /// 该表不需要遍历其所有数据
        /// </summary>
        private bool childPageable = false;
        /// <summary>
        /// When true, the first FlushGroups that finds no groups feeds one all-null padded row
        /// through GroupRows, so grouping still yields output with no input rows; it is then
        /// cleared.
        /// </summary>
        private bool padPending = false;

        /// <summary>
        /// Row budget left for this pass: int.MaxValue means unlimited, HasJoinedRows(true) sets it
        /// to limit plus offset, and CountRow decrements it without going below 0.
        /// </summary>
        private int remaining = int.MaxValue;
        /// <summary>
        /// -1 means unset; only the first stage keeps real values, because SetPaging passes -1 to
        /// child stages.
        /// </summary>
        private int limit = -1;
        private int offset = -1;

        private ProgressTracker progress;

        /// <summary>
        /// Created only for joined stages, the only ones whose CanAdvance path reaches FillBuffer.
        /// </summary>
        private RowPacer pacer = null;

        /// <summary>
        /// 关系图管理对象
        /// </summary>
        private IRowSetBuilder builder;
        /// <summary>
        /// 获取数据映射列
        /// </summary>
        protected abstract EvdeFen.Sql.ColumnInfo[] ResolveColumns(TResult p0, IRowSetBuilder p1);
        /// <summary>
        /// 清除资源
        /// </summary>
        protected abstract void CloseResult(TResult p0);
        /// <summary>
        /// Create intermediate data result with remote statement
        /// </summary>
        protected abstract TResult OpenResult(IRowSetBuilder p0, EvdeFen.Sql.SqlTable p1, EvdeFen.Sql.ColumnInfo[] p2, int p3);
        protected abstract void ResetResult(TResult p0);
        /// <summary>
        /// Fetch to read next result from intermediate data result
        /// </summary>
        protected abstract IRowList FetchRow(TResult p0, IRowList p1);
        /// <summary>
        /// Reached only through CountSourceRows and CountAllSourceRows, and only when the result
        /// supports paging.
        /// </summary>
        protected abstract int CountRows(TResult p0);
        protected abstract int CountTotalRows(TResult p0);
        protected abstract void SetPageWatcher(TResult p0, EvdeFen.Sql.INextPageWatcher p1);

        /// <summary>
        /// The stage starts with no result; Initialize opens it, and SetPaging and SetParent must
        /// come before that.
        /// </summary>
        protected PagedJoinBase(EvdeFen.Sql.SqlTable sqlTable, EvdeFen.Sql.JoinType type, ProgressTracker tracker) {
            this.table = sqlTable;
            joinType = type;
            if (IsJoined()) {
                pacer = new RowPacer();
            }
            progress = tracker;
        }

        /// <summary>
        /// Exactly zero marks the end, since remaining starts at int.MaxValue or at limit plus
        /// offset and CountRow stops at 0.
        /// </summary>
        private bool LimitReached() {
            return remaining == 0;
        }

        /// <summary>
        /// Charges each output row against the budget once, at the level that emits it. GroupRows
        /// passes (true, true) and is charged only when neither groupMap nor groupedRows exists.
        /// FlushGroups passes (false, true) and is charged unless groupedRows exists, in which case
        /// ApplyChildGrouping's (false, false) does the charging.
        /// </summary>
        private void CountRow(bool grouped, bool keyed) {
            if (groupMap != null && grouped) {
                return;
            } else if (groupedRows != null && keyed) {
            } else {
                if (remaining > 0) {
                    remaining--;
                }
            }
        }
        /// <summary>
        /// Used when the limit can be met by whole groups: once groupMap holds exactly limit
        /// groups, all of them are emitted numbered from 1 and remaining drops to 0. For example,
        /// with limit 5 the fifth new group returns five rows and stops the pass.
        /// </summary>
        private ItemList<IRowList> TakeCompleteGroups() {
            if (takeAllGroups && groupMap.dW().Count == limit) {
                ItemList<IRowList> rows = new ItemList<IRowList>();
                int index = 0;
                System.Collections.Generic.IEnumerator<IGroupedRows> groups = groupMap.dy().GetEnumerator();
                try {
                    while (groups.MoveNext()) {
                        IGroupedRows group = groups.Current;
                        group.CC(++index);
                        rows.Add(group);
                    }
                } finally {
                    if (groups != null) {
                        groups.Dispose();
                    }
                }
                groupMap.Clear();
                remaining = 0;
                return rows;
            } else {
                return null;
            }
        }

        /// <summary>
        /// With fetchAll the threshold is int.MaxValue, so in practice only the limit or an
        /// exhausted source stops the read loop.
        /// </summary>
        private bool HasEnoughRows() {
            return this.GetResultRows().MW() >= (fetchAll ? int.MaxValue : minRows);
        }


        /// <summary>
        /// An unjoined stage passes its single source row through, and a null row (source
        /// exhausted) becomes a null result that ends RunJoin's loop. A joined stage reads every
        /// remaining source row for this parent, keeps combinations that pass joinFilter, and
        /// records matches for outer-join bookkeeping.
        /// </summary>
        private ItemList<IRowList> JoinRows(IRowList parentRow, IRowList childRow) {
            AssertHelper.Assert(joinType == EvdeFen.Sql.JoinType.NONE || parentRow != null);
            if (joinType == EvdeFen.Sql.JoinType.NONE) {
                if (childRow == null) {
                    return null;
                }
                ItemList<IRowList> rows = new ItemList<IRowList>();
                rows.Add(childRow);
                return rows;
            } else {
                ItemList<IRowList> rows = new ItemList<IRowList>();
                while (childRow != null) {
                    progress.v();
                    IRowList joined = CombineRow(parentRow, childRow);
                    if (joinFilter == null || joinFilter.MP(joined).Equals(MatchState.Skipped)) {
                        rows.Add(joined);
                        MarkMatched(parentRow, childRow);
                    }
                    childRow = NextRow();
                }
                // No child row survived the filter, so the parent is a candidate for outer or
                // anti-join output later.
                if (rows.MW() == 0) {
                    MarkUnmatched(parentRow);
                }
                // Anti-join output comes only from unmatchedParents via CollectPendingRows, so
                // matched combinations are dropped here after being recorded.
                if (joinType == EvdeFen.Sql.JoinType.LEFT_ANTI) {
                    rows.Clear();
                }
                return rows;
            }
        }

        /// <summary>
        /// With no child, the parent row is extended by columnCount FillMode.Null cells; with no
        /// parent, the child row gets parentColumnCount null cells through Cs; otherwise the
        /// child's cells are added to the parent row through CM.
        /// </summary>
        private IRowList CombineRow(IRowList parentRow, IRowList childRow) {
            if (childRow == null) {
                parentRow = parentRow.Cj();
                for (int i = 0; i < columnCount; ++i) {
                    parentRow.CX(FillMode.Null);
                }
            } else if (parentRow == null) {
                parentRow = childRow.Cj();
                for (int i = 0; i < parentColumnCount; ++i) {
                    parentRow.Cs(FillMode.Null);
                }
            } else {
                parentRow = parentRow.Cj();
                parentRow.CM(childRow);
            }
            return parentRow;
        }

        private void ResetSource(IRowList row) {
            try {
                // A buffered block replaces the live source for joined stages, so the buffer
                // handles rewinding for this parent row.
                if (rowBuffer != null) {
                    rowBuffer.n(row);
                    return;
                }
                // Applying the child's filter before reopening puts that filter text into the new
                // query for this table.
                if (NeedsReopen()) {
                    ApplyJoinFilter();
                    OpenSource(false);
                }
                ResetResult(result);
                // Keeps sequence numbers from NextRow restarting at 1 after every rewind.
                fetchedRows = 0;
            } catch (System.Exception) {
                throw;
            }
        }

        /// <summary>
        /// Reads from the buffered block when one is attached, otherwise from the live result,
        /// stamping rows 1, 2, 3 and so on since the last reset.
        /// </summary>
        private IRowList NextRow() {
            try {
                if (rowBuffer != null) {
                    return rowBuffer.L();
                }
                // Once anything is read, the result is no longer fresh, so the next ResetSource
                // must rewind or reopen it.
                freshResult = false;
                return FetchRow(result, new SequencedRow(++fetchedRows));
            } catch (System.Exception) {
                throw;
            }
        }
        /**
         * 可否分页
         */

        private bool SupportsPaging() {
            return result is EvdeFen.Sql.IPageResult && ((EvdeFen.Sql.IPageResult)(result)).IsPagingSupport();
        }

        /// <summary>
        /// An unread result needs nothing, a non-paging one must be reopened, and a paging one is
        /// reopened only when MoveToFirstPage reports false.
        /// </summary>
        private bool NeedsReopen() {
            if (freshResult) {
                return false;
            } else if (!SupportsPaging()) {
                return true;
            }
            return !((EvdeFen.Sql.IPageResult)(result)).MoveToFirstPage();
        }

        /// <summary>
        /// Falls back to 1 when paging is unsupported or the reported size is not positive.
        /// </summary>
        private int GetCacheSize() {
            if (SupportsPaging()) {
                int size;
                if ((size = ((EvdeFen.Sql.IPageResult)(result)).GetCacheSize()) > 0) {
                    return size;
                }
            }
            return 1;
        }
        private void SetCacheSize(int size) {
            if (SupportsPaging()) {
                ((EvdeFen.Sql.IPageResult)(result)).SetCacheSize(size);
            }
        }

        /// <summary>
        /// -1 marks "no paging"; FillBuffer ignores the count in that case because its loop tests
        /// available only when paging.
        /// </summary>
        private int CountSourceRows() {
            try {
                return !SupportsPaging() ? -1 : CountRows(result);
            } catch (System.Exception) {
                throw;
            }
        }

        private int CountAllSourceRows() {
            try {
                return !SupportsPaging() ? ((int)(-1)) : this.CountTotalRows(result);
            } catch (System.Exception) {
                throw;
            }
        }

        /// <summary>
        /// Reads one source row (all matching ones for a joined stage), joins them, and runs them
        /// through the downstream stages. Null and empty results are returned as they are, so the
        /// caller can tell an exhausted source from a row that joined to nothing.
        /// </summary>
        private ItemList<IRowList> FetchJoined(IRowList parentRow, bool reset) {
            if (reset) {
                ResetSource(parentRow);
            }
            IRowList childRow = NextRow();
            ItemList<IRowList> joined = JoinRows(parentRow, childRow);
            if (joined == null || joined.MW() == 0) {
                return joined;
            }
            ItemList<IRowList> rows = new ItemList<IRowList>();
            // The child returns its own reused resultRows, which is cleared on its next call, so
            // the rows are copied into a fresh list.
            rows.O(child == null ? joined : child.RunJoin(joined));
            return rows;
        }

        /// <summary>
        /// Without key nodes the rows pass through untouched and uncounted. Otherwise the nodes
        /// from the end down to keyCount decide whether a row is kept and which group chain it
        /// belongs to, and the row is placed either into groupMap entries (one per chain key) or
        /// into the returned list with the next rowSequence number.
        /// </summary>
        private ItemList<IRowList> GroupRows(ItemList<IRowList> rows, bool padding) {
            if (keyNodes.get_Count() == 0) {
                return rows;
            }
            ItemList<IRowList> grouped = new ItemList<IRowList>();

            ItemEnumerator<IRowList> enumerator = rows.c();
            try {
                while (enumerator.MoveNext()) {
                    IRowList row = enumerator.get_Current();
                    if (LimitReached()) {
                        break;
                    }
                    IChainedList chain = null;
                    bool matched = true;
                    // Stops at the first node whose MatchState is not Skipped; a padded row
                    // (padding true) passes regardless so it can seed empty output.
                    for (int i = keyNodes.get_Count() - 1; i >= keyCount && matched; i--) {
                        IColumnNode node = keyNodes.get_Item(i);
                        // Join-bearing nodes are applied in JoinRows by the stage whose table
                        // alias they carry, not here.
                        if (node.HasJoin()) {
                            continue;
                        }
                        IObjectNode value = node.MP(row);
                        if (node.MU() || node.Mf()) {
                            chain = (IChainedList)value;
                            node.MI(groupMap);
                        } else {
                            AssertHelper.Assert(value is MatchState);
                            matched = (padding || value.Equals(MatchState.Skipped));
                        }
                    }
                    if (!matched) {
                        continue;
                    }
                    IRowList target = null;
                    ItemList<object[]> entries = null;
                    if (groupMap != null) {
                        if (chain == null) {
                            // Without a chain, every kept row goes into the entry under the null
                            // key.
                            IGroupedRows entry = new RowEntry(row.CA(), true, (IChainedList)null);
                            groupMap.XK(null, entry);
                            target = entry;
                        } else {
                            // One entry is created for each key the chain yields (CA(true), then
                            // CA(false) until null); a chain with no keys drops the row.
                            IChainedList key = chain.CA(true);
                            while (key != null) {
                                if (entries == null) {
                                    entries = new ItemList<object[]>();
                                }
                                IGroupedRows entry = new RowEntry(row.CA(), true, key);
                                groupMap.XK(key, entry);
                                ItemList<object[]> pending = entries;
                                object[] pair = new object[]{ key, entry };
                                pending.Add(pair);
                                target = entry;
                                key = chain.CA(false);
                            }
                            if (target == null) {
                                continue;
                            }
                        }
                    } else {
                        SequencedRow sequenced = new SequencedRow(row.CA());
                        sequenced.CC(++rowSequence);
                        target = sequenced;
                        grouped.Add(target);
                    }
                    // Each chain key gets its own copy of the key cells, so join contexts in
                    // CopyNodes are bound to the matching group.
                    if (chain == null || entries == null) {
                        CopyKeys(row, target, chain, padding);
                    } else {
                        ItemEnumerator<object[]> pairs = entries.c();
                        try {
                            while (pairs.MoveNext()) {
                                object[] pair = pairs.get_Current();
                                chain = (IChainedList)pair[0];
                                target = (IGroupedRows)pair[1];
                                CopyKeys(row, target, chain, padding);
                            }
                        } finally {
                            if (pairs != null) {
                                pairs.Dispose();
                            }
                        }
                    }
                    this.CountRow(true, true);
                    // The grouped list is always empty while groupMap exists, so an early return
                    // of complete groups loses no rows.
                    ItemList<IRowList> complete = TakeCompleteGroups();
                    if (complete != null) {
                        return complete;
                    }
                }
            } finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            return grouped;
        }

        /// <summary>
        /// Cell layout of a grouped row: the first keyCount key nodes, then selectColumns, then
        /// parentKeyColumns. With keyCount 2, three select columns and one parent key column, that
        /// is cells 0–1, 2–4 and 5, matching the Me positions assigned in PrepareGrouping.
        /// </summary>
        private void CopyKeys(IRowList source, IRowList target, IChainedList chain, bool padding) {
            CopyNodes(source, target, keyNodes, keyCount, 0, groupMap, chain, padding);
            CopyNodes(source, target, selectColumns, selectColumns.MW(), keyCount, groupMap, chain, padding);
            CopyNodes(source, target, parentKeyColumns, parentKeyColumns.MW(), keyCount + selectColumns.MW(), groupMap, chain, padding);
        }

        /// <summary>
        /// Nodes flagged by MP() first receive the group map's oP result for this chain and their
        /// target index before being evaluated into the target row.
        /// </summary>
        private void CopyNodes(IRowList source, IRowList target, ItemList<IColumnNode> nodes, int count, int start, IGroupMap map, IChainedList chain, bool padding) {
            for (int i = 0; i < count; ++i) {
                IColumnNode node = nodes.get_Item(i);
                if (node.MP()) {
                    ((IJoinContext)(node)).yl(map.oP(chain), i + start, padding);
                }
                IObjectNode value = node.MP(source);
                target.CX(value);
            }
        }

        /// <summary>
        /// Must run before Initialize, which passes limit and offset to the builder through Xy.
        /// Child stages get -1 for both, so only the first stage applies limit and offset.
        /// </summary>
        public void SetPaging(int maxRows, int skipRows, int minimumRows, int batchSize) {
            limit = maxRows;
            offset = skipRows;
            this.minRows = minimumRows;
            fetchSize = batchSize;
            AssertHelper.Assert(this.minRows >= 10);
            if (child != null)
                child.SetPaging(-1, -1, minimumRows, batchSize);
        }
        /// <summary>
        /// An unjoined stage reads its source and pushes each row down the chain, while joined
        /// stages (the else branch) join every given parent row. The outer loop repeats until
        /// FlushGroups reports rows or completion, and the inner loop advances the child chain to
        /// its next buffered block whenever this source is exhausted without reaching minRows.
        /// </summary>
        public ItemList<IRowList> RunJoin(ItemList<IRowList> parentRows) {
            resultRows.Clear();
            if (restart)
                rowSequence = 0;
            if (LimitReached())
                return this.GetResultRows();
            if (joinType == EvdeFen.Sql.JoinType.NONE) {
                bool reset = restart;
                // If the previous call stopped early (filterBreak), reading resumes where it left
                // off; otherwise the pageable child chain is asked to move to, or restart at, its
                // next block.
                if (childPageable && !filterBreak) {
                    reset = CanAdvance(restart);
                }
                do {
                    filterBreak = false;
                    do {
                        ItemList<IRowList> rows = FetchJoined(null, reset);
                        while (rows != null) {
                            progress.v();
                            this.GetResultRows().O(GroupRows(rows, false));
                            // filterBreak records an early stop, which prevents a rewind on the
                            // next pass and limits FlushGroups to a partial flush.
                            if (LimitReached() || (!IsJoined() && HasEnoughRows())) {
                                filterBreak = true;
                                break;
                            }
                            rows = FetchJoined(null, false);
                        }
                        // Only a fully consumed source is rewound before the next child block is
                        // joined.
                        reset = !filterBreak;
                    } while (childPageable && !HasEnoughRows() && !LimitReached() && CanAdvance(false));
                    // An empty pass emits the outer-join leftovers (unmatched parents and
                    // children), which go through the same grouping.
                    if (this.GetResultRows().MW() == 0) {
                        this.GetResultRows().O(GroupRows(CollectPendingRows(), false));
                    }
                } while (!FlushGroups(!filterBreak));
                ApplyChildGrouping();
            } else {
                ItemEnumerator<IRowList> parents = parentRows.c();
                try {
                    while (parents.MoveNext()) {
                        IRowList parentRow = parents.get_Current();
                        this.GetResultRows().O(FetchJoined(parentRow, true));
                    }
                } finally {
                    if (parents != null)
                        ((System.IDisposable)parents).Dispose();
                }
            }
            return this.GetResultRows();
        }

        /// <summary>
        /// Rows that exist only because of outer joins: unmatched parents padded with nulls and
        /// unmatched children padded on the parent side. They are pushed through the downstream
        /// stages (over every child block when the chain is pageable), followed by the child's own
        /// leftovers. Each collector nulls its tracking, so a second call yields nothing from this
        /// stage.
        /// </summary>
        public ItemList<IRowList> CollectPendingRows() {
            ItemList<IRowList> rows = new ItemList<IRowList>();
            rows.O(this.CollectUnmatchedParents());
            rows.O(this.CollectUnmatchedChildren());
            if (child != null) {
                ItemList<IRowList> joined = new ItemList<IRowList>();
                if (rows.MW() > 0) {
                    bool pageable = IsJoined() && child.CanAdvance(true);
                    do {
                        joined.O(child.RunJoin(rows));
                    } while (pageable && child.CanAdvance(false));
                }
                joined.O(child.CollectPendingRows());
                rows = joined;
            }
            return rows;
        }

        /// <summary>
        /// Appends this stage's columnCount null cells and then recurses, so the row ends up as
        /// wide as the rest of the chain.
        /// </summary>
        public IRowList PadRow(IRowList row) {
            for (int i = 0; i < columnCount; ++i) {
                row.CX(new LiteralValue((object)null));
            }
            return child == null ? row : child.PadRow(row);
        }

        /// <summary>
        /// Classifies the key nodes as join-bound (MP), grouping (MU), flagged grouping (Mt) or
        /// sorting (Mf), assigns cell positions to the select and parent key columns after
        /// keyCount, and from those counts decides whether grouping, padding and early group
        /// completion apply.
        /// </summary>
        private void PrepareGrouping() {
            int joinKeys = 0;
            int groupKeys = 0;
            int flaggedKeys = 0;
            int sortKeys = 0;
            IColumnNode lastKey = null;
            ItemEnumerator<IColumnNode> keys = keyNodes.c();
            try {
                while (keys.MoveNext()) {
                    IColumnNode node = keys.get_Current();
                    node.Visit(builder);
                    if (node.MP()) {
                        joinKeys++;
                        traverseAllPages = traverseAllPages || ((IJoinContext)(node)).CM();
                    }
                    if (node.MU()) {
                        groupKeys++;
                        if (node.Mt())
                            flaggedKeys++;
                        else
                            lastKey = node;
                    }
                    if (node.Mf())
                        sortKeys++;
                }
            } finally {
                if (keys != null)
                    ((System.IDisposable)keys).Dispose();
            }
            int position = keyCount;
            if (this.childKey != null) {
                groupedRows = new GroupedRowMap<IOrderedList, IRowList>();
                ItemEnumerator<IColumnNode> columns = selectColumns.c();
                try {
                    while (columns.MoveNext()) {
                        IColumnNode column = columns.get_Current();
                        column.Me(position++);
                    }
                } finally {
                    if (columns != null)
                        ((System.IDisposable)columns).Dispose();
                }
                this.childKey.Visit(builder);
            }
            if (parentKey != null) {
                ItemEnumerator<IColumnNode> columns = parentKeyColumns.c();
                try {
                    while (columns.MoveNext()) {
                        IColumnNode column = columns.get_Current();
                        column.Me(position++);
                        if (column.MP())
                            joinKeys++;
                    }
                } finally {
                    if (columns != null)
                        ((System.IDisposable)columns).Dispose();
                }
                parentKey.Visit(builder);
            }
            // A parent key alone, with no join or grouping keys, still needs groupMap so that
            // FlushGroups can filter by it.
            bool parentOnly = joinKeys == 0 && groupKeys == 0 && parentKey != null;
            if ((joinKeys > 0 || groupKeys > 0 || sortKeys > 0 || parentOnly)) {
                // Groups can be finished early only when there is a limit, the keys are plain
                // grouping keys with an independent last key, and no parent key is present; later
                // rows could otherwise still change or add groups.
                bool completeGroups = limit >= 0 && groupKeys > 0 && joinKeys == 0 && sortKeys == 0 && IsIndependentKey(lastKey) && parentKey == null;
                if (completeGroups) {
                    // Only all-inner downstream joins guarantee that CollectPendingRows adds no
                    // further rows after the groups are taken.
                    takeAllGroups = child == null || child.IsInnerChain();
                }
                // Flagged grouping keys allow stopping at minRows, but sorting then cannot be
                // honoured and is rejected.
                fetchAll = flaggedKeys == 0;
                if (!fetchAll && (sortKeys > 0)) {
                    throw new System.Exception("ORDER BY cannot be used in this expression.");
                }
                groupMap = new DeferredRowStore();
            }
            padPending = joinKeys > 0 && groupKeys == 0 || parentOnly;
        }

        /// <summary>
        /// Right and full joins track matched children so that unmatched ones can be emitted later;
        /// left, full and anti joins track parents.
        /// </summary>
        private void PrepareOuterJoin() {
            if (joinType == EvdeFen.Sql.JoinType.RIGHT || joinType == EvdeFen.Sql.JoinType.FULL) {
                matchedChildren = new System.Collections.Generic.Dictionary<int, object>();
            }
            if (joinType == EvdeFen.Sql.JoinType.LEFT || joinType == EvdeFen.Sql.JoinType.FULL || joinType == EvdeFen.Sql.JoinType.LEFT_ANTI) {
                unmatchedParents = new PendingRowMap();
                matchedParents = new System.Collections.Generic.Dictionary<int, object>();
            }
        }

        /// <summary>
        /// Callers pass an already incremented counter and the row receives one more: the first
        /// group passes 1 and gets CC(2).
        /// </summary>
        private void AddResult(IRowList row, int sequence, bool grouped) {
            row.CC(++sequence);
            this.GetResultRows().Add(row);
            this.CountRow(false, grouped);
        }

        /// <summary>
        /// Moves groups from groupMap into resultRows and returns true when RunJoin should stop
        /// looping. A partial flush emits only groups whose dX() is false; a full flush, or a
        /// reached limit, emits all of them and passes null rather than the flushed keys to oU.
        /// </summary>
        private bool FlushGroups(bool flushAll) {
            if (groupMap == null || groupMap.dh()) {
                // An empty map with padPending gets one padded row, so aggregates over an empty
                // input still give a group.
                if (padPending) {
                    IRowList padded = PadRow(new SequencedRow(0));
                    ItemList<IRowList> rows = new ItemList<IRowList>();
                    rows.Add(padded);
                    GroupRows(rows, true);
                } else {
                    return true;
                }
            }
            padPending = false;
            this.GetResultRows().Clear();
            ItemList<IChainedList> flushed = new ItemList<IChainedList>();
            int sequence = 0;
            try {
                // The simple path applies when no join context needs every page and no parent or
                // child key applies.
                if (!(traverseAllPages || parentKey != null || this.childKey != null)) {
                    System.Collections.Generic.IEnumerator<IGroupedRows> groups = groupMap.dy().GetEnumerator();
                    try {
                        while (groups.MoveNext()) {
                            IGroupedRows group = groups.Current;
                            if (!group.dX() || flushAll) {
                                if (LimitReached()) {
                                    flushAll = true;
                                    break;
                                }
                                flushed.Add(group.dM());
                                this.AddResult((IRowList)(group), ++sequence, true);
                            }
                        }
                    } finally {
                        if (groups != null) {
                            groups.Dispose();
                        }
                    }
                    return flushAll || this.GetResultRows().MW() > 0;
                } else {
                    System.Collections.Generic.IEnumerator<IGroupedRows> groups = groupMap.dy().GetEnumerator();
                    try {
                        while (groups.MoveNext()) {
                            IGroupedRows group = groups.Current;
                            if (!group.dX() || flushAll) {
                                if (LimitReached()) {
                                    flushAll = true;
                                    break;
                                }
                                flushed.Add(group.dM());
                                // Join-bound output key nodes are evaluated against the finished
                                // group before it is emitted.
                                for (int i = 0; i < keyCount; ++i) {
                                    IColumnNode node = keyNodes.get_Item(i);
                                    if (node.MP())
                                        node.MU((IRowList)(group));
                                }
                                if (parentKey == null) {
                                    this.AddResult((IRowList)(group), ++sequence, true);
                                } else if (parentKey.MU((IRowList)(group)).Equals(MatchState.Skipped)) {
                                    int removable = parentKeyColumns.MW();
                                    for (int i = group.Count - 1; i >= 0 && removable > 0; i--) {
                                        group.RemoveAt(i);
                                        removable--;
                                    }
                                    this.AddResult((IRowList)(group), ++sequence, true);
                                }
                            }
                        }
                    } finally {
                        if (groups != null) {
                            groups.Dispose();
                        }
                    }
                }
                return flushAll || this.GetResultRows().MW() > 0;
            } finally {
                groupMap.oU(flushAll ? null : flushed);
            }
        }

        /// <summary>
        /// Merges result rows that share a childKey value through XA and renumbers them, charging
        /// each merged row against the limit. By this point any parent key cells are gone, so the
        /// select-column cells are the last ones.
        /// </summary>
        private void ApplyChildGrouping() {
            if (this.childKey == null) {
                return;
            }
            try
            {
                ItemEnumerator<IRowList> rows = this.GetResultRows().c();
                try {
                    while (rows.MoveNext()) {
                        IRowList row = rows.get_Current();
                        // The key must be read before the select-column cells it may depend on are
                        // removed.
                        KeyedRow key = (KeyedRow)this.childKey.MU(row);
                        for (int count = selectColumns.MW(), i = row.Count - 1; i >= 0 && count > 0; i--) {
                            row.RemoveAt(i);
                            count--;
                        }
                        groupedRows.XA(key, row);
                    }
                }
                finally
                {
                    if (rows != null)
                        ((System.IDisposable)rows).Dispose();
                }

                this.GetResultRows().Clear();
                int sequence = 0;
                System.Collections.Generic.IEnumerator<IRowList> groups = groupedRows.dy().GetEnumerator();
                try {
                    while (groups.MoveNext()) {
                        IRowList group = groups.Current;
                        if (LimitReached()) {
                            break;
                        }
                        this.AddResult(group, ++sequence, false);
                    }
                } finally {
                    if (groups != null) {
                        groups.Dispose();
                    }
                }
            } finally {
                // Emptied in finally, so merged rows never carry into the next pass even when
                // something throws.
                groupedRows.Clear();
            }
        }

        /// <summary>
        /// Once matched, a parent leaves unmatchedParents, because a parent that found nothing in
        /// one buffered block may match in a later one.
        /// </summary>
        private void MarkMatched(IRowList parentRow, IRowList childRow) {
            if (matchedChildren != null) {
                int childHash = childRow.CG();
                if (!matchedChildren.ContainsKey(childHash)) {
                    matchedChildren.Add(childHash, rowMarker);
                }
            }
            if (matchedParents != null) {
                int parentHash = parentRow.CG();
                if (!matchedParents.ContainsKey(parentHash)) {
                    matchedParents.Add(parentHash, rowMarker);
                }
                if (unmatchedParents != null) {
                    unmatchedParents.Remove(parentHash);
                }
            }
        }

        /// <summary>
        /// Parents already matched in an earlier block are not marked unmatched again.
        /// </summary>
        private void MarkUnmatched(IRowList parentRow) {
            if (unmatchedParents == null) {
                return;
            }
            int hash = parentRow.CG();
            if (matchedParents.ContainsKey(hash)) {
                return;
            }
            unmatchedParents.S(hash, parentRow);
        }

        /// <summary>
        /// Rescans this stage's entire source for rows whose hash never matched. The buffer is
        /// detached so that ResetSource and NextRow read the live result; with a buffer present,
        /// the cache size drops to 1 and reading repeats while CountAllSourceRows is positive. The
        /// buffer is restored in finally.
        /// </summary>
        private ItemList<IRowList> CollectUnmatchedChildren() {
            ItemList<IRowList> rows = new ItemList<IRowList>();
            if (matchedChildren == null) {
                return rows;
            }
            RowBuffer2 buffer = rowBuffer;
            rowBuffer = null;
            try {
                ResetSource(null);
                if (buffer != null) {
                    SetCacheSize(1);
                    CountSourceRows();
                }
                do {
                    IRowList row;
                    while ((row = NextRow()) != null) {
                        if (matchedChildren.ContainsKey(row.CG())) {
                            continue;
                        }
                        rows.Add(CombineRow(null, row));
                    }
                } while (buffer != null && this.CountAllSourceRows() > 0);
            } finally {
                rowBuffer = buffer;
            }
            matchedChildren = null;
            return rows;
        }

        private ItemList<IRowList> CollectUnmatchedParents() {
            ItemList<IRowList> rows = new ItemList<IRowList>();
            if (unmatchedParents == null) {
                return rows;
            }
            ItemEnumerator<IRowList> parents = unmatchedParents.n().c();
            try {
                while (parents.MoveNext()) {
                    IRowList parentRow = parents.get_Current();
                    rows.Add(CombineRow(parentRow, null));
                }
            } finally {
                if (parents != null) {
                    parents.Dispose();
                }
            }
            unmatchedParents = null;
            matchedParents = null;
            return rows;
        }
        public ItemList<IRowList> GetResultRows() {
            ItemList<IRowList> rows = resultRows;
            return rows;
        }
        public IPageProvider AsCursor() {
            IPageProvider cursor = this;
            return cursor;
        }
        public int GetResultCount() {
            int count = resultRows.MW();
            return count;
        }

        /// <summary>
        /// The order matters: the source must be open before LoadColumns reads its columns, and the
        /// child is given the combined parent-plus-own columns and the offset where its cells
        /// start. For example, a 3-column first stage gives its child offset 3; if the child adds 4
        /// columns, the next stage gets offset 7.
        /// </summary>
        public void Initialize(IRowSetBuilder rowSetBuilder, int columnOffset, EvdeFen.Sql.ColumnInfo[] columns) {
            AssertHelper.Assert(columnOffset >= 0);
            builder = rowSetBuilder;
            parentColumns = columns;
            parentColumnCount = columnOffset;
            builder.Xy(limit, offset);
            OpenSource(true);
            AssertHelper.Assert((object)result != null);
            tableColumns = LoadColumns();
            columnCount = tableColumns.Length;
            BindTableAliases();

            if (child != null) {
                int parentCount = parentColumns == null ? 0 : parentColumns.Length;
                int ownCount = tableColumns.Length;
                EvdeFen.Sql.ColumnInfo[] combined = new EvdeFen.Sql.ColumnInfo[parentCount + ownCount];
                for (int i = 0; i < parentCount; ++i)
                    combined[i] = parentColumns[i];
                for (int i = 0; i < ownCount; ++i)
                    combined[parentCount + i] = tableColumns[i];
                child.Initialize(builder, parentColumnCount + columnCount, combined);
            }

            // Only the unjoined stage builds keys and grouping; joined stages prepare outer-join
            // tracking and the cursor builder that FillBuffer needs.
            if (joinType == EvdeFen.Sql.JoinType.NONE) {
                keyNodes = builder.Cr();
                ApplyCachedValues();
                keyCount = builder.Cf();
                parentKey = SplitKey(builder.CP(), parentKeyColumns);
                childKey = SplitKey(builder.CU(), selectColumns);
                BindKeyTables(keyNodes);
                PrepareGrouping();
                // Child pages can be stepped through only if every stage below is joined.
                childPageable = child != null && child.IsPageableChain();
            } else {
                PrepareOuterJoin();
                cursorBuilder = builder.XW(table, parentColumnCount);
            }
            FindJoinFilter();
        }

        /// <summary>
        /// True only for a grouping key none of whose MV join nodes gives a non-null NodeUtils.m
        /// match against any of the first keyCount key nodes.
        /// </summary>
        private bool IsIndependentKey(IColumnNode key) {
            if (key == null || !key.MU()) {
                return false;
            }
            System.Collections.Generic.HashSet<IJoinNode> joins = new System.Collections.Generic.HashSet<IJoinNode>();
            ItemEnumerator<IJoinNode> nodes = key.MV().c();
            try {
                while (nodes.MoveNext()) {
                    joins.Add(nodes.get_Current());
                }
            } finally {
                if (nodes != null)
                    ((System.IDisposable)nodes).Dispose();
            }
            for (int i = 0; i < keyCount; i++) {
                IColumnNode node = keyNodes.sV(i);
                IColumnNode match = NodeUtils.m(node, joins);
                if (match != null) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Any earlier result is closed first. The builder's mode is kept only if PagingRules.D
        /// accepts it, otherwise 16 or 0 is used by join state; a first open that uses the join
        /// filter uses mode 2 and is not marked fresh, so the first reset reopens it with the
        /// child's filter applied.
        /// </summary>
        private void OpenSource(bool first) {
            if (result != null) {
                ReleaseSource(false);
            }
            int mode = builder.Ct().dl();
            if (!PagingRules.D(mode)) {
                mode = this.IsJoinedTable() ? 16 : 0;
            }
            bool filtered = first && this.UsesJoinFilter();
            if (filtered) {
                mode = 2;
            }
            TResult opened = OpenResult(builder, this.table, parentColumns, mode);
            this.freshResult = (object)opened != null && !filtered;
            result = opened;
        }

        /// <summary>
        /// Available only from a stage that has a join filter and a buffered block, since the text
        /// comes from that buffer.
        /// </summary>
        public string GetSqlFilter() {
            if (joinFilter != null && rowBuffer != null) {
                return rowBuffer.R(builder.Ct().dV().F());
            }
            return null;
        }
        public bool MatchesJoinType(ItemList<EvdeFen.Sql.JoinType> types) {
            if (types != null) {
                ItemEnumerator<EvdeFen.Sql.JoinType> enumerator = types.c();
                try {
                    while (enumerator.MoveNext()) {
                        if (joinType == enumerator.get_Current()) {
                            return true;
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Only an unjoined stage with a child whose join type appears in the builder's JoinFilter
        /// list, and whose u() is true, narrows its query by the child's filter.
        /// </summary>
        private bool UsesJoinFilter() {
            if (joinType != EvdeFen.Sql.JoinType.NONE) {
                return false;
            } else if (child == null) {
                return false;
            } else {
                JoinFilter filter = builder.Ct().dV();
                return filter.u() && child.MatchesJoinType(filter.c());
            }
        }
        private void ApplyJoinFilter() {
            string filter;
            if (this.UsesJoinFilter()) {
                filter = child.GetSqlFilter();
            } else {
                filter = null;
            }
            if (filter == null) {
                return;
            }
            if (Diagnostics2.I) {
                System.Console.Out.WriteLine("[*] Built detailed joining filter: " + filter);
            }
            builder.XM(this.table, filter);
        }
        /// <summary>
        /// Takes the first join-bearing key node that targets this table's alias and visits it once
        /// with the builder.
        /// </summary>
        private void FindJoinFilter() {
            IColumnNode node;
            ItemEnumerator<IColumnNode> nodes = builder.Cr().c();
            try {
                while (nodes.MoveNext()) {
                    node = nodes.get_Current();
                    if (node.HasJoin() && NameComparer.x(node.GetTableAlias(), this.table.GetAlias()) == 0) {
                        joinFilter = node;
                        node.Visit(builder);
                        return;
                    }
                }
            } finally {
                if (nodes != null)
                    ((System.IDisposable)nodes).Dispose();
            }
        }

        /// <summary>
        /// Splits off the first node and copies the remainder into rest; an empty input clears rest
        /// and returns null. [a, b, c] gives a, with rest [b, c].
        /// </summary>
        private IColumnNode SplitKey(ItemList<IColumnNode> nodes, ItemList<IColumnNode> rest) {
            rest.Clear();
            if (nodes.MW() > 0) {
                for (int i = 1; i < nodes.MW(); i++) {
                    rest.Add(nodes.sV(i));
                }
                return nodes.sV(0);
            } else {
                return null;
            }
        }
        private bool IsJoinedTable() {
            bool joined = joinType != EvdeFen.Sql.JoinType.NONE;
            return joined;
        }
        private EvdeFen.Sql.ColumnInfo[] LoadColumns() {
            EvdeFen.Sql.ColumnInfo[] columns = ResolveColumns(result, builder);
            return columns;
        }
        private void BindTableAliases() {
            this.BindAliases(table, builder, tableColumns);
        }
        /// <summary>
        /// Cached column values are applied only when the cache holds entries.
        /// </summary>
        private void ApplyCachedValues() {
            ColumnValueCache cache = builder.ob();
            if (cache == null || !cache.HasEntries())
                return;
            this.ApplyNodeFilters(cache, keyNodes);
        }
        /// <summary>
        /// Binds this table to the top of each key node's MG() chain when that top node is a join
        /// context.
        /// </summary>
        private void BindKeyTables(ItemList<IColumnNode> nodes) {
            ItemEnumerator<IColumnNode> enumerator = nodes.c();
            try {
                while (enumerator.MoveNext()) {
                    IColumnNode current = enumerator.get_Current();
                    IColumnNode root = current;
                    IColumnNode parent = current.MG();
                    while (parent != null) {
                        root = parent;
                        parent = root.MG();
                    }
                    if (root is IJoinContext) {
                        ((IJoinContext)(root)).oj(this.table);
                    }
                }
            } finally {
                if (enumerator != null)
                    ((System.IDisposable)enumerator).Dispose();
            }
        }

        /// <summary>
        /// Stores the given stage as child, the stage that RunJoin and most calls are forwarded to.
        /// </summary>
        public void SetParent(IPageState state) {
            child = state;
        }

        /// <summary>
        /// On reset, the budget becomes limit plus offset (unlimited when limit is negative),
        /// because skipped rows also count. Offset rows are then dropped from the front, and a
        /// batch that is entirely skipped triggers another pass into the same resultRows list that
        /// rows refers to. With limit 10 and offset 5, remaining starts at 15 and the first 5 rows
        /// are discarded.
        /// </summary>
        public bool HasJoinedRows(bool reset) {
            restart = reset;
            int skip = 0;
            if (reset) {
                remaining = int.MaxValue;
                if (limit >= 0) {
                    remaining = limit;
                    if (offset > 0)
                        remaining += offset;
                }
                if (offset > 0)
                    skip = offset;
            }
            ItemList<IRowList> rows;
            try {
                rows = RunJoin((ItemList<IRowList>)null);
            } catch (JoinAbortException) {
                return false;
            }
            while (skip > 0 && rows != null && rows.MW() > 0) {
                while (skip > 0 && rows.MW() > 0) {
                    rows.RemoveAt(0);
                    skip--;
                }
                if (rows.MW() > 0)
                    return true;
                HasJoinedRows(false);
            }
            return rows != null && rows.MW() > 0;
        }
        public bool IsPageableChain() {
            return IsJoined() && (child == null || child.IsPageableChain());
        }
        public bool IsInnerChain() {
            return joinType == EvdeFen.Sql.JoinType.INNER && (child == null || child.IsInnerChain());
        }

        /// <summary>
        /// Advances the chain like an odometer: the deepest stage moves first, and when a child
        /// runs out, this stage loads its next block with FillBuffer and restarts the child. A
        /// reset that finds the child unable to move returns false; a joined stage without a child
        /// reports true on reset even if its block is empty.
        /// </summary>
        public bool CanAdvance(bool reset) {
            bool advanced = false;
            if (this.child != null) {
                advanced = child.CanAdvance(reset);
                if (advanced == false) {
                    if (reset) {
                        reset = false;
                    } else {
                        reset = IsJoined() && FillBuffer(false) && child.CanAdvance(true);
                    }
                    return reset;
                } else if (!reset) {
                    return true;
                }
            }
            if (!IsJoined()) {
                return advanced;
            } else {
                return FillBuffer(reset) || reset;
            }
        }

        private bool IsJoined() {
            return joinType != EvdeFen.Sql.JoinType.NONE;
        }
        /// <summary>
        /// Loads the next block of source rows into a buffer that is detached during loading, so
        /// the reads reach the live result. A reset rewinds and reads as many rounds as the cache
        /// size; otherwise RowPacer's timing picks the round count. A round whose gain is below the
        /// wanted count ends loading, and a reset that gathers fewer than fetchSize rows runs
        /// another set of rounds.
        /// </summary>
        private bool FillBuffer(bool reset) {
            RowBuffer2 buffer = rowBuffer;
            if (buffer != null) {
                buffer.Clear();
            } else {
                buffer = new RowBuffer2(cursorBuilder, tableColumns, parentColumns);
            }
            rowBuffer = null;
            int available = -1;
            int blocks = this.GetCacheSize();
            bool paging = SupportsPaging();
            if (reset) {
                ResetSource(null);
                available = this.CountSourceRows();
            } else {
                pacer.Sample();
                blocks = pacer.ComputeNextSize();
                this.SetCacheSize(blocks);
                available = this.CountAllSourceRows();
            }
            int treated = blocks;
            pacer.MarkBlock(treated);
            int pending = blocks;
            while (pending > 0 && (!paging || available > 0)) {
                int wanted = paging ? available : fetchSize;
                buffer.i(buffer.c() + wanted);
                int before = buffer.c();
                while (buffer.B(NextRow())) {
                }
                if (buffer.c() - before < wanted) {
                    break;
                }
                pending--;
                if (pending > 0) {
                    available = this.CountAllSourceRows();
                } else if (reset && buffer.c() < fetchSize) {
                    pending = blocks;
                    treated += blocks;
                    available = this.CountAllSourceRows();
                }
            }
            pacer.SetTreatedRows(treated);
            // The cache size is returned to 1 so later direct reads, such as in
            // CollectUnmatchedChildren, are not affected by block sizing.
            this.SetCacheSize(1);
            int buffered;
            rowBuffer = buffer;
            pacer.SetBatchSize(buffered = buffer.c());
            return buffered > 0;
        }
        public void ReleaseSource(bool recursive) {
            CloseResult(result);
            result = default(TResult);
            if (recursive && child != null) {
                child.ReleaseSource(recursive);
            }
        }
        public int GetColumnCount2() {
            return this.GetColumns().Length;
        }

        /// <summary>
        /// Built once and cached: each of the first keyCount key nodes yields one column per CW()
        /// element, numbered by a running index and a part within the node. Sizes 2 and 1 give
        /// (0,0), (1,1) and (2,0).
        /// </summary>
        public EvdeFen.Sql.ColumnInfo[] GetColumns() {
            if (keyColumns != null) {
                return keyColumns;
            }
            ItemList<EvdeFen.Sql.ColumnInfo> columns = new ItemList<EvdeFen.Sql.ColumnInfo>();
            int index = 0;
            for (int i = 0; i < keyCount; ++i) {
                IColumnNode node = keyNodes.sV(i);
                int part = 0;
                foreach (IColumnNode element in node.CW()) {
                    EvdeFen.Sql.ColumnInfo column = element.hf(index, part);
                    AssertHelper.Assert(column != null);
                    columns.Add(column);
                    ++part;
                    ++index;
                }
            }
            return keyColumns = columns.H(typeof(EvdeFen.Sql.ColumnInfo));
        }

        public void AttachWatcher(EvdeFen.Sql.INextPageWatcher watcher) {
            SetPageWatcher(result, watcher);
            if (child != null) {
                child.AttachWatcher(watcher);
            }
        }

        /// <summary>
        /// Only the dictionary keys carry meaning; this shared object fills the values.
        /// </summary>
        private static object rowMarker = new object();
        /// <summary>
        /// Gives each RowPacer a distinct id for its trace messages.
        /// </summary>
        private static int pacerCount = 0;
        /// <summary>
        /// Maps each column by its alias for query tables, by "name::tableAlias" for nested joins,
        /// and by its plain name otherwise, lower-cased; a later column with the same key replaces
        /// the earlier one.
        /// </summary>
        protected virtual void BindAliases(EvdeFen.Sql.SqlTable sqlTable, IRowSetBuilder rowSetBuilder, EvdeFen.Sql.ColumnInfo[] columns) {
            bool isQuery = sqlTable.GetQuery() != null;
            bool isNested = sqlTable.GetNestedJoin() != null;
            TypedHashtable<string, ItemList<EvdeFen.Sql.ColumnInfo>> byName = new TypedHashtable<string, ItemList<EvdeFen.Sql.ColumnInfo>>();

            foreach (EvdeFen.Sql.ColumnInfo column in columns) {
                String name = (isQuery ? column.GetColumnAlias() : (isNested ? (column.GetColumnName() + "::" + column.GetTableAlias()) : column.GetColumnName()));
                ItemList<EvdeFen.Sql.ColumnInfo> matches = new ItemList<EvdeFen.Sql.ColumnInfo>();
                matches.Add(column);
                byName.Replace(name.ToLower(), matches);
            }

            ItemList<EvdeFen.Sql.SqlTable> tables = NodeUtils.D(sqlTable);
            rowSetBuilder.M(isQuery, isNested, tables, byName, columns, parentColumnCount);
        }

        protected virtual void ApplyNodeFilters(ColumnValueCache cache, ItemList<IColumnNode> nodes) {
            ItemEnumerator<IColumnNode> enumerator = nodes.c();
            while (enumerator.MoveNext()) {
                IColumnNode node = enumerator.get_Current();
                ApplyNodeFilter(cache, node);
            }
        }
        /// <summary>
        /// Recurses through the MV children; a leaf with a cached SqlValue is wrapped as an
        /// ExpressionNode around a SqlValueExpression and handed to hU on its MG() node.
        /// </summary>
        private void ApplyNodeFilter(ColumnValueCache cache, IColumnNode node) {
            if (node.MV() != null) {
                ItemEnumerator<IJoinNode> children = node.MV().c();
                while (children.MoveNext()) {
                    IColumnNode childNode = children.get_Current();
                    ApplyNodeFilter(cache, childNode);
                }
            } else {
                EvdeFen.Sql.SqlValue value = cache.Find(node);
                if (value != null) {
                    node.MG().hU((IJoinNode)(node), new ExpressionNode((EvdeFen.Sql.SqlExpression)(new EvdeFen.Sql.SqlValueExpression(value)), node.MG(), node.MN()));
                }
            }
        }

        /// <summary>
        /// Tunes how many cache blocks FillBuffer reads per round from how the time per row changes
        /// as the row count changes. Sample must follow the previous MarkBlock, because it measures
        /// the ticks elapsed since then.
        /// </summary>
        private sealed class RowPacer {
            /// <summary>
            /// 各个游标单次循环执行速度的改进值
            /// </summary>
            private float rateChange;
            /// <summary>
            /// 当前已处理的结果数
            /// </summary>
            private int treatedRows;
            /// <summary>
            /// 循环计数
            /// </summary>
            private int cycle;

            /// <summary>
            /// 当前游标响应速度
            /// </summary>
            private float TimePerRow() {
                float value = times[1];
                return value;
            }
            /// <summary>
            /// 当前游标速度改进趋势
            /// </summary>
            private float Trend() {
                float value = trends[1];
                return value;
            }
            /// <summary>
            /// 相邻两次循环速度改进趋势之差
            /// </summary>
            private float TrendChange() {
                float value = rateChange;
                return value;
            }

            /// <summary>
            /// 读取一次数据，通知速度监测处理
            /// </summary>
            public void MarkBlock(int rows) {
                // Stamps the block's start time for the next Sample and records the rows treated.
                this.ticks[1] = System.DateTime.Now.Ticks;
                this.cycle++;
                treatedRows = rows;
            }
            /// <summary>
            /// 当前读取的记录数
            /// </summary>
            public void SetTreatedRows(int rows) {
                treatedRows = rows;
            }

            /// <summary>
            /// 循环结束，判定当前速度，自动调整下次读取记录数
            /// </summary>
            public void Sample() {
                this.ticks[0] = this.ticks[1];
                this.ticks[1] = System.DateTime.Now.Ticks;
                times[0] = times[1];
                // Ticks since the last block divided by the cumulative row total, using 1,000,000
                // as the divisor while the total is 0.
                times[1] = (float)(this.ticks[1] - this.ticks[0]) / (float)(total == 0 ? 1000000 : total);
                trends[0] = trends[1];
                // Change in time per row per change in row count, so a positive value means rows
                // got slower as the batch grew.
                trends[1] = (times[1] - times[0]) / (delta == 0 ? 1000000 : delta);
                // Sign-corrected by the direction of delta, so a shrinking batch flips the meaning
                // of the difference between trends.
                rateChange = (trends[1] - trends[0]) * (delta >= 0 ? 1 : -1);
            }

            /// <summary>
            /// 记录数改变
            /// </summary>
            public void SetBatchSize(int rows) {
                // delta holds the change from the previous batch size; both feed the next Sample.
                delta = rows - total;
                total = rows;
            }
            /// <summary>
            /// Starts from the rows treated in the last block: improving or
            /// worsening-then-recovering trends grow it by two steps, and a steadily rising trend
            /// shrinks it by one step, but not below step. With step 2 and 6 treated, a negative
            /// change gives 10 and a rising trend gives 4.
            /// </summary>
            public int ComputeNextSize() {
                int size = treatedRows;
                float trend = Trend();
                float change = TrendChange();

                if (change < 0 || (change > 0 && trend < 0)) {
                    size += step * 2;
                }
                // derivative > 0
                else if (change > 0 && trend > 0) {
                    if (size > step) {
                        size -= step;
                    }
                }
                if (Trace.H()) {
                    string message = string.Format("[table:{0}; cycle:{1}] time_per_row={2}, treated_rows={3}, new_pages_per_block={4}",
                        id, this.cycle, TimePerRow(), total, size);
                    Trace.n("Joining:" + message);
                }
                return size;
            }
            /// <summary>
            /// Index 0 holds the previous sample and index 1 the latest; Sample shifts them on each
            /// call.
            /// </summary>
            private long[] ticks = new long[2];
            private float[] times = new float[2];
            private float[] trends = new float[2];
            /// <summary>
            /// 调整速度
            /// </summary>
            private int step = RowPacer.defaultStep;
            /// <summary>
            /// 累计获结果数
            /// </summary>
            private int total = 0;
            /// <summary>
            /// 累计获结果数的改变
            /// </summary>
            private int delta = 0;
            /// <summary>
            /// stop watching no.
            /// </summary>
            private int id = ++PagedJoinBase<TResult>.pacerCount;
            /// <summary>
            /// Step size used to grow (twice) or shrink (once) the block count in ComputeNextSize.
            /// </summary>
            private static int defaultStep = 2;
        }

    }

}
