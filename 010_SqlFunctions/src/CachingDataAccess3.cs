/*
 * Wraps a metadata source behind a cache. Each lookup covers catalogs, schemas, tables, columns,
 * indexes, procedures or procedure parameters. When that kind's caching switch is off, the call
 * goes straight to the source IDataAccess; otherwise it is answered from the ProviderMetaData
 * cache, which is filled from the source on a miss. CreateOptions computes the switches once from
 * connection properties and database options. The cache and the optional table-type extension are
 * created only in Connect, so Connect must run before any cached lookup. Each cached lookup
 * searches in stages: an unlocked read, a read under a per-key object lock, then a read, a
 * LoadMetaData call and a live query under a per-key value lock.
 */
using EvdeFen.Sql ;

namespace SqlFunctions {
/// <summary>
/// Overrides the lookups of ProxyIDataAccess; the base class receives the same session and source.
/// </summary>
internal class  CachingDataAccess3 : ProxyIDataAccess
{
private IDataSession session;
/// <summary>
/// The metadata cache; it is null until Connect assigns it, and every cached path dereferences it.
/// </summary>
private ProviderMetaData metaCache;
private IDataAccess source;
/// <summary>
/// Optional provider of table and view type names, set in Connect. When it is null, GetTables falls
/// back to "TABLE" and "VIEW", and GetTableKind compares against "TABLE".
/// </summary>
private ITableTypeExtension tableTypeExtension;
/// <summary>
/// Per-kind caching switches, fixed at construction; CreateOptions shows which setting feeds which
/// property.
/// </summary>
private MetadataOptions options;

public CachingDataAccess3( IDataSession session, IDataAccess source ) : base( session , source )
{
this.session = session ;
this.source = source;
// Options are read only here, so later changes to the connection properties or database options do
// not affect this instance.
options = CreateOptions(session);
}

/// <summary>
/// Returns catalogs from the cache when catalog caching is on, storing the source's result on a
/// miss; with caching off it is a plain pass-through.
/// </summary>
override public CatalogInfo[] GetCatalogs()
{
// AllowWrites carries the catalog caching setting; CreateOptions assigns it together with
// UseCache.
bool bz = options.AllowWrites;
if(!bz)
{
return source.GetCatalogs();
}
ProviderMetaData cache = metaCache;
CatalogInfo[] catalogs = null;
object valueLock = null;
// Fast path: the cache is read without any lock only when the cache's record count has the
// LongConstants.OneValue flag set.
bz = !IsCacheFlagSet(cache, LongConstants.OneValue);
if(!bz)
{
try
{
catalogs = cache.GetCatalogs();
}
catch (MetadataException)
{
// On a MetadataException the per-key value lock is taken and LoadCatalogs fills the cache from the
// source if needed.
valueLock = cache.QueryMetaValue("CATALOG", null, null, null);
lock( valueLock )
{
LoadCatalogs();
}
}
bz = catalogs != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved catalog from MetaCache Success: {0} results", catalogs == null ? 0 : catalogs.Length), 2, "META", "Schema");
return catalogs;
}
}

// The object lock for the key makes threads asking for the same list wait on each other. In every
// lookup the value lock is taken either inside the object lock or alone, never the reverse, so one
// lock order holds across all methods.
object objectLock = cache.QueryMetaObject("CATALOG", null, null, null);
lock( objectLock )
{
try
{
catalogs = cache.GetCatalogs();
}
catch (MetadataException)
{
// valueLock may already hold the object fetched on the fast path; it is queried again only while
// still null.
if(valueLock == null)
{
valueLock = cache.QueryMetaValue("CATALOG", null, null, null);
}
lock( valueLock )
{
LoadCatalogs();
}
}
bz = catalogs != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved catalog from MetaCache Success: {0} results", catalogs == null ? 0 : catalogs.Length), 2, "META", "Schema");
return catalogs;
}
if(valueLock == null)
{
valueLock = cache.QueryMetaValue("CATALOG", null, null, null);
}
// Third stage under the value lock: re-read, and on MetadataException call LoadMetaData for the
// ROOT/CATALOG level pair before falling back to the live server.
lock( valueLock )
{
try
{
catalogs = cache.GetCatalogs();
}
catch (MetadataException)
{
cache.LoadMetaData(null, null, null, "ROOT", "CATALOG");
}
bz = catalogs != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved catalog from MetaCache Success: {0} results", catalogs == null ? 0 : catalogs.Length), 2, "META", "Schema");
return catalogs;
}
// The cache still has nothing, so the source is queried and its result, null included, is passed
// to SetCatalogs; a null result is logged as 0 results.
catalogs = source.GetCatalogs();
session.WriteLog(LogMessages.Format("Retrieved catalog from LiveServer Success: {0} results", catalogs == null ? 0 : catalogs.Length), 2, "META", "Schema");
cache.SetCatalogs(catalogs);
session.WriteLog(LogMessages.Format("Inserted catalog into MetaCache Success: {0} results", catalogs == null ? 0 : catalogs.Length), 2, "META", "Schema");
}
}
return catalogs;
}

