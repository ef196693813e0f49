/*
 * Runs one step of a chain of join steps: each step opens a result for its own table through
 * abstract hooks that a subclass supplies, joins incoming outer rows with its own inner rows, and
 * passes the combined rows to the next step through IJoinStage. Initialize must run before any
 * reading; it opens the result, reads the columns and passes the widened column list down the
 * chain. A step with join type NONE has no outer input and drives the chain: it fetches rows,
 * groups, orders and buffers them through its source map, and enforces limit and offset through a
 * remaining-row budget. Join steps load their inner rows a block of pages at a time into a page
 * cache, and a PagingTuner sizes each block from the measured time per row.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Base class for a join step that combines the rows of its own source with the rows handed over
    /// by the preceding step and passes the result on to the next step of the chain.
    /// </summary>
    internal abstract class PagedJoinCursor<TResult> : CursorBase, IJoinStage
    {
        /// <summary>
        /// Position of the last inner row fetched from the active result; NextInnerRow
        /// pre-increments it, so the first fetch after RewindInner sets it to 0 passes 1.
        /// </summary>
        private int fetchIndex;
        /// <summary>
        /// Sequence number for rows output without a source map; a filtering ReadRows call resets
        /// it, so numbering restarts with each new batch.
        /// </summary>
        private int rowCounter;
        /// <summary>
        /// Result opened by OpenResult for startTable; OpenActiveResult replaces it and
        /// ReleaseActiveResult sets it back to default.
        /// </summary>
        private TResult activeResult;

        /// <summary>
        /// The table that this join step reads.
        /// </summary>
        private EvdeFen.Sql.SqlTable startTable;

        /// <summary>
        /// NONE marks the driving step, which has no outer rows; any other value makes IsJoinStep
        /// true, which brings a tuner, outer-row input and page caching.
        /// </summary>
        private EvdeFen.Sql.JoinType joinType;

        /// <summary>
        /// The condition that filters the combined rows.
        /// </summary>
        private INode joinFilter;

        /// <summary>
        /// Keys from kk of outer rows that matched at least once; MarkUnmatched checks it, so an
        /// outer row that matched on an earlier pass is not recorded as unmatched later.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, object> matchedOuter;
        /// <summary>
        /// Keys of inner rows that matched at least once; created only for RIGHT and FULL joins and
        /// read by CollectUnmatchedInner to find the inner rows that never matched.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, object> matchedInner;
        /// <summary>
        /// Outer rows without a match so far, stored by their kk key; MarkMatched removes an entry
        /// once a later pass matches it.
        /// </summary>
        private NestedEntryIndex unmatchedOuter;
        /// <summary>
        /// Rows per round when the result has no paging support; defaults to 100 and SetPaging
        /// overwrites it. A restarting FillPageCache also keeps reading blocks until the cache
        /// holds at least this many rows.
        /// </summary>
        private int cacheSize;
        /// <summary>
        /// Ceiling on rows per ReadRows batch, checked by IsFull; SetPaging asserts it is at least
        /// 10.
        /// </summary>
        private int maxRows;
        /// <summary>
        /// Set by PrepareAssignments when no grouping node reports OE; IsFull then compares against
        /// int.MaxValue instead of maxRows.
        /// </summary>
        private bool unlimitedOutput;
        /// <summary>
        /// Lets TakeShortCircuitRows return as soon as the source map holds exactly limit keys;
        /// PrepareAssignments sets it only for plain grouping with a limit and an all-INNER
        /// downstream chain.
        /// </summary>
        private bool canShortCircuit;
        /// <summary>
        /// Last argument given to ReadBatch; true starts a fresh batch, which rewinds the source
        /// and restarts row numbering.
        /// </summary>
        private bool filtering;
        /// <summary>
        /// True when any keyed node reports kf; FlushSourceMap then takes its per-row path, which
        /// lets keyed nodes act on each row before it is output.
        /// </summary>
        private bool hasKeyedTemporaries;
        /// <summary>
        /// Set when the last ReadRows stopped early because the budget ran out or the batch was
        /// full, so the next call resumes where it stopped instead of rewinding.
        /// </summary>
        private bool hasMoreRows;
        /// <summary>
        /// True right after OpenActiveResult opens a result without the detailed filter, cleared by
        /// the first direct fetch; lets NeedsReset skip reopening a result that is still at its
        /// start.
        /// </summary>
        private bool firstPageAvailable;
        /// <summary>
        /// Built by joinPlan.BL for join steps and handed to every PagedRowCache this step creates.
        /// </summary>
        private ConditionPlan conditionPlan;
        private EvdeFen.Sql.ColumnInfo[] ownColumns;
        /// <summary>
        /// Columns contributed by earlier steps; a null array counts as empty when Initialize
        /// builds the list for the next step.
        /// </summary>
        private EvdeFen.Sql.ColumnInfo[] incomingColumns;
        /// <summary>
        /// Node list from joinPlan.kN on the driving step: the first assignmentCount entries are
        /// output columns, and ApplyAssignments scans the entries after them in reverse as keys and
        /// filters.
        /// </summary>
        private RecordList<INode> assignments;
        /// <summary>
        /// First node of the kt list; the remaining nodes go into orderAssignments and are written
        /// after the buffer columns of each row.
        /// </summary>
        private INode orderFilter;
        private RecordList<INode> orderAssignments;
        /// <summary>
        /// First node of the kj list, evaluated per output row to key bufferedRows; the remaining
        /// nodes go into bufferAssignments.
        /// </summary>
        private INode bufferKey;
        private RecordList<INode> bufferAssignments;
        /// <summary>
        /// Stays -1 until Initialize reads joinPlan.kQ on the driving step; join steps keep -1.
        /// </summary>
        private int assignmentCount;
        private int ownColumnCount;
        private int incomingColumnCount;
        /// <summary>
        /// One list reused by every ReadRows call; a caller holding the returned list sees it
        /// cleared and refilled on the next call.
        /// </summary>
        private RecordList<IMapper> resultRows;
        /// <summary>
        /// Following step, or null at the end of the chain; paging settings, initialization,
        /// release and page watchers are all forwarded to it.
        /// </summary>
        private IJoinStage nextStage;
        /// <summary>
        /// Created only when keyed, grouping, order or order-filter nodes exist; rows are then
        /// collected here by key and output only through FlushSourceMap.
        /// </summary>
        private ISqlSourceMap sourceMap;
        /// <summary>
        /// Created in PrepareAssignments when a buffer key exists; FlushBuffered fills it from the
        /// output and rebuilds the output from its values.
        /// </summary>
        private IKeyedCollection<INodeBuilder, IMapper> bufferedRows;
        /// <summary>
        /// Built on the first GetAllColumns call and returned unchanged afterwards.
        /// </summary>
        private EvdeFen.Sql.ColumnInfo[] allColumns;
        /// <summary>
        /// Inner rows of the current block on a join step; while set, RewindInner and NextInnerRow
        /// read from it instead of the active result.
        /// </summary>
        private PagedRowCache pageCache;
        /// <summary>
        /// True on the driving step when every later step is a join step; ReadRows then repeats its
        /// reading over each block of downstream inner rows.
        /// </summary>
        private bool pagingChain;
        /// <summary>
        /// Asks FlushSourceMap for one row of nulls when the map is empty, set when keyed nodes
        /// exist without grouping or only an order filter exists; cleared after the first flush.
        /// </summary>
        private bool emitNullRow;
        /// <summary>
        /// Row budget for the current batch: int.MaxValue means no limit was set, 0 means used up.
        /// ReadBatch sets it to limit plus offset and ConsumeRow counts it down.
        /// </summary>
        private int remainingRows;
        /// <summary>
        /// -1 means no limit; only the step that receives SetPaging directly keeps a non-negative
        /// value.
        /// </summary>
        private int limit;
        private int offset;
        /// <summary>
        /// Checked inside the join and read loops; ReadBatch ends a batch with false when an
        /// InterruptRequestException escapes ReadRows.
        /// </summary>
        private InterruptFlag interruptFlag;
        /// <summary>
        /// Created only for join steps; FillPageCache calls it directly, so it is only reached on
        /// join steps.
        /// </summary>
        private PagingTuner tuner;
        private IJoinPlan joinPlan;

        protected abstract EvdeFen.Sql.ColumnInfo[] ReadColumns(TResult result, IJoinPlan plan);

        protected abstract void ReleaseResult(TResult result);

        /// <summary>
        /// mode is the plan's GetTimeout value when HasFlagTwo accepts it, otherwise 16 for join
        /// steps and 0 for the driving step, and 2 whenever the detailed filter applies.
        /// </summary>
        protected abstract TResult OpenResult(IJoinPlan plan, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns, int mode);

        protected abstract void ResetResult(TResult result);

        /// <summary>
        /// Receives a new ExpressionList built from the next fetch position; a null return marks
        /// the end of the inner rows and ends every fetch loop here.
        /// </summary>
        protected abstract IMapper FetchRow(TResult result, IMapper row);

        /// <summary>
        /// Its value is the row count of the first page; FillPageCache stops reading when paging is
        /// supported and this is zero or less.
        /// </summary>
        protected abstract int ReadPageStart(TResult result);

        /// <summary>
        /// Row count of the next page; CollectUnmatchedInner keeps reading while it is positive and
        /// FillPageCache ends a block when it is not.
        /// </summary>
        protected abstract int ReadPageEnd(TResult result);

        protected abstract void BindPageWatcher(TResult result, EvdeFen.Sql.INextPageWatcher watcher);

        /// <summary>
        /// Initializes a new join step for the table given, with the join type given.
        /// </summary>
        /// <param name="table">The table that this step reads.</param>
        /// <param name="type">The type of the join.</param>
        /// <param name="interrupt">The flag that signals an interrupt request.</param>
        protected PagedJoinCursor(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.JoinType type, InterruptFlag interrupt)
        {
            fetchIndex = 0;
            rowCounter = 0;
            activeResult = default(TResult);
            startTable = null;
            cacheSize = 100;
            hasKeyedTemporaries = false;
            hasMoreRows = false;
            orderAssignments = new RecordList<INode>();
            bufferAssignments = new RecordList<INode>();
            assignmentCount = -1;
            resultRows = new RecordList<IMapper>();
            pagingChain = false;
            emitNullRow = false;
            // int.MaxValue means no budget until a filtering ReadBatch sets one.
            remainingRows = int.MaxValue;
            limit = -1;
            offset = -1;
            unlimitedOutput = false;
            startTable = table;
            joinType = type;
            // Only join steps page their inner rows, so only they get a tuner.
            if (IsJoinStep())
            {
                tuner = new PagingTuner();
            }
            interruptFlag = interrupt;
        }

        /// <summary>
        /// True once ConsumeRow has counted the budget down to zero, or TakeShortCircuitRows has
        /// set it to zero.
        /// </summary>
        private bool IsExhausted()
        {
            return remainingRows == 0;
        }

        /// <summary>
        /// The flags say whether the caller's row still passes through the source map or the
        /// buffer; such rows are counted later, when they are finally output. Example:
        /// ApplyAssignments passes true, true, so with a source map nothing is counted until
        /// FlushSourceMap emits the group, while with neither map nor buffer each row counts once
        /// here.
        /// </summary>
        private void ConsumeRow(bool mapped, bool buffered)
        {
            if (sourceMap != null && mapped)
                return;
            if (bufferedRows != null && buffered)
                return;
            if (remainingRows > 0)
                remainingRows--;
        }

        /// <summary>
        /// Once grouping may end early and the map holds exactly limit keys, returns those rows
        /// numbered 1 to n through OR, empties the map and sets the budget to zero so every later
        /// loop stops. Example: with limit 5, the row that adds the fifth distinct key returns
        /// those five groups at once.
        /// </summary>
        private RecordList<IMapper> TakeShortCircuitRows()
        {
            if (!canShortCircuit)
                return null;
            if (sourceMap.GetKeys().Count != limit)
                return null;
            RecordList<IMapper> rows = new RecordList<IMapper>();
            int index = 0;
            foreach (ISqlRowList row in sourceMap.GetValues())
            {
                row.OR(++index);
                rows.Add(row);
            }
            sourceMap.Clear();
            remainingRows = 0;
            return rows;
        }

        private bool IsFull()
        {
            return GetResultRows().CountItems() >= (unlimitedOutput ? int.MaxValue : maxRows);
        }

        /// <summary>
        /// On the driving step the inner row is just wrapped in a one-row list, and null means the
        /// source has ended, which ends the ProduceRows loop in ReadRows. On a join step, the loop
        /// walks every remaining inner row after the first, combines each with outer, keeps the
        /// pairs that pass joinFilter and records the match for outer-join tracking.
        /// </summary>
        private RecordList<IMapper> JoinRow(IMapper outer, IMapper inner)
        {
            Assertions.Assert(joinType == EvdeFen.Sql.JoinType.NONE || outer != null);
            if (joinType == EvdeFen.Sql.JoinType.NONE)
            {
                if (inner == null)
                    return null;
                RecordList<IMapper> single = new RecordList<IMapper>();
                single.Add(inner);
                return single;
            }
            RecordList<IMapper> matches = new RecordList<IMapper>();
            while (inner != null)
            {
                interruptFlag.ThrowIfInterrupted();
                IMapper combined = CombineRows(outer, inner);
                // Without a join filter every pair is kept, so outer is combined with all
                // remaining inner rows.
                if (joinFilter == null || joinFilter.OL(combined).Equals((object)BooleanValue.True))
                {
                    matches.Add(combined);
                    MarkMatched(outer, inner);
                }
                inner = NextInnerRow();
            }
            // An outer row without a match on this pass is remembered; a later pass that matches
            // it removes it again through MarkMatched.
            if (matches.CountItems() == 0)
            {
                MarkUnmatched(outer);
            }
            // LEFT_ANTI still records matches but returns nothing, so only unmatched outer rows
            // reach the output, later through GatherAllRows.
            if (joinType == EvdeFen.Sql.JoinType.LEFT_ANTI)
            {
                matches.Clear();
            }
            return matches;
        }

        /// <summary>
        /// Starts from kO of whichever side is present. With inner null, Oj is called with
        /// LiteralValue.NullValue ownColumnCount times; with outer null, OQ is called
        /// incomingColumnCount times, so the nulls always stand for the absent side. Example:
        /// ownColumnCount 3 gives three Oj calls. With both sides present, inner is passed to OE.
        /// </summary>
        private IMapper CombineRows(IMapper outer, IMapper inner)
        {
            IMapper row;
            if (inner == null)
            {
                row = outer.kO();
                for (int index = 0; index < ownColumnCount; index++)
                {
                    row.Oj(LiteralValue.NullValue);
                }
            }
            else if (outer == null)
            {
                row = inner.kO();
                for (int index = 0; index < incomingColumnCount; index++)
                {
                    row.OQ(LiteralValue.NullValue);
                }
            }
            else
            {
                row = outer.kO();
                row.OE(inner);
            }
            return row;
        }

        /// <summary>
        /// With a page cache, rewinding only passes the outer row to SetRows. Otherwise a result
        /// that cannot return to its first page is reopened, after any detailed filter built from
        /// the next step's cache has been applied to the plan, and then reset with the fetch
        /// position back at 0.
        /// </summary>
        private void RewindInner(IMapper outer)
        {
            if (pageCache != null)
            {
                pageCache.SetRows(outer);
                return;
            }
            if (NeedsReset())
            {
                ApplyDetailedFilter();
                OpenActiveResult(false);
            }
            ResetResult(activeResult);
            fetchIndex = 0;
        }

        /// <summary>
        /// Every direct fetch clears firstPageAvailable, so the next NeedsReset no longer treats
        /// the result as untouched.
        /// </summary>
        private IMapper NextInnerRow()
        {
            if (pageCache != null)
                return pageCache.NextRow();
            firstPageAvailable = false;
            return FetchRow(activeResult, new ExpressionList(++fetchIndex));
        }

        /// <summary>
        /// False whenever the active result does not implement IPageResult, including when it is
        /// default.
        /// </summary>
        private bool SupportsPaging()
        {
            EvdeFen.Sql.IPageResult page = activeResult as EvdeFen.Sql.IPageResult;
            return page != null && page.IsPagingSupport();
        }

        /// <summary>
        /// Checked in order: an untouched fresh result needs nothing, a result without paging must
        /// always be reopened, and a paging one only when MoveToFirstPage fails.
        /// </summary>
        private bool NeedsReset()
        {
            if (firstPageAvailable)
                return false;
            if (!SupportsPaging())
                return true;
            return !(activeResult as EvdeFen.Sql.IPageResult).MoveToFirstPage();
        }

        /// <summary>
        /// Falls back to 1 when paging is unsupported or the result reports zero or less, so
        /// FillPageCache plans at least one page per block.
        /// </summary>
        private int GetResultCacheSize()
        {
            if (SupportsPaging())
            {
                int size = (activeResult as EvdeFen.Sql.IPageResult).GetCacheSize();
                if (size > 0)
                    return size;
            }
            return 1;
        }

        /// <summary>
        /// Does nothing for results without paging support.
        /// </summary>
        private void SetResultCacheSize(int size)
        {
            if (SupportsPaging())
            {
                (activeResult as EvdeFen.Sql.IPageResult).SetCacheSize(size);
            }
        }

        /// <summary>
        /// -1 without paging; FillPageCache then ignores page counts and reads cacheSize rows per
        /// round.
        /// </summary>
        private int ReadFirstPage()
        {
            if (!SupportsPaging())
                return -1;
            return ReadPageStart(activeResult);
        }

        private int ReadNextPage()
        {
            if (!SupportsPaging())
                return -1;
            return ReadPageEnd(activeResult);
        }

        /// <summary>
        /// Fetches the first inner row, joins it, and if anything matched pushes the rows through
        /// the rest of the chain, so the rows returned are fully joined. A null result, which only
        /// the driving step gives at the end of its source, and an empty list are returned
        /// unchanged, so callers can tell end of data from a pass without matches.
        /// </summary>
        private RecordList<IMapper> ProduceRows(IMapper outer, bool rewind)
        {
            if (rewind)
            {
                RewindInner(outer);
            }
            IMapper inner = NextInnerRow();
            RecordList<IMapper> joined = JoinRow(outer, inner);
            if (joined == null || joined.CountItems() == 0)
                return joined;
            RecordList<IMapper> rows = new RecordList<IMapper>();
            // A new list is built because nextStage.ReadRows returns that step's reused
            // resultRows, which its next call would clear.
            rows.AddRange((System.Collections.Generic.ICollection<IMapper>)(nextStage == null ? joined : nextStage.ReadRows(joined)));
            return rows;
        }

        /// <summary>
        /// Runs on the driving step. On each row the trailing nodes from the end down to
        /// assignmentCount are evaluated: nodes reporting Oj or OQ give the grouping key, the rest
        /// are boolean filters, and a false filter drops the row unless forceMatch. Kept rows
        /// either enter sourceMap once per key part, or are copied, numbered and returned. With a
        /// source map the returned list stays empty, since those rows surface later through
        /// FlushSourceMap.
        /// </summary>
        private RecordList<IMapper> ApplyAssignments(RecordList<IMapper> rows, bool forceMatch)
        {
            if (assignments.Count == 0)
                return rows;
            RecordList<IMapper> output = new RecordList<IMapper>();
            using (ItemEnumerator<IMapper> rowEnum = rows.CreateEnumerator())
            {
                while (rowEnum.MoveNext())
                {
                    IMapper row = rowEnum.Current;
                    if (IsExhausted())
                        break;
                    INodeSet key = null;
                    bool matched = true;
                    // The loop ends at the first false filter, and the output columns below
                    // assignmentCount are never tested here.
                    for (int index = assignments.Count - 1; index >= assignmentCount && matched; index--)
                    {
                        INode node = assignments[index];
                        // Nodes reporting ON are join filters, bound separately by BindJoinFilter,
                        // so they are skipped.
                        if (!node.ON())
                        {
                            ColumnDescriptor value = node.OL(row);
                            if (node.Oj() || node.OQ())
                            {
                                key = (INodeSet)(object)value;
                                node.OA(sourceMap);
                            }
                            else
                            {
                                Assertions.Assert((object)value is BooleanValue);
                                matched = forceMatch || value.Equals((object)BooleanValue.True);
                            }
                        }
                    }
                    if (!matched)
                        continue;

                    IMapper target = null;
                    RecordList<object[]> pairs = null;
                    if (sourceMap != null)
                    {
                        if (key == null)
                        {
                            ISqlRowList entry = new ExpressionList2(row.kB(), true, key);
                            sourceMap.TryAddEntry(key, entry);
                            target = entry;
                        }
                        else
                        {
                            // The key is split through Og into parts; the row is entered once
                            // under each part and each entry is evaluated separately below.
                            for (INodeSet part = key.Og(true); part != null; part = key.Og(false))
                            {
                                if (pairs == null)
                                {
                                    pairs = new RecordList<object[]>();
                                }
                                ISqlRowList entry = new ExpressionList2(row.kB(), true, part);
                                sourceMap.TryAddEntry(part, entry);
                                pairs.Add(new object[] { part, entry });
                                target = entry;
                            }
                        }
                        // target stays null only when Og yields no part, and then the row is
                        // dropped.
                        if (target == null)
                            continue;
                    }
                    else
                    {
                        // Without a map, each kept row becomes a new ExpressionList numbered by
                        // rowCounter and goes straight to the output.
                        ExpressionList counted = new ExpressionList(row.kB());
                        counted.SetRowCount(++rowCounter);
                        target = counted;
                        output.Add(target);
                    }

                    // Only a split key needs one evaluation per stored entry; a single entry or a
                    // row without a map is evaluated once.
                    if (key != null && pairs != null)
                    {
                        using (ItemEnumerator<object[]> pairEnum = pairs.CreateEnumerator())
                        {
                            while (pairEnum.MoveNext())
                            {
                                object[] pair = pairEnum.Current;
                                key = (INodeSet)pair[0];
                                target = (ISqlRowList)pair[1];
                                EvaluateAssignments(row, target, key, forceMatch);
                            }
                        }
                    }
                    else
                    {
                        EvaluateAssignments(row, target, key, forceMatch);
                    }
                    // Counted here only when neither a source map nor a buffer exists; otherwise
                    // it is counted when finally output.
                    ConsumeRow(true, true);
                    // May return at once with the first limit groups, leaving the rest of rows
                    // unread.
                    RecordList<IMapper> shortCut = TakeShortCircuitRows();
                    if (shortCut != null)
                        return shortCut;
                }
            }
            return output;
        }

        /// <summary>
        /// Writes the three node lists into target in a fixed order, output columns, then buffer
        /// columns, then order columns, at base positions 0, assignmentCount and assignmentCount
        /// plus the buffer count. This matches the positions PrepareAssignments gives through OD,
        /// and the flushes rely on it when they strip columns off the end. Example: assignmentCount
        /// 3 with 2 buffer nodes and 1 order node gives positions 0 to 2, 3 to 4 and 5.
        /// </summary>
        private void EvaluateAssignments(IMapper source, IMapper target, INodeSet key, bool forceMatch)
        {
            EvaluateList(source, target, assignments, assignmentCount, 0, sourceMap, key, forceMatch);
            EvaluateList(source, target, bufferAssignments, bufferAssignments.CountItems(), assignmentCount, sourceMap, key, forceMatch);
            EvaluateList(source, target, orderAssignments, orderAssignments.CountItems(), assignmentCount + bufferAssignments.CountItems(), sourceMap, key, forceMatch);
        }

        /// <summary>
        /// Keyed nodes reporting Ot first receive the map entry for key and their overall position,
        /// index plus baseIndex; then each node's OL value on source is passed to Oj of target.
        /// </summary>
        private void EvaluateList(IMapper source, IMapper target, RecordList<INode> nodes, int count, int baseIndex, ISqlSourceMap map, INodeSet key, bool forceMatch)
        {
            for (int index = 0; index < count; index++)
            {
                INode node = nodes[index];
                if (node.Ot())
                {
                    ((KeyedJoinNode)(object)node).AR(map.GetEntry(key), index + baseIndex, forceMatch);
                }
                ColumnDescriptor value = node.OL(source);
                target.Oj(value);
            }
        }

        /// <summary>
        /// Only the step receiving this call keeps limit and offset, since later steps get -1 for
        /// both, so the row budget applies once; rowLimit and the cache size reach every step.
        /// </summary>
        public void SetPaging(int pageLimit, int pageOffset, int rowLimit, int pageCacheSize)
        {
            limit = pageLimit;
            offset = pageOffset;
            maxRows = rowLimit;
            cacheSize = pageCacheSize;
            Assertions.Assert(maxRows >= 10);
            if (nextStage != null)
            {
                nextStage.SetPaging(-1, -1, rowLimit, pageCacheSize);
            }
        }

        /// <summary>
        /// Clears the reused output, then either drives the source (NONE) or joins each incoming
        /// outer row. The driving step produces rows until its source ends, the budget runs out or
        /// the batch is full; in a paging chain it repeats this for each downstream block while
        /// HasPendingRows reports more. The outer loop repeats until FlushSourceMap reports it may
        /// stop, and FlushBuffered then rebuilds the output.
        /// </summary>
        public RecordList<IMapper> ReadRows(RecordList<IMapper> input)
        {
            resultRows.Clear();
            if (filtering)
            {
                rowCounter = 0;
            }
            if (IsExhausted())
                return GetResultRows();

            if (joinType == EvdeFen.Sql.JoinType.NONE)
            {
                // A filtering call starts from the beginning, otherwise the source continues where
                // it stopped; in a paging chain that did not stop early, HasPendingRows refills
                // the downstream caches and its result decides the rewind.
                bool rewind = filtering;
                if (pagingChain && !hasMoreRows)
                {
                    rewind = HasPendingRows(filtering);
                }
                do
                {
                    hasMoreRows = false;
                    do
                    {
                        RecordList<IMapper> produced = ProduceRows(null, rewind);
                        while (produced != null)
                        {
                            interruptFlag.ThrowIfInterrupted();
                            GetResultRows().AddRange((System.Collections.Generic.ICollection<IMapper>)ApplyAssignments(produced, false));
                            // Stopping early sets hasMoreRows, so the source is not rewound and
                            // the next call resumes from here.
                            if (IsExhausted() || (!IsJoinStep() && IsFull()))
                            {
                                hasMoreRows = true;
                                break;
                            }
                            produced = ProduceRows(null, false);
                        }
                        // After the source ran out, the next downstream block must start again
                        // from the first source row; after an early stop it must not.
                        rewind = !hasMoreRows;
                    } while (pagingChain && !IsFull() && !IsExhausted() && HasPendingRows(false));
                    // When nothing came out, rows that the later steps only give at the end, such
                    // as unmatched outer or inner rows, are gathered and run through the same
                    // assignments.
                    if (GetResultRows().CountItems() == 0)
                    {
                        GetResultRows().AddRange((System.Collections.Generic.ICollection<IMapper>)ApplyAssignments(GatherAllRows(), false));
                    }
                } while (!FlushSourceMap(!hasMoreRows));
                FlushBuffered();
            }
            else
            {
                // Join step: each outer row rewinds the inner side and is joined in turn, and its
                // rows are appended to this step's output.
                using (ItemEnumerator<IMapper> rows = input.CreateEnumerator())
                {
                    while (rows.MoveNext())
                    {
                        IMapper outer = rows.Current;
                        GetResultRows().AddRange((System.Collections.Generic.ICollection<IMapper>)ProduceRows(outer, true));
                    }
                }
            }
            return GetResultRows();
        }

        /// <summary>
        /// Gathers rows that can only be known after all input: unmatched outer rows, then
        /// unmatched inner rows, both with nulls for the absent side; the trackers are dropped, so
        /// a second call yields nothing from this step. These rows then pass through the next step,
        /// once per downstream block when this is a join step, and the next step's own leftovers
        /// are appended last.
        /// </summary>
        public RecordList<IMapper> GatherAllRows()
        {
            RecordList<IMapper> rows = new RecordList<IMapper>();
            rows.AddRange((System.Collections.Generic.ICollection<IMapper>)CollectUnmatchedOuter());
            rows.AddRange((System.Collections.Generic.ICollection<IMapper>)CollectUnmatchedInner());
            if (nextStage != null)
            {
                RecordList<IMapper> chained = new RecordList<IMapper>();
                if (rows.CountItems() > 0)
                {
                    bool repeat = IsJoinStep() && nextStage.HasPendingRows(true);
                    do
                    {
                        chained.AddRange((System.Collections.Generic.ICollection<IMapper>)nextStage.ReadRows(rows));
                    } while (repeat && nextStage.HasPendingRows(false));
                }
                chained.AddRange((System.Collections.Generic.ICollection<IMapper>)nextStage.GatherAllRows());
                rows = chained;
            }
            return rows;
        }

        /// <summary>
        /// Calls Oj with a null ValueWrapper ownColumnCount times at this step, then lets every
        /// later step do the same for its own columns.
        /// </summary>
        public IMapper AppendNullColumns(IMapper row)
        {
            for (int index = 0; index < ownColumnCount; index++)
            {
                row.Oj(new ValueWrapper((object)null));
            }
            return nextStage == null ? row : nextStage.AppendNullColumns(row);
        }

        /// <summary>
        /// Binds each assignment node to the plan and counts the kinds of nodes; from the counts it
        /// decides whether a source map is needed, whether grouping may stop early at the limit,
        /// whether output is capped, and whether an empty input still yields one row. Example: two
        /// grouping nodes, one reporting OE, and no keyed or order nodes create a source map with
        /// unlimitedOutput false.
        /// </summary>
        private void PrepareAssignments()
        {
            int keyedCount = 0;
            int groupCount = 0;
            int rangeCount = 0;
            int orderCount = 0;
            INode lastGroup = null;

            using (ItemEnumerator<INode> nodes = assignments.CreateEnumerator())
            {
                while (nodes.MoveNext())
                {
                    INode node = nodes.Current;
                    node.OB(joinPlan);
                    if (node.Ot())
                    {
                        keyedCount++;
                        hasKeyedTemporaries = hasKeyedTemporaries || ((KeyedJoinNode)(object)node).kf();
                    }
                    if (node.Oj())
                    {
                        groupCount++;
                        if (node.OE())
                        {
                            rangeCount++;
                        }
                        else
                        {
                            lastGroup = node;
                        }
                    }
                    if (node.OQ())
                    {
                        orderCount++;
                    }
                }
            }

            // Buffer nodes, then order nodes, get positions through OD starting at
            // assignmentCount, the same order EvaluateAssignments writes them.
            int position = assignmentCount;
            if (bufferKey != null)
            {
                bufferedRows = new KeyedSortedMap<INodeBuilder, IMapper>();
                using (ItemEnumerator<INode> nodes = bufferAssignments.CreateEnumerator())
                {
                    while (nodes.MoveNext())
                    {
                        nodes.Current.OD(position++);
                    }
                }
                bufferKey.OB(joinPlan);
            }
            if (orderFilter != null)
            {
                using (ItemEnumerator<INode> nodes = orderAssignments.CreateEnumerator())
                {
                    while (nodes.MoveNext())
                    {
                        INode node = nodes.Current;
                        node.OD(position++);
                        if (node.Ot())
                        {
                            keyedCount++;
                        }
                    }
                }
                orderFilter.OB(joinPlan);
            }

            // True when an order filter exists but neither keyed nor grouping nodes do.
            bool onlyOrderFilter = keyedCount == 0 && groupCount == 0 && orderFilter != null;
            if (keyedCount > 0 || groupCount > 0 || orderCount > 0 || onlyOrderFilter)
            {
                // Early stopping needs a limit, grouping only, no order filter, and a last non-OE
                // grouping node that CoversGrouping accepts.
                if (limit >= 0 && groupCount > 0 && keyedCount == 0 && orderCount == 0 && CoversGrouping(lastGroup) && orderFilter == null)
                {
                    canShortCircuit = nextStage == null || nextStage.IsInnerChain();
                }
                // Any grouping node reporting OE caps output, and then ORDER BY nodes are
                // rejected.
                unlimitedOutput = rangeCount == 0;
                if (!unlimitedOutput && orderCount > 0)
                {
                    throw new System.Exception("ORDER BY cannot be used in this expression.");
                }
                sourceMap = new ColumnAliasMap2();
            }
            // Only set alongside a source map, since both of its cases also create one above.
            emitNullRow = (keyedCount > 0 && groupCount == 0) || onlyOrderFilter;
        }

        /// <summary>
        /// RIGHT and FULL track matched inner rows; FULL, LEFT_ANTI and the enum's default value
        /// track outer rows, and always create both outer trackers together.
        /// </summary>
        private void PrepareOuterTracking()
        {
            if (joinType == EvdeFen.Sql.JoinType.RIGHT || joinType == EvdeFen.Sql.JoinType.FULL)
            {
                matchedInner = new System.Collections.Generic.Dictionary<int, object>();
            }
            if (joinType == default(EvdeFen.Sql.JoinType) || joinType == EvdeFen.Sql.JoinType.FULL || joinType == EvdeFen.Sql.JoinType.LEFT_ANTI)
            {
                unmatchedOuter = new NestedEntryIndex();
                matchedOuter = new System.Collections.Generic.Dictionary<int, object>();
            }
        }

        /// <summary>
        /// Passes the 1-based position to OR, appends the row and charges the budget; buffered true
        /// leaves the charge to FlushBuffered when a buffer exists.
        /// </summary>
        private void EmitRow(IMapper row, int index, bool buffered)
        {
            row.OR(index);
            GetResultRows().Add(row);
            ConsumeRow(false, buffered);
        }

        /// <summary>
        /// Moves rows from the source map into the output. Flagged rows are held back unless
        /// includeFlagged, and output stops once the budget is used. The fast path outputs map
        /// values directly; with keyed temporaries, an order filter or a buffer, keyed output nodes
        /// first act on each row through Oi, then the order filter decides and the order columns
        /// are stripped. Returns true when the caller may stop looping.
        /// </summary>
        private bool FlushSourceMap(bool includeFlagged)
        {
            if (sourceMap == null || sourceMap.IsEmpty())
            {
                // Empty map: with emitNullRow, one row of nulls goes through ApplyAssignments with
                // forceMatch, so no filter can drop it, and it enters the map for this flush.
                if (!emitNullRow)
                    return true;
                IMapper nullRow = AppendNullColumns(new ExpressionList(0));
                RecordList<IMapper> single = new RecordList<IMapper>();
                single.Add(nullRow);
                ApplyAssignments(single, true);
            }
            emitNullRow = false;
            GetResultRows().Clear();
            RecordList<INodeSet> removed = new RecordList<INodeSet>();
            int index = 0;
            try
            {
                if (!(hasKeyedTemporaries || orderFilter != null || bufferKey != null))
                {
                    foreach (ISqlRowList row in sourceMap.GetValues())
                    {
                        if (row.IsFlagged() && !includeFlagged)
                            continue;
                        if (IsExhausted())
                        {
                            // Setting includeFlagged before returning makes the finally block pass
                            // null to RemoveKeys instead of the collected keys.
                            includeFlagged = true;
                            return true;
                        }
                        removed.Add(row.GetKey());
                        EmitRow(row, ++index, true);
                    }
                    return includeFlagged || GetResultRows().CountItems() > 0;
                }

                foreach (ISqlRowList row in sourceMap.GetValues())
                {
                    if (row.IsFlagged() && !includeFlagged)
                        continue;
                    if (IsExhausted())
                    {
                        // Same as the fast path: the finally block then passes null to RemoveKeys.
                        includeFlagged = true;
                        return true;
                    }
                    removed.Add(row.GetKey());
                    for (int position = 0; position < assignmentCount; position++)
                    {
                        INode node = assignments[position];
                        if (node.Ot())
                        {
                            node.Oi(row);
                        }
                    }
                    if (orderFilter == null)
                    {
                        EmitRow(row, ++index, true);
                    }
                    else if (orderFilter.Oi(row).Equals((object)BooleanValue.True))
                    {
                        int remaining = orderAssignments.CountItems();
                        // Order columns were written last, so removing orderAssignments count
                        // values from the end leaves output and buffer columns. Example: a row of
                        // 6 values with one order node loses the value at index 5.
                        for (int column = row.Count - 1; column >= 0 && remaining > 0; column--, remaining--)
                        {
                            row.RemoveAt(column);
                        }
                        EmitRow(row, ++index, true);
                    }
                }
                return includeFlagged || GetResultRows().CountItems() > 0;
            }
            finally
            {
                // Runs on every exit; the removed keys are passed only when flagged rows were held
                // back, otherwise null.
                sourceMap.RemoveKeys(!includeFlagged ? removed : null);
            }
        }

        /// <summary>
        /// With a buffer key, stores every output row in bufferedRows under its bufferKey value
        /// after stripping the buffer columns off the end, then rebuilds the output from the map's
        /// values, numbered from 1 and charged against the budget. The map is cleared even when a
        /// step throws.
        /// </summary>
        private void FlushBuffered()
        {
            if (bufferKey == null)
                return;
            try
            {
                using (ItemEnumerator<IMapper> rows = GetResultRows().CreateEnumerator())
                {
                    while (rows.MoveNext())
                    {
                        IMapper row = rows.Current;
                        QueryNode key = (QueryNode)(object)bufferKey.Oi(row);
                        int remaining = bufferAssignments.CountItems();
                        for (int column = row.Count - 1; column >= 0 && remaining > 0; column--, remaining--)
                        {
                            row.RemoveAt(column);
                        }
                        bufferedRows.Replace22(key, row);
                    }
                }
                GetResultRows().Clear();
                int index = 0;
                foreach (IMapper row in bufferedRows.GetValues())
                {
                    if (IsExhausted())
                        break;
                    EmitRow(row, ++index, false);
                }
            }
            finally
            {
                bufferedRows.Clear();
            }
        }

        /// <summary>
        /// Records kk keys in whichever trackers this join type uses, and drops the outer key from
        /// the unmatched set so an outer row matched on a later pass is not padded with nulls at
        /// the end.
        /// </summary>
        private void MarkMatched(IMapper outer, IMapper inner)
        {
            if (matchedInner != null)
            {
                int innerKey = inner.kk();
                if (!matchedInner.ContainsKey(innerKey))
                {
                    matchedInner.Add(innerKey, MatchMarker);
                }
            }
            if (matchedOuter != null)
            {
                int outerKey = outer.kk();
                if (!matchedOuter.ContainsKey(outerKey))
                {
                    matchedOuter.Add(outerKey, MatchMarker);
                }
                if (unmatchedOuter != null)
                {
                    unmatchedOuter.Remove(outerKey);
                }
            }
        }

        /// <summary>
        /// matchedOuter exists whenever unmatchedOuter does, since PrepareOuterTracking creates
        /// both together.
        /// </summary>
        private void MarkUnmatched(IMapper outer)
        {
            if (unmatchedOuter == null)
                return;
            int outerKey = outer.kk();
            if (matchedOuter.ContainsKey(outerKey))
                return;
            unmatchedOuter.AddEntry(outerKey, outer);
        }

        /// <summary>
        /// Rereads the whole inner result directly and adds every row whose key never matched, with
        /// nulls for the outer side. With a page cache, the result is set to one page at a time and
        /// read until ReadNextPage reports no rows, and the cache is put back afterwards. Tracking
        /// is dropped, so a second call yields nothing.
        /// </summary>
        private RecordList<IMapper> CollectUnmatchedInner()
        {
            RecordList<IMapper> rows = new RecordList<IMapper>();
            if (matchedInner == null)
                return rows;
            PagedRowCache cache = pageCache;
            // Detached so RewindInner and NextInnerRow read the result itself instead of the
            // cached block.
            pageCache = null;
            try
            {
                RewindInner(null);
                if (cache != null)
                {
                    SetResultCacheSize(1);
                    ReadFirstPage();
                }
                do
                {
                    for (IMapper inner = NextInnerRow(); inner != null; inner = NextInnerRow())
                    {
                        if (!matchedInner.ContainsKey(inner.kk()))
                        {
                            rows.Add(CombineRows(null, inner));
                        }
                    }
                } while (cache != null && ReadNextPage() > 0);
            }
            finally
            {
                pageCache = cache;
            }
            matchedInner = null;
            return rows;
        }

        /// <summary>
        /// Every stored outer row is returned with nulls for this step's columns, and both outer
        /// trackers are dropped, so a second call yields nothing.
        /// </summary>
        private RecordList<IMapper> CollectUnmatchedOuter()
        {
            RecordList<IMapper> rows = new RecordList<IMapper>();
            if (unmatchedOuter == null)
                return rows;
            using (ItemEnumerator<IMapper> entries = unmatchedOuter.GetAllEntries().CreateEnumerator())
            {
                while (entries.MoveNext())
                {
                    rows.Add(CombineRows(entries.Current, null));
                }
            }
            unmatchedOuter = null;
            matchedOuter = null;
            return rows;
        }

        public RecordList<IMapper> GetResultRows()
        {
            return resultRows;
        }

        public CursorBase AsChainNode()
        {
            return this;
        }

        public int CountResultRows()
        {
            return resultRows.CountItems();
        }

        /// <summary>
        /// Must run before any reading. Opens this step's result, reads its columns and maps their
        /// aliases, then initializes the next step with the incoming columns followed by this
        /// step's own. Example: 2 incoming and 3 own columns give the next step a count of 5. Only
        /// afterwards does the driving step load its assignment lists, or a join step set up match
        /// tracking; the join filter is bound last.
        /// </summary>
        public void Initialize(IJoinPlan plan, int incomingCount, EvdeFen.Sql.ColumnInfo[] incoming)
        {
            Assertions.Assert(incomingCount >= 0);
            joinPlan = plan;
            incomingColumns = incoming;
            incomingColumnCount = incomingCount;
            // Limit and offset reach the plan before the result is opened.
            joinPlan.BB(limit, offset);
            OpenActiveResult(true);
            Assertions.Assert(activeResult != null);
            ownColumns = ReadOwnColumns();
            ownColumnCount = ownColumns.Length;
            MapOwnAliases();
            if (nextStage != null)
            {
                int incomingLength = incomingColumns == null ? 0 : incomingColumns.Length;
                int ownLength = ownColumns.Length;
                EvdeFen.Sql.ColumnInfo[] combined = new EvdeFen.Sql.ColumnInfo[incomingLength + ownLength];
                for (int index = 0; index < incomingLength; index++)
                {
                    combined[index] = incomingColumns[index];
                }
                for (int index = 0; index < ownLength; index++)
                {
                    combined[incomingLength + index] = ownColumns[index];
                }
                nextStage.Initialize(joinPlan, incomingColumnCount + ownColumnCount, combined);
            }
            if (joinType == EvdeFen.Sql.JoinType.NONE)
            {
                assignments = joinPlan.kN();
                ApplyCachedValues();
                assignmentCount = joinPlan.kQ();
                orderFilter = SplitHead(joinPlan.kt(), orderAssignments);
                bufferKey = SplitHead(joinPlan.kj(), bufferAssignments);
                BindParameterTables(assignments);
                PrepareAssignments();
                pagingChain = nextStage != null && nextStage.AllowsPaging();
            }
            else
            {
                PrepareOuterTracking();
                conditionPlan = joinPlan.BL(startTable, incomingColumnCount);
            }
            BindJoinFilter();
        }

        /// <summary>
        /// True only if no output column is matched by FindGroupByMatch against the group node's
        /// children; a null group, or one not reporting Oj, gives false.
        /// </summary>
        private bool CoversGrouping(INode group)
        {
            if (group == null || !group.Oj())
                return false;
            System.Collections.Generic.HashSet<IChildNode> children = new System.Collections.Generic.HashSet<IChildNode>();
            using (ItemEnumerator<IChildNode> childEnum = group.Ou().CreateEnumerator())
            {
                while (childEnum.MoveNext())
                {
                    children.Add(childEnum.Current);
                }
            }
            for (int index = 0; index < assignmentCount; index++)
            {
                INode node = assignments.GetAt(index);
                if (ColumnResolver2.FindGroupByMatch(node, children) != null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Releases any previous result without cascading, then picks the mode: the plan's
        /// GetTimeout value when HasFlagTwo accepts it, else 16 for join steps and 0 for the
        /// driving step, overridden by 2 when the detailed filter applies. A result opened with the
        /// detailed filter is not treated as fresh, so the next NeedsReset checks it.
        /// </summary>
        private void OpenActiveResult(bool allowDetailedFilter)
        {
            if (activeResult != null)
            {
                ReleaseActiveResult(false);
            }
            int mode = joinPlan.kE().GetTimeout();
            if (!ConnectionModeFlags.HasFlagTwo(mode))
            {
                mode = RequiresJoin() ? 16 : 0;
            }
            bool detailed = allowDetailedFilter && UsesDetailedFilter();
            if (detailed)
            {
                mode = 2;
            }
            TResult result = OpenResult(joinPlan, startTable, incomingColumns, mode);
            firstPageAvailable = result != null && !detailed;
            activeResult = result;
        }

        /// <summary>
        /// Built only on a step with a join filter and a filled page cache, using the schema's page
        /// limit; null makes ApplyDetailedFilter do nothing.
        /// </summary>
        public string GetFilterKey()
        {
            return joinFilter != null && pageCache != null ? pageCache.BuildInClause(joinPlan.kE().GetSchema().GetPageLimit()) : null;
        }

        /// <summary>
        /// A null or empty list gives false.
        /// </summary>
        public bool MatchesJoinTypes(RecordList<EvdeFen.Sql.JoinType> types)
        {
            if (types != null)
            {
                using (ItemEnumerator<EvdeFen.Sql.JoinType> typeEnum = types.CreateEnumerator())
                {
                    while (typeEnum.MoveNext())
                    {
                        if (joinType == typeEnum.Current)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Applies only on the driving step with a next step, when the settings report IsDecomposed
        /// and the next step's join type is in their allowed list.
        /// </summary>
        private bool UsesDetailedFilter()
        {
            if (joinType != EvdeFen.Sql.JoinType.NONE)
                return false;
            if (nextStage == null)
                return false;
            ExecutionSettings settings = joinPlan.kE().GetSchema();
            return settings.IsDecomposed() && nextStage.MatchesJoinTypes(settings.GetAllowedJoinTypes());
        }

        /// <summary>
        /// Takes the filter string built from the next step's current page cache and passes it to
        /// the plan's Bu for this table, so the reopened result uses it.
        /// </summary>
        private void ApplyDetailedFilter()
        {
            string filter = UsesDetailedFilter() ? nextStage.GetFilterKey() : null;
            if (filter == null)
                return;
            if (ExecutionModel.TracingEnabled)
            {
                ExecutionModel.TraceMessage("[*] Built detailed joining filter: " + filter);
            }
            joinPlan.Bu(startTable, filter);
        }

        /// <summary>
        /// Binds the first kN node that reports ON and whose Os text equals this table's alias,
        /// ignoring case; later matches are ignored, and without a match the filter stays null, so
        /// every pair is kept.
        /// </summary>
        private void BindJoinFilter()
        {
            using (ItemEnumerator<INode> nodes = joinPlan.kN().CreateEnumerator())
            {
                while (nodes.MoveNext())
                {
                    INode node = nodes.Current;
                    if (node.ON() && TextUtil.CompareIgnoreCase(node.Os(), startTable.GetAlias()) == 0)
                    {
                        joinFilter = node;
                        node.OB(joinPlan);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Example: [a, b, c] returns a and leaves b, c in rest; an empty source returns null with
        /// rest empty.
        /// </summary>
        private INode SplitHead(RecordList<INode> source, RecordList<INode> rest)
        {
            rest.Clear();
            if (source.CountItems() <= 0)
                return null;
            for (int index = 1; index < source.CountItems(); index++)
            {
                rest.Add(source.GetAt(index));
            }
            return source.GetAt(0);
        }

        private bool RequiresJoin()
        {
            return joinType != EvdeFen.Sql.JoinType.NONE;
        }

        private EvdeFen.Sql.ColumnInfo[] ReadOwnColumns()
        {
            return ReadColumns(activeResult, joinPlan);
        }

        private void MapOwnAliases()
        {
            MapColumnAliases(startTable, joinPlan, ownColumns);
        }

        /// <summary>
        /// Called only on the driving step, on its assignments, before the counts and splits are
        /// taken.
        /// </summary>
        private void ApplyCachedValues()
        {
            ValueCache cache = joinPlan.kV();
            if (cache != null && cache.HasEntries())
            {
                ApplyHints(cache, assignments);
            }
        }

        /// <summary>
        /// Walks each node up through Ok to its topmost node; when that node is a
        /// ParameterReference, it is given this step's table.
        /// </summary>
        private void BindParameterTables(RecordList<INode> nodes)
        {
            using (ItemEnumerator<INode> nodeEnum = nodes.CreateEnumerator())
            {
                while (nodeEnum.MoveNext())
                {
                    INode node = nodeEnum.Current;
                    INode root = node;
                    INode parent = node.Ok();
                    while (parent != null)
                    {
                        root = parent;
                        parent = root.Ok();
                    }
                    if ((object)root is ParameterReference)
                    {
                        ((ParameterReference)(object)root).SetTable(startTable);
                    }
                }
            }
        }

        public void SetNextStage(IJoinStage stage)
        {
            nextStage = stage;
        }

        /// <summary>
        /// Reads one batch on the driving step. A filtering call sets the budget to limit plus
        /// offset, so the first offset rows can be dropped afterwards. Example: limit 10 and offset
        /// 5 give a budget of 15, and the first 5 rows are removed. If a batch held only skipped
        /// rows, a non-filtering call reads more. An interrupt ends the batch with false.
        /// </summary>
        public bool ReadBatch(bool filter)
        {
            filtering = filter;
            int skip = 0;
            if (filter)
            {
                remainingRows = int.MaxValue;
                if (limit >= 0)
                {
                    remainingRows = limit;
                    if (offset > 0)
                    {
                        remainingRows += offset;
                    }
                }
                if (offset > 0)
                {
                    skip = offset;
                }
            }
            RecordList<IMapper> rows;
            try
            {
                rows = ReadRows(null);
            }
            catch (InterruptRequestException)
            {
                return false;
            }
            while (skip > 0 && rows != null && rows.CountItems() > 0)
            {
                while (skip > 0 && rows.CountItems() > 0)
                {
                    rows.RemoveAt(0);
                    skip--;
                }
                if (rows.CountItems() > 0)
                    return true;
                // rows is the same list as resultRows, so this call refills rows for the next
                // skipping pass.
                ReadBatch(false);
            }
            return rows != null && rows.CountItems() > 0;
        }

        /// <summary>
        /// True only when this step and every later step are join steps.
        /// </summary>
        public bool AllowsPaging()
        {
            return IsJoinStep() && (nextStage == null || nextStage.AllowsPaging());
        }

        /// <summary>
        /// True only when this step and every later step are INNER joins.
        /// </summary>
        public bool IsInnerChain()
        {
            return joinType == EvdeFen.Sql.JoinType.INNER && (nextStage == null || nextStage.IsInnerChain());
        }

        /// <summary>
        /// Advances the chain of page caches from its end like the digits of a counter. With
        /// restart, every step reloads its first block. Without restart, a step advances only once
        /// all later steps are out of blocks, and then restarts them. Non-join steps only report
        /// what the next step says.
        /// </summary>
        public bool HasPendingRows(bool restart)
        {
            bool nextPending = false;
            if (nextStage != null)
            {
                nextPending = nextStage.HasPendingRows(restart);
                if (!nextPending)
                {
                    if (restart)
                        return false;
                    // All later steps are out of blocks: load this step's next block and, if it
                    // has rows, restart every later step from its first block.
                    return IsJoinStep() && FillPageCache(false) && nextStage.HasPendingRows(true);
                }
                if (!restart)
                    return true;
            }
            if (!IsJoinStep())
                return nextPending;
            // A restarting call reports true even when the first block is empty.
            return FillPageCache(restart) || restart;
        }

        private bool IsJoinStep()
        {
            return joinType != EvdeFen.Sql.JoinType.NONE;
        }

        /// <summary>
        /// Reuses or creates the page cache and detaches it while loading, so NextInnerRow reads
        /// the result directly. On restart it rewinds and reads the first page; otherwise the tuner
        /// measures the previous block and picks a new page count. Pages are read until that count
        /// is reached or a page comes back short, and the cache is reattached at the end; the
        /// return value says whether it holds any row.
        /// </summary>
        private bool FillPageCache(bool restart)
        {
            PagedRowCache cache = pageCache;
            if (cache != null)
            {
                cache.Clear();
            }
            else
            {
                cache = new PagedRowCache(conditionPlan, ownColumns, incomingColumns);
            }
            pageCache = null;
            int pageRows;
            int pagesPerBlock = GetResultCacheSize();
            bool paged = SupportsPaging();
            if (restart)
            {
                RewindInner(null);
                pageRows = ReadFirstPage();
            }
            else
            {
                tuner.SampleTimings();
                pagesPerBlock = tuner.ComputeRowTarget();
                SetResultCacheSize(pagesPerBlock);
                pageRows = ReadNextPage();
            }
            int expectedPages = pagesPerBlock;
            tuner.MarkCycle(expectedPages);
            int remainingPages = pagesPerBlock;
            // Without paging, pageRows is -1 and each round reads cacheSize rows instead.
            while (remainingPages > 0 && (!paged || pageRows > 0))
            {
                int batch = paged ? pageRows : cacheSize;
                // The page size grows by one batch before each round; the inner loop adds rows
                // until AddRow returns false.
                cache.SetPageSize(cache.Count2() + batch);
                int before = cache.Count2();
                while (cache.AddRow(NextInnerRow()))
                {
                }
                // Fewer new rows than the batch means the result ran out, so the block ends early.
                if (cache.Count2() - before < batch)
                    break;
                remainingPages--;
                if (remainingPages > 0)
                {
                    pageRows = ReadNextPage();
                }
                else if (restart && cache.Count2() < cacheSize)
                {
                    // A restart keeps reading blocks until cacheSize rows are cached. Example:
                    // cacheSize 100, one page per block and pages of 40 rows: after 40 and then 80
                    // rows another block follows, ending with 120 rows and expectedPages 3.
                    remainingPages = pagesPerBlock;
                    expectedPages += pagesPerBlock;
                    pageRows = ReadNextPage();
                }
            }
            // The tuner records the pages actually read, extra restart blocks included.
            tuner.SetExpectedRows(expectedPages);
            // The result goes back to one page per read for later direct fetches.
            SetResultCacheSize(1);
            int total = cache.Count2();
            pageCache = cache;
            tuner.UpdateRowDelta(total);
            return total > 0;
        }

        /// <summary>
        /// cascade releases every later step's result as well; OpenActiveResult passes false so
        /// only this step's result is replaced.
        /// </summary>
        public void ReleaseActiveResult(bool cascade)
        {
            ReleaseResult(activeResult);
            activeResult = default(TResult);
            if (cascade && nextStage != null)
            {
                nextStage.ReleaseActiveResult(cascade);
            }
        }

        public int GetColumnCount2()
        {
            return GetAllColumns().Length;
        }

        /// <summary>
        /// Lists one ColumnInfo per leaf that Og returns for each output node, numbered by overall
        /// position and by position within the node. Example: output nodes with 2 and 1 leaves give
        /// positions 0, 1, 2 with local indexes 0, 1, 0. The array is kept after the first call;
        /// called before Initialize, assignmentCount is -1 and an empty array is kept.
        /// </summary>
        public EvdeFen.Sql.ColumnInfo[] GetAllColumns()
        {
            if (allColumns != null)
                return allColumns;
            RecordList<EvdeFen.Sql.ColumnInfo> columns = new RecordList<EvdeFen.Sql.ColumnInfo>();
            int position = 0;
            for (int index = 0; index < assignmentCount; index++)
            {
                INode node = assignments.GetAt(index);
                int localIndex = 0;
                INode[] leaves = node.Og();
                for (int leafIndex = 0; leafIndex < leaves.Length; leafIndex++)
                {
                    EvdeFen.Sql.ColumnInfo info = leaves[leafIndex].wZ(position, localIndex);
                    Assertions.Assert(info != null);
                    columns.Add(info);
                    localIndex++;
                    position++;
                }
            }
            allColumns = columns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo));
            return allColumns;
        }

        /// <summary>
        /// Binds the watcher to this step's result and then to every later step.
        /// </summary>
        public void AddPageWatcher(EvdeFen.Sql.INextPageWatcher watcher)
        {
            BindPageWatcher(activeResult, watcher);
            if (nextStage != null)
            {
                nextStage.AddPageWatcher(watcher);
            }
        }

        /// <summary>
        /// Builds a lowercase name lookup for this step's columns: tables from a query use the
        /// column alias, nested joins use the column name, "::" and the table alias, and plain
        /// tables the column name. Example: column Price of table alias t in a nested join gives
        /// the key "price::t". Each name maps to a one-column list, and everything goes to the
        /// plan's i together with the flattened tables and incomingColumnCount.
        /// </summary>
        protected virtual void MapColumnAliases(EvdeFen.Sql.SqlTable table, IJoinPlan plan, EvdeFen.Sql.ColumnInfo[] columns)
        {
            bool isQuery = table.GetQuery() != null;
            bool isNested = table.GetNestedJoin() != null;
            TypedHashtable<string, RecordList<EvdeFen.Sql.ColumnInfo>> aliases = new TypedHashtable<string, RecordList<EvdeFen.Sql.ColumnInfo>>();
            foreach (EvdeFen.Sql.ColumnInfo column in columns)
            {
                string name = isQuery ? column.GetColumnAlias() : isNested ? column.GetColumnName() + "::" + column.GetTableAlias() : column.GetColumnName();
                RecordList<EvdeFen.Sql.ColumnInfo> entry = new RecordList<EvdeFen.Sql.ColumnInfo>();
                entry.Add(column);
                aliases.Put(name.ToLower(), entry);
            }
            RecordList<EvdeFen.Sql.SqlTable> tables = ColumnResolver2.FlattenTables(table);
            plan.i(isQuery, isNested, tables, aliases, columns, incomingColumnCount);
        }

        protected virtual void ApplyHints(ValueCache cache, RecordList<INode> nodes)
        {
            using (ItemEnumerator<INode> nodeEnum = nodes.CreateEnumerator())
            {
                while (nodeEnum.MoveNext())
                {
                    ApplyCachedValue(cache, nodeEnum.Current);
                }
            }
        }

        /// <summary>
        /// Recurses through the Ou children; at a leaf, a value found in the cache is passed to the
        /// parent's wX together with a new ParameterReference that wraps it.
        /// </summary>
        private void ApplyCachedValue(ValueCache cache, INode node)
        {
            if (node.Ou() != null)
            {
                using (ItemEnumerator<IChildNode> children = node.Ou().CreateEnumerator())
                {
                    while (children.MoveNext())
                    {
                        ApplyCachedValue(cache, (INode)children.Current);
                    }
                }
            }
            else
            {
                EvdeFen.Sql.SqlValue value = cache.Lookup(node);
                if (value != null)
                {
                    node.Ok().wX((IChildNode)node, new ParameterReference(new EvdeFen.Sql.SqlValueExpression(value), node.Ok(), node.OR()));
                }
            }
        }

        /// <summary>
        /// Placeholder value for the match dictionaries; only their keys are ever read.
        /// </summary>
        private static object MatchMarker = new object();

        /// <summary>
        /// Numbers tuners for log messages; each new tuner takes the next value.
        /// </summary>
        private static int tunerCounter = 0;

        /// <summary>
        /// Adjusts the number of pages read per block from the measured time per row.
        /// </summary>
        private sealed class PagingTuner
        {
            /// <summary>
            /// Index 0 holds the previous and index 1 the latest tick count; MarkCycle restamps
            /// index 1 when a block starts, so SampleTimings measures from the start of the last
            /// block.
            /// </summary>
            private long[] ticks;
            /// <summary>
            /// Previous and current values, index 1 being current.
            /// </summary>
            private float[] timePerRow;
            private float[] timeTrend;
            private float acceleration;
            /// <summary>
            /// Page-count increment, DefaultStep 2.
            /// </summary>
            private int step;
            private int pagesPerBlock;
            /// <summary>
            /// Rows in the last filled cache, set by UpdateRowDelta.
            /// </summary>
            private int treatedRows;
            /// <summary>
            /// Change in cached rows between the last two fills; its sign sets the sign of
            /// acceleration.
            /// </summary>
            private int rowDelta;
            private int tableId;
            private int cycle;

            private float GetTimePerRow()
            {
                return timePerRow[1];
            }

            private float GetTimeTrend()
            {
                return timeTrend[1];
            }

            private float GetAcceleration()
            {
                return acceleration;
            }

            public void MarkCycle(int pages)
            {
                ticks[1] = System.DateTime.Now.Ticks;
                cycle++;
                pagesPerBlock = pages;
            }

            public void SetExpectedRows(int pages)
            {
                pagesPerBlock = pages;
            }

            /// <summary>
            /// Computes ticks per row over the last block, then how that rate changed per row of
            /// change in block size, then how that change moved. Zero counts are replaced by a
            /// divisor of 1000000, so no division by zero occurs. Example: 2000000 ticks over 500
            /// rows gives 4000 ticks per row.
            /// </summary>
            public void SampleTimings()
            {
                ticks[0] = ticks[1];
                ticks[1] = System.DateTime.Now.Ticks;
                timePerRow[0] = timePerRow[1];
                timePerRow[1] = (float)(ticks[1] - ticks[0]) / (float)(treatedRows == 0 ? 1000000 : treatedRows);
                timeTrend[0] = timeTrend[1];
                timeTrend[1] = (timePerRow[1] - timePerRow[0]) / (rowDelta == 0 ? 1000000 : rowDelta);
                // A shrinking block flips the sign, so the result always refers to growing blocks.
                acceleration = (timeTrend[1] - timeTrend[0]) * (rowDelta >= 0 ? 1 : -1);
            }

            public void UpdateRowDelta(int rows)
            {
                rowDelta = rows - treatedRows;
                treatedRows = rows;
            }

            /// <summary>
            /// Adds two steps when acceleration is negative, or positive with a falling trend;
            /// takes one step off when both are positive and the count exceeds step; otherwise
            /// keeps the count. Example: 6 pages with step 2 become 10 for acceleration -0.1, and 4
            /// when acceleration and trend are both positive.
            /// </summary>
            public int ComputeRowTarget()
            {
                int target = pagesPerBlock;
                float trend = GetTimeTrend();
                float change = GetAcceleration();
                if (change < 0f || (change > 0f && trend < 0f))
                {
                    target += step * 2;
                }
                else if (change > 0f && trend > 0f && target > step)
                {
                    target -= step;
                }
                if (StatementContext.IsLoggingEnabled())
                {
                    string details = string.Format("[table:{0}; cycle:{1}] time_per_row={2}, treated_rows={3}, new_pages_per_block={4}",
                        tableId, cycle, GetTimePerRow(), treatedRows, target);
                    StatementContext.LogMessage("Joining:" + details);
                }
                return target;
            }

            public PagingTuner()
            {
                ticks = new long[2];
                timePerRow = new float[2];
                timeTrend = new float[2];
                step = DefaultStep;
                treatedRows = 0;
                rowDelta = 0;
                // Increments the shared counter and takes its new value in one expression, so the
                // first tuner gets 1.
                tableId = tunerCounter = tunerCounter + 1;
            }

            private static int DefaultStep = 2;
        }
    }
}
