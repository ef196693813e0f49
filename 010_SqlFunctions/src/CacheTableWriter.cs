/*
 * Writes a result set into a cache table. It first makes the table's schema fit the incoming
 * columns, then hands the rows to a bulk writer chosen by write mode. MapRow is the entry point:
 * it keeps per-table progress in State, calls SyncColumns to find, drop, back up, create or alter
 * the table, builds a column map through the provider, and calls WriteRows when the parse flags
 * ask for writing. WriteRows may truncate the table, picks a writer with CreateBulkWriter, and
 * then sends any duplicate rows that writer cached to a second writer. Schema changes are built as
 * SQL statements, parsed back into queries, run through the provider and closed in finally blocks.
 * A backup taken along the way is restored when writing fails and is discarded once the table is
 * finished.
 */
using System;
using System.Data.Common;

using EvdeFen.Sql;

namespace SqlFunctions
{
  /// <summary>
  /// Implements ISqlRowMapper. One instance can serve several tables in turn, because State holds
  /// all per-table data and MapRow clears it after each table unless the options are Compressed.
  /// </summary>
  internal class CacheTableWriter : ISqlRowMapper
  {
    /// <summary>
    /// Data access used for metadata reads, for schema statements and by every bulk writer this
    /// class creates.
    /// </summary>
    protected internal DataAccessBase2 Provider;
    /// <summary>
    /// Optional: every log call in this class checks for null first, so a null logger only silences
    /// output.
    /// </summary>
    protected internal ILogger Logger;
    /// <summary>
    /// Passed unchanged to the constructor of each bulk writer.
    /// </summary>
    protected internal int BatchSize;
    /// <summary>
    /// Per-table progress shared by MapRow, SyncColumns, TruncateTable and WriteRows. It is null
    /// between tables and is created lazily by MapRow.
    /// </summary>
    protected internal CacheTableWriter.TableState State;
    /// <summary>
    /// Mode used whenever mode is 0. The three-argument constructor sets it to 1.
    /// </summary>
    private int defaultMode;
    /// <summary>
    /// 0 means no override, so GetMode falls back to defaultMode, and SetMode(0) clears an
    /// override.
    /// </summary>
    private int mode;
    /// <summary>
    /// Passed to SetEnabled on every writer that WriteRows creates. It is true by default.
    /// </summary>
    private bool verbose;
    /// <summary>
    /// Filled lazily by CheckTypeCompatibility. The position of each type in the list is the rank
    /// that IsRankedHigher compares.
    /// </summary>
    private RecordList<int> integerTypeOrder;
    private RecordList<int> floatTypeOrder;

    /// <summary>
    /// Uses default mode 1, which CreateBulkWriter turns into a TemporaryTableBulkWriter when parse
    /// flag 2 is set.
    /// </summary>
    public CacheTableWriter(DataAccessBase2 provider, ILogger logger, int batchSize) 
    : this(provider, logger, batchSize, 1) 
    {}

    public CacheTableWriter(DataAccessBase2 provider, ILogger logger, int batchSize, int defaultMode) 
    {
      this.Provider = provider;
      this.Logger = logger;
      this.BatchSize = batchSize;
      this.defaultMode = defaultMode;
      // Starts with no override and no table state. State is created on the first MapRow call.
      this.mode = 0;
      this.State = null;
      this.verbose = true;
    }

    public void SetVerbose(bool value)
    {
      this.verbose = value;
    }

    /// <summary>
    /// Returns the mode that WriteRows and SyncColumns act on. Example: with defaultMode 1 and mode
    /// 0 it returns 1; after SetMode(4) it returns 4 until SetMode(0) is called.
    /// </summary>
    public int GetMode() 
    {
      int result;
      var useDefault = this.mode == 0;
      if (useDefault)
      {
        result = this.defaultMode;
      }
      else
      {
        result = this.mode;
      }
      return result;
    }

    public void SetMode(int value) 
    {
      this.mode = value;
    }

    /// <summary>
    /// Empty hook for subclasses. Nothing in this class calls it.
    /// </summary>
    public virtual void OnTableOpening(SqlTable table) 
    {
    }

    /// <summary>
    /// Empty hook for subclasses. Nothing in this class calls it.
    /// </summary>
    public virtual void OnTableClosed(SqlTable table) 
    {
    }

    /// <summary>
    /// Handles one result set. It makes sure State exists, syncs the columns unless they are
    /// already known, rebuilds the column map, writes rows when the parse flags ask for it, and
    /// finishes the table unless Compressed is set. When no rows are written it returns a fresh,
    /// empty accumulator.
    /// </summary>
    public virtual AggregateAccumulator MapRow(IResultSet results, SqlTable table, ImportOptions options) 
    {
      AggregateAccumulator accumulator;
      if (this.State == null)
      {
        this.State = new CacheTableWriter.TableState();
      }
      accumulator = new AggregateAccumulator();
      // Columns from an earlier call are reused only while State survives (Compressed) and parse
      // flag 1 is not set. Parse flag 1 forces a fresh schema check on every call.
      var reuseColumns = this.State.Columns != null && !options.HasParseFlag(1);
      if (!reuseColumns)
      {
        this.State.Columns = this.SyncColumns(this.State, table, results.GetMetadata(), options);
      }
      // Rebuilt on every call from this result set's metadata, even when Columns were reused.
      // WriteRows reads its entries as indexes into State.Columns, with -1 for a result position
      // that has no target column.
      this.State.ColumnMap = this.Provider.CreateColumnMapping(results.GetMetadata(), this.State.Columns, options);
      // This is a numeric comparison, not a bit test. ParseFlags 1 syncs the schema without
      // writing rows, while 2, 3, 4 or any larger value writes.
      if (options.ParseFlags > 1)
      {
        accumulator = this.WriteRows(results, table, options);
      }
      // Without Compressed the table is finished: a backup that survived writing is discarded and
      // State is cleared, so the next table starts fresh. With Compressed, State, its columns and
      // any backup carry over to the next call.
      if (!options.Compressed)
      {
        if (this.State.Backup != null)
        {
          this.State.Backup.DropBackup(table);
          this.State.Backup = null;
        }
        this.State = null;
      }
      return accumulator;
    }

