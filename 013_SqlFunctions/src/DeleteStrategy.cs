using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Delete handler
	/// </summary>
	internal sealed class DeleteStrategy : BulkWriteStrategy
	{
		/// <summary>
		/// Creates an instance of the <see cref="DeleteStrategy"/> class
		/// </summary>
		/// <param name="plugin_connection">Plugin connection</param>
		/// <param name="logger">Logger</param>
		public DeleteStrategy(DataAccessBase3 plugin_connection, ILogger logger) : base(plugin_connection, logger)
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
			// Stays null if WriteBatch returns null or nothing is written; it is replaced by an
			// empty accumulator before returning.
			ResultAccumulator ret = null;
			DbCommand command = null;
			
			try
			{
				// Prevent other thread from excecuting other prepared query while excuting prepared statement.
				Object sync = Context.GetConnection();
				// Preparing and running the delete batch hold the connection lock, so another
				// thread's prepared command cannot run between them.
				lock(sync)
				{
					command = PrepareCommand(table, from.GetMetadata(), out var delete_table);

					// The options are cloned so that clamping a negative Limit to 0 leaves the
					// caller's object unchanged.
					var handler_option2 = handler_option.Clone();

					if (handler_option2.Limit < 0)
						handler_option2.Limit = 0;

					try
					{
						// The OnEndTransfer/OnBeginTransfer pair brackets the batch, and the
						// finally block restores the state even if the batch throws.
						Context.OnEndTransfer(table);

						ret = WriteBatch(command, delete_table, from, columns, handler_option2);

					}
					finally
					{
						Context.OnBeginTransfer(table);
					}
				}
			}
			finally
			{
				if (command != null)
					command.Dispose();
			}

			if (ret == null)
				ret = new ResultAccumulator();

			return ret;
		}

		/// <summary>
		/// Generates the Delete statement
		/// </summary>
		/// <param name="table">Table for DELETE statement join condition</param>
		/// <param name="columns">Table columns</param>
		/// <returns>Query statement</returns>
		protected internal override string BuildStatement(SqlTable table, ColumnInfo[] columns)
		{
			// Generate the column/value pairs for joining
			SqlConditionNode node = null;

			// Every column is matched with equality and the conditions are joined with AND. With
			// no columns the criteria stays null.
			for (int j = 0; j < columns.Length; j++)
			{
				SqlGeneralColumn gc = new SqlGeneralColumn(columns[j].GetColumnAlias());
				SqlValueExpression ve = new SqlValueExpression("@p" + (j + 1));

				// Merge the condition node
				if (node == null)
				{
					// The conditions are folded to the left: three columns give ((c1=@p1 AND
					// c2=@p2) AND c3=@p3).
					node = new SqlCriteria(gc, ComparisonType.EQUAL, ve);
				}
				else
				{
					node = new SqlCondition(node, SqlLogicalOperator.And,
						new SqlCriteria(gc, ComparisonType.EQUAL, ve));
				}
			}

			SqlDeleteStatement delete_statement = new SqlDeleteStatement();
			delete_statement.SetTable(table);
			delete_statement.SetCriteria(node);

			// Generate the query from statement
			string query = Context.BuildSqlText(delete_statement);

			return query;
		}
	}
}
