/*
 * Runs a ConstantColumnRewriter over the statement and hands it the shared exception list. The
 * null first argument means the rewriter wraps no inner rewriter.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class ConstantColumnNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public ConstantColumnNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.ConstantColumn, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            QueryRewriter rewriter = new ConstantColumnRewriter(null, exceptions);
            rewriter.Rewrite((SqlQueryStatement)statement, Metadata);
        }

        protected internal override bool ShouldApply(SqlStatement statement)
        {
            // No shape check is made. The gate always passes, unlike the normalizers that call
            // IsWellFormedQuery.
            bool isTarget = true;
            return isTarget;
        }
    }
}
