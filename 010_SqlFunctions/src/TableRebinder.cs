using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// A rebinder that attaches every column with no table to whichever table was set last by Bind.
    /// One shared instance is rebound before each use, so it cannot hold two targets at once.
    /// </summary>
    internal sealed class TableRebinder : ColumnRebinderBase
    {
        /// <summary>
        /// Old table.
        /// </summary>
        private SqlTable table;

        /// <summary>
        /// Set the old table 
        /// </summary>
        /// <param name="pTable">The specified table</param>
        public ColumnRebinderBase Bind(SqlTable pTable)
        {
            // Bind returns the same instance, so the caller must use the result before calling
            // Bind again.
            this.table = pTable;
            return this;
        }

        /// <summary>
        /// Checks whether the expression is a column without a table.
        /// </summary>
        /// <param name="pExpr">The data source column</param>
        /// <param name="pParent">The parent expression node</param>
        /// <returns>True if matched or False</returns>
        public bool IsUnqualifiedColumn(SqlExpression pExpr, SqlExpression pParent)
        {
            return pExpr is SqlGeneralColumn && ((SqlGeneralColumn)pExpr).GetTable() == null;
        }

        /// <summary>
        /// Replace the column's table
        /// </summary>
        /// <param name="pExpr">The data source column</param>
        /// <param name="pParent">The parent expression node</param>
        /// <returns>The copy of the original column</returns>
        public SqlExpression RebindColumn(SqlExpression pExpr, SqlExpression pParent)
        {
            SqlGeneralColumn l_localGeneralCol = (SqlGeneralColumn)pExpr;
            // The column's alias is copied onto the rebuilt column, so the output names of the
            // select list do not change.
            if (l_localGeneralCol.HasAlias())
            {
                return new ColumnBuilder().e(l_localGeneralCol).C(this.table).h(l_localGeneralCol.GetAlias()).d();
            }
            return new ColumnBuilder().e(l_localGeneralCol).C(this.table).d();
        }
    }
}
