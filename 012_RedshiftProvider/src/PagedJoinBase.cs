/*
 * Runs one level of a chained nested-loop join over an abstract result type, whose opening,
 * fetching, rewinding and closing the subclass supplies. Levels are linked through child. A level
 * with JoinType.NONE drives the query: it pulls its own rows, filters and projects select items,
 * aggregates through rowMap, groups, and applies limit and skip. Every other level takes each
 * incoming row, rescans its own result or a cached page window, and appends matching rows before
 * handing them to its child. Callers call SetChild and Configure before Open, then read through
 * HasRows and JoinBatch, and release results with CloseChain. Each level reuses one rowBuffer, so
 * the next JoinBatch clears a batch it returned earlier.
 */
namespace RedshiftProvider {
    using EvdeFen.Sql;
    using System;
    using System.Collections.Generic;
    
    
    /// <summary>
    /// The same class serves both as the driving level (joinType NONE, outer rows are null) and as
    /// a join level (outer rows come from the level above). Most fields are used by only one of
    /// those two roles.
    /// </summary>
    internal abstract class PagedJoinBase<TResult> : IRowSource, IRowSet {
        
        /// <summary>
        /// Numbers the PlaceholderRow handed to FetchNext. Rewind resets it to 0, so the first row
        /// after every rewind gets 1.
        /// </summary>
        private int rowCounter;
        
        /// <summary>
        /// The currently open result. OpenResultSet replaces it, and CloseChain sets it back to
        /// default.
        /// </summary>
        private TResult result;
        
        private EvdeFen.Sql.SqlTable table;
        
        private EvdeFen.Sql.JoinType joinType;
        
        private IRecordNode joinCondition;
        
        /// <summary>
        /// Used as a set of outer-row qk() keys, with Marker as every value. Only LEFT, FULL and
        /// LEFT_ANTI joins create it; when it is null, outer matches are not tracked.
        /// </summary>
        private Dictionary<int, object> matchedOuterKeys;
        
        /// <summary>
        /// Used as a set of inner-row qk() keys. Only RIGHT and FULL joins create it.
        /// CollectUnmatchedInner sets it to null once it has been used.
        /// </summary>
        private Dictionary<int, object> matchedInnerKeys;
        
        /// <summary>
        /// Holds outer rows that have found no match so far. MarkMatched takes a row back out if a
        /// later window matches it.
        /// </summary>
        private UnmatchedTable unmatchedOuterRows;
        
        /// <summary>
        /// Rows requested per load step in FillPageWindow when the result is not paged. It is also
        /// the minimum size of a first window. The default is 100 until Configure sets it.
        /// </summary>
        private int blockSize;
        
        /// <summary>
        /// Target size of a driving-level batch. Configure asserts it is at least 10.
        /// </summary>
        private int batchSize;
        
        /// <summary>
        /// Set when aggregates exist but no grouping node is sorted. While it is set, IsBufferFull
        /// never reports full, and JoinBatch always appends the BuildRowSet output.
        /// </summary>
        private bool bufferAll;
        
        /// <summary>
        /// Remembers the fromStart argument of the last HasRows call, so that JoinBatch knows
        /// whether to rewind the driving source first.
        /// </summary>
        private bool rewindOnNext;
        
        /// <summary>
        /// Set when any grid select node reports cT(). It forces FlushRowMap onto the path that
        /// re-evaluates grid nodes for each entry.
        /// </summary>
        private bool needsFullScan;
        
        /// <summary>
        /// Set when the last driving batch stopped early, on the limit or on a full buffer. The
        /// next JoinBatch then continues the source instead of prefetching or rewinding.
        /// </summary>
        private bool batchFull;
        
        /// <summary>
        /// True from a successful OpenResultSet until the first FetchNext. While it is set,
        /// NeedsReopen lets Rewind skip reopening a result that nothing has read yet.
        /// </summary>
        private bool resultFresh;
        
        private OutputMap<IColumnRef, deu> outputMap;
        
        private EvdeFen.Sql.ColumnInfo[] columns;
        
        private EvdeFen.Sql.ColumnInfo[] outerColumns;
        
        private ObjectList2<IRecordNode> selectItems;
        
        private IRecordNode havingNode;
        
        private ObjectList2<IRecordNode> havingItems;
        
        private IRecordNode groupNode;
        
        private ObjectList2<IRecordNode> groupItems;
        
        /// <summary>
        /// Stays -1 until Open. Select items before this index are output columns. Items from it
        /// onward are filter, grouping or window items that ProcessRows evaluates without writing
        /// them to the output.
        /// </summary>
        private int selectCount;
        
        private int columnCount;
        
        private int outerColumnCount;
        
        private ObjectList2<IRowList> rowBuffer;
        
        private IRowSet child;
        
        private IRowMap rowMap;
        
        private IMultiMap<IRowListItem, IRowList> groupTable;
        
        private EvdeFen.Sql.ColumnInfo[] allColumns;
        
        private PageWindow pageWindow;
        
        private bool prefetchChild;
        
        private bool emitEmptyAggregate;
        
        /// <summary>
        /// int.MaxValue stands for no limit. HasRows sets it to limit plus skip, and it never drops
        /// below 0.
        /// </summary>
        private int remainingRows;
        
        /// <summary>
        /// The value -1 means unset, for both limit and skip.
        /// </summary>
        private int limit;
        
        private int skip;
        
        private RateMeter rateMeter;
        
        private ISqlPlanner planner;
        
        /// <summary>
        /// Shared placeholder value for the dictionaries that act as key sets.
        /// </summary>
        private static object Marker = new object();
        
        /// <summary>
        /// Static, so each constructed generic type PagedJoinBase&lt;TResult&gt; keeps its own
        /// counter. It gives each RateMeter an id for the log line.
        /// </summary>
        private static int meterCount = 0;
        
        protected abstract EvdeFen.Sql.ColumnInfo[] ResolveColumns(TResult source, ISqlPlanner sourcePlanner);
        
        protected abstract void CloseResult(TResult source);
        
        protected abstract TResult OpenResult(ISqlPlanner sourcePlanner, EvdeFen.Sql.SqlTable sourceTable, EvdeFen.Sql.ColumnInfo[] sourceColumns, int options);
        
        protected abstract void RewindResult(TResult source);
        
        protected abstract IRowList FetchNext(TResult source, IRowList row);
        
        protected abstract int GetRowCount(TResult source);
        
        protected abstract int GetRemainingCount(TResult source);
        
        protected abstract void SetPageWatcher(TResult source, EvdeFen.Sql.INextPageWatcher watcher);
        
        /// <summary>
        /// Only join levels get a RateMeter. FillPageWindow, its only user, is reached only through
        /// TryPrefetch paths that require HasJoin.
        /// </summary>
        protected PagedJoinBase(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.JoinType joinType) {
            this.rowCounter = 0;
            this.result = default(TResult);
            this.table = null;
            this.blockSize = 100;
            this.needsFullScan = false;
            this.batchFull = false;
            this.havingItems = new ObjectList2<IRecordNode>();
            this.groupItems = new ObjectList2<IRecordNode>();
            this.selectCount = -1;
            this.rowBuffer = new ObjectList2<IRowList>();
            this.prefetchChild = false;
            this.emitEmptyAggregate = false;
            this.remainingRows = int.MaxValue;
            this.limit = -1;
            this.skip = -1;
            this.bufferAll = false;
            this.table = table;
            this.joinType = joinType;
            if (this.HasJoin()) {
                this.rateMeter = new RateMeter();
            }
        }
        
        /// <summary>
        /// Only exactly 0 counts as reached. The starting value int.MaxValue behaves as unlimited.
        /// </summary>
        private bool IsLimitReached() {
            bool reached = this.remainingRows == 0;
            return reached;
        }
        
