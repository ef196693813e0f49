/*
 * Holds database metadata for one connection in two layers. Catalogs, schemas, tables and
 * procedures live in a CacheStore tree. Columns, indexes and procedure parameters live in three
 * flat tables keyed by BuildCacheKey, and each entry is stamped when it is stored. Store methods
 * file results after a load, and Get methods return null when the cache cannot answer, so the
 * caller goes to the connection. MarkLoaded and ResetCaches drop entries, and both lock on the
 * current store object. Missing catalog and schema names are filled from the connection's
 * defaults, which are read once at construction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class SchemaCache
	{
		/// <summary>
		/// Connection defaults captured in the constructor; they fill in missing names in lookups,
		/// keys and lock scopes.
		/// </summary>
		private string defaultSchema;

		private string defaultCatalog;

		private CacheStore store;

		private DataConnection connection;

		private int refCount;

		/// <summary>
		/// Lock objects handed out by GetLockObject, one per normalized scope key.
		/// </summary>
		private TypedHashtable<string, object> lockObjects = new TypedHashtable<string, object>();

		/// <summary>
		/// The three detail caches are keyed by BuildCacheKey(catalog, schema, object); each holds
		/// the array in TimedValue.A together with the Clock.x() reading taken when it was stored.
		/// </summary>
		private TypedHashtable<string, TimedValue> indexCache = new TypedHashtable<string, TimedValue>();

		private TypedHashtable<string, TimedValue> columnCache = new TypedHashtable<string, TimedValue>();

		private TypedHashtable<string, TimedValue> parameterCache = new TypedHashtable<string, TimedValue>();

		private int cacheTimeout;

		/// <summary>
		/// Once set, a table missing from columnCache is answered with no columns instead of null.
		/// </summary>
		private bool columnsFullyLoaded = false;

		public SchemaCache(DataConnection connection, int cacheTimeout)
		{
			defaultSchema = connection.GetSchemaName();
			defaultCatalog = connection.GetCatalogName();
			store = new CacheStore(connection);
			this.connection = connection;
			this.cacheTimeout = cacheTimeout;
			refCount = 1;
		}

		static public string NormalizeKey(string name)
		{
			// Case is ignored and null maps to the same key as an empty name, e.g. "sales" and
			// "SALES" both give "SALES".
			return (name == null) ? "" : name.ToUpper();
		}

		static public string BuildCacheKey(string catalogName, string schemaName, string objectName)
		{
			// Each part is followed by a NUL separator even when the part is left out, so every
			// key has three separators and part boundaries stay distinct. E.g. ("db", "dbo",
			// "orders") gives "DB\0DBO\0ORDERS\0" and ("db", null, null) gives "DB\0\0\0". The
			// result is upper-cased, like NormalizeKey.
			StringBuilder builder = new StringBuilder();
			string key;
			if (!StringUtil.Xh(catalogName))
			{
				builder.Append(catalogName);
			}
			builder.Append('\0');
			if (!StringUtil.Xh(schemaName))
			{
				builder.Append(schemaName);
			}
			builder.Append('\0');
			if (!StringUtil.Xh(objectName))
			{
				builder.Append(objectName);
			}
			builder.Append('\0');
			key = builder.ToString().ToUpper();
			return key;
		}

		public void StoreCatalogs(CatalogInfo[] catalogInfos)
		{
			store.LoadCatalogs(catalogInfos);
		}

		public CatalogInfo[] GetCatalogs()
		{
			// A null from the store means the catalog set is not known to be complete and is
			// passed on as null; an empty array means there really are no catalogs.
			RecordList<object> items = store.CollectObjects(MetadataObjectKind.Catalog, null, null, null, null);
			CatalogInfo[] result;
			if (items != null)
			{
				CatalogInfo[] array = new CatalogInfo[items.CountItems()];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = (CatalogInfo)items.GetAt(i);
				}
				result = array;
			}
			else
			{
				result = null;
			}
			return result;
		}

		public void StoreSchemas(string catalogName, SchemaInfo[] schemaInfos)
		{
			for (int i = 0; i < schemaInfos.Length; i++)
			{
				SchemaInfo schemaInfo = schemaInfos[i];
				// The row's own catalog is preferred over the argument, so a load that spans
				// catalogs files each schema under its own node.
				string resolvedCatalog = ResolveCatalog(catalogName, schemaInfo.GetCatalogName());
				string schemaName = schemaInfo.GetSchemaName();
				store.RecordObject(MetadataObjectKind.Schema, resolvedCatalog, null, schemaName, schemaInfo);
			}
		}

		public SchemaInfo[] GetSchemas(string catalogName)
		{
			// A named catalog that is not cached, or a null catalog before the catalog set is
			// Complete, yields null.
			RecordList<object> items = store.CollectObjects(MetadataObjectKind.Schema, catalogName, null, null, null);
			SchemaInfo[] result;
			if (items != null)
			{
				SchemaInfo[] array = new SchemaInfo[items.CountItems()];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = (SchemaInfo)items.GetAt(i);
				}
				result = array;
			}
			else
			{
				result = null;
			}
			return result;
		}

		public void StoreTables(string catalogName, string schemaName, TableInfo[] tableInfos)
		{
			for (int i = 0; i < tableInfos.Length; i++)
			{
				TableInfo tableInfo = tableInfos[i];
				// Each row's catalog and schema take precedence over the arguments, so rows from
				// several schemas in one load are filed apart.
				string resolvedCatalog = ResolveCatalog(catalogName, tableInfo.GetCatalogName());
				string resolvedSchema = ResolveSchema(schemaName, tableInfo.GetSchemaName());
				store.RecordObject(MetadataObjectKind.Table, resolvedCatalog, resolvedSchema, tableInfo.GetTableName(), tableInfo);
			}
		}

		public TableInfo[] GetTables(string catalogName, string schemaName, string tableName, string[] tableTypes)
		{
			bool supportsMultipleCatalogs;
			// Without multiple-catalog support, the caller's catalog is replaced by defaultCatalog
			// even when one was given; schemas are handled the same way below.
			if (!(supportsMultipleCatalogs = connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false)))
			{
				catalogName = defaultCatalog;
			}
			bool supportsMultipleSchemas;
			if (!(supportsMultipleSchemas = connection.GetBoolOption(DbOptions.SupportsMultipleSchemas, false)))
			{
				schemaName = defaultSchema;
			}
			RecordList<object> items = store.CollectObjects(MetadataObjectKind.Table, catalogName, schemaName, tableName, tableTypes);
			TableInfo[] result;
			if (items != null)
			{
				RecordList<TableInfo> tables = new RecordList<TableInfo>(items.CountItems());
				for (int i = 0; i < items.CountItems(); i++)
				{
					TableInfo table = (TableInfo)items.GetAt(i);
					// A row is kept when tableTypes is null or when StringUtil.sb accepts the
					// row's GetTableType().
					if (tableTypes == null || StringUtil.sb(tableTypes, table.GetTableType()))
					{
						tables.Add(table);
					}
				}
				result = tables.ToArray();
			}
			else
			{
				result = null;
			}
			return result;
		}

		public void StoreProcedures(string catalogName, string schemaName, SpInfo[] spInfos)
		{
			for (int i = 0; i < spInfos.Length; i++)
			{
				SpInfo spInfo = spInfos[i];
				string resolvedCatalog = ResolveCatalog(catalogName, spInfo.GetCatalogName());
				string resolvedSchema = ResolveSchema(schemaName, spInfo.GetSchemaName());
				store.RecordObject(MetadataObjectKind.Procedure, resolvedCatalog, resolvedSchema, spInfo.GetProcedureName(), spInfo);
			}
		}

		public SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName)
		{
			bool supportsMultipleCatalogs;
			// Same default substitution as GetTables; the store result is copied without a type
			// filter.
			if (!(supportsMultipleCatalogs = connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false)))
			{
				catalogName = defaultCatalog;
			}
			bool supportsMultipleSchemas;
			if (!(supportsMultipleSchemas = connection.GetBoolOption(DbOptions.SupportsMultipleSchemas, false)))
			{
				schemaName = defaultSchema;
			}
			RecordList<object> items = store.CollectObjects(MetadataObjectKind.Procedure, catalogName, schemaName, procedureName, null);
			SpInfo[] result;
			if (items != null)
			{
				SpInfo[] array = new SpInfo[items.CountItems()];
				for (int j = 0; j < items.CountItems(); j++)
				{
					array[j] = (SpInfo)items.GetAt(j);
				}
				result = array;
			}
			else
			{
				result = null;
			}
			return result;
		}

		public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			// Defaults are filled in first, so a call without catalog or schema reads the entries
			// for the connection's default catalog and schema.
			if (catalogName == null)
			{
				catalogName = defaultCatalog;
			}
			if (schemaName == null)
			{
				schemaName = defaultSchema;
			}
			string key = BuildCacheKey(catalogName, schemaName, tableName);
			ColumnInfo[] result;
			if (tableName != null)
			{
				if (columnCache.ContainsKey(key))
				{
					TimedValue entry = columnCache.GetItem(key);
					result = (ColumnInfo[])entry.A;
				}
				else
				{
					// A miss returns an empty array once columnsFullyLoaded is set, and null
					// otherwise so that the caller loads the table's columns.
					if (columnsFullyLoaded)
					{
						result = new ColumnInfo[0];
					}
					else
					{
						result = null;
					}
				}
			}
			else
			{
				RecordList<ColumnInfo> columns = null;
				string prefix;
				// Without a table name, every entry under a catalog or schema prefix is gathered.
				// The prefix is cut from a BuildCacheKey result: ("db", "dbo", null) gives
				// "DB\0DBO\0\0", trimmed by 1 to "DB\0DBO\0"; ("db", null, null) gives "DB\0\0\0",
				// trimmed by 2 to "DB\0"; when StringUtil.Xh flags the catalog, "\0\0\0" is
				// trimmed by 3 to an empty prefix.
				if (!StringUtil.Xh(catalogName))
				{
					if (!StringUtil.Xh(schemaName))
					{
						prefix = BuildCacheKey(catalogName, schemaName, null);
						prefix = prefix.Substring(0, prefix.Length - 1);
					}
					else
					{
						prefix = BuildCacheKey(catalogName, null, null);
						prefix = prefix.Substring(0, prefix.Length - 2);
					}
				}
				else
				{
					prefix = BuildCacheKey(catalogName, null, null);
					prefix = prefix.Substring(0, prefix.Length - 3);
				}
				TypedHashtable<string, TimedValue> table = columnCache;
				IValueSource keys = table.GetKeyList();
				while (keys.YO())
				{
					string cachedKey = (string)keys.Yi();
					// Keys are tested against the prefix with StringUtil.Q, and the arrays of
					// every accepted key are joined in the order GetKeyList yields them.
					if (StringUtil.Q(cachedKey, prefix, false))
					{
						if (columns == null)
						{
							columns = new RecordList<ColumnInfo>();
						}
						ColumnInfo[] cached = (ColumnInfo[])table.GetItem(cachedKey).A;
						foreach (ColumnInfo item in cached)
						{
							columns.Add(item);
						}
					}
				}
				// The result is null when no key was accepted, even if columnsFullyLoaded is set.
				result = ((columns != null) ? columns.ToArray() : null);
			}
			return result;
		}

		public SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName)
		{
			if (catalogName == null)
			{
				catalogName = defaultCatalog;
			}
			if (schemaName == null)
			{
				schemaName = defaultSchema;
			}
			string key = BuildCacheKey(catalogName, schemaName, procedureName);
			SpParameterInfo[] result;
			// Only the exact key is looked up, and there is no empty-array fallback, so any miss
			// returns null.
			if (parameterCache.ContainsKey(key))
			{
				TimedValue entry = parameterCache.GetItem(key);
				result = (SpParameterInfo[])entry.A;
			}
			else
			{
				result = null;
			}
			return result;
		}

		public IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName)
		{
			if (catalogName == null)
			{
				catalogName = defaultCatalog;
			}
			if (schemaName == null)
			{
				schemaName = defaultSchema;
			}
			string key = BuildCacheKey(catalogName, schemaName, tableName);
			IndexInfo[] result;
			if (indexCache.ContainsKey(key))
			{
				TimedValue entry = indexCache.GetItem(key);
				result = (IndexInfo[])entry.A;
			}
			else
			{
				result = null;
			}
			return result;
		}

		public void StoreIndexes(string catalogName, string schemaName, string tableName, IndexInfo[] indexInfos)
		{
			string key;
			// An empty or null load is still stored, as an empty array, so the next GetIndexes for
			// that table returns an empty array instead of null.
			if (indexInfos == null || indexInfos.Length == 0)
			{
				key = BuildCacheKey(ResolveCatalog(catalogName, (string)null), ResolveSchema(schemaName, (string)null), tableName);
				CacheIndexes(key, new IndexInfo[0]);
			}
			else
			{
				// Catalog and schema come from the first row, falling back through ResolveCatalog
				// and ResolveSchema, and all rows are stored under that one key.
				key = BuildCacheKey(ResolveCatalog(catalogName, indexInfos[0].GetCatalogName()), ResolveSchema(schemaName, indexInfos[0].GetSchemaName()), tableName);
				CacheIndexes(key, indexInfos);
			}
		}

		public void StoreColumns(string catalogName, string schemaName, string tableName, ColumnInfo[] columnInfos)
		{
			if (columnInfos == null || columnInfos.Length == 0)
			{
				string key = BuildCacheKey(ResolveCatalog(catalogName, (string)null), ResolveSchema(schemaName, (string)null), tableName);
				CacheColumns(key, new ColumnInfo[0]);
			}
			else
			{
				bool needsGrouping;
				// Grouping is needed when the arguments do not pin down one table: no table name,
				// no catalog while several catalogs are supported, or no schema while several
				// schemas are supported. Each column is then filed under the key of its own
				// catalog, schema and table, e.g. columns of ORDERS and LINES from one call become
				// two entries.
				if (tableName != null && (catalogName != null || !connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false)))
				{
					needsGrouping = schemaName == null && connection.GetBoolOption(DbOptions.SupportsMultipleSchemas, false);
				}
				else
				{
					needsGrouping = true;
				}
				if (needsGrouping)
				{
					TypedHashtable<string, RecordList<ColumnInfo>> groups = new TypedHashtable<string, RecordList<ColumnInfo>>();
					int index = 0;
					int count = ((columnInfos != null) ? columnInfos.Length : 0);
					while (index < count)
					{
						ColumnInfo column = columnInfos[index];
						string resolvedCatalog = ResolveCatalog(catalogName, column.GetCatalogName());
						string resolvedSchema = ResolveSchema(schemaName, column.GetSchemaName());
						string columnTable = column.GetTableName();
						string key = BuildCacheKey(resolvedCatalog, resolvedSchema, columnTable);
						RecordList<ColumnInfo> group;
						if (groups.ContainsKey(key))
						{
							group = groups.GetItem(key);
						}
						else
						{
							group = new RecordList<ColumnInfo>();
							groups.Put(key, group);
						}
						group.Add(column);
						index++;
					}
					IValueSource keys = groups.GetKeyList();
					while (keys.YO())
					{
						string groupKey = (string)keys.Yi();
						RecordList<ColumnInfo> group = groups.GetItem(groupKey);
						CacheColumns(groupKey, group.ToArray());
					}
				}
				else
				{
					// Single-table case: every row goes under one key built from the first row's
					// catalog and schema.
					string key = BuildCacheKey(ResolveCatalog(catalogName, columnInfos[0].GetCatalogName()), ResolveSchema(schemaName, columnInfos[0].GetSchemaName()), tableName);
					CacheColumns(key, columnInfos);
				}
				// The flag is set only after a non-empty load, and only when StringUtil.sh on the
				// QueryFullMetadata option array and "Columns" returns more than -1.
				if (StringUtil.sh((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1)
				{
					columnsFullyLoaded = true;
				}
			}
		}

		public void StoreProcedureParameters(string catalogName, string schemaName, string spName, SpParameterInfo[] spParameterInfos)
		{
			string key;
			if (spParameterInfos == null || spParameterInfos.Length == 0)
			{
				key = BuildCacheKey(ResolveCatalog(catalogName, (string)null), ResolveSchema(schemaName, (string)null), spName);
				// Same empty-load rule as StoreIndexes: an empty array is cached, so a later
				// lookup returns it instead of null.
				CacheParameters(key, new SpParameterInfo[0]);
			}
			else
			{
				key = BuildCacheKey(ResolveCatalog(catalogName, spParameterInfos[0].GetCatalogName()), ResolveSchema(schemaName, spParameterInfos[0].GetSchemaName()), spName);
				CacheParameters(key, spParameterInfos);
			}
		}

		public void ApplyStatus(MetadataObjectKind kind, string catalogName, string schemaName, string[] types, LoadState state)
		{
			// Sends a load status to the catalog set or to catalog nodes; kinds other than
			// catalog, schema, table and procedure are ignored.
			if (kind == MetadataObjectKind.Catalog)
			{
				SetCatalogState(state);
			}
			else
			{
				if (kind == MetadataObjectKind.Schema)
				{
					SetSchemaState(catalogName, state);
				}
				else
				{
					if (kind == MetadataObjectKind.Table)
					{
						SetTableState(catalogName, schemaName, types, state);
					}
					else
					{
						if (kind == MetadataObjectKind.Procedure)
						{
							SetProcedureState(catalogName, schemaName, state);
						}
					}
				}
			}
		}

		public void ResetCaches()
		{
			object lockObject;
			// The lock is the store instance as read here. Keeping it in a local lets Exit release
			// that same object after store has been replaced inside the block.
			System.Threading.Monitor.Enter(lockObject = GetStoreLock(MetadataObjectKind.Catalog, null, null, null));
			try
			{
				// Nothing changes unless the store has expired; then the tree, the three detail
				// caches and columnsFullyLoaded are all reset together.
				if (store.IsExpired(cacheTimeout))
				{
					store = new CacheStore(connection);
					indexCache = new TypedHashtable<string, TimedValue>();
					columnCache = new TypedHashtable<string, TimedValue>();
					parameterCache = new TypedHashtable<string, TimedValue>();
					columnsFullyLoaded = false;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}

		public bool IsFresh(MetadataObjectKind kind, string catalogName, string schemaName, string objectName)
		{
			// For tree kinds, the answer is the whole store's expiry, so it is true once the store
			// is older than cacheTimeout.
			if (kind == MetadataObjectKind.Catalog || kind == MetadataObjectKind.Schema || kind == MetadataObjectKind.Table || kind == MetadataObjectKind.View || kind == MetadataObjectKind.Procedure)
			{
				return store.IsExpired(cacheTimeout);
			}
			// Catalog and schema are used as passed here, without the defaults that the Get
			// methods fill in.
			string key = BuildCacheKey(catalogName, schemaName, objectName);
			if (objectName != null)
			{
				// With an object name, the result is true only for an existing entry whose
				// IsExpired(cacheTimeout) is true; a missing entry falls through to false.
				if (kind == MetadataObjectKind.Column)
				{
					if (columnCache.ContainsKey(key))
					{
						return columnCache.GetItem(key).IsExpired(cacheTimeout);
					}
				}
				else
				{
					if (kind == MetadataObjectKind.Index)
					{
						if (indexCache.ContainsKey(key))
						{
							return indexCache.GetItem(key).IsExpired(cacheTimeout);
						}
					}
					else
					{
						if (kind == MetadataObjectKind.ProcedureParameter)
						{
							if (parameterCache.ContainsKey(key))
							{
								return parameterCache.GetItem(key).IsExpired(cacheTimeout);
							}
						}
					}
				}
			}
			else
			{
				string prefix;
				// Builds the same prefixes as GetColumns, chosen by null checks here, e.g. ("db",
				// null) gives "DB\0". The result is true as soon as one key accepted by
				// StringUtil.Q holds an expired entry.
				if (catalogName != null)
				{
					if (schemaName != null)
					{
						prefix = BuildCacheKey(catalogName, schemaName, null);
						prefix = prefix.Substring(0, prefix.Length - 1);
					}
					else
					{
						prefix = BuildCacheKey(catalogName, null, null);
						prefix = prefix.Substring(0, prefix.Length - 2);
					}
				}
				else
				{
					prefix = BuildCacheKey(catalogName, null, null);
					prefix = prefix.Substring(0, prefix.Length - 3);
				}
				if (kind == MetadataObjectKind.Column)
				{
					IValueSource keys = columnCache.GetKeyList();
					while (keys.YO())
					{
						string cachedKey = (string)keys.Yi();
						if (StringUtil.Q(cachedKey, prefix, false) && columnCache.GetItem(cachedKey).IsExpired(cacheTimeout))
						{
							return true;
						}
					}
				}
				else
				{
					if (kind == MetadataObjectKind.Index)
					{
						IValueSource keys = indexCache.GetKeyList();
						while (keys.YO())
						{
							string cachedKey = (string)keys.Yi();
							if (StringUtil.Q(cachedKey, prefix, false) && indexCache.GetItem(cachedKey).IsExpired(cacheTimeout))
							{
								return true;
							}
						}
					}
					else
					{
						if (kind == MetadataObjectKind.ProcedureParameter)
						{
							IValueSource keys = parameterCache.GetKeyList();
							while (keys.YO())
							{
								string cachedKey = (string)keys.Yi();
								if (StringUtil.Q(cachedKey, prefix, false) && parameterCache.GetItem(cachedKey).IsExpired(cacheTimeout))
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		public void MarkLoaded(MetadataObjectKind kind, string catalogName, string schemaName, string objectName)
		{
			// The scope is normalized first. For the Catalog kind all three names become null, so
			// ApplyNodeAction empties the whole catalog table; detail kinds drop their single key.
			string[] scope = NormalizeScope(kind, catalogName, schemaName, objectName);
			// GetStoreLock returns the store for every scope, so these removals and ResetCaches
			// share one lock.
			object lockObject = GetStoreLock(kind, catalogName, schemaName, objectName);
			string key;
			switch (kind)
			{
			case MetadataObjectKind.Catalog:
			case MetadataObjectKind.Schema:
			case MetadataObjectKind.Table:
			case MetadataObjectKind.Procedure:
				lock (lockObject)
				{
					store.ApplyNodeAction(kind, scope[0], scope[1], scope[2]);
				}
				break;
			case MetadataObjectKind.Column:
				key = BuildCacheKey(scope[0], scope[1], scope[2]);
				// The key is checked before locking so the lock is skipped when there is nothing
				// to remove, and checked again inside because another thread may have removed it
				// meanwhile. The removal is applied to the Clone() result, which then replaces the
				// field.
				if (columnCache.ContainsKey(key))
				{
					lock (lockObject)
					{
						if (columnCache.ContainsKey(key))
						{
							TypedHashtable<string, TimedValue> copy = (TypedHashtable<string, TimedValue>)columnCache.Clone();
							copy.Remove(key);
							columnCache = copy;
						}
					}
				}
				break;
			case MetadataObjectKind.Index:
				key = BuildCacheKey(scope[0], scope[1], scope[2]);
				if (indexCache.ContainsKey(key))
				{
					lock (lockObject)
					{
						if (indexCache.ContainsKey(key))
						{
							TypedHashtable<string, TimedValue> copy = (TypedHashtable<string, TimedValue>)indexCache.Clone();
							copy.Remove(key);
							indexCache = copy;
						}
					}
				}
				break;
			case MetadataObjectKind.ProcedureParameter:
				key = BuildCacheKey(scope[0], scope[1], scope[2]);
				if (parameterCache.ContainsKey(key))
				{
					lock (lockObject)
					{
						if (parameterCache.ContainsKey(key))
						{
							TypedHashtable<string, TimedValue> copy = (TypedHashtable<string, TimedValue>)parameterCache.Clone();
							copy.Remove(key);
							parameterCache = copy;
						}
					}
				}
				break;
			}
		}

		public object GetLockObject(MetadataObjectKind cacheType, string catalogName, string schemaName, string objectName)
		{
			// The scope is normalized so that requests differing only in omitted names share a
			// lock: e.g. a Table request with null catalog and schema uses the defaults and drops
			// the object name, giving one lock per catalog and schema.
			string[] scope = NormalizeScope(cacheType, catalogName, schemaName, objectName);
			string key = BuildCacheKey(scope[0], scope[1], scope[2]);
			// Put runs only if the key is still absent after the lock on lockObjects is taken; the
			// unlocked check first skips locking when the entry exists.
			if (!lockObjects.ContainsKey(key))
			{
				lock (lockObjects)
				{
					if (!lockObjects.ContainsKey(key))
					{
						lockObjects.Put(key, new object());
					}
				}
			}
			return lockObjects.GetItem(key);
		}

		public object GetStoreLock(MetadataObjectKind kind, string catalogName, string schemaName, string objectName)
		{
			return store;
		}

		public void AddRef()
		{
			refCount++;
		}

		public void ReleaseRef()
		{
			refCount--;
		}

		private void CacheColumns(string cacheKey, ColumnInfo[] columnInfos)
		{
			// Each entry pairs the array with the Clock.x() reading at store time, which IsFresh
			// later checks through TimedValue.IsExpired.
			TimedValue entry = new TimedValue();
			entry.A = columnInfos;
			entry.loadedTicks = Clock.x();
			columnCache.Put(cacheKey, entry);
		}

		private void CacheIndexes(string cacheKey, IndexInfo[] indexInfos)
		{
			TimedValue entry = new TimedValue();
			entry.A = indexInfos;
			entry.loadedTicks = Clock.x();
			indexCache.Put(cacheKey, entry);
		}

		private void CacheParameters(string cacheKey, SpParameterInfo[] spParameterInfos)
		{
			TimedValue entry = new TimedValue();
			entry.A = spParameterInfos;
			entry.loadedTicks = Clock.x();
			parameterCache.Put(cacheKey, entry);
		}

		private void SetCatalogState(LoadState state)
		{
			// A Complete catalog set is never lowered here; only ApplyNodeAction or the store
			// replacement in ResetCaches takes it back.
			if (store.State != LoadState.Complete)
			{
				store.State = state;
			}
		}

		private void SetSchemaState(string catalogName, LoadState state)
		{
			// A null catalog applies the state to every node, but a node already Complete keeps
			// its state; an unknown named catalog is ignored.
			if (catalogName == null)
			{
				RecordList<SchemaManager> nodes = store.ListCatalogNodes();
				for (int i = 0; i < nodes.CountItems(); i++)
				{
					SchemaManager node = nodes.GetAt(i);
					if (node.State != LoadState.Complete)
					{
						node.State = state;
					}
				}
			}
			else
			{
				SchemaManager node = store.FindCatalogNode(catalogName);
				if (node != null && node.State != LoadState.Complete)
				{
					node.State = state;
				}
			}
		}

		public void SetTableState(string catalogName, string schemaName, string[] types, LoadState state)
		{
			// The table state is passed to SchemaManager.Select on every node, or on the named
			// node if it exists.
			if (catalogName == null)
			{
				RecordList<SchemaManager> nodes = store.ListCatalogNodes();
				for (int i = 0; i < nodes.CountItems(); i++)
				{
					SchemaManager node = nodes.GetAt(i);
					node.Select(schemaName, types, state);
				}
			}
			else
			{
				SchemaManager node = store.FindCatalogNode(catalogName);
				if (node != null)
				{
					node.Select(schemaName, types, state);
				}
			}
		}

		private void SetProcedureState(string catalogName, string schemaName, LoadState state)
		{
			// Procedure state goes to SchemaManager.Drop in the same pattern.
			if (catalogName == null)
			{
				RecordList<SchemaManager> nodes = store.ListCatalogNodes();
				for (int i = 0; i < nodes.CountItems(); i++)
				{
					SchemaManager node = nodes.GetAt(i);
					node.Drop(schemaName, state);
				}
			}
			else
			{
				SchemaManager node = store.FindCatalogNode(catalogName);
				if (node != null)
				{
					node.Drop(schemaName, state);
				}
			}
		}

		private string ResolveCatalog(string catalogName, string otherCatalog)
		{
			// The row's own name wins unless StringUtil.Xh flags it; the argument comes next, and
			// defaultCatalog is used when StringUtil.Xh flags that result too. E.g. row "hr" with
			// argument "sales" gives "hr" when "hr" is not flagged.
			string result = ((otherCatalog != null) ? otherCatalog : catalogName);
			if (StringUtil.Xh(otherCatalog))
			{
				result = catalogName;
			}
			if (StringUtil.Xh(result))
			{
				result = defaultCatalog;
			}
			return result;
		}

		private string ResolveSchema(string schemaName, string otherSchema)
		{
			// Same order as ResolveCatalog, ending at defaultSchema.
			string result = ((otherSchema != null) ? otherSchema : schemaName);
			if (StringUtil.Xh(otherSchema))
			{
				result = schemaName;
			}
			if (StringUtil.Xh(result))
			{
				result = defaultSchema;
			}
			return result;
		}

		private string[] NormalizeScope(MetadataObjectKind cacheType, string catalogName, string schemaName, string objectName)
		{
			// Keeps only the names that identify the cache unit: Catalog keeps none, Schema keeps
			// the catalog, Table and Procedure keep catalog and schema, and other kinds keep all
			// three, with a missing catalog or schema filled from the defaults. E.g. (Column,
			// null, null, "ORDERS") gives [defaultCatalog, defaultSchema, "ORDERS"].
			switch (cacheType)
			{
			case MetadataObjectKind.Catalog:
				catalogName = null;
				schemaName = null;
				objectName = null;
				break;
			case MetadataObjectKind.Schema:
				catalogName = ((catalogName != null) ? catalogName : defaultCatalog);
				schemaName = null;
				objectName = null;
				break;
			case MetadataObjectKind.Table:
			case MetadataObjectKind.Procedure:
				catalogName = ((catalogName != null) ? catalogName : defaultCatalog);
				schemaName = ((schemaName != null) ? schemaName : defaultSchema);
				objectName = null;
				break;
			default:
				catalogName = ((catalogName != null) ? catalogName : defaultCatalog);
				schemaName = ((schemaName != null) ? schemaName : defaultSchema);
				break;
			}
			return new string[]
			{
				catalogName,
				schemaName,
				objectName
			};
		}
	}
}
