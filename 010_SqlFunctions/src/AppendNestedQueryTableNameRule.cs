/*
 * Runs a Bus processor over query statements that have columns and a table, for the
 * AppendNestedQueryTableName option. It skips a plain select that reads exactly one source table.
 * Any failures are meant for the shared errors list handed to the processor.
 */
namespace SqlFunctions
{
    internal sealed class AppendNestedQueryTableNameRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        internal static char[] NameSeparators;

        public AppendNestedQueryTableNameRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.AppendNestedQueryTableName,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            // A new Bus is built on each call with no inner processor and the shared errors list.
            StatementProcessorBase processor=new Bus(null,errors);
            processor.l(statement,Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            if(!NormalizationRule.HasColumnsAndTable(statement)) {
                return false;
            }
            EvdeFen.Sql.SqlQueryStatement query=(EvdeFen.Sql.SqlQueryStatement)statement;
            // Example: a select whose main table passes IsSourceTable() and whose GetTables()
            // holds one entry is skipped. A union, or a select listing two tables, is still
            // processed.
            bool singleSourceSelect=query is EvdeFen.Sql.SqlSelectStatement&&query.GetTable().IsSourceTable()&&((EvdeFen.Sql.SqlSelectStatement)query).GetTables().Size()==1;
            return !singleSourceSelect;
        }
    }
}