        /// <summary>
        /// Counts a row against the limit only at the stage that finally emits it. ProcessRows
        /// passes (true, true), so it counts only when neither rowMap nor groupTable exists.
        /// FlushRowMap passes (false, true), so it counts unless groupTable will regroup the rows
        /// later. ApplyGrouping passes (false, false) and always counts.
        /// </summary>
        private void DecrementRemaining(bool mapped, bool grouped) {
            if (((this.rowMap != null) 
                        && mapped)) {
                return;
            }
            if (((this.groupTable != null) 
                        && grouped)) {
                return;
            }
            if (this.remainingRows > 0) {
                this.remainingRows--;
            }
        }
        
        /// <summary>
        /// When bufferAll is set, the bound becomes int.MaxValue, so the buffer is never treated as
        /// full and everything is collected for aggregation.
        /// </summary>
        private bool IsBufferFull() {
            bool full = (this.GetRowBuffer().j() >= (this.bufferAll ? int.MaxValue : this.batchSize));
            return full;
        }
        
        /// <summary>
        /// At the driving level the result is null once inner is null, which tells the JoinBatch
        /// loop that the source is exhausted. At a join level the result is never null, even when
        /// it is empty.
        /// </summary>
        private ObjectList2<IRowList> JoinRows(IRowList outer, IRowList inner) {
            Assertions.Check(((this.joinType == EvdeFen.Sql.JoinType.NONE) 
                        || (outer != null)));
            // At the driving level there is nothing to combine, so the fetched row itself becomes
            // the one-element batch.
            if ((this.joinType == EvdeFen.Sql.JoinType.NONE)) {
                if ((inner == null)) {
                    return null;
                }
                ObjectList2<IRowList> single = new ObjectList2<IRowList>();
                single.Add(inner);
                return single;
            }
            ObjectList2<IRowList> joined = new ObjectList2<IRowList>();
            // Drains every remaining inner row from the current position. Each combined row is
            // kept when there is no join condition, which makes this a cross join, or when the
            // condition evaluates equal to JoinMarker.s.
            while ((inner != null)) {
                IRowList row = this.CombineRows(outer, inner);
                bool matches = ((this.joinCondition == null) 
                            || this.joinCondition.JT(row).Equals(JoinMarker.s));
                if (matches) {
                    joined.Add(row);
                    this.MarkMatched(outer, inner);
                }
                inner = this.NextRow();
            }
            // An outer row with no match in this pass is recorded as unmatched. MarkMatched
            // removes it again if a later page window matches it.
            if ((joined.j() == 0)) {
                this.MarkUnmatched(outer);
            }
            // LEFT_ANTI still runs the matching above to track keys, but emits nothing here. Its
            // rows come only from BuildRowSet, as the outer rows that never matched.
            if ((this.joinType == EvdeFen.Sql.JoinType.LEFT_ANTI)) {
                joined.Clear();
            }
            return joined;
        }
        
        /// <summary>
        /// Pads the side that is absent. With a null inner, this level's columnCount cells are
        /// added to outer.ql() through cU. With a null outer, outerColumnCount cells are added to
        /// inner.ql() through cJ. For example, with 2 outer and 3 own columns, an unmatched outer
        /// row gets 3 RowSide.k cells.
        /// </summary>
        private IRowList CombineRows(IRowList outer, IRowList inner) {
            IRowList row;
            if ((inner == null)) {
                row = outer.ql();
                for (int i = 0; (i < this.columnCount); i += 1) {
                    row.cU(RowSide.k);
                }
            }
            else if ((outer == null)) {
                row = inner.ql();
                for (int i = 0; (i < this.outerColumnCount); i += 1) {
                    row.cJ(RowSide.k);
                }
            }
            else {
                row = outer.ql();
                row.cc(inner);
            }
            return row;
        }
        
        private void Rewind(IRowList outer) {
            try {
                // When a page window is loaded, rewinding only repositions the window for this
                // outer row. The underlying result is left as it is.
                if ((this.pageWindow != null)) {
                    this.pageWindow.x(outer);
                    return;
                }
                // A result that has already been read must be reopened, or moved to its first
                // page, before RewindResult can restart it.
                if (this.NeedsReopen()) {
                    this.OpenResultSet();
                }
                this.RewindResult(this.result);
                this.rowCounter = 0;
            }
            catch (Exception ex) {
                throw ex;
            }
        }
        
        /// <summary>
        /// Reads from the page window when one is loaded, otherwise straight from the result.
        /// FillPageWindow and CollectUnmatchedInner clear pageWindow on purpose so that this reads
        /// the result.
        /// </summary>
        private IRowList NextRow() {
            IRowList row;
            try {
                if ((this.pageWindow != null)) {
                    row = this.pageWindow.K();
                }
                else {
                    // Marks the result as read, so that the next Rewind reopens it or returns to
                    // its first page.
                    this.resultFresh = false;
                    row = this.FetchNext(this.result, new PlaceholderRow(this.rowCounter = (this.rowCounter + 1)));
                }
            }
            catch (Exception ex) {
                throw ex;
            }
            return row;
        }
        
        private bool IsPaged() {
            bool paged = ((this.result is EvdeFen.Sql.IPageResult) 
                        && ((EvdeFen.Sql.IPageResult)(this.result)).IsPagingSupport());
            return paged;
        }
        
        /// <summary>
        /// Never reopens a result that has not been read. A result that is not paged is reopened
        /// after every read. A paged result is reopened only when MoveToFirstPage returns false.
        /// </summary>
        private bool NeedsReopen() {
            if (this.resultFresh) {
                return false;
            }
            if ((this.IsPaged() == false)) {
                return true;
            }
            return (((EvdeFen.Sql.IPageResult)(this.result)).MoveToFirstPage() == false);
        }
        
        /// <summary>
        /// Falls back to 1 for results that are not paged, and for a reported size of 0 or less.
        /// </summary>
        private int GetCacheSize() {
            if (this.IsPaged()) {
                int size = ((EvdeFen.Sql.IPageResult)(this.result)).GetCacheSize();
                if ((size > 0)) {
                    return size;
                }
            }
            return 1;
        }
        
        private void SetCacheSize(int size) {
            if (this.IsPaged()) {
                ((EvdeFen.Sql.IPageResult)(this.result)).SetCacheSize(size);
            }
        }
        
        /// <summary>
        /// Returns -1 for results that are not paged. FillPageWindow then ignores the value,
        /// because its loop does not check pageRows when paged is false.
        /// </summary>
        private int GetPageRowCount() {
            int count;
            try {
                if ((this.IsPaged() == false)) {
                    count = -1;
                }
                else {
                    count = this.GetRowCount(this.result);
                }
            }
            catch (Exception ex) {
                throw ex;
            }
            return count;
        }
        
        private int GetRemainingPageRows() {
            int count;
            try {
                if ((this.IsPaged() == false)) {
                    count = -1;
                }
                else {
                    count = this.GetRemainingCount(this.result);
                }
            }
            catch (Exception ex) {
                throw ex;
            }
            return count;
        }
        
        /// <summary>
        /// Rewinds for each new outer row, so every outer row is compared against the whole inner
        /// source or window.
        /// </summary>
        private ObjectList2<IRowList> JoinOuterRow(IRowList outer, bool rewind) {
            if (rewind) {
                this.Rewind(outer);
            }
            IRowList inner = this.NextRow();
            ObjectList2<IRowList> joined = this.JoinRows(outer, inner);
            // Null or empty results pass straight through. Null still has to reach JoinBatch as
            // the end-of-source signal.
            if (((joined == null) 
                        || (joined.j() == 0))) {
                return joined;
            }
            ObjectList2<IRowList> rows = new ObjectList2<IRowList>();
            // Non-empty results go down the chain at once, so each child level appends its own
            // columns before the rows reach the driving level.
            rows.C(((this.child == null) ? joined : this.child.JoinBatch(joined)));
            return rows;
        }
        