/// <summary>
/// Same staged lookup as GetCatalogs, keyed by catalog (null is allowed and logged as
/// &lt;NULL&gt;), gated by UseCache, which also carries the catalog caching setting.
/// </summary>
override public SchemaInfo[] GetSchemas( string catalog )
{
bool bz = options.UseCache;
if(!bz)
{
return source.GetSchemas(catalog);
}
ProviderMetaData cache = metaCache;
SchemaInfo[] schemas = null;
object valueLock = null;
bz = !IsCacheFlagSet(cache, LongConstants.OneValue);
if(!bz)
{
try
{
schemas = cache.GetSchemas(catalog);
}
catch (MetadataException)
{
valueLock = cache.QueryMetaValue("SCHEMA", catalog, null, null);
lock( valueLock )
{
LoadSchemas(catalog);
}
}
bz = schemas != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", catalog == null ? "<NULL>" : catalog, schemas == null ? 0 : schemas.Length), 2, "META", "Schema");
return schemas;
}
}

object objectLock = cache.QueryMetaObject("SCHEMA", catalog, null, null);
lock( objectLock )
{
try
{
schemas = cache.GetSchemas(catalog);
}
catch (MetadataException)
{
if(valueLock == null)
{
valueLock = cache.QueryMetaValue("SCHEMA", catalog, null, null);
}
lock( valueLock )
{
LoadSchemas(catalog);
}
}
bz = schemas != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", catalog == null ? "<NULL>" : catalog, schemas == null ? 0 : schemas.Length), 2, "META", "Schema");
return schemas;
}
if(valueLock == null)
{
valueLock = cache.QueryMetaValue("SCHEMA", catalog, null, null);
}
lock( valueLock )
{
try
{
schemas = cache.GetSchemas(catalog);
}
catch (MetadataException)
{
// The level pair CATALOG/SCHEMA matches the one LoadSchemas uses.
cache.LoadMetaData(catalog, null, null, "CATALOG", "SCHEMA");
}
bz = schemas != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", catalog == null ? "<NULL>" : catalog, schemas == null ? 0 : schemas.Length), 2, "META", "Schema");
return schemas;
}
schemas = source.GetSchemas(catalog);
session.WriteLog(LogMessages.Format("Retrieved schema from LiveServer: [{0}] Success: {1} results", catalog == null ? "<NULL>" : catalog, schemas == null ? 0 : schemas.Length), 2, "META", "Schema");
cache.SetSchemas(catalog, schemas);
session.WriteLog(LogMessages.Format("Inserted schema into MetaCache: [{0}] Success: {1} results", catalog == null ? "<NULL>" : catalog, schemas == null ? 0 : schemas.Length), 2, "META", "Schema");
}
}
return schemas;
}

/// <summary>
/// Collects tables type by type through GetTablesOfType and appends the results in request order;
/// with table caching off the whole call goes straight to the source.
/// </summary>
override public TableInfo[] GetTables( string catalog, string schema, string table, string[] tableTypes )
{
// IsCaseSensitive carries the table caching setting from CreateOptions.
bool bz = options.IsCaseSensitive;
if(!bz)
{
return source.GetTables(catalog, schema, table, tableTypes);
}
RecordList<TableInfo> tables;
tables = new RecordList<TableInfo>();
string[] types;
string[] viewTypes;
TableInfo[] found;
// A null tableTypes means the extension's table types followed by its view types, or "TABLE" then
// "VIEW" without an extension. Example: null tableTypes and no extension give two cached lookups,
// "TABLE" then "VIEW", with their rows appended in that order.
bz = !(tableTypes == null);
if(!bz)
{
bz = tableTypeExtension != null;
if(bz)
{
types = tableTypeExtension.GetTableTypes();
viewTypes = tableTypeExtension.GetViewTypes();
}
else
{
types = new string[1];
types[0] = "TABLE";
viewTypes = new string[1];
viewTypes[0] = "VIEW";
}
int i;
// A null type list from the extension is treated as empty.
for ( i = 0; (types != null && i < types.Length); i++ )
{
found = GetTablesOfType(catalog, schema, table, types[i]);
int k;
for ( k = 0; (found != null && k < found.Length); k++ )
{
tables.Add(found[k]);
}
}
for ( i = 0; (viewTypes != null && i < viewTypes.Length); i++ )
{
found = GetTablesOfType(catalog, schema, table, viewTypes[i]);
int k;
for ( k = 0; (found != null && k < found.Length); k++ )
{
tables.Add(found[k]);
}
}
}
else
{
// An explicit list is used as given, with each entry queried separately; an empty array returns an
// empty result without touching the cache or the source.
int i;
for ( i = 0; (tableTypes != null && i < tableTypes.Length); i++ )
{
found = GetTablesOfType(catalog, schema, table, tableTypes[i]);
int k;
for ( k = 0; (found != null && k < found.Length); k++ )
{
tables.Add(found[k]);
}
}
}
// Returns an empty array, not null, when nothing was found.
return tables.ToArray();
}

