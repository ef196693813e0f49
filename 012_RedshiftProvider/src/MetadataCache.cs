/*
 * Caches database metadata in two layers. The first is a MetadataStore tree of catalogs, then
 * schemas, then tables, views and procedures, where each list carries a completeness state. The
 * second is three flat key-based caches for columns, indexes and procedure parameters. Set methods
 * file incoming records under a catalog and schema taken from the record, then the call's
 * arguments, then the connection defaults; Get methods return null when the cache cannot answer,
 * which tells the caller to go to the server. ApplyState marks a list as complete, and only then
 * does a listing of everything in a scope come from the tree. ExpireIfStale drops all cached data
 * once the store is older than the expiry, and GetLock hands out one shared lock object per
 * metadata scope.
 */
#pragma warning disable 108
#pragma warning disable 109
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Security;
using System.Windows.Forms;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using EvdeFen.Sql;
using EvdeFen.Sql.ExpressionVisitors;
using CData.Client;
using CData.Client.Properties;
using CData.Core;
using CData.External.Antlr4.Runtime;
using CData.External.Antlr4.Runtime.Atn;
using CData.External.Antlr4.Runtime.Misc;
using CData.External.Antlr4.Runtime.Dfa;
using CData.External.Antlr4.Runtime.Tree;

namespace RedshiftProvider
{
	internal sealed class MetadataCache
	{
		/// <summary>
		/// Used in place of a null or missing schema when building keys and resolving names.
		/// </summary>
		private string defaultSchema;
		private string defaultCatalog;

		/// <summary>
		/// Tree of catalogs, schemas, tables, views and procedures; ExpireIfStale replaces it with
		/// an empty store, so callers must not hold on to it across an expiry.
		/// </summary>
		private MetadataStore store;

		/// <summary>
		/// Starts at 1 in the constructor; Acquire and Release move it, and nothing in this class
		/// reads it.
		/// </summary>
		private int refCount;

		/// <summary>
		/// Maximum age of the store in seconds, checked by ExpireIfStale through
		/// MetadataStore.IsExpired.
		/// </summary>
		private int expirySeconds;

		/// <summary>
		/// One lock object per key built from BuildLockKeyParts; entries are added by GetLock and
		/// never removed, so the same scope always yields the same object.
		/// </summary>
		private AliasDictionary<string, object> lockObjects = new AliasDictionary<string, object>();

		/// <summary>
		/// The index, column and parameter caches are keyed by BuildKey(catalog, schema, name), and
		/// all three are reset together with the store on expiry.
		/// </summary>
		private AliasDictionary<string, CacheSlot> indexCache = new AliasDictionary<string, CacheSlot>();

		private AliasDictionary<string, CacheSlot> columnCache = new AliasDictionary<string, CacheSlot>();

		private AliasDictionary<string, CacheSlot> parameterCache = new AliasDictionary<string, CacheSlot>();

		public MetadataCache(string catalog, string schema, int expirySeconds)
		{
			defaultSchema = schema;
			defaultCatalog = catalog;
			store = new MetadataStore();
			this.expirySeconds = expirySeconds;
			refCount = 1;
		}

		/// <summary>
		/// Makes lookups case-insensitive: "public" and "Public" both become "PUBLIC". A null name
		/// maps to the same key as an empty one.
		/// </summary>
		public static string NormalizeName(string name)
		{
			return name == null ? "" : name.ToUpper();
		}

		/// <summary>
		/// The key holds catalog, schema and name in that order, each followed by a NUL separator,
		/// and is then uppercased. For example, ("dev", "public", "users") gives
		/// "DEV\0PUBLIC\0USERS\0". The separators stop one part from running into the next, so
		/// ("ab", "c") and ("a", "bc") stay distinct.
		/// </summary>
		public static string BuildKey(string catalog, string schema, string name)
		{
			SqlTextBuilder builder = new SqlTextBuilder();
			if (!StringHelper.Ro(catalog))
			{
				builder.IT(catalog);
			}
			builder.IT("\0");
			if (!StringHelper.Ro(schema))
			{
				builder.IT(schema);
			}
			builder.IT("\0");
			if (!StringHelper.Ro(name))
			{
				builder.IT(name);
			}
			builder.IT("\0");
			return builder.ToString().ToUpper();
		}

		/// <summary>
		/// Registers the given catalog names in the store; names already present get a fresh
		/// CatalogEntry, which drops the schemas cached under them.
		/// </summary>
		public void Load(string[] catalogs)
		{
			store.LoadCatalogs(catalogs);
		}

		/// <summary>
		/// A null result from the store means the catalog list is not marked complete, and it is
		/// passed straight back so the caller knows to query the server.
		/// </summary>
		public string[] GetCatalogNames()
		{
			ItemList<object> items = store.GetItems(CacheTypes.MetadataKind.Catalog, null, null, null);
			if (items == null)
			{
				return null;
			}
			string[] names = new string[items.j()];
			for (int i = 0; i < names.Length; i++)
			{
				names[i] = (string)items.cY(i);
			}
			return names;
		}

