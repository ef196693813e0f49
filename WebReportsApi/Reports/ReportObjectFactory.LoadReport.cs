using System;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    public partial class ReportObjectFactory
    {
        /// <summary>A report object from its stored XML, named name.</summary>
        public static ReportObject LoadReport(PageInfo pageInfo, wrReportType reportType, string name, string xml, bool isDesign)
        {
            var report = ReportObject.FromXml(pageInfo, xml);
            report.Name = name;
            return report;
        }
    }
}
