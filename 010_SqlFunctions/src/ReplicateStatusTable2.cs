/*
 * Handles a replication status table laid out by the eleven ReplicateColumns, where
 * options.StatusIdentifier chooses the key column used for lookups. An unbound instance answers
 * IsLatestVersion and MatchesColumns, and CreateHandler returns an instance bound to the
 * connection, data access object, table and options that the table operations read.
 * CreateStatusTable, InsertStatus and UpdateStatus each build a statement object, render it as
 * SQLite text, parse it back into a SQLQuery and run it, closing the result set and statement
 * afterwards. InsertStatus and UpdateStatus read every column value through the given row's owner.
 */
using EvdeFen.Sql;
using System;
using System.Data;

namespace SqlFunctions
{
	/// <summary>
	/// Dialect for handling the status table that keeps one row per replicate id.
	/// </summary>
	internal sealed class ReplicateStatusTable2 : StatusTableHandler
	{
		/// <summary>
		/// The connection properties.
		/// </summary>
		private DataConnection connection;

		/// <summary>
		/// The database connection.
		/// </summary>
		private IDataAccess dataAccess;

		/// <summary>
		/// The replication options.
		/// </summary>
		private ReplicationOptions options;

		/// <summary>
		/// The system table containing individual replicate statuses.
		/// </summary>
		private SqlTable statusTable;