/// <summary>
/// Staged cached lookup of columns keyed by catalog, schema and table, gated by IncludeViews (the
/// column caching setting). When HasFullMetadata("Columns") is true, a miss fetches and stores from
/// the source with no filter arguments, and the requested columns are then read back from the
/// cache.
/// </summary>
override public ColumnInfo[] GetColumns( string catalog, string schema, string table )
{
bool bz = options.IncludeViews;
if(!bz)
{
return source.GetColumns(catalog, schema, table);
}
ProviderMetaData cache = metaCache;
ColumnInfo[] columns = null;
object valueLock = null;
bz = !IsCacheFlagSet(cache, LongConstants.OneValue);
if(!bz)
{
try
{
columns = cache.GetColumns(catalog, schema, table);
}
catch (MetadataException)
{
valueLock = cache.QueryMetaValue("COLUMNS", catalog, schema, table);
lock( valueLock )
{
LoadColumns(catalog, schema, table);
}
}
bz = columns != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", table == null ? "<NULL>" : table, columns == null ? 0 : columns.Length), 2, "META", "Schema");
return columns;
}
}

object objectLock = cache.QueryMetaObject("COLUMNS", catalog, schema, table);
// Read before the lock is taken; it decides whether the live query is unfiltered and whether the
// result is re-read from the cache at the end.
bool fullMetadata = HasFullMetadata("Columns");
lock( objectLock )
{
try
{
columns = cache.GetColumns(catalog, schema, table);
}
catch (MetadataException)
{
if(valueLock == null)
{
valueLock = cache.QueryMetaValue("COLUMNS", catalog, schema, table);
}
lock( valueLock )
{
LoadColumns(catalog, schema, table);
}
}
bz = columns != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", table == null ? "<NULL>" : table, columns == null ? 0 : columns.Length), 2, "META", "Schema");
return columns;
}
if(valueLock == null)
{
valueLock = cache.QueryMetaValue("COLUMNS", catalog, schema, table);
}
lock( valueLock )
{
try
{
columns = cache.GetColumns(catalog, schema, table);
}
catch (MetadataException)
{
cache.LoadMetaData(catalog, schema, table, "TABLE", "COLUMNS");
}
bz = columns != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", table == null ? "<NULL>" : table, columns == null ? 0 : columns.Length), 2, "META", "Schema");
return columns;
}
string liveCatalog = catalog;
string liveSchema = schema;
string liveTable = table;
// With full metadata, both the live query and SetColumns receive null catalog, schema and table
// instead of the caller's filters.
bz = !fullMetadata;
if(!bz)
{
liveCatalog = null;
liveSchema = null;
liveTable = null;
}
columns = source.GetColumns(liveCatalog, liveSchema, liveTable);
session.WriteLog(LogMessages.Format("Retrieved column schema from LiveServer: [{0}] Success: {1} results", table == null ? "<NULL>" : table, columns == null ? 0 : columns.Length), 2, "META", "Schema");
cache.SetColumns(liveCatalog, liveSchema, liveTable, columns);
session.WriteLog(LogMessages.Format("Inserted column schema into MetaCache: [{0}] Success: {1} results", table == null ? "<NULL>" : table, columns == null ? 0 : columns.Length), 2, "META", "Schema");
}
// Reached only after a live load. With full metadata, the unfiltered result just stored is
// replaced by a cache read with the caller's filters, done under the object lock after the value
// lock is released.
bz = !fullMetadata;
if(!bz)
{
columns = cache.GetColumns(catalog, schema, table);
}
}
return columns;
}

/// <summary>
/// Same staged lookup as the catalog one, for indexes keyed by catalog, schema and table, gated by
/// StrictMode, which CreateOptions sets from the index caching setting; there is no full-metadata
/// variant.
/// </summary>
override public IndexInfo[] GetIndexes( string catalog, string schema, string table )
{
bool bz = options.StrictMode;
if(!bz)
{
return source.GetIndexes(catalog, schema, table);
}
ProviderMetaData cache = metaCache;
IndexInfo[] indexes = null;
object valueLock = null;
bz = !IsCacheFlagSet(cache, LongConstants.OneValue);
if(!bz)
{
try
{
indexes = cache.GetIndexes(catalog, schema, table);
}
catch (MetadataException)
{
valueLock = cache.QueryMetaValue("INDEXES", catalog, schema, table);
lock( valueLock )
{
LoadIndexes(catalog, schema, table);
}
}
bz = indexes != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", table == null ? "<NULL>" : table, indexes == null ? 0 : indexes.Length), 2, "META", "Schema");
return indexes;
}
}

