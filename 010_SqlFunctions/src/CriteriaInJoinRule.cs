/*
 * For the CriteriaInJoin option, runs a JoinFlattener over query statements that have columns and
 * a table, sharing the normalizer's errors list.
 */
namespace SqlFunctions
{
    internal sealed class CriteriaInJoinRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public CriteriaInJoinRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.CriteriaInJoin,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            // The flattener is created per statement and given no inner processor, so only
            // JoinFlattener itself acts here.
            JoinFlattener flattener=new JoinFlattener(null,errors);
            flattener.l((EvdeFen.Sql.SqlQueryStatement)statement,Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }
}
