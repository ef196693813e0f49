/*
 * Reads column metadata for one Firebird table from the system tables and turns each row into a
 * ColumnInfo. GetColumns first collects the table's primary-key column names through
 * CreateColumnNameList. It then runs one catalog query whose CASE expression turns numeric field
 * types into type names, and hands the reader and key list to GetColumnsFromReader.
 * CreateColumnInfo reads a row by its column aliases and maps the type name back to a numeric code
 * through GetTypeCodeFromName, so the names written by the SQL and the names tested there must
 * stay in step. Both queries put the table name inside a quoted SQL literal after doubling its
 * single quotes.
 */
using System;
using System.Text;

namespace SqlFunctions {
    internal class FirebirdSchemaProvider : OdbcDialect {
        public FirebirdSchemaProvider(EvdeFen.Sql.IDataConnection connection) : base(connection) {
        }

        public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            this.S();
            this.LogWithLevel(StringUtil.KM("Invoking getColumns({0}, {1}, {2})", new string[] {
                    catalog,
                    schema,
                    table
                }), DataAccessBase2.debugLogLevel);
            // The key list comes from its own query before the column query runs, and is passed on
            // with the reader for the key membership test.
            RecordList<string> primaryKeys = this.CreateColumnNameList(catalog, schema, table);
            // Doubling quotes keeps the name inside the SQL literal, for example A'B becomes A''B.
            // A null table stays null.
            string escapedTable = table == null ? null : table.Replace("'", "''");
            SqlTextBuilder sql = new SqlTextBuilder();
            // The aliases below are the names CreateColumnInfo reads by. Several are null
            // placeholders with no Firebird source.
            sql.Ym("SELECT ");
            sql.Ym("  null AS TABLE_CATALOG, ");
            sql.Ym("  null AS TABLE_SCHEMA, ");
            sql.Ym("  rfr.rdb$relation_name AS TABLE_NAME, ");
            sql.Ym("  rfr.rdb$field_name AS COLUMN_NAME, ");
            sql.Ym("  null AS COLUMN_DATA_TYPE, ");
            sql.Ym("  fld.rdb$field_sub_type AS COLUMN_SUB_TYPE, ");
            sql.Ym("  CAST(fld.rdb$field_length AS integer) AS COLUMN_SIZE, ");
            sql.Ym("  CAST(fld.rdb$field_precision AS integer) AS NUMERIC_PRECISION, ");
            sql.Ym("  CAST(fld.rdb$field_scale AS integer) AS NUMERIC_SCALE, ");
            sql.Ym("  CAST(fld.rdb$character_length AS integer) AS CHARACTER_MAX_LENGTH, ");
            sql.Ym("  CAST(fld.rdb$field_length AS integer) AS CHARACTER_OCTET_LENGTH, ");
            sql.Ym("  rfr.rdb$field_position AS ORDINAL_POSITION, ");
            sql.Ym("  null AS DOMAIN_CATALOG, ");
            sql.Ym("  null AS DOMAIN_SCHEMA, ");
            sql.Ym("  rfr.rdb$field_source AS DOMAIN_NAME, ");
            sql.Ym("  null AS SYSTEM_DATA_TYPE, ");
            sql.Ym("  rfr.rdb$default_source AS COLUMN_DEFAULT, ");
            sql.Ym("  fld.rdb$computed_source AS COMPUTED_SOURCE, ");
            sql.Ym("  fld.rdb$dimensions AS COLUMN_ARRAY, ");
            // The domain's flag takes precedence, and the column's own flag is used only when the
            // domain flag is null.
            sql.Ym("  coalesce(fld.rdb$null_flag, rfr.rdb$null_flag) AS COLUMN_NULLABLE, ");
            sql.Ym("  0 AS IS_READONLY, ");
            // Storage types 7, 8 and 16 are split by sub-type into the integer name, NUMERIC or
            // DECIMAL. Any other sub-type leaves the inner CASE null.
            sql.Ym("  CASE fld.RDB$FIELD_TYPE ");
            sql.Ym("    WHEN 7 THEN ");
            sql.Ym("      CASE fld.RDB$FIELD_SUB_TYPE ");
            sql.Ym("        WHEN 0 THEN 'SMALLINT' ");
            sql.Ym("        WHEN 1 THEN 'NUMERIC' ");
            sql.Ym("        WHEN 2 THEN 'DECIMAL' ");
            sql.Ym("      END ");
            sql.Ym("    WHEN 8 THEN ");
            sql.Ym("      CASE fld.RDB$FIELD_SUB_TYPE ");
            sql.Ym("        WHEN 0 THEN 'INTEGER' ");
            sql.Ym("        WHEN 1 THEN 'NUMERIC' ");
            sql.Ym("        WHEN 2 THEN 'DECIMAL' ");
            sql.Ym("      END ");
            sql.Ym("    WHEN 9 THEN 'QUAD' ");
            sql.Ym("    WHEN 10 THEN 'FLOAT' ");
            sql.Ym("    WHEN 12 THEN 'DATE' ");
            sql.Ym("    WHEN 13 THEN 'TIME' ");
            sql.Ym("    WHEN 14 THEN 'CHAR' ");
            sql.Ym("    WHEN 16 THEN ");
            sql.Ym("      CASE fld.RDB$FIELD_SUB_TYPE ");
            sql.Ym("        WHEN 0 THEN 'BIGINT' ");
            sql.Ym("        WHEN 1 THEN 'NUMERIC' ");
            sql.Ym("        WHEN 2 THEN 'DECIMAL' ");
            sql.Ym("      END ");
            sql.Ym("    WHEN 27 THEN 'DOUBLE' ");
            sql.Ym("    WHEN 35 THEN 'TIMESTAMP' ");
            sql.Ym("    WHEN 37 THEN 'VARCHAR' ");
            sql.Ym("    WHEN 40 THEN 'CSTRING' ");
            sql.Ym("    WHEN 45 THEN 'BLOB_ID' ");
            // Blob names carry their sub-type, so sub-type 1 gives 'BLOB SUB_TYPE 1', which
            // GetTypeCodeFromName tests against 'BLOB SUB_TYPE '.
            sql.Ym("    WHEN 261 THEN 'BLOB SUB_TYPE ' || fld.RDB$FIELD_SUB_TYPE ");
            // Unlisted types produce text such as 'RDB$FIELD_TYPE: 23?' rather than null.
            sql.Ym("    ELSE 'RDB$FIELD_TYPE: ' || fld.RDB$FIELD_TYPE || '?' ");
            sql.Ym("  END FIELD_TYPE, ");
            sql.Ym("  null AS CHARACTER_SET_CATALOG, ");
            sql.Ym("  null AS CHARACTER_SET_SCHEMA, ");
            sql.Ym("  cs.rdb$character_set_name AS CHARACTER_SET_NAME, ");
            sql.Ym("  null AS COLLATION_CATALOG, ");
            sql.Ym("  null AS COLLATION_SCHEMA, ");
            sql.Ym("  coll.rdb$collation_name AS COLLATION_NAME, ");
            sql.Ym("  rfr.rdb$description AS DESCRIPTION, ");
            sql.Ym("  rfr.rdb$identity_type AS IDENTITY_TYPE ");
            // The left joins keep a column even without a matching domain, character set or
            // collation row. Because the WHERE clause filters on rt, a row with no rdb$types match
            // is still dropped.
            sql.Ym("FROM rdb$relation_fields rfr ");
            sql.Ym("  LEFT JOIN rdb$fields fld ON rfr.rdb$field_source = fld.rdb$field_name ");
            sql.Ym("  LEFT JOIN rdb$character_sets cs ON cs.rdb$character_set_id = fld.rdb$character_set_id ");
            sql.Ym("  LEFT JOIN rdb$collations coll ON (coll.rdb$collation_id = fld.rdb$collation_id AND coll.rdb$character_set_id = fld.rdb$character_set_id) ");
            sql.Ym("  LEFT JOIN rdb$types rt ON (rt.RDB$TYPE  = fld.rdb$field_type) ");
            // rdb$types lists values for several system fields, so matching only the
            // RDB$FIELD_TYPE entries stops a column from repeating once per entry with the same
            // number.
            sql.Ym("WHERE rt.rdb$field_name = 'RDB$FIELD_TYPE                 ' AND rfr.rdb$relation_name = '").Ym(escapedTable).Ym("'");
            // No parameters are passed because the table name is already inlined.
            ResultReader reader = this.ExecuteDataReader(sql.ToString(), (EvdeFen.Sql.QueryParameterCollection)null);
            return GetColumnsFromReader(reader, primaryKeys, catalog, schema, table);
        }