object objectLock = cache.QueryMetaObject("INDEXES", catalog, schema, table);
lock( objectLock )
{
try
{
indexes = cache.GetIndexes(catalog, schema, table);
}
catch (MetadataException)
{
if(valueLock == null)
{
valueLock = cache.QueryMetaValue("INDEXES", catalog, schema, table);
}
lock( valueLock )
{
LoadIndexes(catalog, schema, table);
}
}
bz = indexes != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", table == null ? "<NULL>" : table, indexes == null ? 0 : indexes.Length), 2, "META", "Schema");
return indexes;
}
if(valueLock == null)
{
valueLock = cache.QueryMetaValue("INDEXES", catalog, schema, table);
}
lock( valueLock )
{
try
{
indexes = cache.GetIndexes(catalog, schema, table);
}
catch (MetadataException)
{
// The level pair TABLE/INDEXES is the same one LoadIndexes uses.
cache.LoadMetaData(catalog, schema, table, "TABLE", "INDEXES");
}
bz = indexes != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", table == null ? "<NULL>" : table, indexes == null ? 0 : indexes.Length), 2, "META", "Schema");
return indexes;
}
indexes = source.GetIndexes(catalog, schema, table);
session.WriteLog(LogMessages.Format("Retrieved indexes schema from LiveServer: [{0}] Success: {1} results", table == null ? "<NULL>" : table, indexes == null ? 0 : indexes.Length), 2, "META", "Schema");
cache.SetIndexes(catalog, schema, table, indexes);
session.WriteLog(LogMessages.Format("Inserted indexes schema into MetaCache: [{0}] Success: {1} results", table == null ? "<NULL>" : table, indexes == null ? 0 : indexes.Length), 2, "META", "Schema");
}
}
return indexes;
}

/// <summary>
/// Staged cached lookup for procedures keyed by catalog, schema and procedure name, gated by
/// ShowHidden, which carries the procedure caching setting.
/// </summary>
override public SpInfo[] GetProcedures( string catalog, string schema, string procedure )
{
bool bz = options.ShowHidden;
if(!bz)
{
return source.GetProcedures(catalog, schema, procedure);
}
ProviderMetaData cache = metaCache;
SpInfo[] procedures = null;
object valueLock = null;
bz = !IsCacheFlagSet(cache, LongConstants.OneValue);
if(!bz)
{
try
{
procedures = cache.GetProcedures(catalog, schema, procedure);
}
catch (MetadataException)
{
valueLock = cache.QueryMetaValue("PROCEDURE", catalog, schema, procedure);
lock( valueLock )
{
LoadProcedures(catalog, schema, procedure);
}
}
bz = procedures != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", procedure == null ? "<NULL>" : procedure, procedures == null ? 0 : procedures.Length), 2, "META", "Schema");
return procedures;
}
}

object objectLock = cache.QueryMetaObject("PROCEDURE", catalog, schema, procedure);
lock( objectLock )
{
try
{
procedures = cache.GetProcedures(catalog, schema, procedure);
}
catch (MetadataException)
{
valueLock = cache.QueryMetaValue("PROCEDURE", catalog, schema, procedure);
lock( valueLock )
{
LoadProcedures(catalog, schema, procedure);
}
}
bz = procedures != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", procedure == null ? "<NULL>" : procedure, procedures == null ? 0 : procedures.Length), 2, "META", "Schema");
return procedures;
}
if(valueLock == null)
{
valueLock = cache.QueryMetaValue("PROCEDURE", catalog, schema, procedure);
}
lock( valueLock )
{
try
{
procedures = cache.GetProcedures(catalog, schema, procedure);
}
catch (MetadataException)
{
// The level pair SCHEMA/PROCEDURE is the same one LoadProcedures uses.
cache.LoadMetaData(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
}
bz = procedures != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", procedure == null ? "<NULL>" : procedure, procedures == null ? 0 : procedures.Length), 2, "META", "Schema");
return procedures;
}
procedures = source.GetProcedures(catalog, schema, procedure);
session.WriteLog(LogMessages.Format("Retrieved procedure schema from LiveServer: [{0}] Success: {1} results", procedure == null ? "<NULL>" : procedure, procedures == null ? 0 : procedures.Length), 2, "META", "Schema");
cache.SetProcedures(catalog, schema, procedure, procedures);
session.WriteLog(LogMessages.Format("Inserted procedure schema into MetaCache: [{0}] Success: {1} results", procedure == null ? "<NULL>" : procedure, procedures == null ? 0 : procedures.Length), 2, "META", "Schema");
}
}
return procedures;
}

