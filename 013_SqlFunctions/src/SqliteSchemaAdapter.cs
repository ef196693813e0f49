/*
 * Adapts a generic data-access base to a SQLite file database. It builds the connection string
 * from a database file path, reports one fixed catalog and one schema named after the provider,
 * reads table, view and column metadata from the ADO.NET GetSchema collections, and returns no
 * stored procedures. Upserts go through a REPLACE INTO command whose parameters are bound by name
 * to the columns of a DataTable that PrepareUpsertCommand creates and SetUpsertParameters then
 * fills row by row. Parameter values are adjusted before binding, with booleans sent as integers,
 * and a type table maps generic type categories to SQLite type names. Before a connection opens, a
 * data source that starts with a backslash switches on the provider's ParseViaFramework property
 * through reflection.
 */
using System;
using System.Data;
using System.Text;
using System.Data.Common;
using System.Reflection;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// This class provides an instance of this SQLite adapter.
  /// </summary>
  internal class SqliteSchemaAdapter : DataAccessBase3 {
    public SqliteSchemaAdapter(IDataConnection _connection) : base(_connection) {}

    public override DbOption GetDbOption() {
      // The option object is built only when CachedDbOption is null, so later calls return the
      // same object. AllowMultipleConnections is turned off only on that first build; a value
      // already cached by other code is returned unchanged.
      if(CachedDbOption == null) {
        CachedDbOption = new DbOption(new DbOptionBuilder());
        CachedDbOption.AllowMultipleConnections = false;
      }
      return CachedDbOption;
    }

    public override ConnectionSettings GetProcessorOptions() {
      // ProcessorOptions is replaced with whatever the base returns on every call. The excluded
      // properties are then set to the single name data source, overwriting any list the base put
      // there.
      ProcessorOptions = base.GetProcessorOptions();
      ProcessorOptions.ExcludedProperties = new string[] { "data source" };
      return ProcessorOptions;
    }

    /// <summary>
    /// This method returns the CATALOG that the data source will use when describing a table.
    /// </summary>
    /// <returns>CATALOG path.</returns>
    
    public override string[] GetCatalogs() {

      // Every metadata method here opens the connection first, even this one, which returns a
      // constant list.
      this.EnsureOpened();

      LogMessage("Invoking getCatalogs()", InfoLogLevel);

      LogMessage("Single Catalog:CData", InfoLogLevel);

      // Only one catalog is ever reported. GetSchemas and ReadCatalogName use the same literal, so
      // all three must change together.
      return new string[] { "CData" };
    }

    public override SchemaInfo[] GetSchemas(string catalog) {

      this.EnsureOpened();

      LogMessage(Utilities.FormatWithArgs("Invoking getSchemas({0})", new string[] { catalog }), InfoLogLevel);

      // A null catalog means no filter. Any other value that differs from the fixed catalog,
      // ignoring case, yields an empty array, so an empty string also returns no schemas.
      if(catalog != null && !Utilities.EqualsIgnoreCase(catalog, "CData")) {
        return new SchemaInfo[]{};
      }
      LogMessage(Utilities.FormatWithArgs("Single Schema. Catalog:{0}, Schema:{1}", new string[] { "CData", ProviderName() }), InfoLogLevel);
      // The single schema takes its name from ProviderName(), so it reads SQLite, the same value
      // ReadSchemaName gives each metadata row.
      return new SchemaInfo[] { new SchemaInfo("CData", ProviderName(), null) };
    }

    /// <exclude />
    public override ResultAccumulator TransferData(IResultSet e, SqlTable table, ParseOptions prm) {
      // The method works on a clone, so the caller's options keep their flags; only the copy
      // handed to the base loses them.
      var clonedParam = prm.Clone();
      // When mode flag 1 is set, option flags 32 and 16 are each cleared with a warning whose text
      // reports column data type or size alteration as disabled. For example, OptionFlags 48
      // becomes 16 after the first check and 0 after the second.
      if(clonedParam.HasModeFlag(1)) {
        if(clonedParam.HasOptionFlag(32)) {
          clonedParam.OptionFlags &= ~32;
          WriteLog(WarningLogLevel, "", "The column data type alteration is disabled.", null);
        }
        if(clonedParam.HasOptionFlag(16)) {
          clonedParam.OptionFlags &= ~16;
          WriteLog(WarningLogLevel, "", "The column size alteration is disabled.", null);
        }
      }
      return base.TransferData(e, table, clonedParam);
    }

    /// <exclude />
    public override DbCommand PrepareUpsertCommand(SqlTable t, ColumnInfo[] targetColumns, out DataTable dt) {
      // Column names are quoted with rebuildPrm, while the bound parameter names below come from
      // CreateRebuildOptions. Both must render @p1, @p2 and so on in the same form for the
      // placeholders in the SQL text to match the parameters.
      var prm = rebuildPrm;

      StringBuilder paramKeysList = new StringBuilder();
      StringBuilder valueParametersList = new StringBuilder();
      // One pass builds both comma-separated lists, adding a comma before every entry except the
      // first. With three columns, the values list holds the named forms of @p1, @p2 and @p3.
      for(int i = 0; i < targetColumns.Length; ++i) {
        if(paramKeysList.Length > 0) {
          paramKeysList.Append(",");
          valueParametersList.Append(",");
        }
        paramKeysList.Append(prm.QuoteIdentifierWithDot(targetColumns[i].GetColumnAlias()));
        valueParametersList.Append(new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(prm));
      }

      var tableNameWithQuote = BuildTableSql(t);

      string sql = "";
      // REPLACE INTO is SQLite's insert-or-replace. A row that clashes on a primary or unique key
      // is removed and the new row is inserted, which is how this adapter performs upserts.
      sql = "REPLACE INTO " + tableNameWithQuote + " (" + paramKeysList + ") VALUES (" + valueParametersList + ")";

      var addPrm = CreateRebuildOptions();
      var command = GetConnection().CreateCommand();
      command.CommandText = sql;
      // UpdateRowSource.None stops the command from writing any results back into the DataTable
      // rows.
      command.UpdatedRowSource = UpdateRowSource.None;
      // The DataTable gets one object-typed column per target column, named by its alias. Each
      // parameter's SourceColumn points at that same alias, so every row added by
      // SetUpsertParameters supplies its values by name.
      dt = new DataTable();
      // Parameter i+1 is bound to column i, in the same order as the placeholders in the SQL text.
      for(int i = 0; i < targetColumns.Length; ++i) {
        var column = targetColumns[i];
        var prmtr = command.CreateParameter();
        prmtr.SourceColumn = column.GetColumnAlias();
        prmtr.ParameterName = new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(addPrm);
        command.Parameters.Add(prmtr);
        dt.Columns.Add(new DataColumn(column.GetColumnAlias(), typeof(object)));
      }
      return command;
    }

    /// <exclude />
    public override void SetUpsertParameters(DataTable dt, ColumnInfo[] columns, object[] columnValues) {
      // Values are positional: columnValues must follow the order of the target columns passed to
      // PrepareUpsertCommand, because the DataTable columns were created in that order.
      dt.Rows.Add(columnValues);
    }

    /// <exclude />
    public override SqlTable CreateTempTable(SqlTable srcTable, SqlTable destTable, bool copyRows) {

      // The new table's catalog, schema and name come from destTable after NormalizeIdentifier,
      // while srcTable is quoted exactly as given.
      var copiedTable = new SqlTable(NormalizeIdentifier(destTable.GetCatalog()), NormalizeIdentifier(destTable.GetSchema()), NormalizeIdentifier(destTable.GetName()));

      var copiedTableNameWithQuote = BuildTableSql(copiedTable);
      var srcTableNameWithQuote = BuildTableSql(srcTable);

      // Only when copyRows is true is an existing table with the destination name dropped before
      // the create statement runs.
      if(copyRows) {
        string dropTableQuery = Utilities.FormatWithArgs("DROP TABLE IF EXISTS {0};\n", new string[] { copiedTableNameWithQuote });
        ExecuteAndClose(new SQLQuery(new SqlParser(dropTableQuery, null, StatementType.UNKNOWN), 1), null, 0);
      }

      // CREATE TABLE ... AS SELECT takes its column layout from the source table; WHERE 0 leaves it
      // empty, as callers copy the rows they want. Constraints such as primary keys are not carried
      // over by SQLite.
      string copyTableQuery = Utilities.FormatWithArgs("CREATE TABLE {0} AS SELECT * FROM {1} WHERE 0;", new string[] { copiedTableNameWithQuote, srcTableNameWithQuote });
      ExecuteAndClose(new SQLQuery(new SqlParser(copyTableQuery, null, StatementType.UNKNOWN), 1), null, 0);

      // The method returns the normalized table rather than destTable, so callers should use it to
      // address the table just created.
      return copiedTable;
    }

    /// <summary>
    /// This method is used by the data source to discover the tables that are exposed.
    /// </summary>
    /// <param name="catalog">CATALOG to filter on (if none, is empty string).</param>
    /// <param name="schema">SCHEMA to filter on (if none, is empty string).</param>
    /// <param name="tablesOnly">This should be TREU if the result should contain only TABLEs and VIEW if only VIEWs should be returnd.</param>
    /// <returns>Tables and views metadata.</returns>
    
    protected internal override TableInfo[] GetTables(string catalog, string schema, bool tablesOnly) {

      this.EnsureOpened();

      LogMessage(Utilities.FormatWithArgs("Invoking getTables({0}, {1})", new string[] { catalog, schema }), InfoLogLevel);

      ResultTable tableMetadata;

      if(tablesOnly) {
        // With tablesOnly, the Tables collection is read with the fourth restriction set to TABLE
        // and the first three left open. Otherwise the Views collection is read with no
        // restrictions. Catalog and schema are not given to GetSchema; they go to ReadTables along
        // with the metadata.
        tableMetadata = new ResultTable(Connection.GetSchema("Tables", new string[] { null, null, null, "TABLE" }));
      } else {
        tableMetadata = new ResultTable(Connection.GetSchema("Views", new string[] { null, null, null }));
      }

      var tables = base.ReadTables(tableMetadata, catalog, schema, tablesOnly);

      return tables;
    }

    /// <exclude />
    protected internal override void OnConnectionOpening(DbConnection conn) {
      base.OnConnectionOpening(conn);

      // This runs after the base method, each time a connection is about to open.
      TrySetIsParseViaFrameworkOfDbConnectionStringBuilderIfPathBasedConnection(conn);
    }

    /// <summary>
    /// This method returns the columns, with their data types mapped, for a specified CATALOG and SCHEMA.
    /// </summary>
    /// <param name="catalog">CATALOG to filter on (if none, empty string).</param>
    /// <param name="schema">SCHEMA to filter on (if none, empty string).</param>
    /// <param name="tableName">Only tables matching this name will be returned.</param>
    /// <returns>Columns metadata</returns>
    
    public override ColumnInfo[] GetColumns(string catalog, string schema, string tableName) {

      this.EnsureOpened();

      LogMessage(Utilities.FormatWithArgs("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, tableName }), InfoLogLevel);

      // The Columns collection is restricted by table name only, through the third restriction;
      // catalog and schema go to ReadColumns. A new empty key list is passed, so no key names are
      // supplied from here.
      var columnMetaData = new ResultTable(Connection.GetSchema("Columns", new string[] { null, null, tableName }));
      return ReadColumns(columnMetaData, new ItemList<string>(), catalog, schema, tableName);
    }

    /// <summary>
    /// This method is used by the data source to discover the stored procedures that are exposed.
    /// </summary>
    /// <param name="catalog">CATALOG to filter on (if none, empty string).</param>
    /// <param name="schema">SCHEMA to filter on (if none, empty string).</param>
    /// <param name="procedureNamePattern">A procedure name pattern to filter on.</param>
    /// <returns>Procedures metadata.</returns>
    
    public override SpInfo[] GetProcedures(string catalog, string schema, string procedureNamePattern) {

      this.EnsureOpened();

      LogMessage(Utilities.FormatWithArgs("Invoking getProcedures({0}, {1})", new string[] { catalog, schema }), InfoLogLevel);

      // Stored procedures are not listed. After logging, an empty array is returned whatever the
      // name pattern.
      return new SpInfo[] { };
    }

    /// <summary>
    /// This method returns the procedure parameters for a procedure, with their data types mapped.
    /// </summary>
    /// <param name="catalog">CATALOG to filter on (if none, empty string).</param>
    /// <param name="schema">SCHEMA to filter on (if none, empty string).</param>
    /// <param name="procedureName">Only procedure parameters matching this name will be returned.</param>
    /// <returns>Procedures parameters metadata.</returns>
    
    public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedureName) {

      this.EnsureOpened();

      LogMessage(Utilities.FormatWithArgs("Invoking getProcedureParameters({0}, {1}, {2})", new string[] { catalog, schema, procedureName }), InfoLogLevel);

      // The parameter list is empty in every case, in line with GetProcedures.
      return new SpParameterInfo[] { };
    }

    /// <exclude />
    protected internal override string ProviderName() {
      return "SQLite";
    }

    /// <exclude />
    protected internal override DataProviderBase CreateQueryProcessor(string dataSource, string dbDataSource, TypedHashtable<string, string> providerProperties) {
      // The provider is chosen only by the System.Data.SQLite invariant name.
      var qType = DataProviderBase.CreateProvider("System.Data.SQLite");
      return qType;
    }

    /// <exclude />
    protected internal override CommandBuilder CreateSqlModifier() {
      var param = new CommandBuilder(this, false, false);
      return param;
    }

    /// <exclude />
    protected internal override string ReadCatalogName(ResultTable m) {
      // Every metadata row gets the same fixed catalog, whatever the row holds, matching
      // GetCatalogs.
      return "CData";
    }

    /// <exclude />
    protected internal override string ReadSchemaName(ResultTable m) {
      // The schema name always equals ProviderName(), matching the single schema reported by
      // GetSchemas.
      return ProviderName();
    }

    /// <exclude />
    protected internal override string BuildConnectionString(TypedHashtable<string, string> connectionParams) {
      // The database key wins, and datasource is read only when database is absent. A present but
      // empty database value is not replaced by datasource and fails the check below.
      var connectionString = connectionParams.GetItem("database");
      if(connectionString == null) {
        connectionString = connectionParams.GetItem("datasource");
      }

      if(connectionString == null || connectionString.Length == 0) {
        throw new DetailedException("SQLite", "You must provide a value for the database to connect to.");
      }
      // A path whose file does not exist is rejected here, before the provider ever sees it.
      var fileInfo = new FileHandle(connectionString);
      if(!fileInfo.IsPresent()) {
        throw new DetailedException("SQLite", "The specified database could not be found: " + connectionString + ".");
      }

      // The path is appended as it is, without quoting, so the path app.db gives Data
      // Source=app.db.
      return new StringBuilder().Append("Data Source=").Append(connectionString).ToString();
    }

    /// <exclude />
    protected internal override ColumnInfo CreateColumnInfo(ResultTable m, ItemList<string> keys, string catalog, string schema, string tableName) {
      // Catalog, schema and table name fall back to the method's arguments when the metadata row
      // lacks them.
      var catalogName = m.GetStringOrDefault("table_catalog", catalog);
      var schemaName = m.GetStringOrDefault("table_schema", schema);
      var tableName1 = m.GetStringOrDefault("table_name", tableName);
      var columnName = m.GetString("column_name");
      var sqlType = GetTypeCodeFromName(m.GetString("data_type"));
      // The length is the first value present among datetime_precision, numeric_precision and
      // character_maximum_length, otherwise 2000. For example, a row with only
      // character_maximum_length 255 gives 255, and a row with none of the three gives 2000.
      var length = m.GetIntOrDefault("datetime_precision", m.GetIntOrDefault("numeric_precision", m.GetIntOrDefault("character_maximum_length", 2000)));
      var isSearchableString = this.GetBooleanLiteral(-99, m.GetString("data_type"));
      // The description list alternates names and values: SystemDataType with the type name for
      // sqlType, then isSearchable with the string from GetBooleanLiteral.
      var description = new ItemList<string>();
      description.Add("SystemDataType");
      description.Add(GetSqlTypeName(sqlType));
      description.Add("isSearchable");
      description.Add(isSearchableString);

      // The zero and the three literal booleans are the same for every column. Nullability,
      // read-only, primary key and autoincrement come from the row's flags, and the second length
      // is derived from the type code and the length above.
      var column = new ColumnInfo(m.GetInt("ordinal_position"), catalogName, schemaName, tableName1, columnName, sqlType, 0, length, SchemaDefinitions.AdjustLengthForType(sqlType, length), m.GetInt("numeric_scale"), false, true, false, m.GetBool("isnullable"), m.GetBool("ISREADONLY"), m.GetBool("PRIMARY_KEY"), m.GetBool("AUTOINCREMENT"), null, null, description);
      return column;
    }

    /// <exclude />
    protected internal override string GetIdentityValueSql(string incremental_key, string catalog, string schema, string tableName) {
      // The query reads the current largest key value, aliased to the key's own name, giving for
      // example SELECT MAX(id) AS id FROM followed by the quoted table. The key name is inserted
      // as given, so it must already be a valid identifier.
      string QTempateForGetAutoIncrementKey = "SELECT MAX({0}) AS {1} FROM {2}";
      string queryForGetAutoIncrementKey = Utilities.FormatWithArgs(QTempateForGetAutoIncrementKey, new string[] { incremental_key, incremental_key, BuildTableSql(new SqlTable(catalog, schema, tableName)) });

      return queryForGetAutoIncrementKey;
    }

    /// <exclude />
    protected internal override DbType MapDbType(DbType dbType) {
      // Boolean parameters are bound as Int32, and every other type passes through unchanged.
      // ConvertParameterValue turns matching bool values into 1 or 0 to fit this mapping.
      switch(dbType) {
        case DbType.Boolean:
          return DbType.Int32;
        default:
          return dbType;
      }
    }

    /// <exclude />
    protected internal override object ConvertParameterValue(object objectValue, int sqlType, int dbType) {
      // A null value stays null and skips every conversion below.
      if(objectValue == null) {
        return null;
      }
      // FlexibleDateTime values are converted first, using StoreGmtDateTime, so the checks below
      // see the converted value.
      if(objectValue is FlexibleDateTime) {
        objectValue = GetDateTimeValue((FlexibleDateTime)objectValue, StoreGmtDateTime);
      }
      // Type code 17 returns the value's string form at once, so the boolean step never applies to
      // it.
      if(sqlType == 17) {
        return objectValue.ToString();
      } else if(dbType == (int)DbType.Boolean && objectValue is bool) {
        objectValue = (bool)objectValue ? 1 : 0;
      }

      return objectValue;
    }

    /// <exclude />
    protected internal override QueryOptions CreateTransferHandler() {
      var metadata = new TableSyncer(this, DataConnection.GetLogger(), 2);
      // Bulk mode is switched off on the handler before it is returned.
      metadata.SetBulkEnabled(false);
      return metadata;
    }

    /// <exclude />
    protected internal override ObjectList CreateTypeDefinitions() {
      // Each braced block adds one entry, in a fixed order. Several categories share a display
      // name: BIT, BIGINT, INTEGER and SMALLINT all show INT, and FLOAT, DOUBLE and DECIMAL all
      // show REAL.
      ObjectList map = new ObjectList();
      SchemaOptions typeInfo;
      {
        typeInfo = new SchemaOptions();
        typeInfo.DisplayName = "TEXT";
        typeInfo.MaxLength = 16;
        typeInfo.Scale = int.MaxValue;
        typeInfo.Description = "TEXT";
        typeInfo.DefaultValue = null;
        typeInfo.Category = "VARCHAR";
        typeInfo.IsEnabled = true;
        typeInfo.IsVisible = true;
        typeInfo.Prefix = null;
        typeInfo.Suffix = null;
        map.Add(typeInfo);
      }
      {
        typeInfo = new SchemaOptions();
        typeInfo.DisplayName = "INT";
        typeInfo.MaxLength = 3;
        typeInfo.Scale = 10;
        typeInfo.Description = "INT";
        typeInfo.DefaultValue = null;
        typeInfo.Category = "BIT";
        typeInfo.IsEnabled = true;
        typeInfo.IsVisible = true;
        typeInfo.Prefix = null;
        typeInfo.Suffix = null;
        map.Add(typeInfo);
      }
      {
        typeInfo = new SchemaOptions();
        typeInfo.DisplayName = "BLOB";
        typeInfo.MaxLength = 1;
        typeInfo.Scale = int.MaxValue;
        typeInfo.Description = "BLOB";
        typeInfo.DefaultValue = null;
        typeInfo.Category = "BINARY";
        typeInfo.IsEnabled = true;
        typeInfo.IsVisible = true;
        typeInfo.Prefix = null;
        typeInfo.Suffix = null;
        map.Add(typeInfo);
      }
      {
        typeInfo = new SchemaOptions();
        typeInfo.DisplayName = "INT";
        typeInfo.MaxLength = 12;
        typeInfo.Scale = 10;
        typeInfo.Description = "INT";
        typeInfo.DefaultValue = null;
        typeInfo.Category = "BIGINT";
        typeInfo.IsEnabled = true;
        typeInfo.IsVisible = true;
        typeInfo.Prefix = null;
        typeInfo.Suffix = null;
        map.Add(typeInfo);
      }
      {
        typeInfo = new SchemaOptions();
        typeInfo.DisplayName = "INT";
        typeInfo.MaxLength = 11;
        typeInfo.Scale = 10;
        typeInfo.Description = "INT";
        typeInfo.DefaultValue = null;
        typeInfo.Category = "INTEGER";
        typeInfo.IsEnabled = true;
        typeInfo.IsVisible = true;
        typeInfo.Prefix = null;
        typeInfo.Suffix = null;
        map.Add(typeInfo);
      }
      {
        typeInfo = new SchemaOptions();
        typeInfo.DisplayName = "INT";
        typeInfo.MaxLength = 10;
        typeInfo.Scale = 10;
        typeInfo.Description = "INT";
        typeInfo.DefaultValue = null;
        typeInfo.Category = "SMALLINT";
        typeInfo.IsEnabled = true;
        typeInfo.IsVisible = true;
        typeInfo.Prefix = null;
        typeInfo.Suffix = null;
        map.Add(typeInfo);
      }
      {
        typeInfo = new SchemaOptions();
        typeInfo.DisplayName = "REAL";
        typeInfo.MaxLength = 15;
        typeInfo.Scale = 53;
        typeInfo.Description = "REAL";
        typeInfo.DefaultValue = null;
        typeInfo.Category = "FLOAT";
        typeInfo.IsEnabled = true;
        typeInfo.IsVisible = true;
        typeInfo.Prefix = null;
        typeInfo.Suffix = null;
        map.Add(typeInfo);
      }
      {
        typeInfo = new SchemaOptions();
        typeInfo.DisplayName = "REAL";
        typeInfo.MaxLength = 8;
        typeInfo.Scale = 53;
        typeInfo.Description = "REAL";
        typeInfo.DefaultValue = null;
        typeInfo.Category = "DOUBLE";
        typeInfo.IsEnabled = true;
        typeInfo.IsVisible = true;
        typeInfo.Prefix = null;
        typeInfo.Suffix = null;
        map.Add(typeInfo);
      }
      {
        typeInfo = new SchemaOptions();
        typeInfo.DisplayName = "REAL";
        typeInfo.MaxLength = 7;
        typeInfo.Scale = 53;
        typeInfo.Description = "REAL";
        typeInfo.DefaultValue = null;
        typeInfo.Category = "DECIMAL";
        typeInfo.IsEnabled = true;
        typeInfo.IsVisible = true;
        typeInfo.Prefix = null;
        typeInfo.Suffix = null;
        map.Add(typeInfo);
      }
      {
        typeInfo = new SchemaOptions();
        typeInfo.DisplayName = "DATE";
        typeInfo.MaxLength = 5;
        typeInfo.Scale = 3;
        typeInfo.Description = "DATE";
        typeInfo.DefaultValue = null;
        typeInfo.Category = "DATE";
        typeInfo.IsEnabled = true;
        typeInfo.IsVisible = true;
        typeInfo.Prefix = null;
        typeInfo.Suffix = null;
        map.Add(typeInfo);
      }
      {
        typeInfo = new SchemaOptions();
        typeInfo.DisplayName = "DATETIME";
        typeInfo.MaxLength = 17;
        typeInfo.Scale = 5;
        typeInfo.Description = "DATETIME";
        typeInfo.DefaultValue = null;
        // TIME and TIMESTAMP both show DATETIME, while DATE keeps its own name.
        typeInfo.Category = "TIME";
        typeInfo.IsEnabled = true;
        typeInfo.IsVisible = true;
        typeInfo.Prefix = null;
        typeInfo.Suffix = null;
        map.Add(typeInfo);
      }
      {
        typeInfo = new SchemaOptions();
        typeInfo.DisplayName = "DATETIME";
        typeInfo.MaxLength = 6;
        typeInfo.Scale = 8;
        typeInfo.Description = "DATETIME";
        typeInfo.DefaultValue = null;
        typeInfo.Category = "TIMESTAMP";
        typeInfo.IsEnabled = true;
        typeInfo.IsVisible = true;
        typeInfo.Prefix = null;
        typeInfo.Suffix = null;
        map.Add(typeInfo);
      }
      return map;
    }

    /// <exclude />
    protected internal override int GetTypeCodeFromName(string dataType) {
      // Only a name that EqualsInvariant matches to blob maps to code 1 here. Every other name
      // goes to the base mapping that CreateColumnInfo relies on.
      if(Utilities.EqualsInvariant(dataType, "blob")) {
        return 1;
      }
      return base.GetTypeCodeFromName(dataType);
    }

    private void TrySetIsParseViaFrameworkOfDbConnectionStringBuilderIfPathBasedConnection(DbConnection conn) {
      // The connection string is parsed into keys, and each key equal to datasource or data
      // source, ignoring case, is checked. If any such value starts with a backslash, such as a
      // network share path, the connection is marked path-based.
      var builder = new DbConnectionStringBuilder();
      builder.ConnectionString = conn.ConnectionString;

      bool pathBased = false;
      foreach(string key in builder.Keys) {
        if(Utilities.EqualsIgnoreCase("datasource", key) || Utilities.EqualsIgnoreCase("data source", key)) {
          var valueOfKey = builder[key] as String;
          if(valueOfKey != null && valueOfKey.StartsWith("\\")) {
            pathBased = true;
          }
        }
      }

      //invoke SQLite SetIsParseViaFramework() if pathBased.
      if(pathBased) {
        try {
          // The property is looked up by reflection, so a connection type without a public
          // ParseViaFramework instance property is left unchanged.
          var propertyInfoOfParseViaFramework = conn.GetType().GetProperty("ParseViaFramework", BindingFlags.Instance | BindingFlags.Public);
          if(propertyInfoOfParseViaFramework != null) {
            propertyInfoOfParseViaFramework.SetValue(conn, true, new object[] { });
          }
        } catch(Exception e) {
          // A failure to set the property is logged at info level and swallowed, so the connection
          // goes on opening without it.
          LogMessage(Utilities.FormatWithArgs("Setting ParseViaFramework is failed. Error:{0}", new string[] { Utilities.GetExceptionMessage(e) }), InfoLogLevel);
        }
      }
    }
    /// <exclude />
    public static bool ParseParameterDirection(string adapterName) {
      // This returns true only for sqlite or System.Data.SQLite, as compared by EqualsInvariant. A
      // null, empty or any other name gives false.
      if(Utilities.IsNullOrEmpty(adapterName) || !(Utilities.EqualsInvariant(adapterName, "sqlite") || Utilities.EqualsInvariant(adapterName, "System.Data.SQLite"))) {
        return false;
      }
      return true;
    }
  }
}
