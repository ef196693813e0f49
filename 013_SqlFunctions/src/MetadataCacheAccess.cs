/*
 * Acts as a metadata caching layer in a chain of data-access layers. Transaction, connection and
 * query calls pass straight to the next layer. Catalog, schema, table, view, column, index,
 * procedure and parameter lookups are answered from a SchemaCatalog, shared through a static map
 * keyed by the connection's location or settings. On a miss, each lookup locks a per-request token
 * from LoadCached, checks the cache again, asks the next layer once, and writes the answer under a
 * second token from GetStore. The per-kind caching switches are read once in the constructor into
 * CacheFlags. The constructor's BeginUse is paired with EndUse in ClearCacheEntry.
 */
namespace SqlFunctions {
    using EvdeFen.Sql;
    using System;
    using System.Collections.Generic;

    internal partial class MetadataCacheAccess : IMetadataAccess, IDataAccess {
        /// <summary>
        /// Passed to every SchemaCatalog this instance creates; it is read from the
        /// schemacacheduration connection property, with 3600 as the fallback.
        /// </summary>
        private int cacheDuration;
        /// <summary>
        /// The layer every call is forwarded to. When it is null, metadata lookups return empty
        /// arrays, the two getters return false and 0, and the void calls do nothing.
        /// </summary>
        private IDataAccess nextAccess;
        /// <summary>
        /// Per-kind caching switches, computed once in the constructor, so later changes to the
        /// connection's flags don't reach this instance.
        /// </summary>
        private CacheFlags cacheFlags;
        /// <summary>
        /// Filled lazily by GetCacheKey and reused afterward; it selects which shared SchemaCatalog
        /// this instance reads and writes.
        /// </summary>
        protected internal string cacheKey;
        protected internal ConnectionBase connection;

        /// <summary>
        /// Static switch for console tracing of each call that reaches the next layer; while it is
        /// false, no trace line is written.
        /// </summary>
        private static bool debugOutput = false;
        /// <summary>
        /// Process-wide map from cache key to SchemaCatalog, so every instance whose connection
        /// resolves to the same key shares one catalog and its loaded metadata.
        /// </summary>
        private static TypedHashtable<string, SchemaCatalog> caches = new TypedHashtable<string, SchemaCatalog>();

        /// <summary>
        /// The connection must be a ConnectionBase, or the cast fails. The order matters:
        /// connection is stored before CreateCacheFlags, GetCacheDuration and GetCacheKey read from
        /// it. A catalog that already exists for the key gets BeginUse; none is created here, so
        /// the first lookup creates one through GetMetadataCache.
        /// </summary>
        public MetadataCacheAccess(IDataConnection connection, IDataAccess next) {
            nextAccess = next;
            this.connection = (ConnectionBase)connection;
            cacheFlags = CreateCacheFlags(this.connection);
            cacheDuration = GetCacheDuration(3600);
            cacheKey = GetCacheKey();
            // The existence check and BeginUse happen together under the map lock.
            lock (caches) {
                if (caches.ContainsKey(cacheKey)) {
                    SchemaCatalog cache = caches.GetItem(cacheKey);
                    cache.BeginUse();
                }
            }
        }

        /// <summary>
        /// Swaps in an empty map instead of clearing the old one. Later lookups then find no
        /// catalog for their key and create fresh ones, and catalogs held in the old map are no
        /// longer reachable through it.
        /// </summary>
        public static void ResetCache() {
            lock (caches) {
                caches = new TypedHashtable<string, SchemaCatalog>();
            }
        }

        /// <summary>
        /// Returns the shared catalog for this instance's key, creating it on first use. The first
        /// read skips the lock for the common hit. On a miss the lock is taken and the key is
        /// checked again, so two threads that miss together still end up with one catalog.
        /// </summary>
        internal SchemaCatalog GetMetadataCache() {
            string key = GetCacheKey();
            SchemaCatalog cache = caches.GetItem(key);
            if (cache != null) {
                return cache;
            }
            lock (caches) {
                if (caches.ContainsKey(key)) {
                    // Another thread created the catalog between the unlocked read and taking the
                    // lock, so its catalog is returned instead of a second one.
                    return caches.GetItem(key);
                }
                // The new catalog takes the connection's current catalog and schema names and the
                // duration read in the constructor.
                cache = new SchemaCatalog(connection.GetCatalogName(), connection.GetSchemaName(), cacheDuration);
                caches.SetItem(key, cache);
                return cache;
            }
        }

