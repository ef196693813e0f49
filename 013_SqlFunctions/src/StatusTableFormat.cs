/*
 * Defines the operations each status table layout provides, plus shared helpers for recognising a
 * table and reading one row. Subclasses act as prototypes whose Create returns a bound instance.
 * The virtual members default to doing nothing or returning null, so a layout overrides only what
 * it supports.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal abstract class StatusTableFormat {
        public abstract bool IsOwnType();

        public abstract bool MatchesColumns(ColumnInfo[] columns);

        public abstract StatusTableFormat Create(ConnectionBase connection, IDataAccess dataAccess, SqlTable table, CacheSettings settings);

        public abstract Object GetFieldValue(string field, ReplicateRow row);

        public virtual void CreateTable() {
        }

        public virtual void Reset() {
        }

        public virtual ReplicateRow SelectStatus(SqlReplicateStatement statement, string source, string destination) {
            ReplicateRow row = null;
            return row;
        }

        public virtual void InsertRow(ReplicateRow row) {
        }

        public virtual void UpdateRow(ReplicateRow row) {
        }

        /// <summary>
        /// Requires equal column counts and that each actual name appears among the expected names.
        /// Order, types and sizes are not compared.
        /// </summary>
        protected internal static bool ColumnsMatch(ColumnInfo[] expected, ColumnInfo[] actual) {
            bool matches;
            if (expected.Length != actual.Length) {
                matches = false;
            } else {
                ColumnInfoCollection collection = new ColumnInfoCollection(expected);
                matches = true;
                for (int i = 0; i < expected.Length; i++) {
                    if (!collection.ContainsName(actual[i].GetColumnName())) {
                        matches = false;
                        break;
                    }
                }
            }
            return matches;
        }

        /// <summary>
        /// Example: columns a, b, c give "a, b, c", and an empty array gives an empty string.
        /// </summary>
        protected internal static string JoinColumnNames(ColumnInfo[] columns) {
            TextBuilder builder = new TextBuilder();
            foreach(ColumnInfo item in columns) {
                if (builder.GetLength() > 0) {
                    builder.Append(", ");
                }
                builder.Append(item.GetColumnName());
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Returns the first row's values in result-set column order, or null when there is no row,
        /// and throws when a second row exists.
        /// </summary>
        protected internal static object[] QuerySingleRow(IDataAccess dataAccess, string sql, QueryParameterCollection parameters) {
            IResultSet results = null;
            object[] values;
            try {
                results = dataAccess.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql), 1), parameters, 0);

                if (results.Next()) {
                    values = new object[results.GetMetadata().Length];
                    for (int i = 0; i < values.Length; i++) {
                        values[i] = results.GetValue(i);
                    }
                    if (results.Next()) {
                        throw new Exception("More than one record retrieved from Server.");
                    }
                    return values;
                }
            } finally {
                // Errors while closing are swallowed so they do not replace the query's own result
                // or exception.
                if (results != null) {
                    try {
                        results.Close();
                    } catch (Exception) {
                    }
                }
            }
            return null;
        }
    }
}
