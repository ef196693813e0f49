/*
 * Handles DELETE statements by overriding hooks of SqlStatementBase. A prepare-time capability
 * check is applied only to real DELETE statements. Row-count resolution can be skipped for an
 * unfiltered delete-all. Two SQL forms are generated: a DELETE that reads its rows from a "#Temp"
 * companion table, and a plain DELETE FROM the resolved table. UsesBulkMode chooses when the bulk
 * path is taken.
 */
using EvdeFen.Sql;

namespace MongoDbProvider
{
    internal sealed class DeleteCommand2 : SqlStatementBase
    {
        protected internal override void OnBeginPrepare()
        {
            base.OnBeginPrepare();

            // A failed capability check throws only when the parser actually holds a DELETE
            // statement. Other statements pass through.
            if (this.AllowReuse && !this.Context.Lm(ProviderCapabilities.r)) {
                if (Parser.GetDelete() != null) {
                    throw MessageFormatter.n("DeleteStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "DELETE" });
                }
            }
        }

        protected internal override int ResolveRowCount(IDataMetadata metadata, SqlStatement statement)
        {
            // The base count runs unless the statement has no criteria and
            // DbOptions.SupportDeleteAll is enabled; that option defaults to false. In that single
            // case, 0 is returned without asking the base.
            if (this.Parser.GetStatement().GetCriteria() != null || !this.Context.yf(DbOptions.SupportDeleteAll, false)) {
                return base.ResolveRowCount(metadata, statement);
            }
            return 0;
        }

        protected internal override bool HasSelect()
        {
            // This is true only for a DELETE that carries a nested SELECT. GetSourceTable below
            // returns that SELECT's table under the same null checks, and null otherwise.
            return this.Parser != null && this.Parser.GetDelete() != null && this.Parser.GetDelete().GetSelect() != null;
        }

        protected internal override SqlTable GetSourceTable()
        {
            return this.Parser == null || this.Parser.GetDelete() == null || this.Parser.GetDelete().GetSelect() == null ? null : this.Parser.GetDelete().GetSelect().GetTable();
        }

        protected internal override string BuildTempSql(SqlCollection<SqlColumn> columns, ColumnInfo[] columnInfos)
        {
            // Only the names from columnInfos are used to build the selected columns.
            SqlCollection<SqlColumn> SqlCollection = new SqlCollection<SqlColumn>();
            foreach (ColumnInfo ColumnInfo in columnInfos) {
                SqlCollection.Add(new SqlGeneralColumn(ColumnInfo.GetColumnName()));
            }

            var selectStatement = new SqlSelectStatement((Dialect)null);
            // The temp table shares the catalog and schema of the resolved table and adds "#Temp"
            // to its name. For example, Orders becomes Orders#Temp.
            selectStatement.SetTable(new SqlTable(ResolvedTable.GetCatalog(), ResolvedTable.GetSchema(), ResolvedTable.GetName() + "#Temp"));
            selectStatement.SetColumns(SqlCollection);

            var deleteStatement = new SqlDeleteStatement((Dialect)null);
            deleteStatement.SetTable(ResolvedTable);
            deleteStatement.SetSelect(selectStatement);

            var builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(deleteStatement);
            string sql = builder.Build();

            return sql;
        }

        protected internal override string BuildTableSql(SqlCollection<SqlColumn> columns)
        {
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            string tableName = builder.BuildTable(ResolvedTable);

            TextBuffer text = new TextBuffer();
            // The statement has no WHERE clause, so it removes every row of the resolved table.
            text.lz("DELETE FROM ").lz(tableName);
            return text.ToString();
        }

        protected internal override bool UsesBulkMode()
        {
            // Bulk mode is used when BatchOperationMode equals "General", or when StringUtil.ef
            // matches "BULK_DELETE" against the context's Ld value for the statement.
            // UpsertCommand uses the opposite rule for "General".
            return StringUtil.eq("General", this.Context.LT(DbOptions.BatchOperationMode)) || StringUtil.ef(this.Context.Ld(this.Parser.GetStatement()), "BULK_DELETE");
        }
    }
}
