using System;
using System.Xml.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.ReportMgmt
{
    public partial class ReportMgmtBase
    {
        /// <summary>The stored report's XML and its kind (null, with null XML, when there is no such report).</summary>
        public string GetReportXml(string reportName, out wrReportType? reportType)
        {
            string xml = GetReportXml(reportName);
            reportType = null;
            wrReportType t;
            if (xml != null && Enum.TryParse((string)XElement.Parse(xml).Attribute("ReportType"), out t)) reportType = t;
            else if (xml != null) reportType = wrReportType.Advanced;
            return xml;
        }
    }
}
