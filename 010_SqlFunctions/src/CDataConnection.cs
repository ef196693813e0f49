/*
 * Reads database metadata and runs table maintenance for a driver that exposes its catalog through
 * sys_* tables. OpenConnection loads SYS_SQLINFO capability rows into the options held in
 * statementKeywords, and loads sys_tabletypes into the table and view type name arrays; Disconnect
 * clears those arrays. When the caller passes no types, GetTables uses those arrays to filter
 * sys_tables rows. CreateTempTable and MergeTable both fetch the source table's columns through
 * GetColumns and then hand the work to TableSql. Upserts are a pair of calls: PrepareUpsertCommand
 * builds the command and an empty DataTable, and SetUpsertParameters adds rows to that DataTable.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class CDataConnection : DataAccessBase2, ISqlRowMapper {
		/// <summary>
		/// Holds the names that sys_tabletypes lists with type TABLE; viewTypeNames holds those
		/// with type VIEW. Both are null until LoadTableTypes finds at least one such row, and null
		/// again after Disconnect. A null array passed to ReadTables applies no type filter.
		/// </summary>
		private string[] tableTypeNames;
		private string[] viewTypeNames;
		public CDataConnection(IDataConnection conn) : base(conn) {
		}

		/// <summary>
		/// The base open must run first, because both loaders below query the now-open connection.
		/// LoadCapabilities changes the options object returned by GetTable3, and that same object
		/// is stored in statementKeywords.
		/// </summary>
		protected internal override void OpenConnection(bool force) {
			base.OpenConnection(force);
			statementKeywords=this.LoadCapabilities(GetTable3());
			LoadTableTypes();
		}
		/// <summary>
		/// Clearing the cached type names makes the next OpenConnection read them fresh from the
		/// driver.
		/// </summary>
		public override void Disconnect() {
			base.Disconnect();
			viewTypeNames=null;
			tableTypeNames=null;
		}
		public override CatalogInfo[] GetCatalogs() {
			CheckConnection();
			// The alias renames CatalogName to TABLE_CATALOG, the column name the shared reader
			// helper looks up.
			CatalogInfo[] catalogs=GetCatalogsFromReader(this.ExecuteDataReader("SELECT CatalogName as TABLE_CATALOG FROM sys_catalogs",null));
			return catalogs;
		}
		public override SchemaInfo[] GetSchemas(string catalog) {
			CheckConnection();
			// The SQL has no WHERE clause, so any narrowing to the given catalog is left to
			// GetSchemasFromReader.
			SchemaInfo[] schemas=this.GetSchemasFromReader(this.ExecuteDataReader("SELECT SchemaName as TABLE_SCHEMA, CatalogName as TABLE_CATALOG FROM sys_schemas",null) , catalog);
			return schemas;
		}
		public override ColumnInfo[] GetColumns(string catalog , string schema , string table) {
			CheckConnection();
			string format="Invoking getColumns({0}, {1}, {2})" ; ResultReader reader ; ColumnInfo[] columns ; LogWithLevel(StringUtil.Format(format, new string[] { catalog, schema, table }),DataAccessBase2.debugLogLevel);
			// The restriction array follows the ADO.NET GetSchema order of catalog, schema and
			// table, and a null entry places no restriction on that part.
			reader=new ResultReader(connection.GetSchema("Columns", new string[] { catalog, schema, table })); columns=GetColumnsFromReader(reader,new RecordList<string>(),catalog,schema,table);
			return columns;
		}
		public override TableInfo[] GetTables(string catalog , string schema , string table , string[] tableTypes) {
			SqlTextBuilder types ; SqlTextBuilder where ; TableInfo[] tables , views , result ;
			// The type list is built and logged only when the Verbosity connection property equals
			// the debug level number written as text.
			if(StringUtil.EqualsIgnoreCase(StringUtil.IntToString(DataAccessBase2.debugLogLevel),dataConnection.GetConnectionProperty("Verbosity"))) {
				types=new SqlTextBuilder();
				// For tableTypes {"TABLE","VIEW"} this builds "{TABLE, VIEW}". A null or empty
				// array leaves the builder empty.
				if(tableTypes!=null&&tableTypes.Length>0) {
					types.Append("{").Append(tableTypes[0]) ;
					for(int i=1;i<tableTypes.Length;i++) {
						types.Append(", ").Append(tableTypes[i]) ;
					}
					types.Append("}") ;
				} string format="Invoking getTables({0}, {1}, {2})" ; LogWithLevel(StringUtil.Format(format, new string[] { catalog, schema, types.ToString() }),DataAccessBase2.debugLogLevel);
			} where=new SqlTextBuilder() ;
			// The first filter that is present opens with WHERE and each later one is joined with
			// AND. For example, catalog "A" and table "O'Brien" with no schema produce " WHERE
			// CatalogName='A' AND TableName='O''Brien'".
			if(!StringUtil.IsNullOrEmpty(catalog)) {
				where.Append(" WHERE CatalogName='").Append(EscapeLiteral(catalog)).Append("'") ;
			}
			if(!StringUtil.IsNullOrEmpty(schema)) {
				if(where.Length()>0) {
					where.Append(" AND ") ;
				} else {
					where.Append(" WHERE ") ;
				} where.Append("SchemaName='").Append(EscapeLiteral(schema)).Append("'") ;
			}
			if(!StringUtil.IsNullOrEmpty(table)) {
				if(where.Length()>0) {
					where.Append(" AND ") ;
				} else {
					where.Append(" WHERE ") ;
				} where.Append("TableName='").Append(EscapeLiteral(table)).Append("'") ;
			}
			// With no types given, sys_tables is queried twice, once keeping the cached table type
			// names and once keeping the cached view type names, and tables come before views in
			// the result. A non-null empty array goes to the else branch, where ReadTables matches
			// no row and returns an empty result.
			if(tableTypes==null) {
				tables=this.QueryTables("SELECT * FROM sys_tables " + where,tableTypeNames) ; views=this.QueryTables("SELECT * FROM sys_tables " + where,viewTypeNames) ; result=ConcatTables(tables,views);
			} else {
				result=this.QueryTables("SELECT * FROM sys_tables " + where, tableTypes);
			}
			return result;
		}
		/// <summary>
		/// Doubles each single quote so the value stays inside its SQL string literal. Callers
		/// reach this only after an IsNullOrEmpty check.
		/// </summary>
		private static string EscapeLiteral(string value) {
			return value.Replace("'", "''");
		}
		/// <summary>
		/// A non-empty "providername" connection property takes priority over the fixed default
		/// name.
		/// </summary>
		protected internal override string GetProviderName() {
			if(dataConnection!=null) {
				string name=dataConnection.GetConnectionProperty("providername") ; if(!StringUtil.IsNullOrEmpty(name)) {
					return name;
				}
			}
			return "CDataDriver";
		}
		protected internal override string BuildConnectionString(TypedHashtable<string , string> properties) {
			string connectionString=null;
			return connectionString;
		}
		/// <summary>
		/// The dialect is chosen from the provider name alone.
		/// </summary>
		protected internal override DialectSupport CreateQueryProcessor(string providerName , string connectionString , TypedHashtable<string , string> properties) {
			DialectSupport processor=DialectSupport.ForProvider(providerName);
			return processor;
		}
		/// <summary>
		/// Builds one ColumnInfo from the reader's current row, using the same row helper as the
		/// other column lookups.
		/// </summary>
		protected internal override ColumnInfo CreateColumnInfo(ResultReader reader , RecordList<string> extra , string catalog , string schema , string table) {
			ColumnInfo column=this.GetColumnInfoFromRow(reader,extra,catalog,schema,table);
			return column;
		}
		protected internal override QueryFormatter CreateSqlModifier() {
			QueryFormatter formatter=null;
			return formatter;
		}
		/// <summary>
		/// Only FlexibleDateTime values are converted, and storeGmtDateTime decides how. Every
		/// other value is returned unchanged.
		/// </summary>
		protected internal override object ConvertParameterValue(object value , int dataType , int direction) {
			if(value is FlexibleDateTime) {
				value=DataAccessBase2.ReadTimeSpanOrValue((FlexibleDateTime)value,storeGmtDateTime);
			}
			return value;
		}
		/// <summary>
		/// Builds one MetaInfo per result column from the reader's schema table. Optional schema
		/// columns are checked with IndexOf before they are read, and the fallbacks are the loop
		/// index for the ordinal, 0 for size, precision and scale, and false for the flags.
		/// </summary>
		protected internal override RecordList<MetaInfo> BuildMetaInfos(System.Data.IDataReader reader , SqlStatement statement) {
			System.Data.DataTable schemaTable=reader.GetSchemaTable(); int fieldCount=reader.FieldCount; RecordList<MetaInfo> infos=new RecordList<MetaInfo>() ;
			for(int i=0;i<fieldCount;i++) {
				// In ADO.NET, row i of GetSchemaTable describes result column i.
				System.Data.DataRow row=schemaTable.Rows[i] ; string catalog=null ;
				// The DataRow indexer throws for a column the schema table does not have, so an
				// error here leaves catalog null.
				try {
					catalog=row["BaseCatalogName"] as string;
				} catch(Exception) {
				} string schema=row["BaseSchemaName"] as string ; string table=null ; string alias=null ;
				// The parsed statement is used only when its column count equals the reader's
				// field count, so that index i names the same column in both.
				if(statement!=null&&statement.GetColumns()!=null&&statement.GetColumns().Size()==fieldCount) {
					SqlTable sqlTable=DataAccessBase2.GetTableForColumn(statement, i);
					if(sqlTable!=null) {
						table=sqlTable.GetName() ; alias=sqlTable.GetAlias() ;
					}
				}
				// When the statement gives no table, BaseTableName is tried first and then
				// TableName, and the alias is set to the table name.
				if(table==null) {
					try {
						table=row["BaseTableName"] as string;
					} catch {
						try {
							table=row["TableName"] as string;
						} catch {
						}
					} alias=table ;
				} string column=row["ColumnName"] as string ; bool isKey=schemaTable.Columns.IndexOf("IsKey")>-1?DataAccessBase2.ToBoolOrDefault(row["IsKey"],false):false ; int dataType=16 ;
				// Type code 16 is kept when both DataType and DataTypeName are null. Otherwise a
				// non-null DataTypeName is mapped through GetTypeCodeFromName.
				if(System.DBNull.Value.Equals(row["DataType"])) {
					if(System.DBNull.Value.Equals(row["DataTypeName"])) {
						dataType=16;
					} else {
						dataType=GetTypeCodeFromName((string)row["DataTypeName"]);
					}
				} else {
					dataType=StringUtil.ToInt((string)row["CompactDataType"],16);
				}
				// A type code of 9 is reported with the name "UUID", the same name that
				// CreateTypeMap registers. The properties list holds flat name/value pairs, here
				// "SystemDataType" followed by the type name.
				string typeName=SqlSchemaHelper.GetDataTypeName(dataType) ; if(dataType==9) {
					typeName="UUID" ;
				} RecordList<string> properties=new RecordList<string>() ; properties.Add("SystemDataType"); properties.Add(typeName) ; infos.Add(new MetaInfo((schemaTable.Columns.IndexOf("Ordinal")>-1?DataAccessBase2.ToInt32OrDefault(row["Ordinal"],i):i),catalog,schema,table,alias,column,column,dataType,0,(schemaTable.Columns.IndexOf("ColumnSize")>-1?DataAccessBase2.ToInt32OrDefault(row["ColumnSize"],0):0),(schemaTable.Columns.IndexOf("NumericPrecision")>-1?DataAccessBase2.ToInt32OrDefault(row["NumericPrecision"],0):0),(schemaTable.Columns.IndexOf("NumericScale")>-1?DataAccessBase2.ToInt32OrDefault(row["NumericScale"],0):0),false,false,false,(schemaTable.Columns.IndexOf("IsNullable")>-1?DataAccessBase2.ToBoolOrDefault(row["IsNullable"],!isKey):!isKey),(schemaTable.Columns.IndexOf("IsReadOnly")>-1?DataAccessBase2.ToBoolOrDefault(row["IsReadOnly"],false):false),isKey,(schemaTable.Columns.IndexOf("IsAutoIncrement")>-1?DataAccessBase2.ToBoolOrDefault(row["IsAutoIncrement"],false):false),null,null,properties)) ;
			}
			return infos;
		}
		/// <summary>
		/// Works on a clone, so the caller's options are never changed. Each feature the connection
		/// lacks the capability for is turned off in the clone and a warning is logged, and then
		/// the adjusted copy goes to the base mapper.
		/// </summary>
		public override AggregateAccumulator MapRow(IResultSet results , SqlTable table , ImportOptions options) {
			ImportOptions copy=options.Clone() ;
			if(copy.HasParseFlag(1)) {
				if(copy.HasMatchFlag(1)) {
					// Level is forced to 0 only when it is non-zero and SupportsSchemaChanges(6)
					// returns false.
					if(!(copy.Level==0||SupportsSchemaChanges(6))) {
						copy.Level=0 ; LogMessage(DataAccessBase2.warningLogLevel,"","The \'RENAME BACKUP MANAGER\' is disabled, because it requires drop table and rename table capabilities.",new string[] { }) ;
					}
				}
				if(copy.HasMatchFlag(32)) {
					// -33 is the bitwise complement of 32, so this clears only bit 32. For
					// example, MatchFlags 33 becomes 1.
					copy.MatchFlags&=-33 ; LogMessage(DataAccessBase2.warningLogLevel,"","The column data type alteration is disabled.",new string[] { }) ;
				}
			}
			// A ParseFlags value of exactly 1 skips this whole block, so the Timeout inherited
			// from the clone is kept.
			if(copy.ParseFlags>1) {
				if(copy.HasParseFlag(2)) {
					if(copy.HasScanFlag(1)) {
						if(!(copy.Level==0||SupportsSchemaChanges(7))) {
							copy.Level=0 ; LogMessage(DataAccessBase2.warningLogLevel,"","The \'ROWS BACKUP MANAGER\' is disabled, because it requires create table, drop table and rename table capabilities.",new string[] { }) ;
						}
					}
				}
				// useNativeTypes comes from the support_transaction row in LoadCapabilities. When
				// it is set the caller's Timeout is kept; otherwise the timeout is 0.
				if(GetTable3().useNativeTypes) {
					copy.Timeout=options.Timeout;
				} else {
					copy.Timeout=0;
				}
			}
			return base.MapRow(results,table,copy);
		}
		public override SqlTable CreateTempTable(SqlTable source , SqlTable temp , bool dropExisting) {
			// Catalog, schema and name are normalized before any SQL uses them, so the drop and
			// the create target the same identifier.
			SqlTable tempTable=new SqlTable(NormalizeIdentifier(temp.GetCatalog()),NormalizeIdentifier(temp.GetSchema()),NormalizeIdentifier(temp.GetName())) ; if(dropExisting) {
				string fullName=tempTable.GetFullName() ; string sql=StringUtil.Format("DROP TABLE IF EXISTS {0}",fullName) ; SqlParser parser=new SqlParser(sql,null,StatementType.UNKNOWN) ; try {
					// A failed drop is only logged as a warning, and creation still goes ahead.
					ExecuteAndClose(new SQLQuery(parser,1), null,0);
				} catch(Exception ex) {
					string format="Unable to drop the temp table[{0}], error: {1}" ; LogFormatted(DataAccessBase2.warningLogLevel,format, new string[] { fullName, StringUtil.GetErrorMessage(ex) });
				}
			} try {
				// These checks sit inside the try, so their exceptions are also wrapped in the
				// provider error that names the temp table.
				if(!(source!=null&&!StringUtil.IsNullOrEmpty(source.GetName())&&tempTable!=null&&!StringUtil.IsNullOrEmpty(tempTable.GetName()))) {
					throw new Exception("Lack of the original table name or temp table name.");
				} ColumnInfo[] columns=GetColumns(source.GetCatalog(),source.GetSchema(),source.GetName()); if(!(columns!=null&&!(columns.Length<1))) {
					throw new Exception("Lack of the column information.");
				} TableSql.CreateTable(this,tempTable,columns);
			} catch(Exception ex) {
				string provider=this.GetProviderName() ; string format="Failed to create the temp table \'{0}\'. Error message: [{1}]." ; object[] args=new object[2] ; args[0]=tempTable==null?"" :tempTable.GetFullName() ; args[1]=StringUtil.GetErrorMessage(ex) ; throw ErrorMessages2.CreateException(provider,format, args);
			}
			return tempTable;
		}
		public override void MergeTable(SqlTable source , SqlTable temp) {
			// Missing names fail at once with "UNKNOWN" in both table slots, because neither name
			// can be printed.
			ColumnInfo[] columns=null ; Exception error=null ; object[] args ; if(!(source!=null&&!StringUtil.IsNullOrEmpty(source.GetName())&&temp!=null&&!StringUtil.IsNullOrEmpty(temp.GetName()))) {
				string provider=this.GetProviderName() ; string format="Failed to merge temp table \'{0}\' to table \'{1}\'. Error message: [{2}]." ; args=new object[3] ; args[0]="UNKNOWN" ; args[1]="UNKNOWN" ; args[2]="Both the source table name and the temp table name are required.";
				throw ErrorMessages2.CreateException(provider,format, args);
			} SqlTable tempTable=new SqlTable(NormalizeIdentifier(temp.GetCatalog()),NormalizeIdentifier(temp.GetSchema()),NormalizeIdentifier(temp.GetName()));
			try {
				try {
					// A lookup error is only recorded here. The finally block turns both a thrown
					// error and an empty column list into a single merge error.
					columns=GetColumns(source.GetCatalog(),source.GetSchema(),source.GetName());
				} catch(Exception ex) {
					error=ex;
				}
			} finally {
				if(!(columns!=null&&columns.Length!=0)) {
					// The message uses the caught exception's text when there was one, and
					// otherwise the generic reason.
					string reason="Failed to retrieve the source table schema" ; string provider=this.GetProviderName() ; string format="Failed to merge temp table \'{0}\' to table \'{1}\'. Error message: [{2}]." ; args=new object[3] ; args[0]=source.GetFullName() ; args[1]=BuildTableName(tempTable) ; args[2]=error!=null?StringUtil.GetErrorMessage(error):reason;
					throw ErrorMessages2.CreateException(provider,format, args);
				}
			} try {
				// Errors from the merge itself are wrapped in the same message format, carrying
				// the underlying error text.
				TableSql.MergeRows(this,source,columns,tempTable);
			} catch(Exception ex) {
				string provider=this.GetProviderName() ; string format="Failed to merge temp table \'{0}\' to table \'{1}\'. Error message: [{2}]." ; args=new object[3] ; args[0]=source.GetFullName() ; args[1]=BuildTableName(tempTable) ; args[2]=StringUtil.GetErrorMessage(ex);
				throw ErrorMessages2.CreateException(provider,format, args);
			}
		}
		protected internal override ValueList CreateTypeMap() {
			// Starts from the base type map. If the DATATYPES schema lookup throws, the base map
			// is returned unchanged.
			ValueList types = base.CreateTypeMap() ; System.Data.DataTable dataTypes ; try {
				dataTypes=connection.GetSchema("DATATYPES");
			} catch(Exception) {
				return types;
			} RecordList<string> names=new RecordList<string>() ; if(dataTypes!=null) {
				for(int i=0;i<dataTypes.Rows.Count;i++) {
					// The first item of each row is upper-cased, so the "UUID" check below ignores
					// the driver's casing.
					names.Add(((string)dataTypes.Rows[i].ItemArray[0]).ToUpper());
				}
			} if(names.Contains("UUID")) {
				ProviderOptions uuid=new ProviderOptions();
				uuid.catalogName="UUID";
				uuid.maxLength=9;
				uuid.precision=16;
				uuid.typeName="UUID";
				uuid.formatPattern=null;
				uuid.defaultValue="UUID";
				uuid.isNullable=false;
				uuid.isSearchable=false;
				uuid.schemaName=null;
				uuid.mappedName=null; types.Add(uuid);
			}
			return types;
		}
		/// <summary>
		/// Builds "UPSERT INTO table (cols) VALUES (values)" with one parameter per column,
		/// numbered from 1. For columns A and B this gives parameters p1 and p2, rendered by the
		/// rebuild options.
		/// </summary>
		public override System.Data.Common.DbCommand PrepareUpsertCommand(SqlTable table , ColumnInfo[] columns , out System.Data.DataTable data) {
			RebuildOptions options=rebuildOptions ; SqlTextBuilder names=new SqlTextBuilder() ; SqlTextBuilder values=new SqlTextBuilder() ;
			for(int i=0;i<columns.Length;i++) {
				ColumnInfo column=columns[i] ; if(names.Length()>0) {
					names.Append(",") ; values.Append(",") ;
				} names.Append(options.QuoteIdentifierWithDot(column.GetColumnName())) ; values.Append(new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(options)) ;
			} string tableName=BuildTableName(table); string[] parts=new string[7]; parts[0]="UPSERT INTO " ; parts[1]=tableName ; parts[2]=" (" ; parts[3]=names.ToString() ; parts[4]=") VALUES (" ; parts[5]=values.ToString() ; parts[6]=")" ; string sql = string.Concat(parts) ; CreateRebuildOptions() ; System.Data.Common.DbCommand command=base.GetDbConnection().CreateCommand() ; command.CommandText=sql ; command.UpdatedRowSource=UpdateRowSource.None ; data=new System.Data.DataTable() ;
			for(int i=0;i<columns.Length;i++) {
				// Each parameter's SourceColumn is its column name, and the DataTable gets one
				// object column per column in the same order, so the batch binds row values to
				// parameters by name.
				ColumnInfo column=columns[i] ; System.Data.Common.DbParameter parameter=command.CreateParameter() ; parameter.SourceColumn=column.GetColumnName() ; parameter.ParameterName="p" + (i + 1) ; command.Parameters.Add(parameter) ; data.Columns.Add(new System.Data.DataColumn(column.GetColumnName(), typeof(object))) ;
			}
			return command;
		}
		public override void SetUpsertParameters(System.Data.DataTable data , object[] values) {
			// The values must follow the order of the columns passed to PrepareUpsertCommand. Each
			// call adds one row.
			data.Rows.Add(values) ;
		}

		protected internal override ISqlRowMapper CreateBatchLogger() {
			// The log level is the Verbosity property read as a number, and it stays at the info
			// level when the property is empty.
			string verbosity=dataConnection.GetConnectionProperty("Verbosity") ; int level=DataAccessBase2.infoLogLevel ; if(!StringUtil.IsNullOrEmpty(verbosity)) {
				try {
					level=StringUtil.ToInt(verbosity,level);
				} catch(LogException){
				}
			} return new CacheTableWriter(this,dataConnection.GetLogger(),level,this.GetSupportLevel());
		}
		/// <summary>
		/// Reads the NAME and TYPE columns of sys_tabletypes and sorts the names into tables and
		/// views, comparing TYPE case-insensitively. Rows of any other type are ignored. Errors are
		/// logged as warnings and not thrown, so OpenConnection still completes without the type
		/// lists.
		/// </summary>
		private void LoadTableTypes() {
			IDataStatement statement=null ; IResultSet results=null ; try {
				SQLQuery query=new SQLQuery(SqlParser.Parse("SELECT * FROM sys_tabletypes"),1); statement=CreateStatement(query) ; results=ExecuteQuery(statement,new QueryParameterCollection(),0) ; ColumnInfoCollection columns=new ColumnInfoCollection(results.GetMetadata()) ; int nameIndex=columns.FindOrdinal("NAME",null) ; int typeIndex=columns.FindOrdinal("TYPE",null) ; if(nameIndex> -1&&typeIndex> -1) {
					ValueList tables=new ValueList(); ValueList views=new ValueList() ;
					while(results.Next()) {
						string name=(string)results.GetValue(nameIndex,16) ; string type=(string)results.GetValue(typeIndex,16) ; if(StringUtil.EqualsIgnoreCase("TABLE",type)) {
							tables.Add(name);
						} else if(StringUtil.EqualsIgnoreCase("VIEW",type)) {
							views.Add(name);
						}
					} if(tables.Count()>0||views.Count()>0) {
						// The cached arrays are replaced only when at least one table or view was
						// found, so an empty result leaves them as they were.
						tableTypeNames=(string[])tables.ToArray(typeof(string)) ; viewTypeNames=(string[])views.ToArray(typeof(string));
					}
				}
			} catch(Exception ex) {
				string format="Unable to get the tabletypes from the cdata driver. Error: {0}" ; LogFormatted(DataAccessBase2.warningLogLevel,format, new string[] { ex.Message });
			} finally {
				// The results and the statement are closed in separate guarded blocks, so a
				// failure closing one does not stop the other from closing.
				try {
					if(results!=null) {
						results.Close();
					}
				} catch(Exception) {
				} try {
					if(statement!=null) {
						statement.Close();
					}
				} catch(Exception) {
				}
			}
		}
		private int GetSupportLevel() {
			// The checks run in order and the first match wins: SupportsDataChanges(16) gives 1,
			// otherwise SupportsDataChanges(8) gives 2, and otherwise the level is 3.
			int level=3 ; if(this.SupportsDataChanges(16)) {
				level=1;
			} else if(this.SupportsDataChanges(8)) {
				level=2;
			}
			return level;
		}
		private ResultOptions LoadCapabilities(ResultOptions options) {
			IDataStatement statement=null ; IResultSet results=null ; try {
				// Each SYS_SQLINFO row whose NAME matches a known key, in any case, sets one
				// options field. Rows with a null VALUE or an unknown name are skipped, and if a
				// name repeats, its later row overwrites the earlier one.
				SQLQuery query=new SQLQuery(SqlParser.Parse("SELECT * FROM SYS_SQLINFO"),1); statement=CreateStatement(query) ; results=ExecuteQuery(statement,new QueryParameterCollection(),0) ; ColumnInfoCollection columns=new ColumnInfoCollection(results.GetMetadata()) ; int nameIndex=columns.FindOrdinal("NAME",null) ; int valueIndex=columns.FindOrdinal("VALUE",null) ; if(nameIndex> -1&&valueIndex> -1) {
					while(results.Next()) {
						string name=(string)results.GetValue(nameIndex,16) ; string value=(string)results.GetValue(valueIndex,16) ; if(value!=null) {
							if(StringUtil.EqualsIgnoreCase("support_transaction",name)) {
								// Yes/no and true/false values are compared case-insensitively,
								// and any other text sets the field to false.
								options.useNativeTypes=StringUtil.EqualsIgnoreCase(value,"YES");
							} else if(StringUtil.EqualsIgnoreCase("sql_cap",name)) {
								// List-valued keys are split on commas into arrays.
								options.filters=StringUtil.Split(value,true,',');
							} else if(StringUtil.EqualsIgnoreCase("merge_always",name)) {
								options.includeViews=StringUtil.EqualsIgnoreCase(value,"true");
							} else if(StringUtil.EqualsIgnoreCase("supports_multiple_catalogs",name)) {
								options.caseSensitive=StringUtil.EqualsIgnoreCase(value,"YES");
							} else if(StringUtil.EqualsIgnoreCase("supports_multiple_schemas",name)) {
								options.returnNulls=StringUtil.EqualsIgnoreCase(value,"YES");
							} else if(StringUtil.EqualsIgnoreCase("replication_skip_tables",name)) {
								options.schemas=StringUtil.Split(value,true,',');
							} else if(StringUtil.EqualsIgnoreCase("replication_min_date_query",name)) {
								options.catalog=value;
							} else if(StringUtil.EqualsIgnoreCase("replication_min_function",name)) {
								options.authScope=value;
							} else if(StringUtil.EqualsIgnoreCase("replication_start_date",name)) {
								options.description=value;
							} else if(StringUtil.EqualsIgnoreCase("replication_max_date_query",name)) {
								options.authToken=value;
							} else if(StringUtil.EqualsIgnoreCase("replication_max_function",name)) {
								options.domain=value;
							} else if(StringUtil.EqualsIgnoreCase("ignore_intervals_on_initial_replicate",name)) {
								options.keywords=StringUtil.Split(value,true,',');
							} else if(StringUtil.EqualsIgnoreCase("checkcache_use_parentid",name)) {
								options.quoteIdentifiers=StringUtil.EqualsIgnoreCase(value,"true");
							} else if(StringUtil.EqualsIgnoreCase("replication_timecheck_columns",name)) {
								options.tableTypes=StringUtil.Split(value,true,',');
							}
						}
					}
				}
			} catch(Exception ex) {
				// A failed capability query only logs a warning, so any fields not yet set keep
				// their previous values.
				string format="Unable to get the capabilities from the cdata driver. Error: {0}" ; LogFormatted(DataAccessBase2.warningLogLevel,format, new string[] { ex.Message });
			} finally {
				try {
					if(results!=null) {
						results.Close();
					}
				} catch(Exception) {
				} try {
					if(statement!=null) {
						statement.Close();
					}
				} catch(Exception) {
				}
			} options.skipDefaults=true ; options.excludedTables=ReadKeyProperties(this) ; options.showHidden=true ;
			return options;
		}
		/// <summary>
		/// Reads the Value column of the first KEY_PROPERTIES row and returns its comma-separated
		/// parts. A failed query returns an empty array.
		/// </summary>
		private string[] ReadKeyProperties(IDataAccess access) {
			IDataStatement statement = null;
			EvdeFen.Sql.IResultSet results = null;
			string value = null;
			string[] keys;
			try
			{
				statement = access.CreateStatement(new SQLQuery(SqlParser.Parse("SELECT Name, Value FROM sys_sqlinfo WHERE Name = \'KEY_PROPERTIES\'"), 1));
				results = access.ExecuteQuery(statement, new QueryParameterCollection(), 0);
				if (results.Next())
				{
					// Index 1 is Value, the second of the two selected columns.
					value = (string)results.GetValue(1);
				}
			}
			catch (Exception ex)
			{
				string format = "Executing \"SELECT * FROM sys_sqlinfo WHERE Name = \'KEY_PROPERTIES\'\" query is failed. Error: {0}";
				this.LogMessage(2, "", format, new string[] { StringUtil.GetErrorMessage(ex) });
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
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			keys = StringUtil.Split(StringUtil.Trim(value), true, ",");
			if (keys != null && keys.Length != 0)
			{
				return keys;
			}
			return new string[0];
		}

		/// <summary>
		/// Runs one sys_tables query and maps its rows through ReadTables. Errors are not caught
		/// here, so they reach GetTables' caller, while the finally block still closes the results
		/// and then the statement.
		/// </summary>
		private TableInfo[] QueryTables(string sql, string[] types) {
			IDataStatement statement = null ; IResultSet results=null ; try {
				statement=CreateStatement(new SQLQuery(new SqlParser(sql,null,StatementType.SELECT),1)) ; results=ExecuteQuery(statement,new QueryParameterCollection(),0) ; TableInfo[] tables=ReadTables(results,types) ; LogWithLevel("Success getTables. tableCount:" + tables.Length,DataAccessBase2.debugLogLevel);
				return tables;
			} finally {
				if(results!=null) {
					results.Close();
				} if(statement!=null) {
					statement.Close();
				}
			}
		}
		private TableInfo[] ReadTables(IResultSet results , string[] types) {
			RecordList<TableInfo> tables=new RecordList<TableInfo>() ; if(results!=null) {
				// Finds the five known columns by case-insensitive name. Every other column's name
				// and position are kept so its value can be attached to each table.
				ColumnInfo[] columns=results.GetMetadata() ; int catalogIndex=-1 ; int schemaIndex=-1 ; int nameIndex=-1 ; int typeIndex=-1 ; int descriptionIndex=-1 ; RecordList<string> extraNames=new RecordList<string>() ; RecordList<int> extraIndexes=new RecordList<int>() ; if(columns!=null) {
					for(int i=0;i<columns.Length;i++) {
						ColumnInfo column=columns[i] ; if(StringUtil.EqualsIgnoreCase("CatalogName",column.GetColumnName())) {
							catalogIndex=i;
						} else if(StringUtil.EqualsIgnoreCase("SchemaName",column.GetColumnName())) {
							schemaIndex=i;
						} else if(StringUtil.EqualsIgnoreCase("TableName",column.GetColumnName())) {
							nameIndex=i;
						} else if(StringUtil.EqualsIgnoreCase("TableType",column.GetColumnName())) {
							typeIndex=i;
						} else if(StringUtil.EqualsIgnoreCase("Description",column.GetColumnName())) {
							descriptionIndex=i;
						} else {
							extraNames.Add(column.GetColumnName()) ; extraIndexes.Add(i);
						}
					}
				}
				while(results.Next()) {
					// A known column that is missing yields an empty string for it, not null.
					string catalog=catalogIndex != -1 ? (string)results.GetValue(catalogIndex,16) : "" ; string schema=schemaIndex != -1 ? (string)results.GetValue(schemaIndex,16) : "" ; string name=nameIndex != -1 ? (string)results.GetValue(nameIndex,16) : "" ; string tableType=typeIndex != -1 ? (string)results.GetValue(typeIndex,16) : "" ; string description=descriptionIndex != -1 ? (string)results.GetValue(descriptionIndex,16) : "";
					// A table is kept only when its TableType matches one of the given types,
					// ignoring case. A null types array keeps every row.
					if(types!=null) {
						bool matched=false;
						for(int i=0;i<types.Length;i++) {
							if(StringUtil.EqualsIgnoreCase(tableType,types[i])) {
								matched=true; break;
							}
						}
						if(!matched) {
							continue;
						}
					} RecordList<string> properties=null ; if(extraNames.CountItems()>0) {
						properties=new RecordList<string>();
						for(int i=0;i<extraNames.CountItems();i++) {
							properties.Add(extraNames.GetAt(i)); properties.Add((string)results.GetValue(extraIndexes.GetAt(i),16)) ;
						}
					} tables.Add(new TableInfo(catalog,schema,name,tableType,null,description,false,properties)) ;
				}
			} TableInfo[] result=tables.ToTypedArray(typeof(TableInfo)); return result;
		}
	}
}
