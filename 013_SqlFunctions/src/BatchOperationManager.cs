/*
 * Stages batched INSERT, UPDATE, DELETE and UPSERT statements in per-table temp tables, then
 * applies each temp table to its real table with one set-based statement. AddBatch analyzes each
 * distinct statement text once into a BatchStatement, which rewrites it as an INSERT into a temp
 * table named after the source table and operation. That insert runs with the caller's parameters,
 * and a BatchItem is recorded both in the matching BatchGroup and in the manager's ordered item
 * list. ExecuteBatch runs the groups by operation, copies per-row outcomes from the LastResultInfo
 * cache table onto the items, and returns row counts in add order. ClearBatch drops the temp
 * tables and resets the batch, and AddBatch calls it automatically after an execution.
 */
using System;
using System.Security;
using System.Data;
using System.Collections.Concurrent;
using Microsoft.VisualBasic;
using EvdeFen.Sql;

namespace SqlFunctions {
/// <exclude/>
internal class BatchOperationManager : EvdeFen.Sql.IBatchOperationMgr {

  /// <exclude/>
  protected internal ConnectionBase context;
  /// <exclude/>
  protected internal TypedHashtable<string, BatchGroup> groups;
  /// <exclude/>
  protected internal TypedHashtable<string, BatchStatement> statements;
  /// <exclude/>
  protected internal ItemList<BatchItem> items;
  /// <exclude/>
  protected internal bool isExecuted;
  /// <exclude/>
  protected internal int executionCount = 1;
  /// <exclude/>
  public BatchOperationManager(ConnectionBase dbConn) {
    // The statement cache, group map and ordered item list start empty, and executionCount starts
    // at 1 and rises once per ExecuteBatch call.
    this.context = dbConn;
    groups = new TypedHashtable<string, BatchGroup>();
    statements = new TypedHashtable<string, BatchStatement>();
    items = new ItemList<BatchItem>();
    isExecuted = false;
  }
  /// <exclude/>
  public void AddBatch(EvdeFen.Sql.SqlParser stmt) {
    // Delegates with a null parameter collection, which is stored on the item and passed to the
    // staged insert as is.
    AddBatch(stmt, null);
  }
  /// <exclude/>
  public virtual void AddBatch(EvdeFen.Sql.SqlParser stmt, EvdeFen.Sql.QueryParameterCollection pCol) {
    {
      // Cannot AddBatch once ExecuteBatch has been called.
      if (isExecuted == true) {
        // Adding after ExecuteBatch starts a fresh batch: old temp tables are dropped and groups
        // and items reset. The statements cache is kept, so a text seen before skips validation
        // and analysis.
        ClearBatch();
      }
      // Check if it is a new query.
      BatchStatement batchStatement = FindStatement(stmt);
      // The cache is keyed by the original text, so each distinct text is validated and analyzed
      // only once.
      if (batchStatement == null) {
        // New query.
        // Check if it's a valid statement.
        BatchOperationManager.ValidateWhereClause(stmt, context);
        // Analyze the statement.
        batchStatement = new BatchStatement(stmt);
        // Initialize throws for anything other than an insert, update, delete or upsert, and in
        // that case nothing is stored for this text.
        batchStatement.Initialize(this);
        string s = stmt.GetOriginal();
        // Store it per query text.
        if (statements.ContainsKey(s) == false) {
          statements.SetItem(s, batchStatement);
        }
      }

      // Check if a batch info for the temp table already exists.
      string tableKey = BatchGroup.GetUpperFullName(batchStatement.GetTempTable());
      // Groups are keyed by the upper-cased full temp table name, which carries both the source
      // table and the operation. All updates to Orders therefore share one group whatever their
      // column sets, while inserts to Orders get another.
      BatchGroup group;
      if (groups.ContainsKey(tableKey)) {
        // Get the exisiting batch info.
        group = groups.GetItem(tableKey);
      } else {
        // Create a new batch info.
        group = new BatchGroup(batchStatement.GetSourceTable(), batchStatement.GetTempTable(), batchStatement.GetOperationType());
        // The first constructor argument is the real table and the second the temp table; the
        // operation type decides which SQL BuildSql later emits.
        groups.SetItem(tableKey, group);
      }
      // Create a batch query.
      BatchItem item = new BatchItem(batchStatement.GetBatchParser(), pCol);
      // Load the row into the temp table.
      batchStatement.Execute(pCol);
      // The row is written to the temp table before the item is registered, so if that insert
      // throws, no item is left behind and the call gets no row-count slot.
      group.AddItem(item);
      // items keeps global add order across all groups. The array ExecuteBatch returns and the
      // index taken by GetBatchAffectedRows and GetBatchError both follow this order, not the
      // order in which groups execute.
      items.Add(item);
      // Count query.
      // Get all columns.
      group.IncrementItemCount();
      // The group's column list becomes the case-insensitive union of every staged insert's
      // columns, so BuildSql copies every column that any statement in the group touched.
      foreach (EvdeFen.Sql.SqlColumn col in batchStatement.GetBatchParser().GetInsert().GetColumns()) {
        // Set columns.
        group.AddColumn(col.GetColumnName());
      }
    }
  }
  /// <exclude/>
  public void ClearBatch() {
    {
      // The outer catch covers errors from reading the key list or the query cache itself.
      try {
        // Remove the temp tables built.
        if (groups != null) {
          IObjectHolder keys = groups.GetKeyList();
          // Temp tables live in the connection's query cache, so they are dropped there.
          BulkRowsTable cache = context.GetQueryCache();
          // Temp tables are dropped one by one. A failure to drop one table does not stop the loop,
          // and the finally block still resets the lists and the executed flag.
          while (keys.IsDirty()) {
            string key = (string)keys.GetObject();
            BatchGroup group = groups.GetItem(key);
            // BatchGroup.GetSourceTable returns the group's temp table, its second constructor
            // argument, so only temp tables are dropped here and never the real target.
            if (group != null && group.GetSourceTable() != null) {
              try {
                cache.DropTable(group.GetSourceTable());
              } catch (System.Exception) {
                // Do nothing if not able to drop temp table.
              }
            }
          }
        }
      } catch (System.Exception) {
        // Do nothing if not able to drop temp table.
      } finally {
        // statements is left untouched, so analyzed statements and their prepared temp inserts
        // survive a clear.
        groups.Clear();
        items.Clear();
        isExecuted = false;
      }
    }
  }
  /// <exclude/>
  public int[] ExecuteBatch() {
    // The batch has already been executed.
    if (isExecuted == true) {
      // Do not throw any runtime exception.
      return new int[]{};
    }
    // Turn off autocommit if specified.
    bool autoCommitChanged = false;
    try {
      // DisableAutoCommitInBatch defaults to true. Autocommit is only changed when the data access
      // layer reports it on; otherwise no commit is issued here and committing stays with the
      // caller.
      if (context.GetFlag("DisableAutoCommitInBatch", true) && this.IsAutoCommit()) {
        // SetAutoCommit returns false when there is no data access object, and then no commit,
        // rollback or restore happens later.
        autoCommitChanged = SetAutoCommit(false);
      }
    } catch (System.Exception e) {
      // A failure while switching autocommit off is only logged. autoCommitChanged stays false,
      // and the batch runs under the existing commit mode.
      context.LogMessage(e.Message, 2);
    }
    try {
      // Apply the staged inserts, upserts, updates and deletes.
      ExecuteOperation(1);
      ExecuteOperation(4);
      ExecuteOperation(2);
      ExecuteOperation(3);
      // Commit at once if autocommit has been turned off.
      if (autoCommitChanged == true) {
        // All groups are committed together. A group whose statement failed keeps its error on its
        // items and does not stop the commit of the others.
        context.CommitWork();
      }
      int count = 0;
      // Create an array of rowcounts.
      if (items != null) {
        count = items.CountItems();
      }
      // There is one slot per staged item. For example, three adds give a length-3 array holding 1
      // where LastResultInfo reported success and 0 otherwise.
      int[] rowCounts = new int[count];
      for (int index = 0;index < count;index++) {
        rowCounts[index] = items.GetItem(index).GetAffectedRows();
      }
      // Once marked executed, a second call returns an empty array and the next AddBatch clears
      // the batch first.
      isExecuted = true;
      return rowCounts;
    } catch (System.Exception e) {
      // Per-group statement errors are caught inside ExecuteOperation and recorded on the items.
      // Only errors that escape it, or that come from the commit, reach this rollback, which runs
      // only when this method turned autocommit off.
      if (autoCommitChanged == true) {
        context.RollbackWork();
      }
      // The caught exception is kept as the inner exception of the DetailedException.
      throw new DetailedException("Batch", ExceptionFormatter.L(e), e);
    } finally {
      // The counter advances on success and on failure alike, so each call passes a new number to
      // the group statements in ExecuteOperation.
      executionCount++;
      // Turn autocommit back on if it was turned off.
      if (autoCommitChanged == true) {
        // Runs even after a rollback or exception, returning the connection to autocommit mode.
        SetAutoCommit(true);
      }
    }
  }
  /// <exclude/>
  public int GetBatchAffectedRows(int query_index) {
    // Indexes follow add order. Out-of-range values, including negatives and any index on an empty
    // batch, give 0 instead of throwing.
    if (query_index > -1 && query_index < items.CountItems()) {
      return items.GetItem(query_index).GetAffectedRows();
    } else {
      return 0;
    }
  }
  /// <exclude/>
  public System.Exception GetBatchError(int query_index) {
    // The same range rule applies. A null result means either no error or an index out of range,
    // and before ExecuteBatch every item's error is null.
    if (query_index > -1 && query_index < items.CountItems()) {
      return items.GetItem(query_index).GetError();
    } else {
      return null;
    }
  }
  /// <exclude/>
  public int GetBatchCount() {
    // Counts the items added since the last clear, whether or not the batch has run.
    int count = items.CountItems();
    return count;
  }
  /// <exclude/>
  protected internal virtual void ExecuteOperation(int execStep) {
    // Runs every group of one operation type. Each group's SQL goes out as a single statement, and
    // the group's items then take their outcomes from LastResultInfo.
    int verbosity = context.GetVerbosity();
    BatchGroup[] batchGroups = this.GetGroupsByOperation(execStep);
    foreach(BatchGroup group in batchGroups) {
      // Get a query for this temp table.
      string sql = null;
      DataStatementBase statement = null;
      System.Exception executeError = null;
      // A failure building or executing one group's statement is captured rather than thrown, so
      // later groups and later operation steps still run.
      try {
        sql = group.BuildSql();
        statement = new StatementFactory().CreateField(context, 1, sql);
        // The query text set here is the current executionCount, not SQL; the SQL was already
        // passed to CreateField.
        statement.SetQueryText(executionCount + "");
        statement.Execute(EvdeFen.Sql.QueryParameterCollection.Empty);
      } catch(System.Exception e) {
        executeError = e;
        if (verbosity > 0) {
          context.LogMessage(ExceptionFormatter.L(e), 0);
        }
      } finally {
        if (statement != null) {
          // Resources are released even when Execute throws, before results are read.
          statement.CloseResources();
        }
      }
      // Evaluate the last result info.
      BulkRowsTable cache = context.GetQueryCache();
      ResultRow[] results;
      // LastResultInfo is read from the query cache after the statement. If that table is absent,
      // every item in the group gets 0 rows.
      if (cache.HasTable("LastResultInfo")) {
        results = cache.ReadRows("LastResultInfo");
      } else {
        results = new ResultRow[0];
      }
      BatchItem[] batchItems = group.GetItems();
      // Result rows are paired with items by position, item k with row k. Items beyond the last
      // row get 0 rows and no result error; for example, five items and three rows leave items 3
      // and 4 at 0.
      for (int index = 0;index < batchItems.Length;index++) {
        System.Exception resultError = null;
        BatchItem item = batchItems[index];
        int affectedRows = 0;
        if (index < results.Length) {
          ResultRow row = results[index];
          if (row != null) {
            // Each successful row counts as exactly one affected row. Success is parsed with false
            // as the default, so only a value accepted as true gives 1.
            if (Utilities.ParseBoolStrict(row.uT("Success"), false)) {
              affectedRows = 1;
            }
            string errorMessage = row.uT("ErrorMessage");
            string statusCode = row.uT("ErrorStatusCode");
            // A message with no status code still produces an error, coded BatchException. A
            // status code with no message produces none.
            statusCode = Utilities.IsNullOrEmpty(statusCode) ? "BatchException" : statusCode;
            if (!Utilities.IsNullOrEmpty(errorMessage)) {
              resultError = ErrorFactory.O(statusCode, errorMessage);
            }
          }
        }
        // A statement-level failure overrides any per-row error and is set on every item of the
        // group, while affectedRows still comes from whatever LastResultInfo holds.
        System.Exception error = ((executeError != null) ? executeError : resultError);
        item.SetAffectedRows(affectedRows);
        item.SetError(error);
        if (verbosity > 0 && error != null) {
          context.LogMessage(ExceptionFormatter.L(error), 0);
        }
      }
    }
  }
  /// <exclude/>
  protected internal BatchGroup[] GetGroupsByOperation(int execStep) {
    ItemList<BatchGroup> matching = new ItemList<BatchGroup>();
    // Returns an empty array when no group has this operation type; the order is that of the key
    // list.
    if (groups != null) {
      IObjectHolder keys = groups.GetKeyList();
      while (keys.IsDirty()) {
        string key = (string)keys.GetObject();
        BatchGroup group = groups.GetItem(key);
        if (group.GetOperationType() == execStep) {
          matching.Add(group);
        }
      }
    }
    BatchGroup[] result = matching.ToArrayOf(typeof(BatchGroup));
    return result;
  }
  /// <exclude/>
  internal ConnectionBase GetContext() {
    ConnectionBase result = context;
    return result;
  }
  /// <exclude/>
  internal static void BuildColumnsAndValues(EvdeFen.Sql.SqlParser stmt, TextBuilder columns_wz, TextBuilder select_wz) {
    // Create INSERT column and SELECT column queries.
    EvdeFen.Sql.SqlStatement statement = stmt.GetStatement();
    // Columns from the SET or VALUES list come first, then every column compared in the WHERE
    // tree. An update's temp row therefore holds both the new values and the key values.
    BatchOperationManager.AppendColumns(statement.GetColumns(), columns_wz, select_wz);
    BatchOperationManager.AppendCriteria(statement.GetCriteria(), columns_wz, select_wz);
  }
  private static void AppendColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, TextBuilder columns_wz, TextBuilder select_wz) {
    // Create INSERT column and SELECT column queries.
    foreach (EvdeFen.Sql.SqlColumn column in columns) {
      // The separator is written to both builders together, keeping the Nth column and the Nth
      // value aligned.
      if (columns_wz.B() > 0) {
        columns_wz.uS(", ");
        select_wz.uS(", ");
      }
      // Set INSERT column.
      columns_wz.uS("[").uS(column.GetColumnName()).uS("]");
      // Set SELECT column and value.
      // Check if the value is set with a parameter.
      if (column.IsValueParameter() == true) {
        // Set SELECT value if there is a parameter.
        select_wz.uS(((EvdeFen.Sql.SqlGeneralColumn)column).GetValueParameterName());
      } else {
        // Evaluate the value.
        EvdeFen.Sql.SqlValue value = column.EvaluateValue();
        // A NULL literal stays unquoted, and any other evaluated value becomes a quoted string: 42
        // becomes '42' and O'Brien becomes 'O''Brien'.
        if (value.GetValueType() == EvdeFen.Sql.SqlValueType.NULL) {
          select_wz.uS("NULL");
        } else {
          // Escape the string and set single quotes.
          select_wz.uS("'").uS(EscapeLiteral(value.GetValueAsString(""))).uS("'");
        }
      }
    }
  }
  private static string EscapeLiteral(string value) {
    // Doubling single quotes keeps the value inside one SQL string literal; null passes through
    // unchanged.
    return value == null ? value : value.Replace("'", "''");
  }
  /// <summary>
  /// Walks the WHERE tree recursively, adding one column-and-value pair for each comparison that
  /// names a column and skipping comparisons that name none.
  /// </summary>
  private static void AppendCriteria(EvdeFen.Sql.SqlConditionNode node, TextBuilder columns_wz, TextBuilder select_wz) {
    // Create INSERT column and SELECT column queries.
    if (node is EvdeFen.Sql.SqlCriteria) {
      EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)node;
      string columnName = null;
      string parameterName = null;
      EvdeFen.Sql.SqlValue value = null;
      // Both sides are inspected, and the right side is read after the left. For WHERE Id = ? the
      // column comes from the left and the parameter from the right; if both sides supply the same
      // kind of item, the right one wins.
      if (criteria.IsLeftParameter()) {
        parameterName = ((EvdeFen.Sql.SqlValueExpression)criteria.GetLeft()).GetParameterName();
      } else if (criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn) {
        columnName = ((EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
      } else if (criteria.GetLeft() is EvdeFen.Sql.SqlValueExpression) {
        value = ((EvdeFen.Sql.SqlValueExpression)criteria.GetLeft()).Evaluate();
      } else if (criteria.GetLeft() is EvdeFen.Sql.SqlFormulaColumn) {
        value = ((EvdeFen.Sql.SqlFormulaColumn)criteria.GetLeft()).Evaluate();
      }
      if (criteria.IsRightParameter()) {
        parameterName = ((EvdeFen.Sql.SqlValueExpression)criteria.GetRight()).GetParameterName();
      } else if (criteria.GetRight() is EvdeFen.Sql.SqlGeneralColumn) {
        columnName = ((EvdeFen.Sql.SqlGeneralColumn)criteria.GetRight()).GetColumnName();
      } else if (criteria.GetRight() is EvdeFen.Sql.SqlValueExpression) {
        value = ((EvdeFen.Sql.SqlValueExpression)criteria.GetRight()).Evaluate();
      } else if (criteria.GetRight() is EvdeFen.Sql.SqlFormulaColumn) {
        value = ((EvdeFen.Sql.SqlFormulaColumn)criteria.GetRight()).Evaluate();
      }
      // A comparison between two values or two parameters names no column and contributes nothing.
      if (!Utilities.IsNullOrEmpty(columnName)) {
        // Set INSERT/SELECT delimiter.
        if (columns_wz.B() > 0) {
          columns_wz.uS(", ");
          select_wz.uS(", ");
        }
        // Set INSERT column.
        columns_wz.uS("[").uS(columnName).uS("]");
        // Set SELECT column and value.
        // Check if the value is set with a parameter.
        if (parameterName != null) {
          // Set SELECT value if there is a parameter.
          select_wz.uS(parameterName);
        } else {
          if (value.GetValueType() == EvdeFen.Sql.SqlValueType.NULL) {
            select_wz.uS("NULL");
          } else {
            // Escape the string and set single quotes.
            select_wz.uS("'").uS(EscapeLiteral(value.GetValueAsString(""))).uS("'");
          }
        }
      }
    } else if (node is EvdeFen.Sql.SqlCondition) {
      EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)node;
      // Both AND and OR nodes are descended here. When validation is active, ValidateWhereClause
      // has already refused OR for updates and deletes.
      if (condition.GetLeft() is EvdeFen.Sql.SqlConditionNode) {
        BatchOperationManager.AppendCriteria((EvdeFen.Sql.SqlConditionNode)condition.GetLeft(), columns_wz, select_wz);
      }
      if (condition.GetRight() is EvdeFen.Sql.SqlConditionNode) {
        BatchOperationManager.AppendCriteria((EvdeFen.Sql.SqlConditionNode)condition.GetRight(), columns_wz, select_wz);
      }
    }
  }
  /// <summary>
  /// Returns null for a text not yet analyzed, which AddBatch treats as a new statement.
  /// </summary>
  private BatchStatement FindStatement(EvdeFen.Sql.SqlParser stmt) {
    string original = stmt.GetOriginal();
    if (statements.ContainsKey(original) == true) {
      return statements.GetItem(original);
    } else {
      return null;
    }
  }
  private bool IsAutoCommit() {
    // Retrieve the value of the AutoCommit property from the driver
    EvdeFen.Sql.IDataAccess dataAccess = context.GetDataAccess();
    // With no data access object, autocommit counts as off, so ExecuteBatch leaves the commit mode
    // alone.
    if (dataAccess != null) {
      return dataAccess.GetAutoCommit();
    } else {
      return false;
    }
  }
  /// <summary>
  /// Returns whether the change was applied, which ExecuteBatch uses to decide on commit, rollback
  /// and restore.
  /// </summary>
  private bool SetAutoCommit(bool flag) {
    EvdeFen.Sql.IDataAccess dataAccess = context.GetDataAccess();
    if (dataAccess != null) {
      dataAccess.SetAutoCommit(flag);
      return true;
    } else {
      return false;
    }
  }
  public static void ValidateWhereClause(EvdeFen.Sql.SqlParser sqlParser, ConnectionBase connection) {
    // Offline connections skip the check entirely.
    bool offline = connection.IsOffline();
    // The connection flag AllowNonKeyColumnInWhereClause decides, with the AllowUpdatesWithoutKey
    // option as its default; that option itself defaults to false, so the check runs.
    bool allowNonKey = connection.GetFlag("AllowNonKeyColumnInWhereClause", connection.GetOptionFlag(EvdeFen.Sql.DbOptions.AllowUpdatesWithoutKey, false));
    if (!offline && !allowNonKey) {
      // Check the WHERE clause.
      if (sqlParser != null && sqlParser.GetStatement() != null && (EvdeFen.Sql.StatementType.UPDATE == sqlParser.GetStatementType() || EvdeFen.Sql.StatementType.DELETE == sqlParser.GetStatementType())) {
        // Inserts and upserts are never checked, only updates and deletes that have a parsed
        // statement.
        EvdeFen.Sql.SqlStatement statement = sqlParser.GetStatement();
        EvdeFen.Sql.SqlTable table = statement.GetTable();
        // The column metadata for the target table supplies both the key flags and the extra info
        // read in CheckCriteria.
        ColumnInfoCollection columns = connection.QueryColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), true);
        BatchOperationManager.CheckCriteria(statement.GetCriteria(), columns);
      }
    }
  }
  /// <summary>
  /// Accepts only a WHERE tree of AND nodes whose leaves each compare a key column to a value with
  /// '='. A null node reaches the final else, so a missing WHERE clause throws. For WHERE Id = 5
  /// AND Region = 'EU' with only Id a key, the Region leaf throws naming [Region], and WHERE Id
  /// &gt; 5 throws naming [Id].
  /// </summary>
  private static void CheckCriteria(EvdeFen.Sql.SqlConditionNode node, ColumnInfoCollection primarykeys) {
    if (node is EvdeFen.Sql.SqlCriteria) {
      bool isKey = false;
      bool isEqual = false;
      bool isValue = false;
      string columnName = "";
      EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)node;
      if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.EQUAL) {
        isEqual = true;
      }
      // Either side may hold the column, and the other side must be a value expression, which
      // includes parameters as AppendCriteria's cast shows. Column-to-column comparisons fail.
      if (criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn) {
        columnName = ((EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
        if (criteria.GetRight() is EvdeFen.Sql.SqlValueExpression) {
          isValue = true;
        }
      } else if (criteria.GetRight() is EvdeFen.Sql.SqlGeneralColumn) {
        columnName = ((EvdeFen.Sql.SqlGeneralColumn)criteria.GetRight()).GetColumnName();
        if (criteria.GetLeft() is EvdeFen.Sql.SqlValueExpression) {
          isValue = true;
        }
      }
      // A column that is not a primary key still passes when its metadata marks it valid in WHERE
      // clauses.
      if (primarykeys != null && primarykeys.c(columnName)) {
        if (primarykeys.IsKeyByName(columnName)) {
          isKey = true;
        } else {
          string validInWhere = primarykeys.GetExtraInfo2(columnName, UpdateOperation.ValidInWhereMarker);
          if (Utilities.ParseBoolStrict(validInWhere, false)) {
            isKey = true;
          }
        }
      }
      // All three conditions must hold. The message names the offending column, or is blank when
      // neither side was a column.
      if (!(isKey == true && isEqual == true && isValue == true)) {
        throw ErrorFactory.O("", ErrorFactory.Q("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", columnName));
      }
    } else if (node is EvdeFen.Sql.SqlCondition) {
      EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)node;
      // If its an AND join then check all clauses.
      // If its an OR join then fail.
      if (condition.GetLogicOp() != EvdeFen.Sql.SqlLogicalOperator.And) {
        // OR, or any operator other than AND, rejects the whole filter without naming a column.
        throw ErrorFactory.O("", ErrorFactory.Q("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", ""));
      }
      if (condition.GetLeft() is EvdeFen.Sql.SqlConditionNode) {
        BatchOperationManager.CheckCriteria((EvdeFen.Sql.SqlConditionNode)condition.GetLeft(), primarykeys);
      }
      if (condition.GetRight() is EvdeFen.Sql.SqlConditionNode) {
        BatchOperationManager.CheckCriteria((EvdeFen.Sql.SqlConditionNode)condition.GetRight(), primarykeys);
      }
    } else {
      throw ErrorFactory.O("", ErrorFactory.Q("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", ""));
    }
  }
}


