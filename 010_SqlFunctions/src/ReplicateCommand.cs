/*
 * Copies rows from source tables or from a query into cache tables, either all at once or in time
 * windows over a key column. ResolveTable builds the options, and ApplyRewrites turns the parsed
 * statement into ReplicateTarget objects, resets them and opens the status table. ReadResult then
 * walks the targets under a lock per cache table and calls Replicate on each. Each target builds
 * ReplicateRequest objects for its current TimeWindow and runs them through a
 * CacheStatementExecutor via ExecuteRequest. It records each batch with SaveStatus, and a later
 * run reads that status to set its first window's start. Targets share the owner's Options,
 * session, status table and the startDate and endDate that bound the windows.
 */
namespace SqlFunctions {
using System;
using System.IO;
using EvdeFen.Sql;
using System.Collections.Generic;
using EvdeFen;

internal sealed class ReplicateCommand : DataQueryBase
{
  /// <summary>
  /// Base for one unit of replication. Subclasses supply the source statement, cache table and key
  /// column after Reset, and this class drives the windowed copy in Replicate. KeyColumn is null
  /// until it is first resolved and then holds either a real column or the NoKeyColumn sentinel, so
  /// GetKeyColumn resolves once per Reset.
  /// </summary>
  internal abstract class ReplicateTarget
  {
    public EvdeFen.Sql.SqlTable TargetTable;
    protected ReplicateCommand Owner;
    protected EvdeFen.Sql.ILogger Logger;
    /// <summary>
    /// Used to look up and save this target's status rows. The constructor takes the parsed
    /// statement, and TableReplicateTarget and CreatePrefixedTarget replace it.
    /// </summary>
    public EvdeFen.Sql.SqlReplicateStatement ReplicateStatement;
    protected ReplicationOptions Options;
    /// <summary>
    /// Sum of AffectedRows over the merge batches of the last Replicate call; Reset and the start
    /// of Replicate set it to zero.
    /// </summary>
    protected int UpdatedRowCount;
    protected int DeletedRowCount;
    /// <summary>
    /// Rebuilt by each subclass Reset, and RemoveColumn edits it, so columns must be removed after
    /// Reset or the removal is lost.
    /// </summary>
    protected EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> CacheColumns;
    protected EvdeFen.Sql.SqlTable SourceTable;
    protected EvdeFen.Sql.SqlTable CacheTable;
    protected EvdeFen.Sql.SqlColumn KeyColumn;
    /// <summary>
    /// Reads the logger, Options and parsed replicate statement from the owner. Options is set in
    /// the owner's ResolveTable, so targets must be built after it has run.
    /// </summary>
    protected ReplicateTarget(ReplicateCommand owner, EvdeFen.Sql.SqlTable targetTable)
    {
      this.Owner = owner;
      this.TargetTable = targetTable;
      this.Logger = this.Owner.context.GetLogger();
      this.Options = this.Owner.Options;
      this.ReplicateStatement = owner.GetParser().GetReplicate();
    }

    public abstract void RemoveColumn(string columnName);

    public int GetUpdatedRowCount()
    {
      int count = this.UpdatedRowCount;
      return count;
    }

    public int GetDeletedRowCount()
    {
      int count = this.DeletedRowCount;
      return count;
    }

    public abstract EvdeFen.Sql.SqlTable GetSourceTable();

    public abstract EvdeFen.Sql.SqlStatement GetSourceStatement();

    public abstract EvdeFen.Sql.SqlTable GetCacheTable();

    public abstract EvdeFen.Sql.SqlColumn GetKeyColumn();

    /// <summary>
    /// Subclasses call this last, after rebuilding tables and columns. Clearing KeyColumn makes
    /// GetKeyColumn resolve again against the fresh metadata.
    /// </summary>
    public virtual void Reset()
    {
      this.UpdatedRowCount = 0;
      this.DeletedRowCount = 0;
      this.KeyColumn = null;
    }

    /// <summary>
    /// Returns the rows merged over all windows, or 0 when the cache tolerance says the last run is
    /// recent enough. It reads the last saved status unless the run replaces all data, then checks
    /// the tolerance. For each window it runs the deleted-rows request before the merge request,
    /// saves status after the batch and advances the window until Advance reports no further range.
    /// </summary>
    public int Replicate(string entryId, EvdeFen.Sql.QueryParameterCollection parameters)
    {
      // Start of the current batch. It is reset after every batch, so SaveStatus records when each
      // window began.
      FlexibleDateTime runStart = FlexibleDateTime.Now();
      this.UpdatedRowCount = 0;
      this.DeletedRowCount = 0;
      FlexibleDateTime lastRunTime = null;
      FlexibleDateTime lastModTime = null;
      bool hasStatus = false;
      bool hasStatusTable = this.Owner.statusTable != null;
      if (hasStatusTable)
      {
        // DropExisting or WithTruncate skip reading the saved status, so the run starts with no
        // saved time and no deleted-rows request, as if it had never run.
        bool replaceAll = this.Options.DropExisting || this.Options.WithTruncate;
        if (!replaceAll)
        {
          this.Owner.statusTable.LoadReplicateStatuses(this.ReplicateStatement);
          // Only the first status row produced by LoadReplicateStatuses is read.
          bool found = this.Owner.statusTable.MoveNext();
          if (found)
          {
            hasStatus = true;
            lastRunTime = this.Owner.statusTable.CurrentLastRunTime();
            lastModTime = this.Owner.statusTable.CurrentLastModTime();
          }
        }
      }
      // A null lastRunTime, meaning no saved status, makes IsOutsideCacheTolerance return true, so
      // a first run always goes ahead.
      bool outsideTolerance = this.Owner.IsOutsideCacheTolerance(lastRunTime);
      if (!outsideTolerance)
      {
        bool noLogger = this.Logger == null;
        if (!noLogger)
        {
          this.Logger.Log(2, "[ |Q-Id]\t[META|Cache ] ", "LastModifiedTime, '" + (lastModTime == null ? "" : lastRunTime.ToString()) + "' is within Cache Tolerance. Skipping Replicate command.", "META", "Cache ");
        }
        return 0;
      }
      bool isSubsequentBatch = false;
      // The window starts from the saved modification time, not the last run time.
      ReplicateCommand.ReplicateTarget.TimeWindow window = new ReplicateCommand.ReplicateTarget.TimeWindow(this, lastModTime);
      CacheStatementExecutor executor = this.Owner.CreateExecutor();
      ReplicateCommand.ReplicateRequest request = this.CreateRequest(window, parameters);
      ReplicateCommand.ReplicateRequest deletedRequest = null;
      // Deleted rows are requested only when a saved status was found. CreateDeletedRequest can
      // still return null, which skips the deleted step for that window.
      if (hasStatus)
      {
        deletedRequest = this.CreateDeletedRequest(window);
      }
      try
      {
        // request is null when the source statement selects no columns; the loop then never runs
        // and 0 is returned.
        while (request != null)
        {
          if (deletedRequest != null)
          {
            // The deleted request for a window runs before the merge request for the same window.
            // With ReplicateIgnoreDeletedErrors set, its failure is swallowed and the merge still
            // runs. Otherwise the exception leaves through the outer catch and ends the whole
            // call.
            try
            {
              this.PrepareDeleted(executor, entryId, deletedRequest);
              this.Owner.ExecuteRequest(executor, deletedRequest);
            }
            catch (Exception)
            {
              bool ignoreErrors = this.Options.ReplicateIgnoreDeletedErrors;
              if (!ignoreErrors)
              {
                throw;
              }
            }
          }
          // PrepareMerge installs fresh ImportOptions on every pass, so the flag changes below
          // must come after it.
          this.PrepareMerge(executor, entryId, request);
          // From the second batch on, bit value 1 of the flags FillOptions set is cleared and
          // Active is forced on. DropExisting gives MatchFlags 59, which becomes 58, the
          // AlterSchema-only value, and ParseFlags 3 becomes 2. WithTruncate without DropExisting
          // sets ScanFlags bit value 1, so 1 becomes 0 and 3 becomes 2. The flags derived from
          // DropExisting and WithTruncate therefore act only on the first window.
          if (isSubsequentBatch)
          {
            executor.Options.ParseFlags = executor.Options.ParseFlags & -2;
            executor.Options.MatchFlags = executor.Options.MatchFlags & -2;
            executor.Options.ScanFlags = executor.Options.ScanFlags & -2;
            executor.Options.Active = true;
          }
          // ExecuteRequest returns the AFFECTED_ROWS value of the result's first row; a result
          // without that column adds 0.
          this.UpdatedRowCount += this.Owner.ExecuteRequest(executor, request);
          // The message read from LAST_ERROR_MESSAGE is thrown as an exception when StringUtil.Xh
          // is false for it, so the catch below saves it with the status.
          bool noError = StringUtil.Xh(request.ErrorMessage);
          if (!noError)
          {
            throw new System.Exception(request.ErrorMessage);
          }
          // Status is written after each completed batch, so each window's upper bound is saved
          // before the next window starts.
          if (this.Owner.statusTable != null)
          {
            this.Owner.SaveStatus(this.ReplicateStatement, this.UpdatedRowCount, request.AffectedRows, runStart, request.UpperBound, request.MaxRecordTime, request.ErrorMessage, this.KeyColumn);
          }
          // Advance returns false when the window has no end or its end has reached the owner's
          // endDate.
          bool advanced = window.Advance();
          if (!advanced)
          {
            break;
          }
          request = this.CreateRequest(window, parameters);
          if (hasStatus)
          {
            deletedRequest = this.CreateDeletedRequest(window);
          }
          // runStart and the batch flag change only after the next requests are built, so each
          // batch's status carries its own start time.
          runStart = FlexibleDateTime.Now();
          isSubsequentBatch = true;
        }
      }
      catch (Exception ex)
      {
        // The exception text replaces the request's message, so SaveStatus receives the failure
        // together with the rows counted so far. The exception then propagates to ReadResult.
        request.ErrorMessage = StringUtil.qD(ex);
        if (this.Owner.statusTable != null)
        {
          this.Owner.SaveStatus(this.ReplicateStatement, this.UpdatedRowCount, request.AffectedRows, runStart, request.UpperBound, request.MaxRecordTime, request.ErrorMessage, this.KeyColumn);
        }
        throw;
      }
      finally
      {
        // Errors from resetting the executor are swallowed so they cannot replace the original
        // exception or the result.
        try
        {
          executor.Reset();
        }
        catch (Exception)
        {
        }
      }
      return this.UpdatedRowCount;
    }

    /// <summary>
    /// Keeps catalog and schema only when the provider config reports support for multiple catalogs
    /// or multiple schemas; otherwise they are null. Only the name is carried over, so an alias is
    /// dropped. Example: with neither option set, db.dbo.Orders becomes Orders.
    /// </summary>
    protected EvdeFen.Sql.SqlTable ToUnqualifiedTable(EvdeFen.Sql.SqlTable table)
    {
      string catalog = null;
      string schema = null;
      bool noCatalogs = !ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
      if (!noCatalogs)
      {
        catalog = table.GetCatalog();
      }
      bool noSchemas = !ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
      if (!noSchemas)
      {
        schema = table.GetSchema();
      }
      EvdeFen.Sql.SqlTable sqlTable = new EvdeFen.Sql.SqlTable(catalog, schema, table.GetName());
      return sqlTable;
    }

