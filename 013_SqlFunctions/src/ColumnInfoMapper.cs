/*
 * Converts ColumnInfo metadata to and from rows of the column cache table that CachingDataAccess
 * keeps as sys_tablecolumns. Columns lists the 23 cache columns. BuildValues flattens one
 * ColumnInfo into values in that same order, and ReadRecord rebuilds a ColumnInfo from one cached
 * row. CacheRecords uses GetColumnDescriptors both to create the table and to name its insert
 * parameters, then binds BuildValues' items to those parameters by position, so the two orders
 * must agree. Extra properties travel as XML in the last column and come back as a PropertyMap.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class ColumnInfoMapper : MetadataMapper<ColumnInfo>
    {
        /// <summary>
        /// ReadRecord passes each spec's Size as the result-set column index. The order of these
        /// specs, the order of Columns and the order of the Adds in BuildValues must therefore move
        /// together: adding or moving a spec means changing all three.
        /// </summary>
        public static ColumnSpec OrdinalColumn = new ColumnSpec("Ordinal", 0);
        public static ColumnSpec IdColumn = new ColumnSpec("Id", 1);
        public static ColumnSpec CatalogNameColumn = new ColumnSpec("CatalogName", 2);
        public static ColumnSpec SchemaNameColumn = new ColumnSpec("SchemaName", 3);
        public static ColumnSpec TableNameColumn = new ColumnSpec("TableName", 4);
        public static ColumnSpec TableAliasColumn = new ColumnSpec("TableAlias", 5);
        public static ColumnSpec ColumnNameColumn = new ColumnSpec("ColumnName", 6);
        public static ColumnSpec ColumnAliasColumn = new ColumnSpec("ColumnAlias", 7);
        public static ColumnSpec DataTypeColumn = new ColumnSpec("DataType", 8);
        public static ColumnSpec ColumnSizeColumn = new ColumnSpec("ColumnSize", 9);
        public static ColumnSpec PrecisionColumn = new ColumnSpec("Precision", 10);
        public static ColumnSpec ScaleColumn = new ColumnSpec("Scale", 11);
        public static ColumnSpec DataTypeNameColumn = new ColumnSpec("DataTypeName", 12);
        public static ColumnSpec IsDbGeneratedColumn = new ColumnSpec("IsDbGenerated", 13);
        public static ColumnSpec IsOwnedByDbColumn = new ColumnSpec("IsOwnedByDB", 14);
        public static ColumnSpec IsHiddenColumn = new ColumnSpec("IsHidden", 15);
        public static ColumnSpec IsNullableColumn = new ColumnSpec("IsNullable", 16);
        public static ColumnSpec IsReadonlyColumn = new ColumnSpec("IsReadonly", 17);
        public static ColumnSpec IsKeyColumn = new ColumnSpec("IsKey", 18);
        public static ColumnSpec IsAutoIncrementColumn = new ColumnSpec("IsAutoIncrement", 19);
        public static ColumnSpec DescriptionColumn = new ColumnSpec("Description", 20);
        public static ColumnSpec ReferenceColumn = new ColumnSpec("Reference", 21);
        /// <summary>
        /// ExtraInfo holds the XML text built by SerializeExtraInfo, and it is the only spec here
        /// built with the two extra constructor arguments.
        /// </summary>
        public static ColumnSpec ExtraInfoColumn = new ColumnSpec("ExtraInfo", 22, 16, 65535);
        public static ColumnSpec[] Columns = new ColumnSpec[] {
            OrdinalColumn, IdColumn,
            CatalogNameColumn, SchemaNameColumn, TableNameColumn, TableAliasColumn, ColumnNameColumn, ColumnAliasColumn,
            DataTypeColumn, ColumnSizeColumn, PrecisionColumn, ScaleColumn, DataTypeNameColumn, IsDbGeneratedColumn,
            IsOwnedByDbColumn, IsHiddenColumn, IsNullableColumn, IsReadonlyColumn, IsKeyColumn, IsAutoIncrementColumn, DescriptionColumn, ReferenceColumn, ExtraInfoColumn };

        public override ColumnSpec[] GetColumnDescriptors()
        {
            return Columns;
        }

        /// <summary>
        /// Returns exactly 23 values, paired with Columns by position. If the count differed,
        /// CacheRecords would throw inside its try block, drop the cache table and cache nothing.
        /// </summary>
        public override ObjectList BuildValues(object field)
        {
            ColumnInfo c = (ColumnInfo)field;
            ObjectList map = new ObjectList();

            map.Add(c.GetOrdinal());
            // Id here, and DataTypeName further down, are written as empty strings instead of
            // being read from the ColumnInfo. This keeps the position count at 23.
            map.Add("");
            map.Add(c.GetCatalogName());
            map.Add(c.GetSchemaName());
            map.Add(c.GetTableName());
            map.Add(c.GetTableAlias());
            map.Add(c.GetColumnName());
            map.Add(c.GetColumnAlias());
            map.Add(c.GetDataType());
            map.Add(c.GetColumnSize());
            map.Add(c.GetPrecision());
            map.Add(c.GetScale());
            map.Add("");
            map.Add(c.GetIsDbGenerated());
            map.Add(c.GetIsOwnedByDB());
            map.Add(c.GetIsHidden());
            map.Add(c.GetIsNullable());
            map.Add(c.GetIsReadonly());
            map.Add(c.GetIsKey());
            map.Add(c.GetIsAutoIncrement());
            map.Add(c.GetDescription());
            map.Add(c.GetReference());
            // Null when the ColumnInfo does not implement IExtraInfo; otherwise the XML of its
            // extra info.
            map.Add(SerializeExtraInfo(c));
            return map;
        }

        /// <summary>
        /// ReadColumns calls this once per row. If any read throws, ReadColumns returns null, and
        /// GetColumns treats the whole lookup as a cache miss and asks the next data access
        /// instead.
        /// </summary>
        public override ColumnInfo ReadRecord(IResultSet rs)
        {
            // A null or DBNull cell yields the third argument. For example, an empty Ordinal reads
            // as 0 and an empty IsNullable reads as true.
            int ordinal = ReadInt(rs, OrdinalColumn.Size, 0);
            string id = ReadStringOrDefault(rs, IdColumn.Size, null);
            string catalog = ReadStringOrDefault(rs, CatalogNameColumn.Size, null);
            string schema = ReadStringOrDefault(rs, SchemaNameColumn.Size, null);
            string table = ReadStringOrDefault(rs, TableNameColumn.Size, null);
            string tableAlias = ReadStringOrDefault(rs, TableAliasColumn.Size, null);
            string column = ReadStringOrDefault(rs, ColumnNameColumn.Size, null);
            string columnAlias = ReadStringOrDefault(rs, ColumnAliasColumn.Size, null);
            int dataType = ReadInt(rs, DataTypeColumn.Size, 16);
            int columnSize = ReadInt(rs, ColumnSizeColumn.Size, 255);
            int precision = ReadInt(rs, PrecisionColumn.Size, 255);
            int scale = ReadInt(rs, ScaleColumn.Size, 0);
            string typeName = ReadStringOrDefault(rs, DataTypeNameColumn.Size, null);
            bool isAutoGenerated = ReadBool(rs, IsDbGeneratedColumn.Size, false);
            bool isOwnedByDB = ReadBool(rs, IsOwnedByDbColumn.Size, false);
            bool isHidden = ReadBool(rs, IsHiddenColumn.Size, false);
            bool isNullable = ReadBool(rs, IsNullableColumn.Size, true);
            bool isReadonly = ReadBool(rs, IsReadonlyColumn.Size, false);
            bool isKey = ReadBool(rs, IsKeyColumn.Size, false);
            bool isAutoIncrement = ReadBool(rs, IsAutoIncrementColumn.Size, false);
            string description = ReadStringOrDefault(rs, DescriptionColumn.Size, null);
            string reference = ReadStringOrDefault(rs, ReferenceColumn.Size, null);

            // Unlike the table and procedure mappers, this one keeps the ExtraInfo values and not
            // just their names, by parsing the /Root/Info entries into a PropertyMap. A null or
            // empty cell gives a null map.
            PropertyMap map = BuildRootInfo(ReadStringOrDefault(rs, ExtraInfoColumn.Size, null));

            return new ColumnInfo(ordinal,
                    catalog, schema, table, tableAlias, column, columnAlias,
                    dataType, columnSize, precision, scale,
                    isAutoGenerated, isOwnedByDB,
                    isHidden, isNullable, isReadonly, isKey, isAutoIncrement,
                    description, reference,
                    map);
        }
    }
}