        /// <summary>
        /// Reads the per-kind switch: the named connection flag decides, with the matching
        /// DbOptions flag passed as its fallback, and that option itself falls back to true. Kinds
        /// that share a case share a setting, and any kind without a case yields false, so it is
        /// never cached.
        /// </summary>
        private static bool IsCachingEnabled(MetadataKind kind, ConnectionBase connection) {
            bool ret;
            switch (kind) {
                case MetadataKind.Catalogs:
                case MetadataKind.Schemas:
                    ret = connection.GetFlag("cachemetadataschema", connection.GetOptionFlag(DbOptions.CacheMetadataSchemas, true));
                    break;
                case MetadataKind.Tables:
                case MetadataKind.Views:
                    ret = connection.GetFlag("cachemetadatatable", connection.GetOptionFlag(DbOptions.CacheMetadataTables, true));
                    break;
                case MetadataKind.Columns:
                    ret = connection.GetFlag("cachemetadatatablecolumns", connection.GetOptionFlag(DbOptions.CacheMetadataTableColumns, true));
                    break;
                case MetadataKind.Procedures:
                    ret = connection.GetFlag("cachemetadataprocedures", connection.GetOptionFlag(DbOptions.CacheMetadataProcedures, true));
                    break;
                case MetadataKind.ProcedureParameters:
                    ret = connection.GetFlag("cachemetadataprocedureparameters", connection.GetOptionFlag(DbOptions.CacheMetadataProcedureParameters, true));
                    break;
                case MetadataKind.Indexes:
                    ret = connection.GetFlag("cachemetadataindex", connection.GetOptionFlag(DbOptions.CacheMetadataIndex, true));
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Pass-through getter: returns the next layer's auto-commit setting, or false when there
        /// is no next layer.
        /// </summary>
        public bool GetAutoCommit() {
            bool ret;
            if (nextAccess != null) {
                ret = nextAccess.GetAutoCommit();
            } else {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Returns the next layer's isolation level, or 0 when there is no next layer.
        /// </summary>
        public int GetIsolationLevel() {
            int ret;
            if (nextAccess != null) {
                ret = nextAccess.GetIsolationLevel();
            } else {
                ret = 0;
            }

            return ret;
        }

        /// <summary>
        /// Taken from this layer's own connection rather than from the next layer.
        /// </summary>
        public DbOption GetDbOption() {
            DbOption ret = connection.GetDbOptionDefinition();
            return ret;
        }

        /// <summary>
        /// Lets callers walk the chain of layers; the value may be null.
        /// </summary>
        public IDataAccess GetNext() {
            IDataAccess ret = nextAccess;
            return ret;
        }

        /// <summary>
        /// This and the connection and transaction calls that follow only forward to the next
        /// layer; this layer keeps no connection or transaction state of its own.
        /// </summary>
        public void Connect() {
            if (nextAccess != null) {
                nextAccess.Connect();
            }
        }

        public void Disconnect() {
            if (nextAccess != null) {
                nextAccess.Disconnect();
            }
        }

        public void Reset() {
            if (nextAccess != null) {
                nextAccess.Reset();
            }
        }

        public void SetAutoCommit(bool enableAutoCommit) {
            if (nextAccess != null) {
                nextAccess.SetAutoCommit(enableAutoCommit);
            }
        }

        public void BeginTransaction() {
            if (nextAccess != null) {
                nextAccess.BeginTransaction();
            }
        }

        public void CommitTransaction() {
            if (nextAccess != null) {
                nextAccess.CommitTransaction();
            }
        }

        public void RollbackTransaction() {
            if (nextAccess != null) {
                nextAccess.RollbackTransaction();
            }
        }

        public void SetIsolationLevel(int level) {
            if (nextAccess != null) {
                nextAccess.SetIsolationLevel(level);
            }
        }

        /// <summary>
        /// The next layer's result is returned, or null when there is no next layer.
        /// </summary>
        public IResultSet PrepareQuery(SQLQuery query) {
            if (nextAccess != null) {
                return nextAccess.PrepareQuery(query);
            }
            IResultSet ret = null;
            return ret;
        }

        /// <summary>
        /// The next layer runs the query and its result set is returned, or null when there is no
        /// next layer.
        /// </summary>
        public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows) {
            if (nextAccess != null) {
                return nextAccess.ExecuteQuery(query, parameters, maxRows);
            }
            IResultSet ret = null;
            return ret;
        }

        /// <summary>
        /// Forwarded unchanged; nothing happens when there is no next layer.
        /// </summary>
        public void TestConnection() {
            if (nextAccess != null) {
                nextAccess.TestConnection();
            }
        }

        /// <summary>
        /// Catalog names follow the shared cache pattern: a fast lookup, a per-request query lock,
        /// a second check, one call to the next layer, then a write under a separate store lock. A
        /// null from the cache means the names are not yet known. The call takes no filter, so the
        /// answer is stored whole and marked Complete.
        /// </summary>
        public string[] GetCatalogs() {
            if (nextAccess == null) {
                return new String[0];
            }
            if (cacheFlags.CatalogsCached) {
                SchemaCatalog cache = GetMetadataCache();
                // Called before every cached lookup in this class, ahead of the first read.
                cache.ResetCache();
                string[] result = cache.GetCatalogNames();
                // Null, not an empty array, marks a miss, so an empty list that was stored is
                // still a hit.
                if (result != null) {
                    return result;
                }

                // The returned object is the monitor for this request, so threads that miss on the
                // same entry wait here instead of each querying the next layer.
                Object MetadataQueryToken = cache.LoadCached(MetadataKind.Catalogs, null, null, null);

                bool lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(MetadataQueryToken, ref lockTaken);
                    //Check again -- maybe another thread did the query and updated the cache while this thread was waiting for the lock
                    result = cache.GetCatalogNames();
                    if (result != null) {
                        return result;
                    }

                    if (debugOutput) {
                        System.Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
                    }
                    // Only the thread holding the query token reaches this call. Others wait and
                    // then find the stored answer on the second check.
                    result = nextAccess.GetCatalogs();

                    // The store token is locked separately from the query token held around the
                    // remote call, so writes to the cache are serialized on their own.
                    Object MetadataUpdateToken = cache.GetStore(MetadataKind.Catalogs, null, null, null);
                    bool lockTaken2 = false;
                    try {
                        System.Threading.Monitor.Enter(MetadataUpdateToken, ref lockTaken2);
                        cache.RegisterCatalogs(result);
                        cache.ApplyState(MetadataKind.Catalogs, null, null, CacheState.Complete);
                    } finally {
                        if (lockTaken2) System.Threading.Monitor.Exit(MetadataUpdateToken);
                    }
                } finally {
                    if (lockTaken) System.Threading.Monitor.Exit(MetadataQueryToken);
                }

                return result;
            } else {
                if (debugOutput) {
                    System.Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
                }
                // With catalog caching off, every call goes to the next layer.
                return nextAccess.GetCatalogs();
            }
        }

        /// <summary>
        /// Schemas are cached per catalog argument, and a non-empty answer also updates the catalog
        /// list's state. With a null catalog, or a server without multiple catalogs, that list is
        /// marked Complete, otherwise Partial. Example: GetSchemas("sales") on a multi-catalog
        /// server stores the schemas under "sales", marks Catalogs Partial and marks the schemas of
        /// "sales" Complete.
        /// </summary>
        public SchemaInfo[] GetSchemas(string catalog) {
            if (nextAccess == null) {
                return new SchemaInfo[0];
            }
            if (cacheFlags.SchemasCached) {
                SchemaCatalog cache = GetMetadataCache();
                cache.ResetCache();
                SchemaInfo[] result = cache.GetSchemas(catalog);
                if (result != null) {
                    return result;
                }

                Object MetadataQueryToken = cache.LoadCached(MetadataKind.Schemas, catalog, null, null);

                bool lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(MetadataQueryToken, ref lockTaken);
                    //Check again -- maybe another thread did the query and updated the cache while this thread was waiting for the lock
                    result = cache.GetSchemas(catalog);
                    if (result != null) {
                        return result;
                    }

                    if (debugOutput) {
                        System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getSchemas({0})", new string[] { catalog }));
                    }
                    result = nextAccess.GetSchemas(catalog);

                    Object MetadataUpdateToken = cache.GetStore(MetadataKind.Schemas, catalog, null, null);
                    bool lockTaken2 = false;
                    try {
                        System.Threading.Monitor.Enter(MetadataUpdateToken, ref lockTaken2);
                        // An empty answer adds nothing and leaves the catalog state untouched.
                        if (result.Length > 0) {
                            bool supportsMultipleCatalogs = connection.GetOptionFlag(DbOptions.SupportsMultipleCatalogs, false);
                            cache.AddSchemas(catalog, result);
                            if (catalog == null || !supportsMultipleCatalogs) {
                                cache.ApplyState(MetadataKind.Catalogs, null, null, CacheState.Complete);
                            } else {
                                cache.ApplyState(MetadataKind.Catalogs, null, null, CacheState.Partial);
                            }
                        }
                        // Marked Complete even for an empty answer, so this catalog's schemas
                        // count as fully loaded.
                        cache.ApplyState(MetadataKind.Schemas, catalog, null, CacheState.Complete);
                    } finally {
                        if (lockTaken2) System.Threading.Monitor.Exit(MetadataUpdateToken);
                    }
                } finally {
                    if (lockTaken) System.Threading.Monitor.Exit(MetadataQueryToken);
                }

                return result;
            } else {
                if (debugOutput) {
                    System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getSchemas({0})", new string[] { catalog }));
                }
                return nextAccess.GetSchemas(catalog);
            }
        }

        /// <summary>
        /// Table results are read and written through the catalog's GetViews and AddViews members,
        /// while their state is recorded under MetadataKind.Tables. A non-empty answer also updates
        /// the completeness of catalogs and schemas. The table entry is Complete only when no
        /// table-name filter was given.
        /// </summary>
        public TableInfo[] GetTables(string catalog, string schema, string table) {
            if (nextAccess == null) {
                return new TableInfo[0];
            }
            if (cacheFlags.TablesCached) {
                SchemaCatalog cache = GetMetadataCache();
                cache.ResetCache();
                TableInfo[] result = cache.GetViews(catalog, schema, table);
                if (result != null) {
                    return result;
                }

                Object MetadataQueryToken = cache.LoadCached(MetadataKind.Tables, catalog, schema, table);

                bool lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(MetadataQueryToken, ref lockTaken);
                    //Check again -- maybe another thread did the query and updated the cache while this thread was waiting for the lock
                    result = cache.GetViews(catalog, schema, table);
                    if (result != null) {
                        return result;
                    }

                    if (debugOutput) {
                        System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getTables({0}, {1}, {2})", new string[] { catalog, schema, table }));
                    }
                    result = nextAccess.GetTables(catalog, schema, table);

                    Object MetadataUpdateToken = cache.GetStore(MetadataKind.Tables, catalog, schema, table);
                    bool lockTaken2 = false;
                    try {
                        System.Threading.Monitor.Enter(MetadataUpdateToken, ref lockTaken2);
                        if (result.Length > 0) {
                            cache.AddViews(catalog, schema, result);
                            // When the QueryFullMetadata option lists "Tables", an unfiltered table
                            // query returns every catalog and schema, so both are marked Complete.
                            // Otherwise completeness depends on whether the server can hold more
                            // than one.
                            if (Utilities.IndexOfOrdinal((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Tables") > -1
                                && catalog == null && schema == null && table == null) {
                                cache.ApplyState(MetadataKind.Catalogs, null, null, CacheState.Complete);
                                cache.ApplyState(MetadataKind.Schemas, null, null, CacheState.Complete);
                            } else {
                                bool supportsMultipleCatalogs = connection.GetOptionFlag(DbOptions.SupportsMultipleCatalogs, false);
                                bool supportsMultipleSchemas = connection.GetOptionFlag(DbOptions.SupportsMultipleSchemas, false);
                                // Example: on a server that supports multiple catalogs and
                                // schemas, GetTables("db", "dbo", null) marks Catalogs Partial and
                                // the schemas of db Partial; on a single-catalog, single-schema
                                // server both become Complete.
                                cache.ApplyState(MetadataKind.Catalogs, null, null, supportsMultipleCatalogs ? CacheState.Partial : CacheState.Complete);
                                cache.ApplyState(MetadataKind.Schemas, catalog, null, supportsMultipleSchemas ? CacheState.Partial : CacheState.Complete);
                            }
                        }
                        // A null table name fetched every table in the scope, so the entry is
                        // Complete. A named table adds only that one table, so the entry stays
                        // Partial.
                        cache.ApplyState(MetadataKind.Tables, catalog, schema, table == null ? CacheState.Complete : CacheState.Partial);
                    } finally {
                        if (lockTaken2) System.Threading.Monitor.Exit(MetadataUpdateToken);
                    }
                } finally {
                    if (lockTaken) System.Threading.Monitor.Exit(MetadataQueryToken);
                }

                return result;
            } else {
                if (debugOutput) {
                    System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getTables({0}, {1}, {2})", new string[] { catalog, schema, table }));
                }
                return nextAccess.GetTables(catalog, schema, table);
            }
        }

        /// <summary>
        /// Uses the same caching path and cache entries as GetTables. tableTypes plays no part in
        /// the cached lookup or in what is stored; only the uncached path passes it on, and only
        /// when the next layer implements IMetadataAccess.
        /// </summary>
        public TableInfo[] GetTableInfos(string catalog, string schema, string table, string[] tableTypes) {
            if (nextAccess == null) {
                return new TableInfo[0];
            }
            if (cacheFlags.TablesCached) {
                SchemaCatalog cache = GetMetadataCache();
                cache.ResetCache();
                TableInfo[] result = cache.GetViews(catalog, schema, table);
                if (result != null) {
                    return result;
                }

                Object MetadataQueryToken = cache.LoadCached(MetadataKind.Tables, catalog, schema, table);

                bool lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(MetadataQueryToken, ref lockTaken);
                    //Check again -- maybe another thread did the query and updated the cache while this thread was waiting for the lock
                    result = cache.GetViews(catalog, schema, table);
                    if (result != null) {
                        return result;
                    }

                    if (debugOutput) {
                        System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getTables({0}, {1}, {2})", new string[] { catalog, schema, table }));
                    }
                    // The miss is filled through GetTables, so the stored entry matches the one
                    // GetTables would write for the same arguments.
                    result = nextAccess.GetTables(catalog, schema, table);

                    Object MetadataUpdateToken = cache.GetStore(MetadataKind.Tables, catalog, schema, table);
                    bool lockTaken2 = false;
                    try {
                        System.Threading.Monitor.Enter(MetadataUpdateToken, ref lockTaken2);
                        if (result.Length > 0) {
                            cache.AddViews(catalog, schema, result);
                            if (Utilities.IndexOfOrdinal((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Tables") > -1
                                && catalog == null && schema == null && table == null) {
                                cache.ApplyState(MetadataKind.Catalogs, null, null, CacheState.Complete);
                                cache.ApplyState(MetadataKind.Schemas, null, null, CacheState.Complete);
                            } else {
                                bool supportsMultipleCatalogs = connection.GetOptionFlag(DbOptions.SupportsMultipleCatalogs, false);
                                bool supportsMultipleSchemas = connection.GetOptionFlag(DbOptions.SupportsMultipleSchemas, false);
                                cache.ApplyState(MetadataKind.Catalogs, null, null, supportsMultipleCatalogs ? CacheState.Partial : CacheState.Complete);
                                cache.ApplyState(MetadataKind.Schemas, catalog, null, supportsMultipleSchemas ? CacheState.Partial : CacheState.Complete);
                            }
                        }
                        cache.ApplyState(MetadataKind.Tables, catalog, schema, table == null ? CacheState.Complete : CacheState.Partial);
                    } finally {
                        if (lockTaken2) System.Threading.Monitor.Exit(MetadataUpdateToken);
                    }
                } finally {
                    if (lockTaken) System.Threading.Monitor.Exit(MetadataQueryToken);
                }

                return result;
            } else {
                if (debugOutput) {
                    System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getTables({0}, {1}, {2})", new string[] { catalog, schema, table }));
                }
                // tableTypes reaches the next layer only here; other layers fall back to GetTables
                // without it.
                if (nextAccess is IMetadataAccess) {
                    return ((IMetadataAccess)nextAccess).GetTableInfos(catalog, schema, table, tableTypes);
                } else {
                    return nextAccess.GetTables(catalog, schema, table);
                }
            }
        }

        /// <summary>
        /// View results are read and written through the catalog's GetTables and AddTables members,
        /// with their state recorded under MetadataKind.Views. Unlike table lookups, catalog and
        /// schema states change only when QueryFullMetadata lists "Views". In that case they are
        /// marked Complete whatever the filters were; otherwise a view lookup changes neither.
        /// </summary>
        public TableInfo[] GetViews(string catalog, string schema, string table) {
            if (nextAccess == null) {
                return new TableInfo[0];
            }
            if (cacheFlags.ViewsCached) {
                SchemaCatalog cache = GetMetadataCache();
                cache.ResetCache();
                TableInfo[] result = cache.GetTables(catalog, schema, table);
                if (result != null) {
                    return result;
                }

                Object MetadataQueryToken = cache.LoadCached(MetadataKind.Views, catalog, schema, table);

                bool lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(MetadataQueryToken, ref lockTaken);
                    //Check again -- maybe another thread did the query and updated the cache while this thread was waiting for the lock
                    result = cache.GetTables(catalog, schema, table);
                    if (result != null) {
                        return result;
                    }

                    if (debugOutput) {
                        System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getViews({0}, {1}, {2})", new string[] { catalog, schema, table }));
                    }
                    result = nextAccess.GetViews(catalog, schema, table);

                    Object MetadataUpdateToken = cache.GetStore(MetadataKind.Views, catalog, schema, table);
                    bool lockTaken2 = false;
                    try {
                        System.Threading.Monitor.Enter(MetadataUpdateToken, ref lockTaken2);
                        if (result.Length > 0) {
                            cache.AddTables(catalog, schema, result);
                            if (Utilities.IndexOfOrdinal((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Views") > -1) {
                                cache.ApplyState(MetadataKind.Catalogs, null, null, CacheState.Complete);
                                cache.ApplyState(MetadataKind.Schemas, null, null, CacheState.Complete);
                            }
                        }
                        // Complete when no view name was given, Partial when a single view was
                        // requested.
                        cache.ApplyState(MetadataKind.Views, catalog, schema, table == null ? CacheState.Complete : CacheState.Partial);
                    } finally {
                        if (lockTaken2) System.Threading.Monitor.Exit(MetadataUpdateToken);
                    }
                } finally {
                    if (lockTaken) System.Threading.Monitor.Exit(MetadataQueryToken);
                }

                return result;
            } else {
                if (debugOutput) {
                    System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getViews({0}, {1}, {2})", new string[] { catalog, schema, table }));
                }
                return nextAccess.GetViews(catalog, schema, table);
            }
        }

        /// <summary>
        /// Procedures are stored even when the answer is empty, and no catalog or schema state is
        /// changed. The entry is Complete only for a null procedureName. For example,
        /// GetProcedures("db", "dbo", null) marks db.dbo Complete, while a named procedure marks it
        /// Partial.
        /// </summary>
        public SpInfo[] GetProcedures(string catalog, string schema, string procedureName) {
            if (nextAccess == null) {
                return new SpInfo[0];
            }
            if (cacheFlags.ProceduresCached) {
                SchemaCatalog cache = GetMetadataCache();
                cache.ResetCache();
                SpInfo[] result = cache.GetProcedures(catalog, schema, procedureName);
                if (result != null) {
                    return result;
                }

                Object MetadataQueryToken = cache.LoadCached(MetadataKind.Procedures, catalog, schema, procedureName);

                bool lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(MetadataQueryToken, ref lockTaken);
                    //Check again -- maybe another thread did the query and updated the cache while this thread was waiting for the lock
                    result = cache.GetProcedures(catalog, schema, procedureName);
                    if (result != null) {
                        return result;
                    }

                    if (debugOutput) {
                        System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getProcedures({0}, {1}, {2})", new string[] { catalog, schema, procedureName }));
                    }
                    result = nextAccess.GetProcedures(catalog, schema, procedureName);

                    Object MetadataUpdateToken = cache.GetStore(MetadataKind.Procedures, catalog, schema, procedureName);
                    bool lockTaken2 = false;
                    try {
                        System.Threading.Monitor.Enter(MetadataUpdateToken, ref lockTaken2);
                        cache.AddProcedures(catalog, schema, result);
                        cache.ApplyState(MetadataKind.Procedures, catalog, schema, procedureName == null ? CacheState.Complete : CacheState.Partial);
                    } finally {
                        if (lockTaken2) System.Threading.Monitor.Exit(MetadataUpdateToken);
                    }
                } finally {
                    if (lockTaken) System.Threading.Monitor.Exit(MetadataQueryToken);
                }

                return result;
            } else {
                if (debugOutput) {
                    System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getProcedures({0}, {1}, {2})", new string[] { catalog, schema, procedureName }));
                }
                return nextAccess.GetProcedures(catalog, schema, procedureName);
            }
        }

        /// <summary>
        /// Columns are cached per table. When AllowListExtraColumns is set, the next layer's answer
        /// may hold columns of other tables; MergeExtraColumns then caches each table's columns
        /// under its own entry and returns only those matching the request. Without that option,
        /// the whole answer is stored under the requested key. No Complete or Partial state is
        /// recorded for columns.
        /// </summary>
        public ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            if (nextAccess == null) {
                return new ColumnInfo[0];
            }
            if (cacheFlags.ColumnsCached) {
                SchemaCatalog cache = GetMetadataCache();
                cache.ResetCache();
                ColumnInfo[] result = cache.GetColumns(catalog, schema, table);
                if (result != null) {
                    return result;
                }

                Object MetadataQueryToken = cache.LoadCached(MetadataKind.Columns, catalog, schema, table);

                bool lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(MetadataQueryToken, ref lockTaken);
                    //Check again -- maybe another thread did the query and updated the cache while this thread was waiting for the lock
                    result = cache.GetColumns(catalog, schema, table);
                    if (result != null) {
                        return result;
                    }

                    if (debugOutput) {
                        System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }));
                    }
                    result = nextAccess.GetColumns(catalog, schema, table);
                    // Read before the store lock is taken, so this connection call stays outside
                    // the write section.
                    bool allowListExtraColumns = connection.GetOptionFlag(DbOptions.AllowListExtraColumns, false);

                    Object MetadataUpdateToken = cache.GetStore(MetadataKind.Columns, catalog, schema, table);
                    bool lockTaken2 = false;
                    try {
                        System.Threading.Monitor.Enter(MetadataUpdateToken, ref lockTaken2);
                        if (allowListExtraColumns) {
                            // The result is replaced by the filtered merge, so the caller gets
                            // only the columns that match the request.
                            result = MergeExtraColumns(result, cache, catalog, schema, table);
                        } else {
                            cache.SetColumns(catalog, schema, table, result);
                        }
                    } finally {
                        if (lockTaken2) System.Threading.Monitor.Exit(MetadataUpdateToken);
                    }
                } finally {
                    if (lockTaken) System.Threading.Monitor.Exit(MetadataQueryToken);
                }