    /// <summary>
    /// Returns the column unchanged unless StoresUpperCaseIdentifiers or StoresLowerCaseIdentifiers
    /// is set. Otherwise it builds a new column whose alias has the changed case and leaves the
    /// source column name as it is. A plain column without an alias takes its own name as the
    /// alias: OrderId in upper case becomes OrderId AS ORDERID. Formula and constant columns change
    /// only when they already have an alias, and other column kinds pass through.
    /// </summary>
    protected EvdeFen.Sql.SqlColumn ApplyCaseToColumn(EvdeFen.Sql.SqlColumn column)
    {
      bool upperCase = this.Options.StoresUpperCaseIdentifiers;
      bool lowerCase = this.Options.StoresLowerCaseIdentifiers;
      bool keepCase = !upperCase && !lowerCase;
      if (!keepCase)
      {
        // A SqlWildcardColumn takes the else branch even if it is also a SqlGeneralColumn, so a
        // wildcard is not given an alias here.
        bool notGeneral = !(column is EvdeFen.Sql.SqlGeneralColumn) || column is EvdeFen.Sql.SqlWildcardColumn;
        if (!notGeneral)
        {
          string alias = column.GetColumnName();
          bool noAlias = !column.HasAlias();
          if (!noAlias)
          {
            alias = column.GetAlias();
          }
          alias = this.ChangeCase(alias, upperCase, lowerCase);
          column = new EvdeFen.Sql.SqlGeneralColumn(column.GetTable(), column.GetColumnName(), alias, column.GetValueExpr(), true);
        }
        else
        {
          bool notFormula = !(column is EvdeFen.Sql.SqlFormulaColumn);
          if (!notFormula)
          {
            EvdeFen.Sql.SqlFormulaColumn sqlFormulaColumn = (EvdeFen.Sql.SqlFormulaColumn) column;
            bool noAlias = !sqlFormulaColumn.HasAlias();
            if (!noAlias)
            {
              string alias = this.ChangeCase(column.GetAlias(), upperCase, lowerCase);
              column = new EvdeFen.Sql.SqlFormulaColumn(sqlFormulaColumn.GetColumnName(), alias, sqlFormulaColumn.GetParameters(), true, sqlFormulaColumn.GetOverClause());
            }
          }
          else
          {
            bool notConstant = !(column is EvdeFen.Sql.SqlConstantColumn);
            if (!notConstant)
            {
              EvdeFen.Sql.SqlConstantColumn sqlConstantColumn = (EvdeFen.Sql.SqlConstantColumn) column;
              bool noAlias = !sqlConstantColumn.HasAlias();
              if (!noAlias)
              {
                string alias = this.ChangeCase(column.GetAlias(), upperCase, lowerCase);
                column = new EvdeFen.Sql.SqlConstantColumn(alias, sqlConstantColumn.GetExpr());
              }
            }
          }
        }
      }
      EvdeFen.Sql.SqlColumn sqlColumn = column;
      return sqlColumn;
    }

    /// <summary>
    /// Applies the same case rule as ApplyCaseToColumn to catalog, schema and name. Upper case wins
    /// when both flags are set because ChangeCase tests it first.
    /// </summary>
    protected EvdeFen.Sql.SqlTable ApplyCaseToTable(EvdeFen.Sql.SqlTable table)
    {
      bool upperCase = this.Options.StoresUpperCaseIdentifiers;
      bool lowerCase = this.Options.StoresLowerCaseIdentifiers;
      bool keepCase = !upperCase && !lowerCase;
      EvdeFen.Sql.SqlTable sqlTable;
      if (!keepCase)
      {
        string catalog = this.ChangeCase(table.GetCatalog(), upperCase, lowerCase);
        string schema = this.ChangeCase(table.GetSchema(), upperCase, lowerCase);
        string name = this.ChangeCase(table.GetName(), upperCase, lowerCase);
        sqlTable = new EvdeFen.Sql.SqlTable(catalog, schema, name);
      }
      else
      {
        sqlTable = table;
      }
      return sqlTable;
    }

    protected abstract ColumnInfoCollection GetTableInfo(EvdeFen.Sql.SqlTable table);

