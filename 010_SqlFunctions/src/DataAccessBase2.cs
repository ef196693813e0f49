/*
 * Gives subclasses a shared base for ADO.NET data access. Subclasses supply the provider name,
 * connection string building, dialect processor, SQL modifier and value conversion. This class
 * handles connecting, reading metadata, running queries, transactions and batched inserts.
 * OpenConnection must run first, either through Connect or lazily through EnsureConnection,
 * because it creates queryProcessor, rebuildOptions, the type map and the DbConnection that later
 * calls read. ExecuteQuery turns a parsed statement into provider SQL, binds its parameters (using
 * procedure metadata for stored procedures) and returns one of three results: a row count, a
 * reader-backed result, or a stored-procedure result. Metadata methods read DbConnection.GetSchema
 * tables through ResultReader and per-row virtual hooks, and the nested BatchManager queues
 * parameter sets into a DataTable that a data adapter inserts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;

namespace SqlFunctions {
    /// <summary>
    /// A subclass must implement the five abstract members below. The virtual members default to
    /// information-schema style column names and this class's numeric type codes, and a provider
    /// can override any of them. One instance holds a single DbConnection and a single transaction
    /// in fields. The commands built in ExecuteQuery and ExecuteDataReader join that transaction
    /// whenever one is active.
    /// </summary>
    internal abstract class DataAccessBase2 : ISqlRowMapper, ISqlDataSession, EvdeFen.Sql.IDataAccess, EvdeFen.Sql.IBatchOperationMgr {
        /// <summary>
        /// Set from the "storegmtdatetime" connection property at the end of OpenConnection. It is
        /// false when the property is missing or ParseBool cannot read it.
        /// </summary>
        protected internal bool storeGmtDateTime;
        /// <summary>
        /// Built by CreateTypeMap during OpenConnection. Each entry's maxLength field holds a type
        /// code, which GetTypesByName matches against. ExecuteMetadataQuery lists the entries when
        /// a sys_datatypes query arrives.
        /// </summary>
        private ValueList myTypeMap;
        /// <summary>
        /// Holds the command of the most recent ExecuteQuery. For statements run with
        /// ExecuteNonQuery it is disposed and reset to null at once. For readers and stored
        /// procedures it is handed to the result set while this field still points at it.
        /// </summary>
        private DbCommand myDbCommand;
        /// <summary>
        /// Created on the first MapRow by CreateBatchLogger and reused afterwards. MapRow casts it
        /// to CacheTableWriter on every call.
        /// </summary>
        private ISqlRowMapper myRowMapper;
        /// <summary>
        /// Created lazily by GetBatchManager. Disconnect clears its queued batch only when it
        /// already exists.
        /// </summary>
        private EvdeFen.Sql.IBatchOperationMgr myBatchManager;
        /// <summary>
        /// Optional hook set through SetInterceptor. It is consulted only inside OpenConnection,
        /// where it may supply the connection and decide ownership.
        /// </summary>
        private IProcessor myInterceptor;
        private SqlTextBuilder mySqlText;
        /// <summary>
        /// Major and minor version, filled on the first GetServerVersion call and returned from
        /// then on.
        /// </summary>
        private IntPair myServerVersion;
        /// <summary>
        /// True when this class created the connection itself, or when the interceptor's holder set
        /// closeOnDispose. Disconnect closes and disposes the connection only when this is true.
        /// </summary>
        private bool myOwnsConnection;
        /// <summary>
        /// Target table of the last data-changing statement run in auto-commit mode outside a
        /// transaction. A select flagged 'from last' reads its identity value through
        /// GetLastIdentityResult.
        /// </summary>
        private EvdeFen.Sql.SqlTable sqlLastIdentity;
        /// <summary>
        /// Handler that CreateAdapter attached to the adapter's RowUpdated event, kept so
        /// DisposeAdapter can remove the same delegate. It is null when binding failed.
        /// </summary>
        private EventBinding myRowUpdatedBinding;
        protected internal abstract string GetProviderName();
        /// <summary>
        /// Receives every property of the incoming DataConnection, keyed by
        /// StringUtil.CleanPropertyName. Its result is stored as "connectionstring" in the wrapper
        /// that CreateCacheConnection builds.
        /// </summary>
        protected internal abstract string BuildConnectionString(TypedHashtable<string, string> connectionProps);
        /// <summary>
        /// Called once per OpenConnection with the resolved provider name and connection string;
        /// the properties argument is null from this class. The returned object creates the
        /// DbConnection, supplies rebuild options and rewrites SQL for the dialect.
        /// </summary>
        protected internal abstract DialectSupport CreateQueryProcessor(string providerName, string connectionString, TypedHashtable<string, string> properties);
        /// <summary>
        /// May return null, in which case BuildSqlText renders the parsed statement without
        /// modification.
        /// </summary>
        protected internal abstract QueryFormatter CreateSqlModifier();
        /// <summary>
        /// Runs first inside ConvertValue, before the per-type checks there. convertFlags is
        /// nullDateReplacement when "replaceinvaliddateswithnull" is true, else 0.
        /// </summary>
        protected internal abstract object ConvertParameterValue(object value, int dataType, int convertFlags);
        /// <summary>
        /// Capability list. GetTable3 fills it with defaults on first use unless it was already
        /// set. A null filters array makes every capability check in this class pass.
        /// </summary>
        protected internal ResultOptions statementKeywords = null;
        protected internal EvdeFen.Sql.IDataConnection dataConnection = null;
        /// <summary>
        /// Set to true when Connect opens a connection it created, and changeable through
        /// SetAutoCommit. Disconnect commits a pending transaction when this is true and rolls it
        /// back when false.
        /// </summary>
        protected internal bool autoCommit = false;
        private int myVerbosity = defaultVerbosity;
        /// <summary>
        /// Seconds. OpenConnection replaces it with the "commandtimeout" property, with 30 when the
        /// property is absent or not a number.
        /// </summary>
        private int myCommandTimeout = 30;
        private QueryFormatter mySqlModifier = null;
        /// <summary>
        /// -1 is IsolationLevel.Unspecified, so BeginTransaction leaves the level to the provider
        /// until SetIsolationLevel stores another value.
        /// </summary>
        private int myIsolationLevel = -1;
        /// <summary>
        /// Parsed from the connection string on the first OpenConnection. Later opens keep the
        /// existing map.
        /// </summary>
        private ColumnCollection myConnectionProperties = null;
        /// <summary>
        /// Reset to zero whenever CreateAdapter makes a new adapter.
        /// </summary>
        private int myRowUpdatedCount = 0;
        /// <summary>
        /// The single active transaction. Commit, Rollback and Disconnect set it back to null.
        /// BatchManager enlists its insert command in it when one exists at table creation.
        /// </summary>
        private DbTransaction myTransaction = null;
        /// <summary>
        /// Set in OpenConnection from the query processor. BuildSqlText, BuildTableName,
        /// QuoteIdentifier and NormalizeIdentifier dereference it, so they need an opened instance.
        /// </summary>
        protected internal EvdeFen.Sql.RebuildOptions rebuildOptions = null;
        /// <summary>
        /// Dialect support created in OpenConnection. CreateAdapter returns null while this is
        /// still null.
        /// </summary>
        protected internal DialectSupport queryProcessor = null;
        /// <summary>
        /// Null until OpenConnection runs and again after Disconnect. EnsureConnection treats null
        /// as the signal to open lazily.
        /// </summary>
        public DbConnection connection = null;

        /// <summary>
        /// Only stores the data connection. No DbConnection exists until Connect or the first
        /// EnsureConnection.
        /// </summary>
        protected internal DataAccessBase2(EvdeFen.Sql.IDataConnection dataConnection) {
            this.dataConnection = dataConnection;
        }

        /// <summary>
        /// Returns null while no text builder is present, else the builder's current text.
        /// </summary>
        protected internal string GetSqlText() {
            string sqlText;
            if (mySqlText == null) {
                sqlText = null;
            } else {
                sqlText = mySqlText.ToString();
            }
            return sqlText;
        }

        /// <summary>
        /// Hook for providers whose parameter types need a different DbType. AddQueryParameter and
        /// AddProcedureParameter pass every parameter type through it before AddParameter.
        /// </summary>
        protected internal virtual DbType MapDbType(DbType dataType) {
            return dataType;
        }

        /// <summary>
        /// Reads the catalog from a schema row. GetCatalogsFromReader, GetTablesFromReader,
        /// GetColumnsFromReader and CreateSchemaInfo call it on every row, so a provider with other
        /// column names overrides it.
        /// </summary>
        protected internal virtual string GetCatalogName2(ResultReader row) {
            string catalog = row.GetString("TABLE_CATALOG");
            return catalog;
        }

        /// <summary>
        /// Reads the schema from a schema row; the same readers as GetCatalogName2 call it on every
        /// row.
        /// </summary>
        protected internal virtual string GetSchemaName2(ResultReader row) {
            string schema = row.GetString("TABLE_SCHEMA");
            return schema;
        }

        /// <summary>
        /// Reads the catalog of a procedure or procedure-parameter row. GetProceduresFromReader and
        /// GetProcedureParametersFromReader replace their catalog argument with this value on each
        /// row.
        /// </summary>
        protected internal virtual string GetSpecificCatalog(ResultReader row) {
            string catalog = row.GetString("specific_catalog");
            return catalog;
        }

        /// <summary>
        /// Maps a database type name to the numeric codes used across this class;
        /// GetTypeNameFromCode names 12 "bigint", 10 "smallint", 2 "tinyint" and 7 "decimal". Both
        /// "number" and "numeric" give 7. Any other name falls through to
        /// SqlSchemaHelper.GetDataTypeCode.
        /// </summary>
        protected internal virtual int GetTypeCodeFromName(string typeName) {
            if (StringUtil.Matches(typeName, "bigint")) {
                return 12;
            } else if (StringUtil.Matches(typeName, "smallint")) {
                return 10;
            } else if (StringUtil.Matches(typeName, "tinyint")) {
                return 2;
            } else if (StringUtil.Matches(typeName, "number") || StringUtil.Matches(typeName, "numeric")) {
                return 7;
            } else {
                return SqlSchemaHelper.GetDataTypeCode(typeName);
            }
        }

        /// <summary>
        /// Maps a CLR type from a reader schema table to a type code. Unsigned and signed types of
        /// the same width share a code: byte and sbyte give 2, ushort and short 10, uint and int
        /// 11, ulong and long 12. DateTime and DateTimeOffset both give 6. object, DBNull and every
        /// unlisted type give 13, which GetTypeNameFromCode names "object".
        /// </summary>
        protected internal virtual int GetTypeCodeFromType(Type typeNameClass) {
            if (typeNameClass == typeof(string)) {
                return 16;
            } else if (typeNameClass == typeof(TimeSpan)) {
                return 17;
            } else if (typeNameClass == typeof(sbyte)) {
                return 2;
            } else if (typeNameClass == typeof(ushort)) {
                return 10;
            } else if (typeNameClass == typeof(uint)) {
                return 11;
            } else if (typeNameClass == typeof(ulong)) {
                return 12;
            } else if (typeNameClass == typeof(bool)) {
                return 3;
            } else if (typeNameClass == typeof(byte)) {
                return 2;
            } else if (typeNameClass == typeof(short)) {
                return 10;
            } else if (typeNameClass == typeof(int)) {
                return 11;
            } else if (typeNameClass == typeof(long)) {
                return 12;
            } else if (typeNameClass == typeof(float)) {
                return 15;
            } else if (typeNameClass == typeof(double)) {
                return 8;
            } else if (typeNameClass == typeof(decimal)) {
                return 7;
            } else if (typeNameClass == typeof(DateTime)) {
                return 6;
            } else if (typeNameClass == typeof(DateTimeOffset)) {
                return 6;
            } else if (typeNameClass == typeof(Guid)) {
                return 9;
            } else if (typeNameClass == typeof(DBNull)) {
                return 13;
            } else if (typeNameClass == typeof(byte[])) {
                return 1;
            } else if (typeNameClass == typeof(object)) {
                return 13;
            } else {
                return 13;
            }
        }

        /// <summary>
        /// Lets subclasses and result sets enlist their own commands in the active transaction;
        /// null when none is open.
        /// </summary>
        protected internal DbTransaction GetTransaction() {
            DbTransaction transaction = myTransaction;
            return transaction;
        }

        /// <summary>
        /// The base ignores both arguments and marks every column searchable. CreateColumnInfo
        /// passes -99 and the row's data type name.
        /// </summary>
        protected internal virtual string GetSearchableFlag(int intValue, string strValue) {
            string searchable = "true";
            return searchable;
        }

        /// <summary>
        /// The date and time format getters return fixed defaults that a provider can override.
        /// </summary>
        protected internal virtual string GetDateTimeFormat() {
            string format = "yyyy-MM-dd HH:mm:ss.SSS";
            return format;
        }

        protected internal virtual string GetDefaultDateTimeFormat() {
            string format = "MM/dd/yyyy HH:mm:ss";
            return format;
        }

        protected internal virtual string GetDateFormat() {
            string format = "yyyy-MM-dd";
            return format;
        }

        protected internal virtual string GetTimeFormat() {
            string format = "HH:mm:ss";
            return format;
        }

        /// <summary>
        /// Every command built in this class goes through this hook with myCommandTimeout, so a
        /// provider can override how the timeout is applied.
        /// </summary>
        protected internal virtual void SetCommandTimeout(DbCommand cmd, int seconds) {
            cmd.CommandTimeout = seconds;
        }

        /// <summary>
        /// Turns the parameter_mode text of a schema row into a metadata direction code. "IN" gives
        /// 1, "OUT" gives 4, "INOUT" or "IN/OUT" gives 2, and anything else gives 0.
        /// ToParameterDirection later maps these codes to the direction codes AddParameter
        /// understands.
        /// </summary>
        protected internal virtual int GetParameterDirectionCode(string direction) {
            if (StringUtil.Matches("IN", direction)) {
                return 1;
            } else if (StringUtil.Matches("OUT", direction)) {
                return 4;
            } else if (StringUtil.Matches("INOUT", direction) || StringUtil.Matches("IN/OUT", direction)) {
                return 2;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Hook to rewrite stored procedure text after its parameters are resolved; the base
        /// returns the text unchanged.
        /// </summary>
        protected internal virtual string ResolveParameterizedText(string sqlText, EvdeFen.Sql.QueryParameterCollection sqlParams) {
            string resolved = sqlText;
            return resolved;
        }

        /// <summary>
        /// Returns a SchemaInfo built from the row when no pattern is given or when the pattern
        /// equals the row's catalog ignoring case. Otherwise it returns null, and
        /// GetSchemasFromReader skips such rows.
        /// </summary>
        protected internal virtual EvdeFen.Sql.SchemaInfo CreateSchemaInfo(ResultReader ds, string schemaPattern) {
            string catalog = GetCatalogName2(ds);
            string schema = GetSchemaName2(ds);
            if (schemaPattern == null || StringUtil.EqualsIgnoreCase(schemaPattern, catalog)) {
                return new EvdeFen.Sql.SchemaInfo(catalog, schema, null);
            } else {
                return null;
            }
        }

        /// <summary>
        /// Builds the info from the row's own catalog, schema and "table_name", ignoring the
        /// pattern arguments. The type is "TABLE" when isTable is true and "VIEW" otherwise.
        /// </summary>
        protected internal virtual EvdeFen.Sql.TableInfo CreateTableInfo(ResultReader ds, string catalogPattern, string schemaPattern, bool isTable) {
            string catalog = GetCatalogName2(ds);
            string schema = GetSchemaName2(ds);
            return new EvdeFen.Sql.TableInfo(catalog, schema, ds.GetString("table_name"), isTable ? "TABLE" : "VIEW", null, null, false, null);
        }

        /// <summary>
        /// Base reads "column_name". GetPrimaryKeysFromReader drops null or empty results.
        /// </summary>
        protected internal virtual string GetPrimaryKeyColumnName(ResultReader ds, string catalogPattern, string schemaPattern, string tablePattern) {
            string columnName = ds.GetString("column_name");
            return columnName;
        }

        /// <summary>
        /// Builds a column description from an information-schema style row. Catalog, schema and
        /// table fall back to the pattern arguments when the row lacks them. The data type name
        /// goes through GetTypeCodeFromName, so an override there changes every column's code.
        /// </summary>
        protected internal virtual EvdeFen.Sql.ColumnInfo CreateColumnInfo(ResultReader metaData, RecordList<string> primaryKeys, string catalogPattern, string schemaPattern, string tablePattern) {
            string catalog = metaData.GetStringOrDefault("table_catalog", catalogPattern);
            string schema = metaData.GetStringOrDefault("table_schema", schemaPattern);
            string table = metaData.GetStringOrDefault("table_name", tablePattern);
            string columnName = metaData.GetString("column_name");
            int dataType = GetTypeCodeFromName(metaData.GetString("data_type"));
            bool isIdentity = metaData.GetIntOrDefault("is_identity", 0) > 0;
            // Nested defaults: each inner call supplies the default of the outer one, so the first
            // value found wins in the order datetime_precision, numeric_precision,
            // character_maximum_length, then 2000. A varchar row with character_maximum_length 50
            // and no precision columns gives 50.
            int columnSize = metaData.GetIntOrDefault("datetime_precision", metaData.GetIntOrDefault("numeric_precision", metaData.GetIntOrDefault("character_maximum_length", 2000)));
            string searchable = GetSearchableFlag(-99, metaData.GetString("data_type"));
            // Extra info is a flat key/value list: "SystemDataType" followed by the type name,
            // then "isSearchable" followed by the flag.
            RecordList<string> extInfo = new RecordList<string>();
            extInfo.Add("SystemDataType");
            extInfo.Add(GetTypeNameFromCode(dataType));
            extInfo.Add("isSearchable");
            extInfo.Add(searchable);
            // Columns with code 3 ("boolean") report size 1 whatever the schema row said.
            if (dataType == 3) {
                columnSize = 1;
            }
            // Primary-key status is membership of the column name in primaryKeys, which the base
            // CreateColumnNameList leaves empty. Precision is derived from the size by
            // SchemaDefinitions.AdjustPrecision. Nullability comes from ParseBool on "is_nullable"
            // with false as the default.
            return new EvdeFen.Sql.ColumnInfo(metaData.GetInt("ordinal_position"), catalog, schema, table, columnName, dataType, 0, columnSize, SchemaDefinitions.AdjustPrecision(dataType, columnSize), metaData.GetInt("numeric_scale"), false, true, false, StringUtil.ParseBool(metaData.GetString("is_nullable"), false), metaData.GetBool("ISREADONLY"), primaryKeys.Contains(columnName), isIdentity, (string)null, (string)null, (IList<string>)extInfo);
        }

        /// <summary>
        /// Schema falls back to the pattern when the row has no specific_schema; the routine_type
        /// text passes through unchanged.
        /// </summary>
        protected internal virtual EvdeFen.Sql.SpInfo CreateSpInfo(ResultReader spMetaData, string catalog, string schemaPattern) {
            string spName = spMetaData.GetString("specific_name");
            return new EvdeFen.Sql.SpInfo(catalog, spMetaData.GetStringOrDefault("specific_schema", schemaPattern), spName, spMetaData.GetString("routine_type"), (string)null, (IList<string>)null);
        }

        /// <summary>
        /// Builds parameter metadata from a procedure-parameter schema row. It uses the same size
        /// fallback chain and boolean size rule as CreateColumnInfo. The direction code comes from
        /// GetParameterDirectionCode applied to parameter_mode.
        /// </summary>
        protected internal virtual EvdeFen.Sql.SpParameterInfo CreateSpParameterInfo(ResultReader ds, string catalog, string schemaPattern, string spName) {
            string procedureName = ds.GetString("specific_name");
            string schema = ds.GetStringOrDefault("specific_schema", schemaPattern);
            string parameterName = ds.GetString("parameter_name");
            int dataType = GetTypeCodeFromName(ds.GetString("data_type"));
            int columnSize = ds.GetIntOrDefault("datetime_precision", ds.GetIntOrDefault("numeric_precision", ds.GetIntOrDefault("character_maximum_length", 2000)));
            if (dataType == 3) {
                columnSize = 1;
            }
            int paramType = GetParameterDirectionCode(ds.GetString("parameter_mode"));
            int ordinal = ds.GetInt("ordinal_position");
            // Example: catalog "c", schema "s", procedure "p" and parameter "x" give
            // "[c].[s].[p].[@x]".
            string fullName = StringUtil.Format("[{0}].[{1}].[{2}].[@{3}]", new string[] { catalog, schema, procedureName, parameterName });
            return new EvdeFen.Sql.SpParameterInfo(ordinal, fullName, catalog, schema, procedureName, parameterName, paramType, dataType, columnSize, SchemaDefinitions.AdjustPrecision(dataType, columnSize), ds.GetInt("numeric_scale"), false, false, GetTypeNameFromCode(dataType), null, null);
        }

        /// <summary>
        /// The base supplies no identity query, so GetLastIdentityResult returns null unless a
        /// subclass returns SQL here.
        /// </summary>
        protected internal virtual string GetIdentityValueSql(string identityName, string catalog, string schema, string table) {
            string sql = null;
            return sql;
        }

        /// <summary>
        /// Binds one parameter of a plain, non-procedure command. An unnamed parameter is named "p"
        /// plus its 1-based position, so the second unnamed one becomes "p2". The parameter's data
        /// type code is cast to DbType through MapDbType for the ADO.NET parameter. ConvertValue
        /// receives the unmapped code, whereas AddProcedureParameter converts with the mapped one.
        /// </summary>
        protected internal void AddQueryParameter(DbCommand pCommand, EvdeFen.Sql.QueryParameter pParam, int pIndex) {
            LogWithLevel(StringUtil.Format("Invoking addQueryParam. Name:{0}, Value:{1}", new string[] { pParam.GetName(), pParam.GetValueAsString() }), debugLogLevel);
            DbType pType = MapDbType((DbType)pParam.GetDataType());
            object value = ConvertValue(pParam, pParam.GetDataType());
            string name = pParam.GetName();
            if (StringUtil.IsNullOrEmpty(name)) {
                name = "p" + pIndex;
            }
            AddParameter(pCommand, pIndex, name, (int)pType, value, pParam.GetDirection());
        }

        /// <summary>
        /// Binds one stored procedure parameter. The name is taken from the query parameter, then
        /// from the procedure metadata, then "p" plus the position. A name chosen this way is
        /// written back to the query parameter when that had none.
        /// </summary>
        protected internal virtual void AddProcedureParameter(DbCommand pCommand, EvdeFen.Sql.QueryParameter pParam, EvdeFen.Sql.SpParameterInfo pSPParamInfo, int pIndex) {
            string name;
            DbType pType;
            object value;
            LogWithLevel(StringUtil.Format("Invoking addSPParam. Name:{0}, Value:{1}", new string[] { pParam.GetName(), pParam.GetValueAsString() }), debugLogLevel);
            name = pParam.GetName();
            if (StringUtil.IsNullOrEmpty(name) && pSPParamInfo != null) name = pSPParamInfo.GetParameterName();
            if (StringUtil.IsNullOrEmpty(name)) name = "p" + pIndex;
            if (StringUtil.IsNullOrEmpty(pParam.GetName())) pParam.SetName(name);
            pType = MapDbType((DbType)pParam.GetDataType());
            // ConvertValue receives the type after MapDbType, so an override of MapDbType also
            // changes which conversion branch runs.
            value = ConvertValue(pParam, (int)pType);
            AddParameter(pCommand, pIndex, name, (int)pType, value, pParam.GetDirection());
            // AddParameter appends, so the last item of the collection is the parameter just
            // added. Its Size is taken from the metadata column size.
            if (pSPParamInfo != null) {
                pCommand.Parameters[pCommand.Parameters.Count - 1].Size = pSPParamInfo.GetColumnSize();
            }
        }

        /// <summary>
        /// Opens eagerly. When this class creates the connection itself, it also opens the
        /// DbConnection, logs driver information and sets autoCommit to true, which the lazy
        /// EnsureConnection path does not do.
        /// </summary>
        public virtual void Connect() {
            OpenConnection(true);
        }

        /// <summary>
        /// Sets up per-connection state in a fixed order: connection source, property source, query
        /// processor and DbConnection, then properties, SQL modifier, rebuild options, type map and
        /// the GMT flag. The later steps read queryProcessor and the connection properties, so they
        /// must stay after those. Calling this while connection is set throws, so Disconnect must
        /// run before reopening.
        /// </summary>
        protected internal virtual void OpenConnection(bool isOpen) {
            // connection is reset to null only by Disconnect, so a second open without it fails
            // here.
            if (connection != null) {
                throw new Exception("The connection is opened.");
            }
            // The holder starts with the current connection, which the guard above makes null. The
            // interceptor may fill it with its own connection and set closeOnDispose to say
            // whether this class should close it.
            if (myInterceptor != null) {
                ConnectionHolder holder = new ConnectionHolder(connection);
                myInterceptor.Process(holder);
                connection = holder.connection;
                myOwnsConnection = holder.closeOnDispose;
            } else {
                myOwnsConnection = true;
            }
            // Checked after the interceptor has run, so a missing data connection fails even when
            // the interceptor supplied a DbConnection.
            if (dataConnection == null) {
                throw CreateError("IDataConnection must be set.");
            }
            // A plain DataConnection is swapped for the wrapper from CreateCacheConnection, and
            // from here on every property read goes to that wrapper.
            if (dataConnection is DataConnection) {
                dataConnection = CreateCacheConnection((DataConnection)dataConnection);
            }
            // Example: a "commandtimeout" of "120" gives 120 seconds, while a missing or
            // non-numeric value gives 30.
            myCommandTimeout = StringUtil.ParseInt(dataConnection.GetConnectionProperty("commandtimeout"), 30);
            // Each of the two settings falls back to its cache-prefixed property when the primary
            // one is empty.
            string providerName = dataConnection.GetConnectionProperty("providername");
            if (StringUtil.IsNullOrEmpty(providerName)) {
                providerName = dataConnection.GetConnectionProperty("cacheprovider");
            }
            string conName = dataConnection.GetConnectionProperty("connectionstring");
            if (StringUtil.IsNullOrEmpty(conName)) {
                conName = dataConnection.GetConnectionProperty("cacheconnection");
            }
            queryProcessor = CreateQueryProcessor(providerName, conName, null);
            // Alternate processors come from a global option holding a semicolon-separated list;
            // an empty string skips the call.
            string altProcessors = ProviderSetup.OptionBuilder.GetConfigAsString(EvdeFen.Sql.DbOptions.AltQueryProcessor);
            if (altProcessors.Length > 0) {
                string[] processors = StringUtil.Split(altProcessors, true, ';');
                queryProcessor.SetAlternateProcessors(processors);
            }
            // A connection is created here only when the interceptor did not supply one.
            // OnConnectionOpened runs right after creation and before Open.
            if (connection == null) {
                connection = queryProcessor.CreateConnection(conName);
                OnConnectionOpened(connection);
                // With isOpen false, as on the EnsureConnection path, the connection object is
                // created but not opened and autoCommit keeps its value. TestConnection opens such
                // a connection when it finds it closed.
                if (isOpen) {
                    if (connection.State == ConnectionState.Closed) {
                        try {
                            // Open failures are rethrown as LogException carrying the provider's
                            // message, with the original exception as the inner one.
                            connection.Open();
                        } catch (Exception ex) {
                            throw new LogException("EnsureConnection", StringUtil.Format("Connection open failed: {0}", new string[] { ex.Message }), ex);
                        }
                    }
                    LogConnectedInfo();
                    autoCommit = true;
                }
            }
            // Properties are parsed only once. An empty connection string gives an empty
            // collection instead of a parse.
            if (myConnectionProperties == null) {
                if (StringUtil.IsNullOrEmpty(conName)) {
                    myConnectionProperties = new ColumnCollection();
                } else {
                    myConnectionProperties = LoadConnectionProperties(conName);
                }
            }
            // These read queryProcessor and the connection properties, so they must follow the
            // steps above.
            mySqlModifier = CreateSqlModifier();
            rebuildOptions = CreateRebuildOptions();
            myTypeMap = CreateTypeMap();
            storeGmtDateTime = StringUtil.ParseBool(GetConnectionPropertyValue("storegmtdatetime"), false);
            LogFormatted(infoLogLevel, "The connection is open.", new string[0]);
        }

        /// <summary>
        /// Releases per-connection state in order: the pending transaction, the queued batch, then
        /// the connection. A pending transaction is committed when autoCommit is true and rolled
        /// back otherwise. The connection field becomes null even if Close or Dispose throws, so a
        /// later OpenConnection does not hit its already-open guard.
        /// </summary>
        public virtual void Disconnect() {
            if (myTransaction != null) {
                if (autoCommit) {
                    myTransaction.Commit();
                } else {
                    myTransaction.Rollback();
                }
                myTransaction = null;
            }
            if (myBatchManager != null) {
                myBatchManager.ClearBatch();
            }
            try {
                // A connection the interceptor kept ownership of is left as it is; only the
                // reference is dropped.
                if (myOwnsConnection && connection != null && connection.State != ConnectionState.Closed) {
                    connection.Close();
                    connection.Dispose();
                }
            } finally {
                connection = null;
            }
            LogFormatted(infoLogLevel, "The connection is closed.", new string[0]);
        }

        /// <summary>
        /// Ensures a connection, opens it when closed, and invokes a public method named
        /// TestConnection through reflection when the provider's connection type has one. Any
        /// failure is logged at debug level and rethrown as MessageException whose text carries the
        /// error details.
        /// </summary>
        public void TestConnection() {
            Exception e = null;
            try {
                try {
                    EnsureConnection();
                    if (connection.State == ConnectionState.Closed) {
                        connection.Open();
                    }
                    LogWithLevel("Invoking testConnection", debugLogLevel);
                    MethodInfo method = connection.GetType().GetMethod("TestConnection");
                    if (method != null) {
                        method.Invoke(connection, new object[0]);
                    }
                    LogWithLevel("Success testConnection. ", debugLogLevel);
                } catch (Exception ex) {
                    // Reflection wraps exceptions from the invoked method in
                    // TargetInvocationException. The inner exception is reported instead, so the
                    // message shows the provider's own error.
                    if (ex is TargetInvocationException) {
                        e = ex.InnerException;
                    } else {
                        e = ex;
                    }
                }
            } finally {
                // Throwing from finally turns every captured error into one MessageException. With
                // no error nothing happens and the method returns normally.
                if (e != null) {
                    LogWithLevel("Error testConnection. ERROR:" + StringUtil.GetDetailString(e), debugLogLevel);
                    throw new MessageException("Test Connection: " + StringUtil.GetDetailString(e));
                }
            }
        }

        /// <summary>
        /// Base returns null, not an empty array; the same holds for GetSchemas.
        /// </summary>
        public virtual EvdeFen.Sql.CatalogInfo[] GetCatalogs() {
            return null;
        }

        public virtual EvdeFen.Sql.SchemaInfo[] GetSchemas(string schemaPattern) {
            return null;
        }

        /// <summary>
        /// Reads tables and views through GetTablesOfType and concatenates them, tables first. With
        /// types null both kinds are read. Type names matching neither "TABLE" nor "VIEW" leave
        /// both arrays empty.
        /// </summary>
        public virtual EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schemaPattern, string tableNamePattern, string[] types) {
            EnsureConnection();
            LogWithLevel(StringUtil.Format("Invoking getTables({0}, {1})", new string[] { catalog, schemaPattern }), debugLogLevel);
            EvdeFen.Sql.TableInfo[] tables = new EvdeFen.Sql.TableInfo[0];
            EvdeFen.Sql.TableInfo[] views = new EvdeFen.Sql.TableInfo[0];
            if (types == null) {
                types = new string[] { "TABLE", "VIEW" };
            }
            for (int i = 0; i < types.Length; i++) {
                if (StringUtil.EqualsIgnoreCase("TABLE", types[i])) {
                    tables = GetTablesOfType(catalog, schemaPattern, true);
                }
                if (StringUtil.EqualsIgnoreCase("VIEW", types[i])) {
                    views = GetTablesOfType(catalog, schemaPattern, false);
                }
            }
            EvdeFen.Sql.TableInfo[] allTables = ConcatTables(tables, views);
            // A name filter returns just the first table whose name equals it ignoring case. When
            // none matches, the whole list is returned.
            if (!StringUtil.IsNullOrEmpty(tableNamePattern)) {
                foreach (EvdeFen.Sql.TableInfo table in allTables) {
                    if (StringUtil.EqualsIgnoreCase(table.GetTableName(), tableNamePattern)) {
                        return new EvdeFen.Sql.TableInfo[] { table };
                    }
                }
            }
            return allTables;
        }

        /// <summary>
        /// Primary-key names are collected first so CreateColumnInfo can flag key columns. The
        /// restriction array is catalog, schema and table for the provider's "Columns" schema
        /// collection.
        /// </summary>
        public virtual EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schemaPattern, string tableNamePattern) {
            EnsureConnection();
            LogWithLevel(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schemaPattern, tableNamePattern }), debugLogLevel);
            RecordList<string> primaryKeys = CreateColumnNameList(catalog, schemaPattern, tableNamePattern);
            ResultReader columns = new ResultReader(connection.GetSchema("Columns", new string[] { catalog, schemaPattern, tableNamePattern }));
            EvdeFen.Sql.ColumnInfo[] infos = GetColumnsFromReader(columns, primaryKeys, catalog, schemaPattern, tableNamePattern);
            return infos;
        }

        /// <summary>
        /// Foreign keys are reported as an empty array, and GetIndexes below throws.
        /// </summary>
        public EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schemaPattern, string tableNamePattern, int keyType) {
            return new EvdeFen.Sql.ForeignKeyInfo[0];
        }

        public virtual EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schemaPattern, string tableNamePattern) {
            throw new EvdeFenProviderException("Get_indexes is not supported.");
        }

        /// <summary>
        /// Restrictions are catalog and schema only, so spName does not filter the procedures
        /// returned.
        /// </summary>
        public virtual EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schemaPattern, string spName) {
            EnsureConnection();
            LogWithLevel(StringUtil.Format("Invoking getProcedures({0}, {1})", new string[] { catalog, schemaPattern }), debugLogLevel);
            ResultReader spMetaData = new ResultReader(connection.GetSchema("Procedures", new string[] { catalog, schemaPattern }));
            EvdeFen.Sql.SpInfo[] data = GetProceduresFromReader(spMetaData, catalog, schemaPattern);
            return data;
        }

        /// <summary>
        /// Restrictions are catalog, schema and procedure name. ResolveProcedureParameters and the
        /// binding loop in ExecuteQuery pair these rows with caller parameters by position, so the
        /// row order matters.
        /// </summary>
        public virtual EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schemaPattern, string spName) {
            EnsureConnection();
            LogWithLevel(StringUtil.Format("Invoking getProcedureParameters({0}, {1}, {2})", new string[] { catalog, schemaPattern, spName }), debugLogLevel);
            ResultReader procParamData = new ResultReader(connection.GetSchema("ProcedureParameters", new string[] { catalog, schemaPattern, spName }));
            EvdeFen.Sql.SpParameterInfo[] infos = GetProcedureParametersFromReader(procParamData, catalog, schemaPattern, spName);
            return infos;
        }

        /// <summary>
        /// Turns one statement into a command and runs it. Selects on "sys_datatypes" and selects
        /// flagged 'from last' never reach the database. Stored procedure calls return a
        /// StoredProcResultSet without executing here. Data-changing and DDL statements run
        /// ExecuteNonQuery and return the row count; every other statement returns a reader-backed
        /// SingleResultSet.
        /// </summary>
        public virtual EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement queryStatement, EvdeFen.Sql.QueryParameterCollection queryParams, int behavior) {
            EnsureConnection();
            EvdeFen.Sql.SQLQuery queryClause = queryStatement.GetQuery();
            string cmdText = null;
            // Pass-through skips rewriting and parameter resolution, so the text reaches the
            // driver as written; an empty original text is an error.
            if (StringUtil.ParseBool(dataConnection.GetConnectionProperty("QueryPassthrough"), false)) {
                if (StringUtil.IsNullOrEmpty(queryClause.GetQuery().GetOriginal())) {
                    throw ErrorMessages2.CreateException(GetProviderName(), "The query string is empty.", new object[0]);
                }
                cmdText = queryClause.GetQuery().GetOriginal();
            } else {
                cmdText = ResolveSqlText(queryClause);
                // For procedure calls the caller's parameters are replaced by a list built from
                // the procedure metadata, in metadata order, before the text hook runs.
                if (queryClause.GetCommandType() == (int)CommandType.StoredProcedure) {
                    queryParams = ResolveProcedureParameters(cmdText, queryParams);
                    cmdText = ResolveParameterizedText(cmdText, queryParams);
                }
            }
            // These checks run after the text is resolved but before any command exists, so they
            // cost no round trip.
            if (queryClause.GetQuery() != null && queryClause.GetQuery().GetSelect() != null) {
                EvdeFen.Sql.SqlQueryStatement selectStatement = queryClause.GetQuery().GetSelect();
                string tableName = selectStatement.GetTableName();
                if (IsMetadataTable(tableName)) {
                    return ExecuteMetadataQuery(queryClause.GetQuery(), queryParams, behavior);
                }
                // A select flagged 'from last' is answered from sqlLastIdentity, recorded by the
                // last auto-committed data change.
                if (selectStatement.GetFromLast()) {
                    return GetLastIdentityResult(sqlLastIdentity);
                }
            }
            // Command type, transaction and timeout are applied before any parameter is added.
            myDbCommand = connection.CreateCommand();
            myDbCommand.CommandText = cmdText;
            if (queryClause.GetCommandType() == (int)CommandType.StoredProcedure) {
                myDbCommand.CommandType = CommandType.StoredProcedure;
            }
            if (myTransaction != null) {
                myDbCommand.Transaction = myTransaction;
            }
            SetCommandTimeout(myDbCommand, myCommandTimeout);
            if (queryParams != null && queryParams.Size() > 0) {
                // For commands whose type has a public BindByName property, it is set through
                // reflection so parameters bind by name rather than by order.
                PropertyInfo pi = myDbCommand.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
                if (pi != null) {
                    pi.SetValue(myDbCommand, true, new object[0]);
                }
                // Procedure binding runs for stored-procedure commands, and for parsed procedure
                // calls unless the capability list has showHidden set. The same condition below
                // picks StoredProcResultSet as the result.
                if (queryClause.GetCommandType() == (int)CommandType.StoredProcedure || (queryClause.GetQuery().IsStoredProcedure() && !GetTable3().showHidden)) {
                    // paramSequence is the 1-based position passed to AddProcedureParameter, which
                    // uses it for fallback names such as "p1".
                    int paramSequence = 0;
                    EvdeFen.Sql.SpParameterInfo[] spParams = GetProcedureParameterInfos(queryClause, queryParams);
                    // First pass: a RETURN_VALUE with direction 3 or 1 is added without metadata.
                    // The second pass adds all other parameters, so such a return value heads the
                    // command's parameter collection.
                    for (int i = 0; i < queryParams.Size(); i++) {
                        EvdeFen.Sql.QueryParameter qParam = queryParams.Get(i);
                        string qParamName = qParam.GetName();
                        if ("RETURN_VALUE".Equals(qParamName) && (qParam.GetDirection() == 3 || qParam.GetDirection() == 1)) {
                            paramSequence++;
                            AddProcedureParameter(myDbCommand, qParam, null, paramSequence);
                        }
                    }
                    for (int i = 0; i < queryParams.Size(); i++) {
                        EvdeFen.Sql.QueryParameter qParam = queryParams.Get(i);
                        string qParamName = qParam.GetName();
                        if (!"RETURN_VALUE".Equals(qParamName) || qParam.GetDirection() != 3 && qParam.GetDirection() != 1) {
                            paramSequence++;
                            // spParams[i] pairs each query parameter with the metadata entry at
                            // the same index of queryParams.
                            AddProcedureParameter(myDbCommand, qParam, spParams[i], paramSequence);
                        }
                    }
                } else {
                    // Plain commands number their parameters from 1, which is what the "p"
                    // fallback names use.
                    for (int i = 0; i < queryParams.Size(); i++) {
                        AddQueryParameter(myDbCommand, queryParams.Get(i), i + 1);
                    }
                }
            }
            if (queryClause.GetCommandType() == (int)CommandType.StoredProcedure || (queryClause.GetQuery().IsStoredProcedure() && !GetTable3().showHidden)) {
                return new StoredProcResultSet(myDbCommand, queryParams, this);
            } else {
                // INSERT, UPDATE, UPSERT, DELETE, CREATE, ALTERTABLE, DROP, REPLICATE, CACHE and
                // CHECKCACHE run as non-queries; all other statement types are read.
                bool isUpdate = queryClause.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.INSERT || queryClause.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.UPDATE || queryClause.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.UPSERT || queryClause.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.DELETE || queryClause.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.CREATE || queryClause.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.ALTERTABLE || queryClause.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.DROP || queryClause.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.REPLICATE || queryClause.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.CACHE || queryClause.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.CHECKCACHE;
                if (isUpdate) {
                    int rowsAffected = 0;
                    try {
                        try {
                            // A failure is logged at info level with the SQL text and details,
                            // then rethrown unchanged.
                            rowsAffected = myDbCommand.ExecuteNonQuery();
                        } catch (Exception ex) {
                            LogWithLevel(StringUtil.Format("Failed to execute {0}, {1}.", new string[] { cmdText, StringUtil.GetDetailString(ex) }), infoLogLevel);
                            throw;
                        }
                    } finally {
                        // The command is disposed whether or not the statement succeeded, and
                        // myDbCommand is cleared so nothing later reuses a disposed command. A
                        // failure during disposal is only logged.
                        if (myDbCommand != null) {
                            try {
                                myDbCommand.Dispose();
                            } catch (Exception ex) {
                                LogWithLevel(StringUtil.Format("Failed to close statement {0}, {1}.", new string[] { cmdText, StringUtil.GetDetailString(ex) }), infoLogLevel);
                            }
                            myDbCommand = null;
                        }
                    }
                    // The target table is recorded only when the statement parsed, auto-commit is
                    // on and no explicit transaction is open. Statements inside a transaction
                    // leave the previous value in place.
                    if (queryClause.GetQuery().GetStatement() != null && autoCommit && myTransaction == null) {
                        sqlLastIdentity = queryStatement.GetQuery().GetQuery().GetStatement().GetTable();
                    }
                    LogWithLevel(StringUtil.Format("Succeed to execute {0}, RowsAffected: {1}.", new string[] { cmdText, rowsAffected.ToString() }), debugLogLevel);
                    return new ResultSetWrapper(rowsAffected, null);
                } else {
                    // behavior is cast straight to CommandBehavior, so 0 means
                    // CommandBehavior.Default.
                    DbDataReader reader = myDbCommand.ExecuteReader((CommandBehavior)behavior);
                    // A null reader is answered with a result whose count is -1.
                    if (reader == null) {
                        return new ResultSetWrapper(-1, null);
                    } else {
                        LogWithLevel(StringUtil.Format("Succeed to execute {0}.", new string[] { cmdText }), debugLogLevel);
                        // The command stays in myDbCommand and is passed to the result set
                        // together with the reader.
                        return new SingleResultSet(myDbCommand, reader, queryClause.GetQuery().GetStatement(), -1, this);
                    }
                }
            }
        }

        /// <summary>
        /// Statements are bound to the data connection passed to the constructor, not to this
        /// object.
        /// </summary>
        public EvdeFen.Sql.IDataStatement CreateStatement(EvdeFen.Sql.SQLQuery sqlClause) {
            EvdeFen.Sql.IDataStatement statement = new DataStatement(dataConnection, sqlClause);
            return statement;
        }

        /// <summary>
        /// The base does no preparation and returns null. OnTableCreated and OnTableDropped are
        /// empty hooks for subclasses.
        /// </summary>
        public virtual EvdeFen.Sql.PreparedResult PrepareQuery(EvdeFen.Sql.IDataStatement queryStmt) {
            return null;
        }

        public virtual void OnTableCreated(EvdeFen.Sql.SqlTable table) {
        }

        public virtual void OnTableDropped(EvdeFen.Sql.SqlTable table) {
        }

        /// <summary>
        /// Writes rows from a result set into a table through the CacheTableWriter that
        /// CreateBatchLogger made. The options are cloned so the caller's copy is not changed. The
        /// writer's mode starts from the options' Rank and is then replaced: 4 when the options are
        /// not Active and ValidateTransferMode accepts mode 4, otherwise 0.
        /// </summary>
        public virtual AggregateAccumulator MapRow(EvdeFen.Sql.IResultSet resultSet, EvdeFen.Sql.SqlTable table, ImportOptions tranMode) {
            if (myRowMapper == null) {
                myRowMapper = CreateBatchLogger();
            }
            ImportOptions cacheOptions = tranMode.Clone();
            ResultOptions capabilities = GetTable3();
            // Parse flag 4 selects the "bulkdelete" capability check, otherwise "bulkinsert" is
            // checked. A null filters list makes the result visible in both cases.
            if (cacheOptions.HasParseFlag(4)) {
                cacheOptions.Visible = capabilities.filters == null || StringUtil.IndexOf(capabilities.filters, "bulkdelete") > -1;
            } else {
                cacheOptions.Visible = capabilities.filters == null || StringUtil.IndexOf(capabilities.filters, "bulkinsert") > -1;
            }
            bool modeChecked = false;
            ((CacheTableWriter)myRowMapper).SetMode(tranMode.Rank);
            // mode keeps the Rank-based value read back from the writer. The validation below
            // checks this value even after SetMode changes the writer.
            int mode = ((CacheTableWriter)myRowMapper).GetMode();
            if (!cacheOptions.Active) {
                // Mode 4 is tried first when the options are not Active. If its capabilities are
                // missing, the options are switched to Active and a warning with the reason is
                // logged instead of failing.
                Exception incrementalError = ValidateTransferMode(4, cacheOptions);
                if (incrementalError == null) {
                    ((CacheTableWriter)myRowMapper).SetMode(4);
                    modeChecked = true;
                } else {
                    cacheOptions.Active = true;
                    WriteTrace(warningLogLevel, "", "Forced to apply the 'INCREMENTAL MODE' option. {0}", new string[] { StringUtil.GetDetailString(incrementalError) });
                }
            } else {
                ((CacheTableWriter)myRowMapper).SetMode(0);
            }
            // Skipped when mode 4 already passed; a failing check is thrown as it is.
            if (!modeChecked) {
                Exception modeError = ValidateTransferMode(mode, cacheOptions);
                if (modeError != null) {
                    throw modeError;
                }
            }
            AggregateAccumulator result = myRowMapper.MapRow(resultSet, table, cacheOptions);
            return result;
        }

        /// <summary>
        /// Reports false while an explicit transaction is open, even when autoCommit is true.
        /// </summary>
        public bool GetAutoCommit() {
            return autoCommit && myTransaction == null;
        }

        /// <summary>
        /// Opens lazily first. The value decides Disconnect's commit-or-rollback choice and whether
        /// ExecuteQuery records the last identity table.
        /// </summary>
        public void SetAutoCommit(bool value) {
            EnsureConnection();
            autoCommit = value;
        }

        /// <summary>
        /// Stores the new transaction in myTransaction, so later commands from ExecuteQuery and
        /// ExecuteDataReader join it. With the default -1 the level is IsolationLevel.Unspecified.
        /// </summary>
        public void BeginTransaction() {
            EnsureConnection();
            LogWithLevel("Invoking beginTransaction. SQL: ", debugLogLevel);
            myTransaction = connection.BeginTransaction((IsolationLevel)myIsolationLevel);
        }

        /// <summary>
        /// Does nothing without a transaction. The field is cleared only after Commit returns, so a
        /// commit that throws leaves it set; RollbackTransaction below follows the same pattern.
        /// </summary>
        public void CommitTransaction() {
            EnsureConnection();
            LogWithLevel("Invoking commitTransaction. ", debugLogLevel);
            if (myTransaction != null) {
                myTransaction.Commit();
                myTransaction = null;
            }
        }

        public void RollbackTransaction() {
            EnsureConnection();
            LogWithLevel("Invoking rollbackTransaction. ", debugLogLevel);
            if (myTransaction != null) {
                myTransaction.Rollback();
                myTransaction = null;
            }
        }

        /// <summary>
        /// Reports the open transaction's actual level, else the stored value, which stays -1 until
        /// SetIsolationLevel is called.
        /// </summary>
        public int GetIsolationLevel() {
            EnsureConnection();
            int level = myTransaction != null ? (int)myTransaction.IsolationLevel : myIsolationLevel;
            return level;
        }

        /// <summary>
        /// Takes effect only on the next BeginTransaction; an open transaction keeps its level.
        /// </summary>
        public void SetIsolationLevel(int value) {
            EnsureConnection();
            myIsolationLevel = value;
        }

        /// <summary>
        /// Reset and CancelQuery do nothing in this base.
        /// </summary>
        public void Reset() {
        }

        public void CancelQuery(EvdeFen.Sql.IDataStatement pStatement) {
        }

        /// <summary>
        /// Returns the capability list, creating the default on the first call.
        /// SupportsSchemaChanges, SupportsDataChanges and MapRow search its filters by name. A
        /// subclass can override this method or set statementKeywords beforehand.
        /// </summary>
        public virtual ResultOptions GetTable3() {
            if (statementKeywords == null) {
                statementKeywords = new ResultOptions();
                statementKeywords.filters = new string[] { "CREATE", "ALTER", "DROP", "INSERT", "UPDATE", "DELETE", "MERGE", "BULKINSERT", "BULKUPDATE", "BULKDELETE", "ORDERBY", "LIMIT" };
            }
            return statementKeywords;
        }

        /// <summary>
        /// Returns null in the base.
        /// </summary>
        public EvdeFen.Sql.IDataAccess GetNext() {
            return null;
        }

        /// <summary>
        /// Returns the parsed connection properties. Before OpenConnection has loaded them, a new
        /// empty collection is returned each time.
        /// </summary>
        public ColumnCollection GetSession() {
            ColumnCollection properties;
            if (myConnectionProperties == null) {
                properties = new ColumnCollection();
            } else {
                properties = myConnectionProperties;
            }
            return properties;
        }

        /// <summary>
        /// Parses the first two dot-separated parts of DbConnection.ServerVersion once and caches
        /// them. Examples: "12.0.2000" gives (12, 0), "9" gives (9, 0), and a split with no parts
        /// gives (0, 0). Throws when no connection exists.
        /// </summary>
        public IntPair GetServerVersion() {
            if (connection == null) {
                throw new LogException("RealDBException", "The connection is not open.");
            }
            if (myServerVersion == null) {
                string version = connection.ServerVersion;
                string[] verList = StringUtil.Split(version, true, ".");
                if (verList == null || verList.Length == 0) {
                    myServerVersion = new IntPair(0, 0);
                } else if (verList.Length == 1) {
                    myServerVersion = new IntPair(StringUtil.ToInt(verList[0]), 0);
                } else {
                    myServerVersion = new IntPair(StringUtil.ToInt(verList[0]), StringUtil.ToInt(verList[1]));
                }
            }
            return myServerVersion;
        }

        public int GetVerbosity() {
            int verbosity = myVerbosity;
            return verbosity;
        }

        /// <summary>
        /// Must be set before OpenConnection, the only place it is consulted.
        /// </summary>
        public virtual void SetInterceptor(IProcessor interceptor) {
            myInterceptor = interceptor;
        }

        /// <summary>
        /// Base offers no feature handler.
        /// </summary>
        public virtual ITableBinder GetFeatureHandler() {
            return null;
        }

        /// <summary>
        /// Called at the top of most public operations. Throws when no data connection was given;
        /// otherwise opens lazily through OpenConnection(false), which creates but does not open
        /// the DbConnection.
        /// </summary>
        public void EnsureConnection() {
            if (dataConnection == null) {
                throw ErrorMessages2.CreateException(GetProviderName(), "The '{0}' connection is not opened", new object[] { GetProviderName() });
            }
            if (connection == null) {
                OpenConnection(false);
            }
        }

        /// <summary>
        /// Each batch member here forwards to the single BatchManager that GetBatchManager creates
        /// on first use.
        /// </summary>
        public void AddBatch(EvdeFen.Sql.SqlParser sql) {
            GetBatchManager().AddBatch(sql);
        }

        public void AddBatch(EvdeFen.Sql.SqlParser sql, EvdeFen.Sql.QueryParameterCollection queryParams) {
            GetBatchManager().AddBatch(sql, queryParams);
        }

        public void ClearBatch() {
            GetBatchManager().ClearBatch();
        }

        public int[] ExecuteBatch() {
            int[] results = GetBatchManager().ExecuteBatch();
            return results;
        }

        public int GetBatchAffectedRows(int index) {
            int rows = GetBatchManager().GetBatchAffectedRows(index);
            return rows;
        }

        public Exception GetBatchError(int index) {
            Exception error = GetBatchManager().GetBatchError(index);
            return error;
        }

        public int GetBatchCount() {
            int count = GetBatchManager().GetBatchCount();
            return count;
        }

        /// <summary>
        /// Base returns no primary keys, so CreateColumnInfo flags no key column unless a subclass
        /// overrides this.
        /// </summary>
        public virtual RecordList<string> CreateColumnNameList(string catalog, string schemaPattern, string tableNamePattern) {
            RecordList<string> names = new RecordList<string>();
            return names;
        }

        /// <summary>
        /// Exposes the raw connection, which is null before OpenConnection and after Disconnect.
        /// GetQueryProcessor below likewise returns queryProcessor as it is.
        /// </summary>
        public DbConnection GetDbConnection() {
            DbConnection conn = connection;
            return conn;
        }

        public DialectSupport GetQueryProcessor() {
            DialectSupport processor = queryProcessor;
            return processor;
        }

        /// <summary>
        /// Checks each set bit against the capability list: 1 needs "CREATE", 2 "ALTER" and 4
        /// "DROP". Each bit is cleared once checked, and the loop stops at the first missing
        /// capability. Any other bit makes the answer false. For example, flags 5 checks CREATE,
        /// then DROP. A null filters list allows everything, and flags 0 gives true.
        /// </summary>
        public bool SupportsSchemaChanges(int flags) {
            ResultOptions capabilities = GetTable3();
            if (capabilities.filters == null) {
                return true;
            }
            bool supported = true;
            while (supported && flags > 0) {
                if ((flags & 1) > 0) {
                    supported = StringUtil.IndexOf(capabilities.filters, "CREATE") > -1;
                    flags &= ~1;
                } else if ((flags & 2) > 0) {
                    supported = StringUtil.IndexOf(capabilities.filters, "ALTER") > -1;
                    flags &= ~2;
                } else if ((flags & 4) > 0) {
                    supported = StringUtil.IndexOf(capabilities.filters, "DROP") > -1;
                    flags &= ~4;
                } else {
                    supported = false;
                }
            }
            return supported;
        }

        /// <summary>
        /// Same bit walk as SupportsSchemaChanges with 1 "INSERT", 2 "UPDATE", 4 "DELETE", 8
        /// "UPSERT" and 16 "MERGE". For example, flags 9 checks INSERT, then UPSERT, and stops at
        /// the first one missing. Bits above 16 make the answer false.
        /// </summary>
        public bool SupportsDataChanges(int flags) {
            ResultOptions capabilities = GetTable3();
            if (capabilities.filters == null) {
                return true;
            }
            bool supported = true;
            while (supported && flags > 0) {
                if ((flags & 1) > 0) {
                    supported = StringUtil.IndexOf(capabilities.filters, "INSERT") > -1;
                    flags &= ~1;
                } else if ((flags & 2) > 0) {
                    supported = StringUtil.IndexOf(capabilities.filters, "UPDATE") > -1;
                    flags &= ~2;
                } else if ((flags & 4) > 0) {
                    supported = StringUtil.IndexOf(capabilities.filters, "DELETE") > -1;
                    flags &= ~4;
                } else if ((flags & 8) > 0) {
                    supported = StringUtil.IndexOf(capabilities.filters, "UPSERT") > -1;
                    flags &= ~8;
                } else if ((flags & 16) > 0) {
                    supported = StringUtil.IndexOf(capabilities.filters, "MERGE") > -1;
                    flags &= ~16;
                } else {
                    supported = false;
                }
            }
            return supported;
        }

        /// <summary>
        /// Operations a provider has to override to offer. The base throws EvdeFenProviderException
        /// naming the provider, as do CreateTempTable and the two upsert methods below.
        /// </summary>
        public virtual void MergeTable(EvdeFen.Sql.SqlTable sourceTable, EvdeFen.Sql.SqlTable destinationTable) {
            string errorMsg = "The merge operation is not supported in {0} data base.";
            throw new EvdeFenProviderException(ErrorMessages2.FormatMessage(errorMsg, new object[] { GetProviderName() }));
        }

        public virtual EvdeFen.Sql.SqlTable CreateTempTable(EvdeFen.Sql.SqlTable src, EvdeFen.Sql.SqlTable dst, bool createSubTable) {
            string errorMsg = "The create temp table operation is not supported in {0} data base.";
            throw new EvdeFenProviderException(ErrorMessages2.FormatMessage(errorMsg, new object[] { GetProviderName() }));
        }

        public virtual DbCommand PrepareUpsertCommand(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columnsInfo, out DataTable dataTable) {
            string errorMsg = "'{0}' operation is not supported in '{1}' database.";
            throw new EvdeFenProviderException(ErrorMessages2.FormatMessage(errorMsg, new object[] { "Prepare Upsert Statement", GetProviderName() }));
        }

        public virtual void SetUpsertParameters(DataTable dataTable, object[] srcArray) {
            string errorMsg = "'{0}' operation is not supported in '{1}' database.";
            throw new EvdeFenProviderException(ErrorMessages2.FormatMessage(errorMsg, new object[] { "Set Upsert Statement Parameters", GetProviderName() }));
        }

        /// <summary>
        /// Builds provider SQL in two passes. First the statement is adjusted by the SQL modifier
        /// and rendered with limit and offset enabled. Then the rendered text is parsed again and
        /// rebuilt by the dialect processor. Needs OpenConnection first, since rebuildOptions and
        /// queryProcessor are dereferenced.
        /// </summary>
        public virtual string BuildSqlText(EvdeFen.Sql.SqlStatement queryStatement) {
            EvdeFen.Sql.SqlParser parser = new EvdeFen.Sql.SqlParser(queryStatement);
            if (mySqlModifier != null) {
                mySqlModifier.Modify(parser);
            }
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            // A clone keeps the limit and offset switches out of the shared rebuildOptions that
            // BuildTableName and QuoteIdentifier also use.
            EvdeFen.Sql.RebuildOptions adv = rebuildOptions.Clone();
            adv.SetUseLimit(true);
            adv.SetUseOffset(true);
            builder.SetBuildOptions(adv);
            builder.SetStatement(parser.GetStatement());
            string query = builder.Build();
            string rebuilt = queryProcessor.RebuildStatement(EvdeFen.Sql.SqlParser.Parse(query));
            return rebuilt;
        }

        /// <summary>
        /// Puts the provider tag inside the message and passes null arguments. LogFormatted instead
        /// passes the tag as preMessage and keeps format and arguments apart.
        /// </summary>
        public void LogWithLevel(string message, int level) {
            WriteTrace(level, "", "[RealDB:" + GetProviderName() + "] " + message, null);
        }

        public void LogFormatted(int level, string format, string[] arguments) {
            WriteTrace(level, "[RealDB:" + GetProviderName() + "] ", format, arguments);
        }

        /// <summary>
        /// Drops the entry without error when there is no data connection or it has no logger.
        /// </summary>
        public void WriteTrace(int logLevel, string preMessage, string format, string[] arguments) {
            if (!(dataConnection == null || dataConnection.GetLogger() == null)) {
                dataConnection.GetLogger().Log(logLevel, preMessage, format, arguments);
            }
        }

        /// <summary>
        /// Table locking is not offered in the base; LockTables and UnlockTables both throw.
        /// </summary>
        public virtual void LockTables(RecordList<EvdeFen.Sql.SqlTable> tables, int lockTimeout) {
            throw new EvdeFenProviderException("Locking tables is not supported.");
        }

        public virtual void UnlockTables() {
            throw new EvdeFenProviderException("Unlocking tables is not supported.");
        }

        /// <summary>
        /// Runs a reader command for a subclass's own queries. It joins the active transaction,
        /// binds by name where supported, uses the shared timeout and names unnamed parameters p1,
        /// p2 and so on. Needs an existing connection; the reader is returned open inside a
        /// ResultReader.
        /// </summary>
        protected internal ResultReader ExecuteDataReader(string cmdText, EvdeFen.Sql.QueryParameterCollection cmdParams) {
            DbCommand cmd = connection.CreateCommand();
            cmd.CommandText = cmdText;
            if (myTransaction != null) {
                cmd.Transaction = myTransaction;
            }
            PropertyInfo pi = cmd.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
            if (pi != null) {
                pi.SetValue(cmd, true, new object[0]);
            }
            SetCommandTimeout(cmd, myCommandTimeout);
            if (cmdParams != null && cmdParams.Size() > 0) {
                for (int i = 0; i < cmdParams.Size(); i++) {
                    AddQueryParameter(cmd, cmdParams.Get(i), i + 1);
                }
            }
            DbDataReader reader = cmd.ExecuteReader();
            ResultReader ds = new ResultReader(reader);
            return ds;
        }

        /// <summary>
        /// The "Tables" restriction array is catalog, schema, table name (unrestricted) and table
        /// type, where "BASE TABLE" or "VIEW" picks the kind.
        /// </summary>
        protected internal virtual EvdeFen.Sql.TableInfo[] GetTablesOfType(string catalog, string schemaPattern, bool baseTable) {
            ResultReader ds = new ResultReader(connection.GetSchema("Tables", new string[] { catalog, schemaPattern, null, baseTable ? "BASE TABLE" : "VIEW" }));
            EvdeFen.Sql.TableInfo[] tables = GetTablesFromReader(ds, catalog, schemaPattern, baseTable);
            return tables;
        }

        /// <summary>
        /// Copies table1, then table2, into one new array; both inputs must be non-null.
        /// </summary>
        protected internal EvdeFen.Sql.TableInfo[] ConcatTables(EvdeFen.Sql.TableInfo[] table1, EvdeFen.Sql.TableInfo[] table2) {
            EvdeFen.Sql.TableInfo[] appended = new EvdeFen.Sql.TableInfo[table1.Length + table2.Length];
            for (int i = 0; i < table1.Length; i++) {
                appended[i] = table1[i];
            }
            for (int i = 0; i < table2.Length; i++) {
                appended[table1.Length + i] = table2[i];
            }
            return appended;
        }

        /// <summary>
        /// Hook for typed reads; the base returns the raw provider value.
        /// </summary>
        protected internal virtual object ReadValue(IDataReader reader, int pIndex, int type) {
            object value = reader.GetValue(pIndex);
            return value;
        }

        /// <summary>
        /// Takes the dialect's rebuild options and applies the two identifier-case properties, each
        /// false when missing. Called from OpenConnection and again by BatchManager for parameter
        /// naming.
        /// </summary>
        protected internal virtual EvdeFen.Sql.RebuildOptions CreateRebuildOptions() {
            EvdeFen.Sql.RebuildOptions options = queryProcessor.GetRebuildOptions();
            options.SetStoresLowercaseIdentifiers(StringUtil.ParseBool(GetConnectionPropertyValue("storeslowercaseidentifiers"), false));
            options.SetStoresUpperCaseIdentifiers(StringUtil.ParseBool(GetConnectionPropertyValue("storesuppercaseidentifiers"), false));
            return options;
        }

        /// <summary>
        /// Describes each result column from the reader's schema table, one row per field. Optional
        /// schema columns are looked up by name first and defaulted when absent. Ordinal falls back
        /// to the position, size, precision and scale to 0, and nullability to the opposite of the
        /// key flag.
        /// </summary>
        protected internal virtual RecordList<EvdeFen.Sql.MetaInfo> BuildMetaInfos(IDataReader reader, EvdeFen.Sql.SqlStatement statement) {
            DataTable sqlResult = reader.GetSchemaTable();
            int fieldCount = reader.FieldCount;
            RecordList<EvdeFen.Sql.MetaInfo> infoList = new RecordList<EvdeFen.Sql.MetaInfo>();
            for (int i = 0; i < fieldCount; i++) {
                DataRow row = sqlResult.Rows[i];
                string catalog = null;
                // DataRow's indexer throws ArgumentException for a column the schema table lacks,
                // so this read is wrapped and the catalog stays null on failure.
                try {
                    catalog = row["BaseCatalogName"] as string;
                } catch (Exception) {
                }
                string schema = row["BaseSchemaName"] as string;
                string tableName = null;
                string tableAlias = null;
                // Table name and alias come from the parsed statement only when its column count
                // equals the field count, since otherwise positions would not line up.
                if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount) {
                    EvdeFen.Sql.SqlTable table = GetTableForColumn(statement, i);
                    if (table != null) {
                        tableName = table.GetName();
                        tableAlias = table.GetAlias();
                    }
                }
                // Fallback chain: BaseTableName, then TableName. In this branch the alias is set
                // equal to the table name.
                if (tableName == null) {
                    try {
                        tableName = row["BaseTableName"] as string;
                    } catch {
                        try {
                            tableName = row["TableName"] as string;
                        } catch {
                        }
                    }
                    tableAlias = tableName;
                }
                string columnName = row["ColumnName"] as string;
                bool isKey = sqlResult.Columns.IndexOf("IsKey") > -1 ? ToBoolOrDefault(row["IsKey"], false) : false;
                int dataType = 16;
                // The type code comes from the CLR DataType when present, else from DataTypeName,
                // else 16, which GetTypeNameFromCode names "string".
                if (DBNull.Value.Equals(row["DataType"])) {
                    if (DBNull.Value.Equals(row["DataTypeName"])) {
                        dataType = 16;
                    } else {
                        dataType = GetTypeCodeFromName((string)row["DataTypeName"]);
                    }
                } else {
                    Type type = (Type)row["DataType"];
                    dataType = GetTypeCodeFromType(type);
                }
                string typeName = SqlSchemaHelper.GetDataTypeName(dataType);
                // Code 9 is reported as "UUID" in the extra info, whatever SqlSchemaHelper returns
                // for it.
                if (dataType == 9) {
                    typeName = "UUID";
                }
                RecordList<string> extInfo = new RecordList<string>();
                extInfo.Add("SystemDataType");
                extInfo.Add(typeName);
                infoList.Add(new EvdeFen.Sql.MetaInfo(sqlResult.Columns.IndexOf("Ordinal") > -1 ? ToInt32OrDefault(row["Ordinal"], i) : i, catalog, schema, tableName, tableAlias, columnName, columnName, dataType, 0, sqlResult.Columns.IndexOf("ColumnSize") > -1 ? ToInt32OrDefault(row["ColumnSize"], 0) : 0, sqlResult.Columns.IndexOf("NumericPrecision") > -1 ? ToInt32OrDefault(row["NumericPrecision"], 0) : 0, sqlResult.Columns.IndexOf("NumericScale") > -1 ? ToInt32OrDefault(row["NumericScale"], 0) : 0, false, false, false, sqlResult.Columns.IndexOf("IsNullable") > -1 ? ToBoolOrDefault(row["IsNullable"], !isKey) : !isKey, sqlResult.Columns.IndexOf("IsReadOnly") > -1 ? ToBoolOrDefault(row["IsReadOnly"], false) : false, isKey, sqlResult.Columns.IndexOf("IsAutoIncrement") > -1 ? ToBoolOrDefault(row["IsAutoIncrement"], false) : false, null, null, extInfo));
            }
            return infoList;
        }

        /// <summary>
        /// Hook to rename parameters for a provider; AddParameter passes every name through it
        /// before assigning it.
        /// </summary>
        protected internal virtual string ConvertParameterName(string name) {
            string returnValue = name;
            return returnValue;
        }

        /// <summary>
        /// Reads a binary column in 4096-byte chunks until GetBytes returns 0. For example, 10000
        /// bytes arrive as reads of 4096, 4096 and 1808, and the next read returns 0. A NULL column
        /// gives null rather than an empty array.
        /// </summary>
        protected internal byte[] ReadBytes(IDataReader reader, int pIndex) {
            if (reader.IsDBNull(pIndex)) {
                return null;
            } else {
                MemoryStream outStream = new MemoryStream();
                byte[] buf = new byte[4096];
                long offset = 0L;
                long bytesRead = reader.GetBytes(pIndex, offset, buf, 0, 4096);
                while (bytesRead > 0L) {
                    outStream.Write(buf, 0, (int)bytesRead);
                    offset += bytesRead;
                    bytesRead = reader.GetBytes(pIndex, offset, buf, 0, 4096);
                }
                return outStream.ToArray();
            }
        }

        /// <summary>
        /// Chooses the command text for a query. Stored procedure commands are split into name
        /// parts and rebuilt as a quoted object name through BuildTableName. Parsed statements are
        /// rebuilt by BuildSqlText. Text that failed to parse, or that has no statement, is sent as
        /// written.
        /// </summary>
        protected internal string ResolveSqlText(EvdeFen.Sql.SQLQuery query) {
            string sqlText = null;
            EvdeFen.Sql.SqlParser sqlClause = query.GetQuery();
            LogWithLevel("Invoking resolveSQLText. SQL: " + sqlClause.GetOriginal(), debugLogLevel);
            if (query.GetCommandType() == (int)CommandType.StoredProcedure) {
                sqlText = sqlClause.GetOriginal();
                string[] names = SqlTokenizerHelper.SplitProcedureName(new EvdeFen.Sql.SqlTokenizer(sqlText));
                EvdeFen.Sql.SqlTable exec;
                // Three parts mean catalog, schema and name; two mean schema and name; one is the
                // name alone. In the two- and one-part cases the name is also passed as the alias
                // argument.
                if (names.Length == 3) {
                    exec = new EvdeFen.Sql.SqlTable(names[0], names[1], names[2]);
                } else if (names.Length == 2) {
                    exec = new EvdeFen.Sql.SqlTable((string)null, names[0], names[1], names[1]);
                } else {
                    exec = new EvdeFen.Sql.SqlTable((string)null, (string)null, names[0], names[0]);
                }
                sqlText = BuildTableName(exec);
            } else if (sqlClause.GetFailedParseException() == null) {
                if (sqlClause.GetStatement() != null) {
                    sqlText = BuildSqlText(sqlClause.GetStatement());
                } else {
                    sqlText = sqlClause.GetOriginal();
                }
            } else {
                sqlText = sqlClause.GetOriginal();
            }
            LogWithLevel("Success build query string. SQL:" + sqlText, debugLogLevel);
            return sqlText;
        }

        /// <summary>
        /// Applies the identifier case rules from rebuildOptions, with upper case winning when both
        /// flags are set. Example: " Orders " becomes "ORDERS" with upper case on; with neither
        /// flag the name is returned as given, untrimmed. Null or empty names pass through
        /// unchanged.
        /// </summary>
        protected internal string NormalizeIdentifier(string name) {
            if (!StringUtil.IsNullOrEmpty(name)) {
                if (rebuildOptions.GetStoresUpperCaseIdentifiers()) {
                    name = name.Trim().ToUpper();
                } else if (rebuildOptions.GetStoresLowercaseIdentifiers()) {
                    name = name.Trim().ToLower();
                }
            }
            return name;
        }

        /// <summary>
        /// Returns null instead of throwing when no data connection is set.
        /// </summary>
        protected internal string GetConnectionPropertyValue(string name) {
            if (dataConnection != null) {
                return dataConnection.GetConnectionProperty(name);
            } else {
                return null;
            }
        }

        /// <summary>
        /// Collects distinct, non-empty catalog names in reading order. The reader is closed in
        /// finally and errors from Close are ignored, so a read failure still propagates but a
        /// close failure does not. The other *FromReader methods below close their readers the same
        /// way.
        /// </summary>
        protected internal EvdeFen.Sql.CatalogInfo[] GetCatalogsFromReader(ResultReader catalogs) {
            RecordList<string> names = new RecordList<string>();
            if (catalogs != null) {
                try {
                    while (catalogs.Read()) {
                        string catalog = GetCatalogName2(catalogs);
                        if (!StringUtil.IsNullOrEmpty(catalog) && !names.Contains(catalog)) {
                            LogWithLevel(StringUtil.Format("CatalogInfo Catalog:{0}", new string[] { catalog }), debugLogLevel);
                            names.Add(catalog);
                        }
                    }
                } finally {
                    try {
                        catalogs.Close();
                    } catch (Exception) {
                    }
                }
            }
            LogWithLevel("Success getCatalogs. CatalogCount:" + names.CountItems(), debugLogLevel);
            return EvdeFen.Sql.CatalogInfo.Build(names.ToTypedArray(typeof(string)));
        }

        /// <summary>
        /// Keeps one entry per catalog and schema pair, compared ignoring case. Rows for which
        /// CreateSchemaInfo returns null are skipped.
        /// </summary>
        protected internal EvdeFen.Sql.SchemaInfo[] GetSchemasFromReader(ResultReader schemas, string schemaPattern) {
            RecordList<EvdeFen.Sql.SchemaInfo> infos = new RecordList<EvdeFen.Sql.SchemaInfo>();
            if (schemas != null) {
                try {
                    while (schemas.Read()) {
                        EvdeFen.Sql.SchemaInfo schema = CreateSchemaInfo(schemas, schemaPattern);
                        if (schema != null) {
                            bool duplicated = false;
                            for (int i = 0; i < infos.CountItems(); i++) {
                                EvdeFen.Sql.SchemaInfo existing = infos.GetAt(i);
                                if (StringUtil.EqualsIgnoreCase(schema.GetCatalogName(), existing.GetCatalogName()) && StringUtil.EqualsIgnoreCase(schema.GetSchemaName(), existing.GetSchemaName())) {
                                    LogWithLevel(StringUtil.Format("SchemaInfo Catalog:{0}, Schema:{1}", new string[] { schema.GetCatalogName(), schema.GetSchemaName() }), debugLogLevel);
                                    duplicated = true;
                                }
                            }
                            if (!duplicated) {
                                infos.Add(schema);
                            }
                        }
                    }
                } finally {
                    try {
                        schemas.Close();
                    } catch (Exception) {
                    }
                }
            }
            LogWithLevel("Success getSchemas. SchemaCount:" + infos.CountItems(), debugLogLevel);
            return infos.ToTypedArray(typeof(EvdeFen.Sql.SchemaInfo));
        }

        /// <summary>
        /// Each row's own catalog and schema are passed to CreateTableInfo as the pattern
        /// arguments; rows for which it returns null are skipped.
        /// </summary>
        protected internal EvdeFen.Sql.TableInfo[] GetTablesFromReader(ResultReader tables, string catalogPattern, string schemaPattern, bool isTable) {
            LogWithLevel(StringUtil.Format("Invoking getTables({0}, {1}, {2})", new string[] { catalogPattern, schemaPattern, isTable.ToString() }), debugLogLevel);
            RecordList<EvdeFen.Sql.TableInfo> infos = new RecordList<EvdeFen.Sql.TableInfo>();
            if (tables != null) {
                try {
                    while (tables.Read()) {
                        string catalog = GetCatalogName2(tables);
                        string schema = GetSchemaName2(tables);
                        EvdeFen.Sql.TableInfo info = CreateTableInfo(tables, catalog, schema, isTable);
                        if (info != null) {
                            LogWithLevel(StringUtil.Format("TableInfo Catalog:{0}, Schema:{1}, Name:{2}", new string[] { info.GetCatalogName(), info.GetSchemaName(), info.GetTableName() }), debugLogLevel);
                            infos.Add(info);
                        }
                    }
                } finally {
                    try {
                        tables.Close();
                    } catch (Exception) {
                    }
                }
            }
            LogWithLevel("Success getTables. tableCount:" + infos.CountItems(), debugLogLevel);
            return infos.ToTypedArray(typeof(EvdeFen.Sql.TableInfo));
        }

        /// <summary>
        /// The catalog and schema read from each row replace the caller's patterns when calling
        /// CreateColumnInfo; only the table pattern passes through.
        /// </summary>
        protected internal EvdeFen.Sql.ColumnInfo[] GetColumnsFromReader(ResultReader columns, RecordList<string> primaryKeys, string catalogPattern, string schemaPattern, string tablePattern) {
            RecordList<EvdeFen.Sql.ColumnInfo> infos = new RecordList<EvdeFen.Sql.ColumnInfo>();
            if (columns != null) {
                try {
                    while (columns.Read()) {
                        string catalog = GetCatalogName2(columns);
                        string schema = GetSchemaName2(columns);
                        EvdeFen.Sql.ColumnInfo info = CreateColumnInfo(columns, primaryKeys, catalog, schema, tablePattern);
                        if (info != null) {
                            LogWithLevel(StringUtil.Format("ColumnInfo Name:{0}, TypeCode:{1}", new string[] { info.GetColumnName(), info.GetDataType().ToString() }), debugLogLevel);
                            infos.Add(info);
                        }
                    }
                } finally {
                    try {
                        columns.Close();
                    } catch (Exception) {
                    }
                }
            }
            LogWithLevel("Success getColumns. columnCount:" + infos.CountItems(), debugLogLevel);
            return infos.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo));
        }

        /// <summary>
        /// The catalog argument is replaced on each row by GetSpecificCatalog before CreateSpInfo
        /// runs.
        /// </summary>
        protected internal EvdeFen.Sql.SpInfo[] GetProceduresFromReader(ResultReader sp, string catalog, string schemaPattern) {
            RecordList<EvdeFen.Sql.SpInfo> infos = new RecordList<EvdeFen.Sql.SpInfo>();
            if (sp != null) {
                try {
                    while (sp.Read()) {
                        catalog = GetSpecificCatalog(sp);
                        EvdeFen.Sql.SpInfo info = CreateSpInfo(sp, catalog, schemaPattern);
                        if (info != null) {
                            LogWithLevel(StringUtil.Format("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", new string[] { info.GetCatalogName(), info.GetSchemaName(), info.GetProcedureName() }), debugLogLevel);
                            infos.Add(info);
                        }
                    }
                } finally {
                    try {
                        sp.Close();
                    } catch (Exception) {
                    }
                }
            }
            LogWithLevel("Success getProcedures. Count:" + infos.CountItems(), debugLogLevel);
            return infos.ToTypedArray(typeof(EvdeFen.Sql.SpInfo));
        }

        /// <summary>
        /// As in GetProceduresFromReader, the catalog comes from each row, while the schema pattern
        /// and procedure name pass through unchanged.
        /// </summary>
        protected internal EvdeFen.Sql.SpParameterInfo[] GetProcedureParametersFromReader(ResultReader procParams, string catalog, string schemaPattern, string spName) {
            RecordList<EvdeFen.Sql.SpParameterInfo> infos = new RecordList<EvdeFen.Sql.SpParameterInfo>();
            if (procParams != null) {
                try {
                    while (procParams.Read()) {
                        catalog = GetSpecificCatalog(procParams);
                        EvdeFen.Sql.SpParameterInfo info = CreateSpParameterInfo(procParams, catalog, schemaPattern, spName);
                        if (info != null) {
                            LogWithLevel(StringUtil.Format("SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}", new string[] { info.GetProcedureName(), info.GetParameterName(), info.GetDataTypeName(), info.GetDataType().ToString() }), debugLogLevel);
                            infos.Add(info);
                        }
                    }
                } finally {
                    try {
                        procParams.Close();
                    } catch (Exception) {
                    }
                }
            }
            LogWithLevel("Success getProcedureParameters. Count:" + infos.CountItems(), debugLogLevel);
            return infos.ToTypedArray(typeof(EvdeFen.Sql.SpParameterInfo));
        }

        /// <summary>
        /// Collects key column names through GetPrimaryKeyColumnName, dropping null or empty ones;
        /// duplicates are kept.
        /// </summary>
        protected internal RecordList<string> GetPrimaryKeysFromReader(ResultReader primaryKeys, string catalogPattern, string schemaPattern, string tablePattern) {
            RecordList<string> keys = new RecordList<string>();
            if (primaryKeys != null) {
                try {
                    while (primaryKeys.Read()) {
                        string value = GetPrimaryKeyColumnName(primaryKeys, catalogPattern, schemaPattern, tablePattern);
                        if (!StringUtil.IsNullOrEmpty(value)) {
                            LogWithLevel("PrimaryKey: " + value, debugLogLevel);
                            keys.Add(value);
                        }
                    }
                } finally {
                    try {
                        primaryKeys.Close();
                    } catch (Exception) {
                    }
                }
            }
            LogWithLevel("Success getPrimaryKeys. Count:" + keys.CountItems(), debugLogLevel);
            return keys;
        }

        /// <summary>
        /// Gives the same codes as GetParameterDirectionCode but is not virtual, so provider
        /// overrides of that method do not change it.
        /// </summary>
        protected internal int GetParamDirectionCode(string direction) {
            if (StringUtil.Matches("IN", direction)) {
                return 1;
            } else if (StringUtil.Matches("OUT", direction)) {
                return 4;
            } else if (StringUtil.Matches("INOUT", direction) || StringUtil.Matches("IN/OUT", direction)) {
                return 2;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Returns false when the dialect cannot quote a sample identifier or reports no required
        /// version. Otherwise it compares the server's dotted version with the required one by
        /// major, then minor. Server "12.0.2000" against "11.5" gives true; "11.2" against "11.5"
        /// gives false; "11.5" against "11.5" gives true. Equal majors without a minor part, or any
        /// other exception, give false.
        /// </summary>
        protected internal bool IsServerVersionSupported() {
            string quoted = queryProcessor.QuoteIdentifier("dummy", "dummy", new RecordList<string>(), new int[0]);
            if (StringUtil.IsNullOrEmpty(quoted)) {
                return false;
            }
            try {
                string requiredVersion = queryProcessor.GetDatabaseVersion();
                if (requiredVersion == null) {
                    return false;
                }
                string serverVersion = connection.ServerVersion;
                string[] serverParts = StringUtil.Split(serverVersion, true, ".");
                string[] requiredParts = StringUtil.Split(requiredVersion, true, ".");
                int serverMajor = StringUtil.ToInt(serverParts[0]);
                int requiredMajor = StringUtil.ToInt(requiredParts[0]);
                if (serverMajor > requiredMajor) {
                    return true;
                }
                if (serverMajor == requiredMajor) {
                    if (StringUtil.ToInt(serverParts[1]) < StringUtil.ToInt(requiredParts[1])) {
                        return false;
                    }
                    return true;
                }
                return false;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Renders a table or procedure name with the shared rebuildOptions; ResolveSqlText uses it
        /// for stored procedure names.
        /// </summary>
        protected internal virtual string BuildTableName(EvdeFen.Sql.SqlTable table) {
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            builder.SetBuildOptions(rebuildOptions);
            string returnValue = builder.BuildTable(table);
            return returnValue;
        }

        /// <summary>
        /// Quotes a possibly dotted name through rebuildOptions, so OpenConnection must have run.
        /// </summary>
        protected internal string QuoteIdentifier(string name) {
            string quoted = rebuildOptions.QuoteIdentifierWithDot(name);
            return quoted;
        }

        /// <summary>
        /// Reads the "Verbosity" property as the writer's log level and keeps infoLogLevel (1) when
        /// the property is empty. Unparsable text gets ParseInt's default, and a LogException from
        /// parsing is ignored.
        /// </summary>
        protected internal virtual ISqlRowMapper CreateBatchLogger() {
            string logLevelName = dataConnection.GetConnectionProperty("Verbosity");
            int logLevel = infoLogLevel;
            if (!StringUtil.IsNullOrEmpty(logLevelName)) {
                try {
                    logLevel = StringUtil.ParseInt(logLevelName, logLevel);
                } catch (LogException) {
                }
            }
            return new CacheTableWriter(this, dataConnection.GetLogger(), logLevel);
        }

        /// <summary>
        /// Only "sys_datatypes", compared ignoring case, is served from memory.
        /// </summary>
        protected internal virtual bool IsMetadataTable(string tableName) {
            bool returnValue = StringUtil.EqualsIgnoreCase(tableName, "sys_datatypes");
            return returnValue;
        }

        /// <summary>
        /// Accepts only a plain SELECT * over one table. Nested queries, joins, explicit column
        /// lists and other system tables all throw. For sys_datatypes the answer is built from
        /// myTypeMap without touching the database.
        /// </summary>
        protected internal virtual EvdeFen.Sql.IResultSet ExecuteMetadataQuery(EvdeFen.Sql.SqlParser query, EvdeFen.Sql.QueryParameterCollection queryParams, int mode) {
            EvdeFen.Sql.SqlQueryStatement statement = query.GetSelect();
            if (statement == null) {
                throw ErrorMessages2.CreateException(GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[] { query.GetOriginal() });
            }
            EvdeFen.Sql.SqlTable tableInfo = statement.GetTable();
            if (tableInfo.IsNestedQueryTable() || tableInfo.GetJoin() != null) {
                throw ErrorMessages2.CreateException(GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[] { query.GetOriginal() });
            }
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();
            if (columns.Size() != 1) {
                throw ErrorMessages2.CreateException(GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[] { query.GetOriginal() });
            }
            EvdeFen.Sql.SqlColumn foColumn = columns.Get(0);
            if (!(foColumn is EvdeFen.Sql.SqlWildcardColumn)) {
                throw ErrorMessages2.CreateException(GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[] { query.GetOriginal() });
            }
            if (StringUtil.EqualsIgnoreCase(tableInfo.GetName(), "sys_datatypes")) {
                return CreateTypeInfoResult(myTypeMap);
            } else {
                throw ErrorMessages2.CreateException(GetProviderName(), "The '{0}' system table does not support.", new object[] { tableInfo.GetName() });
            }
        }

        /// <summary>
        /// Lists the twelve types that sys_datatypes reports. Each entry's maxLength equals the
        /// code GetTypeCodeFromSqlName gives for its catalogName (VARCHAR 16, BIT 3, BINARY 1 and
        /// so on), and GetTypesByName relies on that. formatPattern tells BuildTypeArgs which
        /// arguments the typeName template takes. isSearchable and isNullable select BuildTypeArgs'
        /// branches.
        /// </summary>
        protected internal virtual ValueList CreateTypeMap() {
            ValueList attributes = new ValueList();
            attributes.Add(new ProviderOptions {
                catalogName = "VARCHAR",
                maxLength = 16,
                precision = 4000,
                typeName = "VARCHAR",
                formatPattern = null,
                defaultValue = "VARCHAR",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            attributes.Add(new ProviderOptions {
                catalogName = "BIT",
                maxLength = 3,
                precision = 1,
                typeName = "BIT",
                formatPattern = null,
                defaultValue = "BIT",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            // BINARY takes a length. With isNullable false, BuildTypeArgs uses the requested
            // length and falls back to precision, int.MaxValue, when none is valid.
            attributes.Add(new ProviderOptions {
                catalogName = "BINARY",
                maxLength = 1,
                precision = int.MaxValue,
                typeName = "BINARY({0})",
                formatPattern = "length",
                defaultValue = "BINARY",
                isNullable = false,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            attributes.Add(new ProviderOptions {
                catalogName = "BIGINT",
                maxLength = 12,
                precision = 19,
                typeName = "BIGINT",
                formatPattern = null,
                defaultValue = "BIGINT",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            attributes.Add(new ProviderOptions {
                catalogName = "INTEGER",
                maxLength = 11,
                precision = 10,
                typeName = "INTEGER",
                formatPattern = null,
                defaultValue = "INTEGER",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            attributes.Add(new ProviderOptions {
                catalogName = "SMALLINT",
                maxLength = 10,
                precision = 5,
                typeName = "SMALLINT",
                formatPattern = null,
                defaultValue = "SMALLINT",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            attributes.Add(new ProviderOptions {
                catalogName = "FLOAT",
                maxLength = 15,
                precision = 24,
                typeName = "FLOAT",
                formatPattern = null,
                defaultValue = "FLOAT",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            attributes.Add(new ProviderOptions {
                catalogName = "DOUBLE",
                maxLength = 8,
                precision = 53,
                typeName = "DOUBLE",
                formatPattern = null,
                defaultValue = "DOUBLE",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            // DECIMAL is the one entry with isSearchable false, so BuildTypeArgs honors the
            // requested precision and scale only for it. Its schemaName "38" is read there as the
            // maximum scale.
            attributes.Add(new ProviderOptions {
                catalogName = "DECIMAL",
                maxLength = 7,
                precision = 38,
                typeName = "DECIMAL({0},{1})",
                formatPattern = "precision, scale",
                defaultValue = "DECIMAL",
                isNullable = true,
                isSearchable = false,
                schemaName = "38",
                mappedName = "0"
            });
            attributes.Add(new ProviderOptions {
                catalogName = "DATE",
                maxLength = 5,
                precision = 3,
                typeName = "DATE",
                formatPattern = null,
                defaultValue = "DATE",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            attributes.Add(new ProviderOptions {
                catalogName = "TIME",
                maxLength = 17,
                precision = 5,
                typeName = "TIME",
                formatPattern = null,
                defaultValue = "TIME",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            attributes.Add(new ProviderOptions {
                catalogName = "TIMESTAMP",
                maxLength = 6,
                precision = 8,
                typeName = "TIMESTAMP",
                formatPattern = null,
                defaultValue = "TIMESTAMP",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            return attributes;
        }

        /// <summary>
        /// Creates and appends a DbParameter. Directions 0 and 2 carry a value, with null turned
        /// into DBNull.Value. For directions 1, 2 and 3, a parameter named "RETURN_VALUE" with
        /// direction 3 or 2 becomes ReturnValue. Otherwise 2 becomes InputOutput, and 1 or 3 become
        /// Output. Direction 0 keeps the ADO.NET default, Input.
        /// </summary>
        protected internal virtual void AddParameter(DbCommand pCommand, int pIndex, string pName, int pType, object pValue, int direction) {
            DbParameter parameter = pCommand.CreateParameter();
            parameter.ParameterName = ConvertParameterName(pName);
            parameter.DbType = (DbType)pType;
            // The parameter is added before its value and direction are set. AddProcedureParameter
            // reads it back as the last item of the collection.
            pCommand.Parameters.Add(parameter);
            if (direction == 0 || direction == 2) {
                if (pValue == null) {
                    parameter.Value = DBNull.Value;
                } else {
                    parameter.Value = pValue;
                }
            }
            if (direction == 1 || direction == 2 || direction == 3) {
                if ("RETURN_VALUE".Equals(pName) && (direction == 3 || direction == 2)) {
                    parameter.Direction = ParameterDirection.ReturnValue;
                } else {
                    parameter.Direction = direction == 2 ? ParameterDirection.InputOutput : ParameterDirection.Output;
                }
            }
        }

        /// <summary>
        /// Runs right after the dialect creates the DbConnection and before Open, for
        /// provider-specific setup.
        /// </summary>
        protected internal virtual void OnConnectionOpened(DbConnection dbCon) {
        }

        /// <summary>
        /// Builds a data adapter from the provider factory named by the dialect's driver name and
        /// attaches the RowUpdated handler. Returns null before OpenConnection has created
        /// queryProcessor. A failure to bind the event is only logged at debug level, and the
        /// adapter is still returned.
        /// </summary>
        protected internal virtual DbDataAdapter CreateAdapter() {
            if (queryProcessor == null) {
                return null;
            }
            string driverName = queryProcessor.GetDriverName();
            DbProviderFactory factory = DbProviderFactories.GetFactory(driverName);
            if (factory == null) {
                LogWithLevel(StringUtil.Format("Getting the DbProviderFactory is failed. Driver:{0}", new string[] { driverName }), infoLogLevel);
                throw CreateError(StringUtil.Format("Getting the DbProviderFactory is failed. Driver:{0}", new string[] { driverName }));
            }
            DbDataAdapter adapter = factory.CreateDataAdapter();
            try {
                myRowUpdatedBinding = BindEvent(adapter, "RowUpdated", this, "OnRowUpdated");
            } catch (Exception e) {
                LogFormatted(debugLogLevel, "Adding Event has failed. ERROR: {0}", new string[] { e.Message });
            }
            myRowUpdatedCount = 0;
            return adapter;
        }

        /// <summary>
        /// Removes the handler that CreateAdapter added, then disposes the adapter. A failed
        /// removal is logged and does not stop the disposal.
        /// </summary>
        protected internal virtual void DisposeAdapter(DbDataAdapter dataAdapter) {
            try {
                UnbindEvent(dataAdapter, myRowUpdatedBinding);
            } catch (Exception e) {
                LogFormatted(debugLogLevel, "Removing Event has failed. ERROR: {0}", new string[] { e.Message });
            }
            dataAdapter.Dispose();
        }

        /// <summary>
        /// Converts the name to a code and returns every type-map entry whose maxLength equals it.
        /// "decimal" gives 7 and the DECIMAL entry. "UUID" gives 9, for which the map has no entry,
        /// so the list is empty. An unknown name maps to 16 and returns VARCHAR. Needs myTypeMap
        /// from OpenConnection.
        /// </summary>
        protected internal ValueList GetTypesByName(string typeName) {
            int typeIndex = GetTypeCodeFromSqlName(typeName);
            ValueList returnTypes = new ValueList();
            for (int i = 0; i < myTypeMap.GetCount(); i++) {
                ProviderOptions type = (ProviderOptions)myTypeMap.GetItem(i);
                if (type.maxLength == typeIndex) {
                    returnTypes.Add(type);
                }
            }
            return returnTypes;
        }

        /// <summary>
        /// Normalizes a parameter value for its type code. A null parameter or null original value
        /// gives null. The subclass conversion runs first, then the switch checks or parses the
        /// result, and codes missing from the switch throw. Parsing re-reads the parameter's string
        /// form, not the value ConvertParameterValue returned.
        /// </summary>
        protected internal object ConvertValue(EvdeFen.Sql.QueryParameter param, int dataType) {
            if (param == null || param.GetOriginalValue() == null) {
                return null;
            }
            object returnValue = param.GetOriginalValue();
            int convertFlag = 0;
            if (StringUtil.ParseBool(GetConnectionPropertyValue("replaceinvaliddateswithnull"), false)) {
                convertFlag = nullDateReplacement;
            }
            returnValue = ConvertParameterValue(returnValue, dataType, convertFlag);
            string temp;
            switch (dataType) {
                // Codes 1 and 13 require a byte array after conversion and throw otherwise.
                case 1:
                    if (!(returnValue is byte[])) {
                        throw CreateError("The value of parameter '" + param.GetName() + "' is not a valid binaray data.");
                    }
                    break;
                case 13:
                    if (!(returnValue is byte[])) {
                        throw CreateError("The value of parameter '" + param.GetName() + "' is not a valid blob data.");
                    }
                    break;
                case 3:
                    // A non-boolean value is parsed from the parameter's text, with ParseBool's
                    // default false for text it cannot read.
                    if (!(returnValue is bool)) {
                        returnValue = StringUtil.ParseBool(param.GetValueAsString(), false);
                    }
                    break;
                case 5:
                    break;
                case 6:
                    // A long is taken as DateTime ticks and returned at once, skipping the rest of
                    // the method.
                    if (returnValue is long) {
                        return new DateTime((long)returnValue);
                    }
                    break;
                case 7:
                // Examples when the value is not already of the target type: code 8 with "2.5"
                // gives 2.5; code 10 with "7" gives a short 7; code 11 with true gives 1 and with
                // "42" gives 42. For these numeric codes, empty text gives null.
                case 8:
                    if (!(returnValue is double)) {
                        temp = param.GetValueAsString();
                        if (StringUtil.IsNullOrEmpty(temp)) {
                            returnValue = null;
                        } else {
                            returnValue = StringUtil.ParseDouble(temp, 0d);
                        }
                    }
                    break;
                case 15:
                    if (!(returnValue is float)) {
                        temp = param.GetValueAsString();
                        if (StringUtil.IsNullOrEmpty(temp)) {
                            returnValue = null;
                        } else {
                            returnValue = StringUtil.ParseFloat(temp, 0f);
                        }
                    }
                    break;
                case 2:
                case 10:
                    if (!(returnValue is short)) {
                        temp = param.GetValueAsString();
                        if (StringUtil.IsNullOrEmpty(temp)) {
                            returnValue = null;
                        } else {
                            returnValue = StringUtil.ParseShort(temp, 0);
                        }
                    }
                    break;
                case 11:
                    if (returnValue is bool) {
                        returnValue = (bool)returnValue ? 1 : 0;
                    } else if (!(returnValue is int)) {
                        temp = param.GetValueAsString();
                        if (StringUtil.IsNullOrEmpty(temp)) {
                            returnValue = null;
                        } else {
                            returnValue = StringUtil.ParseInt(temp, 0);
                        }
                    }
                    break;
                case 12:
                    if (!(returnValue is int || returnValue is long)) {
                        temp = param.GetValueAsString();
                        if (StringUtil.IsNullOrEmpty(temp)) {
                            returnValue = null;
                        } else {
                            // long.Parse throws FormatException on text such as "abc"; int and
                            // long values are kept as they are.
                            returnValue = long.Parse(temp);
                        }
                    }
                    break;
                case 17:
                    break;
                case 16:
                    // Code 16 always sends the parameter's string form.
                    returnValue = param.GetValueAsString();
                    break;
                case 9:
                    break;
                default:
                    throw CreateError("Does not support data type: " + param.GetDataType() + ".");
            }
            return returnValue;
        }

        /// <summary>
        /// Answers a 'from last' select. No recorded table gives an empty result. Otherwise the
        /// first auto-increment column of the table is found and the SQL from GetIdentityValueSql
        /// runs through ExecuteQuery. No such column, no SQL, or any exception (logged at level 4)
        /// gives null.
        /// </summary>
        protected internal EvdeFen.Sql.IResultSet GetLastIdentityResult(EvdeFen.Sql.SqlTable lastIdentity) {
            if (lastIdentity == null) {
                return new InMemoryResultSet(new EvdeFen.Sql.ColumnInfo[0]);
            }
            try {
                EvdeFen.Sql.ColumnInfo[] columns = GetColumns(lastIdentity.GetCatalog(), lastIdentity.GetSchema(), lastIdentity.GetName());
                string identityName = null;
                for (int i = 0; columns != null && i < columns.Length; i++) {
                    if (columns[i].GetIsAutoIncrement()) {
                        identityName = columns[i].GetColumnName();
                        break;
                    }
                }
                if (!StringUtil.IsNullOrEmpty(identityName)) {
                    string sqlSentence = GetIdentityValueSql(identityName, lastIdentity.GetCatalog(), lastIdentity.GetSchema(), lastIdentity.GetName());
                    LogWithLevel("getIdentityValueSql: " + sqlSentence, debugLogLevel);
                    if (!StringUtil.IsNullOrEmpty(sqlSentence)) {
                        EvdeFen.Sql.IDataStatement pStatement = CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sqlSentence), 1));
                        return ExecuteQuery(pStatement, null, 0);
                    }
                }
            } catch (Exception ex) {
                WriteTrace(4, "[Execute GetLastResultSet]", "Getting \"{0}\" LastResultSet failed. Error:{1}", new string[] { lastIdentity.GetFullName(), StringUtil.GetDetailString(ex) });
            }
            return null;
        }

        /// <summary>
        /// Runs a statement for its side effects and closes the result set, then the statement,
        /// even when execution throws.
        /// </summary>
        protected internal void ExecuteAndClose(EvdeFen.Sql.SQLQuery pSQL, EvdeFen.Sql.QueryParameterCollection pParam, int pBehavior) {
            EvdeFen.Sql.IDataStatement stmt = null;
            EvdeFen.Sql.IResultSet rset = null;
            try {
                stmt = CreateStatement(pSQL);
                rset = ExecuteQuery(stmt, pParam, pBehavior);
            } finally {
                if (rset != null) {
                    rset.Close();
                }
                if (stmt != null) {
                    stmt.Close();
                }
            }
        }

        /// <summary>
        /// Parses the connection string into a property map with DataConnectionHelper.ParseToMap;
        /// providers can override this.
        /// </summary>
        protected internal virtual ColumnCollection LoadConnectionProperties(string conName) {
            ColumnCollection properties = DataConnectionHelper.ParseToMap(conName);
            return properties;
        }

        /// <summary>
        /// Builds the parameter list for a stored procedure call from the procedure's metadata, in
        /// metadata order. Values are matched by position when every caller parameter is unnamed,
        /// and by name ignoring case as soon as one is named. Metadata entries with code 1 or 2
        /// take a value; all others get null. Direction and data type come from the metadata.
        /// </summary>
        private EvdeFen.Sql.QueryParameterCollection ResolveProcedureParameters(string cmdText, EvdeFen.Sql.QueryParameterCollection cmdParams) {
            string catalog = null;
            string schema = null;
            string name = null;
            string[] names = SqlTokenizerHelper.SplitProcedureName(new EvdeFen.Sql.SqlTokenizer(cmdText));
            // Name parts of the command text; catalog and schema stay null when the text leaves
            // them out.
            if (names[0] != null) {
                catalog = names[0];
            }
            if (names[1] != null) {
                schema = names[1];
            }
            if (names[2] != null) {
                name = names[2];
            }
            EvdeFen.Sql.SpParameterInfo[] parameters = GetProcedureParameters(catalog, schema, name);
            bool byPosition = true;
            if (cmdParams != null) {
                foreach (EvdeFen.Sql.QueryParameter param in cmdParams) {
                    if (!StringUtil.IsNullOrEmpty(param.GetName())) {
                        byPosition = false;
                        break;
                    }
                }
            }
            bool hasReturnParam = false;
            if (parameters.Length > 0) {
                // A leading RETURN_VALUE with code 5 shifts positional matching by one slot.
                hasReturnParam = StringUtil.EqualsIgnoreCase(parameters[0].GetParameterName(), "RETURN_VALUE") && parameters[0].GetParamType() == 5;
            }
            EvdeFen.Sql.QueryParameterCollection returnParameters = new EvdeFen.Sql.QueryParameterCollection();
            for (int i = 0; i < parameters.Length; i++) {
                EvdeFen.Sql.SpParameterInfo paramInfo = parameters[i];
                object value = null;
                if (paramInfo.GetParamType() == 2 || paramInfo.GetParamType() == 1) {
                    EvdeFen.Sql.QueryParameter param;
                    // Example: metadata RETURN_VALUE (5), @a (1), @b (2) with unnamed values 10
                    // and 20. The return slot gets null, @a takes index 0 (10) and @b takes index
                    // 1 (20). Positions past the caller's list get null.
                    if (byPosition) {
                        int index = i;
                        if (hasReturnParam) {
                            index = i - 1;
                        }
                        param = index >= 0 && cmdParams != null && index < cmdParams.Size() ? cmdParams.Get(index) : null;
                    } else {
                        param = FindParameter(cmdParams, paramInfo.GetParameterName());
                    }
                    value = param == null ? null : param.GetOriginalValue();
                }
                EvdeFen.Sql.QueryParameter returnParam = new EvdeFen.Sql.QueryParameter(paramInfo.GetParameterName(), value);
                // ToParameterDirection turns metadata codes 1, 2, 4 and 5 into 0, 2, 1 and 3, the
                // codes AddParameter handles.
                returnParam.SetDirection(ToParameterDirection(paramInfo.GetParamType()));
                returnParam.SetDataType(paramInfo.GetDataType());
                returnParameters.Add(returnParam);
            }
            // When the metadata has no return value, a caller-supplied RETURN_VALUE with direction
            // 3 or 1 is kept and appended last.
            if (!hasReturnParam) {
                EvdeFen.Sql.QueryParameter retParam = FindParameter(cmdParams, "RETURN_VALUE");
                if (retParam != null && (retParam.GetDirection() == 3 || retParam.GetDirection() == 1)) {
                    returnParameters.Add(retParam);
                }
            }
            return returnParameters;
        }

        /// <summary>
        /// Case-insensitive lookup returning the first match; a null collection or no match gives
        /// null.
        /// </summary>
        private EvdeFen.Sql.QueryParameter FindParameter(EvdeFen.Sql.QueryParameterCollection searchParams, string paramName) {
            if (searchParams == null) {
                return null;
            }
            for (int i = 0; i < searchParams.Size(); i++) {
                EvdeFen.Sql.QueryParameter param = searchParams.Get(i);
                if (StringUtil.EqualsIgnoreCase(param.GetName(), paramName)) {
                    return param;
                }
            }
            return null;
        }

        /// <summary>
        /// The manager receives this instance for SQL building, value conversion, adapters and the
        /// current transaction.
        /// </summary>
        private EvdeFen.Sql.IBatchOperationMgr GetBatchManager() {
            if (myBatchManager == null) {
                myBatchManager = new BatchManager(this, dataConnection.GetLogger());
            }
            return myBatchManager;
        }

        /// <summary>
        /// Errors carry the provider name followed by "DataAccess" as their source label.
        /// </summary>
        protected internal LogException CreateError(string message) {
            LogException er = new LogException(GetProviderName() + "DataAccess", message);
            return er;
        }

        /// <summary>
        /// Reads product name and version from the first "DataSourceInformation" schema row for a
        /// debug log line. Failures are logged and never thrown.
        /// </summary>
        protected internal void LogConnectedInfo() {
            if (dataConnection != null && dataConnection.GetLogger() != null) {
                try {
                    DataTable info = connection.GetSchema("DataSourceInformation");
                    WriteTrace(debugLogLevel, "", "RealDB Connected. Driver Name: '{0}', Driver Version: '{1}'", new string[] { Convert.ToString(info.Rows[0]["DataSourceProductName"]), Convert.ToString(info.Rows[0]["DataSourceProductVersion"]) });
                } catch (Exception e) {
                    WriteTrace(debugLogLevel, "", "Failed to retrieve the driver's DataSourceInformation: " + StringUtil.GetDetailString(e), null);
                }
            }
        }

        /// <summary>
        /// Turns each type-map entry into a row of ten values in a fixed order. The values are
        /// positional, so this order and TypeInfoBuilder.TypeInfoColumns go together.
        /// </summary>
        private EvdeFen.Sql.IResultSet CreateTypeInfoResult(ValueList types) {
            ValueList list = new ValueList();
            for (int i = 0; i < types.GetCount(); i++) {
                ProviderOptions type = (ProviderOptions)types.GetItem(i);
                ValueList newRow = new ValueList();
                newRow.Add(type.catalogName);
                newRow.Add(type.maxLength);
                newRow.Add(type.precision);
                newRow.Add(type.typeName);
                newRow.Add(type.formatPattern);
                newRow.Add(type.defaultValue);
                newRow.Add(type.isNullable);
                newRow.Add(type.isSearchable);
                newRow.Add(type.schemaName);
                newRow.Add(type.mappedName);
                list.Add(newRow);
            }
            EvdeFen.Sql.IResultSet foReader = TypeInfoBuilder.BuildResultSet(TypeInfoBuilder.TypeInfoColumns, list);
            return foReader;
        }

        /// <summary>
        /// Variant of CreateColumnInfo for rows that carry key and read-only flags themselves.
        /// Precision is read from numeric_precision instead of derived from the size. The key flag
        /// comes from IS_KEY, read-only from IS_READONLY, and primaryKeys is not consulted.
        /// </summary>
        protected internal EvdeFen.Sql.ColumnInfo GetColumnInfoFromRow(ResultReader columns, RecordList<string> primaryKeys, string catalogPattern, string schemaPattern, string tablePattern) {
            string catalog = columns.GetStringOrDefault("table_catalog", catalogPattern);
            string schema = columns.GetStringOrDefault("table_schema", schemaPattern);
            string table = columns.GetStringOrDefault("table_name", tablePattern);
            string columnName = columns.GetString("column_name");
            int dataType = GetTypeCodeFromName(columns.GetString("data_type"));
            bool isIdentity = columns.GetIntOrDefault("is_identity", 0) > 0;
            int columnSize = columns.GetIntOrDefault("datetime_precision", columns.GetIntOrDefault("numeric_precision", columns.GetIntOrDefault("character_maximum_length", 2000)));
            string searchable = GetSearchableFlag(-99, columns.GetString("data_type"));
            RecordList<string> extInfo = new RecordList<string>();
            extInfo.Add("SystemDataType");
            extInfo.Add(GetTypeNameFromCode(dataType));
            extInfo.Add("isSearchable");
            extInfo.Add(searchable);
            if (dataType == 3) {
                columnSize = 1;
            }
            EvdeFen.Sql.ColumnInfo info = new EvdeFen.Sql.ColumnInfo(columns.GetInt("ordinal_position"), catalog, schema, table, columnName, dataType, 0, columnSize, columns.GetInt("numeric_precision"), columns.GetInt("numeric_scale"), false, true, false, StringUtil.ParseBool(columns.GetString("is_nullable"), false), columns.GetBool("IS_READONLY"), columns.GetBool("IS_KEY"), isIdentity, (string)null, (string)null, (IList<string>)extInfo);
            return info;
        }

        /// <summary>
        /// Produces the type's catalogName and up to two arguments for a type-map entry, always as
        /// three strings, with empty strings where an argument does not apply. Codes that
        /// IsFixedLengthType accepts take precision and scale when formatPattern mentions them; all
        /// other types take a length.
        /// </summary>
        protected internal static string[] BuildTypeArgs(ProviderOptions type, string length, string scale) {
            string[] args = null;
            bool fixedLength = IsFixedLengthType(type.maxLength);
            if (fixedLength) {
                bool hasPrecision = false;
                bool hasScale = false;
                if (!StringUtil.IsNullOrEmpty(type.formatPattern) && type.formatPattern.Contains("precision")) {
                    hasPrecision = true;
                    if (type.formatPattern.Contains("scale")) {
                        hasScale = true;
                    }
                }
                int maxPrecision = type.precision;
                // schemaName holds the maximum scale as text; -1 when it is not a number.
                int maxScale = StringUtil.ParseInt(type.schemaName, -1);
                int precision = StringUtil.ParseInt(length, -1);
                int actualScale = StringUtil.ParseInt(scale, -1);
                // isSearchable true forces the maximum precision and scale. Otherwise the request
                // is clamped: precision outside 1 to max becomes max, and scale is kept within 0,
                // the maximum scale and the precision. With DECIMAL (max 38), length "50" and
                // scale "4" give {"DECIMAL", "38", "4"}; length "10" and scale "12" give
                // {"DECIMAL", "10", "10"}.
                if (type.isSearchable) {
                    precision = maxPrecision;
                    actualScale = maxScale;
                } else {
                    if (precision < 1 || precision > maxPrecision) {
                        precision = maxPrecision;
                    }
                    if (actualScale < 0) {
                        actualScale = 0;
                    }
                    if (actualScale > maxScale) {
                        actualScale = maxScale;
                    }
                    if (actualScale > precision) {
                        actualScale = precision;
                    }
                }
                if (hasPrecision && hasScale) {
                    args = new string[] { precision.ToString(), actualScale.ToString() };
                } else if (hasPrecision) {
                    args = new string[] { precision.ToString() };
                }
            } else {
                bool hasLength = false;
                bool hasMaxLength = false;
                if (!StringUtil.IsNullOrEmpty(type.formatPattern)) {
                    if (type.formatPattern.Contains("max length")) {
                        hasMaxLength = true;
                    } else if (type.formatPattern.Contains("length")) {
                        hasLength = true;
                    }
                }
                // With isNullable true, a "max length" pattern gives "max" and a "length" pattern
                // gives the entry's precision. With isNullable false and a length pattern, the
                // requested length is used if at least 1, else precision. BINARY with length "200"
                // gives {"BINARY", "200", ""}.
                if (type.isNullable) {
                    if (hasMaxLength) {
                        args = new string[] { "max" };
                    } else if (hasLength) {
                        args = new string[] { type.precision.ToString() };
                    }
                } else if (hasLength) {
                    int requestedLength = StringUtil.ParseInt(length, -1);
                    if (requestedLength < 1) {
                        args = new string[] { type.precision.ToString() };
                    } else {
                        args = new string[] { requestedLength.ToString() };
                    }
                }
            }
            // The first element is catalogName, not the typeName template.
            if (args == null || args.Length == 0) {
                return new string[] { type.catalogName, "", "" };
            } else if (args.Length == 1) {
                return new string[] { type.catalogName, args[0], "" };
            } else {
                return new string[] { type.catalogName, args[0], args[1] };
            }
        }

        /// <summary>
        /// Exact names compared ignoring case. "VARCHAR" and every unknown name give 16, so this
        /// never reports an unknown type.
        /// </summary>
        protected internal static int GetTypeCodeFromSqlName(string typeName) {
            if (StringUtil.EqualsIgnoreCase(typeName, "BINARY")) {
                return 1;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "BIT")) {
                return 3;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "DATE")) {
                return 5;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "TIMESTAMP")) {
                return 6;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "TIME")) {
                return 17;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "DECIMAL")) {
                return 7;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "DOUBLE")) {
                return 8;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "SMALLINT")) {
                return 10;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "INTEGER")) {
                return 11;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "BIGINT")) {
                return 12;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "FLOAT")) {
                return 15;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "UUID")) {
                return 9;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "VARCHAR")) {
                return 16;
            } else {
                return 16;
            }
        }

        /// <summary>
        /// Looks up each destination column by name in the source, honoring config.IgnoreCase, and
        /// marks columns not found with -1.
        /// </summary>
        protected internal virtual int[] CreateColumnMapping(EvdeFen.Sql.ColumnInfo[] srcObj, EvdeFen.Sql.ColumnInfo[] dstObj, ImportOptions config) {
            int[] retIndices = new int[dstObj.Length];
            for (int i = 0; i < dstObj.Length; i++) {
                EvdeFen.Sql.ColumnInfo column = dstObj[i];
                int found = TableSql.FindColumnIndex(srcObj, column.GetColumnName(), config.IgnoreCase);
                if (found != -1) {
                    retIndices[i] = i;
                } else {
                    retIndices[i] = -1;
                }
            }
            // The mapping is rejected only when not a single destination column was found in the
            // source.
            for (int i = 0; i < retIndices.Length; i++) {
                if (retIndices[i] != -1) {
                    return retIndices;
                }
            }
            throw new LogException("createUpdateMapping", "All columns can not be found in source.");
        }

        /// <summary>
        /// Conversion helpers for schema-table values. null and DBNull give the supplied default;
        /// other values go through Convert, which throws on values it cannot convert.
        /// </summary>
        public static int ToInt32OrDefault(object dataRecord, int startValue) {
            int returnValue = dataRecord != null && dataRecord != DBNull.Value ? Convert.ToInt32(dataRecord) : startValue;
            return returnValue;
        }

        public static bool ToBoolOrDefault(object dataRecord, bool booleanValue) {
            bool returnValue = dataRecord != null && dataRecord != DBNull.Value ? Convert.ToBoolean(dataRecord) : booleanValue;
            return returnValue;
        }

        public static string ToStringOrDefault(object dataRecord, string value) {
            string returnValue = dataRecord != null && dataRecord != DBNull.Value ? Convert.ToString(dataRecord) : value;
            return returnValue;
        }

        /// <summary>
        /// Reverse of the type codes used in this class. Codes the switch does not list give an
        /// empty string.
        /// </summary>
        public static string GetTypeNameFromCode(int dataType) {
            string returnValue;
            switch (dataType) {
                case 1:
                    returnValue = "binary";
                    break;
                case 3:
                    returnValue = "boolean";
                    break;
                case 5:
                    returnValue = "date";
                    break;
                case 6:
                    returnValue = "datetime";
                    break;
                case 7:
                    returnValue = "decimal";
                    break;
                case 8:
                    returnValue = "double";
                    break;
                case 2:
                    returnValue = "tinyint";
                    break;
                case 10:
                    returnValue = "smallint";
                    break;
                case 11:
                    returnValue = "integer";
                    break;
                case 12:
                    returnValue = "bigint";
                    break;
                case 15:
                    returnValue = "float";
                    break;
                case 16:
                    returnValue = "string";
                    break;
                case 17:
                    returnValue = "time";
                    break;
                case 13:
                    returnValue = "object";
                    break;
                case 9:
                    returnValue = "UUID";
                    break;
                default:
                    returnValue = "";
                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// Tag 2 values become a TimeSpan of the same ticks. Others become a DateTime, converted to
        /// UTC first when toUtc is true.
        /// </summary>
        protected internal static object ReadTimeSpanOrValue(FlexibleDateTime value, bool toUtc) {
            object returnValue;
            if (value.GetTag() == 2) {
                returnValue = new TimeSpan(value.GetTicks());
            } else if (toUtc) {
                returnValue = value.ToUtc().ToDateTime();
            } else {
                returnValue = value.ToDateTime();
            }
            return returnValue;
        }

        /// <summary>
        /// Keeps only the time-of-day parts; the date and any ticks below a millisecond are
        /// dropped.
        /// </summary>
        protected internal static TimeSpan ReadTimeSpan(FlexibleDateTime value) {
            TimeSpan returnValue = new TimeSpan(0, value.GetHour(), value.GetMinute(), value.GetSecond(), value.GetMillisecond());
            return returnValue;
        }

        /// <summary>
        /// With storeGmt, a DateTime keeps its ticks but is marked DateTimeKind.Utc without
        /// shifting: 10:00 read from the database stays 10:00, now labeled UTC. Other values, and
        /// the non-GMT path, return the raw value.
        /// </summary>
        protected internal static object ReadDateTimeValue(IDataReader reader, int index, bool storeGmt) {
            object returnValue;
            if (storeGmt) {
                object objValue = reader.GetValue(index);
                if (objValue is DateTime) {
                    returnValue = new DateTime(((DateTime)objValue).Ticks, DateTimeKind.Utc);
                } else {
                    returnValue = objValue;
                }
            } else {
                returnValue = reader.GetValue(index);
            }
            return returnValue;
        }

        /// <summary>
        /// Finds the table behind a select-list column by resolving its qualifier through the
        /// statement, or null when the column is unqualified. Out-of-range positions give null.
        /// </summary>
        protected internal static EvdeFen.Sql.SqlTable GetTableForColumn(EvdeFen.Sql.SqlStatement statement, int column) {
            if (statement != null && column < statement.GetColumns().Size()) {
                EvdeFen.Sql.SqlColumn foColumn = statement.GetColumns().Get(column);
                return statement.GetResolvedTable(foColumn.GetTable() == null ? null : foColumn.GetTable().GetName());
            }
            return null;
        }

        /// <summary>
        /// Returns, rather than throws, the first missing capability for the requested transfer, or
        /// null when all are present. Parse flag 2 checks the mode: 2 needs UPSERT (8), 3 INSERT
        /// (1), 4 CREATE, ALTER and DROP (7) plus INSERT, and other modes CREATE and DROP (5) plus
        /// MERGE (16). Parse flag 4 needs DELETE. A non-zero Level adds the backup-manager checks.
        /// </summary>
        protected internal Exception ValidateTransferMode(int mode, ImportOptions config) {
            if (config.HasParseFlag(2)) {
                switch (mode) {
                    case 2:
                        if (!SupportsDataChanges(8)) {
                            return new Exception("The 'UPSERT' transfer mode cannot proceed as it requires upsert capabilities.");
                        }
                        break;
                    case 3:
                        if (!SupportsDataChanges(1)) {
                            return new Exception("The 'INSERT' transfer mode cannot proceed as it requires insert capabilities.");
                        }
                        break;
                    case 4:
                        if (!(SupportsSchemaChanges(7) && SupportsDataChanges(1))) {
                            return new Exception("The 'TEMP TABLE INSERT' transfer mode cannot proceed as it requires create, drop, rename and insert capabilities.");
                        }
                        break;
                    default:
                        if (!(SupportsSchemaChanges(5) && SupportsDataChanges(16))) {
                            return new Exception("The 'TEMP TABLE MERGE' transfer mode cannot proceed as it requires create, drop and merge capabilities.");
                        }
                        break;
                }
            }
            if (config.HasParseFlag(4)) {
                if (!SupportsDataChanges(4)) {
                    return new Exception("The 'GET DELETE' transfer mode cannot proceed as it requires delete capabilities.");
                }
            }
            if (config.Level != 0) {
                if (config.HasParseFlag(1) && config.HasMatchFlag(1)) {
                    // Flags 6 asks for ALTER and DROP.
                    if (!SupportsSchemaChanges(6)) {
                        return new Exception("The 'RENAME BACKUP MANAGER' cannot proceed as it requires drop table and rename table capabilities.");
                    }
                }
                if (config.HasParseFlag(2) && config.HasScanFlag(1)) {
                    // Flags 5 asks for CREATE and DROP, plus INSERT.
                    if (!(SupportsSchemaChanges(5) && SupportsDataChanges(1))) {
                        return new Exception("The 'ROWS BACKUP MANAGER' cannot proceed as it requires create table, drop table and insert-select capabilities.");
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Maps metadata direction codes to QueryParameter codes: 1 to 0, 2 to 2, 4 to 1 and 5 to
        /// 3, with anything else going to 0. Through AddParameter, 1 ends as input, 2 as
        /// InputOutput, 4 as Output, and 5 as ReturnValue when the parameter is named
        /// "RETURN_VALUE".
        /// </summary>
        private static int ToParameterDirection(int direction) {
            if (direction == 1) {
                return 0;
            } else if (direction == 2) {
                return 2;
            } else if (direction == 4) {
                return 1;
            } else if (direction == 5) {
                return 3;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Codes that take precision and scale in BuildTypeArgs are 2, 7, 8, 10, 11, 12 and 15;
        /// every other code takes a length.
        /// </summary>
        private static bool IsFixedLengthType(int dataType) {
            bool returnVal = dataType == 11 || dataType == 12 || dataType == 10 || dataType == 15 || dataType == 8 || dataType == 7 || dataType == 2;
            return returnVal;
        }

        /// <summary>
        /// Finds the procedure name from the command text, a parsed EXEC or a parsed callable
        /// statement, and loads its parameter metadata. When no name is found, it returns an array
        /// of nulls as long as queryParams, so AddProcedureParameter falls back to the query
        /// parameters' own names. Returns null when there are no parameters.
        /// </summary>
        private EvdeFen.Sql.SpParameterInfo[] GetProcedureParameterInfos(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection queryParams) {
            if (queryParams != null && queryParams.Size() > 0) {
                string catalog = null;
                string schema = null;
                string spName = null;
                EvdeFen.Sql.SqlParser parser = query.GetQuery();
                if (query.GetCommandType() == (int)CommandType.StoredProcedure) {
                    string[] names = SqlTokenizerHelper.SplitProcedureName(new EvdeFen.Sql.SqlTokenizer(parser.GetOriginal()));
                    if (names[0] != null) {
                        catalog = names[0];
                    }
                    if (names[1] != null) {
                        schema = names[1];
                    }
                    if (names[2] != null) {
                        spName = names[2];
                    }
                } else if (query.GetQuery().GetExec() != null) {
                    EvdeFen.Sql.SqlTable table = parser.GetExec().GetTable();
                    catalog = table.GetCatalog();
                    schema = table.GetSchema();
                    spName = table.GetName();
                } else if (parser.GetCallable() != null) {
                    EvdeFen.Sql.SqlTable table = parser.GetCallable().GetTable();
                    catalog = table.GetCatalog();
                    schema = table.GetSchema();
                    spName = table.GetName();
                }
                if (spName != null) {
                    return GetProcedureParameters(catalog, schema, spName);
                } else {
                    return new EvdeFen.Sql.SpParameterInfo[queryParams.Size()];
                }
            } else {
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the connection as a ConnectionWrapper. All source properties, keyed by cleaned
        /// names, go to BuildConnectionString. A small set is copied under new lower-case names,
        /// for example "convertdatetimetogmt" as "storegmtdatetime" and "cachecommandtimeout" as
        /// "commandtimeout". Null source values are left out. The wrapper also receives the current
        /// dataConnection, which here is the same DataConnection.
        /// </summary>
        private EvdeFen.Sql.IDataConnection CreateCacheConnection(DataConnection conn) {
            TypedHashtable<string, string> foProperties = new TypedHashtable<string, string>();
            RecordList<string> propertyNames = conn.ListConnectionPropertyNames();
            ItemEnumerator<string> names = propertyNames.CreateEnumerator();
            try {
                while (names.MoveNext()) {
                    string propName = names.Current;
                    string propValue = conn.GetConnectionProperty(propName);
                    foProperties.Put(StringUtil.CleanPropertyName(propName), propValue);
                }
            } finally {
                // The enumerator is disposed even when reading a property throws.
                if (names != null) {
                    ((IDisposable)names).Dispose();
                }
            }
            string connectionString = BuildConnectionString(foProperties);
            ColumnCollection connectionParams = new ColumnCollection();
            SetPropertyValue(connectionParams, "storegmtdatetime", conn.GetConnectionProperty("convertdatetimetogmt"));
            SetPropertyValue(connectionParams, "datetimestringformat", conn.GetConnectionProperty("DateTimeStringFormat"));
            SetPropertyValue(connectionParams, "booleanasbit", conn.GetConnectionProperty("BooleanAsBit"));
            SetPropertyValue(connectionParams, "querypassthrough", conn.GetConnectionProperty("QueryPassthrough"));
            SetPropertyValue(connectionParams, "ignoretypeerrors", conn.GetConnectionProperty("ignoretypeerrors"));
            SetPropertyValue(connectionParams, "connectionstring", connectionString);
            SetPropertyValue(connectionParams, "commandtimeout", conn.GetConnectionProperty("cachecommandtimeout"));
            EvdeFen.Sql.IDataConnection returnValue = new ConnectionWrapper(connectionParams, dataConnection);
            return returnValue;
        }

        /// <summary>
        /// Keys are stored in lower case, and a null value removes the key instead of storing null.
        /// </summary>
        private static void SetPropertyValue(ColumnCollection connectionParams, string paramName, string paramValue) {
            string connectionParamName = paramName.ToLower();
            if (paramValue == null) {
                if (connectionParams.ContainsKey(connectionParamName)) {
                    connectionParams.Remove(connectionParamName);
                }
            } else {
                connectionParams.SetValue(connectionParamName, paramValue);
            }
        }

        /// <summary>
        /// Shortens names longer than maxLen by replacing the end with "_" and four hex digits from
        /// the name's hash. Example: a 40-character name with maxLen 30 keeps its first 25
        /// characters plus the 5-character suffix. maxLen 0 or less leaves the name unchanged.
        /// </summary>
        protected internal static string TruncateIdentifier(string str, int maxLen) {
            string name = str;
            if (maxLen > 0 && name.Length > maxLen) {
                string suffix = "_" + ((uint)name.GetHashCode() % 65535u).ToString("X4");
                name = StringUtil2.Substring(name, 0, maxLen - suffix.Length);
                name += suffix;
            }
            return name;
        }

        /// <summary>
        /// Returns the same instance when the name fits. Otherwise it builds a new SqlTable with
        /// the shortened name and the other parts copied, keeping the alias only when one is set.
        /// </summary>
        protected internal static EvdeFen.Sql.SqlTable TruncateTableName(EvdeFen.Sql.SqlTable table, int maxLen) {
            string name = table.GetName();
            if (name.Length > maxLen) {
                name = TruncateIdentifier(name, maxLen);
                if (table.HasAlias()) {
                    return new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), name, table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply());
                }
                return new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), name, (string)null, table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply());
            }
            return table;
        }

        /// <summary>
        /// Attaches the non-public instance method named by targetInvoker to the event named
        /// targetMethod on target. The delegate is created through reflection on non-public members
        /// of Delegate and MulticastDelegate. Any lookup that comes back null returns null and
        /// leaves the event unbound. Exceptions from the invocations propagate to CreateAdapter,
        /// which logs them.
        /// </summary>
        private EventBinding BindEvent(object target, string targetMethod, object targetClass, string targetInvoker) {
            EventBinding returnValue = new EventBinding();
            returnValue.eventInfo = target.GetType().GetEvent(targetMethod);
            if (returnValue.eventInfo == null) {
                return null;
            }
            // The delegate type is resolved by name from the target's own assembly.
            Type delegateType = target.GetType().Assembly.GetType(returnValue.eventInfo.EventHandlerType.FullName);
            MethodInfo targetReference = typeof(DataAccessBase2).GetMethod(targetInvoker, BindingFlags.Instance | BindingFlags.NonPublic);
            if (targetReference == null) {
                return null;
            }
            Type factoryType = typeof(Delegate);
            MethodInfo delegateFactoryMethod = factoryType.GetMethod("CreateDelegateNoSecurityCheck", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, CallingConventions.Any, new Type[] { typeof(Type), typeof(object), typeof(RuntimeMethodHandle) }, null);
            if (delegateFactoryMethod == null) {
                return null;
            }
            returnValue.eventDelegate = (MulticastDelegate)delegateFactoryMethod.Invoke(null, new object[] { delegateType, targetClass, targetReference.MethodHandle });
            Type multicastType = typeof(MulticastDelegate);
            MethodInfo storeDynamicMethodInfo = multicastType.GetMethod("StoreDynamicMethod", BindingFlags.Instance | BindingFlags.NonPublic);
            if (storeDynamicMethodInfo == null) {
                return null;
            }
            storeDynamicMethodInfo.Invoke(returnValue.eventDelegate, new object[] { targetReference });
            returnValue.eventInfo.AddEventHandler(target, returnValue.eventDelegate);
            return returnValue;
        }

        /// <summary>
        /// A null binding, as left by a failed BindEvent, is ignored.
        /// </summary>
        private void UnbindEvent(object target, EventBinding eventBinding) {
            if (eventBinding == null) {
                return;
            }
            eventBinding.eventInfo.RemoveEventHandler(target, eventBinding.eventDelegate);
        }

        /// <summary>
        /// Tag and method-name strings offered to subclasses.
        /// </summary>
        protected internal static readonly string evdeFenTag = "(EVDEFEN)";
        protected internal static readonly string toUpperMethodName = "ToUpper";
        protected internal static readonly string toLowerMethodName = "ToLower";
        /// <summary>
        /// Passed as convertFlags to ConvertParameterValue when "replaceinvaliddateswithnull" is
        /// set.
        /// </summary>
        public static readonly int nullDateReplacement = 1;
        /// <summary>
        /// Log levels handed to the logger. Error, warning and trace all share the value 2, and
        /// debug (5) is the level used for per-call tracing across this class.
        /// </summary>
        public static readonly int errorLogLevel = 2;
        public static readonly int infoLogLevel = 1;
        public static readonly int warningLogLevel = 2;
        public static readonly int debugLogLevel = 5;
        /// <summary>
        /// Initial value of myVerbosity, which GetVerbosity reports.
        /// </summary>
        public static readonly int defaultVerbosity = 1;
        public static readonly int traceLogLevel = 2;
        public static readonly int detailLogLevel = 4;
        public static readonly int minimumVerbosity = 1;
        public static readonly int maximumVerbosity = 2;

        /// <summary>
        /// Queues parameter sets for one statement into a DataTable and sends them through a data
        /// adapter's InsertCommand. The first AddBatch fixes the SQL text and the parameter names.
        /// Later calls must use the same original text, compared ignoring case, and only those
        /// names. ClearBatch discards everything so a new statement can start.
        /// </summary>
        internal sealed class BatchManager : EvdeFen.Sql.IBatchOperationMgr {
            private DataAccessBase2 owner;
            private EvdeFen.Sql.ILogger myLogger;
            /// <summary>
            /// Per-row results of the last ExecuteBatch: 1 for a row sent, 0 for one failed or
            /// unsent.
            /// </summary>
            private int[] myBatchAffectedRows;
            /// <summary>
            /// Rows queued since the last ClearBatch; ExecuteBatch does not reset it.
            /// </summary>
            private int myBatchCount;
            private DataTable myBatchTable;
            private string mySrcQuery;
            private DbDataAdapter myDataAdapter;

            public BatchManager(DataAccessBase2 outer, EvdeFen.Sql.ILogger logger) {
                owner = outer;
                myLogger = logger;
            }

            public void AddBatch(EvdeFen.Sql.SqlParser sql) {
                AddBatch(sql, (EvdeFen.Sql.QueryParameterCollection)null);
            }

            /// <summary>
            /// queryParams must be non-null and non-empty on the first call, or CreateBatchTable
            /// throws.
            /// </summary>
            public void AddBatch(EvdeFen.Sql.SqlParser sql, EvdeFen.Sql.QueryParameterCollection queryParams) {
                if (myLogger != null) {
                    myLogger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] [RealDB Batch Manager]", StringUtil.Format("Add batch. SQL: {0}", new string[] { sql.GetOriginal() }), "SQL ", "Bulk  ");
                }
                // The first call builds the provider SQL and the table, and keeps the original
                // text to compare later calls against.
                if (myBatchTable == null) {
                    mySrcQuery = sql.GetOriginal();
                    string cmdText = owner.BuildSqlText(sql.GetStatement());
                    CreateBatchTable(cmdText, queryParams);
                } else if (!StringUtil.EqualsIgnoreCase(mySrcQuery, sql.GetOriginal())) {
                    if (myLogger != null) {
                        myLogger.Log(DataAccessBase2.infoLogLevel, "[RealDB Batch Manager]", StringUtil.Format("The query string is different in the batch. Current:{0}, Previous:{1}", new string[] { sql.GetOriginal(), mySrcQuery }));
                    }
                    throw new Exception(StringUtil.Format("The query string is different in the batch. Current:{0}, Previous:{1}", new string[] { sql.GetOriginal(), mySrcQuery }));
                }
                DataRow row = myBatchTable.NewRow();
                // Each parameter must name a column created on the first call. Values are stored
                // after ConvertValue with each parameter's own type code, and columns a call
                // leaves out stay DBNull.
                foreach (EvdeFen.Sql.QueryParameter qp in queryParams) {
                    if (!myBatchTable.Columns.Contains(qp.GetName())) {
                        if (myLogger != null) {
                            myLogger.Log(DataAccessBase2.infoLogLevel, "[RealDB Batch Manager]", StringUtil.Format("The parameter name \"{0}\" is different with previous parameters", new string[] { qp.GetName() }));
                        }
                        throw new Exception(StringUtil.Format("The parameter name \"{0}\" is different with previous parameters", new string[] { qp.GetName() }));
                    }
                    row[qp.GetName()] = owner.ConvertValue(qp, qp.GetDataType());
                }
                myBatchTable.Rows.Add(row);
                myBatchCount++;
            }

            /// <summary>
            /// Disposal errors are ignored, so the fields are always reset. The next AddBatch then
            /// starts a new table and adapter.
            /// </summary>
            public void ClearBatch() {
                if (myLogger != null) {
                    myLogger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] [RealDB Batch Manager]", "Clearing the batch.", "SQL ", "Bulk  ");
                }
                try {
                    if (myDataAdapter != null) {
                        myDataAdapter.Dispose();
                    }
                } catch (Exception) {
                }
                try {
                    if (myBatchTable != null) {
                        myBatchTable.Dispose();
                    }
                } catch (Exception) {
                }
                myBatchTable = null;
                myDataAdapter = null;
                mySrcQuery = null;
                myBatchAffectedRows = null;
                myBatchCount = 0;
            }

            /// <summary>
            /// With nothing queued it returns an empty array. An Update failure is logged and held
            /// while the per-row results are stored in myBatchAffectedRows, and only then rethrown.
            /// GetBatchAffectedRows and GetBatchError can therefore inspect a failed batch.
            /// </summary>
            public int[] ExecuteBatch() {
                if (myLogger != null) {
                    myLogger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] [RealDB Batch Manager]", "Starting to executing batch.", "SQL ", "Bulk  ");
                }
                int effectedRows = 0;
                int[] returnValue = null;
                Exception exception = null;
                if (myBatchTable == null) {
                    returnValue = new int[0];
                } else {
                    // The result holds one entry per queued row. Each entry is 1 when the row was
                    // sent with no error during Update and 0 otherwise.
                    returnValue = new int[myBatchTable.Rows.Count];
                    try {
                        // DbDataAdapter.Update runs InsertCommand for each Added row and accepts
                        // the rows it sent, which the loop below reads through RowState.
                        myDataAdapter.Update(myBatchTable);
                    } catch (Exception ex) {
                        if (myLogger != null) {
                            myLogger.Log(DataAccessBase2.infoLogLevel, "[RealDB Batch Manager]", StringUtil.Format("Executing batch is failed. Error: {0}", new string[] { StringUtil.GetDetailString(ex) }));
                        }
                        exception = ex;
                    }
                    // Every row is checked, even after a failure. Rows that Update never sent
                    // keep the Added state and count as 0, like rows with errors.
                    for (int i = 0; i < myBatchTable.Rows.Count; i++) {
                        DataRow row = myBatchTable.Rows[i];
                        if (row.HasErrors || row.RowState == DataRowState.Added) {
                            returnValue[i] = 0;
                        } else {
                            returnValue[i] = 1;
                            effectedRows++;
                        }
                    }
                }
                myBatchAffectedRows = returnValue;
                if (exception != null) {
                    throw exception;
                }
                if (myLogger != null) {
                    myLogger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[SQL |Bulk  ] [RealDB Batch Manager]", StringUtil.Format("Executing batch is finished. Effected Rows: {0}", new string[] { effectedRows.ToString() }), "SQL ", "Bulk  ");
                }
                return myBatchAffectedRows;
            }

            /// <summary>
            /// Out-of-range indexes, and a batch never executed, give 0.
            /// </summary>
            public int GetBatchAffectedRows(int index) {
                if (myBatchAffectedRows == null) {
                    return 0;
                }
                if (index > -1 && index < myBatchAffectedRows.Length) {
                    return myBatchAffectedRows[index];
                }
                return 0;
            }

            /// <summary>
            /// Reports the row error text set during Update as a new Exception; null when the row
            /// has none or no batch exists.
            /// </summary>
            public Exception GetBatchError(int index) {
                if (myBatchTable != null && myBatchTable.Rows[index].HasErrors) {
                    return new Exception(myBatchTable.Rows[index].RowError);
                }
                return null;
            }

            public int GetBatchCount() {
                return myBatchCount;
            }

            /// <summary>
            /// Creates the table and adapter. For each parameter it adds an insert-command
            /// parameter bound through SourceColumn to a same-named object column, so Update copies
            /// each row's values into the command. UpdatedRowSource None keeps Update from writing
            /// results back into the rows. The command joins the owner's transaction if one is open
            /// at this moment.
            /// </summary>
            private void CreateBatchTable(string cmdText, EvdeFen.Sql.QueryParameterCollection cmdParams) {
                myBatchTable = new DataTable();
                myDataAdapter = owner.CreateAdapter();
                if (cmdParams == null || cmdParams.Size() == 0) {
                    if (myLogger != null) {
                        myLogger.Log(DataAccessBase2.infoLogLevel, "[RealDB Batch Manager]", "The parameters is null or empty");
                    }
                    throw new Exception("The parameters is null or empty");
                }
                EvdeFen.Sql.RebuildOptions advancedSQLOptions = owner.CreateRebuildOptions();
                myDataAdapter.InsertCommand = owner.GetDbConnection().CreateCommand();
                myDataAdapter.InsertCommand.CommandText = cmdText;
                myDataAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
                if (owner.myTransaction != null) {
                    myDataAdapter.InsertCommand.Transaction = owner.myTransaction;
                }
                bool verifiedParams = owner.GetTable3().caseSensitive;
                foreach (EvdeFen.Sql.QueryParameter qp in cmdParams) {
                    string columnName = qp.GetName();
                    DbParameter param = myDataAdapter.InsertCommand.CreateParameter();
                    // With the caseSensitive capability the name is used as given. Otherwise "@"
                    // plus the name is rewritten into the dialect's named-parameter form through
                    // the rebuild options.
                    param.ParameterName = verifiedParams ? columnName : new EvdeFen.Sql.SqlValueExpression("@" + columnName).GetValueAsNamedParameter(advancedSQLOptions);
                    param.SourceColumn = columnName;
                    myDataAdapter.InsertCommand.Parameters.Add(param);
                    myBatchTable.Columns.Add(new DataColumn(columnName, typeof(object)));
                }
            }
        }

        /// <summary>
        /// Pairs an event with the delegate added to it, so DisposeAdapter can remove exactly that
        /// delegate later.
        /// </summary>
        public sealed class EventBinding {
            public EventInfo eventInfo;
            public MulticastDelegate eventDelegate;
        }

        /// <summary>
        /// Holds up to five name parts exactly as given; no parsing is done here.
        /// </summary>
        public sealed class NameParts {
            public string firstPart;
            public string secondPart;
            public string thirdPart;
            public string fourthPart;
            public string fifthPart;

            public NameParts(string first, string second, string third, string fourth, string fifth) {
                firstPart = first;
                secondPart = second;
                thirdPart = third;
                fourthPart = fourth;
                fifthPart = fifth;
            }
        }
    }
}
