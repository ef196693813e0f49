/*
 * Converts stored-procedure metadata (SpInfo) to and from rows of the sys_sps cache table. Columns
 * fixes six cache columns, BuildValues emits one value per column in that order, and ReadRecord
 * rebuilds an SpInfo from a row that CachingDataAccess reads.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class ProcedureInfoMapper : MetadataMapper<SpInfo>
    {
        public static ColumnSpec CatalogNameColumn = new ColumnSpec("CatalogName", 0);
        public static ColumnSpec SchemaNameColumn = new ColumnSpec("SchemaName", 1);
        public static ColumnSpec ProcedureNameColumn = new ColumnSpec("ProcedureName", 2);
        public static ColumnSpec ProcedureTypeColumn = new ColumnSpec("ProcedureType", 3);
        public static ColumnSpec DescriptionColumn = new ColumnSpec("Description", 4);
        public static ColumnSpec ExtraInfoColumn = new ColumnSpec("ExtraInfo", 5, 16, 65535);
        /// <summary>
        /// CacheRecords binds BuildValues' items to these six columns by position, so both lists
        /// must keep the same order and length.
        /// </summary>
        public static ColumnSpec[] Columns = new ColumnSpec[] { CatalogNameColumn, SchemaNameColumn, ProcedureNameColumn, ProcedureTypeColumn, DescriptionColumn, ExtraInfoColumn };

        public override ColumnSpec[] GetColumnDescriptors()
        {
            return Columns;
        }

        public override ObjectList BuildValues(object field)
        {
            SpInfo s = (SpInfo)field;
            ObjectList map = new ObjectList();
            map.Add(s.GetCatalogName());
            map.Add(s.GetSchemaName());
            map.Add(s.GetProcedureName());
            map.Add(s.GetProcedureType());
            map.Add(s.GetDescription());
            map.Add(SerializeExtraInfo(s));
            return map;
        }

        public override SpInfo ReadRecord(IResultSet rs)
        {
            string catalog = ReadStringOrDefault(rs, CatalogNameColumn.Size, null);
            string schema = ReadStringOrDefault(rs, SchemaNameColumn.Size, null);
            string proc = ReadStringOrDefault(rs, ProcedureNameColumn.Size, null);
            string type = ReadStringOrDefault(rs, ProcedureTypeColumn.Size, null);
            string description = ReadStringOrDefault(rs, DescriptionColumn.Size, null);

            // Only the names of the ExtraInfo entries are kept; their values are not passed to
            // SpInfo.
            ItemList<string> propNames = ParseExtraList(ReadStringOrDefault(rs, ExtraInfoColumn.Size, null));

            return new SpInfo(catalog, schema, proc, type, description, propNames);
        }
    }
}