    /// <summary>
    /// Decides whether windows are used, checking in this order: IgnorePartialReplicate gives
    /// false, no key column gives false, a SELECT over several tables gives true, and a first-run
    /// table on the ignore list gives false. Anything else gives true.
    /// </summary>
    private bool UsesTimeWindow(FlexibleDateTime lastModTime)
    {
      bool ignorePartial = this.Options.IgnorePartialReplicate;
      if (ignorePartial)
      {
        return false;
      }
      EvdeFen.Sql.SqlColumn keyColumn = this.GetKeyColumn();
      bool hasKey = keyColumn != ReplicateCommand.NoKeyColumn;
      if (!hasKey)
      {
        return false;
      }
      EvdeFen.Sql.SqlStatement statement = this.GetSourceStatement();
      bool isJoin = statement is EvdeFen.Sql.SqlSelectStatement && ((EvdeFen.Sql.SqlSelectStatement) statement).GetTables().Size() > 1;
      if (isJoin)
      {
        return true;
      }
      // The IgnoreIntervalsOnInitialReplicate list applies only when no modification time was
      // saved. It is matched on the bare table name with both sides lower-cased, so the entry
      // ORDERS matches the table Orders.
      bool isInitial = lastModTime == null;
      if (isInitial)
      {
        EvdeFen.Sql.SqlTable table = statement.GetTable();
        string tableName = table.GetName().ToLower();
        string[] ignoredTables = ProviderSetup.OptionBuilder.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.IgnoreIntervalsOnInitialReplicate);
        if (ignoredTables != null)
        {
          foreach (string ignoredTable in ignoredTables)
          {
            bool matches = ignoredTable.ToLower().Equals(tableName);
            if (matches)
            {
              return false;
            }
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Wraps a clone of the source statement, narrowed to the current window, in a cache statement
    /// for the cache table. It then builds and parses the result so the executor gets a parser. The
    /// clone keeps the window conditions off the source statement, which is reused for every
    /// window. Returns null when the source selects no columns.
    /// </summary>
    private ReplicateCommand.ReplicateRequest CreateRequest(ReplicateCommand.ReplicateTarget.TimeWindow window, EvdeFen.Sql.QueryParameterCollection parameters)
    {
      bool noColumns = this.GetSourceStatement().GetColumns().Size() == 0;
      ReplicateCommand.ReplicateRequest result;
      if (noColumns)
      {
        result = null;
      }
      else
      {
        EvdeFen.Sql.SqlCacheStatement sqlCacheStatement = new EvdeFen.Sql.SqlCacheStatement(null);
        sqlCacheStatement.SetTable(this.GetCacheTable());
        EvdeFen.Sql.SqlStatement sqlStatement = (EvdeFen.Sql.SqlStatement) this.GetSourceStatement().Clone();
        EvdeFen.Sql.SqlColumn keyColumn = this.GetKeyColumn();
        bool hasKey = keyColumn != ReplicateCommand.NoKeyColumn;
        if (hasKey)
        {
          // Whenever a key exists, the user's WHERE clause may not reference the key column, even
          // in a window with no start; ValidateCriteria throws in that case.
          this.ValidateCriteria(this.GetSourceStatement().GetCriteria(), keyColumn.GetColumnName());
          // The conditions are key > @replparam1 (>= on the first window of a run with no saved
          // time) and key <= @replparam2. The end is added only together with a start, which
          // matches BuildParameters supplying replparam2 only after replparam1.
          bool hasStart = window.StartTime != null;
          if (hasStart)
          {
            sqlStatement.AddCondition(new EvdeFen.Sql.SqlCriteria(keyColumn, window.StartComparison, new EvdeFen.Sql.SqlValueExpression("@replparam1")));
            bool hasEnd = window.EndTime != null;
            if (hasEnd)
            {
              sqlStatement.AddCondition(new EvdeFen.Sql.SqlCriteria(keyColumn, window.EndComparison, new EvdeFen.Sql.SqlValueExpression("@replparam2")));
            }
          }
        }
        sqlCacheStatement.SetCacheStatement(sqlStatement);
        EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
        sqlBuilder.SetStatement(sqlCacheStatement);
        EvdeFen.Sql.SqlParser targetParser = EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build());
        // The request carries the window bounds, so BuildParameters can fill the placeholders and
        // SaveStatus can record UpperBound.
        result = new ReplicateCommand.ReplicateRequest(targetParser, window.StartTime, window.EndTime, parameters);
      }
      return result;
    }

    /// <summary>
    /// Builds a GetDeleted statement over the source table for the same window, wrapped in a cache
    /// statement for the cache table. It returns null, so no deleted step runs, when: the provider
    /// config does not enable deleted support; the window has no start; deletes are skipped or the
    /// run replaces the cache; there is no key; there is no single source table, as for a join; or
    /// the table info's SupportGetDeleted check fails.
    /// </summary>
    private ReplicateCommand.ReplicateRequest CreateDeletedRequest(ReplicateCommand.ReplicateTarget.TimeWindow window)
    {
      bool unsupported = !ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.ReplicationSupportDeleted, false);
      ReplicateCommand.ReplicateRequest result;
      if (unsupported)
      {
        result = null;
      }
      else
      {
        bool noStart = window.StartTime == null;
        if (noStart)
        {
          result = null;
        }
        else
        {
          // SkipDeleted, a DeletionBehavior that compares equal to SkipDelete, DropExisting and
          // WithTruncate each turn the deleted step off.
          bool handleDeleted = !this.Options.SkipDeleted && !StringUtil.sx(this.Options.DeletionBehavior, "SkipDelete") && !this.Options.DropExisting && !this.Options.WithTruncate;
          if (!handleDeleted)
          {
            bool noNotice = !this.Options.SkipDeleted && !StringUtil.sx(this.Options.DeletionBehavior, "SkipDelete") || this.Logger == null;
            if (!noNotice)
            {
              this.Logger.Log(2, "[ |Q-Id]\t[META|Cache ] ", "The GetDeleted is skipped because the user specifies SKIP_DELETED or the destination provider doesn't support delete operation at all.", "META", "Cache ");
            }
            result = null;
          }
          else
          {
            EvdeFen.Sql.SqlColumn keyColumn = this.GetKeyColumn();
            bool noKey = keyColumn == ReplicateCommand.NoKeyColumn;
            if (noKey)
            {
              result = null;
            }
            else
            {
              EvdeFen.Sql.SqlTable sqlTable = this.GetSourceTable();
              bool noTable = sqlTable == null;
              if (noTable)
              {
                result = null;
              }
              else
              {
                // FindTableInfo throws when the name is neither a table nor a view. The exception
                // is not caught here and reaches Replicate.
                EvdeFen.Sql.TableInfo tableInfo = this.Owner.FindTableInfo(sqlTable);
                bool supportsDeleted = tableInfo == null || StringUtil.su(tableInfo.GetExtraInfo("SupportGetDeleted"), true);
                if (!supportsDeleted)
                {
                  result = null;
                }
                else
                {
                  bool hasAlias = sqlTable.HasAlias();
                  // An aliased table is rebuilt from catalog, schema and name so the alias is not
                  // carried into the GetDeleted statement.
                  if (hasAlias)
                  {
                    sqlTable = new EvdeFen.Sql.SqlTable(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName());
                  }
                  EvdeFen.Sql.SqlGetDeletedStatement sqlGetDeletedStatement = new EvdeFen.Sql.SqlGetDeletedStatement(null);
                  sqlGetDeletedStatement.SetTable(sqlTable);
                  // The start condition is set without a check because a missing start already
                  // returned null above.
                  sqlGetDeletedStatement.SetCriteria(new EvdeFen.Sql.SqlCriteria(keyColumn, window.StartComparison, new EvdeFen.Sql.SqlValueExpression("@replparam1")));
                  bool hasEnd = window.EndTime != null;
                  if (hasEnd)
                  {
                    sqlGetDeletedStatement.AddCondition(new EvdeFen.Sql.SqlCriteria(keyColumn, window.EndComparison, new EvdeFen.Sql.SqlValueExpression("@replparam2")));
                  }
                  EvdeFen.Sql.SqlCacheStatement sqlCacheStatement = new EvdeFen.Sql.SqlCacheStatement(null);
                  sqlCacheStatement.SetTable(this.GetCacheTable());
                  sqlCacheStatement.SetCacheStatement(sqlGetDeletedStatement);
                  EvdeFen.Sql.SqlStatement stmt = EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(sqlCacheStatement);
                  // No caller parameters are passed, so BuildParameters supplies only the window
                  // bounds.
                  result = new ReplicateCommand.ReplicateRequest(EvdeFen.Sql.SqlParser.Parse(stmt), window.StartTime, window.EndTime, null);
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Sets up the shared executor for one merge request. It must run before each ExecuteRequest
    /// because the same executor alternates between deleted and merge requests. After FillOptions,
    /// Prefix is set to the entry id, replacing the null that FillOptions stores.
    /// </summary>
    private void PrepareMerge(CacheStatementExecutor executor, string entryId, ReplicateCommand.ReplicateRequest request)
    {
      bool hasRequest = request != null;
      if (hasRequest)
      {
        executor.Attach(this.Owner.context);
        executor.SetParser(request.Parser);
        executor.SetColumnDefinitions(this.ReplicateStatement.GetColumnDefinitions());
        // Only the first row of the result is read, by ReplicateResultReader.
        executor.SetFetchSize(1);
        executor.SetResultTransform(this.Owner.context.uD());
        executor.SetTransactionAccess(this.Owner.session);
        ImportOptions importOptions = new ImportOptions();
        this.FillOptions(importOptions);
        // Runs that replace the cache (DropExisting or WithTruncate) start with Active off;
        // Replicate turns it back on from the second batch.
        bool keepActive = !this.Options.DropExisting && !this.Options.WithTruncate;
        if (!keepActive)
        {
          importOptions.Active = false;
        }
        importOptions.Prefix = entryId;
        // Compressed is on only for windows with an upper bound, so an open-ended last window or a
        // run without windows leaves it off.
        importOptions.Compressed = request.UpperBound != null;
        executor.Options = importOptions;
        executor.ResolveTable();
      }
    }

    /// <summary>
    /// Same setup as PrepareMerge except that column definitions are not set, ParseFlags is forced
    /// to 4 after FillOptions, and Compressed is always on.
    /// </summary>
    private void PrepareDeleted(CacheStatementExecutor executor, string entryId, ReplicateCommand.ReplicateRequest request)
    {
      bool hasRequest = request != null;
      if (hasRequest)
      {
        executor.Attach(this.Owner.context);
        executor.SetParser(request.Parser);
        executor.SetFetchSize(1);
        executor.SetResultTransform(this.Owner.context.uD());
        executor.SetTransactionAccess(this.Owner.session);
        ImportOptions importOptions = new ImportOptions();
        this.FillOptions(importOptions);
        importOptions.ParseFlags = 4;
        importOptions.Prefix = entryId;
        importOptions.Compressed = true;
        executor.Options = importOptions;
        executor.ResolveTable();
      }
    }

    /// <summary>
    /// Walks the WHERE tree through both children of each SqlCondition and the body of each
    /// SqlConditionNot, and checks both sides of every SqlCriteria leaf. Other expression kinds are
    /// not searched, and a null expression ends that branch.
    /// </summary>
    private void ValidateCriteria(EvdeFen.Sql.SqlExpression expression, string columnName)
    {
      bool hasExpression = expression != null;
      if (hasExpression)
      {
        bool isCondition = expression is EvdeFen.Sql.SqlCondition;
        if (isCondition)
        {
          EvdeFen.Sql.SqlCondition sqlCondition = (EvdeFen.Sql.SqlCondition) expression;
          this.ValidateCriteria(sqlCondition.GetLeft(), columnName);
          this.ValidateCriteria(sqlCondition.GetRight(), columnName);
        }
        else
        {
          bool isNot = expression is EvdeFen.Sql.SqlConditionNot;
          if (isNot)
          {
            EvdeFen.Sql.SqlConditionNot sqlConditionNot = (EvdeFen.Sql.SqlConditionNot) expression;
            this.ValidateCriteria(sqlConditionNot.GetCondition(), columnName);
          }
          else
          {
            bool isCriteria = expression is EvdeFen.Sql.SqlCriteria;
            if (isCriteria)
            {
              EvdeFen.Sql.SqlCriteria sqlCriteria = (EvdeFen.Sql.SqlCriteria) expression;
              this.CheckColumn(sqlCriteria.GetLeft(), columnName);
              this.CheckColumn(sqlCriteria.GetRight(), columnName);
            }
          }
        }
      }
    }

    /// <summary>
    /// Throws a ReplicationException when this side of a criterion is a column whose name
    /// StringUtil.sx pairs with the key name. Only the column name is compared, not its table
    /// qualifier.
    /// </summary>
    private void CheckColumn(EvdeFen.Sql.SqlExpression expression, string columnName)
    {
      bool isKeyColumn = expression != null && expression is EvdeFen.Sql.SqlColumn && StringUtil.sx(((EvdeFen.Sql.SqlColumn) expression).GetColumnName(), columnName);
      if (isKeyColumn)
      {
        throw ErrorFactory.o("ReplicationException", "The column [{0}] is not allowed in the WHERE clause of a replication", new object[]
        {
          columnName
        });
      }
    }

    /// <summary>
    /// Translates ReplicationOptions into ImportOptions for the executor. MatchFlags is 59 whenever
    /// DropExisting is set, 58 for AlterSchema alone and 0 otherwise. ScanFlags adds 1 for
    /// WithTruncate without DropExisting, 2 for AutoTruncateStrings and 4 for
    /// ReplaceInvalidDatesWithNull, so truncate with auto-truncate gives 3. Prefix is cleared here,
    /// and callers set it afterwards.
    /// </summary>
    private void FillOptions(ImportOptions importOptions)
    {
      ReplicationOptions options = this.Options;
      importOptions.ParseFlags = 3;
      bool alterAndDrop = options.AlterSchema && options.DropExisting;
      if (alterAndDrop)
      {
        importOptions.MatchFlags = 59;
      }
      else
      {
        bool alterOnly = options.AlterSchema && !options.DropExisting;
        if (alterOnly)
        {
          importOptions.MatchFlags = 58;
        }
        else
        {
          bool dropOnly = !options.AlterSchema && options.DropExisting;
          if (dropOnly)
          {
            importOptions.MatchFlags = 59;
          }
          else
          {
            importOptions.MatchFlags = 0;
          }
        }
      }
      importOptions.ScanFlags = 0;
      bool truncate = options.WithTruncate && !options.DropExisting;
      if (truncate)
      {
        importOptions.ScanFlags |= 1;
      }
      bool autoTruncate = options.AutoTruncateStrings;
      if (autoTruncate)
      {
        importOptions.ScanFlags |= 2;
      }
      bool replaceInvalidDates = options.ReplaceInvalidDatesWithNull;
      if (replaceInvalidDates)
      {
        importOptions.ScanFlags |= 4;
      }
      // RetryCount records the identifier case: 1 for upper, 2 for lower, 0 for neither. Upper
      // wins when both flags are set.
      bool upperCase = options.StoresUpperCaseIdentifiers;
      if (upperCase)
      {
        importOptions.RetryCount = 1;
      }
      else
      {
        bool lowerCase = options.StoresLowerCaseIdentifiers;
        if (lowerCase)
        {
          importOptions.RetryCount = 2;
        }
        else
        {
          importOptions.RetryCount = 0;
        }
      }
      // Each TreatWarningAsError entry is compared with DATA_TRUNCATE; any hit sets bit value 1 of
      // ExtraFlags, and repeated hits leave it the same.
      bool hasWarnings = options.TreatWarningAsError != null;
      if (hasWarnings)
      {
        for (int index = 0; index < options.TreatWarningAsError.Length; index++)
        {
          bool isTruncate = StringUtil.sx(options.TreatWarningAsError[index], "DATA_TRUNCATE");
          if (isTruncate)
          {
            importOptions.ExtraFlags |= 1;
          }
        }
      }
      // Level is 0 when DisableBackup is set and 1 otherwise.
      importOptions.Level = options.DisableBackup ? 0 : 1;
      importOptions.PageSize = options.BatchSize;
      importOptions.IgnoreCase = false;
      importOptions.Position = options.ColumnNameMaxSize;
      importOptions.PollInterval = options.CommandTimeout;
      importOptions.Enabled = true;
      importOptions.Active = true;
      importOptions.Handle = options.LongTextSize;
      importOptions.Version = options.BytesPerCharacter;
      // Suffix carries the key column name, or null without a key. Calling GetKeyColumn here may
      // resolve the key for the first time.
      importOptions.Suffix = (this.GetKeyColumn() == ReplicateCommand.NoKeyColumn) ? null : this.GetKeyColumn().GetColumnName();
      importOptions.Timeout = options.TransactionSize;
      importOptions.Prefix = null;
      importOptions.AllowNulls = !options.ColumnNameIncludeVowels;
      importOptions.Culture = options.TempTableSuffix;
      importOptions.Locked = options.MergeAlways;
      importOptions.Owner = options.CustomizedDatetimeFormat;
      importOptions.Name = options.Culture;
      importOptions.Dirty = options.StoreGMTDateTime;
      importOptions.Tag = options.DeletionBehavior;
    }

    /// <summary>
    /// Upper case takes precedence over lower. When StringUtil.Xh is true for the name, it is
    /// returned unchanged.
    /// </summary>
    private string ChangeCase(string name, bool toUpper, bool toLower)
    {
      string text = name;
      bool isEmpty = StringUtil.Xh(name);
      string result;
      if (isEmpty)
      {
        result = name;
      }
      else
      {
        if (toUpper)
        {
          result = text.ToUpper();
        }
        else
        {
          if (toLower)
          {
            result = text.ToLower();
          }
          else
          {
            result = text;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Holds the current time range for a target's key column and moves it forward one interval at
    /// a time. Ranges are start &lt; key &lt;= end, except the first window of a run with no saved
    /// time, which uses start &lt;= key. Example with a 60-minute interval, saved time 10:00 and
    /// endDate 12:30: the windows are (10:00, 11:00], (11:00, 12:00] and (12:00, 12:30], then
    /// Advance returns false.
    /// </summary>
    private sealed class TimeWindow
    {
      public FlexibleDateTime StartTime;
      public FlexibleDateTime EndTime;
      private ReplicateCommand.ReplicateTarget target;
      public EvdeFen.Sql.ComparisonType StartComparison;
      public EvdeFen.Sql.ComparisonType EndComparison;

      /// <summary>
      /// When UsesTimeWindow is false, both times stay null, so CreateRequest adds no time
      /// condition and a single batch reads the whole source. Without a saved time, the start falls
      /// back to the statement's start date and then to GetMinimumStartDate. If all of these are
      /// null, the window stays open for one unbounded batch.
      /// </summary>
      public TimeWindow(ReplicateCommand.ReplicateTarget target, FlexibleDateTime lastModTime)
      {
        this.target = target;
        this.StartComparison = EvdeFen.Sql.ComparisonType.BIGGER;
        this.EndComparison = EvdeFen.Sql.ComparisonType.SMALLER_EQUAL;
        bool useWindow = target.UsesTimeWindow(lastModTime);
        if (useWindow)
        {
          this.StartTime = lastModTime;
          bool noStart = this.StartTime == null;
          if (noStart)
          {
            this.StartComparison = EvdeFen.Sql.ComparisonType.BIGGER_EQUAL;
            this.StartTime = target.Owner.GetStartDate(target);
          }
          noStart = this.StartTime == null;
          if (noStart)
          {
            this.StartTime = target.Owner.GetMinimumStartDate(target);
          }
          bool hasStart = this.StartTime != null;
          if (hasStart)
          {
            // EndTime is null when the interval is not positive, or when no endDate is set and
            // start plus the interval is not before now. The request then has only a lower bound,
            // and Advance stops after it.
            this.EndTime = target.Owner.GetWindowEnd(this.StartTime, target.Options.GetIntervalInMinutes());
          }
        }
      }

      /// <summary>
      /// The new window starts at the old end and switches to strict &gt;, so a row at the
      /// boundary, already taken by the previous window's &lt;=, is not read twice. Returns false
      /// when there was no end or the end has reached endDate. The new end can be null, which makes
      /// that window the last.
      /// </summary>
      public bool Advance()
      {
        bool noEnd = this.EndTime == null;
        bool result;
        if (noEnd)
        {
          result = false;
        }
        else
        {
          bool hasEndDate = this.target.Owner.endDate != null;
          if (hasEndDate)
          {
            bool beforeEndDate = this.EndTime.CompareValues(this.target.Owner.endDate) < 0;
            if (!beforeEndDate)
            {
              return false;
            }
          }
          this.StartTime = this.EndTime;
          bool hasStart = this.StartTime != null;
          if (hasStart)
          {
            this.StartComparison = EvdeFen.Sql.ComparisonType.BIGGER;
            this.EndTime = this.target.Owner.GetWindowEnd(this.StartTime, this.target.Options.GetIntervalInMinutes());
          }
          result = true;
        }
        return result;
      }
    }
  }
  /// <summary>
  /// Replicates one whole table. Reset reads its columns, selects every non-pseudo column from the
  /// unqualified source table, and caches into a table with the same bare name.
  /// </summary>
  internal sealed class TableReplicateTarget : ReplicateCommand.ReplicateTarget
  {
    private ColumnInfoCollection columns;
    private EvdeFen.Sql.SqlSelectStatement selectStatement;
    public TableReplicateTarget(ReplicateCommand owner, EvdeFen.Sql.SqlTable table) : base(owner, table)
    {
      // A replicate statement named after this table replaces the parsed one set by the base
      // constructor. Options and column definitions are still copied from the parsed statement.
      this.ReplicateStatement = new EvdeFen.Sql.SqlReplicateStatement(null);
      this.ReplicateStatement.SetTable(table);
      this.ReplicateStatement.SetOptions(owner.GetParser().GetReplicate().GetOptions());
      this.ReplicateStatement.SetColumnDefinitions(owner.GetParser().GetReplicate().GetColumnDefinitions());
    }

    /// <summary>
    /// A name that is not among CacheColumns is ignored.
    /// </summary>
    public override void RemoveColumn(string columnName)
    {
      EvdeFen.Sql.SqlColumn sqlColumn = this.FindColumn(columnName);
      bool found = sqlColumn != null;
      if (found)
      {
        this.CacheColumns.Remove(sqlColumn);
      }
    }

    public override void Reset()
    {
      // Column metadata is read again on every Reset.
      this.columns = this.Owner.GetTableColumns(this.TargetTable);
      this.SourceTable = this.ToUnqualifiedTable(this.TargetTable);
      this.CacheColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
      EvdeFen.Sql.ColumnInfo[] array = this.columns.ToArray();
      for (int index = 0; index < array.Length; index++)
      {
        EvdeFen.Sql.ColumnInfo columnInfo = array[index];
        // Pseudo columns are left out of the SELECT list and the cache columns.
        bool isPseudo = StringUtil.su(columnInfo.GetExtraInfo("IsPseudoColumn"), false);
        if (!isPseudo)
        {
          this.CacheColumns.Add(this.ApplyCaseToColumn(new EvdeFen.Sql.SqlGeneralColumn(this.ToUnqualifiedTable(this.TargetTable), columnInfo.GetColumnName())));
        }
      }
      this.selectStatement = new EvdeFen.Sql.SqlSelectStatement(null);
      this.selectStatement.SetTable(this.SourceTable);
      this.selectStatement.SetColumns(this.CacheColumns);
      // The cache table takes only the source name, with case applied, so catalog and schema are
      // not carried to the cache side.
      this.CacheTable = this.ApplyCaseToTable(new EvdeFen.Sql.SqlTable(this.TargetTable.GetName()));
      // base.Reset runs last and clears KeyColumn, so the key is resolved against the columns just
      // loaded.
      base.Reset();
    }

    public override EvdeFen.Sql.SqlTable GetSourceTable()
    {
      return this.SourceTable;
    }

    public override EvdeFen.Sql.SqlStatement GetSourceStatement()
    {
      return this.selectStatement;
    }

    public override EvdeFen.Sql.SqlTable GetCacheTable()
    {
      return this.CacheTable;
    }

    /// <summary>
    /// Goes through the candidate names from DataConnectionHelper.GetReplicateColumns in order and
    /// takes the first one found in the table's columns, as an unqualified column. When none is
    /// found, the NoKeyColumn sentinel is stored so the lookup is not repeated until Reset.
    /// </summary>
    public override EvdeFen.Sql.SqlColumn GetKeyColumn()
    {
      bool notResolved = this.KeyColumn == null;
      if (notResolved)
      {
        string[] candidates = DataConnectionHelper.GetReplicateColumns(this.Owner.context, this.TargetTable, this.Owner.logger);
        // GetTableInfo ignores its argument here and returns the columns loaded in Reset.
        ColumnInfoCollection columnInfo = this.GetTableInfo(null);
        foreach (string name in candidates)
        {
          bool exists = columnInfo.ContainsName(name);
          if (exists)
          {
            this.KeyColumn = new EvdeFen.Sql.SqlGeneralColumn(name);
            break;
          }
        }
        bool missing = this.KeyColumn == null;
        if (missing)
        {
          this.KeyColumn = ReplicateCommand.NoKeyColumn;
        }
      }
      return this.KeyColumn;
    }

    protected override ColumnInfoCollection GetTableInfo(EvdeFen.Sql.SqlTable table)
    {
      ColumnInfoCollection result = this.columns;
      return result;
    }

    /// <summary>
    /// Compares names with StringUtil.sx and returns the first hit, or null.
    /// </summary>
    private EvdeFen.Sql.SqlColumn FindColumn(string columnName)
    {
      foreach (EvdeFen.Sql.SqlColumn sqlColumn in this.CacheColumns)
      {
        bool matches = StringUtil.sx(columnName, sqlColumn.GetColumnName());
        if (matches)
        {
          return sqlColumn;
        }
      }
      return null;
    }
  }
  /// <summary>
  /// Replicates the result of a query, or through CreatePrefixedTarget a SELECT * over one table,
  /// into the cache table named by its replicate statement.
  /// </summary>
  internal sealed class QueryReplicateTarget : ReplicateCommand.ReplicateTarget
  {
    private EvdeFen.Sql.SqlStatement statement;
    private TypedHashtable<string, ColumnInfoCollection> sourceColumns;
    public QueryReplicateTarget(ReplicateCommand owner, string tableName, EvdeFen.Sql.SqlStatement statement) : base(owner, new EvdeFen.Sql.SqlTable(tableName))
    {
      this.statement = statement;
    }

    /// <summary>
    /// Excluded columns have no effect on query targets.
    /// </summary>
    public override void RemoveColumn(string columnName)
    {
    }

    public override void Reset()
    {
      // Loads column metadata for every source table of the statement, for the lookups in
      // GetKeyColumn.
      this.sourceColumns = this.Owner.GetSourceColumns(this.statement);
      this.CacheColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
      foreach (EvdeFen.Sql.SqlColumn sqlColumn in this.statement.GetColumns())
      {
        this.CacheColumns.Add(this.ApplyCaseToColumn((EvdeFen.Sql.SqlColumn) sqlColumn.Clone()));
      }
      // The cache table comes from ReplicateStatement, so CreatePrefixedTarget must replace
      // ReplicateStatement before Reset for the prefixed name to apply.
      this.CacheTable = this.ApplyCaseToTable(this.ReplicateStatement.GetTable());
      base.Reset();
    }

    /// <summary>
    /// Returns null for a SELECT over more than one table; CreateDeletedRequest then builds no
    /// deleted request.
    /// </summary>
    public override EvdeFen.Sql.SqlTable GetSourceTable()
    {
      bool isSelect = this.statement is EvdeFen.Sql.SqlSelectStatement;
      if (isSelect)
      {
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = ((EvdeFen.Sql.SqlSelectStatement) this.statement).GetTables();
        bool isJoin = tables.Size() > 1;
        if (isJoin)
        {
          return null;
        }
      }
      return this.statement.GetTable();
    }

    public override EvdeFen.Sql.SqlStatement GetSourceStatement()
    {
      EvdeFen.Sql.SqlStatement result = this.statement;
      return result;
    }

    public override EvdeFen.Sql.SqlTable GetCacheTable()
    {
      EvdeFen.Sql.SqlTable result = this.CacheTable;
      return result;
    }

    /// <summary>
    /// Each source table is searched in turn. The first table that gives a key ends the search, so
    /// a later table does not overwrite it.
    /// </summary>
    public override EvdeFen.Sql.SqlColumn GetKeyColumn()
    {
      // A SELECT searches all of its tables, and other statements search their single table.
      // Within a table, the first candidate name present in the metadata ends that table's search
      // through the inner break, even when no key could be built from it.
      bool notResolved = this.KeyColumn == null;
      if (notResolved)
      {
        EvdeFen.Sql.SqlStatement sqlStatement = this.GetSourceStatement();
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables;
        if (sqlStatement is EvdeFen.Sql.SqlSelectStatement)
        {
          tables = ((EvdeFen.Sql.SqlSelectStatement) sqlStatement).GetTables();
        }
        else
        {
          tables = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
          tables.Add(sqlStatement.GetTable());
        }
        foreach (EvdeFen.Sql.SqlTable sqlTable in tables)
        {
          string[] candidates = DataConnectionHelper.GetReplicateColumns(this.Owner.context, sqlTable, this.Logger);
          ColumnInfoCollection columnInfo = this.GetTableInfo(sqlTable);
          foreach (string name in candidates)
          {
            bool exists = columnInfo.ContainsName(name);
            if (exists)
            {
              // A failure reading the pseudo-column flag is logged, and the column is then treated
              // as a normal one.
              bool isPseudo = false;
              try
              {
                isPseudo = StringUtil.su(columnInfo.GetExtraInfo2(name, "IsPseudoColumn"), false);
              }
              catch (Exception ex)
              {
                if (this.Logger != null)
                {
                  this.Logger.Log(2, "[ |Q-Id]\t[SQL |Transc] ", StringUtil.qD(ex));
                }
              }
              if (isPseudo)
              {
                try
                {
                  string columnName = columnInfo.IndexOfName(name);
                  // A pseudo column becomes the key under the name IndexOfName returns. It is
                  // qualified with its table only when the SELECT has more than one table.
                  this.KeyColumn = new EvdeFen.Sql.SqlGeneralColumn((tables.Size() > 1) ? sqlTable : null, columnName);
                }
                catch (LogException ex)
                {
                  if (this.Logger != null)
                  {
                    this.Logger.Log(2, "[ |Q-Id]\t[SQL |Transc] ", StringUtil.qD(ex));
                  }
                }
              }
              else
              {
                // A normal column must appear in the select list, found through the table's alias;
                // the key then takes the selected column's name, unqualified.
                EvdeFen.Sql.SqlColumn resolvedColumn = sqlStatement.GetResolvedColumn(sqlTable.GetAlias(), name);
                bool resolved = resolvedColumn != null;
                if (resolved)
                {
                  this.KeyColumn = new EvdeFen.Sql.SqlGeneralColumn(resolvedColumn.GetColumnName());
                }
                else
                {
                  // A column that is not listed by name still qualifies when the SELECT takes all
                  // columns of that table through *.
                  bool selectsAll = this.SelectsAllColumnsOf(sqlStatement, sqlTable);
                  if (selectsAll)
                  {
                    try
                    {
                      string columnName = columnInfo.IndexOfName(name);
                      this.KeyColumn = new EvdeFen.Sql.SqlGeneralColumn((tables.Size() > 1) ? sqlTable : null, columnName);
                    }
                    catch (LogException ex)
                    {
                      if (this.Logger != null)
                      {
                        this.Logger.Log(2, "[ |Q-Id]\t[SQL |Transc] ", StringUtil.qD(ex));
                      }
                    }
                  }
                }
              }
              break;
            }
          }
          if (this.KeyColumn != null)
          {
            break;
          }
        }
        // NoKeyColumn marks the lookup as done, so later calls return at once.
        bool missing = this.KeyColumn == null;
        if (missing)
        {
          this.KeyColumn = ReplicateCommand.NoKeyColumn;
        }
      }
      return this.KeyColumn;
    }

    /// <summary>
    /// Returns null when no metadata was stored under the table's lower-cased name.
    /// </summary>
    protected override ColumnInfoCollection GetTableInfo(EvdeFen.Sql.SqlTable table)
    {
      string key = table.GetName().ToLower();
      bool known = this.sourceColumns.ContainsKey(key);
      ColumnInfoCollection result;
      if (known)
      {
        result = this.sourceColumns.GetItem(key);
      }
      else
      {
        result = null;
      }
      return result;
    }

    /// <summary>
    /// True when the select list has an unqualified *, or a qualified * whose table resolves to a
    /// name StringUtil.sx pairs with the given table's. Example: SELECT o.* FROM Orders o is
    /// checked against Orders.
    /// </summary>
    private bool SelectsAllColumnsOf(EvdeFen.Sql.SqlStatement sqlStatement, EvdeFen.Sql.SqlTable table)
    {
      foreach (EvdeFen.Sql.SqlColumn sqlColumn in sqlStatement.GetColumns())
      {
        bool isWildcard = sqlColumn is EvdeFen.Sql.SqlWildcardColumn;
        if (isWildcard)
        {
          EvdeFen.Sql.SqlTable sqlTable = sqlColumn.GetTable();
          bool unqualified = sqlTable == null;
          if (unqualified)
          {
            return true;
          }
          EvdeFen.Sql.SqlTable resolvedTable = sqlStatement.GetResolvedTable(sqlTable.GetName());
          bool matches = StringUtil.sx(resolvedTable.GetName(), table.GetName());
          if (matches)
          {
            return true;
          }
        }
      }
      return false;
    }
  }
  /// <summary>
  /// One executable batch: the parsed cache statement, the window bounds that fill its
  /// placeholders, and the summary values ExecuteRequest copies from the result.
  /// </summary>
  internal sealed class ReplicateRequest
  {
    public readonly EvdeFen.Sql.SqlParser Parser;
    public readonly FlexibleDateTime LowerBound;
    public readonly FlexibleDateTime UpperBound;
    public FlexibleDateTime MaxRecordTime;
    public int AffectedRows;
    public string ErrorMessage;
    public EvdeFen.Sql.QueryParameterCollection Parameters;

    public ReplicateRequest(EvdeFen.Sql.SqlParser parser, FlexibleDateTime lowerBound, FlexibleDateTime upperBound, EvdeFen.Sql.QueryParameterCollection parameters)
    {
      this.Parser = parser;
      this.LowerBound = lowerBound;
      this.UpperBound = upperBound;
      this.MaxRecordTime = null;
      this.AffectedRows = 0;
      this.ErrorMessage = null;
      this.Parameters = parameters;
    }

    /// <summary>
    /// Copies the caller's parameters and appends replparam1 for the lower bound and replparam2 for
    /// the upper bound. The upper bound is added only when a lower bound exists, matching the
    /// conditions CreateRequest writes. A request without a lower bound gets only the caller's
    /// parameters.
    /// </summary>
    public EvdeFen.Sql.QueryParameterCollection BuildParameters()
    {
      EvdeFen.Sql.QueryParameterCollection qp = new EvdeFen.Sql.QueryParameterCollection();
      bool hasParameters = this.Parameters != null;
      if (hasParameters)
      {
        foreach (EvdeFen.Sql.QueryParameter item in this.Parameters)
        {
          qp.Add(item);
        }
      }
      bool hasLower = this.LowerBound != null;
      if (hasLower)
      {
        qp.Add(new EvdeFen.Sql.QueryParameter("replparam1", 6, this.LowerBound));
        bool hasUpper = this.UpperBound != null;
        if (hasUpper)
        {
          qp.Add(new EvdeFen.Sql.QueryParameter("replparam2", 6, this.UpperBound));
        }
      }
      EvdeFen.Sql.QueryParameterCollection result = qp;
      return result;
    }
  }
  /// <summary>
  /// Reads the summary row a cache statement returns. Only the first row is read, and each of
  /// LAST_RECORD_MAX_TIME, AFFECTED_ROWS and LAST_ERROR_MESSAGE is optional. A missing column, or a
  /// null time or count, leaves that field at null or 0.
  /// </summary>
  internal sealed class ReplicateResultReader
  {
    public FlexibleDateTime MaxRecordTime;
    public int AffectedRows;
    public string ErrorMessage;
    private EvdeFen.Sql.IResultSet resultSet;
    public ReplicateResultReader(EvdeFen.Sql.IResultSet resultSet)
    {
      this.resultSet = resultSet;
    }

    public void Read()
    {
      bool empty = !this.resultSet.Next();
      if (!empty)
      {
        ColumnInfoCollection metadata = new ColumnInfoCollection(this.resultSet.GetMetadata());
        int ordinal = metadata.FindOrdinal("LAST_RECORD_MAX_TIME", null);
        bool found = ordinal > -1;
        if (found)
        {
          object value = this.resultSet.GetValue(ordinal, 6);
          found = value != null;
          if (found)
          {
            this.MaxRecordTime = (FlexibleDateTime) value;
          }
        }
        ordinal = metadata.FindOrdinal("AFFECTED_ROWS", null);
        found = ordinal > -1;
        if (found)
        {
          object value = this.resultSet.GetValue(ordinal, 11);
          found = value != null;
          if (found)
          {
            this.AffectedRows = (int) value;
          }
        }
        ordinal = metadata.FindOrdinal("LAST_ERROR_MESSAGE", null);
        found = ordinal > -1;
        if (found)
        {
          // Unlike the other two values, the message is stored even when it is null.
          this.ErrorMessage = (string) this.resultSet.GetValue(ordinal, 16);
        }
      }
    }
  }
  /// <summary>
  /// Marks that no key column was found. It is compared by reference, so a real column is never
  /// mistaken for it.
  /// </summary>
  private static EvdeFen.Sql.SqlGeneralColumn NoKeyColumn = new EvdeFen.Sql.SqlGeneralColumn((string) null);
  private EvdeFen.Sql.ILogger logger;
  /// <summary>
  /// Built in ApplyRewrites and processed in order by ReadResult.
  /// </summary>
  private ReplicateCommand.ReplicateTarget[] targets;
  private FlexibleDateTime startDate;
  /// <summary>
  /// Set in ApplyRewrites to ReplicateEndDate, or to the current time when that option is not
  /// given; GetWindowEnd clamps every window end to it.
  /// </summary>
  private FlexibleDateTime endDate;
  /// <summary>
  /// Totals that WrapResult reports; they are reset at the start of each non-upgrade ReadResult.
  /// </summary>
  private int insertedRows;
  private int deletedRows;
  /// <summary>
  /// Null when IgnoreUsingStatusTable is set; Replicate then neither reads nor saves status.
  /// </summary>
  private ReplicateStatusTable statusTable;
  private ISqlDataSession session;
  private TypedHashtable<string, string> sqlInfo;
  /// <summary>
  /// Holds a failure from ResolveTable so that ApplyRewrites can throw it later.
  /// </summary>
  private System.Exception initError;
  private SyncStatusManager statusManager;
  public static string StatusDatabaseName = "evdefen_sync_status.db";
  public ReplicationOptions Options;
  /// <summary>
  /// Compared with the time since the last run in IsOutsideCacheTolerance; 0 turns the check off.
  /// </summary>
  public int CacheTolerance;
  public ReplicateCommand() : this(true)
  {
  }

  /// <summary>
  /// checkPermission is stored in isFirstRun and decides in OnPrepared whether the replicate
  /// permission test runs.
  /// </summary>
  public ReplicateCommand(bool checkPermission) {
    this.isFirstRun = checkPermission;
  }

  /// <summary>
  /// Builds Options in layers: defaults from the source's SYS_SQLINFO, then the statement's own
  /// options parsed over them, then fixed overrides for TempTableSuffix and MergeAlways. Exceptions
  /// are stored in initError rather than thrown, and CacheTolerance is set to 0 in either case.
  /// </summary>
  public override void ResolveTable()
  {
    base.ResolveTable();
    try
    {
      ISqlDataSession dataSession = this.GetSqlQuery();
      ReplicationOptions defaults = ReplicateCommand.CreateDefaultOptions(this.LoadSqlInfo(dataSession));
      TypedHashtable<string, string> props = ReplicateCommand.ToOptionMap(this.parser.GetReplicate().GetOptions());
      this.Options = ReplicationOptions.ParseCacheOptions(this.context.Dt(), props, defaults);
      // When StringUtil.Xh is true for TempTableSuffix, the fixed default name is used.
      bool hasSuffix = !StringUtil.Xh(this.Options.TempTableSuffix);
      if (!hasSuffix)
      {
        this.Options.TempTableSuffix = "evdefen_replicate_temporary_table";
      }
      // MergeAlways comes only from provider config and overrides any value from the statement
      // options.
      this.Options.MergeAlways = ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.MergeAlways, false);
    }
    catch (Exception ex)
    {
      this.initError = ex;
    }
    this.CacheTolerance = 0;
  }

  /// <summary>
  /// When isFirstRun is true, the command throws unless context.XP(OperationFlags.ReplicateFlag)
  /// returns true.
  /// </summary>
  protected internal override void OnPrepared()
  {
    base.OnPrepared();
    bool allowed = !this.isFirstRun || this.context.XP(OperationFlags.ReplicateFlag);
    if (!allowed)
    {
      throw ErrorFactory.o("ReplicationStatement", "The provider does not allow the \"{0}\" operation.", new object[]
      {
        "REPLICATE"
      });
    }
  }

  /// <summary>
  /// Must run after ResolveTable, because it rethrows any error saved there before building and
  /// resetting the targets. An upgrade-only run just opens the status table. A normal run also
  /// parses the date range, applies SKIP DELETED from the cache clause, and stops if the status
  /// table needs an upgrade.
  /// </summary>
  protected internal override void ApplyRewrites()
  {
    bool failed = this.initError != null;
    if (failed)
    {
      throw this.initError;
    }
    this.logger = this.context.GetLogger();
    // CreateTargets calls Reset on every target, so table and column metadata are loaded during
    // this step.
    this.targets = this.CreateTargets(this.parser.GetReplicate());
    bool upgradeOnly = this.Options.UpgradeOnly;
    if (upgradeOnly)
    {
      bool ignoreStatusTable = this.Options.IgnoreUsingStatusTable;
      if (!ignoreStatusTable)
      {
        this.statusTable = ReplicateStatusTable.Open(this.context, this.Options);
      }
    }
    else
    {
      this.startDate = null;
      bool hasStartDate = !StringUtil.Xh(this.Options.ReplicateStartDate);
      if (hasStartDate)
      {
        try
        {
          // A parse failure is rethrown with both messages joined and the parse exception as the
          // inner exception.
          this.startDate = FlexibleDateTime.Parse(this.Options.ReplicateStartDate);
        }
        catch (Exception ex)
        {
          string text = ErrorFactory.W("Failed to parse ReplicateStartDate.", new object[0]);
          string text2 = ErrorFactory.W("Error parsing date value [{0}].", new object[]
          {
            this.Options.ReplicateStartDate
          });
          throw new System.Exception(text + text2, ex);
        }
      }
      bool hasEndDate = !StringUtil.Xh(this.Options.ReplicateEndDate);
      // Without ReplicateEndDate, the range ends at the time this method runs, so windowed runs
      // stop there.
      if (!hasEndDate)
      {
        this.endDate = FlexibleDateTime.Now();
      }
      else
      {
        try
        {
          this.endDate = FlexibleDateTime.Parse(this.Options.ReplicateEndDate);
        }
        catch (Exception ex)
        {
          string text = ErrorFactory.W("Failed to parse ReplicateEndDate.", new object[0]);
          string text2 = ErrorFactory.W("Error parsing date value [{0}].", new object[]
          {
            this.Options.ReplicateEndDate
          });
          throw new System.Exception(text + text2, ex);
        }
      }
      // SKIP DELETED in the statement sets both SkipDeleted and DeletionBehavior, the same values
      // CreateDefaultOptions sets when DELETE is not found in SQL_CAP.
      bool skipDeleted = this.parser.GetCache().IsSkipDeleted();
      if (skipDeleted)
      {
        this.Options.SkipDeleted = true;
        this.Options.DeletionBehavior = "SkipDelete";
      }
      bool ignoreStatusTable = this.Options.IgnoreUsingStatusTable;
      if (!ignoreStatusTable)
      {
        this.statusTable = ReplicateStatusTable.Open(this.context, this.Options);
        SyncStatusManager manager = this.GetStatusManager();
        // A status table that still needs an upgrade is rejected here, before any data is copied.
        bool needsUpgrade = manager.NeedsUpgrade();
        if (needsUpgrade)
        {
          throw ErrorFactory.o("ReplicationStatement", "The status table is the old version. Please run the upgrade statement first.", new object[0]);
        }
      }
    }
  }

  protected internal override void PrepareExecution()
  {
    base.PrepareExecution();
    bool hasLogger = this.logger != null;
    if (hasLogger)
    {
      this.logger.Log(2, "[ |Q-Id]\t[EXEC|Orignl] ", LogMessages.Format("Executing query: [{0}]", new object[]
      {
        this.parser.GetOriginal()
      }), "EXEC", "Orignl");
    }
  }

  /// <summary>
  /// In upgrade mode, sums the counts RecordStatus reports for each target and returns that total.
  /// Otherwise it replicates each target in order under a lock named after its cache table. A
  /// target's counts are added only when Replicate returns normally, and the inserted or updated
  /// total is returned as the result's row limit.
  /// </summary>
  protected internal override EvdeFen.Sql.IResultSet ReadResult()
  {
    bool upgradeOnly = this.Options.UpgradeOnly;
    EvdeFen.Sql.IResultSet result;
    if (upgradeOnly)
    {
      int rowsAffected = 0;
      ReplicateCommand.ReplicateTarget[] array = this.targets;
      for (int index = 0; index < array.Length; index++)
      {
        ReplicateCommand.ReplicateTarget target = array[index];
        EvdeFen.Sql.IResultSet resultSet = this.UpgradeStatus(target.ReplicateStatement);
        rowsAffected += resultSet.GetRowsAffected();
      }
      result = new ResultSetChain(this.context, null).WithLimit(rowsAffected).GetResultSet();
    }
    else
    {
      string entryId = null;
      this.insertedRows = 0;
      this.deletedRows = 0;
      try
      {
        // The entry id registered here goes to every target as the import Prefix and is
        // unregistered in the finally block even on failure; if Register itself throws, Unregister
        // receives null.
        entryId = EntryCache.Register(this, FlexibleDateTime.Now());
        EntryCache.SetFlag(entryId, true);
        ReplicateCommand.ReplicateTarget[] array = this.targets;
        for (int index = 0; index < array.Length; index++)
        {
          ReplicateCommand.ReplicateTarget target = array[index];
          MonitorLock tableLock = null;
          try
          {
            // If AcquireLock throws, tableLock stays null and ReleaseLock does nothing.
            tableLock = this.AcquireLock(target.GetCacheTable());
            target.Replicate(entryId, this.GetParameters2());
          }
          catch (ReplicaBusyException)
          {
            // A busy cache table is logged as a warning and skipped; its counts are not added and
            // no error is raised.
            bool hasLogger = this.logger != null;
            if (hasLogger)
            {
              this.logger.Log(4, "[ |Q-Id]\t[META|Cache ] Warning ", LogMessages.Format("The [{0}] cache table is locked.", new object[]
              {
                target.GetCacheTable().GetName()
              }), "META", "Cache ");
            }
            continue;
          }
          catch (Exception ex)
          {
            bool hasLogger = this.logger != null;
            if (hasLogger)
            {
              this.logger.Log(1, "[ |Q-Id]\t[META|Cache ] ", LogMessages.Format("Cache failed: {0}", new object[]
              {
                StringUtil.qD(ex)
              }), "META", "Cache ");
            }
            // The error is swallowed and the next target tried only when Options.V is set and
            // there is more than one target; a single target always rethrows.
            bool mustThrow = !this.Options.V || !(this.targets.Length > 1);
            if (!mustThrow)
            {
              continue;
            }
            throw;
          }
          finally
          {
            // Also runs on continue, so a skipped or failed target still releases its lock.
            this.ReleaseLock(tableLock);
          }
          this.insertedRows += target.GetUpdatedRowCount();
          this.deletedRows += target.GetDeletedRowCount();
        }
        // deletedRows is only logged by WrapResult and does not affect the returned row count.
        result = new ResultSetChain(this.context, null).WithLimit(this.insertedRows).GetResultSet();
      }
      catch (Exception ex)
      {
        bool hasLogger = this.logger != null;
        if (hasLogger)
        {
          this.logger.Log(0, "[ |Q-Id]\t[SQL |Transc] ", "Replication Failed. Error: " + ExceptionFormatter.T(ex), "SQL ", "Transc");
        }
        throw;
      }
      finally
      {
        EntryCache.Unregister(entryId);
      }
    }
    return result;
  }

  /// <summary>
  /// Logs the totals and the ticks elapsed since startTicks; the result set is returned unchanged.
  /// </summary>
  protected internal override EvdeFen.Sql.IResultSet WrapResult(EvdeFen.Sql.IResultSet resultSet)
  {
    bool hasLogger = this.logger != null;
    if (hasLogger)
    {
      string message = LogMessages.Format("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", new object[]
      {
        this.parser.GetOriginal(),
        this.deletedRows,
        this.insertedRows,
        Clock.x() - this.startTicks
      });
      this.logger.Log(1, "[ |Q-Id]\t[SQL |Transc] ", message, "SQL ", "Transc");
    }
    EvdeFen.Sql.IResultSet result = resultSet;
    return result;
  }

  /// <summary>
  /// Disconnects only when the session passes the same GetTable3().S test that GetSqlQuery uses
  /// before calling Connect; otherwise the session is kept.
  /// </summary>
  public override void Reset()
  {
    bool connected = this.session != null && this.session.GetTable3().S;
    if (connected)
    {
      this.session.Disconnect();
      this.session = null;
    }
    base.Reset();
  }

  /// <summary>
  /// Creates the session on first use and keeps it until Reset. The candidate from context.DQ(true)
  /// is connected and kept when its GetTable3().S test passes; otherwise context.DQ(false) is used
  /// without calling Connect.
  /// </summary>
  public ISqlDataSession GetSqlQuery()
  {
    bool noSession = this.session == null;
    if (noSession)
    {
      ISqlDataSession candidate = this.context.DQ(true);
      bool supportsViews = candidate.GetTable3().S;
      if (supportsViews)
      {
        this.session = candidate;
        this.session.Connect();
      }
      else
      {
        this.session = this.context.DQ(false);
      }
    }
    return this.session;
  }

  /// <summary>
  /// Used by ExecuteRequest for both deleted and merge requests.
  /// </summary>
  protected internal EvdeFen.Sql.IResultSet RunCacheQuery(CacheStatementExecutor executor, EvdeFen.Sql.QueryParameterCollection parameters)
  {
    EvdeFen.Sql.IResultSet result = executor.ExecuteQuery2(parameters);
    return result;
  }

  /// <summary>
  /// Picks the modification time to save, in order: the window's upper bound, the
  /// LAST_RECORD_MAX_TIME from the result, or the batch start when the target has a key and the
  /// batch affected rows; otherwise null. Example: an open last window whose result gives 11:42
  /// saves 11:42. When StringUtil.Xh is false for the message, no time is picked and the message is
  /// saved with status E.
  /// </summary>
  private void SaveStatus(EvdeFen.Sql.SqlReplicateStatement statement, int totalRows, int affectedRows, FlexibleDateTime runStart, FlexibleDateTime upperBound, FlexibleDateTime maxRecordTime, string errorMessage, EvdeFen.Sql.SqlColumn keyColumn)
  {
    FlexibleDateTime lastModTime = null;
    string status;
    string message;
    bool succeeded = StringUtil.Xh(errorMessage);
    if (succeeded)
    {
      if (upperBound != null)
      {
        lastModTime = upperBound;
      }
      if (lastModTime == null && maxRecordTime != null)
      {
        lastModTime = maxRecordTime;
      }
      bool useRunStart = lastModTime == null && keyColumn != ReplicateCommand.NoKeyColumn && affectedRows > 0;
      if (useRunStart)
      {
        lastModTime = runStart;
      }
      status = "S";
      // The message counts rows over all batches so far, not only this one.
      message = "Records affected: " + totalRows;
    }
    else
    {
      status = "E";
      message = errorMessage;
    }
    this.statusTable.Upsert(statement, lastModTime, runStart, status, message, totalRows, "");
  }

  /// <summary>
  /// Chooses targets by statement form. REPLICATE ALL takes every table and then every view, minus
  /// the provider's ReplicationSkipTables. Otherwise it takes the included tables, or a query
  /// target, or the single named table. A TableNamePrefix turns table targets into prefixed query
  /// targets. All targets are reset before exclusions apply, so column removals act on the rebuilt
  /// CacheColumns and are not undone by Reset.
  /// </summary>
  private ReplicateCommand.ReplicateTarget[] CreateTargets(EvdeFen.Sql.SqlReplicateStatement statement)
  {
    RecordList<ReplicateCommand.ReplicateTarget> targetList = new RecordList<ReplicateCommand.ReplicateTarget>();
    string prefix = this.Options.TableNamePrefix;
    bool replicateAll = statement.IsReplicateAllQuery();
    ReplicateCommand.ReplicateTarget[] result;
    if (replicateAll)
    {
      bool supportsMultipleCatalogs = ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs);
      bool supportsMultipleSchemas = ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas);
      TableInfoCollection tableList = this.context.a(null, null, null);
      ItemEnumerator<EvdeFen.Sql.TableInfo> tableEnumerator = tableList.GetInnerList().CreateEnumerator();
      try
      {
        while (tableEnumerator.MoveNext())
        {
          EvdeFen.Sql.TableInfo tableInfo = tableEnumerator.Current;
          // Catalog and schema are kept only when the provider config supports them, the same rule
          // as ToUnqualifiedTable.
          EvdeFen.Sql.SqlTable table = new EvdeFen.Sql.SqlTable(supportsMultipleCatalogs ? tableInfo.GetCatalogName() : null, supportsMultipleSchemas ? tableInfo.GetSchemaName() : null, tableInfo.GetTableName());
          bool noPrefix = StringUtil.Xh(prefix);
          if (noPrefix)
          {
            targetList.Add(new ReplicateCommand.TableReplicateTarget(this, table));
          }
          else
          {
            targetList.Add(this.CreatePrefixedTarget(table, prefix));
          }
        }
      }
      finally
      {
        if (tableEnumerator != null)
        {
          ((IDisposable) tableEnumerator).Dispose();
        }
      }
      TableInfoCollection viewList = this.context.S(null, null, null);
      tableEnumerator = viewList.GetInnerList().CreateEnumerator();
      try
      {
        while (tableEnumerator.MoveNext())
        {
          EvdeFen.Sql.TableInfo tableInfo = tableEnumerator.Current;
          EvdeFen.Sql.SqlTable table = new EvdeFen.Sql.SqlTable(supportsMultipleCatalogs ? tableInfo.GetCatalogName() : null, supportsMultipleSchemas ? tableInfo.GetSchemaName() : null, tableInfo.GetTableName());
          bool noPrefix = StringUtil.Xh(prefix);
          if (noPrefix)
          {
            targetList.Add(new ReplicateCommand.TableReplicateTarget(this, table));
          }
          else
          {
            targetList.Add(this.CreatePrefixedTarget(table, prefix));
          }
        }
      }
      finally
      {
        if (tableEnumerator != null)
        {
          ((IDisposable) tableEnumerator).Dispose();
        }
      }
      string[] skipTables = ProviderSetup.OptionBuilder.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.ReplicationSkipTables);
      bool hasSkipTables = skipTables != null && skipTables.Length > 0;
      if (hasSkipTables)
      {
        string[] array = skipTables;
        for (int index = 0; index < array.Length; index++)
        {
          string skipTable = array[index];
          // Each skip entry is tokenized, and its first three parts are used as catalog, schema
          // and name.
          string[] parts = SqlTokenizerHelper.T(new EvdeFen.Sql.SqlTokenizer(skipTable));
          this.ExcludeTable(targetList, new EvdeFen.Sql.SqlTable(parts[0], parts[1], parts[2]));
        }
      }
    }
    else
    {
      bool hasIncluded = statement.GetIncludedTables().Size() > 0;
      if (hasIncluded)
      {
        EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> includedEnumerator = statement.GetIncludedTables().GetEnumerator();
        try
        {
          while (includedEnumerator.MoveNext())
          {
            EvdeFen.Sql.SqlTable table = includedEnumerator.Current;
            bool noPrefix = StringUtil.Xh(prefix);
            if (noPrefix)
            {
              targetList.Add(new ReplicateCommand.TableReplicateTarget(this, table));
            }
            else
            {
              targetList.Add(this.CreatePrefixedTarget(table, prefix));
            }
          }
        }
        finally
        {
          if (includedEnumerator != null)
          {
            ((IDisposable) includedEnumerator).Dispose();
          }
        }
      }
      else
      {
        bool hasQuery = statement.GetCacheStatement() != null;
        if (hasQuery)
        {
          targetList.Add(new ReplicateCommand.QueryReplicateTarget(this, statement.GetTableName(), statement.GetCacheStatement()));
        }
        else
        {
          bool noQuery = statement.GetCacheStatement() == null;
          if (noQuery)
          {
            targetList.Add(new ReplicateCommand.TableReplicateTarget(this, statement.GetTable()));
          }
        }
      }
    }
    ItemEnumerator<ReplicateCommand.ReplicateTarget> targetEnumerator = targetList.CreateEnumerator();
    try
    {
      while (targetEnumerator.MoveNext())
      {
        ReplicateCommand.ReplicateTarget target = targetEnumerator.Current;
        target.Reset();
      }
    }
    finally
    {
      if (targetEnumerator != null)
      {
        ((IDisposable) targetEnumerator).Dispose();
      }
    }
    // Excluded tables that match no target are logged as warnings by ExcludeTable.
    bool hasExcludedTables = statement.GetExcludedTables().Size() > 0;
    if (hasExcludedTables)
    {
      EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> excludedEnumerator = statement.GetExcludedTables().GetEnumerator();
      try
      {
        while (excludedEnumerator.MoveNext())
        {
          EvdeFen.Sql.SqlTable table = excludedEnumerator.Current;
          this.ExcludeTable(targetList, table);
        }
      }
      finally
      {
        if (excludedEnumerator != null)
        {
          ((IDisposable) excludedEnumerator).Dispose();
        }
      }
    }
    bool hasExcludedColumns = statement.GetExcludedColumns().Size() > 0;
    if (hasExcludedColumns)
    {
      EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> columnEnumerator = statement.GetExcludedColumns().GetEnumerator();
      try
      {
        while (columnEnumerator.MoveNext())
        {
          EvdeFen.Sql.SqlColumn sqlColumn = columnEnumerator.Current;
          EvdeFen.Sql.SqlTable table = sqlColumn.GetTable();
          // An excluded column must name its table; a column whose table has no target is ignored
          // without a message.
          bool noTable = table == null || StringUtil.Xh(table.GetName());
          if (noTable)
          {
            throw ErrorFactory.o("ReplicateStatement", "The column '{0}' in the include expression must contain a table name, such as Table1.Column1", new object[]
            {
              sqlColumn.GetColumnName()
            });
          }
          ReplicateCommand.ReplicateTarget target = ReplicateCommand.FindTarget(targetList, table);
          bool found = target != null;
          if (found)
          {
            target.RemoveColumn(sqlColumn.GetColumnName());
          }
        }
      }
      finally
      {
        if (columnEnumerator != null)
        {
          ((IDisposable) columnEnumerator).Dispose();
        }
      }
    }
    result = targetList.ToArray();
    return result;
  }

  private ColumnInfoCollection GetTableColumns(EvdeFen.Sql.SqlTable table)
  {
    ColumnInfoCollection result = this.context.G(table.GetCatalog(), table.GetSchema(), table.GetName(), true);
    return result;
  }

  /// <summary>
  /// Stores each source table's column metadata under its lower-cased GetValidName.
  /// QueryReplicateTarget.GetTableInfo looks entries up by the lower-cased GetName.
  /// </summary>
  private TypedHashtable<string, ColumnInfoCollection> GetSourceColumns(EvdeFen.Sql.SqlStatement statement)
  {
    TypedHashtable<string, ColumnInfoCollection> columnsByTable = new TypedHashtable<string, ColumnInfoCollection>();
    EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> sqlCollectionEnum = EvdeFen.Sql.SqlUtilities.GetSourceTables(statement).GetEnumerator();
    try
    {
      while (sqlCollectionEnum.MoveNext())
      {
        EvdeFen.Sql.SqlTable table = sqlCollectionEnum.Current;
        columnsByTable.Put(table.GetValidName().ToLower(), this.context.G(table.GetCatalog(), table.GetSchema(), table.GetName(), true));
      }
    }
    finally
    {
      if (sqlCollectionEnum != null)
      {
        ((IDisposable) sqlCollectionEnum).Dispose();
      }
    }
    TypedHashtable<string, ColumnInfoCollection> result = columnsByTable;
    return result;
  }

  /// <summary>
  /// Looks the name up first among tables, then among views, and returns the first match. It throws
  /// a ListTables error when neither lookup finds it.
  /// </summary>
  private EvdeFen.Sql.TableInfo FindTableInfo(EvdeFen.Sql.SqlTable table)
  {
    TableInfoCollection tables = this.context.a(table.GetCatalog(), table.GetSchema(), table.GetName());
    bool foundTable = tables != null && tables.Count() > 0;
    EvdeFen.Sql.TableInfo result;
    if (foundTable)
    {
      result = tables.GetAt(0);
    }
    else
    {
      TableInfoCollection views = this.context.S(table.GetCatalog(), table.GetSchema(), table.GetName());
      bool foundView = views != null && views.Count() > 0;
      if (foundView)
      {
        result = views.GetAt(0);
      }
      else
      {
        throw ErrorFactory.o("ListTables", "A table could not be found that matches {0}.", new object[]
        {
          table.GetFullName()
        });
      }
    }
    return result;
  }

  /// <summary>
  /// Removes only the first target that FindTarget matches; a name with no target is logged as a
  /// warning, not an error.
  /// </summary>
  private void ExcludeTable(RecordList<ReplicateCommand.ReplicateTarget> targetList, EvdeFen.Sql.SqlTable table)
  {
    ReplicateCommand.ReplicateTarget target = ReplicateCommand.FindTarget(targetList, table);
    bool found = target != null;
    if (found)
    {
      targetList.Remove(target);
      bool hasLogger = this.logger != null;
      if (hasLogger)
      {
        this.logger.Log(4, "[ |Q-Id]\t[SQL |Transc] ", "Exclude the table '" + table.GetFullName('[', ']') + "'");
      }
    }
    else
    {
      bool hasLogger = this.logger != null;
      if (hasLogger)
      {
        this.logger.Log(2, "[ |Q-Id]\t[SQL |Transc] Warning", "Unable to exclude the table '" + table.GetFullName('[', ']') + "'. No such table included in the current Replication.", "SQL ", "Transc");
      }
    }
  }

  /// <summary>
  /// Replicates a table through SELECT * into a cache table named with the prefix plus the source
  /// name, so prefix REP_ and table Orders give REP_Orders. The replacement ReplicateStatement
  /// carries no options or column definitions from the parsed statement.
  /// </summary>
  private ReplicateCommand.ReplicateTarget CreatePrefixedTarget(EvdeFen.Sql.SqlTable table, string prefix)
  {
    EvdeFen.Sql.SqlQueryStatement sqlSelectStatement = new EvdeFen.Sql.SqlSelectStatement(new CustomCompareDialect());
    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
    sqlCollection.Add(new EvdeFen.Sql.SqlWildcardColumn());
    sqlSelectStatement.SetTable(table);
    sqlSelectStatement.SetColumns(sqlCollection);
    // This target's TargetTable holds only the source name, which is what FindTarget compares for
    // exclusions.
    ReplicateCommand.ReplicateTarget target = new ReplicateCommand.QueryReplicateTarget(this, table.GetName(), sqlSelectStatement);
    EvdeFen.Sql.SqlReplicateStatement sqlReplicateStatement = new EvdeFen.Sql.SqlReplicateStatement(null);
    EvdeFen.Sql.SqlTable targetTable = new EvdeFen.Sql.SqlTable(prefix + table.GetName());
    sqlReplicateStatement.SetTable(targetTable);
    sqlReplicateStatement.SetCacheStatement(sqlSelectStatement);
    target.ReplicateStatement = sqlReplicateStatement;
    ReplicateCommand.ReplicateTarget result = target;
    return result;
  }

  /// <summary>
  /// Fallback start for the first window. It tries the configured min-date query, then the
  /// configured min function, then the configured ReplicationStartDate. Returns null without a key,
  /// or when all three give nothing.
  /// </summary>
  private FlexibleDateTime GetMinimumStartDate(ReplicateCommand.ReplicateTarget target)
  {
    EvdeFen.Sql.SqlColumn sqlColumn = target.GetKeyColumn();
    bool noKey = sqlColumn == ReplicateCommand.NoKeyColumn;
    FlexibleDateTime result;
    if (noKey)
    {
      result = null;
    }
    else
    {
      FlexibleDateTime minDate = this.QueryMinDateQuery(target, sqlColumn);
      bool found = minDate != null;
      if (!found)
      {
        minDate = this.QueryMinFunctionDate(target, sqlColumn);
      }
      found = minDate != null;
      if (!found)
      {
        minDate = this.GetConfiguredStartDate();
      }
      result = minDate;
    }
    return result;
  }

  /// <summary>
  /// A parse failure is logged and gives null instead of an error.
  /// </summary>
  private FlexibleDateTime GetConfiguredStartDate()
  {
    string configAsString = ProviderSetup.OptionBuilder.GetConfigAsString(EvdeFen.Sql.DbOptions.ReplicationStartDate, null);
    bool notConfigured = StringUtil.Xh(configAsString);
    FlexibleDateTime result;
    if (notConfigured)
    {
      result = null;
    }
    else
    {
      FlexibleDateTime parsed = null;
      try
      {
        parsed = FlexibleDateTime.Parse(configAsString);
      }
      catch (Exception ex)
      {
        bool hasLogger = this.logger != null;
        if (hasLogger)
        {
          this.logger.Log(2, "[ |Q-Id]\t[SQL |Transc] ", StringUtil.qD(ex), "SQL ", "Transc");
        }
      }
      result = parsed;
    }
    return result;
  }

  /// <summary>
  /// Builds SELECT with the configured function applied to the key, aliased Min, from the source
  /// statement's table, and reads the first value. Any failure is logged and gives null. The result
  /// set and query are closed even on error, and failures while closing are swallowed.
  /// </summary>
  private FlexibleDateTime QueryMinFunctionDate(ReplicateCommand.ReplicateTarget target, EvdeFen.Sql.SqlColumn keyColumn)
  {
    string configAsString = ProviderSetup.OptionBuilder.GetConfigAsString(EvdeFen.Sql.DbOptions.ReplicationMinFunction, null);
    bool notConfigured = StringUtil.Xh(configAsString);
    FlexibleDateTime result;
    if (notConfigured)
    {
      result = null;
    }
    else
    {
      SelectQueryRewriter query = null;
      EvdeFen.Sql.IResultSet resultSet = null;
      FlexibleDateTime minDate = null;
      try
      {
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
        // The key is passed by column name only, without a table qualifier.
        sqlCollection.Add(new EvdeFen.Sql.SqlGeneralColumn(keyColumn.GetColumnName()));
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection2 = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
        sqlCollection2.Add(new EvdeFen.Sql.SqlFormulaColumn(configAsString, "Min", sqlCollection));
        EvdeFen.Sql.SqlSelectStatement sqlSelectStatement = new EvdeFen.Sql.SqlSelectStatement(null);
        sqlSelectStatement.SetTable(target.GetSourceStatement().GetTable());
        sqlSelectStatement.SetColumns(sqlCollection2);
        EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
        sqlBuilder.SetStatement(sqlSelectStatement);
        query = new SelectQueryRewriter();
        query.Attach(this.context);
        query.SetParser(EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build()));
        query.SetFetchSize(1);
        query.ResolveTable();
        resultSet = this.RunQuery(query);
        bool hasRow = resultSet.Next();
        if (hasRow)
        {
          minDate = (FlexibleDateTime) resultSet.GetValue(0, 6);
        }
      }
      catch (Exception ex)
      {
        bool hasLogger = this.logger != null;
        if (hasLogger)
        {
          this.logger.Log(2, "[ |Q-Id]\t[SQL |Transc] ", StringUtil.qD(ex), "SQL ", "Transc");
        }
      }
      finally
      {
        if (resultSet != null)
        {
          try
          {
            resultSet.Close();
          }
          catch (Exception)
          {
          }
        }
        if (query != null)
        {
          try
          {
            query.Reset();
          }
          catch (Exception)
          {
          }
        }
      }
      result = minDate;
    }
    return result;
  }

  /// <summary>
  /// Puts the built source table under the key table and the built key column under
  /// time_check_column, and passes them with the configured text to StringUtil.OO. It parses the
  /// result and reads the first value of the first row. Failures are logged and give null, so
  /// GetMinimumStartDate moves on to the next source.
  /// </summary>
  private FlexibleDateTime QueryMinDateQuery(ReplicateCommand.ReplicateTarget target, EvdeFen.Sql.SqlColumn keyColumn)
  {
    string configAsString = ProviderSetup.OptionBuilder.GetConfigAsString(EvdeFen.Sql.DbOptions.ReplicationMinDateQuery, null);
    bool notConfigured = StringUtil.Xh(configAsString);
    FlexibleDateTime result;
    if (notConfigured)
    {
      result = null;
    }
    else
    {
      SelectQueryRewriter query = null;
      EvdeFen.Sql.IResultSet resultSet = null;
      FlexibleDateTime minDate = null;
      try
      {
        EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
        sqlCollection.Add(keyColumn);
        ColumnCollection values = new ColumnCollection();
        values.o("table", sqlBuilder.BuildTable(target.GetSourceTable()));
        values.o("time_check_column", sqlBuilder.BuildColumns(sqlCollection));
        configAsString = StringUtil.OO(configAsString, values);
        EvdeFen.Sql.SqlParser sqlParser = EvdeFen.Sql.SqlParser.Parse(configAsString);
        query = new SelectQueryRewriter();
        query.Attach(this.context);
        query.SetParser(sqlParser);
        query.SetFetchSize(1);
        query.ResolveTable();
        resultSet = this.RunQuery(query);
        bool hasRow = resultSet.Next();
        if (hasRow)
        {
          minDate = (FlexibleDateTime) resultSet.GetValue(0, 6);
        }
      }
      catch (Exception ex)
      {
        bool hasLogger = this.logger != null;
        if (hasLogger)
        {
          this.logger.Log(2, "[ |Q-Id]\t[SQL |Transc] ", StringUtil.qD(ex), "SQL ", "Transc");
        }
      }
      finally
      {
        if (resultSet != null)
        {
          try
          {
            resultSet.Close();
          }
          catch (Exception)
          {
          }
        }
        if (query != null)
        {
          try
          {
            query.Reset();
          }
          catch (Exception)
          {
          }
        }
      }
      result = minDate;
    }
    return result;
  }

  /// <summary>
  /// Returns false only when a tolerance is set, the run does not replace the cache, a last run
  /// time exists, and the DifferenceIn value is below CacheTolerance. An error while computing the
  /// difference counts as outside the tolerance, so the replicate runs.
  /// </summary>
  private bool IsOutsideCacheTolerance(FlexibleDateTime lastRunTime)
  {
    bool noTolerance = this.CacheTolerance == 0;
    if (noTolerance)
    {
      return true;
    }
    bool replaceAll = this.Options.DropExisting || this.Options.WithTruncate;
    if (replaceAll)
    {
      return true;
    }
    bool neverRun = lastRunTime == null;
    if (neverRun)
    {
      return true;
    }
    try
    {
      long elapsed = FlexibleDateTime.Now().DifferenceIn(lastRunTime, 3);
      bool withinTolerance = elapsed < this.CacheTolerance;
      if (withinTolerance)
      {
        return false;
      }
    }
    catch (Exception)
    {
    }
    return true;
  }

  /// <summary>
  /// Returns the statement's start date only for targets with a key. A null result lets TimeWindow
  /// fall back to GetMinimumStartDate.
  /// </summary>
  private FlexibleDateTime GetStartDate(ReplicateCommand.ReplicateTarget target)
  {
    EvdeFen.Sql.SqlColumn sqlColumn = target.GetKeyColumn();
    bool noKey = sqlColumn == ReplicateCommand.NoKeyColumn;
    FlexibleDateTime result;
    if (noKey)
    {
      result = null;
    }
    else
    {
      result = this.startDate;
    }
    return result;
  }

  /// <summary>
  /// Adds the interval to start and clamps the result to endDate when one is set. Without endDate,
  /// an end that is not before now gives null and leaves the window open. Example: start 12:00 and
  /// interval 60 give 12:30 with endDate 12:30, and 13:00 with endDate 14:00. A non-positive
  /// interval or a null start gives null.
  /// </summary>
  private FlexibleDateTime GetWindowEnd(FlexibleDateTime start, int intervalMinutes)
  {
    bool hasInterval = intervalMinutes > 0 && start != null;
    if (hasInterval)
    {
      // AddMinutes is applied to a new FlexibleDateTime built from start, not to start itself.
      FlexibleDateTime end = new FlexibleDateTime(start.ToDateTime());
      end.AddMinutes(intervalMinutes);
      bool hasEndDate = this.endDate != null;
      if (hasEndDate)
      {
        bool beforeEndDate = end.CompareValues(this.endDate) < 0;
        if (beforeEndDate)
        {
          return end;
        }
        return this.endDate;
      }
      bool beforeNow = end.CompareValues(FlexibleDateTime.Now()) < 0;
      if (beforeNow)
      {
        return end;
      }
    }
    return null;
  }

  /// <summary>
  /// Created once on the status table's connection, so statusTable must already be open.
  /// </summary>
  private SyncStatusManager GetStatusManager()
  {
    bool noManager = this.statusManager == null;
    if (noManager)
    {
      this.statusManager = new SyncStatusManager(this.context, this.statusTable.GetConnection(), this.Options);
    }
    return this.statusManager;
  }

  /// <summary>
  /// Returns a result whose row limit is the count RecordStatus reports for this statement.
  /// </summary>
  private EvdeFen.Sql.IResultSet UpgradeStatus(EvdeFen.Sql.SqlReplicateStatement statement)
  {
    SyncStatusManager manager = this.GetStatusManager();
    EvdeFen.Sql.IResultSet result = new ResultSetChain(this.context, null).WithLimit(manager.RecordStatus(statement, this.statusTable.GetSource(), this.statusTable.GetDestination())).GetResultSet();
    return result;
  }

  /// <summary>
  /// Used for the min-date lookups. It sets cache mode 1 on CachedQueryExecutor queries, logs the
  /// query and its elapsed ticks, and logs any failure before rethrowing it.
  /// </summary>
  private EvdeFen.Sql.IResultSet RunQuery(DataQueryBase query)
  {
    EvdeFen.Sql.IResultSet result;
    try
    {
      bool hasLogger = this.logger != null;
      if (hasLogger)
      {
        this.logger.Log(1, "[ |Q-Id]\t[META|Cache ] ", LogMessages.Format("Executing cache query: [{0}]", new object[]
        {
          query.GetParser().GetOriginal()
        }), "META", "Cache ");
      }
      long startTime = Clock.x();
      bool isCached = query is CachedQueryExecutor;
      if (isCached)
      {
        ((CachedQueryExecutor) query).SetCacheMode(1);
      }
      EvdeFen.Sql.IResultSet resultSet = query.ExecuteQuery2(new EvdeFen.Sql.QueryParameterCollection());
      hasLogger = this.logger != null;
      if (hasLogger)
      {
        this.logger.Log(1, "[ |Q-Id]\t[SQL |Transc] ", LogMessages.Format("Success: ({0} ms)", new object[]
        {
          Clock.x() - startTime
        }), "SQL ", "Transc");
      }
      result = resultSet;
    }
    catch (Exception ex)
    {
      bool hasLogger = this.logger != null;
      if (hasLogger)
      {
        this.logger.Log(1, "[ |Q-Id]\t[SQL |Transc] ", LogMessages.Format("Error: {0}", new object[]
        {
          StringUtil.qD(ex)
        }), "SQL ", "Transc");
      }
      throw;
    }
    return result;
  }

  /// <summary>
  /// Runs one request with its window parameters, copies the summary values of the first result row
  /// into the request and returns AffectedRows. Execution failures are logged and rethrown. The
  /// result set is closed in every case, and failures while closing are swallowed.
  /// </summary>
  private int ExecuteRequest(CacheStatementExecutor executor, ReplicateCommand.ReplicateRequest request)
  {
    EvdeFen.Sql.IResultSet resultSet = null;
    try
    {
      resultSet = this.RunCacheQuery(executor, request.BuildParameters());
      ReplicateCommand.ReplicateResultReader reader = new ReplicateCommand.ReplicateResultReader(resultSet);
      reader.Read();
      request.MaxRecordTime = reader.MaxRecordTime;
      request.AffectedRows = reader.AffectedRows;
      request.ErrorMessage = reader.ErrorMessage;
    }
    catch (Exception ex)
    {
      bool hasLogger = this.logger != null;
      if (hasLogger)
      {
        this.logger.Log(1, "[ |Q-Id]\t[META|Cache ] ", StringUtil.qD(ex), "META", "Cache ");
      }
      throw;
    }
    finally
    {
      if (resultSet != null)
      {
        try
        {
          resultSet.Close();
        }
        catch (Exception)
        {
        }
      }
    }
    int affectedRows = request.AffectedRows;
    return affectedRows;
  }

  /// <summary>
  /// The lock is named after the cache table's full name, so targets sharing a cache table wait for
  /// each other. The wait time comes from the ReplicateWaitTime connection property, with 1200000
  /// passed as the fallback argument.
  /// </summary>
  private MonitorLock AcquireLock(EvdeFen.Sql.SqlTable table)
  {
    string name = table.GetFullName();
    MonitorLock tableLock = MonitorLock.Create(name, 0);
    int waitTime = StringUtil.sv(this.context.GetConnectionProperty("ReplicateWaitTime"), 1200000);
    tableLock.Wait(waitTime);
    MonitorLock result = tableLock;
    return result;
  }

  /// <summary>
  /// Accepts null for a target whose lock was never obtained.
  /// </summary>
  private void ReleaseLock(MonitorLock tableLock)
  {
    bool held = tableLock != null;
    if (held)
    {
      tableLock.Pulse();
    }
  }

  /// <summary>
  /// The executor shares the command's session only when GetSqlQuery has already created one;
  /// PrepareMerge and PrepareDeleted set transaction access again before each request.
  /// </summary>
  private CacheStatementExecutor CreateExecutor()
  {
    CacheStatementExecutor executor = new CacheStatementExecutor(false);
    bool hasSession = this.session != null;
    if (hasSession)
    {
      executor.SetTransactionAccess(this.session);
    }
    CacheStatementExecutor result = executor;
    return result;
  }

  /// <summary>
  /// Reads the NAME and VALUE pairs of SYS_SQLINFO once and caches them, skipping rows whose value
  /// is null. Errors are swallowed, so a failed read leaves an empty or partial map, and the
  /// defaults are built from whatever was read.
  /// </summary>
  private TypedHashtable<string, string> LoadSqlInfo(ISqlDataSession dataSession)
  {
    bool notLoaded = this.sqlInfo == null;
    if (notLoaded)
    {
      this.sqlInfo = new TypedHashtable<string, string>();
      bool supportsSqlInfo = dataSession.GetTable3().x;
      if (supportsSqlInfo)
      {
        EvdeFen.Sql.SqlParser sqlParser = EvdeFen.Sql.SqlParser.Parse("SELECT [NAME], [VALUE] FROM [SYS_SQLINFO]");
        EvdeFen.Sql.IDataStatement dataStatement = null;
        EvdeFen.Sql.IResultSet resultSet = null;
        try
        {
          dataStatement = dataSession.CreateStatement(new EvdeFen.Sql.SQLQuery(sqlParser, 1));
          resultSet = dataSession.ExecuteQuery(dataStatement, null, 0);
          while (resultSet.Next())
          {
            string name = (string) resultSet.GetValue(0, 16);
            string value = (string) resultSet.GetValue(1, 16);
            bool hasValue = value != null;
            if (hasValue)
            {
              this.sqlInfo.Put(name, value);
            }
          }
        }
        catch (Exception)
        {
        }
        finally
        {
          if (resultSet != null)
          {
            try
            {
              resultSet.Close();
            }
            catch (Exception)
            {
            }
          }
          if (dataStatement != null)
          {
            try
            {
              dataStatement.Close();
            }
            catch (Exception)
            {
            }
          }
        }
      }
    }
    TypedHashtable<string, string> result = this.sqlInfo;
    return result;
  }

  /// <summary>
  /// Starts from PREFERRED_CACHE_OPTIONS when present, otherwise from plain defaults. When SQL_CAP
  /// is present and the lookup of DELETE among its parts returns -1, SkipDeleted and the SkipDelete
  /// behavior are set.
  /// </summary>
  private static ReplicationOptions CreateDefaultOptions(TypedHashtable<string, string> sqlInfo)
  {
    bool hasPreferred = sqlInfo.ContainsKey("PREFERRED_CACHE_OPTIONS");
    ReplicationOptions result;
    if (hasPreferred)
    {
      TypedHashtable<string, string> props = new TypedHashtable<string, string>();
      string value = sqlInfo.GetItem("PREFERRED_CACHE_OPTIONS");
      bool isEmpty = StringUtil.Xh(value);
      if (!isEmpty)
      {
        ReplicationOptions.ParseOptionList(value, props);
      }
      result = ReplicationOptions.ParseCacheOptions("", props, null);
    }
    else
    {
      result = new ReplicationOptions();
    }
    bool hasCapabilities = sqlInfo.ContainsKey("SQL_CAP");
    if (hasCapabilities)
    {
      string text = sqlInfo.GetItem("SQL_CAP");
      bool isEmpty = StringUtil.Xh(text);
      if (!isEmpty)
      {
        string[] capabilities = StringUtil.KI(text, ',');
        bool noDelete = StringUtil.sh(capabilities, "DELETE") == -1;
        if (noDelete)
        {
          result.SkipDeleted = true;
          result.DeletionBehavior = "SkipDelete";
        }
      }
    }
    return result;
  }

  /// <summary>
  /// Catalog and schema take part in the comparison only when the lookup table sets them, while the
  /// name is always compared. So a lookup for Orders is checked against a target dbo.Orders by name
  /// alone. Returns the first matching target, or null.
  /// </summary>
  private static ReplicateCommand.ReplicateTarget FindTarget(RecordList<ReplicateCommand.ReplicateTarget> targetList, EvdeFen.Sql.SqlTable table)
  {
    ItemEnumerator<ReplicateCommand.ReplicateTarget> targetEnumerator = targetList.CreateEnumerator();
    try
    {
      while (targetEnumerator.MoveNext())
      {
        ReplicateCommand.ReplicateTarget target = targetEnumerator.Current;
        EvdeFen.Sql.SqlTable targetTable = target.TargetTable;
        bool differs = (table.GetCatalog() != null && !StringUtil.sx(table.GetCatalog(), targetTable.GetCatalog())) || (table.GetSchema() != null && !StringUtil.sx(table.GetSchema(), targetTable.GetSchema())) || !StringUtil.sx(table.GetName(), targetTable.GetName());
        if (!differs)
        {
          return target;
        }
      }
    }
    finally
    {
      if (targetEnumerator != null)
      {
        ((IDisposable) targetEnumerator).Dispose();
      }
    }
    return null;
  }

  /// <summary>
  /// Lower-cases option names and evaluates each value to its string form. Returns null when the
  /// statement has no options, and ParseCacheOptions receives that null as the property map.
  /// </summary>
  private static TypedHashtable<string, string> ToOptionMap(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCacheOption> options)
  {
    bool hasOptions = options != null && options.Size() > 0;
    TypedHashtable<string, string> result;
    if (hasOptions)
    {
      TypedHashtable<string, string> optionMap = new TypedHashtable<string, string>();
      EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlCacheOption> sqlCollectionEnum = options.GetEnumerator();
      try
      {
        while (sqlCollectionEnum.MoveNext())
        {
          EvdeFen.Sql.SqlCacheOption sqlCacheOption = sqlCollectionEnum.Current;
          optionMap.Put(sqlCacheOption.GetOpName().ToLower(), sqlCacheOption.GetOpValue().Evaluate().GetValueAsString(""));
        }
      }
      finally
      {
        if (sqlCollectionEnum != null)
        {
          ((IDisposable) sqlCollectionEnum).Dispose();
        }
      }
      result = optionMap;
    }
    else
    {
      result = null;
    }
    return result;
  }
}
}
