/*
 * For the TableExprWithQuery option, runs a three-stage processor chain over query statements that
 * have columns and a table. Every stage shares the errors list.
 */
namespace SqlFunctions
{
    internal sealed class TableExprWithQueryRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public TableExprWithQueryRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.TableExprWithQuery,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            // Each processor takes the one built before it as its first argument.
            // SubQueryFlattener2 is innermost, WildcardExpander sits in the middle, and the
            // SubQueryFlattener built last is the one whose l is invoked.
            StatementProcessorBase processor=new SubQueryFlattener2(null,errors);
            processor=new WildcardExpander(processor,errors);
            processor=new SubQueryFlattener(processor,errors);
            processor.l((EvdeFen.Sql.SqlQueryStatement)statement,Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }
}
