using System;
using System.Text;
using System.Data.Common;
using System.Data;
using System.Reflection;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Schema provider for DB2.
    /// </summary>
    internal class Db2SchemaProvider : DataAccessBase3
    {
        /// <summary>
        /// These codes are the connector's own SQL type codes; IsMetadataTable,
        /// ConvertParameterValue, ReadFieldValue and CreateTypeDefinitions all compare against
        /// them, so changing one value changes every mapping at once.
        /// </summary>
        private const int TypeBinary = 1;
        private const int TypeBoolean = 3;
        private const int TypeDate = 5;
        private const int TypeDateTime = 6;
        private const int TypeDecimal = 7;
        private const int TypeDouble = 8;
        private const int TypeShort = 10;
        private const int TypeInteger = 11;
        private const int TypeLong = 12;
        private const int TypeReal = 15;
        private const int TypeString = 16;
        private const int TypeTime = 17;

        /// <summary>
        /// Used as the size when a column or parameter row has no length value, so a missing length
        /// becomes 2000 rather than zero.
        /// </summary>
        private const int DefaultColumnSize = 2000;

        /// <summary>
        /// The catalog name for DB2.
        /// </summary>
        private string mDb2Catalog;

        /// <summary>
        /// Create a new Connection Helper object.
        /// </summary>
        /// <param name="conn">The connection object to be created.</param>
        public Db2SchemaProvider(IDataConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// The capabilities of DB2.
        /// </summary>
        /// <returns>An object defining what DB2 supports.</returns>
        public override DbOption GetDbOption()
        {
            // The option object is built once and reused; later calls return the same instance
            // even if the base result would differ.
            if (CachedDbOption == null)
            {
                CachedDbOption = base.GetDbOption();
            }
            return CachedDbOption;
        }

        /// <summary>
        /// Get the capabilities of the DB2 Connector(different from the actual Driver).
        /// </summary>
        /// <returns>An object defining what the Connector supports for DB2.</returns>
        public override ConnectionSettings GetProcessorOptions()
        {
            // Unlike GetDbOption this is rebuilt on every call, so the excluded keys are set again
            // each time.
            ProcessorOptions = base.GetProcessorOptions();
            ConnectionSettings connOption = ProcessorOptions;

            // The "database" and "server" keys are put in ExcludedProperties, replacing whatever
            // list the base returned.
            string[] stringDataTypeRequiredOptions = new string[] { "database", "server" };
            connOption.ExcludedProperties = stringDataTypeRequiredOptions;
            return ProcessorOptions;
        }

        /// <summary>
        /// Connect DB2.
        /// </summary>
        public override void Connect()
        {
            base.Connect();
            // The catalog is taken from the open connection, so GetCatalogs and GetSchemas report
            // nothing useful before Connect has run.
            mDb2Catalog = Connection.Database;
        }

        /// <summary>
        /// Get the names of catalogs.
        /// </summary>
        /// <returns>An array of names of catalogs.</returns>
        public override string[] GetCatalogs()
        {
            this.EnsureOpened();

            LogMessage("Invoking getCatalogs()", InfoLogLevel);

            LogMessage("Single Catalog:" + mDb2Catalog, InfoLogLevel);
            // DB2 is treated as having exactly one catalog, the database of the current
            // connection.
            return new string[] { mDb2Catalog };
        }

        /// <summary>
        /// Get the names of schemas.
        /// </summary>
        /// <param name="catalog">The name of a catalog.</param>
        /// <returns>An array of names of schemas.</returns>
        public override SchemaInfo[] GetSchemas(string catalog)
        {
            EnsureOpened();

            LogMessage(Utilities.FormatWithArgs("Invoking getSchemas({0})", new string[] { catalog }), InfoLogLevel);

            // A null catalog means "any" and lists the schemas; a different catalog name, compared
            // ignoring case, yields an empty array instead of an error.
            if (catalog != null && !Utilities.EqualsIgnoreCase(catalog, mDb2Catalog))
            {
                return new SchemaInfo[] { };
            }

            DataTable schemasTable = Connection.GetSchema("Schemas");
            SchemaInfo[] schemas = new SchemaInfo[schemasTable.Rows.Count];
            for (int i = 0; i < schemasTable.Rows.Count; i++)
            {
                DataRow schemaRow = schemasTable.Rows[i];
                // Every schema is reported under the connection's catalog, whatever catalog the
                // caller passed.
                schemas[i] = new SchemaInfo(
                    mDb2Catalog,
                    schemaRow["TABLE_SCHEMA"] as string,
                    null);

                LogMessage(Utilities.FormatWithArgs("SchemaInfo Catalog:{0}, Schema:{1}", new string[] {
                    schemas[i].GetCatalogName(),
                    schemas[i].GetSchemaName()
                }), InfoLogLevel);
            }

            LogMessage("Success getSchemas. SchemaCount:" + schemas.Length, InfoLogLevel);

            return schemas;
        }

        /// <summary>
        /// Get the primary key information of the table on DB2 server.
        /// </summary>
        /// <param name="catalog">The name of a catalog of the table.</param>
        /// <param name="schema">The name of a schema of the table.</param>
        /// <param name="table">The name of the table to retrieve primary key information.</param>
        /// <returns>Columns of primary key.</returns>
        public override ItemList<string> GetKeyColumnNames(string catalog, string schema, string table)
        {
            ResultTable genericResultSet = new ResultTable(
                Connection.GetSchema("PrimaryKeys", new string[] { catalog, schema, FormatIfInsensitive(table) }));
            return ReadPrimaryKeyNames(genericResultSet, catalog, schema, table);
        }

        /// <summary>
        /// Get tables on DB2 server
        /// </summary>
        /// <param name="catalog">The name of a catalog for retrieving the tables.</param>
        /// <param name="schema">The name of a schema for retrieving the tables.</param>
        /// <param name="isTable">If the value is true, schema's tables will be returned,
        /// otherwise view will be returned.</param>
        /// <returns>An array of TableInfo.</returns>
        protected internal override TableInfo[] GetTables(string catalog, string schema, bool isTable)
        {
            ResultTable genericResultSet = new ResultTable(
                Connection.GetSchema("Tables", new string[] { catalog, schema, null, isTable ? "TABLE" : "VIEW" }));
            return ReadTables(genericResultSet, catalog, schema, isTable);
        }


        /// <summary>
        /// Get the columns of a table on DB2 server.
        /// </summary>
        /// <param name="catalog">The catalog of the table.</param>
        /// <param name="schema">The schema of the table.</param>
        /// <param name="table">The name of a table.</param>
        /// <returns>An array of ColumnInfo.</returns>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            EnsureOpened();

            LogMessage(Utilities.FormatWithArgs("Invoking getColumns({0}, {1}, {2})", new string[] {
                catalog, schema, table
            }), InfoLogLevel);
            QueryParameterCollection queryParameters = new QueryParameterCollection();

            StringBuilder statement = new StringBuilder("SELECT TABSCHEMA AS ");
            statement.Append("TABSCHEMA");

            statement.Append(", TABNAME, COLNAME, TYPENAME, KEYSEQ, LENGTH, COLNO, SCALE, NULLS, IDENTITY FROM SYSCAT.COLUMNS WHERE ");
            // With no schema the filter is on table name only, so same-named tables in several
            // schemas all come back in one result.
            if (!string.IsNullOrEmpty(schema))
            {
                queryParameters.Add(new QueryParameter(
                    "TABLE_SCHEMA",
                    schema));
                // The trailing " AND " relies on the table-name condition always being appended
                // next.
                statement.Append("TABSCHEMA=").Append("@TABLE_SCHEMA").Append(" AND ");
            }

            queryParameters.Add(new QueryParameter(
                "TABLE_NAME",
                table));
            // Ordering by COLNO keeps columns in their declared order; MergeTableData depends on
            // that order for the index of each key column.
            statement.Append("TABNAME=").Append("@TABLE_NAME").Append(" ORDER BY COLNO");

            ResultTable genericResultSet = ExecuteMetaQuery(statement.ToString(), queryParameters);

            return ReadColumns(genericResultSet, null, catalog, schema, table);
        }

        /// <summary>
        /// Generate an alter table statement.
        /// </summary>
        /// <param name="query">The information for the alteration.</param>
        /// <returns>An alter table statement for DB2.</returns>
        public override string BuildSqlText(SqlStatement query)
        {
            if (query != null && query is SqlAlterTableStatement)
            {
                SqlAlterTableStatement alterTable = (SqlAlterTableStatement)query;
                // Only renames get DB2's RENAME TABLE syntax; every other statement, including
                // null, goes to the base builder.
                if (alterTable.GetAlterTableAction() is ReNameTableAction)
                {
                    ReNameTableAction renameTable = (ReNameTableAction)alterTable.GetAlterTableAction();
                    return Utilities.FormatWithArgs("RENAME TABLE {0} TO {1}", new string[] {
                        BuildTableSql(alterTable.GetTable()),
                        BuildTableSql(renameTable.GetNameToTable()) });
                }
            }

            return base.BuildSqlText(query);
        }



        /// <summary>
        /// Invoke an alter table action. The column data type alteration is disabled for DB2.
        /// </summary>
        /// <param name="engine">The SQLQuery engine.</param>
        /// <param name="table">The table name to be modified.</param>
        /// <param name="operation">The alter the table's operation defined through the operation</param>
        /// <returns>The result of the alteration.</returns>
        public override ResultAccumulator TransferData(IResultSet engine, SqlTable table, ParseOptions operation)
        {
            // The options are cloned so clearing the flag below does not change the caller's
            // object.
            ParseOptions op = operation.Clone();
            if (op.HasModeFlag(1))
            {
                if (op.HasOptionFlag(32))
                {
                    // When mode flag 1 is set, option flag 32 is cleared and a warning logged, so
                    // the transfer goes ahead without that option instead of failing.
                    op.OptionFlags &= ~32;
                    WriteLog(WarningLogLevel, "",
                        "The column data type alteration is disabled.", null);
                }
            }
            return base.TransferData(engine, table, op);
        }

        /// <summary>
        /// Merge the source table and destination table. 
        /// </summary>
        /// <param name="src">The source table.</param>
        /// <param name="dest">The destination table.</param>
        public override void MergeTableData(SqlTable src, SqlTable dest)
        {
            // Merge is refused when the server version is not supported, before any metadata is
            // read.
            if (!IsServerVersionSupported())
            {
                throw new StatementException(ProviderMessages.Format("The merge operation is not supported in {0} data base.", new object[] { ProviderName() }));
            }
            // Only the destination name is normalised; the source table is used as passed.
            SqlTable destTable = new SqlTable(
                NormalizeIdentifier(dest.GetCatalog()),
                NormalizeIdentifier(dest.GetSchema()),
                NormalizeIdentifier(dest.GetName()));
            //get all columns of the given destination table
            ColumnInfo[] columns = GetColumns(destTable.GetCatalog(), destTable.GetSchema(), destTable.GetName());
            ItemList<string> names = new ItemList<string>();
            ItemList<int> pkIndices = new ItemList<int>();
            for (int i = 0, limit = columns.Length; i < limit; ++i)
            {
                ColumnInfo column = columns[i];
                names.Add(column.GetColumnName());
                // Columns whose KEYSEQ is above zero become the merge keys; with none, the ON
                // clause built later is empty.
                if (column.GetIsKey())
                {
                    pkIndices.Add(i);
                }
            }
            // The key positions are copied to a plain array because CreateMergeFor takes int[].
            int[] pkIndexArray = new int[pkIndices.CountItems()];
            for (int i = 0, limit = pkIndexArray.Length; i < limit; ++i)
            {
                pkIndexArray[i] = pkIndices.GetItem(i);
            }
            string mergeSql = CreateMergeFor(
                BuildTableSql(destTable),
                BuildTableSql(src),
                names,
                pkIndexArray);
            ExecuteAndClose(
                new SQLQuery(
                    new SqlParser(mergeSql, null, EvdeFen.Sql.StatementType.UNKNOWN), 1),
                null,
                0);
        }

        /// <summary>
        /// Make the cloned table of the given table.
        /// </summary>
        /// <param name="t">The table will be created a new one.</param>
        /// <param name="destTable">To be created table.</param>
        /// <param name="copyData">if true, the existing destination table is dropped first</param>
        /// <returns>The new table.</returns>
        public override SqlTable CreateTempTable(SqlTable t, SqlTable destTable, bool copyData)
        {
            SqlTable tempTable = new SqlTable(
                NormalizeIdentifier(destTable.GetCatalog()),
                NormalizeIdentifier(destTable.GetSchema()),
                NormalizeIdentifier(destTable.GetName()));
            // When copyData is true, any existing table with the target name is dropped first;
            // otherwise CREATE TABLE fails if that name already exists.
            if (copyData)
            {
                RemoveTableSilently(tempTable);
            }

            // LIKE copies the column definitions of the source; INCLUDING IDENTITY COLUMN
            // ATTRIBUTES also keeps identity settings, so generated keys behave the same.
            string cloneSqlStatement = Utilities.FormatWithArgs("CREATE TABLE {0} LIKE {1} INCLUDING IDENTITY COLUMN ATTRIBUTES", new string[] {
                    BuildTableSql(tempTable),
                    BuildTableSql(t) });
            ExecuteAndClose(
                new SQLQuery(
                    new SqlParser(cloneSqlStatement, null, EvdeFen.Sql.StatementType.UNKNOWN), 1),
                null,
                0);
            SqlTable destTableCopy = tempTable;
            return destTableCopy;
        }

        /// <summary>
        /// Get the name of database product.
        /// </summary>
        /// <returns>The name of database product DB2</returns>
        protected internal override string ProviderName()
        {
            return "DB2";
        }

        /// <summary>
        /// Create the data provider for DB2.
        /// </summary>
        /// <param name="db">The name of the database.</param>
        /// <param name="driver">The name of the driver.</param>
        /// <param name="info">The connection properties.</param>
        /// <returns>The provider loaded from IBM.Data.DB2.</returns>
        protected internal override DataProviderBase CreateQueryProcessor(string db, string driver, TypedHashtable<string, string> info)
        {
            // The driver and database arguments are not used; the DB2 provider is always chosen by
            // its invariant name.
            DataProviderBase res = DataProviderBase.CreateProvider("IBM.Data.DB2");
            return res;
        }

        /// <summary>
        /// Get a new command builder.
        /// </summary>
        /// <returns>The command builder.</returns>
        protected internal override CommandBuilder CreateSqlModifier()
        {
            CommandBuilder res = new CommandBuilder(this, true, true);
            return res;
        }

        /// <summary>
        /// Get the connection string from the connection properties.
        /// </summary>
        /// <returns>The connection string.</returns>
        protected internal override string BuildConnectionString(TypedHashtable<string, string> props)
        {
            StringBuilder connStr = new StringBuilder();

            string serverName = props.GetItem("server");
            // Server and port are required and throw when missing or empty; database, user and
            // password are added only when given.
            if (serverName == null || serverName.Length <= 0)
            {
                throw new DetailedException("DB2", "You must provide a server to connect.");
            }
            // The port follows the server after a colon, e.g. server "db1" and port "50000" give
            // "Server=db1:50000;".
            connStr.Append("Server=").Append(serverName).Append(":");

            string portNumber = props.GetItem("port");
            if (portNumber == null || portNumber.Length <= 0)
            {
                throw new DetailedException("DB2", "To connect please provide a value for port.");
            }
            connStr.Append(portNumber).Append(";");

            string database = props.GetItem("database");
            if (database != null && database.Length > 0)
            {
                // Values are appended as given, without quoting or escaping.
                connStr.Append("Database=").Append(database).Append(";");
            }

            string userName = props.GetItem("user");
            if (userName != null && userName.Length > 0)
            {
                connStr.Append("UID=").Append(userName).Append(";");
            }

            string password = props.GetItem("password");
            if (password != null && password.Length > 0)
            {
                connStr.Append("PWD=").Append(password).Append(";");
            }

            return connStr.ToString();
        }

        /// <summary>
        /// Create a new Column object for DB2.
        /// </summary>
        /// <param name="columnDatas">The data about the column.</param>
        /// <param name="pks">The primary key columns.</param>
        /// <param name="catalog">The name of catalog.</param>
        /// <param name="schema">The name of schema.</param>
        /// <param name="table">The name of table.</param>
        /// <returns>A new ColumnInfo object for DB2.</returns>
        protected internal override ColumnInfo CreateColumnInfo(ResultTable columnDatas, ItemList<string> pks, string catalog, string schema, string table)
        {
            // "tabschema" is read into the catalog slot and "tabname" into the schema slot, and
            // null is passed as the table name.
            string cat = columnDatas.GetStringOrDefault("tabschema", schema);
            string sch = columnDatas.GetStringOrDefault("tabname", table);
            string name = columnDatas.GetString("colname");
            string strTypeName = columnDatas.GetString("typename");
            // -99 is passed as the type code with the DB2 type name to produce the isSearchable
            // value.
            string searchableValue = GetBooleanLiteral(-99, strTypeName);
            // Extra info is a flat list of name/value pairs: isSearchable, then SystemDataType
            // holding the raw DB2 type name.
            ItemList<string> extraInfoNames = new ItemList<string>();
            extraInfoNames.Add("isSearchable");
            extraInfoNames.Add(searchableValue);
            extraInfoNames.Add("SystemDataType");
            extraInfoNames.Add(strTypeName);
            int type = IsMetadataTable(strTypeName);
            // A missing length falls back to DefaultColumnSize, e.g. 2000.
            int size = columnDatas.GetIntOrDefault("length", DefaultColumnSize);
            ColumnInfo column = new ColumnInfo(
                columnDatas.GetInt("COLNO"),	// original position
                null,	// tableName
                cat,	// catalog
                sch,			// schema
                name,			// column name
                type,			// data type
                0,		        // declared length
                size,	        // maximum length
                SchemaDefinitions.AdjustLengthForType(type, size),
                columnDatas.GetInt("scale"), // scale
                false,	// isAutoIncrement
                true,           // searchable
                false,		    // currency
                Utilities.ParseBoolStrict(columnDatas.GetString("nulls"), false), // optional
                false,   // read-only
                (columnDatas.GetIntOrDefault("keyseq", 0) > 0),		// key
                Utilities.ParseBoolStrict(columnDatas.GetString("identity"), false),	// isIdentity
                null,	// format
                null,   // default value;
                extraInfoNames);                 // extra info
            return column;
        }

        /// <summary>
        /// Convert a value to the form expected by DB2.
        /// </summary>
        /// <param name="value">The column value.</param>
        /// <param name="sqlType">The SQL type of the value.</param>
        /// <param name="targetType">The expected SQL type.</param>
        /// <returns>The converted value.</returns>
        protected internal override object ConvertParameterValue(object value, int sqlType, int targetType)
        {
            // Date-time values are checked first, whatever sqlType says, and are converted using
            // the GMT storage setting.
            if (value is FlexibleDateTime)
            {
                return GetDateTimeValue((FlexibleDateTime)value, StoreGmtDateTime);
            }
            else if (sqlType == TypeBoolean)
            {
                if (value is bool)
                {
                    // Booleans are sent to DB2 as 1 or 0; a non-bool value for a boolean column
                    // passes through as is.
                    return (bool)value ? 1 : 0;
                }
            }
            else if (value == null && sqlType == TypeBinary)
            {
                return GetDb2Null();
            }
            return value;
        }

        /// <summary>
        /// Get the value from DB record for DB2.
        /// </summary>
        /// <param name="rs">The data reader.</param>
        /// <param name="columnIndex">The column index.</param>
        /// <param name="dbmsDataType">The SQL type residing a column.</param>
        /// <returns>The value.</returns>
        protected internal override object ReadFieldValue(IDataReader rs, int columnIndex, int dbmsDataType)
        {
            // Timestamps and binaries have DB2-specific readers; all other types use the base
            // reader.
            if (dbmsDataType == TypeDateTime)
            {
                return ReadDateTimeValue(rs, columnIndex, StoreGmtDateTime);
            }
            else if (dbmsDataType == TypeBinary)
            {
                return ReadBytes(rs, columnIndex);
            }
            return base.ReadFieldValue(rs, columnIndex, dbmsDataType);
        }


        /// <summary>
        /// Obtain the SQL data type.
        /// </summary>
        /// <param name="strTypeName">The name of data type.</param>
        /// <returns>The SQL data type.</returns>
        protected internal int IsMetadataTable(string strTypeName)
        {
            int type;
            if (Utilities.EqualsInvariant(strTypeName, "SMALLINT"))
            {
                type = TypeShort;
            }
            else if (Utilities.EqualsInvariant(strTypeName, "INT") || Utilities.EqualsInvariant(strTypeName, "INTEGER"))
            {
                type = TypeInteger;
            }
            else if (Utilities.EqualsInvariant(strTypeName, "BIGINT"))
            {
                type = TypeLong;
            }
            else if (Utilities.EqualsInvariant(strTypeName, "DECIMAL") || Utilities.EqualsInvariant(strTypeName, "NUMERIC"))
            {
                type = TypeDecimal;
            }
            else if (Utilities.EqualsInvariant(strTypeName, "DOUBLE"))
            {
                type = TypeDouble;
            }
            else if (Utilities.EqualsInvariant(strTypeName, "REAL") || Utilities.EqualsInvariant(strTypeName, "FLOAT") || Utilities.EqualsInvariant(strTypeName, "DECFLOAT"))
            {
                type = TypeReal;
            }
            else if (Utilities.EqualsInvariant(strTypeName, "DATE"))
            {
                type = TypeDate;
            }
            else if (Utilities.EqualsInvariant(strTypeName, "TIME"))
            {
                type = TypeTime;
            }
            else if (Utilities.EqualsInvariant(strTypeName, "TIMESTAMP"))
            {
                type = TypeDateTime;
            }
            else if (Utilities.EqualsInvariant(strTypeName, "CHARACTER") ||
                Utilities.EqualsInvariant(strTypeName, "VARCHAR") ||
                Utilities.EqualsInvariant(strTypeName, "LONG VARCHAR") ||
                Utilities.EqualsInvariant(strTypeName, "CLOB"))
            {
                type = TypeString;
            }
            else if (Utilities.EqualsInvariant(strTypeName, "BLOB"))
            {
                type = TypeBinary;
            }
            else
            {
                type = TypeString;
            }
            return type;
        }

        /// <summary>
        /// Create a new SpInfo for DB2 with the given data
        /// </summary>
        /// <param name="spData">The data</param>
        /// <param name="catalog">The default catalog.</param>
        /// <param name="schema">The default schema.</param>
        /// <returns>The SpInfo</returns>
        protected internal override SpInfo CreateSpInfo(ResultTable spData, String catalog, String schema)
        {
            SpInfo result = new SpInfo(
                spData.GetStringOrDefault("procedure_catalog", catalog),
                spData.GetStringOrDefault("procedure_schema", schema),
                spData.GetString("procedure_name"),
                spData.GetString("procedure_type_name"),
                null,
                null);
            return result;
        }

        /// <summary>
        /// Create a new SpParamater object for DB2 with the given data
        /// </summary>
        /// <param name="spParameterData">A result set containing the data.</param>
        /// <param name="catalog">The default catalog.</param>
        /// <param name="schema">The default schema.</param>
        /// <param name="spName">The default procedure name.</param>
        /// <returns>A new SpParameterInfo object for DB2.</returns>
        protected internal override SpParameterInfo CreateSpParameterInfo(ResultTable spParameterData, String catalog, String schema, String spName)
        {
            string cat = spParameterData.GetStringOrDefault("procedure_catalog", catalog);
            string sch = spParameterData.GetStringOrDefault("procedure_schema", schema);
            string pro = spParameterData.GetStringOrDefault("procedure_name", spName);
            string name = spParameterData.GetString("column_name");
            string sqlType = spParameterData.GetString("sql_type_name");

            int type = GetTypeCodeFromName(sqlType);
            int size = spParameterData.GetIntOrDefault("column_size", DefaultColumnSize);
            int colType = spParameterData.GetIntOrDefault("column_type", 0);
            int position = spParameterData.GetInt("ordinal_position");
            SpParameterInfo info = new SpParameterInfo(
                position,
                Utilities.FormatWithArgs("[{0}].[{1}].[{2}].[@{3}]", new string[] { cat, sch, pro, name }),
                cat,
                sch,
                pro,
                name,
                colType,
                type,
                size,
                SchemaDefinitions.AdjustLengthForType(type, size),
                spParameterData.GetInt("numeric_scale"),
                false,
                false,
                GetSqlTypeName(type),
                null,
                null);
            return info;
        }

        /// <summary>
        /// This is a helper method to quote for table name if it is necessary.
        /// </summary>
        /// <param name="name"> The table name. </param>
        /// <returns> The quoted table identifier. </returns>
        private string FormatIfInsensitive(string name)
        {
            // Null, empty, already quoted or all-upper-case names are returned unchanged;
            // otherwise the name is wrapped in double quotes so DB2 keeps its case.
            if (Utilities.IsNullOrEmpty(name) ||
                name.StartsWith("\"") ||
                name.ToUpper().Equals(name))
            {
                return name;
            }
            return "\"" + name + "\"";
        }

        /// <summary>
        /// Generate a select statement to get max value of a column in the table.
        /// </summary>
        /// <param name="columnName">The name of a column for finding the max value.</param>
        /// <param name="catalog">The catalog. </param>
        /// <param name="schema">The schema. </param>
        /// <param name="table">The table. </param>
        /// <returns>A MaxValue select statement.</returns>
        protected internal override string GetIdentityValueSql(string columnName, string catalog, string schema, string table)
        {
            // The column name is inserted as given, both as the expression and as the alias.
            string sql = Utilities.FormatWithArgs("SELECT MAX({0}) AS {1} FROM {2}", new string[] { columnName, columnName, this.BuildTableSql(new SqlTable(catalog, schema, table)) });
            return sql;
        }

        /// <summary>
        /// Create the type definitions for DB2.
        /// </summary>
        protected internal override ObjectList CreateTypeDefinitions()
        {
            ObjectList tMappingResultSet = new ObjectList();

            SchemaOptions data = new SchemaOptions();
            data.DisplayName = "VARCHAR";
            // In these entries MaxLength holds the type code and Scale the size limit; the VARCHAR
            // entry has IsEnabled false.
            data.MaxLength = TypeString;
            data.Scale = 4000;
            data.Description = "VARCHAR({0})";
            data.DefaultValue = "length";
            data.Prefix = null;
            data.Suffix = null;
            data.Category = "VARCHAR";
            data.IsEnabled = false;
            data.IsVisible = true;
            tMappingResultSet.Add(data);

            data = new SchemaOptions();
            data.DisplayName = "CLOB";
            data.MaxLength = TypeString;
            data.Scale = Int32.MaxValue;
            data.Description = "CLOB";
            data.DefaultValue = null;
            data.Prefix = null;
            data.Suffix = null;
            data.Category = "VARCHAR";
            data.IsEnabled = true;
            data.IsVisible = true;
            tMappingResultSet.Add(data);

            // SMALLINT appears twice: this entry maps the boolean code to category BIT, and a
            // later one maps the short code.
            data = new SchemaOptions();
            data.DisplayName = "SMALLINT";
            data.MaxLength = TypeBoolean;
            data.Scale = 5;
            data.Description = "SMALLINT";
            data.DefaultValue = null;
            data.Prefix = null;
            data.Suffix = null;
            data.Category = "BIT";
            data.IsEnabled = true;
            data.IsVisible = true;
            tMappingResultSet.Add(data);

            data = new SchemaOptions();
            data.DisplayName = "BLOB";
            data.MaxLength = TypeBinary;
            data.Scale = Int32.MaxValue;
            data.Description = "BLOB";
            data.DefaultValue = null;
            data.Prefix = null;
            data.Suffix = null;
            data.Category = "BINARY";
            data.IsEnabled = true;
            data.IsVisible = true;
            tMappingResultSet.Add(data);

            data = new SchemaOptions();
            data.DisplayName = "BIGINT";
            data.MaxLength = TypeLong;
            data.Scale = 20;
            data.Description = "BIGINT";
            data.DefaultValue = null;
            data.Prefix = null;
            data.Suffix = null;
            data.Category = "BIGINT";
            data.IsEnabled = true;
            data.IsVisible = true;
            tMappingResultSet.Add(data);

            data = new SchemaOptions();
            data.DisplayName = "INT";
            data.MaxLength = TypeInteger;
            data.Scale = 10;
            data.Description = "INT";
            data.DefaultValue = null;
            data.Prefix = null;
            data.Suffix = null;
            data.Category = "INTEGER";
            data.IsEnabled = true;
            data.IsVisible = true;
            tMappingResultSet.Add(data);

            data = new SchemaOptions();
            data.DisplayName = "SMALLINT";
            data.MaxLength = TypeShort;
            data.Scale = 5;
            data.Description = "SMALLINT";
            data.DefaultValue = null;
            data.Prefix = null;
            data.Suffix = null;
            data.Category = "SMALLINT";
            data.IsEnabled = true;
            data.IsVisible = true;
            tMappingResultSet.Add(data);

            data = new SchemaOptions();
            data.DisplayName = "REAL";
            data.MaxLength = TypeReal;
            data.Scale = 24;
            data.Description = "REAL";
            data.DefaultValue = null;
            data.Prefix = null;
            data.Suffix = null;
            data.Category = "FLOAT";
            data.IsEnabled = true;
            data.IsVisible = true;
            tMappingResultSet.Add(data);

            data = new SchemaOptions();
            data.DisplayName = "DOUBLE";
            data.MaxLength = TypeDouble;
            data.Scale = 53;
            data.Description = "DOUBLE";
            data.DefaultValue = null;
            data.Prefix = null;
            data.Suffix = null;
            data.Category = "DOUBLE";
            data.IsEnabled = true;
            data.IsVisible = true;
            tMappingResultSet.Add(data);

            data = new SchemaOptions();
            data.DisplayName = "DECIMAL";
            data.MaxLength = TypeDecimal;
            data.Scale = 31;
            data.Description = "DECIMAL({0}, {1})";
            data.DefaultValue = "precision, scale";
            // The DECIMAL entry fills DECIMAL({0}, {1}) with "31" and "0" and is not visible.
            data.Prefix = "31";
            data.Suffix = "0";
            data.Category = "DECIMAL";
            data.IsEnabled = true;
            data.IsVisible = false;
            tMappingResultSet.Add(data);

            data = new SchemaOptions();
            data.DisplayName = "DATE";
            data.MaxLength = TypeDate;
            data.Scale = 10;
            data.Description = "DATE";
            data.DefaultValue = null;
            data.Prefix = null;
            data.Suffix = null;
            data.Category = "DATE";
            data.IsEnabled = true;
            data.IsVisible = true;
            tMappingResultSet.Add(data);

            data = new SchemaOptions();
            data.DisplayName = "TIME";
            data.MaxLength = TypeTime;
            data.Scale = 8;
            data.Description = "TIME";
            data.DefaultValue = null;
            data.Prefix = null;
            data.Suffix = null;
            data.Category = "TIME";
            data.IsEnabled = true;
            data.IsVisible = true;
            tMappingResultSet.Add(data);

            data = new SchemaOptions();
            data.DisplayName = "TIMESTAMP";
            data.MaxLength = TypeDateTime;
            data.Scale = 32;
            data.Description = "TIMESTAMP";
            data.DefaultValue = null;
            data.Prefix = null;
            data.Suffix = null;
            data.Category = "TIMESTAMP";
            data.IsEnabled = true;
            data.IsVisible = true;
            tMappingResultSet.Add(data);

            return tMappingResultSet;
        }

        /// <summary>
        /// Remove the table only if the table exist.
        /// </summary>
        /// <param name="tmpTable"> The table to be removed. </param>
        private void RemoveTableSilently(SqlTable tmpTable)
        {
            StringBuilder removeTableStatement = new StringBuilder();

            removeTableStatement.Append("BEGIN\n");
            // SQLSTATE 42704 is DB2's "undefined object" state; the empty handler lets the block
            // go on when the table does not exist.
            removeTableStatement.Append("  DECLARE CONTINUE HANDLER FOR SQLSTATE '42704'\n");
            removeTableStatement.Append("  BEGIN END;\n");
            // The table name goes into the quoted dynamic statement, so a name containing a single
            // quote would break it.
            removeTableStatement.Append("  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n");
            removeTableStatement.Append("END\n");

            string removeQueryStr = Utilities.FormatWithArgs(removeTableStatement.ToString(), new string[] {
                BuildTableSql(tmpTable) });
            ExecuteAndClose(
                new SQLQuery(
                    new SqlParser(removeQueryStr, null, EvdeFen.Sql.StatementType.UNKNOWN), 1),
                new QueryParameterCollection(),
                0);
        }

        /// <summary>
        /// Make the MERGE statement for DB2.
        /// </summary>
        /// <param name="destTable"> The destination table </param>
        /// <param name="fromTable"> The source table. </param>
        /// <param name="columns"> The columns in the destination. </param>
        /// <param name="mergeColumns"> The merge key columns. </param>
        /// <returns>The merge statement.</returns>
        private string CreateMergeFor(string destTable,
            String fromTable,
            ItemList<string> columns,
            int[] mergeColumns)
        {
            // A and B alias the destination and the source; every clause refers to columns through
            // them.
            StringBuilder mergeOn = new StringBuilder();
            // Create the ON condition in the MERGE INTO SQL
            StringBuilder mergeUpdate = new StringBuilder();
            // Create the clause that updates the non-key columns, when there is a match.
            StringBuilder mergeInsertCols = new StringBuilder();
            StringBuilder mergeInsertColVals = new StringBuilder();
            // Create the clauses that inserts the non-matching rows into the destination table.
            for (int c = 0, limit = columns.CountItems(); c < limit; ++c)
            {
                String col = columns.GetItem(c);

                // If this column is a merge key, skip to add in UPDATE clause
                bool bMerge = false;
                // Key columns go only into the ON condition; all other columns form the UPDATE
                // list.
                for (int i = 0; i < mergeColumns.Length; i++)
                {
                    if (mergeColumns[i] == c)
                    {
                        bMerge = true;
                        if (mergeOn.Length > 0) mergeOn.Append(" AND ");
                        mergeOn.Append("A.").Append(QuoteIdentifier(col)).Append("=B.").Append(QuoteIdentifier(col));
                        break;
                    }

                }

                if (!bMerge)
                {
                    if (mergeUpdate.Length > 0)
                    {
                        mergeUpdate.Append(",");
                    }
                    mergeUpdate.Append("A.").Append(QuoteIdentifier(col)).Append("=B.")
                        .Append(QuoteIdentifier(col));

                }

                // Every column, keys included, is inserted for rows with no match.
                if (mergeInsertCols.Length > 0)
                {
                    mergeInsertCols.Append(",");
                    mergeInsertColVals.Append(",");
                }
                mergeInsertCols.Append(QuoteIdentifier(col));
                mergeInsertColVals.Append("B.").Append(QuoteIdentifier(col));
            }

            // With only key columns the WHEN MATCHED clause is dropped, since an empty SET list is
            // invalid. E.g. columns ID,NAME with key 0 give ON (A."ID"=B."ID") UPDATE SET
            // A."NAME"=B."NAME".
            return "MERGE INTO " + destTable + " A USING " + fromTable + " B ON (" + mergeOn.ToString() + ")"
                + (mergeUpdate.Length > 0 ? (" WHEN MATCHED THEN UPDATE SET " + mergeUpdate.ToString()) : "")
                + " WHEN NOT MATCHED THEN INSERT (" + mergeInsertCols.ToString() + ") VALUES (" + mergeInsertColVals.ToString() + ")";
        }

        /// <summary>
        /// Get a DB2 specific value for SQL Null.
        /// </summary>
        /// <returns>Db2Blob.Null object.</returns>
        private object GetDb2Null()
        {
            // The null object is looked up once by reflection from the connection's driver
            // assembly and kept in a static field shared by every instance.
            if (DB2BLOB_NULL == null && Connection != null)
            {
                try
                {
                    DB2BLOB_NULL = Connection.GetType().Assembly.GetType("IBM.Data.DB2Types.DB2Blob").GetField("Null").GetValue(null);
                }
                catch (Exception)
                {
                    LogMessage("Getting the DB2 Binrary Null object is failed.", ErrorLogLevel);
                    // A failed lookup is logged and rethrown, so a null binary parameter cannot be
                    // sent without it.
                    throw new Exception("Getting the DB2 Binrary Null object is failed.");
                }
            }
            return DB2BLOB_NULL;
        }

        /// <summary>
        /// Check if the driver matches 
        /// </summary>
        /// <returns>True if driver matched</returns>
        public static Boolean GetConnectionProperty(string driver)
        {
            // Matches "db2" or "IBM.Data.DB2" exactly; null or empty returns false.
            return (!Utilities.IsNullOrEmpty(driver)
                    && (Utilities.EqualsInvariant(driver, "db2")
                    || Utilities.EqualsInvariant(driver, "IBM.Data.DB2")));
        }

        /// <summary>
        /// Connection's object for Db2's Blob NULL.
        /// </summary>
        private static Object DB2BLOB_NULL = null;
    }
}
