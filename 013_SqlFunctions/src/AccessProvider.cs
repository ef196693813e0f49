/*
 * Adapts the shared data-access base to an OLE DB file database. It reports a fixed list of
 * statement capabilities, one fixed catalog, and one schema named after the provider. It reads
 * tables, columns and primary keys from the connection's schema tables. Before data transfer
 * reaches the base, it switches off column type alteration, column size alteration, row backup and
 * bulk mode. Temporary tables are created empty from a source with SELECT INTO, and merges run one
 * UPDATE over a RIGHT JOIN keyed on the target's primary-key columns. Parameter values are
 * adjusted before binding: dates map to object type, and dates before year 1753 are either nulled
 * or rejected.
 */
namespace SqlFunctions
{
    internal class AccessProvider : DataAccessBase3
    {
        public AccessProvider(EvdeFen.Sql.IDataConnection connection)
            : base(connection)
        {
        }

        public override EvdeFen.Sql.DbOption GetDbOption()
        {
            // The option object is built only on the first call and then reused, so every later
            // call returns the same instance with the same capability list.
            if (CachedDbOption == null)
            {
                CachedDbOption = new EvdeFen.Sql.DbOption(new EvdeFen.Sql.DbOptionBuilder());
                EvdeFen.Sql.DbOption option = CachedDbOption;
                // Callers read these nine statement kinds through SqlCap; a kind not in this array
                // is not reported as supported.
                string[] capabilities = new string[9];
                capabilities[0] = "CREATE";
                capabilities[1] = "DROP";
                capabilities[2] = "INSERT";
                capabilities[3] = "UPDATE";
                capabilities[4] = "DELETE";
                capabilities[5] = "MERGE";
                capabilities[6] = "BULKINSERT";
                capabilities[7] = "BULKUPDATE";
                capabilities[8] = "BULKDELETE";
                option.SqlCap = capabilities;
            }
            return CachedDbOption;
        }

        public override ConnectionSettings GetProcessorOptions()
        {
            // Each call fetches a fresh settings object from the base and stores it in
            // ProcessorOptions. The exclusion list is then replaced with a single entry, so any
            // exclusions the base set are dropped.
            ProcessorOptions = base.GetProcessorOptions();
            ConnectionSettings settings = ProcessorOptions;
            string[] excluded = new string[1];
            excluded[0] = "data source";
            settings.ExcludedProperties = excluded;
            return ProcessorOptions;
        }

        public override string[] GetCatalogs()
        {
            // The connection is opened first so this call behaves like the other metadata calls.
            // The single catalog is a fixed name and does not depend on the database file.
            this.EnsureOpened();
            LogMessage("Invoking getCatalogs()", DataAccessBase3.InfoLogLevel);
            LogMessage("Single Catalog:CData", DataAccessBase3.InfoLogLevel);
            string[] catalogs = new string[1];
            catalogs[0] = "CData";
            return catalogs;
        }

        public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
        {
            this.EnsureOpened();
            EvdeFen.Sql.SchemaInfo[] schemas;
            string[] args = new string[1];
            args[0] = catalog;
            LogMessage(Utilities.FormatWithArgs("Invoking getSchemas({0})", args), DataAccessBase3.InfoLogLevel);
            // A null catalog means no filter. The comparison ignores case, so a differently cased
            // catalog name still matches. Any other name yields an empty array, not null.
            bool matches = catalog == null || Utilities.EqualsIgnoreCase(catalog, "CData");
            if (!matches)
            {
                schemas = new EvdeFen.Sql.SchemaInfo[0];
            }
            else
            {
                args = new string[2];
                args[0] = "CData";
                args[1] = ProviderName();
                LogMessage(Utilities.FormatWithArgs("Single Schema. Catalog:{0}, Schema:{1}", args), DataAccessBase3.InfoLogLevel);
                schemas = new EvdeFen.Sql.SchemaInfo[1];
                // The schema name comes from ProviderName(), the same value ReadSchemaName
                // returns, so schemas listed here agree with the schema read back for tables.
                schemas[0] = new EvdeFen.Sql.SchemaInfo("CData", ProviderName(), (PropertyMap)null);
            }
            return schemas;
        }