                return result;
            } else {
                if (debugOutput) {
                    System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }));
                }
                ColumnInfo[] ret = nextAccess.GetColumns(catalog, schema, table);
                if (connection.GetOptionFlag(DbOptions.AllowListExtraColumns, false)) {
                    // With caching off, the merge still filters the answer, but the null cache
                    // means nothing is stored.
                    ret = MergeExtraColumns(ret, null, catalog, schema, table);
                }
                return ret;
            }
        }

        /// <summary>
        /// Indexes follow the shared pattern and are stored per table with SetIndexes, empty
        /// answers included. No completeness state is recorded.
        /// </summary>
        public IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            if (nextAccess == null) {
                return new IndexInfo[0];
            }
            if (cacheFlags.IndexesCached) {
                SchemaCatalog cache = GetMetadataCache();
                cache.ResetCache();
                IndexInfo[] result = cache.GetIndexes(catalog, schema, table);
                if (result != null) {
                    return result;
                }

                Object MetadataQueryToken = cache.LoadCached(MetadataKind.Indexes, catalog, schema, table);

                bool lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(MetadataQueryToken, ref lockTaken);
                    //Check again -- maybe another thread did the query and updated the cache while this thread was waiting for the lock
                    result = cache.GetIndexes(catalog, schema, table);
                    if (result != null) {
                        return result;
                    }

                    if (debugOutput) {
                        System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getIndexes({0}, {1}, {2})", new string[] { catalog, schema, table }));
                    }
                    result = nextAccess.GetIndexes(catalog, schema, table);

                    Object MetadataUpdateToken = cache.GetStore(MetadataKind.Indexes, catalog, schema, table);
                    bool lockTaken2 = false;
                    try {
                        System.Threading.Monitor.Enter(MetadataUpdateToken, ref lockTaken2);
                        // Written under the store token, so a reader on the fast path sees either
                        // no entry or the whole array.
                        cache.SetIndexes(catalog, schema, table, result);
                    } finally {
                        if (lockTaken2) System.Threading.Monitor.Exit(MetadataUpdateToken);
                    }
                } finally {
                    if (lockTaken) System.Threading.Monitor.Exit(MetadataQueryToken);
                }

                return result;
            } else {
                if (debugOutput) {
                    System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getIndexes({0}, {1}, {2})", new string[] { catalog, schema, table }));
                }
                return nextAccess.GetIndexes(catalog, schema, table);
            }
        }

        /// <summary>
        /// Parameters are stored per procedure with SetParameters, empty answers included. The
        /// entry is keyed by the catalog, schema and procedure exactly as passed.
        /// </summary>
        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            if (nextAccess == null) {
                return new SpParameterInfo[0];
            }
            if (cacheFlags.ProcedureParametersCached) {
                SchemaCatalog cache = GetMetadataCache();
                cache.ResetCache();
                SpParameterInfo[] result = cache.GetParameters(catalog, schema, procedure);
                if (result != null) {
                    return result;
                }

                Object MetadataQueryToken = cache.LoadCached(MetadataKind.ProcedureParameters, catalog, schema, procedure);

                bool lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(MetadataQueryToken, ref lockTaken);
                    //Check again -- maybe another thread did the query and updated the cache while this thread was waiting for the lock
                    result = cache.GetParameters(catalog, schema, procedure);
                    if (result != null) {
                        return result;
                    }

                    if (debugOutput) {
                        System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", new string[] { catalog, schema, procedure }));
                    }
                    result = nextAccess.GetProcedureParameters(catalog, schema, procedure);

                    Object MetadataUpdateToken = cache.GetStore(MetadataKind.ProcedureParameters, catalog, schema, procedure);
                    bool lockTaken2 = false;
                    try {
                        System.Threading.Monitor.Enter(MetadataUpdateToken, ref lockTaken2);
                        cache.SetParameters(catalog, schema, procedure, result);
                    } finally {
                        if (lockTaken2) System.Threading.Monitor.Exit(MetadataUpdateToken);
                    }
                } finally {
                    if (lockTaken) System.Threading.Monitor.Exit(MetadataQueryToken);
                }

                return result;
            } else {
                if (debugOutput) {
                    System.Console.Out.WriteLine(Utilities.FormatWithArgs("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", new string[] { catalog, schema, procedure }));
                }
                return nextAccess.GetProcedureParameters(catalog, schema, procedure);
            }
        }

        /// <summary>
        /// Balances the constructor's BeginUse with EndUse on the catalog for this instance's key.
        /// If the key is not in the map, for example after ResetCache with no later lookup, nothing
        /// is called.
        /// </summary>
        public void ClearCacheEntry() {
            lock (caches) {
                if (caches.ContainsKey(cacheKey)) {
                    SchemaCatalog cache = caches.GetItem(cacheKey);
                    cache.EndUse();
                }
            }
        }

        /// <summary>
        /// Groups the columns by catalog, schema and table, caches every group under its own table
        /// when a cache is given, and keeps only the groups that match the request. Names are
        /// compared ignoring case, and a null or empty filter matches any value. Example: a request
        /// for table "orders" in schema "dbo" that returns columns of dbo.orders and
        /// dbo.order_items caches both groups but returns only the orders columns.
        /// </summary>
        private ColumnInfo[] MergeExtraColumns(ColumnInfo[] columns, SchemaCatalog cache, string catalog, string schema, string table) {
            ItemList<ColumnInfo> matching = new ItemList<ColumnInfo>();
            ComparableSortedMap<string, ItemList<ColumnInfo>> groups = GroupColumnsByTable(columns);
            foreach (string key in groups.Keys) {
                ItemList<ColumnInfo> group = groups.Hj(key);
                // Every column in a group shares one catalog, schema and table key, so the first
                // column stands for the whole group. Groups are never empty, since each is created
                // holding one column.
                ColumnInfo first = group.GetItem(0);
                if (cache != null) {
                    cache.SetColumns(first.GetCatalogName(), first.GetSchemaName(), first.GetTableName(), group.ToArrayOf(typeof(ColumnInfo)));
                }
                bool skip;
                if ((Utilities.IsNullOrEmpty(catalog) || Utilities.EqualsIgnoreCase(first.GetCatalogName(), catalog))
                    && (Utilities.IsNullOrEmpty(schema) || Utilities.EqualsIgnoreCase(first.GetSchemaName(), schema))) {
                    // A group that passes the catalog and schema test is still skipped when a
                    // table name was given and differs.
                    skip = !Utilities.IsNullOrEmpty(table) && !Utilities.EqualsIgnoreCase(first.GetTableName(), table);
                } else {
                    skip = true;
                }
                if (!skip) {
                    matching.AddRange(group);
                }
            }
            // Columns of one table come out together, in the order the next layer gave them within
            // that table.
            return matching.ToArrayOf(typeof(ColumnInfo));
        }

        /// <summary>
        /// Builds a fallback key from the text of GetConnectionString(true) plus a name=hash pair
        /// for each property value that is not a string. Names starting with "_persist_" are
        /// skipped, and the whole key is then upper-cased. Example: "Server=a" with an int property
        /// timeout of 30 gives "SERVER=A;TIMEOUT=30", since an int's hash code is its own value.
        /// </summary>
        private string BuildConnectionKey() {
            string key = connection.GetConnectionString(true);
            SourceEnumerator<string> names = connection.ListConnectionPropertyNames().GetTypedEnumerator();
            try {
                while (names.MoveNext()) {
                    string name = names.Current;
                    if (name.StartsWith("_persist_")) {
                        continue;
                    }
                    object value = connection.GetPropertyValue(name);
                    if (!(value is string)) {
                        key = key + ";" + name + "=" + value.GetHashCode();
                    }
                }
            } finally {
                // The enumerator is disposed even when reading a property throws.
                if (names != null) {
                    ((IDisposable)names).Dispose();
                }
            }
            return key.ToUpper();
        }

        /// <summary>
        /// Reads schemacacheduration from the connection; a missing or empty value gives
        /// defaultValue. A DetailedException during parsing is logged at level 3, and defaultValue
        /// is returned. Example: "600" yields 600, while no property yields the 3600 passed by the
        /// constructor.
        /// </summary>
        private int GetCacheDuration(int defaultValue) {
            string value = connection.GetConnectionProperty("schemacacheduration");
            if (!Utilities.IsNullOrEmpty(value)) {
                try {
                    return Utilities.ParseIntOrDefault(value, defaultValue);
                } catch (DetailedException) {
                    connection.LogMessage("The QueryCache property requires a numeric value.", 3);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Catalogs share the Schemas switch and Views share the Tables switch, so turning off
        /// cachemetadataschema also turns off caching of catalog names. The other four kinds each
        /// read their own switch.
        /// </summary>
        private CacheFlags CreateCacheFlags(ConnectionBase connection) {
            CacheFlags flags = new CacheFlags();
            flags.CatalogsCached = flags.SchemasCached = IsCachingEnabled(MetadataKind.Schemas, connection);
            flags.ViewsCached = flags.TablesCached = IsCachingEnabled(MetadataKind.Tables, connection);
            flags.ColumnsCached = IsCachingEnabled(MetadataKind.Columns, connection);
            flags.ProceduresCached = IsCachingEnabled(MetadataKind.Procedures, connection);
            flags.ProcedureParametersCached = IsCachingEnabled(MetadataKind.ProcedureParameters, connection);
            flags.IndexesCached = IsCachingEnabled(MetadataKind.Indexes, connection);
            return flags;
        }

        /// <summary>
        /// The connection's default location is the preferred key; only when it is empty is the
        /// longer key built from connection settings. The result is kept in cacheKey, so later
        /// calls reuse it without rebuilding.
        /// </summary>
        private string GetCacheKey() {
            if (Utilities.IsNullOrEmpty(cacheKey)) {
                cacheKey = connection.GetDefaultLocation();
                if (Utilities.IsNullOrEmpty(cacheKey)) {
                    cacheKey = BuildConnectionKey();
                }
            }
            return cacheKey;
        }

        /// <summary>
        /// Collects columns into one list per table key from SchemaCatalog.BuildCacheKey, keeping
        /// the input order within each list. The map is given a current-culture, case-insensitive
        /// comparer, so tables whose names differ only in case fall into the same group.
        /// </summary>
        private ComparableSortedMap<string, ItemList<ColumnInfo>> GroupColumnsByTable(ColumnInfo[] columns) {
            ComparableSortedMap<string, ItemList<ColumnInfo>> groups = new ComparableSortedMap<string, ItemList<ColumnInfo>>(StringComparer.CurrentCultureIgnoreCase);
            foreach (ColumnInfo column in columns) {
                string key = SchemaCatalog.BuildCacheKey(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName());
                if (groups.ContainsKey(key)) {
                    groups.Hj(key).Add(column);
                } else {
                    ItemList<ColumnInfo> group = new ItemList<ColumnInfo>();
                    group.Add(column);
                    groups.wM(key, group);
                }
            }
            return groups;
        }

        /// <summary>
        /// Holds one switch per metadata kind. Each lookup method checks its switch first to choose
        /// between the cached path and a direct call to the next layer.
        /// </summary>
        internal sealed class CacheFlags {
            public bool CatalogsCached;
            public bool SchemasCached;
            public bool TablesCached;
            public bool ViewsCached;
            public bool ProceduresCached;
            public bool ColumnsCached;
            public bool IndexesCached;
            public bool ProcedureParametersCached;
        }
    }
}
