/*
 * Chooses how a parsed DELETE statement is handled. When its criteria are only column-equals-value
 * tests joined by AND, Create returns a ValueBatch holding the collected columns and values;
 * otherwise it returns a DeleteBuilder, whose rows are StatementBatch objects. CollectEqualities
 * walks the criteria tree and fills two parallel lists. ClassifyCriteria turns that walk into Yp.B
 * or Yp.E, and MatchesStatement repeats the classification so DeleteBuilder claims only deletes
 * outside the simple case.
 */
namespace RedshiftProvider {
    using EvdeFen.Sql;

    internal class DeleteBuilderBase : nqZ<StatementBatch> {
        protected internal DeleteBuilderBase(SqlParser parser, QueryResultSet resultSet)
            : base(parser, resultSet)
        {
        }
        /// <summary>
        /// Each row wraps the given values together with the connection.
        /// </summary>
        protected internal override StatementBatch CreateRow(ItemList<string> values, RedshiftConnection2 connection)
        {
            StatementBatch result = new StatementBatch(values, connection);
            return result;
        }
    }

    internal sealed class DeleteBuilder : DeleteBuilderBase {
        public static BatchResultBase Create(SqlParser parser, QueryResultSet resultSet)
        {
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            SqlCollection<SqlValueExpression> values = new SqlCollection<SqlValueExpression>();
            // The lists are filled during classification and passed on only when the result is
            // Yp.B.
            BatchResultBase.Yp kind = DeleteBuilder.ClassifyCriteria(parser.GetDelete(), columns, values);
            BatchResultBase result;
            // ClassifyCriteria returns only Yp.B or Yp.E, so every non-B result falls back to the
            // general builder.
            if (kind != BatchResultBase.Yp.B)
            {
                result = new DeleteBuilder(parser, resultSet);
            }
            else
            {
                result = new ValueBatch(parser, columns, values);
            }
            return result;
        }
        /// <summary>
        /// Returns true only if the expression is built from AND, equality, column and value nodes
        /// alone. Entries added before a failing branch stay in the lists, so callers must ignore
        /// the lists on false.
        /// </summary>
        private static bool CollectEqualities(SqlExpression expression, SqlCollection<SqlColumn> columns, SqlCollection<SqlValueExpression> values)
        {
            bool result;
            if (expression is SqlCondition)
            {
                SqlCondition sqlCondition = (SqlCondition)expression;
                // Any logical operator other than AND, such as OR, rejects the whole criteria.
                if (sqlCondition.GetLogicOp() == SqlLogicalOperator.And)
                {
                    result = (DeleteBuilder.CollectEqualities(sqlCondition.GetLeft(), columns, values) && DeleteBuilder.CollectEqualities(sqlCondition.GetRight(), columns, values));
                    return result;
                }
                result = false;
                return result;
            }
            else
            {
                if (expression is SqlCriteria)
                {
                    // A SqlConditionInSelect reaching this branch is rejected before the equality
                    // check.
                    if (expression is SqlConditionInSelect)
                    {
                        result = false;
                        return result;
                    }
                    // Both sides of an equality are walked, and together they must add exactly
                    // one column and one value, so column = column or value = value fails here;
                    // for example, a = 1 AND b = 2 gives 2 columns and 2 values.
                    SqlCriteria sqlCriteria = (SqlCriteria)expression;
                    if (sqlCriteria.GetOperator() == ComparisonType.EQUAL)
                    {
                        int columnCount = columns.Size();
                        int valueCount = values.Size();
                        result = (DeleteBuilder.CollectEqualities(sqlCriteria.GetLeft(), columns, values) && DeleteBuilder.CollectEqualities(sqlCriteria.GetRight(), columns, values) && columns.Size() == columnCount + 1 && values.Size() == valueCount + 1);
                        return result;
                    }
                    result = false;
                    return result;
                }
                else
                {
                    // A column leaf adds one column and counts as accepted.
                    if (expression is SqlGeneralColumn)
                    {
                        columns.Add((SqlColumn)((SqlGeneralColumn)expression));
                        result = true;
                        return result;
                    }
                    if (expression is SqlValueExpression)
                    {
                        values.Add((SqlValueExpression)expression);
                        result = true;
                        return result;
                    }
                    // Any other node type, including a null expression, rejects the walk.
                    result = false;
                    return result;
                }
            }
        }
        /// <summary>
        /// Besides a successful walk, equal list sizes are required. A bare column as the whole
        /// criteria passes the walk with 1 column and 0 values and is classed Yp.E; a delete with
        /// no criteria also gives Yp.E.
        /// </summary>
        private static BatchResultBase.Yp ClassifyCriteria(SqlDeleteStatement statement, SqlCollection<SqlColumn> columns, SqlCollection<SqlValueExpression> values)
        {
            BatchResultBase.Yp result = ((DeleteBuilder.CollectEqualities(statement.GetCriteria(), columns, values) && columns.Size() == values.Size()) ? BatchResultBase.Yp.B : BatchResultBase.Yp.E);
            return result;
        }
        protected internal DeleteBuilder(SqlParser parser, QueryResultSet resultSet)
            : base(parser, resultSet)
        {
        }
        protected internal override bool MatchesStatement(SqlParser parser)
        {
            SqlDeleteStatement delete = parser.GetDelete();
            bool result;
            if (delete == null)
            {
                result = false;
            }
            else
            {
                SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
                SqlCollection<SqlValueExpression> values = new SqlCollection<SqlValueExpression>();
                // Fresh lists are used here and then discarded, since only the kind matters.
                if (DeleteBuilder.ClassifyCriteria(delete, columns, values) != BatchResultBase.Yp.E)
                {
                    result = false;
                }
                else
                {
                    // The base class makes the final decision for deletes that are not the simple
                    // equality case.
                    result = base.MatchesStatement(parser);
                }
            }
            return result;
        }
    }
}
