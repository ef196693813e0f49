using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WebReports.Api.Data
{
    public partial class DataSource
    {
        /// <summary>Comes from a static (parent) configuration: shown, not edited.</summary>
        [XmlIgnore] public bool IsStatic { get; set; }
        /// <summary>For file data sources: excel, xml or excelxml.</summary>
        public string FileType { get; set; } = "";
        /// <summary>The identifier quote characters of an ODBC source.</summary>
        public string OdbcDelim { get; set; }
    }

    public partial class DataSourceCollection
    {
        public List<DataSource> GetListSortedByName()
        {
            return this.OrderBy(d => d.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }
    }

    /// <summary>A data-loading (ETL) job of the setup: it loads the data object ObjectName of a data source.</summary>
    public partial class EtlJobObject
    {
        [XmlAttribute] public string Name { get; set; }
        public string ObjectName { get; set; }
        public int DataSourceId { get; set; }
    }
}
