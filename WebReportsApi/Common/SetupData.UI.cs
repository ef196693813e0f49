using System.Xml.Serialization;

namespace WebReports.Api.Common
{
    public partial class SetupData
    {
        /// <summary>A session of the admin console.</summary>
        [XmlIgnore] public bool IsAdmin { get; set; }
        /// <summary>Which designer the session works in.</summary>
        [XmlIgnore] public wrReportDesignerMode ReportDesignerMode { get; set; }
    }
}