        /// <summary>
        /// With no select items, rows pass through unchanged. Otherwise each row is checked against
        /// the trailing non-output items, given output cells, registered in rowMap when
        /// aggregating, and counted against the limit. When keepAll is true, every filter item
        /// accepts the row.
        /// </summary>
        private ObjectList2<IRowList> ProcessRows(ObjectList2<IRowList> rows, bool keepAll) {
            if ((this.selectItems.get_Count() == 0)) {
                return rows;
            }
            ObjectList2<IRowList> processed = new ObjectList2<IRowList>();
            ListEnumerator<IRowList> rowEnumerator = rows.K();
            try {
                while (rowEnumerator.MoveNext()) {
                    IRowList row = rowEnumerator.get_Current();
                    if (this.IsLimitReached()) {
                        break;
                    }
                    IRowGroup group = null;
                    bool accepted = true;
                    // Walks backward over the items from selectCount onward. Join conditions,
                    // which carry a table alias, are skipped because the join level applies them.
                    // Grouping and window items (cn or cr) supply the group. Every other item must
                    // yield a JoinMarker and acts as a filter.
                    for (int index = (this.selectItems.get_Count() - 1); ((index >= this.selectCount) 
                                && accepted); index -= 1) {
                        IRecordNode node = this.selectItems.get_Item(index);
                        if (node.HasTableAlias()) {
                            continue;
                        }
                        IRowComparable value = node.JT(row);
                        if ((node.cn() 
                                    || node.cr())) {
                            group = ((IRowGroup)(value));
                            node.JH(this.rowMap);
                        }
                        else {
                            Assertions.Check((value is JoinMarker));
                            accepted = (keepAll || value.Equals(JoinMarker.s));
                        }
                    }
                    if ((accepted == false)) {
                        continue;
                    }
                    IRowList outputRow = null;
                    ObjectList2<object[]> groupRows = null;
                    // When aggregating, each output row is a LinkedValue registered in rowMap. A
                    // null group gives one entry under null. A group gives one entry for each
                    // member returned by cr(true) and then cr(false) until null.
                    if ((this.rowMap != null)) {
                        if ((group == null)) {
                            IRowSortedList linked = new LinkedValue(row.cs(), true, group);
                            this.rowMap.YY(group, linked);
                            outputRow = linked;
                        }
                        else {
                            for (IRowGroup member = group.cr(true); (member != null); 
                            member = group.cr(false)) {
                                if ((groupRows == null)) {
                                    groupRows = new ObjectList2<object[]>();
                                }
                                IRowSortedList linked = new LinkedValue(row.cs(), true, member);
                                this.rowMap.YY(member, linked);
                                groupRows.Add(new object[] {
                                            member,
                                            linked});
                                outputRow = linked;
                            }
                        }
                        // A group with no members produces no output, so the row is dropped.
                        if ((outputRow == null)) {
                            continue;
                        }
                    }
                    else {
                        outputRow = new PlaceholderRow(row.cs());
                    }
                    // Without per-member rows, the single output row is filled once. Otherwise
                    // each member's LinkedValue is filled with its own group, so grid nodes are
                    // bound to that member's map slot.
                    if (((group == null) 
                                || (groupRows == null))) {
                        this.FillRow(row, outputRow, group, keepAll);
                        processed.Add(outputRow);
                    }
                    else {
                        ListEnumerator<object[]> groupEnumerator = groupRows.K();
                        try {
                            while (groupEnumerator.MoveNext()) {
                                object[] entry = groupEnumerator.get_Current();
                                group = ((IRowGroup)(entry[0]));
                                outputRow = ((IRowSortedList)(entry[1]));
                                this.FillRow(row, outputRow, group, keepAll);
                                processed.Add(outputRow);
                            }
                        }
                        finally {
                            if ((groupEnumerator != null)) {
                                ((IDisposable)(groupEnumerator)).Dispose();
                            }
                        }
                    }
                    this.DecrementRemaining(true, true);
                }
            }
            finally {
                if ((rowEnumerator != null)) {
                    ((IDisposable)(rowEnumerator)).Dispose();
                }
            }
            return processed;
        }
        
        /// <summary>
        /// Writes cells in the order select, group, having, using the offsets that PrepareSelect
        /// assigned. For example, with selectCount 3, 2 group items and 1 having item, the offsets
        /// are 0, 3 and 5.
        /// </summary>
        private void FillRow(IRowList source, IRowList target, IRowGroup group, bool keepAll) {
            this.FillColumns(source, target, this.selectItems, this.selectCount, 0, this.rowMap, group, keepAll);
            this.FillColumns(source, target, this.groupItems, this.groupItems.j(), this.selectCount, this.rowMap, group, keepAll);
            this.FillColumns(source, target, this.havingItems, this.havingItems.j(), (this.selectCount + this.groupItems.j()), this.rowMap, group, keepAll);
        }
        
        /// <summary>
        /// Grid nodes are first given the map slot for the group and their absolute column index,
        /// and only then evaluated. PrepareSelect creates rowMap, or throws, whenever a select or
        /// having item is a grid node.
        /// </summary>
        private void FillColumns(IRowList source, IRowList target, ObjectList2<IRecordNode> nodes, int count, int offset, IRowMap map, IRowGroup group, bool keepAll) {
            for (int index = 0; (index < count); index += 1) {
                IRecordNode node = nodes.get_Item(index);
                if (node.cq()) {
                    ((IRowGrid)(node)).lX(map.qH(group), (index + offset), keepAll);
                }
                IRowComparable value = node.JT(source);
                target.cU(value);
            }
        }
        
        /// <summary>
        /// The child gets -1 for limit and skip, so both apply only at this level. Batch and block
        /// sizes go down the whole chain.
        /// </summary>
        public void Configure(int limit, int skip, int batchSize, int blockSize) {
            this.limit = limit;
            this.skip = skip;
            this.batchSize = batchSize;
            this.blockSize = blockSize;
            Assertions.Check((this.batchSize >= 10));
            if ((this.child != null)) {
                this.child.Configure(-1, -1, batchSize, blockSize);
            }
        }
        
