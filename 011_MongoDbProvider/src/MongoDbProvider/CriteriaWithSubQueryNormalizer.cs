/*
 * Runs a SubQueryCriteriaRewriter over well-formed queries, using the shared metadata and
 * exception list.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class CriteriaWithSubQueryNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public CriteriaWithSubQueryNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.CriteriaWithSubQuery, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            // The rewriter is told which option it serves, because SemiAntiJoinInNormalizer builds
            // the same class with SemiAntiJoinIN.
            SubQueryCriteriaRewriter rewriter = new SubQueryCriteriaRewriter(NormalizationOptions.CriteriaWithSubQuery, null, exceptions);
            rewriter.Rewrite((SqlQueryStatement)statement, Metadata);
        }

        protected internal override bool ShouldApply(SqlStatement statement)
        {
            // Only a query with at least one column and a non-null main table is rewritten.
            bool isTarget = NormalizerBase.IsWellFormedQuery(statement);
            return isTarget;
        }
    }
}
