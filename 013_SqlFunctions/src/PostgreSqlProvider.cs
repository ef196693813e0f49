/*
 * Adapts the shared data-access base to PostgreSQL. Metadata comes from information_schema and
 * pg_catalog queries and from the ADO.NET Columns schema collection, connection strings are built
 * from host, port, database, userid and password items, and table merges are emitted as SQL text.
 * Connect must run first: it fills DatabaseName, the single catalog reported for schema and
 * routine rows, and sets ToUpperMethodName, which picks the merge strategy. GetColumns stores the
 * identity column in IdentityColumnName before reading columns, so that CreateColumnInfo can flag
 * it. Timestamp reads, datetime parameters and type-3 parameters get provider-specific conversion.
 */
using System;
using System.Data.Common;
using System.Text;



namespace SqlFunctions
{
  internal class PostgreSqlProvider : DataAccessBase3
  {
    public override ConnectionSettings GetProcessorOptions()
    {
      ProcessorOptions = base.GetProcessorOptions();
      // The base options are stored in ProcessorOptions as well as returned, with the lowercase
      // "database" and "server" properties excluded.
      ProcessorOptions.ExcludedProperties = new System.String[] { "database", "server" };

      return ProcessorOptions;
    }

    public override System.String[] GetCatalogs()
    {
      EnsureOpened();
      LogMessage("Invoking getCatalogs()", InfoLogLevel);
      LogMessage("Single Catalog:" + DatabaseName, InfoLogLevel);
      // Exactly one catalog is returned: the connected database name that Connect stored in
      // DatabaseName.
      System.String[] returnValue = new System.String[] { DatabaseName };
      return returnValue;
    }

    public override EvdeFen.Sql.SchemaInfo[] GetSchemas(System.String catalog)
    {
      EnsureOpened();
      LogMessage(Utilities.FormatWithArgs("Invoking getSchemas({0})", new System.String[] { catalog }), InfoLogLevel);
      // Every row of information_schema.schemata is fetched with no parameters, and the requested
      // catalog goes only to ReadSchemas.
      EvdeFen.Sql.SchemaInfo[] retVal = ReadSchemas(ExecuteMetaQuery("select catalog_name as TABLE_CATALOG, schema_name as TABLE_SCHEMA from information_schema.schemata", null), catalog);
      return retVal;
    }

    public override EvdeFen.Sql.SpInfo[] GetProcedures(System.String catalogName, System.String schemaName, System.String procedureName)
    {
      EnsureOpened();
      LogMessage(Utilities.FormatWithArgs("Invoking getProcedures({0}, {1})", new System.String[] { catalogName, schemaName }), InfoLogLevel);
      // Every pg_proc row joined to its namespace is returned as a 'Function' with a null catalog.
      // Descriptions are left-joined, so routines without one still appear with a null REMARKS.
      System.String sqlQueryString =
                " SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type " +
                " FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p " +
                " LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid) " +
                " LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc') " +
                " LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog') " +
                " WHERE p.pronamespace=n.oid ";

      EvdeFen.Sql.QueryParameterCollection queryParams = new EvdeFen.Sql.QueryParameterCollection();
      // A null or empty schemaName adds no filter. Otherwise the schema is matched with LIKE, so %
      // and _ in the value act as wildcards.
      if (!System.String.IsNullOrEmpty(schemaName))
      {
        sqlQueryString += " AND n.nspname LIKE @schema ";
        queryParams.Add(new EvdeFen.Sql.QueryParameter("schema", schemaName));
      }

      // Results are sorted by schema, then name.
      sqlQueryString += " ORDER BY specific_schema, specific_name ";

      EvdeFen.Sql.SpInfo[] retVal = ReadProcedures(ExecuteMetaQuery(sqlQueryString, queryParams), catalogName, schemaName);

      return retVal;
    }