        /// <summary>
        /// The returned list is rowBuffer itself, which is cleared here on every call. A driving
        /// level fills it from its own source, and a join level fills it by joining each given
        /// outer row. Once the limit has been reached, the call returns an empty batch.
        /// </summary>
        public ObjectList2<IRowList> JoinBatch(ObjectList2<IRowList> outerRows) {
            this.rowBuffer.Clear();
            if (this.IsLimitReached()) {
                return this.GetRowBuffer();
            }
            if ((this.joinType == EvdeFen.Sql.JoinType.NONE)) {
                // Rewinding the driving source is only wanted on the first pull. When the child
                // can prefetch and the last batch was not cut short, TryPrefetch loads the child's
                // windows first and decides whether to rewind.
                bool rewind = this.rewindOnNext;
                if ((this.prefetchChild && (this.batchFull == false))) {
                    rewind = this.TryPrefetch(this.rewindOnNext);
                }
                do {
                    this.batchFull = false;
                    do {
                        ObjectList2<IRowList> rows;
                        // A null outer row selects the driving path of JoinOuterRow. The loop ends
                        // when that returns null, because the source is exhausted, or when the
                        // limit or a full buffer marks the batch as full.
                        for (rows = this.JoinOuterRow(((IRowList)(null)), rewind); (rows != null); 
                        rows = this.JoinOuterRow(((IRowList)(null)), false)) {
                            this.GetRowBuffer().C(this.ProcessRows(rows, false));
                            if ((this.IsLimitReached() 
                                        || ((this.HasJoin() == false) 
                                        && this.IsBufferFull()))) {
                                this.batchFull = true;
                                break;
                            }
                        }
                        // If the source ran out, the next child window has to be joined against
                        // the whole source again, so the next pass rewinds. A full batch resumes
                        // where it stopped instead.
                        rewind = (this.batchFull == false);
                    }
                    // Keeps loading further child windows while the buffer has room, the limit is
                    // not reached and the child still has data. This gives the nested loop over
                    // driving rows and child windows.
                    while (((this.prefetchChild 
                                && (this.IsBufferFull() == false))
                                && ((this.IsLimitReached() == false) 
                                && this.TryPrefetch(false))));
                    // Unmatched rows from outer joins further down the chain are collected once
                    // the buffer is empty, or always when everything is being buffered for
                    // aggregation.
                    if (((this.GetRowBuffer().j() == 0) 
                                || this.bufferAll)) {
                        this.GetRowBuffer().C(this.ProcessRows(this.BuildRowSet(), false));
                    }
                }
                while ((this.FlushRowMap((this.batchFull == false)) == false));
                this.ApplyGrouping();
            }
            else {
                ListEnumerator<IRowList> outerEnumerator = outerRows.K();
                try {
                    while (outerEnumerator.MoveNext()) {
                        IRowList outer = outerEnumerator.get_Current();
                        this.GetRowBuffer().C(this.JoinOuterRow(outer, true));
                    }
                }
                finally {
                    if ((outerEnumerator != null)) {
                        ((IDisposable)(outerEnumerator)).Dispose();
                    }
                }
            }
            return this.GetRowBuffer();
        }
        
        /// <summary>
        /// Returns the padded unmatched outer and inner rows of this level, then pushes them
        /// through the child and appends the child's own unmatched rows. Both collectors clear
        /// their state, so a second call adds nothing from this level.
        /// </summary>
        public ObjectList2<IRowList> BuildRowSet() {
            ObjectList2<IRowList> rows = new ObjectList2<IRowList>();
            rows.C(this.CollectUnmatchedOuter());
            rows.C(this.CollectUnmatchedInner());
            if ((this.child != null)) {
                ObjectList2<IRowList> joined = new ObjectList2<IRowList>();
                if ((rows.j() > 0)) {
                    // At a join level whose child can prefetch, the unmatched rows are joined
                    // against every child window in turn, starting from the first.
                    bool prefetch = (this.HasJoin() && this.child.TryPrefetch(true));
                    do {
                        joined.C(this.child.JoinBatch(rows));
                    }
                    while ((prefetch && this.child.TryPrefetch(false)));
                }
                joined.C(this.child.BuildRowSet());
                rows = joined;
            }
            return rows;
        }
        
        /// <summary>
        /// Appends one NullCell for each of this level's columns, then lets each child level append
        /// its own. The result is a row as wide as the whole chain, as FlushRowMap needs for an
        /// empty aggregate.
        /// </summary>
        public IRowList PadRow(IRowList row) {
            for (int i = 0; (i < this.columnCount); i += 1) {
                row.cU(new NullCell(null));
            }
            return ((this.child == null) ? row : this.child.PadRow(row));
        }
        
        /// <summary>
        /// Counts grid, grouping, sorted-grouping and window items, assigns column positions to
        /// group and having items after the select columns, and chooses how rows are buffered.
        /// </summary>
        private void PrepareSelect() {
            int gridCount = 0;
            int groupingCount = 0;
            int sortedCount = 0;
            int windowCount = 0;
            ListEnumerator<IRecordNode> nodes = this.selectItems.K();
            try {
                while (nodes.MoveNext()) {
                    IRecordNode node = nodes.get_Current();
                    node.ApplyFilter(this.planner);
                    if (node.cq()) {
                        gridCount += 1;
                        this.needsFullScan = (this.needsFullScan || ((IRowGrid)(node)).cT());
                    }
                    if (node.cn()) {
                        groupingCount += 1;
                        if (node.cI()) {
                            sortedCount += 1;
                        }
                    }
                    if (node.cr()) {
                        windowCount += 1;
                    }
                }
            }
            finally {
                if ((nodes != null)) {
                    ((IDisposable)(nodes)).Dispose();
                }
            }

            // Group items, and then having items, take the positions from selectCount onward.
            // FillRow writes them there, and FlushRowMap and ApplyGrouping later strip them from
            // the end of the row.
            int position = this.selectCount;
            if ((this.groupNode != null)) {
                this.groupTable = new JoinTableImpl<IRowListItem, IRowList>();
                ListEnumerator<IRecordNode> groupEnumerator = this.groupItems.K();
                try {
                    while (groupEnumerator.MoveNext()) {
                        IRecordNode node = groupEnumerator.get_Current();
                        node.Jb(position++);
                    }
                }
                finally {
                    if ((groupEnumerator != null)) {
                        ((IDisposable)(groupEnumerator)).Dispose();
                    }
                }
                this.groupNode.ApplyFilter(this.planner);
            }
            if ((this.havingNode != null)) {
                ListEnumerator<IRecordNode> havingEnumerator = this.havingItems.K();
                try {
                    while (havingEnumerator.MoveNext()) {
                        IRecordNode node = havingEnumerator.get_Current();
                        node.Jb(position++);
                        if (node.cq()) {
                            gridCount += 1;
                        }
                    }
                }
                finally {
                    if ((havingEnumerator != null)) {
                        ((IDisposable)(havingEnumerator)).Dispose();
                    }
                }
                this.havingNode.ApplyFilter(this.planner);
            }
            // Any aggregate, grouping or window item needs a SortBuffer. Buffering everything
            // applies when no grouping item is sorted. Window items combined with a sorted
            // grouping item are rejected.
            if (((gridCount > 0) 
                        || ((groupingCount > 0) || (windowCount > 0)))) {
                this.bufferAll = (sortedCount == 0);
                if ((this.bufferAll || (windowCount <= 0))) {
                    this.rowMap = new SortBuffer();
                }
                else {
                    throw new Exception("ORDER BY cannot be used in this expression.");
                }
            }
            // Aggregates without grouping items must still yield one row when no input row
            // arrives. FlushRowMap handles that case.
            this.emitEmptyAggregate = ((gridCount > 0) 
                        && (groupingCount == 0));
        }
        
        /// <summary>
        /// RIGHT and FULL need inner keys to find inner rows that never matched. LEFT, FULL and
        /// LEFT_ANTI need outer tracking.
        /// </summary>
        private void PrepareOuterJoin() {
            if (((this.joinType == EvdeFen.Sql.JoinType.RIGHT) 
                        || (this.joinType == EvdeFen.Sql.JoinType.FULL))) {
                this.matchedInnerKeys = new Dictionary<int, object>();
            }
            if (((this.joinType == EvdeFen.Sql.JoinType.LEFT) 
                        || ((this.joinType == EvdeFen.Sql.JoinType.FULL) 
                        || (this.joinType == EvdeFen.Sql.JoinType.LEFT_ANTI)))) {
                this.unmatchedOuterRows = new UnmatchedTable();
                this.matchedOuterKeys = new Dictionary<int, object>();
            }
        }
        