/// <summary>
/// Staged cached lookup for parameters, gated by Verbose (the procedure-parameter caching setting).
/// Unlike the other lookups, it keeps the value returned by LoadProcedureParameters, so a fill
/// after a cache exception can end the search at that stage.
/// </summary>
override public SpParameterInfo[] GetProcedureParameters( string catalog, string schema, string procedure )
{
bool bz = options.Verbose;
if(!bz)
{
return source.GetProcedureParameters(catalog, schema, procedure);
}
object valueLock = null;
ProviderMetaData cache = metaCache;
SpParameterInfo[] parameters;
bz = !IsCacheFlagSet(cache, LongConstants.OneValue);
if(!bz)
{
try
{
parameters = cache.GetProcedureParameters(catalog, schema, procedure);
}
catch (MetadataException)
{
valueLock = cache.QueryMetaValue("PARAMETERS", catalog, schema, procedure);
lock( valueLock )
{
parameters = LoadProcedureParameters(catalog, schema, procedure);
}
}
bz = parameters != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", procedure == null ? "<NULL>" : procedure, parameters == null ? 0 : parameters.Length), 2, "META", "Schema");
return parameters;
}
}

object objectLock = cache.QueryMetaObject("PARAMETERS", catalog, schema, procedure);
lock( objectLock )
{
try
{
parameters = cache.GetProcedureParameters(catalog, schema, procedure);
}
catch (MetadataException)
{
if(valueLock == null)
{
valueLock = cache.QueryMetaValue("PARAMETERS", catalog, schema, procedure);
}
lock( valueLock )
{
parameters = LoadProcedureParameters(catalog, schema, procedure);
}
}
bz = parameters != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", procedure == null ? "<NULL>" : procedure, parameters == null ? 0 : parameters.Length), 2, "META", "Schema");
return parameters;
}
if(valueLock == null)
{
valueLock = cache.QueryMetaValue("PARAMETERS", catalog, schema, procedure);
}
lock( valueLock )
{
try
{
parameters = cache.GetProcedureParameters(catalog, schema, procedure);
}
catch (MetadataException)
{
cache.LoadMetaData(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
}
bz = parameters != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", procedure == null ? "<NULL>" : procedure, parameters == null ? 0 : parameters.Length), 2, "META", "Schema");
return parameters;
}
parameters = source.GetProcedureParameters(catalog, schema, procedure);
session.WriteLog(LogMessages.Format("Retrieved procedure parameters schema from LiveServer: [{0}] Success: {1} results", procedure == null ? "<NULL>" : procedure, parameters == null ? 0 : parameters.Length), 2, "META", "Schema");
cache.SetProcedureParameters(catalog, schema, procedure, parameters);
// This insert message is written at log level 1; every other WriteLog call in this class uses
// level 2.
session.WriteLog(LogMessages.Format("Inserted procedure parameters schema into MetaCache: [{0}] Success: {1} results", procedure == null ? "<NULL>" : procedure, parameters == null ? 0 : parameters.Length), 1, "META", "Schema");
}
}
return parameters;
}

/// <summary>
/// Must be called before any cached lookup, because it creates the cache and fetches the table type
/// extension.
/// </summary>
override public void Connect()
{
// A missing source fails at once with a LogException, before anything is created.
bool bz = !(source == null);
if(!bz)
{
throw new LogException("MetadataCacheContext", "There is no source DataContext!");
}
try
{
// Fetched from the session's service objects; if the session returns null, the field stays null
// and the default type names apply.
tableTypeExtension = ((ITableTypeExtension)session.GetServiceObject(typeof(ITableTypeExtension)));
metaCache = new MetadataCacheFactory().CreateMetadataProvider(session);
// The cache's options are initialized before Connect returns, so they are in place for the first
// lookup.
metaCache.InitializeOptions();
}
catch (System.Exception ex)
{
// Any failure is logged at level 1 when the session has a logger, then rethrown as a
// System.Exception that keeps the original as its inner exception.
ILogger logger = session.GetLogger();
bz = logger != null;
if(bz)
{
logger.Log(1, "MetadataCacheContex", StringUtil.qD(ex));
}
throw new System.Exception(StringUtil.qD(ex), ex);
}
}

/// <summary>
/// Exposes the cache created by Connect; it is null before Connect.
/// </summary>
internal ProviderMetaData GetMetaCache() { var cache = metaCache; return cache; }

/// <summary>
/// Tells whether the QueryFullMetadata option lists the given kind; this class asks for "Columns",
/// "Tables" or "Views". A null or empty list gives false; otherwise StringUtil.sQ must return a
/// value above -1.
/// </summary>
protected internal bool HasFullMetadata( string kind )
{
string[] kinds = ((string[])session.GetDbOption(DbOptions.QueryFullMetadata));
bool result;
bool empty = !(kinds != null && kinds.Length > 0);
if(!empty)
{
result = StringUtil.sQ(kinds, kind) > -1;
}
else
{
result = false;
}
return result;
}

