using System;
using System.Text;
using System.Data;
using System.Data.Common;

namespace SqlFunctions {
  using EvdeFen.Sql;

  /// <summary>
  /// SQLite storage provider: a single fixed catalog named "EvdeFen", a single schema named after
  /// the provider, no stored procedures, and REPLACE-based upserts.
  /// </summary>
  internal class SqliteDataProvider : DataAccessBase2 {
    
    /// <summary>
    /// Caches the parameter marker prefix for ConvertParameterName. Null means it has not been
    /// worked out yet; an empty string means the dialect reported no markers.
    /// </summary>
    private string parameterPrefix = null;

    public SqliteDataProvider(IDataConnection dataConnection) : base(dataConnection) {
    }

    /// <summary>
    /// Builds the inherited statementKeywords object on the first call and returns that same cached
    /// instance afterwards, so a caller that changes it changes it for every later caller.
    /// </summary>
    public override ResultOptions GetTable3() {
      if (statementKeywords == null) {
        statementKeywords = new ResultOptions();
        statementKeywords.isEnabled = false;
        statementKeywords.excludedTables = new string[] { "data source" };
        statementKeywords.useNativeTypes = true;
        statementKeywords.traceEnabled = true;
      }
      return statementKeywords;
    }

    public override void Connect() {
      base.Connect();
      ExecuteAndClose(new SQLQuery(new SqlParser("PRAGMA journal_mode = OFF;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
      ExecuteAndClose(new SQLQuery(new SqlParser("PRAGMA synchronous = OFF;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
      ExecuteAndClose(new SQLQuery(new SqlParser("PRAGMA auto_vacuum = 1;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
      ExecuteAndClose(new SQLQuery(new SqlParser("PRAGMA count_changes = 0;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
    }

    /// <summary>
    /// Every SQLite file is reported as the single catalog "EvdeFen", whatever the file is called.
    /// </summary>
    public override CatalogInfo[] GetCatalogs() {
      CheckConnection();
      LogWithLevel("Invoking getCatalogs()", DataAccessBase2.debugLogLevel);
      LogWithLevel("Single Catalog:EvdeFen", DataAccessBase2.debugLogLevel);
      return new CatalogInfo[] {
        new CatalogInfo("EvdeFen", null)
      };
    }

    /// <summary>
    /// Builds the column list and the placeholder list in one pass. Both lists get a comma only
    /// once the column list is non-empty. For columns A and B the SQL reads REPLACE INTO t (A,B)
    /// VALUES (p1,p2), with the quoting and marker form set by rebuildOptions. In SQLite, REPLACE
    /// deletes any row that conflicts on a unique key and then inserts the new one.
    /// </summary>
    public override DbCommand PrepareUpsertCommand(SqlTable table, ColumnInfo[] columns, out DataTable dataTable) {
      RebuildOptions options = rebuildOptions;

      var columnList = new SqlTextBuilder();
      var valueList = new SqlTextBuilder();
      for (int index = 0; index < columns.Length; index ++) {
        var column = columns[index];
        if (columnList.GetLength() > 0) {
          columnList.Append(",");
          valueList.Append(",");
        }
        columnList.Append(options.QuoteIdentifierWithDot(column.GetColumnName()));
        valueList.Append(new SqlValueExpression("@p" + (index + 1)).GetValueAsNamedParameter(options));
      }
      var tableName = BuildTableName(table);
      var sql = "REPLACE INTO " + tableName + " (" + columnList + ") VALUES (" + valueList + ")";
      // Parameter names are formatted with a freshly created options object, not with
      // rebuildOptions, and are derived from the same "@pN" base as the placeholders in the SQL
      // text.
      var parameterOptions = CreateRebuildOptions();
      var command = GetDbConnection().CreateCommand() as DbCommand;
      command.CommandText = sql;
      // UpdateRowSource.None stops output values or returned rows from being written back into the
      // DataTable rows.
      command.UpdatedRowSource = UpdateRowSource.None;
      dataTable = new DataTable();
      for (int index = 0; index < columns.Length; index ++) {
        var column = columns[index];
        // Each parameter's SourceColumn names a DataTable column of the same name, typed object,
        // so an adapter update reads each row's values into the matching placeholder.
        var parameter = command.CreateParameter() as DbParameter;
        parameter.SourceColumn = column.GetColumnName();
        parameter.ParameterName = new SqlValueExpression("@p" + (index + 1)).GetValueAsNamedParameter(parameterOptions);
        command.Parameters.Add(parameter);
        dataTable.Columns.Add(new DataColumn(column.GetColumnName(), typeof(object)));
      }
      return command;
    }

    /// <summary>
    /// Rows.Add maps values by position, so the array must follow the column order given to
    /// PrepareUpsertCommand. More values than columns makes Rows.Add throw, and missing trailing
    /// values take the column defaults.
    /// </summary>
    public override void SetUpsertParameters(DataTable dataTable, object[] values) {
      dataTable.Rows.Add(values);
    }

    public override SchemaInfo[] GetSchemas(string catalog) {
      CheckConnection();
      LogWithLevel(StringUtil.Format("Invoking getSchemas({0})", catalog), DataAccessBase2.debugLogLevel);
      // A null catalog matches, and so does "EvdeFen" in any letter case; any other name gives an
      // empty array rather than an error.
      if (catalog != null && !StringUtil.EqualsIgnoreCase(catalog, "EvdeFen")) {
        return new SchemaInfo[0];
      }
      // The schema name is the provider name, "SQLite", which is the same value GetSchemaName2
      // gives.
      LogWithLevel(StringUtil.Format("Single Schema. Catalog:{0}, Schema:{1}", "EvdeFen", GetProviderName()), DataAccessBase2.debugLogLevel);
      return new SchemaInfo[] {
        new SchemaInfo("EvdeFen", GetProviderName(), null)
      };
    }

    /// <summary>
    /// The tables flag picks the "Tables" or the "Views" schema collection. The one-element
    /// restriction array holds null, so nothing is filtered here; catalog and schema go on to
    /// GetTablesFromReader.
    /// </summary>
    protected internal override TableInfo[] GetTablesOfType(string catalog, string schema, bool tables) {
      CheckConnection();
      LogWithLevel(StringUtil.Format("Invoking getTables({0}, {1})", catalog, schema), DataAccessBase2.debugLogLevel);
      var reader = new ResultReader(connection.GetSchema(tables ? "Tables" : "Views", new string[1]));
      return GetTablesFromReader(reader, catalog, schema, tables);
    }

    /// <summary>
    /// Only the table name restricts the "Columns" collection. Catalog and schema are passed on
    /// just to fill in the ColumnInfo entries.
    /// </summary>
    public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
      CheckConnection();
      LogWithLevel(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), DataAccessBase2.debugLogLevel);
      var reader = new ResultReader(connection.GetSchema("Columns", new string[1] { BuildTableName(new SqlTable(table)) }));
      return ReadColumnInfos(reader, new RecordList<string>(), catalog, schema, table);
    }

    /// <summary>
    /// SQLite has no stored procedures, so this method and GetProcedureParameters log the call and
    /// return empty arrays.
    /// </summary>
    public override SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
      CheckConnection();
      LogWithLevel(StringUtil.Format("Invoking getProcedures({0}, {1})", catalog, schema), DataAccessBase2.debugLogLevel);
      return new SpInfo[] {};
    }

    public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
      CheckConnection();
      LogWithLevel(StringUtil.Format("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), DataAccessBase2.debugLogLevel);
      return new SpParameterInfo[] {};
    }

    /// <summary>
    /// Works on a clone so that clearing flags leaves the caller's options untouched. With parse
    /// flag 1 set and MatchFlags 48, clearing 32 leaves 16 and clearing 16 leaves 0, with one
    /// warning logged for each flag cleared.
    /// </summary>
    public override AggregateAccumulator MapRow(IResultSet resultSet, SqlTable table, ImportOptions importOptions) {
      var options = importOptions.Clone();
      if (options.HasParseFlag(1)) {
        if (options.HasMatchFlag(32)) {
          options.MatchFlags &= ~32;
          LogMessage(DataAccessBase2.warningLogLevel, "", "The column data type alteration is disabled.", null);
        }
        if (options.HasMatchFlag(16)) {
          options.MatchFlags &= ~16;
          LogMessage(DataAccessBase2.warningLogLevel, "", "The column size alteration is disabled.", null);
        }
      }
      return base.MapRow(resultSet, table, options);
    }

    protected internal override string GetProviderName() {
      return "SQLite";
    }

    protected internal override DialectSupport CreateQueryProcessor(string catalog, string schema, TypedHashtable<string, string> properties) {
      // The dialect is picked by a fixed provider type name; catalog, schema and properties are
      // ignored.
      return DialectSupport.ForProvider("Community.CsharpSqlite.SQLiteClient.SqliteConnection");
    }

    protected internal override QueryFormatter CreateSqlModifier() {
      return new QueryFormatter(this, false, false);
    }

    /// <summary>
    /// Ignores the reader and always returns the fixed catalog, matching GetCatalogs.
    /// </summary>
    protected internal override string GetCatalogName2(ResultReader reader) {
      return "EvdeFen";
    }

    protected internal override string GetSchemaName2(ResultReader reader) {
      return GetProviderName();
    }

    /// <summary>
    /// "database" wins over "datasource". A missing or empty value throws, and so does a path that
    /// does not exist, so this never leads to a new database file being created. For
    /// database=data.db the result is "Data Source=data.db".
    /// </summary>
    protected internal override string BuildConnectionString(TypedHashtable<string, string> properties) {
      string database = properties.GetItem("database");
      if (database == null) {
        database = properties.GetItem("datasource");
      }
      if (database == null || database.Length <= 0) {
        throw new LogException("SQLite", "You must provide a value for the database to connect to.");
      }
      var databaseFile = new LockFile(database);
      if (!databaseFile.Exists()) {
        throw new LogException("SQLite", "The specified database could not be found: " + database + ".");
      }
      var builder = new SqlTextBuilder();
      builder.Append("Data Source=").Append(database);
      return builder.ToString();
    }

    /// <summary>
    /// Expects the reader rows to carry "cid", "name", "notnull" and "pk". Every column gets type
    /// code 16 and size 4000 whatever its declared type, and "cid" becomes its ordinal. A null
    /// reader gives an empty array; otherwise the reader is closed after the last row.
    /// </summary>
    protected internal ColumnInfo[] ReadColumnInfos(ResultReader reader, RecordList<string> names, string catalog, string schema, string table) {
      var columns = new RecordList<ColumnInfo>();
      if (reader != null) {
        while (reader.Read()) {
          var catalogName = GetCatalogName2(reader);
          var schemaName = GetSchemaName2(reader);
          var columnName = reader.GetString("name");
          int typeCode = 16;
          var columnSize = 4000;
          var extendedProperties = new RecordList<string>();
          extendedProperties.Add("SystemDataType");
          extendedProperties.Add(DataAccessBase2.GetTypeNameFromCode(typeCode));
          var column = new ColumnInfo(reader.GetInt32("cid"), catalogName, schemaName, table, columnName, typeCode, 0, columnSize, 0, 0, false, true, false, reader.GetBoolean("notnull"), false, reader.GetBoolean("pk"), false, null, null, extendedProperties);
          if (column != null) {
            LogWithLevel(StringUtil.Format("GetColumnInfosFromResultSet Name:{0}, Type:{1}, TypeCode:{2}", column.GetColumnName(), column.GetDataTypeName(), column.GetDataType().ToString()), DataAccessBase2.debugLogLevel);
            columns.Add(column);
          }
        }
        reader.Close();
      }
      LogWithLevel("Success getColumns. columnCount:" + columns.CountItems(), DataAccessBase2.debugLogLevel);
      return columns.ToTypedArray(typeof(ColumnInfo));
    }

    /// <summary>
    /// Boolean parameters are sent as Int32; every other DbType passes through unchanged.
    /// </summary>
    protected internal override DbType MapDbType(DbType dbType) {
      switch (dbType) {
        case DbType.Boolean:
          return DbType.Int32;
        default:
          return dbType;
      }
    }

    /// <summary>
    /// The checks run in this order: null stays null, any FlexibleDateTime is converted whatever
    /// dataType is, type 17 becomes its string form, and a bool under type 3 becomes 1 or 0 (true
    /// gives 1). Anything else is returned as it is.
    /// </summary>
    protected internal override object ConvertParameterValue(object value, int dataType, int direction) {
      if (value == null) {
        return null;
      }
      if (value is FlexibleDateTime) {
        return DataAccessBase2.ReadTimeSpanOrValue((FlexibleDateTime) value, storeGmtDateTime);
      }
      if (dataType == 17) {
        return value.ToString();
      }
      if (dataType == 3 && value is bool) {
        return (bool) value ? 1 : 0;
      }
      return value;
    }

    /// <summary>
    /// Only non-null type-6 values go to the date reader, which uses the storeGmtDateTime setting.
    /// DBNull and other types fall through to the base reader.
    /// </summary>
    protected internal override object ReadValue(System.Data.IDataReader reader, int ordinal, int dataType) {
      if (dataType == 6 && !reader.IsDBNull(ordinal)) {
        return DataAccessBase2.ReadDateTimeValue(reader, ordinal, storeGmtDateTime);
      }
      return base.ReadValue(reader, ordinal, dataType);
    }

    /// <summary>
    /// The identity is read as the column's current maximum, not as a last-insert id. For column id
    /// and table t this gives SELECT MAX(id) AS id FROM t, with t formatted by BuildTableName.
    /// </summary>
    protected internal override string GetIdentityValueSql(string column, string catalog, string schema, string table) {
      return StringUtil.Format("SELECT MAX({0}) AS {1} FROM {2}", column, column, BuildTableName(new SqlTable(catalog, schema, table)));
    }

    /// <summary>
    /// The connection property "Verbosity" sets the log level, and the info level is the default. A
    /// LogException from parsing is swallowed, which keeps the info level.
    /// </summary>
    protected internal override ISqlRowMapper CreateBatchLogger() {
      string verbosity = dataConnection.GetConnectionProperty("Verbosity");
      int level = DataAccessBase2.infoLogLevel;
      if (!StringUtil.IsNullOrEmpty(verbosity)) {
        try {
          level = StringUtil.ParseInt(verbosity, level);
        } catch (LogException) {
        }
      }
      var writer = new CacheTableWriter(this, dataConnection.GetLogger(), level, 2);
      writer.SetVerbose(false);
      return writer;
    }

    protected internal override string ConvertParameterName(string name) {
      if (parameterPrefix == null) {
        var markers = queryProcessor.GetParameterMarkers();
        if (!StringUtil.IsNullOrEmpty(markers)) {
          parameterPrefix = markers.Substring(0, 1);
        } else {
          parameterPrefix = "";
        }
      }
      return parameterPrefix + name;
    }

    /// <summary>
    /// Pairs each result field with the schema-table row and the statement column at the same
    /// index. A non-wildcard statement column supplies the column name, the alias and the source
    /// table. Otherwise the schema table supplies the names, and the table alias falls back to the
    /// table name.
    /// </summary>
    protected internal override RecordList<MetaInfo> BuildMetaInfos(System.Data.IDataReader reader, SqlStatement statement) {
      var schemaTable = reader.GetSchemaTable();
      var fieldCount = reader.FieldCount;
      var metaInfos = new RecordList<MetaInfo>();
      var statementColumns = null as SqlCollection<SqlColumn>;
      if (statement != null) {
        statementColumns = statement.GetColumns();
      }
      for (int index = 0; index < fieldCount; index ++) {
        var ordinal = index;
        var statementColumn = null as SqlColumn;
        if (statementColumns != null && statementColumns.Count > index) {
          statementColumn = statementColumns.Get(index);
        }
        var row = schemaTable.Rows[ordinal];
        var dataType = (System.Type) row["DataType"];
        var baseCatalog = row["BaseCatalogName"] as string;
        var baseSchema = row["BaseSchemaName"] as string;
        var tableName = null as string;
        var tableAlias = null as string;
        var columnName = row["ColumnName"] as string;
        var columnAlias = columnName;
        if (statementColumn != null && !(statementColumn is SqlWildcardColumn)) {
          columnAlias = statementColumn.GetAlias();
          columnName = statementColumn.GetColumnName();
          var sourceTable = DataAccessBase2.GetTableForColumn(statement, index);
          if (sourceTable != null) {
            tableName = sourceTable.GetName();
            tableAlias = sourceTable.GetAlias();
          }
        }
        if (tableName == null) {
          tableName = row["TableName"] as string;
        }
        if (tableAlias == null) {
          tableAlias = tableName;
        }
        var isKey = false;
        // Optional schema-table columns are looked up with IndexOf before being read, so a
        // provider that lacks one falls back to a default: isKey becomes false here, and further
        // down the ordinal, 0, or nullable = !isKey.
        isKey = schemaTable.Columns.IndexOf("IsKey") > -1 ? DataAccessBase2.ToBoolOrDefault(row["IsKey"], false) : false;
        int typeCode = GetTypeCodeFromType(dataType);
        var typeName = SqlSchemaHelper.GetDataTypeName(typeCode);
        // An extended reader's declared SQL type replaces the code taken from the CLR type, with
        // any size suffix cut off, so "VARCHAR(20)" is looked up as "VARCHAR".
        if (reader is ExtendedDataReader) {
          var extendedReader = (ExtendedDataReader) reader;
          var sqlTypeName = extendedReader.GetDataTypeName(ordinal);
          if (sqlTypeName.IndexOf("(") >= 0) {
            sqlTypeName = sqlTypeName.Substring(0, sqlTypeName.IndexOf("("));
          }
          typeCode = DataAccessBase2.GetTypeCodeFromSqlName(sqlTypeName);
          typeName = SqlSchemaHelper.GetDataTypeName(typeCode);
        }
        var extendedProperties = new RecordList<string>();
        extendedProperties.Add("SystemDataType");
        extendedProperties.Add(typeName);
        metaInfos.Add(new MetaInfo(schemaTable.Columns.IndexOf("Ordinal") > -1 ? DataAccessBase2.ToInt32OrDefault(row["Ordinal"], ordinal) : ordinal, baseCatalog, baseSchema, tableName, tableAlias, columnName, columnAlias, typeCode, 0, schemaTable.Columns.IndexOf("ColumnSize") > -1 ? DataAccessBase2.ToInt32OrDefault(row["ColumnSize"], 0) : 0, schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? DataAccessBase2.ToInt32OrDefault(row["NumericPrecision"], 0) : 0, schemaTable.Columns.IndexOf("NumericScale") > -1 ? DataAccessBase2.ToInt32OrDefault(row["NumericScale"], 0) : 0, false, false, false, schemaTable.Columns.IndexOf("IsNullable") > -1 ? DataAccessBase2.ToBoolOrDefault(row["IsNullable"], !isKey) : !isKey, schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? DataAccessBase2.ToBoolOrDefault(row["IsReadOnly"], false) : false, isKey, schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? DataAccessBase2.ToBoolOrDefault(row["IsAutoIncrement"], false) : false, null, null, extendedProperties));
      }
      return metaInfos;
    }

    /// <summary>
    /// Every call asks the shared singleton factory for a new adapter.
    /// </summary>
    protected internal override System.Data.Common.DbDataAdapter CreateAdapter() {
      return SingletonProviderFactory.Instance.CreateDataAdapter();
    }

    /// <summary>
    /// A null or empty name gives false. Otherwise the test is case-insensitive and by substring,
    /// so "System.Data.SQLite" returns true.
    /// </summary>
    public static bool IsSqliteProvider(string providerName) {
      return !StringUtil.IsNullOrEmpty(providerName) && (StringUtil.ContainsIgnoreCase(providerName, "sqlite") || StringUtil.ContainsIgnoreCase(providerName, "Community.CsharpSqlite.SQLiteClient.SqliteConnection"));
    }
  }
}