        /// <summary>
        /// Moves finished entries from rowMap into the buffer and reports whether the batch is
        /// done. Entries whose nn() is true are held back until complete is true. The finally block
        /// passes the flushed groups to qb, or null once the flush is complete.
        /// </summary>
        private bool FlushRowMap(bool complete) {
            // The rowMap == null case always returns true, since emitEmptyAggregate requires a
            // grid node and therefore a rowMap. An empty map with aggregates but no grouping
            // produces one row from a padded row processed with keepAll, which bypasses every
            // filter.
            if (((this.rowMap == null) 
                        || this.rowMap.nq())) {
                if ((this.emitEmptyAggregate == false)) {
                    return true;
                }
                IRowList emptyRow = this.PadRow(new PlaceholderRow(0));
                ObjectList2<IRowList> emptyRows = new ObjectList2<IRowList>();
                emptyRows.Add(emptyRow);
                this.ProcessRows(emptyRows, true);
            }
            // Cleared so that the empty-aggregate row is produced at most once. The buffer is also
            // cleared, because the LinkedValues that ProcessRows put there already live in rowMap.
            this.emitEmptyAggregate = false;
            this.GetRowBuffer().Clear();
            ObjectList2<IRowGroup> flushed = new ObjectList2<IRowGroup>();
            try {
                // The plain path applies when no grid node needs a full scan and there is neither
                // a having node nor a grouping node. Entries are then emitted as they are.
                if (((this.needsFullScan 
                            || (this.havingNode != null)) 
                            || (this.groupNode != null)) == false) {
                    IEnumerator<IRowSortedList> entries = this.rowMap.nJ().GetEnumerator();
                    try {
                        while (entries.MoveNext()) {
                            IRowSortedList entry = entries.Current;
                            if ((entry.nn() && (complete == false))) {
                                continue;
                            }
                            // Setting complete before returning matters, because the finally block
                            // reads it and then passes null to qb.
                            if (this.IsLimitReached()) {
                                complete = true;
                                return true;
                            }
                            flushed.Add(entry.nI());
                            this.GetRowBuffer().Add(entry);
                            this.DecrementRemaining(false, true);
                        }
                    }
                    finally {
                        if ((entries != null)) {
                            entries.Dispose();
                        }
                    }
                    return (complete 
                                || (this.GetRowBuffer().j() > 0));
                }
                // On this path, grid select nodes are first re-evaluated against each entry, so
                // their final aggregate values are in place before the having test.
                IEnumerator<IRowSortedList> groupedEntries = this.rowMap.nJ().GetEnumerator();
                try {
                    while (groupedEntries.MoveNext()) {
                        IRowSortedList entry = groupedEntries.Current;
                        if ((entry.nn() && (complete == false))) {
                            continue;
                        }
                        if (this.IsLimitReached()) {
                            complete = true;
                            return true;
                        }
                        flushed.Add(entry.nI());
                        for (int index = 0; (index < this.selectCount); index += 1) {
                            IRecordNode node = this.selectItems.get_Item(index);
                            if (node.cq()) {
                                node.JO(entry);
                            }
                        }
                        if ((this.havingNode == null)) {
                            this.GetRowBuffer().Add(entry);
                            this.DecrementRemaining(false, true);
                        }
                        else if (this.havingNode.JO(entry).Equals(JoinMarker.s)) {
                            // Rows that pass the having test lose their trailing having cells, one
                            // for each having item. For example, with 6 cells and 1 having item,
                            // index 5 is removed.
                            int extra = this.havingItems.j();
                            for (int index = (entry.Count - 1); ((index >= 0) 
                                        && (extra > 0)); 
                            extra -= 1) {
                                entry.RemoveAt(index);
                                index -= 1;
                            }
                            this.GetRowBuffer().Add(entry);
                            this.DecrementRemaining(false, true);
                        }
                    }
                }
                finally {
                    if ((groupedEntries != null)) {
                        groupedEntries.Dispose();
                    }
                }
                return (complete 
                            || (this.GetRowBuffer().j() > 0));
            }
            finally {
                this.rowMap.qb(((complete == false)
                            ? flushed
                            : null));
            }
        }
        
        /// <summary>
        /// Regroups the current batch by the RowKey that groupNode computes. It strips the trailing
        /// group-item cells, then refills the buffer from groupTable up to the limit. Grouping only
        /// covers rows within this one batch, because groupTable is always cleared afterwards.
        /// </summary>
        private void ApplyGrouping() {
            if ((this.groupNode == null)) {
                return;
            }
            try {
                ListEnumerator<IRowList> rows = this.GetRowBuffer().K();
                try {
                    while (rows.MoveNext()) {
                        IRowList row = rows.get_Current();
                        RowKey key = ((RowKey)(this.groupNode.JO(row)));
                        int extra = this.groupItems.j();
                        for (int index = (row.Count - 1); ((index >= 0) 
                                    && (extra > 0)); 
                        extra -= 1) {
                            row.RemoveAt(index);
                            index -= 1;
                        }
                        this.groupTable.YX(key, row);
                    }
                }
                finally {
                    if ((rows != null)) {
                        ((IDisposable)(rows)).Dispose();
                    }
                }

                this.GetRowBuffer().Clear();
                IEnumerator<IRowList> grouped = this.groupTable.nJ().GetEnumerator();
                try {
                    while (grouped.MoveNext()) {
                        IRowList row = grouped.Current;
                        if (this.IsLimitReached()) {
                            break;
                        }
                        this.GetRowBuffer().Add(row);
                        this.DecrementRemaining(false, false);
                    }
                }
                finally {
                    if ((grouped != null)) {
                        grouped.Dispose();
                    }
                }
            }
            finally {
                this.groupTable.Clear();
            }
        }
        
        /// <summary>
        /// Only records the sides that this join type tracks. A matched outer row is removed from
        /// the unmatched table, because an earlier window may have put it there.
        /// </summary>
        private void MarkMatched(IRowList outer, IRowList inner) {
            if ((this.matchedInnerKeys != null)) {
                int innerKey = inner.qk();
                if ((this.matchedInnerKeys.ContainsKey(innerKey) == false)) {
                    this.matchedInnerKeys.Add(innerKey, PagedJoinBase<TResult>.Marker);
                }
            }
            if ((this.matchedOuterKeys != null)) {
                int outerKey = outer.qk();
                if ((this.matchedOuterKeys.ContainsKey(outerKey) == false)) {
                    this.matchedOuterKeys.Add(outerKey, PagedJoinBase<TResult>.Marker);
                }
                if ((this.unmatchedOuterRows != null)) {
                    this.unmatchedOuterRows.Remove(outerKey);
                }
            }
        }
        
        /// <summary>
        /// An outer row that has matched in any pass is never recorded as unmatched. Rows are keyed
        /// by qk(), so repeats of the same row share one entry.
        /// </summary>
        private void MarkUnmatched(IRowList outer) {
            if ((this.unmatchedOuterRows == null)) {
                return;
            }
            int outerKey = outer.qk();
            if ((this.matchedOuterKeys.ContainsKey(outerKey) == false)) {
                this.unmatchedOuterRows.e(outerKey, outer);
            }
        }
        
        /// <summary>
        /// Rescans the whole inner result to find rows whose key never matched, and pads them on
        /// the outer side. It runs once, because matchedInnerKeys is set to null at the end.
        /// </summary>
        private ObjectList2<IRowList> CollectUnmatchedInner() {
            ObjectList2<IRowList> rows = new ObjectList2<IRowList>();
            if ((this.matchedInnerKeys == null)) {
                return rows;
            }
            // The window is removed so that Rewind and NextRow use the underlying result. The
            // finally block restores it even if reading fails.
            PageWindow savedWindow = this.pageWindow;
            this.pageWindow = null;
            try {
                this.Rewind(((IRowList)(null)));
                // When a window was in use, the result is read one page at a time, and the loop
                // continues while GetRemainingPageRows reports more rows.
                if ((savedWindow != null)) {
                    this.SetCacheSize(1);
                    this.GetPageRowCount();
                }
                do {
                    for (IRowList inner = this.NextRow(); (inner != null); 
                    inner = this.NextRow()) {
                        if ((this.matchedInnerKeys.ContainsKey(inner.qk()) == false)) {
                            rows.Add(this.CombineRows(((IRowList)(null)), inner));
                        }
                    }
                }
                while (((savedWindow != null) 
                            && (this.GetRemainingPageRows() > 0)));
            }
            finally {
                this.pageWindow = savedWindow;
            }
            this.matchedInnerKeys = null;
            return rows;
        }
        
