/*
 * Rewrites parsed SQL statements through SqlModifier visitors, each overriding Visit for tables,
 * columns, conditions or expressions. CatalogSchemaRewriter rebuilds table references with a
 * chosen catalog and schema. ColumnRuleRewriter applies configurable per-column rules, chosen by
 * the clause the column sits in. RuleChainModifier runs a fixed chain of rewrite rules, and
 * ExpressionSimplifier hands complex expressions to ExpressionWrapper and reshapes IF and negated
 * aggregates. Normalizer runs a StatementNormalizer, folds any collected errors into one
 * LogException, and offers static helpers that resolve columns against a list of candidate
 * columns. Setters on the rewriters are meant to be called before Modify, since the visits read
 * the configured fields as they go.
 */
using System;
using System.Collections.Generic;
using System.Text;

using EvdeFen.Sql;


namespace SqlFunctions
{
  /// <summary>
  /// Replaces table references in the table clause with copies whose catalog and schema follow
  /// matchFlags and the defaults, and whose name is cut to maxNameLength when that is positive.
  /// Subquery columns are rewritten recursively with the same settings.
  /// </summary>
  internal sealed class CatalogSchemaRewriter : SqlModifier
  {
    public CatalogSchemaRewriter()
      : base()
    {
      // A non-positive length turns name truncation off; the constructor sets -1, so names are
      // kept whole.
      maxNameLength = -1;

      // Bit 4 keeps the catalog and bit 2 keeps the schema; with the default 7 both are kept, and
      // a null one is filled from its default.
      matchFlags = 7;

      defaultCatalog = null;

      defaultSchema = null;

      return;
    }

    /// <summary>
    /// Replaces the whole mask; a cleared bit makes Visit drop that part, e.g. mask 2 yields tables
    /// with no catalog.
    /// </summary>
    public void SetMatchFlags(int newMask)
    {
      matchFlags = newMask;

      return;
    }

    /// <summary>
    /// Used only for tables that carry no catalog of their own, and only while bit 4 of the mask is
    /// set.
    /// </summary>
    public void SetCatalog(String newCatalog)
    {
      defaultCatalog = newCatalog;

      return;
    }

    /// <summary>
    /// Used only for tables that carry no schema of their own, and only while bit 2 of the mask is
    /// set.
    /// </summary>
    public void SetSchema(String newSchema)
    {
      defaultSchema = newSchema;

      return;
    }

    protected override SqlTable Visit(SqlTable table)
    {
      // Only references in the table clause are rewritten; tables met elsewhere go straight to the
      // base visitor.
      if (_clause == CLAUSE_TYPE.TABLE)
      {
        String targetCatalog = null;
        String curCatalog = table.GetCatalog();

        // When the bit is clear targetCatalog stays null, so a table that has a catalog counts as
        // changed and loses it.
        if ((matchFlags & 4) > 0)
        {
          targetCatalog = curCatalog;

          if (targetCatalog == null)
          {
            targetCatalog = defaultCatalog;
          }
        }

        String targetSchema = null;
        String curSchema = table.GetSchema();

        // Same rule as for the catalog: with bit 2 clear the schema is dropped, and with it set a
        // missing schema takes defaultSchema.
        if ((matchFlags & 2) > 0)
        {
          targetSchema = curSchema;

          if (targetSchema == null)
          {
            targetSchema = defaultSchema;
          }
        }

        String curName = table.GetName();
        String targetName = curName;
        // Example: with maxNameLength 8, a table named "CustomerOrders" becomes "Customer".
        if (maxNameLength > 0)
        {
          if (targetName != null && targetName.Length > maxNameLength)
          {
            targetName = targetName.Substring(0, maxNameLength);
          }
        }

        bool isTableChanged = false;
        // A new SqlTable is built only when catalog, schema or name actually differ under
        // StringUtil.EqualsText, so unchanged tables keep their identity.
        if (!StringUtil.EqualsText(curCatalog, targetCatalog) || !StringUtil.EqualsText(curSchema, targetSchema) || !StringUtil.EqualsText(curName, targetName))
        {
          isTableChanged = true;
        }

        if (isTableChanged == true)
        {
          // When the table had no alias, its original name becomes the alias, so the rebuilt
          // reference still answers to the old name. Join, nested join, subquery, table-valued
          // function and cross apply are carried over unchanged.
          table = new SqlTable(targetCatalog, targetSchema, targetName, table.HasAlias() == true ? table.GetAlias() : curName, table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply());
        }
      }

      var modTable = base.Visit(table);

      return modTable;
    }

