/*
 * For the UniqueAlias option, runs an AliasDisambiguator without an inner processor over query
 * statements that have columns and a table, sharing the errors list.
 */
namespace SqlFunctions
{
    internal sealed class UniqueAliasRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public UniqueAliasRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.UniqueAlias,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            // This runs after FixUniqueAliasRule when both options are on, because
            // StatementNormalizer queues them in that order.
            StatementProcessorBase processor=new AliasDisambiguator(null,errors);
            processor.l((EvdeFen.Sql.SqlQueryStatement)statement,Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }
}