        /// <summary>
        /// Pads every outer row that never matched with empty cells for this level. Both outer
        /// structures are then set to null, so the rows are produced only once.
        /// </summary>
        private ObjectList2<IRowList> CollectUnmatchedOuter() {
            ObjectList2<IRowList> rows = new ObjectList2<IRowList>();
            if ((this.unmatchedOuterRows == null)) {
                return rows;
            }
            ListEnumerator<IRowList> outerEnumerator = this.unmatchedOuterRows.Q().K();
            try {
                while (outerEnumerator.MoveNext()) {
                    IRowList outer = outerEnumerator.get_Current();
                    rows.Add(this.CombineRows(outer, ((IRowList)(null))));
                }
            }
            finally {
                if ((outerEnumerator != null)) {
                    ((IDisposable)(outerEnumerator)).Dispose();
                }
            }
            this.unmatchedOuterRows = null;
            this.matchedOuterKeys = null;
            return rows;
        }
        
        /// <summary>
        /// Returns the live buffer and not a copy. HasRows relies on this when it calls
        /// HasRows(false) and then reads the refilled buffer through the same reference.
        /// </summary>
        public ObjectList2<IRowList> GetRowBuffer() {
            ObjectList2<IRowList> buffer = this.rowBuffer;
            return buffer;
        }
        
        public IRowSource AsSource() {
            IRowSource source = this;
            return source;
        }
        
        public int GetBufferCount() {
            int count = this.rowBuffer.j();
            return count;
        }
        
        /// <summary>
        /// Opens this level and then the child, in order: pass limit and skip to the planner, open
        /// the result, resolve and map columns, and open the child with the combined columns. Then
        /// it prepares selection for the driving level or join tracking for a join level, and last
        /// it finds the join condition.
        /// </summary>
        public void Open(ISqlPlanner planner, int outerColumnCount, EvdeFen.Sql.ColumnInfo[] outerColumns) {
            Assertions.Check((outerColumnCount >= 0));
            this.planner = planner;
            this.outerColumns = outerColumns;
            this.outerColumnCount = outerColumnCount;
            this.planner.XG(this.limit, this.skip);
            this.OpenResultSet();
            Assertions.Check((this.result != null));
            this.columns = this.ResolveResultColumns();
            this.columnCount = this.columns.Length;
            this.MapColumns();
            if ((this.child != null)) {
                EvdeFen.Sql.ColumnInfo[] combined;
                int outerLength;
                int ownLength;
                int i;
                // The child sees the outer columns first and this level's columns after them. For
                // example, 2 outer and 3 own columns give the child 5, with this level's at
                // positions 2 to 4.
                outerLength = ((this.outerColumns == null) 
                            ? 0
                            : this.outerColumns.Length);
                ownLength = this.columns.Length;
                combined = new EvdeFen.Sql.ColumnInfo[(outerLength + ownLength)];
                for (i = 0; (i < outerLength); i += 1) {
                    combined[i] = this.outerColumns[i];
                }
                for (i = 0; (i < ownLength); i += 1) {
                    combined[(outerLength + i)] = this.columns[i];
                }
                this.child.Open(this.planner, (this.outerColumnCount + this.columnCount), combined);
            }
            if ((this.joinType == EvdeFen.Sql.JoinType.NONE)) {
                this.selectItems = this.planner.qU();
                this.ApplyFilters();
                this.selectCount = this.planner.qq();
                // The first entry of each list is the having or group node itself. The remaining
                // entries become the items that are written after the select columns.
                this.havingNode = this.SplitFirst(this.planner.qJ(), this.havingItems);
                this.groupNode = this.SplitFirst(this.planner.qc(), this.groupItems);
                this.BindExpressions(this.selectItems);
                this.PrepareSelect();
                this.prefetchChild = ((this.child != null) 
                            && this.child.CanPrefetch());
            }
            else {
                this.PrepareOuterJoin();
                this.outputMap = this.planner.XH(this.table, this.outerColumnCount);
            }
            this.FindJoinCondition();
        }
        
        /// <summary>
        /// Only this level's result is closed before reopening. The child's result stays open. When
        /// PageSizing.w rejects the planner's options, join levels use 16 and the driving level
        /// uses 0.
        /// </summary>
        private void OpenResultSet() {
            if ((this.result != null)) {
                this.CloseChain(false);
            }
            int options = this.planner.qn().nH();
            if ((PageSizing.w(options) == false)) {
                options = (this.IsJoin() ? 16 : 0);
            }
            TResult opened = this.OpenResult(this.planner, this.table, this.outerColumns, options);
            this.resultFresh = ((object)(opened) != null);
            this.result = opened;
        }
        
        /// <summary>
        /// Takes the first planner item whose table alias matches this table's alias under
        /// AliasComparer.f. If none matches, joinCondition stays null and JoinRows keeps every
        /// combination.
        /// </summary>
        private void FindJoinCondition() {
            ListEnumerator<IRecordNode> nodes = this.planner.qU().K();
            try {
                while (nodes.MoveNext()) {
                    IRecordNode node = nodes.get_Current();
                    if ((node.HasTableAlias() && (AliasComparer.f(node.GetTableAlias(), this.table.GetAlias()) == 0))) {
                        this.joinCondition = node;
                        node.ApplyFilter(this.planner);
                        return;
                    }
                }
            }
            finally {
                if ((nodes != null)) {
                    ((IDisposable)(nodes)).Dispose();
                }
            }
        }
        
        /// <summary>
        /// Empties rest, then copies every element after the first into it and returns the first.
        /// For example, [h, a, b] returns h with rest [a, b]. An empty source returns null and
        /// leaves rest empty.
        /// </summary>
        private IRecordNode SplitFirst(ObjectList2<IRecordNode> source, ObjectList2<IRecordNode> rest) {
            rest.Clear();
            IRecordNode first;
            if ((source.j() > 0)) {
                for (int i = 1; (i < source.j()); i += 1) {
                    rest.Add(source.cY(i));
                }
                first = source.cY(0);
            }
            else {
                first = null;
            }
            return first;
        }
        
        private bool IsJoin() {
            bool joined;
            joined = (this.joinType != EvdeFen.Sql.JoinType.NONE);
            return joined;
        }
        
        private EvdeFen.Sql.ColumnInfo[] ResolveResultColumns() {
            EvdeFen.Sql.ColumnInfo[] resolved;
            resolved = this.ResolveColumns(this.result, this.planner);
            return resolved;
        }
        
        private void MapColumns() {
            this.BuildColumnMap(this.table, this.planner, this.columns);
        }
        
        private void ApplyFilters() {
            IFilterSet filters = this.planner.qE();
            if ((filters == null) 
                        || (filters.f() == false)) {
                return;
            }
            this.ApplyAll(filters, this.selectItems);
        }
        
        /// <summary>
        /// Follows ck() links from each node until ck() returns null. If the last node reached is
        /// an ExpressionCell, it is bound to this table through qq.
        /// </summary>
        private void BindExpressions(ObjectList2<IRecordNode> nodes) {
            ListEnumerator<IRecordNode> nodeEnumerator = nodes.K();
            try {
                while (nodeEnumerator.MoveNext()) {
                    IRecordNode node = nodeEnumerator.get_Current();
                    IRecordNode innermost = node;
                    for (IRecordNode next = node.ck(); (next != null); 
                    next = innermost.ck()) {
                        innermost = next;
                    }
                    if ((innermost is ExpressionCell)) {
                        ((ExpressionCell)(innermost)).qq(this.table);
                    }
                }
            }
            finally {
                if ((nodeEnumerator != null)) {
                    ((IDisposable)(nodeEnumerator)).Dispose();
                }
            }
        }
        