    protected override SqlColumn Visit(SqlColumn column)
    {
      // The subquery is cloned before rewriting, so when Modify reports no change the column and
      // its original query are kept untouched.
      if (column is SqlSubQueryColumn)
      {
        var query = (SqlQueryStatement)((SqlSubQueryExpression)column.GetExpr()).GetQuery().Clone();

        if (Modify(new SqlParser(query)) == true)
        {
          column = new SqlSubQueryColumn(column.GetAlias(), new SqlSubQueryExpression(query));
        }
      }

      var modColumn = base.Visit(column);

      return modColumn;
    }

    private int maxNameLength;
    private int matchFlags;
    private String defaultCatalog;
    private String defaultSchema;
  }


  /// <summary>
  /// Applies ColumnRule objects to columns. For each visited column, the rules that match its
  /// clause and resolved table are found first, then applied in the order they were added, each
  /// receiving the previous rule's output.
  /// </summary>
  internal sealed class ColumnRuleRewriter : SqlModifier
  {
    public ColumnRuleRewriter()
      : base()
    {
      rules = new List<ColumnRule>();

      return;
    }

    /// <summary>
    /// Matches in every clause. A null catalog, schema or table acts as a wildcard, while the field
    /// is always compared.
    /// </summary>
    public void AddQualifyRule(String srcCatalog, String srcSchema, String srcTable, String srcField, String targetField)
    {

      ColumnRule rule = new ColumnQualifyRule(srcCatalog, srcSchema, srcTable, srcField, targetField);
      rules.Add(rule);

      return;
    }

    /// <summary>
    /// Matches only in the select list. Any null part acts as a wildcard, so all nulls match every
    /// select-list column.
    /// </summary>
    public void AddColumnFilterRule(String targetCatalog, String targetSchema, String targetTable, String targetField)
    {

      ColumnRule rule = new ColumnFilterRule(targetCatalog, targetSchema, targetTable, targetField);
      rules.Add(rule);

      return;
    }

    protected override SqlColumn Visit(SqlColumn column)
    {
      // Applicability is decided once on the incoming column, so a rule that renames the column
      // does not change which later rules run.
      int clause = GetClauseKind(column);

      ColumnRule[] applicableRules = GetApplicableRules(clause, column);

      foreach (ColumnRule rule in applicableRules)
      {
        column = rule.RewriteColumn(column);
      }

      var modColumn = base.Visit(column);

      return modColumn;
    }

    /// <summary>
    /// Collects the rules whose Matches accepts the column, keeping insertion order.
    /// </summary>
    private ColumnRule[] GetApplicableRules(int clause, SqlColumn column)
    {
      List<ColumnRule> ret = new List<ColumnRule>();
      int ruleCnt = rules.Count;

      // The column's table qualifier, or null when it has none, is resolved through the statement.
      // When nothing resolves, rules are asked with null catalog, schema and table.
      SqlTable resolvedTable = _statement.GetResolvedTable(column.GetTable() == null ? null : column.GetTable().GetName());

      for (int i = 0; i < ruleCnt; i++)
      {
        ColumnRule rule = rules[i];

        if (((resolvedTable == null) && (rule.Matches(clause, null, null, null, column.GetColumnName()) == true)) ||
            ((resolvedTable != null) && (rule.Matches(clause, resolvedTable.GetCatalog(), resolvedTable.GetSchema(), resolvedTable.GetName(), column.GetColumnName()) == true)))
        {
          ret.Add(rule);
        }
      }

      return ret.ToArray();
    }

    /// <summary>
    /// Codes the clause as 1 select list, 3 criteria, 4 group by, 5 having, 6 order by, and 0 for
    /// anything else. Membership in the statement's select columns wins over the current clause.
    /// </summary>
    private int GetClauseKind(SqlColumn column)
    {
      int ret = 0;

      if(_statement.GetColumns().IndexOf(column) > -1)
      {
        ret = 1;
      }
      else if(_clause == CLAUSE_TYPE.CRITERIA)
      {
        ret = 3;
      }
      else if(_clause == CLAUSE_TYPE.ORDERBY)
      {
        ret = 6;
      }
      else if(_clause == CLAUSE_TYPE.HAVING)
      {
        ret = 5;
      }
      else if (_clause == CLAUSE_TYPE.GROUPBY)
      {
        ret = 4;
      }

      return ret;
    }

