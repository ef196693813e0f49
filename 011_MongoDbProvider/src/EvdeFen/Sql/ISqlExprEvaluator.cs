/*
 * Reduces a SQL expression to a single SqlValue.
 */
namespace EvdeFen.Sql
{
    public interface ISqlExprEvaluator
    {
        SqlValue Evaluate(SqlExpression expr);
    }
}