/// <summary>
/// Classifies a table type as "T" or "V", which GetTablesOfType maps to the "Tables" or "Views"
/// full-metadata kind. With an extension, "T" needs StringUtil.sQ over its table types to return
/// above -1; without one, StringUtil.sx decides on "TABLE" and the type. Every other type counts as
/// "V".
/// </summary>
protected internal string GetTableKind(string tableType)
{
bool bz;
bz = !(tableTypeExtension != null);
if(!bz)
{
string[] tableTypes = tableTypeExtension.GetTableTypes();
return StringUtil.sQ(tableTypes, tableType) > -1 ? "T": "V";
}

return StringUtil.sx("TABLE", tableType) ? "T": "V";
}

/// <summary>
/// Maps each kind's caching setting onto the option properties the lookups test. Catalog feeds
/// AllowWrites and UseCache (catalogs, schemas), and Table feeds SortResults and IsCaseSensitive
/// (tables). Column feeds IncludeViews, Procedure ShowHidden, ProcedureParameter Verbose, and Index
/// StrictMode.
/// </summary>
private static MetadataOptions CreateOptions(IDataSession session)
{
MetadataOptions result = new MetadataOptions();
result.AllowWrites = result.UseCache = IsCachingEnabled(MetadataObjectKind.Catalog, session);
result.SortResults = result.IsCaseSensitive = IsCachingEnabled(MetadataObjectKind.Table, session);
result.IncludeViews = IsCachingEnabled(MetadataObjectKind.Column, session);
result.ShowHidden = IsCachingEnabled(MetadataObjectKind.Procedure, session);
result.Verbose = IsCachingEnabled(MetadataObjectKind.ProcedureParameter, session);
result.StrictMode = IsCachingEnabled(MetadataObjectKind.Index, session);
return result;
}

/// <summary>
/// Resolves whether caching is on for one kind; kinds without a case below return false.
/// </summary>
private static bool IsCachingEnabled( MetadataObjectKind kind, IDataSession session )
{
switch(kind)
{
// Root and Catalog share the schema settings. The singular connection property is tried first,
// then the plural one, then the database option, whose own default is true. StringUtil.Xh decides
// whether a property value is used, and any exception falls back to the option value.
case MetadataObjectKind.Root:
case MetadataObjectKind.Catalog:
string schemaSetting = session.GetConnectionProperty("cachemetadataschema");
string schemasSetting = session.GetConnectionProperty("cachemetadataschemas");
bool schemaDefault = session.GetBoolOption(DbOptions.CacheMetadataSchemas, true);
try
{
bool bz = StringUtil.Xh(schemaSetting);
if(!bz)
{
return StringUtil.su(schemaSetting, schemaDefault); 
}
bz = StringUtil.Xh(schemasSetting);
if(!bz)
{
return StringUtil.su(schemasSetting, schemaDefault);
}
return schemaDefault; 
}
catch (System.Exception)
{
return schemaDefault; 
}
// Tables follow the same singular, plural, option order with the table settings.
case MetadataObjectKind.Table:
string tableSetting = session.GetConnectionProperty("cachemetadatatable");
string tablesSetting = session.GetConnectionProperty("cachemetadatatables");
bool tableDefault = session.GetBoolOption(DbOptions.CacheMetadataTables, true);
try
{
bool bz = StringUtil.Xh(tableSetting);
if(!bz)
{
return StringUtil.su(tableSetting, tableDefault); 
}
bz = StringUtil.Xh(tablesSetting);
if(!bz)
{
return StringUtil.su(tablesSetting, tableDefault);
}
return tableDefault; 
}
catch (System.Exception)
{
return tableDefault; 
}
// Columns, procedures and procedure parameters each read one boolean property, with the database
// option (default true) as its fallback value.
case MetadataObjectKind.Column:
return session.GetBoolProperty("cachemetadatatablecolumns", session.GetBoolOption(DbOptions.CacheMetadataTableColumns, true));
case MetadataObjectKind.Procedure:
return session.GetBoolProperty("cachemetadataprocedures", session.GetBoolOption(DbOptions.CacheMetadataProcedures, true));
case MetadataObjectKind.ProcedureParameter:
return session.GetBoolProperty("cachemetadataprocedureparameters", session.GetBoolOption(DbOptions.CacheMetadataProcedureParameters, true));
// Indexes follow the singular, plural, option order with the index settings.
case MetadataObjectKind.Index:
string indexSetting = session.GetConnectionProperty("cachemetadataindex");
string indexesSetting = session.GetConnectionProperty("cachemetadataindexes");
bool indexDefault = session.GetBoolOption(DbOptions.CacheMetadataIndex, true);
try
{
bool bz = StringUtil.Xh(indexSetting);
if(!bz)
{
return StringUtil.su(indexSetting, indexDefault); 
}
bz = StringUtil.Xh(indexesSetting);
if(!bz)
{
return StringUtil.su(indexesSetting, indexDefault);
}
return indexDefault; 
}
catch (System.Exception)
{
return indexDefault;
}
default:
return false;
}
}

