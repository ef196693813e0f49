/*
 * For the CriteriaWithNot option, runs a NotPushdownModifier over a SqlParser wrapping each query
 * statement that has columns and a table. Exceptions from Modify are recorded in the shared errors
 * list rather than thrown.
 */
namespace SqlFunctions
{
    internal sealed class CriteriaWithNotRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public CriteriaWithNotRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.CriteriaWithNot,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            EvdeFen.Sql.SqlParser parser=new EvdeFen.Sql.SqlParser(statement);
            try {
                // A new modifier instance per statement keeps no state between statements.
                new NotPushdownModifier().Modify(parser);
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
