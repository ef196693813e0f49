/*
 * Updates existing rows one at a time from a result set. The UPDATE sets every non-key column and
 * matches rows on the key columns. Each statement parameter is bound to the source column of the
 * same name, and the statement runs once for each source row. A transaction wraps the loop when
 * the options enable one, and any failure rolls it back and rethrows. BuildStatement yields null
 * because this UPDATE is built separately.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Update from Insert error handler
	/// </summary>
	internal sealed class UpdateDuplicateStrategy : BulkWriteStrategy
	{
		/// <summary>
		/// Creates an instance of the <see cref="UpdateDuplicateStrategy"/> class
		/// </summary>
		/// <param name="plugin_connection">Plugin connection</param>
		/// <param name="logger">Logger</param>
		public UpdateDuplicateStrategy(DataAccessBase3 plugin_connection, ILogger logger) : base(plugin_connection, logger)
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
			ResultAccumulator ret = new ResultAccumulator();

			// Prevent other thread from excecuting other prepared query while excuting prepared statement.
			Object sync = Context.GetConnection();
			lock(sync)
			{
				// BuildUpdateSql names each parameter "@" plus the table column name, so a column
				// Price yields @Price in either the SET list or the WHERE clause.
				string query = BuildUpdateSql(table, columns);
				SqlParser parser = SqlParser.Parse(query);

				QueryParameterCollection to_params = new QueryParameterCollection();
				// One parameter is collected per parameter expression the parser finds, and the
				// values are later bound by position in this list.
				foreach (SqlValueExpression ve in parser.GetStatement().GetParameterList())
				{
					to_params.Add(new QueryParameter(ve.GetParameterName(), null));
				}

				ColumnInfo[] from_columns = from.GetMetadata();
				int[] from_to_map = new int[to_params.Size()];
				for (int j = 0; j < to_params.Size(); j++)
				{
					QueryParameter p = to_params.Get(j);
					// A parameter with no matching source column keeps -1 here and is bound to
					// null on every row.
					from_to_map[j] = -1;
					for (int k = 0; k < from_columns.Length; k++)
					{
						ColumnInfo c = from_columns[k];
						// A source column is matched by its alias, or by its name when the alias
						// is empty, compared case-insensitively with an "@" prefix. For example,
						// alias "price" matches @Price, and the first matching column wins because
						// of the break.
						string target_name = (Utilities.IsNullOrEmpty(c.GetColumnAlias())) ? c.GetColumnName() : c.GetColumnAlias();

						if (Utilities.EqualsIgnoreCase(p.GetName(), "@" + target_name))
						{
							from_to_map[j] = k;
							break;
						}
					}
				}

				SQLQuery sql_query = new SQLQuery(parser, 1);

				if (handler_option.Enabled)
				{
					Context.BeginTransaction();
				}

				// This is called before the loop so that the whole row-by-row update runs under
				// the transfer state for this table.
				Context.OnEndTransfer(table);

				try
				{
					// Update duplciate rows one by one.
					while (from.Next())
					{
						IResultSet select_rs = null;
						try
						{
							TextBuilder sb = null;
							for (int j = 0; j < from_to_map.Length; j++)
							{
								QueryParameter p = to_params.Get(j);
								int from_pos = from_to_map[j];
								object from_value = null;
								ColumnInfo from_col = null;

								// Unmapped parameters skip the read and are set to null, and the
								// log records them as unknown.
								if (from_pos != -1)
								{
									from_col = from_columns[from_pos];
									from_value = from.GetValue(from_pos);
								}

								p.SetValue(from_value);

								if (Logger != null)
								{
									if (sb == null) sb = new TextBuilder();
									else sb.Append(", ");

									if (from_col == null)
									{
										sb.Append(ProviderMessages.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]",
											new object[] { p.GetName(), "<UNKNOWN>", "<NULL>" }));
									}
									else
									{
										sb.Append(ProviderMessages.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]",
											new object[] {
												from_col.GetColumnName(),
												from_col.GetDataType(),
												from_value == null ? "<NULL>" : from_value }));
									}
								}
							}

							if (Logger != null)
								Logger.Log(DataAccessBase3.InfoLogLevel, "", ProviderMessages.Format("Prepared Parameters: {0}.", new object[] { sb.ToString() }));

							select_rs = Context.ExecuteQuery(sql_query, to_params, 0);

							// The count rises once per executed statement, not by the number of
							// rows the database reports, so a source row whose key matches nothing
							// still counts.
							ret.Count += 1;

						}
						catch (Exception e)
						{
							if (Logger != null)
								Logger.Log(2, "",
									"Updating duplicate row is failed. Error:{0}", new string[] { Utilities.GetExceptionMessage(e) });
							throw;
						}
						finally
						{
							// The returned result set is closed on both success and failure, so no
							// reader stays open on the shared connection between rows.
							if (select_rs != null) select_rs.Close();
						}
					}

					if (handler_option.Enabled)
					{
						Context.CommitTransaction();
					}
				}
				catch (Exception)
				{
					// A rollback happens only when this method began the transaction.
					if (handler_option.Enabled)
					{
						Context.RollbackTransaction();
					}

					throw;
				}

				if (Logger != null)
					Logger.Log(5, "",
						"Updating duplicate row is successful. Effected Row: {0}", new string[] { ""+ret.Count });
			}

			return ret;
		}

		/// <summary>
		/// Returns no statement; rows are updated with the UPDATE query
		/// </summary>
		/// <param name="table">Table</param>
		/// <param name="columns">Table columns</param>
		/// <returns>Always null</returns>
		protected internal override string BuildStatement(SqlTable table, ColumnInfo[] columns)
		{
			return null;
		}

		/// <summary>
		/// Obtains the UPDATE query.
		/// </summary>
		/// <param name="table">Table</param>
		/// <param name="columns">Columns</param>
		/// <returns>Update query</returns>
		protected internal string BuildUpdateSql(
			SqlTable table, ColumnInfo[] columns)
		{
			SqlUpdateStatement update = new SqlUpdateStatement();
			update.SetColumns(new SqlCollection<SqlColumn>());

			SqlConditionNode with_node = null;

			for (int j = 0; j < columns.Length; j++)
			{
				ColumnInfo col = columns[j];
				string pname = col.GetColumnName();

				// Key columns become equality criteria joined with AND in the WHERE clause, and
				// all other columns become SET assignments. With no key columns the criteria stays
				// null.
				if (col.GetIsKey())
				{
					SqlCriteria criteria = new SqlCriteria(
						new SqlGeneralColumn(col.GetColumnName()), ComparisonType.EQUAL,
						new SqlValueExpression("@" + pname));

					if (with_node == null)
					{
						with_node = criteria;
					}
					else
					{
						with_node = new SqlCondition(
							with_node, SqlLogicalOperator.And,
							criteria);
					}
				}
				else
				{
					SqlGeneralColumn column = new
						SqlGeneralColumn(
							col.GetColumnName(),
							new SqlValueExpression("@" + pname));

					update.GetColumns().Add(column);
				}
			}

			update.SetTable(table);
			update.SetCriteria(with_node);

			// The text comes from SqlBuilder rather than Context.BuildSqlText, and it is parsed
			// again in WriteRows to list its parameters.
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetStatement(update);

			string query = builder.Build();

			return query;
		}
	}
}