/// <exclude/>
internal class BatchStatement {

  /// <summary>
  /// The statement as the caller wrote it.
  /// </summary>
  private EvdeFen.Sql.SqlParser parser;
  /// <summary>
  /// The rewritten INSERT into the temp table. It becomes each BatchItem's parser and supplies the
  /// group's column names.
  /// </summary>
  private EvdeFen.Sql.SqlParser batchParser;
  /// <summary>
  /// The prepared LastResultInfoPlan that executes the temp insert.
  /// </summary>
  private DataStatementBase statement;
  private EvdeFen.Sql.SqlTable sourceTable;
  private EvdeFen.Sql.SqlTable tempTable;
  /// <summary>
  /// 1 insert, 2 update, 3 delete, 4 upsert.
  /// </summary>
  private int operationType;

  public BatchStatement(EvdeFen.Sql.SqlParser sqlparser) {
    this.parser = sqlparser;
  }
  public EvdeFen.Sql.SqlParser GetBatchParser() {
    EvdeFen.Sql.SqlParser result = this.batchParser;
    return result;
  }
  public EvdeFen.Sql.SqlTable GetSourceTable() {
    EvdeFen.Sql.SqlTable result = sourceTable;
    return result;
  }
  public EvdeFen.Sql.SqlTable GetTempTable() {
    EvdeFen.Sql.SqlTable result = tempTable;
    return result;
  }
  public int GetOperationType() {
    int result = operationType;
    return result;
  }
  /// <summary>
  /// Classifies the statement, derives the temp table, rewrites the statement as an insert into it,
  /// and prepares that insert once so Execute can rerun it for each parameter set.
  /// </summary>
  public void Initialize(BatchOperationManager nw) {
    string sqlType;
    EvdeFen.Sql.SqlStatement stmt = parser.GetStatement();
    if (stmt is EvdeFen.Sql.SqlInsertStatement) {
      operationType = 1;
      sqlType = "@INSERT";
    } else if (stmt is EvdeFen.Sql.SqlUpdateStatement) {
      operationType = 2;
      sqlType = "@UPDATE";
    } else if (stmt is EvdeFen.Sql.SqlDeleteStatement) {
      operationType = 3;
      sqlType = "@DELETE";
    } else if (stmt is EvdeFen.Sql.SqlUpsertStatement) {
      operationType = 4;
      sqlType = "@UPSERT";
    } else {
      throw new System.Exception(ErrorFactory.Q("The query cannot be executed: {0} is not supported.", parser.GetOriginal()));
    }
    // The temp table keeps the source catalog and schema when they are present.
    string sCatalog = null;
    string sSchema = null;
    string sName = null;
    // Retrieve the source table.
    EvdeFen.Sql.SqlTable table = parser.GetStatement().GetTable();
    if (table != null && !Utilities.IsNullOrEmpty(table.GetCatalog())) {
      sCatalog = table.GetCatalog();
    }
    if (table != null && !Utilities.IsNullOrEmpty(table.GetSchema())) {
      sSchema = table.GetSchema();
    }
    // The name is the source name plus the operation tag and #Temp, so an update of Orders gives
    // Orders@UPDATE#Temp. An empty source name leaves the temp name null.
    if (table != null && !Utilities.IsNullOrEmpty(table.GetName())) {
      sName = table.GetName() + sqlType + "#Temp";
    }
    sourceTable = table;
    tempTable = new EvdeFen.Sql.SqlTable(sCatalog, sSchema, sName);
    EvdeFen.Sql.SqlParser where;
    try {
      TextBuilder columnList = new TextBuilder();
      TextBuilder valueList = new TextBuilder();
      // For UPDATE Orders SET Qty = ? WHERE Id = 7 this yields the columns [Qty], [Id] and the
      // values parameter name and '7', so the temp row holds the new value and the key.
      BatchOperationManager.BuildColumnsAndValues(parser, columnList, valueList);
      TextBuilder select = new TextBuilder();
      select.uS("INSERT INTO ").uS(tempTable.GetFullName('[', ']')).uS(" (").uS(columnList.ToString()).uS(") VALUES (").uS(valueList.ToString()).uS(")");
      where = EvdeFen.Sql.SqlParser.Parse(select.ToString());
    } catch (System.Exception e) {
      // The formatted message is kept, but the caught exception is not attached.
      throw new System.Exception(ExceptionFormatter.L(e));
    }
    DataStatementBase plan = new LastResultInfoPlan();
    plan.SetConnection(nw.GetContext());
    plan.SetQuery(where);
    plan.SetCommandType(1);
    // RefreshTable and Prepare run once here, so each later Execute reuses the prepared plan.
    plan.RefreshTable();
    plan.Prepare();
    plan.commandType = 1;
    statement = plan;
    batchParser = where;
  }
  public void Execute(EvdeFen.Sql.QueryParameterCollection parameters) {
    EvdeFen.Sql.IResultSet resultSet = null;
    try {
      // Parameter values bind to the parameter names copied into the VALUES list; the result set
      // is closed even when execution fails.
      resultSet = statement.Execute(parameters);
    } catch(System.Exception e) {
      throw new System.Exception(ExceptionFormatter.L(e));
    } finally {
      if (resultSet != null) {
        resultSet.Close();
      }
    }
  }
}


