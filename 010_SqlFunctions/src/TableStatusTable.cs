/*
 * Handles a replication status table with one row per table name, laid out by the six
 * StatusColumns. CreateHandler returns a bound instance, and DropStatusTable and FindStatus read
 * the fields that only CreateHandler sets. FindStatus looks up the row by the statement's table
 * name and returns a StatusRow owned by this handler. Reads on that row come back through
 * GetFieldValue, which answers the same eleven names as ReplicateStatusTable2.ReplicateColumns: it
 * takes the stored fields from Values and computes the rest from the statement and connection.
 */
using EvdeFen.Sql;
using System;
using System.Data;

namespace SqlFunctions
{
	/// <summary>
	/// Dialect for handling the status table that keeps one row per replicated table.
	/// </summary>
	internal sealed class TableStatusTable : StatusTableHandler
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
		/// The system table containing status information.
		/// </summary>
		private SqlTable statusTable;

		/// <summary>
		/// The replication options.
		/// </summary>
		private ReplicationOptions options;

		/// <summary>
		/// The actual table columns.
		/// </summary>
		private static ColumnInfo[] StatusColumns = new ColumnInfo[]
		{
			new ColumnInfo(1, "", "", "", "", "TableName", null, 16, 250, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(2, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(3, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(4, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(5, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(6, "", "", "", "", "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, null)
		};

		/// <summary>
		/// A type test on SyncStatusManager's latest handler that is true only when that handler is
		/// a TableStatusTable.
		/// </summary>
		public override bool IsLatestVersion()
		{
			bool latest=SyncStatusManager.GetLatestHandler() is TableStatusTable;
			return latest;
		}

		/// <summary>
		/// Checks a table layout against the six StatusColumns through the base SameColumns helper.
		/// </summary>
		public override bool MatchesColumns(ColumnInfo[] columns)
		{
			bool matches = SameColumns(StatusColumns, columns);
			return matches;
		}

		/// <see cref="M:StatusTableHandler.CreateHandler(DataConnection, IDataAccess, SqlTable, ReplicationOptions)" />
		public override StatusTableHandler CreateHandler(DataConnection conn, IDataAccess access, SqlTable table, ReplicationOptions replicationOptions)
		{
			// Binds state on a fresh instance and leaves this one unbound.
			TableStatusTable handler = new TableStatusTable();
			handler.connection = conn;
			handler.dataAccess = access;
			handler.statusTable = table;
			handler.options = replicationOptions;
			StatusTableHandler result = handler;
			return result;
		}

		/// <see cref="M:StatusTableHandler.DropStatusTable" />
		public override void DropStatusTable()
		{
			TableHelper.DropTable(dataAccess, this.statusTable, false);
		}

		/// <see cref="M:StatusTableHandler.FindStatus(SqlReplicateStatement, string, string)" />
		public override StatusRow FindStatus(SqlReplicateStatement statement, string source, string destination)
		{
			// Only the table name identifies a row, so source, destination and the rest of the
			// statement play no part in the lookup.
			string format= "SELECT {0} FROM {1} WHERE TableName = @p1";
			string str;
			QueryParameterCollection queryParameterCollection;
			object[] row;
			StatusRow status,result;
			string[] strArray = new string[2];
			strArray[0] = JoinColumnNames(StatusColumns);
			strArray[1] = statusTable.GetFullName();
			str= StringUtil.KM(format, strArray);
			queryParameterCollection=new QueryParameterCollection();
			// The bound value is the name GetName returns for the statement's table, compared with
			// the TableName column.
			queryParameterCollection.Add(new QueryParameter("@p1", 16, statement.GetTable().GetName()));
			row= QuerySingleRow(dataAccess, str, queryParameterCollection);
			if (row != null)
			{
				// The statement is needed because GetFieldValue builds _id, ReplicateId and Query
				// from it.
				status=new StatusRow(StatusColumns, row);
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

		/// <see cref="M:StatusTableHandler.GetFieldValue(string, StatusRow)" />
		public override object GetFieldValue(string field, StatusRow row)
		{
			string source, destination;
			object value;
			// Stored fields map to StatusColumns positions; for example, LastModTime is Values[1]
			// and AffectedRows is Values[5]. Values[0], the table name, is returned for no field
			// name.
			bool flag = !field.Equals("_id");
			if (!flag)
			{
				// _id hashes the statement's replicate key with the connection key properties and
				// the connection key, the same recipe QueryStatusTable uses.
				source = ReplicateStatusTable.BuildConnectionKeyProperties(this.connection);
				destination = ReplicateStatusTable.GetConnectionKey(this.connection);
				value = ReplicateStatusTable.HashKey(ReplicateStatusTable.ComputeKeyFromStatement(row.GetStatement()), source, destination);
			}
			else
			{
				flag = !field.Equals("ReplicateId");
				if (!flag)
				{
					value = ReplicateStatusTable.ComputeKeyFromStatement(row.GetStatement());
				}
				else
				{
					flag = !field.Equals("Source");
					if (!flag)
					{
						// Source and Destination do not come from the row; both are derived from
						// the bound connection, so the connection passed to CreateHandler decides
						// them.
						value = ReplicateStatusTable.BuildConnectionKeyProperties(this.connection);
					}
					else
					{
						flag = !field.Equals("Destination");
						if (!flag)
						{
							value = ReplicateStatusTable.GetConnectionKey(this.connection);
						}
						else
						{
							flag = !field.Equals("Query");
							if (!flag)
							{
								// Query is the hash from HashQuery, computed again on each read.
								value = HashQuery(row.GetStatement());
							}
							else
							{
								flag = !field.Equals("LastModTime");
								if (!flag)
								{
									value = row.Values[1];
								}
								else
								{
									flag = !field.Equals("LastRunTime");
									if (!flag)
									{
										value = row.Values[2];
									}
									else
									{
										flag = !field.Equals("Status");
										if (!flag)
										{
											value = row.Values[3];
										}
										else
										{
											flag = !field.Equals("Info");
											if (!flag)
											{
												value = row.Values[4];
											}
											else
											{
												flag = !field.Equals("AffectedRows");
												if (!flag)
												{
													value = row.Values[5];
												}
												else
												{
													flag = !field.Equals("Other");
													if (!flag)
													{
														// This layout has no Other column, so that field
														// reads as null.
														value = null;
													}
													else
													{
														// Any other name, including "TableName", throws.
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

		private static string HashQuery(SqlReplicateStatement statement)
		{
			// Options are cleared on the object that Clone returns rather than on the row's
			// statement, so the stored statement keeps its options while the hash is taken over
			// text built without them.
			SqlReplicateStatement copy = (SqlReplicateStatement)statement.Clone();
			copy.SetOptions(new SqlCollection<SqlCacheOption>());
			string hash = ReplicateStatusTable.HashLongQuery(ReplicateStatusTable.BuildQueryText(copy));
			return hash;
		}
	}
}
