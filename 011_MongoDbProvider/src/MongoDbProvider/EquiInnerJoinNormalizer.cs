/*
 * Hands well-formed query statements to an EquiJoinRewriter, which works on the statement with the
 * shared metadata. The rewriter is also given the exception list that every stage shares.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class EquiInnerJoinNormalizer : NormalizerBase
    {
        private IList<Exception> exceptionList;

        public EquiInnerJoinNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.EquiInnerJoin, metadata)
        {
            exceptionList = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            EquiJoinRewriter rewriter = new EquiJoinRewriter(null, exceptionList);
            rewriter.Rewrite((SqlQueryStatement)statement, Metadata);
        }

        protected internal override bool ShouldApply(SqlStatement statement)
        {
            // Only a query with at least one column and a non-null main table passes. Any other
            // statement is left untouched.
            bool isTarget = NormalizerBase.IsWellFormedQuery(statement);
            return isTarget;
        }
    }
}
