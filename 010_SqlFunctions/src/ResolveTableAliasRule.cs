/*
 * For the ResolveTableAlias option, runs a SubQueryFlattener over query statements that have
 * columns and a table, with no inner processor and the shared errors list.
 */
namespace SqlFunctions
{
    internal sealed class ResolveTableAliasRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public ResolveTableAliasRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.ResolveTableAlias,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            // The processor is not kept, because a new one is made for each statement.
            new SubQueryFlattener(null,errors).l((EvdeFen.Sql.SqlQueryStatement)statement,Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }
}
