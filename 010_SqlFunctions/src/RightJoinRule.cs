/*
 * For the RightJoin option, passes query statements with columns and a table to a
 * RightJoinRewriter that has no inner processor and the shared errors list.
 */
namespace SqlFunctions
{
    internal sealed class RightJoinRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public RightJoinRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.RightJoin,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            // A new rewriter per call means nothing is carried from one statement to the next.
            RightJoinRewriter rewriter=new RightJoinRewriter(null,errors);
            rewriter.l((EvdeFen.Sql.SqlQueryStatement)statement,Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }
}
