/*
 * For the CriteriaWithSubQuery option, passes query statements with columns and a table to a
 * SemiJoinNormalizer built with that same option value, no inner processor and the shared errors
 * list.
 */
namespace SqlFunctions
{
    internal sealed class CriteriaWithSubQueryRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public CriteriaWithSubQueryRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.CriteriaWithSubQuery,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            // The option is passed explicitly, so the normalizer receives the value this rule was
            // registered under.
            SemiJoinNormalizer normalizer=new SemiJoinNormalizer(EvdeFen.Sql.NormalizationOptions.CriteriaWithSubQuery,null,this.errors);
            normalizer.l((EvdeFen.Sql.SqlQueryStatement)statement,Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }
}
