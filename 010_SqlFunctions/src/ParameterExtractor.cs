/*
 * Rewrites a parsed SQL statement so that value expressions in its column list and criteria become
 * numbered parameters added to the statement's own parameter list. Expression lists are rewritten
 * element by element, in place. A general column is rebuilt only when its value expression was
 * replaced. IS and IS NOT comparisons are left as written.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  class ParameterExtractor : SqlModifier {
    protected override SqlExpression Visit(SqlExpression expr) {
      if (_clause == CLAUSE_TYPE.CRITERIA || _clause == CLAUSE_TYPE.COLUMNS) {
        if (expr is SqlValueExpression) {
          SqlValueExpression se = (SqlValueExpression)expr;
          if (se.IsParameter() == false) {
            // The name follows the list's current size: with two parameters already present, the
            // new one is "@3".
            string name = "@" + (_statement.GetParameterList().Size() + 1);
            SqlValueExpression paramSqlExpr = new SqlValueExpression(name, se.Evaluate());
            _statement.GetParameterList().Add(paramSqlExpr);
            return paramSqlExpr;
          }
        }
        else if (expr is SqlExpressionList) {
          SqlExpression[] arr = ((SqlExpressionList)expr).GetExprList();
          for (int i = 0; i < arr.Length; ++i) {
            SqlExpression last = arr[i];
            arr[i] = Visit(last);
          }
          return expr;
        }
      }

      return base.Visit(expr);
    }

    protected override SqlColumn Visit(SqlColumn column) {
      if (_clause == CLAUSE_TYPE.COLUMNS) {
        if (column is SqlGeneralColumn) {
          SqlGeneralColumn se = (SqlGeneralColumn)column;

          if (se.GetValueExpr() != null) {
            SqlExpression r = Visit(se.GetValueExpr());

            if (r != se.GetValueExpr()) {
              SqlGeneralColumn new_se = new SqlGeneralColumn(se.GetColumnName(), r);
              return new_se;
            }
          }
        }
      }
      return base.Visit(column);
    }
    protected override SqlConditionNode Visit(SqlConditionNode node) {
      if (node is SqlCriteria) {
        SqlCriteria criteria = (SqlCriteria)node;
        // The operand of IS or IS NOT is not turned into a parameter; the node is returned without
        // visiting it.
        if (ComparisonType.IS == criteria.GetOperator() || ComparisonType.IS_NOT == criteria.GetOperator()) {
          return node;
        }
      }
      return base.Visit(node);
    }

  }
}