		/// <summary>
		/// The actual table columns.
		/// </summary>
		protected internal static ColumnInfo[] ReplicateColumns = new ColumnInfo[]
		{
			new ColumnInfo(1, "", "", "", "", "_id", null, 16, 255, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(2, "", "", "", "", "ReplicateId", null, 16, 255, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(3, "", "", "", "", "Source", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(4, "", "", "", "", "Destination", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(5, "", "", "", "", "Query", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(6, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(7, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(8, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(9, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(10, "", "", "", "", "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(11, "", "", "", "", "Other", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null)
		};

		/// <summary>
		/// Gets whether or not this dialect is the latest one in use.
		/// </summary>
		public override bool IsLatestVersion()
		{
			// This is a type test only: it returns true when SyncStatusManager's latest handler is
			// a ReplicateStatusTable2, whichever instance asks.
			bool latest=SyncStatusManager.GetLatestHandler() is ReplicateStatusTable2;
			return latest;
		}

		/// <see cref="M:StatusTableHandler.MatchesColumns(ColumnInfo[])" />
		public override bool MatchesColumns(ColumnInfo[] columns)
		{
			// ReplicateColumns is protected internal static, so other code in the assembly shares
			// this layout. Changing its order changes the created column order, the SELECT list,
			// the @p numbering and the Values indexes in GetFieldValue.
			bool matches = SameColumns(ReplicateColumns, columns);
			return matches;
		}

		/// <see cref="M:StatusTableHandler.CreateHandler(DataConnection, IDataAccess, SqlTable, ReplicationOptions)" />
		public override StatusTableHandler CreateHandler(DataConnection conn, IDataAccess access, SqlTable table, ReplicationOptions replicationOptions)
		{
			// The new instance receives the state, and the called instance stays unbound.
			ReplicateStatusTable2 handler = new ReplicateStatusTable2();
			handler.connection = conn;
			handler.dataAccess = access;
			handler.statusTable = table;
			handler.options = replicationOptions;
			StatusTableHandler result = handler;
			return result;
		}

		/// <see cref="M:StatusTableHandler.CreateStatusTable" />
		public override void CreateStatusTable()
		{
			// One definition is added per ReplicateColumns entry, in array order, so the created
			// table's columns line up with the SELECT list and the Values indexes.
			SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
			ColumnInfo[] columns = ReplicateColumns;
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnInfo column = columns[i];
				definitions.Add(TableHelper.BuildColumnDefinition(column));
			}
			// The statement is created with a null dialect. The SQL text comes from the "Sqlite"
			// builder and is then parsed back into a statement tree for execution.
			SqlCreateTableStatement create = new SqlCreateTableStatement((Dialect)null);
			create.SetColumnDefinition(definitions);
			create.SetTable(this.statusTable);
			string str = SqlBuilder.CreateBuilder("Sqlite").Build(create);
			IDataStatement statement = null;
			IResultSet res = null;
			try
			{
				statement = this.dataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(str), 1));
				res = this.dataAccess.ExecuteQuery(statement, null, 0);
			}
			finally
			{
				// Close failures are swallowed so they cannot replace an exception thrown by
				// ExecuteQuery. The result set is closed before the statement that produced it.
				if (res != null)
				{
					try
					{
						res.Close();
					}
					catch (Exception)
					{
					}
				}
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <see cref="M:StatusTableHandler.DropStatusTable" />
		public override void DropStatusTable()
		{
			TableHelper.DropTable(this.dataAccess, this.statusTable, false);
		}

		/// <see cref="M:StatusTableHandler.FindStatus(SqlReplicateStatement, string, string)" />
		public override StatusRow FindStatus(SqlReplicateStatement statement, string source, string destination)
		{
			// {2} is the column named by options.StatusIdentifier, placed into the SQL text as it
			// stands rather than bound as a parameter.
			string format = "SELECT {0} FROM {1} WHERE {2} = @p1";
			string str;
			string replicateId;
			string key;
			QueryParameterCollection queryParameterCollection;
			object[] row;
			StatusRow status,result;
			string[] strArray = new string[3];
			strArray[0] = JoinColumnNames(ReplicateColumns);
			strArray[1] = statusTable.GetFullName();
			strArray[2] = options.StatusIdentifier;
			str= StringUtil.KM(format, strArray);
			// Both keys are computed up front: replicateId from the statement alone, and key from
			// a hash of replicateId with source and destination. Only one of them is bound below.
			replicateId = ReplicateStatusTable.ComputeKeyFromStatement(statement);
			key = ReplicateStatusTable.HashKey(replicateId, source, destination);
			queryParameterCollection = new QueryParameterCollection();
			// When sx returns true for the identifier and "ReplicateId", the raw replicate id is
			// bound; in every other case the hashed key is bound.
			bool flag = !StringUtil.sx(options.StatusIdentifier, "ReplicateId");
			if (!flag)
			{
				queryParameterCollection.Add(new QueryParameter("@p1", 16, replicateId));
			}
			else
			{
				queryParameterCollection.Add(new QueryParameter("@p1", 16, key));
			}
			row= QuerySingleRow(dataAccess, str, queryParameterCollection);
			flag = row == null;
			if (!flag)
			{
				// The owner is set so that ReadValue reaches this handler's GetFieldValue, and the
				// statement is kept with the row for callers that read it.
				status=new StatusRow(ReplicateColumns,row);
				status.SetOwner(this);
				status.SetStatement(statement);
				result=status;
			}
			else
			{
				result=null;
			}
			return result;
		}

		/// <see cref="M:StatusTableHandler.InsertStatus(StatusRow)" />
		public override void InsertStatus(StatusRow row)
		{
			// Assignments and parameters are paired by position: column i gets the placeholder
			// @p(i+1) and a parameter named p(i+1), so _id is @p1 and Other is @p11. Values come
			// from row.ReadValue, which means they are produced by the GetFieldValue of whichever
			// handler owns the row.
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			for (int i = 0; i < ReplicateColumns.Length; i++)
			{
				ColumnInfo columnInfo = ReplicateColumns[i];
				columns.Add(new SqlGeneralColumn(columnInfo.GetColumnName(), new SqlValueExpression("@p" + (i + 1).ToString())));
				queryParameterCollection.Add(new QueryParameter("p" + (i + 1).ToString(), columnInfo.GetDataType(), row.ReadValue(columnInfo.GetColumnName())));
			}
			// The builder renders the insert in SQLite syntax before it is parsed back into a
			// SQLQuery.
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetBuildOptions(RebuildOptions.SQLite);
			SqlInsertStatement insert = new SqlInsertStatement(null);
			insert.SetTable(this.statusTable);
			insert.SetColumns(columns);
			IDataStatement dataStatement = null;
			IResultSet resultSet = null;
			try
			{
				SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build(insert)), 1);
				dataStatement = this.dataAccess.CreateStatement(query);
				resultSet = this.dataAccess.ExecuteQuery(dataStatement, queryParameterCollection, 0);
			}
			finally
			{
				// As in CreateStatusTable, close errors are swallowed so that an earlier
				// exception, if any, propagates.
				if (resultSet != null)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
				if (dataStatement != null)
				{
					try
					{
						dataStatement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <see cref="M:StatusTableHandler.UpdateStatus(StatusRow)" />
		public override void UpdateStatus(StatusRow row)
		{
			// The SET list covers all eleven columns, key columns included, with the same @p1 to
			// @p11 pairing as InsertStatus.
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			for (int i = 0; i < ReplicateColumns.Length; i++)
			{
				ColumnInfo columnInfo = ReplicateColumns[i];
				columns.Add(new SqlGeneralColumn(columnInfo.GetColumnName(), new SqlValueExpression("@p" + (i + 1).ToString())));
				queryParameterCollection.Add(new QueryParameter("p" + (i + 1).ToString(), columnInfo.GetDataType(), row.ReadValue(columnInfo.GetColumnName())));
			}
			SqlCriteria criteria = null;
			ColumnInfo columnInfo2 = ReplicateColumns[0];
			ColumnInfo columnInfo3 = ReplicateColumns[1];
			// The WHERE column follows the same sx test as FindStatus: ReplicateId when it returns
			// true, otherwise _id.
			bool flag = !StringUtil.sx(this.options.StatusIdentifier, "ReplicateId");
			if (!flag)
			{
				// Size()+1 is read before the Add on the next line runs, so after the eleven SET
				// parameters both the placeholder and the parameter are number 12. Moving that Add
				// above this line would make them disagree.
				criteria = new SqlCriteria(new SqlGeneralColumn(columnInfo3.GetColumnName()), ComparisonType.EQUAL, new SqlValueExpression("@p" + (queryParameterCollection.Size() + 1).ToString()));
				queryParameterCollection.Add(new QueryParameter("p" + (queryParameterCollection.Size() + 1).ToString(), columnInfo3.GetDataType(), row.ReadValue(columnInfo3.GetColumnName())));
			}
			else
			{
				criteria = new SqlCriteria(new SqlGeneralColumn(columnInfo2.GetColumnName()), ComparisonType.EQUAL, new SqlValueExpression("@p" + (queryParameterCollection.Size() + 1).ToString()));
				queryParameterCollection.Add(new QueryParameter("p" + (queryParameterCollection.Size() + 1).ToString(), columnInfo2.GetDataType(), row.ReadValue(columnInfo2.GetColumnName())));
			}
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetBuildOptions(RebuildOptions.SQLite);
			SqlUpdateStatement update = new SqlUpdateStatement(null);
			update.SetTable(this.statusTable);
			update.SetColumns(columns);
			update.AddCondition(criteria);
			IDataStatement dataStatement = null;
			IResultSet resultSet = null;
			try
			{
				SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build(update)), 1);
				dataStatement = this.dataAccess.CreateStatement(query);
				resultSet = this.dataAccess.ExecuteQuery(dataStatement, queryParameterCollection, 0);
			}
			finally
			{
				if (resultSet != null)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
				if (dataStatement != null)
				{
					try
					{
						dataStatement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <see cref="M:StatusTableHandler.GetFieldValue(string, StatusRow)" />
		public override object GetFieldValue(string field, StatusRow row)
		{
			object value;
			// Every field here is read straight from the stored Values by ReplicateColumns
			// position; for example, "Status" is Values[7]. Nothing is computed from the statement
			// or the connection.
			bool flag = !field.Equals("_id");
			if (!flag)
			{
				value = row.Values[0];
			}
			else
			{
				flag = !field.Equals("ReplicateId");
				if (!flag)
				{
					value = row.Values[1];
				}
				else
				{
					flag = !field.Equals("Source");
					if (!flag)
					{
						value = row.Values[2];
					}
					else
					{
						flag = !field.Equals("Destination");
						if (!flag)
						{
							value = row.Values[3];
						}
						else
						{
							flag = !field.Equals("Query");
							if (!flag)
							{
								value = row.Values[4];
							}
							else
							{
								flag = !field.Equals("LastModTime");
								if (!flag)
								{
									value = row.Values[5];
								}
								else
								{
									flag = !field.Equals("LastRunTime");
									if (!flag)
									{
										value = row.Values[6];
									}
									else
									{
										flag = !field.Equals("Status");
										if (!flag)
										{
											value = row.Values[7];
										}
										else
										{
											flag = !field.Equals("Info");
											if (!flag)
											{
												value = row.Values[8];
											}
											else
											{
												flag = !field.Equals("AffectedRows");
												if (!flag)
												{
													value = row.Values[9];
												}
												else
												{
													flag = !field.Equals("Other");
													if (!flag)
													{
														value = row.Values[10];
													}
													else
													{
														// Names other than the eleven ReplicateColumns
														// names, including case variants, throw here.
														throw new Exception("Unknown status table field.");
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return value;
		}
	}
}
