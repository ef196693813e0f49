/*
 * Runs a CriteriaNormalizer over a SqlParser built on query statements that have columns and a
 * table. Any exception from Modify goes into the shared errors list, so the normalizer goes on to
 * the next rule.
 */
namespace SqlFunctions
{
    internal sealed class CriteriaRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public CriteriaRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.Criteria,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            // The parser is built before the try, so only exceptions raised inside Modify are
            // collected.
            EvdeFen.Sql.SqlParser parser=new EvdeFen.Sql.SqlParser(statement);
            try {
                new CriteriaNormalizer().Modify(parser);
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