		/// <summary>
		/// Each schema goes under the catalog named on the schema record, falling back to the
		/// argument and then to the default catalog. Re-setting a schema replaces its SchemaEntry,
		/// so tables, views and procedures cached under it are lost.
		/// </summary>
		public void SetSchemas(string catalog, SchemaInfo[] schemas)
		{
			foreach (SchemaInfo schema in schemas)
			{
				string catalogName = ResolveCatalog(catalog, schema.GetCatalogName());
				string schemaName = schema.GetSchemaName();
				store.SetCatalogItem(CacheTypes.MetadataKind.Schema, catalogName, null, schemaName, schema);
			}
		}

		/// <summary>
		/// A null catalog asks for the schemas of every cached catalog. The store answers that only
		/// after ApplyState has marked the catalog entries Complete; otherwise the result is null.
		/// </summary>
		public SchemaInfo[] GetSchemas(string catalog)
		{
			ItemList<object> items = store.GetItems(CacheTypes.MetadataKind.Schema, catalog, null, null);
			if (items == null)
			{
				return null;
			}
			SchemaInfo[] schemas = new SchemaInfo[items.j()];
			for (int i = 0; i < schemas.Length; i++)
			{
				schemas[i] = (SchemaInfo)items.cY(i);
			}
			return schemas;
		}

		/// <summary>
		/// The catalog and schema each come from the table record first, then from the arguments,
		/// then from the defaults.
		/// </summary>
		public void SetTables(string catalog, string schema, TableInfo[] tables)
		{
			foreach (TableInfo table in tables)
			{
				string catalogName = ResolveCatalog(catalog, table.GetCatalogName());
				string schemaName = ResolveSchema(schema, table.GetSchemaName());
				store.SetCatalogItem(CacheTypes.MetadataKind.Table, catalogName, schemaName, table.GetTableName(), table);
			}
		}

