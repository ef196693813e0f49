/*
 * Folds the WHERE and HAVING conditions of well-formed queries with a ConditionFolder and stores
 * the folded result back on the statement. Unions are handled by recursing into both sides, so
 * every select in a union tree is folded. Exceptions from any level are caught once in Transform
 * and added to the shared list.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class PredictTrueNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public PredictTrueNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.PredictTrue, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            try
            {
                FoldConditions((SqlQueryStatement)statement);
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }
        }

        protected internal override bool ShouldApply(SqlStatement statement)
        {
            bool isTarget = NormalizerBase.IsWellFormedQuery(statement);
            return isTarget;
        }

        /// <summary>
        /// Returns the statement it was given. Transform ignores the value because the changes are
        /// made in place.
        /// </summary>
        private static SqlQueryStatement FoldConditions(SqlQueryStatement queryStatement)
        {
            SqlQueryStatement leftStatement;
            SqlQueryStatement rightStatement;
            SqlSelectStatement selectStatement;
            ConditionFolder conditionFolder;
            SqlConditionNode criteria;
            SqlConditionNode havingClause;
            SqlQueryStatement resultStatement;
            // Either side of a union may itself be a union, which the recursive calls handle.
            if (queryStatement is SqlSelectUnionStatement)
            {
                leftStatement = ((SqlSelectUnionStatement)queryStatement).GetLeft();
                FoldConditions(leftStatement);
                rightStatement = ((SqlSelectUnionStatement)queryStatement).GetRight();
                FoldConditions(rightStatement);
                resultStatement = queryStatement;
            }
            else
            {
                // A query that is neither a union nor a select makes this cast throw, and
                // Transform records the exception.
                selectStatement = (SqlSelectStatement)queryStatement;
                // One folder serves both clauses. GetResult is read right after each Fold, before
                // the folder is used again.
                conditionFolder = new ConditionFolder();
                criteria = selectStatement.GetCriteria();
                // A missing WHERE or HAVING clause is skipped and stays null.
                if (criteria != null)
                {
                    conditionFolder.Fold(criteria);
                    selectStatement.SetCriteria(conditionFolder.GetResult());
                }
                havingClause = selectStatement.GetHavingClause();
                if (havingClause != null)
                {
                    conditionFolder.Fold(havingClause);
                    selectStatement.SetHavingClause(conditionFolder.GetResult());
                }
                resultStatement = selectStatement;
            }
            return resultStatement;
        }
    }
}
