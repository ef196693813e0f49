/*
 * Rewrites statements in which a DistinctFinder detects DISTINCT. A DistinctRewriter is wrapped in
 * a SubQueryWrapper, and the wrapper is the one invoked, so both rewriters share the exception
 * list and metadata.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class DistinctNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public DistinctNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.Distinct, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            QueryRewriter rewriter = new DistinctRewriter(null, exceptions);
            // Reassigning the variable makes the SubQueryWrapper the rewriter actually called. The
            // extra true argument is passed only here among these normalizers.
            rewriter = new SubQueryWrapper(rewriter, exceptions, true);
            rewriter.Rewrite((SqlQueryStatement)statement, Metadata);
        }

        protected internal override bool ShouldApply(SqlStatement statement)
        {
            DistinctFinder distinctFinder = new DistinctFinder();
            // If the visitor throws, the error is recorded. HasDistinct then reports whatever the
            // finder saw before the failure.
            try
            {
                statement.Accept(distinctFinder);
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }
            bool isTarget = distinctFinder.HasDistinct();
            return isTarget;
        }
    }
}
