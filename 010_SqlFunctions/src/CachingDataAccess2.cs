/*
 * Wraps another IDataAccess layer and serves catalog, schema, table, column, procedure,
 * procedure-parameter and index metadata from a SchemaCache shared across instances, while passing
 * statements, transactions and connection control straight to that next layer. Instances whose
 * connections give the same property key share one SchemaCache in the static map; the constructor
 * adds a reference to an existing entry and ClearCurrentQuery releases it. Per-kind cache flags
 * are read once at construction into a CacheOptions. For each enabled kind, the getter looks in
 * the cache first. On a miss it takes the entry's lock for that kind and those names, checks
 * again, asks the next layer, and stores the result with load-state marks under a second store
 * lock. Column results may be split per table, so one full fetch fills the cache for many tables.
 */
namespace SqlFunctions {
    using System;
    using System.Collections.Generic;

    using EvdeFen.Sql;

    /// <summary>
    /// One connection's view of the shared cache: _next is the wrapped layer, connection supplies
    /// properties and options, and cacheKey selects the SchemaCache entry in the static map.
    /// </summary>
    internal class CachingDataAccess2 : System.Object, IDataAccess {
        /// <summary>
        /// Reads the cache flags and the expiration value before computing cacheKey; cacheKey is
        /// still null at that point, so getCurrentEntryId builds it from the connection's property
        /// hash. The cast to DataConnection throws InvalidCastException for any other
        /// IDataConnection implementation.
        /// </summary>
        public CachingDataAccess2(IDataConnection dataconnection, IDataAccess dataaccess) {
            _next = dataaccess;
            connection = (DataConnection)dataconnection;
            _options = BuildCacheOptions(connection);
            // A schemacacheduration property overrides the 3600 default; the value is passed to
            // every SchemaCache this instance creates.
            refId = getCacheExpiration(3600);
            cacheKey = (string)getCurrentEntryId();
            TypedHashtable<string, SchemaCache> obj_2;
            // The map reference is captured in obj_2 so the finally block exits the same monitor
            // even if ResetCache replaces the static field in between.
            System.Threading.Monitor.Enter((obj_2 = cache));

            try {
                // Only an entry that already exists gets a reference added here; ClearCurrentQuery
                // releases it with ReleaseRef under the same key.
                if (cache.ContainsKey(cacheKey)) {
                    SchemaCache var_1;
                    var_1 = (SchemaCache)cache.GetItem(cacheKey);
                    var_1.AddRef();
                }

                return;
            }
            finally {
                System.Threading.Monitor.Exit(obj_2);
            }
        }

        /// <summary>
        /// Swaps in an empty map instead of clearing the old one. Callers already inside a lock
        /// keep holding the old object, and every later lookup builds fresh SchemaCache entries.
        /// </summary>
        public static void ResetCache() {
            cache = new TypedHashtable<string, SchemaCache>();
        }

        /// <summary>
        /// Returns the SchemaCache for this connection's key and creates it on first use, with a
        /// double check. An unlocked read serves the common hit, and the locked recheck keeps two
        /// threads from both creating and putting an entry for the same key.
        /// </summary>
        internal SchemaCache GetMetadataQuery() {
            string var_0 = getCurrentEntryId();
            var var_1 = (SchemaCache)cache.GetItem(var_0);

            if (var_1 != null) {
                SchemaCache var_2;
                var_2 = var_1;
                return var_2;
            }
            else {
                TypedHashtable<string, SchemaCache> var_3;
                System.Threading.Monitor.Enter((var_3 = cache));

                try {
                    if (cache.ContainsKey(var_0)) {
                        SchemaCache var_2;
                        var_2 = (SchemaCache)cache.GetItem(var_0);
                        return var_2;
                    }
                    else {
                        // The new entry gets the connection and refId and goes into the shared
                        // map, so later instances with the same key find it.
                        var_1 = new SchemaCache(connection, refId);
                        cache.Put(var_0, var_1);
                        SchemaCache var_6;
                        var_6 = var_1;
                        return var_6;
                    }
                }
                finally {
                    System.Threading.Monitor.Exit(var_3);
                }
            }
        }

        /// <summary>
        /// Maps a metadata kind to its caching switch. Catalogs and schemas share the schema
        /// settings. For those and for Tables and Indexes, a singular connection property wins over
        /// the plural one, and both fall back to the matching DbOptions value, which defaults to
        /// true. Columns, procedures and procedure parameters each read one property. Any other
        /// kind returns false.
        /// </summary>
        private static bool getCacheFlag(MetadataObjectKind kind, DataConnection dataconnection) {
            switch (kind) {
                case MetadataObjectKind.Catalogs:
                case MetadataObjectKind.Schemas:
                    return parseCacheFlag(dataconnection.GetConnectionProperty("cachemetadataschema"), dataconnection.GetConnectionProperty("cachemetadataschemas"), dataconnection.GetBoolOption(DbOptions.CacheMetadataSchemas, true));
                case MetadataObjectKind.Tables:
                    return parseCacheFlag(dataconnection.GetConnectionProperty("cachemetadatatable"), dataconnection.GetConnectionProperty("cachemetadatatables"), dataconnection.GetBoolOption(DbOptions.CacheMetadataTables, true));
                case MetadataObjectKind.Columns:
                    return dataconnection.GetBoolProperty("cachemetadatatablecolumns", dataconnection.GetBoolOption(DbOptions.CacheMetadataTableColumns, true));
                case MetadataObjectKind.Procedures:
                    return dataconnection.GetBoolProperty("cachemetadataprocedures", dataconnection.GetBoolOption(DbOptions.CacheMetadataProcedures, true));
                case MetadataObjectKind.ProcedureParameters:
                    return dataconnection.GetBoolProperty("cachemetadataprocedureparameters", dataconnection.GetBoolOption(DbOptions.CacheMetadataProcedureParameters, true));
                case MetadataObjectKind.Indexes:
                    return parseCacheFlag(dataconnection.GetConnectionProperty("cachemetadataindex"), dataconnection.GetConnectionProperty("cachemetadataindexes"), dataconnection.GetBoolOption(DbOptions.CacheMetadataIndex, true));
                default:
                    return false;
            }
        }

