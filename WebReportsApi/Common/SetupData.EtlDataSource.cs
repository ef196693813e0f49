using System.Xml.Serialization;

namespace WebReports.Api.Common
{
    public partial class SetupData
    {
        /// <summary>The data source an ETL report designer session loads into (-1: none).</summary>
        [XmlIgnore] public int EtlDataSourceId { get; set; } = -1;
    }
}
