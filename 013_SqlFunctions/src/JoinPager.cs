/*
 * Runs one table of a nested-loop join chain over a paged row source that subclasses supply
 * through the abstract page hooks. At the chain's root (join type NONE) it also evaluates the
 * select, group, having and order expressions and applies the row limit and offset. Initialize
 * must run first: it opens the source, maps columns and initializes the child plan with the
 * combined column list and an offset moved past this table's columns. The root reads one source
 * row at a time and hands it to the child through FetchRows, where each join level rewinds its own
 * source or cached block and pairs the row with every matching row. Join levels read their sources
 * in cached blocks sized by BlockSizeTracker, TryAdvance steps through those blocks deepest level
 * first, and rows left unmatched by outer joins are gathered afterwards by CollectChildRows.
 */
namespace SqlFunctions
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using EvdeFen.Sql;

	internal abstract class JoinPager<TPage> : IResultSource, IJoinPlan
	{
		//
		// paging processing
		//
		private int								pageRowIndex	= 0;
		private TPage							page			= default(TPage);

		private SqlTable						table			= null;

		private JoinType						joinType;
		private ITreeNode						joinCondition;

		//
		// previous table depended columns
		//
		private Dictionary<int, object>			matchedLeft = null;
		private Dictionary<int, object>			matchedRight = null;

		//
		// outer join information
		//
		private TwoLevelIndex					unmatchedLeft = null;

		//
		// temporary cache size
		//
		private int								pageSize = 100;
		/// <summary>
		/// Row count at which the root stops reading and flushes; SetLimits requires at least 10,
		/// and collectAll overrides it.
		/// </summary>
		private int								cacheLimit;

		/// <summary>
		/// When set, IsCacheFull effectively never reports full and outer-join rows are added on
		/// every pass, so the whole input is read before groups are flushed.
		/// </summary>
		private bool							collectAll;

		private bool							restartRequested;
		private bool							hasRootAggregate = false;
		/// <summary>
		/// Set when reading stopped because the cache filled or the limit was reached rather than
		/// because the source ran out; FetchRows passes its negation to FlushGroups as the done
		/// flag.
		/// </summary>
		private bool							cacheFilled = false;
		/// <summary>
		/// True between OpenSource and the first NextSourceRow call, so NeedsReopen does not reopen
		/// a page that has not been read yet.
		/// </summary>
		private bool							freshlyOpened;

		/// <summary>
		/// Built by the executor for join levels and passed to each RowSequence that FillCache
		/// creates.
		/// </summary>
		private ComparableSortedMap<IColumnNode, FlaggedList>	columnMap;

		private ColumnInfo[]					columns;
		private ColumnInfo[]					parentColumns;

		private ItemList<ITreeNode>				selectNodes;
		private ITreeNode						havingNode;
		private ItemList<ITreeNode>				havingNodes		= new ItemList<ITreeNode>();
		private ITreeNode						orderNode;
		private ItemList<ITreeNode>				orderNodes		= new ItemList<ITreeNode>();
		/// <summary>
		/// Number of leading selectNodes that are output columns; the nodes from this index on are
		/// checked per row by EvaluateRows.
		/// </summary>
		private int								selectCount		= -1;
		private int								columnCount;

		/// <summary>
		/// Number of columns from tables ahead of this one in the combined row.
		/// </summary>
		private int								columnOffset;

		/// <summary>
		/// The single list every fetch clears and refills; GetRows and FetchRows return this same
		/// instance.
		/// </summary>
		private			ItemList<IRowCollection>	rows			= new ItemList<IRowCollection>();
		private			IJoinPlan					child			= null;

		/// <summary>
		/// Group entries keyed by row-list cursor, created by PrepareExpressions only when the
		/// select list has IsLiteral, grouped or ordered nodes.
		/// </summary>
		private			IApplyOptions				groups			= null;
		private			IMap<IRowList, IRowCollection>	orderedRows	= null;

		//
		// select field definition
		//
		private ColumnInfo[]					outputColumns	= null;

		/// <summary>
		/// True when every level below the root is a join, which lets the root step through the
		/// child's cached blocks.
		/// </summary>
		private bool							childPaged		= false;
		/// <summary>
		/// Set when the select list has IsLiteral nodes but no grouped ones, so FlushGroups
		/// produces one row even when the input gave none.
		/// </summary>
		private bool							emitEmptyAggregate	= false;

		/// <summary>
		/// Rows still allowed out, reset by TryFetchAll to limit plus offset; zero stops all
		/// fetching.
		/// </summary>
		private int								remaining		= int.MaxValue;
		private int								limit			= -1;
		private int								offset			= -1;

		//
		// inner class
		//
		private BlockSizeTracker				blockTracker	= null;

		private IQueryExecutor					executor		= null;
		/// <summary>
		/// Hooks a subclass implements for its source type: opening, restarting and releasing a
		/// page, reading a row by its 1-based position, counting rows and attaching watchers.
		/// </summary>
		protected abstract ColumnInfo[]			GetColumns(TPage source, IQueryExecutor queryExecutor);
		protected abstract void					ReleasePage(TPage source);
		protected abstract TPage				OpenPage(IQueryExecutor queryExecutor, SqlTable sourceTable, ColumnInfo[] sourceColumns, int mode);
		protected abstract void					RestartPage(TPage source);
		protected abstract IRowCollection		FetchRow(TPage source, IRowCollection position);
		protected abstract int					CountPageRows(TPage source);
		protected abstract int					CountRemainingRows(TPage source);
		protected abstract void					AttachPageWatcher(TPage source, INextPageWatcher watcher);

		/// <summary>
		/// Chooses how many page blocks FillCache reads per call from the time earlier fills took
		/// per cached row. MarkSample stamps the start of a fill, SetTotal records its row count,
		/// and UpdateSamples at the next fill turns these into per-row cost, its change, and the
		/// trend of that change.
		/// </summary>
		private sealed class BlockSizeTracker
		{
			long[]							ticks	= new long[2];

			float[]							timePerRow = new float[2];
			float[]							timeDelta = new float[2];
			float							trend;

			int								step = DefaultStep;
			int								blockSize;

			int								treatedRows = 0;
			int								rowDelta = 0;

			private float GetTimePerRow()	{ return timePerRow[1];	}
			private float GetTimeDelta()	{ return timeDelta[1];	}
			private float GetTrend()		{ return trend;			}

			int								tableId;
			int								cycle;

			private static int DefaultStep = 2;

			/// <summary>
			/// Each two-slot array shifts so slot 0 holds the previous sample. Time per row is the
			/// ticks since the last MarkSample divided by the rows cached; the delta is the change
			/// in time per row divided by the change in row count; a zero divisor becomes 1000000.
			/// The trend is the change in delta, with its sign flipped when the row count fell.
			/// </summary>
			public void UpdateSamples()
			{
				ticks[0] = ticks[1];
				ticks[1] = DateTime.Now.Ticks;

				timePerRow[0] = timePerRow[1];
				timePerRow[1] = (float)(ticks[1] - ticks[0]) / (treatedRows == 0 ? 1000000 : treatedRows);

				timeDelta[0] = timeDelta[1];
				timeDelta[1] = (timePerRow[1] - timePerRow[0]) / (rowDelta == 0 ? 1000000 : rowDelta);

				trend = (timeDelta[1] - timeDelta[0]) * ((rowDelta >= 0) ? 1 : -1);
			}

			/// <summary>
			/// E.g. 300 rows after a previous 200 gives a rowDelta of 100.
			/// </summary>
			public void SetTotal(int PagingRows)
			{
				rowDelta = PagingRows - treatedRows;
				treatedRows = PagingRows;
			}

			public void MarkSample(int CacheSize)
			{
				ticks[1] = DateTime.Now.Ticks;
				cycle++;
				blockSize = CacheSize;
			}

			public void SetBlock(int CacheSize)
			{
				blockSize = CacheSize;
			}

			/// <summary>
			/// A falling trend, or a rising trend while the delta falls, grows the block by twice
			/// step; a rising trend with a rising delta shrinks it by step while it stays above
			/// step; a zero trend leaves it as is. With step 2, a block of 6 grows to 10 or shrinks
			/// to 4, and a block of 2 never shrinks.
			/// </summary>
			public int ComputeBlockSize()
			{
				int size = blockSize;

				float delta = GetTimeDelta();
				float currentTrend = GetTrend();
				if ((currentTrend < 0) || ((currentTrend > 0) && (delta < 0)))
				{
					size = size + step * 2;
				}
				else if ((currentTrend > 0) && (delta > 0))
				{
					if (size > step)
					{
						size = size - step;
					}
				}

				if (QueryExecutionContext.IsLoggingEnabled())
				{
					String str = String.Format("[table:{0}; cycle:{1}] time_per_row={2}, treated_rows={3}, new_pages_per_block={4}", tableId, cycle, GetTimePerRow(), treatedRows, size);
					QueryExecutionContext.LogMessage("Joining:" + str);
				}

				return size;
			}

			/// <summary>
			/// Each tracker takes the next value of the shared static counter as the table id in
			/// its log lines.
			/// </summary>
			public BlockSizeTracker()
			{
				tableId = ++trackerCount;
			}
		}
		private static int						trackerCount		= 0;

		/// <summary>
		/// Only join levels get a block tracker; FillCache, its only user, is reached only through
		/// the IsJoin branches of TryAdvance.
		/// </summary>
		protected JoinPager(SqlTable sourceTable, JoinType sourceJoinType)
		{
			table = sourceTable;
			joinType = sourceJoinType;

			if (!IsJoin())
			{
				collectAll = false;
				return;
			}

			blockTracker = new BlockSizeTracker();
		}

		private bool IsLimitReached()
		{
			return (remaining == 0);
		}
		/// <summary>
		/// Decrements remaining once per output row, at the stage that finally produces it:
		/// EvaluateRows passes (true, true) and counts only when there is neither grouping nor
		/// ordering, FlushGroups passes (false, true) and counts unless ordering exists, and
		/// ApplyOrdering passes (false, false) and always counts. The value never drops below zero.
		/// </summary>
		private void CountEmitted(bool grouped, bool ordered)
		{
			if ((groups != null) && (grouped))
			{
			}
			else if ((orderedRows != null) && (ordered))
			{
			}
			else
			{
				if (remaining > 0)
				{
					remaining--;
				}
			}
		}

		private bool IsCacheFull()
		{
			return (GetRows().CountItems() >= (collectAll ? int.MaxValue : cacheLimit));
		}

		/// <summary>
		/// At the root, returns the single source row, or null once the source is exhausted. For a
		/// join, pairs the left row with the given right row and every later row until
		/// NextSourceRow returns null, keeping combinations whose condition is TriState.True, or
		/// all of them when there is no condition. A left row with no match is recorded for
		/// outer-join output; LEFT_ANTI drops the matches, so its rows appear only through
		/// CollectUnmatchedLeft.
		/// </summary>
		private ItemList<IRowCollection> JoinRows(IRowCollection left, IRowCollection right)
		{
			Assertions.Require((joinType == JoinType.NONE) || (left != null));

			if (joinType == JoinType.NONE)
			{
				if (right == null)
				{
					return null;
				}

				ItemList<IRowCollection>	single = new ItemList<IRowCollection>();
				single.Add(right);

				return single;
			}
			else
			{
				ItemList<IRowCollection>	joined = new ItemList<IRowCollection>();
				while (right != null)
				{
					IRowCollection		combined = CombineRows(left, right);
					if ((joinCondition == null) || (joinCondition.GetValueFrom(combined).Equals(TriState.True)))
					{
						joined.Add(combined);
						MarkMatched(left, right);
					}

					right = NextSourceRow();
				}

				if (joined.CountItems() == 0)
				{
					MarkUnmatched(left);
				}
				if (joinType == JoinType.LEFT_ANTI)
				{
					joined.Clear();
				}

				return joined;
			}
		}

		/// <summary>
		/// Works on clones, leaving the inputs unchanged. A missing right side appends columnCount
		/// nulls; a missing left side prepends columnOffset nulls, e.g. offset 3 gives three nulls
		/// followed by the right row's values.
		/// </summary>
		private IRowCollection CombineRows(IRowCollection left, IRowCollection right)
		{
			if (right == null)
			{
				left = left.Clone();
				for (int index = 0; index < columnCount; index++)
				{
					left.AddItem(ConstantOperand.Null);
				}
			}
			else if (left == null)
			{
				left = right.Clone();
				for (int index = 0; index < columnOffset; index++)
				{
					left.InsertFirst(ConstantOperand.Null);
				}
			}
			else
			{
				left = left.Clone();
				left.AppendAll(right);
			}
			return left;
		}

		/// <summary>
		/// Inside a cached block only the cache is rewound; otherwise the page is reopened if it
		/// cannot be restarted, then restarted from row 0.
		/// </summary>
		private void RewindSource(IRowCollection row)
		{
			try
			{
				if (cachedRows != null)
				{
					cachedRows.RewindTo(row);
					return;
				}

				if (NeedsReopen())
				{
					OpenSource();
				}

				RestartPage(page);
				pageRowIndex = 0;
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		private RowSequence						cachedRows = null;
		private IRowCollection NextSourceRow()
		{
			try
			{
				if (cachedRows != null)
				{
					return cachedRows.NextRow();
				}

				freshlyOpened = false;
				return FetchRow(page, new ExpressionList(pageRowIndex = pageRowIndex + 1));
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		private bool IsPagingSupported()
		{
			return ((page is IPageResult) && (((IPageResult)page).IsPagingSupport()));
		}

		/// <summary>
		/// A page that was just opened is already at its start. A page without paging support is
		/// always reopened; a paged one only when it cannot move back to its first page.
		/// </summary>
		private bool NeedsReopen()
		{
			if (freshlyOpened)
			{
				return false;
			}
			if (!IsPagingSupported())
			{
				return true;
			}

			return !((IPageResult)page).MoveToFirstPage();
		}

		/// <summary>
		/// Falls back to 1 when paging is unsupported or the page reports a non-positive size.
		/// </summary>
		private int GetPageCacheSize()
		{
			if (IsPagingSupported())
			{
				int		size = ((IPageResult)page).GetCacheSize();
				if (size > 0)
				{
					return size;
				}
			}
			return 1;
		}
		private void SetPageCacheSize(int size)
		{
			if (IsPagingSupported())
			{
				((IPageResult)page).SetCacheSize(size);
			}
		}

		/// <summary>
		/// Both row counters return -1 for pages without paging support.
		/// </summary>
		private int GetCurrentPageRows()
		{
			try
			{
				if (!IsPagingSupported())
				{
					return -1;
				}

				return CountPageRows(page);
			}
			catch (Exception e)
			{
				throw e;
			}
		}
		private int GetRemainingPageRows()
		{
			try
			{
				if (!IsPagingSupported())
				{
					return -1;
				}

				return CountRemainingRows(page);
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Rewinds this level's source when asked, joins the left row with the source rows, and
		/// passes any result to the child so each row is extended by the deeper tables. Null or
		/// empty join results come back as they are, without calling the child.
		/// </summary>
		private ItemList<IRowCollection> FetchJoined(IRowCollection left, bool rewind)
		{
			if (rewind)
			{
				RewindSource(left);
			}

			IRowCollection		right = NextSourceRow();
			ItemList<IRowCollection>	joined = JoinRows(left, right);
			if ((joined == null) || (joined.CountItems() == 0))
			{
				return joined;
			}

			ItemList<IRowCollection>	result = new ItemList<IRowCollection>();
			result.AddRange((child == null) ? joined : child.FetchRows(joined));
			return result;
		}

		/// <summary>
		/// Skips all rows once the limit is reached. The nodes from selectCount on are evaluated
		/// last to first: derived join-condition nodes are skipped, grouped or ordered nodes supply
		/// the row's group cursor, and the others are filters that must be TriState.True unless
		/// force is set.
		/// </summary>
		private ItemList<IRowCollection> EvaluateRows(ItemList<IRowCollection> source, bool force)
		{
			if (selectNodes.Count == 0)
			{
				return source;
			}

			ItemList<IRowCollection> result = new ItemList<IRowCollection>();
			foreach (IRowCollection row in source)
			{
				if (IsLimitReached())
				{
					break;
				}

					IRowListCursor cursor = null;
					bool accepted = true;

					for (int index = selectNodes.Count - 1; (index >= selectCount) && accepted; --index)
					{
						ITreeNode node = selectNodes[index];
						if (node.IsDerived())
						{
							continue;
						}

						IComparableItem value = node.GetValueFrom(row);

						if ((node.IsGrouped() || node.IsOrdered()))
						{
							cursor = (IRowListCursor)value;
							node.ApplyOptions(groups);
						}
						else
						{
							Assertions.Require(value is TriState);
							accepted = force || ((value).Equals(TriState.True));
						}
					}

					if (!accepted)
					{
						continue;
					}

					IRowCollection target		= null;
					ItemList<object[]> pairs	= null;

					// With grouping, the row goes into one entry per group the cursor yields, or
					// into one entry keyed by a null cursor when no grouped node gave a cursor; a
					// row whose cursor yields no group is dropped. Without grouping a new output
					// row is built.
					if (groups != null)
					{
						if (cursor == null)
						{
							IEntry entry = new FlaggedItemList(row.GetCount(), true, cursor);
							groups.AddIfMissing(cursor, entry);
							target = entry;
						}
						else
						{
							for (IRowListCursor group = cursor.TakeNextGroup(true); group != null; group = cursor.TakeNextGroup(false))
							{
								pairs = ((pairs == null) ? new ItemList<object[]>() : pairs);

								IEntry entry = new FlaggedItemList(row.GetCount(), true, group);
								groups.AddIfMissing(group, entry);
								pairs.Add(new object[] { group, entry });

								target = entry;
							}
						}
					
						if (target == null)
						{
							continue;
						}
					}
					else
					{
						target = new ExpressionList(row.GetCount());
					}
					if ((cursor == null) || (pairs == null))
					{
						AppendColumns(row, target, cursor, force);
						result.Add(target);
					}
					else
					{
						foreach (object[] pair in pairs)
						{
							cursor = (IRowListCursor)pair[0];
							target = (IEntry)pair[1];
							AppendColumns(row, target, cursor, force);
							result.Add(target);
						}
					}

					CountEmitted(true, true);
			}

			return result;
		}

		/// <summary>
		/// Lays out each output row as the select columns, then the order columns starting at
		/// selectCount, then the having columns; FlushGroups and ApplyOrdering later strip the
		/// trailing having and order columns by these counts.
		/// </summary>
		private void AppendColumns(IRowCollection source, IRowCollection target, IRowListCursor cursor, bool force)
		{
			AppendColumnRange(source, target, selectNodes, selectCount, 0, groups, cursor, force);
			AppendColumnRange(source, target, orderNodes, orderNodes.CountItems(), selectCount, groups, cursor, force);
			AppendColumnRange(source, target, havingNodes, havingNodes.CountItems(), selectCount + orderNodes.CountItems(), groups, cursor, force);
		}

		private void AppendColumnRange(IRowCollection source, IRowCollection target, ItemList<ITreeNode> nodes, int count, int start, IApplyOptions options, IRowListCursor cursor, bool force)
		{
			for (int index = 0; index < count; ++index)
			{
				ITreeNode node = nodes[index];
				// IsLiteral nodes also accumulate into the entry of the row's group, at their
				// absolute column position index plus start.
				if (node.IsLiteral())
				{
					((IJoinNode)node).Accumulate(options.GetByKeyOrNull(cursor), index + start, force);
				}

				IComparableItem value = node.GetValueFrom(source);
				target.AddItem(value);
			}
		}

		/// <summary>
		/// Only the root applies the limit and offset; child levels get -1 for both but share the
		/// cache and page sizes.
		/// </summary>
		public void SetLimits(int rowLimit, int rowOffset, int maxCachedRows, int rowsPerPage)
		{
			limit = rowLimit;
			offset = rowOffset;
			cacheLimit = maxCachedRows;
			pageSize = rowsPerPage;

			Assertions.Require(cacheLimit >= 10);

			if (child != null)
			{
				child.SetLimits(-1, -1, maxCachedRows, rowsPerPage);
			}
		}

		/// <summary>
		/// A join level appends, for each left row, everything FetchJoined gives after rewinding
		/// its source.
		/// </summary>
		public ItemList<IRowCollection> FetchRows(ItemList<IRowCollection> leftRows)
		{
			rows.Clear();

			if (IsLimitReached())
			{
				return GetRows();
			}

			if (joinType == JoinType.NONE)
			{
				bool rewind;
				ItemList<IRowCollection>	batch;

				// If the previous pass exhausted the root source, the child blocks are first
				// stepped, or restarted when a restart was requested, and the root source is
				// rewound only if that succeeded.
				rewind = restartRequested;
				if (childPaged && (!cacheFilled))
				{
					rewind = TryAdvance(restartRequested);
				}

				// Repeats until FlushGroups reports rows to return or the input is finished.
				do
				{
					cacheFilled = false;

					// Reads root rows until the source ends, the limit is reached or the cache
					// fills; an exhausted source sets rewind so the next child block is scanned
					// from the first root row.
					do
					{
						batch = FetchJoined(null, rewind);
						while (batch != null)
						{
							GetRows().AddRange((ICollection<IRowCollection>)EvaluateRows(batch, false));
							if (!IsLimitReached())
							{
								if (IsJoin() || !IsCacheFull())
								{
									batch = FetchJoined(null, false);
									continue;
								}
							}

							cacheFilled = true;
							break;
						}
						rewind = !cacheFilled;
					}
					while (childPaged && (!IsCacheFull()) && (!IsLimitReached()) && (TryAdvance(false)));

					// Outer-join rows from the child levels are added once a pass produced no
					// rows, or on every pass when collectAll is set.
					if ((GetRows().CountItems() == 0) || collectAll)
					{
						GetRows().AddRange((ICollection<IRowCollection>)EvaluateRows(CollectChildRows(), false));
					}
				}
				while (!FlushGroups(!cacheFilled));

				ApplyOrdering();
				return GetRows();
			}

			foreach (IRowCollection left in leftRows)
			{
				GetRows().AddRange((ICollection<IRowCollection>)FetchJoined(left, true));
			}
			return GetRows();
		}

		/// <summary>
		/// Returns this level's outer-join rows: unmatched left rows padded with nulls and
		/// unmatched right rows prefixed with nulls. With a child, these rows are joined through
		/// it, over every child block when this level is a join, and the child's own unmatched rows
		/// are appended.
		/// </summary>
		public ItemList<IRowCollection> CollectChildRows()
		{
			ItemList<IRowCollection>	collected = new ItemList<IRowCollection>();

			collected.AddRange((ICollection<IRowCollection>)CollectUnmatchedLeft());
			collected.AddRange((ICollection<IRowCollection>)CollectUnmatchedRight());
			if (child != null)
			{
				ItemList<IRowCollection>	childRows = new ItemList<IRowCollection>();
				if (collected.CountItems() > 0)
				{
					bool	paged = IsJoin() && (child.TryAdvance(true));
					do
					{
						childRows.AddRange((ICollection<IRowCollection>)child.FetchRows(collected));
					}
					while (paged && (child.TryAdvance(false)));
				}

				childRows.AddRange((ICollection<IRowCollection>)child.CollectChildRows());
				collected = childRows;
			}

			return collected;
		}

		/// <summary>
		/// Appends one null per column of this table and of each deeper level.
		/// </summary>
		public IRowCollection PadRow(IRowCollection row)
		{
			for (int index = 0; index < columnCount; index++)
			{
				row.AddItem(new LiteralValue(null));
			}

			return ((child == null) ? row : child.PadRow(row));
		}

		/// <summary>
		/// Resolves every select node and counts IsLiteral, grouped, aggregate and ordered ones,
		/// then numbers the order and having nodes consecutively after selectCount, matching the
		/// layout AppendColumns writes. Any IsLiteral, grouped or ordered node creates the group
		/// map; collectAll is set when no grouped node is an aggregate, and ordered nodes are
		/// rejected when one is.
		/// </summary>
		private void PrepareExpressions()
		{
			int literalCount = 0;
			int groupedCount = 0;
			int aggregateCount = 0;
			int orderedCount = 0;
			foreach (ITreeNode node in selectNodes)
			{
				node.Resolve(executor);

				if (node.IsLiteral())
				{
					literalCount++;
					hasRootAggregate = hasRootAggregate || (((IJoinNode)node).IsRoot());
				}
				if (node.IsGrouped())
				{
					groupedCount++;
					if (node.IsAggregate())
					{
						aggregateCount++;
					}
				}
				if (node.IsOrdered())
				{
					orderedCount++;
				}
			}
			int position = selectCount;

			if (orderNode != null)
			{
				orderedRows = new EntityMap<IRowList, IRowCollection>();
				foreach (ITreeNode node in orderNodes)
				{
					node.SetPosition(position++);
				}

				orderNode.Resolve(executor);
			}

			if (havingNode != null)
			{
				foreach (ITreeNode node in havingNodes)
				{
					node.SetPosition(position++);
					if (node.IsLiteral())
					{
						literalCount++;
					}
				}

				havingNode.Resolve(executor);
			}
			if (literalCount > 0 || groupedCount > 0 || (orderedCount > 0))
			{
				collectAll = (aggregateCount == 0);
				if ((!collectAll) && (orderedCount > 0))
				{
					throw new Exception("ORDER BY cannot be used in this expression.");
				}

				groups = new NullSafeNamedMap();
			}

			emitEmptyAggregate = (literalCount > 0 && groupedCount == 0);
		}

		/// <summary>
		/// RIGHT and FULL track matched right rows; LEFT, FULL and LEFT_ANTI track matched and
		/// unmatched left rows.
		/// </summary>
		private void PrepareOuterJoin()
		{
			if ((joinType == JoinType.RIGHT) || (joinType == JoinType.FULL))
			{
				matchedRight = new Dictionary<int, object>();
			}
			if ((joinType == JoinType.LEFT) || (joinType == JoinType.FULL) || (joinType == JoinType.LEFT_ANTI))
			{
				unmatchedLeft = new TwoLevelIndex();
				matchedLeft = new Dictionary<int, object>();
			}
		}

		/// <summary>
		/// Replaces rows with finished group entries. With done false, entries still flagged are
		/// held back; with done true all go out. Returns true when there is something to return or
		/// the input is finished, false when FetchRows must read more first.
		/// </summary>
		private bool FlushGroups(bool done)
		{
			// With no groups collected, returns true at once unless a single empty-input row is
			// owed; that row is built from nulls and forced through EvaluateRows so it creates an
			// entry.
			if ((groups == null) || (groups.IsEmpty()))
			{
				if (!emitEmptyAggregate)
				{
					return true;
				}

				IRowCollection	emptyRow = PadRow(new ExpressionList(0));

				ItemList<IRowCollection>	single = new ItemList<IRowCollection>();
				single.Add(emptyRow);
				EvaluateRows(single, true);
			}

			emitEmptyAggregate = false;

			GetRows().Clear();
			ItemList<IRowListCursor> flushed = new ItemList<IRowListCursor>();

			try
			{
				// Without a root aggregate, having or ordering, entries are emitted as they stand.
				if (!(hasRootAggregate || havingNode != null || (orderNode != null)))
				{
					foreach (IEntry entry in groups.GetValues())
					{
						if (entry.IsFlagged() && !done)
						{
							continue;
						}
						if (IsLimitReached())
						{
							done = true;
							return true;
						}

						flushed.Add(entry.GetOwner());
						GetRows().Add(entry);
						CountEmitted(false, true);
					}

					return (done || (GetRows().CountItems() > 0));
				}

				foreach (IEntry entry in groups.GetValues())
				{
					if (entry.IsFlagged() && !done)
					{
						continue;
					}
					if (IsLimitReached())
					{
						done = true;
						return true;
					}

					flushed.Add(entry.GetOwner());
					// IsLiteral select nodes are evaluated against the finished entry before
					// having is checked.
					for (int index = 0; index < selectCount; index++)
					{
						ITreeNode	node = selectNodes[index];
						if (node.IsLiteral())
						{
							node.GetRowValue(entry);
						}
					}
					if (havingNode == null)
					{
						GetRows().Add(entry);
						CountEmitted(false, true);
						continue;
					}

					if (!havingNode.GetRowValue(entry).Equals(TriState.True))
					{
						continue;
					}

					// Entries passing having lose their trailing having columns, e.g. two having
					// nodes remove the last two items.
					int count = havingNodes.CountItems();
					for (int index = entry.Count - 1; index >= 0 && count > 0; entry.RemoveAt(index), --index, --count)
					{
					}

					GetRows().Add(entry);
					CountEmitted(false, true);
				}

				return (done || (GetRows().CountItems() > 0));
			}
			finally
			{
				// Emitted keys leave the map so the next flush does not repeat them; when done,
				// null is passed instead of the list.
				groups.RemoveKeys((!done) ? flushed : null);
			}
		}
		/// <summary>
		/// Keys each row by the order node's value, strips the trailing order columns, and reads
		/// the rows back in the map's order until the limit. Since the map is cleared afterwards,
		/// only the rows of one FetchRows call are ordered together.
		/// </summary>
		private void ApplyOrdering()
		{
			if (orderNode == null)
			{
				return;
			}

			try
			{
				foreach (IRowCollection row in GetRows())
				{
					ColumnSet key = (ColumnSet)orderNode.GetRowValue(row);
					for (int count = orderNodes.CountItems(), index = row.Count - 1; index >= 0 && count > 0; row.RemoveAt(index), --index, --count)
					{
					}
					orderedRows.wM(key, row);
				}

				GetRows().Clear();

				foreach (IRowCollection row in orderedRows.GetValues())
				{
					if (IsLimitReached())
					{
						break;
					}

					GetRows().Add(row);
					CountEmitted(false, false);
				}
			}
			finally
			{
				orderedRows.Clear();
			}
		}

		/// <summary>
		/// Placeholder value for the matched-hash dictionaries, which serve only as sets.
		/// </summary>
		private static Object		Marker = new Object();

		/// <summary>
		/// Besides recording both sides, withdraws the left row from the unmatched index, so a row
		/// recorded as unmatched in an earlier pass, such as against an earlier block, is dropped
		/// once it matches.
		/// </summary>
		private void MarkMatched(IRowCollection left, IRowCollection right)
		{
			if (matchedRight != null)
			{
				int		rightHash = right.ComputeHash();
				if (!matchedRight.ContainsKey(rightHash))
				{
					matchedRight.Add(rightHash, Marker);
				}
			}

			if (matchedLeft != null)
			{
				int		leftHash = left.ComputeHash();
				if (!matchedLeft.ContainsKey(leftHash))
				{
					matchedLeft.Add(leftHash, Marker);
				}
				if (unmatchedLeft != null)
				{
					unmatchedLeft.Remove(leftHash);
				}
			}
		}
		/// <summary>
		/// A left row whose hash already matched is not recorded, so it never comes out as
		/// unmatched.
		/// </summary>
		private void MarkUnmatched(IRowCollection left)
		{
			if (unmatchedLeft == null)
			{
				return;
			}

			int		leftHash = left.ComputeHash();
			if (matchedLeft.ContainsKey(leftHash))
			{
				return;
			}

			unmatchedLeft.AddNested(leftHash, left);
		}
		/// <summary>
		/// Rescans this table's source directly, with the cached block set aside, and keeps rows
		/// whose hash never matched, prefixed with nulls. If caching was active, the page is read
		/// one block at a time until no page rows remain. The cache is restored afterwards and the
		/// matched set dropped, so later calls return an empty list.
		/// </summary>
		private ItemList<IRowCollection> CollectUnmatchedRight()
		{
			ItemList<IRowCollection> result = new ItemList<IRowCollection>();
			RowSequence saved;

			if (matchedRight == null)
			{
				return result;
			}

			saved = cachedRows;
			cachedRows = null;
			try
			{
				RewindSource(null);
				if (saved != null)
				{
					SetPageCacheSize(1);
					GetCurrentPageRows();
				}

				IRowCollection row;
				do
				{
					for (row = NextSourceRow(); row != null; row = NextSourceRow())
					{
						if (!matchedRight.ContainsKey(row.ComputeHash()))
						{
							result.Add(CombineRows(null, row));
						}
					}
				}
				while (saved != null && GetRemainingPageRows() > 0);
			}
			finally
			{
				this.cachedRows = saved;
			}

			this.matchedRight = null;
			return result;

		}
		/// <summary>
		/// The tracking is dropped afterwards, so later calls return an empty list.
		/// </summary>
		private ItemList<IRowCollection> CollectUnmatchedLeft()
		{
			ItemList<IRowCollection> result = new ItemList<IRowCollection>();

			if (unmatchedLeft == null)
			{
				return result;
			}

			foreach (IRowCollection row in unmatchedLeft.Flatten())
			{
				result.Add(CombineRows(row, null));
			}

			unmatchedLeft = null;
			matchedLeft = null;
			return result;
		}

		public ItemList<IRowCollection> GetRows()
		{
			return rows;
		}

		public IResultSource GetPlanRoot()
		{
			return this;
		}

		public int GetJoinCount()
		{
			return rows.CountItems();
		}

		/// <summary>
		/// Must run before any fetch, in this order: the source opens with the executor set, this
		/// table's columns are loaded and mapped, then the child is initialized with parent and own
		/// columns combined and its offset moved past them, e.g. a root with 3 columns at offset 0
		/// gives its child offset 3. The root then prepares its expressions; joins prepare
		/// outer-join tracking and the column map.
		/// </summary>
		public void Initialize(IQueryExecutor queryExecutor, int startColumn, ColumnInfo[] leadingColumns)
		{
			Assertions.Require(startColumn >= 0);
			executor = queryExecutor;
			parentColumns = leadingColumns;
			columnOffset = startColumn;

			executor.InitJoinResolver(limit, offset);
			OpenSource();

			Assertions.Require(page != null);

			columns = LoadColumns();
			columnCount = columns.Length;

			MapColumns();
			if (child != null)
			{
				int		commonFields		= (parentColumns == null) ? 0 : parentColumns.Length;
			int		thisFields			= columns.Length;
				ColumnInfo[] combined = new ColumnInfo[commonFields + thisFields];
				for (int index = 0; index < commonFields; index++)
				{
					combined[index] = parentColumns[index];
				}
				for (int index = 0; index < thisFields; index++)
				{
					combined[commonFields + index] = columns[index];
				}

				child.Initialize(executor, columnOffset + columnCount, combined);
			}

			if (joinType == JoinType.NONE)
			{
				selectNodes = executor.GetFirstBatch();
				ApplyCachedValues();

				selectCount = executor.GetCount();
				havingNode = SplitFirst(executor.GetLeftNodes(), havingNodes);
				orderNode = SplitFirst(executor.GetRightNodes(), orderNodes);

				BindRootTables(selectNodes);

				PrepareExpressions();

				childPaged = (child != null) ? child.IsComplete() : false;
			}
			else
			{
				PrepareOuterJoin();

				columnMap = executor.ResolveJoinMap(table, columnOffset);
			}

			BindJoinCondition();
		}

		/// <summary>
		/// Releases any page already open at this level only. Unless the resolver's mode passes
		/// CacheModeFlags.HasBitTwo, the mode becomes 16 for join levels and 0 for the root.
		/// </summary>
		private void OpenSource()
		{
			if (page != null)
			{
				ResetPage(false);
			}

			int		mode = executor.GetResolver().GetResultIndex();
			if (!CacheModeFlags.HasBitTwo(mode))
			{
				mode = UsesPagedMode() ? 16 : 0;
			}

			TPage		opened = OpenPage(executor, table, parentColumns, mode);

			freshlyOpened = (opened != null);
			page = opened;
		}

		/// <summary>
		/// Takes the first derived node whose table alias equals this table's alias, ignoring case;
		/// with none, JoinRows accepts every pair.
		/// </summary>
		private void BindJoinCondition()
		{
			foreach (ITreeNode node in executor.GetFirstBatch())
			{
				if (!node.IsDerived())
				{
					continue;
				}
				if (StringHelper.CompareIgnoreCase(node.GetTableAlias(), table.GetAlias()) != 0)
				{
					continue;
				}

				joinCondition = node;
				node.Resolve(executor);
				return;
			}
		}

		/// <summary>
		/// E.g. [H, a, b] returns H and leaves rest as [a, b]; an empty source returns null and
		/// leaves rest empty.
		/// </summary>
		private ITreeNode SplitFirst(ItemList<ITreeNode> source, ItemList<ITreeNode> rest)
		{
			rest.Clear();

			if (source.CountItems() > 0)
			{
				for (int index = 1; index < source.CountItems(); index++)
				{
					rest.Add(source.GetItem(index));
				}

				return source.GetItem(0);
			}

			return null;
		}

		private bool UsesPagedMode()
		{
			return joinType != JoinType.NONE;
		}

		private ColumnInfo[] LoadColumns()
		{
			return GetColumns(page, executor);
		}

		private void MapColumns()
		{
			BuildColumnMap(table, executor, columns);
		}

		private void ApplyCachedValues()
		{
			ValueCache cache = executor.GetValueCache();
			if ((cache != null) && cache.HasEntries())
			{
				ApplyHints(cache, selectNodes);
			}
		}

		/// <summary>
		/// Walks each node up to the top of its tree and binds that root to this table when it is a
		/// ConstantNode.
		/// </summary>
		private void BindRootTables(ItemList<ITreeNode> nodes)
		{
			foreach (ITreeNode node in nodes)
			{
				ITreeNode root = node;
				ITreeNode parent = node.GetParent();
				while (parent != null)
				{
					root = parent;
					parent = root.GetParent();
				}

				if (root is ConstantNode)
				{
					((ConstantNode)root).SetTable(table);
				}
			}
		}

		public void SetChild(IJoinPlan plan)
		{
			child = plan;
		}

		/// <summary>
		/// A restart resets remaining to limit plus offset and skips offset rows, e.g. limit 10 and
		/// offset 5 allow 15 rows and drop the first 5. When skipping empties a batch, the
		/// recursive call refills the same rows list that fetched refers to, and skipping goes on
		/// from there.
		/// </summary>
		public bool TryFetchAll(bool restart)
		{
			restartRequested = restart;
			int skip = 0;

			if (restart)
			{
				remaining = int.MaxValue;
				if (limit >= 0)
				{
					remaining = limit;
					if (offset >= 0)
					{
						remaining += offset;
					}
				}
				if (offset >= 0)
				{
					skip = offset;
				}
			}

			ItemList<IRowCollection> fetched = FetchRows((ItemList<IRowCollection>)null);
			while (skip > 0 && fetched != null && fetched.CountItems() > 0)
			{
				while (skip > 0 && fetched.CountItems() > 0)
				{
					fetched.RemoveAt(0);
					skip--;
				}

				if (fetched.CountItems() > 0)
				{
					return true;
				}

				TryFetchAll(false);
			}

			return (fetched != null) && (fetched.CountItems() > 0);
		}

		/// <summary>
		/// The root, with join type NONE, is never complete.
		/// </summary>
		public bool IsComplete()
		{
			return IsJoin() && ((child == null) ? true : child.IsComplete());
		}

		/// <summary>
		/// The deepest level moves to its next cached block first; when it has none, this level
		/// fills its next block and restarts the child from its first block. With first set, each
		/// level starts over from its first block. A join level without a child reports whether a
		/// block was filled, or true when starting over.
		/// </summary>
		public bool TryAdvance(bool first)
		{
			bool		advanced = false;

			if (child != null)
			{
				advanced = child.TryAdvance(first);
				if (!advanced)
				{
					if (first)
					{
						return false;
					}

					return IsJoin() && FillCache(false) && child.TryAdvance(true);
				}

				if (!first)
				{
					return true;
				}
			}

			return IsJoin() ? FillCache(first) || first : advanced;
		}

		private bool IsJoin()
		{
			return joinType != JoinType.NONE;
		}
		/// <summary>
		/// cachedRows is cleared while reading so RewindSource and NextSourceRow work on the page
		/// itself. The first fill rewinds and uses the current page's rows; later fills let the
		/// tracker choose the block count. Returns whether any row was cached.
		/// </summary>
		private bool FillCache(bool first)
		{
			RowSequence		sequence = this.cachedRows;
			if (sequence != null)
			{
				sequence.Clear();
			}
			else
			{
				sequence = new RowSequence(columnMap, columns, parentColumns);
			}
			cachedRows = null;

			int		pageRows = -1;
			int		blocks = this.GetPageCacheSize();
			bool	paging = IsPagingSupported();
			if (first)
			{
				RewindSource(null);
				pageRows = GetCurrentPageRows();
			}
			else
			{
				blockTracker.UpdateSamples();
				blocks = blockTracker.ComputeBlockSize();
				SetPageCacheSize(blocks);
				pageRows = GetRemainingPageRows();
			}
			int		total = blocks;
			blockTracker.MarkSample(total);

			// Each round reads one page's worth of rows, or pageSize without paging; a short round
			// means the source ran out. When the planned blocks are done, a first fill holding
			// fewer than pageSize rows plans another round of the same size and adds it to total.
			for (int left = blocks; left > 0 && (!paging || pageRows > 0); )
			{
				int		wanted = (paging ? pageRows : pageSize);
				sequence.SetCapacity(sequence.GetCount() + wanted);

				int		before = sequence.GetCount();
				while (sequence.TryAddRow(NextSourceRow())) { }
				if (sequence.GetCount() - before < wanted)
				{
					break;
				}

				if ((--left) > 0)
				{
					pageRows = GetRemainingPageRows();
					continue;
				}

				if (!first)
				{
					continue;
				}

				if (sequence.GetCount() >= pageSize)
				{
					continue;
				}

				left = blocks;
				total += blocks;

				pageRows = GetRemainingPageRows();
			}

			blockTracker.SetBlock(total);
			this.SetPageCacheSize(1);

			int		count = sequence.GetCount();
			cachedRows = sequence;
			blockTracker.SetTotal(count);

			bool	filled = (count > 0);

			return filled;
		}

		/// <summary>
		/// With recursive set, each deeper level's page is released too.
		/// </summary>
		public void ResetPage(bool recursive)
		{
			ReleasePage(page);
			page = default(TPage);

			if (recursive && child != null)
			{
				child.ResetPage(recursive);
			}
		}

		public int GetOrderCount()
		{
			return GetColumns().Length;
		}

		/// <summary>
		/// Built once and cached. Each of the first selectCount select nodes gives one column per
		/// branch, with a running ordinal and a per-node branch index, e.g. nodes with 2 and 1
		/// branches give (0,0), (1,1), (2,0).
		/// </summary>
		public ColumnInfo[] GetColumns()
		{
			if (outputColumns != null)
			{
				return outputColumns;
			}

			ItemList<ColumnInfo> result = new ItemList<ColumnInfo>();

			int		ordinal;
			int		index;
			for (index = 0, ordinal = 0; index < selectCount; ++index)
			{
				ITreeNode		node = selectNodes.GetItem(index);

				int		branch = 0;
				foreach (ITreeNode item in node.GetBranches())
				{
					ColumnInfo		info = item.CreateColumnInfo(ordinal, branch);
					Assertions.Require(info != null);
					result.Add(info);

					branch++;
					ordinal++;
				}
			}

			outputColumns = result.ToArrayOf(typeof(ColumnInfo));
			return outputColumns;
		}

		public void RegisterPageWatcher(INextPageWatcher watcher)
		{
			AttachPageWatcher(page, watcher);
			if (child != null)
			{
				child.RegisterPageWatcher(watcher);
			}
		}

		/// <summary>
		/// Keys each column by lowercased alias when the table comes from a query, by name::table
		/// alias when it has a nested join, and by name otherwise, each as a one-item list, then
		/// has the executor resolve columns across the flattened tables.
		/// </summary>
		protected virtual void BuildColumnMap(SqlTable source, IQueryExecutor queryExecutor, ColumnInfo[] sourceColumns)
		{
			bool byAlias = source.GetQuery() != null;
			bool nested = source.GetNestedJoin() != null;
			TypedHashtable<string, ItemList<ColumnInfo>> map = new TypedHashtable<string, ItemList<ColumnInfo>>();

			foreach (ColumnInfo column in sourceColumns)
			{
				string key = byAlias ? column.GetColumnAlias() : nested ? column.GetColumnName() + "::" + column.GetTableAlias() : column.GetColumnName();

				ItemList<ColumnInfo>	list = new ItemList<ColumnInfo>();
				list.Add(column);

				map.SetItem(key.ToLower(), list);
			}

			ItemList<SqlTable> tables = SelectTranslator.FlattenTables(source);

			queryExecutor.ResolveAllColumns(byAlias, nested, tables, map, sourceColumns, columnOffset);
		}

		protected virtual void ApplyHints(ValueCache cache, ItemList<ITreeNode> nodes)
		{
			foreach (ITreeNode node in nodes)
			{
				ApplyHint(cache, node);
			}
		}

		/// <summary>
		/// Recurses to the leaves; a leaf with a cached value is replaced in its parent by a
		/// ConstantNode carrying that value and the leaf's display name.
		/// </summary>
		private void ApplyHint(ValueCache cache, ITreeNode node)
		{
			if (node.GetChildren() != null)
			{
				foreach (ITreeNode childNode in node.GetChildren())
				{
					ApplyHint(cache, childNode);
				}
				return;
			}

			SqlValue value = cache.Lookup(node);
			if (value != null)
			{
				node.GetParent().ReplaceChild((ISegment)node, new ConstantNode(new SqlValueExpression(value), node.GetParent(), node.GetDisplayName()));
			}
		}
	}
}
