/*
 * Derives schema metadata for a SQL provider: maps type names to type codes and back, works out
 * length, precision and scale from text and from connection or provider settings, and builds
 * ColumnInfo and SpParameterInfo objects. ParseColumnInfos is the main path, passing each row's
 * type through GetDataTypeCode, GetColumnSizes and GetBinaryEncoding. Other helpers parse the
 * pseudo-column option into MetaItem lists, pick the .rsd resource that supplies column metadata,
 * recognize sys_ tables, and build key constraint names with a truncated, hashed fallback form.
 * The lazily filled knownTypeNames array is the only static state the methods write.
 */
namespace SqlFunctions {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using EvdeFen.Sql;
    using System.Linq;
    
    /// <summary>
    /// Has no instance members; every member is static, so callers use it purely as a set of
    /// functions.
    /// </summary>
    internal class SqlSchemaHelper {
        
        public static long UnixEpochTicks = 621355968000000000L;
        
        public static EvdeFen.Sql.ForeignKeyInfo[] ForeignKeys = new EvdeFen.Sql.ForeignKeyInfo[0];
        
        /// <summary>
        /// ParsePseudoColumns turns this array into the one-character string ";" and uses it to
        /// separate the name=value pairs of the option.
        /// </summary>
        public static char[] ConnectionStringSeparators = new char[] {
                ';'};
        
        /// <summary>
        /// Stays null until EnsureKnownTypeNames fills it on the first IsKnownTypeName call with a
        /// non-empty name.
        /// </summary>
        private static string[] knownTypeNames;
        
        /// <summary>
        /// Forwards to BuildColumnInfo with isGenerated false and no references or extensions, so
        /// here the string key-size cap applies only when isKey is true.
        /// </summary>
        public static EvdeFen.Sql.ColumnInfo CreateColumnInfo(string catalog, string schema, string table, string column, string sizeText, int ordinal, string typeName, bool isKey, bool isReadOnly, string nullableText, string description, string label, string scaleText, bool isLong, string autoIncrementText, bool isHidden) {
            EvdeFen.Sql.ColumnInfo info = BuildColumnInfo(catalog, schema, table, column, sizeText, ordinal, typeName, isKey, isReadOnly, nullableText, description, label, scaleText, isLong, autoIncrementText, isHidden, false, null, null);
            return info;
        }
        
        public static EvdeFen.Sql.ColumnInfo BuildColumnInfo(string catalog, string schema, string table, string column, string sizeText, int ordinal, string typeName, bool isKey, bool isReadOnly, string nullableText, string description, string label, string scaleText, bool isLong, string autoIncrementText, bool isHidden, bool isGenerated, string references, ColumnCollection extensions) {
            int typeCode = GetDataTypeCode(typeName);
            int encoding = GetBinaryEncoding(typeName);
            // The returned array is read by position: index 0 is the length, 1 the precision and 2
            // the scale.
            int[] lengths = SchemaDefinitions.GetDataLengths(typeCode, sizeText, scaleText);
            int length = lengths[0];
            int precision = lengths[1];
            int scale = lengths[2];
            // A column with references is sized like a key column in the check below, even when
            // isKey is false.
            bool hasReferences = !StringUtil.Xh(references);
            int maxKeySize;
            bool isNullable;
            bool isAutoIncrement;
            EvdeFen.Sql.ColumnInfo info;
            // By De Morgan this is (isKey || hasReferences) && typeCode == 16: only string columns
            // that are keys or carry references are capped.
            if (!((!isKey && !hasReferences) || !(16 == typeCode))) {
                // A positive MaxKeyColumnSize option caps the length alone; otherwise the cap is
                // 255 and precision is pulled down with it, so a length and precision of 4000 both
                // become 255.
                maxKeySize = ProviderSetup.OptionBuilder.GetConfigAsInteger(EvdeFen.Sql.DbOptions.MaxKeyColumnSize);
                if ((maxKeySize > 0)) {
                    length = System.Math.Min(maxKeySize, length);
                }
                else {
                    length = System.Math.Min(255, length);
                    if ((precision > length)) {
                        precision = length;
                    }
                }
            }
            // When no nullability text is given, key columns default to non-nullable and all
            // others to nullable.
            if ((nullableText != null)) {
                isNullable = ValueParser.ParseBool(nullableText);
            }
            else {
                isNullable = !isKey;
            }
            // Without explicit text, a column counts as auto-increment only when it is both a key
            // and read-only; every other combination gives false.
            if ((autoIncrementText != null)) {
                isAutoIncrement = StringUtil.su(autoIncrementText, false);
            }
            else {
                if ((!isKey || !isReadOnly)) {
                    isAutoIncrement = false;
                }
                else {
                    isAutoIncrement = true;
                }
            }
            // The table name fills both table slots and the column name both column slots; the
            // extensions collection is passed on as a Hashtable, and the null that
            // CreateColumnInfo supplies stays null through the cast.
            info = new EvdeFen.Sql.ColumnInfo(ordinal, catalog, schema, table, table, column, column, typeCode, encoding, length, precision, scale, isLong, isAutoIncrement, isHidden, isNullable, isReadOnly, isKey, isGenerated, description, references, ((System.Collections.Hashtable)(extensions)));
            return info;
        }
        
        public static string FormatColumnReference(EvdeFen.Sql.ColumnInfo column) {
            // The reference prefers aliases over real names, as decided in FormatBracketedName.
            string reference = FormatBracketedName(column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias());
            return reference;
        }
        
        public static string FormatBracketedName(string tableName, string tableAlias, string columnName, string columnAlias) {
            // The alias is used unless StringUtil.Xh reports on it; the same rule picks the column
            // alias over the column name.
            string table = (StringUtil.Xh(tableAlias) ? tableName : tableAlias);
            string column = (StringUtil.Xh(columnAlias) ? columnName : columnAlias);
            // The chosen table and column are handed to StringUtil.KM with the pattern
            // "[{0}][{1}]".
            string result = StringUtil.KM("[{0}][{1}]", table, column);
            return result;
        }
        
