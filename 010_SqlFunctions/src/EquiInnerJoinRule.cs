/*
 * For the EquiInnerJoin option, runs a JoinMerger with no inner processor over each query
 * statement that has columns and a table, sharing the errors list.
 */
namespace SqlFunctions
{
    internal sealed class EquiInnerJoinRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public EquiInnerJoinRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.EquiInnerJoin,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            // The same JoinMerger type is also chained inside ImplicitJoinRule for the natural,
            // comma and inner variants.
            JoinMerger merger=new JoinMerger(null,errors);
            merger.l((EvdeFen.Sql.SqlQueryStatement)statement,Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }
}
