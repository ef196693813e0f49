/*
 * Writes result-set rows into a table with a parameterized INSERT built from the column aliases.
 * WriteRows locks the connection object, prepares the command and runs WriteBatch on a cloned
 * options object. It calls the context's OnEndTransfer before the batch and OnBeginTransfer
 * afterwards, even on failure. A negative Limit becomes 0, so when transactions are enabled they
 * are committed only once at the end.
 */
using System.Data.Common;
using System.Threading;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Insert mode strategy.
    /// </summary>
    internal sealed class InsertStrategy : BulkWriteStrategy
    {
        public InsertStrategy(DataAccessBase3 context, ILogger logger) : base(context, logger)
        {
        }

        public override ResultAccumulator WriteRows(IResultSet resultSet, SqlTable table, ColumnInfo[] targetColumns, ParseOptions options)
        {
            ResultAccumulator result;
            DbCommand command = null;
            try
            {
                object connection = Context.GetConnection();
                bool lockTaken = false;
                try
                {
                    // The lock is held for the whole transfer, so other code locking the same
                    // connection object waits until it ends.
                    Monitor.Enter(connection, ref lockTaken);
                    command = PrepareCommand(table, resultSet.GetMetadata(), out var dataTable);
                    // The clone keeps the Limit adjustment from changing the caller's options.
                    ParseOptions writeOptions = options.Clone();
                    if (writeOptions.Limit < 0)
                    {
                        writeOptions.Limit = 0;
                    }
                    try
                    {
                        Context.OnEndTransfer(table);
                        result = WriteBatch(command, dataTable, resultSet, targetColumns, writeOptions);
                    }
                    finally
                    {
                        Context.OnBeginTransfer(table);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(connection);
                    }
                }
            }
            finally
            {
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
    }
}
