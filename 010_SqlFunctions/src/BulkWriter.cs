/*
 * Copies rows from an IResultSet into a database table, either running the insert command once per
 * row or buffering rows in a DataTable that a DbDataAdapter flushes every PageSize rows.
 * Subclasses supply BuildCommandText and Execute, and CreateInsertCommand builds the parameterised
 * command and the matching DataTable from BuildCommandText's text. WriteRows is the shared loop:
 * it converts each mapped value, checks the sizes of key strings and key binaries, drops rows
 * whose key repeats, collects a time column value in an AggregateAccumulator and polls a
 * cancellation flag kept in EntryCache under options.Prefix. When options.Enabled is set,
 * transactions are opened lazily, committed every transaction-size rows and at the end, and rolled
 * back if any step throws. Session, Logger and LogLevel are fixed at construction, while
 * IsEnabled, Observer and RowCache are set between or during runs.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// This class is the core function provider for the bulk. This class will generate SQL statement and append all data from source to target.
    /// </summary>
    internal abstract class BulkWriter
    {
        /// <summary>
        /// Type codes compared against ColumnInfo.GetDataType(). The binary and string codes select
        /// the size checks in WriteRows, and the four date and time codes are the types
        /// ResolveTimestampColumn accepts for the time column.
        /// </summary>
        private const int BinaryDataType = 1;
        private const int DateDataType = 5;
        private const int DateTimeDataType = 6;
        private const int TimestampDataType = 11;
        private const int DateTimeOffsetDataType = 12;
        private const int StringDataType = 16;

        /// <summary>
        /// The auto commit flag.
        /// </summary>
        protected bool IsEnabled;

        /// <summary>
        /// The <see cref="DataAccessBase2"/> object.
        /// </summary>
        protected internal DataAccessBase2 Session;

        /// <summary>
        /// The <see cref="ILogger"/> object.
        /// </summary>
        protected internal ILogger Logger;

        /// <summary>
        /// The log level.
        /// </summary>
        protected internal int LogLevel;

        /// <summary>
        /// The destiantion command behavior.
        /// </summary>
        protected internal CacheTableWriter Observer;

        /// <summary>
        /// The key list which contains ended data.
        /// </summary>
        protected internal TypedHashtable<string, object> RowCache;

        /// <summary>
        /// It will core appending the destination from the source result set.
        /// </summary>
        /// <param name="source">The source result set (ADO.NET based).</param>
        /// <param name="table">The destination virtual table to append.</param>
        /// <param name="columns">The destination columns.</param>
        /// <param name="offsets">The fields' offset.</param>
        /// <param name="options">The bulk options.</param>
        /// <returns>Returns the count of appended rows.</returns>
        public abstract AggregateAccumulator Execute(IResultSet source, SqlTable table, ColumnInfo[] columns, int[] offsets, ImportOptions options);

        /// <summary>
        /// This method will generate the SQL statement.
        /// </summary>
        /// <param name="table">The destination virtual table.</param>
        /// <param name="columns">The table's columns to be appended.</param>
        /// <param name="offsets">The fields to be appended.</param>
        /// <param name="options">The bulk options.</param>
        /// <returns>Returns a new SQL statement.</returns>
        protected internal abstract string BuildCommandText(SqlTable table, ColumnInfo[] columns, int[] offsets, ImportOptions options);

        /// <summary>
        /// The constructor which create a new bulk manager.
        /// </summary>
        /// <param name="session">The <see cref="DataAccessBase2"/> object.</param>
        /// <param name="logger">The <see cref="ILogger"/> object.</param>
        /// <param name="logLevel">The log level.</param>
        protected internal BulkWriter(DataAccessBase2 session, ILogger logger, int logLevel)
        {
            this.Session = session;
            this.Logger = logger;
            this.LogLevel = logLevel;

            // IsEnabled starts as true, so WriteRows sets the adapter's UpdateBatchSize to the
            // page size unless SetEnabled(false) is called before the run.
            this.IsEnabled = true;
        }

        /// <summary>
        /// Sets the destination command behavior.
        /// </summary>
        /// <param name="observer">The destination command behavior.</param>
        public void SetObserver(CacheTableWriter observer)
        {
            this.Observer = observer;
        }

        /// <summary>
        /// Sets the auto commit flags.
        /// </summary>
        /// <param name="enabled">The new auto commit flag.</param>
        public void SetEnabled(bool enabled)
        {
            // WriteRows reads this flag once, while it prepares the adapter, so a change made
            // during a run has no effect until the next call.
            IsEnabled = enabled;
        }

        /// <summary>
        /// It will core appending the destination from the source result set.
        /// </summary>
        /// <param name="command">The destination command.</param>
        /// <param name="table">The destination data table.</param>
        /// <param name="source">The source result set (ADO.NET based).</param>
        /// <param name="columns">The destination columns.</param>
        /// <param name="offsets">The offsets to be appended.</param>
        /// <param name="options">The advanced bulk option.</param>
        /// <returns>Returns the count of appended rows.</returns>
        protected internal AggregateAccumulator WriteRows(DbCommand command, DataTable table, IResultSet source, ColumnInfo[] columns, int[] offsets, ImportOptions options)
        {
            AggregateAccumulator result = new AggregateAccumulator();
            // options.PageSize sets how many buffered rows go into each adapter flush, and
            // options.Timeout is used below as the number of rows per transaction.
            int pageSize = options.PageSize;
            int transactionSize = options.Timeout;
            // A transaction size between 1 and the page size minus one is raised to the page size,
            // and any other value is kept. For example, with PageSize 500, a Timeout of 200
            // becomes 500, 1000 stays 1000, and 0 stays 0, which means no periodic commit.
            if (transactionSize <= 0 || transactionSize >= pageSize)
            {
            }
            else
            {
                transactionSize = pageSize;
            }

            ColumnInfo[] sourceColumns = source.GetMetadata();
            // The name of the time column comes from options.Suffix. Kind receives that column's
            // data type even when ResolveTimestampColumn rejects the column and returns index -1.
            int[] timestampInfo = ResolveTimestampColumn(sourceColumns, options.Suffix, options.IgnoreCase);
            int timestampIndex = timestampInfo[0];
            result.Kind = timestampInfo[1];

            // Key string values are checked against the target column size only when parse flag 2
            // is set, destination columns exist and the query processor's AZ() returns true. The
            // binary size check below has no such gate.
            bool checkStringSize = options.HasParseFlag(2) && columns != null && columns.Length > 0 && this.Session.GetQueryProcessor().AZ();

            DbTransaction transaction = null;
            // The adapter carries the insert command for buffered flushes, and its command timeout
            // comes from options.PollInterval.
            DbDataAdapter adapter = this.Session.CreateAdapter();
            adapter.InsertCommand = command;
            this.Session.SetCommandTimeout((adapter.InsertCommand), options.PollInterval);

            if (IsEnabled)
            {
                // When IsEnabled is false, UpdateBatchSize is left at the adapter's default.
                adapter.UpdateBatchSize = pageSize;
            }

            int parameterCount = 0;
            // Counts the offsets that are not -1. Each such offset becomes one parameter, and
            // rowValues holds their values in that order, which matches the parameters and
            // DataTable columns that CreateInsertCommand created.
            for (int index = 0; index < offsets.Length; index++)
            {
                if (offsets[index] != -1)
                {
                    parameterCount += 1;
                }
            }
            object[] rowValues = new object[parameterCount];
            // warnedColumns is created on first use and limits size warnings to one per column
            // position for the whole run.
            bool[] warnedColumns = null;

            // Each run starts a new RowCache, so keys seen in an earlier run never mark rows of
            // this run as duplicates.
            this.RowCache = new TypedHashtable<string, object>();

            int rowCount = 0;
            SqlTextBuilder keyBuilder = null;
            // Duplicate detection needs options.Strict, at least one key column, and a
            // StringUtil.sx check of the RealDB property against "TRUE" that returns false.
            // Otherwise keyBuilder stays null and every row is written.
            bool hasKeys = HasKeyColumn(columns);
            if (options.Strict && !StringUtil.sx(ProviderConfig.GetProperty("RealDB"), "TRUE") && hasKeys)
            {
                keyBuilder = new SqlTextBuilder();
            }

            // Maps each destination column, found by name in the source metadata, to its source
            // index. The value loop reads it through sourceIndexes[offsets[col]].
            int[] sourceIndexes = new int[columns.Length];
            for (int index = 0; index < offsets.Length; index++)
            {
                sourceIndexes[index] = TableSql.FindColumnIndex(source.GetMetadata(), columns[index].GetColumnName(), options.IgnoreCase);
            }

            // Converters are built once per mapped position from the source and target columns. A
            // null converter makes the loop fall back to ConvertValue for that column.
            IValueConverter2[] converters = new IValueConverter2[offsets.Length];
            for (int col = 0; col < offsets.Length; col++)
            {
                if (offsets[col] == -1)
                {
                    continue;
                }
                converters[col] = ConverterFactory.CreateConverter(sourceColumns[sourceIndexes[offsets[col]]], columns[offsets[col]]);
            }

            try
            {
                // Each page's time is split into three parts: time spent waiting in source.Next,
                // time spent processing rows, and time spent flushing. Each part is a difference
                // between Clock.x readings, and the totals are logged when the transfer finishes.
                long nextTime = 0;
                long processTime = 0;
                long commitTime = 0;
                long totalNextTime = 0;
                long totalProcessTime = 0;
                long totalCommitTime = 0;
                long now = 0;
                long lastStamp = Clock.x();

                while (source.Next())
                {
                    // Stamping
                    now = Clock.x();
                    // The time from the previous stamp to the return of Next is counted as next
                    // time. This stamp also starts the processing interval that is closed at the
                    // bottom of the loop.
                    nextTime += now - lastStamp;
                    lastStamp = now;
                    rowCount += 1;
                    bool keyHasNull = false;

                    // Checks cancellation.
                    if (options.Prefix != null && (rowCount - 1) % 100 == 0)
                    {
                        // The flag is checked at rows 1, 101, 201 and so on. If the flag for
                        // options.Prefix is false, the loop throws, and the catch block rolls back
                        // and rethrows.
                        if (!EntryCache.GetFlag(options.Prefix))
                        {
                            throw new System.Exception("Operation interrupted.");
                        }
                    }

                    // Checks transaction.
                    if (options.Enabled)
                    {
                        if (transaction == null)
                        {
                            // After each commit sets transaction to null, the next row opens a new
                            // transaction and attaches it to the insert command, so every row
                            // group runs inside its own transaction.
                            transaction = BeginTransaction2();
                            if (adapter.InsertCommand != null)
                            {
                                adapter.InsertCommand.Transaction = transaction;
                            }

                            if (Logger != null && LogLevel >= DataAccessBase2.debugLogLevel)
                            {
                                Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] ", ErrorMessages2.FormatMessage("Started transaction"), "SQL ", "Bulk  ");
                            }
                        }
                    }
                    else
                    {
                        // Without explicit transactions, the command joins the session's current
                        // transaction once, and only if it has none yet.
                        if (adapter.InsertCommand.Transaction == null)
                        {
                            adapter.InsertCommand.Transaction = Session.GetTransaction();
                        }
                    }

                    SqlTextBuilder parameterLog = null;
                    // valueIndex advances only for mapped columns, so rowValues stays packed even
                    // when some offsets are -1.
                    int valueIndex = 0;
                    for (int col = 0; col < offsets.Length; col++)
                    {
                        if (offsets[col] == -1)
                        {
                            continue;
                        }

                        ColumnInfo sourceColumn = sourceColumns[sourceIndexes[offsets[col]]];
                        object value = source.GetValue(sourceIndexes[offsets[col]]);
                        if (converters[col] != null)
                        {
                            // A converter is trusted to produce the parameter value. Only the
                            // fallback path below catches conversion errors.
                            value = converters[col].Convert(value, options);
                        }
                        else
                        {
                            try
                            {
                                value = ConvertValue(value, sourceColumn, options);
                            }
                            catch (System.Exception)
                            {
                                if (Logger != null && LogLevel >= DataAccessBase2.infoLogLevel)
                                {
                                    Logger.Log(DataAccessBase2.infoLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] ", ErrorMessages2.FormatMessage("The value [{0}] for column [{1}] is not suitable for type: [{2}].", value != null ? (object)(value + "") : "<NULL>", sourceColumn.GetColumnName(), sourceColumn.GetDataTypeName()), "SQL ", "Bulk  ");
                                }

                                // When conversion fails, the value becomes DBNull and the row is
                                // still written. The failure is only logged, at info level.
                                value = System.DBNull.Value;
                            }
                        }

                        // Applies only to non-null string values from key columns in the source.
                        // The limit is the target column size divided by options.Version.
                        if (checkStringSize && value != null && !value.Equals(System.DBNull.Value) && sourceColumn.GetDataType() == StringDataType && sourceColumn.GetIsKey())
                        {
                            ColumnInfo targetColumn = columns[offsets[col]];
                            string text = value.ToString();
                            // For example, a column size of 100 with Version 2 gives a limit of
                            // 50, so a 60-character value exceeds it.
                            if (text.Length > targetColumn.GetColumnSize() / options.Version)
                            {
                                bool truncated;
                                if (options.HasScanFlag(2))
                                {
                                    // With scan flag 2, the value is replaced by
                                    // StringUtil2.U(text, 0, limit) and counted as truncated.
                                    // Otherwise the value is kept as it is, and the warning says
                                    // it may be truncated.
                                    value = StringUtil2.U(text, 0, targetColumn.GetColumnSize() / options.Version);
                                    truncated = true;
                                }
                                else
                                {
                                    truncated = false;
                                }
                                if (Logger != null)
                                {
                                    if (warnedColumns == null)
                                    {
                                        warnedColumns = new bool[columns.Length];
                                    }
                                    if (!warnedColumns[col])
                                    {
                                        warnedColumns[col] = true;
                                        if (LogLevel >= DataAccessBase2.warningLogLevel)
                                        {
                                            Logger.Log(DataAccessBase2.warningLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] ", "Warning: The size of data for the column '" + targetColumn.GetColumnName() + "' with size '" + text.Length + "' is too large and " + (truncated ? "is" : "may be") + " truncated to '" + targetColumn.GetColumnSize() + "'.", "SQL ", "Bulk  ");
                                        }
                                    }
                                }

                                // With extra flag 1, a value that was too long and not truncated
                                // aborts the whole transfer. A truncated value never does.
                                if (!truncated && options.HasExtraFlag(1))
                                {
                                    throw new System.Exception("Warning: The size of string data for the column '" + targetColumn.GetColumnName() + "' with size '" + text.Length + "' is too large.");
                                }
                            }
                        }
                        else if (
                            value != null
                            && !value.Equals(System.DBNull.Value)
                            && sourceColumn.GetDataType() == BinaryDataType
                            && sourceColumn.GetIsKey()
                            )
                        {
                            // A binary key value is never shortened here. An oversized value only
                            // produces a warning, or aborts the run if extra flag 1 is set.
                            if (value is byte[])
                            {
                                ColumnInfo targetColumn = columns[offsets[col]];
                                byte[] bytes = (byte[])value;

                                if (bytes.Length > targetColumn.GetColumnSize())
                                {
                                    if (Logger != null)
                                    {
                                        if (warnedColumns == null)
                                        {
                                            warnedColumns = new bool[columns.Length];
                                        }
                                        if (!warnedColumns[col])
                                        {
                                            warnedColumns[col] = true;
                                            if (LogLevel >= DataAccessBase2.warningLogLevel)
                                            {
                                                Logger.Log(DataAccessBase2.warningLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] ", "Warning: The size of data for the column '" + targetColumn.GetColumnName() + "' with size '" + bytes.Length + "' is too large and may be truncated to '" + targetColumn.GetColumnSize() + "'.", "SQL ", "Bulk  ");
                                            }
                                        }
                                    }

                                    if (options.HasExtraFlag(1))
                                    {
                                        throw new System.Exception("Warning: The size of binary data for the column '" + targetColumn.GetColumnName() + "' with size '" + bytes.Length + "' is too large.");
                                    }
                                }
                            }
                        }

                        // Only key columns feed keyBuilder, each value followed by a '\0'
                        // separator. A null or DBNull part sets keyHasNull instead, so that row is
                        // never treated as a duplicate.
                        if (sourceColumn.GetIsKey() && keyBuilder != null)
                        {
                            if (value != null && !value.Equals(System.DBNull.Value))
                            {
                                keyBuilder.Ym(value.ToString()).Ym('\0');
                            }
                            else
                            {
                                keyHasNull = true;
                            }
                        }

                        if (Logger != null && LogLevel >= DataAccessBase2.debugLogLevel)
                        {
                            if (parameterLog == null)
                            {
                                parameterLog = new SqlTextBuilder();
                            }
                            else
                            {
                                parameterLog.Ym(", ");
                            }
                            parameterLog.Ym(ErrorMessages2.FormatMessage("[Parameter Column:{0}, DataType:{1}, Value:{2}]", sourceColumn.GetColumnAlias(), sourceColumn.GetDataType(), value != null ? value : "<NULL>"));
                        }
                        // The same rowValues array is reused for every row. This is why duplicates
                        // store a clone and why AddRow must copy the values into the table.
                        rowValues[valueIndex] = value;
                        valueIndex += 1;
                    }

                    // Extracting the maximum time value.
                    if (timestampIndex > -1)
                    {
                        object timeValue = null;
                        try
                        {
                            // If the time value cannot be read, the error is logged at debug level
                            // and the row continues with a null time value.
                            timeValue = source.GetValue(timestampIndex);
                        }
                        catch (System.Exception ex)
                        {
                            if (Logger != null && LogLevel >= DataAccessBase2.debugLogLevel)
                            {
                                Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] ", StringUtil.qD(ex), "SQL ", "Bulk  ");
                            }
                        }

                        object maxValue = null;
                        // FlexibleDateTime values are kept, DateTime values are wrapped in
                        // FlexibleDateTime, and any other value is passed on unchanged.
                        if (timeValue is FlexibleDateTime)
                        {
                            maxValue = (FlexibleDateTime)timeValue;
                        }
                        else if (timeValue is System.DateTime)
                        {
                            maxValue = new FlexibleDateTime((System.DateTime)timeValue);
                        }
                        else
                        {
                            maxValue = timeValue;
                        }

                        if (maxValue == null)
                        {
                            if (Logger != null && LogLevel >= DataAccessBase2.debugLogLevel)
                            {
                                Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] ", "Can not collect the max time value from the invalid time check column.", "SQL ", "Bulk  ");
                            }
                        }

                        // Every row's time value is handed to the accumulator, including null.
                        result.Accumulate(maxValue);
                    }

                    // Checks duplication. A row with a null key part is never a duplicate.
                    if (keyBuilder != null && keyBuilder.U() > 0)
                    {
                        // The key is read before keyBuilder.C(0) is called, and the duplicate test
                        // uses only rows whose key has no null part.
                        string key = keyBuilder.ToString();
                        keyBuilder.C(0);
                        if (!keyHasNull && RowCache.ContainsKey(key))
                        {
                            // The duplicate is not written or counted. rowCount is lowered again,
                            // so page and transaction boundaries count only rows that are kept.
                            rowCount -= 1;
                            // The cache entry is replaced by a shallow copy of this row's values.
                            // Entries that are not null therefore mark keys seen more than once
                            // and hold the values of the latest repeat.
                            RowCache.Put(key, rowValues.Clone());
                            if (Logger != null && LogLevel >= DataAccessBase2.warningLogLevel)
                            {
                                Logger.Log(DataAccessBase2.warningLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] ", "The current row with key = '" + key + "' is a duplicate.", "SQL ", "Bulk  ");
                            }

                            continue;
                        }
                        else if (!keyHasNull)
                        {
                            // The first occurrence of a key is stored with a null value and the
                            // row continues to be written.
                            RowCache.Put(key, null);
                        }
                    }

                    // Buffers the row or executes it directly.
                    if (options.Visible)
                    {
                        // In buffered mode, the row only enters the DataTable here and reaches the
                        // database at the next flush.
                        AddRow(table, rowValues);
                    }
                    else
                    {
                        // In direct mode, each row is executed at once, and its affected count is
                        // merged into the result.
                        result.Merge(ExecuteRow(command, rowValues));
                    }

                    // Increases cancellation value.
                    if (options.Prefix != null)
                    {
                        // The counter under options.Prefix increases once for each row kept.
                        // Skipped duplicates and rows that fail do not count.
                        EntryCache.AddToCounter(options.Prefix, 1);
                    }

                    if (Logger != null && LogLevel >= DataAccessBase2.debugLogLevel)
                    {
                        Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] ", ErrorMessages2.FormatMessage("Prepared Parameters: {0}.", parameterLog.ToString()), "SQL ", "Bulk  ");
                    }

                    // With PageSize 500, flushes happen at rows 500 and 1000, and the final flush
                    // after the loop writes the remainder. If PageSize is 0 or less, everything is
                    // flushed once at the end.
                    if (options.Visible && pageSize > 0 && rowCount % pageSize == 0)
                    {
                        long commitStart = Clock.x();
                        result.Merge(FlushBatch(adapter, transaction, table));
                        now = Clock.x();
                        commitTime = now - commitStart;
                        // lastStamp is moved past the flush so that commit time is not counted
                        // again as processing time.
                        lastStamp = now;

                        if (Logger != null)
                        {
                            Logger.Log(2, "[ |Q-Id]\t[SQL |Bulk  ] ", rowCount + " rows are committed. Elapsed time: " + (nextTime + processTime + commitTime) + "ms, Next time: " + nextTime + "ms, Process time: " + processTime + "ms, Commit time: " + commitTime + "ms", "SQL ", "Bulk  ");
                        }

                        totalNextTime += nextTime;
                        totalProcessTime += processTime;
                        totalCommitTime += commitTime;
                        nextTime = 0;
                        processTime = 0;
                    }

                    // The commit comes after the page flush in the same iteration, so buffered
                    // rows are inside the transaction before it commits. For example, with
                    // PageSize 500 and transaction size 1000, the flush at row 1000 runs first and
                    // then the commit.
                    if (options.Enabled && transactionSize > 0 && rowCount % transactionSize == 0)
                    {
                        CommitTransaction(ref transaction);
                        if (Logger != null && LogLevel >= DataAccessBase2.debugLogLevel)
                        {
                            Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] ", ErrorMessages2.FormatMessage("Ended transaction"), "SQL ", "Bulk  ");
                        }
                    }

                    now = Clock.x();
                    // Closes this row's processing interval, and the next call to Next is timed
                    // from here.
                    processTime += now - lastStamp;
                    lastStamp = now;
                }

                // Flushes any rows still buffered in the table. The table may be empty when the
                // row count is an exact multiple of the page size.
                if (options.Visible)
                {
                    long commitStart = Clock.x();
                    result.Merge(FlushBatch(adapter, transaction, table));
                    now = Clock.x();
                    commitTime = now - commitStart;

                    if (Logger != null)
                    {
                        Logger.Log(2, "[ |Q-Id]\t[SQL |Bulk  ] ", rowCount + " rows are committed. Elapsed time: " + (nextTime + processTime + commitTime) + "ms, Next time: " + nextTime + "ms, Process time: " + processTime + "ms, Commit time: " + commitTime + "ms", "SQL ", "Bulk  ");
                    }

                    totalNextTime += nextTime;
                    totalProcessTime += processTime;
                    totalCommitTime += commitTime;
                }

                if (options.Enabled)
                {
                    // Commits the last partial group. If the last row already triggered a commit,
                    // transaction is null and nothing happens.
                    CommitTransaction(ref transaction);
                }

                if (Logger != null)
                {
                    Logger.Log(2, "[ |Q-Id]\t[SQL |Bulk  ] ", "The transfer is finished. Elapsed time: " + (totalNextTime + totalProcessTime + totalCommitTime) + "ms, Next time: " + totalNextTime + "ms, Process time: " + totalProcessTime + "ms, Commit time: " + totalCommitTime + "ms", "SQL ", "Bulk  ");
                }
            }
            catch (System.Exception ex)
            {
                SqlTextBuilder message = new SqlTextBuilder();
                // The message starts with Session.M() when StringUtil.Xh returns false for it.
                // Otherwise it starts with the failing row number and the exception text.
                if (!StringUtil.Xh(this.Session.M()))
                {
                    message.Ym(this.Session.M()).Ym(Environment.NewLine);
                }
                else
                {
                    message.Ym("Failed to cache row [").Ym(rowCount).Ym("] ").Ym(StringUtil.qD(ex)).Ym(Environment.NewLine);
                }
                message.Ym("StackTrace:\r\n").Ym(StringUtil.qw(ex));
                // result.Error is built before the rollback is tried, so a rollback failure is
                // added to the logged message but not to the exception that is thrown.
                result.Error = new System.Exception(message.ToString(), ex);
                if (options.Enabled)
                {
                    try
                    {
                        RollbackTransaction(ref transaction);
                    }
                    catch (System.Exception rollbackError)
                    {
                        message.Ym("Failed to rollback transaction ").Ym(StringUtil.qD(rollbackError)).Ym(Environment.NewLine);
                    }
                }
                if (Logger != null)
                {
                    Logger.Log(0, "[ |Q-Id]\t[SQL |Bulk  ] ", message.ToString(), "SQL ", "Bulk  ");
                }
                // The partial result is discarded and the caller receives the wrapped exception,
                // with the original exception as its inner exception.
                throw result.Error;
            }
            finally
            {
                // The DataTable and the adapter are disposed on both the success and the failure
                // path, so neither can be reused after WriteRows.
                table.Dispose();
                this.Session.DisposeAdapter(adapter);
            }

            AggregateAccumulator returnValue = result;

            return returnValue;
        }

        /// <summary>
        /// This method will prepare the destination command.
        /// </summary>
        /// <param name="table">The destination virtual table.</param>
        /// <param name="columns">The table's columns to be appended.</param>
        /// <param name="offsets">The fields to be appended.</param>
        /// <param name="dataTable">The destination data table.</param>
        /// <param name="options">The bulk options.</param>
        /// <returns>Returns the command of the current connection which having prepared the specified SQL statement and the destination table.</returns>
        protected internal virtual DbCommand CreateInsertCommand(SqlTable table, ColumnInfo[] columns, int[] offsets, out DataTable dataTable, ImportOptions options)
        {
            // The SQL text comes from the subclass. The parameters created below must match its
            // placeholders in both order and naming.
            string commandText = this.BuildCommandText(table, columns, offsets, options);
            if (this.Logger != null)
            {
                this.Logger.Log(4, "[ |Q-Id]\t[EXEC|Orignl] ", "Preparing statement: [" + commandText + "].", "EXEC", "Orignl");
            }

            RebuildOptions rebuildOptions = this.Session.CreateRebuildOptions();
            DbCommand command = this.Session.GetDbConnection().CreateCommand();
            command.CommandText = commandText;
            // UpdateRowSource.None stops adapter.Update from writing command results back into the
            // buffered rows, which are cleared after each flush anyway.
            command.UpdatedRowSource = UpdateRowSource.None;
            dataTable = new DataTable();

            // The session's GetTable3().x field chooses between the bare names p1, p2 and so on,
            // and names formatted by SqlValueExpression for the session's rebuild options.
            bool plainNames = this.Session.GetTable3().x;

            // Parameter names use the column's position rather than a running count, so skipped
            // positions leave gaps. For example, offsets {0, -1, 2} produce p1 and p3.
            for (int index = 0; index < columns.Length; index++)
            {
                if (offsets[index] == -1)
                {
                    continue;
                }

                ColumnInfo column = columns[offsets[index]];
                DbParameter parameter = command.CreateParameter();
                // Setting SourceColumn to the column name lets adapter.Update bind each DataTable
                // column to its parameter by name.
                parameter.SourceColumn = column.GetColumnName();
                parameter.ParameterName = plainNames ? ("p" + (index + 1)) : new SqlValueExpression("@p" + (index + 1)).GetValueAsNamedParameter(rebuildOptions);

                command.Parameters.Add(parameter);

                // DataTable columns are added in the same order as the parameters and typed as
                // object, so AddRow can pass rowValues positionally without any type coercion.
                dataTable.Columns.Add(new DataColumn(column.GetColumnName(), typeof(object)));
            }

            DbCommand returnValue = command;
            return returnValue;
        }

        /// <summary>
        /// It will add a new row to the destination data table.
        /// </summary>
        /// <param name="table">The destination data table.</param>
        /// <param name="values">The data to be added.</param>
        protected internal virtual void AddRow(DataTable table, object[] values)
        {
            // DataRowCollection.Add copies the array's values into a new row, which is why the
            // caller can reuse the array for the next row.
            table.Rows.Add(values);
        }

        /// <summary>
        /// It will commit the buffered data to the database.
        /// </summary>
        /// <param name="adapter">The data adapter holding the insert command.</param>
        /// <param name="transaction">A transaction instance.</param>
        /// <param name="table">The destination data table.</param>
        /// <returns>Returns the count of affected rows.</returns>
        protected internal virtual AggregateAccumulator FlushBatch(DbDataAdapter adapter, DbTransaction transaction, DataTable table)
        {
            AggregateAccumulator result = new AggregateAccumulator();
            try
            {
                // adapter.Update runs the insert command for each added row in the table and
                // returns the number of rows it affected.
                result.Count = adapter.Update(table);
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                // Rows are cleared even when Update throws, so every flush starts from an empty
                // table.
                table.Rows.Clear();
            }

            AggregateAccumulator returnValue = result;
            return returnValue;
        }

        /// <summary>
        /// This method will create a new transaction instance by the current connection.
        /// </summary>
        /// <returns>Returns the new transaction.</returns>
        protected internal DbTransaction BeginTransaction2()
        {
            // The transaction is opened on the session's connection. WriteRows attaches it to the
            // insert command.
            DbTransaction transaction = this.Session.GetDbConnection().BeginTransaction();

            return transaction;
        }

        /// <summary>
        /// This will commit the exists transaction instance.
        /// </summary>
        /// <param name="transaction">A transaction instance.</param>
        protected internal void CommitTransaction(ref DbTransaction transaction)
        {
            // Does nothing when no transaction is open. Setting the caller's variable to null
            // afterwards makes WriteRows open a new transaction on the next row.
            if (transaction != null)
            {
                transaction.Commit();

                transaction.Dispose();
            }

            transaction = null;
        }

        /// <summary>
        /// This will roll-back the exists transaction instance.
        /// </summary>
        /// <param name="transaction">A transaction instance.</param>
        protected internal void RollbackTransaction(ref DbTransaction transaction)
        {
            // Like CommitTransaction, this leaves the caller's variable null. If Rollback throws,
            // neither Dispose nor the reset to null runs.
            if (transaction != null)
            {
                transaction.Rollback();

                transaction.Dispose();
            }

            transaction = null;
        }

        /// <summary>
        /// This method will return the time column if have specified.
        /// </summary>
        /// <param name="columns">The columns to be checked whether contains the specified extra column.</param>
        /// <param name="columnName">The name of the time column.</param>
        /// <param name="ignoreCase">The flag passed on to the column name lookup.</param>
        /// <returns>Returns the index of the time column (or -1) and its data type.</returns>
        protected internal int[] ResolveTimestampColumn(ColumnInfo[] columns, string columnName, bool ignoreCase)
        {
            // The result holds the column index, or -1, and the data type, or -1. When columnName
            // is null, the result is {-1, -1}.
            int[] info = new int[] { -1, -1 };
            if (columnName != null)
            {
                info[0] = TableSql.FindColumnIndex(columns, columnName, ignoreCase);
                if (info[0] > -1)
                {
                    int dataType = columns[info[0]].GetDataType();
                    info[1] = dataType;
                    // A found column that is not a date, datetime, timestamp or datetimeoffset
                    // type is logged and its index reset to -1. For example, a match at index 3
                    // with a string type returns {-1, the string type code}.
                    if (!(dataType == DateTimeDataType || dataType == DateDataType || dataType == TimestampDataType || dataType == DateTimeOffsetDataType))
                    {
                        if (this.Logger != null)
                        {
                            this.Logger.Log(DataAccessBase2.warningLogLevel, "[ |Q-Id]\t[SQL |Transc] ", "Unable to check timestamp value of the '" + columnName + "' column. It is not a valid datetime field.", "SQL ", "Transc");
                        }
                        info[0] = -1;
                    }
                }
            }

            int[] returnValue = info;
            return returnValue;
        }

        /// <summary>
        /// Gets the cached rows keyed by their key values.
        /// </summary>
        /// <returns>Returns the cached rows.</returns>
        protected internal TypedHashtable<string, object> GetRowCache()
        {
            // Returns the cache from the latest WriteRows run, or null before any run. Keys whose
            // value is not null are the ones that had duplicates.
            TypedHashtable<string, object> cache = this.RowCache;
            return cache;
        }

        /// <summary>
        /// Fallback conversion for columns without a converter, driven by the source column's type.
        /// Scan flag 4 replaces the default of 0 passed to the session with
        /// DataAccessBase2.nullDateReplacement.
        /// </summary>
        protected internal object ConvertValue(object value, ColumnInfo column, ImportOptions options)
        {
            int nullReplacement = 0;
            if (options.HasScanFlag(4))
            {
                nullReplacement = DataAccessBase2.nullDateReplacement;
            }
            object converted = Session.ConvertParameterValue(value, column.GetDataType(), nullReplacement);
            return converted;
        }

        /// <summary>
        /// Executes the prepard SQL command
        /// </summary>
        /// <param name="command">The prepard SQL command.</param>
        /// <param name="values">The command data.</param>
        /// <returns>Returns the affected rows</returns>
        protected internal AggregateAccumulator ExecuteRow(DbCommand command, object[] values)
        {
            // Values are assigned to parameters by position, so values must follow the order in
            // which CreateInsertCommand added the parameters.
            for (int index = 0; index < values.Length; index++)
            {
                command.Parameters[index].Value = values[index];
            }
            AggregateAccumulator result = new AggregateAccumulator();
            // The command runs on whatever transaction was attached in WriteRows, and the affected
            // count becomes the result's Count.
            result.Count = command.ExecuteNonQuery();
            AggregateAccumulator returnValue = result;
            return returnValue;
        }

        /// <summary>
        /// Checks wherher the columns have designated key columns.
        /// </summary>
        /// <param name="columns">The columns to be check.</param>
        /// <returns>
        /// Returns <c>true</c> if those columns contains any key; otherwise, <c>false</c>.
        /// </returns>
        private bool HasKeyColumn(ColumnInfo[] columns)
        {
            // A null array or an array without key columns gives false. The loop stops at the
            // first key column found.
            if (columns != null)
            {
                for (int index = 0; index < columns.Length; index++)
                {
                    if (columns[index].GetIsKey())
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
