/*
 * Tests whether two SqlExpressions can be merged, and merges them into one.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IExpressionMerger {
    SqlExpression Merge(SqlExpression a, SqlExpression b);
    bool CanMerge(SqlExpression a, SqlExpression b);
  }
}
