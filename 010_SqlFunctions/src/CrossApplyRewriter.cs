/*
 * Rewrites a query whose table uses chained CROSS APPLY table-valued functions into a query the
 * source can run, and reads those functions' arguments. RewriteCrossApplyQuery clones the parsed
 * query and runs CrossApplyStripper over the clone to take the cross apply off the table and prune
 * conditions whose operands it nulls out. It then counts the remaining select columns and appends
 * one aliased column per function in the chain, holding that function's first argument. The
 * argument helpers read position 0 (source value), 1 (root path or delimiter, constant) and 2
 * (flags, constant), and the cursor classes call them.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
  // Common functions for CrossApply subqueries.
  internal sealed class CrossApplyRewriter
  {
    /// <summary>
    /// Modifier used on a cloned parser: a cross-apply column visits to null, and the condition
    /// handlers below turn null operands into removed conditions.
    /// </summary>
    private sealed class CrossApplyStripper : SqlModifier
    {
      private SqlCrossApply crossApply;

      protected override SqlTable Visit(SqlTable table)
      {
        if (table.HasCrossApply())
        {
          crossApply = table.GetCrossApply();
          // Rebuilds the table from its own getters with null as the last argument; GetCrossApply
          // is the only getter whose value is not passed on.
          return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), null);
        }
        return table;
      }

      protected override SqlConditionNode Visit(SqlConditionNode node)
      {
        if (node is SqlCondition)
        {
          return VisitCondition((SqlCondition) node);
        }
        if (node is SqlConditionInSelect)
        {
          SqlConditionInSelect inSelect = (SqlConditionInSelect) node;
          // An IN-subquery condition is dropped when its left side visits to null; the subquery on
          // the right is kept as it is.
          SqlExpression left = Visit(inSelect.GetLeft());
          if (left == null)
            return null;
          if (left != inSelect.GetLeft())
            return new SqlConditionInSelect(left, inSelect.GetRightQuery(), inSelect.IsAll(), inSelect.GetOperator());
        }
        else if (node is SqlCriteria)
        {
          SqlCriteria criteria = (SqlCriteria) node;
          SqlExpression left = Visit(criteria.GetLeft());
          // Without a right side only the left operand matters; with one, losing either operand
          // drops the criteria, while the escape is not checked for null.
          if (criteria.GetRight() == null)
          {
            if (left == null)
              return null;
            if (left != criteria.GetLeft())
              return new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), null, criteria.GetEscape());
          }
          else
          {
            SqlExpression right = Visit(criteria.GetRight());
            SqlExpression escape = Visit(criteria.GetEscape());
            if (left == null || right == null)
              return null;
            if (left != criteria.GetLeft() || right != criteria.GetRight() || escape != criteria.GetEscape())
              return new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right, escape);
          }
        }
        // Unchanged nodes and node kinds not handled above go to the base visitor.
        return base.Visit(node);
      }

      /// <summary>
      /// Under And a removed side leaves the other standing, e.g. a = 1 AND ca.x = 'y' becomes a =
      /// 1 if the second side visits to null; under any other operator a removed side removes the
      /// whole condition, since dropping one branch of an Or would narrow the result. Both sides
      /// null under And also returns null.
      /// </summary>
      private SqlConditionNode VisitCondition(SqlCondition condition)
      {
        SqlExpression left = Visit(condition.GetLeft());
        SqlExpression right = Visit(condition.GetRight());
        if ((left == null || right == null) && condition.GetLogicOp() != SqlLogicalOperator.And)
          return null;
        if (left == null)
          return right as SqlConditionNode;
        if (right == null)
          return left as SqlConditionNode;
        // Returning the same instance tells callers, which compare by reference, that nothing
        // needs rebuilding.
        if (left == condition.GetLeft() && right == condition.GetRight())
          return condition;
        return new SqlCondition(left, condition.GetLogicOp(), right);
      }

      protected override SqlColumn Visit(SqlColumn column)
      {
        if (IsCrossApplyColumn(column))
          return null;
        return column;
      }

      private bool IsCrossApplyColumn(SqlColumn column)
      {
        if (column is SqlGeneralColumn)
        {
          SqlCrossApply active = GetActiveCrossApply();
          if (active != null)
          {
            return active.DeclaresColumn(column, true);
          }
        }
        return false;
      }

      /// <summary>
      /// Prefers the cross apply still attached to the statement's table and falls back to the one
      /// recorded in Visit(SqlTable) once the table no longer carries it.
      /// </summary>
      private SqlCrossApply GetActiveCrossApply()
      {
        SqlCrossApply current = _statement.GetTable().GetCrossApply();
        return current != null ? current : crossApply;
      }
    }

    public static SqlExpression GetFirstArgument(SqlCrossApply crossApply)
    {
      SqlExpression SqlExpression = GetArgument(crossApply, 0);
      return SqlExpression;
    }

    // Arg 1 is the RootPath, constant
    public static string GetRootPathArgument(SqlCrossApply crossApply)
    {
      SqlExpression SqlExpression = GetArgument(crossApply, 1);
      // Fewer than two arguments gives null, which the cursors replace with their own defaults; a
      // non-constant argument throws, naming the function.
      if (SqlExpression != null)
      {
        if (!SqlExpression.IsEvaluatable())
          throw ExceptionFactory.M("SqlException", "Argument '{0}' to table-valued function '{1}' must be a constant expression.", new Object[] { "RootPath", GetFunctionName(crossApply) });
        SqlValue val = SqlExpression.Evaluate();
        return val.GetValueAsString("");
      }
      return null;
    }

    public static int GetFlagsArgument(SqlCrossApply crossApply)
    {
      // A missing argument gives 0, which XmlPathCursor treats as using both lookup modes.
      SqlExpression SqlExpression = GetArgument(crossApply, 2);
      if (SqlExpression != null)
      {
        if (!SqlExpression.IsEvaluatable())
          throw ExceptionFactory.M("SqlException", "Argument '{0}' to table-valued function '{1}' must be a constant expression.", new Object[] { "Flags", GetFunctionName(crossApply) });
        SqlValue val = SqlExpression.Evaluate();
        return val.GetValueAsInt(0);
      }
      return 0;
    }

    public static SqlExpression GetArgument(SqlCrossApply crossApply, int index)
    {
      SqlFormulaColumn tableValuedFunction = crossApply.GetTableValuedFunction();
      // An index at or past the parameter count gives null, so optional arguments read as absent.
      if (tableValuedFunction.GetParameters().Size() > index)
        return tableValuedFunction.GetParameters().Get(index);
      return null;
    }

    public static String GetFunctionName(SqlCrossApply crossApply)
    {
      SqlFormulaColumn tableValuedFunction = crossApply.GetTableValuedFunction();
      return tableValuedFunction.GetFullName();
    }

    /// <summary>
    /// columnCount is an out slot: element 0 receives the number of select columns left after
    /// stripping and before the __ca__ columns are added, which marks where those columns begin.
    /// The stripper works on a clone, so the original query still carries the cross-apply chain
    /// read below.
    /// </summary>
    public static SQLQuery RewriteCrossApplyQuery(SQLQuery query, int[] columnCount)
    {
      SqlParser sqlParser = (SqlParser) query.GetQuery().Clone();
      SqlModifier SqlModifier = new CrossApplyStripper();
      SqlModifier.Modify(sqlParser);
      columnCount[0] = sqlParser.GetSelect().GetColumns().Size();
      sqlParser = AppendCrossApplyColumns(query.GetQuery(), sqlParser);
      // The rebuilt query keeps the original's command type, batch id and settings; null goes in
      // the third constructor slot.
      SQLQuery SQLQuery = new SQLQuery(sqlParser, query.GetCommandType(), null, query.GetBatchId());
      SQLQuery.SetSettings(query.GetSettings());
      return SQLQuery;
    }

    /// <summary>
    /// Walks the chain from the original table's cross apply through each one's own GetCrossApply,
    /// e.g. two chained functions add __ca__1 and __ca__2 holding their first arguments in chain
    /// order.
    /// </summary>
    private static SqlParser AppendCrossApplyColumns(SqlParser original, SqlParser modified)
    {
      SqlQueryStatement sqlQueryStatement = modified.GetSelect();
      SqlCrossApply sqlCrossApply = original.GetSelect().GetTable().GetCrossApply();
      SqlCollection < SqlColumn > collection = sqlQueryStatement.GetColumns();
      for (int i = 1; sqlCrossApply != null; ++i)
      {
        SqlExpression argument = GetFirstArgument(sqlCrossApply);
        if (argument == null)
        {
          throw ExceptionFactory.M("SqlException", "Table-valued function '{0}' requires a column reference as the first argument.", new Object[] { });
        }
        SqlColumn SqlColumn = CreateAliasedColumn(argument, "__ca__" + i);
        collection.Add(SqlColumn);
        sqlCrossApply = sqlCrossApply.GetCrossApply();
      }
      sqlQueryStatement.SetColumns(collection);
      SqlParser SqlParser = new SqlParser(sqlQueryStatement);
      return SqlParser;
    }

    /// <summary>
    /// Rebuilds the argument as a select column of the matching kind under the alias, reusing its
    /// table, name, parameters or inner expression; column kinds are tested before bare expression
    /// kinds, and any other type throws.
    /// </summary>
    private static SqlColumn CreateAliasedColumn(SqlExpression expression, string alias)
    {
      if (expression is SqlGeneralColumn)
      {
        SqlGeneralColumn generalColumn = (SqlGeneralColumn) expression;
        return new SqlGeneralColumn(generalColumn.GetTable(), generalColumn.GetColumnName(), alias);
      }
      else if (expression is SqlConstantColumn)
      {
        SqlConstantColumn constantColumn = (SqlConstantColumn) expression;
        return new SqlConstantColumn(alias, (SqlValueExpression) constantColumn.GetExpr());
      }
      else if (expression is SqlFormulaColumn)
      {
        SqlFormulaColumn formulaColumn = (SqlFormulaColumn) expression;
        return new SqlFormulaColumn(formulaColumn.GetColumnName(), alias, formulaColumn.GetParameters(), formulaColumn.GetOverClause());
      }
      else if (expression is SqlOperationColumn)
      {
        SqlOperationColumn operationColumn = (SqlOperationColumn) expression;
        return new SqlOperationColumn(alias, (SqlOperationExpression) operationColumn.GetExpr());
      }
      else if (expression is SqlOperationExpression)
      {
        SqlOperationExpression operation = (SqlOperationExpression) expression;
        return new SqlOperationColumn(alias, operation);
      }
      else if (expression is SqlValueExpression)
      {
        SqlValueExpression valueExpression = (SqlValueExpression) expression;
        return new SqlConstantColumn(alias, valueExpression);
      }
      else if (expression is SqlSubQueryExpression)
      {
        SqlSubQueryExpression subQuery = (SqlSubQueryExpression) expression;
        return new SqlSubQueryColumn(alias, subQuery);
      }
      throw ErrorFactory.o("simplifyCrossApplyQuery", "Invalid expression type", new Object[] { });
    }
  }
}
