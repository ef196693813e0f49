/*
 * Stores bulk operation results in database tables reached through the connection: it builds the
 * result column layout, and it creates, reads, inserts into, clears and drops tables. Every table
 * operation first goes through ResolveTable, which picks the data access (cache or driver) from an
 * optional '#' flag in the table name and pairs it with the table. The result layout always starts
 * with four fixed LastResultInfo status columns, followed by any extra columns from the
 * connection's bulk info schema or from configuration. Reading rows can skip SQL and take them
 * straight from the caching data access when the vector items option is on. The string-named
 * methods only wrap the name in a SqlTable and delegate to their SqlTable counterparts.
 */
namespace SqlFunctions {
    using System;
    using System.Data;
    using EvdeFen;
    using EvdeFen.Sql;

    /**
    <summary>
    This class is for storing bulk operation results in a table.
    </summary>
    */
    internal class BulkRowsTable {
        /// <summary>
        /// Stays null until the first GetResultColumns call. After that the built list is reused,
        /// so later changes to the connection schema or configuration are not picked up unless this
        /// field is set back to null.
        /// </summary>
        public ItemList<ColumnInfo> ResultColumns = null;
        /// <summary>
        /// Used for logging, for the bulk info columns, for cache access and for the driver's data
        /// access.
        /// </summary>
        private ConnectionBase connection;
        public BulkRowsTable(ConnectionBase srcProps) {
            connection = srcProps;
        }
        /// <summary>
        /// Builds the layout lazily: column positions 0 to 3 are the fixed status columns, then the
        /// extras follow. For example, with no schema and a configured string array {"A","B"}, the
        /// result has six columns: Success, ErrorStatusCode, ErrorMessage, ErrorDescription, A and
        /// B.
        /// </summary>
        public ItemList<ColumnInfo> GetResultColumns() {
            ItemList<ColumnInfo> result;
            bool e = !(ResultColumns == null);
            if (!e) {
                ResultColumns = new ItemList<ColumnInfo>();
                // Success uses type code 3, which ConvertValue turns into true or false when a row
                // is inserted.
                ResultColumns.Add(new ColumnInfo(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
                ResultColumns.Add(new ColumnInfo(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
                ResultColumns.Add(new ColumnInfo(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
                ResultColumns.Add(new ColumnInfo(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
                // If the connection returns any schema, configuration is never consulted, even
                // when that schema yields no columns.
                IColumnSchema schema = connection.GetBulkInfoColumns();
                e = schema == null;
                if (!e) {
                    ColumnInfo[] a = schema.GetColumns();
                    e = a == null;
                    if (!e) {
                        for (int vi = 0; vi < a.Length; vi++) {
                            ResultColumns.Add(a[vi]);
                        }
                    }
                } else {
                    // The configured value may be a ColumnInfo array, which is added as is, or a
                    // string array of names. Any other value, or none, leaves only the four fixed
                    // columns.
                    object configValue = ProviderConfiguration.ConfigReader.GetConfigAsObject(DbOptions.ExternalBulkInfoColumns);
                    e = !(configValue is ColumnInfo[]);
                    if (!e) {
                        ColumnInfo[] b = (ColumnInfo[])configValue;
                        for (int vi = 0; vi < b.Length; vi++) {
                            ResultColumns.Add(b[vi]);
                        }
                    } else {
                        e = !(configValue is string[]);
                        if (!e) {
                            string[] names = (string[])configValue;
                            for (int vi = 0; vi < names.Length; vi++) {
                                // Each configured name becomes a column with type code 16 and size
                                // 255.
                                ResultColumns.Add(new ColumnInfo(names[vi], 16, 255));
                            }
                        }
                    }
                }
            }
            result = ResultColumns;
            return result;
        }
        public IResultSet SelectTable(string tn) {
            IResultSet resultSet = SelectAll(new SqlTable(tn));
            return resultSet;
        }
        /// <summary>
        /// The caller owns the returned result set and must close it, as ReadAllRows does. The
        /// table name is bracket-quoted by GetQuotedName.
        /// </summary>
        public IResultSet SelectAll(SqlTable tN) {
            connection.LogMessage("Query data from BulkRows table:" + tN.GetFullName(), 3);
            TableContext context = this.ResolveTable(tN);
            TextBuilder sql = new TextBuilder();
            sql.uS("SELECT * FROM ").uS(GetQuotedName(context));
            SQLQuery query = new SQLQuery(SqlParser.Parse(sql.ToString()), 1);
            IResultSet resultSet = context.DataAccess.ExecuteQuery(query, null, 0);
            return resultSet;
        }
        public ResultRow[] ReadRows(string tn) {
            ResultRow[] rows = ReadAllRows(new SqlTable(tn));
            return rows;
        }
        public ResultRow[] ReadAllRows(SqlTable tn) {
            TableContext context = this.ResolveTable(tn);
            // The cached path needs both the option, which defaults to false, and a
            // CachingDataAccess2 chosen by ResolveTable. Otherwise rows are read through a SELECT
            // *.
            bool vec = ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.UseVectorItemsInBatch, false);
            if (vec && (context.DataAccess is CachingDataAccess2)) {
                connection.LogMessage("Query data from BulkRows table:" + tn.GetFullName(), 3);
                CachingDataAccess2 cacheAccess = (CachingDataAccess2)context.DataAccess;
                return cacheAccess.GetTableRows(context.Table);
            } else {
                IResultSet resultSet = SelectAll(tn);
                try {
                    ItemList<ResultRow> results = new ItemList<ResultRow>();
                    // The metadata is read once, and its positions index both the columns and the
                    // values of every row.
                    ColumnInfo[] md = resultSet.GetMetadata();
                    while (resultSet.Next()) {
                        ResultRow row = RecordFactory.CreateEmpty();
                        for (int vp = 0; vp < md.Length; vp++) {
                            ColumnInfo col = md[vp];
                            string name = col.GetColumnName();
                            // A column whose read raises ColumnReadException is left out of this
                            // row. Any other exception propagates, and the finally block still
                            // closes the result set.
                            try {
                                string val = (string)resultSet.GetValue(vp, 16);
                                if (null == val) {
                                    // A null value is passed with a 'null:'-prefixed name and
                                    // empty text instead of the plain column name.
                                    row.Ta("null:" + name, "");
                                } else {
                                    row.Tn(name, val);
                                }
                            } catch (ColumnReadException) {
                            }
                        }
                        results.Add(row);
                    }
                    return results.ToArray();
                } finally {
                    // Closes the result set on both the normal path and the exception path.
                    if (resultSet != null) {
                        resultSet.Close();
                    }
                }
            }
        }
        public void InsertRow(string tn, ResultRow row) {
            this.InsertRecord(new SqlTable(tn), row);
        }
        /**
         * Insert a row of values into the table.
        <summary>
        Insert a row of values into the table.
        </summary>
         */
        public void InsertRecord(SqlTable tN, ResultRow row) {
            // The columns come from the live table, not from the row, so every table column is
            // inserted. Each value is looked up in the row by column name and converted by
            // ConvertValue using that column's type code.
            connection.LogMessage("Insert data to BulkRows table:" + tN.GetFullName(), 3);
            // Get the columns
            TableContext context = this.ResolveTable(tN);
            ColumnInfo[] columns;
            try {
                // Any failure while reading the columns is rethrown as a DetailedException, with
                // the original kept as its inner exception.
                columns = context.DataAccess.GetColumns(context.Table.GetCatalog(), context.Table.GetSchema(), context.Table.GetName());
            } catch (Exception ex) {
                throw new DetailedException("", ExceptionFormatter.L(ex), ex);
            }
            // A table that reports no columns, or null, makes the insert throw.
            if ((columns != null) && (columns.Length > 0)) {
                // Build the insert query using the columns of the table
                TextBuilder names = new TextBuilder();
                TextBuilder values = new TextBuilder();
                QueryParameterCollection parameters = new QueryParameterCollection();
                foreach (ColumnInfo column in columns) {
                    if (names.B() > 0) {
                        names.uS(", ");
                        values.uS(", ");
                    }
                    string columnName = column.GetColumnName();
                    names.uS("[" + columnName + "]");
                    // Each parameter is named by the count of parameters added so far, so the
                    // first column binds @0, the second @1, and so on.
                    string paramName = "" + (parameters.Size());
                    values.uS("@" + paramName);
                    int dataType = column.GetDataType();
                    object value = ConvertValue(row.uT(columnName), dataType, 0);
                    parameters.Add(new QueryParameter(paramName, column.GetDataType(), value));
                }
                string sql = "INSERT INTO " + GetQuotedName(context) + " (" + names.ToString() + ") VALUES (" + values.ToString() + ")";
                SqlParser parser = SqlParser.Parse(sql);
                try {
                    // Parameters are bound using the configured source datetime format, or
                    // SqlValue.DEFAULTDATETIMEFORMAT when none is set.
                    DataHelper.BindParameters(parser, parameters, ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, SqlValue.DEFAULTDATETIMEFORMAT));
                    IResultSet resultSet = context.DataAccess.ExecuteQuery(new SQLQuery(parser, 1), parameters, -100);
                    resultSet.Close();
                } catch (Exception ex) {
                    // The failure is logged and then rethrown to the caller.
                    connection.LogMessage(ExceptionFormatter.L(ex), 3);
                    throw ex;
                }
            } else {
                throw ErrorFactory.O("", "Unable to retrieve columns for table [{0}].", new object[] { context.Table.GetFullName() });
            }
        }
        /**
         * Clear all data from the table.
        <summary>
        Clear all data from the table.
        </summary>
         */
        public void ClearTable(SqlTable tN) {
            // Execution failures are logged but not rethrown, so clearing a table that cannot be
            // cleared does not reach the caller as an error.
            connection.LogMessage("Clear data from BulkRows table:" + tN.GetFullName(), 3);
            TableContext context = this.ResolveTable(tN);
            string sql = "DELETE FROM " + GetQuotedName(context);
            try {
                SQLQuery query = new SQLQuery(SqlParser.Parse(sql), 1);
                IResultSet resultSet = context.DataAccess.ExecuteQuery(query, null, 0);
                resultSet.Close();
            } catch (Exception ex) {
                connection.LogMessage(ExceptionFormatter.L(ex), 3);
            }
        }
        public void CreateNamedTable(string tn, ColumnInfo[] ld) {
            CreateTable(new SqlTable(tn), ld);
        }
        /**
         * Create the table using the columns provided.
        <summary>
        Create the table using the columns provided.
        </summary>
         */
        public void CreateTable(SqlTable tN, ColumnInfo[] ld) {
            // Does nothing when the table already exists, so an existing table keeps its current
            // columns even if ld differs.
            connection.LogMessage("Create BulkRows table:" + tN.GetFullName(), 3);
            TableContext context = this.ResolveTable(tN);
            if (!TableHelper.TableExists(context.DataAccess, context.Table)) {
                SqlCreateTableStatement statement = new SqlCreateTableStatement(null);
                statement.SetTable(context.Table);
                SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
                foreach (ColumnInfo column in ld) {
                    SqlColumnDefinition e = new SqlColumnDefinition();
                    e.ColumnName = column.GetColumnName();
                    e.DataType = SqlUtilities.GetSqlType(column.GetDataType());
                    // Size and scale are passed to the column definition as text.
                    e.ColumnSize = "" + column.GetColumnSize();
                    e.Scale = "" + column.GetScale();
                    definitions.Add(e);
                }
                // CREATE SQL for the table
                statement.SetColumnDefinition(definitions);
                SqlParser parser = SqlParser.Parse(SqlBuilder.CreateBuilder().Build(statement));
                try {
                    IResultSet resultSet = context.DataAccess.ExecuteQuery(new SQLQuery(parser, 1), null, 0);
                    resultSet.Close();
                } catch (Exception ex) {
                    // Logged, then rethrown.
                    connection.LogMessage(ExceptionFormatter.L(ex), 3);
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Uses the cached layout from GetResultColumns, so the table gets the four status columns
        /// plus any extras.
        /// </summary>
        public void CreateResultsTable() {
            connection.LogMessage("Create BulkRows Results table.", 3);
            ItemList<ColumnInfo> e = this.GetResultColumns();
            CreateTable(LastResultInfoTable, e.ToArrayOf(typeof(ColumnInfo)));
        }
        /// <summary>
        /// Builds a fresh array on each call and leaves ResultColumns unchanged. A null ld yields
        /// only the four status columns.
        /// </summary>
        public ColumnInfo[] BuildResultColumns(ColumnInfo[] ld) {
            ItemList<ColumnInfo> retval = new ItemList<ColumnInfo>();
            retval.Add(new ColumnInfo(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
            retval.Add(new ColumnInfo(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
            retval.Add(new ColumnInfo(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
            retval.Add(new ColumnInfo(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
            if (ld != null) {
                foreach (ColumnInfo ld2 in ld) {
                    retval.Add(ld2);
                }
            }
            return retval.ToArrayOf(typeof(ColumnInfo));
        }
        public void RecreateResultsTable(ColumnInfo[] ld) {
            // CreateTable skips a table that already exists, so this call only has an effect when
            // LastResultInfo is missing.
            CreateNamedTable("LastResultInfo", this.BuildResultColumns(ld));
        }
        public bool HasTable(string tn) {
            bool exists = TableExists(new SqlTable(tn));
            return exists;
        }
        /// <summary>
        /// Any exception while reading the columns counts as a missing table, and so does an empty
        /// or null column list.
        /// </summary>
        public bool TableExists(SqlTable tN) {
            TableContext context = this.ResolveTable(tN);
            ColumnInfo[] columns;
            try {
                columns = context.DataAccess.GetColumns(context.Table.GetCatalog(), context.Table.GetSchema(), context.Table.GetName());
            } catch (Exception) {
                return false;
            }
            return (columns != null) && (columns.Length > 0);
        }
        public void DropNamedTable(string tn) {
            DropTable(new SqlTable(tn));
        }
        public void DropTable(SqlTable tN) {
            // Failures are logged and rethrown.
            connection.LogMessage("Drop BulkRows table:" + tN.GetFullName(), 3);
            TableContext context = this.ResolveTable(tN);
            string sql = "DROP TABLE " + GetQuotedName(context);
            IResultSet resultSet = null;
            try {
                SQLQuery query = new SQLQuery(SqlParser.Parse(sql), 1);
                resultSet = context.DataAccess.ExecuteQuery(query, null, 0);
                resultSet.Close();
            } catch (Exception ex) {
                connection.LogMessage(ExceptionFormatter.L(ex), 3);
                throw ex;
            } finally {
                if (resultSet != null) {
                    resultSet.Close();
                }
            }
        }
        public void Reset(){
        }
        /// <summary>
        /// When the name contains '#', a flag and a name are taken from around its last '#'. Only a
        /// flag equal to CACHE under EqualsInvariant selects the access from
        /// CreateCacheAccess(false). Any other flag, or no '#', falls back to the driver config's
        /// data access.
        /// </summary>
        private TableContext ResolveTable(SqlTable tN) {
            string name = tN.GetName();
            int index = name.LastIndexOf("#");
            IDataAccess dataAccess = null;
            if (index > -1) {
                string flag = StringSlicer.c(name, (index + 1));
                name = StringSlicer.g(name, 0, index);
                if (Utilities.EqualsInvariant(flag, "CACHE")) {
                    dataAccess = connection.CreateCacheAccess(false);
                }
            }
            if (dataAccess == null) {
                dataAccess = connection.GetDriverConfig().GetDataAccess();
            }
            // Catalog and schema are kept from the input table, while the name is the one after
            // the flag handling.
            SqlTable table = new SqlTable(tN.GetCatalog(), tN.GetSchema(), name, name);
            string fullName = table.GetFullName();
            TableContext context = new TableContext(dataAccess, table, fullName);
            return context;
        }
        /// <summary>
        /// Returns the table's full name with each part wrapped in '[' and ']'.
        /// </summary>
        private static string GetQuotedName(TableContext context) {
            string fullName = context.Table.GetFullName('[', ']');
            return fullName;
        }
        /**
         * Update the value type.
        <summary>
        Update the value type.
        </summary>
         */
        private object ConvertValue(string value, int n, int d) {
            if (n == 3 && value != null) {
                // For type 3 only "1", "y", "yes", "true" and "T" give true; anything else,
                // including an empty string, gives false; a null stays null. All other types stay
                // as text.
                if (value.Equals("1") ||
                    StringSlicer.t(value, "y") ||
                    StringSlicer.t(value, "yes") ||
                    StringSlicer.t(value, "true") ||
                    StringSlicer.t(value, "T")) {
                    return true;
                } else {
                    return false;
                }
            }
            return value;
        }
        /// <summary>
        /// The shared table used by CreateResultsTable.
        /// </summary>
        public static SqlTable LastResultInfoTable = new SqlTable("LastResultInfo");
        /// <summary>
        /// Carries the chosen data access and the resolved table from ResolveTable to each
        /// operation.
        /// </summary>
        private sealed class TableContext {
            public IDataAccess DataAccess;
            public SqlTable Table;
            public string TableName;
            public TableContext(IDataAccess dataAccess, SqlTable table, string tableName) {
                DataAccess = dataAccess;
                Table = table;
                TableName = tableName;
            }
        }
    }
}
