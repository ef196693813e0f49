/*
 * Rewrites every general column, wildcards included, so its table qualifier is only the alias of
 * the table given at construction, keeping column name and alias. With no table given, each column
 * is rebuilt around its own existing table.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class TableAliasQualifier : SqlExpressionRewriter
    {
        private EvdeFen.Sql.SqlTable table;

        protected internal TableAliasQualifier(EvdeFen.Sql.SqlTable targetTable)
        {
            this.table = targetTable;
        }

        protected internal override EvdeFen.Sql.SqlColumn Rewrite(EvdeFen.Sql.SqlGeneralColumn column)
        {
            EvdeFen.Sql.SqlColumn rewritten = column;
            // A new SqlTable holding only the target alias is made for each column it qualifies.
            EvdeFen.Sql.SqlTable qualifier = this.table != null ? new EvdeFen.Sql.SqlTable(this.table.GetAlias()) : column.GetTable();
            EvdeFen.Sql.SqlColumn result;
            if (column is EvdeFen.Sql.SqlWildcardColumn)
            {
                // A wildcard is rebuilt with only the new qualifier.
                rewritten = new EvdeFen.Sql.SqlWildcardColumn(qualifier);
                result = rewritten;
            }
            else 
            {
                if (column.HasAlias())
                {
                    rewritten = new EvdeFen.Sql.SqlGeneralColumn(qualifier, column.GetColumnName(), column.GetAlias());
                }
                else 
                {
                    rewritten = new EvdeFen.Sql.SqlGeneralColumn(qualifier, column.GetColumnName());
                }
                result = rewritten;
            }
            return result;
        }

    }

}
