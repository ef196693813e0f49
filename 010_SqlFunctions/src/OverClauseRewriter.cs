/*
 * Rewrites SELECT queries whose aggregate columns carry an OVER (PARTITION BY ...) clause into
 * joins against grouped subqueries. It also runs two-sided UNION queries by streaming the top
 * result and then the bottom one, converting bottom values to the top column types.
 * UnionSelectPlanner and UnionLimitPlanner adapt the planning steps to a union statement, taking
 * ordering, limit and offset from the union itself. The remaining types are small building blocks:
 * case-insensitive text helpers, counting and buffering value wrappers, a window-function factory
 * with a row-number implementation, and sequence-numbered range values. In UnionResultSet,
 * OpenResult must run before ReadColumns and FetchRow, because both read the bottom result that
 * OpenResult opens.
 */
using System;
using System.Xml.Serialization;
using EvdeFen.Sql;
using System.Data.CData.Elasticsearch;

namespace SqlFunctions {
	/// <summary>
	/// Turns OVER aggregates into joins with grouped subqueries; BuildQuery returns null whenever
	/// the query shape is one it does not handle.
	/// </summary>
	internal sealed class OverClauseRewriter : TableScopedRewriter { 
        public OverClauseRewriter(IDataStatement statement, IFunctionResolver resolver) : base(statement, resolver) {
        }
        /// <summary>
        /// For example, SELECT a, SUM(x) OVER (PARTITION BY a) AS s FROM t becomes a copy of the
        /// query whose s column reads from the subquery SELECT SUM(x) AS s, a FROM t GROUP BY a,
        /// inner-joined on t's a equal to the subquery's a. Null means no rewrite: not a plain
        /// select, no OVER column, a non-aggregate OVER function, an ORDER BY or frame inside OVER,
        /// a partition item that is not a column, or a table with no join to chain onto. A GROUP BY
        /// next to OVER throws instead.
        /// </summary>
        protected override SqlQueryStatement BuildQuery(IDataStatement statement) {
            SqlQueryStatement query = statement.GetQuery().GetQuery().GetSelect();
            if (!(query is SqlSelectStatement)) {
                return null;
            }
            SqlCollection<SqlColumn> columns = query.GetColumns();
            RecordList<SqlFormulaColumn> overColumns = null;
            foreach (SqlColumn column in columns) {
                // Only formula columns can carry an OVER clause; other columns pass into the
                // rewritten query unchanged.
                if (column is SqlFormulaColumn) {
                    SqlFormulaColumn formula = (SqlFormulaColumn)column;
                    SqlOverClause over = formula.GetOverClause();
                    if (over == null) {
                        continue;
                    }
                    if (overColumns == null) {
                        overColumns = new RecordList<SqlFormulaColumn>();
                    }
                    // A single non-aggregate OVER function abandons the whole rewrite, even when
                    // other OVER columns would qualify.
                    if (!ColumnResolver2.IsAggregateName(formula.GetColumnName())) {
                        return null;
                    }
                    overColumns.Add(formula);
                }
            }
            if (overColumns == null) {
                return null;
            }
            SqlCollection<SqlExpression> groupBy = query.GetGroupBy();
            if (!(groupBy == null || groupBy.Size() <= 0)) {
                throw new Exception("Cannot use GROUP BY in a query containing OVER clause.");
            }
            // The clone receives the column replacements and the new join tree, while query stays
            // untouched so each later subquery clone starts from the original columns and clauses.
            SqlSelectStatement rewritten = (SqlSelectStatement)query.Clone();
            SqlCollection<SqlColumn> rewrittenColumns = rewritten.GetColumns();
            RecordList<SqlTable> partitionTables = new RecordList<SqlTable>();
            RecordList<SqlConditionNode> innerJoinConditions = new RecordList<SqlConditionNode>();
            foreach (SqlFormulaColumn formula in overColumns) {
                SqlOverClause over = formula.GetOverClause();
                SqlCollection<SqlExpression> partitions = over.GetPartitionClause();
                SqlCollection<SqlOrderSpec> orderSpecs = over.GetOrderClause();
                if (!(orderSpecs == null || orderSpecs.Size() <= 0)) {
                    return null;
                }
                SqlFrameClause frame = over.GetFrameClause();
                if (frame != null) {
                    return null;
                }
                string alias = formula.GetAlias();
                // Each partition subquery gets its own table alias derived from the function name,
                // so several OVER columns produce distinct joined tables.
                string tableAlias = QueryStage.MakeUnique(formula.GetColumnName()) + "_partition";
                SqlFormulaColumn formulaClone = new SqlFormulaColumn(formula.GetColumnName(), alias, formula.GetParameters());
                SqlCollection<SqlColumn> partitionColumns = new SqlCollection<SqlColumn>();
                partitionColumns.Add(formulaClone);
                // The subquery starts as a copy of the outer query and keeps the rest of it, but
                // selects only the aggregate plus the partition columns, groups by the partition
                // list and drops any ORDER BY.
                SqlSelectStatement partitionQuery = (SqlSelectStatement)query.Clone();
                partitionQuery.SetColumns(partitionColumns);
                partitionQuery.SetGroupByClause(partitions, false);
                partitionQuery.SetOrderBy(new SqlCollection<SqlOrderSpec>());
                SqlTable partitionTable = new SqlTable(partitionQuery, tableAlias, tableAlias);
                int i;
                // Matching is by reference against the original column list. Because the clone
                // keeps the same order, index i addresses the same position in rewrittenColumns,
                // and removing then inserting at i preserves column order.
                for (i = 0; i < columns.Size(); i++) {
                    if (columns.Get(i) == formula) {
                        SqlGeneralColumn replacement = new SqlGeneralColumn(partitionTable, alias);
                        rewrittenColumns.RemoveAt(i);
                        rewrittenColumns.Add(i, replacement);
                        break;
                    }
                }
                RecordList<SqlCriteria> joinCriteria = new RecordList<SqlCriteria>();
                // The subquery also selects each partition column (right), and the outer column
                // (left) is compared with it, the subquery side being addressed through
                // partitionTable by the column's alias.
                foreach (SqlExpression expr in partitions) {
                    if (!(expr is SqlColumn)) {
                        return null;
                    }
                    SqlColumn left = (SqlColumn)expr.Clone();
                    SqlColumn right = (SqlColumn)expr.Clone();
                    partitionColumns.Add(right);
                    joinCriteria.Add(new SqlCriteria(left, ComparisonType.EQUAL, new SqlGeneralColumn(partitionTable, left.GetAlias())));
                }
                SqlConditionNode joinCondition = null;
                // With an empty PARTITION BY no criteria exist, and joinCondition stays null.
                if (joinCriteria.CountItems() > 0) {
                    joinCondition = joinCriteria.GetAt(0);
                    for (i = 1; i < joinCriteria.CountItems(); ++i) {
                        // Criteria are chained left to right: with three criteria a, b, c the
                        // condition becomes ((a AND b) AND c).
                        joinCondition = new SqlCondition(joinCondition, SqlLogicalOperator.And, joinCriteria.GetAt(i));
                    }
                }
                partitionTables.Add(partitionTable);
                innerJoinConditions.Add(joinCondition);
            }
            // Walking backwards nests the joins. For subqueries P0, P1 and P2, P2 carries no join,
            // P1 carries the join to P2 and P0 the join to P1, so innerJoin ends up holding the
            // join to P0 with the whole chain hanging off it.
            SqlJoin innerJoin = null;
            for (int i = partitionTables.CountItems() - 1; i >= 0; --i) {
                SqlTable innerTable = JoinEliminationRewriter.WithJoin(partitionTables.GetAt(i), innerJoin);
                SqlConditionNode condition = innerJoinConditions.GetAt(i);
                innerJoin = new SqlJoin(JoinType.INNER, innerTable, condition);
            }
            SqlCollection<SqlTable> tables = rewritten.GetTables();
            // The rewritten root becomes the base table only when the original query read from a
            // single table.
            bool fits = tables.Size() == 1;
            // Existing FROM tables are rebuilt the same way: table i takes over the join that
            // table i-1 held and receives the chain built so far, so the partition joins come
            // after the last original table. With one table the loop is skipped and the chain
            // attaches directly to it.
            for (int i = tables.Size() - 1; i >= 1; --i) {
                SqlTable table = JoinEliminationRewriter.WithJoin(tables.Get(i), innerJoin);
                SqlJoin join = tables.Get(i - 1).GetJoin();
                // A table with no join linking it to the next one cannot be chained, so the
                // rewrite is abandoned.
                if (join == null) {
                    return null;
                }
                innerJoin = new SqlJoin(join.GetJoinType(), table, join.GetCondition());
            }
            SqlTable rootTable = JoinEliminationRewriter.WithJoin(tables.Get(0), innerJoin);
            rewritten.SetColumns(rewrittenColumns);
            rewritten.SetTable(rootTable);
            if (fits) {
                SetBaseTable(rootTable);
            }
            return rewritten;
        }
	}
	/// <summary>
	/// Streams a two-sided union as one result: top rows first, then bottom rows, with bottom
	/// values converted to the top column types. For UNION, a bottom row is dropped when it matches
	/// a row already seen.
	/// </summary>
	internal class UnionResultSet : PushdownJoinReader { 
		private IResultSet topResult;
		private IResultSet bottomResult;
		private SqlQueryStatement topQuery;
		private SqlQueryStatement bottomQuery;
		/// <summary>
		/// Holds hash codes of the returned top rows and exists only for UNION; null disables
		/// duplicate filtering.
		/// </summary>
		private TypedHashtable<int, object> seenRows;
		private ColumnInfo[] topColumns;
		private ColumnInfo[] bottomColumns;
		private bool hasBottomRows = true;
		/// <summary>
		/// Maps a lower-cased alias or name to the column infos it resolves to; ValidateColumns
		/// fills it and MapColumnAliases hands it to the plan.
		/// </summary>
		private TypedHashtable<String, RecordList<ColumnInfo>> columnMap = new TypedHashtable<String, RecordList<ColumnInfo>>();
		internal UnionResultSet(IDataAccess access, ExecutionContext context, SqlSelectUnionStatement union, JoinType joinType, InterruptFlag interrupt) : base(access, context, union.GetLeft().GetTable(), joinType, interrupt) {
			UnionType unionType = union.GetUnionType();
			if (unionType == UnionType.EXCEPT || unionType == UnionType.INTERSECT) {
				throw new Exception (unionType + " is not supported.");
			}
			if (unionType == UnionType.UNION) {
				seenRows = new TypedHashtable<int, object>();
			} 
			topQuery = union.GetLeft();
			bottomQuery = union.GetRight();
		}
		/// <summary>
		/// The base class releases the top result; OpenResult opened the bottom result, so it is
		/// closed here as well.
		/// </summary>
		protected override void ReleaseResult (IResultSet result) { 
			base.ReleaseResult(result);
			if(bottomResult != null) { 
				bottomResult.Close();
			}
		}
		/// <summary>
		/// Both sides run with the same limit and plan. The error variable lets the trace record a
		/// failure before throw rethrows it unchanged, and a failing top query means the bottom
		/// query never runs.
		/// </summary>
		protected override IResultSet OpenResult (IJoinPlan plan, SqlTable table, ColumnInfo[] columns, int limit) { 
			Exception error = null;
			try { 
				ExecutionModel.EnterTraceContext ("*** Executing top union query *** ");
				topResult = ExecuteStatement (topQuery, limit, plan);
			} catch (Exception ex) { 
				error = ex;
				throw;
			} finally { 
				ExecutionModel.TraceResult (error, topResult);
			}
			try { 
				ExecutionModel.EnterTraceContext ("*** Executing bottom union query *** ");
				bottomResult = ExecuteStatement (bottomQuery, limit, plan);
			} catch (Exception ex) { 
				error = ex;
				throw;
			} finally { 
				ExecutionModel.TraceResult (error, bottomResult);
			}
			return topResult;
		}
		/// <summary>
		/// The returned array is the top metadata as read; the size-adjusted infos from
		/// ValidateColumns go only into columnMap.
		/// </summary>
		protected override ColumnInfo [] ReadColumns (IResultSet result, IJoinPlan plan) { 
			topColumns = base.ReadColumns (result, plan);
			bottomColumns = bottomResult.GetMetadata ();
			ValidateColumns ();
			return topColumns;
		}
		private void ValidateColumns() { 
			if (topColumns.Length != bottomColumns.Length) {
				String message = "Queries combined using a UNION must have an equal number of items in their target lists. Top query items: {0}. Bottom query items: {1}";
				throw new Exception (String.Format (message, topColumns.Length, bottomColumns.Length));
			}
			TypedHashtable<String, RecordList<ColumnInfo>> extraColumns = new TypedHashtable<String, RecordList<ColumnInfo>>();
			for (int index = 0; index < topColumns.Length; index++) {
				ColumnInfo top = topColumns [index];
				ColumnInfo bottom = bottomColumns [index];
				ColumnInfo info = top;
				int topSize = top.GetColumnSize();
				int bottomSize = bottom.GetColumnSize();
				// The top size is kept when it is negative, or when it is at least a non-negative
				// bottom size; otherwise the bottom size is used. Top 10 and bottom 20 gives 20;
				// top 20 and bottom 10 keeps 20; top 10 and bottom -1 gives -1; top -1 keeps -1.
				// The adjusted copy keeps every other property of the top column.
				if (!(topSize < 0 || (topSize >= bottomSize && bottomSize >= 0))) {
					topSize = bottomSize;
					info = new MetaInfo (info.GetOrdinal(),info.GetCatalogName(),info.GetSchemaName(),info.GetTableName(), 
					   info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), 0, topSize, info.GetPrecision(), 
					   info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), 
					   info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), InfoUtilities.CloneExtraInfo(info));
				}
				String name = info.GetColumnName();
				String alias = info.GetColumnAlias();
				// An empty alias falls back to the name, and keys are lower-cased, so callers must
				// lower-case a key to look it up.
				if (TextUtil.IsNullOrEmpty (alias)) {
					alias = name;
				}
				alias = alias.ToLower();
				name = name.ToLower();
				AddColumn (columnMap, alias, info, true);
				// Names are collected separately and merged after the loop only where no alias
				// already uses the key, so an alias always wins over another column's name.
				if (!TextUtil.EqualsIgnoreCase (name, alias)) {
					AddColumn (extraColumns, name, info, false);
				}
			}
			foreach(String key in extraColumns.GetKeys()) {
				if (!columnMap.ContainsKey (key)) {
					columnMap.Put (key, extraColumns.GetItem (key));
				}
			}
		}
		/// <summary>
		/// With checkDuplicates false, an existing key is left alone and the first entry wins. With
		/// true, a column is appended unless one with the same name and alias, ignoring case, is
		/// already listed.
		/// </summary>
		private void AddColumn (TypedHashtable<String, RecordList<ColumnInfo>> map, String key, ColumnInfo column, bool checkDuplicates) { 
			if (map.ContainsKey (key)) {
				if (!checkDuplicates) {
					return;
				}
				RecordList<ColumnInfo> existing = map.GetItem (key);
				foreach (ColumnInfo item in existing) { 
					if (TextUtil.EqualsIgnoreCase (item.GetColumnName (), column.GetColumnName()) && TextUtil.EqualsIgnoreCase (item.GetColumnAlias (), column.GetColumnAlias())) {
						return;
					}
				}
			} else {
				RecordList<ColumnInfo> created = new RecordList<ColumnInfo>();
				map.Put (key, created);
			}
			RecordList<ColumnInfo> list = map.GetItem (key);
			list.Add (column);
		}
		protected override void MapColumnAliases (SqlTable table, IJoinPlan plan, ColumnInfo[] columns) { 
			RecordList<SqlTable> tables = new RecordList<SqlTable>();
			tables.Add (table);
			plan.MapColumns (false, false, tables, columnMap, columns, 0);
		}
		/// <summary>
		/// Rewinds both sides and forgets the seen rows so the union can be read again from the
		/// start.
		/// </summary>
		protected override void ResetResult (IResultSet result) { 
			base.ResetResult (result);
			bottomResult.Absolute (CursorResultSet.BeforeFirst);
			hasBottomRows = true;
			if (seenRows != null) {
				seenRows.Clear();
			}
		}
		/// <summary>
		/// Top rows pass through and, for UNION, their hash is recorded. Once the top result is
		/// exhausted, bottom rows fill the same row object, and a bottom row whose hash matches a
		/// recorded one is skipped in favour of the next. hasBottomRows remembers exhaustion, so
		/// later calls return null without calling Next again.
		/// </summary>
		protected override IMapper FetchRow (IResultSet result, IMapper row) { 
			IMapper fetched = base.FetchRow (result, row);
			if (fetched != null) {
				if (seenRows != null) {
					seenRows.Put(HashRow (fetched), RowMarker);
				}
			} else { 
				do {
					// The row object is reused, so it is cleared before every bottom attempt,
					// including the attempt after a skipped duplicate.
					row.Clear();
					if (!hasBottomRows || !bottomResult.Next ()) {
						hasBottomRows = false;
						return null;
					}
					int count = bottomResult.GetColumnCount();
					for (int index = 0; index < count; index++) {
						// Values carry the top column's data type, so the row matches the metadata
						// that ReadColumns returned.
						row.AddValue(new ValueWrapper(ConvertBottomValue (index, bottomResult.GetValue(index)), topColumns [index].GetDataType()));
					}
				} while (seenRows != null && seenRows.ContainsKey(HashRow (row)));
			}
			return row;
		}
		/// <summary>
		/// When the types are equal the value passes through; otherwise it is parsed and converted
		/// to the top column's type and scale.
		/// </summary>
		private object ConvertBottomValue (int index, object value) { 
			object converted;
			if (topColumns [index].GetDataType() == bottomColumns [index].GetDataType()) {
				converted = value;
			} else { 
				converted = StatementContext.GetParser(true).ConvertValue (StatementContext.GetParser(true).ToValue (value), topColumns [index].GetDataType(), topColumns [index].GetScale());
			}
			return converted;
		}
		/// <summary>
		/// Duplicate detection rests only on this hash code of the row object.
		/// </summary>
		private int HashRow (IMapper row) { 
			int hash = row.GetHashCode();		
			return hash;
		}
		/// <summary>
		/// Both results get the watcher; bottomResult stays null until OpenResult has run.
		/// </summary>
		protected override void BindPageWatcher (IResultSet result, INextPageWatcher watcher) { 
			result.AddNextPageWatcher (watcher);
			if (bottomResult != null) {
				bottomResult.AddNextPageWatcher (watcher);
			}
		}
		/// <summary>
		/// A placeholder stored against each hash in seenRows; only the keys are ever read.
		/// </summary>
		private static Object RowMarker = new Object();
	}
	/// <summary>
	/// Plans a union statement as one select over a wildcard column. The union has no GROUP BY,
	/// HAVING or joins of its own, so those steps are empty, and ordering, limit and offset come
	/// from the union.
	/// </summary>
	internal class UnionSelectPlanner : ColumnResolver2 { 
		private SqlColumn unionColumn;
		internal UnionSelectPlanner (IDataSession session, ExecutionContext context, SqlSelectUnionStatement union, BaseResolver<IDataSession> resolver, ISqlStatementState state) : base (session, context, union, resolver, state) {
		}
		/// <summary>
		/// Rejects unequal target-list sizes when both sides list columns. It then resolves one
		/// wildcard column on the first table from position 0 and stores it in unionColumn, so
		/// GetColumnList returns that same column.
		/// </summary>
		protected override void ApplyColumns (SqlCollection<SqlColumn> columns, RecordList<SqlTable> tables) {
			SqlSelectUnionStatement union = (SqlSelectUnionStatement)GetSqlStatement();
			SqlCollection<SqlColumn> leftColumns = union.GetLeft().GetColumns();
			SqlCollection<SqlColumn> rightColumns = union.GetRight().GetColumns();
			if (leftColumns != null && rightColumns != null && leftColumns.Size() != rightColumns.Size()) {
				throw new Exception ("Queries combined using a UNION operator must have an equal number of expressions in their target lists");
			}
			SqlTable firstTable = tables.GetAt(0);
			SqlColumn wildcard = new SqlWildcardColumn (firstTable);
			unionColumn = wildcard;
			IChildNode positional = new PositionalColumn (0, wildcard.GetColumnName(), firstTable);
			RecordList<ISqlQueryNode> items = BuildSelectItems (positional, null, null, false, tables);
			foreach(ISqlQueryNode item in items) {
				ResolveColumnTable (item, tables);
			}
		}
		/// <summary>
		/// Falls back to the right side's table when base resolution finds none.
		/// </summary>
		protected override SqlTable ResolveStatementTable (SqlStatement statement) { 
			SqlTable table = base.ResolveStatementTable (statement);
			if (table == null) {
				table = ((SqlSelectUnionStatement)statement).GetRight().GetTable();
			}
			return table;
		}
		protected override SqlCollection<SqlExpression> GetGroupBy (SqlStatement statement) { 
			SqlCollection<SqlExpression> groupBy = null;	
			return groupBy;
		}
		protected override SqlCollection<SqlOrderSpec> GetOrderBy2 (SqlStatement statement) { 
			SqlCollection<SqlOrderSpec> orderBy = ((SqlSelectUnionStatement)statement).GetOrderBy();
			return orderBy;
		}
		protected override void ApplyHavingClause (SqlStatement statement, RecordList<SqlTable> tables) { 
		}
		/// <summary>
		/// If ApplyColumns has not run yet, a wildcard with no table is used; ApplyColumns later
		/// replaces it with one bound to the first table.
		/// </summary>
		protected override SqlCollection<SqlColumn> GetColumnList (SqlStatement statement) { 
			SqlCollection<SqlColumn> columns = new SqlCollection <SqlColumn>();
			if (unionColumn == null) {
				unionColumn = new SqlWildcardColumn();
			}
			columns.Add (unionColumn);	
			return columns;
		}
		protected override SqlTable ResolveFromClause (SqlStatement statement, SqlTable table) { 
			SqlTable result = table;	
			return result;
		}
		protected override void JoinTables (RecordList<SqlTable> tables) { 
		}
		protected override void ApplyLimitOffset (SqlStatement statement, IJoinPlan plan) { 
			SqlSelectUnionStatement union = (SqlSelectUnionStatement)statement;
			plan.SetLimit (union.GetLimit());
			plan.SetOffset (union.GetOffset());
		}
	}
	/// <summary>
	/// Reads limit and offset from the union statement; the resolver's statement must be a
	/// SqlSelectUnionStatement or the cast throws.
	/// </summary>
	internal class UnionLimitPlanner : JoinTreeDispatcher { 
		public UnionLimitPlanner (IDataSession session, ExecutionContext context, IJoinPlan plan) : base (session, context, plan) {
		}
		protected override int GetLimit (BaseResolver<IDataSession> resolver) { 
			SqlSelectUnionStatement union = (SqlSelectUnionStatement)resolver.GetSqlStatement();
			int limit = union.GetLimit();
			return limit;
		}
		protected override int GetOffset (BaseResolver<IDataSession> resolver) { 
			SqlSelectUnionStatement union = (SqlSelectUnionStatement)resolver.GetSqlStatement();
			int offset = union.GetOffset();
			return offset;
		}
	}
	/// <summary>
	/// String.Compare with ignoreCase true uses the current culture. A null sorts before any string
	/// and two nulls compare equal, so EqualsIgnoreCase(null, null) is true.
	/// </summary>
	internal class TextUtil { 
		public static int CompareIgnoreCase (String first, String second) { 
			int result = String.Compare (first, second, true);
			return result;
		}
		public static bool EqualsIgnoreCase (String first, String second) { 
			bool result = CompareIgnoreCase (first, second) == 0;
			return result;
		}
		public static bool IsNullOrEmpty (String value) {
			bool result = value == null || value.Length == 0;
			return result;
		}
	}
	/// <summary>
	/// A value wrapper with a running count that starts at zero and rises by one on each Increment
	/// call.
	/// </summary>
	internal class CountingValue : ValueWrapper { 
		public CountingValue (object value) : base (value, -99) {
		}
		public void Increment() { 
			count++;
		}
		public long GetCount() {
			long result = count;
			return result;
		}
		private long count = 0;
	}
	/// <summary>
	/// Adds a decimal running value, starting as a wrapped 0M, that the caller reads and replaces
	/// through GetDecimal and SetDecimal.
	/// </summary>
	internal sealed class DecimalCounter : CountingValue { 
		public DecimalCounter (object value) : base (value) {
			decimalValue = new ValueWrapper (0M);
		}
		public ColumnDescriptor GetDecimal() {
			ColumnDescriptor result = decimalValue;
			return result;
		}
		public void SetDecimal (ColumnDescriptor value) {
			decimalValue = value;
		}
		private ColumnDescriptor decimalValue;
	}
	/// <summary>
	/// SetValue is overridden to buffer values instead of storing them; ReduceAndEmit later reduces
	/// the buffer to a single percentile value.
	/// </summary>
	internal sealed class ValueBuffer : CountingValue { 
		public ValueBuffer () : base (null) {
		}
		public void ReduceAndEmit (int percentile) {
			// The buffer is cleared before the result is stored, and base.SetValue is called
			// because this class's own SetValue would only append to the buffer.
			ColumnDescriptor reduced = new MedianCalculator().ComputePercentile (values, percentile);
			values.Clear();
			base.SetValue (reduced.GetValue());
		}
		/// <summary>
		/// Null here means nothing has been buffered.
		/// </summary>
		public override bool IsNull() {
			bool result = values.CountItems() == 0;
			return result;
		}
		public override void SetValue (object value) {
			values.Add ((ColumnDescriptor)value);
		}
		private RecordList<ColumnDescriptor> values = new RecordList<ColumnDescriptor>();
	}
	internal abstract class WindowFunction : ExpressionColumnBase { 
		/// <summary>
		/// A window function under a deterministic parent is allowed only when the root of that
		/// parent chain is numeric; otherwise the error names HAVING for a boolean root and WHERE
		/// for any other root. The function name is matched against three names, ignoring case, and
		/// any other name throws.
		/// </summary>
		public static IChildNode CreateWindowFunction (SqlFormulaColumn formula, INode parent) { 
			IChildNode result;
			if (parent != null && parent.IsDeterministic()) {
				while (parent.GetParent() != null) {
					parent = parent.GetParent();
				}
				if (!parent.IsNumeric()) {
					throw new Exception ("Window function is not allowed in " + (parent.IsBoolean() ? "HAVING clause" : "WHERE clause"));
				}
			}
			if (TextUtil.EqualsIgnoreCase (formula.GetColumnName(),"TumblingWindow")) {
				result = new TumblingWindowFunction (formula, parent);
			} else if (TextUtil.EqualsIgnoreCase (formula.GetColumnName(),"HoppingWindow")) {
				result =  new HoppingWindowFunction (formula, parent);
			} else if (TextUtil.EqualsIgnoreCase (formula.GetColumnName(),"_ROW_NUMBER_")) {
				result = new RowNumberWindow (formula, parent);
			} else {
				throw new Exception ("Unsupported windowing function " + formula.GetColumnName());
			}
			return result;
		}
		public SqlFormulaColumn GetFormulaColumn() { 
			SqlFormulaColumn result = formulaColumn;
			return result;
		}
		protected WindowFunction (SqlFormulaColumn formula, String name, INode parent) : base (formula, name, parent) {
			formulaColumn = formula;
		}
		/// <summary>
		/// Binds every operand and returns null; RowNumberWindow overrides this to supply metadata.
		/// </summary>
		protected override ColumnInfo CreateColumnInfo (IJoinPlan plan) {
			foreach (IChildNode operand in GetOperands().CreateEnumerator()) { 
				((INode)operand).Bind (plan);
			}
			return null;
		}
		/// <summary>
		/// Both paths gather one value per operand, in order, and leave the combining to the
		/// subclass. The evaluated path resolves plain values and passes a null argument, while the
		/// nullable path resolves aggregate values.
		/// </summary>
		protected override ColumnDescriptor CreateEvaluatedValue (IMapper mapper) {
			RecordList<ColumnDescriptor> values = new RecordList<ColumnDescriptor>();
			foreach (IChildNode operand in GetOperands().CreateEnumerator()) { 
				ColumnDescriptor value = ((INode)operand).ResolveValue (mapper);
				values.Add (value);
			}
			ColumnDescriptor result = ReduceWithArgument (values,null);
			return result;
		}
		protected override ColumnDescriptor CreateNullableValue (IMapper mapper) {
			RecordList<ColumnDescriptor> values = new RecordList<ColumnDescriptor>();
			foreach (IChildNode operand in GetOperands().CreateEnumerator()) { 
				ColumnDescriptor value = ((INode)operand).ResolveAggregate (mapper);
				values.Add (value);
			}
			ColumnDescriptor result = ReduceValues (values);
			return result;
		}
		protected abstract ColumnDescriptor ReduceWithArgument (RecordList<ColumnDescriptor> values, object argument);
		protected abstract ColumnDescriptor ReduceValues (RecordList<ColumnDescriptor> values);
		private SqlFormulaColumn formulaColumn;
	}
	/// <summary>
	/// A window function that installs a RowNumberEvaluator as its operand; both reductions return
	/// the first resolved operand value.
	/// </summary>
	internal sealed class RowNumberWindow : WindowFunction { 
		public RowNumberWindow (SqlFormulaColumn formula, INode parent) : base (formula, "_ROW_NUMBER_", parent) {
			ReplaceOperand (null, new RowNumberEvaluator (this));
		}
		protected override ColumnInfo CreateColumnInfo (IJoinPlan plan) {
			ColumnInfo info = new MetaInfo (-1, "", "", "", "", GetName(), GetAlias3(), 11, 0,11, 0, 0, false, false, false, true, true, false, false, null, null, null);
			return info;
		}
		protected override ColumnDescriptor ReduceWithArgument (RecordList<ColumnDescriptor> values, object argument) { 
			ColumnDescriptor result = values.GetAt (0);
			return result;
		}
		protected override ColumnDescriptor ReduceValues (RecordList<ColumnDescriptor> values) { 
			ColumnDescriptor result = values.GetAt (0);
			return result;
		}
		/// <summary>
		/// Only a top-level instance, one with no parent, accepts a new length; nested instances
		/// keep the default of int.MaxValue.
		/// </summary>
		public override void SetLength (int value) {
			if (GetParent() == null) {
				length = value;
			}
		}
		public override int GetLength () {
			int result = length;
			return result;
		}
		private int length = int.MaxValue;
		/// <summary>
		/// A parameter reference built on a NULL value expression whose resolved value is the
		/// mapper's current row number, wrapped with the same type code used in CreateColumnInfo.
		/// CreateInstance uses the copy constructor, so copies stay row-number evaluators.
		/// </summary>
		public sealed class RowNumberEvaluator : ParameterReference { 
			public RowNumberEvaluator (INode parent) : base (new SqlValueExpression (SqlValueType.NULL, (string)null), parent, (string)null) {
			} 
			private RowNumberEvaluator (RowNumberEvaluator other) : base (other) {
			}
			public override void Bind (IJoinPlan plan) {
				base.Bind (plan);
			}
			public override ColumnDescriptor ResolveValue (IMapper mapper) { 
				ColumnDescriptor result = new ValueWrapper (mapper.GetRowNumber(), 11);
				return result;
			}
			protected override ColumnExpression CreateInstance() {
				ColumnExpression result = new RowNumberEvaluator (this);
				return result;
			}
		}
	}
	/// <summary>
	/// Each instance takes the next number from a static counter shared by all subclasses, starting
	/// at 0, so the first instance holds 0 and the second holds 1. It acts as a one-level range
	/// node: depth 0 or less resolves to itself, and any greater depth resolves to null.
	/// </summary>
	internal abstract class SequencedValue : ValueWrapper, IRangeNode, ColumnDescriptor { 
		public SequencedValue (): base (nextSequence++, 11) {
		}
		public virtual IRangeNode ResolveAtDepth (int depth) {
			IRangeNode result = depth > 0 ? null : this;
			return result;
		}
		public virtual int GetLevelCount() {
			int result = 1;
			return result;
		}
		public bool IsMarked() {
			bool result = marked;
			return result;
		}
		/// <summary>
		/// Marking is one-way; nothing here clears the flag.
		/// </summary>
		public virtual void Mark (){
			marked = true;
		}
		private bool marked = false;
		private static int nextSequence = 0;
	}
}
