/*
 * Rewrites statements containing an IN subquery through a chain of four rewriters built around a
 * SubQueryCriteriaRewriter set to SemiAntiJoinIN.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class SemiAntiJoinInNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public SemiAntiJoinInNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.SemiAntiJoinIN, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            QueryRewriter rewriter = new SubQueryCriteriaRewriter(NormalizationOptions.SemiAntiJoinIN, null, exceptions);
            // Each new rewriter takes the previous one as its first argument. TableAliasRewriter
            // ends up outermost and is the one Rewrite is called on.
            rewriter = new SelectRewriter(rewriter, exceptions);
            rewriter = new SubQueryWrapper(rewriter, exceptions);
            rewriter = new TableAliasRewriter(rewriter, exceptions);
            rewriter.Rewrite((SqlQueryStatement)statement, Metadata);
        }

        protected internal override bool ShouldApply(SqlStatement statement)
        {
            // DistinctFinder is reused for detection, and its HasInSubQuery answer decides. No
            // IsWellFormedQuery check is made here.
            DistinctFinder subQueryFinder = new DistinctFinder();
            try
            {
                // A visitor failure is recorded, and the finder's answer so far is still used.
                statement.Accept(subQueryFinder);
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }
            bool isTarget = subQueryFinder.HasInSubQuery();
            return isTarget;
        }
    }
}
