/*
 * Reads status rows stored per query, source and destination, and maps them onto the field names
 * shared by the status formats. As with the other formats, a prototype instance lives in
 * StatusTable, which recognises this layout by column names and calls Create for an instance bound
 * to a table. SelectStatus builds a WHERE clause whose shape depends on which of the source and
 * destination keys are given. GetFieldValue then reads fields by position from the returned row.
 * It derives only _id, ReplicateId and a missing Destination.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class QueryStatusTable : StatusTableFormat {
        /// <summary>
        /// SELECT lists these names in this order, so Values[0] to Values[8] in GetFieldValue
        /// follow it. Renaming or reordering entries changes both those positional reads and what
        /// MatchesColumns accepts.
        /// </summary>
        private static ColumnInfo[] Columns = new ColumnInfo[] {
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

        private ConnectionBase connection;

        private IDataAccess dataAccess;

        private CacheSettings settings;

        private SqlTable table;

        /// <summary>
        /// Formats[0] is a ReplicateStatusTable and this class is sealed, so this is false and
        /// StatusTable upgrades a table in this layout.
        /// </summary>
        public override bool IsOwnType() {
            bool result = StatusTable.GetLatestFormat() is QueryStatusTable;
            return result;
        }

        public override bool MatchesColumns(ColumnInfo[] columns) {
            bool result = StatusTableFormat.ColumnsMatch(Columns, columns);
            return result;
        }

        /// <summary>
        /// Creates a separate bound instance, so the unbound prototype in StatusTable is left
        /// unchanged.
        /// </summary>
        public override StatusTableFormat Create(ConnectionBase connection, IDataAccess dataAccess, SqlTable table, CacheSettings settings) {
            QueryStatusTable format = new QueryStatusTable();
            format.connection = connection;
            format.dataAccess = dataAccess;
            format.table = table;
            format.settings = settings;
            StatusTableFormat result = format;
            return result;
        }

        public override void Reset() {
            TableHelper.DropTable(dataAccess, table, false);
        }

        public override ReplicateRow SelectStatus(SqlReplicateStatement statement, string source, string destination) {
            string query = "SELECT {0} FROM {1}";
            string sql = Utilities.FormatWithArgs(query, new string[] { StatusTableFormat.JoinColumnNames(Columns), table.GetFullName() });
            QueryParameterCollection parameters = new QueryParameterCollection();
            // The option-free query key is matched in every branch; only the Source and
            // Destination conditions vary.
            string queryKey = BuildQueryKey(statement);
            string sourceKey = source;
            string destinationKey = destination;
            // With both keys, a row whose Destination is NULL also matches any destination.
            // GetFieldValue then substitutes the current destination key for that NULL.
            if (sourceKey != null && destinationKey != null) {
                sql += " WHERE Query = @p1 AND Source = @p2 AND (Destination = @p3 OR Destination IS NULL)";
                parameters.Add(new QueryParameter("p1", 16, queryKey));
                parameters.Add(new QueryParameter("p2", 16, sourceKey));
                parameters.Add(new QueryParameter("p3", 16, destinationKey));
            } else {
                // With only a source, only rows without a destination match. When source is null,
                // the last branch applies and any destination passed is ignored, so Source and
                // Destination must both be NULL.
                if (sourceKey != null) {
                    sql += " WHERE Query = @p1 AND Source = @p2 AND Destination IS NULL";
                    parameters.Add(new QueryParameter("p1", 16, queryKey));
                    parameters.Add(new QueryParameter("p2", 16, sourceKey));
                } else {
                    sql += " WHERE Query = @p1 AND Source IS NULL AND Destination IS NULL";
                    parameters.Add(new QueryParameter("p1", 16, queryKey));
                }
            }
            // Null when no row matches. Otherwise the values come back in the SELECT's column
            // order, aligned with Columns.
            Object[] values = StatusTableFormat.QuerySingleRow(dataAccess, sql, parameters);
            ReplicateRow row, result;
            if (values != null) {
                row = new ReplicateRow(Columns, values);
                row.SetOwner(this);
                row.SetStatement(statement);
                result = row;
            } else {
                result = null;
            }
            return result;
        }

        public override object GetFieldValue(string field, ReplicateRow row) {
            string sourceKey, destinationKey;
            object value;
            // _id is built from keys of the current connection and data access object, not from
            // the stored Source and Destination values.
            if (field.Equals("_id")) {
                sourceKey = ReplicateStatusStore.BuildKeyFromProperties(this.connection);
                destinationKey = ReplicateStatusStore.BuildConfigKey(this.dataAccess);
                value = ReplicateStatusStore.ComputeKey(GetReplicateId(row.GetStatement()), sourceKey, destinationKey);
            } else {
                if (field.Equals("ReplicateId")) {
                    value = GetReplicateId(row.GetStatement());
                } else {
                    if (field.Equals("Source")) {
                        value = row.Values[0];
                    } else {
                        if (field.Equals("Destination")) {
                            // A NULL Destination stands for the current data access target,
                            // matching the rows SelectStatus lets pass for any destination.
                            if (row.Values[1] == null) {
                                value = ReplicateStatusStore.BuildConfigKey(this.dataAccess);
                            } else {
                                value = row.Values[1];
                            }
                        } else {
                            if (field.Equals("Query")) {
                                value = row.Values[2];
                            } else {
                                if (field.Equals("LastModTime")) {
                                    value = row.Values[3];
                                } else {
                                    if (field.Equals("LastRunTime")) {
                                        value = row.Values[4];
                                    } else {
                                        if (field.Equals("Status")) {
                                            value = row.Values[5];
                                        } else {
                                            if (field.Equals("Info")) {
                                                value = row.Values[6];
                                            } else {
                                                if (field.Equals("AffectedRows")) {
                                                    // Unlike the legacy layout, the count is a stored
                                                    // column and is read directly rather than parsed
                                                    // from Info.
                                                    value = row.Values[7];
                                                } else {
                                                    if (field.Equals("Other")) {
                                                        value = row.Values[8];
                                                    } else {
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

        /// <summary>
        /// Clears options on a clone, so the stored Query key ignores cache options and the
        /// caller's statement is untouched.
        /// </summary>
        private static string BuildQueryKey(SqlReplicateStatement statement) {
            SqlReplicateStatement copy = (SqlReplicateStatement)statement.Clone();
            copy.SetOptions(new SqlCollection<SqlCacheOption>());
            string result = ReplicateStatusStore.HashIfLong(ReplicateStatusStore.BuildQueryText(copy));
            return result;
        }

        /// <summary>
        /// Uses the explicit replicate-id option first; otherwise a key is computed from an
        /// option-free clone.
        /// </summary>
        private static string GetReplicateId(SqlReplicateStatement statement) {
            SqlCollection<SqlCacheOption> options = statement.GetOptions();
            string id = ReplicateStatusStore.GetReplicateIdOption(options);
            SqlReplicateStatement copy;
            string result;
            if (id == null) {
                copy = (SqlReplicateStatement)statement.Clone();
                copy.SetOptions(new SqlCollection<SqlCacheOption>());
                id = ReplicateStatusStore.ComputeStatementKey(copy);
            }
            result = id;
            return result;
        }
    }
}
