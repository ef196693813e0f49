/*
 * Reads catalog metadata from PostgreSQL-style system tables for a Redshift connection. One reader
 * returns column descriptions, one returns schemas and one returns tables or views. Each reader
 * builds its SQL text in a static method, and its constructor hands that text to the
 * CatalogQueryHelper base. Its CreateFetchOperation starts a MetaRequest through ProtocolRunner,
 * and its public method then walks the rows with Absolute and Next, reading positional values with
 * GetRawValue. The column reader also maps type names to codes and lengths through static tables
 * filled once, and runs a further constraint query per table to attach foreign-key text to
 * matching columns.
 */
using System;

namespace RedshiftProvider
{ 
    /// <summary>
    /// The query text is fixed at construction. GetColumns reads its rows first and only then may
    /// run a constraint query on the same reader for each table that has foreign-key columns.
    /// </summary>
    internal sealed class PgColumnReader : CatalogQueryHelper {
        /// <summary>
        /// Holds one object[] per known type name: the name, a type code and an optional length.
        /// Only the static constructor reads it.
        /// </summary>
        private static object[] typeTable;
        /// <summary>
        /// Maps a type name to its code for GetNativeTypeCode, which falls back to 16 for names
        /// missing here.
        /// </summary>
        private static AliasDictionary<string, int> typeCodes;
        /// <summary>
        /// Maps a type name to a fixed length, or to -1 when its typeTable entry has only two
        /// elements. ResolveCharLength consults it only for code 16.
        /// </summary>
        private static AliasDictionary<string, int> typeLengths;