/// <exclude/>
internal class BatchGroup {

  /// <summary>
  /// The real table the group writes to, returned by GetTargetTable.
  /// </summary>
  private EvdeFen.Sql.SqlTable fromTable;
  /// <summary>
  /// The temp table, returned by GetSourceTable and dropped by ClearBatch.
  /// </summary>
  private EvdeFen.Sql.SqlTable toTable;
  private int operationType;
  /// <summary>
  /// Upper-cased column names mapped to their first spelling, used only to drop case-insensitive
  /// duplicates.
  /// </summary>
  private TypedHashtable<string, string> columnKeys = new TypedHashtable<string, string>();
  /// <summary>
  /// Columns in first-seen order, which BuildSql uses for both the target list and the SELECT list.
  /// </summary>
  private ItemList<string> columns = new ItemList<string>();
  private int itemCount = 0;
  private ItemList<BatchItem> items = new ItemList<BatchItem>();

  public BatchGroup(EvdeFen.Sql.SqlTable frtable, EvdeFen.Sql.SqlTable totable, int execStep) {
    this.fromTable = frtable;
    this.toTable = totable;
    this.operationType = execStep;
  }
  public void AddItem(BatchItem batchQuery) {
    items.Add(batchQuery);
  }
  /// <summary>
  /// Upper-casing makes group lookup ignore case, so [orders@UPDATE#Temp] and [Orders@UPDATE#Temp]
  /// share one group.
  /// </summary>
  public static string GetUpperFullName(EvdeFen.Sql.SqlTable table) {
    string fullName = table.GetFullName('[', ']');
    string upperName = fullName.ToUpper();
    return upperName;
  }
  public EvdeFen.Sql.SqlTable GetTargetTable() {
    EvdeFen.Sql.SqlTable result = this.fromTable;
    return result;
  }
  public EvdeFen.Sql.SqlTable GetSourceTable() {
    EvdeFen.Sql.SqlTable result = this.toTable;
    return result;
  }
  public int GetOperationType() {
    int result = this.operationType;
    return result;
  }
  /// <summary>
  /// Adding Qty, then QTY, then Price keeps Qty and Price, in that order.
  /// </summary>
  public void AddColumn(string fieldName) {
    string key = fieldName.ToUpper();
    if (columnKeys.ContainsKey(key) == false) {
      columnKeys.SetItem(key, fieldName);
      this.columns.Add(fieldName);
    }
  }
  public void IncrementItemCount() {
    itemCount++;
  }
  /// <summary>
  /// Builds one set-based statement from the temp table into the real table using the collected
  /// columns. The insert, update and upsert forms name the columns on both sides, and the delete
  /// form uses the column list in its EXISTS select.
  /// </summary>
  public string BuildSql() {
    TextBuilder columnList = new TextBuilder();
    for (int index = 0;index < this.columns.CountItems();index++) {
      if (columnList.B() > 0) {
        columnList.uS(", ");
      }
      columnList.uS("[").uS(this.columns.GetItem(index)).uS("]");
    }
    string fromName = this.fromTable.GetFullName('[', ']');
    string toName = this.toTable.GetFullName('[', ']');
    if (this.operationType == 1) {
      TextBuilder sql = new TextBuilder();
      sql.uS("INSERT INTO ").uS(fromName).uS(" (").uS(columnList.ToString()).uS(") ");
      sql.uS("SELECT ").uS(columnList.ToString()).uS(" FROM ").uS(toName);
      string query = sql.ToString();
      return query;
    } else if (this.operationType == 2) {
      TextBuilder sql = new TextBuilder();
      sql.uS("UPDATE ").uS(fromName).uS(" (").uS(columnList.ToString()).uS(") ");
      sql.uS("SELECT ").uS(columnList.ToString()).uS(" FROM ").uS(toName);
      string query = sql.ToString();
      return query;
    } else if (this.operationType == 3) {
      TextBuilder sql = new TextBuilder();
      sql.uS("DELETE FROM ").uS(fromName).uS(" ");
      sql.uS("WHERE EXISTS SELECT ").uS(columnList.ToString()).uS(" FROM ").uS(toName);
      string query = sql.ToString();
      return query;
    } else if (this.operationType == 4) {
      TextBuilder sql = new TextBuilder();
      sql.uS("UPSERT INTO ").uS(fromName).uS(" (").uS(columnList.ToString()).uS(") ");
      sql.uS("SELECT ").uS(columnList.ToString()).uS(" FROM ").uS(toName);
      string query = sql.ToString();
      return query;
    }
    // An operation type outside 1 to 4 throws, naming the real table.
    throw new System.Exception(ErrorFactory.Q("Invalid query [{0}].", fromName));
  }
  /// <summary>
  /// Items come back in the order they were added to this group, which ExecuteOperation pairs by
  /// position with LastResultInfo rows.
  /// </summary>
  public BatchItem[] GetItems() {
    BatchItem[] result = items.ToArrayOf(typeof(BatchItem));
    return result;
  }
}