        /// <summary>
        /// Picks the singular value if StringUtil.Xh does not flag it, else the plural value, and
        /// parses it with StringUtil.su using defval as fallback. If both are flagged, or parsing
        /// throws, defval is returned. A singular value whose parse throws does not fall through to
        /// the plural one, because the exception jumps past the second check.
        /// </summary>
        private static bool parseCacheFlag(string singleValue, string pluralValue, bool defval) {
            try {
                if (!StringUtil.Xh(singleValue)) {
                    return StringUtil.su(singleValue, defval);
                }

                if (!StringUtil.Xh(pluralValue)) {
                    return StringUtil.su(pluralValue, defval);
                }
            }
            catch (Exception) {
            }

            return defval;
        }

        /// <summary>
        /// Returns the wrapped layer, which is null when the instance was built without one.
        /// </summary>
        public IDataAccess GetNext() {
            IDataAccess var_0;
            var_0 = _next;
            return var_0;
        }

        /// <summary>
        /// Forwards to the next layer; with none, isolation level 0 is reported, and GetAutoCommit
        /// below likewise reports false.
        /// </summary>
        public int GetIsolationLevel() {
            int var_0;

            if (_next != null) {
                var_0 = _next.GetIsolationLevel();
            }
            else {
                var_0 = 0;
            }

            return var_0;
        }

        public bool GetAutoCommit() {
            bool var_0;

            if (_next != null) {
                var_0 = _next.GetAutoCommit();
            }
            else {
                var_0 = false;
            }

            return var_0;
        }

        /// <summary>
        /// Takes one of three paths. No next layer gives an empty array, disabled catalog caching
        /// passes straight through, and otherwise the cache is consulted first. A null from the
        /// cache counts as a miss, while an empty array is a cached answer and is returned as is.
        /// </summary>
        public CatalogInfo[] GetCatalogs() {
            CatalogInfo[] var_5;

            if (_next == null) {
                CatalogInfo[] var_0;
                var_0 = new CatalogInfo[0];
                var_5 = var_0;
                return var_5;
            }
            else if (_options.CatalogsCached) {
                CatalogInfo[] var_1;
                SchemaCache var_2;
                var_2 = GetMetadataQuery();
                // ResetCaches runs before every lookup on the cached path; the other cached
                // getters below follow the same order.
                var_2.ResetCaches();
                var_1 = var_2.GetCatalogs();

                if (var_1 != null) {
                    var_5 = var_1;
                    return var_5;
                }
                else {
                    object var_3;
                    // The lock object is chosen by kind and names, so only callers wanting the
                    // same list wait here while one of them loads it.
                    var_3 = var_2.GetLockObject(MetadataObjectKind.Catalogs, null, null, null);
                    object obj_1;
                    System.Threading.Monitor.Enter((obj_1 = var_3));

                    try {
                        // Checked again under the lock because another thread may have stored the
                        // list while this one waited; without it the next layer would be queried
                        // twice.
                        var_1 = var_2.GetCatalogs();

                        if (var_1 != null) {
                            var_5 = var_1;
                            return var_5;
                        }

                        if (meta_debug) {
                            System.Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
                        }

                        // The next layer is called while the lookup lock is held but before the
                        // store lock is taken, so the store lock guards only the write into the
                        // cache.
                        var_1 = _next.GetCatalogs();
                        object var_4;
                        var_4 = var_2.GetStoreLock(MetadataObjectKind.Catalogs, null, null, null);
                        object obj_2;
                        System.Threading.Monitor.Enter((obj_2 = var_4));

                        try {
                            var_2.StoreCatalogs(var_1);
                            // Marking the catalog list Complete records the stored list as the
                            // whole set, not a filtered part of it.
                            var_2.ApplyStatus(MetadataObjectKind.Catalogs, null, null, null, LoadState.Complete);
                        }
                        finally {
                            System.Threading.Monitor.Exit(obj_2);
                        }
                    }
                    finally {
                        System.Threading.Monitor.Exit(obj_1);
                    }

                    var_5 = var_1;
                    return var_5;
                }
            }
            else {
                if (meta_debug) {
                    System.Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
                }

                var_5 = _next.GetCatalogs();
                return var_5;
            }
        }

