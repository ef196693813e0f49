/*
 * Serves locally defined views from a definition source. LoadViews reads view names and their SQL
 * into two parallel arrays, GetViewColumns runs a view's query once to learn its columns, and
 * ApplyView replaces a table reference with a nested select of the view query. Create, alter and
 * drop rewrite the whole definition through ViewWriter and then clear the loaded state, so the
 * next call reloads it. Instances are shared through a static table keyed by the connection's
 * sequence id, so callers with the same id share one loaded state.
 */
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions { 
	internal sealed class LocalViewSchema : UserViewProvider {

		/// <summary>
		/// On a cache hit the viewDefinition argument is ignored, so the definition from the first
		/// call for a sequence id stays in effect.
		/// </summary>
		public static LocalViewSchema ForDataContext(DataConnection connection, string viewDefinition) {
			if(cache == null) {
				cache = new TypedHashtable<string, LocalViewSchema>();
			}

			string sequenceId = connection.GetSequenceId();

			LocalViewSchema ret;
			if(cache.ContainsKey(sequenceId)) {
				ret = cache.GetItem(sequenceId);
			} else {
				ret = new LocalViewSchema(connection, viewDefinition);
				cache.Put(sequenceId, ret);
			}

			return ret;
		}
		public LocalViewSchema(DataConnection connection, string viewDefinition) {
			this.dataContext = connection;
			this.definition = viewDefinition;
			
			if(StringUtil.b(viewDefinition)) {
				this.hasDefinition = true;
			} else {
				this.hasDefinition = false;
			}
		}

		public override string[] GetViewNames(string catalog) {
			LoadViews();
			
			return this.localViewNames;
		}
		
		// Retrieving column could be work load.
		public override EvdeFen.Sql.ColumnInfo[] GetViewColumns(string catalog, string schema, string table) {
			LoadViews();

			if(StringUtil.Xh(table)) {
				return null;
			}
			
			// An index into localViewNames is also valid for localViewQueries and columnCache; a
			// negative result means the name is not a local view.
			int index = StringUtil.sh(this.localViewNames, table);
			if(index < 0) {
				return null;
			}
			
			// Allocated with one slot per loaded view; ClearCache drops it together with the
			// names, so its length matches the names loaded since then.
			if(this.columnCache == null) {
				this.columnCache = new EvdeFen.Sql.ColumnInfo[this.localViewNames.Length][];
			}
			EvdeFen.Sql.ColumnInfo[] infos = this.columnCache[index];
			// Only the first request for a view runs its query; the built infos, including the
			// catalog, schema and table given on that call, are reused by later calls whatever
			// names they pass.
			if(infos == null) {
				EvdeFen.Sql.ColumnInfo[] columns = this.QueryViewColumns(this.localViewQueries[index]);
				infos = new EvdeFen.Sql.ColumnInfo[columns.Length];
				bool normalizeNames = this.dataContext.ResolvedOptions.N;
				if(normalizeNames) {
					// When the connection option N is set, these names and each column alias below
					// pass through StringUtil.XJ before being stored.
					catalog = StringUtil.XJ(catalog);
					schema = StringUtil.XJ(schema);
					table = StringUtil.XJ(table);
				}
								
				for(int i = 0; i < columns.Length; i++) {
					EvdeFen.Sql.ColumnInfo column = columns[i];
					
					string columnAlias = column.GetColumnAlias();
					if(normalizeNames) {
						columnAlias = StringUtil.XJ(columnAlias);
					}
					
					// Each column keeps its type, size and flag data but is relabelled with the
					// requested catalog, schema and table; the table and the alias are each passed
					// for two name arguments.
					infos[i] = EvdeFen.Sql.ColumnInfo.CreateFrom(column,
							column.GetOrdinal(), catalog, schema, table, table, columnAlias, columnAlias,
							column.GetDataType(), column.GetBinaryDataType(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(),
							column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(),
							column.GetIsKey(), column.GetIsAutoIncrement(),
							column.GetDescription(), column.GetReference());
				}
				this.columnCache[index] = infos;
			}
			return infos;
		}
		
		public override EvdeFen.Sql.SqlTable ApplyView(EvdeFen.Sql.SqlTable table) {
			LoadViews();
			
			int index = StringUtil.sh(this.localViewNames, table.GetName());
			if(index < 0) {
				return table;
			}
			
			// Processing only Select statement.
			string sql = this.localViewQueries[index];
			EvdeFen.Sql.SqlParser parser = this.ParseViewQuery(sql);
			// The replacement keeps the original catalog, schema, alias, joins, table-valued
			// function and cross apply, but carries the view's parsed select and a prefixed name,
			// so table Orders becomes NESTED_QUERYOrders. The view query is parsed again on every
			// call.
			EvdeFen.Sql.SqlTable newSQLTable = new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), "NESTED_QUERY" + table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), parser.GetSelect(), table.GetTableValueFunction(), table.GetCrossApply());
   
   			return newSQLTable;
		}
		
		public override bool IsEmpty() {
			return this.hasDefinition;
		}
		
		public override void CreateView(string viewName, EvdeFen.Sql.SqlQueryStatement queryStatement) {
			// Create, alter and drop all go through ModifyView; DropView passes no statement
			// because a dropped view writes no query.
			this.ModifyView(LocalViewSchema.CreateCommand, viewName, queryStatement);
		}

		public override void AlterView(string viewName, EvdeFen.Sql.SqlQueryStatement queryStatement) {
			this.ModifyView(LocalViewSchema.AlterCommand, viewName, queryStatement);
		}
		
		public override void DropView(string viewName) {
			this.ModifyView(LocalViewSchema.DropCommand, viewName, null);
		}
		

		private EvdeFen.Sql.ColumnInfo[] QueryViewColumns(string sql) {
			EvdeFen.Sql.IResultSet result = null;
			SelectQueryRewriter statement = null;
			try {
				EvdeFen.Sql.SqlParser parser = this.ParseViewQuery(sql);
				
				// A fetch size of 1 is enough because only the result metadata is returned.
				statement = new SelectQueryRewriter();
				statement.Attach(dataContext);
				statement.SetParser(parser);
				statement.SetFetchSize(1);
				statement.ResolveTable();
				statement.SetMode(2);
				result = statement.ExecuteQuery2(new EvdeFen.Sql.QueryParameterCollection());
				return result.GetMetadata();
			} catch(LogException e) {
				// Only LogException is wrapped with context; the finally block closes the result
				// and resets the statement on every path.
				throw ErrorFactory.W("CustomizedSchemaDataContext", "Retrieving view columns failed.", e);
			} finally {
				if(result != null) {
					result.Close();
				}
				if(statement != null) {
					statement.Reset();
				}
			}
		}
		
		private void LoadViews() {
			// Runs only on first use or after ClearCache; otherwise the loaded arrays are reused.
			if(this.localViewNames == null) {
				if(StringUtil.b(this.definition)) {
					ViewMetadataReader psr = new ViewMetadataReader(definition, dataContext.GetLogger());
					psr.K();
					RecordList<string> viewNames = new RecordList<string>();
					RecordList<string> viewDefinitions = new RecordList<string>();
					
					// Each pass yields one view: J() gives its name and I() its query, added at
					// the same position so the two arrays stay parallel.
					while(psr.v()) {
						viewNames.Add(psr.J());
						viewDefinitions.Add(psr.I());
					}
					this.localViewNames = viewNames.ToTypedArray(typeof(string));
					this.localViewQueries = viewDefinitions.ToTypedArray(typeof(string));
				} else {
					// Empty arrays rather than null, so lookups can loop over them and this load
					// is not repeated.
					this.localViewNames = new string[0];
					this.localViewQueries = new string[0];
				}
			}
		}
		
		private EvdeFen.Sql.SqlParser ParseViewQuery(string sql) {
			if(sql == null) {
				throw ErrorFactory.o("ViewDefinition", "The defined query is null.");
			}
			
			EvdeFen.Sql.SqlParser parser = EvdeFen.Sql.SqlParser.Parse(sql);
			if(parser.failedParseException != null) {
				throw ErrorFactory.o("ViewDefinition", "Invalid view query. Query:{0}, Error:{1}", parser.GetOriginal(), StringUtil.qD(parser.failedParseException));
			}
   			if(parser.GetSelect() == null) {
				throw ErrorFactory.o("ViewDefinition", "The view query must be a select query. Query:{0}.", parser.GetOriginal());
			}

			// Rejects a view whose query reads from any name matching a local view by
			// StringUtil.sx. This reads localViewNames, so LoadViews must run first, as it does in
			// both callers.
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> sourceTables = EvdeFen.Sql.SqlUtilities.GetSourceTables(parser.GetStatement());
			int tableSize = sourceTables.Size();
			for(int i = 0; i < tableSize; i++) {
				EvdeFen.Sql.SqlTable table = sourceTables.Get(i);
				for(int j = 0; j < this.localViewNames.Length; j++) {
					string viewName = this.localViewNames[j];
					if(StringUtil.sx(viewName, table.GetName())) {
						throw ErrorFactory.o("ViewDefinition", "The defined view name is same with table name. View Name:{0}. ", viewName);
					}
				}
			}
			return parser;
		}
		
		private void ModifyView(int cmd, string viewName, EvdeFen.Sql.SqlQueryStatement queryStatement) {
			LoadViews();
			
			int viewIndex = this.FindView(viewName);
			
			// All checks come before anything is written, so a failed check leaves the definition
			// untouched.
			if(cmd == LocalViewSchema.CreateCommand) { 
				if(viewIndex != -1) {
					throw ErrorFactory.o("CustomizedSchemaDataContext", "CREATE LOCAL VIEW failed. The local view already exists. View: {0}", viewName);
				}
			} else if(cmd == LocalViewSchema.AlterCommand) { 
				if(viewIndex == -1) {
					throw ErrorFactory.o("CustomizedSchemaDataContext", "ALTER LOCAL VIEW failed. The local view does not exist. View: {0}", viewName);
				}
			} else if(cmd == LocalViewSchema.DropCommand) { 
				if(viewIndex == -1) {
					throw ErrorFactory.o("CustomizedSchemaDataContext", "DROP LOCAL VIEW failed. The local view does not exist. View: {0}", viewName);
				}
			}
			
			ViewWriter wri = null;
			
			try {
				string original = null;
				if(queryStatement != null) {
					EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
					original = builder.Build(queryStatement);
				}
				
				wri = new ViewWriter(definition, dataContext.GetLogger());
				wri.W();
				
				// The list is written back in its old order: the target is skipped on drop and
				// replaced in place on alter, and create appends after the loop. For views A, B,
				// C, altering B writes A, new B, C; dropping B writes A, C; creating D writes A,
				// B, C, D.
				for(int i = 0; i < this.localViewNames.Length; i++) {
					if(viewIndex == i) {
						if(cmd == LocalViewSchema.AlterCommand) {
							wri.S(this.localViewNames[i], original);
						}
					} else {
						wri.S(this.localViewNames[i], this.localViewQueries[i]);
					}
				}

				if(cmd == LocalViewSchema.CreateCommand) {
					wri.S(viewName, original);
				}
				
			} finally {
				if(wri != null) {
					wri.l();
				}
			}

			// Reached only when writing succeeded; clearing forces a reload on the next call, and
			// since the instance is shared per sequence id, every holder of it sees the change.
			this.ClearCache();					
		}
		
		private int FindView(string viewName) {
			// Returns -1 when no view matches or when the names are not loaded.
			if(this.localViewNames != null) {
				for(int i = 0; i < this.localViewNames.Length; i++) {
					if(StringUtil.sx(viewName, this.localViewNames[i])) {
						return i;
					}
				}
			}
			return -1;
		}
		
		private void ClearCache() {
			this.localViewNames = null;
			this.localViewQueries = null;
			this.columnCache = null;
		}
		
		private static readonly int CreateCommand = 0;
		private static readonly int AlterCommand = 1;
		private static readonly int DropCommand = 2;
		
		/// <summary>
		/// Shared by all connections; created on the first ForDataContext call.
		/// </summary>
		private static TypedHashtable<string, LocalViewSchema> cache; 
		
		private string[] localViewNames;
		private string[] localViewQueries;
		/// <summary>
		/// One column array per view, aligned with localViewNames; an entry stays null until that
		/// view's columns are first requested.
		/// </summary>
		private EvdeFen.Sql.ColumnInfo[][] columnCache;		
		private DataConnection dataContext;
		private string definition;
		private bool hasDefinition;
	}
}
