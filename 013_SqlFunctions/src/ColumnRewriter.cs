using EvdeFen.Sql;

namespace SqlFunctions {
/// <summary>
/// Rewrites the select list so that only columns the server can evaluate remain; any other formula
/// is replaced by the columns it is built from.
/// </summary>
internal sealed class ColumnRewriter : SqlModifier {
  private readonly IFunctionResolver functionResolver;
  private readonly string tableName;
  private readonly SqlParser parser;
  private SqlCollection<SqlColumn> baseColumns;
  private readonly bool removeDuplicates;
  public ColumnRewriter(IFunctionResolver resolver, SqlParser sqlParser, bool dedupe) {
    functionResolver = resolver;
    parser = sqlParser;
    tableName = parser.GetStatement().GetTableName();
    removeDuplicates = dedupe;
    // Runs in the constructor, so the base columns reflect the statement as it was when the
    // rewriter was created.
    CollectBaseColumns();
  }
  public ColumnRewriter(IFunctionResolver resolver, SqlParser sqlParser) : this(resolver, sqlParser, true) {
  }
  /// <summary>
  /// Gathers the plain and constant columns of the statement; these become the lookup set passed on
  /// during extraction.
  /// </summary>
  private void CollectBaseColumns() {
    baseColumns = new SqlCollection<SqlColumn>();
    foreach (SqlColumn column in this.parser.GetStatement().GetColumns()) {
      if (column is SqlGeneralColumn) {
        baseColumns.Add(column);
      }
      else if (column is SqlConstantColumn) {
        baseColumns.Add(column);
      }
    }
  }
  /// <summary>
  /// A tree is pushable only when every leaf is; one formula the resolver rejects anywhere below
  /// makes the whole expression non-pushable.
  /// </summary>
  private bool IsPushable(SqlExpression expression, IFunctionResolver resolver) {
    if (expression is SqlGeneralColumn) {
      return true;
    }
    if (expression is SqlConstantColumn) {
      return true;
    }
    if (expression is SqlValueExpression) {
      return true;
    }
    if (expression is SqlOperationColumn) {
      SqlOperationColumn operationColumn = (SqlOperationColumn)expression;
      // The cast assumes that an operation column always wraps an operation expression; anything
      // else throws InvalidCastException.
      SqlOperationExpression operation = (SqlOperationExpression)operationColumn.GetExpr();
      return IsPushable(operation.GetLeft(), resolver) && IsPushable(operation.GetRight(), resolver);
    }
    if (expression is SqlCondition) {
      SqlCondition condition = (SqlCondition)expression;
      return IsPushable(condition.GetLeft(), resolver) && IsPushable(condition.GetRight(), resolver);
    }
    if (expression is SqlConditionNot) {
      SqlConditionNot notCondition = (SqlConditionNot)expression;
      return IsPushable(notCondition.GetCondition(), resolver);
    }
    if (expression is SqlCriteria) {
      return IsPushable(((SqlCriteria)expression).GetLeft(), resolver) && IsPushable(((SqlCriteria)expression).GetRight(), resolver);
    }
    // Expression kinds not listed above count as pushable, so only formula columns can ever be
    // rejected.
    if (!(expression is SqlFormulaColumn)) {
      return true;
    }
    SqlFormulaColumn formula = (SqlFormulaColumn)expression;
    if (!resolver.IsServerSideFunction(tableName, formula)) {
      return false;
    }
    return true;
  }
  /// <summary>
  /// Changes only the column clause. When no column is broken apart, the original collection is
  /// returned unchanged, even if duplicates were skipped.
  /// </summary>
  protected override SqlCollection<TColumn> Visit<TColumn>(SqlCollection<TColumn> columns) {
    if (_clause != SqlModifier.CLAUSE_TYPE.COLUMNS) {
      return columns;
    }
    SqlCollection<TColumn> result = new SqlCollection<TColumn>();
    bool changed = false;
    SqlCollection<SqlColumn> matches = new SqlCollection<SqlColumn>();
    foreach (TColumn column in columns) {
      bool keep = false;
      // Non-formula columns, recognised aggregations and server-side formulas are kept as written.
      // Only the remaining formulas get decomposed.
      if (!(column is SqlFormulaColumn)) {
        keep = true;
      }
      if (!keep && column is SqlFormulaColumn && SqlUtilities.IsKnownAggragation(((SqlColumn)(object)column).GetColumnName())) {
        keep = true;
      }
      if (!keep && IsPushable((SqlExpression)(object)column, functionResolver)) {
        keep = true;
      }
      if (keep) {
        if (removeDuplicates) {
          // The comparer is one shared instance with mutable state, so set the target right before
          // each lookup; this makes the method non-reentrant.
          comparer.SetTarget((SqlColumn)(object)column);
          matches.Clear();
          SqlUtilities.FetchElement<SqlColumn>((SqlCollection<SqlColumn>)(object)result, matches, this.comparer);
          // Added only when no equal column is already in the result, so with dedupe the first
          // occurrence wins and the order is kept.
          if (0 == matches.Size()) {
            result.Add(column);
          }
        }
        else {
          result.Add(column);
        }
        continue;
      }
      // Replaces a formula the server cannot evaluate with its base columns. For example, F(a, b +
      // a) gives a, b and a, which dedupe reduces to a and b.
      SqlCollection<SqlColumn> extracted = ExtractColumns((SqlExpression)(object)column, baseColumns, functionResolver);
      foreach (SqlColumn part in extracted) {
        if (removeDuplicates) {
          comparer.SetTarget(part);
          matches.Clear();
          SqlUtilities.FetchElement<SqlColumn>((SqlCollection<SqlColumn>)(object)result, matches, this.comparer);
          if (0 == matches.Size()) {
            result.Add((TColumn)(object)part);
          }
        }
        else {
          result.Add((TColumn)(object)part);
        }
      }
      // Marks the result as changed even when the formula contributes no columns, so the select
      // list can shrink this way.
      changed = true;
    }
    if (!changed) {
      return columns;
    }
    return result;
  }
  /// <summary>
  /// Walks a formula down to pushable leaf columns; parts that come from either operand or from a
  /// condition are passed through V along with the available columns.
  /// </summary>
  private SqlCollection<SqlColumn> ExtractColumns(SqlExpression expression, SqlCollection<SqlColumn> available, IFunctionResolver resolver) {
    SqlCollection<SqlColumn> result = new SqlCollection<SqlColumn>();
    // A pushable column is taken whole and is not broken down further.
    if (expression is SqlColumn && IsPushable(expression, resolver)) {
      result.Add((SqlColumn)expression);
      return result;
    }
    else if (expression is SqlFormulaColumn) {
      SqlFormulaColumn formula = (SqlFormulaColumn)expression;
      foreach (SqlExpression parameter in formula.GetParameters()) {
        SqlCollection<SqlColumn> parts = ExtractColumns(parameter, available, resolver);
        foreach (SqlColumn part in parts) {
          result.Add(part);
        }
      }
      return result;
    }
    else {
      if (expression is SqlOperationColumn) {
        expression = ((SqlOperationColumn)expression).GetExpr();
      }
      if (expression is SqlOperationExpression) {
        SqlOperationExpression operation = (SqlOperationExpression)expression;
        SqlCollection<SqlColumn> leftParts = ExtractColumns(operation.GetLeft(), available, resolver);
        foreach (SqlColumn part in leftParts) {
          result.Add(global::ColumnRewriter.V(part, available));
        }
        SqlExpression right = operation.GetRight();
        SqlCollection<SqlColumn> rightParts = ExtractColumns(right, available, resolver);
        foreach (SqlColumn part in rightParts) {
          result.Add(global::ColumnRewriter.V(part, available));
        }
        return result;
      }
      else if (expression is SqlGeneralColumn) {
        result.Add(global::ColumnRewriter.V((SqlColumn)(SqlGeneralColumn)expression, available));
        return result;
      }
      else if (expression is SqlCriteria) {
        SqlCollection<SqlColumn> parts = ExtractColumns(((SqlCriteria)expression).GetLeft(), available, resolver);
        foreach (SqlColumn part in parts) {
          result.Add(global::ColumnRewriter.V(part, available));
        }
        parts = ExtractColumns(((SqlCriteria)expression).GetRight(), available, resolver);
        foreach (SqlColumn part in parts) {
          result.Add(global::ColumnRewriter.V(part, available));
        }
        return result;
      }
      else if (expression is SqlCondition) {
        SqlCollection<SqlColumn> parts = ExtractColumns(((SqlCondition)expression).GetLeft(), available, resolver);
        foreach (SqlColumn part in parts) {
          result.Add(global::ColumnRewriter.V(part, available));
        }
        parts = ExtractColumns(((SqlCondition)expression).GetRight(), available, resolver);
        foreach (SqlColumn part in parts) {
          result.Add(global::ColumnRewriter.V(part, available));
        }
        return result;
      }
      else if (expression is SqlConditionNot) {
        SqlCollection<SqlColumn> parts = ExtractColumns(((SqlConditionNot)expression).GetCondition(), available, resolver);
        foreach (SqlColumn part in parts) {
          result.Add(global::ColumnRewriter.V(part, available));
        }
        return result;
      }
      else {
        // Constants and unrecognised expressions contribute no columns.
        return result;
      }
    }
  }
  /// <summary>
  /// Matches only plain columns whose alias and name are equal ignoring case and whose tables
  /// either are both absent or agree on alias and name; every other pair counts as different.
  /// </summary>
  private sealed class ColumnKeyComparer<TColumn> : ISqlElementComparable<TColumn> where TColumn : SqlColumn {
    private SqlColumn target;
    public void SetTarget(SqlColumn column) {
      this.target = column;
    }
    public int CompareTo(TColumn other) {
      // -1 means no match; the comparer never orders columns, it only tests for equality.
      if (null == other || null == this.target) {
        return -1;
      }
      if (!(other is SqlGeneralColumn)) {
        return -1;
      }
      if (!Utilities.EqualsIgnoreCase(this.target.GetAlias(), other.GetAlias())) {
        return -1;
      }
      if (!Utilities.EqualsIgnoreCase(this.target.GetColumnName(), other.GetColumnName())) {
        return -1;
      }
      if (this.target.GetTable() == null && other.GetTable() == null) {
        return 0;
      }
      if (this.target.GetTable() != null && other.GetTable() != null && Utilities.EqualsIgnoreCase(this.target.GetTable().GetAlias(), other.GetTable().GetAlias()) && Utilities.EqualsIgnoreCase(this.target.GetTable().GetName(), other.GetTable().GetName())) {
        return 0;
      }
      return -1;
    }
  }
  private readonly ColumnRewriter.ColumnKeyComparer<SqlColumn> comparer = new ColumnRewriter.ColumnKeyComparer<SqlColumn>();
}
}
