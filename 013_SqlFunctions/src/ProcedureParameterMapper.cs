/*
 * Converts procedure-parameter metadata (SpParameterInfo) to and from rows of the sys_spparams
 * cache table. Columns fixes 15 cache columns, BuildValues emits 15 values in the same order, and
 * ReadRecord rebuilds the item from one row. IsRequired has no column of its own:
 * WriteAdvancedInfo embeds it in the ExtraInfo XML, and ReadRecord parses it back out of that same
 * cell.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class ProcedureParameterMapper : MetadataMapper<SpParameterInfo>
    {
        public static ColumnSpec OrdinalColumn = new ColumnSpec("Ordinal", 0);
        public static ColumnSpec IdColumn = new ColumnSpec("Id", 1);
        public static ColumnSpec CatalogNameColumn = new ColumnSpec("CatalogName", 2);
        public static ColumnSpec SchemaNameColumn = new ColumnSpec("SchemaName", 3);
        public static ColumnSpec ProcedureNameColumn = new ColumnSpec("ProcedureName", 4);
        public static ColumnSpec ParameterNameColumn = new ColumnSpec("ParameterName", 5);
        public static ColumnSpec ParamTypeColumn = new ColumnSpec("ParamType", 6);
        public static ColumnSpec DataTypeColumn = new ColumnSpec("DataType", 7);
        public static ColumnSpec ColumnSizeColumn = new ColumnSpec("ColumnSize", 8);
        public static ColumnSpec PrecisionColumn = new ColumnSpec("Precision", 9);
        public static ColumnSpec ScaleColumn = new ColumnSpec("Scale", 10);
        public static ColumnSpec IsNullableColumn = new ColumnSpec("IsNullable", 11);
        public static ColumnSpec DataTypeNameColumn = new ColumnSpec("DataTypeName", 12);
        public static ColumnSpec DescriptionColumn = new ColumnSpec("Description", 13);
        public static ColumnSpec ExtraInfoColumn = new ColumnSpec("ExtraInfo", 14, 16, 65535);
        /// <summary>
        /// BuildValues adds one value for each of these 15 specs, in this order. A different count
        /// makes CacheRecords throw and drop the cache table.
        /// </summary>
        public static ColumnSpec[] Columns = new ColumnSpec[] { OrdinalColumn, IdColumn, CatalogNameColumn, SchemaNameColumn, 
            ProcedureNameColumn, ParameterNameColumn, ParamTypeColumn, DataTypeColumn, ColumnSizeColumn, PrecisionColumn, ScaleColumn,
            IsNullableColumn, DataTypeNameColumn, DescriptionColumn, ExtraInfoColumn };

        public override ColumnSpec[] GetColumnDescriptors()
        {
            return Columns;
        }

        public override ObjectList BuildValues(object field)
        {
            SpParameterInfo s = (SpParameterInfo)field;
            ObjectList map = new ObjectList();
            map.Add(s.GetOrdinal());
            map.Add(s.GetId());
            map.Add(s.GetCatalogName());
            map.Add(s.GetSchemaName());
            map.Add(s.GetProcedureName());
            map.Add(s.GetParameterName());
            map.Add(s.GetParamType());
            map.Add(s.GetDataType());
            map.Add(s.GetColumnSize());
            map.Add(s.GetPrecision());
            map.Add(s.GetScale());
            map.Add(s.GetIsNullable());
            map.Add(s.GetDataTypeName());
            map.Add(s.GetDescription());
            // When the item implements IExtraInfo, SerializeExtraInfo also calls the
            // WriteAdvancedInfo override below, so IsRequired is stored in this cell.
            map.Add(SerializeExtraInfo(s));
            return map;
        }

        public override SpParameterInfo ReadRecord(IResultSet rs)
        {
            // A null or DBNull cell takes the given default: Ordinal, ParamType and Scale read as
            // 0, and IsNullable reads as true.
            int ordinal = ReadInt(rs, OrdinalColumn.Size, 0);
            string id = ReadStringOrDefault(rs, IdColumn.Size, null);
            string catalog = ReadStringOrDefault(rs, CatalogNameColumn.Size, null);
            string schema = ReadStringOrDefault(rs, SchemaNameColumn.Size, null);
            string proc = ReadStringOrDefault(rs, ProcedureNameColumn.Size, null);
            string param = ReadStringOrDefault(rs, ParameterNameColumn.Size, null);
            int type = ReadInt(rs, ParamTypeColumn.Size, 0);
            int dataType = ReadInt(rs, DataTypeColumn.Size, 16);
            int columnSize = ReadInt(rs, ColumnSizeColumn.Size, 255);
            int precision = ReadInt(rs, PrecisionColumn.Size, 255);
            int scale = ReadInt(rs, ScaleColumn.Size, 0);
            bool isNullable = ReadBool(rs, IsNullableColumn.Size, true);
            String typeName = ReadStringOrDefault(rs, DataTypeNameColumn.Size, null);
            String description = ReadStringOrDefault(rs, DescriptionColumn.Size, null);
            
            // The ExtraInfo cell is read once and parsed twice. BuildAdvancedInfo takes the
            // /Root/AdvancedInfo entries, and ParseExtraList takes the names of the /Root/Info
            // entries.
            String adv_info = ReadStringOrDefault(rs, ExtraInfoColumn.Size, null);
            PropertyMap infoMap = BuildAdvancedInfo(adv_info);
            // WriteAdvancedInfo stores "True" or "False" under the key IsRequired; false is the
            // fallback passed here.
            bool isRequired = Utilities.ParseBoolStrict((string)infoMap.GetValue("IsRequired"), false);
            ItemList<string> propNames = ParseExtraList(adv_info);
            
            return new SpParameterInfo(ordinal, id, catalog, schema, proc, param, type,
                dataType, columnSize, precision, scale,
                isNullable, isRequired, typeName, description, propNames);
        }

        /// <summary>
        /// Appends &lt;AdvancedInfo name="IsRequired"&gt;True&lt;/AdvancedInfo&gt;, or False,
        /// before the closing &lt;/Root&gt;. ReadRecord reads it back through BuildAdvancedInfo
        /// under the key IsRequired.
        /// </summary>
        protected internal override void WriteAdvancedInfo(SpParameterInfo field, TextBuilder sb)
        {
            sb.uS("<AdvancedInfo name=\"").uS("IsRequired").uS("\">");
            sb.uS(field.GetIsRequired() ? "True" : "False");
            sb.uS("</AdvancedInfo>");
        }
    }
}
