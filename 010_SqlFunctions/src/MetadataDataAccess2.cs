/*
 * Serves SELECT queries against the sys_* metadata tables over a data connection. ExecuteQuery
 * parses the statement and looks up the named system table through FindSystemTable. That method
 * reuses a table from the static systemTables list or asks the lazily created shared
 * SystemTableFactory for a new one. The rows the table builds are then wrapped in a
 * MemoryResultSet keyed by the lower-cased table name. Table classes receive this instance and
 * cast it back to reach the DataConnection through GetConnection, so a DataConnection must be set
 * before rows are built.
 */
using System;
using System.Threading;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class MetadataDataAccess2 : ProxyIDataAccess, IQueryEvaluation
	{
		public MetadataDataAccess2(IDataConnection con) : base(con, null)
		{
			// Only a DataConnection is kept. Any other connection type leaves the field null on
			// construction, and GetConnection then returns null.
			if (con is DataConnection)
			{
				this.connection = (DataConnection)con;
			}
		}

		public void SetConnection(IDataConnection con)
		{
			if (con is DataConnection)
			{
				this.connection = (DataConnection)con;
			}
		}

		public IQueryEvaluationResult CanExecute(SQLQuery query)
		{
			// Whether a read query is compatible is decided by SqlCompatibilityChecker, which
			// itself serves as the result.
			IQueryEvaluationResult result = new SqlCompatibilityChecker(query);
			return result;
		}

		public IQueryEvaluationResult CanExecuteCUD(SQLQuery query)
		{
			// Create, update and delete queries always get a result of ResultInfo.None.
			IQueryEvaluationResult result = new QueryEvaluationResult(ResultInfo.None);
			return result;
		}

		public IDataConnection GetConnection()
		{
			IDataConnection result = this.connection;
			return result;
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			SystemTable sysobj = MetadataDataAccess2.FindSystemTable(catalog, schema, table);
			// An unknown table name makes the factory throw inside FindSystemTable, so column
			// lookup fails the same way a query on that name would.
			ColumnInfo[] result = sysobj.GetColumnInfos();
			return result;
		}

		public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection par, int Y)
		{
			SQLQuery q = statement.GetQuery();
			SqlParser stParser = q.GetQuery();
			bool flag = stParser.GetSelect() == null;
			if (flag)
			{
				// Anything that parses to no SELECT is refused with a 400 error before any system
				// table is looked up.
				throw ErrorMessages3.CreateExceptionWithDetail(400, ErrorFactory.W("Only SELECT queries can be executed on metadata tables.", new object[0]));
			}
			SqlQueryStatement sqlstatement = stParser.GetSelect();
			SqlTable table = sqlstatement.GetTable();
			TypedHashtable<string, ColumnInfoCollection> columnsByTable = new TypedHashtable<string, ColumnInfoCollection>();
			if (table != null && !StringUtil.Xh(table.GetName()))
			{
				ColumnInfo[] columns = this.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
				// The column map is keyed by the statement's table name in lower case. When that
				// name is empty, the map stays empty.
				if (!StringUtil.Xh(sqlstatement.GetTableName()))
				{
					columnsByTable.Put(sqlstatement.GetTableName().ToLower(), new ColumnInfoCollection(columns));
				}
			}
			// With flag two set, or with no table, only the column shape is returned, with no rows,
			// so no connection call is made.
			bool flag4 = table == null || ConnectionModeFlags.HasFlagTwo(Y);
			IResultSet result;
			if (flag4)
			{
				MemoryResultSet rrs = new MemoryResultSet(this.connection, sqlstatement, new RecordList<IValueNode>());
				rrs.Initialize(columnsByTable);
				result = rrs;
			}
			else
			{
				// Reached only with a table.
				SystemTable sysobj = MetadataDataAccess2.FindSystemTable(table.GetCatalog(), table.GetSchema(), table.GetName());
				// BuildRows receives this instance, which each table casts back to
				// MetadataDataAccess2 to reach the connection.
				RecordList<IValueNode> data = sysobj.BuildRows(this, sqlstatement, par);
				MemoryResultSet rrs2 = new MemoryResultSet(this.connection, sqlstatement, data);
				rrs2.Initialize(columnsByTable);
				result = rrs2;
			}
			return result;
		}

		public override IDataStatement CreateStatement(SQLQuery query)
		{
			IDataStatement st = null;
			// The next handler in the chain gets the first chance to create the statement. A plain
			// DataStatement on this connection is the fallback when there is no next handler or it
			// returns null.
			if (base._next != null)
			{
				st = base._next.CreateStatement(query);
			}
			if (st == null)
			{
				st = new DataStatement(this.connection, query);
			}
			return st;
		}

		private static SystemTableFactory GetFactory()
		{
			// The first null check skips the lock once the factory exists. The second check, under
			// the lock, keeps two first callers from each creating a factory.
			bool flag = MetadataDataAccess2.factory != null;
			SystemTableFactory result;
			if (flag)
			{
				result = MetadataDataAccess2.factory;
			}
			else
			{
				object obj;
				Monitor.Enter(obj = MetadataDataAccess2.syncRoot);
				try
				{
					if (MetadataDataAccess2.factory == null)
					{
						MetadataDataAccess2.factory = new SystemTableFactory();
					}
				}
				finally
				{
					Monitor.Exit(obj);
				}
				result = MetadataDataAccess2.factory;
			}
			return result;
		}

		private static SystemTable FindSystemTable(string catalog, string schema, string table)
		{
			SystemTable sysobj = null;
			int i = 0;
			// This is a linear search over the cached tables by SystemName. The first cached table
			// whose name passes StringUtil.sx is reused, so a table created once serves later
			// lookups from any instance.
			while (i < MetadataDataAccess2.systemTables.CountItems())
			{
				SystemTable tSys = MetadataDataAccess2.systemTables.GetAt(i);
				if (StringUtil.sx(tSys.SystemName, table))
				{
					sysobj = tSys;
					break;
				}
				i++;
			}
			if (sysobj == null)
			{
				// Catalog and schema are passed on, but only the table name decides both the cache
				// match and the factory's choice. A factory exception leaves the cache unchanged.
				sysobj = MetadataDataAccess2.GetFactory().CreateTable(catalog, schema, table);
				MetadataDataAccess2.systemTables.Add(sysobj);
			}
			return sysobj;
		}

		private DataConnection connection;

		private static SystemTableFactory factory;

		private static object syncRoot = new object();

		/// <summary>
		/// A static cache of system table instances, shared by every MetadataDataAccess2 object and
		/// appended to by FindSystemTable.
		/// </summary>
		private static RecordList<SystemTable> systemTables = new RecordList<SystemTable>();
	}
}
