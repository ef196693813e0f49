/*
 * Rewrites well-formed queries with a JoinRewriter whose join type comes from the option this
 * instance was built with. Unlike most normalizers it takes the option as a constructor argument,
 * because Normalizer creates it for any of the four implicit-join options.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class ImplicitJoinNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public ImplicitJoinNormalizer(NormalizationOptions normalizationOptions, IDataMetadata metadata, IList<Exception> exceptions)
            : base(normalizationOptions, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            JoinRewriter joinRewriter = null;
            // Maps each implicit-join option to its JoinType: ImplicitCrossJoin gives CROSS,
            // ImplicitNaturalJoin NATURAL, ImplicitCommaJoin COMMA and ImplicitInnerJoin INNER.
            if (NormalizationOptions.ImplicitCrossJoin == Option)
            {
                joinRewriter = new JoinRewriter(null, exceptions, JoinType.CROSS);
            }
            else if (NormalizationOptions.ImplicitNaturalJoin == Option)
            {
                joinRewriter = new JoinRewriter(null, exceptions, JoinType.NATURAL);
            }
            else if (NormalizationOptions.ImplicitCommaJoin == Option)
            {
                joinRewriter = new JoinRewriter(null, exceptions, JoinType.COMMA);
            }
            else if (NormalizationOptions.ImplicitInnerJoin == Option)
            {
                joinRewriter = new JoinRewriter(null, exceptions, JoinType.INNER);
            }
            // Any other option leaves joinRewriter null, and the statement is returned unchanged.
            if (joinRewriter == null)
            {
                return;
            }
            joinRewriter.Rewrite((SqlQueryStatement)statement, Metadata);
        }

        protected internal override bool ShouldApply(SqlStatement statement)
        {
            bool isTarget = NormalizerBase.IsWellFormedQuery(statement);
            return isTarget;
        }
    }
}