        public void SetChild(IRowSet child) {
            this.child = child;
        }
        
        /// <summary>
        /// Primes the next batch and reports whether it holds any rows. When starting over, the
        /// limit is raised by skip, because the skipped rows are produced and counted before they
        /// are dropped. For example, limit 10 and skip 5 give remainingRows 15, and the first 5
        /// rows are removed.
        /// </summary>
        public bool HasRows(bool fromStart) {
            this.rewindOnNext = fromStart;
            int toSkip = 0;
            if (fromStart) {
                this.remainingRows = int.MaxValue;
                if ((this.limit >= 0)) {
                    this.remainingRows = this.limit;
                    if ((this.skip >= 0)) {
                        this.remainingRows = (this.remainingRows + this.skip);
                    }
                }
                if ((this.skip >= 0)) {
                    toSkip = this.skip;
                }
            }
            ObjectList2<IRowList> rows = this.JoinBatch(((ObjectList2<IRowList>)(null)));
            // Skipped rows can span several batches. Once a batch is used up, HasRows(false)
            // refills the same shared buffer without rewinding or resetting toSkip, and rows
            // reflects the refill.
            while (((toSkip > 0) 
                        && ((rows != null) 
                        && (rows.j() > 0)))) {
                while (((toSkip > 0) 
                            && (rows.j() > 0))) {
                    rows.RemoveAt(0);
                    toSkip -= 1;
                }
                if ((rows.j() > 0)) {
                    return true;
                }
                this.HasRows(false);
            }
            return ((rows != null) 
                        && (rows.j() > 0));
        }
        
        /// <summary>
        /// The driving level returns false here. A join level can prefetch only if every level
        /// below it can as well.
        /// </summary>
        public bool CanPrefetch() {
            bool canPrefetch;
            canPrefetch = (this.HasJoin() 
                        && ((this.child == null) 
                        || this.child.CanPrefetch()));
            return canPrefetch;
        }
        
        /// <summary>
        /// Advances the chain of page windows like an odometer, with the deepest level changing
        /// fastest. A child that still has a window is simply advanced. When a child runs out, this
        /// level loads its next window and restarts the child from the start. The result is true
        /// only if both succeed.
        /// </summary>
        public bool TryPrefetch(bool fromStart) {
            bool childReady = false;
            if ((this.child != null)) {
                childReady = this.child.TryPrefetch(fromStart);
                if ((childReady == false)) {
                    // An exhausted child makes this level load its next window and restart the
                    // child from the start.
                    return (this.HasJoin() && (this.FillPageWindow(false) && this.child.TryPrefetch(true)));
                }
                if ((fromStart == false)) {
                    return true;
                }
            }
            if ((this.HasJoin() == false)) {
                return childReady;
            }
            // Starting over always reports true, even when the first window loads empty. A
            // continuing call reports whether the next window has rows.
            return (this.FillPageWindow(fromStart) || fromStart);
        }
        
        private bool HasJoin() {
            bool joined;
            joined = (this.joinType != EvdeFen.Sql.JoinType.NONE);
            return joined;
        }
        
        /// <summary>
        /// Loads the next block of this level's inner rows into a reusable PageWindow. A fresh
        /// start rewinds and takes the page row count. Otherwise RateMeter picks how many pages to
        /// load from the timing of the last window.
        /// </summary>
        private bool FillPageWindow(bool fromStart) {
            PageWindow window = this.pageWindow;
            if ((window != null)) {
                window.Clear();
            }
            else {
                window = new PageWindow(this.outputMap, this.columns, this.outerColumns);
            }
            // Detached while filling, so that Rewind and NextRow read the underlying result and
            // not the old window.
            this.pageWindow = null;
            int pageRows = -1;
            int pagesPerBlock = this.GetCacheSize();
            bool paged = this.IsPaged();
            if (fromStart) {
                this.Rewind(((IRowList)(null)));
                pageRows = this.GetPageRowCount();
            }
            else {
                this.rateMeter.Sample();
                pagesPerBlock = this.rateMeter.Evaluate();
                this.SetCacheSize(pagesPerBlock);
                pageRows = this.GetRemainingPageRows();
            }
            int totalPages = pagesPerBlock;
            this.rateMeter.Mark(totalPages);
            int pagesLeft = pagesPerBlock;
            // Each step asks for one page of rows, or blockSize rows when the result is not paged.
            // A step that adds fewer rows than wanted means the source ran out, and loading stops.
            while (((pagesLeft > 0) 
                        && ((paged == false) 
                        || (pageRows > 0)))) {
                int wanted = (paged ? pageRows : this.blockSize);
                window.u((window.f() + wanted));
                int before = window.f();
                while (window.h(this.NextRow())) {
                }
                if (((window.f() - before) < wanted)) {
                    break;
                }
                pagesLeft -= 1;
                if ((pagesLeft > 0)) {
                    pageRows = this.GetRemainingPageRows();
                }
                else if (fromStart) {
                    if ((window.f() < this.blockSize)) {
                        pagesLeft = pagesPerBlock;
                        totalPages += pagesPerBlock;
                        pageRows = this.GetRemainingPageRows();
                    }
                }
            }
            // The page count and the window's row total are fed back to RateMeter, so the next
            // Evaluate can compare timings. The cache size returns to 1 for ordinary reads.
            this.rateMeter.SetCycleCount(totalPages);
            this.SetCacheSize(1);
            int filled = window.f();
            this.pageWindow = window;
            this.rateMeter.SetRowTotal(filled);
            bool hasRows = (filled > 0);
            return hasRows;
        }
        
        /// <summary>
        /// With closeChild false, only this level's result is closed, which is how OpenResultSet
        /// reopens without disturbing the child.
        /// </summary>
        public void CloseChain(bool closeChild) {
            this.CloseResult(this.result);
            this.result = default(TResult);
            if ((closeChild && (this.child != null))) {
                this.child.CloseChain(closeChild);
            }
        }
        
        public int GetColumnCount() {
            int count;
            count = this.GetAllColumns().Length;
            return count;
        }
        
        /// <summary>
        /// Built on the first call and cached afterwards. Each part from cH() of the first
        /// selectCount select nodes gives one column. Position runs across all nodes, while ordinal
        /// restarts for each node, so nodes with 2 and 1 parts give (0,0), (1,1) and (2,0).
        /// </summary>
        public EvdeFen.Sql.ColumnInfo[] GetAllColumns() {
            if ((this.allColumns != null)) {
                return this.allColumns;
            }
            ObjectList2<EvdeFen.Sql.ColumnInfo> collected = new ObjectList2<EvdeFen.Sql.ColumnInfo>();
            int position = 0;
            for (int index = 0; (index < this.selectCount); index += 1) {
                IRecordNode node = this.selectItems.cY(index);
                int ordinal = 0;
                IRecordNode[] parts = node.cH();
                for (int part = 0; (part < parts.Length); part += 1) {
                    IRecordNode item = parts[part];
                    EvdeFen.Sql.ColumnInfo column = item.Xr(position, ordinal);
                    Assertions.Check((column != null));
                    collected.Add(column);
                    ordinal += 1;
                    position += 1;
                }
            }
            this.allColumns = collected.B(typeof(EvdeFen.Sql.ColumnInfo));
            return this.allColumns;
        }
        
