/*
 * Converts table and view metadata (TableInfo) to and from rows of the sys_tables and sys_views
 * cache tables; CachingDataAccess fills and reads both with this same mapper. Columns fixes eight
 * cache columns, BuildValues emits eight values in that order, and ReadRecord rebuilds a TableInfo
 * from one row.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class TableInfoMapper : MetadataMapper<TableInfo>
    {
        public static ColumnSpec CatalogNameColumn = new ColumnSpec("CatalogName", 0);
        public static ColumnSpec SchemaNameColumn = new ColumnSpec("SchemaName", 1);
        public static ColumnSpec TableNameColumn = new ColumnSpec("TableName", 2);
        public static ColumnSpec TableTypeColumn = new ColumnSpec("TableType", 3);
        public static ColumnSpec PropertiesColumn = new ColumnSpec("Properties", 4);
        public static ColumnSpec RemarkColumn = new ColumnSpec("Remark", 5);
        public static ColumnSpec IsHiddenColumn = new ColumnSpec("IsHidden", 6);
        public static ColumnSpec ExtraInfoColumn = new ColumnSpec("ExtraInfo", 7, 16, 65535);
        /// <summary>
        /// The order and count here must match BuildValues, since CacheRecords pairs each value
        /// with the parameter at the same index.
        /// </summary>
        public static ColumnSpec[] Columns = new ColumnSpec[] { CatalogNameColumn, SchemaNameColumn, TableNameColumn, TableTypeColumn, PropertiesColumn, RemarkColumn, IsHiddenColumn, ExtraInfoColumn };
        
        public override ColumnSpec[] GetColumnDescriptors()
        {
            return Columns;
        }

        public override ObjectList BuildValues(object field)
        {
            TableInfo t = (TableInfo)field;
            ObjectList map = new ObjectList();
            map.Add(t.GetCatalogName());
            map.Add(t.GetSchemaName());
            map.Add(t.GetTableName());
            map.Add(t.GetTableType());
            map.Add(t.GetProperties());
            map.Add(t.GetRemark());
            // ReadRecord reads this back with ReadBool, so a null or DBNull cell gives false.
            map.Add(t.GetIsHidden());
            map.Add(SerializeExtraInfo(t));
            return map;
        }

        public override TableInfo ReadRecord(IResultSet rs)
        {
            string catalog = ReadStringOrDefault(rs, CatalogNameColumn.Size, null);
            string schema = ReadStringOrDefault(rs, SchemaNameColumn.Size, null);
            string name = ReadStringOrDefault(rs, TableNameColumn.Size, null);
            string type = ReadStringOrDefault(rs, TableTypeColumn.Size, null);
            string properties = ReadStringOrDefault(rs, PropertiesColumn.Size, null);
            string remark = ReadStringOrDefault(rs, RemarkColumn.Size, null);
            bool isHidden = ReadBool(rs, IsHiddenColumn.Size, false);

            // Only the ExtraInfo entry names survive the round trip; the values written by
            // SerializeExtraInfo are not passed to TableInfo.
            ItemList<string> propNames = ParseExtraList(ReadStringOrDefault(rs, ExtraInfoColumn.Size, null));

            return new TableInfo(catalog, schema, name, type, properties, remark, isHidden, propNames);
        }
    }
}