        /// <summary>
        /// Runs once before the first use of the class, so both dictionaries are filled before any
        /// static lookup method runs.
        /// </summary>
        static PgColumnReader() {

            // Entries are { name, code } or { name, code, length }. The casts in the loop below
            // need a string first and boxed ints after it, so an entry holding another element
            // type would make type initialization fail.
            object[] arrObject1 = new object[51] { new object[] { "text", 16, 0x1ffe }, new object[] { "character varying", 16 }, new object[] { "varchar", 16 }, new object[] { "char", 16 }, new object[] { "character", 16 }, new object[] { "bpchar", 16 }, new object[] { "json", 16 }, new object[] { "macaddr", 0x10, 0x11 }, new object[] { "xml", 16 }, new object[] { "tsquery", 16 }, new object[] { "tsvector", 16 }, new object[] { "txid_snapshot", 16 }, new object[] { "uuid", 9 }, new object[] { "cidr", 0x10, 50 }, new object[] { "inet", 16, 50 }, new object[] { "smallint", 10 }, new object[] { "int2", 10 }, new object[] { "smallserial", 10 }, new object[] { "serial2", 10 }, new object[] { "integer", 11 }, new object[] { "int", 11 }, new object[] { "int4", 11 }, new object[] { "serial", 11 }, new object[] { "serial4", 11 }, new object[] { "bigint", 12 }, 
                    new object[] { "int8", 12 }, new object[] { "bigserial", 12 }, new object[] { "serial8", 12 }, new object[] { "bit", 16 }, new object[] { "bit varying", 16 }, new object[] { "varbit", 16 }, new object[] { "bytea", 1 }, new object[] { "jsonb", 1 }, new object[] { "boolean", 3 }, new object[] { "bool", 3 }, new object[] { "date", 5 }, new object[] { "interval", -99 }, new object[] { "time", 0x11 }, new object[] { "timetz", 0x10 }, new object[] { "timestamp", 6 }, new object[] { "timestamptz", 6 }, new object[] { "real", 15 }, new object[] { "float4", 15 }, new object[] { "double", 8 }, new object[] { "double precision", 8 }, new object[] { "float8", 8 }, new object[] { "numeric", 7 }, new object[] { "decimal", 7 }, new object[] { "refcursor", 0x10, 0x3f }, new object[] { "name", 0x10, 0x3f }, new object[] { "money", 7 }
                 };
            typeTable = arrObject1;
            typeCodes = new AliasDictionary<string, int>();
            typeLengths = new AliasDictionary<string, int>();
            object[] arrObject2 = typeTable;
            int index = 0;

            while (index < arrObject2.Length) {

                object obj1 = arrObject2[index];
                object[] objArray1 = (object[])obj1;
                typeCodes.R((string)objArray1[0], (int)objArray1[1]);
                // For example, { "inet", 16, 50 } stores 50, while { "uuid", 9 } stores -1.
                typeLengths.R((string)objArray1[0], ((objArray1.Length > 2) ? ((int)objArray1[2]) : -1));
                index++;
            }

        }
        /// <summary>
        /// Wraps the value in single quotes, doubling each single quote and each backslash. For
        /// example, a'b\c becomes 'a''b\\c'. Callers pass it only oids already checked for null.
        /// </summary>
        private static string QuoteLiteral(string value) {

            return "'" + value.Replace("\\", "\\\\").Replace("'", "''") + "'";
        }
        /// <summary>
        /// Selects one row per live column (attnum &gt; 0, not dropped) with 15 positional values
        /// that GetColumns reads by index. These are 0 column name, 1 table, 2 schema, 4 YES/NO
        /// nullability, 5 type name, 6 size, 7 precision, 8 scale, 9 database, 10 comment, 11 table
        /// oid, 12 primary-key flag, 13 referenced table of a foreign key, and 14 identity flag.
        /// </summary>
        private static string BuildQuery(RedshiftConnection2 connection, string schema, string table, string oid, bool isComposite) {

            SqlTextBuilder queryTxt = new SqlTextBuilder();
            // Size, precision and scale are decoded from atttypmod. For numeric(10,2) the modifier
            // is ((10 << 16) | 2) + 4 = 655366, so size and precision give (655366 - 4) >> 16 = 10
            // and scale gives 655362 & 65535 = 2. For varchar(50) the modifier is 54, so the size
            // is 50. A modifier of -1 gives numeric precision and scale 0, and scale -1 for time
            // and timestamp types.
            queryTxt.IT("SELECT a.attname,\nc.relname,\nn.nspname,\na.attnum,\ncase a.attnotnull OR (t.typtype = 'd' AND t.typnotnull) WHEN 'false' THEN 'YES' ELSE 'NO' END,\nt.typname,\nCASE typname WHEN 'int4' THEN 10 WHEN 'bit' THEN 1 WHEN 'bool' THEN 1 WHEN 'varchar' THEN atttypmod -4 WHEN 'character varying' THEN atttypmod -4 WHEN 'char' THEN atttypmod -4 WHEN 'character' THEN atttypmod -4 WHEN 'nchar' THEN atttypmod -4 WHEN 'bpchar' THEN atttypmod -4 WHEN 'nvarchar' THEN atttypmod -4 WHEN 'date' THEN 13 WHEN 'timestamp' THEN 29 WHEN 'smallint' THEN 5 WHEN 'int2' THEN 5 WHEN 'integer' THEN 10 WHEN 'int' THEN 10 WHEN 'int4' THEN 10 WHEN 'bigint' THEN 19 WHEN 'int8' THEN 19 WHEN 'decimal' THEN (atttypmod - 4) >> 16 WHEN 'real' THEN 8 WHEN 'float4' THEN 8 WHEN 'double precision' THEN 17 WHEN 'float8' THEN 17 WHEN 'float' THEN 17 WHEN 'numeric' THEN (atttypmod - 4) >> 16 WHEN '_float4' THEN 8 WHEN 'timestamptz' THEN 35 WHEN 'oid' THEN 10 WHEN '_int4' THEN 10 WHEN '_int2' THEN 5 ELSE a.attlen END, \nCASE typname WHEN 'int2' THEN 16 WHEN 'int4' THEN 32 WHEN 'int8' THEN 64 WHEN 'float4' THEN 24 WHEN 'float8' THEN 53 WHEN 'numeric' THEN CASE WHEN atttypmod = -1 THEN 0 ELSE ((atttypmod - 4) >> 16) & 65535 END ELSE 0 END,\nCASE typname WHEN 'numeric' THEN CASE WHEN atttypmod = -1 THEN 0 ELSE (atttypmod - 4) & 65535 END WHEN 'time' THEN CASE WHEN atttypmod = -1 THEN -1 ELSE atttypmod & 7 END WHEN 'timetz' THEN CASE WHEN atttypmod = -1 THEN -1 ELSE atttypmod & 7 END WHEN 'timestamp' THEN CASE WHEN atttypmod = -1 THEN -1 ELSE atttypmod & 7 END WHEN 'timestamptz' THEN CASE WHEN atttypmod = -1 THEN -1 ELSE atttypmod & 7 END ELSE 0 END,\ncurrent_database(),\ndsc.description,\na.attrelid,\ni.indisprimary,\ncon.confrelid,\nCASE WHEN sqs.sqname IS NULL THEN CASE WHEN def.adsrc like '%identity%' THEN '1' ELSE '0' END ELSE '1' END\nFROM pg_catalog.pg_namespace n \n");
            // Composite mode applies only when an oid is given. It treats the oid as a composite
            // type oid and joins the pg_class row behind that type, exposing the same c alias so
            // the joins below work unchanged.
            if(isComposite && oid != null) {

                string oidStr = oid;
                queryTxt.IT("JOIN (SELECT r.oid, r.relname, pt.typnamespace FROM pg_catalog.pg_class r, pg_catalog.pg_type pt WHERE r.oid = pt.typrelid AND pt.typtype='c' AND pt.oid =")
                    .IT(QuoteLiteral(oidStr))
                    .IT(" ) c");
                queryTxt.IT(" ON (c.typnamespace = n.oid) \n");
            } else {

                // Here oid, when present, is a pg_class oid and takes precedence over the table
                // name. With neither given, every relation in the matching schemas is read.
                string tableOid = oid;
                queryTxt.IT("  JOIN pg_catalog.pg_class c ON (c.relnamespace = n.oid ");
                if(tableOid != null) {

                    queryTxt.IT("AND c.oid=")
                        .IT(QuoteLiteral(tableOid))
                        .IT(" ");
                } else if(!StringHelper.Ro(table)) {

                    CatalogQueryHelper.AppendFilterEquals(queryTxt.IT("AND "), "relname", table, "c.");
                }
                // Closes the ON clause opened above, so both optional filters stay part of the
                // join condition.
                queryTxt.IT(")\n");
            }
            queryTxt.IT("JOIN pg_catalog.pg_attribute a ON (a.attrelid=c.oid)\nJOIN pg_catalog.pg_type t ON (a.atttypid = t.oid)\nLEFT JOIN pg_catalog.pg_attrdef def ON (a.attrelid=def.adrelid AND a.attnum = def.adnum)\nLEFT JOIN pg_catalog.pg_description dsc ON (c.oid=dsc.objoid AND a.attnum = dsc.objsubid)\nLEFT JOIN pg_catalog.pg_class dc ON (dc.oid=dsc.classoid AND dc.relname='pg_class')\nLEFT JOIN pg_catalog.pg_namespace dn ON (dc.relnamespace=dn.oid AND dn.nspname='pg_catalog')\nLEFT JOIN pg_catalog.pg_index i ON (a.attrelid=i.indrelid AND i.indisprimary\n");

            // Matches the column number against the space-separated index key list as whole
            // numbers. Both sides get one space added at each end, so for indkey "1 12" the text "
            // 1 12 " contains " 1 " and " 12 " but not " 2 ". The foreign-key join below uses the
            // same padding.
            queryTxt.IT("    AND strpos(rpad(lpad(textin(int2vectorout(i.indkey)),length(textin(int2vectorout(i.indkey)))+1),length(textin(int2vectorout(i.indkey)))+2), rpad(lpad(a.attnum::text,length(a.attnum::text)+1),length(a.attnum::text)+2))>0)\n");

            // A column that belongs to more than one foreign key yields one row per matching
            // constraint. GetColumns skips those repeats by key.
            queryTxt.IT("LEFT JOIN pg_catalog.pg_constraint con ON (con.contype  = 'f' AND a.attrelid = con.conrelid\n           AND strpos(rpad(lpad(array_to_String(con.conkey, ' '),length(array_to_String(con.conkey, ' '))+1),length(array_to_String(con.conkey, ' '))+2), rpad(lpad(a.attnum::text,length(a.attnum::text)+1),length(a.attnum::text)+2))>0)\nLEFT JOIN pg_depend dps on def.oid = dps.objid and dps.deptype = 'n'\nLEFT JOIN (SELECT oid, relname AS sqname FROM pg_catalog.pg_class WHERE relkind = 'S') AS sqs on dps.refobjid = sqs.oid\nWHERE a.attnum > 0 AND NOT a.attisdropped ");
            // A given schema narrows the rows to that namespace by name.
            if(!StringHelper.Ro(schema))
            {

                CatalogQueryHelper.AppendFilterEquals(queryTxt.IT("AND "), "nspname", schema, "n.");

            }
            else
            { 

                // With no schema given, the schema filter is applied to the namespace name column.
                CatalogQueryHelper.AppendSchemaFilter(queryTxt.IT("AND "), "n.nspname");

            }
            // Rows come back grouped by schema and table, with each table's columns in attnum
            // order.
            queryTxt.IT(" AND attname LIKE '%' ORDER BY nspname, c.relname, attnum");

            string sQuery = queryTxt.ToString();

            return sQuery;
        }
        /// <summary>
        /// GetColumns always passes -1, so a size, precision, scale or referenced-table value that
        /// takes the "null" branch ends up as -1. The Resolve methods treat any negative value as
        /// unknown.
        /// </summary>
        private static int ParseInt(string value, int defaultValue) {

            int res = StringUtil3.x(value, "null")
                                ? defaultValue
                                : StringHelper.uw(value, defaultValue);

            return res;
        }
        /// <summary>
        /// Short-circuits to false on the "never" and "null" branches. Only otherwise does the
        /// StringHelper result, given defaultValue, decide.
        /// </summary>
        private static bool ParseBool(string value, bool defaultValue) {

            bool res = !StringUtil3.x(value, "never") && !StringUtil3.x(value, "null")
                            && StringHelper.uE(value, defaultValue);

            return res;
        }
        /// <summary>
        /// An empty name gives 16, and so does a name absent from typeCodes. "bit" with size 1
        /// gives 3 even though the table maps "bit" to 16; the size query reports 1 for every bit
        /// column. "int4" gives 11.
        /// </summary>
        public static int GetNativeTypeCode(string typeName, int size) {
            int type_id;
            if(StringHelper.Ro(typeName))
                type_id = 16;
            else if(size == 1 && typeName.Equals("bit"))
                type_id = 3;
            else {
                // Only element 0 of the result is looked up. ToLower makes that lookup ignore
                // case, while the "bit" check above compares case-sensitively.
                string[] typeNames = ArchiveUtil.e(typeName.ToLower(), " ");
                type_id = typeCodes.ContainsKey(typeNames[0]) ? typeCodes.R(typeNames[0]) : 16;
            }

            return type_id;
        }
        /// <summary>
        /// A non-negative scale wins. Otherwise "money" with code 7 gets 2, codes 6 and 17 get 6,
        /// and any other code is left to TypeMapper. For example, a timestamp with modifier -1
        /// arrives as -1 and, with code 6, resolves to 6.
        /// </summary>
        public static int ResolveScale(int scale, string typeName, int typeCode) {
            int res;
            if(scale >= 0)
                res = scale;
            else if(typeCode == 7 && typeName.Equals("money"))
                res = 2;
            else if(typeCode == 0x6 || typeCode == 17)
                res = 6;
            else
                res = TypeMapper.w(typeCode);

            return res;
        }
        /// <summary>
        /// The query reports 0 rather than -1 for types it doesn't cover. TypeMapper therefore
        /// decides, from the code and the length given by ResolveCharLength, only when ParseInt
        /// yields a negative value.
        /// </summary>
        public static int ResolvePrecision(int precision, int typeCode, int length) {

            int result;
            if (precision >= 0)
                result = precision;
            else
                result = TypeMapper.S(typeCode, length);

            return result;
        }
        /// <summary>
        /// For code 16 the fixed length from typeLengths wins, then a positive size, then 256;
        /// other codes go to TypeMapper. For example, "inet" gives 50 whatever the size, "text"
        /// gives 0x1ffe and "varchar" with size 50 gives 50. A "varchar" without a modifier reports
        /// -1 - 4 = -5 and so gets 256.
        /// </summary>
        public static int ResolveCharLength(int size, string typeName, int typeCode) {

            string[] typeNames = ArchiveUtil.e(typeName.ToLower(), " ");
            int len;
            if(typeNames.Length == 0)
                len = 0x100;
            else if (typeCode == 16)
            {
                if (typeLengths.ContainsKey(typeNames[0]))
                {
                    int length = typeLengths.R(typeNames[0]);
                    if(length > 0)
                        len = length;
                    else if(size > 0)
                        len = size;
                    else
                        len = 0x100;
                }
                else
                    len = 0x100;
            }
            else
                len = TypeMapper.S(typeCode);

            return len;
        }
        /// <summary>
        /// BuildQuery is static because it runs as a base-constructor argument, before this
        /// instance exists.
        /// </summary>
        public PgColumnReader(string schema, string table, string oid, bool isComposite, RedshiftConnection2 connection) : base( BuildQuery(connection, schema, table, oid, isComposite), connection)
        {
        }
        /// <summary>
        /// Passes the async and keep-open flags, this reader and its connection to a MetaRequest
        /// started through ProtocolRunner. The other two readers do the same.
        /// </summary>
        protected internal override IChainCursor CreateFetchOperation(DataReaderOptions options, bool isAsync, bool keepOpen) {

            IChainCursor dataSet = ProtocolRunner.Start(new MetaRequest(isAsync, keepOpen, L(), GetConnection(), this));
            return dataSet;
        }
        /// <summary>
        /// Turns each row into a ColumnInfo and runs the foreign-key pass once for every table with
        /// at least one row carrying a positive referenced-table value. It then returns the
        /// adjusted array.
        /// </summary>
        public EvdeFen.Sql.ColumnInfo[] GetColumns() {

            Absolute(-1);
            AliasDictionary<string, string> columnRef = new AliasDictionary<string, string>();
            ItemList<EvdeFen.Sql.ColumnInfo> lstColumn = new ItemList<EvdeFen.Sql.ColumnInfo>();
            while(Next()) {

                // Column 11 is the owning table oid. It is also stored as the "table OID" extra
                // value so adjust_for_ForeignKeys can tell columns of different tables apart.
                string OID = Convert.ToString(GetRawValue(11));
                // Column 13 is con.confrelid, the table a foreign key points to. It is positive
                // only on rows joined to a foreign-key constraint.
                string primaryKeyStr = Convert.ToString(GetRawValue(13));

                string colName = (string)GetRawValue(0);
                string catalogName = (string)GetRawValue(9);
                string schemaName = (string)GetRawValue(2);
                string tableName = (string)GetRawValue(1);

                // An example key is [dev][public][orders][customer_id].
                string columnKey = string.Format("[{0}][{1}][{2}][{3}]", catalogName, schemaName, tableName, colName);

                int primaryKey = ParseInt(primaryKeyStr, -1);
                // A column in several foreign keys comes back once per constraint, and only its
                // first row is kept. Rows without a referenced table are not deduplicated here.
                if(primaryKey > 0) {

                    string primaryColumnKey = string.Format("[{0}]{1}", OID, columnKey);
                    if(columnRef.ContainsKey(primaryColumnKey))
                        continue;

                    // The stored value is the owning table oid, which later drives one constraint
                    // query per table.
                    columnRef.R( primaryColumnKey, OID);

                }

                string lblColumn = colName;
                string lblTable = tableName;

                // Every column is reported as owned by the database and not hidden.
                bool isOwnedByDb = true;
                bool isHidden = false;

                string lblNullable = Convert.ToString(GetRawValue(4));
                string lblDescription = Convert.ToString(GetRawValue(10));
                string lblReference = Convert.ToString(GetRawValue(12));
                // Column 12 is i.indisprimary, so isKey marks primary-key columns.
                bool isKey = ParseBool(lblReference, false);

                string lblNativeType = Convert.ToString(GetRawValue(5));

                string lblSize = Convert.ToString(GetRawValue(6));
                string lblPrecision = Convert.ToString(GetRawValue(7));
                string lblScale = Convert.ToString(GetRawValue(8));
                // Column 14 is '1' for identity or sequence-backed defaults, and this one flag
                // sets generated, read-only and auto-increment.
                bool isAutoIncrement = ParseBool(Convert.ToString(GetRawValue(14)), false);
                bool isDbGenerated = isAutoIncrement;
                bool isReadOnly = isAutoIncrement;

                // The order matters: the code comes from the size, the length from the code, and
                // precision then uses that length.
                int colSize = ParseInt(lblSize, -1);
                int lblColumnType = GetNativeTypeCode(lblNativeType, colSize);
                int columnLength = ResolveCharLength(colSize, lblNativeType, lblColumnType);

                int lblScale2 = ParseInt(lblScale, -1);
                lblScale2 = ResolveScale(lblScale2, lblNativeType, lblColumnType);

                int lblPrecision2 = ParseInt(lblPrecision, -1);
                lblPrecision2 = ResolvePrecision(lblPrecision2, lblColumnType, columnLength);

                ObjectDictionary dataProps = new ObjectDictionary();
                dataProps.SetValue("native type", lblNativeType);
                dataProps.SetValue("table OID", OID);
                // Nullability comes from the YES/NO text in column 4 through ParseBool. A
                // description on the "null" branch becomes null. The reference argument starts as
                // null and is filled later only for foreign-key columns.
                EvdeFen.Sql.ColumnInfo column = new EvdeFen.Sql.ColumnInfo( lstColumn.j(), catalogName, schemaName, tableName, lblTable, colName, lblColumn, lblColumnType, columnLength, lblPrecision2, lblScale2,
                    isDbGenerated, isOwnedByDb, isHidden, ParseBool(lblNullable, false), isReadOnly, isKey, isAutoIncrement, StringUtil3.x(lblDescription, "null") ? null : lblDescription, (string)null, dataProps);
                lstColumn.Add(column);
            }

            // adjust columns for foreign keys

            ObjectDictionary tableRefs = new ObjectDictionary();  // remember processed tables to avoid repeated round-trips for the same table
            foreach(string lblTableRef in columnRef.Values) {
                if(tableRefs.ContainsKey(lblTableRef))
                    continue;
                // The call reuses this reader for a new query, which is why it runs only after the
                // row loop above has finished.
                adjust_for_ForeignKeys(lblTableRef, lstColumn);
                tableRefs.SetValue(lblTableRef, lblTableRef);
            }

            EvdeFen.Sql.ColumnInfo[] columns = lstColumn.L();
            return columns;
        }

