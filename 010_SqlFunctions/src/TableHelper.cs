/*
 * Runs table-level statements through an IDataAccess: an existence check, drop, rename and SELECT
 * *, plus conversion of column metadata into a column definition. Each statement is built as SQL
 * text, parsed into a SQLQuery and executed. Statements and result sets are closed in finally
 * blocks, and failures during closing are swallowed. Table names are rendered by a lazily created
 * builder shared through a static field.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
    internal class TableHelper {
        /// <summary>
        /// It is shared by every caller in the process and can be replaced from outside; GetBuilder
        /// creates it only while it is null.
        /// </summary>
        public static SqlBuilder SharedBuilder = null;

        /// <summary>
        /// A table counts as existing when column lookup returns at least one column. Any exception
        /// during the lookup is reported as the table not existing.
        /// </summary>
        public static bool TableExists(EvdeFen.Sql.IDataAccess access, SqlTable table) {
            bool exists;
            try {
                ColumnInfo[] columns = access.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                exists = columns != null && columns.Length > 0;
            } catch (Exception) {
                exists = false;
            }

            return exists;
        }

        public static void DropTableIfExists(EvdeFen.Sql.IDataAccess access, SqlTable table) {
            DropTable(access, table, true);
        }

        /// <summary>
        /// When onlyIfExists is false, the DROP runs without a check, and errors from executing it
        /// propagate after cleanup.
        /// </summary>
        public static void DropTable(EvdeFen.Sql.IDataAccess access, SqlTable table, bool onlyIfExists) {
            if (onlyIfExists && !TableExists(access, table)) {
                return;
            }

            IDataStatement statement = null;
            IResultSet results = null;
            try {
                string sql = "DROP TABLE " + GetBuilder().BuildTable(table);
                statement = access.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
                results = access.ExecuteQuery(statement, null, 2);
            } finally {
                if (results != null) {
                    try {
                        results.Close();
                    } catch (Exception) {
                    }
                }

                if (statement != null) {
                    try {
                        statement.Close();
                    } catch (Exception) {
                    }
                }
            }
        }

        public static void RenameTable(EvdeFen.Sql.IDataAccess access, SqlTable table, SqlTable newTable) {
            // This uses its own new builder rather than the shared one. Only the name of newTable
            // is used; its catalog and schema are not.
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            var alter = new SqlAlterTableStatement((Dialect)null);
            alter.SetTable(table);
            alter.SetAlterTableAction(new ReNameTableAction(newTable.GetName()));

            IDataStatement statement = null;
            IResultSet results = null;
            try {
                SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build(alter)), 1);
                statement = access.CreateStatement(query);
                results = access.ExecuteQuery(statement, null, 0);
            } finally {
                if (results != null) {
                    try {
                        results.Close();
                    } catch (Exception) {
                    }
                }

                if (statement != null) {
                    try {
                        statement.Close();
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// whereClause is appended after WHERE exactly as given, with null or empty meaning no
        /// filter. The caller owns the returned result set.
        /// </summary>
        public static IResultSet SelectTable(EvdeFen.Sql.IDataConnection connection, EvdeFen.Sql.IDataAccess access, SqlTable table, string whereClause, QueryParameterCollection parameters) {
            string sql = "SELECT * FROM " + GetBuilder().BuildTable(table);
            if (whereClause != null && !whereClause.Equals("")) {
                sql = sql + " WHERE " + whereClause;
            }

            IDataStatement statement = access.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
            IResultSet results;
            try {
                results = access.ExecuteQuery(statement, parameters, 2);
            } finally {
                statement.Close();
            }

            return results;
        }

        public static SqlColumnDefinition BuildColumnDefinition(ColumnInfo column) {
            SqlColumnDefinition definition = new SqlColumnDefinition();
            int dataType = column.GetDataType();
            // The alias takes precedence over the column name whenever it is not null.
            definition.ColumnName = ((column.GetColumnAlias() == null) ? column.GetColumnName() : column.GetColumnAlias());
            definition.DataType = SqlUtilities.GetSqlType(dataType);
            definition.IsNullable = column.GetIsNullable();
            definition.IsKey = column.GetIsKey();
            definition.IsUnique = false;
            int scale;
            string providerType;
            // For the listed data-type codes, the size comes from the precision; for all others,
            // it comes from the column size. Both are stored as strings.
            switch (dataType) {
            case 2:
            case 7:
            case 8:
            case 10:
            case 11:
            case 12:
            case 15:
                definition.ColumnSize = "" + column.GetPrecision();
                break;
            default:
                definition.ColumnSize = "" + column.GetColumnSize();
                break;
            }

            scale = column.GetScale();
            // A scale of 255 is replaced by 4 only when the ProviderType extra info parses to 9 or
            // 17; otherwise 255 is kept.
            if (scale == 255) {
                providerType = column.GetExtraInfo("ProviderType");
                if (!StringUtil.Xh(providerType) && int.TryParse(providerType, out int providerTypeCode)) {
                    switch (providerTypeCode) {
                    case 9:
                    case 17:
                        scale = 4;
                        break;
                    }
                }
            }

            definition.Scale = "" + scale;
            return definition;
        }

        /// <summary>
        /// The shared builder is created on first use and reused afterwards.
        /// </summary>
        private static SqlBuilder GetBuilder() {
            if (SharedBuilder == null) {
                SharedBuilder = SqlBuilder.CreateBuilder();
            }

            return SharedBuilder;
        }
    }
}
