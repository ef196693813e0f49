/*
 * Adapts the shared data-access base to a PostgreSQL server. Connect opens the link, stores the
 * connection's database name in the interceptor field and records whether the server version is
 * supported, and later methods rely on both values. Each metadata call runs EnsureOpen, queries
 * information_schema, pg_catalog or the connection's GetSchema, and hands the reader to a
 * base-class mapper. GetColumns first asks CreateColumnNameList for the primary-key names so that
 * key columns can be flagged. MergeTable and CreateTempTable build statement text from that column
 * metadata and run it through ExecuteAndClose, choosing one upsert or an UPDATE followed by an
 * INSERT according to the version flag.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal partial class PostgresMetadataProvider : DataAccessBase2 {
	  public override ResultOptions GetTable3() {
	    // Caches the base options in statementKeywords and adjusts them (excluded table names,
	    // tracing) before returning the cached value.
	    statementKeywords = base.GetTable3();

	    ResultOptions options = statementKeywords;
	    options.excludedTables = new string[] {
	      "database",
	      "server"
	    };

	    statementKeywords.traceEnabled = true;

	    return statementKeywords;
	  }

	  // SCHEMA

	  public override EvdeFen.Sql.CatalogInfo[] GetCatalogs() {
	    EnsureOpen();

	    LogWithLevel("Invoking getCatalogs()", DataAccessBase2.debugLogLevel);
	    LogWithLevel("Single Catalog:" + this.interceptor, DataAccessBase2.debugLogLevel);

	    // Reports a single catalog named by the interceptor field, which Connect fills with the
	    // connection's database name; no query is run.
	    return new EvdeFen.Sql.CatalogInfo[] { new EvdeFen.Sql.CatalogInfo(this.interceptor, null) };
	  }

	  public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string arg1) {
	    EnsureOpen();

	    LogWithLevel(StringUtil.Format("Invoking getSchemas({0})", arg1), DataAccessBase2.debugLogLevel);

	    // Lists the rows of information_schema.schemata, aliased to TABLE_CATALOG and TABLE_SCHEMA
	    // for the shared mapper; the arg1 filter goes to GetSchemasFromReader and not into the
	    // SQL.
	    return GetSchemasFromReader(ExecuteDataReader("select catalog_name as TABLE_CATALOG, schema_name as TABLE_SCHEMA from information_schema.schemata", null), arg1);
	  }

	  public override SpInfo[] GetProcedures(string arg1, string arg2, string arg3)
	  {
		EnsureOpen();

		LogWithLevel(StringUtil.Format("Invoking getProcedures({0}, {1})", arg1, arg2), DataAccessBase2.debugLogLevel);

		// Joins pg_namespace to pg_proc on p.pronamespace=n.oid and left-joins pg_description, so
		// routines without a description still appear with a null REMARKS; each row gets a null
		// catalog and the type 'Function'.
		string sql = "SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type "
				+ " FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p "
				+ " LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid) "
				+ " LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc') "
				+ " LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog') "
				+ " WHERE p.pronamespace=n.oid ";

		EvdeFen.Sql.QueryParameterCollection parameters = null;
		// The schema condition is added only when arg2 has text and is a LIKE pattern, so 'pub%'
		// matches every schema starting with pub; without it, parameters stays null.
		if (!String.IsNullOrEmpty(arg2)) {
			sql += " AND n.nspname LIKE @schema ";
			parameters = new EvdeFen.Sql.QueryParameterCollection();
			parameters.Add(new EvdeFen.Sql.QueryParameter("schema", arg2));
		}

		// ORDER BY is appended last so it follows any WHERE condition added above.
		sql += " ORDER BY specific_schema, specific_name ";

		ResultReader resultSet = ExecuteDataReader(sql, parameters);

		return GetProceduresFromReader(resultSet, arg1, arg2);
	  }

	  public override SpParameterInfo[] GetProcedureParameters(string arg1, string arg2, string arg3)
	  {
		EnsureOpen();

		LogWithLevel(StringUtil.Format("Invoking getProcedureParameters({0}, {1}, {2})", arg1, arg2, arg3), DataAccessBase2.debugLogLevel);

		// Parameters are joined to routines on specific_name to obtain routine_name, and are
		// always limited to the connected database through @catalog.
		var sql = @"select information_schema.PARAMETERS.ordinal_position as ordinal_position, information_schema.PARAMETERS.specific_catalog as specific_catalog, information_schema.PARAMETERS.specific_schema as specific_schema, information_schema.PARAMETERS.parameter_mode as parameter_mode, information_schema.PARAMETERS.parameter_name as parameter_name, information_schema.PARAMETERS.data_type as data_type, information_schema.routines.routine_name as specific_name from information_schema.PARAMETERS LEFT OUTER JOIN information_schema.routines ON information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name Where information_schema.PARAMETERS.specific_catalog = @catalog";

		EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
        parameters.Add(new EvdeFen.Sql.QueryParameter("catalog", interceptor));

        // Schema and procedure filters are optional LIKE conditions, each appended only for
        // non-empty text and joined with AND, so they narrow the catalog condition.
        if (!StringUtil.IsNullOrEmpty(arg2))
        {
          sql = sql + " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
          parameters.Add(new EvdeFen.Sql.QueryParameter("schema", arg2));
        }

        if (!StringUtil.IsNullOrEmpty(arg3))
        {
          sql = sql + " AND information_schema.routines.routine_name LIKE @procedure ";
          parameters.Add(new EvdeFen.Sql.QueryParameter("procedure", arg3));
        }

        ResultReader resultSet = ExecuteDataReader(sql, parameters);

        return GetProcedureParametersFromReader(resultSet, arg1, arg2, arg3);
      }

	  public override ColumnInfo[] GetColumns(string arg1, string arg2, string arg3) {
	    EnsureOpen();

	    LogWithLevel(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", arg1, arg2, arg3), DataAccessBase2.debugLogLevel);

	    // Key column names are read first so the column mapper can mark primary-key columns; for
	    // an empty table name this list is empty.
	    var keyColumns = CreateColumnNameList(arg1, arg2, arg3);

        // Column metadata comes from the ADO.NET Columns schema collection, with catalog, schema
        // and table as restriction values in that order, wrapped in a ResultReader for the shared
        // mapper.
        var schemaTable = base.connection.GetSchema("Columns", new string[]{ arg1, arg2, arg3 });

        ResultReader resultSet = new ResultReader(schemaTable);

	    return GetColumnsFromReader(resultSet, keyColumns, arg1, arg2, arg3);
	  }

	  /// <summary>
	  /// Returns the primary-key column names of one table; with no table name it returns an empty
	  /// list before the connection is checked or opened.
	  /// </summary>
	  public override RecordList<string> CreateColumnNameList(string arg1, string arg2, string arg3) {
		  LogWithLevel(StringUtil.Format("Invoking getPrimaryKeys({0}, {1}, {2})", arg1, arg2, arg3), DataAccessBase2.debugLogLevel);


		  RecordList<string> keys = new RecordList<string>();
		  if (StringUtil.IsNullOrEmpty(arg3))
            return keys;

		  EnsureOpen();

            // Expands each pg_index indkey array with _pg_expandarray, matches element x to the
            // attribute number and reports position n as KEY_SEQ, keeping only primary indexes;
            // the '@schema is null' branch lets a null schema match the table in any schema.
            var sql = "SELECT n.nspname AS TABLE_SCHEM,   ct.relname AS TABLE_NAME, a.attname AS COLUMN_NAME,   (i.keys).n AS KEY_SEQ, ci.relname AS PK_NAME FROM pg_catalog.pg_class ct   JOIN pg_catalog.pg_attribute a ON (ct.oid = a.attrelid)   JOIN pg_catalog.pg_namespace n ON (ct.relnamespace = n.oid)   JOIN (SELECT i.indexrelid, i.indrelid, i.indisprimary,              information_schema._pg_expandarray(i.indkey) AS keys         FROM pg_catalog.pg_index i) i     ON (a.attnum = (i.keys).x AND a.attrelid = i.indrelid)   JOIN pg_catalog.pg_class ci ON (ci.oid = i.indexrelid) WHERE true  AND (n.nspname=@schema or @schema is null)  AND ct.relname = @table  AND i.indisprimary  ORDER BY table_name, pk_name, key_seq";

            ResultReader resultSet = null;

            EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
            parameters.Add(new EvdeFen.Sql.QueryParameter("schema", arg2));
            parameters.Add(new EvdeFen.Sql.QueryParameter("table", arg3));
            // A failure while querying or mapping is rethrown as a LogException carrying the
            // formatted message, and the finally block completes the reader whether or not an
            // error occurred.
            try {
                    resultSet = ExecuteDataReader(sql, parameters);
                    return GetPrimaryKeysFromReader(resultSet, arg1, arg2, arg3);
            } catch (Exception ex) {
               throw new LogException("GetPrimaryKeysMetaData", ExceptionFormatter.GetMessage(ex));
            }
            finally {
                if (resultSet != null)
                    resultSet.Complete();
            }
		  
	  }

      public override AggregateAccumulator MapRow(EvdeFen.Sql.IResultSet arg1, SqlTable arg2, ImportOptions arg3) {
          // Works on a clone of the import options, not the caller's instance; when parse flag 1
          // is set, bit 32 is cleared from MatchFlags (for example 33 becomes 1) and the warning
          // is logged.
          ImportOptions copy = arg3.Clone();
		  if (copy.HasParseFlag(1)) {
			if (copy.HasMatchFlag(32)) {
			  copy.MatchFlags &= ~32;

			  LogMessage(DataAccessBase2.warningLogLevel, "", "The column data type alteration is disabled.", null);
			}
		  }

		  return base.MapRow(arg1, arg2, copy);
	  }

	  public override void MergeTable(EvdeFen.Sql.SqlTable arg1, EvdeFen.Sql.SqlTable arg2) {
		// Destination name parts are normalized first; then either one upsert, when Connect found
		// the server version supported, or an UPDATE followed by an INSERT is run as a single
		// statement text.
		SqlTable dstTable = new SqlTable(this.NormalizeIdentifier(arg2.GetCatalog()),
				this.NormalizeIdentifier(arg2.GetSchema()),
				this.NormalizeIdentifier(arg2.GetName()));

		string sql;
		if (this.serverVersionSupported) {
		  sql = this.BuildUpsertSql(arg1, dstTable);
		} else {
		  sql = this.BuildUpdateInsertSql(arg1, dstTable);
		}

		this.ExecuteAndClose(new EvdeFen.Sql.SQLQuery(new SqlParser(sql, null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
	  }

	  /// <summary>
	  /// Creates the destination with the structure of arg1 through CREATE TABLE ... LIKE ...
	  /// INCLUDING ALL and returns the normalized destination name.
	  /// </summary>
	  public override SqlTable CreateTempTable(EvdeFen.Sql.SqlTable arg1, EvdeFen.Sql.SqlTable arg2, bool copySchema) {
		SqlTable dstTable = new SqlTable(this.NormalizeIdentifier(arg2.GetCatalog()),
				this.NormalizeIdentifier(arg2.GetSchema()),
				this.NormalizeIdentifier(arg2.GetName()));

		string dstTableName = this.BuildTableName(dstTable);
		string srcTableName = this.BuildTableName(arg1);

		// Only when copySchema is true is an existing destination dropped first; otherwise CREATE
		// TABLE fails on the server if the name already exists.
		if (copySchema) {
		  string dropSql = StringUtil.Format("DROP TABLE IF EXISTS {0};\n", dstTableName);
		  this.ExecuteAndClose(new EvdeFen.Sql.SQLQuery(new SqlParser(dropSql, null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
		}

		String sql = StringUtil.Format("CREATE TABLE {0} ( LIKE {1} INCLUDING ALL);", dstTableName, srcTableName);
		this.ExecuteAndClose(new EvdeFen.Sql.SQLQuery(new SqlParser(sql, null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);

		return dstTable;
	  }


	  protected internal override string GetProviderName() {
		return "OfficialPostgreSQL";
	  }

	  protected internal override DialectSupport CreateQueryProcessor(string arg1, string arg2, TypedHashtable<string, string> arg3) {
		// Ignores its arguments and creates the dialect support from an empty string.
		return DialectSupport.Create("");
	  }

      public override void Connect()
      {
        base.Connect();

        // The database name is kept because the catalog methods and the parameter query report or
        // filter by it; an empty name is rejected right away.
        this.interceptor = base.connection.Database;

        if (StringUtil.IsNullOrEmpty(this.interceptor))
        {
            throw this.CreateError("The database name is empty.");
        }

        // The result of this check decides in MergeTable between the single upsert and the UPDATE
        // plus INSERT pair.
        this.serverVersionSupported = this.IsServerVersionSupported();
      }


    protected internal override QueryFormatter CreateSqlModifier()
    {
        QueryFormatter formatter = new QueryFormatter(this, true, true);
        return formatter;
    }
    /// <summary>
    /// Both catalog lookups ignore the reader and return the connected database name.
    /// </summary>
    protected internal override string GetCatalogName2(ResultReader arg)
    {
        return this.interceptor;
    }

    protected internal override string GetSpecificCatalog(ResultReader arg)
    {
        return this.interceptor;
    }

    protected internal override void SetCommandTimeout(System.Data.Common.DbCommand arg1, int arg2)
    {
        arg1.CommandTimeout = arg2;
    }

    /**
     * Builds the connection string for the PostgreSQL server from the
     * connection properties.
     */
    protected internal override string BuildConnectionString(TypedHashtable<string, string> arg)
    {
        // Host and port are required and throw a LogException when missing or empty; database,
        // userid and password are appended only when non-empty, so host db1 and port 5432 alone
        // give "Host=db1;Port=5432;".
        SqlTextBuilder strBuilder = new SqlTextBuilder();

        System.String name = arg.GetItem("host");
        if (name != null && name.Length > 0)
        {
            strBuilder.Append("Host=").Append(name).Append(";");
        }
        else
        {
            throw new LogException("PostgreSQL", "You must provide a server to connect.");
        }

        name = arg.GetItem("port");
        if (name != null && name.Length > 0)
        {
            strBuilder.Append("Port=").Append(name).Append(";");
        }
        else
        {
            throw new LogException("PostgreSQL", "To connect please provide a value for port.");
        }

        name = arg.GetItem("database");
        if (name != null && name.Length > 0)
        {
            strBuilder.Append("Database=").Append(name).Append(";");
        }

        name = arg.GetItem("userid");
        if (name != null && name.Length > 0)
        {
            strBuilder.Append("UserName=").Append(name).Append(";");
        }

        name = arg.GetItem("password");
        if (name != null && name.Length > 0)
        {
            strBuilder.Append("Password=").Append(name).Append(";");
        }

        return strBuilder.ToString();
    }

    protected internal override ColumnInfo CreateColumnInfo(ResultReader arg1, RecordList<string> arg2, string arg3, string arg4, string arg5) {
		// Rebuilds the column when data_type is numeric or column_default contains nextval(.
		ColumnInfo column = base.CreateColumnInfo(arg1, arg2, arg3, arg4, arg5);

		bool isNumericType = StringUtil.SameText(arg1.GetString("data_type"), "numeric");
		bool hasSeqDefault = StringUtil.ContainsText(arg1.GetString("column_default"), "nextval(", true);

		if (isNumericType || hasSeqDefault) {
		  // A numeric column is reported as DECIMAL with system type name decimal; a column with
		  // only a nextval default keeps its base type and name.
		  string dataTypeName = isNumericType ? "decimal" : column.GetDataTypeName();
		  int dataType = isNumericType ? ((int)EvdeFen.Sql.DataType.DECIMAL) : column.GetDataType();
		  RecordList<string> dataTypeExtInfo = new RecordList<string>();
		  dataTypeExtInfo.Add("SystemDataType");
		  dataTypeExtInfo.Add(dataTypeName);

          // The rebuilt column copies every base value except the data type, the 0 in the seventh
          // argument, hasSeqDefault in the slot after GetIsKey and the extra info pair
          // SystemDataType plus type name.
          column = new ColumnInfo(column.GetOrdinal(), column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetColumnName(), dataType, 0, column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), hasSeqDefault, column.GetDescription(), column.GetReference(), dataTypeExtInfo);
		}

		return column;
	  }

	  /**
	   * Builds the query that returns the largest value of a column.
	   */
	  protected internal override String GetIdentityValueSql(String arg1, String arg2, String arg3, String arg4) {
		// The column is double-quoted inside MAX but used bare as the alias, so arg1 id gives
		// SELECT MAX("id") AS id FROM followed by the built table name.
		String sql = "SELECT MAX(\"{0}\") AS {1} FROM {2}";
		return StringUtil.Format(sql, new String[] { arg1, arg1, BuildTableName(new SqlTable(arg2, arg3, arg4)) } );
	  }

	  protected internal override ISqlRowMapper CreateBatchLogger() {
		// Reuses the base writer and turns its verbose output off; the cast throws
		// InvalidCastException if the base returns another type.
		CacheTableWriter writer = (CacheTableWriter)base.CreateBatchLogger();
		writer.SetVerbose(false);

		return writer;
	  }

	  protected internal override Object ConvertParameterValue(Object arg1, int arg2, int arg3) {
		// FlexibleDateTime values are converted with the storeGmtDateTime setting before any other
		// check.
		if (arg1 is FlexibleDateTime) {
		  return DataAccessBase2.ReadTimeSpanOrValue((FlexibleDateTime)arg1, this.storeGmtDateTime);
		}

		// For type code 3 a value that is not already bool becomes the result of Object.Equals
		// with boxed int 1, so 1 gives true and 0 gives false.
		if (arg2 == 3 && !(arg1 is bool)) {
		  return ((Object)arg1).Equals(1);
		}

		return arg1;
	  }

	  protected internal override Object ReadValue(System.Data.IDataReader arg1, int arg2, int arg3) {
		// Type code 6 is read through the shared date-time reader with the GMT setting; all other
		// codes use the base reader.
		if (arg3 == 6) {
            return DataAccessBase2.ReadDateTimeValue(arg1, arg2, this.storeGmtDateTime);
		}

		return base.ReadValue(arg1, arg2, arg3);
	  }

	  /// <summary>
	  /// Maps the internal PostgreSQL names int2, int4, int8, float4, float8 and bytea to shared
	  /// type codes before falling back to the base mapping.
	  /// </summary>
	  protected internal override int GetTypeCodeFromName(String arg1) {
		if (StringUtil.MatchesText(arg1, "int2")) {
		  return (int)EvdeFen.Sql.DataType.SMALLINT;
		}
		if (StringUtil.MatchesText(arg1, "int4")) {
            return (int)EvdeFen.Sql.DataType.INTEGER;
		}
		if (StringUtil.MatchesText(arg1, "int8")) {
		  return (int)EvdeFen.Sql.DataType.BIGINT;
		}
		if (StringUtil.MatchesText(arg1, "float4")) {
            return (int)EvdeFen.Sql.DataType.FLOAT;
		}
		if (StringUtil.MatchesText(arg1, "float8")) {
            return (int)EvdeFen.Sql.DataType.DOUBLE;
		}
		if (StringUtil.MatchesText(arg1, "bytea")) {
            return (int)EvdeFen.Sql.DataType.BINARY;
		}
		return base.GetTypeCodeFromName(arg1);
	  }

        /// <summary>
        /// Each entry pairs a PostgreSQL type name with a shared type code stored in maxLength and
        /// a size in precision; typeName has {0} and {1} placeholders only where formatPattern
        /// names values, such as length for varchar and precision, scale for decimal.
        /// </summary>
        protected internal override ValueList CreateTypeMap() {
            ValueList list = new ValueList();

            list.Add(new ProviderOptions { catalogName = "varchar", maxLength = (int)EvdeFen.Sql.DataType.VARCHAR, precision = 4000, typeName = "varchar({0})", formatPattern = "length", defaultValue = "VARCHAR", isNullable = false, isSearchable = true, schemaName = null, mappedName = null });
            list.Add(new ProviderOptions { catalogName = "text", maxLength = (int)EvdeFen.Sql.DataType.VARCHAR, precision = int.MaxValue, typeName = "text", formatPattern = null, defaultValue = "VARCHAR", isNullable = true, isSearchable = true, schemaName = null, mappedName = null });
            list.Add(new ProviderOptions { catalogName = "boolean", maxLength = (int)EvdeFen.Sql.DataType.BOOLEAN, precision = 5, typeName = "boolean", formatPattern = null, defaultValue = "BIT", isNullable = true, isSearchable = true, schemaName = null, mappedName = null });
            list.Add(new ProviderOptions { catalogName = "bytea", maxLength = (int)EvdeFen.Sql.DataType.BINARY, precision = int.MaxValue, typeName = "bytea", formatPattern = null, defaultValue = "BINARY", isNullable = true, isSearchable = true, schemaName = null, mappedName = null });
            list.Add(new ProviderOptions { catalogName = "bigint", maxLength = (int)EvdeFen.Sql.DataType.BIGINT, precision = 19, typeName = "bigint", formatPattern = null, defaultValue = "BIGINT", isNullable = true, isSearchable = true, schemaName = null, mappedName = null });
            list.Add(new ProviderOptions { catalogName = "integer", maxLength = (int)EvdeFen.Sql.DataType.INTEGER, precision = 10, typeName = "integer", formatPattern = null, defaultValue = "INTEGER", isNullable = true, isSearchable = true, schemaName = null, mappedName = null });
            list.Add(new ProviderOptions { catalogName = "smallint", maxLength = (int)EvdeFen.Sql.DataType.SMALLINT, precision = 5, typeName = "smallint", formatPattern = null, defaultValue = "SMALLINT", isNullable = true, isSearchable = true, schemaName = null, mappedName = null });
            // float appears twice, once for FLOAT with precision 24 and once for DOUBLE with
            // precision 53, so a lookup by name alone matches both entries.
            list.Add(new ProviderOptions { catalogName = "float", maxLength = (int)EvdeFen.Sql.DataType.FLOAT, precision = 24, typeName = "float({0})", formatPattern = "precision", defaultValue = "FLOAT", isNullable = true, isSearchable = true, schemaName = null, mappedName = null });
            list.Add(new ProviderOptions { catalogName = "float", maxLength = (int)EvdeFen.Sql.DataType.DOUBLE, precision = 53, typeName = "float", formatPattern = null, defaultValue = "DOUBLE", isNullable = true, isSearchable = true, schemaName = null, mappedName = null });
            list.Add(new ProviderOptions { catalogName = "decimal", maxLength = (int)EvdeFen.Sql.DataType.DECIMAL, precision = 31, typeName = "decimal({0}, {1})", formatPattern = "precision, scale", defaultValue = "DECIMAL", isNullable = true, isSearchable = false, schemaName = "31", mappedName = "0" });
            list.Add(new ProviderOptions { catalogName = "date", maxLength = (int)EvdeFen.Sql.DataType.DATE, precision = 3, typeName = "date", formatPattern = null, defaultValue = "DATE", isNullable = true, isSearchable = true, schemaName = null, mappedName = null });
            list.Add(new ProviderOptions { catalogName = "time", maxLength = (int)EvdeFen.Sql.DataType.TIME, precision = 5, typeName = "time", formatPattern = null, defaultValue = "TIME", isNullable = true, isSearchable = true, schemaName = null, mappedName = null });
            list.Add(new ProviderOptions { catalogName = "timestamp", maxLength = (int)EvdeFen.Sql.DataType.TIMESTAMP, precision = 8, typeName = "timestamp", formatPattern = null, defaultValue = "TIMESTAMP", isNullable = true, isSearchable = true, schemaName = null, mappedName = null });

            return list;
        }


        private string BuildUpsertSql(EvdeFen.Sql.SqlTable arg1, EvdeFen.Sql.SqlTable arg2) {
		// Reads the destination's columns, collects every name in order and the zero-based
		// positions of key columns; columns id (key) and name give names [id, name] and positions
		// [0].
		EvdeFen.Sql.ColumnInfo[] columns = this.GetColumns(arg2.GetCatalog(), arg2.GetSchema(), arg2.GetName());

		RecordList<string> columnNames = new RecordList<string>();
		RecordList<int> keyColumnFlags = new RecordList<int>();

		int i = 0, count = columns.Length;
		while (i < count) {
		  EvdeFen.Sql.ColumnInfo column = columns[i];

		  columnNames.Add(column.GetColumnName());

		  if (column.GetIsKey()) {
			keyColumnFlags.Add(i);
		  }

		  i++;
		}

		// The list is copied into an array because BuildUpsert takes an int[] of key positions.
		int[] keyPositions = new int[keyColumnFlags.CountItems()];
		i = 0;
		while (i < keyPositions.Length) {
		  keyPositions[i] = keyColumnFlags.GetAt(i);
		  i++;
		}

		return SqlDialectFactory.BuildUpsert(this.BuildTableName(arg2), this.BuildTableName(arg1), columnNames, keyPositions);
	  }

	  private String BuildUpdateInsertSql(EvdeFen.Sql.SqlTable arg1, EvdeFen.Sql.SqlTable arg2) {
		EvdeFen.Sql.ColumnInfo[] columns = this.GetColumns(arg2.GetCatalog(), arg2.GetSchema(), arg2.GetName());

		// The UPDATE text comes before the INSERT text, so existing rows are refreshed first and
		// the INSERT then adds only rows whose keys are still absent.
		String updSql = this.BuildUpdateSql(columns, arg1, arg2);

		String insSql = this.BuildInsertSql(columns, arg1, arg2);

		String sql = updSql + insSql;

		return sql;
	  }

	  /**
	   * Generates the UPDATE statement.
	   */
	  private String BuildUpdateSql(EvdeFen.Sql.ColumnInfo[] arg1, EvdeFen.Sql.SqlTable arg2, EvdeFen.Sql.SqlTable arg3) {
		// Builds UPDATE dst AS A SET col=B.col for every column, key columns included, FROM src AS
		// B, and joins key columns with AND in the WHERE; for id (key) and name this gives SET
		// "id"=B."id","name"=B."name" ... WHERE A."id"=B."id";
		SqlTextBuilder sqlBuilder = new SqlTextBuilder();

		SqlTextBuilder whereBuilder = new SqlTextBuilder();

		sqlBuilder.Append("UPDATE ").Append(this.BuildTableName(arg3)).Append(" AS A");
		sqlBuilder.Append(" SET ");

		int count = arg1.Length;
		int i = 0;
		while (i < count) {
		  ColumnInfo column = arg1[i];

		  String columnName = column.GetColumnName();

		  // The comma goes before every column except the first, so the SET list has no leading or
		  // trailing comma.
		  if (i != 0) {
			sqlBuilder.Append(",");
		  }

		  sqlBuilder.Append(this.QuoteIdentifier(columnName)).Append("=").Append("B.").Append(this.QuoteIdentifier(columnName));

		  if (column.GetIsKey()) {
			if (whereBuilder.GetLength() > 0) {
			  whereBuilder.Append(" AND ");
			}
			whereBuilder.Append("A.").Append(this.QuoteIdentifier(columnName)).Append("=");
			whereBuilder.Append("B.").Append(this.QuoteIdentifier(columnName));
		  }

		  i++;
		}

		sqlBuilder.Append(" FROM ").Append(this.BuildTableName(arg2)).Append(" AS B");
		sqlBuilder.Append(" WHERE ").Append(whereBuilder.ToString()).Append(";");

		String sql = sqlBuilder.ToString();

		return sql;
	  }

	  /**
	   * Generates the INSERT statement.
	   */
	  private String BuildInsertSql(EvdeFen.Sql.ColumnInfo[] arg1, EvdeFen.Sql.SqlTable arg2, EvdeFen.Sql.SqlTable arg3) {
		// Builds INSERT INTO dst (cols) SELECT cols FROM src WHERE key NOT IN (SELECT key FROM
		// dst), with one NOT IN test per key column joined by AND and no trailing semicolon.
		SqlTextBuilder sqlBuilder = new SqlTextBuilder();

		SqlTextBuilder srcSqlBuilder = new SqlTextBuilder();

		SqlTextBuilder whereBuilder = new SqlTextBuilder();

		sqlBuilder.Append("INSERT INTO ").Append(this.BuildTableName(arg3));
		sqlBuilder.Append(" (");

		srcSqlBuilder.Append("SELECT ");

		int count = arg1.Length;
		int i = 0;
		while (i < count) {
		  ColumnInfo column = arg1[i];

		  String columnName = column.GetColumnName();

		  if (i != 0) {
			// Commas are added to both lists together so the insert columns and the selected
			// columns stay aligned by position.
			sqlBuilder.Append(",");
			srcSqlBuilder.Append(",");
		  }

		  sqlBuilder.Append(this.QuoteIdentifier(columnName));
		  srcSqlBuilder.Append(this.QuoteIdentifier(columnName));

		  if (column.GetIsKey()) {
			if (whereBuilder.GetLength() > 0) {
			  whereBuilder.Append(" AND ");
			}
			whereBuilder.Append(this.QuoteIdentifier(columnName)).Append(" NOT IN ");
			whereBuilder.Append(" (SELECT ").Append(this.QuoteIdentifier(columnName)).Append(" FROM ").Append(this.BuildTableName(arg3)).Append(")");
		  }

		  i++;
		}

		srcSqlBuilder.Append(" FROM ").Append(this.BuildTableName(arg2));
		srcSqlBuilder.Append(" WHERE ").Append(whereBuilder.ToString());

		sqlBuilder.Append(") ");
		sqlBuilder.Append(srcSqlBuilder.ToString());

		String sql = sqlBuilder.ToString();

		return sql;
	  }
	}
}
