/*
 * For the FormulaAlias option, runs an AliasedColumnModifier over a SqlParser built from the
 * statement and collects any exception into the shared errors list.
 */
namespace SqlFunctions
{
    internal sealed class FormulaAliasRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public FormulaAliasRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.FormulaAlias,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            try {
                // Parser construction is inside the try here, so its failures are collected too.
                new AliasedColumnModifier().Modify(new EvdeFen.Sql.SqlParser(statement));
            }
            catch(System.Exception ex) {
                errors.Add(ex);
            }
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            // Unlike most rules, no table is required: any query statement with at least one
            // column qualifies. The && stops GetColumns from being reached for other statement
            // kinds.
            return statement is EvdeFen.Sql.SqlQueryStatement&&statement.GetColumns().Size()!=0;
        }
    }
}
