/*
 * Evaluates SELECT statements against metadata. A base class evaluates the SELECT over a one-row
 * DUAL source, and SqlMetadataSelect runs it through a metadata data access instead.
 * SqlMetadataSelect prepares by calling OnPrepared, OnExecuting and ApplyRewrites in that order
 * and then builds its statement. ApplyRewrites either takes the forwarding path or applies
 * catalog/schema filtering and the base rewrite, and GetMetadataDataAccess picks a forwarding or
 * local access from the same flag. The forwarding access runs over a ConnectionWrapper that
 * delegates to the real connection but adds two scalar functions and disables source-side function
 * resolution, while ColumnFilterModifier strips catalog or schema conditions from the WHERE
 * clause.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
#region Class Definition

	internal class SelectTableBase : DataQueryBase {
		#region Instance Fields
		protected internal SqlTable table;
		#endregion
		#region Constructors
		public SelectTableBase() {
		}
		#endregion
		#region Implementation
		/// <summary>
		/// Normalizes before resolving the table, then fills columnRules through the virtual
		/// GetTableMap, so a subclass override supplies the columns; the parser is recompiled only
		/// for a SELECT whose table name is not flagged by StringUtil.Xh.
		/// </summary>
		protected internal override void ApplyRewrites() {
			base.ApplyRewrites();

			// Get sources to base resolution on:
			this.Normalize(parser);
			table=this.ResolveTableInfo();
			columnRules=this.GetTableMap("","",table.GetName(),null);
			if (!StringUtil.Xh(table.GetName()) && parser.GetSelect()!=null) {
				this.ReplaceParser(QueryCompiler.d(parser,this));
			}
		}

		/// <summary>
		/// Builds a one-row DUAL source and evaluates the current SELECT over it through a
		/// WrapperResultSet.
		/// </summary>
		protected internal override IResultSet ReadResult() {
			SqlQueryStatement select = parser.GetSelect();
			ColumnInfoCollection dualColumns=this.GetDualColumns(null,null,"dual");
			ColumnInfoCollection columns=new ColumnInfoCollection();
			// Each DUMMY column is recreated through MetaInfo.CreateFrom, with its table name and
			// its column name each passed twice.
			for(int i=0;i<dualColumns.ToArray().Length;i++) {
				ColumnInfo column = dualColumns.ToArray()[i];
				columns.b((ColumnInfo)MetaInfo.CreateFrom(column.GetOrdinal(), column.GetTableName(), column.GetTableName(), column.GetColumnName(), column.GetColumnName(), column));
			}
			// One null value matches the single DUMMY column, giving a source of exactly one row,
			// so a SELECT of plain expressions yields one row.
			ValueList row=new ValueList();
			row.Add(null);
			IResultSet source = new ResultSetChain(context,null).WithSingleRow(columns.ToArray(),row).GetResultSet();
			// Function resolution by the source is set to "Disable" for the formula context, and
			// alias names are turned off before Initialize.
			SqlFormulaContext formulaContext=new SqlFormulaContext(context,null,null,new ColumnInfo[0]);
			formulaContext.SetOption(DbOptions.SourceResolvesFunctions,"Disable");
			WrapperResultSet result=new WrapperResultSet(context,select,source);
			result.SetMetadataResolver(new ColumnAliasResolver(source.GetMetadata()));
			result.SetRowState(formulaContext);
			result.SetUseAliasNames(false);
			result.Initialize();
			return result;
		}


		protected internal virtual TypedHashtable<string,ColumnInfoCollection> GetTableMap(string schemaName, string tableNamePattern, string tableName, RecordList<SqlJoin> joins) {
			TypedHashtable<string,ColumnInfoCollection> rep=new TypedHashtable<string,ColumnInfoCollection>();
			// Only a table name matched by StringUtil2.J against "DUAL" gets an entry, keyed by
			// the lowercased name; any other name yields an empty map.
			if (StringUtil2.J(tableName,"DUAL")) {
				rep.Put(tableName.ToLower(),this.GetDualColumns(schemaName,tableNamePattern,tableName.ToLower()));
			}
			return rep;
		}

		private ColumnInfoCollection GetDualColumns(string schemaName, string tableNamePattern, string tableName) {
			// The column list is static and built once under syncRoot; the schema, pattern and
			// table name of whichever call builds it are kept for all later calls, and each call
			// returns a new ColumnInfoCollection over it.
			lock(syncRoot) {
				if (dummyColumns == null) {
					dummyColumns = new RecordList<ColumnInfo>();
					// Build metadata.
					int k=0;
					// The single column is named DUMMY, has ordinal 0 and type "string".
					dummyColumns.Add(SqlSchemaHelper.CreateColumnInfo(schemaName,tableNamePattern,tableName,"DUMMY","255",k++,"string",false,true,null,"","","",false,null,false));
				}
			}
			return new ColumnInfoCollection(dummyColumns.ToTypedArray(typeof (ColumnInfo)));
		}

		#endregion
		#region Class Fields
		private static RecordList<ColumnInfo> dummyColumns;
		protected internal static object syncRoot=new object();
		#endregion
	}

	internal sealed class SqlMetadataSelect : SelectTableBase {
		#region Instance Fields
		private IDataAccess localAccess;
		private IDataAccess forwardingAccess;
		private bool useForwarding;
		#endregion
		#region Constructors
		/// <summary>
		/// The flag selects the forwarding metadata path; the parameterless constructor turns it
		/// on.
		/// </summary>
		public SqlMetadataSelect(bool useForwarding) {
			this.useForwarding=useForwarding;
		}
		public SqlMetadataSelect() : this(true) {
		}
		#endregion
		#region Implementation
		public override IDataStatement PrepareStatement() {
			// isPreparing stays true through the three steps and is reset even when one throws;
			// the statement is built after ApplyRewrites so it uses the rewritten parser, and the
			// method itself returns null.
			isPreparing=true;
			try {
				OnPrepared();
				OnExecuting();
				ApplyRewrites();
				statement = new DataStatement(context,new SQLQuery(parser,1));
				return null;
			}
			finally {
				isPreparing=false;
			}
		}

		public override bool UsesNormalization() {
			bool rep = false;
			return rep;
		}

		protected internal override void ApplyRewrites() {
			bool multipleCatalogs;
			bool multipleSchemas;
			String[] columns;

			// The forwarding path never calls base.ApplyRewrites. A plain SELECT * is recompiled
			// and switches useForwarding off, so later access goes through a local
			// MetadataDataAccess2; any other SELECT is recompiled, normalized and stays forwarded.
			if (useForwarding) {
				table=this.ResolveTableInfo();
				if (IsSimpleSelectAll(parser.GetSelect())) {
					this.ReplaceParser(QueryCompiler.d(parser,this));
					useForwarding=false;
				}
				else {
					ReplaceParser(QueryCompiler.d(parser,this));
					Normalize(parser);
				}
			}
			else {
				// Only sources supporting catalogs or schemas but not both are filtered: multiple
				// catalogs without schemas drops SchemaName conditions, multiple schemas without
				// catalogs drops CatalogName conditions, and any other combination leaves the
				// query as it is.
				if (context.GetBoolOption(DbOptions.SupportsOnlyCatalogOrSchema,false)) {
					multipleCatalogs=context.GetBoolOption(DbOptions.SupportsMultipleCatalogs,false);
					multipleSchemas=context.GetBoolOption(DbOptions.SupportsMultipleSchemas,false);
					columns=null;
					if (multipleCatalogs && !multipleSchemas) {
						columns=new String[]{"SchemaName"};
					}
					else {
						if (!multipleCatalogs && multipleSchemas) {
							columns=new String[]{"CatalogName"};
						}
					}
					// Add predicate for catalog/schema
					if (columns!=null && columns.Length>0) {
						// ColumnFilterModifier removes WHERE conditions on the listed column from
						// the parser.
						ColumnFilterModifier modifier=new ColumnFilterModifier(columns);
						modifier.Modify(parser);
					}
				}
				// The base rewrite runs after the filter, and its GetTableMap call reaches this
				// class's override.
				base.ApplyRewrites();
			}
		}

		protected internal override void OnPrepared() {
			base.OnPrepared();

			// Every source table of the statement is checked against the two connection-properties
			// table names.
			SqlCollection<SqlTable> props=SqlUtilities.GetSourceTables(parser.GetStatement());
			bool propcon=false;
			foreach(SqlTable tbl in props) {
				propcon=propcon || StringUtil.sx("sys_connection_properties", tbl.GetName()) || StringUtil.sx("sys_connection_props", tbl.GetName());
			}
			// The permission check applies only on the first run and only when such a table is
			// referenced.
			if (isFirstRun && !context.HasProviderPermission(OperationFlags.SysConnectionPropsFlag) && propcon) {
				throw ErrorFactory.o("MetadataQueryStatement", "The provider does not allow the \"{0}\" operation.",
					"SELECT SYS_CONNECTIONPROPS");
			}
		}

		public override int GetMaxRetries() {
			int rep;
			// For a SELECT, sys_sqlinfo or sys_information give 0 retries, the two
			// connection-properties tables give 1, and any other table gives 6; other statement
			// kinds use the base value.
			if (parser.GetStatement() is SqlSelectStatement) {
				rep=0;
				if (!StringUtil.sx("sys_sqlinfo",parser.GetSelect().GetTableName()) &&
					!StringUtil.sx("sys_information",parser.GetSelect().GetTableName())) {
					if (StringUtil.sx("sys_connection_properties",parser.GetSelect().GetTableName()) ||
						StringUtil.sx("sys_connection_props",parser.GetSelect().GetTableName())) {
						rep=1;
					}
					else {
						rep=6;
					}
				}
			}
			else {
				rep=base.GetMaxRetries();
			}
			return rep;
		}

		protected internal override TypedHashtable<string,ColumnInfoCollection> GetTableMap(string schemaName, string tableNamePattern, string tableName, RecordList<SqlJoin> joins) {
			// Columns are fetched through the access chosen by useForwarding at call time, even
			// when the name is then rejected; a rejected name yields an empty map, and "Tables"
			// would be stored under "tables".
			ColumnInfo[] uks = this.GetMetadataDataAccess().GetColumns(schemaName,tableNamePattern,tableName);
			TypedHashtable<string,ColumnInfoCollection> rep=new TypedHashtable<string,ColumnInfoCollection>();
			if (!StringUtil.Xh(tableName)) {
				rep.Put(tableName.ToLower(),new ColumnInfoCollection(uks));
			}
			return rep;
		}

		protected internal override IResultSet ReadResult() {
			// Each read builds a new statement from the current parser and fetchSize, replacing
			// the one from PrepareStatement, and runs it with the inherited parameters and mode.
			SQLQuery query=new SQLQuery(parser, fetchSize, null, null);
			statement = new DataStatement(context, query);
			IResultSet result = this.GetMetadataDataAccess().ExecuteQuery(statement, parameters, mode);
			return result;
		}

		private IDataAccess GetMetadataDataAccess() {
			IDataAccess rep;
			// One access per mode is created lazily and cached; since ApplyRewrites can switch
			// useForwarding from true to false, an instance may end up holding both.
			if (useForwarding) {
				if (forwardingAccess==null) {
					forwardingAccess = CreateDataAccess(true);
				}
				rep = forwardingAccess;
			} else {
				if (localAccess == null) {
					localAccess = CreateDataAccess(false);
				}
				rep = localAccess;
			}
			return rep;
		}

		private IDataAccess CreateDataAccess(bool forwarding) {
			// The wrapper is created first because the forwarding chain needs it; it gets the
			// finished access only afterwards through SetDataAccess, and its GetDataAccess then
			// returns that access instead of the connection's.
			ConnectionWrapper wrapper = new ConnectionWrapper(context);
			IDataAccess access;
			if (forwarding) {
				// The forwarding access wraps an ExecutionModel over the wrapper and a
				// MetadataDataAccess2 and is connected at once; the local path uses a
				// MetadataDataAccess2 directly, without Connect.
				access = new ForwardingDataAccess(wrapper, (IDataAccess)new ExecutionModel((IDataConnection)wrapper, (IDataAccess) new MetadataDataAccess2(context)));
				try {
					access.Connect();
				} catch (Exception) {}
			}
			else {
				access = new MetadataDataAccess2(context);
			}
			wrapper.SetDataAccess(access);
			return access;
		}
		private static bool IsSimpleSelectAll(SqlQueryStatement q) {
			// True only for a single wildcard column from one table that resolves to itself, with
			// no WHERE, join, ORDER BY, GROUP BY or limit; empty ORDER BY and GROUP BY lists count
			// as absent, so "SELECT * FROM t" on a plain table passes and "SELECT * FROM t ORDER
			// BY a" does not.
			return q.GetCriteria()==null && !q.IsJoinQuery() && (q.GetOrderBy()==null || q.GetOrderBy().Size()==0) &&
				(q.GetGroupBy()==null || q.GetGroupBy().Size()==0) && q.GetTable()!=null &&
				q.GetTable().Resolve()==q.GetTable() && q.GetLimitExpr() == null &&
				q.GetColumns().Size()==1 && q.GetColumns().Get(0) is SqlWildcardColumn;
		}

		#endregion
		#region More Inner Classes
		/// <summary>
		/// Presents the context's connection with a few overrides: the data access set by
		/// SetDataAccess, one property forced to "false", SourceResolvesFunctions forced to
		/// "Disable", no source date-time formats and its own function resolver; the remaining
		/// members delegate directly.
		/// </summary>
		private sealed class ConnectionWrapper : IDataSession, IDataConnection, IErrorSink {
			private DataConnection connection;
			private SqlFunctionResolver functionResolver;
			private IDataAccess dataAccess;

			public ConnectionWrapper(DataConnection t) {
				connection=t;

				// DataTypeNameFunction and ScaleFunction are registered on this wrapper's
				// resolver, which GetFunctionResolver hands out.
				functionResolver=new SqlFunctionResolver(this,connection.CloneFunctionResolver());
				try {
					functionResolver.Register(new DataTypeNameFunction());
					functionResolver.Register(new ScaleFunction());
				} catch (Exception) {}
			}

			public IDataAccess GetDataAccess() {
				// Until SetDataAccess runs, the connection's own data access is returned.
				return dataAccess==null ? connection.GetDataAccess() : dataAccess;
			}

			public IDataAccess GetMetadataAccess() {
				return connection.GetMetadataAccess();
			}

			public QueryCacheManager GetSchemaProvider() {
				return connection.GetSchemaProvider();
			}

			public ISqlDataSession GetQueryBuilder(bool value) {
				return connection.GetQueryBuilder(value);
			}

			public IRecordFinder GetStatementCache() {
				return connection.GetStatementCache();
			}

			public string GetCatalogName() {
				return connection.GetCatalogName();
			}

			public string GetSchemaName() {
				return connection.GetSchemaName();
			}

			public RecordList<string> ListConnectionPropertyNames() {
				return connection.ListConnectionPropertyNames();
			}

			public string GetConnectionProperty(string name) {
				// The name matched by StringUtil.sx against In.v always reads as "false" here, and
				// GetBoolProperty sees the same value.
				return StringUtil.sx(In.v, name) ? "false" : connection.GetConnectionProperty(name);
			}

			public bool GetBoolProperty(string name, bool defaultValue) {
				try {
					// A LogException raised while reading or converting the property yields the
					// default.
					return StringUtil.su(GetConnectionProperty(name), defaultValue);
				}
				catch (LogException) {
					return defaultValue;
				}
			}

			public int GetIntProperty(string name, int defaultValue) {
				return connection.GetIntProperty(name, defaultValue);
			}

			public object GetDbOptionValue(DbOptions option) {
				Object t=GetDbOption(option);
				return t;
			}

			public string GetStringOption(DbOptions option, string defaultValue) {
				object value=GetDbOption(option);
				// A string array is passed to StringUtil.ow with "," rather than returned as is;
				// any other type gives the default.
				return value is string ? (string)value : (value is string[] ? StringUtil.ow(",",(string[])value,true) : defaultValue);
			}

			public string[] GetStringArrayOption(DbOptions option, string[] defaultValue) {
				object value=GetDbOption(option);
				return value is string[] ? (string[])value : defaultValue;
			}

			public bool GetBoolOption(DbOptions option, bool defaultValue) {
				object value=GetDbOption(option);
				// A value of another type, such as an int stored for this option, gives the
				// default rather than an error.
				return value is bool ? (bool)value : defaultValue;
			}

			public int GetIntOption(DbOptions option, int defaultValue) {
				object value=GetDbOption(option);
				return value is int ? (int)value : defaultValue;
			}

			public bool IsConnectionPropertySupported(string name) {
				return connection.IsConnectionPropertySupported(name);
			}

			public string GetSourceName() {
				return connection.GetSourceName();
			}

			public SourceDataTimeFormats GetSourceDateTimeFormats() {
				// No date-time formats are offered, whatever the connection has.
				SourceDataTimeFormats rep = null;
				return rep;
			}

			public DataValueConverter GetResultTypeMap() {
				return connection.GetResultTypeMap();
			}

			public DataValueConverter GetParameterTypeMap() {
				return connection.GetParameterTypeMap();
			}

			public void SetConnectionProperty(string name, string value) {
				connection.SetConnectionProperty(name, value);
			}

			public CatalogInfo[] GetCatalogs() {
				return connection.GetCatalogs();
			}

			public SchemaInfo[] GetSchemas(string catalog) {
				return connection.GetSchemas(catalog);
			}

			public TableInfo[] GetTables(string catalog, string schema, string table) {
				return connection.GetTables(catalog, schema, table);
			}

			public TableInfo[] GetViews(string catalog, string schema, string view) {
				return connection.GetViews(catalog, schema, view);
			}

			public ColumnInfo[] GetColumns(string catalog, string schema, string table) {
				return connection.GetColumns(catalog, schema, table);
			}

			public SpInfo[] GetProcedures(string procedureCatalog, string procedureSchema, string procedureNamePattern) {
				return connection.GetProcedures(procedureCatalog, procedureSchema, procedureNamePattern);
			}

			public SpParameterInfo[] GetProcedureParameters(string procedureCatalog, string procedureSchema, string procedureNamePattern) {
				return connection.GetProcedureParameters(procedureCatalog, procedureSchema, procedureNamePattern);
			}

			public object GetDbOption(DbOptions dbOption) {
				// Every option getter above goes through this method, so all of them see
				// SourceResolvesFunctions as "Disable".
				return DbOptions.SourceResolvesFunctions==dbOption ? (object)"Disable" : connection.GetDbOption(dbOption);
			}

			public FormulaEvaluationContext GetFormulaContext() {
				return connection.GetFormulaContext();
			}

			public IFormulaBuilder GetFormulaBuilder() {
				return connection.GetFormulaBuilder();
			}

			public void RegisterFunction(IFunction func) {
				connection.RegisterFunction(func);
			}

			public IFunctionResolver GetFunctionResolver(SqlStatement query) {
				// A null statement gets the shared resolver; otherwise WithStatement binds it to
				// the given statement.
				return query==null ? (IFunctionResolver)functionResolver : functionResolver.WithStatement(query);
			}

			public IQueryEvaluation GetQueryEvaluation() {
				return connection.GetQueryEvaluation();
			}

			public QueryResultState GetSqlDialect() {
				return connection.GetSqlDialect();
			}

			public ILogger GetLogger() {
				return connection.GetLogger();
			}

			public object GetServiceObject(Type type) {
				return connection.GetServiceObject(type);
			}

			public void WriteLog(String logLevel, int logType, String logSubType, String logMsg) {
				connection.WriteLog(logLevel, logType, logSubType, logMsg);
			}
			public void ResetState() {
				connection.ResetState();
			}

			public void SetSessionValue(String name, string historyName, string historyMethod) {
				connection.SetSessionValue(name, historyName,historyMethod);
			}

			public TypedHashtable<string,ColumnInfoCollection> GetStatementSources(SqlStatement q) {
				return connection.GetStatementSources(q);
			}

			public ConnectionOptionsCache GetSqlOptions() {
				return connection.GetSqlOptions();
			}

			public uint GetTimeoutSeconds() {
				return connection.GetTimeoutSeconds();
			}

			public DataConnection GetEvaluationEngine() {
				return connection.GetEvaluationEngine();
			}

			public void Reconnect() {
				connection.Reconnect();
			}

			public BulkRowsManager GetQueryCache() {
				return connection.GetQueryCache();
			}

			public RecordList<string> GetSchemaNames(string tableName) {
				return connection.GetSchemaNames(tableName);
			}

			internal void SetDataAccess(IDataAccess access) {
				this.dataAccess = access;
			}

			public void SetIntProperty(string name, int value) {
				connection.SetIntProperty(name, value);
			}

			public void HandleError(Exception error, int code) {
				connection.HandleError(error, code);
			}
		}

		public sealed class DataTypeNameFunction : ScalarFunctionBase {
			public DataTypeNameFunction() : base("_EF_DATA_TYPE_",16,1,1) {
			}

			/// <summary>
			/// Maps a ColumnInfo data type code to a SQL type name, such as INTEGER to "int",
			/// DOUBLE to "real" and FLOAT to "float"; null and any unlisted code give "varchar".
			/// </summary>
			public override object Evaluate(FunctionEvaluationContext context, object[] values) {
				ValidateArgumentCount(values);
				int val;
				object rep;

				if (IsNullValue(values[0])) {
					rep = "varchar";
				} else {
					val = Converter.GetValueAsInt(values[0], (int)ColumnInfo.DataTypes.STRING);
					switch(val) {
					case (int)ColumnInfo.DataTypes.LONG:
						rep = "bigint";
						break;
					case (int)ColumnInfo.DataTypes.BINARY:
						rep = "binary";
						break;
					case (int)ColumnInfo.DataTypes.BOOLEAN:
						rep = "bool";
						break;
					case (int)ColumnInfo.DataTypes.BYTE:
						rep = "tinyint";
						break;
					case (int)ColumnInfo.DataTypes.DATE:
						rep = "date";
						break;
					case (int)ColumnInfo.DataTypes.DECIMAL:
						rep = "decimal";
						break;
					case (int)ColumnInfo.DataTypes.DOUBLE:
						rep = "real";
						break;
					case (int)ColumnInfo.DataTypes.INTEGER:
						rep = "int";
						break;
					case (int)ColumnInfo.DataTypes.FLOAT:
						rep = "float";
						break;
					case (int)ColumnInfo.DataTypes.SHORT:
						rep = "smallint";
						break;
					case (int)ColumnInfo.DataTypes.TIME:
						rep = "time";
						break;
					case (int)ColumnInfo.DataTypes.TIMESTAMP:
						rep = "datetime";
						break;
					case (int)ColumnInfo.DataTypes.STRING:
						rep = "varchar";
						break;
					case (int)ColumnInfo.DataTypes.GUID:
						rep = "uuid";
						break;
					default:
						rep="varchar";
						break;
					}
				}
				return rep;
			}
		}

		public sealed class ScaleFunction : ScalarFunctionBase {
			public ScaleFunction() : base("_EF_GET_SCALE_",11,1,1) {
			}

			public override object Evaluate(FunctionEvaluationContext context, object[] values) {
				ValidateArgumentCount(values);
				int type;
				object rep;

				// A null argument gives scale 0; otherwise the argument is read as an int, with 0
				// as the second argument, and its scale comes from SqlSchemaHelper.GetTypeScale.
				if (IsNullValue(values[0])) {
					rep = 0;
				} else {
					type = Converter.GetValueAsInt(values[0], 0);
					rep = SqlSchemaHelper.GetTypeScale(type);
				}
				return rep;
			}
		}
		#endregion
	}
	/// <summary>
	/// Removes from a statement's WHERE clause each comparison that involves one of the given
	/// column names, and collapses the logical conditions around the removed parts.
	/// </summary>
	internal sealed class ColumnFilterModifier : SqlModifier {
		#region Instance Fields
		private String[] columnNames;
		#endregion
		#region Constructors
		public ColumnFilterModifier(String[] names) {
			columnNames=names;
		}
		#endregion
		#region Implementation
		protected override SqlExpression Visit(SqlExpression expr) {
			String columnName;

			// Only columns in the criteria clause are removed; the same names in the select list
			// or elsewhere pass through base.Visit unchanged.
			if (CLAUSE_TYPE.CRITERIA==_clause && expr is SqlGeneralColumn) {
				columnName=((SqlGeneralColumn)expr).GetColumnName();
				foreach(String q in columnNames) {
					if(StringUtil.sx(q,columnName)) {
						return null;
					}
				}
			}
			return base.Visit(expr);
		}

		protected override SqlConditionNode Visit(SqlConditionNode node) {
			SqlCondition c;
			SqlExpression left;
			SqlExpression right;
			SqlCriteria d;
			SqlConditionNode rep;

			// For a logical condition, a removed side leaves the other side standing alone, losing
			// both removes the node, and unchanged sides keep the original node; with SchemaName
			// filtered, "SchemaName = 'x' AND TableName = 't'" becomes "TableName = 't'".
			if (node is SqlCondition) {
				c=(SqlCondition)node;
				left=this.Visit(c.GetLeft());
				right=this.Visit(c.GetRight());
				if (left!=c.GetLeft() || right!=c.GetRight()) {
					if (left!=null && right!=null) {
						rep=new SqlCondition(left,c.GetLogicOp(),right);
					}
					else if (left!=null) {
						rep=(SqlConditionNode)left;
					}
					else if (right!=null) {
						rep=(SqlConditionNode)right;
					}
					else {
						rep=null;
					}
				}
				else {
					rep=c;
				}
			}
			else if (node is SqlCriteria) {
				// For a comparison, losing either side removes it entirely, so "SchemaName = 'x'"
				// yields null rather than half an expression.
				d=(SqlCriteria)node;
				left=this.Visit(d.GetLeft());
				right=this.Visit(d.GetRight());
				if (left!=d.GetLeft() || right!=d.GetRight()) {
					if (left!=null && right!=null) {
						rep=new SqlCriteria(left,d.GetOperator(),right);
					}
					else {
						rep=null;
					}
				}
				else {
					rep=d;
				}
			}
			else {
				rep=base.Visit(node);
			}
			return rep;
		}
		#endregion
	}

#endregion
}