        public override ItemList<string> GetKeyColumnNames(string catalog, string schema, string table)
        {
            ItemList<string> keyColumns = new ItemList<string>();
            // Primary keys can only be read through GetOleDbSchemaTable, which exists only on the
            // OLE DB connection type, so any other connection type raises an exception here.
            System.Data.OleDb.OleDbConnection oleDbConnection = Connection as System.Data.OleDb.OleDbConnection;
            if (oleDbConnection == null)
            {
                throw ProviderMessages.CreateException("AccessDataAccess", "The Access only support the OleDbConnection.", new object[0]);
            }
            // The restriction order is catalog, schema, table, as the OLE DB Primary_Keys rowset
            // expects; a null slot imposes no filter. GetColumns passes null catalog and schema,
            // so only the table name filters there.
            string[] restrictions = new string[3];
            restrictions[0] = catalog;
            restrictions[1] = schema;
            restrictions[2] = table;
            System.Data.DataTable keys = oleDbConnection.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Primary_Keys, restrictions);
            foreach (System.Data.DataRow row in keys.Rows)
            {
                // A composite key returns one row per key column, so each key column name is added
                // once. The 'as string' cast turns a DBNull name into null instead of throwing.
                keyColumns.Add(row["COLUMN_NAME"] as string);
            }
            return keyColumns;
        }

        public override ResultAccumulator TransferData(EvdeFen.Sql.IResultSet resultSet, EvdeFen.Sql.SqlTable table, ParseOptions options)
        {
            // The options are cloned so the caller's object keeps its flags and step after this
            // method strips them.
            ParseOptions effective = options.Clone();
            // The log text names this flag as column type alteration. Example: flags 48 lose 32
            // here and then 16 below, leaving 0, and two warnings are written.
            if (effective.HasOptionFlag(32))
            {
                effective.OptionFlags &= ~32;
                WriteLog(DataAccessBase3.WarningLogLevel, "", "The column type alteration is disabled.", null);
            }
            if (effective.HasOptionFlag(16))
            {
                effective.OptionFlags &= ~16;
                WriteLog(DataAccessBase3.WarningLogLevel, "", "The column size alteration is disabled.", null);
            }
            // Any non-zero step is reset to 0, and a warning is logged because the rows backup
            // needs table create, drop and rename.
            if (effective.Step != 0)
            {
                effective.Step = 0;
                WriteLog(DataAccessBase3.WarningLogLevel, "", "The 'ROWS BACKUP MANAGER' is disabled, because it requires create table, drop table and rename table capabilities.", new string[0]);
            }
            return base.TransferData(resultSet, table, effective);
        }

