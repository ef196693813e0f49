/*
 * Keeps connection-level metadata in memory. Catalogs, schemas, tables and procedures sit in a
 * CatalogRegistry tree of CatalogNode and nF entries keyed by uppercased names. Column, index and
 * procedure-parameter arrays sit in three flat tables keyed by BuildKey. Callers store results
 * with the Add/Set methods and read them back with the Get methods: a null return means the cache
 * cannot answer, and an empty array means an empty result was stored. Scope states set through
 * SetScopeState decide whether a lookup with a null catalog or schema may be answered. Invalidate
 * removes single entries, and ResetIfExpired replaces everything once the registry passes its
 * timeout.
 */
using System;

namespace MongoDbProvider
{

	internal sealed class MetadataCache
	{
		/*
		* Schema name used when no explicit schema is specified.
		*/
		private string schemaName;
		/// <summary>
		/// Default catalog, read once from the connection and substituted wherever a caller or a
		/// fetched row gives no catalog name.
		/// </summary>
		private string catalogName;

		/// <summary>
		/// Tree of catalog, schema, table and procedure entries. It is also the object
		/// GetRegistryLock hands out for locking, and ResetIfExpired replaces it as a whole.
		/// </summary>
		private CatalogRegistry mretadata;
		private MongoDbConnection2 conn;

		/// <summary>
		/// Counter moved up and down by BeginUse and EndUse; the constructor starts it at 1.
		/// </summary>
		private int poolNdx;
		/// <summary>
		/// Timeout handed to CatalogRegistry.IsExpired; its value comes from the constructor's pNdx
		/// argument.
		/// </summary>
		private int mSchemaTimeout;

		/// <summary>
		/// One lock object per BuildKey scope key, created on demand by GetLock.
		/// </summary>
		private TypedHashtable<string, object> syncObjects = new TypedHashtable<string, object>();

		/// <summary>
		/// Invalidate removes entries from these three tables by extracting from a Clone and
		/// assigning the clone back to the field, never by extracting from the field directly.
		/// </summary>
		private TypedHashtable<string, CacheItem> tableCols = new TypedHashtable<string, CacheItem>();
		private TypedHashtable<string, CacheItem> spParms = new TypedHashtable<string, CacheItem>();
		private TypedHashtable<string, CacheItem> tableIndexes = new TypedHashtable<string, CacheItem>();

		/// <summary>
		/// Default schema and catalog are captured here once. Later changes on the connection are
		/// not seen by this cache.
		/// </summary>
		public MetadataCache(MongoDbConnection2 conn, int pNdx)
		{

			schemaName = conn.GetSchemaName();
			catalogName = conn.GetCatalogName();
			mretadata = new CatalogRegistry(conn);
			this.conn = conn;
			mSchemaTimeout = pNdx;
			poolNdx = 1;

		}

		/// <summary>
		/// Normalizes names for the registry's hash keys. A null name maps to the empty string, so
		/// null and empty names share one key.
		/// </summary>
		public static string ToUpperKey(string name)
		{
			return (name == null ? "" : name.ToUpper());
		}
		/// <summary>
		/// Composite key for the flat column, index, parameter and lock tables. An empty or null
		/// part is skipped, but its "\0" separator is still passed. Slot positions therefore stay
		/// fixed, and a null part and an empty part give the same key.
		/// </summary>
		public static string BuildKey(string catalog, string schema, string table)
		{
			TextBuffer qe = new TextBuffer();
			if (!StringUtil.IsEmpty(catalog))
				qe.lz(catalog);
			qe.lz("\0");
			if (!StringUtil.IsEmpty(schema))
				qe.lz(schema);
			qe.lz("\0");
			if (!StringUtil.IsEmpty(table))
				qe.lz(table);
			qe.lz("\0");

			// key is always case insensitive
			return qe.ToString().ToUpper();
		}

		/*
		* Catalog information
		*/
		public void SetCatalogs(EvdeFen.Sql.CatalogInfo[] catalogs)
		{
			// Does not change the registry State. The catalog list only counts as complete once
			// SetScopeState marks it so.
			mretadata.AddCatalogs(catalogs);
		}
		public EvdeFen.Sql.CatalogInfo[] GetCatalogs()
		{
			// A null catalog asks for every catalog. Collect then returns null unless the registry
			// State is STATUS_CACHED, and callers must go to the server.
			ItemList<object> list = mretadata.Collect(CachingDataAccess.MetadataKind.Catalog, null, null, null, null);
			if (list != null)
			{
				EvdeFen.Sql.CatalogInfo[] result = new EvdeFen.Sql.CatalogInfo[list.MW()];
				for (int ndx = 0; ndx < result.Length; ++ndx)
				{
					result[ndx] = (EvdeFen.Sql.CatalogInfo)list.sV(ndx);
				}
				return result;
			}
			return null;
		}


		public void AddSchemas(string catalog, EvdeFen.Sql.SchemaInfo[] schemas)
		{
			// Each schema is filed under its own catalog name if it has one, else the catalog
			// argument, else the default. The schema name travels in UpdateCatalog's name slot,
			// with the schema slot left null.
			for (int ndx = 0; ndx < schemas.Length; ++ndx)
			{
				EvdeFen.Sql.SchemaInfo s = schemas[ndx];
				string cat = getCatalogName(catalog, s.GetCatalogName());
				string sch = s.GetSchemaName();
				mretadata.UpdateCatalog(CachingDataAccess.MetadataKind.Schema, cat, null, sch, s);
			}
		}