/// <summary>
/// True when GetRecordCount() and flag share at least one set bit; every cached lookup calls it
/// with LongConstants.OneValue to decide whether to try the unlocked fast path.
/// </summary>
private static bool IsCacheFlagSet( ProviderMetaData cache, long flag )
{
bool notSet = (cache.GetRecordCount() & flag) == 0L;
return !notSet;
}

/// <summary>
/// Staged cached lookup for one table type. Locks are keyed only by catalog, schema and table, so
/// lookups for different types of the same table share them, while cache reads and stores also pass
/// the type.
/// </summary>
private TableInfo[] GetTablesOfType( string catalog, string schema, string table, string tableType )
{
ProviderMetaData cache = metaCache;
TableInfo[] tables = null;
object valueLock = null;
bool bz = !IsCacheFlagSet(cache, LongConstants.OneValue);
if(!bz)
{
try
{
tables = cache.GetTables(catalog, schema, table, tableType);
}
catch (MetadataException)
{
valueLock = cache.QueryMetaValue("TABLE", catalog, schema, table);
lock( valueLock )
{
LoadTables(catalog, schema, table, tableType);
}
}
bz = tables != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", table == null ? "<NULL>" : table, tableType == null ? "<NULL>" : tableType, tables == null ? 0 : tables.Length), 2, "META", "Schema");
return tables;
}
}

object objectLock = cache.QueryMetaObject("TABLE", catalog, schema, table);
lock( objectLock )
{
try
{
tables = cache.GetTables(catalog, schema, table, tableType);
}
catch (MetadataException)
{
if(valueLock == null)
{
valueLock = cache.QueryMetaValue("TABLE", catalog, schema, table);
}
lock( valueLock )
{
LoadTables(catalog, schema, table, tableType);
}
}
bz = tables != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", table == null ? "<NULL>" : table, tableType == null ? "<NULL>" : tableType, tables == null ? 0 : tables.Length), 2, "META", "Schema");
return tables;
}
// The type's kind picks the full-metadata setting: "T" checks "Tables", anything else "Views".
string kind = GetTableKind(tableType);
string metadataKind = kind.Equals("T") ? "Tables" : "Views";
if(valueLock == null)
{
valueLock = cache.QueryMetaValue("TABLE", catalog, schema, table);
}
// With full metadata for this kind, a miss fetches all types from the source (null type filter),
// stores them under a null type, and answers from the cache filtered by tableType.
bz = !HasFullMetadata(metadataKind);
if(!bz)
{
lock( valueLock )
{
try
{
tables = cache.GetTables(catalog, schema, table, tableType);
}
catch (MetadataException)
{
cache.LoadMetaData(catalog, schema, table, "SCHEMA", "TABLE");
}
bz = tables != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", table == null ? "<NULL>" : table, tableType == null ? "<NULL>" : tableType, tables == null ? 0 : tables.Length), 2, "META", "Schema");
return tables;
}
tables = source.GetTables(catalog, schema, table, null);
session.WriteLog(LogMessages.Format("Retrieved table schema from LiveServer: Table: [{0}] TableType: [{1}] Success: {2} results", table == null ? "<NULL>" : table, tableType == null ? "<NULL>" : tableType, tables == null ? 0 : tables.Length), 2, "META", "Schema");
cache.SetTables(catalog, schema, table, null, tables);
session.WriteLog(LogMessages.Format("Inserted table schema into MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", table == null ? "<NULL>" : table, tableType == null ? "<NULL>" : tableType, tables == null ? 0 : tables.Length), 2, "META", "Schema");
// The re-read gives the caller only the requested type out of the unfiltered set just stored.
tables = cache.GetTables(catalog, schema, table, tableType);
}
}
else
{
// Without full metadata, only the requested type is fetched from the source and stored under that
// type.
lock( valueLock )
{
try
{
tables = cache.GetTables(catalog, schema, table, tableType);
}
catch (MetadataException)
{
cache.LoadMetaData(catalog, schema, table, "SCHEMA", "TABLE");
}
bz = tables != null;
if(bz)
{
session.WriteLog(LogMessages.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", table == null ? "<NULL>" : table, tableType == null ? "<NULL>" : tableType, tables == null ? 0 : tables.Length), 2, "META", "Schema");
return tables;
}
string[] requestedTypes = new string[1];
requestedTypes[0] = tableType;
tables = source.GetTables(catalog, schema, table, requestedTypes);
session.WriteLog(LogMessages.Format("Retrieved table schema from LiveServer: Table: [{0}] TableType: [{1}] Success: {2} results", table == null ? "<NULL>" : table, tableType == null ? "<NULL>" : tableType, tables == null ? 0 : tables.Length), 2, "META", "Schema");
cache.SetTables(catalog, schema, table, tableType, tables);
session.WriteLog(LogMessages.Format("Inserted table schema into MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", table == null ? "<NULL>" : table, tableType == null ? "<NULL>" : tableType, tables == null ? 0 : tables.Length), 2, "META", "Schema");
}
}
}
return tables;
}