        public override EvdeFen.Sql.SqlTable CreateTempTable(EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable target, bool dropExisting)
        {
            // The returned table uses normalized catalog, schema and name, so callers get the same
            // identifiers the SQL below was built from.
            EvdeFen.Sql.SqlTable tempTable = new EvdeFen.Sql.SqlTable(NormalizeIdentifier(target.GetCatalog()), NormalizeIdentifier(target.GetSchema()), NormalizeIdentifier(target.GetName()));
            string tempTableSql = BuildTableSql(tempTable);
            string sourceTableSql = BuildTableSql(source);
            string[] args;
            // The drop runs only when asked and only if GetTables finds the table. A failed drop
            // is logged at info level and swallowed, so the create step still runs.
            if (dropExisting)
            {
                EvdeFen.Sql.TableInfo[] existing = GetTables(tempTable.GetCatalog(), tempTable.GetSchema(), tempTable.GetName());
                if (existing.Length > 0)
                {
                    try
                    {
                        args = new string[1];
                        args[0] = tempTableSql;
                        string dropSql = Utilities.FormatWithArgs("DROP TABLE {0}", args);
                        this.ExecuteAndClose(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(dropSql, (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
                    }
                    catch (System.Exception ex)
                    {
                        args = new string[2];
                        args[0] = tempTableSql;
                        args[1] = Utilities.GetExceptionMessage(ex);
                        LogMessage(Utilities.FormatWithArgs("Dropping '{0}' table is failed. {1}", args), DataAccessBase3.InfoLogLevel);
                    }
                }
            }
            args = new string[2];
            args[0] = tempTableSql;
            args[1] = sourceTableSql;
            // WHERE 1=0 matches no rows, so the new table takes the source's columns but starts
            // empty. Example: source Orders and temp T give "SELECT * INTO T FROM Orders WHERE
            // 1=0;" with identifiers as BuildTableSql renders them.
            string createSql = Utilities.FormatWithArgs("SELECT * INTO {0} FROM {1} WHERE 1=0;", args);
            this.ExecuteAndClose(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(createSql, (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
            return tempTable;
        }

        public override void MergeTableData(EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable target)
        {
            EvdeFen.Sql.SqlTable targetTable = new EvdeFen.Sql.SqlTable(NormalizeIdentifier(target.GetCatalog()), NormalizeIdentifier(target.GetSchema()), NormalizeIdentifier(target.GetName()));
            string targetTableSql = BuildTableSql(target);
            // Column order from GetColumns sets the positions that key indexes refer to. Example:
            // columns Id, Name, Qty with Id as the only key give names [Id, Name, Qty] and key
            // indexes [0].
            EvdeFen.Sql.ColumnInfo[] columns = GetColumns(targetTable.GetCatalog(), targetTable.GetSchema(), targetTable.GetName());
            ItemList<string> columnNames = new ItemList<string>();
            ItemList<int> keyIndexList = new ItemList<int>();
            for (int i = 0; i < columns.Length; i++)
            {
                EvdeFen.Sql.ColumnInfo column = columns[i];
                columnNames.Add(column.GetColumnName());
                if (column.GetIsKey())
                {
                    keyIndexList.Add(i);
                }
            }
            // The key positions are copied into a plain array, the form BuildUpdateFromJoin takes.
            int[] keyIndexes = new int[keyIndexList.CountItems()];
            for (int i = 0; i < keyIndexes.Length; i++)
            {
                keyIndexes[i] = keyIndexList.GetItem(i);
            }
            string updateSql = BuildUpdateFromJoin(targetTableSql, BuildTableSql(source), columnNames, keyIndexes);
            // The whole merge is one UPDATE statement, executed and closed immediately.
            this.ExecuteAndClose(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(updateSql, (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
        }

        public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            this.EnsureOpened();
            string[] args = new string[3];
            args[0] = catalog;
            args[1] = schema;
            args[2] = table;
            LogMessage(Utilities.FormatWithArgs("Invoking getColumns({0}, {1}, {2})", args), DataAccessBase3.InfoLogLevel);
            // Key names are read before the column rows so ReadColumns can mark which columns
            // belong to the primary key.
            ItemList<string> keyColumns = GetKeyColumnNames(null, null, table);
            // Only the third restriction slot, the table name, is set; catalog and schema stay
            // null and do not filter.
            string[] restrictions = new string[3];
            restrictions[2] = table;
            System.Data.DataTable schemaTable = Connection.GetSchema("Columns", restrictions);
            // Sorting the default view by ORDINAL_POSITION and copying it with ToTable gives rows
            // in table-definition order. The view's sort alone does not reorder the rows of the
            // original table.
            schemaTable.DefaultView.Sort = "ORDINAL_POSITION";
            schemaTable = schemaTable.DefaultView.ToTable();
            ResultTable resultTable = new ResultTable(schemaTable);
            return ReadColumns(resultTable, keyColumns, catalog, schema, table);
        }

        protected internal override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, bool tables)
        {
            string[] restrictions = new string[4];
            // The fourth restriction slot is the table type, so each call returns either base
            // tables or views, never both.
            restrictions[3] = (tables ? "TABLE" : "VIEW");
            ResultTable resultTable = new ResultTable(Connection.GetSchema("Tables", restrictions));
            return this.ReadTables(resultTable, catalog, schema, tables);
        }

        protected internal override string ProviderName()
        {
            // This name also serves as the only schema name in GetSchemas and ReadSchemaName.
            return "Access";
        }

        protected internal override string BuildConnectionString(TypedHashtable<string, string> properties)
        {
            TextBuilder builder = new TextBuilder();
            // Provider and Data Source are both required; any other property is ignored. Example:
            // Provider "P" and Data Source "c:\d.mdb" give "Provider=P;Data Source=c:\d.mdb;".
            string provider = properties.GetItem("Provider");
            if (Utilities.IsNullOrEmpty(provider))
            {
                throw new DetailedException("Access", "You must provide a Provider to connect access.");
            }
            builder.uS("Provider=").uS(provider).uS(";");
            string dataSource = properties.GetItem("Data Source");
            if (Utilities.IsNullOrEmpty(dataSource))
            {
                throw new DetailedException("Access", "You must provide a Data Source to connect access.");
            }
            builder.uS("Data Source=").uS(dataSource).uS(";");
            return builder.ToString();
        }

        protected internal override DataProviderBase CreateQueryProcessor(string name, string connectionString, TypedHashtable<string, string> properties)
        {
            // The query processor is given this provider's own rebuild options, so bracket quoting
            // and @ parameters apply to the SQL it regenerates.
            return new QA(name, CreateRebuildOptions());
        }

        protected internal override CommandBuilder CreateSqlModifier()
        {
            return new CommandBuilder(this, false, false);
        }

        protected internal override string ReadCatalogName(ResultTable table)
        {
            // Every table row reports the same fixed catalog, matching GetCatalogs.
            return "CData";
        }

        protected internal override string ReadSchemaName(ResultTable table)
        {
            return ProviderName();
        }

        protected internal override string GetIdentityValueSql(string catalog, string schema, string table, string column)
        {
            string[] args = new string[2];
            // The caller passes the identity column first, so "catalog" holds the column name.
            args[1] = catalog;
            // The identity value is aliased with the column name.
            return Utilities.FormatWithArgs("SELECT @@Identity AS {1}", args);
        }

        protected internal override System.Data.DbType MapDbType(System.Data.DbType type)
        {
            // DateTime parameters are sent as Object, so the parameter type is taken from the
            // value instead of the DateTime mapping; every other type passes through unchanged.
            if (type == System.Data.DbType.DateTime)
            {
                return System.Data.DbType.Object;
            }
            return type;
        }

        protected internal override object ConvertParameterValue(object value, int type, int mode)
        {
            if (value == null)
            {
                return null;
            }
            // A FlexibleDateTime is turned into a plain date first, honoring StoreGmtDateTime, so
            // the year check below also applies to it.
            if (value is FlexibleDateTime)
            {
                value = DataAccessBase3.GetDateTimeValue((FlexibleDateTime)value, StoreGmtDateTime);
            }
            // Dates before year 1753 are out of range. If the mode has the replace-invalid-date
            // bit set, the value becomes null. Otherwise an SQLException-type error carrying the
            // value's text is thrown, e.g. for 1700-01-01.
            if (value is System.DateTime && ((System.DateTime)value).Year < 1753)
            {
                if ((mode & DataAccessBase3.ReplaceInvalidDateMode) > 0)
                {
                    return null;
                }
                object[] args = new object[1];
                args[0] = value.ToString();
                throw ErrorFactory.O("SQLException", "Value [{0}] does not fall within the expected range,", args);
            }
            return value;
        }

        protected internal override void SetCommandTimeout(System.Data.Common.DbCommand command, int timeout)
        {
            command.CommandTimeout = timeout;
        }

        protected internal override EvdeFen.Sql.RebuildOptions CreateRebuildOptions()
        {
            // Identifiers are quoted as [name] and parameters written as @name. Example: column
            // Qty becomes [Qty] and its parameter @Qty.
            return new EvdeFen.Sql.RebuildOptions("[{0}]", "@{0}", false, true, false, false, false);
        }

        protected internal override QueryOptions CreateTransferHandler()
        {
            // The base handler is cast to TableSyncer, and bulk mode is switched off on it before
            // it is returned.
            TableSyncer syncer = (TableSyncer)base.CreateTransferHandler();
            syncer.SetBulkEnabled(false);
            return syncer;
        }

        protected internal override int GetTypeCodeFromName(string name)
        {
            // The name is parsed as a numeric OleDbType code. A non-numeric name gives 0, which
            // matches no case and throws. Example: "130" is WChar and maps to 16; "3" is Integer
            // and maps to 11.
            int typeCode = Utilities.ParseIntOrDefault(name, 0);
            int result;
            switch ((System.Data.OleDb.OleDbType)typeCode)
            {
                case System.Data.OleDb.OleDbType.SmallInt:
                    result = 10;
                    break;
                case System.Data.OleDb.OleDbType.Integer:
                    result = 11;
                    break;
                case System.Data.OleDb.OleDbType.Date:
                    result = 6;
                    break;
                case System.Data.OleDb.OleDbType.Boolean:
                    result = 3;
                    break;
                case System.Data.OleDb.OleDbType.Single:
                    result = 15;
                    break;
                case System.Data.OleDb.OleDbType.Double:
                    result = 8;
                    break;
                case System.Data.OleDb.OleDbType.Binary:
                    result = 1;
                    break;
                case System.Data.OleDb.OleDbType.WChar:
                    result = 16;
                    break;
                case System.Data.OleDb.OleDbType.Currency:
                    result = 7;
                    break;
                default:
                    // The message shows the enum member name, or the bare number when the code is
                    // not an OleDbType member.
                    throw this.CreateException("Does not support data type: " + (System.Data.OleDb.OleDbType)typeCode + ".");
            }
            return result;
        }

        protected internal override ObjectList CreateTypeDefinitions()
        {
            // Each entry's MaxLength holds the same value GetTypeCodeFromName returns for its
            // type; for example, VARCHAR has 16, the value WChar maps to. Display names repeat
            // (LONG twice, DATETIME three times), so Category is what tells those entries apart.
            ObjectList types = new ObjectList();
            SchemaOptions varcharType = new SchemaOptions();
            varcharType.DisplayName = "VARCHAR";
            varcharType.MaxLength = 16;
            varcharType.Scale = 255;
            varcharType.Description = "VARCHAR";
            varcharType.DefaultValue = null;
            varcharType.Category = "VARCHAR";
            varcharType.IsEnabled = true;
            varcharType.IsVisible = true;
            varcharType.Prefix = null;
            varcharType.Suffix = null;
            types.Add(varcharType);
            SchemaOptions longTextType = new SchemaOptions();
            longTextType.DisplayName = "LONGTEXT";
            longTextType.MaxLength = 16;
            longTextType.Scale = int.MaxValue;
            longTextType.Description = "LONGTEXT";
            longTextType.DefaultValue = null;
            longTextType.Category = "VARCHAR";
            longTextType.IsEnabled = true;
            longTextType.IsVisible = true;
            longTextType.Prefix = null;
            longTextType.Suffix = null;
            types.Add(longTextType);
            SchemaOptions bitType = new SchemaOptions();
            bitType.DisplayName = "BIT";
            bitType.MaxLength = 3;
            bitType.Scale = 1;
            bitType.Description = "BIT";
            bitType.DefaultValue = null;
            bitType.Category = "BIT";
            bitType.IsEnabled = true;
            bitType.IsVisible = true;
            bitType.Prefix = null;
            bitType.Suffix = null;
            types.Add(bitType);
            SchemaOptions longBinaryType = new SchemaOptions();
            longBinaryType.DisplayName = "LONGBINARY";
            longBinaryType.MaxLength = 1;
            longBinaryType.Scale = int.MaxValue;
            longBinaryType.Description = "LONGBINARY";
            longBinaryType.DefaultValue = null;
            longBinaryType.Category = "BINARY";
            longBinaryType.IsEnabled = true;
            longBinaryType.IsVisible = true;
            longBinaryType.Prefix = null;
            longBinaryType.Suffix = null;
            types.Add(longBinaryType);
            SchemaOptions bigintType = new SchemaOptions();
            bigintType.DisplayName = "LONG";
            bigintType.MaxLength = 12;
            bigintType.Scale = 19;
            bigintType.Description = "LONG";
            bigintType.DefaultValue = null;
            bigintType.Category = "BIGINT";
            bigintType.IsEnabled = true;
            bigintType.IsVisible = true;
            bigintType.Prefix = null;
            bigintType.Suffix = null;
            types.Add(bigintType);
            SchemaOptions integerType = new SchemaOptions();
            integerType.DisplayName = "LONG";
            integerType.MaxLength = 11;
            integerType.Scale = 19;
            integerType.Description = "LONG";
            integerType.DefaultValue = null;
            integerType.Category = "INTEGER";
            integerType.IsEnabled = true;
            integerType.IsVisible = true;
            integerType.Prefix = null;
            integerType.Suffix = null;
            types.Add(integerType);
            SchemaOptions smallintType = new SchemaOptions();
            smallintType.DisplayName = "SHORT";
            smallintType.MaxLength = 10;
            smallintType.Scale = 5;
            smallintType.Description = "SHORT";
            smallintType.DefaultValue = null;
            smallintType.Category = "SMALLINT";
            smallintType.IsEnabled = true;
            smallintType.IsVisible = true;
            smallintType.Prefix = null;
            smallintType.Suffix = null;
            types.Add(smallintType);
            SchemaOptions floatType = new SchemaOptions();
            floatType.DisplayName = "SINGLE";
            floatType.MaxLength = 15;
            floatType.Scale = 24;
            floatType.Description = "SINGLE";
            floatType.DefaultValue = null;
            floatType.Category = "FLOAT";
            floatType.IsEnabled = true;
            floatType.IsVisible = true;
            floatType.Prefix = null;
            floatType.Suffix = null;
            types.Add(floatType);
            SchemaOptions doubleType = new SchemaOptions();
            doubleType.DisplayName = "DOUBLE";
            doubleType.MaxLength = 8;
            doubleType.Scale = 53;
            doubleType.Description = "DOUBLE";
            doubleType.DefaultValue = null;
            doubleType.Category = "DOUBLE";
            doubleType.IsEnabled = true;
            doubleType.IsVisible = true;
            doubleType.Prefix = null;
            doubleType.Suffix = null;
            types.Add(doubleType);
            SchemaOptions currencyType = new SchemaOptions();
            currencyType.DisplayName = "CURRENCY";
            currencyType.MaxLength = 7;
            currencyType.Scale = 53;
            currencyType.Description = "CURRENCY";
            currencyType.DefaultValue = null;
            currencyType.Category = "DECIMAL";
            currencyType.IsEnabled = true;
            currencyType.IsVisible = true;
            currencyType.Prefix = null;
            currencyType.Suffix = null;
            types.Add(currencyType);
            SchemaOptions dateType = new SchemaOptions();
            dateType.DisplayName = "DATETIME";
            dateType.MaxLength = 5;
            dateType.Scale = 8;
            dateType.Description = "DATETIME";
            dateType.DefaultValue = null;
            dateType.Category = "DATE";
            dateType.IsEnabled = true;
            dateType.IsVisible = true;
            dateType.Prefix = null;
            dateType.Suffix = null;
            types.Add(dateType);
            SchemaOptions timeType = new SchemaOptions();
            timeType.DisplayName = "DATETIME";
            timeType.MaxLength = 17;
            timeType.Scale = 8;
            timeType.Description = "DATETIME";
            timeType.DefaultValue = null;
            timeType.Category = "TIME";
            timeType.IsEnabled = true;
            timeType.IsVisible = true;
            timeType.Prefix = null;
            timeType.Suffix = null;
            types.Add(timeType);
            SchemaOptions timestampType = new SchemaOptions();
            timestampType.DisplayName = "DATETIME";
            timestampType.MaxLength = 6;
            timestampType.Scale = 8;
            timestampType.Description = "DATETIME";
            timestampType.DefaultValue = null;
            timestampType.Category = "TIMESTAMP";
            timestampType.IsEnabled = true;
            timestampType.IsVisible = true;
            timestampType.Prefix = null;
            timestampType.Suffix = null;
            types.Add(timestampType);
            return types;
        }

        /// <summary>
        /// The join condition uses only key columns, while the SET list assigns every column, keys
        /// included. Example: columns [Id, Name], key [0] and bracket quoting give "UPDATE T AS A
        /// RIGHT JOIN S AS B ON (A.[Id]=B.[Id]) SET A.[Id]=B.[Id],A.[Name]=B.[Name]".
        /// </summary>
        private string BuildUpdateFromJoin(string targetTable, string sourceTable, ItemList<string> columns, int[] keyIndexes)
        {
            TextBuilder joinCondition = new TextBuilder();
            TextBuilder assignments = new TextBuilder();
            for (int i = 0; i < columns.CountItems(); i++)
            {
                string column = columns.GetItem(i);
                // The inner loop checks whether column i is listed as a key. Composite keys are
                // joined with AND, in column order rather than key-array order.
                for (int k = 0; k < keyIndexes.Length; k++)
                {
                    if (keyIndexes[k] == i)
                    {
                        if (joinCondition.B() > 0)
                        {
                            joinCondition.uS(" AND ");
                        }
                        joinCondition.uS("A.").uS(this.QuoteIdentifier(column)).uS("=B.").uS(this.QuoteIdentifier(column));
                    }
                }
                // A comma goes in before every assignment except the first, so the list has no
                // leading or trailing separator.
                if (assignments.B() > 0)
                {
                    assignments.uS(",");
                }
                assignments.uS("A.").uS(this.QuoteIdentifier(column)).uS("=B.").uS(this.QuoteIdentifier(column));
            }
            string[] parts = new string[8];
            parts[0] = "UPDATE ";
            parts[1] = targetTable;
            parts[2] = " AS A RIGHT JOIN ";
            parts[3] = sourceTable;
            parts[4] = " AS B ON (";
            parts[5] = joinCondition.ToString();
            parts[6] = ")";
            // With no columns, the SET clause is left out entirely.
            parts[7] = assignments.B() > 0 ? " SET " + assignments.ToString() : "";
            return string.Concat(parts);
        }

        public static bool IsAccessCompatible(string name)
        {
            // A null or empty name returns false. Otherwise only two exact invariant names are
            // accepted.
            return !Utilities.IsNullOrEmpty(name) && (Utilities.EqualsInvariant(name, "sqlite") || Utilities.EqualsInvariant(name, "System.Data.OleDb"));
        }
    }
}
