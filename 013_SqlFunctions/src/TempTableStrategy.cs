/*
 * Loads rows into a temporary copy of the target table and then merges them into the target.
 * WriteRows creates the temporary table next to the target with a fixed name suffix, fills it
 * through the inherited PrepareCommand and WriteBatch, and calls MergeIntoTable, all while holding
 * a lock on the connection object. Once the temporary table exists it is dropped in every case; a
 * failed drop is only logged, while transfer failures are logged and rethrown. A negative Limit
 * becomes MaxLength * 500, so with a batch size of 100 and transactions enabled, commits happen
 * every 50,000 rows.
 */
using System;
using System.Data.Common;
using System.Threading;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Temporary table mode strategy.
    /// </summary>
    internal sealed class TempTableStrategy : BulkWriteStrategy
    {
        public TempTableStrategy(DataAccessBase3 context, ILogger logger) : base(context, logger)
        {
        }

        public override ResultAccumulator WriteRows(IResultSet resultSet, SqlTable table, ColumnInfo[] targetColumns, ParseOptions options)
        {
            ResultAccumulator result = null;
            DbCommand command = null;
            SqlTable tempTable = null;
            try
            {
                if (Logger != null)
                {
                    Logger.Log(DataAccessBase3.InfoLogLevel, "[Temporary Table Mode] ", "Begin to transfer rows into the table {0}.", table.GetFullName('[', ']'));
                }
                object connection = Context.GetConnection();
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(connection, ref lockTaken);
                    // The name shares the target's catalog and schema; CreateTempTable returns the
                    // table actually created, which replaces this one.
                    tempTable = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName() + "_evdefen_temporary_table");
                    tempTable = Context.CreateTempTable(table, tempTable, true);
                    if (Logger != null)
                    {
                        Logger.Log(DataAccessBase3.InfoLogLevel, "[Temporary Table Mode] ", "The temporary table {0} was created. ", tempTable.GetFullName('[', ']'));
                    }
                    // The insert targets the temporary table, so rows reach the real table only
                    // through MergeIntoTable.
                    command = PrepareCommand(tempTable, resultSet.GetMetadata(), out var dataTable);
                    ParseOptions writeOptions = options.Clone();
                    if (writeOptions.Limit < 0)
                    {
                        writeOptions.Limit = writeOptions.MaxLength * 500;
                    }
                    try
                    {
                        // The transfer hooks wrap the temporary table, not the target.
                        Context.OnEndTransfer(tempTable);
                        result = WriteBatch(command, dataTable, resultSet, targetColumns, writeOptions);
                    }
                    finally
                    {
                        Context.OnBeginTransfer(tempTable);
                    }
                    if (Logger != null)
                    {
                        Logger.Log(DataAccessBase3.InfoLogLevel, "[Temporary Table Mode] ", "{0} row(s) is inserted into the temporary table {1}", (result == null) ? "0" : result.Count.ToString(), tempTable.GetFullName('[', ']'));
                    }
                    // Runs after WriteBatch has committed its own transactions; options.Enabled
                    // decides whether the merge gets a transaction of its own.
                    MergeIntoTable(tempTable, table, options.Enabled);
                    if (Logger != null)
                    {
                        Logger.Log(DataAccessBase3.InfoLogLevel, "[Temporary Table Mode] ", "Merge rows from table {0} to {1}", tempTable.GetFullName('[', ']'), table.GetFullName('[', ']'));
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(connection);
                    }
                }
                // The count logged is the one WriteBatch returned for the temporary table, not a
                // count from the merge.
                if (Logger != null)
                {
                    Logger.Log(DataAccessBase3.InfoLogLevel, "[Temporary Table Mode] ", "{0} row(s) is inserted/updated into the table {1}.", (result == null) ? "0" : result.Count.ToString(), table.GetFullName('[', ']'));
                }
            }
            catch (Exception ex)
            {
                if (Logger != null)
                {
                    Logger.Log(DataAccessBase3.InfoLogLevel, "[Temporary Table Mode] ", "Unable to transfer rows. " + Utilities.GetExceptionMessage(ex));
                }
                throw;
            }
            finally
            {
                // tempTable is set before CreateTempTable runs, so a drop is also attempted when
                // CreateTempTable itself throws.
                if (tempTable != null)
                {
                    try
                    {
                        SqlTableOps.DropTable(Context, tempTable);
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase3.InfoLogLevel, "[Temporary Table Mode] ", "The temporary table {0} is deleted.", tempTable.GetFullName('[', ']'));
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase3.WarningLogLevel, "[Temporary Table Mode] ", "Unable to delete the temporary table: {0}. Error: {1}", tempTable.GetFullName('[', ']'), Utilities.GetExceptionMessage(ex));
                        }
                    }
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            if (result == null)
            {
                result = new ResultAccumulator();
            }
            return result;
        }

        protected internal override string BuildStatement(SqlTable table, ColumnInfo[] columns)
        {
            SqlCollection<SqlColumn> sqlColumns = new SqlCollection<SqlColumn>();
            for (int i = 0; i < columns.Length; i++)
            {
                sqlColumns.Add(new SqlGeneralColumn(columns[i].GetColumnAlias(), new SqlValueExpression("@p" + (i + 1))));
            }
            SqlInsertStatement statement = new SqlInsertStatement((Dialect)null);
            statement.SetTable(table);
            statement.SetColumns(sqlColumns);
            return Context.BuildSqlText(statement);
        }

        /// <summary>
        /// Copies the temporary table's rows into the target through the context, optionally inside
        /// a context-level transaction. On failure it rolls back and rethrows the merge error, and
        /// a failed rollback is logged rather than thrown so the original exception is not lost.
        /// </summary>
        private void MergeIntoTable(SqlTable tempTable, SqlTable table, bool useTransaction)
        {
            if (useTransaction)
            {
                Context.BeginTransaction();
            }
            try
            {
                Context.MergeTableData(tempTable, table);
                if (useTransaction)
                {
                    Context.CommitTransaction();
                }
            }
            catch (Exception)
            {
                if (useTransaction)
                {
                    try
                    {
                        Context.RollbackTransaction();
                    }
                    catch (Exception rollbackEx)
                    {
                        if (Logger != null)
                        {
                            Logger.Log(DataAccessBase3.ErrorLogLevel, "", "Unable to rollback transaction. Error: " + Utilities.GetExceptionMessage(rollbackEx));
                        }
                    }
                }
                throw;
            }
        }
    }
}
