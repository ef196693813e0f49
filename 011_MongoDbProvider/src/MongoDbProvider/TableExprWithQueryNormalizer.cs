/*
 * Rewrites well-formed queries through a SelectRewriter wrapped by a SubQueryWrapper and then a
 * TableAliasRewriter. This is the same chain SemiAntiJoinInNormalizer builds, minus its innermost
 * SubQueryCriteriaRewriter.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class TableExprWithQueryNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public TableExprWithQueryNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.TableExprWithQuery, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            QueryRewriter rewriter = new SelectRewriter(null, exceptions);
            rewriter = new SubQueryWrapper(rewriter, exceptions);
            // The outermost rewriter is the one invoked, and all three share the exception list.
            rewriter = new TableAliasRewriter(rewriter, exceptions);
            rewriter.Rewrite((SqlQueryStatement)statement, Metadata);
        }

        protected internal override bool ShouldApply(SqlStatement statement)
        {
            bool isTarget = NormalizerBase.IsWellFormedQuery(statement);
            return isTarget;
        }
    }
}
