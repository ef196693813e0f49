/*
 * Adapts the generic DataAccessBase2 layer to SQLite. It reports one fixed catalog and one schema
 * named after the provider, and reads table, view and column metadata from the connection's
 * GetSchema collections. It also builds SQLite-specific SQL: REPLACE INTO for upserts, CREATE
 * TABLE AS SELECT for empty copies and MAX() for identity values. Before binding, parameter values
 * are adjusted so booleans go in as integers. PrepareUpsertCommand and SetUpsertParameters work as
 * a pair, because the command's parameter SourceColumn names match the DataTable columns that
 * later receive the rows. A nested formatter rewrites INDEXOF calls into INSTR minus one.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// Catalog and schema names are fixed: the catalog is a constant string and the schema is
	/// GetProviderName(). GetCatalogs, GetSchemas, GetCatalogName2 and GetSchemaName2 must
	/// therefore keep returning the same pair.
	/// </summary>
	class SqliteMetaDataProvider : DataAccessBase2 {
		public SqliteMetaDataProvider(IDataConnection connection) : base(connection) {
		}

		/// <summary>
		/// Builds the ResultOptions on the first call and caches it in statementKeywords. Later
		/// calls return that same instance, so a caller that changes its fields changes them for
		/// every later caller.
		/// </summary>
		public override ResultOptions GetTable3() {
			if (this.statementKeywords == null) {
				this.statementKeywords = new ResultOptions();
				this.statementKeywords.isEnabled = false;
				this.statementKeywords.excludedTables = new string[]{ "data source" };
				this.statementKeywords.useNativeTypes = true;
				this.statementKeywords.traceEnabled = true;
			}
			return this.statementKeywords;
		}

		/// <summary>
		/// Reports exactly one catalog, whatever the database holds. Its name must equal what
		/// GetCatalogName2 returns and what GetSchemas accepts.
		/// </summary>
		public override CatalogInfo[] GetCatalogs() {
			this.S();
			this.LogWithLevel("Invoking getCatalogs()", DataAccessBase2.debugLogLevel);
			this.LogWithLevel("Single Catalog:EvdeFen", DataAccessBase2.debugLogLevel);
			return new CatalogInfo[]{ new CatalogInfo("EvdeFen", null) };
		}

		public override SchemaInfo[] GetSchemas(string catalog) {
			this.S();
			this.LogWithLevel(StringUtil.KM("Invoking getSchemas({0})", new string[]{ catalog }), DataAccessBase2.debugLogLevel);
			// A null catalog falls through to the single schema. A catalog that fails the check
			// yields an empty array rather than an error.
			if (catalog != null && !StringUtil.sx(catalog, "EvdeFen")) {
				return new SchemaInfo[0];
			}
			this.LogWithLevel(StringUtil.KM("Single Schema. Catalog:{0}, Schema:{1}", new string[]{ "EvdeFen", this.GetProviderName() }), DataAccessBase2.debugLogLevel);
			return new SchemaInfo[]{ new SchemaInfo("EvdeFen", this.GetProviderName(), null) };
		}

		/// <summary>
		/// Works on a clone, so the caller's ImportOptions keep their flags. When parse flag 1 is
		/// set, match flags 32 and 16 are cleared, with a warning for each one that was set, before
		/// the base mapping runs.
		/// </summary>
		public override AggregateAccumulator MapRow(IResultSet resultSet, SqlTable table, ImportOptions importOptions) {
			ImportOptions options = importOptions.Clone();
			if (options.HasParseFlag(1)) {
				if (options.HasMatchFlag(32)) {
					// -33 is ~32 in two's complement, so only that bit is cleared. For example,
					// MatchFlags 48 becomes 16 here.
					options.MatchFlags &= -33;
					this.T(DataAccessBase2.warningLogLevel, string.Empty, "The column data type alteration is disabled.", null);
				}
				if (options.HasMatchFlag(16)) {
					// -17 is ~16. Continuing the example, 16 becomes 0, and a starting value of 49
					// ends as 1 after both steps.
					options.MatchFlags &= -17;
					this.T(DataAccessBase2.warningLogLevel, string.Empty, "The column size alteration is disabled.", null);
				}
			}
			return base.MapRow(resultSet, table, options);
		}

		/// <summary>
		/// Builds one REPLACE INTO statement with a numbered parameter per column, plus an empty
		/// DataTable with one object column per parameter. In SQLite, REPLACE INTO deletes a row
		/// that conflicts on a unique key and then inserts the new one.
		/// </summary>
		public override DbCommand PrepareUpsertCommand(SqlTable table, ColumnInfo[] columns, out DataTable dataTable) {
			// The SQL text uses the shared rebuildOptions, while parameter names below use a fresh
			// CreateRebuildOptions(). Both must render @p1, @p2… the same way, or the placeholders
			// and the parameters will not match.
			RebuildOptions quoteOptions = this.rebuildOptions;
			StringBuilder columnList = new StringBuilder();
			StringBuilder valueList = new StringBuilder();
			for (int i = 0; i < columns.Length; i++) {
				ColumnInfo columnInfo = columns[i];
				// The separator is added before every entry except the first. With columns a, b, c
				// the lists read a,b,c and the placeholders built from @p1,@p2,@p3.
				if (columnList.Length > 0) {
					columnList.Append(",");
					valueList.Append(",");
				}
				columnList.Append(quoteOptions.QuoteIdentifierWithDot(columnInfo.GetColumnName()));
				// Numbers are 1-based (i + 1), so column i pairs with parameter i + 1. Both loops
				// must walk columns in the same order.
				valueList.Append(new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(quoteOptions));
			}
			string sqlTable = this.BuildTableName(table);
			string text = string.Concat(new string[]{ "REPLACE INTO ", sqlTable, " (", columnList.ToString(), ") VALUES (", valueList.ToString(), ")" });
			RebuildOptions parameterOptions = this.CreateRebuildOptions();
			DbCommand command = this.GetDbConnection().CreateCommand();
			command.CommandText = text;
			// None means results returned by the statement are not written back into the DataTable
			// rows when it is used for an update.
			command.UpdatedRowSource = UpdateRowSource.None;
			dataTable = new DataTable();
			for (int i = 0; i < columns.Length; i++) {
				ColumnInfo columnInfo = columns[i];
				DbParameter dbParameter = command.CreateParameter();
				// SourceColumn ties each parameter to the DataTable column of the same name added
				// below. That link is how row values reach the statement.
				dbParameter.SourceColumn = columnInfo.GetColumnName();
				dbParameter.ParameterName = new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(parameterOptions);
				command.Parameters.Add(dbParameter);
				// Columns are typed object so any value array fits. Their order is the order
				// values must have in each row.
				dataTable.Columns.Add(new DataColumn(columnInfo.GetColumnName(), typeof(object)));
			}
			return command;
		}

		public override void SetUpsertParameters(DataTable table, object[] values) {
			// values must hold one entry per column, in the order the columns were given to
			// PrepareUpsertCommand. DataRowCollection.Add throws when there are more values than
			// columns.
			table.Rows.Add(values);
		}

		/// <summary>
		/// Creates an empty copy of tableSource's columns under the destination name. Each name
		/// part first passes through NormalizeIdentifier, and the returned SqlTable carries those
		/// normalized parts, so callers should use it rather than destinationTable.
		/// </summary>
		public override SqlTable CreateTempTable(SqlTable tableSource, SqlTable destinationTable, bool overWrite) {
			SqlTable newTable = new SqlTable(this.NormalizeIdentifier(destinationTable.GetCatalog()), this.NormalizeIdentifier(destinationTable.GetSchema()), this.NormalizeIdentifier(destinationTable.GetName()));
			string sqlTable = this.BuildTableName(newTable);
			string sqlTable2 = this.BuildTableName(tableSource);
			// With overWrite, any existing destination is dropped first. IF EXISTS keeps the drop
			// from failing when there is none.
			if (overWrite) {
				string sqlTable3 = StringUtil.KM("DROP TABLE IF EXISTS {0};\n", new string[]{ sqlTable });
				this.ExecuteAndClose(new SQLQuery(new SqlParser(sqlTable3, null, StatementType.UNKNOWN), 1), null, 0);
			}
			// CREATE TABLE AS SELECT copies the column names, and WHERE 0 keeps every row out (callers
			// copy the rows they want). An existing destination makes this fail when overWrite is false.
			string sqlTable4 = StringUtil.KM("CREATE TABLE {0} AS SELECT * FROM {1} WHERE 0;", new string[]{ sqlTable, sqlTable2 });
			this.ExecuteAndClose(new SQLQuery(new SqlParser(sqlTable4, null, StatementType.UNKNOWN), 1), null, 0);
			return newTable;
		}

		/// <summary>
		/// tables chooses the schema collection: "Tables" restricted to type TABLE in the fourth
		/// slot, or "Views" with no restriction. catalog and schema are not restrictions here; they
		/// are passed on to GetTablesFromReader.
		/// </summary>
		protected internal override TableInfo[] GetTablesOfType(string catalog, string schema, bool tables) {
			this.S();
			this.LogWithLevel(StringUtil.KM("Invoking getTables({0}, {1})", new string[]{ catalog, schema }), DataAccessBase2.debugLogLevel);
			ResultReader reader;
			if (tables) {
				reader = new ResultReader(this.connection.GetSchema("Tables", new string[]{ null, null, null, "TABLE" }));
			} else {
				reader = new ResultReader(this.connection.GetSchema("Views", new string[]{ null, null, null }));
			}
			return this.GetTablesFromReader(reader, catalog, schema, tables);
		}

		/// <summary>
		/// Runs the base handling first, then adjusts the connection that has just opened.
		/// </summary>
		protected internal override void OnConnectionOpened(DbConnection dbConnection) {
			base.OnConnectionOpened(dbConnection);
			this.ConfigureParseViaFramework(dbConnection);
		}

		/// <summary>
		/// Only the table name restricts the Columns collection. catalog and schema are passed on
		/// to GetColumnsFromReader with an empty list.
		/// </summary>
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
			this.S();
			this.LogWithLevel(StringUtil.KM("Invoking getColumns({0}, {1}, {2})", new string[]{ catalog, schema, table }), DataAccessBase2.debugLogLevel);
			ResultReader reader = new ResultReader(this.connection.GetSchema("Columns", new string[]{ null, null, table }));
			return this.GetColumnsFromReader(reader, new RecordList<string>(), catalog, schema, table);
		}

		/// <summary>
		/// No stored procedures are reported. This method and GetProcedureParameters only log the
		/// call and return empty arrays.
		/// </summary>
		public override SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
			this.S();
			this.LogWithLevel(StringUtil.KM("Invoking getProcedures({0}, {1})", new string[]{ catalog, schema }), DataAccessBase2.debugLogLevel);
			return new SpInfo[0];
		}

		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
			this.S();
			this.LogWithLevel(StringUtil.KM("Invoking getProcedureParameters({0}, {1}, {2})", new string[]{ catalog, schema, procedure }), DataAccessBase2.debugLogLevel);
			return new SpParameterInfo[0];
		}

		/// <summary>
		/// Also serves as the single schema name in GetSchemas and GetSchemaName2.
		/// </summary>
		protected internal override string GetProviderName() {
			return "SQLite";
		}

		protected internal override DialectSupport CreateQueryProcessor(string catalog, string schema, TypedHashtable<string, string> properties) {
			return DialectSupport.n("System.Data.SQLite");
		}

		/// <summary>
		/// The nested visitor extends the base formatter with the INDEXOF rewrite.
		/// </summary>
		protected internal override QueryFormatter CreateSqlModifier() {
			return new SqliteMetaDataProvider.SqliteExpressionVisitor(this, false, false);
		}

		/// <summary>
		/// Every metadata row gets the fixed catalog name, whatever the reader holds, which matches
		/// GetCatalogs.
		/// </summary>
		protected internal override string GetCatalogName2(ResultReader reader) {
			return "EvdeFen";
		}

		/// <summary>
		/// Likewise, every row gets the provider name as its schema, which matches GetSchemas.
		/// </summary>
		protected internal override string GetSchemaName2(ResultReader reader) {
			return this.GetProviderName();
		}

		/// <summary>
		/// Takes the path from "database" and falls back to "datasource" only when "database" is
		/// null. An empty "database" value is not replaced and fails the length check. A
		/// LogException is thrown for a missing path and again when databaseFile.d() returns false.
		/// </summary>
		protected internal override string BuildConnectionString(TypedHashtable<string, string> properties) {
			string text = properties.GetItem("database");
			if (text == null) {
				text = properties.GetItem("datasource");
			}
			if (text == null || text.Length <= 0) {
				throw new LogException("SQLite", "You must provide a value for the database to connect to.");
			}
			LockFile databaseFile = new LockFile(text);
			if (!databaseFile.d()) {
				throw new LogException("SQLite", "The specified database could not be found: " + text + ".");
			}
			// The result holds only the Data Source key. For example, path C:\data\a.db gives
			// "Data Source=C:\data\a.db".
			return new StringBuilder().Append("Data Source=").Append(text).ToString();
		}

		/// <summary>
		/// Turns one row of the Columns schema collection into a ColumnInfo. The type code comes
		/// from data_type through GetTypeCodeFromName. The size argument nests three reads:
		/// datetime_precision outermost, then numeric_precision, then character_maximum_length,
		/// with 2000 as the innermost second argument.
		/// </summary>
		protected internal override ColumnInfo CreateColumnInfo(ResultReader reader, RecordList<string> typeToIncompatibilityReasonsMap, string catalog, string schema, string table) {
			string tableCatalog = reader.o("table_catalog", catalog);
			string tableSchema = reader.o("table_schema", schema);
			string tableName = reader.o("table_name", table);
			string columnName = reader.W("column_name");
			int num = this.GetTypeCodeFromName(reader.W("data_type"));
			int num2 = reader.C("datetime_precision", reader.C("numeric_precision", reader.C("character_maximum_length", 2000)));
			string sustainType = this.GetSearchableFlag(-99, reader.W("data_type"));
			// Extra properties go in as a flat list of name/value pairs: "SystemDataType" followed
			// by the type name for num, then "isSearchable" followed by the GetSearchableFlag
			// result.
			RecordList<string> list = new RecordList<string>();
			list.Add("SystemDataType");
			list.Add(DataAccessBase2.GetTypeNameFromCode(num));
			list.Add("isSearchable");
			list.Add(sustainType);
			return new ColumnInfo(reader.G("ordinal_position"), tableCatalog, tableSchema, tableName, columnName, num, 0, num2, SchemaDefinitions.AdjustPrecision(num, num2), reader.G("numeric_scale"), false, true, false, reader.e("isnullable"), reader.e("ISREADONLY"), reader.e("PRIMARY_KEY"), reader.e("AUTOINCREMENT"), null, null, (IList<string>)list);
		}

		/// <summary>
		/// Reads the identity value as the column's current maximum. For example, column id on
		/// table t gives SELECT MAX(id) AS id FROM followed by the built table name.
		/// </summary>
		protected internal override string GetIdentityValueSql(string column, string catalog, string schema, string table) {
			return StringUtil.KM("SELECT MAX({0}) AS {1} FROM {2}", new string[]{ column, column, this.BuildTableName(new SqlTable(catalog, schema, table)) });
		}

		/// <summary>
		/// Only Boolean is remapped, to Int32; every other DbType passes through. This matches
		/// ConvertParameterValue turning bools into 1 or 0.
		/// </summary>
		protected internal override DbType MapDbType(DbType dbType) {
			if (dbType != DbType.Boolean) {
				return dbType;
			}
			return DbType.Int32;
		}

		/// <summary>
		/// Null is returned as is. A FlexibleDateTime first goes through ReadTimeSpanOrValue with
		/// storeGmtDateTime. A bool becomes 1 or 0 only when dataType is 3: true with dataType 3
		/// gives 1, while true with any other dataType stays a bool.
		/// </summary>
		protected internal override object ConvertParameterValue(object obj, int dataType, int direction) {
			if (obj == null) {
				return null;
			}
			if (obj is FlexibleDateTime) {
				obj = DataAccessBase2.ReadTimeSpanOrValue((FlexibleDateTime)obj, this.storeGmtDateTime);
			}
			if (dataType == 3 && obj is bool) {
				obj = (((bool)obj) ? 1 : 0);
			}
			return obj;
		}

		/// <summary>
		/// The "Verbosity" connection property replaces the info log level when present. If
		/// StringUtil.sv throws LogException while reading it, num keeps infoLogLevel.
		/// </summary>
		protected internal override ISqlRowMapper CreateBatchLogger() {
			string text = this.dataConnection.GetConnectionProperty("Verbosity");
			int num = DataAccessBase2.infoLogLevel;
			if (!StringUtil.Xh(text)) {
				try {
					num = StringUtil.sv(text, num);
				}
				catch (LogException) {
				}
			}
			CacheTableWriter writer = new CacheTableWriter(this, this.dataConnection.GetLogger(), num, 2);
			writer.SetVerbose(false);
			return writer;
		}

		/// <summary>
		/// Each entry pairs a name held in defaultValue with a SQLite type name held in typeName
		/// and catalogName. For example, VARCHAR maps to TEXT; BIT, INTEGER and SMALLINT to INT;
		/// FLOAT, DOUBLE and DECIMAL to REAL; TIME and TIMESTAMP to DATETIME; BINARY and UUID to
		/// BLOB.
		/// </summary>
		protected internal override ValueList CreateTypeMap() {
			ValueList typeMap = new ValueList();
			ProviderOptions textType = new ProviderOptions();
			textType.catalogName = "TEXT";
			textType.maxLength = 16;
			textType.precision = 2147483647;
			textType.typeName = "TEXT";
			textType.formatPattern = null;
			textType.defaultValue = "VARCHAR";
			textType.isNullable = true;
			textType.isSearchable = true;
			textType.schemaName = null;
			textType.mappedName = null;
			typeMap.Add(textType);
			ProviderOptions bitType = new ProviderOptions();
			bitType.catalogName = "INT";
			bitType.maxLength = 3;
			bitType.precision = 10;
			bitType.typeName = "INT";
			bitType.formatPattern = null;
			bitType.defaultValue = "BIT";
			bitType.isNullable = true;
			bitType.isSearchable = true;
			bitType.schemaName = null;
			bitType.mappedName = null;
			typeMap.Add(bitType);
			ProviderOptions binaryType = new ProviderOptions();
			binaryType.catalogName = "BLOB";
			binaryType.maxLength = 1;
			binaryType.precision = 2147483647;
			binaryType.typeName = "BLOB";
			binaryType.formatPattern = null;
			binaryType.defaultValue = "BINARY";
			binaryType.isNullable = true;
			binaryType.isSearchable = true;
			binaryType.schemaName = null;
			binaryType.mappedName = null;
			typeMap.Add(binaryType);
			ProviderOptions bigintType = new ProviderOptions();
			bigintType.catalogName = "BIGINT";
			bigintType.maxLength = 12;
			bigintType.precision = 10;
			bigintType.typeName = "BIGINT";
			bigintType.formatPattern = null;
			bigintType.defaultValue = "BIGINT";
			bigintType.isNullable = true;
			bigintType.isSearchable = true;
			bigintType.schemaName = null;
			bigintType.mappedName = null;
			typeMap.Add(bigintType);
			ProviderOptions integerType = new ProviderOptions();
			integerType.catalogName = "INT";
			integerType.maxLength = 11;
			integerType.precision = 10;
			integerType.typeName = "INT";
			integerType.formatPattern = null;
			integerType.defaultValue = "INTEGER";
			integerType.isNullable = true;
			integerType.isSearchable = true;
			integerType.schemaName = null;
			integerType.mappedName = null;
			typeMap.Add(integerType);
			ProviderOptions smallintType = new ProviderOptions();
			smallintType.catalogName = "INT";
			smallintType.maxLength = 10;
			smallintType.precision = 10;
			smallintType.typeName = "INT";
			smallintType.formatPattern = null;
			smallintType.defaultValue = "SMALLINT";
			smallintType.isNullable = true;
			smallintType.isSearchable = true;
			smallintType.schemaName = null;
			smallintType.mappedName = null;
			typeMap.Add(smallintType);
			ProviderOptions floatType = new ProviderOptions();
			floatType.catalogName = "REAL";
			floatType.maxLength = 15;
			floatType.precision = 53;
			floatType.typeName = "REAL";
			floatType.formatPattern = null;
			floatType.defaultValue = "FLOAT";
			floatType.isNullable = true;
			floatType.isSearchable = true;
			floatType.schemaName = null;
			floatType.mappedName = null;
			typeMap.Add(floatType);
			ProviderOptions doubleType = new ProviderOptions();
			doubleType.catalogName = "REAL";
			doubleType.maxLength = 8;
			doubleType.precision = 53;
			doubleType.typeName = "REAL";
			doubleType.formatPattern = null;
			doubleType.defaultValue = "DOUBLE";
			doubleType.isNullable = true;
			doubleType.isSearchable = true;
			doubleType.schemaName = null;
			doubleType.mappedName = null;
			typeMap.Add(doubleType);
			ProviderOptions decimalType = new ProviderOptions();
			decimalType.catalogName = "REAL";
			decimalType.maxLength = 7;
			decimalType.precision = 53;
			decimalType.typeName = "REAL";
			decimalType.formatPattern = null;
			decimalType.defaultValue = "DECIMAL";
			decimalType.isNullable = true;
			decimalType.isSearchable = true;
			decimalType.schemaName = null;
			decimalType.mappedName = null;
			typeMap.Add(decimalType);
			ProviderOptions dateType = new ProviderOptions();
			dateType.catalogName = "DATE";
			dateType.maxLength = 5;
			dateType.precision = 3;
			dateType.typeName = "DATE";
			dateType.formatPattern = null;
			dateType.defaultValue = "DATE";
			dateType.isNullable = true;
			dateType.isSearchable = true;
			dateType.schemaName = null;
			dateType.mappedName = null;
			typeMap.Add(dateType);
			ProviderOptions timeType = new ProviderOptions();
			timeType.catalogName = "DATETIME";
			timeType.maxLength = 17;
			timeType.precision = 5;
			timeType.typeName = "DATETIME";
			timeType.formatPattern = null;
			timeType.defaultValue = "TIME";
			timeType.isNullable = true;
			timeType.isSearchable = true;
			timeType.schemaName = null;
			timeType.mappedName = null;
			typeMap.Add(timeType);
			ProviderOptions timestampType = new ProviderOptions();
			timestampType.catalogName = "DATETIME";
			timestampType.maxLength = 6;
			timestampType.precision = 8;
			timestampType.typeName = "DATETIME";
			timestampType.formatPattern = null;
			timestampType.defaultValue = "TIMESTAMP";
			timestampType.isNullable = true;
			timestampType.isSearchable = true;
			timestampType.schemaName = null;
			timestampType.mappedName = null;
			typeMap.Add(timestampType);
			// UUID is the only entry whose isNullable and isSearchable are false.
			ProviderOptions uuidType = new ProviderOptions();
			uuidType.catalogName = "BLOB";
			uuidType.maxLength = 9;
			uuidType.precision = 16;
			uuidType.typeName = "BLOB";
			uuidType.formatPattern = null;
			uuidType.defaultValue = "UUID";
			uuidType.isNullable = false;
			uuidType.isSearchable = false;
			uuidType.schemaName = null;
			uuidType.mappedName = null;
			typeMap.Add(uuidType);
			return typeMap;
		}

		/// <summary>
		/// Type names that pass the "blob" check get code 1 before the base mapping is consulted;
		/// all other names go to the base.
		/// </summary>
		protected internal override int GetTypeCodeFromName(string typeName) {
			if (StringUtil.st(typeName, "blob")) {
				return 1;
			}
			return base.GetTypeCodeFromName(typeName);
		}

		/// <summary>
		/// Scans the connection string for a "datasource" or "data source" key. When its value
		/// starts with a backslash, as a UNC path such as \\server\share\a.db does, it sets the
		/// connection's public ParseViaFramework property to true through reflection.
		/// </summary>
		private void ConfigureParseViaFramework(DbConnection dbConnection) {
			DbConnectionStringBuilder dbConnectionStringBuilder = new DbConnectionStringBuilder();
			dbConnectionStringBuilder.ConnectionString = dbConnection.ConnectionString;
			bool flag = false;
			foreach (string text in dbConnectionStringBuilder.Keys) {
				if (StringUtil.sx("datasource", text) || StringUtil.sx("data source", text)) {
					// The as-cast yields null for a value that is not a string, and such a value
					// is skipped.
					string text2 = dbConnectionStringBuilder[text] as string;
					if (text2 != null && text2.StartsWith("\\")) {
						flag = true;
					}
				}
			}
			if (flag) {
				try {
					PropertyInfo property = dbConnection.GetType().GetProperty("ParseViaFramework", BindingFlags.Instance | BindingFlags.Public);
					// A connection type without the property is left unchanged, and any exception
					// from setting it is only logged at debug level, never thrown.
					if (property != null) {
						property.SetValue(dbConnection, true, new object[0]);
					}
				}
				catch (Exception ex) {
					this.LogWithLevel(StringUtil.KM("Setting ParseViaFramework is failed. Error:{0}", new string[]{ StringUtil.qD(ex) }), DataAccessBase2.debugLogLevel);
				}
			}
		}

		/// <summary>
		/// Returns false for a name that StringUtil.Xh rejects. Otherwise it returns true when
		/// either the "sqlite" or the "System.Data.SQLite" check passes.
		/// </summary>
		public static bool IsSqliteConnectionString(string providerName) {
			return !StringUtil.Xh(providerName) && (StringUtil.st(providerName, "sqlite") || StringUtil.st(providerName, "System.Data.SQLite"));
		}

		/// <summary>
		/// Rewrites INDEXOF(...) into INSTR(...) - 1, keeping the alias, parameters and OVER
		/// clause. INSTR in SQLite gives a 1-based position, or 0 when not found, so subtracting
		/// one yields a 0-based result with -1 for not found. For example, INSTR('abc','b') = 2
		/// becomes 1.
		/// </summary>
		private sealed class SqliteExpressionVisitor : QueryFormatter {
			public SqliteExpressionVisitor(DataAccessBase2 provider, bool firstFlag, bool secondFlag) : base(provider, firstFlag, secondFlag) {
			}

			protected override SqlExpression Visit(SqlExpression expression) {
				if (expression is SqlFormulaColumn) {
					SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn) expression;
					if (StringUtil.sx(sqlFormulaColumn.GetColumnName(), "INDEXOF")) {
						SqlFormulaColumn instrColumn = new SqlFormulaColumn("INSTR", sqlFormulaColumn.GetAlias(), sqlFormulaColumn.GetParameters(), sqlFormulaColumn.HasAlias(), sqlFormulaColumn.GetOverClause());
						return new SqlOperationExpression(SqlOperationType.MINUS, instrColumn, new SqlValueExpression(SqlValueType.NUMBER, "1"));
					}
				}
				return base.Visit(expression);
			}

			/// <summary>
			/// The same rewrite for a formula in a column position. It is wrapped in
			/// SqlOperationColumn so the result is still a SqlColumn.
			/// </summary>
			protected override SqlColumn Visit(SqlColumn column) {
				if (column is SqlFormulaColumn) {
					SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn) column;
					if (StringUtil.sx(sqlFormulaColumn.GetColumnName(), "INDEXOF")) {
						SqlFormulaColumn left = new SqlFormulaColumn("INSTR", sqlFormulaColumn.GetAlias(), sqlFormulaColumn.GetParameters(), sqlFormulaColumn.HasAlias(), sqlFormulaColumn.GetOverClause());
						return new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, left, new SqlValueExpression(SqlValueType.NUMBER, "1")));
					}
				}
				return base.Visit(column);
			}
		}
	}
}