        /// <summary>
        /// Reads one table's foreign-key constraints and builds, for each local column, a reference
        /// text from every constraint that uses it. It then replaces that table's ColumnInfo
        /// entries with copies carrying the text. A null oid does nothing.
        /// </summary>
        private void adjust_for_ForeignKeys(string tableOid, ItemList<EvdeFen.Sql.ColumnInfo> lstColumn) {

            if (tableOid == null)
                return;

            SqlTextBuilder sql = new SqlTextBuilder();
            // pg_get_constraintdef returns the constraint as text, for example FOREIGN KEY
            // (customer_id) REFERENCES customers(id). current_database and current_schema supply
            // the defaults used when the referenced name is unqualified.
            sql.IT("SELECT current_database(), current_schema(), pg_get_constraintdef(c.oid)\n   FROM   pg_constraint c\n       WHERE  c.contype='f' AND c.conrelid=").IT(QuoteLiteral(tableOid));

            Q(sql.ToString());
            Absolute(-1);

            // All rows are buffered before any parsing, so the cursor is read in one pass.
            ItemList<string[]> foreignKeys = new ItemList<string[]>();
            while(Next()) {

                string database = Convert.ToString(GetRawValue(0));
                string schema = Convert.ToString(GetRawValue(1));
                string constraintDef = Convert.ToString(GetRawValue(2));
                foreignKeys.Add(new[] { database, schema, constraintDef });
            }

            // Maps a local column name to its reference text. A column in two constraints gets
            // both texts joined by a comma, for example
            // [FK0_a]=[db].[s].[t].[x],[FK1_a]=[db].[s].[u].[y].
            AliasDictionary<string, string> dictKeyRef = new AliasDictionary<string, string>();

            for (int i = 0; i < foreignKeys.j(); i++)
            {
                string[] foreignKey = foreignKeys.cY(i);
                string database = foreignKey[0];
                string schema = foreignKey[1];
                string constraintDef = foreignKey[2];

                ItemList<string> queryStrings = new ItemList<string>();
                // Returns the local column names and adds one text per referenced column to
                // queryStrings. Index j pairs the j-th local column with the j-th referenced one.
                ObjectList refOidColumns = parseDefOfForeignKeys(i, database, schema, constraintDef, queryStrings);
                // A definition without the expected shape is skipped without error.
                if (refOidColumns == null) continue;

                for (int j = 0; j < refOidColumns.GetCount(); j++)
                {
                    // The name is trimmed before it is used as the key, so surrounding spaces from
                    // the list don't affect the match.
                    string refColumnName = ((string)refOidColumns.GetItemAt(j)).Trim();

                    SqlTextBuilder keyRefAppend;

                    if(dictKeyRef.ContainsKey(refColumnName)) {

                        keyRefAppend = new SqlTextBuilder(dictKeyRef.R( refColumnName)).IT(",");
                    }
                    else
                    {
                        keyRefAppend = new SqlTextBuilder();
                    }
                    
                    keyRefAppend.IT(queryStrings.cY(j));
                    dictKeyRef.R( refColumnName, keyRefAppend.ToString());
                }
            }

            for (int i = 0; i < lstColumn.j(); i++)
            {
                EvdeFen.Sql.ColumnInfo columnInfo = lstColumn.cY(i);
                string columnName = columnInfo.GetColumnName();
                // Both the name and the table oid must match, because lstColumn can hold
                // same-named columns of other tables.
                if (dictKeyRef.ContainsKey( columnName)
                    && string.Equals(columnInfo.GetExtraInfo("table OID"), tableOid))
                {
                    var strValue = dictKeyRef.R(columnName);
                    GetConnection().LogMessage(
                            "Column '{0}' reference is assigned with value: {1}",
                            4,
                            new object[] { columnName, strValue}

                        );

                    // ColumnInfo entries are replaced, not changed in place. Every property is
                    // copied and only the reference text at the end is new.
                    columnInfo = EvdeFen.Sql.ColumnInfo.CreateFrom(
                        columnInfo,
                        columnInfo.GetOrdinal(), 
                        columnInfo.GetCatalogName(), 
                        columnInfo.GetSchemaName(), 
                        columnInfo.GetTableName(), 
                        columnInfo.GetTableAlias(), 
                        columnInfo.GetColumnName(), 
                        columnInfo.GetColumnAlias(), 
                        columnInfo.GetDataType(), 
                        columnInfo.GetBinaryDataType(), 
                        columnInfo.GetColumnSize(), 
                        columnInfo.GetPrecision(), 
                        columnInfo.GetScale(), 
                        columnInfo.GetIsDbGenerated(), 
                        columnInfo.GetIsOwnedByDB(), 
                        columnInfo.GetIsHidden(), 
                        columnInfo.GetIsNullable(), 
                        columnInfo.GetIsReadonly(), 
                        columnInfo.GetIsKey(), 
                        columnInfo.GetIsAutoIncrement(), 
                        columnInfo.GetDescription(),
                        strValue
                        );

                    // The copy goes back at the same index, so column order is unchanged.
                    lstColumn.u(i, columnInfo);
                }
            }

        }

