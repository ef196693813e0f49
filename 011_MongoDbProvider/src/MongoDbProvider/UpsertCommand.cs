/*
 * Handles UPSERT statements by overriding hooks of SqlStatementBase. A capability check runs at
 * prepare time. The row count is always 0, and the header, temp and table SQL builders return
 * null. Bulk mode needs the "BULK_UPSERT" hint and a batch mode other than "General".
 */
using EvdeFen.Sql;

namespace MongoDbProvider
{
    internal sealed class UpsertCommand : SqlStatementBase
    {
        protected internal override void InitializeStatement()
        {
            base.FormatDates();

            // The table is resolved again only after ApplyRewrites reports a change.
            if (this.ApplyRewrites()) {
                ResolvedTable = ResolveTable();
            }
        }

        protected internal override void OnBeginPrepare()
        {
            base.OnBeginPrepare();

            // A failed capability check throws only when the parser holds an UPSERT statement.
            if (this.AllowReuse && !this.Context.Lm(ProviderCapabilities.A)) {
                if (Parser.GetUpsert() != null) {
                    throw MessageFormatter.n("UpsertStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "UPSERT" });
                }
            }
        }

        protected internal override bool UsesBulkMode()
        {
            // This is the reverse of DeleteCommand2. Here "General" batch mode turns bulk off even
            // when StringUtil.ef matches the hint.
            return StringUtil.ef(this.Context.Ld(this.Parser.GetStatement()), "BULK_UPSERT") && !StringUtil.eq("General", this.Context.LT(DbOptions.BatchOperationMode));
        }

        protected internal override int ResolveRowCount(IDataMetadata metadata, SqlStatement statement)
        {
            return 0;
        }

        protected internal override bool HasSelect()
        {
            // This is true only for an UPSERT with a nested SELECT. GetSourceTable returns that
            // SELECT's table under the same checks, and null otherwise.
            return this.Parser != null && this.Parser.GetUpsert() != null && this.Parser.GetUpsert().GetSelect() != null;
        }

        protected internal override SqlTable GetSourceTable()
        {
            return this.Parser == null || this.Parser.GetUpsert() == null || this.Parser.GetUpsert().GetSelect() == null ? null : this.Parser.GetUpsert().GetSelect().GetTable();
        }

        protected internal override string BuildHeaderSql(SqlCollection<SqlColumn> columns)
        {
            return null;
        }

        protected internal override string BuildTempSql(SqlCollection<SqlColumn> columns, ColumnInfo[] columnInfos)
        {
            return null;
        }

        protected internal override string BuildTableSql(SqlCollection<SqlColumn> columns)
        {
            return null;
        }
    }
}
