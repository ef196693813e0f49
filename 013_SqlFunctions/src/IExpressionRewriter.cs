/*
 * A check, and a rewrite that turns a SqlColumn into a SqlExpression.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface IExpressionRewriter {
    SqlExpression Rewrite(SqlColumn col);
    bool CanRewrite(SqlColumn col);
  }
}
