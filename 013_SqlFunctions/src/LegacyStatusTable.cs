/*
 * Reads status rows from a table keyed only by table name and presents them under the field names
 * of the newer status layouts. StatusTable keeps one unbound instance of this class as a
 * prototype. It recognises the layout with MatchesColumns and calls Create to get an instance
 * bound to a connection, data access object and table. SelectStatus fetches the row for the
 * statement's target table. GetFieldValue then serves each field from the stored values, or
 * derives it from the connection, data access object and statement when this layout never stored
 * it.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class LegacyStatusTable : StatusTableFormat {
        /// <summary>
        /// Names and order are relied on: MatchesColumns compares names, and SELECT lists them in
        /// this order. That is why GetFieldValue's Values[1] to Values[4] are LastModTime,
        /// LastRunTime, Status and Info.
        /// </summary>
        private static ColumnInfo[] Columns = new ColumnInfo[] {
            new ColumnInfo(1, "", "", "", "", "TableName", null, 16, 250, -1, -1, false, false, false, true, true, false, false, null, null, null),
            new ColumnInfo(2, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
            new ColumnInfo(3, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
            new ColumnInfo(4, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
            new ColumnInfo(5, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null)
        };

        private ConnectionBase connection;

        private IDataAccess dataAccess;

        private SqlTable table;

        private CacheSettings settings;

        /// <summary>
        /// Formats[0] in StatusTable is a ReplicateStatusTable and this class is sealed, so this
        /// returns false. StatusTable therefore treats a table in this layout as one to upgrade.
        /// </summary>
        public override bool IsOwnType() {
            bool result = StatusTable.GetLatestFormat() is LegacyStatusTable;
            return result;
        }

        public override bool MatchesColumns(ColumnInfo[] columns) {
            bool result = StatusTableFormat.ColumnsMatch(Columns, columns);
            return result;
        }

        /// <summary>
        /// Returns a new bound instance rather than setting fields on this one, so the shared
        /// prototype in StatusTable stays unbound. Reset and SelectStatus need the bound instance.
        /// </summary>
        public override StatusTableFormat Create(ConnectionBase connection, IDataAccess dataAccess, SqlTable table, CacheSettings settings) {
            LegacyStatusTable format = new LegacyStatusTable();
            format.connection = connection;
            format.dataAccess = dataAccess;
            format.table = table;
            format.settings = settings;
            StatusTableFormat result = format;
            return result;
        }

        public override void Reset() {
            TableHelper.DropTable(this.dataAccess, table, false);
        }

        /// <summary>
        /// Matches on the statement's table name only; source and destination are not used by this
        /// layout. Returns null when no row matches, and QuerySingleRow throws when more than one
        /// does.
        /// </summary>
        public override ReplicateRow SelectStatus(SqlReplicateStatement statement, string source, string destination) {
            string query = "SELECT {0} FROM {1} WHERE TableName = @p1";
            string sql = Utilities.FormatWithArgs(query, new string[] { StatusTableFormat.JoinColumnNames(Columns), table.GetFullName() });
            QueryParameterCollection parameters = new QueryParameterCollection();
            parameters.Add(new QueryParameter("@p1", 16, statement.GetTable().GetName()));
            Object[] values = StatusTableFormat.QuerySingleRow(this.dataAccess, sql, parameters);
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
            // Fields this table never stored are derived: _id combines the replicate id with keys
            // built from the connection and the data access object.
            if (field.Equals("_id")) {
                sourceKey = ReplicateStatusStore.BuildKeyFromProperties(this.connection);
                destinationKey = ReplicateStatusStore.BuildConfigKey(this.dataAccess);
                value = ReplicateStatusStore.ComputeKey(GetReplicateId(row.GetStatement()), sourceKey, destinationKey);
            } else {
                if (field.Equals("ReplicateId")) {
                    value = GetReplicateId(row.GetStatement());
                } else {
                    if (field.Equals("Source")) {
                        value = ReplicateStatusStore.BuildKeyFromProperties(this.connection);
                    } else {
                        if (field.Equals("Destination")) {
                            value = ReplicateStatusStore.BuildConfigKey(this.dataAccess);
                        } else {
                            if (field.Equals("Query")) {
                                value = BuildQueryKey(row.GetStatement());
                            } else {
                                if (field.Equals("LastModTime")) {
                                    value = row.Values[1];
                                } else {
                                    if (field.Equals("LastRunTime")) {
                                        value = row.Values[2];
                                    } else {
                                        if (field.Equals("Status")) {
                                            value = row.Values[3];
                                        } else {
                                            if (field.Equals("Info")) {
                                                value = row.Values[4];
                                            } else {
                                                if (field.Equals("AffectedRows")) {
                                                    // The affected-row count is not a column in this
                                                    // layout, so it is parsed out of the Info text.
                                                    value = ParseAffectedRows((string)row.Values[4]);
                                                } else {
                                                    if (field.Equals("Other")) {
                                                        // Other has no stored equivalent here, so it reads
                                                        // as null.
                                                        value = null;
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
        /// Takes the text after the first "Records affected: " and parses it, defaulting to 0.
        /// Example: "Done. Records affected: 42" finds the prefix at index 6 and slices from 6 + 18
        /// = 24, giving "42" and so 42. Null text, or text without the prefix, gives 0.
        /// </summary>
        private static int ParseAffectedRows(string info) {
            int count = 0;
            if (info != null) {
                string prefix = "Records affected: ";
                int index = info.IndexOf(prefix);
                if (index > -1) {
                    string digits = StringSlicer.SliceFrom(info, index + prefix.Length);
                    count = Utilities.ParseIntOrDefault(digits, 0);
                }
            }
            int result = count;
            return result;
        }

        private static string BuildQueryKey(SqlReplicateStatement statement) {
            // Works on a clone with its options emptied. This keeps the key independent of cache
            // options and leaves the caller's statement with its own options.
            SqlReplicateStatement copy = (SqlReplicateStatement)statement.Clone();
            copy.SetOptions(new SqlCollection<SqlCacheOption>());
            string result = ReplicateStatusStore.HashIfLong(ReplicateStatusStore.BuildQueryText(copy));
            return result;
        }

        private static string GetReplicateId(SqlReplicateStatement statement) {
            SqlCollection<SqlCacheOption> options = statement.GetOptions();
            string id = ReplicateStatusStore.GetReplicateIdOption(options);
            SqlReplicateStatement copy;
            string result;
            // An explicit replicate-id option wins. Otherwise the id is computed from an
            // option-free clone, so statements that differ only in options get the same id.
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