    public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(System.String catalogName, System.String schemaName, System.String procedureName)
    {
      EnsureOpened();
      LogMessage(Utilities.FormatWithArgs("Invoking getProcedureParameters({0}, {1}, {2})", new System.String[] { catalogName, schemaName, procedureName }), InfoLogLevel);

      // Parameters are joined to routines by specific_name so that routine_name can be reported as
      // specific_name. The LEFT OUTER JOIN keeps a parameter row even without a matching routine.
      System.String sqlQueryString = "select information_schema.PARAMETERS.ordinal_position as ordinal_position, information_schema.PARAMETERS.specific_catalog as specific_catalog, information_schema.PARAMETERS.specific_schema as specific_schema, information_schema.PARAMETERS.parameter_mode as parameter_mode, information_schema.PARAMETERS.parameter_name as parameter_name, information_schema.PARAMETERS.data_type as data_type, information_schema.routines.routine_name as specific_name from information_schema.PARAMETERS LEFT OUTER JOIN information_schema.routines ON information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name Where information_schema.PARAMETERS.specific_catalog = @catalog";
      EvdeFen.Sql.QueryParameterCollection queryParams = new EvdeFen.Sql.QueryParameterCollection();
      // The catalog filter always uses the connected DatabaseName, not the catalogName argument.
      queryParams.Add(new EvdeFen.Sql.QueryParameter("catalog", DatabaseName));
      // Schema and procedure filters are added only when non-empty, and each uses LIKE, so
      // wildcard characters in the values are patterns.
      if (!Utilities.IsNullOrEmpty(schemaName))
      {
        sqlQueryString += " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
        queryParams.Add(new EvdeFen.Sql.QueryParameter("schema", schemaName));
      }
      if (!Utilities.IsNullOrEmpty(procedureName))
      {
        sqlQueryString += " AND information_schema.routines.routine_name LIKE @procedure ";
        queryParams.Add(new EvdeFen.Sql.QueryParameter("procedure", procedureName));
      }

      EvdeFen.Sql.SpParameterInfo[] retVal = ReadProcedureParameters(ExecuteMetaQuery(sqlQueryString, queryParams), catalogName, schemaName, procedureName);

      return retVal;
    }

    public override EvdeFen.Sql.ColumnInfo[] GetColumns(System.String catalog, System.String schema, System.String table) 
    {
      EnsureOpened();
      LogMessage(Utilities.FormatWithArgs("Invoking getColumns({0}, {1}, {2})", new System.String[] { catalog, schema, table }), InfoLogLevel);
      // Key names are fetched first. The identity column must then be stored in IdentityColumnName
      // before ReadColumns runs, because CreateColumnInfo reads that field for each column.
      ItemList<System.String> tablePKs = GetKeyColumnNames(catalog, schema, table);

      IdentityColumnName = GetIdentityColumn(table);

      System.Data.Common.DbConnection C0 = Connection;
      // Columns come from the ADO.NET "Columns" schema collection, restricted positionally by
      // catalog, schema and table. A null restriction value leaves that level unfiltered.
      EvdeFen.Sql.ColumnInfo[] retVal = ReadColumns(new ResultTable(C0.GetSchema("Columns", new System.String[] {catalog, schema, table})), tablePKs, catalog, schema, table);

      return retVal;
    }

    public override ItemList<System.String> GetKeyColumnNames(System.String catalog, System.String schema, System.String table)
    {
      LogMessage(Utilities.FormatWithArgs("Invoking getPrimaryKeys({0}, {1}, {2})", new System.String[] { catalog, schema, table }), InfoLogLevel);
      ItemList<System.String> pkTablePKs = new ItemList<System.String>();

      // A null or empty table returns an empty list at once, without opening the connection or
      // querying.
      if (Utilities.IsNullOrEmpty(table))
      {
        return pkTablePKs;
      }

      EnsureOpened();

      // _pg_expandarray turns each index's indkey array into (x, n) rows, where x is the attribute
      // number matched to pg_attribute and n is the key position returned as KEY_SEQ. Only primary
      // indexes are kept, and a null @schema matches every schema.
      System.String sqlQueryString = 
                "SELECT n.nspname AS TABLE_SCHEM," +
                "	ct.relname AS TABLE_NAME," +
                "	a.attname AS COLUMN_NAME," +
                "	(i.keys).n AS KEY_SEQ," +
                "	ci.relname AS PK_NAME" +
                " FROM pg_catalog.pg_class ct" +
                "	JOIN pg_catalog.pg_attribute a ON (ct.oid = a.attrelid)" +
                "	JOIN pg_catalog.pg_namespace n ON (ct.relnamespace = n.oid)" +
                "	JOIN (SELECT i.indexrelid, i.indrelid, i.indisprimary," +
                "             information_schema._pg_expandarray(i.indkey) AS keys" +
                "        FROM pg_catalog.pg_index i) i" +
                "    ON (a.attnum = (i.keys).x AND a.attrelid = i.indrelid)" +
                "	JOIN pg_catalog.pg_class ci ON (ci.oid = i.indexrelid)" +
                " WHERE true" +
                " AND (n.nspname=@schema or @schema is null)" +
                " AND ct.relname = @table" +
                " AND i.indisprimary" +
                " ORDER BY table_name, pk_name, key_seq"
                ;

      ResultTable dataReader = null;
      EvdeFen.Sql.QueryParameterCollection queryParams = new EvdeFen.Sql.QueryParameterCollection();
      queryParams.Add(new EvdeFen.Sql.QueryParameter("schema", schema));
      queryParams.Add(new EvdeFen.Sql.QueryParameter("table", table));

      try
      {
        dataReader = ExecuteMetaQuery(sqlQueryString, queryParams);
        ItemList<System.String> retVal = ReadPrimaryKeyNames(dataReader, catalog, schema, table);
        return retVal;
      }
      catch (System.Exception e)
      {
        throw new DetailedException("GetPrimaryKeysMetaData", ExceptionFormatter.Describe(e));
      }
      finally
      {
        if (dataReader != null)
        {
          dataReader.Reset();
        }
      }
    }

