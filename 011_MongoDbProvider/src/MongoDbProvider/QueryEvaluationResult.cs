/*
 * Inspects a parsed SQL query once, at construction, and records which of its parts count as
 * unsupported, grouped by OperationRank. evaluate walks the main statement and passes each item to
 * AddToMap: nested-join or function-valued tables, every join, a WHERE clause that is not an
 * AND-only tree of = and LIKE comparisons, each GROUP BY and ORDER BY item, a HAVING clause, and
 * LIMIT or OFFSET expressions. Callers read the result through GetUnsupportedOperations.
 * GetResultInfo always reports Partial.
 */
using System;


using EvdeFen.Sql;



namespace MongoDbProvider
{
    sealed class QueryEvaluationResult : IQueryEvaluationResult
    {
        /// <summary>
        /// Nothing reassigns this field, so GetResultInfo always returns Partial.
        /// </summary>
        private ResultInfo resultType = ResultInfo.Partial;
        /// <summary>
        /// Maps a rank to the offending objects. A rank can be present with an empty list when
        /// there was no object to record, as for Where and Having.
        /// </summary>
        internal TypedHashtable<OperationRank, ItemList<object>> UnsupportedOperations =
        new TypedHashtable<OperationRank, ItemList<object>>();

        public QueryEvaluationResult(SQLQuery query)
        {
            evaluate(query);
        }

        public ResultInfo GetResultInfo()
        {
            ResultInfo resultInfo = resultType;
            return resultInfo;
        }

        public SQLQuery GetExecutableQuery()
        {
            SQLQuery result = null;
            return result;
        }

        public ItemList<object> GetUnsupportedElements()
        {
            ItemList<object> result = null;
            return result;
        }

        public TypedHashtable<Object, Object> GetExecutionTips()
        {
            TypedHashtable<Object, Object> result = null;
            return result;
        }

        public TypedHashtable<OperationRank, ItemList<object>> GetUnsupportedOperations()
        {
            TypedHashtable<OperationRank, ItemList<object>> result = UnsupportedOperations;
            return result;
        }

        private void evaluate(SQLQuery query)
        {
            SqlParser sqlParser = query.GetQuery();
            // Only queries with a non-null select statement are inspected; otherwise the map stays
            // empty.
            if (query != null && sqlParser.GetSelect() != null)
            {
                SqlQueryStatement sqlStatement = sqlParser.GetSelect();

                // A SELECT has every table checked, while other statements have only their single
                // target table checked; failures in either case are filed under SubSelect.
                if (sqlStatement is SqlSelectStatement)
                {
                    SqlSelectStatement selectStatement = (SqlSelectStatement)sqlStatement;
                    foreach (SqlTable t in selectStatement.GetTables())
                    {
                        if (!IsSupportedTable(t))
                        {
                            AddToMap(t, OperationRank.SubSelect);
                        }

                    }
                }
                else
                {
                    if (!IsSupportedTable(sqlStatement.GetTable()))
                    {
                        AddToMap(sqlStatement.GetTable(), OperationRank.SubSelect);
                    }
                }

                SqlCollection<SqlJoin> joins = sqlStatement.GetJoins();
                // Every join is recorded, whatever its kind.
                foreach (SqlJoin j in joins)
                {
                    AddToMap(j, OperationRank.Join);
                }
                if (sqlStatement.GetCriteria() != null)
                {
                    if (!IsSupportedWhereClause(sqlStatement.GetCriteria()))
                    {
                        // Passing null registers the Where rank with an empty list, marking the
                        // clause as unsupported without storing a node.
                        AddToMap(null, OperationRank.Where);
                    }
                }
                if (sqlStatement.GetGroupBy() != null)
                {
                    foreach (SqlExpression expr in sqlStatement.GetGroupBy())
                    {
                        AddToMap(expr, OperationRank.Grouping);
                    }
                }
                // HAVING exists only on select statements, so the type test comes before the cast.
                if (sqlStatement is SqlSelectStatement && ((SqlSelectStatement)sqlStatement).GetHavingClause() != null)
                {
                    AddToMap(null, OperationRank.Having);
                }
                if (sqlStatement.GetOrderBy() != null)
                {
                    foreach (SqlOrderSpec ord in sqlStatement.GetOrderBy())
                    {
                        AddToMap(ord, OperationRank.OrderBy);
                    }
                }
                if (sqlStatement.GetLimitExpr() != null)
                {
                    AddToMap(sqlStatement.GetLimitExpr(), OperationRank.Limit);
                }
                if (sqlStatement.GetOffsetExpr() != null)
                {
                    AddToMap(sqlStatement.GetOffsetExpr(), OperationRank.Offset);
                }
            }
        }

        /// <summary>
        /// A table counts as supported unless it is a nested join or a function-valued table.
        /// </summary>
        private bool IsSupportedTable(SqlTable table)
        {
            if (table.IsNestedJoinTable() || table.IsFunctionValueTable())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// AND nodes recurse into both sides, and a node with any other logical operator fails at
        /// once. A comparison passes only for EQUAL or LIKE, and any other node type passes. For
        /// example, a = 1 AND (b LIKE 'x%' OR c = 2) fails because of the inner OR.
        /// </summary>
        private bool IsSupportedWhereClause(SqlConditionNode sqlConditionNode)
        {
            if (sqlConditionNode is SqlCondition)
            {
                SqlCondition sqlCondition = (SqlCondition)sqlConditionNode;
                if (SqlLogicalOperator.And != sqlCondition.GetLogicOp())
                {
                    return false;
                }
                SqlExpression left = sqlCondition.GetLeft();
                if (left is SqlConditionNode)
                {
                    if (!IsSupportedWhereClause((SqlConditionNode)left))
                    {
                        return false;
                    }
                }
                SqlExpression right = sqlCondition.GetRight();
                if (right is SqlConditionNode)
                {
                    if (!IsSupportedWhereClause((SqlConditionNode)right))
                    {
                        return false;
                    }
                }

            }
            else if (sqlConditionNode is SqlCriteria)
            {
                SqlCriteria sqlCriteria = (SqlCriteria)sqlConditionNode;
                if (ComparisonType.EQUAL != sqlCriteria.GetOperator() && ComparisonType.LIKE != sqlCriteria.GetOperator())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The list for a rank is created on its first use. A null object registers only the rank,
        /// and repeated objects are appended without any duplicate check.
        /// </summary>
        private void AddToMap(Object unsupportedObject, OperationRank or)
        {
            ItemList<object> c;
            if (!UnsupportedOperations.ContainsKey(or))
            {
                c = new ItemList<object>();
                UnsupportedOperations.Replace(or, c);
            }
            else
            {
                c = UnsupportedOperations.Get(or);
            }
            if (unsupportedObject != null)
            {
                c.Add(unsupportedObject);
            }
        }
    }
}