        /// <summary>
        /// Splits a definition such as FOREIGN KEY (a, b) REFERENCES s.t(x, y) into local names,
        /// referenced table, schema, database and referenced names. It returns the local names and
        /// adds one text per referenced column to queryTexts. It returns null when any expected
        /// piece is missing.
        /// </summary>
        private ObjectList parseDefOfForeignKeys(int orderNumber, string ref_database, string ref_schema, string foreignKeyDef, ItemList<string> queryTexts)
        {
            string[] splits = StringHelper.uk(foreignKeyDef, "FOREIGN KEY");
            if (splits.Length < 2) return null;
            splits = StringHelper.uk(splits[1], "REFERENCES");
            if (splits.Length < 2) return null;

            string keyCode = splits[0];
            // The local column list must start with "(" and end with ")".
            if(!keyCode.StartsWith("(") || !keyCode.EndsWith(")"))
                return null;

            string refNames = splits[1];
            string[] foreignKeys = StringHelper.uk(refNames, "(");
            if (foreignKeys.Length < 2) return null;

            string table = foreignKeys[0];
            string schema = null;
            string database = null;

            // Takes identifier parts from the right: table, then schema, then database. With no
            // parts, the raw text before "(" stays as the table.
            string[] splits2 = ParameterChecker.C(new EvdeFen.Sql.SqlTokenizer(foreignKeys[0]));
            int j = splits2.Length - 1;
            if(j >= 0)
                table = splits2[j--];
            if(j >= 0)
                schema = splits2[j--];
            if(j >= 0)
                database = splits2[j--];
            // Unqualified references fall back to the database and schema read with the
            // constraint. For example, REFERENCES t(x) resolves to the current database and
            // schema.
            if(StringHelper.Ro(schema))
                schema = ref_schema;
            if(StringHelper.Ro(database))
                database = ref_database;

            string columnNames = foreignKeys[1];
            // The referenced column list must close the text with ")".
            if(!columnNames.EndsWith(")")) 
                return null;

            CsvSplitter helper = new CsvSplitter(StringUtil3.x(columnNames, 0, columnNames.Length - 1), ",", false);
            ObjectList columns = (ObjectList)helper.GetRows().GetItemAt(0);

            helper = new CsvSplitter(StringUtil3.x(keyCode, 1, keyCode.Length - 1), ",", false);
            ObjectList refs = (ObjectList)helper.GetRows().GetItemAt(0);

            // Each text starts with [FK, then the constraint's position in this table's list, then
            // the local column names each preceded by _. For example: [FK0_a]=.
            SqlTextBuilder queryTextBase = new SqlTextBuilder("[FK");
            
            queryTextBase.IT(orderNumber);

            foreach(string str5 in refs) {

                queryTextBase.IT("_").IT(str5);
            }

            queryTextBase.IT("]=");
            SqlTextBuilder queryTextAppend = new SqlTextBuilder();

            // Each added text is the shared prefix followed by one bracketed database, schema,
            // table and column name, for example [FK0_a]=[db].[s].[t].[x].
            foreach(string strColumn in columns) {

                queryTextAppend.y(0);
                queryTextAppend.IT(queryTextBase);
                queryTextAppend.IT("[").IT(database).IT("].[").IT(schema).IT("].[").IT(table).IT("].[").IT(strColumn.Trim()).IT("]");
                queryTexts.Add(queryTextAppend.ToString());
            }

            // Returning refs rather than columns lets the caller key the texts by local column
            // name.
            return refs;
        }
    }
    /// <summary>
    /// Lists catalog and schema names from pg_namespace. The rows are narrowed by the shared schema
    /// filter, an optional usage-privilege check and an ignored-schema list.
    /// </summary>
    internal sealed class PgSchemaReader : CatalogQueryHelper {
        protected internal PgSchemaReader(RedshiftConnection2 connection) : base(BuildQuery(connection), connection)
        {
        }

