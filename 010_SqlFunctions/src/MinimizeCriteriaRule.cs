/*
 * For the MinimizeCriteria option, applies a ConditionSimplifier to a SqlParser over each query
 * statement that has columns and a table. Any exception is stored in the shared errors list.
 */
namespace SqlFunctions
{
    internal sealed class MinimizeCriteriaRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public MinimizeCriteriaRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.MinimizeCriteria,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            try {
                // Parser creation and Modify are both inside the try, so either failure is
                // collected.
                new ConditionSimplifier().Modify(new EvdeFen.Sql.SqlParser(statement));
            }
            catch(System.Exception ex) {
                errors.Add(ex);
            }
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }
}
