/*
 * Handles a replication status table whose rows are keyed by a hash of the query text plus a
 * source and a destination, using the nine QueryColumns as the row layout. An unbound instance
 * answers IsLatestVersion and MatchesColumns, and CreateHandler returns a new instance bound to a
 * connection, data access object, table and options. DropStatusTable and FindStatus read the
 * fields that only CreateHandler sets. FindStatus returns a StatusRow owned by this handler, and
 * reads on that row come back through GetFieldValue, which maps field names to QueryColumns
 * positions or computes keys from the statement and connection.
 */
using EvdeFen.Sql;
using System;
using System.Data;

namespace SqlFunctions
{
	/// <summary>
	/// Dialect for handling the status table that keeps one row per query, source and destination.
	/// </summary>
	internal sealed class QueryStatusTable : StatusTableHandler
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
		private static ColumnInfo[] QueryColumns = new ColumnInfo[]
		{
			new ColumnInfo(1, "", "", "", "", "Source", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(2, "", "", "", "", "Destination", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(3, "", "", "", "", "Query", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(4, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(5, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(6, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(7, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(8, "", "", "", "", "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(9, "", "", "", "", "Other", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null)
		};

		/// <summary>
		/// Returns true only when the handler that SyncStatusManager reports as latest is a
		/// QueryStatusTable; this is a type test, not a test of this instance.
		/// </summary>
		public override bool IsLatestVersion()
		{
			bool latest=SyncStatusManager.GetLatestHandler() is QueryStatusTable;
			return latest;
		}

		/// <summary>
		/// Compares the given columns with the nine QueryColumns entries through the base
		/// SameColumns helper.
		/// </summary>
		public override bool MatchesColumns(ColumnInfo[] columns)
		{
			bool matches = SameColumns(QueryColumns, columns);
			return matches;
		}

		/// <see cref="M:StatusTableHandler.CreateHandler(DataConnection, IDataAccess, SqlTable, ReplicationOptions)" />
		public override StatusTableHandler CreateHandler(DataConnection conn, IDataAccess access, SqlTable table, ReplicationOptions replicationOptions)
		{
			// The state is set on a fresh instance and this one stays unbound, so a single unbound
			// handler can produce bound handlers for many connections.
			QueryStatusTable handler = new QueryStatusTable();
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
			string format = "SELECT {0} FROM {1}";
			string str;
			QueryParameterCollection queryParameterCollection;
			string str1, original, str2;
			object[] row;
			StatusRow status,result;
			string[] strArray = new string[2];
			// The format's {0} slot takes every QueryColumns name, joined by JoinColumnNames, and
			// {1} takes the table's full name. The selected values therefore come back in
			// QueryColumns order, which is the order GetFieldValue indexes by.
			strArray[0] = JoinColumnNames(QueryColumns);
			strArray[1] = statusTable.GetFullName();
			str= StringUtil.KM(format, strArray);
			queryParameterCollection = new QueryParameterCollection();
			// The Query column holds the result of HashQuery, not the statement text, so the
			// lookup compares against that hash.
			str1 = HashQuery(statement);
			original = source;
			str2 = destination;
			// Three filters, chosen by which inputs are present. With both source and destination,
			// a stored NULL destination also matches. With only a source, the destination must be
			// NULL. With no source, both must be NULL, and any destination passed in is ignored.
			if (original != null && str2 != null)
			{
				str += " WHERE Query = @p1 AND Source = @p2 AND (Destination = @p3 OR Destination IS NULL)";
				queryParameterCollection.Add(new QueryParameter("p1", 16, str1));
				queryParameterCollection.Add(new QueryParameter("p2", 16, original));
				queryParameterCollection.Add(new QueryParameter("p3", 16, str2));
			}
			else
			{
				if (original != null)
				{
					str += " WHERE Query = @p1 AND Source = @p2 AND Destination IS NULL";
					queryParameterCollection.Add(new QueryParameter("p1", 16, str1));
					queryParameterCollection.Add(new QueryParameter("p2", 16, original));
				}
				else
				{
					str += " WHERE Query = @p1 AND Source IS NULL AND Destination IS NULL";
					queryParameterCollection.Add(new QueryParameter("p1", 16, str1));
				}
			}
			// When QuerySingleRow returns null, FindStatus returns null.
			row= QuerySingleRow(this.dataAccess, str, queryParameterCollection);
			if (row != null)
			{
				// The row needs both values set: ReadValue goes through the owner's GetFieldValue,
				// and the _id and ReplicateId fields are computed from the stored statement.
				status=new StatusRow(QueryColumns, row);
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
			// Names are matched case-sensitively with string.Equals. Stored fields map to
			// QueryColumns positions; for example, "Status" is Values[5], the sixth column.
			bool flag = !field.Equals("_id");
			if (!flag)
			{
				// _id is not stored in this layout. It is rebuilt by hashing the statement's
				// replicate key together with the connection key properties and the connection
				// key.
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
						value = row.Values[0];
					}
					else
					{
						flag = !field.Equals("Destination");
						if (!flag)
						{
							// A NULL stored destination falls back to this connection's key, which
							// fits FindStatus accepting a NULL destination row for any
							// destination.
							flag = !(row.Values[1] == null);
							if (!flag)
							{
								value = ReplicateStatusTable.GetConnectionKey(this.connection);
							}
							else
							{
								value = row.Values[1];
							}
						}
						else
						{
							flag = !field.Equals("Query");
							if (!flag)
							{
								value = row.Values[2];
							}
							else
							{
								flag = !field.Equals("LastModTime");
								if (!flag)
								{
									value = row.Values[3];
								}
								else
								{
									flag = !field.Equals("LastRunTime");
									if (!flag)
									{
										value = row.Values[4];
									}
									else
									{
										flag = !field.Equals("Status");
										if (!flag)
										{
											value = row.Values[5];
										}
										else
										{
											flag = !field.Equals("Info");
											if (!flag)
											{
												value = row.Values[6];
											}
											else
											{
												flag = !field.Equals("AffectedRows");
												if (!flag)
												{
													value = row.Values[7];
												}
												else
												{
													flag = !field.Equals("Other");
													if (!flag)
													{
														value = row.Values[8];
													}
													else
													{
														// Any name outside the eleven handled above ends in
														// this exception.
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
			// Options are replaced on the object that Clone returns, not on the passed statement.
			// The caller's statement keeps its options, while the hashed text is built from a copy
			// with an empty option collection.
			SqlReplicateStatement copy = (SqlReplicateStatement)statement.Clone();
			copy.SetOptions(new SqlCollection<SqlCacheOption>());
			string hash = ReplicateStatusTable.HashLongQuery(ReplicateStatusTable.BuildQueryText(copy));
			return hash;
		}
	}
}
