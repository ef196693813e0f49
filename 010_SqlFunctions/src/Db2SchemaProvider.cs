/*
 * Adapts a generic data-access base class to a DB2 connection. It builds the DB2 connection string
 * from a property table and reads metadata about catalogs, schemas, tables, primary keys and
 * columns, either through ADO.NET GetSchema collections or through a query on SYSCAT.COLUMNS. It
 * also converts values on their way to and from the driver. databaseName is set only in Connect
 * and is reported as the single catalog by GetCatalogs, GetSchemas and CreateColumnInfo. Most
 * statement builders upper-case identifiers when the rebuild options say the store keeps them in
 * upper case. MergeTable, CreateTempTable and DropTableIfExists produce DB2 statement text and run
 * it through ExecuteAndClose, and a nested formatter rewrites INDEXOF calls into LOCATE minus one.
 */
using EvdeFen;
using EvdeFen.Sql;
using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace SqlFunctions
{
	internal class Db2SchemaProvider : DataAccessBase2
	{
		/// <summary>
		/// Database name of the open connection; it stays null until Connect has run.
		/// </summary>
		private string databaseName;

		public Db2SchemaProvider(IDataConnection dataConnection) : base(dataConnection)
		{
		}

		/// <summary>
		/// Reads two connection properties into the rebuild options. A value that
		/// StringUtil.ToBoolean cannot convert counts as false, so upper-casing stays off unless
		/// the property is set.
		/// </summary>
		protected internal override RebuildOptions CreateRebuildOptions()
		{
			RebuildOptions result = base.CreateRebuildOptions();
			result.SetStoresLowercaseIdentifiers(StringUtil.ToBoolean(GetConnectionPropertyValue("storeslowercaseidentifiers"), false));
			result.SetStoresUpperCaseIdentifiers(StringUtil.ToBoolean(GetConnectionPropertyValue("storesuppercaseidentifiers"), false));
			return result;
		}

		/// <summary>
		/// Builds the options once and caches them in statementKeywords. Later calls return the
		/// same instance, so the excluded names and the trace flag are applied only on the first
		/// call, and changes a caller makes to it persist.
		/// </summary>
		public override ResultOptions GetTable3()
		{
			ResultOptions result;
			if (statementKeywords == null)
			{
				statementKeywords = base.GetTable3();
				ResultOptions options = statementKeywords;
				string[] array = new string[2];
				array[0] = "database";
				array[1] = "server";
				options.excludedTables = array;
				statementKeywords.traceEnabled = true;
			}
			result = statementKeywords;
			return result;
		}

		public override void Connect()
		{
			// The base call must come first, because the connection whose Database is read next is
			// the one it sets up.
			base.Connect();
			databaseName = connection.Database;
		}

		/// <summary>
		/// Always returns exactly one catalog, named after the connected database, with no further
		/// data.
		/// </summary>
		public override CatalogInfo[] GetCatalogs()
		{
			EnsureConnected();
			LogWithLevel("Invoking getCatalogs()", DataAccessBase2.debugLogLevel);
			LogWithLevel("Single Catalog:" + databaseName, DataAccessBase2.debugLogLevel);
			CatalogInfo[] result = new CatalogInfo[]
			{
				new CatalogInfo(databaseName, null)
			};
			return result;
		}

		public override SchemaInfo[] GetSchemas(string str)
		{
			EnsureConnected();
			// The filter is upper-cased before the comparison below, for example "sample" becomes
			// "SAMPLE".
			str = (rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(str) : str);
			LogWithLevel(StringUtil.Format("Invoking getSchemas({0})", new string[] { str }), DataAccessBase2.debugLogLevel);
			// The argument is compared against the database name, not against schema names. A
			// non-null name that differs gives an empty array, while null lists every schema the
			// provider reports.
			if (str != null && !StringUtil.EqualsIgnoreCase(str, databaseName))
			{
				return new SchemaInfo[0];
			}
			// Each row of the "Schemas" collection becomes one SchemaInfo under databaseName. The
			// "as string" cast yields null for a DBNull TABLE_SCHEMA.
			DataTable schema = connection.GetSchema("Schemas");
			SchemaInfo[] array = new SchemaInfo[schema.Rows.Count];
			for (int i = 0; i < schema.Rows.Count; i++)
			{
				DataRow dataRow = schema.Rows[i];
				array[i] = new SchemaInfo(databaseName, dataRow["TABLE_SCHEMA"] as string, null);
				LogWithLevel(StringUtil.Format("SchemaInfo Catalog:{0}, Schema:{1}", new string[]
				{
					array[i].GetCatalogName(),
					array[i].GetSchemaName()
				}), DataAccessBase2.debugLogLevel);
			}
			LogWithLevel("Success getSchemas. SchemaCount:" + array.Length, DataAccessBase2.debugLogLevel);
			return array;
		}

		/// <summary>
		/// The restrictions are catalog, schema and table, and only the table name passes through
		/// QuoteIfMixedCase. Unlike GetColumns, this method neither calls EnsureConnected nor
		/// upper-cases its arguments.
		/// </summary>
		public override RecordList<string> CreateColumnNameList(string str, string str2, string str3)
		{
			DataTable schema = connection.GetSchema("PrimaryKeys", new String[] {str, str2, QuoteIfMixedCase(str3)});
			return GetPrimaryKeysFromReader(new ResultReader(schema), str, str2, str3);
		}

		/// <summary>
		/// In ADO.NET restriction arrays a null entry means no filter, so every table name matches.
		/// b picks TABLE when true and VIEW when false.
		/// </summary>
		protected internal override TableInfo[] GetTablesOfType(string str, string str2, bool b)
		{
			DataTable schema = connection.GetSchema("Tables", new String[] {str, str2, null, (b ? "TABLE" : "VIEW") });
			return GetTablesFromReader(new ResultReader(schema), str, str2, b);
		}

		public override ColumnInfo[] GetColumns(string str, string str2, string str3)
		{
			EnsureConnected();
			// When the upper-case flag is set, all three names are upper-cased before they are
			// logged and bound.
			str = (rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(str) : str);
			str2 = (rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(str2) : str2);
			str3 = (rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(str3) : str3);
			LogWithLevel(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", new string[]
			{
				str,
				str2,
				str3
			}), DataAccessBase2.debugLogLevel);
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			// The selected columns are the ones CreateColumnInfo reads back: TABSCHEMA, TABNAME,
			// COLNAME, TYPENAME, KEYSEQ, LENGTH, COLNO, SCALE, NULLS and IDENTITY.
			SqlTextBuilder sqlBuilder = new SqlTextBuilder("SELECT TABSCHEMA AS ").Append("TABSCHEMA");
			sqlBuilder.Append(", TABNAME, COLNAME, TYPENAME, KEYSEQ, LENGTH, COLNO, SCALE, NULLS, IDENTITY FROM SYSCAT.COLUMNS WHERE ");
			// The schema predicate is added only for a non-empty schema. Without it the query
			// matches the table name in every schema.
			if (!StringUtil.IsNullOrEmpty(str2))
			{
				queryParameterCollection.Add(new QueryParameter("TABLE_SCHEMA", str2));
				sqlBuilder.Append("TABSCHEMA=").Append("@TABLE_SCHEMA").Append(" AND ");
			}
			// The table name is always bound, even when it is null.
			queryParameterCollection.Add(new QueryParameter("TABLE_NAME", str3));
			// ORDER BY COLNO makes the returned array follow column position, which MergeTable
			// relies on when it records key indexes.
			sqlBuilder.Append("TABNAME=").Append("@TABLE_NAME").Append(" ORDER BY COLNO");
			ResultReader reader = ExecuteDataReader(sqlBuilder.ToString(), queryParameterCollection);
			// The catalog is not part of the query. The catalog on each result comes from
			// databaseName inside CreateColumnInfo.
			return GetColumnsFromReader(reader, null, str, str2, str3);
		}

		/// <summary>
		/// Only ALTER TABLE statements whose action is a rename are handled here. For example,
		/// renaming S.T1 to S.T2 yields "RENAME TABLE &lt;S.T1&gt; TO &lt;S.T2&gt;", each name
		/// built by BuildTableName. Every other statement, including null, goes to the base
		/// builder.
		/// </summary>
		public override string BuildSqlText(SqlStatement sqlStatement)
		{
			string result;
			if (sqlStatement != null && sqlStatement is SqlAlterTableStatement)
			{
				SqlAlterTableStatement sqlAlterTableStatement = (SqlAlterTableStatement)sqlStatement;
				if (sqlAlterTableStatement.GetAlterTableAction() is ReNameTableAction)
				{
					ReNameTableAction reNameTableAction = (ReNameTableAction)sqlAlterTableStatement.GetAlterTableAction();
					result = StringUtil.Format("RENAME TABLE {0} TO {1}", new string[]
					{
						BuildTableName(sqlAlterTableStatement.GetTable()),
						BuildTableName(reNameTableAction.GetNameToTable())
					});
					return result;
				}
			}
			result = base.BuildSqlText(sqlStatement);
			return result;
		}

		public override AggregateAccumulator MapRow(IResultSet iresultSet, SqlTable sqlTable, ImportOptions options)
		{
			// Works on a clone so that the caller's options object keeps its flags.
			ImportOptions options2 = options.Clone();
			if (options2.HasParseFlag(1) && options2.HasMatchFlag(32))
			{
				// ANDing with -33 (that is, ~32) clears only bit 32. For example, flags 37
				// (32+4+1) become 5. This happens only when parse flag 1 is also set.
				options2.MatchFlags &= -33;
				LogEvent(DataAccessBase2.warningLogLevel, "", "The column data type alteration is disabled.", null);
			}
			return base.MapRow(iresultSet, sqlTable, options2);
		}

		/// <summary>
		/// sqlTable2 is the merge target and sqlTable is the source. The column list and key
		/// positions are read from the target, in COLNO order.
		/// </summary>
		public override void MergeTable(SqlTable sqlTable, SqlTable sqlTable2)
		{
			// The exception text names the provider through GetProviderName.
			if (!IsServerVersionSupported())
			{
				string format = "The merge operation is not supported in {0} data base.";
				object[] args = new object[]
				{
					GetProviderName()
				};
				throw new EvdeFenProviderException(ErrorMessages2.FormatMessage(format, args));
			}
			SqlTable table = new SqlTable(NormalizeIdentifier(sqlTable2.GetCatalog()), NormalizeIdentifier(sqlTable2.GetSchema()), NormalizeIdentifier(sqlTable2.GetName()));
			ColumnInfo[] columns = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
			RecordList<string> columnNames = new RecordList<string>();
			RecordList<int> keyIndexes = new RecordList<int>();
			int i = 0;
			int num = columns.Length;
			while (i < num)
			{
				ColumnInfo columnInfo = columns[i];
				columnNames.Add(columnInfo.GetColumnName());
				// Records the position of each key column within the column list, for example keys
				// at COLNO order 0 and 2 give [0, 2].
				if (columnInfo.GetIsKey())
				{
					keyIndexes.Add(i);
				}
				i++;
			}
			int[] array = new int[keyIndexes.CountItems()];
			for (int j = 0; j < array.Length; j++)
			{
				array[j] = keyIndexes.GetAt(j);
			}
			// Target name first, source name second, matching the A and B aliases in
			// BuildMergeSql.
			string text = BuildMergeSql(BuildTableName(table), BuildTableName(sqlTable), columnNames, array);
			ExecuteAndClose(new SQLQuery(new SqlParser(text, null, StatementType.UNKNOWN), 1), null, 0);
		}

		/// <summary>
		/// sqlTable2 names the new table and sqlTable is the model it copies. The returned table
		/// carries the normalized parts of sqlTable2.
		/// </summary>
		public override SqlTable CreateTempTable(SqlTable sqlTable, SqlTable sqlTable2, bool flag)
		{
			SqlTable sqlTable3 = new SqlTable(NormalizeIdentifier(sqlTable2.GetCatalog()), NormalizeIdentifier(sqlTable2.GetSchema()), NormalizeIdentifier(sqlTable2.GetName()));
			// The whole built name is upper-cased, qualifiers included, when the store upper-cases
			// identifiers.
			string catalogedWrappedName = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(BuildTableName(sqlTable3)) : BuildTableName(sqlTable3);
			string catalogedWrappedName2 = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(BuildTableName(sqlTable)) : BuildTableName(sqlTable);
			// With flag set, an existing table of the new name is dropped first. A missing table
			// does not stop the call.
			if (flag)
			{
				DropTableIfExists(sqlTable3);
			}
			// CREATE TABLE ... LIKE copies the model's column definitions, and INCLUDING IDENTITY
			// COLUMN ATTRIBUTES also carries over identity settings.
			ExecuteAndClose(new SQLQuery(new SqlParser(StringUtil.Format("CREATE TABLE {0} LIKE {1} INCLUDING IDENTITY COLUMN ATTRIBUTES", new string[]
			{
				catalogedWrappedName,
				catalogedWrappedName2
			}), null, StatementType.UNKNOWN), 1), null, 0);
			SqlTable result = sqlTable3;
			return result;
		}

		protected internal override string GetProviderName()
		{
			string result = "DB2";
			return result;
		}

		/// <summary>
		/// Ignores its arguments and always returns the dialect for "IBM.Data.DB2".
		/// </summary>
		protected internal override DialectSupport CreateQueryProcessor(string str, string str2, TypedHashtable<string, string> properties)
		{
			DialectSupport result = DialectSupport.FromName("IBM.Data.DB2");
			return result;
		}

		protected internal override QueryFormatter CreateSqlModifier()
		{
			QueryFormatter result = new Db2SchemaProvider.ExpressionRewriter(this, true, true);
			return result;
		}

		/// <summary>
		/// server and port are required, and a missing one throws LogException before anything else
		/// is read. Database, UID and PWD are appended only when non-empty. Values are appended as
		/// given. For example, server "dbhost", port "50000" and user "u" give
		/// "Server=dbhost:50000;UID=u;".
		/// </summary>
		protected internal override string BuildConnectionString(TypedHashtable<string, string> properties)
		{
			SqlTextBuilder builder = new SqlTextBuilder();
			string str = properties.GetItem("server");
			if (str == null || str.Length <= 0)
			{
				throw new LogException("DB2", "You must provide a server to connect.");
			}
			builder.Append("Server=").Append(str).Append(":");
			string text = properties.GetItem("port");
			if (text == null || text.Length <= 0)
			{
				throw new LogException("DB2", "To connect please provide a value for port.");
			}
			builder.Append(text).Append(";");
			string str2 = properties.GetItem("database");
			if (str2 != null && str2.Length > 0)
			{
				builder.Append("Database=").Append(str2).Append(";");
			}
			string str3 = properties.GetItem("user");
			if (str3 != null && str3.Length > 0)
			{
				builder.Append("UID=").Append(str3).Append(";");
			}
			string str4 = properties.GetItem("password");
			if (str4 != null && str4.Length > 0)
			{
				builder.Append("PWD=").Append(str4).Append(";");
			}
			return builder.ToString();
		}

		/// <summary>
		/// Reads one row of the SYSCAT.COLUMNS query from GetColumns. The schema and table fall
		/// back to the arguments when the row has no value for them.
		/// </summary>
		protected internal override ColumnInfo CreateColumnInfo(ResultReader reader, RecordList<string> columns, string str, string str2, string str3)
		{
			string str4 = reader.GetStringOrDefault("tabschema", str2);
			string str5 = reader.GetStringOrDefault("tabname", str3);
			string text = reader.GetString("colname");
			string text2 = reader.GetString("typename");
			string str6 = GetSearchableFlag(-99, text2);
			// Extended properties are stored as alternating key and value entries: isSearchable
			// and its flag, then SystemDataType and the raw DB2 type name.
			RecordList<string> extendedProperties = new RecordList<string>();
			extendedProperties.Add("isSearchable");
			extendedProperties.Add(str6);
			extendedProperties.Add("SystemDataType");
			extendedProperties.Add(text2);
			int num = GetDataTypeCode(text2);
			bool isIdentity = StringUtil.ToBoolean(reader.GetString("identity"), false);
			// A column counts as a key when KEYSEQ is positive. A missing value counts as 0, so
			// the column is not a key.
			bool isKey = reader.GetInt32OrDefault("keyseq", 0) > 0;
			// A missing LENGTH falls back to 2000, and that value also feeds the precision from
			// AdjustPrecision.
			int length = reader.GetInt32OrDefault("length", 2000);
			// The catalog is always databaseName, whatever catalog the caller passed.
			ColumnInfo result = new ColumnInfo(reader.GetInt32("COLNO"), databaseName, str4, str5, text, num, 0, length, SchemaDefinitions.AdjustPrecision(num, length), reader.GetInt32("scale"), false, true, false, StringUtil.ToBoolean(reader.GetString("nulls"), false), false, isKey, isIdentity, null, null, extendedProperties);
			return result;
		}

		/// <summary>
		/// i is the parameter's type code. Date values are converted with the storeGmtDateTime
		/// setting, booleans under code 3 become 1 or 0, and a null under code 1 becomes the
		/// driver's BLOB null. Anything else passes through unchanged.
		/// </summary>
		protected internal override object ConvertParameterValue(object obj, int i, int i2)
		{
			object result;
			if (obj is FlexibleDateTime)
			{
				result = DataAccessBase2.ReadTimeSpanOrValue((FlexibleDateTime)obj, storeGmtDateTime);
			}
			else if (i == 3 && obj is bool)
			{
				result = ((bool)obj) ? 1 : 0;
			}
			else if (obj == null && (i == 1 || i == 1 || i == 1))
			{
				result = GetDb2BlobNull();
			}
			else
			{
				result = obj;
			}
			return result;
		}

		protected internal override object ReadValue(IDataReader reader, int i, int i2)
		{
			object result;
			// GetDataTypeCode maps TIMESTAMP to 6 and BLOB to 1, so those columns take the
			// date/time and byte-array paths here.
			if (i2 == 6)
			{
				result = DataAccessBase2.ReadDateTimeValue(reader, i, storeGmtDateTime);
			}
			else if (i2 == 1 || i2 == 1 || i2 == 1)
			{
				result = ReadBytes(reader, i);
			}
			else
			{
				result = base.ReadValue(reader, i, i2);
			}
			return result;
		}

		/// <summary>
		/// Compares the name against each type name in turn with StringUtil.MatchesIgnoreCase, and
		/// the first match wins. For example, "integer" gives 11 and "DECFLOAT" gives 15. Any
		/// unmatched name, such as "GRAPHIC", falls back to 16, the same code as the character
		/// types.
		/// </summary>
		protected internal int GetDataTypeCode(string str)
		{
			int result;
			if (StringUtil.MatchesIgnoreCase(str, "SMALLINT"))
			{
				result = 10;
			}
			else if (StringUtil.MatchesIgnoreCase(str, "INT") || StringUtil.MatchesIgnoreCase(str, "INTEGER"))
			{
				result = 11;
			}
			else if (StringUtil.MatchesIgnoreCase(str, "BIGINT"))
			{
				result = 12;
			}
			else if (StringUtil.MatchesIgnoreCase(str, "DECIMAL") || StringUtil.MatchesIgnoreCase(str, "NUMERIC"))
			{
				result = 7;
			}
			else if (StringUtil.MatchesIgnoreCase(str, "DOUBLE"))
			{
				result = 8;
			}
			else if (StringUtil.MatchesIgnoreCase(str, "REAL") || StringUtil.MatchesIgnoreCase(str, "FLOAT") || StringUtil.MatchesIgnoreCase(str, "DECFLOAT"))
			{
				result = 15;
			}
			else if (StringUtil.MatchesIgnoreCase(str, "DATE"))
			{
				result = 5;
			}
			else if (StringUtil.MatchesIgnoreCase(str, "TIME"))
			{
				result = 17;
			}
			else if (StringUtil.MatchesIgnoreCase(str, "TIMESTAMP"))
			{
				result = 6;
			}
			else if (StringUtil.MatchesIgnoreCase(str, "CHARACTER") || StringUtil.MatchesIgnoreCase(str, "VARCHAR") || StringUtil.MatchesIgnoreCase(str, "LONG VARCHAR") || StringUtil.MatchesIgnoreCase(str, "CLOB"))
			{
				result = 16;
			}
			else if (StringUtil.MatchesIgnoreCase(str, "BLOB"))
			{
				result = 1;
			}
			else
			{
				result = 16;
			}
			return result;
		}

		/// <summary>
		/// Catalog and schema fall back to the arguments when the row has none, while the procedure
		/// name and type are read as they are.
		/// </summary>
		protected internal override SpInfo CreateSpInfo(ResultReader reader, string str, string str2)
		{
			SpInfo result = new SpInfo(reader.GetStringOrDefault("procedure_catalog", str), reader.GetStringOrDefault("procedure_schema", str2), reader.GetString("procedure_name"), reader.GetString("procedure_type_name"), null, null);
			return result;
		}

		protected internal override SpParameterInfo CreateSpParameterInfo(ResultReader reader, string str, string str2, string str3)
		{
			string text = reader.GetStringOrDefault("procedure_catalog", str);
			string text2 = reader.GetStringOrDefault("procedure_schema", str2);
			string text3 = reader.GetStringOrDefault("procedure_name", str3);
			string text4 = reader.GetString("column_name");
			string text5 = reader.GetString("sql_type_name");
			// The type code comes from the inherited GetTypeCodeFromName, not from
			// GetDataTypeCode, and GetTypeNameFromCode turns it back into a name below.
			int num = GetTypeCodeFromName(text5);
			int length = reader.GetInt32OrDefault("column_size", 2000);
			// A missing column_size counts as 2000 and a missing column_type as 0.
			int parameterType = reader.GetInt32OrDefault("column_type", 0);
			int parameterIndex = reader.GetInt32("ordinal_position");
			// The full name has the form "[DB].[S].[P].[@X]", built from the catalog, schema,
			// procedure and parameter.
			SpParameterInfo result = new SpParameterInfo(parameterIndex, StringUtil.Format("[{0}].[{1}].[{2}].[@{3}]", new string[]
			{
				text,
				text2,
				text3,
				text4
			}), text, text2, text3, text4, parameterType, num, length, SchemaDefinitions.AdjustPrecision(num, length), reader.GetInt32("numeric_scale"), false, false, DataAccessBase2.GetTypeNameFromCode(num), null, null);
			return result;
		}

		/// <summary>
		/// Leaves null or empty names, names already starting with a double quote, and names
		/// already all upper case unchanged, and wraps anything else in double quotes. For example,
		/// "Orders" becomes "\"Orders\"" while "ORDERS" stays as it is.
		/// </summary>
		private string QuoteIfMixedCase(string quotedIdentifier)
		{
			bool isNullOrEmpty = StringUtil.IsNullOrEmpty(quotedIdentifier);
			string result;

			if (isNullOrEmpty || quotedIdentifier.StartsWith("\"") || quotedIdentifier.ToUpper().Equals(quotedIdentifier))
			{
				result = quotedIdentifier;
			}
			else
			{
				result = "\"" + quotedIdentifier + "\"";
			}
			
			return result;
		}

		/// <summary>
		/// str is the column, and str2 to str4 are the table's catalog, schema and name. When the
		/// upper-case flag is set, column "id" on a table gives "SELECT MAX(ID) AS ID FROM
		/// &lt;TABLE&gt;", so the result column carries the column's own name.
		/// </summary>
		protected internal override string GetIdentityValueSql(string str, string str2, string str3, string str4)
		{
			string catalogedWrappedName = BuildTableName(new SqlTable(str2, str3, str4));
			catalogedWrappedName = (rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(catalogedWrappedName) : catalogedWrappedName);
			str = (rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(str) : str);
			string result = StringUtil.Format("SELECT MAX({0}) AS {1} FROM {2}", new string[]
			{
				str,
				str,
				catalogedWrappedName
			});
			return result;
		}

		/// <summary>
		/// Entries are added in a fixed order. CLOB and BLOB each get one entry without a length
		/// and one whose type name takes the length through "({0})". SMALLINT appears twice with
		/// different maxLength and defaultValue.
		/// </summary>
		protected internal override ValueList CreateTypeMap()
		{
			ValueList typeMap = new ValueList();
			ProviderOptions item = new ProviderOptions
			{
				catalogName = "VARCHAR",
				maxLength = 16,
				precision = 4000,
				typeName = "VARCHAR({0})",
				formatPattern = "length",
				defaultValue = "VARCHAR",
				isNullable = false,
				isSearchable = true,
				schemaName = null,
				mappedName = null
			};
			typeMap.Add(item);
			ProviderOptions item2 = new ProviderOptions
			{
				catalogName = "CLOB",
				maxLength = 16,
				precision = 1048576,
				typeName = "CLOB",
				formatPattern = null,
				defaultValue = "VARCHAR",
				isNullable = true,
				isSearchable = true,
				schemaName = null,
				mappedName = null
			};
			typeMap.Add(item2);
			ProviderOptions item3 = new ProviderOptions
			{
				catalogName = "CLOB",
				maxLength = 16,
				precision = 2147483647,
				typeName = "CLOB({0})",
				formatPattern = "length",
				defaultValue = "VARCHAR",
				isNullable = false,
				isSearchable = true,
				schemaName = null,
				mappedName = null
			};
			typeMap.Add(item3);
			ProviderOptions item4 = new ProviderOptions
			{
				catalogName = "SMALLINT",
				maxLength = 3,
				precision = 5,
				typeName = "SMALLINT",
				formatPattern = null,
				defaultValue = "BIT",
				isNullable = true,
				isSearchable = true,
				schemaName = null,
				mappedName = null
			};
			typeMap.Add(item4);
			ProviderOptions item5 = new ProviderOptions
			{
				catalogName = "BLOB",
				maxLength = 1,
				precision = 1048576,
				typeName = "BLOB",
				formatPattern = null,
				defaultValue = "BINARY",
				isNullable = true,
				isSearchable = true,
				schemaName = null,
				mappedName = null
			};
			typeMap.Add(item5);
			ProviderOptions item6 = new ProviderOptions
			{
				catalogName = "BLOB",
				maxLength = 1,
				precision = 2147483647,
				typeName = "BLOB({0})",
				formatPattern = "length",
				defaultValue = "BINARY",
				isNullable = false,
				isSearchable = true,
				schemaName = null,
				mappedName = null
			};
			typeMap.Add(item6);
			ProviderOptions item7 = new ProviderOptions
			{
				catalogName = "BIGINT",
				maxLength = 12,
				precision = 20,
				typeName = "BIGINT",
				formatPattern = null,
				defaultValue = "BIGINT",
				isNullable = true,
				isSearchable = true,
				schemaName = null,
				mappedName = null
			};
			typeMap.Add(item7);
			ProviderOptions item8 = new ProviderOptions
			{
				catalogName = "INT",
				maxLength = 11,
				precision = 10,
				typeName = "INT",
				formatPattern = null,
				defaultValue = "INTEGER",
				isNullable = true,
				isSearchable = true,
				schemaName = null,
				mappedName = null
			};
			typeMap.Add(item8);
			ProviderOptions item9 = new ProviderOptions
			{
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
			};
			typeMap.Add(item9);
			ProviderOptions item10 = new ProviderOptions
			{
				catalogName = "REAL",
				maxLength = 15,
				precision = 24,
				typeName = "REAL",
				formatPattern = null,
				defaultValue = "FLOAT",
				isNullable = true,
				isSearchable = true,
				schemaName = null,
				mappedName = null
			};
			typeMap.Add(item10);
			ProviderOptions item11 = new ProviderOptions
			{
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
			};
			typeMap.Add(item11);
			ProviderOptions item12 = new ProviderOptions
			{
				catalogName = "DECIMAL",
				maxLength = 7,
				precision = 31,
				typeName = "DECIMAL({0}, {1})",
				formatPattern = "precision, scale",
				defaultValue = "DECIMAL",
				isNullable = true,
				isSearchable = false,
				schemaName = "31",
				mappedName = "0"
			};
			typeMap.Add(item12);
			ProviderOptions item13 = new ProviderOptions
			{
				catalogName = "DATE",
				maxLength = 5,
				precision = 10,
				typeName = "DATE",
				formatPattern = null,
				defaultValue = "DATE",
				isNullable = true,
				isSearchable = true,
				schemaName = null,
				mappedName = null
			};
			typeMap.Add(item13);
			ProviderOptions item14 = new ProviderOptions
			{
				catalogName = "TIME",
				maxLength = 17,
				precision = 8,
				typeName = "TIME",
				formatPattern = null,
				defaultValue = "TIME",
				isNullable = true,
				isSearchable = true,
				schemaName = null,
				mappedName = null
			};
			typeMap.Add(item14);
			ProviderOptions item15 = new ProviderOptions
			{
				catalogName = "TIMESTAMP",
				maxLength = 6,
				precision = 32,
				typeName = "TIMESTAMP",
				formatPattern = null,
				defaultValue = "TIMESTAMP",
				isNullable = true,
				isSearchable = true,
				schemaName = null,
				mappedName = null
			};
			typeMap.Add(item15);
			return typeMap;
		}

		/// <summary>
		/// Wraps the DROP in a compound block with a condition handler. The handler for SQLSTATE
		/// '42704' has an empty body, so when the DROP raises that state the block continues
		/// instead of failing, while other errors still end it.
		/// </summary>
		private void DropTableIfExists(SqlTable table)
		{
			string text = BuildTableName(table);
			// Upper-cased under the same rule as CreateTempTable, so the drop targets the name
			// that is created next.
			if (rebuildOptions.GetStoresUpperCaseIdentifiers())
			{
				text = StringUtil.ToUpper(text);
			}
			SqlTextBuilder builder = new SqlTextBuilder();
			builder.Append("BEGIN\n");
			builder.Append("  DECLARE CONTINUE HANDLER FOR SQLSTATE '42704'\n");
			builder.Append("  BEGIN END;\n");
			builder.Append("  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n");
			builder.Append("END\n");
			string text2 = builder.ToString();
			// The table name is placed inside the single-quoted EXECUTE IMMEDIATE text through the
			// {0} placeholder.
			string sql = StringUtil.Format(text2, new string[]
			{
				text
			});
			SQLQuery query = new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1);
			ExecuteAndClose(query, new QueryParameterCollection(), 0);
		}

		/// <summary>
		/// text is the target (alias A) and text2 the source (alias B). For example, columns ID,
		/// NAME, AGE with key index 0 give "MERGE INTO T A USING S B ON (A.ID=B.ID) WHEN MATCHED
		/// THEN UPDATE SET A.NAME=B.NAME,A.AGE=B.AGE WHEN NOT MATCHED THEN INSERT (ID,NAME,AGE)
		/// VALUES (B.ID,B.NAME,B.AGE)", with each column passed through QuoteIdentifier.
		/// </summary>
		private string BuildMergeSql(string text, string text2, RecordList<string> columnNames, int[] ints)
		{
			SqlTextBuilder onClause = new SqlTextBuilder();
			SqlTextBuilder setClause = new SqlTextBuilder();
			SqlTextBuilder insertColumns = new SqlTextBuilder();
			SqlTextBuilder insertValues = new SqlTextBuilder();
			text = (rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(text) : text);
			text2 = (rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(text2) : text2);
			for (int i = 0; i < columnNames.CountItems(); i++)
			{
				string text3 = columnNames.GetAt(i);
				text3 = (rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(text3) : text3);
				// The separator is added only after the first entry, so no list starts with a
				// comma.
				if (insertColumns.GetLength() > 0)
				{
					insertColumns.Append(",");
				}
				insertColumns.Append(QuoteIdentifier(text3));
				// A key column goes into the ON condition and every other column into the SET
				// list. Every column, key or not, goes into both INSERT lists.
				bool flag = false;
				for (int j = 0; j < ints.Length; j++)
				{
					if (ints[j] == i)
					{
						flag = true;
						if (onClause.GetLength() > 0)
						{
							onClause.Append(" AND ");
						}
						onClause.Append("A.").Append(QuoteIdentifier(text3)).Append("=B.").Append(QuoteIdentifier(text3));
						break;
					}
				}
				if (!flag)
				{
					if (setClause.GetLength() > 0)
					{
						setClause.Append(",");
					}
					setClause.Append("A.").Append(QuoteIdentifier(text3)).Append("=B.").Append(QuoteIdentifier(text3));
				}
				if (insertValues.GetLength() > 0)
				{
					insertValues.Append(",");
				}
				insertValues.Append("B.").Append(QuoteIdentifier(text3));
			}
			// When every column is a key, setClause is empty and the WHEN MATCHED branch is left
			// out. An empty key array leaves the ON parentheses empty.
			string result = "MERGE INTO " + text + " A USING " + text2 + " B ON (" + onClause.ToString() + ")" + ((setClause.GetLength() > 0) ? (" WHEN MATCHED THEN UPDATE SET " + setClause.ToString()) : "") + " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ")";
			return result;
		}

		/// <summary>
		/// Finds DB2Blob.Null by reflection in the assembly that defines the connection's type, so
		/// no compile-time reference to the driver is needed. The result is cached in a static
		/// field shared by all instances. Before the cache is filled and with no connection, it
		/// returns null.
		/// </summary>
		private object GetDb2BlobNull()
		{
			object result;
			if (db2BlobNull == null && connection != null)
			{
				try
				{
					// Any failure in the lookup, such as a missing type or field, is logged and
					// rethrown as a plain Exception.
					db2BlobNull = connection.GetType().Assembly.GetType("IBM.Data.DB2Types.DB2Blob").GetField("Null").GetValue(null);
				}
				catch (Exception)
				{
					LogWithLevel("Getting the DB2 Binrary Null object is failed.", DataAccessBase2.infoLogLevel);
					throw new Exception("Getting the DB2 Binrary Null object is failed.");
				}
				result = db2BlobNull;
			}
			else
			{
				result = db2BlobNull;
			}
			return result;
		}

		/// <summary>
		/// Returns true for "db2" or "IBM.Data.DB2" under StringUtil.MatchesIgnoreCase, and false
		/// for null or empty input.
		/// </summary>
		public static bool IsDb2Provider(string str)
		{
			bool result = !StringUtil.IsNullOrEmpty(str) && (StringUtil.MatchesIgnoreCase(str, "db2") || StringUtil.MatchesIgnoreCase(str, "IBM.Data.DB2"));
			return result;
		}

		private static object db2BlobNull = null;

		/// <summary>
		/// Rewrites INDEXOF(source, search) into LOCATE(search, source) - 1. DB2's LOCATE returns a
		/// 1-based position and 0 when nothing is found, so for example INDEXOF('abc','b') becomes
		/// LOCATE('b','abc') - 1 = 1, and a miss gives -1. The two overrides cover INDEXOF used as
		/// an expression and as a select column.
		/// </summary>
		private sealed class ExpressionRewriter : QueryFormatter
		{
			public ExpressionRewriter(DataAccessBase2 dataAccess, bool arg, bool arg2) : base(dataAccess, arg, arg2)
			{
			}

			protected override SqlExpression Visit(SqlExpression sqlExpression)
			{
				SqlExpression result;
				if (sqlExpression is SqlFormulaColumn)
				{
					SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)sqlExpression;
					if (StringUtil.EqualsIgnoreCase(sqlFormulaColumn.GetColumnName(), "INDEXOF"))
					{
						SqlCollection<SqlExpression> parameters = sqlFormulaColumn.GetParameters();
						// Assumes at least two parameters. The swap changes the original parameter
						// collection, which the new LOCATE node then reuses.
						SqlExpression sqlExpression2 = parameters.Get(0);
						SqlExpression sqlExpression3 = parameters.Get(1);
						parameters.Set(0, sqlExpression3);
						parameters.Set(1, sqlExpression2);
						SqlFormulaColumn locate = new SqlFormulaColumn("LOCATE", sqlFormulaColumn.GetAlias(), parameters, sqlFormulaColumn.HasAlias(), sqlFormulaColumn.GetOverClause());
						// The alias, alias flag and OVER clause of the original call carry over to
						// LOCATE.
						result = new SqlOperationExpression(SqlOperationType.MINUS, locate, new SqlValueExpression(SqlValueType.NUMBER, "1"));
						return result;
					}
				}
				result = base.Visit(sqlExpression);
				return result;
			}

			protected override SqlColumn Visit(SqlColumn sqlColumn)
			{
				SqlColumn result;
				if (sqlColumn is SqlFormulaColumn)
				{
					SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)sqlColumn;
					if (StringUtil.EqualsIgnoreCase(sqlFormulaColumn.GetColumnName(), "INDEXOF"))
					{
						SqlCollection<SqlExpression> parameters = sqlFormulaColumn.GetParameters();
						SqlExpression sqlExpression = parameters.Get(0);
						SqlExpression sqlExpression2 = parameters.Get(1);
						parameters.Set(0, sqlExpression2);
						parameters.Set(1, sqlExpression);
						SqlFormulaColumn locate = new SqlFormulaColumn("LOCATE", sqlFormulaColumn.GetAlias(), parameters, sqlFormulaColumn.HasAlias(), sqlFormulaColumn.GetOverClause());
						// In column position the subtraction is wrapped in SqlOperationColumn so
						// that the result is still a SqlColumn.
						result = new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, locate, new SqlValueExpression(SqlValueType.NUMBER, "1")));
						return result;
					}
				}
				result = base.Visit(sqlColumn);
				return result;
			}
		}
	}


}