        public static EvdeFen.Sql.SpParameterInfo CreateSpParameterInfo(string catalog, string schema, string procedure, string parameter, string direction, bool isNullable, string typeName, string sizeText, string scaleText, string description, int ordinal, RecordList<string> extensions) {
            // Direction codes: IN or INPUT give 1, OUT or OUTPUT give 4, INOUT gives 2,
            // RESULT_COLUMN gives 6; a null or unmatched direction stays 0.
            int directionCode = 0;
            if ((direction != null)) {
                if ((StringUtil2.J(direction, "IN") || StringUtil2.J(direction, "INPUT"))) {
                    directionCode = 1;
                }
                else {
                    if ((StringUtil2.J(direction, "OUT") || StringUtil2.J(direction, "OUTPUT"))) {
                        directionCode = 4;
                    }
                    else {
                        if (StringUtil2.J(direction, "INOUT")) {
                            directionCode = 2;
                        }
                        else {
                            if (StringUtil2.J(direction, "RESULT_COLUMN")) {
                                directionCode = 6;
                            }
                            else {
                                directionCode = 0;
                            }
                        }
                    }
                }
            }
            // A parameter whose type name StringUtil.Xh reports on is typed as "string", so it
            // receives code 16.
            if (StringUtil.Xh(typeName)) {
                typeName = "string";
            }
            int typeCode = GetDataTypeCode(typeName);
            int[] lengths = SchemaDefinitions.GetDataLengths(typeCode, sizeText, scaleText);
            int length = lengths[0];
            int precision = lengths[1];
            int scale = lengths[2];
            int position = ordinal;
            // Only six of the nine slots are filled; String.Concat treats the three null entries
            // as empty. For catalog "C", schema "dbo", procedure "GetX" and parameter "id" the
            // full name is "[C][dbo][GetX][@id]", and a null catalog yields "[]" for that part.
            System.String[] nameParts = new System.String[9];
            nameParts[0] = ("[" + (catalog + "]"));
            nameParts[1] = ("[" + (schema + "]"));
            nameParts[2] = ("[" + (procedure + "]"));
            nameParts[3] = "[@";
            nameParts[4] = parameter;
            nameParts[5] = "]";
            // The ordinal becomes the position, and the SQL type name comes from
            // SchemaDefinitions.GetSqlTypeName for the derived code rather than from the caller's
            // typeName.
            EvdeFen.Sql.SpParameterInfo info = new EvdeFen.Sql.SpParameterInfo(position, System.String.Concat(nameParts), catalog, schema, procedure, parameter, directionCode, typeCode, length, precision, scale, true, isNullable, SchemaDefinitions.GetSqlTypeName(typeCode), description, extensions);
            return info;
        }
        
        /// <summary>
        /// Returns 0 for non-binary names and 1, 2 or 3 for the binary encodings; typeName must not
        /// be null, because its Length is read first.
        /// </summary>
        public static int GetBinaryEncoding(string typeName) {
            int length = typeName.Length;
            // Names of six characters or fewer return 0 at once, so plain "binary" gets 0 here;
            // GetDataTypeCode still maps it to 1 through its own match.
            if ((!(length <= 6) && StringUtil.l("binary", 0, typeName, 0, 6))) {
                // A name of exactly seven characters returns 1 without any suffix being read.
                if ((length <= 7)) {
                    return 1;
                }
                // The text StringUtil2.d returns for position 7 is upper-cased and compared with
                // RAW, STREAM and BASE64, giving 2, 3 and 1.
                string suffix = StringUtil2.d(typeName, 7).ToUpper();
                if (suffix.Equals("RAW")) {
                    return 2;
                }
                if (suffix.Equals("STREAM")) {
                    return 3;
                }
                if (suffix.Equals("BASE64")) {
                    return 1;
                }
                // Any other suffix falls back to 1, the same as BASE64.
                return 1;
            }
            return 0;
        }
        
        /// <summary>
        /// Null maps to 13; other names are matched one group at a time through StringUtil2.J, and
        /// a name no group accepts is handed to GetBinaryEncoding before the string default.
        /// </summary>
        public static int GetDataTypeCode(string typeName) {
            if ((typeName == null)) {
                return 13;
            }
            // An "xs:" or "System." prefix is passed to StringUtil2.d with its length, 3 or 7,
            // before matching; only the "System." path is also lower-cased.
            if (typeName.StartsWith("xs:")) {
                typeName = StringUtil2.d(typeName, 3);
            }
            else {
                if (typeName.StartsWith("System.")) {
                    typeName = StringUtil2.d(typeName, 7).ToLower();
                }
            }
            if (StringUtil2.J(typeName, "string")) {
                return 16;
            }
            if ((StringUtil2.J(typeName, "int") || StringUtil2.J(typeName, "integer") ? true : StringUtil2.J(typeName, "int32"))) {
                return 11;
            }
            if ((StringUtil2.J(typeName, "long") || StringUtil2.J(typeName, "int64") ? true : StringUtil2.J(typeName, "bigint"))) {
                return 12;
            }
            if ((StringUtil2.J(typeName, "short") || StringUtil2.J(typeName, "int16") ? true : StringUtil2.J(typeName, "smallint"))) {
                return 10;
            }
            if (StringUtil2.J(typeName, "tinyint")) {
                return 2;
            }
            if ((StringUtil2.J(typeName, "bool") || StringUtil2.J(typeName, "boolean"))) {
                return 3;
            }
            if ((StringUtil2.J(typeName, "float") || StringUtil2.J(typeName, "real"))) {
                return 15;
            }
            if (StringUtil2.J(typeName, "double")) {
                return 8;
            }
            if ((StringUtil2.J(typeName, "decimal") || StringUtil2.J(typeName, "numeric"))) {
                return 7;
            }
            if ((StringUtil2.J(typeName, "datetime") || StringUtil2.J(typeName, "timestamp"))) {
                return 6;
            }
            if (StringUtil2.J(typeName, "date")) {
                return 5;
            }
            if ((StringUtil2.J(typeName, "time") || StringUtil2.J(typeName, "timespan"))) {
                return 17;
            }
            if (StringUtil2.J(typeName, "binary")) {
                return 1;
            }
            if (StringUtil2.J(typeName, "varbinary")) {
                return 1;
            }
            if (StringUtil2.J(typeName, "longvarbinary")) {
                return 1;
            }
            if (StringUtil2.J(typeName, "uuid")) {
                return 9;
            }
            // -99 and the 13 used for null have no case in GetDataTypeName, so both map back to
            // "string".
            if (StringUtil2.J(typeName, "DATA_TYPE_NOT_SPECIFIED")) {
                return -99;
            }
            // By this point typeName is known to be non-null, so GetBinaryEncoding can read its
            // length; a positive encoding maps the name to 1, and any other unmatched name becomes
            // a string column (16).
            int encoding = GetBinaryEncoding(typeName);
            if ((encoding > 0)) {
                return 1;
            }
            return 16;
        }
        