/// <exclude/>
internal class BatchItem {

  /// <summary>
  /// The temp-table insert parser, not the caller's statement.
  /// </summary>
  private EvdeFen.Sql.SqlParser parser;
  private EvdeFen.Sql.QueryParameterCollection parameters;
  /// <summary>
  /// Stays 0 until ExecuteOperation sets it, and a successful row sets 1.
  /// </summary>
  private int affectedRows;
  /// <summary>
  /// Null until execution, then set to the group's statement error or to this row's LastResultInfo
  /// error.
  /// </summary>
  private System.Exception error;

  public BatchItem(EvdeFen.Sql.SqlParser queryparser, EvdeFen.Sql.QueryParameterCollection pCol) {
    this.parser = queryparser;
    this.parameters = pCol;
    this.affectedRows = 0;
  }
  public EvdeFen.Sql.SqlParser GetParser() {
    EvdeFen.Sql.SqlParser result = parser;
    return result;
  }
  public void SetAffectedRows(int rowCount) {
    this.affectedRows = rowCount;
  }
  public void SetError(System.Exception e) {
    error = e;
  }
  public int GetAffectedRows() {
    int result = affectedRows;
    return result;
  }
  public System.Exception GetError() {
    System.Exception result = error;
    return result;
  }
  public EvdeFen.Sql.QueryParameterCollection GetParameters() {
    EvdeFen.Sql.QueryParameterCollection result = parameters;
    return result;
  }
}


}
