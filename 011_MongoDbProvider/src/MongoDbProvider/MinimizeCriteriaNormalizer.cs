/*
 * Wraps a well-formed query in a SqlParser and lets a CriteriaMinimizer modify it through that
 * parser. Any exception is added to the shared list.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class MinimizeCriteriaNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public MinimizeCriteriaNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.MinimizeCriteria, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            // Catching here keeps a failed minimization from stopping the later stages of the run.
            try
            {
                new CriteriaMinimizer().Modify(new SqlParser(statement));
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