    /// <summary>
    /// Writes all rows with the current mode, then resends any duplicate rows the writer kept
    /// aside. On any exception it restores the backup, if one was made, before rethrowing.
    /// </summary>
    protected internal virtual AggregateAccumulator WriteRows(IResultSet results, SqlTable table, ImportOptions options) 
    {
      int writeMode = this.GetMode();
      if (4 != writeMode)
      {
        // Truncation needs scan flag 1 and a table that already existed. A table that SyncColumns
        // has just created is skipped, and mode 4 never truncates.
        var truncate = options.HasScanFlag(1) && 
                       this.State.TableExists && 
                       !this.State.TableCreated;
        if (truncate)
        {
          this.TruncateTable(this.State, table, options);
        }
      }
      try
      {
        // Only rank 0 with parse flag 2 may downgrade modes 1 and 2 to plain insert (mode 3); see
        // ResolveWriteMode.
        if (options.HasParseFlag(2) && options.Rank == 0)
        {
          writeMode = ResolveWriteMode(this.Logger, table, this.State, writeMode, options);
        }
        // This instance is registered as the writer's observer, and the verbose field decides
        // SetEnabled.
        BulkWriter writer = this.CreateBulkWriter(options, writeMode);
        writer.SetObserver(this);
        writer.SetEnabled(this.verbose);
        AggregateAccumulator accumulator = writer.Execute(results, table, this.State.Columns, this.State.ColumnMap, options);
        // Rows the writer set aside in its row cache are handled in a second pass below. A null or
        // empty cache skips that pass.
        TypedHashtable<string, object> duplicates = writer.GetRowCache();
        if (duplicates != null && duplicates.GetCount() > 0)
        {
          // start and end bracket only the duplicate pass. Their difference is logged even when no
          // row was resent.
          long start = Clock.x();
          bool hasRows = false;
          RecordList<ColumnInfo> mappedColumns = new RecordList<ColumnInfo>();
          // Collects the cache columns that the result set actually feeds, in ColumnMap order,
          // skipping -1 entries. Example: ColumnMap {2, -1, 0} yields Columns[2] followed by
          // Columns[0].
          for (int index = 0; index < this.State.ColumnMap.Length; index++)
          {
            if (this.State.ColumnMap[index] != -1)
            {
              mappedColumns.Add(this.State.Columns[this.State.ColumnMap[index]]);
            }
          }
          // Copied into a plain array because InMemoryResultSet takes a ColumnInfo[].
          ColumnInfo[] columns = new ColumnInfo[mappedColumns.CountItems()];
          for (int index = 0; index < mappedColumns.CountItems(); index++)
          {
            columns[index] = mappedColumns.GetAt(index);
          }
          InMemoryResultSet duplicateRows = new InMemoryResultSet(columns);
          // Only array values are treated as rows; other cache values are ignored. If none are
          // arrays, no update runs.
          foreach (object row in duplicates.Values)
          {
            if (row is object[])
            {
              duplicateRows.AddRow((object[])row);
              hasRows = true;
            }
          }
          if (hasRows)
          {
            if (this.Logger != null)
            {
              this.Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] ", "Starting update the duplicated rows.", "SQL ", "Bulk  ");
            }
            ResultOptions resultOptions = this.Provider.GetTable3();
            BulkWriter updater;
            // Mode 5 creates a DuplicateRowUpdater. Rank 3, or result options whose filters fail
            // the StringUtil.sb check against "UPDATE", fall back to mode 3, which sends the rows
            // through InsertBulkWriter. Without parse flag 2, CreateBulkWriter returns a
            // SoftDeleteWriter for either mode when parse flag 4 is set.
            if (options.Rank != 3 && StringUtil.sb(resultOptions.filters, "UPDATE"))
            {
              updater = this.CreateBulkWriter(options, 5);
            }
            else
            {
              updater = this.CreateBulkWriter(options, 3);
            }
            updater.SetObserver(this);
            updater.SetEnabled(this.verbose);
            updater.Execute(duplicateRows, table, this.State.Columns, this.State.ColumnMap, options);
          }
          long end = Clock.x();
          if (this.Logger != null)
          {
            this.Logger.Log(1, "[ |Q-Id]\t[SQL |Bulk  ] ", "Update duplidated rows is finished. Elapsed time: " + (end - start) + "ms", "SQL ", "Bulk  ");
          }
        }
        return accumulator;
      }
      catch (Exception)
      {
        // Restores the backup taken by SyncColumns or TruncateTable, if any, and rethrows. The
        // backup stays in State, and MapRow's cleanup does not run because the exception passes
        // straight through it.
        if (this.State.Backup != null)
        {
          this.State.Backup.RestoreBackup(table);
        }
        throw;
      }
    }

    /// <summary>
    /// Makes the cache table fit the source columns and returns the columns to write into. The
    /// order matters: an optional drop or backup comes first, then alter or create, then a fresh
    /// read of the table's columns so the result reflects the real schema.
    /// </summary>
    protected internal virtual ColumnInfo[] SyncColumns(CacheTableWriter.TableState state, SqlTable table, ColumnInfo[] sourceColumns, ImportOptions options)
    {
      ColumnInfo[] cachedColumns;
      try
      {
        // Any failure reading the cache columns is treated as a missing table, which leads to
        // creation below.
        cachedColumns = this.Provider.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
      }
      catch (Exception)
      {
        cachedColumns = null;
      }
      bool exists = (cachedColumns != null && 
                     cachedColumns.Length > 0);
      // Mode 4 makes no schema change at all. It only records whether the table exists and merges
      // the two column lists in memory.
      if (4 == this.GetMode())
      {
        state.TableExists = exists;
        return this.MergeColumns(sourceColumns, cachedColumns, options);
      }
      // Match flag 1 asks for an existing table to be rebuilt. At level 0 the table is dropped
      // outright if the provider supports change 4; other levels keep a renamed backup instead.
      // Either way exists becomes false, so the table is created anew. A skipped drop leaves
      // exists true, and the table is altered instead.
      if (exists && options.HasMatchFlag(1))
      {
        if (options.Level == 0)
        {
          if (this.Provider.SupportsSchemaChanges(4))
          {
            this.DropTable(table);
            exists = false;
          }
          else
          {
            this.LogMessage(DataAccessBase2.warningLogLevel, "", "Skipped table dropping operation.", null);
          }
        }
        else
        {
          // A backup already held in State from an earlier call is reused rather than replaced.
          if (this.State.Backup == null)
          {
            state.Backup = new RenameBackupStrategy(this.Provider, this.Logger);
          }
          this.LogMessage(4, "", "Backup the table '{0}'", new string[]{table.GetFullName()});
          state.Backup.CreateBackup(table);
          exists = false;
        }
      }
      bool changed = false;
      // An existing table is altered only if the provider supports change 2, and a missing one is
      // created only if it supports change 1. Either refusal is logged as a warning, and the code
      // goes on with whatever columns it has.
      if (exists)
      {
        if (this.Provider.SupportsSchemaChanges(2))
        {
          if (this.AlterColumns(table, sourceColumns, cachedColumns, options))
          {
            changed = true;
          }
        }
        else
        {
          this.LogMessage(DataAccessBase2.warningLogLevel, "", "Skipped table schema alteration operation.", null);
        }
      }
      else
      {
        if (this.Provider.SupportsSchemaChanges(1))
        {
          // Sizes of data type 16 are scaled by options.Version when the table is created.
          // TableCreated later stops WriteRows from truncating and lets ResolveWriteMode switch to
          // insert.
          table = this.CreateTable(table, sourceColumns, options.Version);
          changed = true;
          exists = true;
          state.TableCreated = true;
        }
        else
        {
          this.LogMessage(DataAccessBase2.warningLogLevel, "", "Skipped table creation operation.", null);
        }
      }
      state.TableExists = exists;
      // After any change the columns are read again, so names and types come from the table itself
      // rather than from the source.
      if (changed)
      {
        cachedColumns = this.Provider.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
      }
      if (cachedColumns != null && cachedColumns.Length != 0)
      {
        return cachedColumns;
      }
      // Falls back to the source columns only when the provider cannot create tables. Otherwise an
      // empty column list ends in an exception naming the table and the provider.
      if (!this.Provider.SupportsSchemaChanges(1) && 
          sourceColumns != null && 
          sourceColumns.Length > 0)
      {
        return sourceColumns;
      }
      throw new Exception(StringUtil.KM("Unable to retrieve the column information of '{0}' table from '{1}' cache provider.", new string[]{table.GetName(), this.Provider.GetProviderName()}));
    }

