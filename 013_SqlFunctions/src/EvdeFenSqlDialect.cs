/*
 * Adapts the EvdeFen driver to the DataAccessBase3 data-access layer. It reads catalog, schema and
 * column metadata, builds temp tables, merges and UPSERT commands, and trims transfer options to
 * what the database can do. When a connection is ensured, capabilities and key properties are read
 * from the sys_sqlinfo table into the DB option and the processor settings. Column metadata from
 * the connection's "Columns" schema passes through CreateColumnInfo into ColumnInfo arrays, which
 * CreateTempTable, MergeTableData and PrepareUpsertCommand then use. The generated statements run
 * through SqlTableOps, which calls back into this object.
 */
using System;
using System.Data;
using System.Data.Common;

using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Dialect object passed to SqlTableOps as its DataAccessBase3, so every statement those
    /// helpers build runs through this connection.
    /// </summary>
    internal class EvdeFenSqlDialect : DataAccessBase3, QueryOptions
    {
        public EvdeFenSqlDialect(IDataConnection connection) : base(connection)
        {
        }
        #region Overrides

        /// <summary>
        /// The base call runs first because both follow-up steps run queries on the connection. The
        /// capability load changes the object GetDbOption returns and stores it back, and
        /// ConfigureSettings runs the key-properties query through this instance.
        /// </summary>
        protected internal override void EnsureConnection(bool force)
        {
            base.EnsureConnection(force);
            CachedDbOption = LoadDbCapabilities(GetDbOption());
            ProcessorOptions = ConfigureSettings(GetProcessorOptions());
        }

        public override string[] GetCatalogs()
        {
            EnsureOpened();
            // Metadata comes from the driver's sys_catalogs table, with its column aliased to the
            // TABLE_CATALOG name that ReadCatalogs reads.
            var catalogs = ExecuteMetaQuery("SELECT CatalogName as TABLE_CATALOG FROM sys_catalogs", null);
            return ReadCatalogs(catalogs);
        }

        public override SchemaInfo[] GetSchemas(string catalog)
        {
            EnsureOpened();
            // All schemas are fetched without a filter, and ReadSchemas is handed the requested
            // catalog instead.
            var schemas = ExecuteMetaQuery("SELECT SchemaName as TABLE_SCHEMA, CatalogName as TABLE_CATALOG FROM sys_schemas", null);
            return ReadSchemas(schemas, catalog);
        }

        public override ColumnInfo[] GetColumns(string catalog, string schemaName, string tableName)
        {
            EnsureOpened();
            LogMessage(Utilities.FormatWithArgs("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schemaName, tableName }), InfoLogLevel);
            // Column rows come from the ADO.NET schema collection "Columns", restricted by
            // catalog, schema and table in that order. Each row is then turned into a ColumnInfo
            // by CreateColumnInfo, reached through ReadColumns.
            var schemaTable = Connection.GetSchema("Columns", new string[] { catalog, schemaName, tableName });
            var rows = new ResultTable(schemaTable);
            var colsInfo = ReadColumns(rows, new ItemList<string>(), catalog, schemaName, tableName);
            return colsInfo;
        }

        /// <summary>
        /// The returned value comes only from the connection's providername property, falling back
        /// to "EvdeFenDriver" when it is null or empty.
        /// </summary>
        protected internal override string ProviderName()
        {
            string name = null;
            string property = DataConnection == null ? null : (name = DataConnection.GetConnectionProperty("providername"));
            return Utilities.IsNullOrEmpty(name) ? "EvdeFenDriver" : name;
        }

        protected internal override string BuildConnectionString(TypedHashtable<string, string> properties)
        {
            string connectionString = null;
            return connectionString;
        }

        protected internal override DataProviderBase CreateQueryProcessor(string providerName, string connectionString, TypedHashtable<string, string> properties)
        {
            var provider = DataProviderBase.CreateProvider(providerName);
            return provider;
        }

        protected internal override ColumnInfo CreateColumnInfo(ResultTable row, ItemList<string> keys, string catalog, string schema, string table)
        {
            // Catalog, schema and table names fall back to the requested values when the row does
            // not carry them.
            var catalogName = row.GetStringOrDefault("table_catalog", catalog);
            var schemaName = row.GetStringOrDefault("table_schema", schema);
            var tableName = row.GetStringOrDefault("table_name", table);
            var columnName = row.GetString("column_name");
            var dataType = GetTypeCodeFromName(row.GetString("data_type"));
            var isIdentity = row.GetIntOrDefault("is_identity", 0) > 0;
            // Size takes the first value found among datetime_precision, numeric_precision and
            // character_maximum_length, else 2000. For example, a text column with no precision
            // values and a maximum length of 50 gets size 50.
            var size = row.GetIntOrDefault("datetime_precision", row.GetIntOrDefault("numeric_precision", row.GetIntOrDefault("character_maximum_length", 2000)));
            string type = GetBooleanLiteral(-99, row.GetString("data_type"));
            // Extra info is a flat list of alternating keys and values: "SystemDataType" paired
            // with the SQL type name, then "isSearchable" paired with the literal derived from
            // data_type.
            var extraInfo = new ItemList<string>();
            extraInfo.Add("SystemDataType");
            extraInfo.Add(GetSqlTypeName(dataType));
            extraInfo.Add("isSearchable");
            extraInfo.Add(type);
            // A column whose type code resolves to 3 always gets size 1, overriding the fallback
            // chain above.
            if (dataType == 3)
            {
                size = 1;
            }
            // Nullability is parsed strictly from is_nullable with false as the default. The
            // read-only and key flags come from the IS_READONLY and IS_KEY columns, and
            // MergeTableRows later relies on the key flag.
            var columnInfo = new ColumnInfo(row.GetInt("ordinal_position"), catalogName, schemaName, tableName, columnName, dataType, 0, size, SchemaDefinitions.AdjustLengthForType(dataType, size),
                row.GetInt("numeric_scale"), false, true, false, Utilities.ParseBoolStrict(row.GetString("is_nullable"), false),
                row.GetBool("IS_READONLY"), row.GetBool("IS_KEY"), isIdentity, null, null,
                extraInfo);
            return columnInfo;
        }

        protected internal override CommandBuilder CreateSqlModifier()
        {
            CommandBuilder modifier = null;
            return modifier;
        }

        protected internal override object ConvertParameterValue(object value, int dataType, int direction)
        {
            // A FlexibleDateTime is converted to a UTC DateTime before binding. Every other value
            // is passed through unchanged.
            if (value is FlexibleDateTime)
            {
                var dateTime = ((FlexibleDateTime)value);
                value = dateTime.ToUniversal().GetDateTime();
            }
            return value;
        }

        public override SqlTable CreateTempTable(SqlTable source, SqlTable temp, bool dropExisting)
        {
            // Catalog, schema and name are normalized so that the DROP and CREATE statements
            // target the same identifier.
            var tempTable = new SqlTable(NormalizeIdentifier(temp.GetCatalog()), NormalizeIdentifier(temp.GetSchema()), NormalizeIdentifier(temp.GetName()));
            if (dropExisting)
            {
                var fullName = tempTable.GetFullName();
                var dropSql = Utilities.FormatWithArg("DROP TABLE IF EXISTS {0}", fullName);
                var parser = new SqlParser(dropSql, null, StatementType.UNKNOWN);
                // A failed drop is only logged, so creation is still attempted. If the table still
                // exists, the CREATE then fails and is reported below.
                try
                {
                    ExecuteAndClose(new SQLQuery(parser, 1), null, 0);
                }
                catch (Exception dropError)
                {
                    LogRealDb(WarningLogLevel, "Unable to drop the temp table[{0}], error: {1}", new string[] { fullName, Utilities.GetExceptionMessage(dropError) });
                }
            }
            try
            {
                if (source == null || Utilities.IsNullOrEmpty(source.GetName()) || tempTable == null || Utilities.IsNullOrEmpty(tempTable.GetName()))
                {
                    throw new Exception("Lack of the original table name or temp table name.");
                }
                // The temp table's columns are copied from the source table's live metadata. A
                // missing or empty column list aborts the creation.
                var columns = GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
                if (columns == null || columns.Length < 1)
                {
                    throw new Exception("Lack of the column information.");
                }
                SqlTableOps.CreateTable(this, tempTable, columns);
            }
            catch (Exception ex)
            {
                // Every failure in this block, including the validation throws, is rethrown as a
                // provider exception naming the temp table.
                throw ProviderMessages.CreateException(ProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].",
                    new object[] { tempTable == null ? "" : tempTable.GetFullName(), Utilities.GetExceptionMessage(ex) });
            }
            return tempTable;
        }

        public override void MergeTableData(SqlTable source, SqlTable temp)
        {
            // Both names are checked before any query runs. The error message uses "UNKNOWN"
            // because no table name can be relied on yet.
            if (source == null || Utilities.IsNullOrEmpty(source.GetName()) || temp == null || Utilities.IsNullOrEmpty(temp.GetName()))
            {
                throw ProviderMessages.CreateException(ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
                    new object[] { "UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required." });
            }
            ColumnInfo[] columns = null;
            Exception exception = null;
            var target = new SqlTable(NormalizeIdentifier(temp.GetCatalog()), NormalizeIdentifier(temp.GetSchema()), NormalizeIdentifier(temp.GetName()));
            try
            {
                columns = GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                // This check runs in finally so that both a thrown lookup and an empty column list
                // end in the same provider exception. The caught exception's message is used when
                // there is one, else a default text.
                if (columns == null || columns.Length == 0)
                {
                    var defaultMessage = "Failed to retrieve the source table schema";
                    throw ProviderMessages.CreateException(ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
                        new object[] { source.GetFullName(), BuildTableSql(target), exception == null ? defaultMessage : Utilities.GetExceptionMessage(exception) });
                }
            }
            try
            {
                // Rows are merged from the source into the normalized target table, and matching
                // is based on the columns' key flags.
                SqlTableOps.MergeTableRows(this, source, columns, target);
            }
            catch (Exception ex)
            {
                throw ProviderMessages.CreateException(ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
                    new object[] { source.GetFullName(), BuildTableSql(target), Utilities.GetExceptionMessage(ex) });
            }
        }

        public override DbCommand PrepareUpsertCommand(SqlTable table, ColumnInfo[] columns, out System.Data.DataTable dataTable)
        {
            // The column list is quoted with QuotingOptions, while the parameter names further
            // down are rendered with CreateRebuildOptions. Both are built from the same "@p" + (i
            // + 1) strings, so for columns a and b the placeholders come from "@p1" and "@p2".
            var options = QuotingOptions;
            var columnsPartial = new TextBuilder();
            var valuesPartial = new TextBuilder();
            for (int i = 0; i < columns.Length; i++)
            {
                var column = columns[i];
                if (columnsPartial.Length() > 0)
                {
                    columnsPartial.Append(",");
                    valuesPartial.Append(",");
                }
                columnsPartial.Append(options.QuoteIdentifierWithDot(column.GetColumnAlias()));
                valuesPartial.Append(new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(options));
            }
            var tableName = BuildTableSql(table);
            string text = $"UPSERT INTO {tableName} ({columnsPartial}) VALUES ({valuesPartial})";
            var dialect = CreateRebuildOptions();
            var command = GetConnection().CreateCommand();
            command.CommandText = text;
            // Each parameter's SourceColumn is the column alias, matching a DataColumn of the same
            // name in the returned DataTable. Rows added to that table therefore supply the
            // values, in the order of the columns array.
            command.UpdatedRowSource = UpdateRowSource.None;
            dataTable = new DataTable();
            for (int i = 0; i < columns.Length; i++)
            {
                var column = columns[i];
                var parameter = command.CreateParameter();
                parameter.SourceColumn = column.GetColumnAlias();
                parameter.ParameterName = new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(dialect);
                command.Parameters.Add(parameter);
                dataTable.Columns.Add(new DataColumn(column.GetColumnAlias(), typeof(object)));
            }
            return command;
        }

        public override ResultAccumulator TransferData(IResultSet results, SqlTable table, ParseOptions options)
        {
            // The options are cloned so that the caller's object is never changed by the
            // downgrades below.
            ParseOptions effective = options.Clone();
            if (effective.HasModeFlag(1))
            {
                // Under mode flag 1, option flag 1 with a non-zero Step needs SupportsDdl(6).
                // Without it, Step is reset to 0.
                if (effective.HasOptionFlag(1) && !(effective.Step == 0 || SupportsDdl(6)))
                {
                    effective.Step = 0;
                    WriteLog(WarningLogLevel, "", "The 'RENAME BACKUP MANAGER' is disabled, because it requires drop table and rename table capabilities.", new string[0]);
                }
                // Option flag 32 is always cleared under mode flag 1, whatever the database
                // reports.
                if (effective.HasOptionFlag(32))
                {
                    effective.OptionFlags &= (~32);
                    WriteLog(WarningLogLevel, "", "The column data type alteration is disabled.", new string[0]);
                }
            }
            // For example, ModeFlags 3 passes this test. If mode flag 2 and state flag 1 are set,
            // Step is non-zero and SupportsDdl(7) fails, then Step drops to 0.
            if (effective.ModeFlags > 1)
            {
                if (effective.HasModeFlag(2) && effective.HasStateFlag(1) && !(effective.Step == 0 || SupportsDdl(7)))
                {
                    effective.Step = 0;
                    WriteLog(WarningLogLevel, "", "The 'ROWS BACKUP MANAGER' is disabled, because it requires create table, drop table and rename table capabilities.", new string[0]);
                }
                // The caller's Limit is kept only when the database reports transaction support;
                // otherwise it is forced to 0.
                if (GetDbOption().SupportTransaction)
                {
                    effective.Limit = options.Limit;
                }
                else
                {
                    effective.Limit = 0;
                }
            }
            return base.TransferData(results, table, effective);
        }

        public override void SetUpsertParameters(DataTable dataTable, ColumnInfo[] columns, object[] values)
        {
            // Values are added as one row, positionally, so their order must match the columns
            // passed to PrepareUpsertCommand.
            dataTable.Rows.Add(values);
        }

        protected internal override QueryOptions CreateTransferHandler()
        {
            // The handler gets the logger of the current DataConnection and the DML mode chosen by
            // GetDmlMode.
            QueryOptions handler = new TableSyncer(this, DataConnection.GetLogger(), GetDmlMode());
            return handler;
        }
        #endregion
        #region Privates

        /// <summary>
        /// The first supported DML capability wins: 16 gives mode 1, otherwise 8 gives mode 2,
        /// otherwise the mode is 3.
        /// </summary>
        private int GetDmlMode()
        {
            int mode = 3;
            if (SupportsDml(16))
            {
                mode = 1;
            }
            else if (SupportsDml(8))
            {
                mode = 2;
            }
            return mode;
        }

        /// <summary>
        /// Changes the passed option in place and returns it. Any query failure is logged as a
        /// warning, so the option keeps whatever values it already had.
        /// </summary>
        private DbOption LoadDbCapabilities(DbOption option) 
        {
            IResultSet results = null;
            try
            {
                var select = new SQLQuery(SqlParser.Parse("SELECT * FROM SYS_SQLINFO"), 1);
                results = ExecuteQuery(select, new QueryParameterCollection(), 0);
                var md = new ColumnInfoCollection(results.GetMetadata());
                var nameIndex = md.FindOrdinal("NAME", null);
                var valueIndex = md.FindOrdinal("VALUE", null);
                // Rows are read only when both the NAME and VALUE columns exist. Names are
                // compared case-insensitively, and rows with a null value are skipped.
                if (nameIndex > -1 && valueIndex > -1)
                {
                    while (results.Next())
                    {
                        var name = (string)results.GetValue(nameIndex, 16);
                        var value = (string)results.GetValue(valueIndex, 16);
                        if (value != null)
                        {
                            if (Utilities.EqualsIgnoreCase("support_transaction", name))
                            {
                                // Only a value of "YES", in any case, enables transactions; any
                                // other value disables them.
                                option.SupportTransaction = Utilities.EqualsIgnoreCase(value, "YES");
                            }
                            else if (Utilities.EqualsIgnoreCase("sql_cap", name))
                            {
                                // The sql_cap value is split on commas into the capability list.
                                option.SqlCap = Utilities.SplitByCharOptions(value, true, ',');
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogRealDb(WarningLogLevel, "Unable to get the capabilities from the evdefen driver. Error: {0}", new string[] { e.Message });
            }
            finally
            {
                // Closing errors are swallowed so that they cannot replace the result or the
                // exception already logged.
                try
                {
                    if (results != null)
                    {
                        results.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
            return option;
        }

        private ConnectionSettings ConfigureSettings(ConnectionSettings settings)
        {
            // Enables pooling and excludes the key properties read from the database, which is why
            // the connection must already be usable here.
            settings.IsEnabled = true;
            settings.ExcludedProperties = GetKeyProperties(this);
            settings.IsPooled = true;
            return settings;
        }

        /// <summary>
        /// Returns the lowercase, comma-separated KEY_PROPERTIES value from sys_sqlinfo. A failed
        /// query is logged and yields an empty array, and an empty split result also yields an
        /// empty array.
        /// </summary>
        private string[] GetKeyProperties(IDataAccess dataAccess)
        {
            IResultSet results = null;
            string keyProperties = null;
            try
            {
                var select = new SQLQuery(SqlParser.Parse("SELECT Name, Value FROM sys_sqlinfo WHERE Name = 'KEY_PROPERTIES'"), 1);
                results = dataAccess.ExecuteQuery(select, new QueryParameterCollection(), 0);
                if (results.Next())
                {
                    keyProperties = (string)results.GetValue(1);
                }
            }
            catch (Exception e)
            {
                WriteLog(2, "", "Executing \"SELECT * FROM sys_sqlinfo WHERE Name = 'KEY_PROPERTIES'\" query is failed. Error: {0}", new string[] { Utilities.GetExceptionMessage(e) });
                return new string[0];
            }
            finally
            {
                if (results != null)
                {
                    try
                    {
                        results.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            var properties = Utilities.SplitStringOptions(Utilities.ToLowerInvariant(keyProperties), true, ",");
            if (properties == null || properties.Length == 0)
            {
                return new string[0];
            }
            return properties;
        }
        #endregion
    }
}
