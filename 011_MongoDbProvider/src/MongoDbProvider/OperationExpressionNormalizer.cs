/*
 * Wraps the statement in a SqlParser and lets an OperationRewriter modify it through that parser.
 * Any failure is recorded in the shared exception list.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class OperationExpressionNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public OperationExpressionNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.OperationExpression, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            // Catching here keeps a rewrite error from stopping the later stages of the run.
            try
            {
                new OperationRewriter().Modify(new SqlParser(statement));
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }
        }

        protected internal override bool ShouldApply(SqlStatement statement)
        {
            // No shape check is made, so every statement reaches Transform, including ones that
            // are not queries.
            bool isTarget = true;
            return isTarget;
        }
    }
}
