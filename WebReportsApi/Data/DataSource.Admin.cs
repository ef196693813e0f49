using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WebReports.Api.Data
{
    public partial class DataSource
    {
        /// <summary>The delimiter an ODBC source quotes names with.</summary>
        public string OdbcDelim { get; set; }

        /// <summary>The kind of file of a file source, from the extension of its connection (xml, json, csv, ...).</summary>
        [XmlIgnore] public string FileType
        {
            get
            {
                if (DbType != "file" || string.IsNullOrEmpty(DataConnStr) || DataConnStr.TrimStart().StartsWith("<"))
                    return DbType == "file" ? "xml" : null;
                return System.IO.Path.GetExtension(DataConnStr).TrimStart('.').ToLowerInvariant();
            }
        }
    }

    public partial class DataSourceCollection
    {
        public List<DataSource> GetListSortedByName()
        {
            return this.OrderBy(d => d.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }
    }

    public static partial class DataObjectType
    {
        /// <summary>True for the object types that are a statement rather than a named database object.</summary>
        public static bool IsStmtType(string objectType)
        {
            return string.Equals(objectType, "sql", StringComparison.OrdinalIgnoreCase);
        }
    }
}

namespace WebReports.Api.Data
{
    public partial class DataSource
    {
        [XmlIgnore] public bool IsStatic { get { return false; } }
    }
}
