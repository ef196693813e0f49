/*
 * Runs a TableAliasRewriter with no inner rewriter over well-formed queries, passing the shared
 * metadata and exception list.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class TableAliasResolveNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public TableAliasResolveNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.ResolveTableAlias, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            new TableAliasRewriter(null, exceptions).Rewrite((SqlQueryStatement)statement, Metadata);
        }

        protected internal override bool ShouldApply(SqlStatement statement)
        {
            // Only a query with at least one column and a non-null main table passes.
            bool isTarget = NormalizerBase.IsWellFormedQuery(statement);
            return isTarget;
        }
    }
}
