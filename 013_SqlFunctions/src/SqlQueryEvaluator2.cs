/*
 * Decides how much of a SQL query the connected data source can run, reporting Complete, Partial
 * or None. SetConnection must come first: it reads each capability as a reserved keyword of the
 * connection into the Supports* flags and the criteria mode. CanExecute then resets the shared
 * CurrentQuery, result and unsupportedElements fields and walks the select statement. Each
 * Is*Supported check that fails downgrades that single shared result through UpdateResultInfo.
 * Unions recurse into both sides and write into that same result object.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
internal class SqlQueryEvaluator2 : IQueryEvaluation
{
  /// <summary>
  /// Capability flags filled by InitializeCapabilities; they stay false until SetConnection runs,
  /// so every feature they guard is then treated as unsupported.
  /// </summary>
  protected bool SupportsCount;
  protected bool SupportsAvg;
  protected bool SupportsMax;
  protected bool SupportsMin;
  protected bool SupportsSum;
  protected bool SupportsCountDistinct;
  protected bool SupportsStdev;
  protected bool SupportsStdevp;
  protected bool SupportsVar;
  protected bool SupportsVarp;
  protected bool SupportsLeftJoin;
  protected bool SupportsRightJoin;
  protected bool SupportsFullJoin;
  protected bool SupportsInnerJoin;
  protected bool SupportsCrossJoin;
  protected bool SupportsNaturalJoin;
  protected bool SupportsCommaJoin;
  protected bool SupportsSubQueries;
  protected bool SupportsHaving;
  protected bool SupportsOrderBy;
  protected bool SupportsGroupBy;
  protected bool SupportsLimit;
  protected bool SupportsOffset;
  /// <summary>
  /// Criteria mode compared case-insensitively with PartialMode and NoFormulaMode; it decides how
  /// WHERE clauses are judged.
  /// </summary>
  protected string CapabilityCriteria;
  protected IDataConnection DataConnection;
  /// <summary>
  /// Set by EvaluateQuery and read by IsColumnSupported and IsExpressionSupported to obtain a
  /// function resolver for the parsed statement.
  /// </summary>
  protected SQLQuery CurrentQuery;
  /// <summary>
  /// One result per evaluation, shared by recursive EvaluateStatement calls so union branches
  /// downgrade the same verdict.
  /// </summary>
  private QueryEvaluationResult result;
  private ItemList<object> unsupportedElements;

  public virtual IQueryEvaluationResult CanExecute(SQLQuery query)
  {
    // Evaluation writes instance fields, so concurrent calls on one evaluator are serialized here.
    lock (this)
    {
      if (DataConnection is ConnectionBase)
      {
        ConnectionBase connection = (ConnectionBase)DataConnection;
        // For a ConnectionBase, the query's columns are first restricted using the connection's
        // extension columns before being judged.
        return this.EvaluateQuery(DataHelper.RestrictQueryColumns(query, connection.GetExtensionColumns()));
      }

      return this.EvaluateQuery(query);
    }
  }

  public virtual void SetConnection(IDataConnection connection)
  {
    DataConnection = connection;
    // Capabilities are recomputed whenever the connection changes.
    InitializeCapabilities();
  }

  public IDataConnection GetConnection()
  {
    IDataConnection connection = DataConnection;
    return connection;
  }

  protected internal virtual IQueryEvaluationResult EvaluateStatement(SqlQueryStatement statement)
  {
    if (statement is SqlSelectUnionStatement)
    {
      // Unions and SELECT INTO are set to None. Because None can never be raised, the whole query
      // ends as None even though both branches are still walked and may add more downgrades.
      result.UpdateResultInfo(ResultInfo.None);
      SqlSelectUnionStatement union = (SqlSelectUnionStatement)statement;
      EvaluateStatement(union.GetLeft());
      EvaluateStatement(union.GetRight());
    }
    else if (statement is SqlSelectIntoStatement)
    {
      result.UpdateResultInfo(ResultInfo.None);
    }

    // Every column is checked with no early exit, so a single unsupported column is enough to make
    // the result Partial.
    foreach (SqlColumn column in statement.GetColumns())
    {
      if (!this.IsColumnSupported(column))
      {
        result.UpdateResultInfo(ResultInfo.Partial);
      }
    }

    // A select is judged by its FROM table list, and any other statement by its single table.
    if (statement is SqlSelectStatement)
    {
      foreach (SqlTable table in ((SqlSelectStatement)statement).GetTables())
      {
        if (!IsTableSupported(table))
        {
          result.UpdateResultInfo(ResultInfo.Partial);
        }
      }
    }
    else
    {
      if (!IsTableSupported(statement.GetTable()))
      {
        result.UpdateResultInfo(ResultInfo.Partial);
      }
    }

    SqlCollection<SqlJoin> joins = statement.GetJoins();
    if (joins != null)
    {
      foreach (SqlJoin join in joins)
      {
        if (!IsJoinSupported(join))
        {
          result.UpdateResultInfo(ResultInfo.Partial);
          // Stops at the first unsupported join, since further failures could only set the same
          // Partial again.
          break;
        }
      }
    }

    if (statement is SqlSelectStatement)
    {
      SqlCollection<SqlTable> tables = ((SqlSelectStatement)statement).GetTables();
      // A multi-table FROM is marked Partial when SupportsCommaJoin is false, as in the join check
      // above.
      if (tables != null && tables.Size() > 1 && !SupportsCommaJoin)
      {
        result.UpdateResultInfo(ResultInfo.Partial);
      }
    }

    if (statement.GetCriteria() != null)
    {
      // In Partial mode any WHERE clause makes the result Partial outright. The condition is still
      // walked, but its return value is ignored.
      if (Utilities.EqualsIgnoreCase(PartialMode, CapabilityCriteria))
      {
        result.UpdateResultInfo(ResultInfo.Partial);
        IsConditionSupported(statement.GetCriteria());
      }
      else
      {
        // In any other mode the result becomes Partial only when the condition check fails.
        if (!IsConditionSupported(statement.GetCriteria()))
        {
          result.UpdateResultInfo(ResultInfo.Partial);
        }
      }
    }

    if (statement.GetGroupBy() != null)
    {
      foreach (SqlExpression expression in statement.GetGroupBy())
      {
        if (!this.IsGroupBySupported(expression))
        {
          result.UpdateResultInfo(ResultInfo.Partial);
        }
      }
    }

    if (statement is SqlSelectStatement)
    {
      if (!IsHavingSupported(((SqlSelectStatement)statement).GetHavingClause()))
      {
        result.UpdateResultInfo(ResultInfo.Partial);
      }
    }

    if (statement.GetOrderBy() != null)
    {
      foreach (SqlOrderSpec orderSpec in statement.GetOrderBy())
      {
        if (!IsOrderSupported(orderSpec))
        {
          result.UpdateResultInfo(ResultInfo.Partial);
        }
      }
    }

    if (statement.GetLimitExpr() != null)
    {
      if (!IsLimitSupported(statement.GetLimitExpr()))
      {
        result.UpdateResultInfo(ResultInfo.Partial);
      }
    }

    if (statement.GetOffsetExpr() != null)
    {
      if (!IsOffsetSupported(statement.GetOffsetExpr()))
      {
        result.UpdateResultInfo(ResultInfo.Partial);
      }
    }

    // Unsupported elements are attached only when the verdict is exactly Partial, not None.
    if (result.GetResultInfo() == ResultInfo.Partial)
    {
      result.SetUnsupportedElements(unsupportedElements);
    }

    // Returns the shared result object; recursive calls for union branches return that same
    // object, so their values are discarded.
    return result;
  }

  protected internal virtual bool IsJoinSupported(SqlJoin join)
  {
    bool supported;
    // Each join type maps to its own flag; an unlisted type counts as unsupported.
    switch (join.GetJoinType())
    {
      case JoinType.LEFT:
        supported = SupportsLeftJoin;
        break;
      case JoinType.RIGHT:
        supported = SupportsRightJoin;
        break;
      case JoinType.FULL:
        supported = SupportsFullJoin;
        break;
      case JoinType.INNER:
        supported = SupportsInnerJoin;
        break;
      case JoinType.CROSS:
        supported = SupportsCrossJoin;
        break;
      case JoinType.NATURAL:
        supported = SupportsNaturalJoin;
        break;
      case JoinType.COMMA:
        supported = SupportsCommaJoin;
        break;
      default:
        supported = false;
        break;
    }

    return supported;
  }

  protected internal virtual bool IsColumnSupported(SqlColumn column)
  {
    // Formula columns are matched case-insensitively by name against the aggregate flags. For
    // example, "count" with SupportsCount false returns false, and COUNT and COUNT_BIG share that
    // one flag.
    if (column is SqlFormulaColumn)
    {
      string name = column.GetColumnName();
      if (!SupportsCount && (Utilities.EqualsIgnoreCase("COUNT", name) || Utilities.EqualsIgnoreCase("COUNT_BIG", name)))
      {
        return false;
      }

      if (!SupportsAvg && Utilities.EqualsIgnoreCase("AVG", name))
      {
        return false;
      }

      if (!SupportsMax && Utilities.EqualsIgnoreCase("MAX", name))
      {
        return false;
      }

      if (!SupportsMin && Utilities.EqualsIgnoreCase("MIN", name))
      {
        return false;
      }

      if (!SupportsSum && Utilities.EqualsIgnoreCase("SUM", name))
      {
        return false;
      }

      if (!SupportsCountDistinct && Utilities.EqualsIgnoreCase("COUNT_DISTINCT", name))
      {
        return false;
      }

      if (!SupportsStdev && Utilities.EqualsIgnoreCase("STDEV", name))
      {
        return false;
      }

      if (!SupportsStdevp && Utilities.EqualsIgnoreCase("STDEVP", name))
      {
        return false;
      }

      if (!SupportsVar && Utilities.EqualsIgnoreCase("VAR", name))
      {
        return false;
      }

      if (!SupportsVarp && Utilities.EqualsIgnoreCase("VARP", name))
      {
        return false;
      }

      // When a resolver exists, the name must resolve to a registered function that is not an
      // AggregateFunction. A lookup that throws or returns null also fails. This check runs after
      // the flag checks above, so a name can pass its flag and still fail here.
      if (DataConnection != null)
      {
        IFunctionResolver resolver = DataConnection.GetFunctionResolver(CurrentQuery.GetQuery().GetStatement());
        if (resolver != null)
        {
          IFunction function;
          try
          {
            function = resolver.GetRegisteredFunction(column.GetColumnName(), 2);
          }
          catch
          {
            function = null;
          }

          if (function == null || function is AggregateFunction)
          {
            return false;
          }
        }
      }

      // Only parameters that are themselves formula columns are checked recursively; other
      // parameters do not affect the outcome.
      foreach (SqlExpression parameter in ((SqlFormulaColumn)column).GetParameters())
      {
        if (parameter is SqlFormulaColumn && !this.IsColumnSupported((SqlColumn)parameter))
        {
          return false;
        }
      }

      return true;
    }

    // Subquery columns follow SupportsSubQueries, general columns always pass, and any other
    // column type fails.
    if (column is SqlSubQueryColumn)
    {
      return SupportsSubQueries;
    }

    if (column is SqlGeneralColumn)
    {
      return true;
    }

    return false;
  }

  protected internal virtual bool IsTableSupported(SqlTable table)
  {
    // Nested-query and function-value tables are rejected whatever the flags say.
    if (table.IsNestedQueryTable())
    {
      return false;
    }

    if (table.IsFunctionValueTable())
    {
      return false;
    }

    return true;
  }

  protected internal virtual bool IsConditionSupported(SqlExpression expression)
  {
    // Both sides are evaluated before the results are combined, so the recursion reaches the whole
    // tree even after one side fails.
    if (expression is SqlCondition)
    {
      SqlCondition condition = (SqlCondition)expression;
      bool leftSupported = IsConditionSupported(condition.GetLeft());
      bool rightSupported = IsConditionSupported(condition.GetRight());
      return leftSupported && rightSupported;
    }

    if (expression is SqlConditionNot)
    {
      return IsConditionSupported(((SqlConditionNot)expression).GetCondition());
    }

    if (expression is SqlConditionExists)
    {
      return SupportsSubQueries;
    }

    if (expression is SqlConditionInSelect)
    {
      // An IN subquery whose own table is a nested query is rejected even when subqueries are
      // supported.
      if (((SqlConditionInSelect)expression).GetRightQuery().GetTable().IsNestedQueryTable())
      {
        return false;
      }

      return SupportsSubQueries;
    }

    // Plain comparisons have their operands inspected only in NoFormula mode; in any other mode
    // they fall through and pass.
    if (expression is SqlCriteria && Utilities.EqualsIgnoreCase(NoFormulaMode, CapabilityCriteria))
    {
      SqlCriteria criteria = (SqlCriteria)expression;
      bool leftSupported = IsExpressionSupported(criteria.GetLeft());
      bool rightSupported = IsExpressionSupported(criteria.GetRight());
      return leftSupported && rightSupported;
    }

    return true;
  }

  protected internal virtual bool IsExpressionSupported(SqlExpression expression)
  {
    if (expression is SqlFormulaColumn)
    {
      SqlFormulaColumn formula = (SqlFormulaColumn)expression;
      if (DataConnection != null)
      {
        IFunctionResolver resolver = DataConnection.GetFunctionResolver(CurrentQuery.GetQuery().GetStatement());
        if (resolver != null)
        {
          IFunction function = null;
          try
          {
            function = resolver.GetRegisteredFunction(formula.GetColumnName(), 2);
          }
          catch
          {
            function = null;
          }

          if (function == null || function is AggregateFunction)
          {
            return false;
          }
        }
      }

      foreach (SqlExpression parameter in formula.GetParameters())
      {
        // Each parameter goes through IsConditionSupported and IsExpressionSupported, so a nested
        // condition, function or subquery is judged by its own rules.
        if (expression is SqlFormulaColumn && (!IsConditionSupported(parameter) || !IsExpressionSupported(parameter)))
        {
          return false;
        }
      }

      return true;
    }

    // Subquery expressions follow SupportsSubQueries; any other expression, such as a literal or
    // plain column, passes.
    if (expression is SqlSubQueryExpression)
    {
      return SupportsSubQueries;
    }

    return true;
  }

  protected internal virtual bool IsHavingSupported(SqlConditionNode condition)
  {
    // A missing HAVING clause never downgrades the result.
    if (condition == null)
    {
      return true;
    }

    if (!SupportsHaving)
    {
      return false;
    }

    return IsConditionSupported(condition);
  }

  /// <summary>
  /// ORDER BY, GROUP BY and LIMIT items are judged only by their flag; the item itself is not
  /// inspected.
  /// </summary>
  protected internal virtual bool IsOrderSupported(SqlOrderSpec orderSpec)
  {
    bool supported = SupportsOrderBy;
    return supported;
  }

  protected internal virtual bool IsGroupBySupported(SqlExpression expression)
  {
    bool supported = SupportsGroupBy;
    return supported;
  }

  protected internal virtual bool IsLimitSupported(SqlExpression expression)
  {
    bool supported = SupportsLimit;
    return supported;
  }

  protected internal virtual bool IsOffsetSupported(SqlExpression expression)
  {
    // An offset that evaluates to an int below zero is accepted regardless of SupportsOffset. A
    // conversion that throws falls through to the flag. For example, with SupportsOffset false,
    // OFFSET -1 returns true and OFFSET 10 returns false.
    if (expression != null && expression.IsEvaluatable())
    {
      SqlValue value = expression.Evaluate();
      try
      {
        int offset = value.GetValueAsInt(-1);
        if (offset < 0)
        {
          return true;
        }
      }
      catch (Exception)
      {
      }
    }

    return SupportsOffset;
  }

  protected internal virtual bool HasCapability(string capability)
  {
    // A capability counts as present when the connection reports it as a reserved keyword. Any
    // other connection type has no capabilities at all.
    if (DataConnection is ConnectionBase)
    {
      return ((ConnectionBase)DataConnection).IsReservedKeyword(capability);
    }

    return false;
  }

  protected internal virtual string[] GetSupportedCapabilities()
  {
    string[] capabilities = ProviderMetadata.GetOperators();
    return capabilities;
  }

  private IQueryEvaluationResult EvaluateQuery(SQLQuery query)
  {
    CurrentQuery = query;
    // Resets the shared state for this query. The None and fallback Complete returns below build
    // fresh results instead of using this one.
    result = new QueryEvaluationResult(ResultInfo.Complete);
    unsupportedElements = null;
    // Only command type 1 is parsed; any other type is reported Complete without inspection, as is
    // a parsed query without a select.
    if (query.GetCommandType() == 1)
    {
      SqlParser parser = query.GetQuery();
      if (parser.GetStatement() == null)
      {
        // A parser with no statement yields None.
        return new QueryEvaluationResult(ResultInfo.None);
      }

      if (parser.GetSelect() != null)
      {
        return EvaluateStatement(parser.GetSelect());
      }
    }

    return new QueryEvaluationResult(ResultInfo.Complete);
  }

  private void InitializeCapabilities()
  {
    // "aggs" turns on every aggregate except COUNT_DISTINCT, which needs its own keyword.
    bool aggregates = HasCapability("aggs");
    SupportsCount = aggregates || HasCapability("count");
    SupportsAvg = aggregates || HasCapability("avg");
    SupportsMax = aggregates || HasCapability("max");
    SupportsMin = aggregates || HasCapability("min");
    SupportsSum = aggregates || HasCapability("sum");
    SupportsCountDistinct = HasCapability("countdistinct");
    SupportsStdev = aggregates || HasCapability("stdev");
    SupportsStdevp = aggregates || HasCapability("stdevp");
    SupportsVar = aggregates || HasCapability("var");
    SupportsVarp = aggregates || HasCapability("varp");
    // "joins" turns on every join type, while "outerjoins" covers only left and right joins, not
    // full joins.
    bool joins = HasCapability("joins");
    bool outerJoins = HasCapability("outerjoins");
    SupportsLeftJoin = joins || outerJoins || HasCapability("leftjoins");
    SupportsRightJoin = joins || outerJoins || HasCapability("rightjoins");
    SupportsFullJoin = joins || HasCapability("fulljoins");
    SupportsInnerJoin = joins || HasCapability("innerjoins");
    SupportsCrossJoin = joins || HasCapability("crossjoins");
    SupportsNaturalJoin = joins || HasCapability("natualjoins");
    SupportsCommaJoin = joins || HasCapability("commajoins");
    SupportsSubQueries = HasCapability("subqueries");
    SupportsHaving = HasCapability("having");
    SupportsOrderBy = HasCapability("orderby");
    SupportsGroupBy = HasCapability("groupby");
    SupportsLimit = HasCapability("limit");
    SupportsOffset = HasCapability("offset");
    // The criteria mode comes from the connection's option or from the global configuration, with
    // Partial as the default in both cases.
    if (DataConnection is ConnectionBase)
    {
      CapabilityCriteria = ((ConnectionBase)DataConnection).GetOption(DbOptions.SQLCapabilityCriteria, PartialMode);
    }
    else
    {
      CapabilityCriteria = ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.SQLCapabilityCriteria, PartialMode);
    }
  }

  /// <summary>
  /// Values CapabilityCriteria is compared against.
  /// </summary>
  public static string FullMode = "Full";
  public static string PartialMode = "Partial";
  public static string NoFormulaMode = "NoFormula";
}
}
