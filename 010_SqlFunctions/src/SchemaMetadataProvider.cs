/*
 * Caches database schema metadata (catalogs, schemas, tables, procedures, columns, indexes,
 * parameters) in SchemaCache objects. These caches are shared process-wide through a static table
 * keyed by a string built from the connection's properties. Every getter resolves the shared cache
 * through GetSession, checks freshness for the requested kind, and throws a MetadataException
 * labelled "Expired" when the entry is not fresh. Setters store results and record a Complete or
 * Partial load state, chosen by how filtered the request was and by the connection's catalog and
 * schema options. InitializeOptions and ResetState raise and lower the reference count of an
 * existing shared cache, and the column setters can split a multi-table column list into per-table
 * entries.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal sealed class SchemaMetadataProvider : ProviderMetaData, ISchemaCatalog, ISchemaListener {
    /// <summary>
    /// Lifetime handed to a new SchemaCache, read from the schemacacheduration property with 3600
    /// as the default. It only matters when this provider is the one that creates the shared cache,
    /// because an existing cache for the same key is reused as it is.
    /// </summary>
    private int cacheDuration = 0;
    /// <summary>
    /// Key of the table the previous column belonged to during grouping. It is never cleared, so it
    /// carries over between calls, and the first column of a later batch is compared against the
    /// last table seen before.
    /// </summary>
    private string lastTableKey = null;

    /// <summary>
    /// Memoized key into caches, computed once by GetConnectionKey, so later changes to connection
    /// properties do not move this provider to a different cache.
    /// </summary>
    protected internal String connectionKey = null;

    // represent a session
    protected internal DataConnection connection;
    /// <summary>
    /// Static, so every provider in the process sees it; providers whose connection keys are equal
    /// use the same SchemaCache. Writers lock on this object.
    /// </summary>
    private static TypedHashtable<String, SchemaCache> caches = new TypedHashtable<String, SchemaCache>();
    public SchemaMetadataProvider(IDataSession session)
      : base(session) {
      // The connection must be assigned before GetCacheDuration and GetConnectionKey run, because
      // both read connection properties; a session that is not a DataConnection makes this cast
      // throw.
      this.connection = (DataConnection)session;

      // lifetime of the metadata cache
      this.cacheDuration = GetCacheDuration(3600);

      this.connectionKey = GetConnectionKey();
    }

    /// <summary>
    /// Drops every shared cache by swapping in an empty table; providers then build new caches on
    /// their next GetSession call, since lookups go through the static field.
    /// </summary>
    internal static void ResetSessions() {
      lock (caches) {
        caches = new TypedHashtable<String, SchemaCache>();
      }
    }

    /// <summary>
    /// Adds a reference only when a cache already exists for this key; it does not create one, so a
    /// cache first created later by GetSession gets no reference from here.
    /// </summary>
    public override void InitializeOptions() {
      lock (caches) {
        if (caches.ContainsKey(this.connectionKey)) {
          SchemaCache cache = (SchemaCache)caches.GetItem(this.connectionKey);
          cache.AddRef();
        }
      }
    }

    /// <summary>
    /// Counterpart of InitializeOptions: releases one reference on the existing shared cache, and
    /// does nothing when no cache is registered for the key.
    /// </summary>
    public override void ResetState() {
      lock (caches) {
        if (caches.ContainsKey(this.connectionKey)) {
          SchemaCache cache = (SchemaCache)caches.GetItem(this.connectionKey);
          cache.ReleaseRef();
        }
      }
    }

    public override long GetRecordCount() {
      // The reported count is a fixed constant, not derived from any cached data.
      long count = LongConstants.MaxUInt32;

      return count;
    }

    public override void LoadMetaData(string catalog, string schema, string table, string objectType, string detail) {
      SchemaCache cache = GetSession();
      // Any of these object types, compared case-sensitively, marks the catalog level as loaded
      // with no name filter.
      if(objectType.Equals("ROOT") || objectType.Equals("CATALOG") || objectType.Equals("SCHEMA") || objectType.Equals("TABLE") || objectType.Equals("VIEW") || objectType.Equals("PROCEDURE")) {
        cache.MarkLoaded(MetadataObjectKind.Catalog, null, null, null);
      } else if (StringUtil2.J(objectType, "TABLE")) {
        if (detail.Equals("COLUMNS")) {
          cache.MarkLoaded(MetadataObjectKind.Columns, catalog, schema, table);
        } else if (detail.Equals("INDEXES")) {
          cache.MarkLoaded(MetadataObjectKind.Indexes, catalog, schema, table);
        } else if (detail.Equals("PARAMETERS")) {
          cache.MarkLoaded(MetadataObjectKind.Parameters, catalog, schema, table);
        } else if (detail.Equals("*")) {
          cache.MarkLoaded(MetadataObjectKind.Columns, catalog, schema, table);
          cache.MarkLoaded(MetadataObjectKind.Indexes, catalog, schema, table);
        }
      }
    }

    public override CatalogInfo[] GetCatalogs() {
      SchemaCache cache = GetSession();
      // Catalogs, schemas, tables and procedures are all checked at the catalog level with no
      // names, so this single state decides whether any of those four reads succeeds.
      if (!cache.IsFresh(MetadataObjectKind.Catalog, null, null, null))
        throw new MetadataException("Expired", "Catalogs");

      return cache.GetCatalogs();
    }

    public override void SetCatalogs(CatalogInfo[] catalogs) {
      SchemaCache cache = GetSession();
      cache.StoreCatalogs(catalogs);
      // Storing the catalog list always marks the catalog level Complete.
      cache.ApplyStatus(MetadataObjectKind.Catalog, null, null, null, LoadState.Complete);
    }

    public override SchemaInfo[] GetSchemas(string catalog) {
      SchemaCache cache = GetSession();
      if (!cache.IsFresh(MetadataObjectKind.Catalog, null, null, null))
        throw new MetadataException("Expired", "Schemas");

      return cache.GetSchemas(catalog);
    }

    public override void SetSchemas(string catalog, SchemaInfo[] schemas) {
      SchemaCache cache = GetSession();
      // An empty result stores nothing and leaves the catalog-level state untouched, but the
      // schema state below is still set.
      if (schemas.Length > 0) {
        bool supportsCatalogs = connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
        cache.StoreSchemas(catalog, schemas);
        // A null catalog, or a connection without multiple catalogs, makes this result cover
        // everything; otherwise only one catalog's schemas are known, so the catalog level stays
        // Partial.
        cache.ApplyStatus(MetadataObjectKind.Catalog, null, null, null, catalog == null || !supportsCatalogs ? LoadState.Complete : LoadState.Partial);
      }
      // Marked Complete even when schemas is empty, so an empty list for this catalog still counts
      // as loaded.
      cache.ApplyStatus(MetadataObjectKind.Schema, catalog, null, null, LoadState.Complete);
    }

    public override TableInfo[] GetTables(string catalog, string schema, string table, string tableType) {
      SchemaCache cache = GetSession();
      if (!cache.IsFresh(MetadataObjectKind.Catalog, null, null, null))
        throw new MetadataException("Expired", "Tables");

      return cache.GetTables(catalog, schema, table, new string[] { tableType });
    }

    public override void SetTables(string catalog, string schema, string table, string tableType, TableInfo[] tables) {
      SchemaCache cache = GetSession();
      // Catalog and schema states are only updated when at least one table came back.
      if (tables.Length > 0) {
        cache.StoreTables(catalog, schema, tables);

        // When full metadata is queried for "Tables", one unfiltered table result covers every
        // catalog and schema, so both are marked Complete.
        if (StringUtil.sh((string[]) connection.GetDbOption(DbOptions.QueryFullMetadata), "Tables") > -1
            && catalog == null && schema == null && table == null) {
          cache.ApplyStatus(MetadataObjectKind.Catalog, null, null, null, LoadState.Complete);
          cache.ApplyStatus(MetadataObjectKind.Schema, null, null, null, LoadState.Complete);
        } else {
          // Without multiple-catalog or multiple-schema support, the single catalog or schema is
          // fully described by this result and is marked Complete; with support, that level stays
          // Partial.
          bool supportsCatalogs = connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
          bool supportsSchemas = connection.GetBoolOption(DbOptions.SupportsMultipleSchemas, false);

          cache.ApplyStatus(MetadataObjectKind.Catalog, null, null, null, supportsCatalogs ? LoadState.Partial : LoadState.Complete);
          cache.ApplyStatus(MetadataObjectKind.Schema, catalog, null, null, supportsSchemas ? LoadState.Partial : LoadState.Complete);
        }
      }

      // The table state is keyed by the single tableType. A query with no table name is Complete,
      // and a lookup of one name is Partial; for example, SetTables(null, "dbo", null, "VIEW",
      // ...) marks the views of dbo Complete.
      cache.ApplyStatus(MetadataObjectKind.Table, catalog, schema, new string[] { tableType }, table == null ? LoadState.Complete : LoadState.Partial);
    }

    /// <summary>
    /// Records one table seen outside a listing; it is always marked Partial, because a single
    /// table says nothing about the rest of its schema.
    /// </summary>
    public void OnTableRead(TableInfo tableInfo) {
      SchemaCache cache = GetSession();
      string catalog = tableInfo.GetCatalogName();
      string schema = tableInfo.GetSchemaName();

      cache.StoreTables(catalog, schema, new TableInfo[] { tableInfo });
      cache.ApplyStatus(MetadataObjectKind.Table, catalog, schema, new string[] { tableInfo.GetTableType() }, LoadState.Partial);
    }

    public override SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
      SchemaCache cache = GetSession();
      if (!cache.IsFresh(MetadataObjectKind.Catalog, null, null, null))
        throw new MetadataException("Expired", "Procedures");

      return cache.GetProcedures(catalog, schema, procedure);
    }

    public override void SetProcedures(string catalog, string schema, string procedure, SpInfo[] procedures) {
      SchemaCache cache = GetSession();
      // Unlike tables and schemas, procedures are stored even when the array is empty.
      cache.StoreProcedures(catalog, schema, procedures);
      // Complete for an unfiltered procedure query and Partial when one procedure name was
      // requested; no type list is passed for procedures.
      cache.ApplyStatus(MetadataObjectKind.Procedure, catalog, schema, null, procedure == null ? LoadState.Complete : LoadState.Partial);
    }

    public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
      SchemaCache cache = GetSession();
      if (!cache.IsFresh(MetadataObjectKind.Columns, catalog, schema, table))
        throw new MetadataException("Expired", "Columns");

      return cache.GetColumns(catalog, schema, table);
    }

    public override void SetColumns(string catalog, string schema, string table, ColumnInfo[] columns) {
      SchemaCache cache = GetSession();
      // With full column metadata or extra-column listing enabled, the array may hold columns of
      // several tables, so it is split and each table is stored under its own names. Otherwise the
      // whole array is stored under the requested table. The filtered array StoreColumnsByTable
      // returns is discarded.
      if (StringUtil.sh((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1 || connection.GetBoolOption(DbOptions.AllowListExtraColumns, false)) {
        StoreColumnsByTable(columns, cache, catalog, schema, table);
      } else {
        cache.StoreColumns(catalog, schema, table, columns);
      }
    }

    /// <summary>
    /// Same storage rule as SetColumns, with the names taken from the SqlTable instead of from
    /// parameters.
    /// </summary>
    public void OnColumnsRead(SqlTable table, ColumnInfo[] columns) {
      SchemaCache cache = GetSession();
      if (StringUtil.sh((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1 || connection.GetBoolOption(DbOptions.AllowListExtraColumns, false)) {
        StoreColumnsByTable(columns, cache, table.GetCatalog(), table.GetSchema(), table.GetName());
      } else {
        cache.StoreColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), columns);
      }
    }

    public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
      SchemaCache cache = GetSession();
      if (!cache.IsFresh(MetadataObjectKind.Parameters, catalog, schema, procedure))
        throw new MetadataException("Expired", "Procedures");

      return cache.GetProcedureParameters(catalog, schema, procedure);
    }

    public override void SetProcedureParameters(string catalog, string schema, string procedure, SpParameterInfo[] parameters) {
      SchemaCache cache = GetSession();
      // Only the stored data changes here; no load state is applied, and SetIndexes below does the
      // same.
      cache.StoreProcedureParameters(catalog, schema, procedure, parameters);
    }

    public override IndexInfo[] GetIndexes(string catalog, string schema, string table) {
      SchemaCache cache = GetSession();
      if (!cache.IsFresh(MetadataObjectKind.Indexes, catalog, schema, table))
        throw new MetadataException("Expired", "Indexes");

      return cache.GetIndexes(catalog, schema, table);
    }

    public override void SetIndexes(string catalog, string schema, string table, IndexInfo[] indexes) {
      SchemaCache cache = GetSession();
      cache.StoreIndexes(catalog, schema, table, indexes);
    }

    /// <summary>
    /// Maps a case-sensitive kind name to a MetadataObjectKind and returns the cache's lock object
    /// for that entry; an unrecognised kind yields null.
    /// </summary>
    public override Object QueryMetaObject(string kind, string catalog, string schema, string name)
    {
      SchemaCache cache = GetSession();

      if ("CATALOG".Equals(kind))
      {
        return cache.GetLockObject(MetadataObjectKind.Catalog, catalog, schema, name);
      } else if ("SCHEMA".Equals(kind))
      {
        return cache.GetLockObject(MetadataObjectKind.Schema, catalog, schema, name);
      }
      else if ("TABLE".Equals(kind))
      {
        return cache.GetLockObject(MetadataObjectKind.Table, catalog, schema, name);
      } else if ("VIEW".Equals(kind))
      {
        return cache.GetLockObject(MetadataObjectKind.View, catalog, schema, name);
      }
      else if ("PROCEDURE".Equals(kind))
      {
        return cache.GetLockObject(MetadataObjectKind.Procedure, catalog, schema, name);
      }
      else if ("COLUMNS".Equals(kind))
      {
        return cache.GetLockObject(MetadataObjectKind.Columns, catalog, schema, name);
      }
      else if ("INDEXES".Equals(kind))
      {
        return cache.GetLockObject(MetadataObjectKind.Indexes, catalog, schema, name);
      } else if ("PARAMETERS".Equals(kind))
      {
        return cache.GetLockObject(MetadataObjectKind.Parameters, catalog, schema, name);
      } 

      return null;
    }

    /// <summary>
    /// Same kind mapping as QueryMetaObject, but returns the result of GetStoreLock; unrecognised
    /// kinds yield null.
    /// </summary>
    public override Object QueryMetaValue(string kind, string catalog, string schema, string name)
    {
      SchemaCache cache = GetSession();

      if ("CATALOG".Equals(kind))
      {
        return cache.GetStoreLock(MetadataObjectKind.Catalog, catalog, schema, name);
      }
      else if ("SCHEMA".Equals(kind))
      {
        return cache.GetStoreLock(MetadataObjectKind.Schema, catalog, schema, name);
      }
      else if ("TABLE".Equals(kind))
      {
        return cache.GetStoreLock(MetadataObjectKind.Table, catalog, schema, name);
      } else if ("VIEW".Equals(kind))
      {
        return cache.GetStoreLock(MetadataObjectKind.View, catalog, schema, name);
      } else if ("PROCEDURE".Equals(kind)) {
        return cache.GetStoreLock(MetadataObjectKind.Procedure, catalog, schema, name);
      } else if ("COLUMNS".Equals(kind)) {
        return cache.GetStoreLock(MetadataObjectKind.Columns, catalog, schema, name);
      } else if ("INDEXES".Equals(kind)) {
        return cache.GetStoreLock(MetadataObjectKind.Indexes, catalog, schema, name);
      } else if ("PARAMETERS".Equals(kind)) {
        return cache.GetStoreLock(MetadataObjectKind.Parameters, catalog, schema, name);
      }

      return null;
    }

    /// <summary>
    /// The property is parsed by StringUtil.sv, which also receives the default; a LogException
    /// writes a level-3 log message and the default is returned.
    /// </summary>
    private int GetCacheDuration(int defaultValue)
    {
      string value = connection.GetConnectionProperty("schemacacheduration");
      if (!StringUtil.Xh(value)) {
        try {
          return StringUtil.sv(value, defaultValue);
        } catch (LogException) {
          connection.WriteLog("The QueryCache property requires a numeric value.", 3, "META", "Cache ");
        }
      }

      return defaultValue;
    }

    /// <summary>
    /// Builds the key on first use and returns the memoized value afterwards.
    /// </summary>
    private string GetConnectionKey() {
      if (StringUtil.Xh(connectionKey)) {
        connectionKey = BuildConnectionKey();
      }

      return connectionKey;
    }

    /// <summary>
    /// Starts from the connection's OAuth log string and appends ";name=hash" for each included
    /// property whose resolved value is not a string.
    /// </summary>
    private string BuildConnectionKey() {
      String key = connection.BuildOAuthLogString();
      bool oauthOff = StringUtil.sx("OFF", connection.GetConnectionProperty("initiateoauth"));
      using (ItemEnumerator<string> names = connection.ListConnectionPropertyNames().CreateEnumerator()) {
        while (names.MoveNext()) {
          String name = names.Current;
          // Properties starting with _persist_ never affect the key.
          if (name.StartsWith("_persist_"))
            continue;

          bool isCredential = connection.IsCredentialProperty(name);
          // License properties are left out, except a credential property when initiateoauth
          // compares to "OFF" through StringUtil.sx.
          if (this.connection.IsLicenseProperty(name) && !(oauthOff && isCredential)) {
            continue;
          }

          object value = connection.ResolveConnectionProperty(name);

          if (!(value is String)) {
            // Only the value's hash code goes into the key, not the value itself.
            key += String.Concat(new object[] { ";", name, "=", value.GetHashCode() });
          }
        }
      }
      // Upper-casing makes keys that differ only in letter case share one cache.
      return key.ToUpper();
    }

    /// <summary>
    /// The unlocked read serves an existing cache directly; the re-check under the lock keeps two
    /// threads from each registering a new cache for the same key.
    /// </summary>
    internal SchemaCache GetSession() {
      String key = GetConnectionKey();
      SchemaCache cache = (SchemaCache)caches.GetItem(key);
      if (cache != null) {
        return cache;
      }

      lock (caches) {
        if (caches.ContainsKey(key)) {
          return (SchemaCache)caches.GetItem(key);
        }

        // The new cache takes this provider's cacheDuration, which other providers sharing the key
        // then inherit.
        cache = new SchemaCache(connection, cacheDuration);
        caches.Put(key, cache);
        return cache;
      }
    }

    // Cache the columns of each table and return those that match on partial [catalog][schema] and partial [table].
    private ColumnInfo[] StoreColumnsByTable(ColumnInfo[] columns, SchemaCache cache, string catalog, string schema, string table)
    {
      RecordList<ColumnInfo> matches = new RecordList<ColumnInfo>();
      OrderedStore<string, RecordList<ColumnInfo>> groups = this.GroupColumnsByTable(columns);
      foreach (string key in groups.Keys) {
        RecordList<ColumnInfo> group = (RecordList<ColumnInfo>) groups.GetValue22(key);

        // Each group is stored under the names of its first column, since all columns in a group
        // share one table key.
        if(cache != null)
          cache.StoreColumns(group.GetAt(0).GetCatalogName(), group.GetAt(0).GetSchemaName(), group.GetAt(0).GetTableName(), (ColumnInfo[]) group.ToTypedArray(typeof(ColumnInfo)));

        // Each of catalog, schema and table must either pass StringUtil.Xh or match the group's
        // name through StringUtil.sx. Every group is stored regardless of this filter, and only
        // groups passing all three tests are returned.
        if ((StringUtil.Xh(catalog) || StringUtil.sx(group.GetAt(0).GetCatalogName(), catalog)) &&
          (StringUtil.Xh(schema) || StringUtil.sx(group.GetAt(0).GetSchemaName(), schema)) &&
          (StringUtil.Xh(table) || StringUtil.sx(group.GetAt(0).GetTableName(), table))) {
          matches.AddRange(group);
        }
      }

      return (ColumnInfo[]) matches.ToTypedArray(typeof(ColumnInfo));
    }

    // Convert the ColumnInfo array to a table key that points to collections of ColumnInfo.
    private OrderedStore<string, RecordList<ColumnInfo>> GroupColumnsByTable(ColumnInfo[] columns) {
      // Keys compare ignoring case under the current culture, so columns whose names differ only
      // by case land in one group.
      OrderedStore<string, RecordList<ColumnInfo>> groups = new OrderedStore<string, RecordList<ColumnInfo>>(StringComparer.CurrentCultureIgnoreCase);
     
      foreach (ColumnInfo column in columns) {
        // The key is rebuilt only when IsDifferentTable reports a change, so a run of columns from
        // one table reuses the previous key without building a new string per column.
        if (this.lastTableKey == null)
          this.lastTableKey = SchemaCache.BuildCacheKey(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName());
        else if (IsDifferentTable(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName()))
          this.lastTableKey = SchemaCache.BuildCacheKey(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName());

        // A table that reappears later in the array joins its existing group instead of starting a
        // new one.
        if (groups.ContainsKey(this.lastTableKey)) {
          groups.GetValue22(this.lastTableKey).Add(column);
        } else {
          RecordList<ColumnInfo> group = new RecordList<ColumnInfo>();
          group.Add(column);
          // Here Replace22 inserts the first group for a key not yet present.
          groups.Replace22(this.lastTableKey, group);
        }
      }

      return groups;
    }

    /// <summary>
    /// Compares the names against lastTableKey from the end backwards (table, then schema, then
    /// catalog), skipping '\0' characters in the key. A key character matches only when it equals
    /// the upper-cased name character. For example, with a key ending in ORDERS, table "orders"
    /// matches, while table "order" fails at once on R against S.
    /// </summary>
    private bool IsDifferentTable(string catalog, string schema, string table) {
      int pos = table.Length - 1;
      int keyPos = this.lastTableKey.Length - 1;

      while (pos >= 0) {
        // Running out of key characters while name characters remain means the name is longer than
        // the key, so the table differs.
        if (keyPos < 0) {
          return true;
        }
        char ch = this.lastTableKey[keyPos];
        if (ch == '\0') {
          keyPos--;
        } else {
          if (ch != Char.ToUpper(table[pos])) {
            return true;
          }

          pos--;
          keyPos--;
        }
      }

      // With no schema, a non-'\0' character still at the current key position (above index 0)
      // means the key holds more than this table name.
      if (StringUtil.Xh(schema)) {
        if (keyPos > 0 && this.lastTableKey[keyPos] != '\0') {
          return true;
        }
      } else {
        pos = schema.Length - 1;
        while (pos >= 0) {
          if (keyPos < 0) {
            return true;
          }
          char ch = this.lastTableKey[keyPos];
          if (ch == '\0') {
            keyPos--;
          } else {
            if (ch != Char.ToUpper(schema[pos])) {
              return true;
            }

            pos--;
            keyPos--;
          }
        }

        // With no catalog, the same leftover-character test decides whether the key holds more
        // than schema and table.
        if (StringUtil.Xh(catalog)) {
          if (keyPos > 0 && this.lastTableKey[keyPos] != '\0') {
            return true;
          }
        } else {
          pos = catalog.Length - 1;
          while (pos >= 0) {
            if (keyPos < 0) {
              return true;
            }
            char ch = this.lastTableKey[keyPos];
            if (ch == '\0') {
              keyPos--;
            } else {
              if (ch != Char.ToUpper(catalog[pos])) {
                return true;
              }

              pos--;
              keyPos--;
            }
          }

          // After the catalog is consumed, a remaining non-'\0' character means the key has extra
          // leading content.
          if (keyPos > 0 && this.lastTableKey[keyPos] != '\0') {
            return true;
          }
        }
      }

      // Every compared character matched, so the column belongs to the same table as the previous
      // one and its key is reused.
      return false;
    }
  }
}