        /// <summary>
        /// The privilege restrictions only decide whether the usage check is added; their values
        /// aren't passed to it. Each optional clause is added only when its list is non-empty.
        /// </summary>
        private static string BuildQuery(RedshiftConnection2 connection) {

            SqlTextBuilder queryText = new SqlTextBuilder("SELECT ");
            queryText.IT("current_database() AS catalog_name,\n");
            queryText.IT("n.nspname AS schema_name\n");
            queryText.IT("FROM pg_catalog.pg_namespace n\n");
            queryText.IT("WHERE ");
            queryText = CatalogQueryHelper.AppendSchemaFilter(queryText, "n.nspname");

            string[] splits = connection.GetPrivilegeRestrictions();
            if (splits != null && splits.Length > 0)
            {

                CatalogQueryHelper.AppendUsagePrivilege(queryText, "n.oid");
            }

            string[] ids = connection.GetIgnoredSchemas();
            if (ids != null && ids.Length > 0)
            {

                CatalogQueryHelper.AppendExcludedSchemas(queryText, "n.", ids);
            }

            string sQuery = queryText.ToString();

            return sQuery;
        }
        /// <summary>
        /// Rows map one-to-one to SchemaInfo objects in query order, with no extra properties.
        /// </summary>
        public EvdeFen.Sql.SchemaInfo[] DrainRows() {

            Absolute(-1);
            ItemList<EvdeFen.Sql.SchemaInfo> lstDbTables = new ItemList<EvdeFen.Sql.SchemaInfo>();

            while(Next()) {
                string catalogName = (string)GetRawValue(0);
                string schemaName = (string)GetRawValue(1);
                EvdeFen.Sql.SchemaInfo dbSchema = new EvdeFen.Sql.SchemaInfo(catalogName, schemaName, (ObjectDictionary)null);
                lstDbTables.Add(dbSchema);
            }

            EvdeFen.Sql.SchemaInfo[] tableArray = lstDbTables.L();
            return tableArray;

        }

