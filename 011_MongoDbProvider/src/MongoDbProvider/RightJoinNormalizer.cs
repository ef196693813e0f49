/*
 * Hands well-formed query statements to a RightJoinRewriter, which works on the statement with the
 * shared metadata. The rewriter is also given the exception list that every stage shares.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class RightJoinNormalizer : NormalizerBase
    {
        private IList<Exception> exceptionList;

        public RightJoinNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.RightJoin, metadata)
        {
            exceptionList = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            RightJoinRewriter rewriter = new RightJoinRewriter(null, exceptionList);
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
