/*
 * Writes result-set rows with an upsert command that the context prepares. WriteRows follows the
 * same locking, options cloning and transfer hooks as the insert strategy. PrepareCommand is
 * overridden to return Context.PrepareUpsertCommand's command and DataTable, so BuildStatement is
 * never called and returns null. AddRow hands each row to Context.SetUpsertParameters instead of
 * adding it to the DataTable.
 */
using System.Data;
using System.Data.Common;
using System.Threading;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Upsert mode strategy.
    /// </summary>
	internal sealed class UpsertStrategy : BulkWriteStrategy
	{
		public UpsertStrategy(DataAccessBase3 context, ILogger logger) : base(context, logger)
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
					Monitor.Enter(connection, ref lockTaken);
					command = PrepareCommand(table, resultSet.GetMetadata(), out var dataTable);
					ParseOptions writeOptions = options.Clone();
					// A zero commit interval means that, with transactions enabled, there is a
					// single commit after the last row.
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
			return null;
		}

		protected internal override DbCommand PrepareCommand(SqlTable table, ColumnInfo[] columns, out DataTable dataTable)
		{
			if (Logger != null)
			{
				Logger.Log(4, "", "Preparing upsert statement.");
			}
			return Context.PrepareUpsertCommand(table, columns, out dataTable);
		}

		/// <summary>
		/// WriteBatch calls this only when options.AllowEmpty is set; otherwise rows go through
		/// ExecuteRow.
		/// </summary>
		protected internal override void AddRow(DataTable table, ColumnInfo[] columns, object[] values)
		{
			Context.SetUpsertParameters(table, columns, values);
		}
	}
}