        /// <summary>
        /// Each row is one segment of the PRIMARY KEY index. A composite key therefore yields
        /// several names, and a table without a key yields an empty list.
        /// </summary>
        public override RecordList<string> CreateColumnNameList(string catalog, string schema, string table) {
            StringBuilder query = new StringBuilder();
            RecordList<string> keys = new RecordList<string>();
            string escapedTable = table == null ? null : table.Replace("'", "''");
            query.Append("SELECT sg.rdb$field_name AS field_name FROM rdb$indices ix ");
            query.Append("LEFT JOIN rdb$index_segments sg ON ix.rdb$index_name = sg.rdb$index_name ");
            query.Append("LEFT JOIN rdb$relation_constraints rc ON rc.rdb$index_name = ix.rdb$index_name ");
            // Filtering on rc after the left joins keeps only segments of the index behind the
            // table's primary-key constraint.
            query.Append("WHERE rc.rdb$constraint_type = 'PRIMARY KEY' AND rc.rdb$relation_name = '").Append(escapedTable).Append("'");
            ResultReader reader = this.ExecuteDataReader(query.ToString(), (EvdeFen.Sql.QueryParameterCollection)null);
            while (reader.x()) {
                // Firebird upper-cases the unquoted alias field_name, so the column is read as
                // FIELD_NAME.
                keys.Add(StringUtil.nh(reader.W("FIELD_NAME")));
            }

            return keys;
        }