        /// <summary>
        /// Registers the watcher on this level's current result and on every level down the chain.
        /// </summary>
        public void AddPageWatcher(EvdeFen.Sql.INextPageWatcher watcher) {
            this.SetPageWatcher(this.result, watcher);
            if ((this.child != null)) {
                this.child.AddPageWatcher(watcher);
            }
        }
        
        /// <summary>
        /// Keys each column by its alias for a subquery source, by name::tableAlias for a nested
        /// join, and by its name otherwise. Keys are lowercased, so a nested-join column Id under
        /// alias t1 becomes id::t1. The map, the table names and the outer column count then go to
        /// targetPlanner.U.
        /// </summary>
        protected virtual void BuildColumnMap(EvdeFen.Sql.SqlTable sourceTable, ISqlPlanner targetPlanner, EvdeFen.Sql.ColumnInfo[] sourceColumns) {
            bool isQuery = (sourceTable.GetQuery() != null);
            bool isNestedJoin = (sourceTable.GetNestedJoin() != null);
            AliasDictionary<string, ObjectList2<EvdeFen.Sql.ColumnInfo>> columnMap;
            columnMap = new AliasDictionary<string, ObjectList2<EvdeFen.Sql.ColumnInfo>>();
            for (int index = 0; (index < sourceColumns.Length); index += 1) {
                EvdeFen.Sql.ColumnInfo column = sourceColumns[index];
                string key;
                if (isQuery) {
                    key = column.GetColumnAlias();
                }
                else if (isNestedJoin) {
                    key = (column.GetColumnName() + ("::" + column.GetTableAlias()));
                }
                else {
                    key = column.GetColumnName();
                }
                ObjectList2<EvdeFen.Sql.ColumnInfo> entry = new ObjectList2<EvdeFen.Sql.ColumnInfo>();
                entry.Add(column);
                columnMap.R(key.ToLower(), entry);
            }
            ObjectList2<EvdeFen.Sql.SqlTable> tables;
            tables = TableNames.S(sourceTable);
            targetPlanner.U(isQuery, isNestedJoin, tables, columnMap, sourceColumns, this.outerColumnCount);
        }
        
        protected virtual void ApplyAll(IFilterSet filters, ObjectList2<IRecordNode> nodes) {
            ListEnumerator<IRecordNode> nodeEnumerator = nodes.K();
            try {
                while (nodeEnumerator.MoveNext()) {
                    IRecordNode node = nodeEnumerator.get_Current();
                    this.ApplyFilterValue(filters, node);
                }
            }
            finally {
                if ((nodeEnumerator != null)) {
                    ((IDisposable)(nodeEnumerator)).Dispose();
                }
            }
        }
        
        /// <summary>
        /// Recurses through cX() children down to the leaves. A leaf with a value from filters.u is
        /// wrapped as a constant ExpressionCell and passed, together with the node, to Xn on
        /// node.ck(). A leaf with a null value is left alone.
        /// </summary>
        private void ApplyFilterValue(IFilterSet filters, IRecordNode node) {
            if ((node.cX() != null)) {
                ListEnumerator<IRecordRow> children = node.cX().K();
                try {
                    while (children.MoveNext()) {
                        IRecordNode inner = children.get_Current();
                        this.ApplyFilterValue(filters, inner);
                    }
                }
                finally {
                    if ((children != null)) {
                        ((IDisposable)(children)).Dispose();
                    }
                }
            }
            else {
                EvdeFen.Sql.SqlValue value = filters.u(node);
                if ((value != null)) {
                    node.ck().Xn(((IRecordRow)(node)), new ExpressionCell(new EvdeFen.Sql.SqlValueExpression(value), node.ck(), node.cE()));
                }
            }
        }
        
        /// <summary>
        /// Tunes the number of pages per block from the wall-clock time of successive window loads.
        /// Mark stamps the start of a fill, SetRowTotal records the rows it yielded, and the next
        /// Sample measures the elapsed time, which covers both the fill and the joining of that
        /// window's rows.
        /// </summary>
        private sealed class RateMeter {
            
            private float trend;
            
            private static int DefaultStep = 2;
            
            private long[] ticks;
            
            private float[] timePerRow;
            
            private float[] rateChange;
            
            private int step;
            
            private int pagesPerBlock;
            
            /// <summary>
            /// The row total of the latest window, used as the divisor for time per row. rowDelta
            /// keeps the change from the window before it.
            /// </summary>
            private int treatedRows;
            
            private int rowDelta;
            
            private int meterId;
            
            private int cycle;
            
            private float GetTimePerRow() {
                float value = this.timePerRow[1];
                return value;
            }
            
            private float GetRateChange() {
                float value = this.rateChange[1];
                return value;
            }
            
            private float GetTrend() {
                float value = this.trend;
                return value;
            }
            
            public void Mark(int pages) {
                this.ticks[1] = System.DateTime.Now.Ticks;
                this.cycle += 1;
                this.pagesPerBlock = pages;
            }
            
            public void SetCycleCount(int pages) {
                this.pagesPerBlock = pages;
            }
            
            public void Sample() {
                this.ticks[0] = this.ticks[1];
                this.ticks[1] = System.DateTime.Now.Ticks;
                this.timePerRow[0] = this.timePerRow[1];
                // DateTime ticks are 100-nanosecond units. A zero row count is replaced by the
                // divisor 1000000 instead of dividing by zero.
                this.timePerRow[1] = ((float)(this.ticks[1] - this.ticks[0]) / (float)(this.treatedRows == 0 ? 1000000 : this.treatedRows));
                this.rateChange[0] = this.rateChange[1];
                this.rateChange[1] = ((this.timePerRow[1] - this.timePerRow[0]) / (this.rowDelta == 0 ? 1000000 : this.rowDelta));
                // The sign of rowDelta is folded in, so a shrinking window reverses the direction
                // of the trend. A zero rowDelta counts as positive.
                this.trend = ((this.rateChange[1] - this.rateChange[0]) * (this.rowDelta >= 0 ? 1 : -1));
            }
            
            public void SetRowTotal(int rows) {
                this.rowDelta = (rows - this.treatedRows);
                this.treatedRows = rows;
            }
            
            /// <summary>
            /// A falling trend, or a rising trend with a falling rate change, adds two steps: with
            /// the default step 2, 3 pages become 7. A rising trend with a rising change removes
            /// one step while above the step, so 3 becomes 1 and 2 stays 2. Other cases keep the
            /// current count.
            /// </summary>
            public int Evaluate() {
                int pages = this.pagesPerBlock;
                float change = this.GetRateChange();
                float direction = this.GetTrend();
                if (((direction < 0f) 
                            || ((direction > 0f) 
                            && (change < 0f)))) {
                    pages = (pages + (this.step * 2));
                }
                else if (((direction > 0f) 
                            && (change > 0f))) {
                    if ((pages > this.step)) {
                        pages = (pages - this.step);
                    }
                }
                // The log line is written only when Logger.f() returns true.
                if (Logger.f()) {
                    string message = string.Format("[table:{0}; cycle:{1}] time_per_row={2}, treated_rows={3}, new_pages_per_block={4}", new object[] {
                                this.meterId,
                                this.cycle,
                                this.GetTimePerRow(),
                                this.treatedRows,
                                pages});
                    Logger.S(("Joining:" + message));
                }
                int evaluated = pages;
                return evaluated;
            }
            
            public RateMeter() {
                this.ticks = new long[2];
                this.timePerRow = new float[2];
                this.rateChange = new float[2];
                this.step = RateMeter.DefaultStep;
                this.treatedRows = 0;
                this.rowDelta = 0;
                // Each meter takes the next number from the shared static counter of this generic
                // type.
                this.meterId = (++PagedJoinBase<TResult>.meterCount);
            }
        }
    }
}
