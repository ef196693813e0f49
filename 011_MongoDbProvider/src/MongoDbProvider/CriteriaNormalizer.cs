/*
 * Wraps a well-formed query in a SqlParser and lets a CriteriaRewriter modify it through that
 * parser.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class CriteriaNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public CriteriaNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.Criteria, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            SqlParser sqlParser = new SqlParser(statement);
            // Any exception from the rewrite goes into the shared list instead of propagating, so
            // the remaining normalizers in the run still execute.
            try
            {
                new CriteriaRewriter().Modify(sqlParser);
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