        /// <summary>
        /// Builds one ColumnInfo from the reader's current row, using the aliases set in the
        /// GetColumns query.
        /// </summary>
        protected internal override EvdeFen.Sql.ColumnInfo CreateColumnInfo(ResultReader reader, RecordList<string> primaryKeys, string catalog, string schema, string table) {
            string tableCatalog = StringUtil.nh(reader.o("TABLE_CATALOG", catalog));
            string tableSchema = StringUtil.nh(reader.o("TABLE_SCHEMA", schema));
            string tableName = StringUtil.nh(reader.o("TABLE_NAME", table));
            string columnName = StringUtil.nh(reader.W("COLUMN_NAME"));
            string fieldType = StringUtil.nh(reader.W("FIELD_TYPE"));
            int typeCode = this.GetTypeCodeFromName(fieldType);
            // Only an IDENTITY_TYPE of 1 marks an identity column, and any other value gives
            // false.
            bool isIdentity = reader.G("IDENTITY_TYPE") == 1;
            int columnSize = reader.C("COLUMN_SIZE", 2000);
            string searchable = "true";
            // Properties are stored as alternating name and value entries, so each name must be
            // followed by its value. SystemDataType holds the CASE type name and isSearchable is
            // always the text true.
            RecordList<string> properties = new RecordList<string>();
            properties.Add("SystemDataType");
            properties.Add(fieldType);
            properties.Add("isSearchable");
            properties.Add(searchable);
            if (typeCode == 3) {
                columnSize = 1;
            }

            // The nullable argument is read from COLUMN_NULLABLE, where 1 marks a NOT NULL
            // column. Primary key membership is an
            // exact name match, so both lists must use the same name form.
            return new EvdeFen.Sql.ColumnInfo(reader.G("ORDINAL_POSITION"), tableCatalog, tableSchema, tableName, columnName, typeCode, 0, columnSize, reader.C("NUMERIC_PRECISION", 0), reader.C("NUMERIC_SCALE", 0), false, true, false, reader.G("COLUMN_NULLABLE") != 1, reader.G("IS_READONLY") == 1, primaryKeys.Contains(columnName), isIdentity, StringUtil.nh(reader.W("DESCRIPTION")), (string)null, properties);
        }

        /// <summary>
        /// Uses the same spelling as the FireBird part of the tag tested in IsMetadataTable.
        /// </summary>
        protected internal override string GetProviderName() {
            string name = "FireBird";
            return name;
        }

        /// <summary>
        /// Ignores all three arguments and returns a new OdbcStandardTypeMap on each call.
        /// </summary>
        protected internal override DialectSupport CreateQueryProcessor(string first, string second, TypedHashtable<string, string> options) {
            DialectSupport processor = new OdbcStandardTypeMap();
            return processor;
        }

        /// <summary>
        /// Maps the type names written by the GetColumns CASE back to numeric codes. The checks run
        /// in order and the first match wins. VARCHAR, CHAR and CSTRING share code 16, BLOB_ID and
        /// blob sub-type names share code 1, and a name that matches none of the checks also gets
        /// 16.
        /// </summary>
        protected internal override int GetTypeCodeFromName(string typeName) {
            if (StringUtil.oL(typeName, "SMALLINT", true)) {
                return 10;
            } else if (StringUtil.sx("INTEGER", typeName)) {
                return 11;
            } else if (StringUtil.sx("BIGINT", typeName)) {
                return 12;
            } else if (StringUtil.oL(typeName, "NUMERIC", true)) {
                return 21;
            } else if (StringUtil.sx("DECIMAL", typeName)) {
                return 7;
            } else if (StringUtil.sx("FLOAT", typeName)) {
                return 15;
            } else if (StringUtil.sx("DOUBLE", typeName)) {
                return 8;
            } else if (StringUtil.sx("DATE", typeName)) {
                return 5;
            } else if (StringUtil.sx("TIME", typeName)) {
                return 17;
            } else if (StringUtil.sx("TIMESTAMP", typeName)) {
                return 6;
            } else if (StringUtil.oL(typeName, "VARCHAR", true)) {
                return 16;
            } else if (StringUtil.oL(typeName, "CHAR", true)) {
                return 16;
            } else if (StringUtil.oL(typeName, "CSTRING", true)) {
                return 16;
            } else if (StringUtil.sx("BLOB_ID", typeName)) {
                return 1;
            } else {
                return StringUtil.oL(typeName, "BLOB SUB_TYPE ", true) ? 1 : 16;
            }
        }

        /// <summary>
        /// Returns false when StringUtil.Xh holds for the value. Otherwise it returns the result of
        /// testing the value against the ODBC FireBird tag.
        /// </summary>
        public static bool IsMetadataTable(string value) {
            return !StringUtil.Xh(value) && StringUtil.st(value, "System.Data.Odbc:FireBird");
        }
    }
}
