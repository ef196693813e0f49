/*
 * Streams rows from a result set into a database table through a DbCommand, with subclasses
 * supplying the statement and the way each row is written. A subclass's WriteRows prepares the
 * command and an empty DataTable via PrepareCommand, which uses BuildStatement, and then calls
 * WriteBatch. WriteBatch reads every row, converts its values, tracks the largest value of an
 * optional timestamp column and skips rows whose key repeats. It then either queues the row with
 * AddRow for a batched DbDataAdapter.Update or executes it at once. When options.Enabled is set,
 * transactions are opened lazily and committed every commitInterval rows, and the duplicate-key
 * cache in RowCache is rebuilt on each WriteBatch call and can be read back through GetRowCache.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal abstract class BulkWriteStrategy
    {
        /// <summary>
        /// When true, WriteBatch sets the adapter's UpdateBatchSize to options.MaxLength; the
        /// constructor starts it as true.
        /// </summary>
        protected bool IsBatchSizeDisabled;

        protected internal DataAccessBase3 Context;

        protected internal ILogger Logger;

        protected internal TableSyncer Reporter;

        /// <summary>
        /// Keys built from a row's key columns; replaced with a new table at the start of each
        /// WriteBatch call.
        /// </summary>
        protected internal TypedHashtable<string, object> RowCache;

        protected internal BulkWriteStrategy(DataAccessBase3 context, ILogger logger)
        {
            Context = context;
            Logger = logger;
            IsBatchSizeDisabled = true;
        }

        public void SetReporter(TableSyncer reporter)
        {
            Reporter = reporter;
        }

        public void SetBatchSizeDisabled(bool disabled)
        {
            IsBatchSizeDisabled = disabled;
        }

        public abstract ResultAccumulator WriteRows(IResultSet resultSet, SqlTable table, ColumnInfo[] targetColumns, ParseOptions options);

        protected internal abstract string BuildStatement(SqlTable table, ColumnInfo[] columns);

        /// <summary>
        /// Reads every row of resultSet and writes it through command: with options.AllowEmpty it
        /// queues rows in table and flushes them with the adapter every MaxLength rows, otherwise
        /// it runs command once per row. It returns the accumulated counts and, in Result, the
        /// largest timestamp seen. On any failure it rolls back the open transaction when
        /// options.Enabled is set and rethrows; table and adapter are disposed in every case.
        /// </summary>
        protected internal ResultAccumulator WriteBatch(DbCommand command, DataTable table, IResultSet resultSet, ColumnInfo[] targetColumns, ParseOptions options)
        {
            ResultAccumulator result = new ResultAccumulator();
            int batchSize = options.MaxLength;
            int commitInterval = options.Limit;
            // A positive commit interval below the batch size is raised to it, so for MaxLength
            // 500 and Limit 200 commits happen every 500 rows; zero or negative leaves only the
            // final commit.
            if (commitInterval > 0 && commitInterval < batchSize)
            {
                commitInterval = batchSize;
            }
            ColumnInfo[] metadata = resultSet.GetMetadata();
            // -1 when no timestamp column is named or usable, which turns off the timestamp
            // tracking below.
            int timestampIndex = FindTimestampColumn(metadata, options.Suffix, options.Strict);
            // Size checks need mode flag 2, a non-empty target column list and a true result from
            // the query processor's aH().
            bool checkSize = options.HasModeFlag(2) && targetColumns != null && targetColumns.Length > 0 && Context.GetQueryProcessor().aH();
            DbTransaction transaction = null;
            DbDataAdapter adapter = Context.CreateDataAdapter();
            adapter.InsertCommand = command;
            Context.SetCommandTimeout(adapter.InsertCommand, options.Timeout);
            if (IsBatchSizeDisabled)
            {
                adapter.UpdateBatchSize = batchSize;
            }
            // values is reused for every row, so anything that keeps a row beyond its iteration
            // must copy it, as the duplicate cache does with Clone.
            object[] values = new object[metadata.Length];
            // Lazily filled positions of each source column in targetColumns; null means not yet
            // looked up, -1 means no match.
            int?[] targetIndexes = new int?[metadata.Length];
            // Per-column flags so the oversize warning is logged once per column, not once per
            // row.
            bool[] warned = null;
            RowCache = new TypedHashtable<string, object>();
            int rowCount = 0;
            try
            {
                while (resultSet.Next())
                {
                    rowCount++;
                    TextBuilder keyBuilder = null;
                    bool keyHasNull = false;
                    // The interrupt flag for options.Prefix is checked on rows 1, 101, 201 and so
                    // on; when it reads false the loop aborts through the catch block, which rolls
                    // back the open transaction.
                    if (options.Prefix != null && (rowCount - 1) % 100 == 0 && !StatementRegistry.GetFlag(options.Prefix))
                    {
                        throw new Exception("Operation interrupted.");
                    }
                    if (options.Enabled)
                    {
                        // A transaction is opened on the first row and again on the first row
                        // after each commit, because CommitTransaction sets the reference back to
                        // null.
                        if (transaction == null)
                        {
                            transaction = StartTransaction();
                            if (adapter.InsertCommand != null)
                            {
                                adapter.InsertCommand.Transaction = transaction;
                            }
                            if (Logger != null)
                            {
                                Logger.Log(DataAccessBase3.InfoLogLevel, "", ProviderMessages.Format("Started transaction", new object[0]));
                            }
                        }
                    }
                    else if (adapter.InsertCommand.Transaction == null)
                    {
                        // Without options.Enabled the command joins whatever transaction the
                        // context already holds, assigned only once.
                        adapter.InsertCommand.Transaction = Context.GetCurrentTransaction();
                    }
                    TextBuilder parameterLog = null;
                    for (int i = 0; i < metadata.Length; i++)
                    {
                        ColumnInfo columnInfo = metadata[i];
                        object value = resultSet.GetValue(i);
                        try
                        {
                            // A value that fails conversion is logged and written as DBNull rather
                            // than aborting the row.
                            value = ConvertValue(value, columnInfo, options);
                        }
                        catch (Exception)
                        {
                            if (Logger != null)
                            {
                                Logger.Log(DataAccessBase3.ErrorLogLevel, "", ProviderMessages.Format("The value [{0}] for column [{1}] is not suitable for type: [{2}].", value == null ? "<NULL>" : value.ToString(), columnInfo.GetColumnName(), columnInfo.GetDataTypeName()));
                            }
                            value = DBNull.Value;
                        }
                        // Only non-key, non-null values of data type 16 are compared against the
                        // target column size.
                        if (checkSize && value != null && value != DBNull.Value && columnInfo.GetDataType() == 16 && !columnInfo.GetIsKey())
                        {
                            if (!targetIndexes[i].HasValue)
                            {
                                targetIndexes[i] = SqlTableOps.IndexOfColumn(targetColumns, columnInfo.GetColumnAlias(), options.Strict);
                            }
                            if (targetIndexes[i] > -1)
                            {
                                ColumnInfo targetColumn = targetColumns[targetIndexes[i].Value];
                                string text = value.ToString();
                                // Example: a 300-character string against a target size of 255 is
                                // logged, and is replaced via StringSlicer.g only when state flag
                                // 2 is set; otherwise it is passed on unchanged and the warning
                                // says it may be truncated.
                                if (text.Length > targetColumn.GetColumnSize())
                                {
                                    bool truncated;
                                    if (options.HasStateFlag(2))
                                    {
                                        value = StringSlicer.g(text, 0, targetColumn.GetColumnSize());
                                        truncated = true;
                                    }
                                    else
                                    {
                                        truncated = false;
                                    }
                                    if (Logger != null)
                                    {
                                        if (warned == null)
                                        {
                                            warned = new bool[metadata.Length];
                                        }
                                        if (!warned[i])
                                        {
                                            warned[i] = true;
                                            Logger.Log(DataAccessBase3.WarningLogLevel, "", "Warning: The size of data for the column '" + targetColumn.GetColumnName() + "' with size '" + text.Length + "' is too large and " + (truncated ? "is" : "may be") + " truncated to '" + targetColumn.GetColumnSize() + "'.");
                                        }
                                    }
                                }
                            }
                        }
                        if (columnInfo.GetIsKey())
                        {
                            // keyBuilder stays null for rows without key columns, which disables
                            // duplicate detection for them.
                            if (keyBuilder == null)
                            {
                                keyBuilder = new TextBuilder();
                            }
                            if (value != null && value != DBNull.Value)
                            {
                                // Key parts are separated by '\0', so ("ab","c") and ("a","bc")
                                // give different keys. A row with a null key part is never a
                                // duplicate.
                                keyBuilder.uS(value.ToString()).uS('\0');
                            }
                            else
                            {
                                keyHasNull = true;
                            }
                        }
                        // parameterLog collects every column's alias, type and value for the
                        // "Prepared Parameters" line written after the row.
                        if (Logger != null)
                        {
                            if (parameterLog == null)
                            {
                                parameterLog = new TextBuilder();
                            }
                            else
                            {
                                parameterLog.uS(", ");
                            }
                            parameterLog.uS(ProviderMessages.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]", columnInfo.GetColumnAlias(), columnInfo.GetDataType(), value != null ? value : "<NULL>"));
                        }
                        values[i] = value;
                    }
                    // The timestamp is read from the raw result set, not from the converted values
                    // array.
                    if (timestampIndex > -1)
                    {
                        object timestampValue = null;
                        try
                        {
                            timestampValue = resultSet.GetValue(timestampIndex);
                        }
                        catch (Exception ex)
                        {
                            if (Logger != null)
                            {
                                Logger.Log(DataAccessBase3.InfoLogLevel, "", Utilities.GetExceptionMessage(ex));
                            }
                        }
                        // Only FlexibleDateTime or DateTime values count; anything else, including
                        // a failed read, is logged as invalid and ignored.
                        FlexibleDateTime timestamp = null;
                        if (timestampValue is FlexibleDateTime)
                        {
                            timestamp = (FlexibleDateTime)timestampValue;
                        }
                        else if (timestampValue is DateTime)
                        {
                            timestamp = new FlexibleDateTime((DateTime)timestampValue);
                        }
                        if (timestamp == null)
                        {
                            if (Logger != null)
                            {
                                Logger.Log(DataAccessBase3.InfoLogLevel, "", "Can not collect the max time value from the invalid time check column.");
                            }
                        }
                        else if (result.Result == null)
                        {
                            // result.Result holds the running maximum, e.g. values 10:00, 12:00
                            // and 11:00 leave 12:00.
                            result.Result = timestamp;
                        }
                        else if (timestamp != null && timestamp.CompareTo(result.Result) > 0)
                        {
                            result.Result = timestamp;
                        }
                    }
                    // Rows with no key columns or with a null key part always pass through.
                    if (keyBuilder != null && !keyHasNull)
                    {
                        string key = keyBuilder.ToString();
                        if (RowCache.ContainsKey(key))
                        {
                            // A duplicate is not counted, so flush, commit and interrupt positions
                            // are based on distinct rows only; the cache keeps a copy of the
                            // latest duplicate's values and the row itself is not written.
                            rowCount--;
                            RowCache.SetItem(key, values.Clone());
                            if (Logger != null)
                            {
                                Logger.Log(DataAccessBase3.InfoLogLevel, "", "The current row with key = '" + key + "' is a duplicate.");
                            }
                            continue;
                        }
                        // A first occurrence maps to null, which sets unique keys apart from ones
                        // that later repeated.
                        RowCache.SetItem(key, null);
                    }
                    // With AllowEmpty rows are queued for the adapter; otherwise each row is
                    // executed immediately and its affected count merged.
                    if (options.AllowEmpty)
                    {
                        AddRow(table, metadata, values);
                    }
                    else
                    {
                        result.Merge(ExecuteRow(command, metadata, values));
                    }
                    if (options.Prefix != null)
                    {
                        StatementRegistry.IncrementCount(options.Prefix, 1L);
                    }
                    if (Logger != null)
                    {
                        Logger.Log(DataAccessBase3.InfoLogLevel, "", ProviderMessages.Format("Prepared Parameters: {0}.", parameterLog.ToString()));
                    }
                    // Example: MaxLength 100 flushes after rows 100, 200 and so on; a batch size
                    // of zero never flushes here and leaves everything to the final flush.
                    if (options.AllowEmpty && batchSize > 0 && rowCount % batchSize == 0)
                    {
                        result.Merge(FlushAdapter(adapter, table));
                    }
                    // On a row where both fire, the flush above runs first, so the queued rows are
                    // sent inside the transaction being committed.
                    if (options.Enabled && commitInterval > 0 && rowCount % commitInterval == 0)
                    {
                        CommitTransaction(ref transaction);
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase3.InfoLogLevel, "", ProviderMessages.Format("Ended transaction", new object[0]));
                        }
                    }
                }
                // Sends the rows left over from the last partial batch, then commits whatever the
                // last transaction holds.
                if (options.AllowEmpty)
                {
                    result.Merge(FlushAdapter(adapter, table));
                }
                if (options.Enabled)
                {
                    CommitTransaction(ref transaction);
                }
            }
            catch (Exception ex)
            {
                TextBuilder message = new TextBuilder();
                // With a session tag the message carries only that tag; otherwise it names the row
                // count reached and the exception text.
                if (!Utilities.IsNullOrEmpty(Context.GetSessionTag()))
                {
                    message.uS(Context.GetSessionTag()).uS(Environment.NewLine);
                }
                else
                {
                    message.uS("Failed to cache row [").uS(rowCount).uS("] ")
                        .uS(Utilities.GetExceptionMessage(ex))
                        .uS(Environment.NewLine);
                }
                // The error is built before the rollback, so a rollback failure appears in the
                // logged message but not in the thrown exception's message.
                result.Error = new Exception(message.ToString(), ex);
                if (options.Enabled)
                {
                    try
                    {
                        RollbackTransaction(ref transaction);
                    }
                    catch (Exception rollbackEx)
                    {
                        message.uS("Failed to rollback transaction ").uS(Utilities.GetExceptionMessage(rollbackEx))
                            .uS(Environment.NewLine);
                    }
                }
                if (Logger != null)
                {
                    Logger.Log(0, "", message.ToString());
                }
                throw result.Error;
            }
            finally
            {
                // Runs on success and failure alike, so callers must not reuse the DataTable after
                // WriteBatch returns.
                table.Dispose();
                Context.DisposeDataAdapter(adapter);
            }
            return result;
        }

        protected internal virtual DbCommand PrepareCommand(SqlTable table, ColumnInfo[] columns, out DataTable dataTable)
        {
            string commandText = BuildStatement(table, columns);
            if (Logger != null)
            {
                Logger.Log(4, "", "Preparing statement: [" + commandText + "].");
            }
            RebuildOptions rebuildOptions = Context.CreateRebuildOptions();
            DbCommand command = Context.GetConnection().CreateCommand();
            command.CommandText = commandText;
            // UpdateRowSource.None stops the adapter from reading results back into the DataTable
            // after each insert.
            command.UpdatedRowSource = UpdateRowSource.None;
            dataTable = new DataTable();
            int i = 0;
            while (i < columns.Length)
            {
                ColumnInfo columnInfo = columns[i];
                DbParameter parameter = command.CreateParameter();
                parameter.SourceColumn = columnInfo.GetColumnAlias();
                parameter.ParameterName = new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(rebuildOptions);
                command.Parameters.Add(parameter);
                dataTable.Columns.Add(new DataColumn(columnInfo.GetColumnAlias(), typeof(object)));
                i++;
            }
            return command;
        }

        /// <summary>
        /// Subclasses may override this to route the row elsewhere; the default adds it to the
        /// DataTable that FlushAdapter later sends.
        /// </summary>
        protected internal virtual void AddRow(DataTable table, ColumnInfo[] columns, object[] values)
        {
            table.Rows.Add(values);
        }

        /// <summary>
        /// Sends every queued row through adapter.Update and returns the affected count; rows are
        /// cleared even when Update throws, so the next batch starts empty.
        /// </summary>
        protected internal ResultAccumulator FlushAdapter(DbDataAdapter adapter, DataTable table)
        {
            ResultAccumulator result = new ResultAccumulator();
            try
            {
                result.Count = adapter.Update(table);
            }
            finally
            {
                table.Rows.Clear();
            }
            return result;
        }

        protected internal DbTransaction StartTransaction()
        {
            DbTransaction transaction = Context.GetConnection().BeginTransaction();
            return transaction;
        }

        /// <summary>
        /// Null is a no-op; setting the reference to null tells WriteBatch to open a fresh
        /// transaction on the next row.
        /// </summary>
        protected internal void CommitTransaction(ref DbTransaction transaction)
        {
            if (transaction != null)
            {
                transaction.Commit();
                transaction.Dispose();
            }
            transaction = null;
        }

        /// <summary>
        /// Same null handling as CommitTransaction; WriteBatch calls it only from its failure path.
        /// </summary>
        protected internal void RollbackTransaction(ref DbTransaction transaction)
        {
            if (transaction != null)
            {
                transaction.Rollback();
                transaction.Dispose();
            }
            transaction = null;
        }

        /// <summary>
        /// Returns the position of columnName in columns, or -1 when the name is null, not found,
        /// or the column's data type is neither 5 nor 6, in which case a warning is logged.
        /// </summary>
        protected internal int FindTimestampColumn(ColumnInfo[] columns, string columnName, bool strict)
        {
            int index = -1;
            if (columnName != null)
            {
                index = SqlTableOps.IndexOfColumn(columns, columnName, strict);
                if (index > -1)
                {
                    int dataType = columns[index].GetDataType();
                    if (dataType != 6 && dataType != 5)
                    {
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase3.WarningLogLevel, "", "Unable to check timestamp value of the '" + columnName + "' column. It is not a valid datetime field.");
                        }
                        index = -1;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Converts with mode 0 by default, or ReplaceInvalidDateMode when state flag 4 is set;
        /// exceptions propagate to WriteBatch, which substitutes DBNull.
        /// </summary>
        protected internal object ConvertValue(object value, ColumnInfo column, ParseOptions options)
        {
            int mode = 0;
            if (options.HasStateFlag(4))
            {
                mode = DataAccessBase3.ReplaceInvalidDateMode;
            }
            return Context.ConvertParameterValue(value, column.GetDataType(), mode);
        }

        /// <summary>
        /// Assigns values to parameters by position, relying on PrepareCommand having created one
        /// parameter per metadata column in the same order, and returns the affected row count.
        /// </summary>
        protected internal ResultAccumulator ExecuteRow(DbCommand command, ColumnInfo[] columns, object[] values)
        {
            int i;
            for (i = 0; i < columns.Length; i++)
            {
                command.Parameters[i].Value = values[i];
            }
            ResultAccumulator result = new ResultAccumulator();
            result.Count = command.ExecuteNonQuery();
            return result;
        }

        /// <summary>
        /// Exposes the cache from the last WriteBatch call: each key maps to null if seen once, or
        /// to a copy of the last duplicate row's values.
        /// </summary>
        protected internal TypedHashtable<string, object> GetRowCache()
        {
            TypedHashtable<string, object> result = RowCache;
            return result;
        }
    }
}