		public EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
		{
			// Collect always passes a null schema down here. Besides the registry check for a null
			// catalog, each catalog examined must itself be STATUS_CACHED, and an unknown named
			// catalog yields null.
			ItemList<object> list = mretadata.Collect(CachingDataAccess.MetadataKind.Schema, catalog, null, null, null);
			if (list != null)
			{
				EvdeFen.Sql.SchemaInfo[] result = new EvdeFen.Sql.SchemaInfo[list.MW()];
				for (int ndx = 0; ndx < result.Length; ++ndx)
				{
					result[ndx] = (EvdeFen.Sql.SchemaInfo)list.sV(ndx);
				}
				return result;
			}
			return null;
		}

		/*
		* Table information
		*/
		public void AddTables(string catalog, string schema, EvdeFen.Sql.TableInfo[] tables)
		{
			// Per row, the row's own catalog and schema win, then the arguments, then the
			// connection defaults. Catalog and schema entries are created on demand to hold the
			// table.
			for (int ndx = 0; ndx < tables.Length; ++ndx)
			{
				EvdeFen.Sql.TableInfo t = tables[ndx];
				string cat = getCatalogName(catalog, t.GetCatalogName());
				string sch = getSchemaName(schema, t.GetSchemaName());
				mretadata.UpdateCatalog(CachingDataAccess.MetadataKind.Table, cat, sch, t.GetTableName(), t);
			}
		}
		public EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table, string[] types)
		{

			// If the connection does not report support for several catalogs or schemas, the
			// requested catalog or schema is overwritten with the default, whatever the caller
			// passed.
			if (!this.conn.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false))
				catalog = this.catalogName;

