using WebReports.Api.Common;
using WebReports.Api.Composite;

namespace WebReports.Api.Reports
{
    /// <summary>A field of a data object as the filter values dialog lists it (client model).</summary>
    public partial class ReportFilterDataField { }

    public partial class Filter
    {
        /// <summary>A filter comparing values of a parameter's type.</summary>
        public Filter(PageInfo pageInfo, DataType dataType) : this(pageInfo, (int)CompositeReportUtils.FilterDataType(dataType)) { }
    }

    public partial class Entity
    {
        /// <summary>A parameter dropdown's data object (its values are shown escaped).</summary>
        [System.Xml.Serialization.XmlIgnore] public bool IsParameterEntity { get; set; }
    }

    public partial class EntityObjectManager
    {
        /// <summary>The data object reading this db name (table, view, ...) of the data source; null when there is none.</summary>
        public Entity GetEntityByDbName(string dbName, int dataSourceId)
        {
            return string.IsNullOrEmpty(dbName) ? null : Find(e => e.DataSourceId == dataSourceId && string.Equals(e.DbName, dbName, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