    /// <summary>
    /// Gives select-list columns an explicit alias equal to their own name.
    /// </summary>
    internal sealed class ColumnFilterRule : ColumnRule
    {
      public ColumnFilterRule(String newTargetCatalog, String newTargetSchema, String newTargetTable, String newTargetField)
        : base()
      {
        targetCatalog = newTargetCatalog;
        targetSchema = newTargetSchema;
        targetTable = newTargetTable;
        targetField = newTargetField;

        return;
      }

      protected internal override SqlColumn RewriteColumn(SqlColumn column)
      {
        // Only plain, unaliased, non-wildcard columns are touched; e.g. "price" becomes "price AS
        // price" with the same table and value expression.
        if (column is SqlGeneralColumn && !(column is SqlWildcardColumn) && column.HasAlias() == false)
        {
          column = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), column.GetColumnName(), column.GetValueExpr());
        }

        return column;
      }

      protected internal override Boolean Matches(int clause, String catalog, String schema, String table, String field)
      {
        // Clause 1 is the select list as coded by GetClauseKind, and each non-null target must
        // equal the given part. For example, a rule with only targetTable "orders" accepts every
        // select column of that table.
        if ((clause == 1) &&
           ((targetCatalog == null || StringUtil.EqualsText(catalog, targetCatalog)) &&
            (targetSchema == null || StringUtil.EqualsText(schema, targetSchema)) &&
            (targetTable == null || StringUtil.EqualsText(table, targetTable)) &&
            (targetField == null || StringUtil.EqualsText(field, targetField))))
        {
          return true;
        }
        else
        {
          return false;
        }
      }

