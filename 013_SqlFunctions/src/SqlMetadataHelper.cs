/*
 * Builds column and procedure-parameter metadata from loosely typed text and classifies table
 * names. MapSqlTypeToCode turns type names into integer codes. Those codes are sized either
 * through SchemaDefinitions.GetColumnSizes or, in BuildColumnsFromResult, through
 * ComputeColumnSizes, which reads its limits from the connection, and the results feed the
 * ColumnInfo and SpParameterInfo constructors. Pseudo-column options are parsed into
 * PseudoColumnRule lists, which FilterPseudoColumns narrows to one table and
 * ContainsRequiredPseudoColumn queries. The remaining helpers inspect table names and the script
 * directory or registry to decide where column metadata is loaded from.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
internal class SqlMetadataHelper
{
public static long UnixEpochTicks = 621355968000000000L;
/// <summary>
/// ParsePseudoColumns turns this into the string ";", so entries of the pseudo-column option are
/// separated by semicolons.
/// </summary>
public static char[] OptionSeparators = new char[] { ';' };

/// <summary>
/// Short form of BuildColumnInfo for ordinary columns: isExtended is false and references and
/// properties are null, so the key-size cap applies only when isKey is set.
/// </summary>
public static ColumnInfo CreateColumnInfo(string catalog, string schema, string table, string column, string columnSize, int ordinal, string dataType, bool isKey, bool isReadOnly, string isNullable, string description, string label, string scale, bool isAutoIncrement, string keyReadOnly, bool isGenerated)
{
return BuildColumnInfo(catalog, schema, table, column, columnSize, ordinal, dataType, isKey, isReadOnly, isNullable, description, label, scale, isAutoIncrement, keyReadOnly, isGenerated, false, null, null);
}
public static ColumnInfo BuildColumnInfo(string catalog, string schema, string table, string column, string columnSize, int ordinal, string dataType, bool isKey, bool isReadOnly, string isNullable, string description, string label, string scale, bool isAutoIncrement, string keyReadOnly, bool isGenerated, bool isExtended, string references, PropertyMap properties)
{
// The type code drives both the size rules below and the stored ColumnInfo; for example
// "System.Int32" maps to 11 and an unrecognised name to 16.
int typeCode = MapSqlTypeToCode(dataType);
int binaryEncoding = GetBinaryEncoding(dataType);
int[] sizes = SchemaDefinitions.GetColumnSizes(typeCode, columnSize, scale);
int size = sizes[0];
int precision = sizes[1];
int numericScale = sizes[2];
bool hasReferences = !Utilities.IsNullOrEmpty(references);
// Key or referenced columns with code 16, which MapCodeToTypeName renders as "string", get a
// capped length. A positive MaxKeyColumnSize setting wins; otherwise the cap is 255 and precision
// is trimmed to match, so size 4000 and precision 4000 become 255 and 255.
if ((isKey || hasReferences) && 16 == typeCode)
{
int maxKeySize = ProviderConfiguration.ConfigReader.GetConfigAsInteger(DbOptions.MaxKeyColumnSize);
if (maxKeySize > 0)
{
size = Math.Min(maxKeySize, size);
}
else
{
size = Math.Min(255, size);
if (precision > size)
{
precision = size;
}
}
}
bool nullable;
// An explicit nullability text is parsed; when it is absent, keys default to non-nullable and
// other columns to nullable.
if (isNullable != null)
{
nullable = ValueParser.ParseBool(isNullable);
}
else
{
nullable = !isKey;
}
// An explicit keyReadOnly text is parsed strictly with false as fallback; otherwise only key
// columns inherit isReadOnly.
bool readOnlyKey;
if (keyReadOnly != null)
{
readOnlyKey = Utilities.ParseBoolStrict(keyReadOnly, false);
}
else
{
if (!isKey)
{
readOnlyKey = false;
}
else
{
readOnlyKey = isReadOnly;
}
}
ColumnInfo info = new ColumnInfo(ordinal, catalog, schema, table, table, column, column, typeCode, binaryEncoding, size, precision, numericScale, isAutoIncrement, readOnlyKey, isGenerated, nullable, isReadOnly, isKey, isExtended, description, references, properties);
return info;
}
/// <summary>
/// Produces the "[table][column]" form, preferring aliases; see FormatBracketedName.
/// </summary>
public static string GetQualifiedName(ColumnInfo column)
{
return FormatBracketedName(column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias());
}
public static string FormatBracketedName(string table, string tableAlias, string column, string columnAlias)
{
// Non-empty aliases win over names, so table Orders with alias o and column Id without an alias
// gives "[o][Id]".
string tableName = Utilities.IsNullOrEmpty(tableAlias) ? table : tableAlias;
string columnName = Utilities.IsNullOrEmpty(columnAlias) ? column : columnAlias;
return Utilities.FormatWithArgs("[{0}][{1}]", new string[] { tableName, columnName });
}
public static SpParameterInfo CreateProcedureParameter(string catalog, string schema, string procedure, string parameter, string direction, bool isNullable, string dataType, string size, string scale, string description, int ordinal, ItemList<string> properties)
{
// Direction text maps to codes: IN or INPUT 1, INOUT 2, OUT or OUTPUT 4, RESULT_COLUMN 6; null or
// any other text leaves 0.
int directionCode = 0;
if (direction != null)
{
if (StringSlicer.t(direction, "IN") || StringSlicer.t(direction, "INPUT"))
{
directionCode = 1;
}
else
{
if (StringSlicer.t(direction, "OUT") || StringSlicer.t(direction, "OUTPUT"))
{
directionCode = 4;
}
else
{
if (StringSlicer.t(direction, "INOUT"))
{
directionCode = 2;
}
else
{
if (StringSlicer.t(direction, "RESULT_COLUMN"))
{
directionCode = 6;
}
else
{
directionCode = 0;
}
}
}
}
}
// A missing data type is treated as string, so such parameters get code 16 and string sizing.
if (Utilities.IsNullOrEmpty(dataType))
{
dataType = "string";
}
int typeCode = MapSqlTypeToCode(dataType);
int[] sizes = SchemaDefinitions.GetColumnSizes(typeCode, size, scale);
int columnSize = sizes[0];
int precision = sizes[1];
int numericScale = sizes[2];
// Builds the bracketed path with '@' before the parameter, so catalog c, schema s, procedure p and
// parameter x give "[c][s][p][@x]"; a null part becomes empty in the concatenation.
string fullName = "[" + catalog + "][" + schema + "][" + procedure + "][@" + parameter + "]";
// The stored type name is regenerated from the code by SchemaDefinitions.GetSqlTypeName instead of
// reusing the caller's dataType text.
return new SpParameterInfo(ordinal, fullName, catalog, schema, procedure, parameter, directionCode, typeCode, columnSize, precision, numericScale, true, isNullable, SchemaDefinitions.GetSqlTypeName(typeCode), description, properties);
}
public static int GetBinaryEncoding(string typeName)
{
// typeName must not be null because Length is read first; MapSqlTypeToCode only calls this after
// its own null check.
int length = typeName.Length;
// Only names longer than six characters whose first six match "binary" qualify. Plain "binary"
// therefore yields 0 here, and MapSqlTypeToCode tests that name before it calls this method.
if (length > 6 && Utilities.EqualsIgnoreCase("binary", StringSlicer.g(typeName, 0, 6)))
{
// The text from index 7 on, after one separator character following "binary", selects the
// encoding: RAW gives 2, STREAM 3, and BASE64, any other text or no text gives 1.
if (length > 7)
{
string encoding = StringSlicer.c(typeName, 7).ToUpper();
if (encoding.Equals("RAW"))
{
return 2;
}
if (encoding.Equals("STREAM"))
{
return 3;
}
if (encoding.Equals("BASE64"))
{
return 1;
}
}
return 1;
}
return 0;
}
public static int MapSqlTypeToCode(string typeName)
{
// A null name gives 13, which MapCodeToTypeName has no case for, so it renders back as "string".
if (typeName == null)
{
return 13;
}
// Strips an "xs:" or "System." prefix; only the System. form is also lower-cased, so
// "System.Int64" becomes "int64" and maps to 12.
if (typeName.StartsWith("xs:"))
{
typeName = StringSlicer.c(typeName, 3);
}
else
{
if (typeName.StartsWith("System."))
{
typeName = StringSlicer.c(typeName, 7).ToLower();
}
}
if (StringSlicer.t(typeName, "string"))
{
return 16;
}
if (StringSlicer.t(typeName, "int") || StringSlicer.t(typeName, "integer") || StringSlicer.t(typeName, "int32"))
{
return 11;
}
if (StringSlicer.t(typeName, "long") || StringSlicer.t(typeName, "int64") || StringSlicer.t(typeName, "bigint"))
{
return 12;
}
if (StringSlicer.t(typeName, "short") || StringSlicer.t(typeName, "int16") || StringSlicer.t(typeName, "smallint"))
{
return 10;
}
if (StringSlicer.t(typeName, "tinyint"))
{
return 2;
}
if (StringSlicer.t(typeName, "bool") || StringSlicer.t(typeName, "boolean"))
{
return 3;
}
if (StringSlicer.t(typeName, "float") || StringSlicer.t(typeName, "real"))
{
return 15;
}
if (StringSlicer.t(typeName, "double"))
{
return 8;
}
if (StringSlicer.t(typeName, "decimal") || StringSlicer.t(typeName, "numeric"))
{
return 7;
}
if (StringSlicer.t(typeName, "datetime") || StringSlicer.t(typeName, "timestamp"))
{
return 6;
}
if (StringSlicer.t(typeName, "date"))
{
return 5;
}
if (StringSlicer.t(typeName, "time") || StringSlicer.t(typeName, "timespan"))
{
return 17;
}
if (StringSlicer.t(typeName, "binary"))
{
return 1;
}
if (StringSlicer.t(typeName, "varbinary"))
{
return 1;
}
if (StringSlicer.t(typeName, "longvarbinary"))
{
return 1;
}
if (StringSlicer.t(typeName, "uuid"))
{
return 9;
}
// -99 marks an explicitly unspecified type and falls outside every case of MapCodeToTypeName.
if (StringSlicer.t(typeName, "DATA_TYPE_NOT_SPECIFIED"))
{
return -99;
}
// A name not matched above still maps to 1 when GetBinaryEncoding gives a positive encoding for
// it; everything else falls back to 16, the string code.
int encoding = GetBinaryEncoding(typeName);
if (encoding > 0)
{
return 1;
}
return 16;
}
/// <summary>
/// Reverses MapSqlTypeToCode for the listed codes; 9, 13, -99 and any other code become "string",
/// so a round trip is not exact for those.
/// </summary>
public static string MapCodeToTypeName(int typeCode)
{
switch (typeCode)
{
case 16:
return "string";
case 11:
return "int";
case 12:
return "long";
case 10:
return "short";
case 2:
return "tinyint";
case 3:
return "bool";
case 15:
return "float";
case 8:
return "double";
case 7:
return "decimal";
case 6:
return "datetime";
case 5:
return "date";
case 17:
return "time";
case 1:
return "binary";
default:
return "string";
}
}
/// <summary>
/// Codes 7 and 8 (decimal and double in MapCodeToTypeName) give 6; every other code gives 0.
/// </summary>
public static int ClassifyNumericType(int typeCode)
{
if (typeCode == 7 || typeCode == 8)
{
return 6;
}
else
{
return 0;
}
}
public static string GetBaseTableName(string tableName)
{
// Tests in order for cache, deleted and temp tables and drops the last 6, 8 or 5 characters, the
// lengths of "#Cache", "#Deleted" and "#Temp"; for example "Orders#Cache" gives "Orders".
if (SqlUtilities.IsCacheTable(tableName))
{
return StringSlicer.g(tableName, 0, tableName.Length - "#Cache".Length);
}
else
{
if (SqlUtilities.IsDeletedTable(tableName))
{
return StringSlicer.g(tableName, 0, tableName.Length - "#Deleted".Length);
}
else
{
if (SqlUtilities.IsTempTable(tableName))
{
return StringSlicer.g(tableName, 0, tableName.Length - "#Temp".Length);
}
else
{
// Otherwise a configured TableNameDelimiter cuts the name at its first occurrence, so delimiter
// "." turns "a.b.c" into "a"; an empty delimiter or no occurrence returns the name unchanged.
string delimiter = ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.TableNameDelimiter, "");
if (!delimiter.Equals(""))
{
int index = tableName.IndexOf(delimiter);
if (index > -1)
{
return StringSlicer.g(tableName, 0, index);
}
}
return tableName;
}
}
}
}
public static ItemList<PseudoColumnRule> FilterPseudoColumns(string option, string tableName)
{
// The option is parsed afresh on each call. Rules whose table equals tableName ignoring case, or
// is the "*" wildcard, are kept in parse order.
ItemList<PseudoColumnRule> rules = ParsePseudoColumns(option);
ItemList<PseudoColumnRule> result = new ItemList<PseudoColumnRule>();
SourceEnumerator<PseudoColumnRule> enumerator = rules.GetTypedEnumerator();
try {
while (enumerator.MoveNext())
{
PseudoColumnRule rule = enumerator.Current;
if (Utilities.EqualsIgnoreCase(tableName, rule.TableName) || rule.TableName.Equals("*"))
{
result.Add(rule);
}
}
}
finally {
// Disposing in finally releases the enumerator even when a comparison throws.
if (enumerator != null)
((IDisposable)enumerator).Dispose();
}
return result;
}
/// <summary>
/// Parses "table=col1,col2;table2=col3" into one rule per column; a null or empty option gives an
/// empty list.
/// </summary>
public static ItemList<PseudoColumnRule> ParsePseudoColumns(string option)
{
ItemList<PseudoColumnRule> rules = new ItemList<PseudoColumnRule>();
if (Utilities.IsNullOrEmpty(option))
{
return rules;
}
string[] entries = Utilities.SplitStringOptions(option, true, new string(OptionSeparators));
for (int i = 0; i < entries.Length; i = i + 1)
{
string entry = entries[i];
string[] pair = StringSlicer.g(entry, "=");
// Every entry must yield exactly two parts around '='; otherwise the whole option text is reported
// in the thrown error.
if (pair.Length != 2)
{
throw ErrorFactory.O("ConnectionStringException", "Invalid value for Pseudo Columns connection option [{0}]. Expected 'name=value' pairs.", new object[] { option });
}
// A "*" table entry returns at once with a single all-tables, all-columns rule. Rules from earlier
// entries are dropped and later entries are never read.
if (pair[0].Equals("*"))
{
PseudoColumnRule allRule = new PseudoColumnRule();
allRule.ColumnName = "*";
allRule.MatchKind = PseudoColumnMatchKind.All;
allRule.TableName = "*";
rules.Add(allRule);
return rules;
}
string[] columns = Utilities.SplitChar(pair[1], ',');
for (int j = 0; j < columns.Length; j++)
{
string column = columns[j];
PseudoColumnMatchKind kind;
// Column "*" means All. A '-' anywhere marks Exclude and every hyphen is removed from the stored
// name, so "Orders=Id,-Secret" gives Include Id and Exclude Secret for Orders, and "a-b" becomes
// Exclude ab.
if (column.Equals("*"))
{
kind = PseudoColumnMatchKind.All;
}
else
{
if (column.Contains("-"))
{
kind = PseudoColumnMatchKind.Exclude;
}
else
{
kind = PseudoColumnMatchKind.Include;
}
}
PseudoColumnRule rule = new PseudoColumnRule();
rule.ColumnName = column.IndexOf('-') > -1 ? column.Replace("-", "") : column;
rule.MatchKind = kind;
rule.TableName = pair[0];
rules.Add(rule);
}
}
return rules;
}
public static LoadResult GetColumnMetadataSource(string directory, ScriptRegistry registry, string tableName)
{
// Deleted tables have no column metadata source at all.
if (tableName != null && tableName.Length > 0 && SqlUtilities.IsDeletedTable(tableName))
{
return LoadResult.None;
}
string columnsScript = "sys_tablecolumns.rsd";
string columnsPath = Utilities.CombinePath(directory, columnsScript);
// A per-table .rsd script, on disk or in the registry, takes priority over the shared
// sys_tablecolumns.rsd.
if (tableName != null && tableName.Length > 0)
{
string tableScript = tableName + ".rsd";
string tablePath = "";
// A failure to combine the path is swallowed and leaves an empty path, so the registry is still
// checked.
try {
tablePath = Utilities.CombinePath(directory, tableScript);
}
catch (Exception) {
}
// Because && binds tighter than ||, a registry script counts even when no file path was built.
if (tablePath.Length > 0 && Utilities.FileExists(tablePath) || registry.HasScript(tableScript))
{
return LoadResult.TableScript;
}
}
// With a directory, both disk and registry are checked for sys_tablecolumns.rsd; without one, only
// the registry is checked. In both branches an existing sys_data.rsd then gives None and its
// absence gives TableScript.
if (!Utilities.IsNullOrEmpty(directory))
{
if (Utilities.FileExists(columnsPath) || registry.HasScript(columnsScript))
{
return LoadResult.SystemColumns;
}
if (HasSystemDataFile(directory, registry))
{
return LoadResult.None;
}
return LoadResult.TableScript;
}
else
{
if (registry.HasScript(columnsScript))
{
return LoadResult.SystemColumns;
}
if (HasSystemDataFile(directory, registry))
{
return LoadResult.None;
}
return LoadResult.TableScript;
}
}
public static bool HasSystemDataFile(string directory, ScriptRegistry registry)
{
string script = "sys_data.rsd";
string path = Utilities.CombinePath(directory, script);
// The disk is searched only when a directory is given; the registry decides otherwise.
if (!Utilities.IsNullOrEmpty(directory) && Utilities.FileExists(path))
{
return true;
}
return registry.HasScript(script);
}
public static bool ContainsRequiredPseudoColumn(ItemList<PseudoColumnRule> rules, string columnName)
{
// Returns true when any rule names columnName ignoring case, or when any rule is Exclude or All
// whatever its column, so a single exclusion makes every column count; an empty list gives false.
foreach (PseudoColumnRule rule in rules)
{
if (Utilities.EqualsIgnoreCase(rule.ColumnName, columnName) || rule.MatchKind == PseudoColumnMatchKind.Exclude || rule.MatchKind == PseudoColumnMatchKind.All)
{
return true;
}
}
return false;
}
public static bool IsReservedSystemTable(string tableName)
{
// After a quick "sys_" check, this matches names beginning with any IsKnownSystemTable name or
// with sys_installtriallicense or sys_activatelicense, so "sys_tablesX" also counts.
if (!Utilities.StartsWithOption(tableName, "sys_", true))
{
return false;
}
return Utilities.StartsWithOption(tableName, "sys_catalogs", true) || Utilities.StartsWithOption(tableName, "sys_schemas", true) || Utilities.StartsWithOption(tableName, "sys_tables", true) || Utilities.StartsWithOption(tableName, "sys_views", true) || Utilities.StartsWithOption(tableName, "sys_tablesviews", true) || Utilities.StartsWithOption(tableName, "sys_tablecolumns", true) || Utilities.StartsWithOption(tableName, "sys_viewcolumns", true) || Utilities.StartsWithOption(tableName, "sys_procedures", true) || Utilities.StartsWithOption(tableName, "sys_procedureparameters", true) || Utilities.StartsWithOption(tableName, "sys_keycolumns", true) || Utilities.StartsWithOption(tableName, "sys_connection_props", true) || Utilities.StartsWithOption(tableName, "sys_connection_properties", true) || Utilities.StartsWithOption(tableName, "sys_sqlinfo", true) || Utilities.StartsWithOption(tableName, "sys_querystats", true) || Utilities.StartsWithOption(tableName, "sys_syncstatus", true) || Utilities.StartsWithOption(tableName, "sys_options", true) || Utilities.StartsWithOption(tableName, "sys_identity", true) || Utilities.StartsWithOption(tableName, "sys_indexes", true) || Utilities.StartsWithOption(tableName, "sys_call", true) || Utilities.StartsWithOption(tableName, "sys_sps", true) || Utilities.StartsWithOption(tableName, "sys_spparams", true) || Utilities.StartsWithOption(tableName, "sys_data", true) || Utilities.StartsWithOption(tableName, "sys_transaction", true) || Utilities.StartsWithOption(tableName, "sys_connect", true) || Utilities.StartsWithOption(tableName, "sys_disconnect", true) || Utilities.StartsWithOption(tableName, "sys_information", true) || Utilities.StartsWithOption(tableName, "sys_resultset_close", true) || Utilities.StartsWithOption(tableName, "sys_extensionColumns", true) || Utilities.StartsWithOption(tableName, "sys_installtriallicense", true) || Utilities.StartsWithOption(tableName, "sys_activatelicense", true);
}
public static bool IsKnownSystemTable(string tableName)
{
// Whole-name counterpart of IsReservedSystemTable, ignoring case and without the two license
// names.
return Utilities.EqualsIgnoreCase("sys_catalogs", tableName) || Utilities.EqualsIgnoreCase("sys_schemas", tableName) || Utilities.EqualsIgnoreCase("sys_tables", tableName) || Utilities.EqualsIgnoreCase("sys_views", tableName) || Utilities.EqualsIgnoreCase("sys_tablesviews", tableName) || Utilities.EqualsIgnoreCase("sys_tablecolumns", tableName) || Utilities.EqualsIgnoreCase("sys_viewcolumns", tableName) || Utilities.EqualsIgnoreCase("sys_procedures", tableName) || Utilities.EqualsIgnoreCase("sys_procedureparameters", tableName) || Utilities.EqualsIgnoreCase("sys_keycolumns", tableName) || Utilities.EqualsIgnoreCase("sys_connection_props", tableName) || Utilities.EqualsIgnoreCase("sys_connection_properties", tableName) || Utilities.EqualsIgnoreCase("sys_sqlinfo", tableName) || Utilities.EqualsIgnoreCase("sys_querystats", tableName) || Utilities.EqualsIgnoreCase("sys_syncstatus", tableName) || Utilities.EqualsIgnoreCase("sys_options", tableName) || Utilities.EqualsIgnoreCase("sys_identity", tableName) || Utilities.EqualsIgnoreCase("sys_indexes", tableName) || Utilities.EqualsIgnoreCase("sys_call", tableName) || Utilities.EqualsIgnoreCase("sys_sps", tableName) || Utilities.EqualsIgnoreCase("sys_spparams", tableName) || Utilities.EqualsIgnoreCase("sys_data", tableName) || Utilities.EqualsIgnoreCase("sys_transaction", tableName) || Utilities.EqualsIgnoreCase("sys_connect", tableName) || Utilities.EqualsIgnoreCase("sys_disconnect", tableName) || Utilities.EqualsIgnoreCase("sys_information", tableName) || Utilities.EqualsIgnoreCase("sys_resultset_close", tableName) || Utilities.EqualsIgnoreCase("sys_extensionColumns", tableName);
}
public static int[] ComputeColumnSizes(IDataConnection connection, int dataType, string columnSize, string scale, bool isKey)
{
int? defaultColumnSize, booleanColumnSize, defaultPrecision, defaultScale, timestampScale, maxPrecision, maxKeyColumnSize;
// A ConnectionBase supplies all seven limits from its settings object; any other connection has
// each limit read as a named property, which is null when unset.
if (connection is ConnectionBase)
{
defaultColumnSize = ((ConnectionBase)connection).GetSettings2().J;
booleanColumnSize = ((ConnectionBase)connection).GetSettings2().M;
defaultPrecision = ((ConnectionBase)connection).GetSettings2().l;
defaultScale = ((ConnectionBase)connection).GetSettings2().i;
timestampScale = ((ConnectionBase)connection).GetSettings2().s;
maxPrecision = ((ConnectionBase)connection).GetSettings2().F;
maxKeyColumnSize = ((ConnectionBase)connection).GetSettings2().Q;
}
else
{
defaultColumnSize = GetIntConnectionProperty(connection, "defaultcolumnsize");
booleanColumnSize = GetIntConnectionProperty(connection, "booleancolumnsize");
defaultPrecision = GetIntConnectionProperty(connection, "defaultdecimalprecision");
defaultScale = GetIntConnectionProperty(connection, "defaultdecimalscale");
timestampScale = GetIntConnectionProperty(connection, "defaulttimestampscale");
maxPrecision = GetIntConnectionProperty(connection, "maxprecision");
maxKeyColumnSize = GetIntConnectionProperty(connection, "MaxKeyColumnSize");
}
// Size, precision and scale start at -1 so the type branches can tell "not given" from a real
// value. The method returns them in that order.
int size = -1;
int precision = -1;
int numericScale = -1;
// An unparseable columnSize is ignored and size stays -1, letting the defaults apply.
if (!Utilities.IsNullOrEmpty(columnSize))
{
try
{
size = int.Parse(columnSize);
}
catch (Exception)
{
}
}
switch (dataType)
{
case 16:
// A non-positive string size takes the default column size when one is configured.
if (size <= 0)
{
if (defaultColumnSize.HasValue)
{
size = defaultColumnSize.Value;
}
}
numericScale = SchemaDefinitions.ClampScaleToType(dataType, numericScale);
size = SchemaDefinitions.ClampSize(dataType, size, numericScale);
precision = SchemaDefinitions.ClampScale(dataType, size);
// Keys, and referenced columns passed in as keys by BuildColumnsFromResult, are capped by the
// connection's MaxKeyColumnSize, else by the configured value with 255 as default; size 4000
// becomes 255 when nothing is set.
if (isKey)
{
int maxKeySize;
if (maxKeyColumnSize.HasValue)
{
maxKeySize = maxKeyColumnSize.Value;
}
else
{
maxKeySize = ProviderConfiguration.ConfigReader.GetConfigAsInteger(DbOptions.MaxKeyColumnSize, 255);
}
size = Math.Min(maxKeySize, size);
}
break;
case 3:
// Booleans take the configured boolean size whenever one is present, whatever columnSize said.
if (booleanColumnSize.HasValue)
{
size = booleanColumnSize.Value;
}
numericScale = SchemaDefinitions.ClampScaleToType(dataType, numericScale);
size = SchemaDefinitions.ClampSize(dataType, size, numericScale);
precision = SchemaDefinitions.ClampScale(dataType, size);
break;
case 2:
case 10:
case 11:
case 12:
numericScale = SchemaDefinitions.ClampScaleToType(dataType, numericScale);
size = SchemaDefinitions.ClampSize(dataType, size, numericScale);
precision = SchemaDefinitions.ClampScale(dataType, size);
break;
case 7:
case 8:
case 15:
// Decimals take the default precision as their precision, and also as their size when none was
// given. Scale text is parsed next, and a still-negative decimal scale takes the default scale.
if (7 == dataType)
{
if (defaultPrecision.HasValue)
{
precision = defaultPrecision.Value;
if (size <= 0)
{
size = defaultPrecision.Value;
}
}
}
if (!Utilities.IsNullOrEmpty(scale))
{
try
{
numericScale = int.Parse(scale);
}
catch (Exception)
{
}
}
if (7 == dataType)
{
if (numericScale < 0)
{
if (defaultScale.HasValue)
{
numericScale = defaultScale.Value;
}
}
}
numericScale = SchemaDefinitions.ClampScaleToType(dataType, numericScale);
size = SchemaDefinitions.ClampSize(dataType, size, numericScale);
// Precision is derived from size only when no default precision has set it.
if (precision < 0)
{
precision = SchemaDefinitions.ClampScale(dataType, size);
}
// A configured maximum lowers both size and precision, so precision 40 with a maximum of 38 gives
// 38 and 38.
if (maxPrecision.HasValue)
{
if (precision > maxPrecision.Value)
{
size = precision = maxPrecision.Value;
}
}
// A scale larger than size is pulled to size - 1, so size 10 and scale 12 give scale 9.
if (numericScale > size)
{
numericScale = size - 1;
}
break;
case 5:
case 6:
case 17:
if (!Utilities.IsNullOrEmpty(scale))
{
try
{
numericScale = int.Parse(scale);
}
catch (Exception)
{
}
}
// Datetime (6) and time (17) take the default timestamp scale when their scale is non-positive;
// date (5) keeps its parsed scale.
if (6 == dataType || 17 == dataType)
{
if (numericScale <= 0)
{
if (timestampScale.HasValue)
{
numericScale = timestampScale.Value;
}
}
}
numericScale = SchemaDefinitions.ClampScaleToType(dataType, numericScale);
size = SchemaDefinitions.ClampSize(dataType, size, numericScale);
precision = SchemaDefinitions.ClampScale(dataType, size);
if (numericScale > size)
{
numericScale = size - 1;
}
break;
case 1:
default:
numericScale = SchemaDefinitions.ClampScaleToType(dataType, numericScale);
size = SchemaDefinitions.ClampSize(dataType, size, numericScale);
precision = SchemaDefinitions.ClampScale(dataType, size);
break;
}
// For every type, precision ends no larger than size and scale no larger than precision, so size
// 5, precision 8 and scale 7 end as 5, 5, 5.
if (precision > size)
{
precision = size;
}
if (numericScale > precision)
{
numericScale = precision;
}
int[] sizes = new int[3];
sizes[0] = size;
sizes[1] = precision;
sizes[2] = numericScale;
return sizes;
}
public static ColumnInfoCollection BuildColumnsFromResult(ItemList<ResultRow> rows, ConnectionBase connection)
{
// OUTPUT and DATA rows become ordinary columns and INPUT rows become pseudo-columns. SUMMARY rows
// and rows of any other type are skipped and use no ordinal.
int ordinal = 0;
ColumnInfoCollection columns = new ColumnInfoCollection();
for (int i = 0; i < rows.CountItems(); i++)
{
ResultRow row = rows.GetItem(i);
bool isInput = false;
// The type is upper-cased, so the comparisons below ignore case.
string type = row.uT("info:type").ToUpper();
if (type.Equals("SUMMARY"))
{
continue;
}
if (!type.Equals("OUTPUT") && !type.Equals("DATA"))
{
if (!type.Equals("INPUT"))
{
continue;
}
isInput = true;
}
string name = row.uT("info:name");
string dataType = row.uT("info:datatype");
if (dataType == null || dataType.Equals(""))
{
dataType = "string";
}
string references = row.uT("info:references");
bool hasReferences = !Utilities.IsNullOrEmpty(references);
// The flags default to false, except nullability, which defaults to the opposite of isKey.
bool isKey = Utilities.ParseBoolStrict(row.uT("info:iskey"), false);
bool isReadOnly = Utilities.ParseBoolStrict(row.uT("info:isreadonly"), false);
bool isNullable = Utilities.ParseBoolStrict(row.uT("info:isnullable"), !isKey);
string description = row.uT("info:description");
if (description == null || description.Length <= 0)
{
description = name;
}
int typeCode = MapSqlTypeToCode(dataType);
// Referenced columns are sized as keys, so they share the key-length cap.
int[] sizes = ComputeColumnSizes(connection, typeCode, row.uT("info:columnsize"), row.uT("info:scale"), isKey || hasReferences);
int size = sizes[0];
int precision = sizes[1];
int numericScale = sizes[2];
// Upper-casing happens after sizing but before the name is stored in the column.
if (connection.IsUpperCaseIdentifiers())
{
name = name.ToUpper();
}
// Properties is a flat list of alternating names and values, and INPUT rows start it with
// IsPseudoColumn and true.
ItemList<string> properties = new ItemList<string>();
if (isInput)
{
properties.Add("IsPseudoColumn");
properties.Add("true");
}
string[] infoKeys = row.uH("info:*");
for (int k = 0; k < infoKeys.Length; k = k + 1)
{
int count = row.uF(infoKeys[k]);
string value;
// A key with several values is stored as one comma-joined string; values a and b give "a,b".
if (count > 1)
{
TextBuilder builder = new TextBuilder();
for (int j = 0; j < count; j = j + 1)
{
if (builder.B() > 0)
{
builder.uS(",");
}
builder.uS(row.TX(infoKeys[k], j));
}
value = builder.ToString();
}
else
{
value = row.uT(infoKeys[k]);
}
properties.Add(infoKeys[k]);
properties.Add(value);
}
// Keys under other: are appended as name and value pairs after the info: keys.
string[] otherKeys = row.uH("other:*");
for (int k = 0; k < otherKeys.Length; k = k + 1)
{
properties.Add(otherKeys[k]);
properties.Add(row.uT(otherKeys[k]));
}
string table = row.uT("other:table");
// An empty or "*" table is stored as an empty table name.
if (Utilities.IsNullOrEmpty(table) || Utilities.EqualsIgnoreCase("*", table))
{
table = "";
}
int binaryEncoding = GetBinaryEncoding(dataType);
// Only key columns carry isReadOnly into the key-read-only flag, matching the default used by
// BuildColumnInfo.
bool keyReadOnly = isKey ? isReadOnly : false;
// ordinal++ numbers only the kept rows, starting from 0 in row order.
columns.e(new ColumnInfo(ordinal++, "", "", table, name, typeCode, binaryEncoding, size, precision, numericScale, false, keyReadOnly, false, isNullable, isReadOnly, isKey, false, description, references, properties));
}
return columns;
}
private static int? GetIntConnectionProperty(IDataConnection connection, string name)
{
// Null or empty values give null, so the HasValue checks in ComputeColumnSizes keep their own
// fallbacks; other text is parsed with 0 as fallback.
string value = connection.GetConnectionProperty(name);
if (!Utilities.IsNullOrEmpty(value))
{
try
{
return Utilities.ParseIntOrDefault(value, 0);
}
catch (Exception)
{
}
}
return null;
}
}
}
