/*
 * Runs an ExpressionSimplifier over a SqlParser for query and update statements, putting any
 * exception into the shared errors list.
 */
namespace SqlFunctions
{
    internal sealed class OperationExpressionRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public OperationExpressionRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.OperationExpression,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            try {
                new ExpressionSimplifier().Modify(new EvdeFen.Sql.SqlParser(statement));
            }
            catch(System.Exception ex) {
                errors.Add(ex);
            }
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            // This gate checks only the statement type. Statements with no columns or table still
            // reach Apply, unlike rules that use HasColumnsAndTable.
            return statement is EvdeFen.Sql.SqlQueryStatement||statement is EvdeFen.Sql.SqlUpdateStatement;
        }
    }
}