        /// <summary>
        /// Follows the same flow as GetCatalogs, keyed by catalog; a null catalog goes to both the
        /// cache and the next layer as is.
        /// </summary>
        public SchemaInfo[] GetSchemas(string catalog) {
            SchemaInfo[] var_6;

            if (_next == null) {
                SchemaInfo[] var_0;
                var_0 = new SchemaInfo[0];
                var_6 = var_0;
                return var_6;
            }
            else if (_options.SchemasCached) {
                SchemaInfo[] var_1;
                SchemaCache var_2;
                var_2 = GetMetadataQuery();
                var_2.ResetCaches();
                var_1 = var_2.GetSchemas(catalog);

                if (var_1 != null) {
                    var_6 = var_1;
                    return var_6;
                }
                else {
                    object var_3;
                    var_3 = var_2.GetLockObject(MetadataObjectKind.Schemas, catalog, null, null);
                    object obj_1;
                    System.Threading.Monitor.Enter((obj_1 = var_3));

                    try {
                        var_1 = var_2.GetSchemas(catalog);

                        if (var_1 != null) {
                            var_6 = var_1;
                            return var_6;
                        }

                        if (meta_debug) {
                            System.Console.Out.WriteLine(StringUtil.KM("MetadataQuery: calling next getSchemas({0})", new string[] { catalog }));
                        }

                        var_1 = _next.GetSchemas(catalog);
                        object var_4;
                        var_4 = var_2.GetStoreLock(MetadataObjectKind.Schemas, catalog, null, null);
                        object obj_2;
                        System.Threading.Monitor.Enter((obj_2 = var_4));

                        try {
                            // Only a non-empty schema list says anything about catalogs. The
                            // catalog list is marked Complete when no catalog was named or the
                            // source does not report SupportsMultipleCatalogs, and Partial
                            // otherwise. For example, catalog Sales on a source with
                            // SupportsMultipleCatalogs true leaves catalogs Partial.
                            if (var_1.Length > 0) {
                                bool var_5 = connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
                                var_2.StoreSchemas(catalog, var_1);
                                var_2.ApplyStatus(MetadataObjectKind.Catalogs, null, null, null, (catalog == null || !var_5) ? LoadState.Complete : LoadState.Partial);
                            }

                            // The schema list for this catalog is marked Complete even when it
                            // came back empty.
                            var_2.ApplyStatus(MetadataObjectKind.Schemas, catalog, null, null, LoadState.Complete);
                        }
                        finally {
                            System.Threading.Monitor.Exit(obj_2);
                        }
                    }
                    finally {
                        System.Threading.Monitor.Exit(obj_1);
                    }

                    var_6 = var_1;
                    return var_6;
                }
            }
            else {
                if (meta_debug) {
                    System.Console.Out.WriteLine(StringUtil.KM("MetadataQuery: calling next getSchemas({0})", new string[] { catalog }));
                }

                var_6 = _next.GetSchemas(catalog);
                return var_6;
            }
        }

