using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Rebinds qualified columns to the matching derived table by alias. Columns in HAVING, GROUP
    /// BY and ORDER BY that name a select-list alias are left alone.
    /// </summary>
    internal sealed class ClauseRebinder : ColumnRebinderBase
    {
        private readonly SqlCollection<SqlTable> tables;
        private readonly SqlCollection<SqlColumn> columns;

        /// <summary>
        /// The indicator of clause type being parsed recently, default value is <code>NONE</code>.
        /// </summary>
        private CLAUSE_TYPE clauseType = CLAUSE_TYPE.NONE;

        /// <summary>
        /// Create an instance of the clause rebinder.
        /// </summary>
        /// <param name="pTables">The candidate tables</param>
        /// <param name="pColumns">The candidate selected columns</param>
        public ClauseRebinder(SqlCollection<SqlTable> pTables, SqlCollection<SqlColumn> pColumns)
        {
            this.tables = pTables;
            this.columns = pColumns;
        }

        /// <summary>
        /// Updates the clause type being parsed recently.
        /// </summary>
        /// <param name="pType">The specified clause type</param>
        public ClauseRebinder WithClause(CLAUSE_TYPE pType)
        {
            this.clauseType = pType;
            return this;
        }

        /// <summary>
        /// Checks whether the column refers to a table of the statement.
        /// </summary>
        /// <param name="pExpr">The data source column</param>
        /// <param name="pParent">The parent expression node</param>
        /// <returns>True if matched or False </returns>
        public bool IsLocalColumn(SqlExpression pExpr, SqlExpression pParent)
        {
            bool l_matchTable = pExpr is SqlGeneralColumn && ((SqlGeneralColumn)pExpr).GetTable() != null;
            if (!l_matchTable)
            {
                return false;
            }
            SqlTable l_table = ((SqlGeneralColumn)pExpr).GetTable();
            // A column qualified by schema or catalog refers to a base table, never to a
            // derived-table alias, so it is skipped.
            if (null != l_table.GetSchema() || null != l_table.GetCatalog())
            {
                return false;
            }

            // For group by, order by, having clauses, the column reference can be the select list column's alias.
            // For order by column-name reference part, need check it if it is a select list column alias or not.
            if (clauseType == CLAUSE_TYPE.ORDERBY || clauseType == CLAUSE_TYPE.GROUPBY || clauseType == CLAUSE_TYPE.HAVING)
            {
                bool l_isAlias = false;
                SqlGeneralColumn l_gc = (SqlGeneralColumn)pExpr;
                // From the select list to find matched alias reference.
                foreach (SqlColumn l_col in this.columns)
                {
                    if (l_col.HasAlias() && StringUtil.sx(l_col.GetAlias(), l_gc.GetColumnName()))
                    {
                        l_isAlias = true;
                        break;
                    }
                }
                if (l_isAlias)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Replace the column's table
        /// </summary>
        /// <param name="pExpr">The data source column</param>
        /// <param name="pParent">The parent expression node</param>
        /// <returns>The copy of the original column</returns>
        public SqlExpression RebindColumn(SqlExpression pExpr, SqlExpression pParent)
        {
            SqlGeneralColumn l_gc = (SqlGeneralColumn)pExpr;
            SqlTable l_newTable = null;
            foreach (SqlTable l_copy in this.tables)
            {
                if (StringUtil.sx(l_gc.GetTable().GetAlias(), l_copy.GetAlias()))
                {
                    l_newTable = l_copy;
                    break;
                }
            }
            // When no derived table has the alias, the same instance is returned. Callers treat
            // this reference equality as "unchanged".
            if (null == l_newTable)
            {
                return l_gc;
            }
            else
            {
                if (l_gc.HasAlias())
                {
                    return new ColumnBuilder().e(l_gc).C(l_newTable).h(l_gc.GetAlias()).d();
                }
                return new ColumnBuilder().e(l_gc).C(l_newTable).d();
            }
        }
    }
}
