/*
 * Answers SELECT queries on system metadata tables by finding a SysTableBase for the named table
 * and wrapping its rows in a ListResultSet. System table objects come from a lazily built static
 * SysTableFactory and are kept in a static list shared by all instances, so later lookups by the
 * same name reuse them. ExecuteQuery rejects statements that are not SELECT and fetches the column
 * layout. Schema-only calls and table-less queries get an empty result; otherwise the table is
 * asked for its rows.
 */
using System;
using System.Threading;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	/// <summary>
	/// Executes queries against the system tables.
	/// </summary>
	internal class MetadataDataAccess : ProxyIDataAccess, IQueryEvaluation
	{
		private static SysTableFactory _create = null;

		private static Object _sync = new Object();
		private static ItemList<SysTableBase> _cache = new ItemList<SysTableBase>();	//cache metadata statements for performance improvements
		/// <summary>
		/// Set only when the connection is a MongoDbConnection2; GetConnection and every result set
		/// receive this value.
		/// </summary>
		private MongoDbConnection2 _proxy;

        public MetadataDataAccess(IDataConnection connection) : base(connection, null)
		{
            if (connection is MongoDbConnection2)
            {
                _proxy = (MongoDbConnection2)connection;
            }
		}

		public void SetConnection(IDataConnection connection)
		{
            if (connection is MongoDbConnection2)
            {
                _proxy = (MongoDbConnection2)connection;
            }
		}

		/// <summary>
		/// Every query is accepted; the result wraps the query without inspecting it.
		/// </summary>
		public IQueryEvaluationResult CanExecute(SQLQuery q)
		{			
			IQueryEvaluationResult efr = new QueryEvaluationResult(q);
			return efr;
		}

		public IQueryEvaluationResult CanExecuteCUD(SQLQuery q)
		{
			// Create, update and delete statements get a result carrying ResultInfo.None.
			IQueryEvaluationResult efr = new CudEvaluationResult(ResultInfo.None);
			return efr;
		}

		public IDataConnection GetConnection()
		{
			IDataConnection con = _proxy;
			return con;
		}

		public override ColumnInfo[] GetColumns(string cat, string schem, string table)
		{
			SysTableBase create = GetOrCreateMetadata(cat,schem,table);

			ColumnInfo[] cols = create.GetColumns();
			return cols;
		}
		public override IResultSet ExecuteQuery(IDataStatement st, QueryParameterCollection queryParameterCollection, int behavior)
		{
			SQLQuery q = st.GetQuery();
			SqlParser parser = q.GetQuery();
			if (parser.GetSelect() == null)
			{
				throw ErrorFactory.Create(400, MessageFormatter.Format("Only SELECT queries can be executed on metadata tables.", new object[0]));
			}
			SqlQueryStatement query = parser.GetSelect();

			SqlTable table = query.GetTable();

			TypedHashtable<string, TableMetadata> dict = new TypedHashtable<string, TableMetadata>();
			// The column layout is fetched whenever a table name is present, schema-only requests
			// included, so the result set can describe its columns.
			if(table != null && !StringUtil.IsEmpty(table.GetName()))
			{
				ColumnInfo[] cols = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
				
				if(!StringUtil.IsEmpty(query.GetTableName()))
				{
					// The layout is keyed by the lowercased table name the query reports; the map
					// is handed to the result set through Initialize.
					dict.Replace(query.GetTableName().ToLower(), new TableMetadata(cols));
                
				}
			}
			// Schema-only requests, and queries with no table, return the column layout with no rows and never call GetRows.
			if (table == null || PagingRules.IsSchemaOnly(behavior))
			{
				ListResultSet empty = new ListResultSet(_proxy, query, new ItemList<ResultRow>());
				empty.Initialize(dict);
				return empty;
			}
			// Reached only when no exception was thrown earlier and a table is present.
			SysTableBase create = GetOrCreateMetadata(table.GetCatalog(), table.GetSchema(), table.GetName());
			ItemList<ResultRow> results = create.GetRows(this, query, queryParameterCollection);
			ListResultSet aret = new ListResultSet(_proxy, query, results);
			aret.Initialize(dict);
			return aret;
		}

		public override IDataStatement CreateStatement(SQLQuery q)
		{
			IDataStatement ef = null;
			// The next access layer in the chain gets the first chance to create the statement; a
			// DataStatement over _proxy is the fallback.
			if (_next != null)
			{
				ef = _next.CreateStatement(q);
			}
			if (ef == null)
			{
				ef = new DataStatement(_proxy, q);
			}
			return ef;
		}

		private static SysTableFactory GetFactory()
		{
			bool lockTaken = false;
			object sync = null;

			// Once the factory exists it is returned without locking. The second null check inside
			// the lock means a thread that waited sees the factory another thread built and does
			// not create a second one.
			if (_create != null)
			{
				return _create;
			}

			try
			{
				System.Threading.Monitor.Enter(sync = _sync, ref lockTaken);
				if (_create == null)
				{
					_create = new SysTableFactory();
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(sync);
				}
			}
			return _create;
		}

		private static SysTableBase GetOrCreateMetadata(string cat, string schem, string table)
		{
			SysTableBase create = null;
			int i = 0;
			// Linear, case-insensitive search on the table name only; catalog and schema matter
			// only when a new entry is created.
			while (i < _cache.GetCount())
			{
                SysTableBase it = _cache.Get(i);
				if (!StringUtil.EqualsIgnoreCase(it.tableName, table))
				{
					i++;
					continue;
				}
				create = it;
				break;
			}
			if (create == null)
			{
				create = GetFactory().CreateSysTable(cat,schem,table);
				// Entries are appended and never removed, so later calls for the same name reuse
				// this object and its columns.
				_cache.Add(create);
			}
			return create;
		}
	}
}