        protected internal override IChainCursor CreateFetchOperation(DataReaderOptions options, bool isAsync, bool keepOpen) {

            IChainCursor dataSet = ProtocolRunner.Start(new MetaRequest(isAsync, keepOpen, L(), GetConnection(), this));
            return dataSet;
        }
    }
    /// <summary>
    /// Lists tables or views. isView is chosen once and both shapes the query and labels each
    /// result.
    /// </summary>
    internal sealed class PgTableReader : CatalogQueryHelper {
        private bool isView;
        protected internal PgTableReader(string schema, string table, RedshiftConnection2 connection, bool isView) : base(BuildQuery(connection, schema, table, isView), connection)
        {
            this.isView = isView;
        }
        /// <summary>
        /// relkind 'v' selects views; otherwise ordinary ('r') and foreign ('f') tables are read.
        /// </summary>
        private static string BuildQuery(RedshiftConnection2 connection, string schema, string table, bool isView) {

            SqlTextBuilder queryText = new SqlTextBuilder("SELECT ");
            queryText.IT("current_database() AS table_catalog, ");
            queryText.IT("nc.nspname AS table_schema, ");
            queryText.IT("c.relname AS table_name, ");
            // WHEN branches match in order, so an ordinary table in a pg_temp_ schema still
            // reports BASE TABLE. The pattern matches names starting with pg_temp_ because !
            // escapes the underscores.
            queryText.IT("(CASE WHEN (c.relkind = 'r') THEN 'BASE TABLE' ");
            bool flag = false;
            queryText.IT("WHEN (nc.nspname ~~ like_escape('pg!_temp!_%'::text, '!'::text)) THEN 'LOCAL TEMPORARY' ");
            queryText.IT("WHEN (c.relkind = 'v') THEN 'VIEW' ");
            queryText.IT("WHEN (c.relkind = 'f') THEN 'FOREIGN TABLE' ");
            queryText.IT("ELSE NULL::text END) AS table_type, ");
            // Non-views always report YES. A view reports YES only when information_schema.views
            // says so, and NO when it has no matching row.
            queryText.IT("(CASE WHEN v.is_updatable='YES' OR c.relkind NOT IN ('v') THEN 'YES' ");
            queryText.IT(" ELSE 'NO' END) AS is_updatable\n");

            queryText.IT("FROM ((pg_namespace nc JOIN pg_class c ON nc.oid = c.relnamespace) ");
            // The join is limited to views, so tables never pick up a views row.
            queryText.IT("LEFT JOIN information_schema.views v ON (v.table_schema = nc.nspname AND v.table_name = c.relName AND c.relkind='v')) ");
            queryText.IT("WHERE c.relkind IN ").IT(isView ? "('v')" : "('r', 'f')");
            queryText.IT(" AND ");
            queryText = CatalogQueryHelper.AppendSchemaFilter(queryText, "nc.nspname");

            flag = !StringHelper.Ro(schema);
            if (flag)
                CatalogQueryHelper.AppendFilterEquals(queryText.IT(" AND "), "nc.nspname", schema, "");

            string[] ids = connection.GetIgnoredSchemas();
            flag = ids == null || ids.Length == 0 ? false : true;
            if (flag)
                CatalogQueryHelper.AppendExcludedSchemas(queryText, "nc.", ids);

            // A table name replaces the privilege restriction. AppendTablePrivileges runs only
            // when no name is given and the restriction list is non-empty.
            flag = !StringHelper.Ro(table);
            if(flag) {

                CatalogQueryHelper.AppendFilterEquals(queryText.IT(" AND "), "c.relname", table, "");

            } else {

                ids = connection.GetPrivilegeRestrictions();
                flag = ids == null || ids.Length == 0 ? false : true;
                if (flag)
                    CatalogQueryHelper.AppendTablePrivileges(queryText, "c.oid", ids);

            }

            string sQuery = queryText.ToString();
            return sQuery;
        }
        /// <summary>
        /// Column 3 is the table_type text and column 4 the updatable flag. properties holds the
        /// name and then the value, so it always has two entries.
        /// </summary>
        public EvdeFen.Sql.TableInfo[] GetTables() {

            Absolute(-1);
            ItemList<EvdeFen.Sql.TableInfo> lstDbTables = new ItemList<EvdeFen.Sql.TableInfo>();
  
            while(Next()) {
                string catalogName = (string)GetRawValue(0);
                string schemaName = (string)GetRawValue(1);
                string lblTablename = (string)GetRawValue(2);
                string lblTablename2 = (string)GetRawValue(3);
                string lblIsupdat = (string)GetRawValue(4);
                ItemList<string> properties = new ItemList<string>();
                properties.Add("IsUpdateable");
                properties.Add(lblIsupdat);
                // The type argument comes from isView, not from table_type, so foreign tables are
                // labeled TABLE.
                EvdeFen.Sql.TableInfo dbTable = new EvdeFen.Sql.TableInfo(catalogName, schemaName,lblTablename, (this.isView ? "VIEW" : "TABLE"), "", lblTablename2, false, properties);
                lstDbTables.Add(dbTable);
            }

            EvdeFen.Sql.TableInfo[] tableArray = lstDbTables.L();
            return tableArray;

        }
        protected internal override IChainCursor CreateFetchOperation(DataReaderOptions options, bool isAsync, bool keepOpen) {

            IChainCursor dataSet = ProtocolRunner.Start(new MetaRequest(isAsync, keepOpen, L(), GetConnection(), this));
            return dataSet;

        }
    }
}
