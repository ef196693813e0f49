/*
 * Keeps a cache table's schema in line with an incoming result set, then writes that result set's
 * rows into the table. Synchronize drives the work. ResolveColumns reads the cache table's columns
 * and drops, backs up, creates or alters the table; for action 4 it only merges the column lists
 * in memory. It stores the outcome in SyncState. TransferRows then may truncate the table, picks a
 * write strategy from the action, writes the rows, and rewrites any rows the strategy kept in its
 * row cache using action 5. SyncState is shared by these steps and across calls while
 * options.Verbose is set. Otherwise it is discarded, along with its backup, at the end of each
 * call.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;

namespace SqlFunctions {
  class TableSyncer : QueryOptions {

    /// <summary>
    /// Every column lookup and every generated DDL or delete statement runs through this provider.
    /// Its SupportsDdl answers decide which schema changes are attempted.
    /// </summary>
    protected internal DataAccessBase3 CacheProvider;

    protected internal ILogger Logger;

    /// <summary>
    /// Per-sync state shared by ResolveColumns, TruncateTable, OptimizeAction and TransferRows.
    /// Synchronize creates it lazily and nulls it after a call that runs without options.Verbose.
    /// </summary>
    protected internal TableSyncer.SyncState State;

    /// <summary>
    /// Fallback action used while no explicit action is set. The two-argument constructor sets it
    /// to 1.
    /// </summary>
    private int defaultAction;

    /// <summary>
    /// Zero means "not set", so GetAction falls back to defaultAction. SetAction(0) therefore
    /// clears an override rather than selecting an action.
    /// </summary>
    private int action;

    /// <summary>
    /// Passed unchanged to each strategy's SetBatchSizeDisabled before rows are written. It starts
    /// out true.
    /// </summary>
    private bool bulkEnabled;

    public TableSyncer(
  DataAccessBase3 cacheProvider, ILogger logger)
        : this(cacheProvider, logger, 1)
    {
    }

    public TableSyncer(
  DataAccessBase3 cacheProvider, ILogger logger, int defaultAction)
    {
      this.CacheProvider = cacheProvider;
      this.Logger = logger;
      this.defaultAction = defaultAction;
      this.action = 0;
      this.State = null;
      this.bulkEnabled = true;
    }

    public void SetBulkEnabled(bool enabled) {
      this.bulkEnabled = enabled;
    }

    /// <summary>
    /// An explicit action wins over the default. For example, with defaultAction 1: action 0
    /// returns 1, and after SetAction(3) it returns 3.
    /// </summary>
    public int GetAction() {
      int result;
      if (this.action != 0)
        result = this.action;
      else
        result = this.defaultAction;
      return result;
    }

    public void SetAction(int action) {
      this.action = action;
    }

    public virtual void OnTableStart(SqlTable table) { }

    public virtual void OnTableEnd(SqlTable table) { }

    /// <summary>
    /// Options decide which phases run. HasModeFlag(1) runs column resolution. ModeFlags is
    /// compared numerically, and any value above 1 runs the row transfer. With ModeFlags 1 only the
    /// schema is handled and an empty accumulator is returned. With ModeFlags 2 only rows are
    /// moved, using State.Columns left by an earlier Verbose call.
    /// </summary>
    public virtual ResultAccumulator Synchronize(
  IResultSet source, SqlTable table, ParseOptions options)
    {
      ResultAccumulator result;
      ResultAccumulator output;
      // Reusing an existing State lets a schema-only call and a later transfer-only call share
      // columns and backup information.
      if (this.State == null)
        this.State = new TableSyncer.SyncState();
      result = new ResultAccumulator();
      if (options.HasModeFlag(1))
        this.State.Columns = this.ResolveColumns(this.State, table, source.GetMetadata(), options);
      if (options.ModeFlags > 1)
        result = this.TransferRows(source, table, options);
      // Without Verbose the run is treated as finished. A backup taken during this run is dropped
      // and the state is cleared, so the next call starts from scratch.
      if (!options.Verbose) {
        if (this.State.Backup != null) {
          this.State.Backup.DropBackupTable(table);
          this.State.Backup = null;
        }
        this.State = null;
      }
      output = result;
      return output;
    }

    /// <summary>
    /// Rows are written by a strategy chosen from the current action. Rows the strategy hands back
    /// through GetRowCache are written again as updates.
    /// </summary>
    protected internal virtual ResultAccumulator TransferRows(
  IResultSet source, SqlTable table, ParseOptions options)
    {
      int action = this.GetAction();
      BulkWriteStrategy strategy;
      ResultAccumulator result;
      TypedHashtable<string, object> rowCache;
      bool hasRows;
      InMemoryResultSet duplicates;
      object row;
      BulkWriteStrategy updateStrategy;
      ResultAccumulator output;
      // Truncation is skipped for action 4, for tables that did not exist, and for tables created
      // in this run. It sits outside the try, so a failure while truncating is not followed by
      // RestoreTable.
      if (4 != action)
        if (options.HasStateFlag(1) && this.State.TableExists && !this.State.IsNewTable)
          this.TruncateTable(this.State, table, options);
      try {
        // Optimizing runs after truncation, so a truncated table has IsTruncated set.
        // OptimizeAction then turns action 1 or 2 into 3.
        if (options.HasModeFlag(2))
          action = TableSyncer.OptimizeAction(this.Logger, table, this.State, action);
        strategy = this.CreateStrategy(options, action);
        strategy.SetReporter(this);
        strategy.SetBatchSizeDisabled(this.bulkEnabled);
        result = strategy.WriteRows(source, table, this.State.Columns, options);
        rowCache = strategy.GetRowCache();
        // Only object[] values from the row cache become rows. Other values, or a cache holding no
        // arrays, mean no update pass runs.
        if (rowCache != null && rowCache.GetCount2() > 0) {
          hasRows = false;
          duplicates = new InMemoryResultSet(this.State.Columns);
          System.Collections.IEnumerator enumerator = rowCache.Values.GetEnumerator();
          try {
            while (enumerator.MoveNext()) {
              row = enumerator.Current;
              if (row != null && row is object[]) {
                duplicates.AddRow((object[])row);
                hasRows = true;
              }
            }
          }
          finally {
            IDisposable disposable = enumerator as IDisposable;
            if (disposable != null)
              disposable.Dispose();
          }
          if (hasRows) {
            if (this.Logger != null)
              this.Logger.Log(
                  DataAccessBase3.InfoLogLevel,
                  "", "Starting update the duplicated rows.");
            // Action 5 maps to UpdateDuplicateStrategy when mode flag 2 is set. The update pass
            // reuses the same columns and options as the first write, and its accumulator is not
            // added to the returned result.
            updateStrategy = this.CreateStrategy(options, 5);
            updateStrategy.SetReporter(this);
            updateStrategy.SetBatchSizeDisabled(this.bulkEnabled);
            updateStrategy.WriteRows(duplicates, table, this.State.Columns, options);
          }
        }
        output = result;
      }
      catch (Exception) {
        // On any failure during writing, a backup taken earlier in this sync is restored before
        // the exception is rethrown unchanged.
        if (this.State.Backup != null)
          this.State.Backup.RestoreTable(table);
        throw;
      }
      return output;
    }

    /// <summary>
    /// Returns the columns rows will be written against. Normally these are the cache table's
    /// columns as read after any DDL. It sets state.TableExists, and may set state.IsNewTable and
    /// state.Backup.
    /// </summary>
    protected internal virtual ColumnInfo[] ResolveColumns(TableSyncer.SyncState state, SqlTable table, ColumnInfo[] sourceColumns, ParseOptions options)
    {
      ColumnInfo[] cacheColumns;
      // Any error while reading the cache columns is treated the same as the table not existing.
      try {
        cacheColumns = this.CacheProvider.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
      } catch (Exception) {
        cacheColumns = null;
      }
      bool exists = cacheColumns != null && cacheColumns.Length != 0;
      bool altered;
      ColumnInfo[] result;
      // Action 4 makes no schema changes. It only records whether the table exists and merges the
      // column lists in memory.
      if (4 == this.GetAction()) {
        state.TableExists = exists;
        result = this.MergeColumns(sourceColumns, cacheColumns, options);
      } else {
        // Option flag 1 on an existing table replaces it. On Step 0 the table is dropped if the
        // provider supports DDL 4. On other steps it is backed up with a rename strategy instead.
        // Either way exists becomes false, so the creation branch below runs.
        if (exists && options.HasOptionFlag(1)) {
          if (options.Step == 0) {
            if (this.CacheProvider.SupportsDdl(4)) {
              this.DropTable(table);
              exists = false;
            } else {
              this.LogMessage(
                  DataAccessBase3.WarningLogLevel,
                  "", "Skipped table dropping operation.",
                  (string[])null);
            }
          } else {
            // The null check reads this.State while the assignment goes to the state parameter.
            // When called from Synchronize these are the same object.
            if (this.State.Backup == null)
              state.Backup = new RenameBackupStrategy(this.CacheProvider, this.Logger);
            this.LogMessage(
                4,
                "", "Backup the table '{0}'",
                new string[1]{
                  table.GetFullName()
                });
            state.Backup.BackupTable(table);
            exists = false;
          }
        }
        altered = false;
        // An existing table is only altered when DDL 2 is supported. A missing table is only
        // created when DDL 1 is supported. Otherwise a warning is logged and the table is left as
        // it is.
        if (exists) {
          if (this.CacheProvider.SupportsDdl(2)) {
            if (this.AlterTableSchema(table, sourceColumns, cacheColumns, options))
              altered = true;
          } else {
            this.LogMessage(
                DataAccessBase3.WarningLogLevel,
                "", "Skipped table schema alteration operation.",
                (string[])null);
          }
        } else if (this.CacheProvider.SupportsDdl(1)) {
          table = this.CreateTable(table, sourceColumns);
          altered = true;
          exists = true;
          // IsNewTable later stops TransferRows from truncating the table and makes OptimizeAction
          // use action 3.
          state.IsNewTable = true;
        } else {
          this.LogMessage(
            DataAccessBase3.WarningLogLevel,
            "", "Skipped table creation operation.",
            (string[])null);
        }
        state.TableExists = exists;
        // Columns are read again after DDL, because the cache list read earlier no longer matches
        // the table.
        if (altered)
          cacheColumns = this.CacheProvider.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
        // With no cache columns, the source columns are used only when the provider cannot create
        // tables. If the provider could create the table and still reports no columns, the lookup
        // is treated as a failure and an exception is thrown.
        if (cacheColumns == null || cacheColumns.Length == 0)
          if (!this.CacheProvider.SupportsDdl(1) && sourceColumns != null && sourceColumns.Length > 0)
            result = sourceColumns;
          else
            throw new System.Exception(
                Utilities.FormatWithArgs(
                    "Unable to retrieve the column information of '{0}' table from '{1}' cache provider.",
                    new string[2]{
                      table.GetName(), this.CacheProvider.ProviderName()
                    }));
        else
          result = cacheColumns;
      }
      return result;
    }

    /// <summary>
    /// Deletes every row of the cache table. On a non-zero Step it first copies the table through a
    /// copy backup strategy, so that TransferRows can restore it if writing fails. An existing
    /// backup object is reused.
    /// </summary>
    protected internal void TruncateTable(
  TableSyncer.SyncState state, SqlTable table, ParseOptions options)
    {
      if (options.Step != 0) {
        if (state.Backup == null)
          state.Backup = new CopyBackupStrategy(this.CacheProvider, this.Logger);
        this.LogMessage(
            4,
            "", "Backup the table '{0}'",
            new string[1]{
              table.GetFullName()
            });
        state.Backup.BackupTable(table);
        this.LogMessage(
            4,
            "", "Truncate the table '{0}'.",
            new string[1]{
              table.GetFullName()
            });
      }
      try {
        // IsTruncated is set only after the delete succeeds. A failed delete is logged and
        // rethrown with the flag left unchanged.
        SqlTableOps.DeleteAllRows(this.CacheProvider, table);
        state.IsTruncated = true;
      }
      catch (Exception) {
        this.LogMessage(
          4,
          "", "Unable to truncate the table '{0}'.",
          new string[1]{
            table.GetFullName()
          });
        throw;
      }
    }

    /// <summary>
    /// Every column is declared nullable whatever the source says. The statement is built with the
    /// "Sqlite" builder from a null dialect. The same table object is returned.
    /// </summary>
    protected internal virtual SqlTable CreateTable(SqlTable table, ColumnInfo[] columns)
    {
      SqlCollection<SqlColumnDefinition> definitions;
      // A null table, a null column array or an empty column array is rejected before any SQL is
      // built.
      if (table == null || columns == null || columns.Length < 1)
        throw new System.Exception(
            "Lack of table name or the column information for creating table.");
      definitions = new SqlCollection<SqlColumnDefinition>();
      for (int i = 0; i < columns.Length; i++) {
        ColumnInfo column = columns[i];
        SqlColumnDefinition columnDef
            = TableHelper.ToColumnDefinition(column);
        columnDef.IsNullable = true;
        definitions.Add(columnDef);
      }
      SqlCreateTableStatement createTable
          = new SqlCreateTableStatement((Dialect)null);
      createTable.SetTable(table);
      createTable.SetColumnDefinition(definitions);
      SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
      SQLQuery query = new SQLQuery(
          SqlParser.Parse(builder.Build((SqlStatement)createTable)),
          1);
      TableSyncer.LogQuery(this.Logger, 4, query.GetQuery(), null);
      IResultSet resultSet = null;
      try {
        resultSet
            = this.CacheProvider.ExecuteQuery(
                query,
                new QueryParameterCollection(), 0);
      }
      finally {
        // Errors from closing the result set are swallowed, so they cannot hide an exception from
        // ExecuteQuery or fail a statement that already succeeded.
        if (resultSet != null)
          try {
            resultSet.Close();
          }
          catch (Exception) {
          }
      }
      return table;
    }

    /// <summary>
    /// Builds the DROP with the default builder through SetStatement and Build(), unlike
    /// CreateTable, which passes the statement to a "Sqlite" builder.
    /// </summary>
    protected internal virtual void DropTable(SqlTable table)
    {
      SqlDropStatement drop = new SqlDropStatement((Dialect)null);
      drop.SetTable(table);
      SqlBuilder builder = SqlBuilder.CreateBuilder();
      builder.SetStatement(drop);
      SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
      TableSyncer.LogQuery(this.Logger, 4, query.GetQuery(), null);
      IResultSet resultSet = null;
      try {
        resultSet
            = this.CacheProvider.ExecuteQuery(
                query,
                new QueryParameterCollection(), 0);
      }
      finally {
        if (resultSet != null)
          try {
            resultSet.Close();
          }
          catch (Exception) {
          }
      }
    }

    /// <summary>
    /// Applies the column diff in order: add new columns, then rename, then change types or sizes,
    /// then drop obsolete columns. Each step is gated by its option flag: 2 adds, 8 renames, 32
    /// changes types, 16 changes sizes, 4 drops. A new column with flag 2 unset aborts the whole
    /// sync. Returns true when a column was added, renamed, altered or dropped.
    /// </summary>
    protected internal virtual bool AlterTableSchema(
  SqlTable table, ColumnInfo[] sourceColumns, ColumnInfo[] cacheColumns, ParseOptions options)
    {
      TableSyncer.ColumnDiffResult diff;
      bool changed;
      ColumnInfo[] columns;
      int index;
      ColumnInfo column;
      Exception error;
      ColumnMapping[] mappings;
      int mappingIndex;
      ColumnMapping mapping;
      bool result;
      if (sourceColumns == null || cacheColumns == null)
        result = false;
      else {
        diff = this.DiffColumns(sourceColumns, cacheColumns, options.Strict);
        changed = false;
        columns = diff.UnmatchedColumns;
        index = 0;
        while (index < columns.Length) {
          column = columns[index];
          if (this.Logger != null)
            this.Logger.Log(
                DataAccessBase3.InfoLogLevel, "",
                "Column [{0}] can't be found in the cache.",
                new string[1]{
                  column.GetColumnAlias()
                });
          if (!options.HasOptionFlag(2))
            throw ErrorFactory.O("", "Unable to cache data. The table schema has been modified.");
          try {
            this.AddColumn(table, column);
            if (this.Logger != null)
              this.Logger.Log(
                  DataAccessBase3.InfoLogLevel,
                  "", "The column [{0}] has been added to the schema.",
                  new string[1]{
                    column.GetColumnAlias()
                  });
            changed = true;
          } catch (Exception ex) {
            error = ex;
            if (this.Logger != null)
              this.Logger.Log(
                  DataAccessBase3.ErrorLogLevel,
                  "", "Unable to add the column [{0}] to the schema. {1}",
                  new string[2]{
                    column.GetColumnAlias(), Utilities.GetExceptionMessage(error)
                  });
            throw;
          }
          index++;
        }
        mappings = diff.ChangedColumns;
        for (mappingIndex = 0; mappingIndex < mappings.Length; mappingIndex++) {
          mapping = mappings[mappingIndex];
          if (mapping.HasOption(4)) {
            if (this.Logger != null)
              this.Logger.Log(
                  DataAccessBase3.InfoLogLevel,
                  "",
                  "Column name [{0}] does not match the name [{1}] found in the cache.",
                  new string[2]{
                    mapping.SourceColumn.GetColumnAlias(), mapping.TargetColumn.GetColumnName()
                  });
            if (!options.HasOptionFlag(8)) {
              if (this.Logger != null)
                this.Logger.Log(
                    DataAccessBase3.WarningLogLevel,
                    "",
                    "Skip the rename operation for column [{0}].",
                    new string[1]{
                      mapping.TargetColumn.GetColumnName()
                    });
              continue;
            }
            try {
              this.RenameColumn(table, mapping.TargetColumn, mapping.SourceColumn);
              if (this.Logger != null)
                this.Logger.Log(
                    DataAccessBase3.InfoLogLevel,
                    "", "The column [{0}] has been modify from the schema.",
                    new string[1]{
                      mapping.SourceColumn.GetColumnAlias()
                    });
              changed = true;
            } catch (Exception ex) {
              error = ex;
              if (this.Logger != null)
                this.Logger.Log(
                    DataAccessBase3.ErrorLogLevel,
                    "",
                    "Unable to modify the column [{0}] from the schema. {1}",
                    new string[2]{
                      mapping.SourceColumn.GetColumnAlias(), Utilities.GetExceptionMessage(error)
                    });
              throw;
            }
          }
          if (mapping.HasOption(2)) {
            if (this.Logger != null)
              this.Logger.Log(
                  DataAccessBase3.InfoLogLevel, "",
                  "Column [{0}] data type ({1}) mismatches to the data type found in the cache ({2}).",
                  new string[3]{
                    mapping.SourceColumn.GetColumnAlias(),
                    string.Concat(mapping.SourceColumn.GetDataType()),
                    string.Concat(mapping.TargetColumn.GetDataType())
                  });
            if (!options.HasOptionFlag(32)) {
              if (this.Logger != null)
                this.Logger.Log(
                    DataAccessBase3.WarningLogLevel,
                    "",
                    "Skip the data type alteration for column [{0}].",
                    new string[1]{
                      mapping.TargetColumn.GetColumnName()
                    });
            } else {
              try {
                this.AlterColumnType(table, mapping.TargetColumn, mapping.SourceColumn);
                if (this.Logger != null)
                  this.Logger.Log(
                      DataAccessBase3.InfoLogLevel,
                      "",
                      "The column [{0}] data type has been modified from the schema.",
                      new string[1]{
                        mapping.SourceColumn.GetColumnAlias()
                      });
                changed = true;
              } catch (Exception ex) {
                error = ex;
                if (this.Logger != null)
                  this.Logger.Log(
                      DataAccessBase3.ErrorLogLevel,
                      "",
                      "Unable to modify the column [{0}] data type from the schema. {1}",
                      new string[2]{
                        mapping.SourceColumn.GetColumnAlias(), Utilities.GetExceptionMessage(error)
                      });
                throw;
              }
            }
          } else if (mapping.HasOption(1)) {
            if (this.Logger != null)
              this.Logger.Log(
                  DataAccessBase3.WarningLogLevel,
                  "", "Column [{0}] size ({1}) mismatches the column size found in the cache ({2}).",
                  new string[3]{
                    mapping.SourceColumn.GetColumnAlias(),
                    string.Concat(mapping.SourceColumn.GetColumnSize()),
                    string.Concat(mapping.TargetColumn.GetColumnSize())
                  });
            if (!options.HasOptionFlag(16)) {
              if (this.Logger != null)
                this.Logger.Log(
                    DataAccessBase3.WarningLogLevel,
                    "",
                    "Skip the column size alteration for column [{0}].",
                    new string[1]{
                      mapping.TargetColumn.GetColumnName()
                    });
            } else {
              try {
                this.AlterColumnType(table, mapping.TargetColumn, mapping.SourceColumn);
                if (this.Logger != null)
                  this.Logger.Log(
                      DataAccessBase3.InfoLogLevel,
                      "",
                      "The column [{0}] size has been modify from the schema.",
                      new string[1]{
                        mapping.SourceColumn.GetColumnAlias()
                      });
                changed = true;
              } catch (Exception ex) {
                error = ex;
                if (this.Logger != null)
                  this.Logger.Log(
                      DataAccessBase3.ErrorLogLevel,
                      "",
                      "Unable to modify the column [{0}] size from the schema. {1}",
                      new string[2]{
                        mapping.SourceColumn.GetColumnAlias(), Utilities.GetExceptionMessage(error)
                      });
                throw;
              }
            }
          }
        }
        columns = diff.ObsoleteColumns;
        index = 0;
        while (index < columns.Length) {
          column = columns[index];
          if (this.Logger != null)
            this.Logger.Log(
                DataAccessBase3.InfoLogLevel, "",
                "Column [{0}] in the cache can't be found from the schema.",
                new string[1]{
                  column.GetColumnName()
                });
          if (!options.HasOptionFlag(4)) {
            if (this.Logger != null)
              this.Logger.Log(
                  DataAccessBase3.WarningLogLevel,
                  "", "Skip the drop column operation for column [{0}].",
                  new string[1]{
                    column.GetColumnName()
                  });
          } else {
            try {
              this.DropColumn(table, column);
              if (this.Logger != null)
                this.Logger.Log(
                    DataAccessBase3.InfoLogLevel,
                    "",
                    "The column [{0}] has been drop from the schema.",
                    new string[1]{
                      column.GetColumnAlias()
                    });
              changed = true;
            } catch (Exception ex) {
              error = ex;
              if (this.Logger != null)
                this.Logger.Log(
                    DataAccessBase3.ErrorLogLevel,
                    "",
                    "Unable to drop the column [{0}] from the schema. {1}",
                    new string[2]{
                      column.GetColumnAlias(), Utilities.GetExceptionMessage(error)
                    });
              throw;
            }
          }
          index++;
        }
        // Dropping a column also sets changed, so a drop on its own makes
        // ResolveColumns read the columns again.
        result = changed;
      }
      return result;
    }

    protected internal virtual void AddColumn(
  SqlTable table, ColumnInfo column)
    {
      SqlCollection<SqlColumnDefinition> definitions;
      SqlColumnDefinition columnDef;
      AddColumnAction addColumn;
      if (table == null || column == null)
        throw new System.Exception(
            "Lack of table name or the column information for adding column.");
      definitions = new SqlCollection<SqlColumnDefinition>();
      columnDef = TableHelper.ToColumnDefinition(column);
      columnDef.IsNullable = true;
      definitions.Add(columnDef);
      addColumn = new AddColumnAction(definitions, false, false);
      SqlAlterTableStatement alterTable
          = new SqlAlterTableStatement(false, (AlterTableAction)addColumn);
      alterTable.SetTable(table);
      SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
      SQLQuery query = new SQLQuery(
          SqlParser.Parse(builder.Build((SqlStatement)alterTable)),
          1);
      TableSyncer.LogQuery(this.Logger, 4, query.GetQuery(), null);
      IResultSet resultSet = null;
      try {
        resultSet
            = this.CacheProvider.ExecuteQuery(
                query,
                new QueryParameterCollection(), 0);
      }
      finally {
        if (resultSet != null)
          try {
            resultSet.Close();
          }
          catch (Exception) {
          }
      }
    }

    /// <summary>
    /// Serves both type changes and size changes. The column keeps the cache column's name and
    /// takes the source column's data type, size and scale. Size and scale are turned into text
    /// with string.Concat.
    /// </summary>
    protected internal virtual void AlterColumnType(
  SqlTable table, ColumnInfo cacheColumn, ColumnInfo sourceColumn)
    {
      if (table == null || cacheColumn == null || sourceColumn == null)
        throw new System.Exception(
            "Lack of the table name or the column information for changing column data type or column size or scale.");
      SqlCollection<SqlColumnDefinition> definitions
          = new SqlCollection<SqlColumnDefinition>();
      SqlColumnDefinition columnDef
          = new SqlColumnDefinition() {
            ColumnName
            = cacheColumn.GetColumnName(),
            DataType
            = SqlUtilities.GetSqlType(sourceColumn.GetDataType()),
            ColumnSize
            = string.Concat(sourceColumn.GetColumnSize()),
            Scale
            = string.Concat(sourceColumn.GetScale()),
          };
      definitions.Add(columnDef);
      AlterColumnAction alterColumn = new AlterColumnAction(definitions);
      SqlAlterTableStatement alterTable
          = new SqlAlterTableStatement((Dialect)null);
      alterTable.SetTable(table);
      alterTable.SetAlterTableAction(alterColumn);
      SqlBuilder builder = SqlBuilder.CreateBuilder();
      builder.SetStatement(alterTable);
      SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
      TableSyncer.LogQuery(this.Logger, 4, query.GetQuery(), null);
      IResultSet resultSet = null;
      try {
        resultSet
            = this.CacheProvider.ExecuteQuery(
                query,
                new QueryParameterCollection(), 0);
      }
      finally {
        if (resultSet != null)
          try {
            resultSet.Close();
          }
          catch (Exception) {
          }
      }
    }

    /// <summary>
    /// Renames the cache column's name to the source column's alias. Unlike the other DDL helpers,
    /// this method does not log the generated query.
    /// </summary>
    protected internal virtual void RenameColumn(
  SqlTable table, ColumnInfo cacheColumn, ColumnInfo sourceColumn)
    {
      if (table == null || cacheColumn == null || sourceColumn == null)
        throw new System.Exception(
            "Lack of the table name or the column information for changing column name.");
      SqlColumn oldColumn
          = new SqlGeneralColumn(cacheColumn.GetColumnName());
      SqlColumn newColumn
          = new SqlGeneralColumn(sourceColumn.GetColumnAlias());
      ReNameColumnAction renameColumn
          = new ReNameColumnAction(oldColumn, newColumn);
      SqlAlterTableStatement alterTable
          = new SqlAlterTableStatement((Dialect)null);
      alterTable.SetTable(table);
      alterTable.SetAlterTableAction(renameColumn);
      SqlBuilder builder = SqlBuilder.CreateBuilder();
      builder.SetStatement(alterTable);
      SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
      IResultSet resultSet = null;
      try {
        resultSet
            = this.CacheProvider.ExecuteQuery(
                query,
                new QueryParameterCollection(), 0);
      }
      finally {
        if (resultSet != null)
          try {
            resultSet.Close();
          }
          catch (Exception) {
          }
      }
    }

    /// <summary>
    /// The column argument must be non-null, because its name is read before the checks. Only the
    /// table and the name are validated.
    /// </summary>
    protected internal virtual void DropColumn(
  SqlTable table, ColumnInfo column)
    {
      string columnName = column.GetColumnName();
      if (table == null || Utilities.IsNullOrEmpty(columnName))
        throw new System.Exception(
            "Lack of the table name or the column name for dropping column.");
      SqlCollection<SqlColumnDefinition> columns = new SqlCollection<SqlColumnDefinition>();
      SqlColumnDefinition columnDef = new SqlColumnDefinition();
      columns.Add(columnDef);
      columnDef.ColumnName = columnName;
      DropColumnAction dropColumn = new DropColumnAction(columns, false);
      SqlAlterTableStatement alterTable = new SqlAlterTableStatement(false, (AlterTableAction)dropColumn);
      alterTable.SetTable(table);
      SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
      SQLQuery query = new SQLQuery(
          SqlParser.Parse(builder.Build((SqlStatement)alterTable)),
          1);
      TableSyncer.LogQuery(this.Logger, 4, query.GetQuery(), null);
      IResultSet resultSet = null;
      try {
        resultSet
            = this.CacheProvider.ExecuteQuery(
                query,
                new QueryParameterCollection(), 0);
      }
      finally {
        if (resultSet != null)
          try {
            resultSet.Close();
          }
          catch (Exception) {
          }
      }
    }

    /// <summary>
    /// Returns bit 2 when the data type codes differ and 0 otherwise. CompareColumns ORs this
    /// result into the mapping flags.
    /// </summary>
    protected internal virtual int CompareDataType(
  ColumnInfo source, ColumnInfo cache)
    {
      return source.GetDataType() != cache.GetDataType() ? 2 : 0;
    }

    /// <summary>
    /// Only source data type 16 is compared. Bit 1 is raised when the source size is larger than
    /// the cache size. For example, 50 against 30 gives 1, while 20 against 30 gives 0, so
    /// shrinking never triggers a change.
    /// </summary>
    protected internal virtual int CompareColumnSize(
  ColumnInfo source, ColumnInfo cache)
    {
      int result;
      if (source.GetDataType() == 16) {
        if (source.GetColumnSize() <= cache.GetColumnSize()) result = 0;
        else result = 1;
      }
      else result = 0;
      return result;
    }

    /// <summary>
    /// Builds a bit set. Bit 4 means rename: the alias misses the cache name but the plain name
    /// hits it. Bit 2 means the type differs and bit 1 means the size grew. For example, source
    /// name "amount", alias "Total" and cache name "amount", with type 16 and sizes 50 against 30,
    /// gives 4|1 = 5.
    /// </summary>
    protected internal virtual ColumnMapping CompareColumns(
  ColumnInfo source, ColumnInfo cache, bool strict)
    {
      int flags = 0;
      string sourceName = source.GetColumnName();
      string sourceAlias = source.GetColumnAlias();
      string cacheName = cache.GetColumnName();
      ColumnMapping mapping;

      if (!SqlTableOps.NamesMatch(sourceAlias, cacheName, strict) && SqlTableOps.NamesMatch(sourceName, cacheName, strict))
        flags |= 4;
      flags |= this.CompareDataType(source, cache);
      flags |= this.CompareColumnSize(source, cache);
      mapping = new ColumnMapping(source, cache, flags);
      return mapping;
    }

    protected internal void LogMessage(
  int level, string category, string message, string[] args)
    {
      if (this.Logger != null)
        this.Logger.Log(level, category, message, args);
    }

    /// <summary>
    /// A parameter without a name is labelled "p" plus its 1-based position among all parameters.
    /// For example, an unnamed second parameter becomes "p2". A null value is shown as the text
    /// NULL. Null parameters give an empty string.
    /// </summary>
    protected internal static string BuildParameterText(
  QueryParameterCollection parameters)
    {
      TextBuilder sb = new TextBuilder();
      if (parameters != null) {
        int position = 1;
        SqlCollectionEnum<QueryParameter> enumerator = parameters.GetEnumerator();
        try {
          QueryParameter parameter;
          while (enumerator.MoveNext()) {
            parameter = enumerator.Current;
            if (sb.B() > 0)
              sb.uS(",");
            string name = parameter.GetName() == null ? "p" + position : parameter.GetName();
            string value = parameter.GetValueAsString();
            if (value == null) value = "NULL";
            sb.uS(name).uS("=").uS("'").uS(value).uS("'");
            ++position;
          }
        }
        finally {
          if (enumerator != null) ((IDisposable)enumerator).Dispose();
        }
      }
      string text = sb.ToString();
      return text;
    }

    /// <summary>
    /// Nothing is logged without both a logger and a query. The argument part is added only when
    /// BuildParameterText returns non-empty text.
    /// </summary>
    protected internal static void LogQuery(ILogger logger, int level, SqlParser query, QueryParameterCollection parameters)
    {
      if (logger != null && query != null) {
        TextBuilder sb
            = new TextBuilder();
        sb.uS(MessageCatalog.Format("Executing cache query: [{0}]", new object[1]{ query.GetOriginal() }));
        string args = TableSyncer.BuildParameterText(parameters);
        if (!Utilities.IsNullOrEmpty(args))
          sb.uS(" ").uS(MessageCatalog.Format("Args: [{0}].", new object[1]{ args }));
        logger.Log(level, "", sb.ToString());
      }
    }

    /// <summary>
    /// Only actions 1 and 2 change. They become 3 when the table is new or truncated, or when no
    /// column in state.Columns is marked as a key. Any other action is returned as is.
    /// state.Columns must already be set, because it is iterated without a null check.
    /// </summary>
    private static int OptimizeAction(ILogger logger, SqlTable table, TableSyncer.SyncState state, int action)
    {
      int result;
      if ((action == 1 || action == 2) && !state.IsNewTable && !state.IsTruncated) {
        bool hasKey = false;
        ColumnInfo[] columns = state.Columns;
        for (int i = 0; i < columns.Length; i++)
          if (columns[i].GetIsKey()) {
            hasKey = true;
            break;
          }
        if (!hasKey) {
          if (logger != null)
            logger.Log(DataAccessBase3.InfoLogLevel, ""
                , "Optimize the action to Insert Only since there's no primary key found in the table '" + table.GetFullName('[', ']') + "'");
          result = 3;
        }
        else result = action;
      }
      else if (action == 1 || action == 2) result = 3;
      else result = action;
      return result;
    }

    /// <summary>
    /// Each source column is matched against the cache columns, first by its alias and then by its
    /// name, using the strict flag. A match produces a mapping that is kept only when its flags are
    /// non-zero. A source column with no match is recorded as unmatched.
    /// </summary>
    private TableSyncer.ColumnDiffResult DiffColumns(ColumnInfo[] sourceColumns, ColumnInfo[] cacheColumns, bool strict)
    {
      ItemList<ColumnInfo> unmatched
          = new ItemList<ColumnInfo>();
      ItemList<ColumnMapping> changed
          = new ItemList<ColumnMapping>();
      ColumnInfoCollection remaining
          = new ColumnInfoCollection(cacheColumns);
      TableSyncer.ColumnDiffResult diff
          = new TableSyncer.ColumnDiffResult();
      foreach (ColumnInfo sourceColumn in sourceColumns) {
        int index = SqlTableOps.IndexOfColumn(cacheColumns, sourceColumn.GetColumnAlias(), strict);
        if (index == -1) index = SqlTableOps.IndexOfColumn(cacheColumns, sourceColumn.GetColumnName(), strict);
        if (index > -1) {
          ColumnInfo cacheColumn = cacheColumns[index];
          ColumnMapping mapping = this.CompareColumns(sourceColumn, cacheColumn, strict);
          // Each cache column matched by a source column is passed to the remaining collection.
          // ObsoleteColumns below is taken from that same collection.
          remaining.r(cacheColumn);
          if (mapping.Options > 0)
            changed.Add(mapping);
        }
        else unmatched.Add(sourceColumn);
      }
      diff.UnmatchedColumns = unmatched.ToArray();
      diff.ChangedColumns = changed.ToArray();
      diff.ObsoleteColumns = remaining.IsEmpty();
      TableSyncer.ColumnDiffResult result = diff;
      return result;
    }

    /// <summary>
    /// Mode flag 2 selects a strategy by action 1 to 5, and any other action throws. Without flag
    /// 2, mode flag 4 always gives the delete strategy, whatever the action. With neither flag the
    /// method throws.
    /// </summary>
    private BulkWriteStrategy CreateStrategy(ParseOptions options, int action)
    {
      BulkWriteStrategy strategy;
      if (options.HasModeFlag(2))
        switch (action) {
          case 1:
            strategy = new TempTableStrategy(this.CacheProvider, this.Logger);
            break;
          case 2:
            strategy = new UpsertStrategy(this.CacheProvider, this.Logger);
            break;
          case 3:
            strategy = new InsertStrategy(this.CacheProvider, this.Logger);
            break;
          case 4:
            strategy = new TempTableInsertStrategy(this.CacheProvider, this.Logger);
            break;
          case 5:
            strategy = new UpdateDuplicateStrategy(this.CacheProvider, this.Logger);
            break;
          default:
            throw new System.Exception(
                "Unable the transfer rows because the 'Bulk Write Mode' is not supported.");
        }
      else if (options.HasModeFlag(4))
        strategy = new DeleteStrategy(this.CacheProvider, this.Logger);
      else
        throw new System.Exception(
            "Unable the transfer rows because the 'Bulk Transfer Action' is not supported.");
      return strategy;
    }

    /// <summary>
    /// The in-memory counterpart of AlterTableSchema, used for action 4. Column descriptions are
    /// adjusted under the same option flags, but no SQL is run. With no cache columns, the source
    /// columns are returned as they are.
    /// </summary>
    private ColumnInfo[] MergeColumns(ColumnInfo[] sourceColumns, ColumnInfo[] cacheColumns, ParseOptions options)
    {
      if (cacheColumns == null || cacheColumns.Length == 0)
        return sourceColumns;
      else {
        TableSyncer.ColumnDiffResult diff = this.DiffColumns(sourceColumns, cacheColumns, options.Strict);
        ColumnInfoCollection merged = new ColumnInfoCollection(cacheColumns);
        foreach (ColumnInfo c in diff.UnmatchedColumns) {
          // As in AlterTableSchema, any unmatched source column aborts the merge when option flag
          // 2 is unset.
          if (!options.HasOptionFlag(2))
            throw ErrorFactory.O("", "Unable to cache data. The table schema has been modified.");
          merged.e(c);
        }
        foreach (ColumnMapping mapping in diff.ChangedColumns) {
          if (mapping.HasOption(4)) {
            // When renaming is disabled, continue also skips the type and size handling for this
            // mapping.
            if (!options.HasOptionFlag(8))
              continue;
            ColumnInfo c = mapping.TargetColumn;
            int index = merged.p(c);
            // The replacement copies the cache column but uses the target column's alias as both
            // its name and its alias.
            if (index > -1)
              merged.V(index, ColumnInfo.CreateFrom(c, c.GetOrdinal(), c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetTableAlias(), mapping.TargetColumn.GetColumnAlias(), mapping.TargetColumn.GetColumnAlias(), c.GetDataType(), c.GetBinaryDataType(), c.GetColumnSize(), c.GetPrecision(), c.GetScale(), c.GetIsDbGenerated(), c.GetIsOwnedByDB(), c.GetIsHidden(), c.GetIsNullable(), c.GetIsReadonly(), c.GetIsKey(), c.GetIsAutoIncrement(), c.GetDescription(), c.GetReference()));
          }
          if (mapping.HasOption(2)) {
            // A type change takes the source's type, binary type, size, precision and scale. The
            // else-if means a size-only change is handled only when the type matched.
            if (!options.HasOptionFlag(32))
              continue;
            ColumnInfo c = mapping.TargetColumn;
            int index = merged.p(c);
            if (index > -1)
              merged.V(index, ColumnInfo.CreateFrom(c, c.GetOrdinal(), c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetTableAlias(), c.GetColumnName(), c.GetColumnAlias(), mapping.SourceColumn.GetDataType(), mapping.SourceColumn.GetBinaryDataType(), mapping.SourceColumn.GetColumnSize(), mapping.SourceColumn.GetPrecision(), mapping.SourceColumn.GetScale(), c.GetIsDbGenerated(), c.GetIsOwnedByDB(), c.GetIsHidden(), c.GetIsNullable(), c.GetIsReadonly(), c.GetIsKey(), c.GetIsAutoIncrement(), c.GetDescription(), c.GetReference()));
          }
          else if (mapping.HasOption(1)) {
            if (!options.HasOptionFlag(16))
              continue;
            ColumnInfo c = mapping.TargetColumn;
            int index = merged.p(c);
            // A size-only change copies just the source column size onto the cache column.
            if (index > -1)
              merged.V(index, ColumnInfo.CreateFrom(c, c.GetOrdinal(), c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetTableAlias(), c.GetColumnName(), c.GetColumnAlias(), c.GetDataType(), c.GetBinaryDataType(), mapping.SourceColumn.GetColumnSize(), c.GetPrecision(), c.GetScale(), c.GetIsDbGenerated(), c.GetIsOwnedByDB(), c.GetIsHidden(), c.GetIsNullable(), c.GetIsReadonly(), c.GetIsKey(), c.GetIsAutoIncrement(), c.GetDescription(), c.GetReference()));
          }
        }
        foreach (ColumnInfo c in diff.ObsoleteColumns) {
          // Obsolete cache columns are passed on only when option flag 4 is set. Otherwise they
          // stay in the merged list.
          if (!options.HasOptionFlag(4))
            continue;
          merged.r(c);
        }
        return merged.IsEmpty();
      }
    }

    /// <summary>
    /// Output of DiffColumns. It holds source columns with no cache match, mappings with a non-zero
    /// flag set, and obsolete cache columns that AlterTableSchema and MergeColumns may drop.
    /// </summary>
    internal sealed class ColumnDiffResult {
      public ColumnInfo[] UnmatchedColumns;

      public ColumnInfo[] ObsoleteColumns;

      public ColumnMapping[] ChangedColumns;
    }

    /// <summary>
    /// Carries facts between ResolveColumns and TransferRows: the chosen columns, any backup taken,
    /// and whether the table existed, was created or was truncated in this sync.
    /// </summary>
    internal sealed class SyncState {
      /// <summary>
      /// Set either by ResolveColumns, which renames the table, or by TruncateTable, which copies
      /// it. Restored on a write failure, and dropped when Synchronize finishes without Verbose.
      /// </summary>
      public BackupStrategyBase Backup;

      public ColumnInfo[] Columns;

      /// <summary>
      /// Set by ResolveColumns. Together with IsNewTable it decides whether TransferRows truncates
      /// the table.
      /// </summary>
      public bool TableExists;

      /// <summary>
      /// True once ResolveColumns has created the table in this sync. OptimizeAction then uses
      /// insert-only action 3.
      /// </summary>
      public bool IsNewTable;

      /// <summary>
      /// Set only after a successful delete in TruncateTable. It also leads OptimizeAction to
      /// action 3.
      /// </summary>
      public bool IsTruncated;

      public SyncState()
      {
        this.Backup = null;
        this.Columns = null;
        this.TableExists = false;
        this.IsNewTable = false;
        this.IsTruncated = false;
      }
    }
  }
}
