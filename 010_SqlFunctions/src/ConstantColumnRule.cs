/*
 * When the ConstantColumn option is on, runs an AggregateColumnRewriter over each query statement
 * that has at least one column and a table, passing it the shared errors list.
 */
namespace SqlFunctions
{
    internal sealed class ConstantColumnRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public ConstantColumnRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.ConstantColumn,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            AggregateColumnRewriter rewriter=new AggregateColumnRewriter(null,errors);
            // Reached through Process, the cast cannot fail, since HasColumnsAndTable has already
            // confirmed the statement is a SqlQueryStatement.
            rewriter.l((EvdeFen.Sql.SqlQueryStatement)statement,Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }
}
