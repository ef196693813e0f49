/*
 * Runs a NestedTableNameRewriter over well-formed queries. The plain case of a single select over
 * one source table is skipped.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class NestedQueryTableNameNormalizer : NormalizerBase
    {
        private IList<Exception> exceptionList;

        public NestedQueryTableNameNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.AppendNestedQueryTableName, metadata)
        {
            exceptionList = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            QueryRewriter rewriter = new NestedTableNameRewriter(null, exceptionList);
            // The statement is passed without a cast here, unlike the other rewriter-based
            // normalizers.
            rewriter.Rewrite(statement, Metadata);
        }

        protected internal override bool ShouldApply(SqlStatement statement)
        {
            switch (NormalizerBase.IsWellFormedQuery(statement))
            {
                case true:
                    SqlQueryStatement queryStatement = (SqlQueryStatement)statement;
                    // Returns false for a select whose main table is a source table and whose
                    // table list has exactly one entry. A union, a second table or a non-source
                    // main table makes the result true.
                    switch (queryStatement is SqlSelectStatement && queryStatement.GetTable().IsSourceTable()
                            && ((SqlSelectStatement)queryStatement).GetTables().Size() == 1)
                    {
                        case true:
                            return false;
                        default:
                            return true;
                    }

                default:
                    // Statements that fail IsWellFormedQuery are never rewritten.
                    return false;
            }
        }
    }
}
