/*
 * Static helpers that inspect a parsed query. They detect aggregate columns, resolve a column
 * against a nested query's select list, flatten the FROM tree into a list of tables, and decide
 * whether a query is a scalar aggregate. They also check whether a chain of joins is linked by
 * plain column-to-column conditions between neighbouring tables. The methods keep no state and
 * recurse over join chains, nested joins and condition trees. TablePartMatcher is the filter
 * FindMatchingColumn passes to SqlUtilities.GetTables.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class SqlJoinSimplifier
	{
		/// <summary>
		/// Returns true as soon as any column is aggregate; an empty collection gives false.
		/// </summary>
		public static bool HasAggregateColumn(SqlCollection<SqlColumn> columns)
		{
			bool found = false;

			foreach (SqlColumn column in columns) {
				if (IsAggregateExpression(column)) {
					found = true;
					break;
				}
			}

			bool result = found;
			return result;
		}

		public static bool IsAggregateExpression(SqlExpression expression)
		{
			bool isAggregate = false;

			if (expression is SqlFormulaColumn) {
				SqlFormulaColumn formula = (SqlFormulaColumn)expression;
				SqlCollection<SqlExpression> parameters = formula.GetParameters();
				bool isKnownAggregation = SqlUtilities.IsKnownAggragation(formula.GetColumnName());

				// A function with an unknown name is aggregate only through one of its arguments.
				// So UPPER(SUM(x)) is aggregate by recursion, while UPPER(x) is not.
				if (!isKnownAggregation) {

					foreach (SqlExpression parameter in parameters) {
						if (IsAggregateExpression(parameter)) {
							isAggregate = true;
							break;
						}
					}
				} else {

					// A known aggregation counts as aggregate unless its only argument is a
					// literal value: MAX(x) counts, MAX(5) does not.
					bool hasSingleValueParameter = false;

					if (1 == parameters.Size()) {

						if (parameters.Get(0) is SqlValueExpression) {
							hasSingleValueParameter = true;
						}
					}

					if (!hasSingleValueParameter) {
						isAggregate = true;
					}
				}
			}

			bool result = isAggregate;
			return result;
		}

		/// <summary>
		/// Resolves column against the select list of the nested query behind table, so
		/// table.GetQuery() must not be null. A wildcard column takes the first select column. A
		/// select-list wildcard sends the search into nested query tables below the query's table.
		/// Otherwise the column name must equal a select column's alias under EqualsInvariant.
		/// </summary>
		protected internal static SqlColumn FindMatchingColumn(SqlColumn column, SqlTable table)
		{
			SqlColumn match = null;

			SqlQueryStatement query = table.GetQuery();
			SqlCollection<SqlColumn> queryColumns = query.GetColumns();
			SqlCollection<SqlColumn> candidates = new SqlCollection<SqlColumn>();

			foreach (SqlColumn queryColumn in queryColumns) {
				if (column is SqlWildcardColumn) {
					match = queryColumn;
					break;
				} else if (queryColumn is SqlWildcardColumn) {

					SqlStatement statement = new SqlSelectStatement(null);

					statement.SetTable(query.GetTable());
					statement.SetColumns(new SqlCollection<SqlColumn>());

					SqlCollection<SqlTable> nestedTables = new SqlCollection<SqlTable>();

					// Any exception here leaves the list empty, so that wildcard adds no
					// candidates.
					try {
						nestedTables = SqlUtilities.GetTables(statement, new TablePartMatcher());
					} catch (Exception) {
					}

					foreach (SqlTable nestedTable in nestedTables) {
						match = FindMatchingColumn(column, nestedTable);

						if (null != match) {
							candidates.Add(match);
						}
					}
				} else if (Utilities.EqualsInvariant(column.GetColumnName(), queryColumn.GetAlias())) {
					match = queryColumn;
					break;
				}
			}

			// Candidates override whatever the loop left in match, and the last candidate wins. A
			// wildcard candidate is skipped when there is more than one, so [wildcard, colA]
			// yields colA, while a lone wildcard is kept.
			foreach (SqlColumn candidate in candidates) {
				if (!(candidate is SqlWildcardColumn && candidates.Size() > 1)) {
					match = candidate;
				}
			}

			SqlColumn result = match;
			return result;
		}

		/// <summary>
		/// Appends table and everything reachable from it, depth-first. Nested queries are added
		/// whole without descending. Nested join groups are added only if aliased, then descended.
		/// Plain tables are added as fresh copies holding just name and alias. The join chain and
		/// each cross-apply pseudo table follow.
		/// </summary>
		protected internal static void CollectTables(SqlCollection<SqlTable> tables, SqlTable table)
		{
			if (null != table) {

				if (table.IsNestedQueryTable()) {
					tables.Add(table);
				} else if (table.IsNestedJoinTable()) {

					if (table.HasAlias()) {
						tables.Add(table);
					}

					CollectTables(tables, table.GetNestedJoin());
				} else if (table.HasAlias()) {
					tables.Add(new SqlTable(table.GetName(), table.GetAlias()));
				} else {
					tables.Add(new SqlTable(table.GetName()));
				}

				if (table.HasJoin()) {
					CollectTables(tables, table.GetJoin().GetTable());
				}

				for (SqlCrossApply crossApply = table.GetCrossApply(); null != crossApply; crossApply = crossApply.GetCrossApply()) {
					tables.Add(crossApply.GetPseudoTable());
				}
			}
		}

		/// <summary>
		/// A select with several comma-separated FROM tables flattens each one in order; otherwise
		/// only the query's single table is walked.
		/// </summary>
		protected internal static SqlCollection<SqlTable> GetFlattenedTables(SqlQueryStatement query)
		{
			SqlCollection<SqlTable> tables = new SqlCollection<SqlTable>();

			if (HasMultipleTables(query)) {
				foreach (SqlTable table in ((SqlSelectStatement)query).GetTables()) {
					CollectTables(tables, table);
				}
			} else {
				CollectTables(tables, query.GetTable());
			}

			SqlCollection<SqlTable> result = tables;
			return result;
		}

		protected internal static bool HasMultipleTables(SqlQueryStatement query)
		{
			bool hasMultiple = false;

			if (query is SqlSelectStatement) {
				SqlSelectStatement select = (SqlSelectStatement)query;

				if (select.GetTables().Size() > 1) {
					hasMultiple = true;
				}
			}

			bool result = hasMultiple;
			return result;
		}

		protected internal static bool IsScalarAggregateQuery(SqlQueryStatement query)
		{
			bool result = false;

			if (query.GetGroupBy().Size() > 0) {
				result = false;
			} else {
				bool hasScalar = false;
				bool hasNonScalar = false;
				SqlCollection<SqlColumn> columns = query.GetColumns();

				foreach (SqlColumn column in columns) {
					if (column is SqlFormulaColumn) {
						SqlFormulaColumn formula = (SqlFormulaColumn)column;
						string functionName = formula.GetColumnName();

						// Any SUM, COUNT or COUNT_BIG column makes the whole query non-scalar at
						// once.
						if (Utilities.EqualsIgnoreCase("SUM", Utilities.ToUpperInvariant(functionName)) || Utilities.EqualsIgnoreCase("COUNT", Utilities.ToUpperInvariant(functionName)) || Utilities.EqualsIgnoreCase("COUNT_BIG", Utilities.ToUpperInvariant(functionName))) {
							return false;
						} else if (SqlUtilities.IsKnownAggragation(functionName)) {
							SqlCollection<SqlExpression> parameters = formula.GetParameters();

							// Other known aggregations count as scalar when their first argument
							// is a literal, as in MAX(1), and as non-scalar otherwise. Formulas
							// with unknown names set neither flag.
							if (parameters.Get(0) is SqlValueExpression) {
								hasScalar = true;
							} else {
								hasNonScalar = true;
							}
						}
					} else if (column is SqlConstantColumn) {

						// Constants count as scalar only in a query without a real table;
						// otherwise they set neither flag, so SELECT 1 FROM t gives false.
						if (null == query.GetTable() || Utilities.EqualsIgnoreCase("NO_TABLE_QUERY_TABLE", query.GetTableName())) {
							hasScalar = true;
						}
					} else {
						hasNonScalar = true;
					}
				}

				// The query needs at least one scalar item and no non-scalar one. SELECT MAX(1)
				// gives true, while SELECT MAX(1), col gives false because of the plain column.
				result = (hasNonScalar ? false : hasScalar);
			}

			return result;
		}

		/// <summary>
		/// Returns true when table, or any table further along its join chain, is a nested join
		/// group.
		/// </summary>
		protected internal static bool IsNestedJoinChain(SqlTable table)
		{
			bool isNested = false;

			if (table.IsNestedJoinTable()) {
				isNested = true;
			} else {

				if (table.HasJoin()) {
					SqlJoin join = table.GetJoin();
					isNested = IsNestedJoinChain(join.GetTable());
				}
			}

			bool result = isNested;
			return result;
		}

		/// <summary>
		/// Checks every join in the chain, including joins inside nested groups. Each join must
		/// have either no condition or a single column comparison naming the two tables it joins.
		/// For A JOIN B ON A.id = B.id JOIN C ON B.x = C.x, it checks (A, B) and then (B, C).
		/// </summary>
		protected internal static bool IsRemovableJoin(SqlTable table)
		{
			bool removable = false;

			if (table.IsNestedJoinTable()) {
				removable = IsRemovableJoin(table.GetNestedJoin());
			} else {
				removable = true;
			}

			if (removable) {

				if (table.HasJoin()) {
					SqlJoin join = table.GetJoin();
					SqlTable leftTable = table;

					// A nested left side is matched through its last joined table, and a nested
					// right side is unwrapped to its innermost table.
					if (table.IsNestedJoinTable()) {
						leftTable = GetLastJoinedTable(table.GetNestedJoin());
					}

					SqlTable rightTable = GetInnermostNestedTable(join.GetTable());
					bool connects = ReferencesTablePair(join.GetCondition(), leftTable, rightTable) || null == join.GetCondition();

					if (connects) {
						removable = true;
					} else {
						removable = false;
					}

					if (removable) {
						removable = IsRemovableJoin(join.GetTable());
					}
				} else {
					removable = true;
				}
			}

			bool result = removable;
			return result;
		}

		protected internal static bool ReferencesTablePair(SqlConditionNode condition, SqlTable leftTable, SqlTable rightTable)
		{
			bool references = false;

			// Only a single criteria can qualify; AND and OR conditions give false. Tables then
			// match by valid name or by alias, with the columns in either order.
			if (condition is SqlCriteria) {

				if (HasOnlyColumnComparisons(condition)) {
					SqlGeneralColumn leftColumn = (SqlGeneralColumn)((SqlCriteria)condition).GetLeft();
					SqlGeneralColumn rightColumn = (SqlGeneralColumn)((SqlCriteria)condition).GetRight();
					bool namesInOrder = Utilities.EqualsIgnoreCase(leftTable.GetValidName(), leftColumn.GetTableName()) && Utilities.EqualsIgnoreCase(rightTable.GetValidName(), rightColumn.GetTableName());
					bool namesReversed = Utilities.EqualsIgnoreCase(leftTable.GetValidName(), rightColumn.GetTableName()) && Utilities.EqualsIgnoreCase(rightTable.GetValidName(), leftColumn.GetTableName());
					bool aliasesInOrder = Utilities.EqualsIgnoreCase(leftTable.GetAlias(), leftColumn.GetTable().GetAlias()) && Utilities.EqualsIgnoreCase(rightTable.GetAlias(), rightColumn.GetTable().GetAlias());
					bool aliasesReversed = Utilities.EqualsIgnoreCase(leftTable.GetAlias(), rightColumn.GetTable().GetAlias()) && Utilities.EqualsIgnoreCase(rightTable.GetAlias(), leftColumn.GetTable().GetAlias());

					if (namesInOrder || namesReversed || aliasesInOrder || aliasesReversed) {
						references = true;
					}
				}
			}

			bool result = references;
			return result;
		}

		/// <summary>
		/// Walks the join chain; a null join counts as simple.
		/// </summary>
		protected internal static bool AllJoinsSimpleConditions(SqlJoin join)
		{
			bool simple = true;

			if (null != join) {
				simple = HasOnlyColumnComparisons(join.GetCondition());

				if (simple) {
					simple = AllJoinsSimpleConditions(join.GetTable().GetJoin());
				}
			}

			bool result = simple;
			return result;
		}

		/// <summary>
		/// A null node, or a node type other than criteria and condition, counts as column-only. OR
		/// passes without inspecting its sides, AND needs both sides to pass, and a criteria passes
		/// only when both sides are general columns.
		/// </summary>
		protected internal static bool HasOnlyColumnComparisons(SqlConditionNode condition)
		{
			bool onlyColumns = true;

			if (condition is SqlCriteria) {
				SqlCriteria criteria = (SqlCriteria)condition;
				SqlExpression left = criteria.GetLeft();
				SqlExpression right = criteria.GetRight();

				if (!(left is SqlGeneralColumn && right is SqlGeneralColumn)) {
					onlyColumns = false;
				}
			} else if (condition is SqlCondition) {
				SqlCondition logical = (SqlCondition)condition;

				if (SqlLogicalOperator.Or == logical.GetLogicOp()) {
					onlyColumns = true;
				} else {
					onlyColumns = HasOnlyColumnComparisons((SqlConditionNode)logical.GetLeft());

					if (onlyColumns) {
						onlyColumns = HasOnlyColumnComparisons((SqlConditionNode)logical.GetRight());
					}
				}
			}

			bool result = onlyColumns;
			return result;
		}

		/// <summary>
		/// Checks each adjacent pair in turn, (0,1) then (1,2) and so on, and stops at the first
		/// pair the condition does not connect. Fewer than two tables gives true.
		/// </summary>
		protected internal static bool ConditionJoinsAnyPair(SqlConditionNode condition, SqlCollection<SqlTable> tables)
		{
			int index = 0;
			bool connected = true;

			while (index + 1 < tables.Size()) {
				SqlTable leftTable = tables.Get(index);
				SqlTable rightTable = tables.Get(++index);

				connected = ConditionConnectsTables(condition, leftTable, rightTable);

				if (!connected) {
					break;
				}
			}

			bool result = connected;
			return result;
		}

		protected internal static bool ConditionConnectsTables(SqlConditionNode condition, SqlTable leftTable, SqlTable rightTable)
		{
			bool connects = false;

			// Under AND, either side connecting is enough, and a side is tried only if it holds
			// only column comparisons. OR never connects.
			if (condition is SqlCondition) {
				SqlCondition logical = (SqlCondition)condition;

				if (logical.GetLogicOp() == SqlLogicalOperator.And) {
					SqlExpression left = logical.GetLeft();
					SqlExpression right = logical.GetRight();

					if (left is SqlConditionNode && HasOnlyColumnComparisons((SqlConditionNode)left)) {
						connects = ConditionConnectsTables((SqlConditionNode)left, leftTable, rightTable);
					}

					if (!connects && right is SqlConditionNode && HasOnlyColumnComparisons((SqlConditionNode)right)) {
						connects = ConditionConnectsTables((SqlConditionNode)right, leftTable, rightTable);
					}
				}
			} else if (condition is SqlCriteria && HasOnlyColumnComparisons(condition)) {

				// Two simple tables need the criteria's columns to name their aliases. When either
				// side is a nested query, the pair is connected without inspecting the columns,
				// and other combinations do not connect.
				if (SqlUtilities.IsSimpleTable(leftTable) && SqlUtilities.IsSimpleTable(rightTable)) {
					connects = MatchesTableAliasPair((SqlCriteria)condition, leftTable.GetAlias(), rightTable.GetAlias());
				} else if (SqlUtilities.IsSimpleTable(leftTable)) {
					if (rightTable.IsNestedQueryTable()) {
						connects = true;
					}
				} else if (SqlUtilities.IsSimpleTable(rightTable)) {
					if (leftTable.IsNestedQueryTable()) {
						connects = true;
					}
				} else if (leftTable.IsNestedQueryTable() && rightTable.IsNestedQueryTable()) {
					connects = true;
				}
			}

			bool result = connects;
			return result;
		}

		protected internal static bool MatchesTableAliasPair(SqlCriteria criteria, string leftAlias, string rightAlias)
		{
			bool matches = false;

			SqlColumn leftColumn = (SqlColumn)criteria.GetLeft();
			SqlColumn rightColumn = (SqlColumn)criteria.GetRight();

			// Aliases are compared in either order, so t1.a = t2.b and t2.b = t1.a both match
			// aliases t1 and t2.
			if (Utilities.EqualsInvariant(leftAlias, leftColumn.GetTableName()) && Utilities.EqualsInvariant(rightAlias, rightColumn.GetTableName())) {
				matches = true;
			} else if (Utilities.EqualsInvariant(leftAlias, rightColumn.GetTableName()) && Utilities.EqualsInvariant(rightAlias, leftColumn.GetTableName())) {
				matches = true;
			}

			bool result = matches;
			return result;
		}

		private static SqlTable GetLastJoinedTable(SqlTable table)
		{
			SqlTable last = table;

			if (table.HasJoin()) {
				SqlJoin join = table.GetJoin();
				SqlTable joinedTable = join.GetTable();
				last = GetLastJoinedTable(joinedTable);
			}

			SqlTable result = last;
			return result;
		}

		private static SqlTable GetInnermostNestedTable(SqlTable table)
		{
			SqlTable innermost = table;

			if (table.IsNestedJoinTable()) {
				SqlTable nested = table.GetNestedJoin();
				innermost = GetInnermostNestedTable(nested);
			}

			SqlTable result = innermost;
			return result;
		}

	}

	internal sealed class TablePartMatcher : ITableMatch
	{
		public SqlTable Create(SqlTable table, TablePartType partType)
		{
			SqlTable created = new SqlTable(table.GetQuery(), table.GetAlias());

			return created;
		}

		public bool Accept(SqlTable table, TablePartType partType)
		{
			// Accepts nested query parts and join parts that are nested query tables; Unwind
			// returns false for every part.
			bool accepted = (TablePartType.NestedQuery == partType || (TablePartType.JoinPart == partType && table.IsNestedQueryTable()));

			return accepted;
		}

		public bool Unwind(SqlTable table, TablePartType partType)
		{
			bool unwind = false;

			return unwind;
		}
	}
}
