/*
 * Hands well-formed query statements to a CountDistinctRewriter, which works on the statement with
 * the shared metadata. The rewriter is also given the exception list that every stage of the run
 * shares.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class CountDistinctNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public CountDistinctNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.Count_Distinct, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            CountDistinctRewriter rewriter = new CountDistinctRewriter(null, exceptions);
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
