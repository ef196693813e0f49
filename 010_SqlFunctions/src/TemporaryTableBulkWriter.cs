/*
 * Loads rows from an IResultSet into a SQL table through four BulkWriter subclasses that differ in
 * where the rows land first. InsertBulkWriter writes straight into the target, and
 * UpsertBulkWriter writes through an upsert command and row setter supplied by the session. The
 * two temporary-table writers fill a side table named after the target, then merge it into the
 * target or copy or rename it into place. Every Execute locks the session's connection object,
 * builds a command and brackets WriteRows with OnTableDropped and OnTableCreated. The three
 * writers that call Session.GetFeatureHandler keep the handler in a field, and their FlushBatch
 * uses it in place of the base flush. A null result is replaced by an empty AggregateAccumulator
 * before Execute returns.
 */
using System;
using System.Data.Common;
using System.Data;
using EvdeFen.Sql;
using System.Threading;

namespace SqlFunctions
{

    /// <summary>
    /// Fills a side table in the target's catalog and schema, merges it into the target with
    /// Session.MergeTable, and drops the side table whether or not the load succeeded.
    /// </summary>
    internal sealed class TemporaryTableBulkWriter : BulkWriter
    {
        /// <summary>
        /// Assigned in Execute from Session.GetFeatureHandler() and read by FlushBatch; while it is
        /// null, batches go through the base FlushBatch.
        /// </summary>
        private ITableBinder binder;
        public TemporaryTableBulkWriter(DataAccessBase2 session, ILogger logger, int mode) : base(session, logger, mode)
        {
        }
        /// <summary>
        /// Runs the whole load under the connection lock: build the side table, write all rows into
        /// it, then merge. The side table is dropped in the outer finally after the lock is
        /// released. Any exception is logged and rethrown unchanged.
        /// </summary>
        public override AggregateAccumulator Execute(IResultSet source, SqlTable table, ColumnInfo[] columns, int[] mapping, ImportOptions options)
        {
            AggregateAccumulator result = null;
            DbCommand command = null;
            SqlTable tempTable = null;
            DataTable parameters;
            try
            {
                if (Logger != null)
                {
                    // The string array holds the message value first and then the two tags,
                    // matching {0} in the message and {1}/{2} in the prefix; messages with two
                    // values move the prefix to {2}/{3}.
                    Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Begin to transfer rows into the table {0}.", new string[] { table.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                }
                // The connection object is the lock, so other code that locks the same object
                // waits until this load and merge finish; the finally below always releases it.
                object connection = Session.GetDbConnection();
                Monitor.Enter(connection);
                try
                {
                    // The side table name is the target name, an underscore and this suffix, e.g.
                    // target Orders with Culture "tmp" gives Orders_tmp. When StringUtil.Xh
                    // reports true for the suffix, the fixed default suffix is used instead.
                    string suffix = options.Culture;
                    if (StringUtil.Xh(suffix))
                    {
                        suffix = "evdefen_temporary_table";
                    }
                    tempTable = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName() + "_" + suffix);
                    // With ReadOnly set, the side table is shaped from the source's own metadata
                    // and every source column is written in order. Otherwise it is derived from
                    // the target and only the caller's mapped columns are written.
                    if (options.ReadOnly)
                    {
                        tempTable = this.RecreateTemporaryTable(tempTable, source.GetMetadata(), options.Version);
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created. ", new string[] { tempTable.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                        }
                        // The identity mapping sends source column i to parameter i, so all source
                        // columns are inserted; CreateIdentityMapping is called again for
                        // WriteRows so both calls see the same one-to-one mapping.
                        command = CreateInsertCommand(tempTable, source.GetMetadata(), CreateIdentityMapping(source.GetMetadata()), out parameters, options);
                        ImportOptions batchOptions = options.Clone();
                        // Only a negative timeout is replaced, and only on the clone. It becomes
                        // PageSize × 500, e.g. a page size of 1000 gives 500000. A zero or
                        // positive timeout passes through unchanged.
                        if (batchOptions.Timeout < 0)
                        {
                            batchOptions.Timeout = batchOptions.PageSize * 500;
                        }
                        // When the session returns a handler, it is given the side table and the
                        // source metadata before any rows are written, and FlushBatch then routes
                        // every batch through it.
                        this.binder = Session.GetFeatureHandler();
                        if ((this.binder) != null)
                        {
                            this.binder.DN(tempTable);
                            this.binder.Dt(source.GetMetadata());
                            if (Logger != null)
                            {
                                Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[] { this.binder.Dk(), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                            }
                        }
                        try
                        {
                            // OnTableDropped is called before writing and OnTableCreated in the
                            // finally, so the second call happens even when WriteRows throws.
                            Session.OnTableDropped(tempTable);
                            result = WriteRows(command, parameters, source, source.GetMetadata(), CreateIdentityMapping(source.GetMetadata()), batchOptions);
                        }
                        finally
                        {
                            Session.OnTableCreated(tempTable);
                        }
                    }
                    else
                    {
                        // The session derives the side table from the target, passing true as its
                        // third argument; the returned table replaces the name-only one built
                        // above.
                        tempTable = Session.CreateTempTable(table, tempTable, true);
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created. ", new string[] { tempTable.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                        }
                        // Here the caller's columns and mapping drive both the insert command and
                        // WriteRows, so unmapped (-1) entries are left out of the side table
                        // insert.
                        command = CreateInsertCommand(tempTable, columns, mapping, out parameters, options);
                        ImportOptions batchOptions = options.Clone();
                        if (batchOptions.Timeout < 0)
                        {
                            batchOptions.Timeout = batchOptions.PageSize * 500;
                        }
                        this.binder = Session.GetFeatureHandler();
                        if ((this.binder) != null)
                        {
                            this.binder.DN(tempTable);
                            // The handler gets only the mapped columns, selected by
                            // TableSql.SelectColumns, to match the insert command built above.
                            this.binder.Dt(TableSql.SelectColumns(columns, mapping));
                            if (Logger != null)
                            {
                                Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[] { this.binder.Dk(), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                            }
                        }
                        try
                        {
                            Session.OnTableDropped(tempTable);
                            result = WriteRows(command, parameters, source, columns, mapping, batchOptions);
                        }
                        finally
                        {
                            Session.OnTableCreated(tempTable);
                        }
                    }
                    if (Logger != null)
                    {
                        // result can still be null here if WriteRows returned null, so the count
                        // falls back to "0" rather than dereferencing it.
                        Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "{0} row(s) is inserted into the temporary table {1}", new string[] { (result == null) ? "0" : result.Count.ToString(), tempTable.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    }
                    // The merge runs while the lock is still held, so no other user of the
                    // connection sees the side table half merged; options.Enabled decides whether
                    // it is wrapped in a transaction.
                    this.MergeIntoTarget(tempTable, table, options.Enabled);
                    if (Logger != null)
                    {
                        Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "Merge rows from table {0} to {1}", new string[] { tempTable.GetFullName('[', ']'), table.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    }
                }
                finally
                {
                    Monitor.Exit(connection);
                }
                if (Logger != null)
                {
                    Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "{0} row(s) is inserted/updated into the table {1}.", new string[] { (result == null) ? "0" : result.Count.ToString(), table.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                }
            }
            catch (Exception ex)
            {
                if (Logger != null)
                {
                    Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] [Temporary Table Mode] ", "Unable to transfer rows. " + StringUtil.qD(ex), "SQL ", "Bulk  ");
                }
                // A bare throw keeps the original stack trace; the finally below still drops the
                // side table and disposes the command first.
                throw;
            }
            finally
            {
                // tempTable is non-null once its name has been built inside the lock, so the drop
                // runs after success and after a failure alike. A failed drop is logged as a
                // warning and does not replace the exception or result.
                if (tempTable != null)
                {
                    try
                    {
                        TableSql.DropTable(Session, tempTable);
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} is deleted.", new string[] { tempTable.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                        }
                    }
                    catch (Exception dropError)
                    {
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase2.warningLogLevel, "[ |Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "Unable to delete the temporary table: {0}. Error: {1}", new string[] { tempTable.GetFullName('[', ']'), StringUtil.qD(dropError), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                        }
                    }
                }
                // The command is created inside the lock but disposed here, after the drop, on
                // every path that created it.
                if (command != null)
                {
                    command.Dispose();
                }
            }
            // Callers always get an accumulator object from a normal return; a null from WriteRows
            // becomes an empty one.
            if ((result == null))
            {
                result = new AggregateAccumulator();
            }
            return result;
        }
        /// <summary>
        /// Builds an INSERT whose column list follows the mapping. Parameter names come from the
        /// position in the mapping, not from the count of kept columns.
        /// </summary>
        protected internal override string BuildCommandText(SqlTable table, ColumnInfo[] columns, int[] mapping, ImportOptions options)
        {
            SqlCollection<SqlColumn> sqlColumns = new SqlCollection<SqlColumn>();
            // mapping is indexed up to columns.Length, so it must have at least that many entries.
            for (int index = 0; (index < columns.Length); index++)
            {
                // A mapping entry of -1 marks a position that gets no target column and no
                // parameter.
                if ((mapping[index] == -1))
                {
                    continue;
                }
                // For example, mapping [2, -1, 0] yields the column of columns[2] = @p1 and the
                // column of columns[0] = @p3, and @p2 is never used.
                sqlColumns.Add(new SqlGeneralColumn(columns[mapping[index]].GetColumnName(), new SqlValueExpression("@p" + (index + 1))));
            }
            SqlInsertStatement statement = new SqlInsertStatement(null);
            statement.SetTable(table);
            statement.SetColumns(sqlColumns);
            // The session turns the statement object into SQL text, so quoting and dialect come
            // from the session rather than from this class.
            string commandText = Session.BuildSqlText(statement);
            return commandText;
        }
        /// <summary>
        /// Flushes one batch of buffered rows. With no handler the base adapter path is used.
        /// Otherwise the handler receives the transaction and then the batch, and the reported
        /// count is the number of rows in the batch.
        /// </summary>
        protected internal override AggregateAccumulator FlushBatch(DbDataAdapter adapter, DbTransaction transaction, DataTable batch)
        {
            {
                if ((this.binder == null))
                {
                    return base.FlushBatch(adapter, transaction, batch);
                }
                else
                {
                    try
                    {
                        AggregateAccumulator result = new AggregateAccumulator();
                        this.binder.DY(transaction);
                        this.binder.Dj(batch);
                        // Rows.Count is read before the finally clears the table, so the count
                        // reflects the rows just sent.
                        result.Count = batch.Rows.Count;
                        return result;
                    }
                    finally
                    {
                        // The batch table is emptied on success and on failure, so the next batch
                        // starts with no leftover rows.
                        batch.Rows.Clear();
                    }
                }
            }
        }
        /// <summary>
        /// Moves the side table's rows into the target with Session.MergeTable. useTransaction
        /// comes from options.Enabled and decides whether begin, commit and rollback are issued
        /// around the merge.
        /// </summary>
        private void MergeIntoTarget(SqlTable source, SqlTable target, bool useTransaction)
        {
            if (useTransaction)
            {
                Session.BeginTransaction();
            }
            try
            {
                Session.MergeTable(source, target);
                if (useTransaction)
                {
                    Session.CommitTransaction();
                }
            }
            catch (Exception)
            {
                if (useTransaction)
                {
                    try
                    {
                        // A failed rollback is only logged at info level and swallowed, so the
                        // merge exception is the one that propagates.
                        Session.RollbackTransaction();
                    }
                    catch (Exception rollbackError)
                    {
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase2.infoLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] ", "Unable to rollback transaction. Error: " + StringUtil.qD(rollbackError), "SQL ", "Bulk  ");
                        }
                    }
                }
                // The original merge exception is rethrown whether or not a transaction was used.
                throw;
            }
        }
        /// <summary>
        /// Drops any existing table of this name, then calls SchemaHelper.J with the table, columns
        /// and version, and returns the same table object it was given.
        /// </summary>
        private SqlTable RecreateTemporaryTable(SqlTable table, ColumnInfo[] columns, int version)
        {
            {
                try
                {
                    // A drop failure, for example because the table does not yet exist, is only
                    // logged as a warning, and creation still proceeds.
                    TableSql.DropTable(Session, table);
                    if (Logger != null)
                    {
                        Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was dropped.", new string[] { table.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    }
                }
                catch (Exception)
                {
                    if (Logger != null)
                    {
                        Logger.Log(DataAccessBase2.warningLogLevel, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Unable to drop the temporary table {0}.", new string[] { table.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    }
                }
                SchemaHelper.J(table, columns, version);
                if (Logger != null)
                {
                    Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created.", new string[] { table.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                }
                return table;
            }
        }
        /// <summary>
        /// Returns [0, 1, …, n-1] for n columns, e.g. [0, 1, 2] for three, so that column i maps to
        /// itself. Zero columns give an empty array.
        /// </summary>
        private int[] CreateIdentityMapping(ColumnInfo[] columns)
        {
            int[] mapping = new int[columns.Length];
            for (int index = 0; (index < columns.Length); index++)
            {
                mapping[index] = index;
            }
            return mapping;
        }
    }
    /// <summary>
    /// Writes rows straight into the target through an upsert command and row setter supplied by
    /// the session; it uses no side table and no feature handler.
    /// </summary>
    internal sealed class UpsertBulkWriter : BulkWriter
    {
        public UpsertBulkWriter(DataAccessBase2 session, ILogger logger, int mode) : base(session, logger, mode)
        {
        }
        /// <summary>
        /// Same lock, command and notification bracket as the other writers, but exceptions are not
        /// logged here; they propagate after the command is disposed and the lock released.
        /// </summary>
        public override AggregateAccumulator Execute(IResultSet source, SqlTable table, ColumnInfo[] columns, int[] mapping, ImportOptions options)
        {
            AggregateAccumulator result = null;
            DbCommand command = null;
            DataTable parameters;
            try
            {
                object connection = Session.GetDbConnection();
                Monitor.Enter(connection);
                try
                {
                    command = CreateInsertCommand(table, columns, mapping, out parameters, options);
                    ImportOptions batchOptions = options.Clone();
                    if (batchOptions.Timeout < 0)
                    {
                        // A negative timeout becomes 0 on the clone; other values pass through
                        // unchanged.
                        batchOptions.Timeout = 0;
                    }
                    try
                    {
                        Session.OnTableDropped(table);
                        result = WriteRows(command, parameters, source, columns, mapping, batchOptions);
                    }
                    finally
                    {
                        Session.OnTableCreated(table);
                    }
                }
                finally
                {
                    Monitor.Exit(connection);
                }
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
            if ((result == null))
            {
                result = new AggregateAccumulator();
            }
            return result;
        }
        /// <summary>
        /// Returns null; the CreateInsertCommand override below builds the command without calling
        /// this method.
        /// </summary>
        protected internal override string BuildCommandText(SqlTable table, ColumnInfo[] columns, int[] mapping, ImportOptions options)
        {
            string commandText = null;
            return commandText;
        }
        /// <summary>
        /// The session prepares the command and fills the parameters table from the table and
        /// columns only. The mapping and options are not passed, and the log call uses the fixed
        /// level 4.
        /// </summary>
        protected internal override DbCommand CreateInsertCommand(SqlTable table, ColumnInfo[] columns, int[] mapping, out DataTable parameters, ImportOptions options)
        {
            if (Logger != null)
            {
                Logger.Log(4, "[ |Q-Id]\t[SQL |Transc] ", "Preparing upsert statement.", "SQL ", "Transc");
            }
            DbCommand command = Session.PrepareUpsertCommand(table, columns, out parameters);
            return command;
        }
        /// <summary>
        /// Each row's values are handed to Session.SetUpsertParameters with the parameters table,
        /// replacing the base way of adding a row.
        /// </summary>
        protected internal override void AddRow(DataTable table, object[] values)
        {
            Session.SetUpsertParameters(table, values);
        }
    }
    /// <summary>
    /// Writes rows straight into the target table, using the session's feature handler for each
    /// batch when one is available.
    /// </summary>
    internal sealed class InsertBulkWriter : BulkWriter
    {
        /// <summary>
        /// Set in Execute from Session.GetFeatureHandler() and read by FlushBatch to pick the
        /// handler path or the base path.
        /// </summary>
        private ITableBinder binder;
        public InsertBulkWriter(DataAccessBase2 session, ILogger logger, int mode) : base(session, logger, mode)
        {
        }
        /// <summary>
        /// Locks the connection, builds an insert for the mapped columns, and writes all rows
        /// directly into the target. No exception is caught here; the command is disposed and the
        /// lock released on every path.
        /// </summary>
        public override AggregateAccumulator Execute(IResultSet source, SqlTable table, ColumnInfo[] columns, int[] mapping, ImportOptions options)
        {
            AggregateAccumulator result = null;
            DbCommand command = null;
            DataTable parameters;
            try
            {
                object connection = Session.GetDbConnection();
                Monitor.Enter(connection);
                try
                {
                    command = CreateInsertCommand(table, columns, mapping, out parameters, options);
                    ImportOptions batchOptions = options.Clone();
                    if (batchOptions.Timeout < 0)
                    {
                        // A negative timeout becomes 0 on the clone; other values pass through
                        // unchanged.
                        batchOptions.Timeout = 0;
                    }
                    this.binder = Session.GetFeatureHandler();
                    if ((this.binder) != null)
                    {
                        // Unlike the temporary-table writers, the handler is pointed at the real
                        // target table.
                        this.binder.DN(table);
                        this.binder.Dt(TableSql.SelectColumns(columns, mapping));
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Insert Mode] ", "Use the BulkCopy mode to insert data to table {0}", new string[] { this.binder.Dk(), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                        }
                    }
                    try
                    {
                        Session.OnTableDropped(table);
                        result = WriteRows(command, parameters, source, columns, mapping, batchOptions);
                    }
                    finally
                    {
                        Session.OnTableCreated(table);
                    }
                }
                finally
                {
                    Monitor.Exit(connection);
                }
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
            if ((result == null))
            {
                result = new AggregateAccumulator();
            }
            return result;
        }
        protected internal override string BuildCommandText(SqlTable table, ColumnInfo[] columns, int[] mapping, ImportOptions options)
        {
            SqlCollection<SqlColumn> sqlColumns = new SqlCollection<SqlColumn>();
            for (int index = 0; (index < columns.Length); index++)
            {
                if ((mapping[index] == -1))
                {
                    continue;
                }
                sqlColumns.Add(new SqlGeneralColumn(columns[mapping[index]].GetColumnName(), new SqlValueExpression("@p" + (index + 1))));
            }
            SqlInsertStatement statement = new SqlInsertStatement(null);
            statement.SetTable(table);
            statement.SetColumns(sqlColumns);
            string commandText = Session.BuildSqlText(statement);
            return commandText;
        }
        /// <summary>
        /// The handler path sends the transaction and then the batch to the handler, returns the
        /// batch's row count, and always clears the batch.
        /// </summary>
        protected internal override AggregateAccumulator FlushBatch(DbDataAdapter adapter, DbTransaction transaction, DataTable batch)
        {
            {
                if ((this.binder == null))
                {
                    return base.FlushBatch(adapter, transaction, batch);
                }
                else
                {
                    try
                    {
                        AggregateAccumulator result = new AggregateAccumulator();
                        this.binder.DY(transaction);
                        this.binder.Dj(batch);
                        result.Count = batch.Rows.Count;
                        return result;
                    }
                    finally
                    {
                        batch.Rows.Clear();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Loads rows into a freshly created side table, then moves them into the target by copying
    /// into an existing table or renaming the side table into place, under options that can drop or
    /// clear the target first.
    /// </summary>
    internal sealed class InsertTemporaryTableBulkWriter : BulkWriter
    {
        private ITableBinder binder;
        public InsertTemporaryTableBulkWriter(DataAccessBase2 session, ILogger logger, int mode) : base(session, logger, mode)
        {
        }
        /// <summary>
        /// Unlike TemporaryTableBulkWriter, the side table drop happens inside the lock and only on
        /// the success path, after the rows have been moved. On an exception the error is logged
        /// and rethrown, and only the command is disposed.
        /// </summary>
        public override AggregateAccumulator Execute(IResultSet source, SqlTable table, ColumnInfo[] columns, int[] mapping, ImportOptions options)
        {
            AggregateAccumulator result = null;
            DbCommand command = null;
            // The name is built before the try, with the same rule as above: target name,
            // underscore and suffix, or the default suffix when StringUtil.Xh reports true.
            string suffix = options.Culture;
            if (StringUtil.Xh(suffix))
            {
                suffix = "evdefen_temporary_table";
            }
            SqlTable tempTable = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName() + "_" + suffix);
            DataTable parameters;
            try
            {
                if (Logger != null)
                {
                    Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Begin to transfer rows into the table {0}.", new string[] { table.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                }
                object connection = Session.GetDbConnection();
                Monitor.Enter(connection);
                try
                {
                    // true asks CreateTemporaryTable to drop any table with this name before
                    // creating it from the caller's columns.
                    tempTable = this.CreateTemporaryTable(tempTable, columns, true, options.Version);
                    command = CreateInsertCommand(tempTable, columns, mapping, out parameters, options);
                    ImportOptions batchOptions = options.Clone();
                    if (batchOptions.Timeout < 0)
                    {
                        // A negative timeout becomes 0 on the clone; other values pass through
                        // unchanged.
                        batchOptions.Timeout = 0;
                    }
                    this.binder = Session.GetFeatureHandler();
                    if ((this.binder) != null)
                    {
                        this.binder.DN(tempTable);
                        this.binder.Dt(TableSql.SelectColumns(columns, mapping));
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[] { this.binder.Dk(), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                        }
                    }
                    try
                    {
                        Session.OnTableDropped(tempTable);
                        result = WriteRows(command, parameters, source, columns, mapping, batchOptions);
                    }
                    finally
                    {
                        Session.OnTableCreated(tempTable);
                    }
                    if (Logger != null)
                    {
                        Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "{0} row(s) is inserted into the temporary table {1}", new string[] { (result == null) ? "0" : result.Count.ToString(), tempTable.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    }
                    // The move is given the source metadata, not the mapped columns, together with
                    // the full options, which decide the transaction and any drop or clear of the
                    // target.
                    MoveRowsToTarget(tempTable, table, source.GetMetadata(), options);
                    if (Logger != null)
                    {
                        // The count reported for the target is the side table count; the move
                        // itself reports no count.
                        Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "{0} row(s) is inserted into the table {1}.", new string[] { (result == null) ? "0" : result.Count.ToString(), table.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    }
                    // A drop failure is only logged as a warning, so a load whose rows were
                    // already moved still returns its result.
                    if (tempTable != null)
                    {
                        try
                        {
                            TableSql.DropTable(Session, tempTable);
                            if (Logger != null)
                            {
                                Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "The temporary table {0} is deleted.", new string[] { tempTable.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                            }
                        }
                        catch (Exception dropError)
                        {
                            if (Logger != null)
                            {
                                Logger.Log(DataAccessBase2.warningLogLevel, "[ |Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "Unable to delete the temporary table: {0}. Error: {1}", new string[] { tempTable.GetFullName('[', ']'), StringUtil.qD(dropError), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                            }
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(connection);
                }
            }
            catch (Exception ex)
            {
                if (Logger != null)
                {
                    Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] [Insert Temporary Table Mode] ", "Unable to transfer rows. " + StringUtil.qD(ex), "SQL ", "Bulk  ");
                }
                // A bare throw keeps the original stack trace; the finally below still disposes
                // the command.
                throw;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
            if ((result == null))
            {
                result = new AggregateAccumulator();
            }
            return result;
        }
        protected internal override string BuildCommandText(SqlTable table, ColumnInfo[] columns, int[] mapping, ImportOptions options)
        {
            SqlCollection<SqlColumn> sqlColumns = new SqlCollection<SqlColumn>();
            for (int index = 0; (index < columns.Length); index++)
            {
                if ((mapping[index] == -1))
                {
                    continue;
                }
                sqlColumns.Add(new SqlGeneralColumn(columns[mapping[index]].GetColumnName(), new SqlValueExpression("@p" + (index + 1))));
            }
            SqlInsertStatement statement = new SqlInsertStatement(null);
            statement.SetTable(table);
            statement.SetColumns(sqlColumns);
            string commandText = Session.BuildSqlText(statement);
            return commandText;
        }
        protected internal override AggregateAccumulator FlushBatch(DbDataAdapter adapter, DbTransaction transaction, DataTable batch)
        {
            {
                if ((this.binder == null))
                {
                    return base.FlushBatch(adapter, transaction, batch);
                }
                else
                {
                    try
                    {
                        AggregateAccumulator result = new AggregateAccumulator();
                        this.binder.DY(transaction);
                        this.binder.Dj(batch);
                        result.Count = batch.Rows.Count;
                        return result;
                    }
                    finally
                    {
                        batch.Rows.Clear();
                    }
                }
            }
        }
        /// <summary>
        /// When dropExisting is true, any table with this name is dropped first, and a failed drop
        /// is only logged. The table is then handed to SchemaHelper.J with the columns and version,
        /// and the same object is returned.
        /// </summary>
        private SqlTable CreateTemporaryTable(SqlTable table, ColumnInfo[] columns, bool dropExisting, int version)
        {
            {
                if (dropExisting)
                {
                    try
                    {
                        TableSql.DropTable(Session, table);
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "The temporary table {0} was dropped.", new string[] { table.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                        }
                    }
                    catch (Exception)
                    {
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase2.warningLogLevel, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Unable to drop the temporary table {0}.", new string[] { table.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                        }
                    }
                }
                SchemaHelper.J(table, columns, version);
                if (Logger != null)
                {
                    Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "The temporary table {0} was created.", new string[] { table.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                }
                return table;
            }
        }
        /// <summary>
        /// Moves rows from the side table into the target in one of three ways. It drops and
        /// recreates the target by renaming the side table, clears the target and copies into it,
        /// or copies into it as it stands. options.Enabled wraps the whole move in a transaction.
        /// </summary>
        private void MoveRowsToTarget(SqlTable source, SqlTable target, ColumnInfo[] columns, ImportOptions options)
        {
            {
                // The transaction is begun before the target's columns are read, so that read and
                // every later step share it.
                if (options.Enabled)
                {
                    Session.BeginTransaction();
                }
                ColumnInfo[] existingColumns;
                try
                {
                    // Any failure to read the target's columns is treated the same as a table with
                    // no columns, so the target counts as absent.
                    existingColumns = Session.GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName());
                }
                catch (Exception)
                {
                    existingColumns = null;
                }
                try
                {
                    // The target counts as present only when at least one column came back.
                    bool targetExists = existingColumns != null && existingColumns.Length > 0;
                    if (targetExists)
                    {
                        if ((options.HasParseFlag(1) && options.HasMatchFlag(1)))
                        {
                            // With parse flag 1 and match flag 1 an existing target is dropped and
                            // marked absent, so the rename branch below puts the side table in its
                            // place.
                            TableSql.DropTable(Session, target);
                            targetExists = false;
                            if (Logger != null)
                            {
                                Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Drop table {0}", new string[] { target.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                            }
                        }
                        else if ((options.HasParseFlag(2) && options.HasScanFlag(1)))
                        {
                            // With parse flag 2 and scan flag 1 the target's rows are cleared, but
                            // the table is kept and still receives a copy below.
                            TableSql.ClearTable(Session, target);
                            if (Logger != null)
                            {
                                Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Truncate table {0}", new string[] { target.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                            }
                        }
                    }
                    if (targetExists)
                    {
                        if (options.HasParseFlag(1))
                        {
                            // Parse flag 1 alone, without match flag 1, keeps the target and
                            // passes it to SchemaHelper.l with the source columns, its existing
                            // columns and the options before the copy.
                            SchemaHelper.l(target, columns, existingColumns, options);
                        }
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Ensure the schema for the table {0}", new string[] { target.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                        }
                        // Rows are copied from the side table into the kept target, so the side
                        // table still exists for the drop in Execute.
                        TableSql.CopyRows(Session, source, target);
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "Copy table rows from table {0} to {1}", new string[] { source.GetFullName('[', ']'), target.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                        }
                    }
                    else
                    {
                        // When the target is absent or was just dropped, the side table is renamed
                        // to the target's name instead of copying rows.
                        TableSql.RenameTable(Session, source, target);
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "Rename table {0} to {1}", new string[] { source.GetFullName('[', ']'), target.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                        }
                    }
                    if (options.Enabled)
                    {
                        Session.CommitTransaction();
                    }
                }
                catch (Exception)
                {
                    if (options.Enabled)
                    {
                        // The rollback is not guarded here, so a failing rollback replaces the
                        // original exception; otherwise the original exception is rethrown.
                        Session.RollbackTransaction();
                    }
                    throw;
                }
            }
        }
    }
}
