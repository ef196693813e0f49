/*
 * Rewrites a single-table SELECT with a HAVING clause into two nested selects. The inner copy
 * keeps the table, criteria and grouping, and projects every column the HAVING needs. The outer
 * select reads the inner one as a derived table, filters it with the former HAVING condition as
 * its WHERE, and keeps limit, offset and ordering. CreateColumnMap extends the base map with the
 * HAVING columns. BuildStatement performs the split, using ColumnMatches and RewriteCondition to
 * tie HAVING references to inner aliases.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class HavingClauseRewriter : DerivedJoinRewriter
	{
		public HavingClauseRewriter( PushdownAnalyzer analyzer ) : base( analyzer )
		{
		}

		/// <summary>
		/// Substitutes columns in the condition through SelectRewriter, keyed by the original
		/// HAVING column objects; the cast expects a condition back for a condition passed in.
		/// </summary>
		private SqlConditionNode RewriteCondition( SqlConditionNode condition, TypedHashtable<SqlColumn, SqlColumn> replacements )
		{
			SqlConditionNode result = (SqlConditionNode) SelectRewriter.RewriteExpression( condition, replacements );
			return result;
		}

		/// <summary>
		/// Decides whether a select-list column can stand in for a HAVING column. Differing names
		/// fall back to structural expression comparison, and so do equal names on two formula
		/// columns. Otherwise an alias equal to the HAVING column name, ignoring case, is enough.
		/// Example: a column aliased TOTAL and a HAVING column named total, neither a formula,
		/// match without comparing expressions.
		/// </summary>
		private static bool ColumnMatches( SqlColumn selected, SqlColumn havingColumn )
		{
			bool result;
			
			bool compareExpressions = ! StringHelper.EqualsIgnoreCase( selected.GetAlias(), havingColumn.GetColumnName() );
			
			if ( !compareExpressions )
			{
				compareExpressions = selected is SqlFormulaColumn && havingColumn is SqlFormulaColumn;
			}
			
			if ( !compareExpressions )
			{
				result = true;
			}
			else
			{
				result = SelectRewriter.AreExpressionsEqual( selected, havingColumn );
			}
			
			return result;
		}

		protected override QueryStatementBuilder.ColumnMap CreateColumnMap( PushdownAnalyzer analyzer )
		{
			QueryStatementBuilder.ColumnMap columnMap = base.CreateColumnMap( analyzer );
			
			ItemList<object> havingItems = analyzer.GetRankItems( OperationRank.Having );
			
			SqlStatement statement;
			
			SqlConditionNode having;
			
			SqlCollection<SqlColumn> havingColumns;
			
			// Each of the three guards below returns the base map unchanged, possibly null: when
			// there are no HAVING rank items, when the statement is not a SELECT, or when it has
			// no HAVING clause.
			bool proceed = havingItems != null && havingItems.CountItems() != 0;
			
			if ( !proceed )
			{
				return columnMap;
			}
			
			statement = analyzer.GetStatement();
			
			proceed = statement is SqlSelectStatement;
			
			if ( !proceed )
			{
				return columnMap;
			}
			
			having = ( (SqlSelectStatement) statement ).GetHavingClause();
			
			proceed = having != null;
			
			if ( !proceed )
			{
				return columnMap;
			}
			
			// The base may return null, so a map is created only once there is something to add.
			if ( columnMap == null )
				columnMap = new QueryStatementBuilder.ColumnMap();
			
			havingColumns = new SqlCollection<SqlColumn>();
			
			// Gathers, through CollectColumns with the HAVING rank items, the columns HAVING
			// refers to; the map records them keyed by the HAVING node itself.
			CollectColumns( having, havingItems, havingColumns, true );
			
			columnMap.Add( having, havingColumns );
			
			return columnMap;
		}

		protected override SqlQueryStatement BuildStatement( PushdownAnalyzer analyzer )
		{
			SqlStatement statement = analyzer.GetStatement();
			
			SqlCollection<SqlTable> tables;
			
			SqlSelectStatement innerSelect, outerSelect;
			
			SqlCollection<SqlColumn> innerColumns, outerColumns;
			
			SqlColumn column;
			
			SqlConditionNode having;
			
			ItemList<object> havingItems;
			
			SqlCollection<SqlColumn> havingColumns;
			
			int[] duplicateOf;
			
			int i, j;
			
			SqlCollection<SqlColumn> addedColumns;
			
			string[] aliases;
			
			SqlColumn havingColumn, match;
			
			string alias;
			
			TypedHashtable<SqlColumn, SqlColumn> replacements;
			
			SqlConditionNode criteria;
			
			string tableAlias, tableName;
			
			// Only a SELECT over at most one table is rewritten; anything else returns null.
			bool proceed = statement is SqlSelectStatement;
			
			if ( !proceed )
			{
				return null;
			}
			
			tables = ( (SqlSelectStatement) statement ).GetTables();
			
			proceed = tables != null && tables.Size() <= 1;
			
			if ( !proceed )
			{
				return null;
			}
			
			// The outer select is cloned from the inner clone, so both start identical, including
			// the HAVING clause that is later read from the outer copy.
			innerSelect = (SqlSelectStatement) statement.Clone();
			outerSelect = (SqlSelectStatement) innerSelect.Clone();
			
			// erase criteria from the outer select
			outerSelect.SetCriteria( null );
			
			outerSelect.SetTable( null );
			
			// erase group by from the outer select
			outerSelect.SetGroupByClause( new SqlCollection<SqlExpression>(), innerSelect.GetEachGroupBy() );
			
			// erase each table from the outer select
			outerSelect.SetTables( new SqlCollection<SqlTable>() );
			
			// erase limit, offset, orderby and having from the inner select
			innerSelect.SetLimitExpr( null );
			
			innerSelect.SetOffsetExpr( null );
			
			innerSelect.SetOrderBy( new SqlCollection<SqlOrderSpec>() );
			
			innerSelect.SetHavingClause( null );
			// The outer select projects each inner column by its alias only, keeping the same
			// result names while reading from the derived table. This list is built before
			// HAVING-only columns are appended, so those extra columns stay out of the outer
			// projection.
			innerColumns = innerSelect.GetColumns();
			outerColumns = new SqlCollection<SqlColumn>();
			
			foreach ( SqlColumn innerColumn in innerColumns )
			{
				column = innerColumn;
				outerColumns.Add( (SqlColumn) new SqlGeneralColumn( column.GetAlias(), column.GetAlias() ) );
			}
			
			outerSelect.SetColumns( outerColumns );
			
			// HAVING is read from the outer clone because it was just cleared from the inner one.
			having = outerSelect.GetHavingClause();
			
			havingItems = analyzer.GetRankItems( OperationRank.Having );
			
			havingColumns = new SqlCollection<SqlColumn>();
			
			CollectColumns( having, havingItems, havingColumns, true );
			
			// duplicateOf[j] holds the one-based index of an earlier equal HAVING column, or 0
			// when there is none. Example: three structurally equal columns end with {0, 1, 2},
			// each pointing to an earlier entry whose alias is filled in first.
			duplicateOf = new int[havingColumns.Size()];
			
			for ( i = 0; i < havingColumns.Size(); i++ )
				for ( j = i + 1; j < havingColumns.Size(); j++ )
				{
					if ( SelectRewriter.AreExpressionsEqual( havingColumns.Get( i ), havingColumns.Get( j ) ) )
						duplicateOf[j] = i + 1;
				}
			
			addedColumns = new SqlCollection<SqlColumn>();
			aliases = new string[havingColumns.Size()];
			
			// Each distinct HAVING column either reuses the alias of the first matching inner
			// column or is cloned under a fresh unique alias to join the inner select. Duplicates
			// copy the alias already chosen for their earlier twin.
			for ( i = 0; i < havingColumns.Size(); i++ )
			{
				havingColumn = havingColumns.Get( i );
				
				if ( duplicateOf[i] > 0 )
				{
					aliases[i] = aliases[duplicateOf[i] - 1];
					continue;
				}
				
				match = null;
				
				foreach ( SqlColumn candidate in innerColumns )
				{
					if ( ColumnMatches( candidate, havingColumn ) )
					{
						match = candidate;
						break;
					}
				}
				
				if ( match == null )
				{
					alias = QueryStatementBuilder.MakeUniqueName( havingColumn.GetAlias() );
					
					havingColumn = SelectRewriter.CloneColumnWithAlias( havingColumn, alias );
					
					// add column to the inner select columns
					addedColumns.Add( havingColumn );
				}
				else
				{
					alias = match.GetAlias();
				}
				
				aliases[i] = alias;
			}
			
			// Added columns are appended only after the matching loop, so they are never
			// candidates for later HAVING columns.
			innerColumns.AddAll( addedColumns );
			
			innerSelect.SetColumns( innerColumns );
			
			// Every HAVING column, duplicates included, maps to a table-less column reference by
			// its alias, so the rewritten condition reads the derived table's output.
			replacements = new TypedHashtable<SqlColumn, SqlColumn>();
			
			for ( i = 0; i < havingColumns.Size(); i++ )
			{
				havingColumn = havingColumns.Get( i );
				
				replacements.SetItem( havingColumn, (SqlColumn) new SqlGeneralColumn( (SqlTable) null, aliases[i], aliases[i], (SqlExpression) null, false ) );
			}
			
			// The former HAVING condition becomes the outer WHERE, applied to the rows of the
			// inner select, which still groups.
			criteria = RewriteCondition( having, replacements );
			
			outerSelect.SetCriteria( criteria );
			outerSelect.SetHavingClause( null );
			
			// The inner select is wrapped as the outer table under the original table's name and
			// alias.
			tableAlias = tables.Get( 0 ).GetAlias();
			tableName = tables.Get( 0 ).GetName();
			
			outerSelect.SetTable( new SqlTable( (SqlQueryStatement) innerSelect, tableName, tableAlias ) );
			
			return outerSelect;
		}
	}
}
