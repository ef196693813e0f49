using System;
using System.Collections.Generic;
using System.Security;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// The staging metadata cache is used to store the complete set of metadata from within a data source. This is the mechanism which allows us to quickly query metadata.
    /// </summary>
    internal sealed class SchemaCatalog
    {
        /// <summary>
        /// Used whenever a caller passes a null catalog, and by ResolveCatalog when both given
        /// names are null or empty.
        /// </summary>
        private string defaultSchema;
        private string defaultCatalog;
        /// <summary>
        /// Replaced as a whole by ResetCache once it has aged out. Readers keep using whatever
        /// instance they fetched.
        /// </summary>
        private CatalogBucket cache = null;
        // Reference count of the objects that are working with the metadata cache.
        private int useCount = 1;
        /// <summary>
        /// Lifetime in seconds. CatalogBucket.IsExpired multiplies it by 1000 before comparing it
        /// with elapsed milliseconds.
        /// </summary>
        private int agingTime = 0;
        /// <summary>
        /// One lock object per cache key, created on demand by LoadCached. ResetCache never clears
        /// this table, so the lock objects outlive a reset.
        /// </summary>
        private TypedHashtable<String,Object> lockObjects = new TypedHashtable<String,Object>();
        /// <summary>
        /// Keyed by BuildCacheKey(catalog, schema, table). These three tables sit outside
        /// CatalogBucket and have no Complete state of their own. A missing key means "not loaded",
        /// and a stored empty array means "loaded, none found".
        /// </summary>
        private TypedHashtable<String,CacheItem> indexCache = new TypedHashtable<String,CacheItem>();
        private TypedHashtable<String,CacheItem> columnCache = new TypedHashtable<String,CacheItem>();
        private TypedHashtable<String,CacheItem> parameterCache = new TypedHashtable<String,CacheItem>();
      // Constructors.
        public SchemaCatalog(String catalog, String schema, int agingTime)
        {
			this.defaultSchema = schema;
      		this.defaultCatalog = catalog;
            this.cache = new CatalogBucket();
            this.agingTime = agingTime;
            this.useCount = 1;
        }
     // Exposed functions.
				public static string NormalizeKey(String schemaName)
        {
            
			// Null maps to the empty key, so a null name and an empty name share one entry.
			// Upper-casing makes every lookup case-insensitive, so "Sales" and "SALES" collide.
			string key = schemaName == null ? "" : schemaName.ToUpper();
			return key;
        }
        
        // This method combines the Catalog, Schema, and Table for a unique name when there are multiple catalogs that have the same schema name.
        public static string BuildCacheKey(String catalog, String schema, String tableName)
        {
            // The key is always catalog, NUL, schema, NUL, table, NUL, and a null or empty part
            // still contributes its separator. For example ("db", "dbo", "t1") gives
            // "DB\0DBO\0T1\0", and ("db", "dbo", null) gives "DB\0DBO\0\0".
            var builder = new TextBuilder();
            
            if (!Utilities.IsNullOrEmpty(catalog))
                builder.uS(catalog);
            
            // The NUL separators keep ("ab", "c") and ("a", "bc") from producing the same key.
            builder.uS("\0");
            
            if (!Utilities.IsNullOrEmpty(schema))
                builder.uS(schema);

            builder.uS("\0");
            
            if (!Utilities.IsNullOrEmpty(tableName))
                builder.uS(tableName);
            
            builder.uS("\0");
            
            // Upper-casing makes keys case-insensitive. It must match NormalizeKey so that both
            // lookup paths agree.
            String key = builder.ToString().ToUpper();
            return key;
        }
        
        /// <summary>
		/// Registers the catalogs in the database cache with the specified list of catalog names.
		/// </summary>
        public void RegisterCatalogs(String[] catalogs)
        {
            // Replaces the node of any catalog already registered, which drops all schemas cached
            // under it.
            this.cache.Register(catalogs);
        }
        
				/// <summary>
		/// Gets the names of all catalogs that reside within the database Metadata Cache.
		/// </summary>
        public String[] GetCatalogNames()
        {
			// Null means the catalog list is not known to be complete, and the caller must go to
			// the source. An empty array means the list is known and empty.
			var items = this.cache.QueryObjects(MetadataCacheAccess.MetadataKind.Catalogs, null, null, null);
            if (items == null)
                return null;

            // The casts rely on CatalogBucket returning the catalog names for the Catalogs kind.
            var names = new String[items.CountItems()];
            for (int i = 0; i < names.Length; i++)
                names[i] = (String) items.GetItem(i);
            return names;
        }
    
        /// <summary>
        /// Sets the collection schemas in the database cache with the specified SQL Schema Info list.
        /// </summary>
        public void AddSchemas(String catalog, SchemaInfo[] list)
        {
            // A null list throws. Each entry's own catalog name wins over the argument, and the
            // argument wins over the default catalog.
            for (int d = 0; d < list.Length; d++)
            {
                SchemaInfo schemaInfo = list[d];
                String catalogName = this.ResolveCatalog(catalog, schemaInfo.GetCatalogName());
                String schema = schemaInfo.GetSchemaName();
                // The schema name is passed in the table-name slot. CatalogNode.StoreObject reads
                // that slot as the key for the Schemas kind.
                this.cache.StoreObject(MetadataCacheAccess.MetadataKind.Schemas, catalogName, null, schema, schemaInfo);
            }
        }
        
				/// <summary>
		/// Gets the entire set of Schemas that reside in the database cache as SQL Schema Info objects.
		/// </summary>
        public SchemaInfo[] GetSchemas(String catalog)
        {
			// A null catalog spans every catalog, but only after the catalog list has been marked
			// Complete. Otherwise the result is null.
			var items = this.cache.QueryObjects(MetadataCacheAccess.MetadataKind.Schemas, catalog, null, null);
            if (items == null)
                return null;

            var schemas = new SchemaInfo[items.CountItems()];
            for (int i = 0; i < schemas.Length; i++)
                schemas[i] = (SchemaInfo) items.GetItem(i);
            return schemas;
        }
        
        /// <summary>
        /// Sets the collection Tables in the database cache with the specified SQL Table Info list.
        /// </summary>
        public void AddTables(String catalog, String schema, TableInfo[] list)
        {
            for (int l = 0; l < list.Length; l++)
            {
                TableInfo tableInfo = list[l];
                String catalogName = this.ResolveCatalog(catalog, tableInfo.GetCatalogName());
                String schemaName = this.ResolveSchema(schema, tableInfo.GetSchemaName());
                this.cache.StoreObject(MetadataCacheAccess.MetadataKind.Tables, catalogName, schemaName, tableInfo.GetTableName(), tableInfo);
            }
        }
        
				/// <summary>
		/// Gets the entire set of Tables that reside in the database cache as SQL Table Info objects.
		/// </summary>
        public TableInfo[] GetTables(String catalog, String schema, String filter)
        {
            // Without multi-catalog support the caller's catalog is ignored, so every lookup
            // targets the default catalog.
            if (!ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
              catalog = defaultCatalog;
            }
            if (!ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) {
              schema = defaultSchema;
            }

			// The filter is an exact name, not a pattern. It is normalised and matched to a single
			// key in SchemaNode.CollectItems.
			var items = this.cache.QueryObjects(MetadataCacheAccess.MetadataKind.Tables, catalog, schema, filter);
            if (items == null)
                return null;

            // Null is returned if any catalog or schema in range is not Complete for tables. A
            // partial cache is never returned as a full answer.
            var tables = new TableInfo[items.CountItems()];
            for (int i = 0; i < tables.Length; i++)
                tables[i] = (TableInfo) items.GetItem(i);
            return tables;
        }
        
				/// <summary>
		/// Sets the collection Views in the database cache with the specified SQL Table Info list.
		/// </summary>
        public void AddViews(String catalog, String schema, TableInfo[] list)
        {
            // Views are stored as TableInfo in a map separate from tables, so one name can exist
            // as both a table and a view.
            for (int l = 0; l < list.Length; l++)
            {
                TableInfo viewInfo = list[l];
                String catalogName = this.ResolveCatalog(catalog, viewInfo.GetCatalogName());
                String schemaName = this.ResolveSchema(schema, viewInfo.GetSchemaName());
                this.cache.StoreObject(MetadataCacheAccess.MetadataKind.Views, catalogName, schemaName, viewInfo.GetTableName(), viewInfo);
            }
        }
        
				/// <summary>
		/// Gets the entire set of Views that reside in the database cache as SQL Table Info objects.
		/// </summary>
        public TableInfo[] GetViews(String catalog, String schema, String filter)
        {
            // Same rules as GetTables: without multi-catalog or multi-schema support, the defaults
            // replace the arguments.
            if (!ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
              catalog = defaultCatalog;
            }
            if (!ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) {
              schema = defaultSchema;
            }

			      var items = this.cache.QueryObjects(MetadataCacheAccess.MetadataKind.Views, catalog, schema, filter);
            if (items == null)
                return null;

            var views = new TableInfo[items.CountItems()];
            for (int i = 0; i < views.Length; i++)
                views[i] = (TableInfo) items.GetItem(i);
            return views;
        }
        
        /// <summary>
        /// Sets the collection SPs in the database cache with the specified SQL SP Info list.
        /// </summary>
        public void AddProcedures(string catalog, string schema, SpInfo[] list)
        {
            // Same resolution order as AddTables: the entry's own names come first, then the
            // arguments, then the defaults.
            for (int l = 0; l < list.Length; l++)
            {
                var procedure = list[l];
                var catalogName = this.ResolveCatalog(catalog, procedure.GetCatalogName());
                var schemaName = this.ResolveSchema(schema, procedure.GetSchemaName());
                this.cache.StoreObject(MetadataCacheAccess.MetadataKind.Procedures, catalogName, schemaName, procedure.GetProcedureName(), procedure);
            }
        }
        
				/// <summary>
		/// Gets the entire set of SPs that reside in the database cache as SQL SP Info objects.
		/// </summary>
        public SpInfo[] GetProcedures(string catalog, string schema, string filter)
        {
            // Same rules as GetTables: without multi-catalog or multi-schema support, the defaults
            // replace the arguments.
            if (!ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
              catalog = defaultCatalog;
            }
            if (!ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) {
              schema = defaultSchema;
            }

			var items = this.cache.QueryObjects(MetadataCacheAccess.MetadataKind.Procedures, catalog, schema, filter);
            if (items == null)
                return null;

            var procedures = new SpInfo[items.CountItems()];
            for (int i = 0; i < procedures.Length; i++)
                procedures[i] = (SpInfo) items.GetItem(i);
            return procedures;
        }
        
        /// <summary>
        /// Gets the entire set of Columns that reside within the database cache for the specified database name.
        /// </summary>
        public ColumnInfo[] GetColumns(String catalog, String schema, String tableName)
        {
            ColumnInfo[] result;
            
            // Unlike GetTables, only null is replaced here. The multi-catalog and multi-schema
            // settings are not consulted.
            if (catalog == null)
                catalog = defaultCatalog;
            
            if (schema == null)
                schema = defaultSchema;
            
            String key = BuildCacheKey(catalog, schema, tableName);

            // With a table name this is a single exact-key lookup. Null means the table's columns
            // have never been stored.
            if (tableName != null)
            {
                if (this.columnCache.ContainsKey(key))
                {
                    CacheItem item = this.columnCache.GetItem(key);
                    result = (ColumnInfo[]) item.Value;
                }
                else
                {
                    result = null;
                }
            }
            else
            {
                List<ColumnInfo> found = null;
                
                // A null table yields "CAT\0SCH\0\0". Dropping the last NUL leaves "CAT\0SCH\0",
                // which prefixes every table key in that schema.
                var queryPrefix = BuildCacheKey(catalog, schema, null);
                queryPrefix = queryPrefix.Substring(0, queryPrefix.Length - 1);
                
                var table = this.columnCache;
                IObjectHolder keys = table.GetKeyList();
                // This walks every cached key, so its cost grows with the total number of tables
                // cached across all schemas.
                while (keys.IsDirty())
                {
                    String entryKey = (String) keys.GetObject();
                    // The third argument is passed as false. The keys are already upper-cased, so
                    // comparison relies on that normalisation.
                    if (!Utilities.StartsWithOption(entryKey, queryPrefix, false)) continue;
                    if (found == null)
                        found = new List<ColumnInfo>();
                    
                    var cached = (ColumnInfo[])table.GetItem(entryKey).Value;
                    
                    foreach (ColumnInfo column in cached)
                        found.Add(column);
                }
                // Null when no table in the schema is cached. This result carries no completeness
                // guarantee: it merges only the tables whose columns were stored.
                result = found == null ? null : found.ToArray();
            }

            return result;
        }
        
			/// <summary>
		/// Gets the entire set of SP Parameters that reside within the database cache for the specified database name.
		/// </summary>
        public SpParameterInfo[] GetParameters(String catalog, String schema, String name)
        {
            SpParameterInfo[] result;
            
            if (catalog == null)
                catalog = defaultCatalog;
            
            if (schema == null)
                schema = defaultSchema;
            
            // Exact-key lookup only. A null name builds the key "CAT\0SCH\0\0", which matches only
            // an entry stored with a null procedure name.
            var key = BuildCacheKey(catalog, schema, name);
            
            if (this.parameterCache.ContainsKey(key))
            {
                CacheItem item = this.parameterCache.GetItem(key);
                result = (SpParameterInfo[]) item.Value;
            }
            else
            {
                result = null;
            }
            
            return result;
        }

    	  public IndexInfo[] GetIndexes(String catalog, String schema, String tableName)
        {
		  		IndexInfo[] result;
                
            if (catalog == null)
                catalog = defaultCatalog;
            
            if (schema == null)
                schema = defaultSchema;
            
            // Exact-key lookup only. Null means the table's indexes have never been stored, and an
            // empty array means it has none.
            var key = BuildCacheKey(catalog, schema, tableName);

            if (this.indexCache.ContainsKey(key))
            {
                CacheItem item = this.indexCache.GetItem(key);
                result = (IndexInfo[]) item.Value;
            }
            else
            {
                result = null;
            }

            return result;
        }
        
    
        public void SetIndexes(String catalog, String schema, String tableName, IndexInfo[] list)
        {
            // An empty or null list is still stored, as an empty array, so the next lookup can
            // answer "no indexes" without returning null.
            if (list == null || list.Length == 0)
            {
                // Passing null as the entry name leaves catalog resolution to the argument and
                // then the default.
                var key = BuildCacheKey(ResolveCatalog(catalog, (String)null), ResolveSchema(schema, (String)null), tableName);
                this.StoreIndexes(key, new IndexInfo[0]);
            }
            else
            {
                // Only the first entry's catalog and schema are used. All indexes are assumed to
                // belong to the same table.
                var key = BuildCacheKey(ResolveCatalog(catalog, list[0].GetCatalogName()), ResolveSchema(schema, list[0].GetSchemaName()), tableName);
                this.StoreIndexes(key, list);
            }
        }
        
				/// <summary>
		/// Sets the Columns relation collections objects for the database cache based on the collection of Column objects that are specified. This will
		/// allow the specific metadata request to be serviced from the cache instead of being exclusively driven from the underlying SQL endpoint.
		/// </summary>
        public void SetColumns(String catalog, String schema, String tableName, ColumnInfo[] list)
        {
            // An empty result is cached as an empty array under the requested table. It is never
            // spread across several tables.
            if (list == null || list.Length == 0)
            {
                var key = BuildCacheKey(ResolveCatalog(catalog, (String)null), ResolveSchema(schema, (String)null), tableName);
                this.StoreColumns(key, new ColumnInfo[0]);
            }
            else if (tableName == null || (catalog == null && ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) || (schema == null && ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)))
            {
                var grouped = new Dictionary<String, List<ColumnInfo>>();
                foreach (var column in list)
                {
                    var catalogName = ResolveCatalog(catalog, column.GetCatalogName());                    
                    var schemaName = ResolveSchema(schema, column.GetSchemaName());                    
                    var columnTable = column.GetTableName();
                    // The key comes from each column's own table name, not the tableName argument.
                    // This is what lets GetColumns with a null table find them.
                    var key = BuildCacheKey(catalogName, schemaName, columnTable);
                    
                    List<ColumnInfo> columns;
                    if (grouped.ContainsKey(key))
                    {
                        columns = grouped[key];                        
                    }
                    else
                    {
                        columns = new List<ColumnInfo>();
                        grouped[key] = columns;
                    }    
                    columns.Add(column);                    
                }
                
                foreach (String groupKey in grouped.Keys)
                {
                    List<ColumnInfo> columns = grouped[groupKey];
                    // Each table's entry is replaced as a whole. Tables in the scope that returned
                    // no columns keep any earlier entry.
                    this.StoreColumns(groupKey, columns.ToArray());
                }                
            }
            else
            {
                // Single table: the first column's catalog and schema decide the key for the whole
                // list.
                var key = BuildCacheKey(ResolveCatalog(catalog, list[0].GetCatalogName()), ResolveSchema(schema, list[0].GetSchemaName()), tableName);
                this.StoreColumns(key, list);
            }
        }
        
				/// <summary>
		/// Sets the relation collection objects for the database cache based on the collection of SP Parameter objects that are specified. This will
		/// allow the specific metadata request to be serviced from the cache instead of being exclusively driven from the underlying SQL endpoint.
		/// </summary>
        public void SetParameters(String catalog, String schema, String procedureName, SpParameterInfo[] list)
        {
            // An empty list is cached as an empty array, so "no parameters" is remembered instead
            // of being fetched again.
            if (list == null || list.Length == 0)
            {
                var key = BuildCacheKey(ResolveCatalog(catalog, (String)null), ResolveSchema(schema, (String)null), procedureName);
                this.StoreParameters(key,  new SpParameterInfo[0]);
            }
            else
            {
                var key = BuildCacheKey(ResolveCatalog(catalog, list[0].GetCatalogName()), ResolveSchema(schema, list[0].GetSchemaName()), procedureName);
                this.StoreParameters(key, list);
            }
        }
        
              /// <summary>
        /// Entry routine for setting different metadata collection types.  Functions as an aggregator.
        /// </summary>
        public void ApplyState(MetadataCacheAccess.MetadataKind kind, String catalog, String schema, MetadataCacheAccess.CacheState state) 
        { 
            // Only the collections held in CatalogBucket have states. Columns, indexes and
            // parameters are ignored here.
            if (kind == MetadataCacheAccess.MetadataKind.Catalogs) 
            { 
               this.SetCatalogsState(state); 
            } 
            else if (kind == MetadataCacheAccess.MetadataKind.Schemas) 
            { 
               // The Schemas state lives on the CatalogNode, because it marks that catalog's
               // schema list complete.
               this.SetCatalogState(catalog, state); 
            } 
            else if (kind == MetadataCacheAccess.MetadataKind.Views) 
            { 
               this.SetViewsState(catalog, schema, state); 
            }
            else if (kind == MetadataCacheAccess.MetadataKind.Tables) 
            { 
               this.SetTablesState(catalog, schema, state); 
            } 
            else if (kind == MetadataCacheAccess.MetadataKind.Procedures) 
            { 
               this.SetProceduresState(catalog, schema, state); 
            } 
        }
                
        /// <summary>
        /// Flushes the metadata cache and starts a new instance of it when it has aged out.
        /// </summary>
        public void ResetCache()
        {
            // The lock is the current CatalogBucket itself, since GetStore returns it for every
            // kind. After a swap, later callers lock the new bucket while an earlier one may still
            // hold the old lock.
            object store = this.GetStore(MetadataCacheAccess.MetadataKind.Catalogs, null, null, null);
            lock (store)
            {
                // The check is repeated under the lock, so only one caller rebuilds. All four
                // stores are replaced together, so column, index and parameter entries age out
                // with the bucket.
                if (this.cache.IsExpired(agingTime))
                {
                    this.cache = new CatalogBucket();
                    this.indexCache = new TypedHashtable<String,CacheItem>();
                    this.columnCache = new TypedHashtable<String,CacheItem>();
                    this.parameterCache = new TypedHashtable<String,CacheItem>();
                }
            }
        }
        
        /// <summary>
        /// Returns a per-key lock object so that concurrent loads of the same collection can
        /// serialise. The key parts depend on the kind, so all table loads for one schema share a
        /// single lock.
        /// </summary>
        public object LoadCached(MetadataCacheAccess.MetadataKind kind, String catalog, String schema, String tableName)
        {
            var parts = this.ResolveKeyParts(kind, catalog, schema, tableName);
            var key = BuildCacheKey(parts[0], parts[1], parts[2]);
            
            // Double-checked: the unlocked check skips locking on the common path, and the locked
            // re-check stops two threads creating different objects for one key.
            if (!this.lockObjects.ContainsKey(key))
            {
                lock (this.lockObjects)
                {
                    if (!this.lockObjects.ContainsKey(key))
                    {
                        this.lockObjects.SetItem(key, new Object());
                    }
                }
            }
            
            return this.lockObjects.GetItem(key);
        }
        
        /// <summary>
        /// Every argument is ignored. The whole bucket is the single store and lock for any kind.
        /// </summary>
        public object GetStore(MetadataCacheAccess.MetadataKind kind, String catalog, String schema, String tableName)
        {
            return this.cache;
        }
        
        /// <summary>
        /// Increments reference count of how many objects are working with the metadata and are therefore locked off from destruction of the metadata cache.
        /// </summary>
        public void BeginUse()
        {
            // The count is not synchronised, and nothing shown reads it.
            this.useCount++;
        }
        
        /// <summary>
        /// Decrements reference count of how many objects are working with the metadata and are therefore locked off from destruction of the metadata cache.
        /// </summary>
        public void EndUse()
        {
            this.useCount--;
        }

        // Private routines
        private void StoreColumns(String key, ColumnInfo[] columnsInfo)
        {
            CacheItem item = new CacheItem();
            item.Value = columnsInfo;
            // The timestamp is written but is not read here. Expiry is decided only by
            // CatalogBucket.IsExpired.
            item.Timestamp = SystemUtil.GetUnixTimeMilliseconds();
            this.columnCache.SetItem(key, item);
        }
        
        private void StoreIndexes(String key, IndexInfo[] indexes)
        {
            CacheItem item = new CacheItem();
            item.Value = indexes;
            item.Timestamp = SystemUtil.GetUnixTimeMilliseconds();
            this.indexCache.SetItem(key, item);
        }
        
        private void StoreParameters(String key, SpParameterInfo[] parameters)
        {
            CacheItem item = new CacheItem();
            item.Value = parameters;
            item.Timestamp = SystemUtil.GetUnixTimeMilliseconds();
            this.parameterCache.SetItem(key, item);
        }
        
        /// <summary>
        /// Sets the state of the catalog collection.
        /// </summary>
        private void SetCatalogsState(MetadataCacheAccess.CacheState state)
        { 
            // Complete is sticky: once set it can only be cleared by ResetCache replacing the
            // bucket. Setting it twice is harmless.
            if (cache.Status != MetadataCacheAccess.CacheState.Complete) 
            { 
               cache.Status = state; 
            } 
        }

        /// <summary>
        /// Sets the schema collection state for the given catalog or all catalogs.
        /// </summary>
        private void SetCatalogState(String catalog, MetadataCacheAccess.CacheState state) 
        { 
            // A null catalog applies the state to every registered catalog node. An unknown
            // catalog is ignored, not created.
            if (catalog == null) 
            {
                foreach (CatalogNode node in cache.GetAllEntries())
                {
                    if (node.Status != MetadataCacheAccess.CacheState.Complete)
                    {
                        node.Status = state;
                    }
                }
            } 
            else 
            { 
                CatalogNode node = cache.FindEntry(catalog);
               
                if (node != null && node.Status != MetadataCacheAccess.CacheState.Complete)
                {
                    node.Status = state;
                }
            } 
        } 

        /// <summary>
        /// Sets the table metadata state for the given catalog or all catalogs.
        /// </summary>
        private void SetTablesState(String catalog, String schema, MetadataCacheAccess.CacheState state) 
        { 
            // A null catalog applies the state to every catalog. An unknown catalog or schema is
            // ignored, so the state must be set after the objects are stored, or it has no node to
            // land on.
            if (catalog == null) 
            {
                foreach (CatalogNode node in cache.GetAllEntries())
                {
                    node.SetTableStatus(schema, state);
                }
            } 
            else 
            { 
                CatalogNode node = cache.FindEntry(catalog);
               
                if (node != null)
                {
                    node.SetTableStatus(schema, state);
                }
            } 
        } 

        /// <summary>
        /// Sets the view metadata state for the given catalog or all catalogs.
        /// </summary>
        private void SetViewsState(String catalog, String schema, MetadataCacheAccess.CacheState state) 
        { 
            if (catalog == null) 
            {
                foreach (CatalogNode node in cache.GetAllEntries())
                {
                    node.SetViewStatus(schema, state);
                }
            } 
            else 
            { 
                CatalogNode node = cache.FindEntry(catalog);
               
                if (node != null)
                {
                    node.SetViewStatus(schema, state);
                }
            } 
        } 

        /// <summary>
        /// Sets the stored procedure metadata state for the given catalog or all catalogs.
        /// </summary>
        private void SetProceduresState(String catalog, String schema, MetadataCacheAccess.CacheState state) 
        { 
            if (catalog == null) 
            {
                foreach (CatalogNode catalogMetadataCache in cache.GetAllEntries())
                {
                    catalogMetadataCache.SetProcedureStatus(schema, state);
                }
            } 
            else 
            { 
                CatalogNode catalogMetadataCache = cache.FindEntry(catalog);
               
                if (catalogMetadataCache != null)
                {
                    catalogMetadataCache.SetProcedureStatus(schema, state);
                }
            } 
        } 

        /// <summary>
        /// Standard null-aware function for ensuring that the catalog is populated.
        /// </summary>
        private String ResolveCatalog(String fallback, String catalog)
        {
            // Order: a non-empty own value is used first, then the fallback argument, then the
            // default catalog. The result is still null if the default is null.
            String s = catalog;
            
            if (Utilities.IsNullOrEmpty(catalog))
                s = fallback;

            if (Utilities.IsNullOrEmpty(s))
                s = defaultCatalog;
            
            return s;
        }

		// Same as above but with the schema.
        private String ResolveSchema(String fallback, String schema)
        {
            String s = schema;
            
            if (Utilities.IsNullOrEmpty(schema))
                s = fallback;
            
            if (Utilities.IsNullOrEmpty(s))
                s = defaultSchema;
            
            return s;
        }
        /// <summary>
        /// Builds the catalog, schema and name parts of a cache key for the given collection type.
        /// </summary>
        private String[] ResolveKeyParts(MetadataCacheAccess.MetadataKind kind, String catalog, String schema, String name)
        {
            // Lock keys are coarse per kind. For example, Tables in ("db", null) gives
            // "DB\0<default schema>\0\0" whatever table is named.
            switch (kind)
            {
                case MetadataCacheAccess.MetadataKind.Catalogs:
                    name = null;
                    schema = null;
                    catalog = null;
                    
                    break;
                
                case MetadataCacheAccess.MetadataKind.Schemas:
                    catalog = catalog == null ? defaultCatalog : catalog;
                    name = null;
                    schema = null;
                    break;
                
                case MetadataCacheAccess.MetadataKind.Views:
                case MetadataCacheAccess.MetadataKind.Tables:
                case MetadataCacheAccess.MetadataKind.Procedures:
                    catalog = catalog == null ? defaultCatalog : catalog;
                    schema = schema == null ? defaultSchema : schema;
                    name = null;
                    break;
                
                // Only Parameters, and any other kind, keep the name, which gives one lock per
                // procedure.
                case MetadataCacheAccess.MetadataKind.Parameters:                
                default :
                    catalog = catalog == null ? defaultCatalog : catalog;
                    schema = schema == null ? defaultSchema : schema;
                    break;
            }

            return new [] { catalog, schema, name };
        }
    }
}
