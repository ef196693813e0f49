/*
 * For the NestedJoin option, runs a NestedJoinFlattener without an inner processor over query
 * statements that have columns and a table, sharing the errors list.
 */
namespace SqlFunctions
{
    internal sealed class NestedJoinRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public NestedJoinRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.NestedJoin,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            // The flattener is created per call with this rule's errors list.
            NestedJoinFlattener flattener=new NestedJoinFlattener(null,this.errors);
            flattener.l((EvdeFen.Sql.SqlQueryStatement)statement,Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }
}
