/*
 * Rewrites implicit joins in query statements that have columns and a table into an explicit join
 * type. The join type is chosen by the NormalizationOptions value the rule was created with. One
 * class serves four options, and StatementNormalizer queues at most one of them.
 */
namespace SqlFunctions
{
    internal sealed class ImplicitJoinRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public ImplicitJoinRule(EvdeFen.Sql.NormalizationOptions option,EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(option,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            JoinNormalizer normalizer=null;
            // The cross variant gets no inner processor. The natural, comma and inner variants
            // each wrap a fresh JoinMerger as their inner processor, passing the shared errors
            // list to both.
            if(EvdeFen.Sql.NormalizationOptions.ImplicitCrossJoin==Option) {
                normalizer=new JoinNormalizer(null,errors,EvdeFen.Sql.JoinType.CROSS);
            } else if(EvdeFen.Sql.NormalizationOptions.ImplicitNaturalJoin==Option) {
                normalizer=new JoinNormalizer(new JoinMerger(null,errors),errors,EvdeFen.Sql.JoinType.NATURAL);
            } else if(EvdeFen.Sql.NormalizationOptions.ImplicitCommaJoin==Option) {
                normalizer=new JoinNormalizer(new JoinMerger(null,errors),errors,EvdeFen.Sql.JoinType.COMMA);
            } else if(EvdeFen.Sql.NormalizationOptions.ImplicitInnerJoin==Option) {
                normalizer=new JoinNormalizer(new JoinMerger(null,errors),errors,EvdeFen.Sql.JoinType.INNER);
            }
            // If Option is none of the four implicit-join values, no normalizer is built and the
            // statement is left as it is.
            if(normalizer!=null) {
                normalizer.l((EvdeFen.Sql.SqlQueryStatement)statement,Metadata);
            }
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }
}