        /// <summary>
        /// Follows the same flow as GetCatalogs, keyed by catalog, schema and table name. The types
        /// filter is given to both the cache lookup and the next layer but is not part of the lock
        /// key.
        /// </summary>
        public TableInfo[] GetTables(string catalog, string schema, string tableName, string[] types) {
            TableInfo[] var_7;

            if (_next == null) {
                TableInfo[] var_0;
                var_0 = new TableInfo[0];
                var_7 = var_0;
                return var_7;
            }
            else if (_options.TablesCached) {
                TableInfo[] var_1;
                SchemaCache var_2;
                var_2 = GetMetadataQuery();
                var_2.ResetCaches();
                var_1 = var_2.GetTables(catalog, schema, tableName, types);

                if (var_1 != null) {
                    var_7 = var_1;
                    return var_7;
                }
                else {
                    object var_3;
                    var_3 = var_2.GetLockObject(MetadataObjectKind.Tables, catalog, schema, tableName);
                    object obj_1;
                    System.Threading.Monitor.Enter((obj_1 = var_3));

                    try {
                        var_1 = var_2.GetTables(catalog, schema, tableName, types);

                        if (var_1 != null) {
                            var_7 = var_1;
                            return var_7;
                        }

                        if (meta_debug) {
                            System.Console.Out.WriteLine(StringUtil.KM("MetadataQuery: calling next getTables({0}, {1}, {2})", new string[] { catalog, schema, tableName }));
                        }

                        var_1 = _next.GetTables(catalog, schema, tableName, types);
                        object var_4;
                        var_4 = var_2.GetStoreLock(MetadataObjectKind.Tables, catalog, schema, tableName);
                        object obj_2;
                        System.Threading.Monitor.Enter((obj_2 = var_4));

                        try {
                            // Tables found for one catalog or schema say something about the
                            // parent lists. If table metadata is queried in full and no filter was
                            // given, those lists are marked complete. If not, each is marked
                            // partial when the source supports more than one of them.
                            if (var_1.Length > 0) {
                                var_2.StoreTables(catalog, schema, var_1);

                                if (StringUtil.sh((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Tables") > -1
                                    && catalog == null && schema == null && tableName == null) {
                                    var_2.ApplyStatus(MetadataObjectKind.Catalogs, null, null, null, LoadState.Complete);
                                    var_2.ApplyStatus(MetadataObjectKind.Schemas, null, null, null, LoadState.Complete);
                                }
                                else {
                                    bool var_5 = connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
                                    bool var_6 = connection.GetBoolOption(DbOptions.SupportsMultipleSchemas, false);
                                    var_2.ApplyStatus(MetadataObjectKind.Catalogs, null, null, null, var_5 ? LoadState.Partial : LoadState.Complete);
                                    var_2.ApplyStatus(MetadataObjectKind.Schemas, catalog, null, null, var_6 ? LoadState.Partial : LoadState.Complete);
                                }
                            }

                            // An empty result skips storing and the parent-list marks but still
                            // gets this status. The table list is Complete only when no name
                            // filter was given, and here the status is keyed by catalog, schema
                            // and types.
                            var_2.ApplyStatus(MetadataObjectKind.Tables, catalog, schema, types, (tableName == null) ? LoadState.Complete : LoadState.Partial);
                        }
                        finally {
                            System.Threading.Monitor.Exit(obj_2);
                        }
                    }
                    finally {
                        System.Threading.Monitor.Exit(obj_1);
                    }

                    var_7 = var_1;
                    return var_7;
                }
            }
            else {
                if (meta_debug) {
                    System.Console.Out.WriteLine(StringUtil.KM("MetadataQuery: calling next getTables({0}, {1}, {2})", new string[] { catalog, schema, tableName }));
                }

                var_7 = _next.GetTables(catalog, schema, tableName, types);
                return var_7;
            }
        }

        /// <summary>
        /// Follows the same flow, keyed by catalog, schema and procedure name. The result is stored
        /// whether or not it is empty, and the procedure list for that catalog and schema is
        /// Complete only when no name filter was given.
        /// </summary>
        public SpInfo[] GetProcedures(string catalog, string schema, string procedureName) {
            SpInfo[] var_7;

            if (_next == null) {
                SpInfo[] var_0;
                var_0 = new SpInfo[0];
                var_7 = var_0;
                return var_7;
            }
            else if (_options.ProceduresCached) {
                SpInfo[] var_1;
                SchemaCache var_2;
                var_2 = GetMetadataQuery();
                var_2.ResetCaches();
                var_1 = var_2.GetProcedures(catalog, schema, procedureName);

                if (var_1 != null) {
                    var_7 = var_1;
                    return var_7;
                }
                else {
                    object var_3;
                    var_3 = var_2.GetLockObject(MetadataObjectKind.Procedures, catalog, schema, procedureName);
                    object obj_1;
                    System.Threading.Monitor.Enter((obj_1 = var_3));

                    try {
                        var_1 = var_2.GetProcedures(catalog, schema, procedureName);

                        if (var_1 != null) {
                            var_7 = var_1;
                            return var_7;
                        }

                        if (meta_debug) {
                            System.Console.Out.WriteLine(StringUtil.KM("MetadataQuery: calling next getProcedures({0}, {1}, {2})", new string[] { catalog, schema, procedureName }));
                        }

                        var_1 = _next.GetProcedures(catalog, schema, procedureName);
                        object var_4;
                        var_4 = var_2.GetStoreLock(MetadataObjectKind.Procedures, catalog, schema, procedureName);
                        object obj_2;
                        System.Threading.Monitor.Enter((obj_2 = var_4));

                        try {
                            var_2.StoreProcedures(catalog, schema, var_1);
                            var_2.ApplyStatus(MetadataObjectKind.Procedures, catalog, schema, null, (procedureName == null) ? LoadState.Complete : LoadState.Partial);
                        }
                        finally {
                            System.Threading.Monitor.Exit(obj_2);
                        }
                    }
                    finally {
                        System.Threading.Monitor.Exit(obj_1);
                    }

                    var_7 = var_1;
                    return var_7;
                }
            }
            else {
                if (meta_debug) {
                    System.Console.Out.WriteLine(StringUtil.KM("MetadataQuery: calling next getProcedures({0}, {1}, {2})", new string[] { catalog, schema, procedureName }));
                }

                var_7 = _next.GetProcedures(catalog, schema, procedureName);
                return var_7;
            }
        }

        /// <summary>
        /// The cached path may fetch more than was asked for and then trim it. When
        /// QueryFullMetadata lists Columns, every column of the source is fetched once and split
        /// per table. When AllowListExtraColumns is set, the filtered fetch is split the same way.
        /// Otherwise the result is stored under the requested catalog, schema and table as it came
        /// back.
        /// </summary>
        public ColumnInfo[] GetColumns(string catalog, string schema, string id) {
            ColumnInfo[] var_6;

            if (_next == null) {
                ColumnInfo[] var_0;
                var_0 = new ColumnInfo[0];
                var_6 = var_0;
                return var_6;
            }
            else if (_options.ColumnsCached) {
                ColumnInfo[] var_1;
                SchemaCache var_2;
                var_2 = GetMetadataQuery();
                var_2.ResetCaches();
                var_1 = var_2.GetColumns(catalog, schema, id);

                if (var_1 != null) {
                    var_6 = var_1;
                    return var_6;
                }
                else {
                    object var_3;
                    var_3 = var_2.GetLockObject(MetadataObjectKind.Columns, catalog, schema, id);
                    object obj_1;
                    System.Threading.Monitor.Enter((obj_1 = var_3));

                    try {
                        var_1 = var_2.GetColumns(catalog, schema, id);

                        if (var_1 != null) {
                            var_6 = var_1;
                            return var_6;
                        }

                        if (meta_debug) {
                            System.Console.Out.WriteLine(StringUtil.KM("MetadataQuery: calling next getColumns({0}, {1}, {2})", new string[] { catalog, schema, id }));
                        }

                        bool var_4;

                        // A result above -1 from StringUtil.sh is taken as Columns being listed in
                        // QueryFullMetadata; the filters are then dropped so a single call loads
                        // the columns of all tables.
                        if (StringUtil.sh((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1) {
                            var_1 = _next.GetColumns(null, null, null);
                            // var_4 selects the split-and-filter path; it is set true here because
                            // a full fetch spans many tables.
                            var_4 = true;
                        }
                        else {
                            var_1 = _next.GetColumns(catalog, schema, id);
                            var_4 = connection.GetBoolOption(DbOptions.AllowListExtraColumns, false);
                        }

                        object var_5;
                        var_5 = var_2.GetStoreLock(MetadataObjectKind.Columns, catalog, schema, id);
                        object obj_2;
                        System.Threading.Monitor.Enter((obj_2 = var_5));

                        try {
                            if (var_4) {
                                // Each table group is stored under its own names and only the
                                // requested table's columns are returned, so a full fetch also
                                // fills the cache for the other tables.
                                var_1 = parseExtendedMetadataResult(var_1, var_2, catalog, schema, id);
                            }
                            else {
                                var_2.StoreColumns(catalog, schema, id, var_1);
                            }
                        }
                        finally {
                            System.Threading.Monitor.Exit(obj_2);
                        }
                    }
                    finally {
                        System.Threading.Monitor.Exit(obj_1);
                    }

                    var_6 = var_1;
                    return var_6;
                }
            }
            else {
                if (meta_debug) {
                    System.Console.Out.WriteLine(StringUtil.KM("MetadataQuery: calling next getColumns({0}, {1}, {2})", new string[] { catalog, schema, id }));
                }

                ColumnInfo[] var_7;
                var_7 = _next.GetColumns(catalog, schema, id);

                // Without caching, extra columns are still trimmed to the requested table, but
                // null is passed as the cache, so nothing is stored.
                if (connection.GetBoolOption(DbOptions.AllowListExtraColumns, false)) {
                    var_7 = parseExtendedMetadataResult(var_7, null, catalog, schema, id);
                }

                var_6 = var_7;
                return var_6;
            }
        }

        /// <summary>
        /// Foreign keys bypass the cache, and with no next layer the result is null rather than the
        /// empty array the other getters return.
        /// </summary>
        public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int type) {
            ForeignKeyInfo[] var_0;

            if (_next != null) {
                var_0 = _next.GetForeignKeys(catalog, schema, table, type);
            }
            else {
                var_0 = null;
            }

            return var_0;
        }

        /// <summary>
        /// Follows the same flow as GetProcedures, keyed by catalog, schema and table, but only the
        /// indexes are stored and no load status is applied.
        /// </summary>
        public IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            IndexInfo[] var_6;

            if (_next == null) {
                IndexInfo[] var_0;
                var_0 = new IndexInfo[0];
                var_6 = var_0;
                return var_6;
            }
            else if (_options.IndexesCached) {
                IndexInfo[] var_1;
                SchemaCache var_2;
                var_2 = GetMetadataQuery();
                var_2.ResetCaches();
                var_1 = var_2.GetIndexes(catalog, schema, table);

                if (var_1 != null) {
                    var_6 = var_1;
                    return var_6;
                }
                else {
                    object var_3;
                    var_3 = var_2.GetLockObject(MetadataObjectKind.Indexes, catalog, schema, table);
                    object obj_1;
                    System.Threading.Monitor.Enter((obj_1 = var_3));

                    try {
                        var_1 = var_2.GetIndexes(catalog, schema, table);

                        if (var_1 != null) {
                            var_6 = var_1;
                            return var_6;
                        }

                        if (meta_debug) {
                            System.Console.Out.WriteLine(StringUtil.KM("MetadataQuery: calling next getIndexes({0}, {1}, {2})", new string[] { catalog, schema, table }));
                        }

                        var_1 = _next.GetIndexes(catalog, schema, table);
                        object var_4;
                        var_4 = var_2.GetStoreLock(MetadataObjectKind.Indexes, catalog, schema, table);
                        object obj_2;
                        System.Threading.Monitor.Enter((obj_2 = var_4));

                        try {
                            var_2.StoreIndexes(catalog, schema, table, var_1);
                        }
                        finally {
                            System.Threading.Monitor.Exit(obj_2);
                        }
                    }
                    finally {
                        System.Threading.Monitor.Exit(obj_1);
                    }

                    var_6 = var_1;
                    return var_6;
                }
            }
            else {
                if (meta_debug) {
                    System.Console.Out.WriteLine(StringUtil.KM("MetadataQuery: calling next getIndexes({0}, {1}, {2})", new string[] { catalog, schema, table }));
                }

                var_6 = _next.GetIndexes(catalog, schema, table);
                return var_6;
            }
        }

        /// <summary>
        /// Follows the same flow as GetIndexes for procedure parameters, keyed by catalog, schema
        /// and the third argument; results are stored without any load status.
        /// </summary>
        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string table) {
            SpParameterInfo[] var_6;

            if (_next == null) {
                SpParameterInfo[] var_0;
                var_0 = new SpParameterInfo[0];
                var_6 = var_0;
                return var_6;
            }
            else if (_options.ProcedureParametersCached) {
                SpParameterInfo[] var_1;
                SchemaCache var_2;
                var_2 = GetMetadataQuery();
                var_2.ResetCaches();
                var_1 = var_2.GetProcedureParameters(catalog, schema, table);

                if (var_1 != null) {
                    var_6 = var_1;
                    return var_6;
                }
                else {
                    object var_3;
                    var_3 = var_2.GetLockObject(MetadataObjectKind.ProcedureParameters, catalog, schema, table);
                    object obj_1;
                    System.Threading.Monitor.Enter((obj_1 = var_3));

                    try {
                        var_1 = var_2.GetProcedureParameters(catalog, schema, table);

                        if (var_1 != null) {
                            var_6 = var_1;
                            return var_6;
                        }

                        if (meta_debug) {
                            System.Console.Out.WriteLine(StringUtil.KM("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", new string[] { catalog, schema, table }));
                        }

                        var_1 = _next.GetProcedureParameters(catalog, schema, table);
                        object var_4;
                        var_4 = var_2.GetStoreLock(MetadataObjectKind.ProcedureParameters, catalog, schema, table);
                        object obj_2;
                        System.Threading.Monitor.Enter((obj_2 = var_4));

                        try {
                            var_2.StoreProcedureParameters(catalog, schema, table, var_1);
                        }
                        finally {
                            System.Threading.Monitor.Exit(obj_2);
                        }
                    }
                    finally {
                        System.Threading.Monitor.Exit(obj_1);
                    }

                    var_6 = var_1;
                    return var_6;
                }
            }
            else {
                if (meta_debug) {
                    System.Console.Out.WriteLine(StringUtil.KM("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", new string[] { catalog, schema, table }));
                }

                var_6 = _next.GetProcedureParameters(catalog, schema, table);
                return var_6;
            }
        }

        /// <summary>
        /// Statement and query calls bypass the cache and return null when there is no next layer.
        /// </summary>
        public IDataStatement CreateStatement(SQLQuery sQLString) {
            IDataStatement var_0;

            if (_next != null) {
                var_0 = _next.CreateStatement(sQLString);
            }
            else {
                var_0 = null;
            }

            return var_0;
        }

        public PreparedResult PrepareQuery(IDataStatement dataStatement) {
            PreparedResult var_0;

            // The next layer's result is passed through, or null when there is no next layer; the
            // same holds for ExecuteQuery.
            var_0 = null;

            if (_next != null) {
                var_0 = _next.PrepareQuery(dataStatement);
            }

            return var_0;
        }

        public IResultSet ExecuteQuery(IDataStatement dataStatement, QueryParameterCollection parms, int maxRows) {
            IResultSet var_0;

            var_0 = null;

            if (_next != null) {
                var_0 = _next.ExecuteQuery(dataStatement, parms, maxRows);
            }

            return var_0;
        }

        /// <summary>
        /// Connection and transaction calls from here through SetIsolationLevel are forwarded when
        /// a next layer exists and do nothing otherwise.
        /// </summary>
        public void TestConnection() {
            if (_next != null) {
                _next.TestConnection();
            }
        }

        public void Connect() {
            if (_next != null) {
                _next.Connect();
            }
        }

        public void Disconnect() {
            if (_next != null) {
                _next.Disconnect();
            }
        }

        public void Reset() {
            if (_next != null) {
                _next.Reset();
            }
        }

        public void SetAutoCommit(bool b) {
            if (_next != null) {
                _next.SetAutoCommit(b);
            }
        }

        public void BeginTransaction() {
            if (_next != null) {
                _next.BeginTransaction();
            }
        }

        public void CommitTransaction() {
            if (_next != null) {
                _next.CommitTransaction();
            }
        }

        public void RollbackTransaction() {
            if (_next != null) {
                _next.RollbackTransaction();
            }
        }

        public void SetIsolationLevel(int isolationLevel) {
            if (_next != null) {
                _next.SetIsolationLevel(isolationLevel);
            }
        }

        /// <summary>
        /// Unlike the other operations, cancellation is not forwarded to the next layer.
        /// </summary>
        public void CancelQuery(IDataStatement statement) { }

        /// <summary>
        /// Drops this connection's entry from the shared map under the map lock, so the next cached
        /// lookup from any instance with the same key builds a new SchemaCache.
        /// </summary>
        public void InvalidateCache() {
            string var_0;
            TypedHashtable<string, SchemaCache> obj_1;
            System.Threading.Monitor.Enter((obj_1 = cache));

            try {
                var_0 = (string)getCurrentEntryId();

                if (cache.ContainsKey(var_0)) {
                    cache.Remove(var_0);
                }

                return;
            }
            finally {
                System.Threading.Monitor.Exit(obj_1);
            }
        }

        /// <summary>
        /// Gets or creates the entry and calls MarkLoaded with the given kind and names; no
        /// next-layer call happens here.
        /// </summary>
        public void RefreshMetadata(MetadataObjectKind var_0, string var_1, string var_2, string var_3) {
            SchemaCache var_4;
            var_4 = GetMetadataQuery();
            var_4.MarkLoaded(var_0, var_1, var_2, var_3);
        }

        /// <summary>
        /// Counterpart of the constructor's AddRef: releases one reference on the entry if it is
        /// still in the map, using the stored cacheKey directly rather than getCurrentEntryId.
        /// </summary>
        public void ClearCurrentQuery() {
            TypedHashtable<string, SchemaCache> obj_1;
            System.Threading.Monitor.Enter((obj_1 = cache));

            try {
                if (cache.ContainsKey(cacheKey)) {
                    SchemaCache var_0;
                    var_0 = (SchemaCache)cache.GetItem(cacheKey);
                    var_0.ReleaseRef();
                }

                return;
            }
            finally {
                System.Threading.Monitor.Exit(obj_1);
            }
        }

        /// <summary>
        /// Static, so the flags can be computed from a connection alone. Catalog caching follows
        /// the schema flag, and TableCachedFlag is set to the same value as TablesCached. The flags
        /// are read once, so later property changes do not affect an existing instance.
        /// </summary>
        public static CacheOptions BuildCacheOptions(DataConnection dataconnection) {
            CacheOptions var_0;
            var_0 = new CacheOptions();
            var_0.CatalogsCached = (var_0.SchemasCached = getCacheFlag(MetadataObjectKind.Schemas, dataconnection));
            var_0.TableCachedFlag = (var_0.TablesCached = getCacheFlag(MetadataObjectKind.Tables, dataconnection));
            var_0.ColumnsCached = getCacheFlag(MetadataObjectKind.Columns, dataconnection);
            var_0.ProceduresCached = getCacheFlag(MetadataObjectKind.Procedures, dataconnection);
            var_0.ProcedureParametersCached = getCacheFlag(MetadataObjectKind.ProcedureParameters, dataconnection);
            var_0.IndexesCached = getCacheFlag(MetadataObjectKind.Indexes, dataconnection);
            CacheOptions var_1;
            var_1 = var_0;
            return var_1;
        }

        /// <summary>
        /// Splits results per table with parseColumnResultsIntoTables, stores each group in cache
        /// when one is given, and keeps only groups whose first column matches every filter that
        /// StringUtil.Xh does not flag. Each group starts with the column that created it, so
        /// GetAt(0) has an element. Example: with catalog null, schema dbo and table Orders, and
        /// groups for dbo.Orders and dbo.Items, both groups are cached but only Orders is returned,
        /// given StringUtil.sx reports the names equal.
        /// </summary>
        private ColumnInfo[] parseExtendedMetadataResult(ColumnInfo[] results, SchemaCache cache, string catalog, string schema, string tableName) {
            RecordList<ColumnInfo> var_1;
            var_1 = new RecordList<ColumnInfo>();
            OrderedStore<string, RecordList<ColumnInfo>> var_2;
            var_2 = parseColumnResultsIntoTables(results);
            
            foreach (string var_3 in var_2.Keys) {
                var var_4 = (RecordList<ColumnInfo>)var_2.GetValue22(var_3);

                if (cache != null) {
                    cache.StoreColumns(var_4.GetAt(0).GetCatalogName(), var_4.GetAt(0).GetSchemaName(), var_4.GetAt(0).GetTableName(), (ColumnInfo[])var_4.ToTypedArray(typeof(ColumnInfo)));
                }

                bool var_5;

                if ((StringUtil.Xh(catalog) || StringUtil.sx(var_4.GetAt(0).GetCatalogName(), catalog))) {
                    if ((StringUtil.Xh(schema) || StringUtil.sx(var_4.GetAt(0).GetSchemaName(), schema))) {
                        // var_5 true means the group is left out; a filter flagged by
                        // StringUtil.Xh matches any name.
                        var_5 = (!(StringUtil.Xh(tableName) || StringUtil.sx(var_4.GetAt(0).GetTableName(), tableName)));
                    }
                    else {
                        var_5 = true;
                    }
                }
                else {
                    var_5 = true;
                }

                if (!var_5) {
                    var_1.AddRange((ICollection<ColumnInfo>)var_4);
                }
            }

            ColumnInfo[] var_6;
            // Within each group the columns keep the order they had in the input array.
            var_6 = (ColumnInfo[])var_1.ToTypedArray(typeof(ColumnInfo));
            return var_6;
        }

        /// <summary>
        /// Builds the key that decides which instances share a SchemaCache. It starts from the
        /// OAuth log string, appends a name=hash pair after a semicolon for each connection
        /// property, and upper-cases the whole string. Properties starting with _persist_ are
        /// skipped. A license property is skipped unless initiateoauth is OFF and it is also a
        /// credential property. Example: a property user whose value hashes to 12345 adds
        /// ;user=12345, which ends up as ;USER=12345.
        /// </summary>
        private string getConnPropHash() {
            string var_0;
            var_0 = connection.BuildOAuthLogString();
            bool var_1 = (StringUtil.sx("OFF", connection.GetConnectionProperty("initiateoauth")));
            
            foreach (string var_2 in connection.ListConnectionPropertyNames()) {
                if (!var_2.StartsWith("_persist_")) {
                    bool var_3 = (connection.IsCredentialProperty(var_2));

                    if (!connection.IsLicenseProperty(var_2) || (var_1 && var_3)) {
                        Object var_4 = connection.ResolveConnectionProperty(var_2);

                        // Values are added as their hash codes, so string-valued properties split
                        // the key as well as other values.
                        var_0 = "" + var_0 + ";" + var_2 + "=" + var_4.GetHashCode();
                    }
                }
            }

            string var_5;
            // Upper-casing makes property names case-insensitive in the key; the hash codes are
            // digits and a sign, so they are unchanged.
            var_5 = var_0.ToUpper();
            return var_5;
        }

        /// <summary>
        /// Returns schemacacheduration parsed by StringUtil.sv, or defval when StringUtil.Xh flags
        /// the property. A LogException from parsing writes a log line and also yields defval;
        /// other exceptions propagate to the constructor.
        /// </summary>
        private int getCacheExpiration(int defval) {
            string var_0;
            var_0 = connection.GetConnectionProperty("schemacacheduration");
            int var_9;

            if (!StringUtil.Xh(var_0)) {
                try {
                    var_9 = StringUtil.sv(var_0, defval);
                    return var_9;
                }
                catch (LogException) {
                    connection.WriteLog("The QueryCache property requires a numeric value.", 3, "META", "Cache ");
                }
            }

            var_9 = defval;
            return var_9;
        }

        /// <summary>
        /// Computes the key once and keeps it in cacheKey, so later changes to connection
        /// properties do not move this instance to a different entry.
        /// </summary>
        private string getCurrentEntryId() {
            if (StringUtil.Xh(cacheKey)) {
                cacheKey = (string)getConnPropHash();
            }

            string var_0;
            var_0 = cacheKey;
            return var_0;
        }

        /// <summary>
        /// Compares the table, schema and catalog names, right to left and in that order, against
        /// the tail of currentCatalog. Each name character is upper-cased, and characters of code 0
        /// in currentCatalog are skipped. Returns true as soon as a character differs or
        /// currentCatalog runs out, so true means the column belongs to another table than the
        /// current key. tableName must be non-null because its Length is read first.
        /// </summary>
        private bool catalogMatchesPattern(string catalog, string schema, string tableName) {
            int var_0 = (tableName.Length - 1);
            int var_1 = (currentCatalog.Length - 1);

            // Example: with currentCatalog ending in ORDERS and tableName items, S matches S, then
            // R differs from M, so true is returned and the caller builds a new key.
            while (var_0 >= 0) {
                if (var_1 < 0) {
                    return true;
                }

                char var_2 = (currentCatalog[var_1]);

                if (var_2 == 0) {
                    var_1--;
                }
                else if (var_2 != ((char)(char.ToUpper(tableName[var_0])))) {
                    bool var_4 = true;
                    return var_4;
                }
                else {
                    var_0--;
                    var_1--;
                }
            }

            if (StringUtil.Xh(schema)) {
                // An empty schema ends the walk. A non-zero character left at an index above 0
                // means currentCatalog holds more name than was compared, so the result is true;
                // the catalog step below ends the same way.
                bool var_7 = (var_1 > 0 && currentCatalog[var_1] != 0);
                return var_7;
            }

            var_0 = (schema.Length - 1);

            while (var_0 >= 0) {
                if (var_1 < 0) {
                    return true;
                }

                char var_2 = (currentCatalog[var_1]);

                if (var_2 == 0) {
                    var_1--;
                }
                else if (var_2 != ((char)(char.ToUpper(schema[var_0])))) {
                    bool var_10 = true;
                    return var_10;
                }
                else {
                    var_0--;
                    var_1--;
                }
            }

            if (StringUtil.Xh(catalog)) {
                bool var_12 = (var_1 > 0 && currentCatalog[var_1] != 0);
                return var_12;
            }

            var_0 = (catalog.Length - 1);

            while (var_0 >= 0) {
                if (var_1 < 0) {
                    return true;
                }

                char var_2 = (currentCatalog[var_1]);

                if (var_2 == 0) {
                    var_1--;
                }
                else if (var_2 != ((char)(char.ToUpper(catalog[var_0])))) {
                    bool var_14 = true;
                    return var_14;
                }
                else {
                    var_0--;
                    var_1--;
                }
            }

            bool var_16 = (var_1 > 0 && currentCatalog[var_1] != 0);
            return var_16;
        }

        /// <summary>
        /// Groups columns into lists keyed by the SchemaCache key of their table, in a store whose
        /// keys compare with CurrentCultureIgnoreCase. currentCatalog is an instance field kept
        /// across calls, so the first column of a later call is compared with the key left by the
        /// previous one. The key is rebuilt only when catalogMatchesPattern reports a change, and a
        /// column whose key is already present joins that existing list.
        /// </summary>
        private OrderedStore<string, RecordList<ColumnInfo>> parseColumnResultsIntoTables(ColumnInfo[] cols) {
            OrderedStore<string, RecordList<ColumnInfo>> var_0;
            var_0 = new OrderedStore<string, RecordList<ColumnInfo>>((IComparer<string>)StringComparer.CurrentCultureIgnoreCase);
            
            foreach (ColumnInfo var_1 in cols) {
                if (currentCatalog == null) {
                    currentCatalog = (string)SchemaCache.BuildCacheKey(var_1.GetCatalogName(), var_1.GetSchemaName(), var_1.GetTableName());
                }
                else if (catalogMatchesPattern(var_1.GetCatalogName(), var_1.GetSchemaName(), var_1.GetTableName())) {
                    currentCatalog = (string)SchemaCache.BuildCacheKey(var_1.GetCatalogName(), var_1.GetSchemaName(), var_1.GetTableName());
                }

                if (var_0.ContainsKey(currentCatalog)) {
                    var_0.GetValue22(currentCatalog).Add(var_1);
                }
                else {
                    var var_3 = new RecordList<ColumnInfo>();
                    var_3.Add(var_1);
                    // Replace22 inserts the new one-element list; the ContainsKey check above
                    // keeps an existing list from being overwritten.
                    var_0.Replace22(currentCatalog, var_3);
                }
            }

            OrderedStore<string, RecordList<ColumnInfo>> var_4;
            var_4 = var_0;
            return var_4;
        }

        /// <summary>
        /// Value from getCacheExpiration, passed to each SchemaCache this instance creates.
        /// </summary>
        private int refId;
        /// <summary>
        /// Wrapped layer; every method that calls it checks for null first.
        /// </summary>
        private IDataAccess _next;
        /// <summary>
        /// Per-kind flags fixed at construction by BuildCacheOptions; each cached getter reads its
        /// own flag.
        /// </summary>
        private CacheOptions _options;
        /// <summary>
        /// Key into the static map, set in the constructor through getCurrentEntryId and read by
        /// ClearCurrentQuery.
        /// </summary>
        protected internal string cacheKey;
        protected internal DataConnection connection;
        /// <summary>
        /// Last table key built by parseColumnResultsIntoTables; it starts null and persists
        /// between calls.
        /// </summary>
        private string currentCatalog;
        /// <summary>
        /// When true, the cached-kind getters print a line to standard output before calling the
        /// next layer.
        /// </summary>
        private static bool meta_debug = false;
        /// <summary>
        /// Static map from connection-property key to SchemaCache, shared by all instances; its
        /// current reference is also the monitor for every locked read or change of the map.
        /// </summary>
        private static TypedHashtable<string, SchemaCache> cache = new TypedHashtable<string, SchemaCache>();
    }

    /// <summary>
    /// Holds the per-kind caching flags; all start false and BuildCacheOptions fills them in.
    /// </summary>
    internal class CacheOptions {
        public CacheOptions() {
        }

        public bool CatalogsCached = false;
        public bool SchemasCached = false;
        public bool TablesCached = false;
        public bool TableCachedFlag = false;
        public bool ColumnsCached = false;
        public bool ProceduresCached = false;
        public bool IndexesCached = false;
        public bool ProcedureParametersCached = false;
    }
}
