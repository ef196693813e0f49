/*
 * Decides whether a parsed SQL query can run completely, partially or not at all on a data
 * connection, using permission flags read from that connection's options. SetConnection stores the
 * connection and derives every flag and the criteria level, so it must run before CanExecute for
 * those flags to be anything but false. CanExecute holds the instance lock while evaluateCmd
 * resets the per-call state and hands the SELECT to EvaluateStatement. EvaluateStatement walks
 * each clause through the overridable Is...Supported predicates and records every rejected item
 * under its OperationRank, building one shared result object. A second class keeps index metadata
 * and finds entries by catalog, schema, table and column.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using SqlFunctions;

using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Holds per-query state in instance fields (currentQuery, evaluationResult, unsupportedElements,
  /// unsupportedOperations), so one instance evaluates one query at a time.
  /// </summary>
  class QueryCapabilityEvaluator: EvdeFen.Sql.IQueryEvaluation {
    #region Protected Fields
    /// <summary>
    /// Every allow flag starts false and is only set by setQueryFlags; with no connection set, each
    /// feature these flags guard is rejected.
    /// </summary>
    protected bool allowCountAggregate = false;
    protected bool allowAvg = false;
    protected bool allowMax = false;
    protected bool allowMin = false;
    protected bool allowSum = false;
    protected bool allowCountDistinct = false;
    protected bool allowStdev = false;
    protected bool allowStdevP = false;
    protected bool allowVar = false;
    protected bool allowVarP = false;
    protected bool allowLeftJoins = false;
    protected bool allowRightJoins = false;
    protected bool allowFullJoins = false;
    protected bool allowInnerJoins = false;
    protected bool allowCrossJoins = false;
    protected bool allowNaturalJoins = false;
    protected bool allowCommaJoins = false;
    protected bool allowSubqueries = false;
    protected bool allowHaving = false;
    protected bool allowOrderBy = false;
    protected bool allowGroupBy = false;
    protected bool allowLimit = false;
    protected bool allowOffset = false;
    protected bool allowNestedTables = false;
    /// <summary>
    /// Compared case-insensitively with PartialCriteria and NoFormulaCriteria to choose how WHERE
    /// clauses are judged; it stays null until SetConnection runs.
    /// </summary>
    protected String criteriaLevel;

    protected EvdeFen.Sql.IDataConnection connection;
    protected EvdeFen.Sql.SQLQuery currentQuery;
    #endregion

    #region Private Fields
    private QueryEvaluationResult evaluationResult;
    /// <summary>
    /// Stays null until the first non-null item is recorded, so a result can carry ranks with no
    /// elements.
    /// </summary>
    private ItemList<System.Object> unsupportedElements;
    #endregion

    public QueryCapabilityEvaluator() {}

    #region IQueryEvaluation Members
    /// <summary>
    /// The lock serializes evaluations, because evaluateCmd overwrites the shared per-query fields
    /// that EvaluateStatement and the predicates read.
    /// </summary>
    public virtual IQueryEvaluationResult CanExecute(EvdeFen.Sql.SQLQuery cmd) {
      lock (this) {
        if (connection is ConnectionBase) {
          ConnectionBase conn = (ConnectionBase) connection;
          // For a ConnectionBase the query's columns are first passed through
          // DataHelper.RestrictQueryColumns with the connection's extension columns, and the
          // returned query is what gets evaluated.
          IQueryEvaluationResult result = evaluateCmd(DataHelper.RestrictQueryColumns(cmd, conn.GetExtensionColumns()));
          return result;
        }
        else {
          IQueryEvaluationResult result = evaluateCmd(cmd);
          return result;
        }
      }
    }

    public void SetConnection(EvdeFen.Sql.IDataConnection conn) {
      // The cast throws InvalidCastException for a connection that is not a ConnectionBase; null
      // passes, and then every IsOptionEnabled call returns false and criteriaLevel comes from the
      // global configuration.
      this.connection = (ConnectionBase) conn;
      setQueryFlags();
    }

    public EvdeFen.Sql.IDataConnection GetConnection() {
      EvdeFen.Sql.IDataConnection tempReturnValue = this.connection;
      return tempReturnValue;
    }

    #endregion

    #region Protected Methods
    /// <summary>
    /// Every check writes into the one evaluationResult created by evaluateCmd, so the recursive
    /// calls for a UNION add to the same result and lists, and the same object is returned.
    /// </summary>
    protected internal virtual IQueryEvaluationResult EvaluateStatement(SqlQueryStatement query) {
      if (query is SqlSelectUnionStatement) {
        // A UNION reports None before either branch is walked; the Union rank is recorded with a
        // null item, which only creates an empty list for that rank.
        evaluationResult.UpdateResultInfo(ResultInfo.None);
        SqlSelectUnionStatement union = (SqlSelectUnionStatement) query;
        EvaluateStatement(union.GetLeft());
        EvaluateStatement(union.GetRight());
        RecordUnsupported(null, OperationRank.Union);
      }
      else if (query is SqlSelectIntoStatement) {
        evaluationResult.UpdateResultInfo(ResultInfo.None);
        RecordUnsupported(null, OperationRank.None);
      }
      // Each select-list column is tested on its own; a rejected column marks the result Partial,
      // not None.
      SqlCollectionEnum<SqlColumn> columnIter = query.GetColumns().GetEnumerator();
      try {
        while (columnIter.MoveNext()) {
          SqlColumn column = (SqlColumn) columnIter.Current;
          if (!IsColumnSupported(column)) {
            evaluationResult.UpdateResultInfo(ResultInfo.Partial);
            RecordUnsupported(column, OperationRank.SelectListItem);
          }
        }
      }
      finally {
        if (columnIter != null) {
          columnIter.Dispose();
        }
      }
      // A SELECT checks every table in its FROM list, while other statement types check only their
      // single table; a rejected table marks the result None.
      if (query is SqlSelectStatement) {
        SqlCollectionEnum<SqlTable> tableIter = ((SqlSelectStatement) (query)).GetTables().GetEnumerator();
        try {
          while (tableIter.MoveNext()) {
            SqlTable table = (SqlTable) tableIter.Current;
            if (!IsTableSupported(table)) {
              evaluationResult.UpdateResultInfo(ResultInfo.None);
              RecordUnsupported(table, OperationRank.SubSelect);
            }
          }
        }
        finally {
          if (tableIter != null) {
            tableIter.Dispose();
          }
        }
      }
      else if (!IsTableSupported(query.GetTable())) {
        evaluationResult.UpdateResultInfo(ResultInfo.None);
        RecordUnsupported(query.GetTable(), OperationRank.SubSelect);
      }
      SqlCollection<SqlJoin> joins = query.GetJoins();
      if (joins != null) {
        SqlCollectionEnum<SqlJoin> joinIter = joins.GetEnumerator();
        try {
          while (joinIter.MoveNext()) {
            SqlJoin join = (SqlJoin) joinIter.Current;
            if (!IsJoinSupported(join)) {
              evaluationResult.UpdateResultInfo(ResultInfo.None);
              RecordUnsupported(join, OperationRank.Join);
            }
          }
        }
        finally {
          if (joinIter != null) {
            joinIter.Dispose();
          }
        }
      }
      if (query is SqlSelectStatement) {
        SqlCollection<SqlTable> tables = ((SqlSelectStatement) (query)).GetTables();
        // More than one FROM table is treated as a comma join; e.g. "FROM a, b" with
        // allowCommaJoins false gives None and records the whole table collection once.
        if (tables != null && tables.Size() > 1 && !allowCommaJoins) {
          evaluationResult.UpdateResultInfo(ResultInfo.None);
          RecordUnsupported(tables, OperationRank.Join);
        }
      }
      if (query.GetCriteria() != null) {
        // At the Partial level any WHERE clause marks the result Partial and records the shared
        // WhereMarker object, whatever the condition contains; other levels mark Partial only when
        // IsConditionSupported fails, and record a null item.
        if(Utilities.EqualsIgnoreCase(PartialCriteria, criteriaLevel)) {
          evaluationResult.UpdateResultInfo(ResultInfo.Partial);
          RecordUnsupported(WhereMarker, OperationRank.Where);
          IsConditionSupported(query.GetCriteria());
        }
        else if (!IsConditionSupported(query.GetCriteria())) {
          evaluationResult.UpdateResultInfo(ResultInfo.Partial);
          RecordUnsupported(null, OperationRank.Where);
        }
      }
      if (query.GetGroupBy() != null) {
        SqlCollectionEnum<SqlExpression> exprIter = query.GetGroupBy().GetEnumerator();
        try {
          while (exprIter.MoveNext()) {
            SqlExpression expression = (SqlExpression) exprIter.Current;
            if (!IsGroupBySupported(expression)) {
              evaluationResult.UpdateResultInfo(ResultInfo.Partial);
              RecordUnsupported(expression, OperationRank.Grouping);
            }
          }
        }
        finally {
          if (exprIter != null) {
            exprIter.Dispose();
          }
        }
      }
      // HAVING exists only on SELECT statements, so it is checked only for those.
      if ((query is SqlSelectStatement) && ((SqlSelectStatement) (query)).GetHavingClause() != null) {
        if (!IsHavingSupported(((SqlSelectStatement) (query)).GetHavingClause())) {
          evaluationResult.UpdateResultInfo(ResultInfo.Partial);
          RecordUnsupported(null, OperationRank.Having);
        }
      }
      if (query.GetOrderBy() != null) {
        SqlCollectionEnum<SqlOrderSpec> specIter = query.GetOrderBy().GetEnumerator();
        try {
          while (specIter.MoveNext()) {
            SqlOrderSpec spec = (SqlOrderSpec) specIter.Current;
            if (!IsOrderSpecSupported(spec)) {
              evaluationResult.UpdateResultInfo(ResultInfo.Partial);
              RecordUnsupported(spec, OperationRank.OrderBy);
            }
          }
        }
        finally {
          if (specIter != null) {
            specIter.Dispose();
          }
        }
      }
      if (query.GetLimitExpr() != null) {
        if (!IsLimitSupported(query.GetLimitExpr())) {
          evaluationResult.UpdateResultInfo(ResultInfo.Partial);
          RecordUnsupported(query.GetLimitExpr(), OperationRank.Limit);
        }
      }
      if (query.GetOffsetExpr() != null) {
        if (!IsOffsetSupported(query.GetOffsetExpr())) {
          evaluationResult.UpdateResultInfo(ResultInfo.Partial);
          RecordUnsupported(query.GetOffsetExpr(), OperationRank.Offset);
        }
      }
      // The element and operation lists are attached only for Partial or None; a Complete result
      // carries neither.
      if (evaluationResult.GetResultInfo() == ResultInfo.Partial || evaluationResult.GetResultInfo() == ResultInfo.None) {
        evaluationResult.SetUnsupportedElements(unsupportedElements);
        evaluationResult.SetUnsupportedOperations(unsupportedOperations);
      }
      return evaluationResult;
    }

    /// <summary>
    /// Join types not listed in the switch are rejected.
    /// </summary>
    protected internal virtual bool IsJoinSupported(SqlJoin join) {
      switch (join.GetJoinType()) {
        case JoinType.LEFT:
          return allowLeftJoins;
        case JoinType.RIGHT:
          return allowRightJoins;
        case JoinType.FULL:
          return allowFullJoins;
        case JoinType.INNER: 
          return allowInnerJoins;
        case JoinType.CROSS:
          return allowCrossJoins;
        case JoinType.NATURAL:
          return allowNaturalJoins;
        case JoinType.COMMA:
          return allowCommaJoins;
        default:
          return false;
      }
    }

    /// <summary>
    /// Formula columns are matched by name, case-insensitively, against the aggregate names whose
    /// flag is off; e.g. COUNT or COUNT_BIG with allowCountAggregate false returns false at once.
    /// </summary>
    protected internal virtual bool IsColumnSupported(SqlColumn column) {
      if (column is SqlFormulaColumn) {
        String name = column.GetColumnName();
        String tableName = column.GetTableName();
        if (!allowCountAggregate && (Utilities.EqualsIgnoreCase("COUNT", name) || Utilities.EqualsIgnoreCase("COUNT_BIG", name))) {
          return false;
        }
        else if (!allowAvg && Utilities.EqualsIgnoreCase("AVG", name)) {
          return false;
        }
        else if (!allowMax && Utilities.EqualsIgnoreCase("MAX", name)) {
          return false;
        }
        else if (!allowMin && Utilities.EqualsIgnoreCase("MIN", name)) {
          return false;
        }
        else if (!allowSum && Utilities.EqualsIgnoreCase("SUM", name)) {
          return false;
        }
        else if (!allowCountDistinct && Utilities.EqualsIgnoreCase("COUNT_DISTINCT", name)) {
          return false;
        }
        else if (!allowStdev && Utilities.EqualsIgnoreCase("STDEV", name)) {
          return false;
        }
        else if (!allowStdevP && Utilities.EqualsIgnoreCase("STDEVP", name)) {
          return false;
        }
        else if (!allowVar && Utilities.EqualsIgnoreCase("VAR", name)) {
          return false;
        }
        else if (!allowVarP && Utilities.EqualsIgnoreCase("VARP", name)) {
          return false;
        }
        else {
          // A name whose flag is on, or any other function name, reaches this lookup: when a
          // resolver exists, an unregistered name, a failed lookup or a registered
          // AggregateFunction rejects the column, so an allowed AVG can still fail here.
          if (connection != null) {
            IFunctionResolver fnResolver = connection.GetFunctionResolver(currentQuery.GetQuery().GetStatement());
            if (fnResolver != null) {
              IFunction registeredFunction = null;
              try {
                registeredFunction = fnResolver.GetRegisteredFunction(column.GetColumnName(), 2);
              }
              catch (Exception exp) {
                registeredFunction = null;
              }
              if (registeredFunction == null || registeredFunction is AggregateFunction) {
                return false;
              }
            }
          }
          // Only parameters that are themselves formula columns are checked, recursively by the
          // same rules; other parameter kinds never cause rejection.
          SqlCollectionEnum<SqlExpression> paramIter = ((SqlFormulaColumn) (column)).GetParameters().GetEnumerator();
          try {
            while (paramIter.MoveNext()) {
              SqlExpression param = (SqlExpression) paramIter.Current;
              if ((param is SqlFormulaColumn) && (!IsColumnSupported((SqlColumn) param))) {
                return false;
              }
            }
          }
          finally {
            if (paramIter != null) {
              paramIter.Dispose();
            }
          }
          return true;
        }
      }
      else if (column is SqlSubQueryColumn) {
        return allowSubqueries;
      }
      else if (column is SqlGeneralColumn) {
        return true;
      }
      else if (column is SqlConstantColumn) {
        return false;
      }
      else if (column is SqlOperationColumn) {
        return false;
      }
      else {
        return false;
      }
    }

    protected internal virtual bool IsTableSupported(SqlTable table) {
      // The nested-query check runs first, and a function-valued table is rejected even when
      // nested tables are allowed.
      if (!allowNestedTables && table.IsNestedQueryTable()) {
        return false;
      }
      else if (table.IsFunctionValueTable()) {
        return false;
      }
      else {
        return true;
      }
    }

    protected internal virtual bool IsConditionSupported(SqlExpression expr) {
      if (expr is SqlCondition) {
        SqlCondition cond = (SqlCondition) expr;
        // Both sides are evaluated before the results are combined, so each branch of the
        // condition tree is visited.
        bool leftResult = IsConditionSupported(cond.GetLeft());
        bool rightResult = IsConditionSupported(cond.GetRight());
        if (leftResult && rightResult) {
          return true;
        }
        else {
          return false;
        }
      }
      else if (expr is SqlConditionNot) {
        return IsConditionSupported(((SqlConditionNot) (expr)).GetCondition());
      }
      else if (expr is SqlConditionExists) {
        return allowSubqueries;
      }
      else if (expr is SqlConditionInSelect) {
        // IN (SELECT ...) fails when its inner query reads from a nested query table and nested
        // tables are off; otherwise it follows allowSubqueries.
        if (!allowNestedTables && ((SqlConditionInSelect) (expr)).GetRightQuery().GetTable().IsNestedQueryTable()) {
          return false;
        }
        else {
          return allowSubqueries;
        }
      }
      else if (expr is SqlCriteria) {
        // Plain criteria are checked only at the NoFormula level, where both operands must pass
        // IsExpressionSupported; at other levels, and for any other expression kind, the method
        // returns true.
        if(Utilities.EqualsIgnoreCase(NoFormulaCriteria, criteriaLevel)) {
          SqlCriteria crit = (SqlCriteria) expr;
          bool leftResult = IsExpressionSupported(crit.GetLeft());
          bool rightResult = IsExpressionSupported(crit.GetRight());
          if (leftResult && rightResult) {
            return true;
          }
          else {
            return false;
          }
        }
      }
      return true;
    }

    protected internal virtual bool IsExpressionSupported(SqlExpression expr) {
      if (expr is SqlFormulaColumn) {
        SqlFormulaColumn formula = (SqlFormulaColumn) expr;
        // Uses the same resolver rule as IsColumnSupported: an unregistered name, a failed lookup
        // or an aggregate function rejects the formula.
        if (connection != null) {
          IFunctionResolver fnResolver = connection.GetFunctionResolver(currentQuery.GetQuery().GetStatement());
          if (fnResolver != null) {
            IFunction registeredFunction = null;
            try {
              registeredFunction = fnResolver.GetRegisteredFunction(formula.GetColumnName(), 2);
            }
            catch (Exception exp) {
              registeredFunction = null;
            }
            if (registeredFunction == null || registeredFunction is AggregateFunction) {
              return false;
            }
          }
        }
        SqlCollectionEnum<SqlExpression> paramIter = formula.GetParameters().GetEnumerator();
        try {
          while (paramIter.MoveNext()) {
            SqlExpression param = (SqlExpression) paramIter.Current;
            // Each parameter must pass both the condition check and the expression check, so a
            // nested formula or subquery anywhere in the arguments is examined.
            if ((expr is SqlFormulaColumn) && (!IsConditionSupported(param) || !IsExpressionSupported(param))) {
              return false;
            }
          }
        }
        finally {
          if (paramIter != null) {
            paramIter.Dispose();
          }
        }
      }
      else if (expr is SqlSubQueryExpression) {
        return allowSubqueries;
      }
      return true;
    }

    /// <summary>
    /// A null clause is accepted; otherwise HAVING must be allowed and its condition must pass
    /// IsConditionSupported.
    /// </summary>
    protected internal virtual bool IsHavingSupported(SqlConditionNode cond) {
      if (cond != null) {
        if (!allowHaving) {
          return false;
        }
        else {
          return IsConditionSupported(cond);
        }
      }
      else {
        return true;
      }
    }

    /// <summary>
    /// These three predicates ignore their argument and return the flag alone, so with allowGroupBy
    /// false every GROUP BY expression is recorded separately.
    /// </summary>
    protected internal virtual bool IsOrderSpecSupported(SqlOrderSpec spec) {
      return allowOrderBy;
    }

    protected internal virtual bool IsGroupBySupported(SqlExpression expr) {
      return allowGroupBy;
    }

    protected internal virtual bool IsLimitSupported(SqlExpression expr) {
      return allowLimit;
    }

    protected internal virtual bool IsOffsetSupported(SqlExpression expr) {
      // A missing offset, or one that cannot be evaluated up front, follows allowOffset alone.
      if (expr == null || !expr.IsEvaluatable()) {
        return allowOffset;
      }
      else {
        SqlValue value = expr.Evaluate();
        try {
          // An evaluated value below zero is accepted regardless of allowOffset; e.g. an offset of
          // 10 with allowOffset false returns false, while -5 returns true. A conversion exception
          // is ignored and falls back to allowOffset.
          int intValue = value.GetValueAsInt(-1);
          if (intValue < 0) {
            return true;
          }
        }
        catch (Exception exp) {}
        return allowOffset;
      }
    }

    /// <summary>
    /// Option names are looked up with the connection's IsReservedKeyword; any other connection
    /// type has every option off.
    /// </summary>
    protected internal virtual bool IsOptionEnabled(string name) {
      if (connection is ConnectionBase) {
        return ((ConnectionBase) (connection)).IsReservedKeyword(name);
      }
      else {
        return false;
      }
    }

    /// <summary>
    /// Returns the provider's operator list from ProviderMetadata as it is.
    /// </summary>
    protected internal virtual String[] GetSupportedOptions() {
      String[] reservedWords = ProviderMetadata.GetOperators();
      return reservedWords;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Keeps one list per rank, created on first use; a null item leaves that rank present with an
    /// empty list, while a non-null item goes both into the rank's list and, through
    /// TrackUnsupported, into the flat element list. The same item recorded twice appears twice.
    /// </summary>
    protected internal void RecordUnsupported(System.Object obj, OperationRank rank) {
      ItemList<System.Object> traceList;
      if (!unsupportedOperations.ContainsKey(rank)) {
        traceList = new ItemList<System.Object>();
        unsupportedOperations.SetItem(rank, traceList);
      }
      else {
        traceList = unsupportedOperations.GetItem(rank);
      }
      if (obj != null) {
        traceList.Add(obj);
        TrackUnsupported(obj);
      }
    }

    protected internal void TrackUnsupported(System.Object obj) {
      if (unsupportedElements == null) {
        unsupportedElements = new ItemList<System.Object>();
      }
      unsupportedElements.Add(obj);
    }

    /// <summary>
    /// Resets all per-query state before evaluating, so nothing from an earlier call leaks into the
    /// result.
    /// </summary>
    private EvdeFen.Sql.IQueryEvaluationResult evaluateCmd(SQLQuery cmd) {
      this.currentQuery = cmd;
      this.evaluationResult = new QueryEvaluationResult(ResultInfo.Complete);
      this.unsupportedElements = null;
      this.unsupportedOperations = new TypedHashtable<OperationRank, ItemList<System.Object>>();
      // Non-query commands, and queries whose parser returns no SELECT, return a new Complete
      // result; a query with no parsed statement returns a new None result. These fresh results
      // never carry recorded items.
      if (cmd.GetCommandType() == SQLCommandType.QUERY) {
        SqlParser parser = cmd.GetQuery();
        if (parser.GetStatement() == null) {
          return new QueryEvaluationResult(EvdeFen.Sql.ResultInfo.None);
        }
        else if (parser.GetSelect() != null) {
          return EvaluateStatement(parser.GetSelect());
        }
      }
      return new QueryEvaluationResult(EvdeFen.Sql.ResultInfo.Complete);
    }

    /// <summary>
    /// Criteria level names; any level other than Partial checks WHERE conditions, and only
    /// NoFormula also checks the operands of plain criteria.
    /// </summary>
    public static String FullCriteria = "Full";
    public static String PartialCriteria = "Partial";

    public static String NoFormulaCriteria = "NoFormula";

    /// <summary>
    /// Shared sentinel that stands for the whole WHERE clause in the element lists when the level
    /// is Partial.
    /// </summary>
    public static object WhereMarker = new object();
    /// <summary>
    /// Replaced by a fresh table on each evaluateCmd call.
    /// </summary>
    private TypedHashtable<OperationRank, ItemList<System.Object>> unsupportedOperations = new TypedHashtable<OperationRank, ItemList<System.Object>>();

    /// <summary>
    /// The "aggs" option turns on every aggregate except COUNT_DISTINCT, which needs
    /// "countdistinct" itself.
    /// </summary>
    private void setQueryFlags() {
      bool aggs = IsOptionEnabled("aggs");
      allowCountAggregate = aggs || IsOptionEnabled("count");
      allowAvg = aggs || IsOptionEnabled("avg");
      allowMax = aggs || IsOptionEnabled("max");
      allowMin = aggs || IsOptionEnabled("min");
      allowSum = aggs || IsOptionEnabled("sum");
      allowCountDistinct = IsOptionEnabled("countdistinct");
      allowStdev = aggs || IsOptionEnabled("stdev");
      allowStdevP = aggs || IsOptionEnabled("stdevp");
      allowVar = aggs || IsOptionEnabled("var");
      allowVarP = aggs || IsOptionEnabled("varp");
      // "joins" turns on every join type; "outerjoins" turns on only LEFT and RIGHT, so FULL still
      // needs "joins" or its own option.
      bool joins = IsOptionEnabled("joins");
      bool outerJoins = IsOptionEnabled("outerjoins");
      allowLeftJoins = joins || outerJoins || IsOptionEnabled("leftjoins");
      allowRightJoins = joins || outerJoins || IsOptionEnabled("rightjoins");
      allowFullJoins = joins || IsOptionEnabled("fulljoins");
      allowInnerJoins = joins || IsOptionEnabled("innerjoins");
      allowCrossJoins = joins || IsOptionEnabled("crossjoins");
      allowNaturalJoins = joins || IsOptionEnabled("natualjoins");
      allowCommaJoins = joins || IsOptionEnabled("commajoins");
      allowSubqueries = IsOptionEnabled("subqueries");
      allowHaving = IsOptionEnabled("having");
      allowOrderBy = IsOptionEnabled("orderby");
      allowGroupBy = IsOptionEnabled("groupby");
      allowLimit = IsOptionEnabled("limit");
      allowOffset = IsOptionEnabled("offset");
      allowNestedTables = IsOptionEnabled("nestedtables");
      // The criteria level comes from the connection's option when it is a ConnectionBase,
      // otherwise from the provider configuration, with PartialCriteria as the default in both
      // cases.
      if (connection is ConnectionBase) {
        criteriaLevel = ((ConnectionBase) (connection)).GetOption(DbOptions.SQLCapabilityCriteria, PartialCriteria);
      } else {
        criteriaLevel = ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.SQLCapabilityCriteria, PartialCriteria);
      }
    }
    #endregion
  }

  /// <summary>
  /// Keeps index metadata entries ordered and looked up by catalog, schema, table and column name.
  /// </summary>
  class IndexInfoCollection: ItemCollection<IndexInfo> {
    public IndexInfoCollection(IndexInfo[] elements):base(elements) {}
    public IndexInfoCollection():base(new IndexInfo[]{}) {}

    public IndexInfo GetIndexAt(int index) {
      IndexInfo tempReturnValue = GetItem(index);
      return tempReturnValue;
    }

    public IndexInfo[] ToArray() {
      IndexInfo[] tempReturnValue = Items.ToArray();
      return tempReturnValue;
    }

    /// <summary>
    /// Builds a probe entry holding only the four names plus fixed defaults and scans linearly with
    /// Compare, returning the first match's position or -1. An element whose read throws is
    /// skipped, and a null element matches any probe because Compare returns 0.
    /// </summary>
    public int FindIndexPosition(String catalog, String schema, String table, String column) {
      int count = GetCount();
      IndexInfo index = new IndexInfo(catalog, schema, table, null, column, false, false, -1, "A", -1, null);
      for (int i = 0; i < count; i++) {
        try {
          IndexInfo elem = this.GetIndexAt(i);
          if(Compare(index, elem) == 0) {
            return i;
          }
        }
        catch (Exception exp) {

        }
      }
      return -1;
    }

    /// <summary>
    /// Orders by catalog, then schema, then table, then column, returning the first non-zero
    /// CompareNames result; the other index fields never affect the order. A null on either side
    /// counts as equal.
    /// </summary>
    public override int Compare(IndexInfo i1, IndexInfo i2) {
      if (i1 != null && i2 != null) {
        int catalogResult = CompareNames(i1.GetCatalogName(), i2.GetCatalogName());
        if (catalogResult != 0) {
          return catalogResult;
        }

        int schemaResult = CompareNames(i1.GetSchemaName(), i2.GetSchemaName());
        if (schemaResult != 0) {
          return schemaResult;
        }

        int tableResult = CompareNames(i1.GetTableName(), i2.GetTableName());
        if (tableResult != 0) {
          return tableResult;
        }

        int columnResult = CompareNames(i1.GetColumnName(), i2.GetColumnName());
        return columnResult;
      }
      else {
        return 0;
      }
    }

    /// <summary>
    /// Field names match case-insensitively; any unknown name falls back to the table name.
    /// </summary>
    protected internal override String GetValueByName(IndexInfo obj, String fieldName) {
      if (Utilities.EqualsIgnoreCase("CatalogName", fieldName)) {
        return obj.GetCatalogName();
      }
      else if (Utilities.EqualsIgnoreCase("SchemaName", fieldName)) {
        return obj.GetSchemaName();
      }
      else if (Utilities.EqualsIgnoreCase("TableName", fieldName)) {
        return obj.GetTableName();
      }
      else if (Utilities.EqualsIgnoreCase("ColumnName", fieldName)) {
        return obj.GetColumnName();
      }
      else {
        return obj.GetTableName();
      }
    }

    /// <summary>
    /// Always returns null, so no entry has a key.
    /// </summary>
    protected internal override String GetKey(IndexInfo obj) {
      String orderFields = null;
      return orderFields;
    }
  }

}
