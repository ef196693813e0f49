/*
 * Forms the shared base of the metadata mappers. Each subclass declares its cache columns,
 * flattens one item into positional values and rebuilds an item from a row. The helpers here turn
 * result-set cells into typed values, and write and parse extra info as XML of the form
 * <Root><Info name="...">...</Info></Root>.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal abstract class MetadataMapper<TF>
    {
        public abstract ColumnSpec[] GetColumnDescriptors();

        public abstract ObjectList BuildValues(object obj);

        public abstract TF ReadRecord(IResultSet rs);

        protected internal string ReadString(IResultSet rs, int idx)
        {
            string str = (string)rs.GetValue(idx, 16);
            return (str != null) ? str : null;
        }

        protected internal object ReadValue(IResultSet rs, int idx)
        {
            // DBNull is turned into null, so ReadInt and ReadBool only need a null test before
            // falling back to their defaults.
            object obj = rs.GetValue(idx);
            return (obj != null && !(obj is DBNull)) ? obj : null;
        }

        protected internal int ReadInt(IResultSet rs, int idx, int defaultValue)
        {
            object obj = ReadValue(rs, idx);
            // Non-null cells are cast to string before parsing. A cell of another type throws, and
            // the row readers in CachingDataAccess catch that as a cache miss.
            return (obj == null) ? defaultValue : Utilities.ParseIntOrDefault((string)obj, defaultValue);
        }

        protected internal bool ReadBool(IResultSet rs, int idx, bool defaultValue)
        {
            object obj = ReadValue(rs, idx);
            return (obj == null) ? defaultValue : Utilities.ParseBoolStrict((string)obj, defaultValue);
        }

        protected internal string ReadStringOrDefault(IResultSet rs, int idx, string defaultValue)
        {
            String str = ReadString(rs, idx);
            return (str == null) ? defaultValue : str;
        }

        protected internal PropertyMap BuildRootInfo(string info_xml)
        {
            if (!Utilities.IsNullOrEmpty(info_xml))
            {
                NamedColumnRecorder parser = new NamedColumnRecorder();
                // Only /Root/Info elements are collected, as a name-to-value map. AdvancedInfo
                // entries are read separately by BuildAdvancedInfo.
                parser.AddMatch("/Root/Info");
                parser.f(info_xml);
                return parser.GetValues();
            }
            return null;
        }
        
        protected internal ItemList<string> ParseExtraList(string info_xml)
        {
            if (!Utilities.IsNullOrEmpty(info_xml))
            {
                // Uses the same /Root/Info path as BuildRootInfo, but returns only the entry
                // names.
                NamedColumnList parser = new NamedColumnList();
                parser.AddMatch("/Root/Info");
                parser.f(info_xml);
                return parser.GetNames();
            }
            return null;
        }

        protected internal PropertyMap BuildAdvancedInfo(string adv_info_xml)
        {
            if (!Utilities.IsNullOrEmpty(adv_info_xml))
            {
                NamedColumnRecorder parser = new NamedColumnRecorder();
                parser.AddMatch("/Root/AdvancedInfo");
                parser.f(adv_info_xml);
                return parser.GetValues();
            }
            return null;
        }

        protected internal string SerializeExtraInfo(TF field)
        {
            // Items that do not implement IExtraInfo get null. The null is stored as it is and
            // read back as a null map or list.
            IExtraInfo extraInfo = field as IExtraInfo;
            if (extraInfo != null)
            {
                TextBuilder sb = new TextBuilder();
                sb.uS("<Root>");
                String[] keys = extraInfo.ListExtraInfoNames();
                foreach (String key in keys)
                {
                    String val = extraInfo.GetExtraInfo(key);
                    // For one key k with value v this yields <Root><Info name="k">v</Info></Root>,
                    // with k and v first passed through EncodeHtml.
                    sb.uS("<Info name=\"").uS(Utilities.EncodeHtml(key)).uS("\">");
                    sb.uS(Utilities.EncodeHtml(val));
                    sb.uS("</Info>");
                }
                // The hook runs before </Root> is written, so any AdvancedInfo element a subclass
                // adds sits under /Root, where BuildAdvancedInfo looks for it.
                WriteAdvancedInfo(field, sb);
                sb.uS("</Root>");
                return sb.ToString();
            }
            return null;
        }

        /// <summary>
        /// Writes nothing here; ProcedureParameterMapper overrides it.
        /// </summary>
        protected internal virtual void WriteAdvancedInfo(TF field, TextBuilder sb)
        {

        }
    }
}