		/// <summary>
		/// With single-catalog or single-schema configuration, the caller's values are replaced by
		/// the defaults so lookups use the same scope the Set methods resolved to.
		/// </summary>
		public TableInfo[] GetTables(string catalog, string schema, string table)
		{
			if (!ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false))
			{
				catalog = defaultCatalog;
			}
			if (!ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false))
			{
				schema = defaultSchema;
			}
			// The table argument may be null to list every table in scope. That list is returned
			// only when the matching state is Complete; a named table that is absent yields null
			// unless the list is Complete, in which case the result is empty.
			ItemList<object> items = store.GetItems(CacheTypes.MetadataKind.Table, catalog, schema, table);
			if (items == null)
			{
				return null;
			}
			TableInfo[] tables = new TableInfo[items.j()];
			for (int i = 0; i < tables.Length; i++)
			{
				tables[i] = (TableInfo)items.cY(i);
			}
			return tables;
		}

		/// <summary>
		/// Views are stored apart from tables in their own per-schema map, though both use
		/// TableInfo.
		/// </summary>
		public void SetViews(string catalog, string schema, TableInfo[] views)
		{
			foreach (TableInfo view in views)
			{
				string catalogName = ResolveCatalog(catalog, view.GetCatalogName());
				string schemaName = ResolveSchema(schema, view.GetSchemaName());
				store.SetCatalogItem(CacheTypes.MetadataKind.View, catalogName, schemaName, view.GetTableName(), view);
			}
		}

		/// <summary>
		/// Same default substitution and null rules as GetTables, but reading the view map.
		/// </summary>
		public TableInfo[] GetViews(string catalog, string schema, string view)
		{
			if (!ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false))
			{
				catalog = defaultCatalog;
			}
			if (!ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false))
			{
				schema = defaultSchema;
			}
			ItemList<object> items = store.GetItems(CacheTypes.MetadataKind.View, catalog, schema, view);
			if (items == null)
			{
				return null;
			}
			TableInfo[] views = new TableInfo[items.j()];
			for (int i = 0; i < views.Length; i++)
			{
				views[i] = (TableInfo)items.cY(i);
			}
			return views;
		}

		/// <summary>
		/// Procedures resolve catalog and schema the same way as tables and views.
		/// </summary>
		public void SetProcedures(string catalog, string schema, SpInfo[] procedures)
		{
			foreach (SpInfo procedure in procedures)
			{
				string catalogName = ResolveCatalog(catalog, procedure.GetCatalogName());
				string schemaName = ResolveSchema(schema, procedure.GetSchemaName());
				store.SetCatalogItem(CacheTypes.MetadataKind.Procedure, catalogName, schemaName, procedure.GetProcedureName(), procedure);
			}
		}

		/// <summary>
		/// Same default substitution and null rules as GetTables, but reading the procedure map.
		/// </summary>
		public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			if (!ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false))
			{
				catalog = defaultCatalog;
			}
			if (!ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false))
			{
				schema = defaultSchema;
			}
			ItemList<object> items = store.GetItems(CacheTypes.MetadataKind.Procedure, catalog, schema, procedure);
			if (items == null)
			{
				return null;
			}
			SpInfo[] procedures = new SpInfo[items.j()];
			for (int i = 0; i < procedures.Length; i++)
			{
				procedures[i] = (SpInfo)items.cY(i);
			}
			return procedures;
		}

		/// <summary>
		/// Unlike the tree lookups, only null catalog or schema values are replaced by the defaults
		/// here, whatever the multi-catalog and multi-schema settings are.
		/// </summary>
		public ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			if (catalog == null)
			{
				catalog = defaultCatalog;
			}
			if (schema == null)
			{
				schema = defaultSchema;
			}
			string key = BuildKey(catalog, schema, table);
			// A named table is an exact key lookup. A cached empty array means the table is known
			// to have no columns, while null means nothing is cached.
			if (table != null)
			{
				if (columnCache.ContainsKey(key))
				{
					CacheSlot slot = columnCache.R(key);
					return (ColumnInfo[])slot.G;
				}
				return null;
			}
			// With no table, columns are gathered from every column-cache entry whose key passes
			// the StringHelper.B test against a prefix built from catalog and schema alone. The
			// result is null if no entry matches.
			ItemList<ColumnInfo> result = null;
			string prefix = BuildKey(catalog, schema, null);
			prefix = StringUtil3.x(prefix, 0, prefix.Length - 1);
			AliasDictionary<string, CacheSlot> cache = columnCache;
			IBoxedValue keys = cache.i();
			while (keys.HasNext())
			{
				string cachedKey = (string)keys.Next();
				if (StringHelper.B(cachedKey, prefix, false))
				{
					if (result == null)
					{
						result = new ItemList<ColumnInfo>();
					}
					ColumnInfo[] cached = (ColumnInfo[])cache.R(cachedKey).G;
					foreach (ColumnInfo column in cached)
					{
						result.Add(column);
					}
				}
			}
			return result == null ? null : result.L();
		}

		/// <summary>
		/// Exact key lookup only; null means not cached, and an empty array means cached with no
		/// parameters.
		/// </summary>
		public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			if (catalog == null)
			{
				catalog = defaultCatalog;
			}
			if (schema == null)
			{
				schema = defaultSchema;
			}
			string key = BuildKey(catalog, schema, procedure);
			if (parameterCache.ContainsKey(key))
			{
				CacheSlot slot = parameterCache.R(key);
				return (SpParameterInfo[])slot.G;
			}
			return null;
		}

		/// <summary>
		/// Exact key lookup only; null means not cached, and an empty array means cached with no
		/// indexes.
		/// </summary>
		public IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			if (catalog == null)
			{
				catalog = defaultCatalog;
			}
			if (schema == null)
			{
				schema = defaultSchema;
			}
			string key = BuildKey(catalog, schema, table);
			if (indexCache.ContainsKey(key))
			{
				CacheSlot slot = indexCache.R(key);
				return (IndexInfo[])slot.G;
			}
			return null;
		}

		/// <summary>
		/// An empty or null list still gets cached as an empty array so a later GetIndexes can tell
		/// "no indexes" from "not loaded". Otherwise the catalog and schema are taken from the
		/// first index, and all indexes are assumed to share that table.
		/// </summary>
		public void SetIndexes(string catalog, string schema, string table, IndexInfo[] indexes)
		{
			string key;
			if (indexes == null || indexes.Length == 0)
			{
				key = BuildKey(ResolveCatalog(catalog, null), ResolveSchema(schema, null), table);
				CacheIndexes(key, new IndexInfo[0]);
			}
			else
			{
				key = BuildKey(ResolveCatalog(catalog, indexes[0].GetCatalogName()), ResolveSchema(schema, indexes[0].GetSchemaName()), table);
				CacheIndexes(key, indexes);
			}
		}

		/// <summary>
		/// Same empty-list rule as SetIndexes, so that "no columns" is remembered.
		/// </summary>
		public void SetColumns(string catalog, string schema, string table, ColumnInfo[] columns)
		{
			string key;
			if (columns == null || columns.Length == 0)
			{
				key = BuildKey(ResolveCatalog(catalog, null), ResolveSchema(schema, null), table);
				CacheColumns(key, new ColumnInfo[0]);
				return;
			}
			// Grouping is needed when the call does not pin a single table: no table name, or no
			// catalog or schema while several are supported. In those cases the columns may belong
			// to many tables and must each land under their own key.
			bool groupByTable = table == null
				|| (catalog == null && ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false))
				|| (schema == null && ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false));
			if (groupByTable)
			{
				// Builds one list per distinct catalog/schema/table key. For example, columns of
				// dev.public.a and dev.public.b end up in two cache entries, which is what the
				// exact-key branch of GetColumns expects.
				AliasDictionary<string, ItemList<ColumnInfo>> byTable = new AliasDictionary<string, ItemList<ColumnInfo>>();
				foreach (ColumnInfo column in columns)
				{
					string catalogName = ResolveCatalog(catalog, column.GetCatalogName());
					string schemaName = ResolveSchema(schema, column.GetSchemaName());
					string tableName = column.GetTableName();
					string tableKey = BuildKey(catalogName, schemaName, tableName);
					ItemList<ColumnInfo> tableColumns;
					if (byTable.ContainsKey(tableKey))
					{
						tableColumns = byTable.R(tableKey);
					}
					else
					{
						tableColumns = new ItemList<ColumnInfo>();
						byTable.R(tableKey, tableColumns);
					}
					tableColumns.Add(column);
				}
				IBoxedValue keys = byTable.i();
				while (keys.HasNext())
				{
					key = (string)keys.Next();
					ItemList<ColumnInfo> grouped = byTable.R(key);
					CacheColumns(key, grouped.L());
				}
			}
			else
			{
				// A single table is pinned, so every column is stored under one key built from the
				// first column's catalog and schema and the given table name.
				key = BuildKey(ResolveCatalog(catalog, columns[0].GetCatalogName()), ResolveSchema(schema, columns[0].GetSchemaName()), table);
				CacheColumns(key, columns);
			}
		}

		/// <summary>
		/// Same empty-list rule as SetIndexes; otherwise the catalog and schema come from the first
		/// parameter.
		/// </summary>
		public void SetProcedureParameters(string catalog, string schema, string procedure, SpParameterInfo[] parameters)
		{
			string key;
			if (parameters == null || parameters.Length == 0)
			{
				key = BuildKey(ResolveCatalog(catalog, null), ResolveSchema(schema, null), procedure);
				CacheParameters(key, new SpParameterInfo[0]);
			}
			else
			{
				key = BuildKey(ResolveCatalog(catalog, parameters[0].GetCatalogName()), ResolveSchema(schema, parameters[0].GetSchemaName()), procedure);
				CacheParameters(key, parameters);
			}
		}

		/// <summary>
		/// Marks a tree list, such as the catalog list, one catalog's schemas, or one schema's
		/// tables, views or procedures, as having the given state. A null catalog or schema applies
		/// the state across all of them. The Column kind and any other kind are ignored.
		/// </summary>
		public void ApplyState(CacheTypes.MetadataKind kind, string catalog, string schema, CacheTypes.CacheState state)
		{
			if (kind == CacheTypes.MetadataKind.Catalog)
			{
				SetCatalogsState(state);
			}
			else if (kind == CacheTypes.MetadataKind.Schema)
			{
				SetSchemasState(catalog, state);
			}
			else if (kind == CacheTypes.MetadataKind.View)
			{
				SetViewsState(catalog, schema, state);
			}
			else if (kind == CacheTypes.MetadataKind.Table)
			{
				SetTablesState(catalog, schema, state);
			}
			else if (kind == CacheTypes.MetadataKind.Procedure)
			{
				SetProceduresState(catalog, schema, state);
			}
		}

		/// <summary>
		/// The lock is taken on the current store object before the store is swapped, so two
		/// callers that saw the same store cannot both reset it. For example, with expirySeconds =
		/// 600, the reset happens once the store is more than 600000 ms old.
		/// </summary>
		public void ExpireIfStale()
		{
			object storeLock = GetStore(CacheTypes.MetadataKind.Catalog, null, null, null);
			lock (storeLock)
			{
				if (store.IsExpired(expirySeconds))
				{
					store = new MetadataStore();
					indexCache = new AliasDictionary<string, CacheSlot>();
					columnCache = new AliasDictionary<string, CacheSlot>();
					parameterCache = new AliasDictionary<string, CacheSlot>();
				}
			}
		}

		/// <summary>
		/// Catalog-kind requests share one lock. Schema requests share one lock per catalog. Table,
		/// view and procedure requests share one lock per catalog and schema. Column requests get
		/// one lock per table.
		/// </summary>
		public object GetLock(CacheTypes.MetadataKind kind, string catalog, string schema, string name)
		{
			string[] parts = BuildLockKeyParts(kind, catalog, schema, name);
			string key = BuildKey(parts[0], parts[1], parts[2]);
			// The first check avoids locking the dictionary on the common path. The second check,
			// made under the lock, stops two threads from creating different objects for the same
			// key.
			if (!lockObjects.ContainsKey(key))
			{
				lock (lockObjects)
				{
					if (!lockObjects.ContainsKey(key))
					{
						lockObjects.R(key, new object());
					}
				}
			}
			return lockObjects.R(key);
		}

		/// <summary>
		/// Returns the current store whatever the arguments are; it is the object ExpireIfStale
		/// locks on.
		/// </summary>
		public object GetStore(CacheTypes.MetadataKind kind, string catalog, string schema, string name)
		{
			return store;
		}

		public void Acquire()
		{
			refCount++;
		}

		public void Release()
		{
			refCount--;
		}

		/// <summary>
		/// The array is wrapped in a new CacheSlot together with the current Unix time in
		/// milliseconds, replacing whatever the key held before.
		/// </summary>
		private void CacheColumns(string key, ColumnInfo[] columns)
		{
			CacheSlot slot = new CacheSlot();
			slot.G = columns;
			slot.M = SystemHelper.GetUnixTimeMillis();
			columnCache.R(key, slot);
		}

		private void CacheIndexes(string key, IndexInfo[] indexes)
		{
			CacheSlot slot = new CacheSlot();
			slot.G = indexes;
			slot.M = SystemHelper.GetUnixTimeMillis();
			indexCache.R(key, slot);
		}

		private void CacheParameters(string key, SpParameterInfo[] parameters)
		{
			CacheSlot slot = new CacheSlot();
			slot.G = parameters;
			slot.M = SystemHelper.GetUnixTimeMillis();
			parameterCache.R(key, slot);
		}

		/// <summary>
		/// Complete is sticky: once the catalog list is Complete, later calls cannot lower it. The
		/// same rule holds at every level of the tree.
		/// </summary>
		private void SetCatalogsState(CacheTypes.CacheState state)
		{
			if (store.State != CacheTypes.CacheState.Complete)
			{
				store.State = state;
			}
		}

		/// <summary>
		/// With a null catalog every known catalog entry is updated; a named catalog that is not in
		/// the store is skipped without error.
		/// </summary>
		private void SetSchemasState(string catalog, CacheTypes.CacheState state)
		{
			CatalogEntry entry;
			if (catalog == null)
			{
				ItemList<CatalogEntry> entries = store.GetAllCatalogs();
				for (int i = 0; i < entries.j(); i++)
				{
					entry = entries.cY(i);
					if (entry.State != CacheTypes.CacheState.Complete)
					{
						entry.State = state;
					}
				}
			}
			else
			{
				entry = store.FindCatalog(catalog);
				if (entry != null && entry.State != CacheTypes.CacheState.Complete)
				{
					entry.State = state;
				}
			}
		}

		/// <summary>
		/// The table, view and procedure variants below share one shape: a null catalog fans out to
		/// all catalog entries, and a missing named catalog is skipped.
		/// </summary>
		private void SetTablesState(string catalog, string schema, CacheTypes.CacheState state)
		{
			CatalogEntry entry;
			if (catalog == null)
			{
				ItemList<CatalogEntry> entries = store.GetAllCatalogs();
				for (int i = 0; i < entries.j(); i++)
				{
					entry = entries.cY(i);
					entry.SetTablesState(schema, state);
				}
			}
			else
			{
				entry = store.FindCatalog(catalog);
				if (entry != null)
				{
					entry.SetTablesState(schema, state);
				}
			}
		}

		private void SetViewsState(string catalog, string schema, CacheTypes.CacheState state)
		{
			CatalogEntry entry;
			if (catalog == null)
			{
				ItemList<CatalogEntry> entries = store.GetAllCatalogs();
				for (int i = 0; i < entries.j(); i++)
				{
					entry = entries.cY(i);
					entry.SetViewsState(schema, state);
				}
			}
			else
			{
				entry = store.FindCatalog(catalog);
				if (entry != null)
				{
					entry.SetViewsState(schema, state);
				}
			}
		}

		private void SetProceduresState(string catalog, string schema, CacheTypes.CacheState state)
		{
			CatalogEntry entry;
			if (catalog == null)
			{
				ItemList<CatalogEntry> entries = store.GetAllCatalogs();
				for (int i = 0; i < entries.j(); i++)
				{
					entry = entries.cY(i);
					entry.SetProceduresState(schema, state);
				}
			}
			else
			{
				entry = store.FindCatalog(catalog);
				if (entry != null)
				{
					entry.SetProceduresState(schema, state);
				}
			}
		}

		/// <summary>
		/// Picks the first of name, catalog and defaultCatalog that passes the StringHelper.Ro
		/// check. For example, a record with no catalog name and a null argument falls back to
		/// defaultCatalog.
		/// </summary>
		private string ResolveCatalog(string catalog, string name)
		{
			string result = name;
			if (StringHelper.Ro(name))
			{
				result = catalog;
			}
			if (StringHelper.Ro(result))
			{
				result = defaultCatalog;
			}
			return result;
		}

		/// <summary>
		/// Same fallback order as ResolveCatalog, ending at defaultSchema.
		/// </summary>
		private string ResolveSchema(string schema, string name)
		{
			string result = name;
			if (StringHelper.Ro(name))
			{
				result = schema;
			}
			if (StringHelper.Ro(result))
			{
				result = defaultSchema;
			}
			return result;
		}

		/// <summary>
		/// Blanks out the parts finer than the scope each kind locks on, so that related requests
		/// map to the same BuildKey result. A table lookup with any table name still yields
		/// (catalog, schema, null).
		/// </summary>
		private string[] BuildLockKeyParts(CacheTypes.MetadataKind kind, string catalog, string schema, string name)
		{
			switch (kind)
			{
				case CacheTypes.MetadataKind.Catalog:
					name = null;
					schema = null;
					catalog = null;
					break;
				case CacheTypes.MetadataKind.Schema:
					catalog = catalog != null ? catalog : defaultCatalog;
					name = null;
					schema = null;
					break;
				case CacheTypes.MetadataKind.View:
				case CacheTypes.MetadataKind.Table:
				case CacheTypes.MetadataKind.Procedure:
					catalog = catalog != null ? catalog : defaultCatalog;
					schema = schema != null ? schema : defaultSchema;
					name = null;
					break;
				case CacheTypes.MetadataKind.Column:
				default:
					catalog = catalog != null ? catalog : defaultCatalog;
					schema = schema != null ? schema : defaultSchema;
					break;
			}
			return new string[] { catalog, schema, name };
		}
	}

	/// <summary>
	/// Root of the metadata tree. It keys catalogs by normalized name, records its creation time
	/// for expiry, and holds the completeness state of the catalog list itself.
	/// </summary>
	internal sealed class MetadataStore
	{
		private long createdAt;

		private AliasDictionary<string, CatalogEntry> catalogs;

		public CacheTypes.CacheState State;

		public MetadataStore()
		{
			createdAt = SystemHelper.GetUnixTimeMillis();
			State = CacheTypes.CacheState.None;
			catalogs = new AliasDictionary<string, CatalogEntry>();
		}

		/// <summary>
		/// A name already present is discarded first, so the new CatalogEntry starts with no
		/// schemas and State None.
		/// </summary>
		public void LoadCatalogs(string[] names)
		{
			foreach (string name in names)
			{
				string key = MetadataCache.NormalizeName(name);
				if (catalogs.ContainsKey(key))
				{
					catalogs.C(key);
				}
				catalogs.R(key, new CatalogEntry(name));
			}
		}

		public CatalogEntry FindCatalog(string name)
		{
			string key = MetadataCache.NormalizeName(name);
			if (catalogs.ContainsKey(key))
			{
				return catalogs.R(key);
			}
			return null;
		}

		public ItemList<CatalogEntry> GetAllCatalogs()
		{
			ItemList<CatalogEntry> result = new ItemList<CatalogEntry>();
			IBoxedValue keys = catalogs.i();
			while (keys.HasNext())
			{
				string key = (string)keys.Next();
				result.Add(catalogs.R(key));
			}
			return result;
		}

		/// <summary>
		/// Creates the catalog entry on demand, so setting a table under an unknown catalog makes
		/// that catalog appear in GetAllCatalogs, though it does not mark the catalog list
		/// Complete.
		/// </summary>
		public void SetCatalogItem(CacheTypes.MetadataKind kind, string catalog, string schema, string name, object value)
		{
			CatalogEntry entry;
			string key = MetadataCache.NormalizeName(catalog);
			if (catalogs.ContainsKey(key))
			{
				entry = catalogs.R(key);
			}
			else
			{
				entry = new CatalogEntry(catalog);
				catalogs.R(key, entry);
			}
			entry.SetItem(kind, schema, name, value);
		}

		/// <summary>
		/// A null catalog covers every catalog entry, and a named one covers at most one.
		/// </summary>
		public ItemList<object> GetItems(CacheTypes.MetadataKind kind, string catalog, string schema, string name)
		{
			ItemList<CatalogEntry> entries = new ItemList<CatalogEntry>();
			if (catalog == null)
			{
				entries.C((ICollection<CatalogEntry>)GetAllCatalogs());
			}
			else
			{
				CatalogEntry entry = FindCatalog(catalog);
				if (entry != null)
				{
					entries.Add(entry);
				}
			}
			ItemList<object> result;
			ListEnumerator<CatalogEntry> enumerator;
			// Catalog names are returned only if the list is Complete, or if a specifically named
			// catalog was found.
			if (kind == CacheTypes.MetadataKind.Catalog)
			{
				if (catalog == null && State != CacheTypes.CacheState.Complete)
				{
					return null;
				}
				if (entries.j() == 0 && State != CacheTypes.CacheState.Complete)
				{
					return null;
				}
				result = new ItemList<object>();
				enumerator = entries.K();
				try
				{
					while (enumerator.MoveNext())
					{
						result.Add(enumerator.Current.GetName());
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				return result;
			}
			// For other kinds, listing across all catalogs needs the catalog list to be Complete.
			// A named catalog that is missing gives null.
			if (catalog == null && State != CacheTypes.CacheState.Complete)
			{
				return null;
			}
			if (entries.j() == 0)
			{
				return null;
			}
			result = new ItemList<object>();
			enumerator = entries.K();
			try
			{
				while (enumerator.MoveNext())
				{
					// The result is all or nothing: if any one catalog cannot answer, the whole
					// lookup returns null rather than a partial list.
					ItemList<object> items = enumerator.Current.CollectItems(kind, schema, name);
					if (items == null)
					{
						return null;
					}
					result.C((ICollection<object>)items);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// A negative creation time never expires. Otherwise the store is expired when more
		/// milliseconds have passed than seconds * 1000; for example, 300 gives a limit of 300000
		/// ms.
		/// </summary>
		public bool IsExpired(int seconds)
		{
			if (createdAt < 0)
			{
				return false;
			}
			long elapsed = SystemHelper.GetUnixTimeMillis() - createdAt;
			return elapsed > (long)(seconds * 1000);
		}
	}

	/// <summary>
	/// One catalog in the tree. Its State tracks whether its schema list is complete, and it keys
	/// its SchemaEntry children by normalized schema name.
	/// </summary>
	internal sealed class CatalogEntry
	{
		public CacheTypes.CacheState State;
		private string catalogName;

		private AliasDictionary<string, SchemaEntry> schemas;

		public CatalogEntry(string name)
		{
			catalogName = name;
			State = CacheTypes.CacheState.None;
			schemas = new AliasDictionary<string, SchemaEntry>();
		}

		public string GetName()
		{
			return catalogName;
		}

		public SchemaEntry FindSchema(string name)
		{
			string key = MetadataCache.NormalizeName(name);
			if (schemas.ContainsKey(key))
			{
				return schemas.R(key);
			}
			return null;
		}

		public ItemList<SchemaEntry> GetAllSchemas()
		{
			ItemList<SchemaEntry> result = new ItemList<SchemaEntry>();
			IBoxedValue keys = schemas.i();
			while (keys.HasNext())
			{
				string key = (string)keys.Next();
				result.Add(schemas.R(key));
			}
			return result;
		}

		public void SetTablesState(string schema, CacheTypes.CacheState state)
		{
			ApplySchemaState(CacheTypes.MetadataKind.Table, state, schema);
		}

		public void SetViewsState(string schema, CacheTypes.CacheState state)
		{
			ApplySchemaState(CacheTypes.MetadataKind.View, state, schema);
		}

		public void SetProceduresState(string schema, CacheTypes.CacheState state)
		{
			ApplySchemaState(CacheTypes.MetadataKind.Procedure, state, schema);
		}

		/// <summary>
		/// A Schema item replaces the whole SchemaEntry. Any other kind is added to its schema's
		/// entry, and a placeholder SchemaInfo with no extra properties is created when that schema
		/// has not been set yet.
		/// </summary>
		public void SetItem(CacheTypes.MetadataKind kind, string schema, string name, object value)
		{
			string key;
			if (kind == CacheTypes.MetadataKind.Schema)
			{
				key = MetadataCache.NormalizeName(name);
				if (schemas.ContainsKey(key))
				{
					schemas.C(key);
				}
				schemas.R(key, new SchemaEntry((SchemaInfo)value));
			}
			else
			{
				SchemaEntry entry;
				key = MetadataCache.NormalizeName(schema);
				if (schemas.ContainsKey(key))
				{
					entry = schemas.R(key);
				}
				else
				{
					entry = new SchemaEntry(new SchemaInfo(catalogName, schema, (ObjectDictionary)null));
					schemas.R(key, entry);
				}
				entry.AddItem(kind, name, value);
			}
		}

		/// <summary>
		/// Follows the same rules as MetadataStore.GetItems one level down: a null schema needs
		/// this catalog's State to be Complete, and a null from any schema makes the whole result
		/// null.
		/// </summary>
		public ItemList<object> CollectItems(CacheTypes.MetadataKind kind, string schema, string name)
		{
			ItemList<SchemaEntry> entries = new ItemList<SchemaEntry>();
			if (schema == null)
			{
				entries.C((ICollection<SchemaEntry>)GetAllSchemas());
			}
			else
			{
				SchemaEntry entry = FindSchema(schema);
				if (entry != null)
				{
					entries.Add(entry);
				}
			}
			ItemList<object> result;
			ListEnumerator<SchemaEntry> enumerator;
			// Schema records are returned if the schema list is Complete or if the named schema
			// was found.
			if (kind == CacheTypes.MetadataKind.Schema)
			{
				if (schema == null && State != CacheTypes.CacheState.Complete)
				{
					return null;
				}
				if (entries.j() == 0 && State != CacheTypes.CacheState.Complete)
				{
					return null;
				}
				result = new ItemList<object>();
				enumerator = entries.K();
				try
				{
					while (enumerator.MoveNext())
					{
						result.Add(enumerator.Current.GetSchemaInfo());
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				return result;
			}
			if (schema == null && State != CacheTypes.CacheState.Complete)
			{
				return null;
			}
			if (entries.j() == 0)
			{
				return null;
			}
			result = new ItemList<object>();
			enumerator = entries.K();
			try
			{
				while (enumerator.MoveNext())
				{
					ItemList<object> items = enumerator.Current.GetItems(kind, name);
					if (items == null)
					{
						return null;
					}
					result.C((ICollection<object>)items);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// A null schema applies the state to every schema already known in this catalog; a missing
		/// named schema is ignored.
		/// </summary>
		private void ApplySchemaState(CacheTypes.MetadataKind kind, CacheTypes.CacheState state, string schema)
		{
			SchemaEntry entry;
			if (schema == null)
			{
				ListEnumerator<SchemaEntry> enumerator = GetAllSchemas().K();
				try
				{
					while (enumerator.MoveNext())
					{
						entry = enumerator.Current;
						entry.SetState(kind, state);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			else
			{
				entry = FindSchema(schema);
				if (entry != null)
				{
					entry.SetState(kind, state);
				}
			}
		}
	}

	/// <summary>
	/// One schema's tables, views and procedures, each in its own map keyed by normalized name and
	/// each with its own completeness state.
	/// </summary>
	internal sealed class SchemaEntry
	{
		private CacheTypes.CacheState tablesState;
		private CacheTypes.CacheState viewsState;
		private CacheTypes.CacheState proceduresState;
		private SchemaInfo schemaInfo;

		private ObjectDictionary tables;

		private ObjectDictionary views;

		private ObjectDictionary procedures;

		internal SchemaEntry(SchemaInfo schemaInfo)
		{
			this.schemaInfo = schemaInfo;
			tablesState = CacheTypes.CacheState.None;
			viewsState = CacheTypes.CacheState.None;
			proceduresState = CacheTypes.CacheState.None;
			tables = new ObjectDictionary();
			views = new ObjectDictionary();
			procedures = new ObjectDictionary();
		}

		/// <summary>
		/// Removing before setting means the latest value wins, and the stored key is the
		/// uppercased name.
		/// </summary>
		private static void PutItem(string name, object value, ObjectDictionary items)
		{
			string key = MetadataCache.NormalizeName(name);
			if (items.ContainsKey(key))
			{
				items.Remove(key);
			}
			items.SetValue(key, value);
		}

		/// <summary>
		/// A null name returns every item, but only when the state is Complete. A named item
		/// returns a one-element list when found; when it is not found, the result is an empty list
		/// under Complete and null otherwise.
		/// </summary>
		private static ItemList<object> SelectItems(CacheTypes.CacheState state, string name, ObjectDictionary items)
		{
			ItemList<object> result = new ItemList<object>();
			if (name == null)
			{
				IBoxedValue keys = items.GetKeys();
				while (keys.HasNext())
				{
					result.Add(items.GetValue(keys.Next()));
				}
			}
			else
			{
				string key = MetadataCache.NormalizeName(name);
				if (items.ContainsKey(key))
				{
					result.Add(items.GetValue(key));
				}
			}
			if (name == null && state != CacheTypes.CacheState.Complete)
			{
				return null;
			}
			if (result.j() == 0 && state != CacheTypes.CacheState.Complete)
			{
				return null;
			}
			return result;
		}

		public SchemaInfo GetSchemaInfo()
		{
			return schemaInfo;
		}

		/// <summary>
		/// A list already marked Complete keeps that state; kinds other than Table, View and
		/// Procedure are ignored.
		/// </summary>
		public void SetState(CacheTypes.MetadataKind kind, CacheTypes.CacheState state)
		{
			if (kind == CacheTypes.MetadataKind.Table)
			{
				if (tablesState != CacheTypes.CacheState.Complete)
				{
					tablesState = state;
				}
			}
			else if (kind == CacheTypes.MetadataKind.View)
			{
				if (viewsState != CacheTypes.CacheState.Complete)
				{
					viewsState = state;
				}
			}
			else if (kind == CacheTypes.MetadataKind.Procedure)
			{
				if (proceduresState != CacheTypes.CacheState.Complete)
				{
					proceduresState = state;
				}
			}
		}

		/// <summary>
		/// Kinds other than Table, View and Procedure are ignored.
		/// </summary>
		public void AddItem(CacheTypes.MetadataKind kind, string name, object value)
		{
			if (kind == CacheTypes.MetadataKind.Table)
			{
				PutItem(name, value, tables);
			}
			else if (kind == CacheTypes.MetadataKind.View)
			{
				PutItem(name, value, views);
			}
			else if (kind == CacheTypes.MetadataKind.Procedure)
			{
				PutItem(name, value, procedures);
			}
		}

		/// <summary>
		/// Any other kind returns null, which callers treat as "not cached".
		/// </summary>
		public ItemList<object> GetItems(CacheTypes.MetadataKind kind, string name)
		{
			if (kind == CacheTypes.MetadataKind.Table)
			{
				return SelectItems(tablesState, name, tables);
			}
			if (kind == CacheTypes.MetadataKind.View)
			{
				return SelectItems(viewsState, name, views);
			}
			if (kind == CacheTypes.MetadataKind.Procedure)
			{
				return SelectItems(proceduresState, name, procedures);
			}
			return null;
		}
	}
}