    /// <summary>
    /// Clears the table before writing. At any level other than 0, a MergeBackupStrategy backup is
    /// taken first (or an existing one is reused) so that WriteRows can restore it on failure. At
    /// level 0 the rows are cleared with no backup.
    /// </summary>
    protected internal void TruncateTable(CacheTableWriter.TableState state, SqlTable table, ImportOptions options)
    {
      if (options.Level != 0)
      {
        if (state.Backup == null)
        {
          state.Backup = new MergeBackupStrategy(this.Provider, this.Logger);
        }
        this.LogMessage(4, "", "Backup the table '{0}'", new string[]{table.GetFullName()});
        state.Backup.CreateBackup(table);
        this.LogMessage(4, "", "Truncate the table '{0}'.", new string[]{table.GetFullName()});
      }
      try
      {
        // TableTruncated is set only after ClearTable returns. It is what lets ResolveWriteMode
        // choose plain insert.
        TableSql.ClearTable(this.Provider, table);
        state.TableTruncated = true;
      }
      catch (Exception)
      {
        // A failed clear is logged and rethrown, and TableTruncated stays false.
        this.LogMessage(4, "", "Unable to truncate the table '{0}'.", new string[]{table.GetFullName()});
        throw;
      }
    }

    /// <summary>
    /// Builds a CREATE TABLE statement in which every column is nullable, renders it with the
    /// "Sqlite" builder, parses it back into a query and runs it. Throws when the table is null or
    /// the column list is null or empty. Returns the same table object it was given.
    /// </summary>
    protected internal virtual SqlTable CreateTable(SqlTable table, ColumnInfo[] columns, int sizeFactor)
    {
      if (table == null || 
          columns == null || 
          columns.Length < 1)
      {
        throw new Exception("Lack of table name or the column information for creating table.");
      }
      SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
      for (int index = 0; index < columns.Length; index++)
      {
        SqlColumnDefinition definition = TableHelper.BuildColumnDefinition(columns[index]);
        definition.IsNullable = true;
        if (columns[index].GetDataType() == 16)
        {
          // Sizes of data type 16 are multiplied by sizeFactor; for example, size 50 with factor 3
          // gives "150". Other types keep the size from BuildColumnDefinition.
          definition.ColumnSize = (columns[index].GetColumnSize() * sizeFactor).ToString();
        }
        definitions.Add(definition);
      }
      SqlCreateTableStatement statement = new SqlCreateTableStatement();
      statement.SetTable(table);
      statement.SetColumnDefinition(definitions);
      SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
      SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build(statement)));
      CacheTableWriter.LogQuery(this.Logger, 4, query.GetQuery(), null);
      IDataStatement command = null;
      IResultSet results = null;
      try
      {
        command = this.Provider.CreateStatement(query);
        results = this.Provider.ExecuteQuery(command, new QueryParameterCollection(), 0);
      }
      finally
      {
        // The result and the command are both closed even if execution throws. Each Close has its
        // own try, so a failing Close neither hides the original exception nor skips the other
        // Close.
        if (results != null)
        {
          try
          {
            results.Close();
          }
          catch (Exception)
          {
          }
        }
        if (command != null)
        {
          try
          {
            command.Close();
          }
          catch (Exception)
          {
          }
        }
      }
      return table;
    }

    /// <summary>
    /// Drops the whole table. Within this class it is called only from SyncColumns, for match flag
    /// 1 at level 0. Unlike CreateTable, it uses the builder from CreateBuilder() with
    /// SetStatement.
    /// </summary>
    protected internal virtual void DropTable(SqlTable table)
    {
      SqlDropStatement statement = new SqlDropStatement();
      statement.SetTable(table);
      SqlBuilder builder = SqlBuilder.CreateBuilder();
      builder.SetStatement(statement);
      SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()));
      CacheTableWriter.LogQuery(this.Logger, 4, query.GetQuery(), null);
      IDataStatement command = null;
      IResultSet results = null;
      try
      {
        command = this.Provider.CreateStatement(query);
        results = this.Provider.ExecuteQuery(command, new QueryParameterCollection(), 0);
      }
      finally
      {
        if (results != null)
        {
          try
          {
            results.Close();
          }
          catch (Exception)
          {
          }
        }
        if (command != null)
        {
          try
          {
            command.Close();
          }
          catch (Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// Applies the differences between the cache and the source to the table: add missing columns,
    /// then rename, retype or resize changed ones, then drop cache-only columns. Each step runs
    /// only if its match flag is set. A failed step is logged and rethrown. Returns true if
    /// anything changed, column drops included.
    /// </summary>
    protected internal virtual bool AlterColumns(SqlTable table, ColumnInfo[] sourceColumns, ColumnInfo[] cachedColumns, ImportOptions options)
    {
      // Without both column lists there is nothing to compare, so no change is reported.
      if (sourceColumns == null || 
          cachedColumns == null)
      {
        return false;
      }
      CacheTableWriter.ColumnMatch match = this.CompareColumns(sourceColumns, cachedColumns, options);
      bool altered = false;
      foreach (ColumnInfo column in match.MissingColumns)
      {
        if (this.Logger != null)
        {
          this.Logger.Log(DataAccessBase2.debugLogLevel, "", "[ |Q-Id]\t[{1}|{2}] Column [{0}] can't be found in the cache.", new string[]{column.GetColumnAlias(), "META", "Cache "}, "META", "Cache ");
        }
        // A source column missing from the cache is fatal unless match flag 2 allows adding it.
        // Columns added earlier in the loop stay added.
        if (!options.HasMatchFlag(2))
        {
          throw ErrorFactory.o("", "Unable to cache data. The table schema has been modified.", new object[0]);
        }
        try
        {
          this.AddColumn(table, column, options.Version);
          if (this.Logger != null)
          {
            this.Logger.Log(DataAccessBase2.debugLogLevel, "", "[ |Q-Id]\t[{1}|{2}] The column [{0}] has been added to the schema.", new string[]{column.GetColumnAlias(), "META", "Schema"}, "META", "Schema");
          }
          altered = true;
        }
        catch (Exception ex)
        {
          if (this.Logger != null)
          {
            this.Logger.Log(DataAccessBase2.infoLogLevel, "", "[ |Q-Id]\t[{2}|{3}] Unable to add the column [{0}] to the schema. {1}", new string[]{column.GetColumnAlias(), StringUtil.qD(ex), "META", "Schema"}, "META", "Schema");
          }
          throw;
        }
      }
      foreach (ColumnMapping2 mapping in match.ChangedColumns)
      {
        // Flag 4 marks a rename. Skipping it with continue also skips the type and size checks
        // below for the same column.
        if (mapping.HasFlag(4))
        {
          if (this.Logger != null)
          {
            this.Logger.Log(DataAccessBase2.debugLogLevel, "", "[ |Q-Id]\t[{2}|{3}] Column name [{0}] does not match the name [{1}] found in the cache.", new string[]{mapping.Source.GetColumnAlias(), mapping.Target.GetColumnName(), "META", "Cache "}, "META", "Cache ");
          }
          if (!options.HasMatchFlag(8))
          {
            if (this.Logger != null)
            {
              this.Logger.Log(DataAccessBase2.warningLogLevel, "", "[ |Q-Id]\t[{1}|{2}] Skip the rename operation for column [{0}].", new string[]{mapping.Target.GetColumnName(), "META", "Schema"}, "META", "Schema");
            }
            continue;
          }
          try
          {
            this.RenameColumn(table, mapping.Target, mapping.Source);
            if (this.Logger != null)
            {
              this.Logger.Log(DataAccessBase2.debugLogLevel, "", "[ |Q-Id]\t[{1}|{2}] The column [{0}] has been modify from the schema.", new string[]{mapping.Source.GetColumnAlias(), "META", "Schema"}, "META", "Schema");
            }
            altered = true;
          }
          catch (Exception ex)
          {
            if (this.Logger != null)
            {
              this.Logger.Log(DataAccessBase2.infoLogLevel, "", "[ |Q-Id]\t[{2}|{3}] Unable to modify the column [{0}] from the schema. {1}", new string[]{mapping.Source.GetColumnAlias(), StringUtil.qD(ex), "META", "Schema"}, "META", "Schema");
            }
            throw;
          }
        }
        // Type and size are handled exclusively: a size mismatch is acted on only when there is no
        // type mismatch. Both go through AlterColumnType.
        if (mapping.HasFlag(2))
        {
          if (this.Logger != null)
          {
            this.Logger.Log(DataAccessBase2.debugLogLevel, "", "[ |Q-Id]\t[{3}|{4}] Column [{0}] data type ({1}) mismatches to the data type found in the cache ({2}).", new string[]{mapping.Source.GetColumnAlias(), mapping.Source.GetDataType().ToString(), mapping.Target.GetDataType().ToString(), "META", "Cache "}, "META", "Cache ");
          }
          if (!options.HasMatchFlag(32))
          {
            if (this.Logger != null)
            {
              this.Logger.Log(DataAccessBase2.warningLogLevel, "", "[ |Q-Id]\t[{1}|{2}] Skip the data type alteration for column [{0}].", new string[]{mapping.Target.GetColumnName(), "META", "Schema"}, "META", "Schema");
            }
          }
          else
          {
            try
            {
              this.AlterColumnType(table, mapping.Target, mapping.Source, options.Version);
              if (this.Logger != null)
              {
                this.Logger.Log(DataAccessBase2.debugLogLevel, "", "[ |Q-Id]\t[{1}|{2}] The column [{0}] data type has been modified from the schema.", new string[]{mapping.Source.GetColumnAlias(), "META", "Schema"}, "META", "Schema");
              }
              altered = true;
            }
            catch (Exception ex)
            {
              if (this.Logger != null)
              {
                this.Logger.Log(DataAccessBase2.infoLogLevel, "", "[ |Q-Id]\t[{2}|{3}] Unable to modify the column [{0}] data type from the schema. {1}", new string[]{mapping.Source.GetColumnAlias(), StringUtil.qD(ex), "META", "Schema"}, "META", "Schema");
              }
              throw;
            }
          }
        }
        else if (mapping.HasFlag(1))
        {
          if (this.Logger != null)
          {
            this.Logger.Log(DataAccessBase2.warningLogLevel, "", "[ |Q-Id]\t[{3}|{4}] Column [{0}] size ({1}) mismatches the column size found in the cache ({2}).", new string[]{mapping.Source.GetColumnAlias(), mapping.Source.GetColumnSize().ToString(), mapping.Target.GetColumnSize().ToString(), "META", "Cache "}, "META", "Cache ");
          }
          if (!options.HasMatchFlag(16))
          {
            if (this.Logger != null)
            {
              this.Logger.Log(DataAccessBase2.warningLogLevel, "", "[ |Q-Id]\t[{1}|{2}] Skip the column size alteration for column [{0}].", new string[]{mapping.Target.GetColumnName(), "META", "Schema"}, "META", "Schema");
            }
          }
          else
          {
            try
            {
              this.AlterColumnType(table, mapping.Target, mapping.Source, options.Version);
              if (this.Logger != null)
              {
                this.Logger.Log(DataAccessBase2.debugLogLevel, "", "[ |Q-Id]\t[{1}|{2}] The column [{0}] size has been modify from the schema.", new string[]{mapping.Source.GetColumnAlias(), "META", "Schema"}, "META", "Schema");
              }
              altered = true;
            }
            catch (Exception ex)
            {
              if (this.Logger != null)
              {
                this.Logger.Log(DataAccessBase2.infoLogLevel, "", "[ |Q-Id]\t[{2}|{3}] Unable to modify the column [{0}] size from the schema. {1}", new string[]{mapping.Source.GetColumnAlias(), StringUtil.qD(ex), "META", "Schema"}, "META", "Schema");
              }
              throw;
            }
          }
        }
      }
      // Cache columns that no source column matched are dropped only under match flag 4.
      foreach (ColumnInfo column in match.NewColumns)
      {
        if (this.Logger != null)
        {
          this.Logger.Log(DataAccessBase2.debugLogLevel, "", "[ |Q-Id]\t[{1}|{2}] Column [{0}] in the cache can't be found from the schema.", new string[]{column.GetColumnName(), "META", "Schema"}, "META", "Schema");
        }
        if (!options.HasMatchFlag(4))
        {
          if (this.Logger != null)
          {
            this.Logger.Log(DataAccessBase2.warningLogLevel, "", "[ |Q-Id]\t[{1}|{2}] Skip the drop column operation for column [{0}].", new string[]{column.GetColumnName(), "META", "Schema"}, "META", "Schema");
          }
        }
        else
        {
          try
          {
            this.DropColumn(table, column);
            if (this.Logger != null)
            {
              this.Logger.Log(DataAccessBase2.debugLogLevel, "", "[ |Q-Id]\t[{1}|{2}] The column [{0}] has been drop from the schema.", new string[]{column.GetColumnAlias(), "META", "Schema"}, "META", "Schema");
            }
            altered = true;
          }
          catch (Exception ex)
          {
            if (this.Logger != null)
            {
              this.Logger.Log(DataAccessBase2.infoLogLevel, "", "[ |Q-Id]\t[{2}|{3}] Unable to drop the column [{0}] from the schema. {1}", new string[]{column.GetColumnAlias(), StringUtil.qD(ex), "META", "Schema"}, "META", "Schema");
            }
            throw;
          }
        }
      }
      return altered;
    }

    /// <summary>
    /// Adds one nullable column through an ALTER TABLE rendered by the "Sqlite" builder. Sizes of
    /// data type 16 are scaled by sizeFactor, as in CreateTable.
    /// </summary>
    protected internal virtual void AddColumn(SqlTable table, ColumnInfo column, int sizeFactor)
    {
      if (table == null || 
          column == null)
      {
        throw new Exception("Lack of table name or the column information for adding column.");
      }
      SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
      SqlColumnDefinition definition = TableHelper.BuildColumnDefinition(column);
      definition.IsNullable = true;
      if (column.GetDataType() == 16)
      {
        definition.ColumnSize = (column.GetColumnSize() * sizeFactor).ToString();
      }
      definitions.Add(definition);
      AddColumnAction action = new AddColumnAction(definitions);
      SqlAlterTableStatement statement = new SqlAlterTableStatement(false, action);
      statement.SetTable(table);
      SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
      SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build(statement)));
      CacheTableWriter.LogQuery(this.Logger, 4, query.GetQuery(), null);
      IDataStatement command = null;
      IResultSet results = null;
      try
      {
        command = this.Provider.CreateStatement(query);
        results = this.Provider.ExecuteQuery(command, new QueryParameterCollection(), 0);
      }
      finally
      {
        if (results != null)
        {
          try
          {
            results.Close();
          }
          catch (Exception)
          {
          }
        }
        if (command != null)
        {
          try
          {
            command.Close();
          }
          catch (Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// Rewrites one column's definition from the source column but keeps the cached column's name,
    /// so renaming is left to RenameColumn.
    /// </summary>
    protected internal virtual void AlterColumnType(SqlTable table, ColumnInfo cachedColumn, ColumnInfo sourceColumn, int sizeFactor)
    {
      if (table == null || 
          cachedColumn == null || 
          sourceColumn == null)
      {
        throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
      }
      SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
      SqlColumnDefinition definition = TableHelper.BuildColumnDefinition(sourceColumn);
      definition.ColumnName = cachedColumn.GetColumnName();
      if (sourceColumn.GetDataType() == 16)
      {
        definition.ColumnSize = (sourceColumn.GetColumnSize() * sizeFactor).ToString();
      }
      else if (sourceColumn.GetDataType() == 7)
      {
        // For data type 7, precision and scale never shrink. Example: cached precision 18 and
        // scale 4 against source precision 10 and scale 6 give size "18" and scale "6", the larger
        // of each.
        if (cachedColumn.GetPrecision() > sourceColumn.GetPrecision())
        {
          definition.ColumnSize = cachedColumn.GetPrecision().ToString();
        }
        if (cachedColumn.GetScale() > sourceColumn.GetScale())
        {
          definition.Scale = cachedColumn.GetScale().ToString();
        }
      }
      definitions.Add(definition);
      AlterColumnAction action = new AlterColumnAction(definitions);
      SqlAlterTableStatement statement = new SqlAlterTableStatement();
      statement.SetTable(table);
      statement.SetAlterTableAction(action);
      SqlBuilder builder = SqlBuilder.CreateBuilder();
      builder.SetStatement(statement);
      SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()));
      CacheTableWriter.LogQuery(this.Logger, 4, query.GetQuery(), null);
      IDataStatement command = null;
      IResultSet results = null;
      try
      {
        command = this.Provider.CreateStatement(query);
        results = this.Provider.ExecuteQuery(command, new QueryParameterCollection(), 0);
      }
      finally
      {
        if (results != null)
        {
          try
          {
            results.Close();
          }
          catch (Exception)
          {
          }
        }
        if (command != null)
        {
          try
          {
            command.Close();
          }
          catch (Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// Renames the cached column to the source column's alias. Unlike the other schema methods, it
    /// does not log its query.
    /// </summary>
    protected internal virtual void RenameColumn(SqlTable table, ColumnInfo cachedColumn, ColumnInfo sourceColumn)
    {
      if (table == null || 
          cachedColumn == null || 
          sourceColumn == null)
      {
        throw new Exception("Lack of the table name or the column information for changing column name.");
      }
      SqlColumn oldColumn = new SqlGeneralColumn(cachedColumn.GetColumnName());
      SqlColumn newColumn = new SqlGeneralColumn(sourceColumn.GetColumnAlias());
      ReNameColumnAction action = new ReNameColumnAction(oldColumn, newColumn);
      SqlAlterTableStatement statement = new SqlAlterTableStatement();
      statement.SetTable(table);
      statement.SetAlterTableAction(action);
      SqlBuilder builder = SqlBuilder.CreateBuilder();
      builder.SetStatement(statement);
      SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()));
      IDataStatement command = null;
      IResultSet results = null;
      try
      {
        command = this.Provider.CreateStatement(query);
        results = this.Provider.ExecuteQuery(command, new QueryParameterCollection(), 0);
      }
      finally
      {
        if (results != null)
        {
          try
          {
            results.Close();
          }
          catch (Exception)
          {
          }
        }
        if (command != null)
        {
          try
          {
            command.Close();
          }
          catch (Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// Drops one column by its cached name through an ALTER TABLE rendered by the "Sqlite" builder.
    /// </summary>
    protected internal virtual void DropColumn(SqlTable table, ColumnInfo column)
    {
      string columnName = column.GetColumnName();
      if (table == null || 
          StringUtil.Xh(columnName))
      {
        throw new Exception("Lack of the table name or the column name for dropping column.");
      }
      SqlColumnDefinition definition = new SqlColumnDefinition();
      SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
      definitions.Add(definition);
      definition.ColumnName = columnName;
      DropColumnAction action = new DropColumnAction(definitions);
      SqlAlterTableStatement statement = new SqlAlterTableStatement(false, action);
      statement.SetTable(table);
      SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
      SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build(statement)));
      CacheTableWriter.LogQuery(this.Logger, 4, query.GetQuery(), null);
      IDataStatement command = null;
      IResultSet results = null;
      try
      {
        command = this.Provider.CreateStatement(query);
        results = this.Provider.ExecuteQuery(command, new QueryParameterCollection(), 0);
      }
      finally
      {
        if (results != null)
        {
          try
          {
            results.Close();
          }
          catch (Exception)
          {
          }
        }
        if (command != null)
        {
          try
          {
            command.Close();
          }
          catch (Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// Returns 2 when both types belong to the same list and the source ranks later in it,
    /// otherwise 0. Example with the integer order 2, 10, 11, 12: source 11 against cache 10 gives
    /// indexes 2 and 1, so the result is 2; source 10 against cache 12 gives 0. Types from
    /// different lists, or outside both, also give 0.
    /// </summary>
    protected internal virtual int CheckTypeCompatibility(ColumnInfo source, ColumnInfo target)
    {
      int sourceType = source.GetDataType();
      int targetType = target.GetDataType();
      if (this.integerTypeOrder == null)
      {
        this.integerTypeOrder = new RecordList<int>();
        this.integerTypeOrder.Add(2);
        this.integerTypeOrder.Add(10);
        this.integerTypeOrder.Add(11);
        this.integerTypeOrder.Add(12);
      }
      if (this.floatTypeOrder == null)
      {
        this.floatTypeOrder = new RecordList<int>();
        this.floatTypeOrder.Add(15);
        this.floatTypeOrder.Add(8);
      }
      if (sourceType != targetType)
      {
        if (this.integerTypeOrder.Contains(sourceType) && this.integerTypeOrder.Contains(targetType))
        {
          if (this.IsRankedHigher(sourceType, targetType, this.integerTypeOrder))
          {
            return 2;
          }
        }
        else if (this.floatTypeOrder.Contains(sourceType) && this.floatTypeOrder.Contains(targetType))
        {
          if (this.IsRankedHigher(sourceType, targetType, this.floatTypeOrder))
          {
            return 2;
          }
        }
      }
      return 0;
    }

    /// <summary>
    /// Returns 1 when the source needs more room than a cached column of the same type. Different
    /// types always give 0.
    /// </summary>
    protected internal virtual int CheckSizeCompatibility(ColumnInfo source, ColumnInfo target, int sizeFactor)
    {
      int sourceType = source.GetDataType();
      int targetType = target.GetDataType();
      if (sourceType == targetType)
      {
        switch (sourceType)
        {
          case 16:
            // The cached size was stored multiplied by sizeFactor, so it is divided back using
            // integer division. Example: with factor 2, a cache size of 101 gives 50; source 50
            // fits and returns 0, while source 51 returns 1.
            if (source.GetColumnSize() > target.GetColumnSize() / sizeFactor)
            {
              return 1;
            }
            break;
          case 7:
            if (source.GetPrecision() > target.GetPrecision() || source.GetScale() > target.GetScale())
            {
              return 1;
            }
            break;
          case 6:
          case 17:
            if (source.GetScale() > target.GetScale())
            {
              return 1;
            }
            break;
          case 8:
          case 15:
            if (source.GetPrecision() > target.GetPrecision())
            {
              return 1;
            }
            break;
        }
      }
      return 0;
    }

    /// <summary>
    /// Combines the three checks into one flag set: 4 when the column matches by name but not by
    /// alias, 2 for a type change, 1 for a size change. Example: a renamed column with a wider
    /// integer type gives 4 | 2 = 6. A result of 0 means the column needs nothing.
    /// </summary>
    protected internal virtual ColumnMapping2 MatchColumn(ColumnInfo source, ColumnInfo target, ImportOptions options)
    {
      int flags = 0;
      string sourceName = source.GetColumnName();
      string sourceAlias = source.GetColumnAlias();
      string targetName = target.GetColumnName();
      if (!TableSql.NamesEqual(sourceAlias, targetName, options.IgnoreCase) && 
          TableSql.NamesEqual(sourceName, targetName, options.IgnoreCase))
      {
        flags |= 4;
      }
      flags |= this.CheckTypeCompatibility(source, target);
      flags |= this.CheckSizeCompatibility(source, target, options.Version);
      return new ColumnMapping2(source, target, flags);
    }

    /// <summary>
    /// Logger.Log wrapper that does nothing when Logger is null, for the four-argument form.
    /// </summary>
    protected internal void LogMessage(int level, string prefix, string format, string[] args)
    {
      if (this.Logger != null)
      {
        this.Logger.Log(level, prefix, format, args);
      }
    }

    /// <summary>
    /// Each parameter is written as name='value'. An unnamed parameter takes the name p plus its
    /// 1-based position, counted over all parameters, and a null value is written as 'NULL' inside
    /// the quotes.
    /// </summary>
    protected internal static string BuildParameterText(QueryParameterCollection parameters)
    {
      SqlTextBuilder text = new SqlTextBuilder();
      if (parameters != null)
      {
        int position = 1;
        foreach (QueryParameter parameter in parameters)
        {
          if (text.U() > 0)
          {
            text.Ym(",");
          }
          string name = parameter.GetName() == null ? "p" + position : parameter.GetName();
          string value = parameter.GetValueAsString();
          if (value == null)
          {
            value = "NULL";
          }
          text.Ym(name).Ym("=").Ym("'").Ym(value).Ym("'");
          position++;
        }
      }
      return text.ToString();
    }

    /// <summary>
    /// Logs the query's original text under the META/Cache tag, with nothing logged when the logger
    /// or the query is null. Every call in this class passes null parameters.
    /// </summary>
    protected internal static void LogQuery(ILogger logger, int level, SqlParser query, QueryParameterCollection parameters)
    {
      if (logger == null || query == null)
      {
        return;
      }
      SqlTextBuilder message = new SqlTextBuilder();
      message.Ym(LogMessages.Format("Executing cache query: [{0}]", new object[]{query.GetOriginal()}));
      string arguments = BuildParameterText(parameters);
      if (!StringUtil.Xh(arguments))
      {
        message.Ym(" ").Ym(LogMessages.Format("Args: [{0}].", new object[]{arguments}));
      }
      logger.Log(level, "[ |Q-Id]\t[META|Cache ] ", message.ToString(), "META", "Cache ");
    }

    /// <summary>
    /// Only modes 1 and 2 can change, and only to 3. A table just created or truncated gets insert
    /// unless the options are Locked, and a table with no key column also gets insert, with a debug
    /// message. Example: mode 2 on a truncated, unlocked table returns 3, while mode 4 is returned
    /// unchanged.
    /// </summary>
    private static int ResolveWriteMode(ILogger logger, SqlTable table, CacheTableWriter.TableState state, int writeMode, ImportOptions options)
    {
      if (writeMode == 1 || writeMode == 2)
      {
        if ((state.TableCreated || state.TableTruncated) && !options.Locked)
        {
          return 3;
        }
        bool hasKey = false;
        // State.Columns is always set by MapRow before WriteRows reaches this point.
        foreach (ColumnInfo column in state.Columns)
        {
          if (column.GetIsKey())
          {
            hasKey = true;
            break;
          }
        }
        if (!hasKey)
        {
          if (logger != null)
          {
            logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[SQL |Transc] ", "Optimize the action to Insert Only since there's no primary key found in the table '" + (table.GetFullName('[', ']')) + "'", "SQL ", "Transc");
          }
          return 3;
        }
      }
      return writeMode;
    }

    /// <summary>
    /// Pairs each source column with a cache column, trying the alias first and the name second.
    /// Matched cache columns are removed from remaining, so what is left are columns found only in
    /// the cache. Unmatched source columns go to missing, and only pairs with nonzero flags are
    /// kept as changed.
    /// </summary>
    private CacheTableWriter.ColumnMatch CompareColumns(ColumnInfo[] sourceColumns, ColumnInfo[] cachedColumns, ImportOptions options)
    {
      RecordList<ColumnInfo> missing = new RecordList<ColumnInfo>();
      RecordList<ColumnMapping2> changed = new RecordList<ColumnMapping2>();
      ColumnInfoCollection remaining = new ColumnInfoCollection(cachedColumns);
      foreach (ColumnInfo source in sourceColumns)
      {
        int index = TableSql.FindColumnIndex(cachedColumns, source.GetColumnAlias(), options.IgnoreCase);
        if (index == -1)
        {
          index = TableSql.FindColumnIndex(cachedColumns, source.GetColumnName(), options.IgnoreCase);
        }
        if (index > -1)
        {
          ColumnInfo target = cachedColumns[index];
          ColumnMapping2 mapping = this.MatchColumn(source, target, options);
          remaining.RemoveItem(target);
          if (mapping.Flags > 0)
          {
            changed.Add(mapping);
          }
        }
        else
        {
          missing.Add(source);
        }
      }
      CacheTableWriter.ColumnMatch match = new CacheTableWriter.ColumnMatch();
      match.MissingColumns = missing.ToArray();
      match.ChangedColumns = changed.ToArray();
      match.NewColumns = remaining.ToArray();
      return match;
    }

    /// <summary>
    /// With parse flag 2 the writer is chosen by mode: 1 TemporaryTableBulkWriter, 2
    /// UpsertBulkWriter, 3 InsertBulkWriter, 4 InsertTemporaryTableBulkWriter, 5
    /// DuplicateRowUpdater; any other mode throws. Only when flag 2 is absent does parse flag 4
    /// give a SoftDeleteWriter, whatever the mode. With neither flag it throws.
    /// </summary>
    private BulkWriter CreateBulkWriter(ImportOptions options, int writeMode)
    {
      if (options.HasParseFlag(2))
      {
        switch (writeMode)
        {
          case 1:
            return new TemporaryTableBulkWriter(this.Provider, this.Logger, this.BatchSize);
          case 2:
            return new UpsertBulkWriter(this.Provider, this.Logger, this.BatchSize);
          case 3:
            return new InsertBulkWriter(this.Provider, this.Logger, this.BatchSize);
          case 4:
            return new InsertTemporaryTableBulkWriter(this.Provider, this.Logger, this.BatchSize);
          case 5:
            return new DuplicateRowUpdater(this.Provider, this.Logger, this.BatchSize);
          default:
            throw new Exception("Unable the transfer rows because the 'Bulk Write Mode' is not supported.");
        }
      }
      if (options.HasParseFlag(4))
      {
        return new SoftDeleteWriter(this.Provider, this.Logger, this.BatchSize);
      }
      throw new Exception("Unable the transfer rows because the 'Bulk Transfer Action' is not supported.");
    }

    /// <summary>
    /// Mode 4's in-memory counterpart of AlterColumns: it starts from the cache columns and applies
    /// the same flag rules to the list instead of the table. It returns the source columns
    /// unchanged when there is no cache, or when parse flag 1 and match flag 1 are both set.
    /// </summary>
    private ColumnInfo[] MergeColumns(ColumnInfo[] sourceColumns, ColumnInfo[] cachedColumns, ImportOptions options)
    {
      if (cachedColumns == null || 
          cachedColumns.Length == 0)
      {
        return sourceColumns;
      }
      if (options.HasParseFlag(1) && options.HasMatchFlag(1))
      {
        return sourceColumns;
      }
      CacheTableWriter.ColumnMatch match = this.CompareColumns(sourceColumns, cachedColumns, options);
      ColumnInfoCollection merged = new ColumnInfoCollection(cachedColumns);
      // Missing source columns are appended after the cache columns, or the method throws when
      // match flag 2 is not set.
      foreach (ColumnInfo column in match.MissingColumns)
      {
        if (!options.HasMatchFlag(2))
        {
          throw ErrorFactory.o("", "Unable to cache data. The table schema has been modified.", new object[0]);
        }
        merged.AddItem(column);
      }
      foreach (ColumnMapping2 mapping in match.ChangedColumns)
      {
        ColumnInfo target;
        int index;
        // An allowed rename replaces the entry with a copy built from the target's own values.
        // Without match flag 8, continue skips the type and size handling for this column as well.
        if (mapping.HasFlag(4))
        {
          if (!options.HasMatchFlag(8))
          {
            continue;
          }
          target = mapping.Target;
          index = merged.IndexOfItem(target);
          if (index > -1)
          {
            merged.SetAt(index, ColumnInfo.CreateFrom(target, target.GetOrdinal(), target.GetCatalogName(), target.GetSchemaName(), target.GetTableName(), target.GetTableAlias(), target.GetColumnName(), target.GetColumnAlias(), target.GetDataType(), target.GetBinaryDataType(), target.GetColumnSize(), target.GetPrecision(), target.GetScale(), target.GetIsDbGenerated(), target.GetIsOwnedByDB(), target.GetIsHidden(), target.GetIsNullable(), target.GetIsReadonly(), target.GetIsKey(), target.GetIsAutoIncrement(), target.GetDescription(), target.GetReference()));
          }
        }
        int size;
        // Sizes of data type 16 are scaled by options.Version, as in CreateTable and AddColumn.
        // Example: source size 40 with Version 2 gives 80.
        if (mapping.Source.GetDataType() == 16)
        {
          size = mapping.Source.GetColumnSize() * options.Version;
        }
        else
        {
          size = mapping.Source.GetColumnSize();
        }
        // A type change takes the data type, binary type, scaled size, precision and scale from
        // the source, but keeps the cached name, ordinal and other properties. A size-only change
        // takes just the scaled size.
        if (mapping.HasFlag(2))
        {
          if (!options.HasMatchFlag(32))
          {
            continue;
          }
          target = mapping.Target;
          index = merged.IndexOfItem(target);
          if (index > -1)
          {
            merged.SetAt(index, ColumnInfo.CreateFrom(target, target.GetOrdinal(), target.GetCatalogName(), target.GetSchemaName(), target.GetTableName(), target.GetTableAlias(), target.GetColumnName(), target.GetColumnAlias(), mapping.Source.GetDataType(), mapping.Source.GetBinaryDataType(), size, mapping.Source.GetPrecision(), mapping.Source.GetScale(), target.GetIsDbGenerated(), target.GetIsOwnedByDB(), target.GetIsHidden(), target.GetIsNullable(), target.GetIsReadonly(), target.GetIsKey(), target.GetIsAutoIncrement(), target.GetDescription(), target.GetReference()));
          }
        }
        else if (mapping.HasFlag(1))
        {
          if (!options.HasMatchFlag(16))
          {
            continue;
          }
          target = mapping.Target;
          index = merged.IndexOfItem(target);
          if (index > -1)
          {
            merged.SetAt(index, ColumnInfo.CreateFrom(target, target.GetOrdinal(), target.GetCatalogName(), target.GetSchemaName(), target.GetTableName(), target.GetTableAlias(), target.GetColumnName(), target.GetColumnAlias(), target.GetDataType(), target.GetBinaryDataType(), size, target.GetPrecision(), target.GetScale(), target.GetIsDbGenerated(), target.GetIsOwnedByDB(), target.GetIsHidden(), target.GetIsNullable(), target.GetIsReadonly(), target.GetIsKey(), target.GetIsAutoIncrement(), target.GetDescription(), target.GetReference()));
          }
        }
      }
      // Columns found only in the cache leave the list only under match flag 4, as DropColumn does
      // in AlterColumns.
      foreach (ColumnInfo column in match.NewColumns)
      {
        if (options.HasMatchFlag(4))
        {
          merged.RemoveItem(column);
        }
      }
      return merged.ToArray();
    }

    /// <summary>
    /// Compares positions in order. Callers first check that both values are in the list, so a
    /// higher index means a later rank.
    /// </summary>
    private bool IsRankedHigher(int first, int second, RecordList<int> order)
    {
      int firstIndex = order.IndexOf(first);
      int secondIndex = order.IndexOf(second);
      return firstIndex > secondIndex;
    }

    /// <summary>
    /// Result of CompareColumns. MissingColumns are source columns with no cache match, NewColumns
    /// are cache columns that no source column matched, and ChangedColumns are matched pairs with
    /// nonzero MatchColumn flags.
    /// </summary>
    internal sealed class ColumnMatch
    {
      public ColumnInfo[] MissingColumns;
      public ColumnInfo[] NewColumns;
      public ColumnMapping2[] ChangedColumns;
      public ColumnMatch() {
      }
    }

    /// <summary>
    /// Per-table progress. SyncColumns sets TableExists, and TableCreated and TableTruncated steer
    /// WriteRows and ResolveWriteMode. Backup is set by SyncColumns or TruncateTable, restored by
    /// WriteRows on failure and dropped by MapRow when the table is finished.
    /// </summary>
    internal sealed class TableState
    {
      public TableBackupStrategy Backup;
      public ColumnInfo[] Columns;
      /// <summary>
      /// For each result-set position, the index of its column in Columns, or -1 when it has none.
      /// </summary>
      public int[] ColumnMap;
      public bool TableExists;
      public bool TableCreated;
      public bool TableTruncated;

      public TableState() 
      {
        this.Backup = null;
        this.Columns = null;
        this.ColumnMap = null;
        this.TableExists = false;
        this.TableCreated = false;
        this.TableTruncated = false;
      }
    }
  }
}