/// <summary>
/// Fill helper that callers run with the value lock held. A cache read returning a value is
/// returned as is, and a read returning null gives null without touching the source. On
/// MetadataException it queries the source, calls LoadMetaData for ROOT/CATALOG, stores and returns
/// the result.
/// </summary>
private CatalogInfo[] LoadCatalogs()
{
ProviderMetaData cache = metaCache;
CatalogInfo[] catalogs;
try
{
catalogs = cache.GetCatalogs();
if(catalogs != null)
{
return catalogs;
}
}
catch (MetadataException)
{
catalogs = source.GetCatalogs();
cache.LoadMetaData(null, null, null, "ROOT", "CATALOG");
cache.SetCatalogs(catalogs);
return catalogs;
}
return null;
}

/// <summary>
/// Same pattern as LoadCatalogs for the schemas of one catalog, with the level pair CATALOG/SCHEMA.
/// </summary>
private SchemaInfo[] LoadSchemas( string catalog )
{
ProviderMetaData cache = metaCache;
SchemaInfo[] schemas;
try
{
schemas = cache.GetSchemas(catalog);
if(schemas != null)
{
return schemas;
}
}
catch (MetadataException)
{
schemas = source.GetSchemas(catalog);
cache.LoadMetaData(catalog, null, null, "CATALOG", "SCHEMA");
cache.SetSchemas(catalog, schemas);
return schemas;
}
return null;
}

/// <summary>
/// Same pattern for columns, with the level pair TABLE/COLUMNS; the caller's filters are always
/// passed to the source here, whatever the full-metadata setting.
/// </summary>
private ColumnInfo[] LoadColumns( string catalog, string schema, string table )
{
ProviderMetaData cache = metaCache;
ColumnInfo[] columns;
try
{
columns = cache.GetColumns(catalog, schema, table);
if(columns != null)
{
return columns;
}
}
catch (MetadataException)
{
columns = source.GetColumns(catalog, schema, table);
cache.LoadMetaData(catalog, schema, table, "TABLE", "COLUMNS");
cache.SetColumns(catalog, schema, table, columns);
return columns;
}
return null;
}

/// <summary>
/// Same pattern for indexes, with the level pair TABLE/INDEXES.
/// </summary>
private IndexInfo[] LoadIndexes( string catalog, string schema, string table )
{
ProviderMetaData cache = metaCache;
IndexInfo[] indexes;
try
{
indexes = cache.GetIndexes(catalog, schema, table);
if(indexes != null)
{
return indexes;
}
}
catch (MetadataException)
{
indexes = source.GetIndexes(catalog, schema, table);
cache.LoadMetaData(catalog, schema, table, "TABLE", "INDEXES");
cache.SetIndexes(catalog, schema, table, indexes);
return indexes;
}
return null;
}

/// <summary>
/// Same pattern for tables. The source is asked only for the single requested type, and the result
/// is stored under that type even when full metadata is configured.
/// </summary>
private TableInfo[] LoadTables( string catalog, string schema, string table, string tableType )
{
ProviderMetaData cache = metaCache;
TableInfo[] tables;
try
{
tables = cache.GetTables(catalog, schema, table, tableType);
if(tables != null)
{
return tables;
}
}
catch (MetadataException)
{
string[] requestedTypes = new string[1];
requestedTypes[0] = tableType;
tables = source.GetTables(catalog, schema, table, requestedTypes);
cache.LoadMetaData(catalog, schema, table, "SCHEMA", "TABLE");
cache.SetTables(catalog, schema, table, tableType, tables);
return tables;
}
return null;
}

/// <summary>
/// Same pattern for procedures, with the level pair SCHEMA/PROCEDURE.
/// </summary>
private SpInfo[] LoadProcedures( string catalog, string schema, string procedure )
{
ProviderMetaData cache = metaCache;
SpInfo[] procedures;
try
{
procedures = cache.GetProcedures(catalog, schema, procedure);
if(procedures != null)
{
return procedures;
}
}
catch (MetadataException)
{
procedures = source.GetProcedures(catalog, schema, procedure);
cache.LoadMetaData(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
cache.SetProcedures(catalog, schema, procedure, procedures);
return procedures;
}
return null;
}

/// <summary>
/// Same pattern for procedure parameters, with the level pair PROCEDURE/PARAMETERS;
/// GetProcedureParameters keeps its return value.
/// </summary>
private SpParameterInfo[] LoadProcedureParameters( string catalog, string schema, string procedure )
{
ProviderMetaData cache = metaCache;
SpParameterInfo[] parameters;
try
{
parameters = cache.GetProcedureParameters(catalog, schema, procedure);
if(parameters != null)
{
return parameters;
}
}
catch (MetadataException)
{
parameters = source.GetProcedureParameters(catalog, schema, procedure);
cache.LoadMetaData(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
cache.SetProcedureParameters(catalog, schema, procedure, parameters);
return parameters;
}
return null;
}
}
}