			if (!this.conn.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false))
				schema = this.schemaName;

			ItemList<object> list = mretadata.Collect(CachingDataAccess.MetadataKind.Table, catalog, schema, table, types);
			if (list != null)
			{
				ItemList<EvdeFen.Sql.TableInfo> tables = new ItemList<EvdeFen.Sql.TableInfo>(list.MW());
				for (int ndx = 0; ndx < list.MW(); ++ndx)
				{
					EvdeFen.Sql.TableInfo tn = (EvdeFen.Sql.TableInfo)list.sV(ndx);
					// Rows are filtered by table type here as well as through Collect. A null
					// types array keeps every row.
					if (types != null && !StringUtil.ef(types, tn.GetTableType()))
					{
						continue;
					}
					tables.Add(tn);
				}
				return tables.J();
			}
			return null;
		}

		/*
		 * Stored procedure information
		 */
		public void AddProcedures(string catalog, string schema, EvdeFen.Sql.SpInfo[] sprocs)
		{
			// Same name resolution as AddTables, keyed by procedure name at the Procedure level.
			for (int ndx = 0; ndx < sprocs.Length; ++ndx)
			{
				EvdeFen.Sql.SpInfo t = sprocs[ndx];
				string cat = getCatalogName(catalog, t.GetCatalogName());
				string sch = getSchemaName(schema, t.GetSchemaName());
				mretadata.UpdateCatalog(CachingDataAccess.MetadataKind.Procedure, cat, sch, t.GetProcedureName(), t);
			}
		}
		public EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string spName)
		{
			// Same catalog and schema overriding as GetTables, but there is no type filter.
			if (!this.conn.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false))
				catalog = this.catalogName;

			if (!this.conn.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false))
				schema = this.schemaName;

			ItemList<object> list = mretadata.Collect(CachingDataAccess.MetadataKind.Procedure, catalog, schema, spName, null);
			if (list != null)
			{
				EvdeFen.Sql.SpInfo[] result = new EvdeFen.Sql.SpInfo[list.MW()];
				for (int ndx = 0; ndx < result.Length; ++ndx)
				{
					result[ndx] = (EvdeFen.Sql.SpInfo)list.sV(ndx);
				}
				return result;
			}
			return null;
		}

		/*
		* Table Column information
		*/
		public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{

			// Defaults are filled in before the prefix branches below. The branches with a null
			// catalog or schema are therefore reached only when the connection defaults themselves
			// are null.
			if (catalog == null)
				catalog = this.catalogName;
			if (schema == null)
				schema = this.schemaName;

			string key = BuildKey(catalog, schema, table);
			// A named table is a direct lookup. Null means nothing is cached for it, while an
			// empty array means the table was cached with no columns.
			if (table != null)
			{
				if (tableCols.ContainsKey(key))
				{
					CacheItem cache = tableCols.Get(key);
					return (EvdeFen.Sql.ColumnInfo[])cache.azq;
				}
				return null;
			}
			else
			{
				ItemList<EvdeFen.Sql.ColumnInfo> cols = null;
				string prefix;
				if (catalog != null)
				{
					if (schema != null)
					{
						prefix = BuildKey(catalog, schema, null);
						// The end bound passed to NameEquality.p is Length-1, Length-2 or
						// Length-3, one less for each trailing part that is null.
						prefix = NameEquality.p(prefix, 0, prefix.Length - 1);
					}
					else
					{
						prefix = BuildKey(catalog, null, null);
						prefix = NameEquality.p(prefix, 0, prefix.Length - 2);
					}
				}
				else
				{
					prefix = BuildKey(null, null, null);
					prefix = NameEquality.p(prefix, 0, prefix.Length - 3);
				}

				// linear search 
				IHolder iter = tableCols.GetKeyCollection();
				// Linear scan over every cached key. Columns from all keys that StringUtil.f
				// matches against the prefix are concatenated, and null is returned if no key
				// matches.
				while (iter.lj())
				{
					string cacheKey = (string)iter.lQ();
					if (StringUtil.f(cacheKey, prefix, false))
					{
						if (cols == null)
							cols = new ItemList<EvdeFen.Sql.ColumnInfo>();

						EvdeFen.Sql.ColumnInfo[] infos = (EvdeFen.Sql.ColumnInfo[])tableCols.Get(cacheKey).azq;
						for (int ndx = 0; ndx < infos.Length; ++ndx)
						{
							EvdeFen.Sql.ColumnInfo cinfo = infos[ndx];
							cols.Add(cinfo);
						}
					}
				}
				return (cols == null) ? null : cols.J();
			}
		}

		public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string proc)
		{
			if (catalog == null)
				catalog = this.catalogName;
			if (schema == null)
				schema = this.schemaName;
			// Direct lookup only, after the default catalog and schema are filled in; null means
			// not cached.
			string key = BuildKey(catalog, schema, proc);
			if (spParms.ContainsKey(key))
			{
				CacheItem cache = spParms.Get(key);
				return (EvdeFen.Sql.SpParameterInfo[])cache.azq;
			}
			return null;
		}
		public EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			if (catalog == null)
				catalog = this.catalogName;
			if (schema == null)
				schema = this.schemaName;
			string key = BuildKey(catalog, schema, table);
			if (tableIndexes.ContainsKey(key))
			{
				CacheItem cache = tableIndexes.Get(key);
				return (EvdeFen.Sql.IndexInfo[])cache.azq;
			}
			return null;
		}

		public void SetIndexes(string catalog, string schema, string table, EvdeFen.Sql.IndexInfo[] idxinfos)
		{
			string key;
			// Key parts come from the first index row if it has them, then the arguments, then the
			// defaults. A null or empty array is stored as an empty array, so later reads see a
			// cached "no indexes" result rather than a miss.
			if (idxinfos == null || idxinfos.Length == 0)
			{
				key = BuildKey(getCatalogName(catalog, null), getSchemaName(schema, null), table);
				_putTableIndex(key, new EvdeFen.Sql.IndexInfo[0]);
			}
			else
			{
				key = BuildKey(getCatalogName(catalog, idxinfos[0].GetCatalogName()), getSchemaName(schema, idxinfos[0].GetSchemaName()), table);
				_putTableIndex(key, idxinfos);
			}
		}


		public void SetColumns(string catalog, string schema, string table, EvdeFen.Sql.ColumnInfo[] columns)
		{
			string key;
			// Same empty-input rule as SetIndexes.
			if (columns == null || columns.Length == 0)
			{
				key = BuildKey(getCatalogName(catalog, null), getSchemaName(schema, null), table);
				_putTableColumns(key, new EvdeFen.Sql.ColumnInfo[0]);
			}
			else
			{
				// Rows must be split per table when table is null, or when a null catalog or
				// schema could cover several of them on a connection that supports multiple
				// catalogs or schemas.
				if (table == null || (catalog == null && conn.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) || (schema == null && conn.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)))
				{
					// Update all tables columns

					TypedHashtable<string, ItemList<EvdeFen.Sql.ColumnInfo>> colInfoMap = new TypedHashtable<string, ItemList<EvdeFen.Sql.ColumnInfo>>();

					// Rows are grouped by a key built from each row's own catalog, schema and
					// table. For example, rows for tables A and B in one schema become two
					// entries.
					for (int ndx = 0, size = (columns == null) ? 0 : columns.Length; ndx < size; ++ndx)
					{
						EvdeFen.Sql.ColumnInfo cInfo = columns[ndx];

						string catalogName = getCatalogName(catalog, cInfo.GetCatalogName());
						string schemaName = getSchemaName(schema, cInfo.GetSchemaName());
						string tableName = cInfo.GetTableName();

						string key1 = BuildKey(catalogName, schemaName, tableName);

						ItemList<EvdeFen.Sql.ColumnInfo> colInfoArray;
						if (colInfoMap.ContainsKey(key1))
						{
							colInfoArray = colInfoMap.Get(key1);
						}
						else
						{
							colInfoArray = new ItemList<EvdeFen.Sql.ColumnInfo>();
							colInfoMap.Replace(key1, colInfoArray);
						}
						colInfoArray.Add(cInfo);
					}

					// Each group replaces whatever was cached under its key. Cached tables that do
					// not appear in the rows are left untouched.
					IHolder iter = colInfoMap.GetKeyCollection();
					while (iter.lj())
					{
						key = (string)iter.lQ();
						ItemList<EvdeFen.Sql.ColumnInfo> colList = colInfoMap.Get(key);
						_putTableColumns(key, colList.J());
					}
				}
				else
				{
					// Single-table path: the first row's catalog and schema decide the key for the
					// whole array.
					key = BuildKey(getCatalogName(catalog, columns[0].GetCatalogName()), getSchemaName(schema, columns[0].GetSchemaName()), table);
					_putTableColumns(key, columns);
				}
			}
		}

		public void SetProcedureParameters(string catalog, string schema, string proc, EvdeFen.Sql.SpParameterInfo[] parms)
		{
			string key;
			// Same key and empty-input rules as SetIndexes, applied to procedure parameters.
			if (parms == null || parms.Length == 0)
			{
				key = BuildKey(getCatalogName(catalog, null), getSchemaName(schema, null), proc);
				_putStoredProcedureParms(key, new EvdeFen.Sql.SpParameterInfo[0]);
			}
			else
			{
				key = BuildKey(getCatalogName(catalog, parms[0].GetCatalogName()), getSchemaName(schema, parms[0].GetSchemaName()), proc);
				_putStoredProcedureParms(key, parms);
			}
		}

		public void SetScopeState(CachingDataAccess.MetadataKind pType, string catalog, string schema, string[] types, CachingDataAccess.CacheAction state)
		{
			// Catalog sets the registry state and Schema sets catalog states. Table and Procedure
			// go down to schema entries, and any other kind is ignored.
			if (pType == CachingDataAccess.MetadataKind.Catalog)
				setRegistryState(state);
			else
			{
				if (pType == CachingDataAccess.MetadataKind.Schema)
					setCatalogState(catalog, state);
				else
				{
					if (pType == CachingDataAccess.MetadataKind.Table)
						SetTableState(catalog, schema, types, state);
					else
					{
						if (pType == CachingDataAccess.MetadataKind.Procedure)
							setProcedureState(catalog, schema, state);
					}
				}
			}
		}

		public void ResetIfExpired()
		{

			// Uses the same lock object as the registry-level branch of Invalidate.
			object obj = GetRegistryLock(CachingDataAccess.MetadataKind.Catalog, null, null, null);
			bool lockTaken2 = false;
			try
			{
				System.Threading.Monitor.Enter(obj, ref lockTaken2);
				// The new registry starts at STATUS_NONE with no catalogs. Reads for all catalogs
				// return null until scope states are set again.
				if (mretadata.IsExpired(mSchemaTimeout))
				{
					mretadata = new CatalogRegistry(conn);
					tableIndexes = new TypedHashtable<string, CacheItem>();
					tableCols = new TypedHashtable<string, CacheItem>();
					spParms = new TypedHashtable<string, CacheItem>();
				}
			}
			finally
			{
				if (lockTaken2) System.Threading.Monitor.Exit(obj);
			}
		}

		public void Invalidate(CachingDataAccess.MetadataKind pType, string catalog, string schema, string table)
		{
			// getSchemaData narrows the arguments per kind before anything else. For example, a
			// Catalog invalidation always reaches the registry with a null catalog and clears the
			// whole tree, whatever name was passed.
			string[] schemaData = getSchemaData(pType, catalog, schema, table);
			object obj = GetRegistryLock(pType, catalog, schema, table);
			switch (pType)
			{
				case CachingDataAccess.MetadataKind.Catalog:
				case CachingDataAccess.MetadataKind.Schema:
				case CachingDataAccess.MetadataKind.Table:
				case CachingDataAccess.MetadataKind.Procedure:
					{
						lock (obj)
						{
							// Invalidate(Table, "c", "s", "t") arrives here with a null table, so
							// it reaches nF.J for schema "s" with a null table name.
							mretadata.Invalidate(pType, schemaData[0], schemaData[1], schemaData[2]);
						}
						break;
					}
				case CachingDataAccess.MetadataKind.Column:
					{
						string key = BuildKey(schemaData[0], schemaData[1], schemaData[2]);
						// The check outside the lock skips locking on a miss. It is repeated
						// inside the lock because another thread may remove the key between the
						// two checks.
						if (tableCols.ContainsKey(key))
						{
							lock (obj)
							{
								if (tableCols.ContainsKey(key))
								{
									TypedHashtable<string, CacheItem> tmpCol = (TypedHashtable<string, CacheItem>)tableCols.Clone();
									tmpCol.Extract(key);
									tableCols = tmpCol;
								}
							}
						}
						break;
					}
				case CachingDataAccess.MetadataKind.Index:
					{
						string key = BuildKey(schemaData[0], schemaData[1], schemaData[2]);
						if (tableIndexes.ContainsKey(key))
						{
							lock (obj)
							{
								if (tableIndexes.ContainsKey(key))
								{
									TypedHashtable<string, CacheItem> tmpCol = (TypedHashtable<string, CacheItem>)tableIndexes.Clone();
									tmpCol.Extract(key);
									tableIndexes = tmpCol;
								}
							}
						}
						break;
					}
				case CachingDataAccess.MetadataKind.ProcedureParameter:
					{
						string key = BuildKey(schemaData[0], schemaData[1], schemaData[2]);
						if (spParms.ContainsKey(key))
						{
							lock (obj)
							{
								if (spParms.ContainsKey(key))
								{
									TypedHashtable<string, CacheItem> tmpCol = (TypedHashtable<string, CacheItem>)spParms.Clone();
									tmpCol.Extract(key);
									spParms = tmpCol;
								}
							}
						}
						break;
					}
			}
		}

		public object GetLock(CachingDataAccess.MetadataKind pType, string catalog, string schema, string table)
		{
			string[] schemaData = getSchemaData(pType, catalog, schema, table);
			// The key uses the same narrowing as Invalidate. For example, GetLock(Table, ...) for
			// two tables in one schema returns the same object, because the table part is cleared
			// for the Table kind.
			string key = BuildKey(schemaData[0], schemaData[1], schemaData[2]);
			if (!syncObjects.ContainsKey(key))
			{
				object obj = syncObjects;
				bool lockTaken2 = false;
				try
				{
					System.Threading.Monitor.Enter(obj, ref lockTaken2);
					// The second check inside the lock keeps two racing threads from each storing
					// their own object for one key. No method here removes entries from
					// syncObjects.
					if (!syncObjects.ContainsKey(key))
					{
						object syncObject = new object();
						syncObjects.Replace(key, syncObject);
					}
				}
				finally
				{
					if (lockTaken2) System.Threading.Monitor.Exit(obj);
				}
			}
			return syncObjects.Get(key);
		}

		public object GetRegistryLock(CachingDataAccess.MetadataKind pType, string catalog, string schema, string table)
		{
			// The arguments are ignored, so every caller gets the current registry until
			// ResetIfExpired replaces it.
			return mretadata;
		}


		public void BeginUse()
		{
			++poolNdx;
		}

		public void EndUse()
		{
			--poolNdx;
		}

		// Private methods

		private void _putTableColumns(string key, EvdeFen.Sql.ColumnInfo[] columns)
		{
			// Wraps the array with a Clock.H reading and replaces any earlier entry for the key;
			// the other two _put helpers have the same shape.
			CacheItem cache = new CacheItem();
			cache.azq = columns;
			cache.l = Clock.H();
			tableCols.Replace(key, cache);
		}

		private void _putTableIndex(string key, EvdeFen.Sql.IndexInfo[] indexInfo)
		{
			CacheItem cache = new CacheItem();
			cache.azq = indexInfo;
			cache.l = Clock.H();
			tableIndexes.Replace(key, cache);
		}

		private void _putStoredProcedureParms(string key, EvdeFen.Sql.SpParameterInfo[] parms)
		{
			CacheItem cache = new CacheItem();
			cache.azq = parms;
			cache.l = Clock.H();
			spParms.Replace(key, cache);
		}

		private void setRegistryState(CachingDataAccess.CacheAction state)
		{
			// Once the registry is STATUS_CACHED, this setter leaves it alone. Only Invalidate or
			// an expiry reset lowers it again.
			if (mretadata.State != CachingDataAccess.CacheAction.STATUS_CACHED)
				mretadata.State = state;
		}

		private void setCatalogState(string catalog, CachingDataAccess.CacheAction state)
		{
			// A null catalog applies to every catalog node, with the same rule that a
			// STATUS_CACHED node keeps its state. An unknown named catalog is skipped, not
			// created.
			if (catalog == null)
			{
				ItemList<CatalogNode> cats = mretadata.GetAllCatalogs();
				for (int ndx = 0; ndx < cats.MW(); ++ndx)
				{
					CatalogNode cat = cats.sV(ndx);
					if (cat.State != CachingDataAccess.CacheAction.STATUS_CACHED)
						cat.State = state;
				}
			}
			else
			{
				CatalogNode cat = mretadata.FindCatalog(catalog);
				if (cat != null && cat.State != CachingDataAccess.CacheAction.STATUS_CACHED)
				{
					cat.State = state;
				}
			}
		}

		public void SetTableState(string catalog, string schema, string[] types, CachingDataAccess.CacheAction state)
		{
			// No STATUS_CACHED guard is applied at this level; the state goes straight to
			// CatalogNode.SetTableState.
			if (catalog == null)
			{
				ItemList<CatalogNode> cats = mretadata.GetAllCatalogs();
				for (int ndx = 0; ndx < cats.MW(); ++ndx)
				{
					CatalogNode cat = cats.sV(ndx);
					cat.SetTableState(schema, types, state);
				}
			}
			else
			{
				CatalogNode cat = mretadata.FindCatalog(catalog);
				if (cat != null)
				{
					cat.SetTableState(schema, types, state);
				}
			}
		}

		private void setProcedureState(string catalog, string schema, CachingDataAccess.CacheAction state)
		{
			// Goes through CatalogNode.SetSchemaState, which applies the Procedure kind to the
			// matching schema entries.
			if (catalog == null)
			{
				ItemList<CatalogNode> cats = mretadata.GetAllCatalogs();
				for (int ndx = 0; ndx < cats.MW(); ++ndx)
				{
					CatalogNode cat = cats.sV(ndx);
					cat.SetSchemaState(schema, state);
				}
			}
			else
			{
				CatalogNode cat = mretadata.FindCatalog(catalog);
				if (cat != null)
				{
					cat.SetSchemaState(schema, state);
				}
			}
		}

		private string getCatalogName(string fetchCat, string tableCat)
		{
			// Precedence is the row's catalog, then the fetch argument, then the default. For
			// example, ("db1", null) gives "db1", and (null, null) gives catalogName.
			string result = tableCat;
			if (StringUtil.IsEmpty(tableCat))
			{
				result = fetchCat;
			}
			if (StringUtil.IsEmpty(result))
			{
				result = catalogName;
			}
			return result;
		}

		private string getSchemaName(string fetchSchema, string tableSchema)
		{
			// Same precedence as getCatalogName, applied to schema names.
			string result = tableSchema;
			if (StringUtil.IsEmpty(tableSchema))
			{
				result = fetchSchema;
			}
			if (StringUtil.IsEmpty(result))
			{
				result = this.schemaName;
			}
			return result;
		}

		/*
		* Helper method to construct an array of
		* (catalog, schema, table) based on a 
		* defined set of rules.
		*/
		private string[] getSchemaData(CachingDataAccess.MetadataKind pType, string catalog, string schema, string table)
		{
			// Catalog clears all three parts, and Schema keeps only the catalog. Table and
			// Procedure keep catalog and schema, while other kinds such as Column, Index and
			// ProcedureParameter keep all three. A kept null catalog or schema becomes the
			// default.
			switch (pType)
			{
				case CachingDataAccess.MetadataKind.Catalog:
					{
						table = null;
						schema = null;
						catalog = null;
						break;
					}
				case CachingDataAccess.MetadataKind.Schema:
					{
						catalog = catalog == null ? this.catalogName : catalog;
						table = null;
						schema = null;
						break;
					}
				case CachingDataAccess.MetadataKind.Table:
				case CachingDataAccess.MetadataKind.Procedure:
					{
						catalog = catalog == null ? this.catalogName : catalog;
						schema = schema == null ? this.schemaName : schema;
						table = null;
						break;
					}
				default:
					{
						catalog = catalog == null ? this.catalogName : catalog;
						schema = schema == null ? this.schemaName : schema;
						break;
					}
			}
			return new string[] { catalog, schema, table };
		}
	}

	/// <summary>
	/// Root of the metadata tree. It holds catalog nodes keyed by uppercased name, plus a State
	/// that tells whether the catalog list is complete.
	/// </summary>
	internal sealed class CatalogRegistry
    {
 		/// <summary>
 		/// Clock.H reading taken at construction. IsExpired measures age from it, and a negative
 		/// value turns expiry off.
 		/// </summary>
 		private long idleSince;
 		private MongoDbConnection2 conn;
		private TypedHashtable<string, CatalogNode> catalogs;

		public CachingDataAccess.CacheAction State;

		public CatalogRegistry(MongoDbConnection2 conn)
		{
 			this.conn = conn;
			idleSince = Clock.H();
			State = CachingDataAccess.CacheAction.STATUS_NONE;
			catalogs = new TypedHashtable<string, CatalogNode>();
		}

		/// <summary>
		/// An existing node with the same uppercased name is replaced by a fresh node, so the
		/// schemas cached under it are dropped.
		/// </summary>
		public void AddCatalogs(EvdeFen.Sql.CatalogInfo[] catalogs)
		{
			for (int ndx = 0; ndx < catalogs.Length; ++ndx)
			{
				string name = MetadataCache.ToUpperKey(catalogs[ndx].GetCatalogName());
				if (!this.catalogs.ContainsKey(name))
				{
					this.catalogs.Replace(name, new CatalogNode(catalogs[ndx], conn));
				}
				else
				{
					this.catalogs.Extract(name);
					this.catalogs.Replace(name, new CatalogNode(catalogs[ndx], conn));
				}
			}
		}

		public void Invalidate(CachingDataAccess.MetadataKind level, string catalog, string schema, string table)
		{
			// Catalog level with a null name resets the tree to STATUS_NONE. With a name, that
			// node is removed via a clone and State drops to STATUS_PARTIAL_CACHED, so later reads
			// for all catalogs miss. Other levels are forwarded to one catalog node or to all of
			// them.
			if (level == CachingDataAccess.MetadataKind.Catalog)
			{
				// remove all cache data

				if (catalog == null)
				{
					catalogs = new TypedHashtable<string, CatalogNode>();
					this.State = CachingDataAccess.CacheAction.STATUS_NONE;
					return;
				}

				string name = MetadataCache.ToUpperKey(catalog);
				if (catalogs.ContainsKey(name))
				{
					TypedHashtable<string, CatalogNode> tmpHashMap = (TypedHashtable<string, CatalogNode>)catalogs.Clone();
					tmpHashMap.Extract(name);
					catalogs = tmpHashMap;
					this.State = CachingDataAccess.CacheAction.STATUS_PARTIAL_CACHED;
				}
				return;
			}
			if (catalog == null)
			{
				ItemList<CatalogNode> cats = GetAllCatalogs();
				for (int ndx = 0; ndx < cats.MW(); ++ndx)
				{
					CatalogNode wfCatalog = cats.sV(ndx);
					wfCatalog.Invalidate(level, schema, table);
				}
			}
			else
			{
				CatalogNode wfCatalog = FindCatalog(catalog);
				if (wfCatalog != null)
				{
					wfCatalog.Invalidate(level, schema, table);
				}
			}
		}

		public CatalogNode FindCatalog(string name)
		{
			CatalogNode result = null;
			string catalogName = MetadataCache.ToUpperKey(name);
			if (catalogs.ContainsKey(catalogName))
			{
				result = catalogs.Get(catalogName);
			}
			return result;
		}
		/// <summary>
		/// Builds a new list from the current keys, so nodes added to the table afterwards are not
		/// in it.
		/// </summary>
		public ItemList<CatalogNode> GetAllCatalogs()
		{
			ItemList<CatalogNode> list = new ItemList<CatalogNode>();
			IHolder iter = catalogs.GetKeyCollection();
			while (iter.lj())
			{
				string name = (string)iter.lQ();
				list.Add(catalogs.Get(name));
			}
			return list;
		}
		/// <summary>
		/// Creates a catalog node on first use, holding only the given name, so schemas or tables
		/// can be cached before the catalog list is loaded. Such a node starts at STATUS_NONE.
		/// </summary>
		public void UpdateCatalog(CachingDataAccess.MetadataKind level, string catalog, string schema, string name, object value)
		{
			CatalogNode wfCatalog;
			string catalogName = MetadataCache.ToUpperKey(catalog);

			if (catalogs.ContainsKey(catalogName))
			{
				wfCatalog = catalogs.Get(catalogName);
			}
			else
			{
				wfCatalog = new CatalogNode(new EvdeFen.Sql.CatalogInfo(catalog, null), conn);
				catalogs.Replace(catalogName, wfCatalog);
			}
			wfCatalog.UpdateSchema(level, schema, name, value);
		}

		/// <summary>
		/// Returns null whenever the answer may be incomplete: all catalogs requested on a registry
		/// that is not STATUS_CACHED, or no matching catalog. At the Catalog level, a named catalog
		/// missing from a STATUS_CACHED registry gives an empty list instead, meaning it is known
		/// not to exist.
		/// </summary>
		public ItemList<object> Collect(CachingDataAccess.MetadataKind level, string catalog, string schema, string name, string[] types)
		{
			ItemList<CatalogNode> cats = new ItemList<CatalogNode>();
			if (catalog == null)
			{
				cats.O(GetAllCatalogs());
			}
			else
			{
				CatalogNode heart = FindCatalog(catalog);
				if (heart != null)
				{
					cats.Add(heart);
				}
			}
			if (level == CachingDataAccess.MetadataKind.Catalog)
			{
				if (catalog == null && this.State != CachingDataAccess.CacheAction.STATUS_CACHED)
				{
					// User requested all catalogs
					// but partial cache data, return null

					return null;
				}
				if (cats.MW() == 0 && this.State != CachingDataAccess.CacheAction.STATUS_CACHED)
				{
					return null;
				}
				ItemList<object> list = new ItemList<object>();
				for (int ndx = 0; ndx < cats.MW(); ++ndx)
				{
					CatalogNode wfCatalog = cats.sV(ndx);
					list.Add(wfCatalog.GetCatalogInfo());
				}
				return list;
			}
			else
			{
				if (catalog == null && State != CachingDataAccess.CacheAction.STATUS_CACHED)
				{
					// User requested all catalogs
					// but partial cache data, return null

					return null;
				}
				if (cats.MW() == 0)
				{
					return null;
				}
				ItemList<object> list = new ItemList<object>();
				for (int ndx = 0; ndx < cats.MW(); ++ndx)
				{
					CatalogNode wfCatalog = cats.sV(ndx);
					// A null from any one catalog aborts the whole result, so a mix of cached and
					// uncached catalogs is never returned in part.
					ItemList<object> schemas = wfCatalog.CollectSchemaObjects(level, schema, name, types);
					if (schemas == null)
					{
						return null;
					}
					list.O(schemas);
				}
				return list;
			}
		}

		/// <summary>
		/// Compares the difference between a fresh Clock.H reading and idleSince with
		/// dTimeout*1000. For example, dTimeout 30 expires once the difference exceeds 30000.
		/// </summary>
		public bool IsExpired(int dTimeout)
		{
			if (idleSince < 0)
				return false;

			long now = Clock.H();
			long lag = now - idleSince;

			return lag > dTimeout * 1000;
		}
	}

	/// <summary>
	/// One catalog in the tree. It holds its CatalogInfo, a State telling whether its schema list
	/// is complete, and nF entries keyed by uppercased schema name.
	/// </summary>
	internal sealed class CatalogNode
	{
		public CachingDataAccess.CacheAction State;
		private EvdeFen.Sql.CatalogInfo catInfo;
		private MongoDbConnection2 conn;
		private TypedHashtable<string, nF> schemaNames;

		public CatalogNode(EvdeFen.Sql.CatalogInfo c, MongoDbConnection2 conn)
		{
			this.catInfo = c;
			this.conn = conn;
			this.State = CachingDataAccess.CacheAction.STATUS_NONE;
			schemaNames = new TypedHashtable<string, nF>();
		}

		public EvdeFen.Sql.CatalogInfo GetCatalogInfo()
		{
			EvdeFen.Sql.CatalogInfo c = catInfo;
			return c;
		}

		/// <summary>
		/// Schema level clears all schemas (State to STATUS_NONE) or removes one via a clone (State
		/// to STATUS_PARTIAL_CACHED). Other levels go to one schema entry or to all of them through
		/// nF.J, along with the table name.
		/// </summary>
		public void Invalidate(CachingDataAccess.MetadataKind level, string schemaName, string table)
		{
			if (level == CachingDataAccess.MetadataKind.Schema)
			{
				if (schemaName == null)
				{
					schemaNames = new TypedHashtable<string, nF>();
					State = CachingDataAccess.CacheAction.STATUS_NONE;
				}
				else
				{
					string name = MetadataCache.ToUpperKey(schemaName);
					if (schemaNames.ContainsKey(name))
					{
						TypedHashtable<string, nF> tmpMap = (TypedHashtable<string, nF>)schemaNames.Clone();
						tmpMap.Extract(name);
						schemaNames = tmpMap;
						State = CachingDataAccess.CacheAction.STATUS_PARTIAL_CACHED;
					}
				}
				return;
			}
			if (schemaName == null)
			{
				ItemList<nF> schemas = GetSchemaNodes();
				for (int ndx = 0; ndx < schemas.MW(); ++ndx)
				{
					nF ws = schemas.sV(ndx);
					ws.J(level, table);
				}
			}
			else
			{
				nF ws = FindSchema(schemaName);
				if (ws != null)
				{
					ws.J(level, table);
				}
			}
		}

		public nF FindSchema(string name)
		{
			nF result = null;
			string schemaName = MetadataCache.ToUpperKey(name);
			if (schemaNames.ContainsKey(schemaName))
			{
				result = schemaNames.Get(schemaName);
			}
			return result;
		}

		private ItemList<nF> GetSchemaNodes()
		{
			ItemList<nF> list = new ItemList<nF>();
			IHolder iter = schemaNames.GetKeyCollection();
			while (iter.lj())
			{
				string name = (string)iter.lQ();
				list.Add(schemaNames.Get(name));
			}
			return list;
		}

		/// <summary>
		/// This and SetSchemaState both feed SetState. They differ only in the kind passed (Table
		/// or Procedure) and in whether types are forwarded.
		/// </summary>
		public void SetTableState(string schemaName, string[] types, CachingDataAccess.CacheAction value)
		{
			SetState(CachingDataAccess.MetadataKind.Table, value, schemaName, types);
		}

		public void SetSchemaState(string schemaName, CachingDataAccess.CacheAction value)
		{
			SetState(CachingDataAccess.MetadataKind.Procedure, value, schemaName, null);
		}

		/// <summary>
		/// At the Schema level, tableName carries the schema name, and a fresh nF replaces any old
		/// entry along with whatever was stored in it. Other levels find or create the schema entry
		/// and hand the value to nF.B.
		/// </summary>
		public void UpdateSchema(CachingDataAccess.MetadataKind level, string schemaName, string tableName, object schemaInfo)
		{
			nF ws;

			if (level == CachingDataAccess.MetadataKind.Schema)
			{
				string name = MetadataCache.ToUpperKey(tableName);
				if (!schemaNames.ContainsKey(name))
				{
					schemaNames.Replace(name, new nF((EvdeFen.Sql.SchemaInfo)schemaInfo, conn));
				}
				else
				{
					this.schemaNames.Extract(name);
					this.schemaNames.Replace(name, new nF((EvdeFen.Sql.SchemaInfo)schemaInfo, conn));
				}
				return;
			}

			ws = null;
			string key = MetadataCache.ToUpperKey(schemaName);
			if (schemaNames.ContainsKey(key))
			{
				ws = schemaNames.Get(key);
			}
			else
			{
				// A schema entry created here takes the catalog's name, or null when catInfo is
				// null, and a null property table.
				ws = new nF(new EvdeFen.Sql.SchemaInfo(catInfo == null?null:catInfo.GetCatalogName(),schemaName,(System.Collections.Hashtable)null), conn);
				this.schemaNames.Replace(key, ws);
			}
			ws.B(level, tableName, schemaInfo);
		}
		/// <summary>
		/// Follows CatalogRegistry.Collect one level down. A null schema needs this node at
		/// STATUS_CACHED, and a missing named schema gives null, except at the Schema level on a
		/// cached node. A null from any schema entry's T aborts the whole result.
		/// </summary>
		public ItemList<object> CollectSchemaObjects(CachingDataAccess.MetadataKind level, string schema, string table, string[] types)
		{
			ItemList<nF> schs = new ItemList<nF>();
			if (schema == null)
			{
				schs.O(this.GetSchemaNodes());
			}
			else
			{
				nF ws = FindSchema(schema);
				if (ws != null)
				{
					schs.Add(ws);
				}
			}
			if (level == CachingDataAccess.MetadataKind.Schema)
			{
				if (schema == null && this.State != CachingDataAccess.CacheAction.STATUS_CACHED)
				{
					// User requested all schemas
					// but partial cache data, return null

					return null;
				}
				if (schs.MW() == 0 && this.State != CachingDataAccess.CacheAction.STATUS_CACHED)
				{
					return null;
				}
				ItemList<object> list = new ItemList<object>();
				for (int ndx = 0; ndx < schs.MW(); ++ndx)
				{
					nF wfSchema = schs.sV(ndx);
					list.Add(wfSchema.S());
				}
				return list;
			}
			else
			{
				if (schema == null && State != CachingDataAccess.CacheAction.STATUS_CACHED)
				{
					// User requested all schemas
					// but partial cache data, return null

					return null;
				}
				if (schs.MW() == 0)
				{
					return null;
				}
				ItemList<object> list = new ItemList<object>();
				for (int ndx = 0; ndx < schs.MW(); ++ndx)
				{
					nF wfSchema = schs.sV(ndx);
					ItemList<object> tableNames = wfSchema.T(level, table, types);
					if (tableNames == null)
					{
						return null;
					}
					list.O(tableNames);
				}
				return list;
			}
		}

		/// <summary>
		/// A null schemaName applies the state to every schema entry. An unknown named schema is
		/// skipped rather than created.
		/// </summary>
		private void SetState(CachingDataAccess.MetadataKind level, CachingDataAccess.CacheAction value, string schemaName, string[] types)
		{
			if (schemaName == null)
			{
				ItemList<nF> schemas = GetSchemaNodes();
				for (int ndx = 0; ndx < schemas.MW(); ++ndx)
				{
					schemas.sV(ndx).c(level, value, types);
				}
			}
			else
			{
				nF ws = FindSchema(schemaName);
				if (ws != null)
				{
					ws.c(level, value, types);
				}
			}
		}
	}
}
