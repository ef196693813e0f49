/*
 * Wraps a next IDataAccess layer and answers catalog, schema, table, procedure, column, index and
 * procedure-parameter lookups from a MetadataCache entry, held in a static table shared by every
 * instance whose connection yields the same key. Foreign keys, statements, queries, connection and
 * transaction calls go straight to the next layer, or give an empty or default result when there
 * is none. Each cached lookup takes the same path: check its flag, get or create the entry, reset
 * it if expired, read it, then take a per-scope lock, re-read, fetch from the next layer and store
 * the result under a registry lock while recording how complete that scope now is. The constructor
 * marks the entry as in use and ClearEntry ends that use, so the two are meant to be called in
 * pairs.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	internal partial class CachingDataAccess : IDataAccess
	{
		/// <summary>
		/// Connection must be assigned first, because flag loading, duration and key all read it.
		/// The duration defaults to 3600 seconds. BeginUse runs only if an entry for this key
		/// already exists; a later-created entry gets no BeginUse from this instance. The cast
		/// throws InvalidCastException for any other connection type.
		/// </summary>
		public CachingDataAccess(IDataConnection iDataConnection, IDataAccess next)
		{
			this.dataAccess = next;
			this.Connection = (MongoDbConnection2) iDataConnection;
			this.metadataOptions = LoadCacheFlags(this.Connection);
			this.cacheDurationSeconds = this.GetCacheDuration(3600);
			this.CacheKey = this.GetCacheKey();
			lock (cache)
			{
				if (cache.ContainsKey(this.CacheKey))
				{
					MetadataCache memoryCache = cache.Get(this.CacheKey);
					memoryCache.BeginUse();
				}
			}
		}

		/// <summary>
		/// Swaps in a new empty table, so the next lookup from any instance builds a fresh entry;
		/// entries already held by running calls stay usable by those calls.
		/// </summary>
		public static void ResetCache()
		{
			cache = new TypedHashtable<string, MetadataCache>();
		}

		/// <summary>
		/// The unlocked read is the fast path; the locked re-check makes two threads racing on a
		/// missing key receive the same entry instead of each storing its own. Never returns null.
		/// </summary>
		internal MetadataCache GetOrCreateEntry()
		{
			string text = this.GetCacheKey();
			MetadataCache memoryCache = cache.Get(text);
			if (memoryCache != null)
			{
				return memoryCache;
			}
			lock (cache)
			{
				if (cache.ContainsKey(text))
				{
					return cache.Get(text);
				}
				memoryCache = new MetadataCache(this.Connection, this.cacheDurationSeconds);
				cache.Replace(text, memoryCache);
				return memoryCache;
			}
		}

		/// <summary>
		/// Columns, procedures and procedure parameters read one connection property; catalogs,
		/// schemas, tables and indexes accept a singular or plural name. Every database option
		/// falls back to true, so caching stays on unless turned off. Any other kind returns false.
		/// </summary>
		private static bool IsCachingEnabled(MetadataKind metadataType, MongoDbConnection2 iDataConnection)
		{
			switch (metadataType)
			{
				case MetadataKind.Catalogs:
				case MetadataKind.Schemas:
					return ReadCacheSetting(
						iDataConnection.GetConnectionProperty("cachemetadataschema"),
						iDataConnection.GetConnectionProperty("cachemetadataschemas"),
						iDataConnection.GetBoolOptionOrDefault(DbOptions.CacheMetadataSchemas, true));
				case MetadataKind.Tables:
					return ReadCacheSetting(
						iDataConnection.GetConnectionProperty("cachemetadatatable"),
						iDataConnection.GetConnectionProperty("cachemetadatatables"),
						iDataConnection.GetBoolOptionOrDefault(DbOptions.CacheMetadataTables, true));
				case MetadataKind.Columns:
					return iDataConnection.GetBoolProperty("cachemetadatatablecolumns", iDataConnection.GetBoolOptionOrDefault(DbOptions.CacheMetadataTableColumns, true));
				case MetadataKind.Procedures:
					return iDataConnection.GetBoolProperty("cachemetadataprocedures", iDataConnection.GetBoolOptionOrDefault(DbOptions.CacheMetadataProcedures, true));
				case MetadataKind.ProcedureParameters:
					return iDataConnection.GetBoolProperty("cachemetadataprocedureparameters", iDataConnection.GetBoolOptionOrDefault(DbOptions.CacheMetadataProcedureParameters, true));
				case MetadataKind.Indexes:
					return ReadCacheSetting(
						iDataConnection.GetConnectionProperty("cachemetadataindex"),
						iDataConnection.GetConnectionProperty("cachemetadataindexes"),
						iDataConnection.GetBoolOptionOrDefault(DbOptions.CacheMetadataIndex, true));
				default:
					return false;
			}
		}

		/// <summary>
		/// The first property wins when non-empty, then the second, then the default. Example:
		/// first empty, second "false", default true gives false. Any exception while parsing also
		/// yields the default.
		/// </summary>
		private static bool ReadCacheSetting(string connectionProperty, string connectionProperty2, bool boolProperty)
		{
			try
			{
				if (!StringUtil.IsEmpty(connectionProperty))
				{
					return StringUtil.ParseBool(connectionProperty, boolProperty);
				}
				if (!StringUtil.IsEmpty(connectionProperty2))
				{
					return StringUtil.ParseBool(connectionProperty2, boolProperty);
				}
				return boolProperty;
			}
			catch (Exception)
			{
				return boolProperty;
			}
		}

		/// <summary>
		/// May return null; every forwarding method below checks for that.
		/// </summary>
		public IDataAccess GetNext()
		{
			return this.dataAccess;
		}

		/// <summary>
		/// Returns 0 when there is no next layer.
		/// </summary>
		public int GetIsolationLevel()
		{
			int result;
			if (this.dataAccess == null)
			{
				result = 0;
			}
			else
			{
				result = this.dataAccess.GetIsolationLevel();
			}
			return result;
		}

		/// <summary>
		/// Returns false when there is no next layer.
		/// </summary>
		public bool GetAutoCommit()
		{
			bool result;
			if (this.dataAccess == null)
			{
				result = false;
			}
			else
			{
				result = this.dataAccess.GetAutoCommit();
			}
			return result;
		}

		public CatalogInfo[] GetCatalogs()
		{
			if (this.dataAccess == null)
			{
				return new CatalogInfo[0];
			}
			CatalogInfo[] array;
			// With catalog caching off, the call bypasses the entry entirely and nothing is
			// stored.
			if (!this.metadataOptions.Catalogs)
			{
				if (Debug)
				{
					Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
				}
				array = this.dataAccess.GetCatalogs();
				return array;
			}
			MetadataCache cacheByKey = this.GetOrCreateEntry();
			// An expired entry is cleared before reading, so stale data is never returned after
			// the duration.
			cacheByKey.ResetIfExpired();
			array = cacheByKey.GetCatalogs();
			// Null means not cached; an empty array counts as a cached answer.
			if (array != null)
			{
				return array;
			}
			// Only one thread per scope fetches from the next layer; others wait here.
			object lockObject = cacheByKey.GetLock(MetadataKind.Catalogs, null, null, null);
			lock (lockObject)
			{
				// Re-read because a thread that held the lock may have filled the entry while this
				// one waited.
				array = cacheByKey.GetCatalogs();
				if (array != null)
				{
					return array;
				}
				if (Debug)
				{
					Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
				}
				array = this.dataAccess.GetCatalogs();
				// The fetch above runs outside the registry lock, which is held only for the write
				// and scope update.
				object lockObject2 = cacheByKey.GetRegistryLock(MetadataKind.Catalogs, null, null, null);
				lock (lockObject2)
				{
					cacheByKey.SetCatalogs(array);
					cacheByKey.SetScopeState(MetadataKind.Catalogs, null, null, null, CacheAction.Complete);
				}
			}
			return array;
		}

		public SchemaInfo[] GetSchemas(string catalog)
		{
			if (this.dataAccess == null)
			{
				return new SchemaInfo[0];
			}
			SchemaInfo[] array;
			if (!this.metadataOptions.Schemas)
			{
				if (Debug)
				{
					Console.Out.WriteLine(StringUtil.Format("MetadataQuery: calling next getSchemas({0})", new string[] { catalog }));
				}
				array = this.dataAccess.GetSchemas(catalog);
				return array;
			}
			MetadataCache cacheByKey = this.GetOrCreateEntry();
			cacheByKey.ResetIfExpired();
			array = cacheByKey.GetSchemas(catalog);
			if (array != null)
			{
				return array;
			}
			object lockObject = cacheByKey.GetLock(MetadataKind.Schemas, catalog, null, null);
			lock (lockObject)
			{
				array = cacheByKey.GetSchemas(catalog);
				if (array != null)
				{
					return array;
				}
				if (Debug)
				{
					Console.Out.WriteLine(StringUtil.Format("MetadataQuery: calling next getSchemas({0})", new string[] { catalog }));
				}
				array = this.dataAccess.GetSchemas(catalog);
				object lockObject2 = cacheByKey.GetRegistryLock(MetadataKind.Schemas, catalog, null, null);
				lock (lockObject2)
				{
					// An empty result adds no schemas and leaves the catalog scope unchanged.
					// Otherwise catalogs become Complete when no catalog was named or multiple
					// catalogs are unsupported; example: catalog "db1" with multiple catalogs
					// supported gives Partial, because only one catalog was seen.
					if (array.Length > 0)
					{
						bool boolProperty = this.Connection.GetBoolOptionOrDefault(DbOptions.SupportsMultipleCatalogs, false);
						cacheByKey.AddSchemas(catalog, array);
						cacheByKey.SetScopeState(MetadataKind.Catalogs, null, null, null, (catalog == null || !boolProperty) ? CacheAction.Complete : CacheAction.Partial);
					}
					// Recorded as Complete for this catalog whatever the count, so an empty schema
					// list is remembered too.
					cacheByKey.SetScopeState(MetadataKind.Schemas, catalog, null, null, CacheAction.Complete);
				}
			}
			return array;
		}

		public TableInfo[] GetTables(string catalog, string schema, string tableName, string[] tableTypes)
		{
			if (this.dataAccess == null)
			{
				return new TableInfo[0];
			}
			TableInfo[] array;
			if (!this.metadataOptions.Tables)
			{
				if (Debug)
				{
					Console.Out.WriteLine(StringUtil.Format("MetadataQuery: calling next getTables({0}, {1}, {2})", new string[] { catalog, schema, tableName }));
				}
				array = this.dataAccess.GetTables(catalog, schema, tableName, tableTypes);
				return array;
			}
			MetadataCache cacheByKey = this.GetOrCreateEntry();
			cacheByKey.ResetIfExpired();
			array = cacheByKey.GetTables(catalog, schema, tableName, tableTypes);
			if (array != null)
			{
				return array;
			}
			object lockObject = cacheByKey.GetLock(MetadataKind.Tables, catalog, schema, tableName);
			lock (lockObject)
			{
				array = cacheByKey.GetTables(catalog, schema, tableName, tableTypes);
				if (array != null)
				{
					return array;
				}
				if (Debug)
				{
					Console.Out.WriteLine(StringUtil.Format("MetadataQuery: calling next getTables({0}, {1}, {2})", new string[] { catalog, schema, tableName }));
				}
				array = this.dataAccess.GetTables(catalog, schema, tableName, tableTypes);
				object lockObject2 = cacheByKey.GetRegistryLock(MetadataKind.Tables, catalog, schema, tableName);
				lock (lockObject2)
				{
					if (array.Length > 0)
					{
						cacheByKey.AddTables(catalog, schema, array);
						// Tables is one of the kinds listed in QueryFullMetadata and no filter was
						// given, so the fetched list is treated as covering every catalog and schema.
						if (StringUtil.IndexOf((string[]) this.Connection.GetDbOption(DbOptions.QueryFullMetadata), "Tables") > -1
							&& catalog == null && schema == null && tableName == null)
						{
							cacheByKey.SetScopeState(MetadataKind.Catalogs, null, null, null, CacheAction.Complete);
							cacheByKey.SetScopeState(MetadataKind.Schemas, null, null, null, CacheAction.Complete);
						}
						else
						{
							// Both options default to false, so a connection that sets neither
							// marks catalogs and schemas Complete.
							bool boolProperty = this.Connection.GetBoolOptionOrDefault(DbOptions.SupportsMultipleCatalogs, false);
							bool boolProperty2 = this.Connection.GetBoolOptionOrDefault(DbOptions.SupportsMultipleSchemas, false);
							cacheByKey.SetScopeState(MetadataKind.Catalogs, null, null, null, boolProperty ? CacheAction.Partial : CacheAction.Complete);
							cacheByKey.SetScopeState(MetadataKind.Schemas, catalog, null, null, boolProperty2 ? CacheAction.Partial : CacheAction.Complete);
						}
					}
					// The scope is keyed by table types rather than name; a name filter makes it
					// Partial. Example: GetTables(null, "s", "orders", null) stores Partial, while
					// the same call with a null name stores Complete.
					cacheByKey.SetScopeState(MetadataKind.Tables, catalog, schema, tableTypes, (tableName == null) ? CacheAction.Complete : CacheAction.Partial);
				}
			}
			return array;
		}

		public SpInfo[] GetProcedures(string catalog, string schema, string procName)
		{
			if (this.dataAccess == null)
			{
				return new SpInfo[0];
			}
			SpInfo[] array;
			if (!this.metadataOptions.Procedures)
			{
				if (Debug)
				{
					Console.Out.WriteLine(StringUtil.Format("MetadataQuery: calling next getProcedures({0}, {1}, {2})", new string[] { catalog, schema, procName }));
				}
				array = this.dataAccess.GetProcedures(catalog, schema, procName);
				return array;
			}
			MetadataCache cacheByKey = this.GetOrCreateEntry();
			cacheByKey.ResetIfExpired();
			array = cacheByKey.GetProcedures(catalog, schema, procName);
			if (array != null)
			{
				return array;
			}
			object lockObject = cacheByKey.GetLock(MetadataKind.Procedures, catalog, schema, procName);
			lock (lockObject)
			{
				array = cacheByKey.GetProcedures(catalog, schema, procName);
				if (array != null)
				{
					return array;
				}
				if (Debug)
				{
					Console.Out.WriteLine(StringUtil.Format("MetadataQuery: calling next getProcedures({0}, {1}, {2})", new string[] { catalog, schema, procName }));
				}
				array = this.dataAccess.GetProcedures(catalog, schema, procName);
				object lockObject2 = cacheByKey.GetRegistryLock(MetadataKind.Procedures, catalog, schema, procName);
				lock (lockObject2)
				{
					// Unlike schemas and tables, procedures are stored even when none came back.
					// The scope ignores procName and is Complete only when no name was given.
					cacheByKey.AddProcedures(catalog, schema, array);
					cacheByKey.SetScopeState(MetadataKind.Procedures, catalog, schema, null, (procName == null) ? CacheAction.Complete : CacheAction.Partial);
				}
			}
			return array;
		}

		public ColumnInfo[] GetColumns(string catalog, string schema, string tableName)
		{
			if (this.dataAccess == null)
			{
				return new ColumnInfo[0];
			}
			ColumnInfo[] array;
			if (!this.metadataOptions.Columns)
			{
				if (Debug)
				{
					Console.Out.WriteLine(StringUtil.Format("MetadataQuery: calling next getColumns({0}, {1}, {2})", new string[] { catalog, schema, tableName }));
				}
				array = this.dataAccess.GetColumns(catalog, schema, tableName);
				// With caching off, the result is still split and filtered when extra columns may
				// appear, but nothing is stored because no entry is passed.
				if (this.Connection.GetBoolOptionOrDefault(DbOptions.AllowListExtraColumns, false))
				{
					array = this.FilterCachedColumns(array, null, catalog, schema, tableName);
				}
				return array;
			}
			MetadataCache cacheByKey = this.GetOrCreateEntry();
			cacheByKey.ResetIfExpired();
			array = cacheByKey.GetColumns(catalog, schema, tableName);
			if (array != null)
			{
				return array;
			}
			object lockObject = cacheByKey.GetLock(MetadataKind.Columns, catalog, schema, tableName);
			lock (lockObject)
			{
				array = cacheByKey.GetColumns(catalog, schema, tableName);
				if (array != null)
				{
					return array;
				}
				if (Debug)
				{
					Console.Out.WriteLine(StringUtil.Format("MetadataQuery: calling next getColumns({0}, {1}, {2})", new string[] { catalog, schema, tableName }));
				}
				bool flag;
				// When Columns is listed in QueryFullMetadata, all columns of all tables are
				// fetched in one call and every table's group is stored, while only the requested
				// ones are returned.
				if (StringUtil.IndexOf((string[]) this.Connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1)
				{
					array = this.dataAccess.GetColumns(null, null, null);
					flag = true;
				}
				else
				{
					array = this.dataAccess.GetColumns(catalog, schema, tableName);
					// Without a full fetch, filtering is needed only when the next layer may
					// return columns of other tables.
					flag = this.Connection.GetBoolOptionOrDefault(DbOptions.AllowListExtraColumns, false);
				}
				object lockObject2 = cacheByKey.GetRegistryLock(MetadataKind.Columns, catalog, schema, tableName);
				lock (lockObject2)
				{
					if (flag)
					{
						array = this.FilterCachedColumns(array, cacheByKey, catalog, schema, tableName);
					}
					else
					{
						// Stored as returned, under the requested catalog, schema and table.
						cacheByKey.SetColumns(catalog, schema, tableName, array);
					}
				}
			}
			return array;
		}

		/// <summary>
		/// Not cached. Returns null rather than an empty array when there is no next layer.
		/// </summary>
		public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string tableName, int keyType)
		{
			if (this.dataAccess == null)
			{
				return null;
			}
			return this.dataAccess.GetForeignKeys(catalog, schema, tableName, keyType);
		}

		/// <summary>
		/// Same locking pattern as the other lookups; results are stored whatever their count and
		/// no scope state is recorded.
		/// </summary>
		public IndexInfo[] GetIndexes(string catalog, string schema, string tableName)
		{
			if (this.dataAccess == null)
			{
				return new IndexInfo[0];
			}
			IndexInfo[] array;
			if (!this.metadataOptions.Indexes)
			{
				if (Debug)
				{
					Console.Out.WriteLine(StringUtil.Format("MetadataQuery: calling next getIndexes({0}, {1}, {2})", new string[] { catalog, schema, tableName }));
				}
				array = this.dataAccess.GetIndexes(catalog, schema, tableName);
				return array;
			}
			MetadataCache cacheByKey = this.GetOrCreateEntry();
			cacheByKey.ResetIfExpired();
			array = cacheByKey.GetIndexes(catalog, schema, tableName);
			if (array != null)
			{
				return array;
			}
			object lockObject = cacheByKey.GetLock(MetadataKind.Indexes, catalog, schema, tableName);
			lock (lockObject)
			{
				array = cacheByKey.GetIndexes(catalog, schema, tableName);
				if (array != null)
				{
					return array;
				}
				if (Debug)
				{
					Console.Out.WriteLine(StringUtil.Format("MetadataQuery: calling next getIndexes({0}, {1}, {2})", new string[] { catalog, schema, tableName }));
				}
				array = this.dataAccess.GetIndexes(catalog, schema, tableName);
				object lockObject2 = cacheByKey.GetRegistryLock(MetadataKind.Indexes, catalog, schema, tableName);
				lock (lockObject2)
				{
					cacheByKey.SetIndexes(catalog, schema, tableName, array);
				}
			}
			return array;
		}

		/// <summary>
		/// Same pattern as GetIndexes; the third argument is passed unchanged to the next layer and
		/// the entry.
		/// </summary>
		public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string tableName)
		{
			if (this.dataAccess == null)
			{
				return new SpParameterInfo[0];
			}
			SpParameterInfo[] array;
			if (!this.metadataOptions.ProcedureParameters)
			{
				if (Debug)
				{
					Console.Out.WriteLine(StringUtil.Format("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", new string[] { catalog, schema, tableName }));
				}
				array = this.dataAccess.GetProcedureParameters(catalog, schema, tableName);
				return array;
			}
			MetadataCache cacheByKey = this.GetOrCreateEntry();
			cacheByKey.ResetIfExpired();
			array = cacheByKey.GetProcedureParameters(catalog, schema, tableName);
			if (array != null)
			{
				return array;
			}
			object lockObject = cacheByKey.GetLock(MetadataKind.ProcedureParameters, catalog, schema, tableName);
			lock (lockObject)
			{
				array = cacheByKey.GetProcedureParameters(catalog, schema, tableName);
				if (array != null)
				{
					return array;
				}
				if (Debug)
				{
					Console.Out.WriteLine(StringUtil.Format("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", new string[] { catalog, schema, tableName }));
				}
				array = this.dataAccess.GetProcedureParameters(catalog, schema, tableName);
				object lockObject2 = cacheByKey.GetRegistryLock(MetadataKind.ProcedureParameters, catalog, schema, tableName);
				lock (lockObject2)
				{
					cacheByKey.SetProcedureParameters(catalog, schema, tableName, array);
				}
			}
			return array;
		}

		/// <summary>
		/// Gives null when there is no next layer.
		/// </summary>
		public IDataStatement CreateStatement(SQLQuery query)
		{
			IDataStatement result;
			if (this.dataAccess == null)
			{
				result = null;
			}
			else
			{
				result = this.dataAccess.CreateStatement(query);
			}
			return result;
		}

		/// <summary>
		/// Gives null when there is no next layer.
		/// </summary>
		public PreparedResult PrepareQuery(IDataStatement stmt)
		{
			if (this.dataAccess != null)
			{
				return this.dataAccess.PrepareQuery(stmt);
			}
			return null;
		}

		/// <summary>
		/// Gives null when there is no next layer.
		/// </summary>
		public IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection parameters, int fetchSize)
		{
			if (this.dataAccess != null)
			{
				return this.dataAccess.ExecuteQuery(stmt, parameters, fetchSize);
			}
			return null;
		}

		/// <summary>
		/// This and the following connection and transaction calls are silently skipped when there
		/// is no next layer.
		/// </summary>
		public void TestConnection()
		{
			if (this.dataAccess == null)
			{
				return;
			}
			this.dataAccess.TestConnection();
		}

		public void Connect()
		{
			if (this.dataAccess == null)
			{
				return;
			}
			this.dataAccess.Connect();
		}

		public void Disconnect()
		{
			if (this.dataAccess == null)
			{
				return;
			}
			this.dataAccess.Disconnect();
		}

		public void Reset()
		{
			if (this.dataAccess == null)
			{
				return;
			}
			this.dataAccess.Reset();
		}

		public void SetAutoCommit(bool autoCommit)
		{
			if (this.dataAccess == null)
			{
				return;
			}
			this.dataAccess.SetAutoCommit(autoCommit);
		}

		public void BeginTransaction()
		{
			if (this.dataAccess == null)
			{
				return;
			}
			this.dataAccess.BeginTransaction();
		}

		public void CommitTransaction()
		{
			if (this.dataAccess == null)
			{
				return;
			}
			this.dataAccess.CommitTransaction();
		}

		public void RollbackTransaction()
		{
			if (this.dataAccess == null)
			{
				return;
			}
			this.dataAccess.RollbackTransaction();
		}

		public void SetIsolationLevel(int isolationLevel)
		{
			if (this.dataAccess == null)
			{
				return;
			}
			this.dataAccess.SetIsolationLevel(isolationLevel);
		}

		public void CancelQuery(IDataStatement stmt)
		{
		}

		/// <summary>
		/// Removes the entry for every instance sharing this key; the next lookup creates a fresh
		/// one through GetOrCreateEntry.
		/// </summary>
		public void RemoveCurrentEntry()
		{
			lock (cache)
			{
				string text = this.GetCacheKey();
				if (cache.ContainsKey(text))
				{
					cache.Extract(text);
				}
			}
		}

		/// <summary>
		/// Creates the entry if missing, so invalidating never fails for lack of one.
		/// </summary>
		public void InvalidateEntry(MetadataKind metadataType, string catalog, string schema, string tableName)
		{
			MetadataCache cacheByKey = this.GetOrCreateEntry();
			cacheByKey.Invalidate(metadataType, catalog, schema, tableName);
		}

		/// <summary>
		/// Counterpart of the BeginUse in the constructor; the entry stays in the table and EndUse
		/// is skipped if it was removed meanwhile.
		/// </summary>
		public void ClearEntry()
		{
			lock (cache)
			{
				if (cache.ContainsKey(this.CacheKey))
				{
					MetadataCache memoryCache = cache.Get(this.CacheKey);
					memoryCache.EndUse();
				}
			}
		}

		/// <summary>
		/// Catalogs share the schema setting and TableList shares the table setting, so each pair
		/// always holds the same value.
		/// </summary>
		public static CacheFlags LoadCacheFlags(MongoDbConnection2 connection)
		{
			CacheFlags flags = new CacheFlags();
			flags.Catalogs = flags.Schemas = IsCachingEnabled(MetadataKind.Schemas, connection);
			flags.TableList = flags.Tables = IsCachingEnabled(MetadataKind.Tables, connection);
			flags.Columns = IsCachingEnabled(MetadataKind.Columns, connection);
			flags.Procedures = IsCachingEnabled(MetadataKind.Procedures, connection);
			flags.ProcedureParameters = IsCachingEnabled(MetadataKind.ProcedureParameters, connection);
			flags.Indexes = IsCachingEnabled(MetadataKind.Indexes, connection);
			return flags;
		}

		/// <summary>
		/// Groups the columns by table, stores each group in the entry when one is given, and keeps
		/// only groups that match the filters, where an empty filter matches anything. Example:
		/// schema "s", table "t", no catalog keeps s.t but drops s.u and x.t. Output follows the
		/// sorted group keys, not the input order.
		/// </summary>
		private ColumnInfo[] FilterCachedColumns(ColumnInfo[] columns, MetadataCache cache, string catalog, string schema, string table)
		{
			ItemList<ColumnInfo> list = new ItemList<ColumnInfo>();
			ComparableSortedMap<string, ItemList<ColumnInfo>> sortedDictionary = this.GetColumnBuckets(columns);
			foreach (string key in sortedDictionary.Keys)
			{
				ItemList<ColumnInfo> list2 = sortedDictionary.Lookup(key);
				if (cache != null)
				{
					// Each group is stored under the names of its own first column, so a full
					// fetch fills every table, not just the one requested.
					cache.SetColumns(list2.Get(0).GetCatalogName(), list2.Get(0).GetSchemaName(), list2.Get(0).GetTableName(), list2.ToArray(typeof(ColumnInfo)));
				}
				bool skip;
				if ((StringUtil.IsEmpty(catalog) || StringUtil.AreEqual(list2.Get(0).GetCatalogName(), catalog))
					&& (StringUtil.IsEmpty(schema) || StringUtil.AreEqual(list2.Get(0).GetSchemaName(), schema)))
				{
					skip = !StringUtil.IsEmpty(table) && !StringUtil.AreEqual(list2.Get(0).GetTableName(), table);
				}
				else
				{
					skip = true;
				}
				if (!skip)
				{
					list.AddAll((ICollection<ColumnInfo>) list2);
				}
			}
			return list.ToArray(typeof(ColumnInfo));
		}

		/// <summary>
		/// Starts from the public connection string and appends ";name=hash" for each string-valued
		/// property not prefixed "_persist_"; other values are ignored. The upper-cased result
		/// means two connections with equal strings and equal string properties share one entry.
		/// </summary>
		private string GetConnectionKeys()
		{
			string text = this.Connection.GetPublicConnectionString();
			foreach (string current in this.Connection.ListConnectionPropertyNames())
			{
				if (current.StartsWith("_persist_"))
				{
					continue;
				}
				object value = this.Connection.GetRawConnectionProperty(current);
				if (!(value is string))
				{
					continue;
				}
				object obj = text;
				text = string.Concat(new object[]
				{
					obj,
					";",
					current,
					"=",
					value.GetHashCode()
				});
			}
			return text.ToUpper();
		}

		/// <summary>
		/// A ResolverException while parsing is logged and the default is used.
		/// </summary>
		private int GetCacheDuration(int defaultDuration)
		{
			string connectionProperty = this.Connection.GetConnectionProperty("schemacacheduration");
			if (!StringUtil.IsEmpty(connectionProperty))
			{
				try
				{
					return StringUtil.ParseInt(connectionProperty, defaultDuration);
				}
				catch (ResolverException)
				{
					this.Connection.WriteLog("The QueryCache property requires a numeric value.", 3, "META", "Cache ");
				}
			}
			return defaultDuration;
		}

		/// <summary>
		/// Computed once and kept; after construction later property changes do not change the key.
		/// </summary>
		private string GetCacheKey()
		{
			string result;
			if (StringUtil.IsEmpty(this.CacheKey))
			{
				this.CacheKey = this.GetConnectionKeys();
			}
			result = this.CacheKey;
			return result;
		}

		/// <summary>
		/// Columns are bucketed by table under case-insensitive keys. The key is rebuilt only when
		/// IsDifferentTable reports a change, so consecutive columns of one table reuse it.
		/// lastColumnKey survives between calls, so the first column of a call can reuse the
		/// previous call's last key.
		/// </summary>
		private ComparableSortedMap<string, ItemList<ColumnInfo>> GetColumnBuckets(ColumnInfo[] columns)
		{
			ComparableSortedMap<string, ItemList<ColumnInfo>> sortedDictionary = new ComparableSortedMap<string, ItemList<ColumnInfo>>((IComparer<string>) StringComparer.CurrentCultureIgnoreCase);
			ColumnInfo[] array = columns;
			for (int i = 0; i < array.Length; i++)
			{
				ColumnInfo columnInfo = array[i];
				if (this.lastColumnKey == null)
				{
					this.lastColumnKey = MetadataCache.BuildKey(columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName());
				}
				else if (this.IsDifferentTable(columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName()))
				{
					this.lastColumnKey = MetadataCache.BuildKey(columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName());
				}
				if (sortedDictionary.ContainsKey(this.lastColumnKey))
				{
					sortedDictionary.Lookup(this.lastColumnKey).Add(columnInfo);
				}
				else
				{
					ItemList<ColumnInfo> list = new ItemList<ColumnInfo>();
					list.Add(columnInfo);
					sortedDictionary.Replace(this.lastColumnKey, list);
				}
			}
			return sortedDictionary;
		}

		/// <summary>
		/// Walks backward from the end of lastColumnKey, matching the table, then the schema, then
		/// the catalog against upper-cased input and skipping '\0' characters in the key. The
		/// catalog is checked only when a schema is given. Example: key "ORDERS", table "Orders",
		/// no schema: six characters match and no key is left, so it is the same table; table
		/// "ORDER" fails at once since 'S' differs from 'R'.
		/// </summary>
		private bool IsDifferentTable(string catalog, string schema, string table)
		{
			int num = table.Length - 1;
			int num2 = this.lastColumnKey.Length - 1;
			char c;
			while (num >= 0)
			{
				if (num2 < 0)
				{
					return true;
				}
				c = this.lastColumnKey[num2];
				if (c == '\0')
				{
					num2--;
					continue;
				}
				if (c != char.ToUpper(table[num]))
				{
					return true;
				}
				num--;
				num2--;
			}
			if (!StringUtil.IsEmpty(schema))
			{
				num = schema.Length - 1;
				while (num >= 0)
				{
					if (num2 < 0)
					{
						return true;
					}
					c = this.lastColumnKey[num2];
					if (c == '\0')
					{
						num2--;
						continue;
					}
					if (c != char.ToUpper(schema[num]))
					{
						return true;
					}
					num--;
					num2--;
				}
				if (!StringUtil.IsEmpty(catalog))
				{
					num = catalog.Length - 1;
					while (num >= 0)
					{
						if (num2 < 0)
						{
							return true;
						}
						c = this.lastColumnKey[num2];
						if (c == '\0')
						{
							num2--;
							continue;
						}
						if (c != char.ToUpper(catalog[num]))
						{
							return true;
						}
						num--;
						num2--;
					}
				}
			}
			// Leftover non-'\0' key characters mean the old key named something longer, so the
			// table differs.
			return num2 > 0 && this.lastColumnKey[num2] != '\0';
		}

		/// <summary>
		/// Passed only to newly created entries; an entry made by another instance keeps its own
		/// duration.
		/// </summary>
		private int cacheDurationSeconds;

		/// <summary>
		/// The next layer; may be null.
		/// </summary>
		private IDataAccess dataAccess;

		/// <summary>
		/// Read once in the constructor; later connection changes do not affect it.
		/// </summary>
		private CacheFlags metadataOptions;

		protected internal string CacheKey;

		protected internal MongoDbConnection2 Connection;

		/// <summary>
		/// Key of the last table seen while bucketing columns.
		/// </summary>
		private string lastColumnKey;

		/// <summary>
		/// When true, each call that goes to the next layer is traced to the console.
		/// </summary>
		private static bool Debug = false;

		/// <summary>
		/// Shared by all instances; also the lock that guards adding and removing entries.
		/// </summary>
		private static TypedHashtable<string, MetadataCache> cache = new TypedHashtable<string, MetadataCache>();
	}
}
