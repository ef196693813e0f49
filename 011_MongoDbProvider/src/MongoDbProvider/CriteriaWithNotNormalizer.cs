/*
 * Wraps a well-formed query in a SqlParser and lets a CriteriaNotRewriter modify it through that
 * parser.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class CriteriaWithNotNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public CriteriaWithNotNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.CriteriaWithNot, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            SqlParser sqlParser = new SqlParser(statement);
            // Any exception from the rewrite goes into the shared list instead of propagating, so
            // the later stages of the run still execute.
            try
            {
                new CriteriaNotRewriter().Modify(sqlParser);
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }
        }

        protected internal override bool ShouldApply(SqlStatement statement)
        {
            // This stage is skipped for non-query statements, empty column lists and a missing
            // main table.
            bool isTarget = NormalizerBase.IsWellFormedQuery(statement);
            return isTarget;
        }
    }
}