    public override ResultAccumulator TransferData(EvdeFen.Sql.IResultSet schemaTable, EvdeFen.Sql.SqlTable table, ParseOptions p)
    {
      // The caller's options are cloned so that clearing bit 32 below does not alter them.
      ParseOptions param = p.Clone();

      // Only when mode flag 1 and option flag 32 are both set is bit 32 removed, with a warning,
      // before the base transfer.
      if (param.HasModeFlag(1))
      {
        if (param.HasOptionFlag(32))
        {
          param.OptionFlags &= ~32;
          WriteLog(WarningLogLevel, "", "The column data type alteration is disabled.", null);
        }
      }

      return base.TransferData(schemaTable, table, param);
    }

    public override void MergeTableData(EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable dest)
    {
      // Only dest is normalized. The source table is used exactly as given in the generated SQL.
      EvdeFen.Sql.SqlTable newDest = new EvdeFen.Sql.SqlTable(NormalizeIdentifier(dest.GetCatalog()), NormalizeIdentifier(dest.GetSchema()), NormalizeIdentifier(dest.GetName()));

      System.String sql;
      // ToUpperMethodName, set in Connect from IsServerVersionSupported, chooses a single
      // update-join statement from QueryProcessor. Otherwise an UPDATE followed by an INSERT is
      // built here.
      if (ToUpperMethodName)
      {
        sql = BuildMergeByJoin(source, newDest);
      }
      else
      {
        sql = BuildMergeByUpdateInsert(source, newDest);
      }

      // The whole merge text, which may hold two statements, is sent as one UNKNOWN-type query.
      ExecuteAndClose(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(sql, null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
    }

    public override EvdeFen.Sql.SqlTable CreateTempTable(EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable dest, System.Boolean isDrop)
    {
      EvdeFen.Sql.SqlTable destTable = new EvdeFen.Sql.SqlTable(NormalizeIdentifier(dest.GetCatalog()), NormalizeIdentifier(dest.GetSchema()), NormalizeIdentifier(dest.GetName()));
      System.String destName = BuildTableSql(destTable);
      System.String sourceName = BuildTableSql(source);

      // With isDrop set, any existing destination is dropped first. DROP TABLE IF EXISTS means a
      // missing table is not an error.
      if (isDrop)
      {
        System.String sql = Utilities.FormatWithArgs("DROP TABLE IF EXISTS {0};\n", new System.String[] { destName });
        ExecuteAndClose(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(sql, null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
      }

      // CREATE TABLE ... (LIKE ... INCLUDING ALL) copies the source's column definitions together
      // with its defaults, constraints, indexes and other copyable properties, but no rows.
      System.String cloneStmt = Utilities.FormatWithArgs("CREATE TABLE {0} ( LIKE {1} INCLUDING ALL);", new System.String[] { destName, sourceName });
      ExecuteAndClose(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(cloneStmt, null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);

      // The normalized table is returned, so callers refer to the name that was actually created.
      return destTable;
    }

    override protected internal System.String ProviderName()
    {
      System.String retVal = "OfficialPostgreSQL";
      return retVal;
    }

    override protected internal DataProviderBase CreateQueryProcessor(System.String tableName, System.String catalog, TypedHashtable<System.String, System.String> props)
    {
      // The query processor is created from an empty provider name, whatever arguments are passed.
      DataProviderBase retVal = DataProviderBase.CreateProvider("");
      
      return retVal;
    }

    public override void Connect()
    {
      // The base connect runs first because DatabaseName is read from the opened connection.
      base.Connect();
      DatabaseName = Connection.Database;
      // A null or empty database name aborts Connect before ToUpperMethodName is set.
      if (Utilities.IsNullOrEmpty(DatabaseName))
      {
        throw CreateException("The database name is empty.");
      }
      ToUpperMethodName = IsServerVersionSupported();
    }

    override protected internal CommandBuilder CreateSqlModifier()
    {
      CommandBuilder retVal = new CommandBuilder(this, true, true);

      return retVal;
    }

    override protected internal System.String ReadCatalogName(ResultTable resultSet)
    {
      // Every catalog column value is replaced by the connected database name, and resultSet is
      // ignored.
      System.String retVal = DatabaseName;
      return retVal;
    }

    override protected internal System.String ReadSpecificCatalog(ResultTable resultSet)
    {
      // The same substitution supplies specific_catalog, which the procedure query selects as
      // NULL.
      System.String retVal = DatabaseName;
      return retVal;
    }

    override protected internal void SetCommandTimeout(System.Data.Common.DbCommand cmd, System.Int32 timeout)
    {
      cmd.CommandTimeout = timeout;
    }

    override protected internal System.String BuildConnectionString(TypedHashtable<System.String, System.String> p)
    {
      // Host and port are required and throw when null or empty. Database, userid and password are
      // appended only when non-empty, with userid written as UserName. For example, host dbhost,
      // port 5432 and userid app give "Host=dbhost;Port=5432;UserName=app;".
      TextBuilder sb = new TextBuilder();
      System.String host = p.GetItem("host");
      if (host == null || !(host.Length > 0))
      {
        throw new DetailedException("PostgreSQL", "You must provide a server to connect.");
      }
      else
      {
        sb.Append("Host=").Append(host).Append(";");
      }

      System.String port = p.GetItem("port");
      if (port == null || !(port.Length > 0))
      {
        throw new DetailedException("PostgreSQL", "To connect please provide a value for port.");
      }
      else
      {
        sb.Append("Port=").Append(port).Append(";");
      }

      System.String database = p.GetItem("database");
      if (database != null && database.Length > 0)
      {
        sb.Append("Database=").Append(database).Append(";");
      }

      System.String user = p.GetItem("userid");
      if (user != null && user.Length > 0)
      {
        sb.Append("UserName=").Append(user).Append(";");
      }

      System.String password = p.GetItem("password");
      if (password != null && password.Length > 0)
      {
        sb.Append("Password=").Append(password).Append(";");
      }

      System.String retVal = sb.ToString();
      return retVal;
    }

    override protected internal EvdeFen.Sql.ColumnInfo CreateColumnInfo(ResultTable info, ItemList<System.String> typeMap, System.String catalog, System.String schema, System.String tableName)
    {
      EvdeFen.Sql.ColumnInfo retVal = base.CreateColumnInfo(info, typeMap, catalog, schema, tableName);

      // The numeric test reads the data_type column of the schema row case-insensitively. The
      // identity test compares the column name with IdentityColumnName, which GetColumns sets.
      System.Boolean isNumeric = Utilities.EqualsIgnoreCase(info.GetString("data_type"), "numeric");
      System.Boolean isAutoIncrement = Utilities.EqualsIgnoreCase(retVal.GetColumnName(), IdentityColumnName);

      // Any column that is neither numeric nor the identity column keeps the base ColumnInfo
      // unchanged.
      if (isAutoIncrement || isNumeric)
      {
        // Numeric columns are reported as "decimal" with code 7. The identity column keeps its own
        // type name and code.
        System.String dataTypeName = isNumeric ? "decimal" : retVal.GetDataTypeName();
        System.Int32 dataType = isNumeric ? 7 : retVal.GetDataType();

        // The attributes list pairs the "SystemDataType" key with the chosen type name, for
        // example ["SystemDataType", "decimal"].
        ItemList<System.String> attributes = new ItemList<System.String>();
        attributes.Add("SystemDataType");
        attributes.Add(dataTypeName);

        // Every other property is copied from the base result. isAutoIncrement is set in the
        // auto-increment position, so numeric columns that are not the identity get false there.
        retVal = new EvdeFen.Sql.ColumnInfo(retVal.GetOrdinal(), retVal.GetCatalogName(), retVal.GetSchemaName(), retVal.GetTableName(), retVal.GetColumnName(), dataType, 0, retVal.GetColumnSize(), retVal.GetPrecision(), retVal.GetScale(), retVal.GetIsDbGenerated(), retVal.GetIsOwnedByDB(), retVal.GetIsHidden(), retVal.GetIsNullable(), retVal.GetIsReadonly(), retVal.GetIsKey(), isAutoIncrement, retVal.GetDescription(), retVal.GetReference(), attributes);
      }

      return retVal;
    }

    private System.String GetIdentityColumn(System.String table)
    {
      // All columns of tables with this name in any schema are queried, and column_default is
      // selected but not read.
      System.String sql = "SELECT column_name, column_default FROM information_schema.columns WHERE table_name = @table";
      EvdeFen.Sql.QueryParameterCollection queryParams = new EvdeFen.Sql.QueryParameterCollection();
      queryParams.Add(new EvdeFen.Sql.QueryParameter("table", table));

      ResultTable reader = null;
      try
      {
        reader = ExecuteMetaQuery(sql, queryParams);
        // The column_name of the first row returned becomes the identity column. No rows give
        // null.
        if (reader.Read())
        {
          System.String v = reader.GetString("column_name");
          return v;
        }
      }
      catch (System.Exception e)
      {
        throw new DetailedException("GetIdentityColumn", ExceptionFormatter.Describe(e));
      }
      finally
      {
        if (reader != null)
        {
          reader.Reset();
        }
      }

      return null;
    }

    override protected internal System.String GetIdentityValueSql(
      System.String col,
      System.String catalog,
      System.String schema,
      System.String table)
    {
      // The column is double-quoted inside MAX but used bare as the alias. For col id this gives
      // SELECT MAX("id") AS id FROM <table>, where the table text comes from BuildTableSql.
      System.String sql = Utilities.FormatWithArgs("SELECT MAX(\"{0}\") AS {1} FROM {2}", new System.String[] { col, col, BuildTableSql(new EvdeFen.Sql.SqlTable(catalog, schema, table)) });
      return sql;
    }

    override protected internal QueryOptions CreateTransferHandler()
    {
      // The cast assumes the base handler is a TableSyncer and throws InvalidCastException
      // otherwise. Bulk transfer is always turned off here.
      TableSyncer qp = (TableSyncer)base.CreateTransferHandler();
      qp.SetBulkEnabled(false);
      return qp;
    }

    override protected internal System.Object ConvertParameterValue(System.Object obj, System.Int32 t, System.Int32 targetType)
    {
      System.Object retVal;
      // FlexibleDateTime values are converted with the StoreGmtDateTime setting before binding.
      if (obj is FlexibleDateTime)
      {
        retVal = GetDateTimeValue((FlexibleDateTime)obj, StoreGmtDateTime);
      }
      else if (t == 3 && !(obj is System.Boolean))
      {
        retVal = obj.Equals(1);
      }
      else
      {
        retVal = obj;
      }

      return retVal;
    }

    override protected internal System.Object ReadFieldValue(System.Data.IDataReader dataReader, System.Int32 ordinal, System.Int32 type)
    {
      System.Object retVal;
      // Type 6 values are read through ReadDateTimeValue with the same StoreGmtDateTime setting
      // used when writing parameters.
      if (type == 6)
      {
        retVal = ReadDateTimeValue(dataReader, ordinal, StoreGmtDateTime);
      }
      else
      {
        retVal = base.ReadFieldValue(dataReader, ordinal, type);
      }

      return retVal;
    }

    override protected internal System.Int32 GetTypeCodeFromName(System.String f)
    {
      System.Int32 retVal;
      // The PostgreSQL names int2, int4, int8, float4, float8 and bytea are mapped here by exact
      // match. Any other name is resolved by the base.
      if (Utilities.EqualsInvariant(f, "int2"))
      {
        retVal = 10;
      }
      else if (Utilities.EqualsInvariant(f, "int4"))
      {
        retVal = 11;
      }
      else if (Utilities.EqualsInvariant(f, "int8"))
      {
        retVal = 12;
      }
      else if (Utilities.EqualsInvariant(f, "float4"))
      {
        retVal = 15;
      }
      else if (Utilities.EqualsInvariant(f, "float8"))
      {
        retVal = 8;
      }
      else if (Utilities.EqualsInvariant(f, "bytea"))
      {
        retVal = 1;
      }
      else
      {
        retVal = base.GetTypeCodeFromName(f);
      }

      return retVal;
    }

    override protected internal ObjectList CreateTypeDefinitions()
    {
      // Thirteen type entries are built, in this order. Their MaxLength values equal the codes
      // that GetTypeCodeFromName returns: smallint 10, integer 11, bigint 12, the first float 15,
      // the second float 8 and bytea 1.
      ObjectList retVal = new ObjectList();
      {
        SchemaOptions mapVarChar256 = new SchemaOptions();
        mapVarChar256.DisplayName = "varchar";
        mapVarChar256.MaxLength = 16;
        mapVarChar256.Scale = 4000;
        // The {0} in the Description template matches the single "length" named in DefaultValue.
        mapVarChar256.Description = "varchar({0})";
        mapVarChar256.DefaultValue = "length";
        mapVarChar256.Category = "VARCHAR";
        // Varchar is listed but disabled. Text, in the same VARCHAR category, is the enabled
        // entry.
        mapVarChar256.IsEnabled = false;
        mapVarChar256.IsVisible = true;
        mapVarChar256.Prefix = null;
        mapVarChar256.Suffix = null;
        retVal.Add(mapVarChar256);
      }
      {
        SchemaOptions mapText = new SchemaOptions();
        mapText.DisplayName = "text";
        mapText.MaxLength = 16;
        mapText.Scale = System.Int32.MaxValue;
        mapText.Description = "text";
        mapText.DefaultValue = null;
        mapText.Category = "VARCHAR";
        mapText.IsEnabled = true;
        mapText.IsVisible = true;
        mapText.Prefix = null;
        mapText.Suffix = null;
        retVal.Add(mapText);
      }
      {
        SchemaOptions mapBoolean = new SchemaOptions();
        mapBoolean.DisplayName = "boolean";
        mapBoolean.MaxLength = 3;
        mapBoolean.Scale = 5;
        mapBoolean.Description = "boolean";
        mapBoolean.DefaultValue = null;
        mapBoolean.Category = "BIT";
        mapBoolean.IsEnabled = true;
        mapBoolean.IsVisible = true;
        mapBoolean.Prefix = null;
        mapBoolean.Suffix = null;
        retVal.Add(mapBoolean);
      }
      {
        SchemaOptions mapBytea = new SchemaOptions();
        mapBytea.DisplayName = "bytea";
        mapBytea.MaxLength = 1;
        mapBytea.Scale = System.Int32.MaxValue;
        mapBytea.Description = "bytea";
        mapBytea.DefaultValue = null;
        mapBytea.Category = "BINARY";
        mapBytea.IsEnabled = true;
        mapBytea.IsVisible = true;
        mapBytea.Prefix = null;
        mapBytea.Suffix = null;
        retVal.Add(mapBytea);
      }
      {
        SchemaOptions mapBigInt = new SchemaOptions();
        mapBigInt.DisplayName = "bigint";
        mapBigInt.MaxLength = 12;
        mapBigInt.Scale = 19;
        mapBigInt.Description = "bigint";
        mapBigInt.DefaultValue = null;
        mapBigInt.Category = "BIGINT";
        mapBigInt.IsEnabled = true;
        mapBigInt.IsVisible = true;
        mapBigInt.Prefix = null;
        mapBigInt.Suffix = null;
        retVal.Add(mapBigInt);
      }
      {
        SchemaOptions mapInteger = new SchemaOptions();
        mapInteger.DisplayName = "integer";
        mapInteger.MaxLength = 11;
        mapInteger.Scale = 10;
        mapInteger.Description = "integer";
        mapInteger.DefaultValue = null;
        mapInteger.Category = "INTEGER";
        mapInteger.IsEnabled = true;
        mapInteger.IsVisible = true;
        mapInteger.Prefix = null;
        mapInteger.Suffix = null;
        retVal.Add(mapInteger);
      }
      {
        SchemaOptions mapSmallInt = new SchemaOptions();
        mapSmallInt.DisplayName = "smallint";
        mapSmallInt.MaxLength = 10;
        mapSmallInt.Scale = 5;
        mapSmallInt.Description = "smallint";
        mapSmallInt.DefaultValue = null;
        mapSmallInt.Category = "SMALLINT";
        mapSmallInt.IsEnabled = true;
        mapSmallInt.IsVisible = true;
        mapSmallInt.Prefix = null;
        mapSmallInt.Suffix = null;
        retVal.Add(mapSmallInt);
      }
      {
        // Two entries share the display name "float", and they are told apart by Category FLOAT
        // versus DOUBLE and by codes 15 versus 8.
        SchemaOptions mapReal = new SchemaOptions();
        mapReal.DisplayName = "float";
        mapReal.MaxLength = 15;
        mapReal.Scale = 24;
        mapReal.Description = "float({0})";
        mapReal.DefaultValue = "precision";
        mapReal.Category = "FLOAT";
        mapReal.IsEnabled = true;
        mapReal.IsVisible = true;
        mapReal.Prefix = null;
        mapReal.Suffix = null;
        retVal.Add(mapReal);
      }
      {
        SchemaOptions mapFloat = new SchemaOptions();
        mapFloat.DisplayName = "float";
        mapFloat.MaxLength = 8;
        mapFloat.Scale = 53;
        mapFloat.Description = "float";
        mapFloat.DefaultValue = null;
        mapFloat.Category = "DOUBLE";
        mapFloat.IsEnabled = true;
        mapFloat.IsVisible = true;
        mapFloat.Prefix = null;
        mapFloat.Suffix = null;
        retVal.Add(mapFloat);
      }
      {
        SchemaOptions mapNumeric = new SchemaOptions();
        mapNumeric.DisplayName = "decimal";
        mapNumeric.MaxLength = 7;
        mapNumeric.Scale = 31;
        // The two placeholders match "precision, scale". Prefix "31" and Suffix "0" are set only
        // on this entry, which is also the only one hidden.
        mapNumeric.Description = "decimal({0}, {1})";
        mapNumeric.DefaultValue = "precision, scale";
        mapNumeric.Category = "DECIMAL";
        mapNumeric.IsEnabled = true;
        mapNumeric.IsVisible = false;
        mapNumeric.Prefix = "31";
        mapNumeric.Suffix = "0";
        retVal.Add(mapNumeric);
      }
      {
        SchemaOptions mapDate = new SchemaOptions();
        mapDate.DisplayName = "date";
        mapDate.MaxLength = 5;
        mapDate.Scale = 3;
        mapDate.Description = "date";
        mapDate.DefaultValue = null;
        mapDate.Category = "DATE";
        mapDate.IsEnabled = true;
        mapDate.IsVisible = true;
        mapDate.Prefix = null;
        mapDate.Suffix = null;
        retVal.Add(mapDate);
      }
      {
        SchemaOptions mapTime = new SchemaOptions();
        mapTime.DisplayName = "time";
        mapTime.MaxLength = 17;
        mapTime.Scale = 5;
        mapTime.Description = "time";
        mapTime.DefaultValue = null;
        mapTime.Category = "TIME";
        mapTime.IsEnabled = true;
        mapTime.IsVisible = true;
        mapTime.Prefix = null;
        mapTime.Suffix = null;
        retVal.Add(mapTime);
      }
      {
        SchemaOptions mapTimestamp = new SchemaOptions();
        mapTimestamp.DisplayName = "timestamp";
        mapTimestamp.MaxLength = 6;
        mapTimestamp.Scale = 8;
        mapTimestamp.Description = "timestamp";
        mapTimestamp.DefaultValue = null;
        mapTimestamp.Category = "TIMESTAMP";
        mapTimestamp.IsEnabled = true;
        mapTimestamp.IsVisible = true;
        mapTimestamp.Prefix = null;
        mapTimestamp.Suffix = null;
        retVal.Add(mapTimestamp);
      }


      return retVal;
    }

    private System.String BuildMergeByJoin(EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable dest)
    {
      // Columns are read from the already normalized destination, so the key flags come from
      // GetKeyColumnNames.
      EvdeFen.Sql.ColumnInfo[] destCols = GetColumns(dest.GetCatalog(), dest.GetSchema(), dest.GetName());

      ItemList<System.String> names = new ItemList<System.String>();
      ItemList<System.Int32> keys = new ItemList<System.Int32>();

      {
        // Every column name is collected in order, and the positions of key columns are recorded.
        // For columns id (key), name and code (key), names are [id, name, code] and keys are [0,
        // 2].
        System.Int32 i = 0;
        System.Int32 ccount = destCols.Length;
        while (i < ccount)
        {
          EvdeFen.Sql.ColumnInfo col = destCols[i];

          names.Add(col.GetColumnName());
          if (col.GetIsKey())
          {
            keys.Add(i);
          }
          i++;
        }
      }

      // The key positions are copied into a plain int array for BuildUpdateJoinQuery. No keys give
      // an empty array.
      System.Int32[] keysAry = new System.Int32[keys.CountItems()];
      {
        System.Int32 i = 0;
        while (i < keysAry.Length)
        {
          keysAry[i] = keys.GetItem(i);
          i++;
        }
      }

      System.String retVal = QueryProcessor.BuildUpdateJoinQuery(BuildTableSql(dest), BuildTableSql(source), names, keysAry);
      return retVal;
    }

    private System.String BuildMergeByUpdateInsert(EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable dest)
    {
      EvdeFen.Sql.ColumnInfo[] destCols = GetColumns(dest.GetCatalog(), dest.GetSchema(), dest.GetName());

      System.String updateSql = BuildUpdateSql(destCols, source, dest);
      System.String insertSql = BuildInsertSql(destCols, source, dest);

      // The UPDATE, which ends in a semicolon, comes first, so existing rows are changed before
      // the INSERT adds the rows whose keys are still missing.
      System.String retVal = updateSql + insertSql;

      return retVal;
    }

    private System.String BuildUpdateSql(EvdeFen.Sql.ColumnInfo[] destCols, EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable dest)
    {
      TextBuilder s = new TextBuilder();
      TextBuilder w = new TextBuilder();

      // The destination is aliased A and the source B. Every column, including key columns, is
      // assigned from B.
      s.Append("UPDATE ").Append(BuildTableSql(dest)).Append(" AS A");
      s.Append(" SET ");
      System.Int32 len = destCols.Length;
      {
        System.Int32 i = 0;
        while (i < len)
        {
          EvdeFen.Sql.ColumnInfo col = destCols[i];
          System.String colName = col.GetColumnName();
          if (i != 0)
          {
            s.Append(",");
          }

          s.Append(QuoteIdentifier(colName)).Append("=").Append("B.").Append(QuoteIdentifier(colName));

          // Each key column adds an A.col=B.col condition, and the conditions are joined with AND.
          // With id as the only key this yields UPDATE <dest> AS A SET id=B.id,name=B.name FROM
          // <src> AS B WHERE A.id=B.id; where each name is passed through QuoteIdentifier.
          if (col.GetIsKey())
          {
            if (w.GetLength() > 0)
            {
              w.Append(" AND ");
            }
            w.Append("A.").Append(QuoteIdentifier(colName)).Append("=");
            w.Append("B.").Append(QuoteIdentifier(colName));
          }
          i++;
        }
      }

      s.Append(" FROM ").Append(BuildTableSql(source)).Append(" AS B");
      s.Append(" WHERE ").Append(w.ToString()).Append(";");

      System.String retVal = s.ToString();
      return retVal;
    }

    private System.String BuildInsertSql(EvdeFen.Sql.ColumnInfo[] destCols, EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable dest)
    {
      TextBuilder s = new TextBuilder();
      TextBuilder f = new TextBuilder();
      TextBuilder w = new TextBuilder();

      s.Append("INSERT INTO ").Append(BuildTableSql(dest));
      s.Append(" (");

      // The column list and the SELECT list are built in the same loop, so they share the same
      // order and count.
      f.Append("SELECT ");
      System.Int32 len = destCols.Length;
      {
        System.Int32 i = 0;
        while (i < len)
        {
          EvdeFen.Sql.ColumnInfo col = destCols[i];
          System.String colName = col.GetColumnName();
          if (i != 0)
          {
            s.Append(",");
            f.Append(",");
          }

          s.Append(QuoteIdentifier(colName));
          f.Append(QuoteIdentifier(colName));

          // Each key column adds col NOT IN (SELECT col FROM dest). With several keys, every key
          // column is tested on its own and the tests are joined by AND.
          if (col.GetIsKey())
          {
            if (w.GetLength() > 0)
            {
              w.Append(" AND ");
            }
            w.Append(QuoteIdentifier(colName)).Append(" NOT IN ");
            w.Append(" (SELECT ").Append(QuoteIdentifier(colName)).Append(" FROM ").Append(BuildTableSql(dest)).Append(")");
          }
          i++;
        }
      }
      f.Append(" FROM ").Append(BuildTableSql(source));
      // With id as the only key this gives INSERT INTO <dest> (id,name) SELECT id,name FROM <src>
      // WHERE id NOT IN (SELECT id FROM <dest>), with each name passed through QuoteIdentifier.
      f.Append(" WHERE ").Append(w.ToString());

      s.Append(") ");
      s.Append(f.ToString());
      System.String retVal = s.ToString();
      return retVal;
    }
  }
}