      private String targetCatalog;
      private String targetSchema;
      private String targetTable;
      private String targetField;
    }

    /// <summary>
    /// Renames a column to targetField wherever it matches the source catalog, schema, table and
    /// field.
    /// </summary>
    internal sealed class ColumnQualifyRule : ColumnRule
    {
      public ColumnQualifyRule(String newSrcCatalog, String newSrcSchema, String newSrcTable, String newSrcField, String newTargetField)
        : base()
      {
        srcCatalog = newSrcCatalog;
        srcSchema = newSrcSchema;
        srcTable = newSrcTable;
        srcField = newSrcField;
        targetField = newTargetField;

        return;
      }

      protected internal override Boolean Matches(int clause, String catalog, String schema, String table, String field)
      {
        // A null source catalog, schema or table skips that check. The field is always compared,
        // so srcField decides which column name gets renamed.
        if ((srcCatalog != null && !StringUtil.EqualsText(catalog, srcCatalog)) ||
            (srcSchema != null && !StringUtil.EqualsText(schema, srcSchema)) ||
            (srcTable != null && !StringUtil.EqualsText(table, srcTable)) ||
            (!StringUtil.EqualsText(field, srcField)))
        {
          return false;
        }
        else
        {
          return true;
        }
      }

      protected internal override SqlColumn RewriteColumn(SqlColumn column)
      {
        // Wildcards and non-general columns pass through unchanged. Table, value expression and
        // any alias are kept, so "a AS x" becomes "b AS x" while a plain "a" becomes "b".
        if (column is SqlGeneralColumn && !(column is SqlWildcardColumn))
        {
          if (column.HasAlias() == true)
          {
            column = new SqlGeneralColumn(column.GetTable(), targetField, column.GetAlias(), column.GetValueExpr());
          }
          else
          {
            column = new SqlGeneralColumn(column.GetTable(), targetField, column.GetValueExpr());
          }
        }

        return column;
      }

      private String srcCatalog;
      private String srcSchema;
      private String srcTable;
      private String srcField;
      private String targetField;

    }

    /// <summary>
    /// Filled by the Add methods; order matters because matching rules run in insertion order.
    /// </summary>
    private List<ColumnRule> rules;
  }


  /// <summary>
  /// Contract used by ColumnRuleRewriter. Matches decides from the clause code and the resolved
  /// catalog, schema, table and column name. RewriteColumn returns the column to use, either the
  /// same one or a replacement.
  /// </summary>
  internal abstract class ColumnRule
  {
    protected ColumnRule()
      : base()
    {
      return;
    }

    protected internal abstract SqlColumn RewriteColumn(SqlColumn column);

    protected internal abstract Boolean Matches(int clause, String catalog, String schema, String table, String field);


  }


  /// <summary>
  /// Runs statement normalization and turns the collected errors into one LogException. Also
  /// provides static helpers for formula aliases and column resolution.
  /// </summary>
  internal sealed class Normalizer
  {
    public Normalizer()
      : base()
    {
      return;
    }

    /// <summary>
    /// The StatementNormalizer is handed errorCollector for the problems it reports; the same
    /// statement reference passed in is returned.
    /// </summary>
    public SqlStatement Normalize(NormalizationOption newOption, SqlStatement stmt, IDataMetadata newMetadata)
    {
      RecordList<Exception> errorCollector = new RecordList<Exception>();
      StatementNormalizer collector = new StatementNormalizer(newOption, newMetadata, errorCollector);

      collector.Normalize(stmt);

      var ret = stmt;

      // _error is assigned only when errors were collected, so after a run without errors GetError
      // still returns whatever an earlier run stored.
      if (errorCollector.CountItems() > 0)
      {
        _error = GenError(errorCollector);
      }

      return ret;
    }

    public Exception GetError()
    {
      Exception ret = _error;

      return ret;
    }

    /// <summary>
    /// Gives an alias to each unaliased formula column whose name occurs once among the formula
    /// columns. In SUM(a), SUM(b), COUNT(c), both SUMs share a name and stay as they are, while
    /// COUNT(c) is replaced by one aliased "COUNT".
    /// </summary>
    public static void RenameAmbiguousFormulas(SqlCollection<SqlColumn> fields)
    {
      // Holds the original formula columns, so replacements made below do not change the counts.
      List<SqlFormulaColumn> selectedFuncs = new List<SqlFormulaColumn>();

      for (int i = 0; i < fields.Size(); i++)
      {
        SqlColumn field = fields.Get(i);

        if (field is SqlFormulaColumn)
        {
          selectedFuncs.Add((SqlFormulaColumn)field);
        }
      }

      for (int i = 0; i < fields.Size(); i++)
      {
        SqlColumn field = fields.Get(i);

        if (field is SqlFormulaColumn)
        {
          SqlFormulaColumn func = (SqlFormulaColumn)field;

          if (func.HasAlias() == false)
          {
            // The count includes func itself, so 1 means no other formula column has this name.
            int sameFuncCnt = 0;

            for (int j = 0; j < selectedFuncs.Count; j++)
            {
              SqlFormulaColumn selectedFunc = selectedFuncs[j];

              if (StringUtil.EqualsText(selectedFunc.GetColumnName(), func.GetColumnName()) == true)
              {
                sameFuncCnt++;
              }
            }

            if (1 == sameFuncCnt)
            {
              // For a formula in the "UDF" schema, its current alias is passed instead of its
              // name.
              Boolean isUDF = ((func.GetSchema() != null) && (StringUtil.EqualsText("UDF", func.GetSchema()) == true));
              String arisenAlias = (isUDF == true) ? func.GetAlias() : func.GetColumnName();

              SqlFormulaColumn arisenFunc = new SqlFormulaColumn(func.GetColumnName(), arisenAlias, func.GetParameters(), func.GetOverClause());

              fields.Set(i, arisenFunc);
            }
          }
        }
      }

      return;
    }

    /// <summary>
    /// Returns srcField itself when nothing needs changing, else a rebuilt column. Formula
    /// parameters and operation operands are resolved recursively, and an unaliased general column
    /// is replaced using the first entry of tables that ColumnMatcher accepts.
    /// </summary>
    public static SqlColumn ResolveColumn(SqlColumn srcField, SqlCollection<SqlColumn> tables)
    {
      SqlColumn ret = srcField;

      if (srcField is SqlFormulaColumn)
      {
        SqlFormulaColumn srcFunc = (SqlFormulaColumn)srcField;

        SqlCollection<SqlExpression> arrangedParams = new SqlCollection<SqlExpression>();

        Boolean changed = false;

        foreach (SqlExpression param in srcFunc.GetParameters())
        {
          if (param is SqlColumn)
          {
            SqlColumn arrangedField = ResolveColumn((SqlColumn)param, tables);

            arrangedParams.Add(arrangedField);

            // This is a reference comparison: a new formula is built only when some parameter came
            // back as a different object.
            if (arrangedField != param)
            {
              changed = true;
            }
          }
          else if (param is SqlConditionNode)
          {
            SqlConditionNode arrangedParam = ResolveCondition((SqlConditionNode)param, tables);

            arrangedParams.Add(arrangedParam);

            if (arrangedParam != param)
            {
              changed = true;
            }
          }
          else
          {
            arrangedParams.Add(param);
          }
        }

        if (changed == true)
        {
          ret = new SqlFormulaColumn(srcFunc.GetColumnName(), srcFunc.GetAlias(), arrangedParams, srcFunc.GetOverClause());
        }
        else
        {
          return srcFunc;
        }
      }
      else if (srcField is SqlOperationColumn)
      {
        SqlOperationColumn srcOpColumn = (SqlOperationColumn)srcField;

        SqlOperationExpression operExpr = (SqlOperationExpression)srcOpColumn.GetExpr();

        SqlExpression left = operExpr.GetLeft();
        SqlExpression right = operExpr.GetRight();

        if (left is SqlColumn)
        {
          left = ResolveColumn((SqlColumn)left, tables);
        }

        if (right is SqlColumn)
        {
          right = ResolveColumn((SqlColumn)right, tables);
        }

        // Unlike formulas, an operation column is always rebuilt, even if both operands came back
        // unchanged.
        ret = new SqlOperationColumn(srcOpColumn.GetAlias(), new SqlOperationExpression(operExpr.GetOperator(), left, right));
      }
      else if (srcField is SqlWildcardColumn)
      {
        // nothing to do
      }
      else if (srcField is SqlGeneralColumn)
      {
        SqlGeneralColumn srcGenerealField = (SqlGeneralColumn)srcField;

        // An aliased general column is rebuilt from its table and name only, dropping the alias,
        // and is not matched against tables.
        if (srcGenerealField.HasAlias() == true)
        {
          ret = new SqlGeneralColumn(srcGenerealField.GetTable(), srcGenerealField.GetColumnName());
        }
        else
        {
          ColumnMatcher fieldComparator = new ColumnMatcher();
          SqlColumn candidate = null;

          // The first match wins; later entries that would also match are ignored.
          foreach (SqlColumn table in tables)
          {
            if (fieldComparator.IsMatch(srcGenerealField, table) == true)
            {
              candidate = table;

              break;
            }
          }

          if (candidate is SqlGeneralColumn)
          {
            // An explicit qualifier on the source column is kept; otherwise the candidate's table
            // qualifies it.
            if (srcGenerealField.GetTable() != null)
            {
              ret = new SqlGeneralColumn(srcGenerealField.GetTable(), candidate.GetColumnName());
            }
            else
            {
              ret = new SqlGeneralColumn(candidate.GetTable(), candidate.GetColumnName());
            }
          }
          else if (candidate is SqlFormulaColumn && candidate.HasAlias() == true)
          {
            // Aliased formula candidates are copied with their name, alias, parameters and over
            // clause. Other non-null candidates are used as they are, and with no match srcField
            // is returned.
            ret = new SqlFormulaColumn(candidate.GetColumnName(), candidate.GetAlias(), ((SqlFormulaColumn)candidate).GetParameters(), false, ((SqlFormulaColumn)candidate).GetOverClause());
          }
          else if(candidate != null)
          {
            ret = candidate;
          }
        }
      }
      else if (srcField is SqlConstantColumn)
      {
        // nothing to do
      }
      else if (srcField is SqlSubQueryColumn)
      {
        // nothing to do
      }

      return ret;
    }

    /// <summary>
    /// Walks a condition tree, rebuilding logical nodes, NOT nodes and single criteria with their
    /// column operands resolved through ResolveColumn; other node kinds are returned as given.
    /// </summary>
    private static SqlConditionNode ResolveCondition(SqlConditionNode criteria, SqlCollection<SqlColumn> fields)
    {
      SqlConditionNode ret = criteria;

      if (criteria is SqlCondition)
      {
        SqlCondition condition = (SqlCondition)criteria;

        SqlExpression left = condition.GetLeft();
        SqlExpression right = condition.GetRight();

        if (left is SqlConditionNode)
        {
          left = ResolveCondition((SqlConditionNode)left, fields);
        }

        if (right is SqlConditionNode)
        {
          right = ResolveCondition((SqlConditionNode)right, fields);
        }

        // Logical nodes and single criteria are always rebuilt, even when no operand changed.
        ret = new SqlCondition(left, condition.GetLogicOp(), right);
      }
      else if (criteria is SqlConditionExists)
      {
        SqlConditionExists exists = (SqlConditionExists)criteria;
      }
      else if (criteria is SqlConditionNot)
      {
        SqlConditionNot conditionNot = (SqlConditionNot)criteria;

        SqlExpression condition = conditionNot.GetCondition();

        if (condition is SqlConditionNode)
        {
          SqlConditionNode arrangedCondition = ResolveCondition((SqlConditionNode)condition, fields);

          ret = new SqlConditionNot(arrangedCondition);
        }
      }
      else if (criteria is SqlConditionInSelect)
      {
        SqlConditionInSelect inClause = (SqlConditionInSelect)criteria;
      }
      else if (criteria is SqlCriteria)
      {
        SqlCriteria singleCriteria = (SqlCriteria)criteria;

        SqlExpression left = singleCriteria.GetLeft();
        SqlExpression right = singleCriteria.GetRight();

        if (left is SqlColumn)
        {
          left = ResolveColumn((SqlColumn)left, fields);
        }

        if (right is SqlColumn)
        {
          right = ResolveColumn((SqlColumn)right, fields);
        }

        ret = new SqlCriteria(left, singleCriteria.GetOperator(), singleCriteria.GetCustomOp(), right, singleCriteria.GetEscape());
      }

      return ret;
    }

    /// <summary>
    /// Joins the exception texts with newlines into one message. The title says "Fatal" if any
    /// error or its inner exception counts as critical, otherwise "Common".
    /// </summary>
    private static LogException GenError(IList<Exception> errors)
    {
      StringBuilder builder = new StringBuilder();

      Boolean isCritical = false;

      foreach (Exception error in errors)
      {
        if (builder.Length > 0)
        {
          builder.Append(StringUtil.NewLine);
        }

        builder.Append(StringUtil.GetExceptionText(error));

        if (IsCritical(error) == true)
        {
          isCritical = true;
        }
        else if (IsCritical(error.InnerException) == true)
        {
          isCritical = true;
        }
      }

      LogException ret = null;

      if (isCritical == true)
      {
        ret = ExceptionFactory.Create("Fatal error on normalization", builder.ToString());
      }
      else
      {
        ret = ExceptionFactory.Create("Common error on normalization", builder.ToString());
      }

      return ret;
    }

    /// <summary>
    /// Critical means a LogException whose source is "Column Ambiguous Exception", or any source
    /// other than "Normalization No Support Exception". Errors that are not LogException, and null,
    /// are not critical.
    /// </summary>
    private static Boolean IsCritical(Exception exception)
    {
      if ((exception is LogException) && StringUtil.EqualsText("Column Ambiguous Exception", ((LogException)exception).GetSource()) == true)
      {
        return true;
      }
      else if ((exception is LogException) && StringUtil.EqualsText("Normalization No Support Exception", ((LogException)exception).GetSource()) == false)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    private LogException _error;

    public static bool TraceEnabled = false;
  }


  /// <summary>
  /// Runs four fixed rules on every visited column in order. Each rule that CanApply accepts
  /// rewrites the output of the one before, and the result then goes to the base visitor.
  /// </summary>
  internal sealed class RuleChainModifier : SqlModifier
  {
    public RuleChainModifier()
    {
      _rules.Add(new ColumnRuleOne());
      _rules.Add(new ColumnRuleTwo());
      _rules.Add(new ColumnRuleThree());
      _rules.Add(new ColumnRuleFour());
    }

    protected override SqlColumn Visit(SqlColumn column)
    {
      foreach (IRewriteRule rule in _rules)
      {
        if (rule.CanApply(column) == true)
        {
          // Apply's result is cast to SqlColumn, so a rule that applies to a column has to return
          // a column.
          column = (SqlColumn)rule.Apply(column);
        }
      }

      var modColumn = base.Visit(column);

      return modColumn;
    }

    private readonly List<IRewriteRule> _rules = new List<IRewriteRule>();
  }


  /// <summary>
  /// Hands operation expressions, and formulas or conditions containing them, to ExpressionWrapper.
  /// It also turns IF into CASE and moves NEGATE out of aggregates.
  /// </summary>
  internal sealed class ExpressionSimplifier : SqlModifier
  {
    /// <summary>
    /// True for operation columns and expressions, and for formulas with such a parameter at any
    /// depth, skipping null parameters. Also true for condition nodes that HasComplexCriteria
    /// accepts; every other expression is false.
    /// </summary>
    private static Boolean HasComplexExpression(SqlExpression param)
    {
      bool ret = false;

      if (param is SqlOperationColumn)
      {
        ret = true;
      }
      else if (param is SqlOperationExpression)
      {
        ret = true;
      }
      else if (param is SqlFormulaColumn)
      {
        SqlFormulaColumn function = (SqlFormulaColumn)param;

        foreach (SqlExpression funcParam in function.GetParameters())
        {
          if (funcParam == null)
          {
            continue;
          }

          ret = HasComplexExpression(funcParam);

          if (ret == true)
          {
            break;
          }
        }
      }
      else if(param is SqlConditionNode)
      {
        ret = HasComplexCriteria((SqlConditionNode)param);
      }

      return ret;
    }

    /// <summary>
    /// A single criteria is complex when either side is, and a logical node when either child is;
    /// the right child is checked only when the left is not complex. Any other node kind counts as
    /// not complex.
    /// </summary>
    private static Boolean HasComplexCriteria(SqlConditionNode condition)
    {
      bool ret = false;

      if (condition is SqlCriteria)
      {
        SqlCriteria criteria = (SqlCriteria)condition;

        SqlExpression left = criteria.GetLeft();
        SqlExpression right = criteria.GetRight();

        if (HasComplexExpression(left) == true || HasComplexExpression(right) == true)
        {
          ret = true;
        }
      }
      else if (condition is SqlCondition)
      {
        SqlCondition compCond = (SqlCondition)condition;

        if (compCond.GetLeft() is SqlConditionNode)
        {
          ret = HasComplexCriteria((SqlConditionNode)compCond.GetLeft());
        }

        if (ret == false && compCond.GetRight() is SqlConditionNode)
        {
          ret = HasComplexCriteria((SqlConditionNode)compCond.GetRight());
        }
      }


      return ret;
    }

    /// <summary>
    /// Wraps each complex side of a single criteria with ExpressionWrapper and recurses into
    /// complex children of a logical node. Both kinds are always rebuilt; other kinds are returned
    /// as they are.
    /// </summary>
    private static SqlConditionNode Simplify(SqlConditionNode criteria)
    {
      SqlConditionNode ret = criteria;

      if (criteria is SqlCriteria)
      {
        SqlCriteria singleCriteria = (SqlCriteria)criteria;

        SqlExpression left = singleCriteria.GetLeft();

        if (HasComplexExpression(left) == true)
        {
          ExpressionWrapper eliminator = new ExpressionWrapper();
          eliminator.SetExpression(left);

          left = eliminator.GetExpression();
        }

        SqlExpression right = singleCriteria.GetRight();

        if (HasComplexExpression(right) == true)
        {
          ExpressionWrapper eliminator = new ExpressionWrapper();
          eliminator.SetExpression(right);

          right = eliminator.GetExpression();
        }

        ret = new SqlCriteria(left, singleCriteria.GetOperator(), singleCriteria.GetCustomOp(), right, singleCriteria.GetEscape());
      }
      else if (criteria is SqlCondition)
      {
        SqlCondition conditionNode = (SqlCondition)criteria;

        SqlExpression left = conditionNode.GetLeft();

        if (left is SqlConditionNode)
        {
          if (HasComplexCriteria((SqlConditionNode)left) == true)
          {
            left = Simplify((SqlConditionNode)left);
          }
        }

        SqlExpression right = conditionNode.GetRight();

        if (right is SqlConditionNode)
        {
          if (HasComplexCriteria((SqlConditionNode)right) == true)
          {
            right = Simplify((SqlConditionNode)right);
          }
        }

        ret = new SqlCondition(left, conditionNode.GetLogicOp(), right);
      }

      return ret;
    }

    protected override SqlConditionNode Visit(SqlConditionNode criteria)
    {
      // A complex condition is replaced by its simplified copy without passing it to the base
      // visitor; simple ones go to the base visitor.
      SqlConditionNode ret = null;

      if(HasComplexCriteria(criteria) == true)
      {
        ret = Simplify(criteria);
      }
      else
      {
        ret = base.Visit(criteria);
      }

      return ret;
    }

    /// <summary>
    /// Handles the table itself without calling the base visitor. A subquery goes through a fresh
    /// ExpressionSimplifier, and the nested join plus the join table and condition are visited
    /// recursively.
    /// </summary>
    protected override SqlTable Visit(SqlTable table)
    {
      var query = table.GetQuery();
      var nestedJoin = table.GetNestedJoin();
      var join = table.GetJoin();

      Boolean modified = false;

      if(query != null)
      {
        ExpressionSimplifier adder = new ExpressionSimplifier();
        // Modify's result sets modified, and the same query object is later handed to the rebuilt
        // table.
        modified = adder.Modify(new SqlParser(query));
      }

      if(nestedJoin != null)
      {
        SqlTable modifiedJoinTable = Visit(nestedJoin);

        if(modifiedJoinTable != nestedJoin)
        {
          nestedJoin = modifiedJoinTable;

          modified = true;
        }
      }

      if (join != null)
      {
        SqlTable joinTable = Visit(join.GetTable());
        SqlConditionNode joinCrit = Visit(join.GetCondition());

        // A new SqlJoin is built only when the table or condition came back as a different object;
        // join type and flags are kept.
        if (joinTable != join.GetTable() || joinCrit != join.GetCondition())
        {
          join = new SqlJoin(join.GetJoinType(), joinTable, joinCrit, join.IsEach(), join.HasOuter());

          modified = true;
        }
      }

      if (modified == true)
      {
        // Only a changed subquery, nested join or join causes a new table; name, alias and the
        // other parts are copied.
        table = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join, nestedJoin, query, table.GetTableValueFunction(), table.GetCrossApply());
      }

      SqlTable modTable = table;

      return modTable;
    }

    /// <summary>
    /// Checks run in order and the first that fits decides. Only an aggregate whose single formula
    /// argument is not NEGATE, or whose name is COUNT, reaches the base visitor; every other column
    /// is returned without it.
    /// </summary>
    protected override SqlColumn Visit(SqlColumn column)
    {
      SqlColumn ret;

      if(HasComplexExpression(column) == true)
      {
        ExpressionWrapper eliminator = new ExpressionWrapper();
        eliminator.SetExpression(column);

        ret = (SqlColumn)eliminator.GetExpression();
      }
      else if(column.GetValueExpr() != null && HasComplexExpression(column.GetValueExpr()) == true)
      {
        ExpressionWrapper eliminator = new ExpressionWrapper();
        eliminator.SetExpression(column.GetValueExpr());

        // The replacement keeps only the column name and the wrapped value expression.
        ret = new SqlGeneralColumn(column.GetColumnName(), eliminator.GetExpression());
      }
      else if(column is SqlFormulaColumn && StringUtil.EqualsText("IF", column.GetColumnName()) == true)
      {
        SqlFormulaColumn formulaColumn = (SqlFormulaColumn)column;

        var p = new SqlCollection<SqlExpression>();
        // The leading null slot turns IF(c, a, b) into CASE(null, c, a, b), keeping the alias.
        p.Add(null);

        foreach (var param in formulaColumn.GetParameters())
        {
          p.Add(param);
        }

        var mod = new SqlFormulaColumn("CASE", formulaColumn.GetAlias(), p);

        ret = mod;
      }
      else if(ColumnPredicates.IsAggregateFunction(column) == true)
      {
        var formulaColumn = (SqlFormulaColumn)column;

        if(formulaColumn.GetParameters().Size() == 1 && formulaColumn.GetParameters().Get(0) is SqlFormulaColumn)
        {
          var child = (SqlFormulaColumn)formulaColumn.GetParameters().Get(0);

          // MIN(NEGATE(x)) becomes NEGATE(MAX(x)) and MAX(NEGATE(x)) becomes NEGATE(MIN(x)), since
          // the smallest negated value is the negated largest. Other aggregates keep their name,
          // so SUM(NEGATE(x)) becomes NEGATE(SUM(x)); COUNT is excluded by this test.
          if(StringUtil.EqualsText("NEGATE", child.GetColumnName()) == true && StringUtil.EqualsText("COUNT", formulaColumn.GetColumnName()) == false)
          {
            var param = child.GetParameters().Get(0);

            if (StringUtil.EqualsText("MIN", formulaColumn.GetColumnName()) == true)
            {
              // The aggregate's parameter collection is passed on and then changed through Set,
              // and the NEGATE's own collection is changed the same way below.
              formulaColumn = new SqlFormulaColumn("MAX", formulaColumn.GetAlias(), formulaColumn.GetParameters());

              formulaColumn.GetParameters().Set(0, param);
            }
            else if(StringUtil.EqualsText("MAX", formulaColumn.GetColumnName()) == true)
            {
              formulaColumn = new SqlFormulaColumn("MIN", formulaColumn.GetAlias(), formulaColumn.GetParameters());

              formulaColumn.GetParameters().Set(0, param);
            }
            else
            {
              formulaColumn.GetParameters().Set(0, param);
            }

            child.GetParameters().Set(0, formulaColumn);

            // The outer NEGATE takes over the aggregate's alias.
            child = new SqlFormulaColumn("NEGATE", formulaColumn.GetAlias(), child.GetParameters());

            ret = child;
          }
          else
          {
            ret = base.Visit(column);
          }
        }
        else
        {
          ret = column;
        }
      }
      else
      {
        ret = column;
      }

      return ret;
    }

    /// <summary>
    /// Complex expressions are replaced by ExpressionWrapper's result without the base visitor; all
    /// others go to it.
    /// </summary>
    protected override SqlExpression Visit(SqlExpression expr)
    {
      SqlExpression ret;

      if (HasComplexExpression(expr) == true)
      {
        ExpressionWrapper eliminator = new ExpressionWrapper();
        eliminator.SetExpression(expr);

        ret = eliminator.GetExpression();
      }
      else
      {
        ret = base.Visit(expr);
      }

      return ret;
    }
  }
}
