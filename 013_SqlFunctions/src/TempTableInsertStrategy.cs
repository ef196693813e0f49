using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Insert/Update/Upsert handler using temporary table
	/// </summary>
	internal sealed class TempTableInsertStrategy : BulkWriteStrategy
	{
		/// <summary>
		/// Log prefix for the temporary table mode
		/// </summary>
		private const string TEMP_TABLE_LMT_MODE = "[Insert Temporary Table Mode] ";

		/// <summary>
		/// Creates an instance of the <see cref="TempTableInsertStrategy"/> class
		/// </summary>
		/// <param name="plugin_connection">Plugin connection</param>
		/// <param name="logger">Logger</param>
		public TempTableInsertStrategy(DataAccessBase3 plugin_connection, ILogger logger) : base(plugin_connection, logger)
		{
		}

		/// <summary>
		/// Performs the operation between the result set and the table
		/// </summary>
		/// <param name="from">Result set</param>
		/// <param name="table">Table to manipulate</param>
		/// <param name="columns">Table columns</param>
		/// <param name="handler_option">Handler options</param>
		/// <returns>Number of affected rows</returns>
		public override ResultAccumulator WriteRows(IResultSet from, SqlTable table, ColumnInfo[] columns, ParseOptions handler_option)
		{
			// Stays null if WriteBatch throws or returns null; the end of the method substitutes
			// an empty accumulator so callers never receive null.
			ResultAccumulator ret = null;
			DbCommand insert_command = null;

			// The temporary table shares the target's catalog and schema, with a fixed suffix on
			// the name, so the later rename lands the rows in the same place.
			SqlTable temp_table = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName() + "_evdefen_temporary_table");

			try
			{
				if (Logger != null)
					Logger.Log(DataAccessBase3.InfoLogLevel, TEMP_TABLE_LMT_MODE, "Begin to transfer rows into the table {0}.", new string[] { table.GetFullName('[', ']') });

				// Prevent other thread from excecuting other prepared query while creating temporary table.
				Object sync = Context.GetConnection();
				// Creating the temporary table, writing into it and moving rows to the target all
				// happen under the connection lock, so no other thread's command runs in between.
				lock(sync)
				{
					// Create or verify the temporary table
					temp_table = CreateTemporaryTable(temp_table, from.GetMetadata(), true);

					// The statement is prepared against the temporary table, and the column list
					// comes from the result set metadata rather than from the target's columns.
					insert_command = PrepareCommand(temp_table, from.GetMetadata(), out var insert_table);

					// The options are cloned so that clamping Limit does not change the caller's
					// object, which TransferRowsToTargetTable still receives unclamped.
					var handler_option2 = handler_option.Clone();

					// A negative Limit is clamped to 0 before it reaches WriteBatch.
					if (handler_option2.Limit < 0)
						handler_option2.Limit = 0;

					try
					{
						// Prevent other thread from executing other query while excuting the prepared insert.
						Context.OnEndTransfer(temp_table);

						// OnEndTransfer runs before the batch and OnBeginTransfer runs after it,
						// even when the batch throws.
						ret = WriteBatch(insert_command, insert_table, from, columns, handler_option2);

					}
					finally
					{
						// Runs in the finally block, so the pairing with OnEndTransfer holds even
						// when WriteBatch fails.
						Context.OnBeginTransfer(temp_table);
					}

					if (Logger != null)
						Logger.Log(DataAccessBase3.InfoLogLevel, TEMP_TABLE_LMT_MODE, "{0} row(s) is inserted into the temporary table {1}", new string[] { ret == null ? "0" : "" + ret.Count, temp_table.GetFullName('[', ']') });

					// Uses the original handler_option, not the clamped copy. The same count is
					// logged before and after because the copy or rename is assumed to move every
					// row.
					TransferRowsToTargetTable(temp_table, table, from.GetMetadata(), handler_option);

					if (Logger != null)
						Logger.Log(DataAccessBase3.InfoLogLevel, TEMP_TABLE_LMT_MODE, "{0} row(s) is inserted into the table {1}.", new string[] { ret == null ? "0" : "" + ret.Count, table.GetFullName('[', ']') });

					// Drop the tempory table
					if(temp_table != null)
					{
						// A failed drop only logs a warning, because the rows are already in the
						// target. The next run drops the leftover table before creating it again.
						try {
							SqlTableOps.DropTable(Context, temp_table);

							if (Logger != null)
								Logger.Log(DataAccessBase3.InfoLogLevel, TEMP_TABLE_LMT_MODE, "The temporary table {0} is deleted.", new string[] { temp_table.GetFullName('[', ']') });
						}
						catch (Exception e)
						{
							if (Logger != null)
								Logger.Log(DataAccessBase3.WarningLogLevel, TEMP_TABLE_LMT_MODE, "Unable to delete the temporary table: {0}. Error: {1}", new string[] { temp_table.GetFullName('[', ']'), Utilities.GetExceptionMessage(e) });
						}
					}
				}
			}
			catch (Exception e)
			{
				// Logged at info level and rethrown. Nothing here drops the temporary table on
				// failure; it is cleaned up by the drop at the start of the next call.
				if (Logger != null)
					Logger.Log(DataAccessBase3.InfoLogLevel, TEMP_TABLE_LMT_MODE, "Unable to transfer rows. " + Utilities.GetExceptionMessage(e));
				throw;
			}
			finally
			{
				// Disposal happens on every path, including when preparing the command throws
				// before the assignment.
				if (insert_command != null)
					insert_command.Dispose();
			}

			if (ret == null)
				ret = new ResultAccumulator();

			return ret;
		}

		/// <summary>
		/// Generates the Insert statement
		/// </summary>
		/// <param name="table">Table for INSERT statement VALUES</param>
		/// <param name="columns">Table columns</param>
		/// <returns>Query statement</returns>
		protected internal override string BuildStatement(SqlTable table, ColumnInfo[] columns)
		{
			// Generate the columns and values
			SqlCollection<SqlColumn> ec = new SqlCollection<SqlColumn>();
			// Parameters are positional, @p1..@pN, so the j-th column binds to the j-th value that
			// WriteBatch supplies.
			for (int j = 0; j < columns.Length; j++)
				ec.Add(new SqlGeneralColumn(
					columns[j].GetColumnAlias(),
					new SqlValueExpression("@p" + (j + 1))));

			SqlInsertStatement insert_statement = new SqlInsertStatement();
			insert_statement.SetTable(table);
			insert_statement.SetColumns(ec);

			// Generate the query from statement
			string query = Context.BuildSqlText(insert_statement);

			return query;
		}

		/// <summary>
		/// Create or verify the table
		/// </summary>
		/// <param name="table">Table</param>
		/// <param name="columns">Columns</param>
		/// <param name="create_or_verify">true if the existing table is dropped first</param>
		/// <returns>Temporary table</returns>
		private SqlTable CreateTemporaryTable(
			SqlTable table, ColumnInfo[] columns, bool create_or_verify)
		{
			// Drop table
			if (create_or_verify)
			{
				// Dropping is best effort because the table usually does not exist yet. A failure
				// only logs a warning, and CreateTable below then reports any real conflict.
				try
				{
					SqlTableOps.DropTable(Context, table);
					if (Logger != null) Logger.Log(
						DataAccessBase3.InfoLogLevel, TEMP_TABLE_LMT_MODE,
						"The temporary table {0} was dropped.", new string[] { table.GetFullName('[', ']') });
				}
				catch (Exception)
				{
					if (Logger != null) Logger.Log(
						DataAccessBase3.WarningLogLevel, TEMP_TABLE_LMT_MODE,
						"Unable to drop the temporary table {0}.", new string[] { table.GetFullName('[', ']') });
				}
			}

			SchemaHelper.CreateTable(table, columns);

			if (Logger != null) Logger.Log(
				DataAccessBase3.InfoLogLevel, TEMP_TABLE_LMT_MODE,
				"The temporary table {0} was created.", new string[] { table.GetFullName('[', ']') });

			return table;
		}

		/// <summary>
		/// Transfer temporary table contents to sourcet table.
		/// </summary>
		/// <param name="temp_table">Temporary table</param>
		/// <param name="source_table">Source table to transafer rows to</param>
		/// <param name="source_columns">Columns for source table</param>
		/// <param name="handler_option">Handler options</param>
		private void TransferRowsToTargetTable(
			SqlTable temp_table, SqlTable source_table, ColumnInfo[] source_columns,
			ParseOptions handler_option)
		{
			// Only the drop, truncate, copy or rename step runs inside a transaction. The rows
			// already inserted into the temporary table are outside it.
			if (handler_option.Enabled)
			{
				Context.BeginTransaction();
			}

			ColumnInfo[] target_columns;

			// Any error while reading the target's columns is treated as the table not existing,
			// so the rename path is taken.
			try
			{
				target_columns = Context.GetColumns(
					source_table.GetCatalog(), source_table.GetSchema(), source_table.GetName());
			}
			catch (Exception)
			{
				target_columns = null;
			}

			try
			{
				// Determine the table is existing.
				bool is_exist = (target_columns != null && target_columns.Length > 0);

				if (is_exist)
				{
					// Mode flag 1 together with option flag 1 drops the target, and the temporary
					// table is then renamed into its place.
					if (handler_option.HasModeFlag(1) && handler_option.HasOptionFlag(1))
					{
						// Replace mode. Drop the whole target table.
						SqlTableOps.DropTable(Context, source_table);
						is_exist = false;

						if (Logger != null) Logger.Log(DataAccessBase3.InfoLogLevel, TEMP_TABLE_LMT_MODE,
							"Drop table {0}", new string[] {source_table.GetFullName('[', ']')});
					}
					else if (handler_option.HasModeFlag(2) && handler_option.HasStateFlag(1))
					{
						// Mode flag 2 together with state flag 1 empties the target first, and the
						// rows are then copied in.
						SqlTableOps.DeleteAllRows(Context, source_table);

						if (Logger != null) Logger.Log(DataAccessBase3.InfoLogLevel, TEMP_TABLE_LMT_MODE,
							"Truncate table {0}", new string[] {source_table.GetFullName('[', ']')});
					}
				}

				// Re-evaluated here because the replace branch above sets it to false.
				if (is_exist)
				{
					if (handler_option.HasModeFlag(1))
					{
						// Schema adjustment runs only in mode flag 1; other modes copy into the
						// target with its schema unchanged.
						SchemaHelper.EnsureSchema(source_table, source_columns, target_columns, handler_option);
					}
					
					if (Logger != null)
						Logger.Log(DataAccessBase3.InfoLogLevel, TEMP_TABLE_LMT_MODE, "Ensure the schema for the table {0}", new string[] { source_table.GetFullName('[', ']') });

					SqlTableOps.CopyTableRows(Context, temp_table, source_table);
					if (Logger != null)
						Logger.Log(DataAccessBase3.InfoLogLevel, TEMP_TABLE_LMT_MODE, "Copy table rows from table {0} to {1}", new string[] { temp_table.GetFullName('[', ']'), source_table.GetFullName('[', ']') });
				}
				else
				{
					// A rename consumes the temporary table. The later drop of that name in
					// WriteRows then fails and only logs a warning.
					SqlTableOps.RenameTable(Context, temp_table, source_table);
					if (Logger != null)
						Logger.Log(DataAccessBase3.InfoLogLevel, TEMP_TABLE_LMT_MODE, "Rename table {0} to {1}", new string[] { temp_table.GetFullName('[', ']'), source_table.GetFullName('[', ']') });
				}

				if (handler_option.Enabled)
				{
					Context.CommitTransaction();
				}
			}
			catch (Exception)
			{
				if (handler_option.Enabled)
				{
					Context.RollbackTransaction();
				}
				throw;
			}
		}
	}
}
