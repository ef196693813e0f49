/*
 * Hands well-formed query statements to a NestedJoinRewriter, which works on the statement with
 * the shared metadata. The rewriter is also given the exception list that every stage shares.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class NestedJoinNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public NestedJoinNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.NestedJoin, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            NestedJoinRewriter rewriter = new NestedJoinRewriter(null, exceptions);
            rewriter.Rewrite((SqlQueryStatement)statement, Metadata);
        }

        protected internal override bool ShouldApply(SqlStatement statement)
        {
            // Only a query with at least one column and a non-null main table passes.
            bool isTarget = NormalizerBase.IsWellFormedQuery(statement);
            return isTarget;
        }
    }
}