        /// <summary>
        /// Reverses GetDataTypeCode but collapses synonyms: codes from "integer" and "int32" come
        /// back as "int", and "varbinary" or "longvarbinary" come back as "binary". Codes without a
        /// case, such as 13 and -99, give "string".
        /// </summary>
        public static string GetDataTypeName(int typeCode) {
            int code = typeCode;
            if ((code == 16)) {
                return "string";
            }
            if ((code == 11)) {
                return "int";
            }
            if ((code == 12)) {
                return "long";
            }
            if ((code == 10)) {
                return "short";
            }
            if ((code == 2)) {
                return "tinyint";
            }
            if ((code == 3)) {
                return "bool";
            }
            if ((code == 15)) {
                return "float";
            }
            if ((code == 8)) {
                return "double";
            }
            if ((code == 7)) {
                return "decimal";
            }
            if ((code == 6)) {
                return "datetime";
            }
            if ((code == 5)) {
                return "date";
            }
            if ((code == 17)) {
                return "time";
            }
            if ((code == 1)) {
                return "binary";
            }
            if ((code == 9)) {
                return "uuid";
            }
            return "string";
        }
        
        /// <summary>
        /// Returns false when StringUtil.Xh reports on the name; otherwise each known name is
        /// tested against it with StringUtil.sx.
        /// </summary>
        public static bool IsKnownTypeName(string typeName) {
            if (!StringUtil.Xh(typeName)) {
                // The list holds only bare names, so "xs:" or "System." forms and
                // DATA_TYPE_NOT_SPECIFIED, which GetDataTypeCode handles, are not reported as
                // known here.
                EnsureKnownTypeNames();
                string[] names = knownTypeNames;
                for (int index = 0; (index < names.Length); index = (index + 1)) {
                    string name = names[index];
                    if (StringUtil.sx(name, typeName)) {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }
        
        /// <summary>
        /// The whole array is assigned in one step, so readers never see a half-built list;
        /// concurrent first calls may each build one, and both hold the same 26 names.
        /// </summary>
        private static void EnsureKnownTypeNames() {
            if ((knownTypeNames == null)) {
                knownTypeNames = new System.String[] {
                        "string",
                        "tinyint",
                        "int",
                        "integer",
                        "int32",
                        "long",
                        "int64",
                        "bigint",
                        "short",
                        "int16",
                        "bool",
                        "boolean",
                        "float",
                        "real",
                        "double",
                        "decimal",
                        "numeric",
                        "datetime",
                        "timestamp",
                        "date",
                        "time",
                        "timespan",
                        "binary",
                        "varbinary",
                        "longvarbinary",
                        "uuid"};
            }
        }
        
        /// <summary>
        /// Codes 7 and 8 get a scale of 6; every other code, including 15, gets 0.
        /// </summary>
        public static int GetTypeScale(int typeCode) {
            if ((typeCode == 7 || typeCode == 8)) {
                return 6;
            }
            return 0;
        }
        
        /// <summary>
        /// Checks the cache, deleted and temp predicates in that order and passes 0 and the length
        /// reduced by the matching suffix's length (6 for "#Cache", 8 for "#Deleted", 5 for
        /// "#Temp") to StringUtil2.U; other names come back unchanged.
        /// </summary>
        public static string StripInternalTableSuffix(string table) {
            if (EvdeFen.Sql.SqlUtilities.IsCacheTable(table)) {
                return StringUtil2.U(table, 0, (table.Length - "#Cache".Length));
            }
            else {
                if (EvdeFen.Sql.SqlUtilities.IsDeletedTable(table)) {
                    return StringUtil2.U(table, 0, (table.Length - "#Deleted".Length));
                }
                else {
                    if (EvdeFen.Sql.SqlUtilities.IsTempTable(table)) {
                        return StringUtil2.U(table, 0, (table.Length - "#Temp".Length));
                    }
                    else {
                        return table;
                    }
                }
            }
        }
        
        /// <summary>
        /// Keeps, rather than drops, every parsed item whose Value (the left side of its pair)
        /// matches table through StringUtil.sx or is exactly "*"; a parse error in the option
        /// propagates from ParsePseudoColumns.
        /// </summary>
        public static RecordList<MetaItem> ExcludeColumnsNamed(string pseudoColumns, string table) {
            RecordList<MetaItem> all = ParsePseudoColumns(pseudoColumns);
            RecordList<MetaItem> result = new RecordList<MetaItem>();
            ItemEnumerator<MetaItem> enumerator = all.CreateEnumerator();
            // The enumerator is disposed in finally, as foreach would do, even when an item's
            // Value throws.
            try {
                while (enumerator.MoveNext()) {
                    MetaItem item = enumerator.Current;
                    if ((StringUtil.sx(table, item.Value) || item.Value.Equals("*"))) {
                        result.Add(item);
                    }
                }
            }
            finally {
                if ((enumerator != null)) {
                    ((System.IDisposable)(enumerator)).Dispose();
                }
            }
            return result;
        }
        
        /// <summary>
        /// Returns an empty list when StringUtil.Xh reports on the option. Each pair's left side is
        /// stored in Value and each comma-separated entry on its right side becomes one item.
        /// </summary>
        public static RecordList<MetaItem> ParsePseudoColumns(string pseudoColumns) {
            RecordList<MetaItem> result = new RecordList<MetaItem>();
            if (!StringUtil.Xh(pseudoColumns)) {
                string[] pairs = StringUtil.oV(pseudoColumns, true, new System.String(ConnectionStringSeparators));
                for (int pairIndex = 0; (pairIndex < pairs.Length); pairIndex = (pairIndex + 1)) {
                    string pair = pairs[pairIndex];
                    string[] parts = StringUtil2.v(pair, "=");
                    // A single malformed pair makes the whole call throw the
                    // ConnectionStringException built by ErrorFactory.o, so no partial list is
                    // returned.
                    if ((parts.Length != 2)) {
                        throw ErrorFactory.o("ConnectionStringException", "Invalid value for Pseudo Columns connection option [{0}]. Expected \'name=value\' pairs.", pseudoColumns);
                    }
                    // A "*" left side adds the wildcard item and returns at once: items from
                    // earlier pairs stay, later pairs are never read.
                    if (parts[0].Equals("*")) {
                        MetaItem wildcard = new MetaItem();
                        wildcard.Name = "*";
                        wildcard.Detail = MetaDetail.All;
                        wildcard.Value = "*";
                        result.Add(wildcard);
                        return result;
                    }
                    string[] values = StringUtil.KI(parts[1], ',');
                    for (int valueIndex = 0; (valueIndex < values.Length); valueIndex = (valueIndex + 1)) {
                        string value = values[valueIndex];
                        MetaDetail kind;
                        // Only an entry of exactly "*" is All; any entry holding a hyphen anywhere
                        // is Excluded.
                        if (value.Equals("*")) {
                            kind = MetaDetail.All;
                        }
                        else {
                            if (value.Contains("-")) {
                                kind = MetaDetail.Excluded;
                            }
                            else {
                                kind = MetaDetail.Normal;
                            }
                        }
                        MetaItem item = new MetaItem();
                        // All hyphens are removed from the name, so "-Secret" gives Name "Secret"
                        // with Detail Excluded, and a lone "-" gives an empty name.
                        item.Name = value.IndexOf('-') > -1 ? value.Replace("-", "") : value;
                        item.Detail = kind;
                        item.Value = parts[0];
                        result.Add(item);
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Decides in a fixed order: deleted tables use the data file; then a table's own .rsd;
        /// then the shared sys_tablecolumns.rsd; then sys_data.rsd; and TableFile is the fallback
        /// even when nothing was found.
        /// </summary>
        public static FileStatus GetColumnMetadataSource(string location, SchemaRegistry registry, string table) {
            if ((((table != null) 
                        && (table.Length > 0)) && EvdeFen.Sql.SqlUtilities.IsDeletedTable(table))) {
                return FileStatus.DataFile;
            }
            string columnsFile = "sys_tablecolumns.rsd";
            string columnsPath = StringUtil.h(location, columnsFile);
            if ((((table != null) 
                        && (table.Length > 0)) 
                        && (table != null))) {
                // The per-table resource name is the table name plus ".rsd", checked both as a
                // path through StringUtil.b and as a registry resource.
                string tableFile = (table + ".rsd");
                string tablePath = "";
                // An exception from StringUtil.h is swallowed, leaving tablePath empty so the
                // Length test below skips straight to the shared-file checks.
                try {
                    tablePath = StringUtil.h(location, tableFile);
                }
                catch (System.Exception) {
                }
                if (((tablePath.Length > 0) 
                            && (StringUtil.b(tablePath) || registry.HasResource(tableFile)))) {
                    return FileStatus.TableFile;
                }
            }
            // Without a usable location only the registry is consulted for the columns file;
            // HasSysDataFile applies the same rule to sys_data.rsd.
            if (!StringUtil.Xh(location)) {
                if ((StringUtil.b(columnsPath) || registry.HasResource(columnsFile))) {
                    return FileStatus.ColumnsFile;
                }
                if (HasSysDataFile(location, registry)) {
                    return FileStatus.DataFile;
                }
                // Returns TableFile when no metadata file is found, for an empty or null table as
                // well.
                return FileStatus.TableFile;
            }
            else {
                if (registry.HasResource(columnsFile)) {
                    return FileStatus.ColumnsFile;
                }
                if (HasSysDataFile(location, registry)) {
                    return FileStatus.DataFile;
                }
                return FileStatus.TableFile;
            }
        }
        
        public static bool HasSysDataFile(string location, SchemaRegistry registry) {
            string dataFile = "sys_data.rsd";
            // The path is built before the location test, so StringUtil.h runs even for an empty
            // location; StringUtil.b on it counts only when StringUtil.Xh does not report on
            // location.
            string dataPath = StringUtil.h(location, dataFile);
            if ((!StringUtil.Xh(location) && StringUtil.b(dataPath))) {
                return true;
            }
            if (registry.HasResource(dataFile)) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Returns true on the first item whose Name matches through StringUtil.sx, and also for
        /// any item marked Excluded or All, so a list holding one of those answers true for every
        /// name; an empty list gives false.
        /// </summary>
        public static bool HasPseudoColumnNamed(RecordList<MetaItem> items, string name) {
            MetaItem item;
            ItemEnumerator<MetaItem> enumerator = items.CreateEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    item = enumerator.Current;
                    if ((StringUtil.sx(item.Name, name) || item.Detail == MetaDetail.Excluded || item.Detail == MetaDetail.All)) {
                        return true;
                    }
                }
            }
            finally {
                if ((enumerator != null)) {
                    ((System.IDisposable)(enumerator)).Dispose();
                }
            }
            return false;
        }
        
        /// <summary>
        /// Tests the "sys_" prefix first through StringUtil.Q, then each of 29 reserved names,
        /// including the two license entries that IsSystemTableName lacks.
        /// </summary>
        public static bool IsReservedSystemTable(string table) {
            if (StringUtil.Q(table, "sys_", true)) {
                return (StringUtil.Q(table, "sys_catalogs", true) || StringUtil.Q(table, "sys_schemas", true) || StringUtil.Q(table, "sys_tables", true) || StringUtil.Q(table, "sys_tablecolumns", true) || StringUtil.Q(table, "sys_procedures", true) || StringUtil.Q(table, "sys_procedureparameters", true) || StringUtil.Q(table, "sys_keycolumns", true) || StringUtil.Q(table, "sys_foreignkeys", true) || StringUtil.Q(table, "sys_connection_props", true) || StringUtil.Q(table, "sys_connection_properties", true) || StringUtil.Q(table, "sys_sqlinfo", true) || StringUtil.Q(table, "sys_querystats", true) || StringUtil.Q(table, "sys_syncstatus", true) || StringUtil.Q(table, "sys_options", true) || StringUtil.Q(table, "sys_identity", true) || StringUtil.Q(table, "sys_indexes", true) || StringUtil.Q(table, "sys_call", true) || StringUtil.Q(table, "sys_sps", true) || StringUtil.Q(table, "sys_spparams", true) || StringUtil.Q(table, "sys_data", true) || StringUtil.Q(table, "sys_transaction", true) || StringUtil.Q(table, "sys_connect", true) || StringUtil.Q(table, "sys_disconnect", true) || StringUtil.Q(table, "sys_information", true) || StringUtil.Q(table, "sys_tableTypes", true) || StringUtil.Q(table, "sys_resultset_close", true) || StringUtil.Q(table, "sys_extensionColumns", true) || StringUtil.Q(table, "sys_installtriallicense", true) || StringUtil.Q(table, "sys_activatelicense", true));
            }
            return false;
        }
        
        public static bool IsSystemTableName(string table) {
            // Uses StringUtil.sx against 27 names with no prefix test, omitting
            // sys_installtriallicense and sys_activatelicense.
            return (StringUtil.sx("sys_catalogs", table) || StringUtil.sx("sys_schemas", table) || StringUtil.sx("sys_tables", table) || StringUtil.sx("sys_tablecolumns", table) || StringUtil.sx("sys_procedures", table) || StringUtil.sx("sys_procedureparameters", table) || StringUtil.sx("sys_keycolumns", table) || StringUtil.sx("sys_foreignkeys", table) || StringUtil.sx("sys_connection_props", table) || StringUtil.sx("sys_connection_properties", table) || StringUtil.sx("sys_sqlinfo", table) || StringUtil.sx("sys_querystats", table) || StringUtil.sx("sys_syncstatus", table) || StringUtil.sx("sys_options", table) || StringUtil.sx("sys_identity", table) || StringUtil.sx("sys_indexes", table) || StringUtil.sx("sys_call", table) || StringUtil.sx("sys_sps", table) || StringUtil.sx("sys_spparams", table) || StringUtil.sx("sys_data", table) || StringUtil.sx("sys_transaction", table) || StringUtil.sx("sys_connect", table) || StringUtil.sx("sys_disconnect", table) || StringUtil.sx("sys_information", table) || StringUtil.sx("sys_tableTypes", table) || StringUtil.sx("sys_resultset_close", table) || StringUtil.sx("sys_extensionColumns", table));
        }
        
        /// <summary>
        /// Returns [length, precision, scale] for a type code, filling gaps from connection
        /// settings; -1 marks a value not yet set.
        /// </summary>
        public static int[] GetColumnSizes(EvdeFen.Sql.IDataConnection connection, int typeCode, string sizeText, string precisionText, string scaleText, bool isKeyColumn) {
            int? defaultColumnSize = null;
            int? booleanColumnSize = null;
            int? dateTimeColumnSize = null;
            int? dateColumnSize = null;
            int? timeColumnSize = null;
            int? decimalPrecision = null;
            int? decimalScale = null;
            int? timestampScale = null;
            int? maxPrecision = null;
            int? maxKeyColumnSize = null;
            // A DataConnection supplies the ten settings from the object ut() returns; any other
            // connection is read by property name, where a missing or unparsable value leaves the
            // setting null.
            if ((connection is DataConnection)) {
                defaultColumnSize = ((DataConnection)(connection)).ut().O;
                booleanColumnSize = ((DataConnection)(connection)).ut().c;
                dateTimeColumnSize = ((DataConnection)(connection)).ut().awt;
                dateColumnSize = ((DataConnection)(connection)).ut().s;
                timeColumnSize = ((DataConnection)(connection)).ut().X;
                decimalPrecision = ((DataConnection)(connection)).ut().J;
                decimalScale = ((DataConnection)(connection)).ut().D;
                timestampScale = ((DataConnection)(connection)).ut().k;
                maxPrecision = ((DataConnection)(connection)).ut().R;
                maxKeyColumnSize = ((DataConnection)(connection)).ut().W;
            }
            else {
                defaultColumnSize = GetIntProperty(connection, "defaultcolumnsize");
                booleanColumnSize = GetIntProperty(connection, "booleancolumnsize");
                dateTimeColumnSize = GetIntProperty(connection, "datetimecolumnsize");
                dateColumnSize = GetIntProperty(connection, "datecolumnsize");
                timeColumnSize = GetIntProperty(connection, "timecolumnsize");
                decimalPrecision = GetIntProperty(connection, "defaultdecimalprecision");
                decimalScale = GetIntProperty(connection, "defaultdecimalscale");
                timestampScale = GetIntProperty(connection, "defaulttimestampscale");
                maxPrecision = GetIntProperty(connection, "maxprecision");
                maxKeyColumnSize = GetIntProperty(connection, "MaxKeyColumnSize");
            }
            int length = -1;
            int precision = -1;
            int scale = -1;
            // An unparsable size is ignored and length stays -1, so the defaults below take over.
            if (!StringUtil.Xh(sizeText)) {
                try {
                    length = int.Parse(sizeText);
                }
                catch (System.Exception) {
                }
            }
            int code = typeCode;
            if ((code == 16)) {
                // A string column without a positive size takes the default column size when one
                // is configured.
                if ((length <= 0)) {
                    if (defaultColumnSize.HasValue) {
                        length = defaultColumnSize.Value;
                    }
                }
                scale = SchemaDefinitions.GetDefaultScale(typeCode, scale);
                length = SchemaDefinitions.ClampLength(typeCode, length, scale);
                precision = SchemaDefinitions.ClampDefaultSize(typeCode, length);
                // The key cap comes after precision was derived, so precision can exceed the new
                // length until the final clamp lowers it; without a configured size the option is
                // read with 255 as its default, so 4000 becomes 255.
                if (isKeyColumn) {
                    int maxKeySize;
                    if (maxKeyColumnSize.HasValue) {
                        maxKeySize = maxKeyColumnSize.Value;
                    }
                    else {
                        maxKeySize = ProviderSetup.OptionBuilder.GetConfigAsInteger(EvdeFen.Sql.DbOptions.MaxKeyColumnSize, 255);
                    }
                    length = System.Math.Min(maxKeySize, length);
                }
            }
            else {
                // A configured boolean size replaces any parsed size.
                if ((code == 3)) {
                    if (booleanColumnSize.HasValue) {
                        length = booleanColumnSize.Value;
                    }
                    scale = SchemaDefinitions.GetDefaultScale(typeCode, scale);
                    length = SchemaDefinitions.ClampLength(typeCode, length, scale);
                    precision = SchemaDefinitions.ClampDefaultSize(typeCode, length);
                }
                else {
                    if ((code == 2 || code == 10 || code == 11 || code == 12)) {
                        scale = SchemaDefinitions.GetDefaultScale(typeCode, scale);
                        length = SchemaDefinitions.ClampLength(typeCode, length, scale);
                        precision = SchemaDefinitions.ClampDefaultSize(typeCode, length);
                    }
                    else {
                        if ((code == 7 || code == 8 || code == 15)) {
                            // For decimal, a configured default precision sets precision and, when
                            // no positive size was given, the length too: 18 gives precision 18
                            // and length 18.
                            if ((7 == typeCode)) {
                                if (decimalPrecision.HasValue) {
                                    precision = decimalPrecision.Value;
                                    if ((length <= 0)) {
                                        length = decimalPrecision.Value;
                                    }
                                }
                            }
                            // Explicit precision and scale text override the defaults; text that
                            // fails to parse leaves the earlier values in place.
                            if (!StringUtil.Xh(precisionText)) {
                                try {
                                    precision = int.Parse(precisionText);
                                }
                                catch (System.Exception) {
                                }
                            }
                            if (!StringUtil.Xh(scaleText)) {
                                try {
                                    scale = int.Parse(scaleText);
                                }
                                catch (System.Exception) {
                                }
                            }
                            // The default decimal scale applies only when no scale was parsed,
                            // that is while scale is still negative.
                            if ((7 == typeCode)) {
                                if ((scale < 0)) {
                                    if (decimalScale.HasValue) {
                                        scale = decimalScale.Value;
                                    }
                                }
                            }
                            scale = SchemaDefinitions.GetDefaultScale(typeCode, scale);
                            length = SchemaDefinitions.ClampLength(typeCode, length, scale);
                            // Derived precision is used only when none was configured or given.
                            if ((precision < 0)) {
                                precision = SchemaDefinitions.ClampDefaultSize(typeCode, length);
                            }
                            // A precision above the configured maximum resets length and precision
                            // to that maximum together: 38 against a maximum of 10 leaves both at
                            // 10.
                            if (maxPrecision.HasValue) {
                                if ((precision > maxPrecision.Value)) {
                                    length = precision = maxPrecision.Value;
                                }
                            }
                            // A scale that still exceeds the length is set one below it, so 12
                            // against a length of 10 becomes 9.
                            if ((scale > length)) {
                                scale = (length - 1);
                            }
                        }
                        else {
                            if ((code == 5 || code == 6 || code == 17)) {
                                // Only one size setting applies per date/time code: 17 uses the
                                // time size, 6 the datetime size and 5 the date size.
                                if ((timeColumnSize.HasValue && 17 == typeCode)) {
                                    length = timeColumnSize.Value;
                                }
                                else {
                                    if ((dateTimeColumnSize.HasValue && 6 == typeCode)) {
                                        length = dateTimeColumnSize.Value;
                                    }
                                    else {
                                        if ((dateColumnSize.HasValue && 5 == typeCode)) {
                                            length = dateColumnSize.Value;
                                        }
                                    }
                                }
                                if (!StringUtil.Xh(scaleText)) {
                                    try {
                                        scale = int.Parse(scaleText);
                                    }
                                    catch (System.Exception) {
                                    }
                                }
                                // Datetime and time columns with no positive scale take the
                                // default timestamp scale when one is configured.
                                if ((6 == typeCode || 17 == typeCode)) {
                                    if ((scale <= 0)) {
                                        if (timestampScale.HasValue) {
                                            scale = timestampScale.Value;
                                        }
                                    }
                                }
                                scale = SchemaDefinitions.GetDefaultScale(typeCode, scale);
                                length = SchemaDefinitions.ClampLength(typeCode, length, scale);
                                precision = SchemaDefinitions.ClampDefaultSize(typeCode, length);
                                if ((scale > length)) {
                                    scale = (length - 1);
                                }
                            }
                            else {
                                if ((code == 1)) {
                                    scale = SchemaDefinitions.GetDefaultScale(typeCode, scale);
                                    length = SchemaDefinitions.ClampLength(typeCode, length, scale);
                                    precision = SchemaDefinitions.ClampDefaultSize(typeCode, length);
                                }
                                else {
                                    scale = SchemaDefinitions.GetDefaultScale(typeCode, scale);
                                    length = SchemaDefinitions.ClampLength(typeCode, length, scale);
                                    precision = SchemaDefinitions.ClampDefaultSize(typeCode, length);
                                }
                            }
                        }
                    }
                }
            }
            // These final clamps keep precision no larger than length and scale no larger than
            // precision for every branch.
            if ((precision > length)) {
                precision = length;
            }
            if ((scale > precision)) {
                scale = precision;
            }
            return new int[] {
                    length,
                    precision,
                    scale};
        }
        
        /// <summary>
        /// Builds one column for each row whose info:type is OUTPUT, DATA or INPUT; info:type must
        /// be present, because it is upper-cased before any test.
        /// </summary>
        public static ColumnInfoCollection ParseColumnInfos(RecordList<IValueNode> rows, DataConnection connection) {
            int ordinal = 0;
            ColumnInfoCollection columns = new ColumnInfoCollection();
            for (int rowIndex = 0; (rowIndex < rows.CountItems()); rowIndex = (rowIndex + 1)) {
                IValueNode row = rows.GetAt(rowIndex);
                bool isPseudo = false;
                string kind = row.GetValue("info:type").ToUpper();
                if (kind.Equals("SUMMARY")) {
                    // SUMMARY rows and rows of any unlisted type are skipped and consume no
                    // ordinal.
                    continue;
                }
                if ((!kind.Equals("OUTPUT") && !kind.Equals("DATA"))) {
                    if (!kind.Equals("INPUT")) {
                        continue;
                    }
                    // INPUT rows are kept as pseudo-columns and flagged through an IsPseudoColumn
                    // extension.
                    isPseudo = true;
                }
                string name = row.GetValue("info:name");
                string typeName = row.GetValue("info:datatype");
                if ((typeName == null || typeName.Equals(""))) {
                    typeName = "string";
                }
                string references = row.GetValue("info:references");
                bool hasReferences = !StringUtil.Xh(references);
                // Nullability defaults to the opposite of the key flag when info:isnullable is not
                // given.
                bool isKey = StringUtil.su(row.GetValue("info:iskey"), false);
                bool isReadOnly = StringUtil.su(row.GetValue("info:isreadonly"), false);
                bool isNullable = StringUtil.su(row.GetValue("info:isnullable"), !isKey);
                string description = row.GetValue("info:description");
                // A column without a description uses its name as the description.
                if ((description == null || description.Length <= 0)) {
                    description = name;
                }
                int typeCode = GetDataTypeCode(typeName);
                // Referencing columns are sized as key columns, so the string key-size cap also
                // applies to them.
                int[] sizes = GetColumnSizes(connection, typeCode, row.GetValue("info:columnsize"), row.GetValue("info:precision"), row.GetValue("info:scale"), (isKey ? true : hasReferences));
                int length = sizes[0];
                int precision = sizes[1];
                int scale = sizes[2];
                // Upper-casing happens after sizing and before the column is built, so only the
                // stored name changes.
                if (connection.IsUpperCaseIdentifiers()) {
                    name = name.ToUpper();
                }
                // The extension list alternates keys and values: IsPseudoColumn first when
                // flagged, then each info:* key, then each other:* key.
                RecordList<string> extensions = new RecordList<string>();
                if (isPseudo) {
                    extensions.Add("IsPseudoColumn");
                    extensions.Add("true");
                }
                string[] infoKeys = row.GetValueArray("info:*");
                for (int keyIndex = 0; (keyIndex < infoKeys.Length); keyIndex = (keyIndex + 1)) {
                    int valueCount;
                    string value;
                    // A key with at most one value is read directly; several values are joined,
                    // with "," added before each value once builder.U() is above zero.
                    if ((1 >= (valueCount = row.GetValueCount(infoKeys[keyIndex])))) {
                        value = row.GetValue(infoKeys[keyIndex]);
                    }
                    else {
                        SqlTextBuilder builder = new SqlTextBuilder();
                        for (int valueIndex = 0; (valueIndex < valueCount); valueIndex = (valueIndex + 1)) {
                            if ((builder.U() > 0)) {
                                builder.Ym(",");
                            }
                            builder.Ym(row.GetIndexedValue(infoKeys[keyIndex], valueIndex));
                        }
                        value = builder.ToString();
                    }
                    extensions.Add(infoKeys[keyIndex]);
                    extensions.Add(value);
                }
                string[] otherKeys = row.GetValueArray("other:*");
                for (int keyIndex = 0; (keyIndex < otherKeys.Length); keyIndex = (keyIndex + 1)) {
                    extensions.Add(otherKeys[keyIndex]);
                    extensions.Add(row.GetValue(otherKeys[keyIndex]));
                }
                string table = row.GetValue("other:table");
                // A table that StringUtil.Xh reports on, or that matches "*", is stored as an
                // empty string.
                if ((StringUtil.Xh(table) || StringUtil.sx("*", table))) {
                    table = "";
                }
                int encoding = GetBinaryEncoding(typeName);
                // A column counts as auto-increment only when it is both a key and read-only.
                bool isAutoIncrement = (!isKey ? false : isReadOnly);
                // Ordinals count only kept rows: for rows SUMMARY, OUTPUT and INPUT the two
                // columns get 0 and 1. Catalog and schema are always empty here.
                columns.b(new EvdeFen.Sql.ColumnInfo(ordinal++, "", "", table, name, typeCode, encoding, length, precision, scale, false, isAutoIncrement, false, isNullable, isReadOnly, isKey, false, description, references, ((System.Collections.Generic.IList<string>)(extensions))));
            }
            return columns;
        }
        
        /// <summary>
        /// Longer names keep a leading part and gain "_" plus the original length: a 20-character
        /// name with limit 12 gets suffix "_20", and 9 is passed as the count to StringUtil2.U.
        /// maxLength must exceed the suffix length, or that count goes negative.
        /// </summary>
        private static string TruncateName(string value, int maxLength) {
            if ((value.Length <= maxLength)) {
                return value;
            }
            string suffix = ("_" + value.Length);
            string result = (StringUtil2.U(value, 0, (maxLength - suffix.Length)) + suffix);
            return result;
        }
        
        /// <summary>
        /// Rolling hash with multiplier 31; the short cast after each step wraps the value to 16
        /// bits in the default unchecked context. For "AB": 0*31+65 = 65, then 65*31+66 = 2081.
        /// </summary>
        private static string ComputeNameHash(string value) {
            short hash = 0;
            for (int index = 0; (index < value.Length); index = (index + 1)) {
                hash = ((short)((hash * 31) + value[index]));
            }
            // The hash is widened to int, so a wrapped negative value stays negative when passed
            // to StringUtil.oH.
            string result = StringUtil.oH(((int)(hash)), 2, true);
            return result;
        }
        
        /// <summary>
        /// The full form for table Orders, column CustomerId, referencing Customers.Id with neither
        /// multi-catalog nor multi-schema support is "FK_Orders_CustomerId_REF_Customers_Id".
        /// </summary>
        public static string BuildForeignKeyName(EvdeFen.Sql.ColumnInfo column, string refCatalog, string refSchema, string refTable, string refColumn) {
            SqlTextBuilder fullName = new SqlTextBuilder();
            fullName.Ym("FK");
            // Catalog and schema parts are added only when the provider option allows several of
            // them and the value is not one StringUtil.Xh reports on; the same test governs the
            // referenced side.
            if ((ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) && !StringUtil.Xh(column.GetCatalogName()))) {
                fullName.Ym("_").Ym(column.GetCatalogName());
            }
            if ((ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) && !StringUtil.Xh(column.GetSchemaName()))) {
                fullName.Ym("_").Ym(column.GetSchemaName());
            }
            fullName.Ym("_").Ym(column.GetTableName());
            fullName.Ym("_").Ym(column.GetColumnName());
            fullName.Ym("_REF");
            if ((ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) && !StringUtil.Xh(refCatalog))) {
                fullName.Ym("_").Ym(refCatalog);
            }
            if ((ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) && !StringUtil.Xh(refSchema))) {
                fullName.Ym("_").Ym(refSchema);
            }
            fullName.Ym("_").Ym(refTable);
            fullName.Ym("_").Ym(refColumn);
            // The full name is returned when builder.U() is below 128; otherwise each part is cut
            // to 12 by TruncateName.
            if ((fullName.U() < 128)) {
                return fullName.ToString();
            }
            SqlTextBuilder shortName = new SqlTextBuilder();
            shortName.Ym("FK");
            if ((ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) && !StringUtil.Xh(column.GetCatalogName()))) {
                shortName.Ym("_").Ym(TruncateName(column.GetCatalogName(), 12));
            }
            if ((ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) && !StringUtil.Xh(column.GetSchemaName()))) {
                shortName.Ym("_").Ym(TruncateName(column.GetSchemaName(), 12));
            }
            shortName.Ym("_").Ym(TruncateName(column.GetTableName(), 12));
            shortName.Ym("_").Ym(TruncateName(column.GetColumnName(), 12));
            shortName.Ym("_REF");
            if ((ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) && !StringUtil.Xh(refCatalog))) {
                shortName.Ym("_").Ym(TruncateName(refCatalog, 12));
            }
            if ((ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) && !StringUtil.Xh(refSchema))) {
                shortName.Ym("_").Ym(TruncateName(refSchema, 12));
            }
            shortName.Ym("_").Ym(TruncateName(refTable, 12));
            shortName.Ym("_").Ym(TruncateName(refColumn, 12));
            // A hash of the full name is appended, so two long names whose truncated parts match
            // still usually get different results.
            shortName.Ym("_").Ym(ComputeNameHash(fullName.ToString()));
            return shortName.ToString();
        }
        
        /// <summary>
        /// Same scheme as BuildForeignKeyName without a referenced side, with parts cut to 27 in
        /// the short form; table Orders and column Id give "PK_Orders_Id".
        /// </summary>
        public static string BuildPrimaryKeyName(string catalog, string schema, string table, string column) {
            SqlTextBuilder fullName = new SqlTextBuilder();
            fullName.Ym("PK");
            if ((ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) && !StringUtil.Xh(catalog))) {
                fullName.Ym("_").Ym(catalog);
            }
            if ((ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) && !StringUtil.Xh(schema))) {
                fullName.Ym("_").Ym(schema);
            }
            fullName.Ym("_").Ym(table);
            fullName.Ym("_").Ym(column);
            if ((fullName.U() < 128)) {
                return fullName.ToString();
            }
            SqlTextBuilder shortName = new SqlTextBuilder();
            shortName.Ym("PK");
            if ((ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) && !StringUtil.Xh(catalog))) {
                shortName.Ym("_").Ym(TruncateName(catalog, 27));
            }
            if ((ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) && !StringUtil.Xh(schema))) {
                shortName.Ym("_").Ym(TruncateName(schema, 27));
            }
            shortName.Ym("_").Ym(TruncateName(table, 27));
            shortName.Ym("_").Ym(TruncateName(column, 27));
            shortName.Ym("_").Ym(ComputeNameHash(fullName.ToString()));
            return shortName.ToString();
        }
        
        /// <summary>
        /// Returns an empty nullable when the property is absent or StringUtil.Xh reports on it, or
        /// when StringUtil.sv throws; the caller then leaves that setting unset.
        /// </summary>
        private static int? GetIntProperty(EvdeFen.Sql.IDataConnection connection, string property) {
            string value = connection.GetConnectionProperty(property);
            if (!StringUtil.Xh(value)) {
                try {
                    return new Nullable<int>(StringUtil.sv(value, 0));
                }
                catch (System.Exception) {
                }
            }
            return new Nullable<int>();
        }
    }
}
