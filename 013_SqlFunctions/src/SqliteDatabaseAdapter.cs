namespace SqlFunctions
{
	internal class SqliteDatabaseAdapter : DataAccessBase3
	{
		public SqliteDatabaseAdapter(EvdeFen.Sql.IDataConnection connection): base(connection)
		{
		}
		
		/// <summary>
		/// Null means the prefix has not been derived yet; NormalizeParameterName fills it on first
		/// use and keeps it for this instance.
		/// </summary>
		private string parameterPrefix = null;

		
		/// <summary>
		/// Builds the option object once and reuses it on later calls; it tells the base layer not
		/// to open more than one connection at a time.
		/// </summary>
		public override EvdeFen.Sql.DbOption GetDbOption()
		{
			if (CachedDbOption == null)
			{
				CachedDbOption = new EvdeFen.Sql.DbOption(new EvdeFen.Sql.DbOptionBuilder());
				CachedDbOption.AllowMultipleConnections = false;
			}
			return CachedDbOption;
		}
		

		public override ConnectionSettings GetProcessorOptions()
		{
			// Keeps the base settings but leaves the "data source" property out of them.
			ProcessorOptions = base.GetProcessorOptions();
			ProcessorOptions.ExcludedProperties = new string[] { "data source" };
			return ProcessorOptions;
		}
		

		public override void Connect()
		{
			base.Connect();
			this.ExecuteAndClose(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser("PRAGMA journal_mode = OFF;", (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), new EvdeFen.Sql.QueryParameterCollection(), 0);
			this.ExecuteAndClose(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser("PRAGMA synchronous = OFF;", (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), new EvdeFen.Sql.QueryParameterCollection(), 0);
			this.ExecuteAndClose(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser("PRAGMA auto_vacuum = 1;", (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), new EvdeFen.Sql.QueryParameterCollection(), 0);
			this.ExecuteAndClose(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser("PRAGMA count_changes = 0;", (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), new EvdeFen.Sql.QueryParameterCollection(), 0);
		}
		

		public override string[] GetCatalogs()
		{
			// A single fixed catalog is reported whatever the database holds; GetSchemas and
			// ReadCatalogName use the same name.
			this.EnsureOpened();
			LogMessage("Invoking getCatalogs()", DataAccessBase3.InfoLogLevel);
			LogMessage("Single Catalog:CData", DataAccessBase3.InfoLogLevel);
			return new string[] { "CData" };
		}
		

		public override System.Data.Common.DbCommand PrepareUpsertCommand(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns, out System.Data.DataTable dataTable)
		{
			// Column names are quoted with the current options, but the parameter objects below
			// get their names from freshly created options.
			EvdeFen.Sql.RebuildOptions options = CurrentRebuildOptions;
			TextBuilder columnList = new TextBuilder();
			TextBuilder valueList = new TextBuilder();
			for (int i = 0; i < columns.Length; i++)
			{
				EvdeFen.Sql.ColumnInfo column = columns[i];
				if (columnList.GetLength() > 0)
				{
					columnList.Append(",");
					valueList.Append(",");
				}
				columnList.Append(options.QuoteIdentifierWithDot(column.GetColumnAlias()));
				// Placeholder i+1 pairs with column i. For columns a and b, the statement comes
				// out as REPLACE INTO <table> (a,b) VALUES (...), with the values built from @p1
				// and @p2.
				valueList.Append(new EvdeFen.Sql.SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(options));
			}
			string tableSql = BuildTableSql(table);
			// In SQLite, REPLACE INTO deletes any row that clashes on a unique key and then
			// inserts, so it works as an upsert.
			string sql = "REPLACE INTO " + tableSql + " (" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ")";
			EvdeFen.Sql.RebuildOptions parameterOptions = CreateRebuildOptions();
			System.Data.Common.DbCommand command = this.GetConnection().CreateCommand();
			command.CommandText = sql;
			command.UpdatedRowSource = System.Data.UpdateRowSource.None;
			dataTable = new System.Data.DataTable();
			for (int i = 0; i < columns.Length; i++)
			{
				EvdeFen.Sql.ColumnInfo column = columns[i];
				System.Data.Common.DbParameter parameter = command.CreateParameter();
				// SourceColumn ties each parameter to the DataTable column of the same alias. The
				// columns are added in the same order as the parameters and typed as object, so
				// any value type is accepted.
				parameter.SourceColumn = column.GetColumnAlias();
				parameter.ParameterName = new EvdeFen.Sql.SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(parameterOptions);
				command.Parameters.Add(parameter);
				dataTable.Columns.Add(new System.Data.DataColumn(column.GetColumnAlias(), typeof(object)));
			}
			return command;
		}
		

		public override void SetUpsertParameters(System.Data.DataTable dataTable, EvdeFen.Sql.ColumnInfo[] columns, object[] values)
		{
			// Row values are positional, so values must follow the column order given to
			// PrepareUpsertCommand.
			dataTable.Rows.Add(values);
		}
		

		public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
		{
			this.EnsureOpened();
			LogMessage(Utilities.FormatWithArgs("Invoking getSchemas({0})", new string[] { catalog }), DataAccessBase3.InfoLogLevel);
			// A null catalog or a case-insensitive match on the fixed catalog yields one schema
			// named "SQLite"; any other catalog yields an empty array.
			if (catalog == null || Utilities.EqualsIgnoreCase(catalog, "CData"))
			{
				LogMessage(Utilities.FormatWithArgs("Single Schema. Catalog:{0}, Schema:{1}", new string[] { "CData", ProviderName() }), DataAccessBase3.InfoLogLevel);
				return new EvdeFen.Sql.SchemaInfo[] { new EvdeFen.Sql.SchemaInfo("CData", ProviderName(), (PropertyMap)null) };
			}
			return new EvdeFen.Sql.SchemaInfo[0];
		}
		

		protected internal override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, bool includeTables)
		{
			this.EnsureOpened();
			LogMessage(Utilities.FormatWithArgs("Invoking getTables({0}, {1})", new string[] { catalog, schema }), DataAccessBase3.InfoLogLevel);
			// The restriction array holds one null element. The flag picks between the provider's
			// "Tables" and "Views" collections.
			ResultTable result = new ResultTable(Connection.GetSchema(includeTables ? "Tables" : "Views", new string[1]));
			return ReadTables(result, catalog, schema, includeTables);
		}
		

		public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			this.EnsureOpened();
			LogMessage(Utilities.FormatWithArgs("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), DataAccessBase3.InfoLogLevel);
			// The provider's "Columns" collection is filtered by the table as BuildTableSql
			// renders it.
			string[] restrictions = new string[] { BuildTableSql(new EvdeFen.Sql.SqlTable(table)) };
			ResultTable result = new ResultTable(Connection.GetSchema("Columns", restrictions));
			return GetColumnInfos(result, new ItemList<string>(), catalog, schema, table);
		}
		

		public override EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			this.EnsureOpened();
			LogMessage(Utilities.FormatWithArgs("Invoking getProcedures({0}, {1})", new string[] { catalog, schema }), DataAccessBase3.InfoLogLevel);
			// Stored procedures are not offered. This method and GetProcedureParameters always
			// return empty arrays after logging.
			return new EvdeFen.Sql.SpInfo[0];
		}
		

		public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			this.EnsureOpened();
			LogMessage(Utilities.FormatWithArgs("Invoking getProcedureParameters({0}, {1}, {2})", new string[] { catalog, schema, procedure }), DataAccessBase3.InfoLogLevel);
			return new EvdeFen.Sql.SpParameterInfo[0];
		}
		

		public override ResultAccumulator TransferData(EvdeFen.Sql.IResultSet resultSet, EvdeFen.Sql.SqlTable table, ParseOptions parseOptions)
		{
			// Works on a clone so the caller's options stay unchanged.
			ParseOptions options = parseOptions.Clone();
			if (options.HasModeFlag(1))
			{
				if (options.HasOptionFlag(32))
				{
					// -33 is ~32, so only bit 32 is cleared; the -17 below likewise clears only
					// bit 16. Both run only when mode flag 1 is set, and each logs a warning.
					options.OptionFlags &= -33;
					WriteLog(DataAccessBase3.WarningLogLevel, "", "The column data type alteration is disabled.", (string[])null);
				}
				if (options.HasOptionFlag(16))
				{
					options.OptionFlags &= -17;
					WriteLog(DataAccessBase3.WarningLogLevel, "", "The column size alteration is disabled.", (string[])null);
				}
			}
			return base.TransferData(resultSet, table, options);
		}
		

		protected internal override string ProviderName()
		{
			return "SQLite";
		}
		

		protected internal override DataProviderBase CreateQueryProcessor(string providerName, string connectionString, TypedHashtable<string, string> properties)
		{
			// Returns the same provider whatever arguments are passed.
			return DataProviderBase.CreateProvider("Community.CsharpSqlite.SQLiteClient.SqliteConnection");
		}
		

		protected internal override CommandBuilder CreateSqlModifier()
		{
			return new CommandBuilder(this, false, false);
		}
		

		protected internal override string ReadCatalogName(ResultTable result)
		{
			return "CData";
		}
		

		protected internal override string ReadSchemaName(ResultTable result)
		{
			return ProviderName();
		}
		

		protected internal override string BuildConnectionString(TypedHashtable<string, string> properties)
		{
			// "database" takes priority and "datasource" is the fallback. If both are missing or
			// empty, an exception is thrown.
			string database = properties.GetItem("database");
			if (database == null)
			{
				database = properties.GetItem("datasource");
			}
			if (database == null || database.Length == 0)
			{
				throw new DetailedException("SQLite", "You must provide a value for the database to connect to.");
			}
			// The file must already exist; a missing file is an error rather than a new database.
			// For example, database=app.db gives "Data Source=app.db".
			FileHandle file = new FileHandle(database);
			if (!file.IsPresent())
			{
				throw new DetailedException("SQLite", "The specified database could not be found: " + database + ".");
			}
			TextBuilder builder = new TextBuilder();
			builder.Append("Data Source=").Append(database);
			return builder.ToString();
		}
		

		protected internal EvdeFen.Sql.ColumnInfo[] GetColumnInfos(ResultTable result, ItemList<string> pseudoColumns, string catalog, string schema, string table)
		{
			ItemList<EvdeFen.Sql.ColumnInfo> columns = new ItemList<EvdeFen.Sql.ColumnInfo>();
			if (result != null)
			{
				while (result.Read())
				{
					string catalogName = ReadCatalogName(result);
					string schemaName = ReadSchemaName(result);
					string columnName = result.GetString("name");
					// Every column gets type code 16 and size 4000, whatever its declared type.
					// Only the name, cid, notnull and pk fields of each row are read.
					int dataType = 16;
					int columnSize = 4000;
					ItemList<string> extraInfo = new ItemList<string>();
					extraInfo.Add("SystemDataType");
					extraInfo.Add(DataAccessBase3.GetSqlTypeName(dataType));
					EvdeFen.Sql.ColumnInfo column = new EvdeFen.Sql.ColumnInfo(result.GetInt("cid"), catalogName, schemaName, table, columnName, dataType, 0, columnSize, 0, 0, false, true, false, result.GetBool("notnull"), false, result.GetBool("pk"), false, (string)null, (string)null, extraInfo);
					string[] logArgs = new string[] { column.GetColumnName(), column.GetDataTypeName(), column.GetDataType().ToString() };
					LogMessage(Utilities.FormatWithArgs("GetColumnInfosFromResultSet Name:{0}, Type:{1}, TypeCode:{2}", logArgs), DataAccessBase3.InfoLogLevel);
					columns.Add(column);
				}
				result.Reset();
			}
			LogMessage("Success getColumns. columnCount:" + columns.CountItems(), DataAccessBase3.InfoLogLevel);
			return columns.ToArrayOf(typeof(EvdeFen.Sql.ColumnInfo));
		}
		

		protected internal override System.Data.DbType MapDbType(System.Data.DbType dbType)
		{
			// Boolean is sent as Int32; every other type passes through unchanged.
			if (dbType == System.Data.DbType.Boolean)
			{
				return System.Data.DbType.Int32;
			}
			return dbType;
		}
		

		protected internal override object ConvertParameterValue(object value, int typeCode, int mode)
		{
			if (value == null)
			{
				return null;
			}
			// Date values are checked before the type codes, so they are always converted with
			// StoreGmtDateTime, even when typeCode is 17.
			if (value is FlexibleDateTime)
			{
				return DataAccessBase3.GetDateTimeValue((FlexibleDateTime)value, StoreGmtDateTime);
			}
			if (typeCode == 17)
			{
				return value.ToString();
			}
			// A bool with type code 3 becomes 1 or 0. A bool with any other code is returned as it
			// came.
			if (typeCode == 3 && value is bool)
			{
				return (bool)value ? 1 : 0;
			}
			return value;
		}
		

		protected internal override object ReadFieldValue(System.Data.IDataReader reader, int ordinal, int typeCode)
		{
			// Non-null values with type code 6 are read as dates with the same StoreGmtDateTime
			// setting used when writing. Nulls and all other codes go to the base reader.
			if (typeCode == 6 && !reader.IsDBNull(ordinal))
			{
				return DataAccessBase3.ReadDateTimeValue(reader, ordinal, StoreGmtDateTime);
			}
			return base.ReadFieldValue(reader, ordinal, typeCode);
		}
		

		protected internal override string GetIdentityValueSql(string column, string catalog, string schema, string table)
		{
			// The column fills both the MAX argument and the alias. For column id the SQL becomes
			// SELECT MAX(id) AS id FROM <table>.
			string[] args = new string[] { column, column, BuildTableSql(new EvdeFen.Sql.SqlTable(catalog, schema, table)) };
			return Utilities.FormatWithArgs("SELECT MAX({0}) AS {1} FROM {2}", args);
		}
		

		protected internal override QueryOptions CreateTransferHandler()
		{
			TableSyncer syncer = new TableSyncer(this, DataConnection.GetLogger(), 2);
			// The syncer is told to stop using bulk transfer.
			syncer.SetBulkEnabled(false);
			return syncer;
		}
		

		protected internal override string NormalizeParameterName(string name)
		{
			if (parameterPrefix == null)
			{
				// Only the first character of the provider's parameter format is kept. For
				// example, a format that starts with ":" turns name x into ":x", and an empty
				// format leaves names unprefixed.
				string format = QueryProcessor.GetParameterFormat();
				if (!Utilities.IsNullOrEmpty(format))
				{
					parameterPrefix = format.Substring(0, 1);
				}
				else
				{
					parameterPrefix = "";
				}
			}
			return parameterPrefix + name;
		}
		

		protected internal override ItemList<EvdeFen.Sql.MetaInfo> ReadMetaInfos(System.Data.IDataReader reader, EvdeFen.Sql.SqlStatement statement)
		{
			System.Data.DataTable schemaTable = reader.GetSchemaTable();
			int fieldCount = reader.FieldCount;
			ItemList<EvdeFen.Sql.MetaInfo> metaInfos = new ItemList<EvdeFen.Sql.MetaInfo>();
			for (int i = 0; i < fieldCount; i++)
			{
				// Expects the schema table to hold at least one row per field, in field order.
				System.Data.DataRow row = schemaTable.Rows[i];
				System.Type clrType = (System.Type)row["DataType"];
				string catalogName = row["BaseCatalogName"] as string;
				string schemaName = row["BaseSchemaName"] as string;
				string tableName = null;
				// The table is taken from the parsed statement only when its column count equals
				// the reader's field count, so index i points to the same column. Otherwise the
				// provider's TableName is used.
				if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount)
				{
					EvdeFen.Sql.SqlTable resolvedTable = DataAccessBase3.GetResolvedTable(statement, i);
					if (resolvedTable != null)
					{
						tableName = resolvedTable.GetName();
					}
				}
				if (tableName == null)
				{
					tableName = row["TableName"] as string;
				}
				string columnName = row["ColumnName"] as string;
				// Optional schema-table columns are looked up by name before reading. Missing
				// columns fall back to defaults: the loop index for ordinal, 0 for sizes, false
				// for flags, and !isKey for nullability.
				bool isKey = schemaTable.Columns.IndexOf("IsKey") > -1 ? DataAccessBase3.ToBoolOrDefault(row["IsKey"], false) : false;
				int typeCode = GetTypeCodeFromClrType(clrType);
				string typeName = SqlMetadataHelper.MapCodeToTypeName(typeCode);
				// If the reader is an ExtendedDataReader, the declared type name replaces the type
				// worked out from the CLR type. Any size suffix is dropped first, so "VARCHAR(20)"
				// is looked up as "VARCHAR".
				ExtendedDataReader extendedReader = reader as ExtendedDataReader;
				if (extendedReader != null)
				{
					string dataTypeName = extendedReader.GetDataTypeName(i);
					if (dataTypeName.IndexOf("(") >= 0)
					{
						dataTypeName = dataTypeName.Substring(0, dataTypeName.IndexOf("("));
					}
					typeCode = DataAccessBase3.GetTypeCodeByName(dataTypeName);
					typeName = SqlMetadataHelper.MapCodeToTypeName(typeCode);
				}
				ItemList<string> extraInfo = new ItemList<string>();
				extraInfo.Add("SystemDataType");
				extraInfo.Add(typeName);
				int ordinal = schemaTable.Columns.IndexOf("Ordinal") > -1 ? DataAccessBase3.ToIntOrDefault(row["Ordinal"], i) : i;
				int columnSize = schemaTable.Columns.IndexOf("ColumnSize") > -1 ? DataAccessBase3.ToIntOrDefault(row["ColumnSize"], 0) : 0;
				int precision = schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? DataAccessBase3.ToIntOrDefault(row["NumericPrecision"], 0) : 0;
				int scale = schemaTable.Columns.IndexOf("NumericScale") > -1 ? DataAccessBase3.ToIntOrDefault(row["NumericScale"], 0) : 0;
				bool isNullable = schemaTable.Columns.IndexOf("IsNullable") > -1 ? DataAccessBase3.ToBoolOrDefault(row["IsNullable"], !isKey) : !isKey;
				bool isReadOnly = schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? DataAccessBase3.ToBoolOrDefault(row["IsReadOnly"], false) : false;
				bool isAutoIncrement = schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? DataAccessBase3.ToBoolOrDefault(row["IsAutoIncrement"], false) : false;
				metaInfos.Add(new EvdeFen.Sql.MetaInfo(ordinal, catalogName, schemaName, tableName, tableName, columnName, columnName, typeCode, 0, columnSize, precision, scale, false, false, false, isNullable, isReadOnly, isKey, isAutoIncrement, null, null, extraInfo));
			}
			return metaInfos;
		}
		

		protected internal override System.Data.Common.DbDataAdapter CreateDataAdapter()
		{
			return GenericProviderFactory.Instance.CreateDataAdapter();
		}
		

		public static bool ParseDirectionCode(string providerName)
		{
			// Returns false for null or empty input, and true only for "sqlite" or the provider
			// type name used in CreateQueryProcessor.
			return !Utilities.IsNullOrEmpty(providerName) && (Utilities.EqualsInvariant(providerName, "sqlite") || Utilities.EqualsInvariant(providerName, "Community.CsharpSqlite.SQLiteClient.SqliteConnection"));
		}
	}
}
