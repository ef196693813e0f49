/*
 * For the Count_Distinct option, hands query statements with columns and a table to a
 * CountDistinctRewriter that has no inner processor and the shared errors list.
 */
namespace SqlFunctions
{
    internal sealed class CountDistinctRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public CountDistinctRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.Count_Distinct,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            CountDistinctRewriter rewriter=new CountDistinctRewriter(null,errors);
            // The cast relies on IsApplicable having accepted the statement, which Process
            // guarantees.
            rewriter.l((EvdeFen.Sql.SqlQueryStatement)statement,Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }
}
