/*
 * Wraps the statement in a SqlParser and lets a FormulaAliasRewriter modify it through that
 * parser. Any failure is recorded in the shared exception list.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class FormulaAliasNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public FormulaAliasNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.FormulaAlias, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            // Catching here keeps a rewrite error from stopping the later stages of the run.
            try
            {
                new FormulaAliasRewriter().Modify(new SqlParser(statement));
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }
        }

        protected internal override bool ShouldApply(SqlStatement statement)
        {
            // No shape check is made, so every statement reaches Transform, query or not.
            bool isTarget = true;
            return isTarget;
        }
    }
}
