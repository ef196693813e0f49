/*
 * Collects INSERT, UPDATE, DELETE and UPSERT statements into groups, one per target table and
 * statement kind. Each statement's values are staged as a row in an in-memory table, and later one
 * set-based statement per group moves those rows into the target table. AddBatch resolves a
 * StatementTemplate, either the one fixed by Prepare or one cached by SQL text; the template finds
 * or creates the shared BatchGroup, stages the row in the group's cached table, and records the
 * item in the group and in the overall list. ExecuteBatch runs the groups by kind, inside a
 * transaction it opens itself when it can. It then reads each item's outcome back from the
 * last-result table. The executed flag links the calls: a repeated ExecuteBatch returns nothing,
 * and the next AddBatch clears the old batch first.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
  /**
   * Batch operation manager. This class is thread-unsafe; you should not expect using the same instance simultaneously from multiple threads.
   **/
  internal class BatchManager : IBatchOperationMgr, IParserAware
  {
    /// <summary>
    /// These values are the statementKind codes; BatchGroup.BuildSql compares against the same
    /// literals 1 to 4, so they must stay in step. ExecuteBatch runs the kinds in the order insert,
    /// upsert, update, delete, not in numeric order.
    /// </summary>
    private const int InsertKind = 1;
    private const int UpdateKind = 2;
    private const int DeleteKind = 3;
    private const int UpsertKind = 4;

    private ConnectionBase connection;
    /// <summary>
    /// Groups keyed by the uppercased full name of the staging table, which is the target table
    /// name plus a kind suffix, so all statements of one kind on one table share one group and one
    /// staging table.
    /// </summary>
    private TypedHashtable<string, BatchGroup> groups;
    /// <summary>
    /// Templates for the unprepared path, keyed by the statement's original SQL text; only
    /// ClearBatch without a prepared template empties it.
    /// </summary>
    private TypedHashtable<string, StatementTemplate> templateCache;

    // if true, AddBatch will clear batch first
    // the ExecuteBatch method sets it to true after execution
    private bool executed;
    private CachingDataAccess2 dataAccess;
    /// <summary>
    /// When Prepare has set this, every AddBatch reuses it, and ClearBatch keeps the groups alive
    /// instead of discarding them.
    /// </summary>
    private StatementTemplate preparedTemplate;
    /// <summary>
    /// Static, so the first instance reads the configured format and every later instance in the
    /// process reuses it.
    /// </summary>
    private static string dateTimeFormat = null;

    // true if null value has to be set blank
    private bool nullAsBlank;
    // true if the memory table has to be dropped when the batch is cleared
    private bool dropMemoryTable;
    // true if the results have to be read through a row reader
    private bool useResultReader;

    // query counter
    private int queryCounter = 1;
    /// <summary>
    /// Every item in AddBatch order; the result array of ExecuteBatch and the index-based getters
    /// follow this order, while each group keeps its own ordered subset of the same items.
    /// </summary>
    private ItemList<BatchItem> items;

    public BatchManager(ConnectionBase conn)
    {
      {
        // Only the first construction reads the configuration; later instances skip this because
        // the static field is already set.
        bool isUnset = dateTimeFormat == null;
        if (isUnset)
        {
          dateTimeFormat = ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, SqlValue.DEFAULTDATETIMEFORMAT);
        }
      }

      connection = conn;
      groups = new TypedHashtable<string, BatchGroup>();
      templateCache = new TypedHashtable<string, StatementTemplate>();
      items = new ItemList<BatchItem>();
      executed = false;
      dataAccess = connection.GetDriverConfig().A();
      nullAsBlank = false;
      dropMemoryTable = false;
      useResultReader = false;

      // The UseNewBatch option list switches on optional behaviours: each entry is checked against
      // three names, and entries matching none of them are ignored. An absent list leaves all
      // three flags false.
      string[] options = ProviderConfiguration.ConfigReader.GetConfigAsStringArray(DbOptions.UseNewBatch, null);
      {
        bool hasOptions = options != null;
        if (hasOptions)
        {
          string[] optionList = options;
          int index = 0;
          while (index < optionList.Length)
          {
            string option = optionList[index];
            {
              bool matches = StringSlicer.t(option, "NULL_VALUE");
              if (matches)
              {
                nullAsBlank = true;
              }
              else
              {
                matches = StringSlicer.t(option, "DROP_MEMORY_TABLE");
                if (matches)
                {
                  dropMemoryTable = true;
                }
                else
                {
                  matches = StringSlicer.t(option, "VECTOR_ITEM_FOR_LAST_RESULT");
                  if (matches)
                  {
                    useResultReader = true;
                  }
                }
              }
            }
            ++index;
          }
        }
      }
    }

    /// <summary>
    /// Builds and validates a template once; later calls do nothing until Reset clears it. A
    /// failure while building the template is rethrown as a generic exception naming the original
    /// SQL text, with the cause kept as the inner exception.
    /// </summary>
    public void Prepare(SqlParser parser)
    {
      {
        bool notPrepared = preparedTemplate == null;
        if (notPrepared)
        {
          // Validation runs before the template registers its group, so a rejected statement
          // leaves groups untouched.
          ValidateStatement(parser, connection);
          StatementTemplate template = new StatementTemplate();
          try
          {
            template.Initialize(parser.GetStatement(), groups);
          }
          catch (Exception ex)
          {
            throw new Exception(ErrorFactory.Q("The query cannot be executed: {0} is not supported.", parser.GetOriginal()), ex);
          }
          preparedTemplate = template;
        }
      }
    }

    /// <summary>
    /// Dropping the prepared template first makes the ClearBatch that follows take the unprepared
    /// path, which discards groups and cached templates entirely.
    /// </summary>
    public void Reset()
    {
      preparedTemplate = null;
      ClearBatch();
    }

    public void AddBatch(SqlParser parser)
    {
      AddBatch(parser, null);
    }

    public void AddBatch(SqlParser parser, QueryParameterCollection parameters)
    {
      // A batch that already ran is cleared here rather than at the end of ExecuteBatch, so
      // results stay readable through GetBatchAffectedRows and GetBatchError until the next
      // statement is added.
      if (executed)
      {
        ClearBatch();
      }

      // With a prepared template the parser is not used to look up a template; otherwise the
      // template comes from the cache keyed by SQL text.
      StatementTemplate template = preparedTemplate;

      if (template == null)
      {
        template = GetTemplate(parser);
      }

      BatchGroup group = template.GetGroup();
      BatchItem item = new BatchItem(null, parameters);

      // The staging table is created on first use and reused for every later row of the group;
      // BuildSql reads its columns later, so this call must happen before execution.
      CachedTable command = group.GetCommand(dataAccess);

      ObjectList values = BuildRowValues(template, parameters);

      // The final argument to PopulateRows differs only by whether a prepared template is in use.
      if (preparedTemplate != null)
      {
        dataAccess.PopulateRows(command, template.GetColumns(), values, 1);
      }
      else
      {
        dataAccess.PopulateRows(command, template.GetColumns(), values, 0);
      }

      // The item goes into both the group and the overall list once its row is staged. Group order
      // drives result mapping, and overall order drives the returned array.
      group.AddItem(item);
      items.Add(item);
    }

    /// <summary>
    /// Works in two modes. Without a prepared template, each group's staging table is released or
    /// evicted from the cache, and both groups and templateCache are emptied. With a prepared
    /// template the groups must stay, because the template holds a reference to its group and
    /// ExecuteGroups finds groups only through the groups table; so only their items and staged
    /// rows are emptied.
    /// </summary>
    public void ClearBatch()
    {
      if (preparedTemplate == null)
      {
        try
        {
          if (groups != null)
          {
            IObjectHolder keys = groups.GetKeyList();
            while (keys.IsDirty())
            {
              string key = (string)keys.GetObject();

              BatchGroup group = groups.GetItem(key);
              if (group != null)
              {
                // With DROP_MEMORY_TABLE the group releases its own cached table; otherwise the
                // staging table is looked up without being created and removed from the
                // data-access cache.
                if (dropMemoryTable)
                {
                  group.ReleaseCommand();
                }
                else
                {
                  CachedTable table = dataAccess.GetOrCreateTable(group.tempTable, false);
                  if (table != null)
                  {
                    dataAccess.RemoveFromCache(table);
                  }
                }
              }
            }
          }
        }
        catch (Exception)
        {
        }
        finally
        {
          // In finally so both caches are emptied even when releasing a table throws.
          templateCache.Clear();
          groups.Clear();
        }
      }
      else
      {
        try
        {
          if (groups != null)
          {
            IObjectHolder keys = groups.GetKeyList();
            while (keys.IsDirty())
            {
              string key = (string)keys.GetObject();

              BatchGroup group = groups.GetItem(key);
              if (group != null)
              {
                // Item lists are emptied per group here because the group objects outlive the
                // clear; the overall list is emptied below in both modes.
                group.GetItems().Clear();
                if (dropMemoryTable)
                {
                  group.ReleaseCommand();
                }
                else
                {
                  CachedTable table = dataAccess.GetOrCreateTable(group.tempTable, false);
                  if (table != null)
                  {
                    table.ClearRows();
                  }
                }
              }
            }
          }
        }
        catch (Exception)
        {
        }
      }

      items.Clear();
      // Resetting the flag lets the next ExecuteBatch run instead of returning an empty array.
      executed = false;
    }

    /// <summary>
    /// Returns one entry per added item, in add order, holding what execution recorded for that
    /// item: 1 for a reported success, 0 otherwise. For example, three AddBatch calls where only
    /// the second fails give [1, 0, 1]. Calling this again without adding anything returns an empty
    /// array.
    /// </summary>
    public int[] ExecuteBatch()
    {
      if (executed)
      { // executed already
        return new int[0];
      }

      // True only when this method itself switched auto-commit off, so commit, rollback and
      // restoring auto-commit happen only for a transaction this method opened.
      bool autoCommitDisabled = false;

      try
      {
        // A failure while checking or changing auto-commit is only logged, and the batch still
        // runs, without a transaction of its own.
        if (connection.GetFlag("DisableAutoCommitInBatch", true) && GetAutoCommit())
        {
          autoCommitDisabled = SetAutoCommit(false);
        }
      }
      catch (Exception ex)
      {
        connection.LogMessage(ex.Message, 2);
      }

      try
      {
        // Each call runs every group of one kind; statement failures are recorded on the items
        // rather than thrown, so only failures outside that capture reach the catch below.
        ExecuteGroups(InsertKind);
        ExecuteGroups(UpsertKind);
        ExecuteGroups(UpdateKind);
        ExecuteGroups(DeleteKind);

        if (autoCommitDisabled)
        {
          connection.CommitWork();
        }

        int count = 0;
        if (items != null)
        {
          count = items.CountItems();
        }

        int[] results = new int[count];
        for (int index = 0; index < count; ++index)
        {
          results[index] = items.GetItem(index).GetAffectedRows();
        }

        // Set only after success; if an exception escapes, the flag stays false and the same batch
        // can run again.
        executed = true;

        return results;
      }
      catch (Exception ex)
      {
        // Any failure that escapes group execution rolls back the transaction this method opened
        // before the wrapped exception is rethrown.
        if (autoCommitDisabled)
        {
          connection.RollbackWork();
        }
        throw new DetailedException("Batch", ExceptionFormatter.L(ex), ex);
      }
      finally
      {
        // Runs on success and failure alike, so each execution attempt gets a fresh counter value,
        // which ExecuteGroups writes as the query text of its statements.
        ++this.queryCounter;
        if (autoCommitDisabled)
        {
          SetAutoCommit(true);
        }
      }
    }

    /// <summary>
    /// Returns 0 for an index outside the current items rather than throwing.
    /// </summary>
    public int GetBatchAffectedRows(int index)
    {
      int affected;
      {
        bool inRange = index > -1 && index < items.CountItems();
        if (inRange)
        {
          affected = items.GetItem(index).GetAffectedRows();
        }
        else
        {
          affected = 0;
        }
      }
      return affected;
    }

    /// <summary>
    /// Same range rule as GetBatchAffectedRows, with null for an index out of range.
    /// </summary>
    public Exception GetBatchError(int index)
    {
      Exception error;
      {
        bool inRange = index > -1 && index < items.CountItems();
        if (inRange)
        {
          error = items.GetItem(index).GetError();
        }
        else
        {
          error = null;
        }
      }
      return error;
    }

    public int GetBatchCount()
    {
      int count = items.CountItems();
      return count;
    }

    /// <summary>
    /// For each group of the kind, builds and executes one statement over all of its staged rows,
    /// then maps the rows of the last-result table onto the group's items in the order they were
    /// added. A failure to build or execute the statement is kept as executionError, and every item
    /// of that group gets it, ahead of any message from a result row.
    /// </summary>
    private void ExecuteGroups(int kind)
    {
      int verbosity = connection.GetVerbosity();

      ItemList<BatchGroup> kindGroups = GetGroupsOfKind(kind);
      for (int groupIndex = 0; groupIndex < kindGroups.CountItems(); ++groupIndex)
      {
        BatchGroup group = kindGroups.GetItem(groupIndex);

        DataStatementBase statement = null;
        Exception executionError = null;

        try
        {
          try
          {
            string query = group.BuildSql();

            statement = new StatementFactory().CreateField(connection, 1, query);
            // The statement's query text is the batch's current counter value, which rises by one
            // per ExecuteBatch attempt.
            statement.SetQueryText("" + this.queryCounter);
            statement.SetEnabled(false);
            statement.Execute(QueryParameterCollection.Empty);
          }
          catch (Exception ex)
          {
            executionError = ex;

            if (verbosity > 0)
            {
              connection.LogMessage(ExceptionFormatter.L(ex), 0);
            }
          }

          // Outcomes come from the shared last-result table, which is read without being created;
          // its rows are matched to items by position.
          CachedTable resultTable = dataAccess.GetOrCreateTable(BulkRowsTable.LastResultInfoTable, false);
          ItemList<ResultRow> rows = resultTable.GetRows();

          RowReader reader = null;

          int successIndex = -1;
          int messageIndex = -1;
          int statusCodeIndex = -1;
          int affectedRowsIndex = -1;

          // Ordinals are looked up only when a reader is used; otherwise all four indexes stay -1,
          // so the counted branch below can run only when useResultReader is set.
          if (useResultReader)
          {
            reader = new CachedRowReader(resultTable);

            successIndex = reader.GetOrdinal("Success");
            messageIndex = reader.GetOrdinal("ErrorMessage");
            statusCodeIndex = reader.GetOrdinal("ErrorStatusCode");
            affectedRowsIndex = reader.GetOrdinal("AffectedRows");
          }

          int rowCount = rows.CountItems();

          ItemList<BatchItem> groupItems = group.GetItems();
          int itemCount = groupItems.CountItems();

          // In counted mapping, each result row applies to the next AffectedRows items. For
          // example, a row with AffectedRows 2 and Success true, then a row with AffectedRows 3,
          // Success false and message "m", mark items 0 and 1 with 1 and no error, and items 2 to
          // 4 with 0 and an error built from "m". Counts reaching past itemCount are cut off, and
          // items no row reaches are not touched.
          if (affectedRowsIndex > -1)
          {
            int itemIndex = 0;
            while (reader.Read())
            {
              Exception itemError = executionError;

              // An empty or unparsable count becomes 0, so that row covers no items.
              int affected = Utilities.ParseIntOrDefault(reader.GetText(affectedRowsIndex), 0);
              int success;
              // A row counts as success only if the statement itself ran; an execution error
              // forces 0 for every row.
              if (executionError == null && Utilities.ParseBoolStrict(reader.GetText(successIndex), false))
              {
                success = 1;
              }
              else
              {
                success = 0;
                {
                  // A missing status code falls back to "BatchException"; a row without a message
                  // gets no error of its own.
                  string code = Utilities.FirstNonEmpty(reader.GetText(statusCodeIndex), "BatchException");
                  string message = reader.GetText(messageIndex);

                  if (itemError == null && !Utilities.IsNullOrEmpty(message))
                  {
                    itemError = ErrorFactory.O(code, message);
                  }
                }
              }

              int end = itemIndex + affected;
              for (; itemIndex < end && itemIndex < itemCount; ++itemIndex)
              {
                BatchItem item = groupItems.GetItem(itemIndex);

                // The item stores 1 or 0, not the row's count.
                item.SetAffectedRows(success);
                item.SetError(itemError);
              }
            }
          }
          else
          {
            // In positional mapping, item i takes result row i. Items beyond the last result row
            // keep success 0 and get only the execution error, if there is one.
            for (int itemIndex = 0; itemIndex < itemCount; ++itemIndex)
            {
              Exception rowError = null;

              BatchItem item = groupItems.GetItem(itemIndex);

              int success = 0;

              string message = null;
              string code = null;

              string successText = null;

              if (itemIndex < rowCount)
              {
                // The reader moves forward once per item, so its current row stays in line with
                // itemIndex.
                if (useResultReader)
                {
                  reader.Read();
                  successText = reader.GetText(successIndex);
                  message = reader.GetText(messageIndex);
                  code = reader.GetText(statusCodeIndex);
                }
                else
                {
                  // Without a reader, the three values are fetched by column name from the row; a
                  // null row leaves all three null.
                  ResultRow row = rows.GetItem(itemIndex);
                  {
                    bool hasRow = row != null;
                    if (hasRow)
                    {
                      successText = row.uT("Success");
                      message = row.uT("ErrorMessage");
                      code = row.uT("ErrorStatusCode");
                    }
                  }
                }

                // Only text that ParseBoolStrict accepts as true counts as success; null or
                // unparsable text gives 0.
                if (Utilities.ParseBoolStrict(successText, false))
                {
                  success = 1;
                }

                code = Utilities.IsNullOrEmpty(code) ? "BatchException" : code;

                if (!Utilities.IsNullOrEmpty(message))
                {
                  rowError = ErrorFactory.O(code, message);
                }
              }

              // An execution error, when present, takes precedence over a per-row error.
              Exception error = (executionError != null) ? executionError : rowError;

              item.SetAffectedRows(success);
              item.SetError(error);

              if (verbosity > 0 && error != null)
              {
                connection.LogMessage(ExceptionFormatter.L(error), 0);
              }
            }
          }
        }
        finally
        {
          // Closing in finally releases the statement even when reading the results throws.
          if (statement != null)
          {
            statement.CloseResources();
          }
        }
      }
    }

    /// <summary>
    /// Collects the groups whose statementKind matches, in the order the key list yields them; with
    /// no groups the result is empty.
    /// </summary>
    private ItemList<BatchGroup> GetGroupsOfKind(int kind)
    {
      ItemList<BatchGroup> result = new ItemList<BatchGroup>();
      if (groups != null)
      {
        IObjectHolder keys = groups.GetKeyList();
        while (keys.IsDirty())
        {
          string key = (string)keys.GetObject();

          BatchGroup group = groups.GetItem(key);

          if (group.statementKind == kind)
          {
            result.Add(group);
          }
        }
      }

      ItemList<BatchGroup> found = result;
      return found;
    }

    /// <summary>
    /// Turns a template's values into one row. Literal strings pass through, and each
    /// SqlValueExpression placeholder takes the next parameter in order. For example, template
    /// values ["A", placeholder, null, placeholder] with parameters 5 and "x" give "A", the string
    /// form of 5, null, then the string form of "x". With nullAsBlank set, the null becomes
    /// EngineHost.NullCharString. A template with placeholders therefore needs a parameter
    /// collection with at least as many entries.
    /// </summary>
    private ObjectList BuildRowValues(StatementTemplate template, QueryParameterCollection parameters)
    {
      ItemList<object> templateValues = template.GetValues();
      int count = templateValues.CountItems();

      ObjectList row = new ObjectList(count);
      int parameterIndex = 0;

      for (int index = 0; index < count; ++index)
      {
        object value = templateValues.GetItem(index);
        if (value is SqlValueExpression)
        {
          QueryParameter parameter = parameters.Get(parameterIndex++);
          // Parameter values become strings using the configured date-time format and the current
          // culture, so the staged row holds text only.
          value = SqlValue.GetValueAsString(parameter.GetOriginalValue(), null, dateTimeFormat, System.Globalization.CultureInfo.CurrentCulture);
        }

        if (value == null && nullAsBlank)
        {
          value = EngineHost.NullCharString; // blank
        }

        row.Add(value);
      }

      return row;
    }

    /// <summary>
    /// The key is the exact original SQL text, so statements that differ only in spacing or case
    /// get separate templates; they can still share a group through the batch key. On a miss, the
    /// new template registers its group in groups while it initializes.
    /// </summary>
    private StatementTemplate GetTemplate(SqlParser parser)
    {
      string key = parser.GetOriginal();
      StatementTemplate template;

      if (templateCache.ContainsKey((object)key))
      {
        template = templateCache.GetItem(key);
      }
      else
      {
        template = new StatementTemplate();
        template.Initialize(parser.GetStatement(), groups);

        templateCache.SetItem(key, template);
      }

      return template;
    }

    /// <summary>
    /// Without a data-access object, auto-commit is treated as off, which keeps ExecuteBatch from
    /// opening its own transaction.
    /// </summary>
    private bool GetAutoCommit()
    {
      var access = connection.GetDataAccess();
      bool autoCommit = (access != null) ? access.GetAutoCommit() : false;
      return autoCommit;
    }

    /// <summary>
    /// Returns whether the setting was applied; ExecuteBatch uses this to decide whether it owns
    /// the transaction.
    /// </summary>
    private bool SetAutoCommit(bool value)
    {
      var access = connection.GetDataAccess();
      bool applied;
      {
        bool hasAccess = access != null;
        if (hasAccess)
        {
          access.SetAutoCommit(value);
          applied = true;
        }
        else
        {
          applied = false;
        }
      }
      return applied;
    }

    /// <summary>
    /// Holds everything for one target table and one statement kind: the staging table, its cached
    /// table (created lazily), and the items staged into it in add order.
    /// </summary>
    internal sealed class BatchGroup
    {
      public readonly SqlTable table;
      public readonly SqlTable tempTable;
      public readonly int statementKind;

      private CachedTable command;

      // all rows in insert, update, delete or upsert in the group
      private ItemList<BatchItem> items = new ItemList<BatchItem>();

      public BatchGroup(SqlTable target, SqlTable temp, int kind)
      {
        table = target;
        tempTable = temp;
        statementKind = kind;
      }

      /// <summary>
      /// Creates the cached table on the first call with the create flag set, and returns the same
      /// object afterwards until ReleaseCommand.
      /// </summary>
      public CachedTable GetCommand(CachingDataAccess2 access)
      {
        {
          bool missing = command == null;
          if (missing)
          {
            command = access.GetOrCreateTable(tempTable, true);
          }
        }
        CachedTable result = command;
        return result;
      }

      /// <summary>
      /// Clears the staged rows before dropping the reference, so the next GetCommand asks the data
      /// access for the table again.
      /// </summary>
      public void ReleaseCommand()
      {
        {
          bool hasCommand = command != null;
          if (hasCommand)
          {
            command.ClearRows();
          }
        }
        command = null;
      }

      public void AddItem(BatchItem item)
      {
        items.Add(item);
      }

      /// <summary>
      /// Builds the statement from the cached table's columns, so GetCommand must have been called
      /// first. Each column name goes in square brackets, and the same column list names both the
      /// target columns and the SELECT list. The source is the staging table with "#Temp" appended
      /// to its name, keeping its catalog and schema. An unknown kind throws, naming the target.
      /// </summary>
      public string BuildSql()
      {
        TextBuilder columnList = new TextBuilder();
        ColumnInfo[] columns = command.GetColumnInfos();
        for (int index = 0; index < columns.Length; ++index)
        {
          if (columnList.B() > 0)
          {
            columnList.uS(", ");
          }

          columnList.uS("[").uS(columns[index].GetColumnName()).uS("]");
        }

        string target = table.GetFullName('[', ']');
        SqlTable temp = tempTable;
        string source = new SqlTable(temp.GetCatalog(), temp.GetSchema(), temp.GetName() + "#Temp").GetFullName('[', ']');

        if (statementKind == 1)
        { // INSERT
          TextBuilder sql = new TextBuilder();
          sql.uS("INSERT INTO ").uS(target).uS(" (").uS(columnList.ToString()).uS(") ");
          sql.uS("SELECT ").uS(columnList.ToString()).uS(" FROM ").uS(source);
          string text = sql.ToString();
          return text;
        }
        else if (statementKind == 2)
        { // UPDATE
          TextBuilder sql = new TextBuilder();
          sql.uS("UPDATE ").uS(target).uS(" (").uS(columnList.ToString()).uS(") ");
          sql.uS("SELECT ").uS(columnList.ToString()).uS(" FROM ").uS(source);
          string text = sql.ToString();
          return text;
        }
        else if (statementKind == 3)
        { // DELETE
          TextBuilder sql = new TextBuilder();
          sql.uS("DELETE FROM ").uS(target).uS(" ");
          sql.uS("WHERE EXISTS SELECT ").uS(columnList.ToString()).uS(" FROM ").uS(source);
          string text = sql.ToString();
          return text;
        }
        else if (statementKind == 4)
        { // UPSERT
          TextBuilder sql = new TextBuilder();
          sql.uS("UPSERT INTO ").uS(target).uS(" (").uS(columnList.ToString()).uS(") ");
          sql.uS("SELECT ").uS(columnList.ToString()).uS(" FROM ").uS(source);
          string text = sql.ToString();
          return text;
        }

        throw new Exception(ErrorFactory.Q("Invalid query [{0}].", target));
      }

      public ItemList<BatchItem> GetItems()
      {
        ItemList<BatchItem> result = items;
        return result;
      }
    }

    /// <summary>
    /// Reduces one parsed statement to a kind, a staging table named after the target plus a kind
    /// suffix, and parallel lists of column names and values. It then binds itself to the matching
    /// group in the shared groups table.
    /// </summary>
    internal sealed class StatementTemplate
    {
      private BatchGroup group;

      private SqlCollection<SqlColumn> columns;
      // values are either a SqlValueExpression (parameter) or a string value
      private ItemList<object> values;

      private SqlTable table;
      private SqlTable batchTable;

      // statement type
      private int statementKind;

      // cache for the batch key
      private string cachedKey;

      public BatchGroup GetGroup()
      {
        BatchGroup result = group;
        return result;
      }

      public SqlCollection<SqlColumn> GetColumns()
      {
        SqlCollection<SqlColumn> result = columns;
        return result;
      }

      public ItemList<object> GetValues()
      {
        ItemList<object> result = values;
        return result;
      }

      /// <summary>
      /// For example, an insert into table Orders gets kind 1 and the staging name "Orders@INSERT",
      /// with the same catalog and schema. Any other statement type throws before anything is
      /// registered. An empty catalog or schema becomes null, and an empty table name leaves the
      /// staging name null.
      /// </summary>
      public void Initialize(SqlStatement statement, TypedHashtable<string, BatchGroup> groups)
      {
        string suffix;
        if (statement is SqlInsertStatement)
        {
          statementKind = InsertKind;
          suffix = "@INSERT";
        }
        else if (statement is SqlUpdateStatement)
        {
          statementKind = UpdateKind;
          suffix = "@UPDATE";
        }
        else if (statement is SqlDeleteStatement)
        {
          statementKind = DeleteKind;
          suffix = "@DELETE";
        }
        else if (statement is SqlUpsertStatement)
        {
          statementKind = UpsertKind;
          suffix = "@UPSERT";
        }
        else
        {
          throw new Exception("Unsupported statement type.");
        }

        string catalog = null;
        string schema = null;
        string tableName = null;
        {
          SqlTable source = statement.GetTable();
          {
            bool isEmpty = Utilities.IsNullOrEmpty(source.GetCatalog());
            if (!isEmpty)
            {
              catalog = source.GetCatalog();
            }
          }
          {
            bool isEmpty = Utilities.IsNullOrEmpty(source.GetSchema());
            if (!isEmpty)
            {
              schema = source.GetSchema();
            }
          }
          {
            bool isEmpty = Utilities.IsNullOrEmpty(source.GetName());
            if (!isEmpty)
            {
              tableName = source.GetName() + suffix;
            }
          }
        }

        table = statement.GetTable();
        batchTable = new SqlTable(catalog, schema, tableName);

        // Values are collected before the group lookup. The group is found by key only, so a
        // template that joins an existing group uses that group's staging table.
        CollectValues(statement);

        string key = GetBatchKey();

        {
          // An existing group with the same key is reused, so templates from different SQL texts
          // on the same table and kind stage into one table.
          bool exists = groups.ContainsKey((object)key);
          if (exists)
          {
            group = groups.GetItem(key);
          }
          else
          {
            group = new BatchGroup(table, batchTable, statementKind);

            groups.SetItem(key, group);
          }
        }
      }

      /// <summary>
      /// Computed once per template from the staging table, then reused.
      /// </summary>
      private string GetBatchKey()
      {
        string key;
        {
          bool missing = cachedKey == null;
          if (missing)
          {
            cachedKey = GetTableKey(batchTable);
          }
        }
        key = cachedKey;
        return key;
      }

      /// <summary>
      /// The column and value lists are parallel: entry i of values belongs to entry i of columns.
      /// Assigned columns come first, then the columns from the filter, in the order the filter
      /// tree is walked.
      /// </summary>
      private void CollectValues(SqlStatement statement)
      {
        columns = new SqlCollection<SqlColumn>();
        values = new ItemList<object>();

        CollectColumnValues(statement.GetColumns(), columns, values);
        CollectCriteriaValues(statement.GetCriteria(), columns, values);
      }

      private void CollectColumnValues(SqlCollection<SqlColumn> source, SqlCollection<SqlColumn> targetColumns, ItemList<object> targetValues)
      {
        int count = source.Size();
        for (int index = 0; index < count; ++index)
        {
          SqlColumn column = source.Get(index);

          targetColumns.Add(new SqlGeneralColumn(column.GetColumnName()));

          SqlValue value;
          // Parameters are kept as their expression so that BuildRowValues can replace them on
          // each AddBatch; literals are evaluated now, with SQL NULL stored as null and anything
          // else as its string form.
          if (column.IsValueParameter())
          {
            targetValues.Add(column.GetValueExpr());
          }
          else
          {
            value = column.EvaluateValue();
            if (value.GetValueType() == SqlValueType.NULL)
            {
              targetValues.Add(null);
            }
            else
            {
              targetValues.Add(value.GetValueAsString(""));
            }
          }
        }
      }

      /// <summary>
      /// Each comparison adds at most one column: the plain column found on either side, paired
      /// with the parameter or evaluated value from the other side. When both sides fill the same
      /// variable, the right side's value is the one kept. A comparison with no plain column adds
      /// nothing. Nested conditions are walked left then right, so the order follows the filter
      /// from left to right.
      /// </summary>
      private void CollectCriteriaValues(SqlConditionNode node, SqlCollection<SqlColumn> targetColumns, ItemList<object> targetValues)
      {
        if (node is SqlCriteria)
        {
          SqlCriteria criteria = (SqlCriteria)node;
          string columnName = null;
          SqlValueExpression parameter = null;
          SqlValue evaluated = null;

          if (criteria.IsLeftParameter())
          {
            parameter = (SqlValueExpression)criteria.GetLeft();
          }
          else if (criteria.GetLeft() is SqlGeneralColumn)
          {
            columnName = ((SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
          }
          else if (criteria.GetLeft() is SqlValueExpression)
          {
            evaluated = ((SqlValueExpression)criteria.GetLeft()).Evaluate();
          }
          else if (criteria.GetLeft() is SqlFormulaColumn)
          {
            evaluated = ((SqlFormulaColumn)criteria.GetLeft()).Evaluate();
          }

          if (criteria.IsRightParameter())
          {
            parameter = (SqlValueExpression)criteria.GetRight();
          }
          else if (criteria.GetRight() is SqlGeneralColumn)
          {
            columnName = ((SqlGeneralColumn)criteria.GetRight()).GetColumnName();
          }
          else if (criteria.GetRight() is SqlValueExpression)
          {
            evaluated = ((SqlValueExpression)criteria.GetRight()).Evaluate();
          }
          else if (criteria.GetRight() is SqlFormulaColumn)
          {
            evaluated = ((SqlFormulaColumn)criteria.GetRight()).Evaluate();
          }

          {
            bool noColumn = Utilities.IsNullOrEmpty(columnName);
            if (!noColumn)
            {
              targetColumns.Add(new SqlGeneralColumn(columnName));

              if (parameter != null)
              {
                targetValues.Add(parameter);
              }
              else
              {
                {
                  bool isNull = evaluated.GetValueType() == SqlValueType.NULL;
                  if (isNull)
                  {
                    targetValues.Add(null);
                  }
                  else
                  {
                    targetValues.Add(evaluated.GetValueAsString((string)null));
                  }
                }
              }
            }
          }
        }
        else if (node is SqlCondition)
        {
          SqlCondition condition = (SqlCondition)node;
          {
            bool isNode = condition.GetLeft() is SqlConditionNode;
            if (isNode)
            {
              CollectCriteriaValues((SqlConditionNode)condition.GetLeft(), targetColumns, targetValues);
            }
          }
          {
            bool isNode = condition.GetRight() is SqlConditionNode;
            if (isNode)
            {
              CollectCriteriaValues((SqlConditionNode)condition.GetRight(), targetColumns, targetValues);
            }
          }
        }
      }

      /// <summary>
      /// Uppercasing makes the key ignore case, so Orders and ORDERS map to one group.
      /// </summary>
      private string GetTableKey(SqlTable source)
      {
        string fullName = source.GetFullName('[', ']');
        string key = fullName.ToUpper();
        return key;
      }
    }

    /// <summary>
    /// Applies only to UPDATE and DELETE statements, and only when the connection is online and the
    /// AllowNonKeyColumnInWhereClause flag is off; that flag defaults to the AllowUpdatesWithoutKey
    /// option. It loads the target table's columns and requires every comparison in the filter to
    /// match a key with '='. INSERT, UPSERT and a missing parser or statement pass without checks.
    /// </summary>
    private static void ValidateStatement(SqlParser parser, ConnectionBase conn)
    {
      bool offline = conn.IsOffline();

      bool allowNonKey = conn.GetFlag("AllowNonKeyColumnInWhereClause", conn.GetOptionFlag(DbOptions.AllowUpdatesWithoutKey, false));

      bool skip = offline || allowNonKey;
      if (skip)
      {
        return;
      }

      if (parser == null || parser.GetStatement() == null)
      {
        return;
      }

      if (StatementType.UPDATE != parser.GetStatementType() && !(StatementType.DELETE == parser.GetStatementType()))
      {
        return;
      }

      SqlStatement statement = parser.GetStatement();
      SqlTable table = statement.GetTable();

      ColumnInfoCollection tableColumns = conn.QueryColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), true);

      ValidateCriteria(statement.GetCriteria(), tableColumns);
    }

    /// <summary>
    /// Accepts only a tree of AND conditions whose leaves each compare a key column, or a column
    /// marked valid in WHERE, with '=' against a value expression. For example, "Id = ? AND Name =
    /// 'x'" with only Id as key throws, naming Name, and "Id = 1 OR Id = 2" throws at the OR with
    /// an empty name. A null node, as for a statement with no filter, matches neither type and also
    /// throws.
    /// </summary>
    private static void ValidateCriteria(SqlConditionNode node, ColumnInfoCollection tableColumns)
    {
      if (node is SqlCriteria)
      {
        bool isKey = false;
        bool isEqual = false;
        bool comparesValue = false;

        string columnName = "";

        SqlCriteria criteria = (SqlCriteria)node;

        if (criteria.GetOperator() == ComparisonType.EQUAL)
        {
          isEqual = true;
        }

        // Only one side is taken as the column: if the left is a column, the right must be a value
        // expression, and otherwise the roles are reversed.
        if (criteria.GetLeft() is SqlGeneralColumn)
        {
          columnName = ((SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
          if (criteria.GetRight() is SqlValueExpression)
          {
            comparesValue = true;
          }
        }
        else if (criteria.GetRight() is SqlGeneralColumn)
        {
          columnName = ((SqlGeneralColumn)criteria.GetRight()).GetColumnName();

          if (criteria.GetLeft() is SqlValueExpression)
          {
            comparesValue = true;
          }
        }

        // If tableColumns is null or its c check fails for the name, isKey stays false and the
        // comparison is rejected.
        if (tableColumns != null && tableColumns.c(columnName))
        {
          if (tableColumns.IsKeyByName(columnName))
          {
            isKey = true;
          }
          else
          {
            // A non-key column is still accepted when its ValidInWhereMarker extra info parses
            // strictly as true.
            string marker = tableColumns.GetExtraInfo2(columnName, UpdateOperation.ValidInWhereMarker);
            {
              bool validInWhere = Utilities.ParseBoolStrict(marker, false);
              if (validInWhere)
              {
                isKey = true;
              }
            }
          }
        }

        if (!(isKey && (isEqual && comparesValue)))
        {
          {
            throw ErrorFactory.O("", ErrorFactory.Q("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", columnName));
          }
        }
      }
      else if (node is SqlCondition)
      {
        SqlCondition condition = (SqlCondition)node;

        if (condition.GetLogicOp() != SqlLogicalOperator.And)
        {
          throw ErrorFactory.O("", ErrorFactory.Q("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", ""));
        }

        {
          bool isNode = condition.GetLeft() is SqlConditionNode;
          if (isNode)
          {
            ValidateCriteria((SqlConditionNode)condition.GetLeft(), tableColumns);
          }
        }

        {
          bool isNode = condition.GetRight() is SqlConditionNode;
          if (isNode)
          {
            ValidateCriteria((SqlConditionNode)condition.GetRight(), tableColumns);
          }
        }
      }
      else
      {
        throw ErrorFactory.O("", ErrorFactory.Q("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", ""));
      }
    }
  }
}
