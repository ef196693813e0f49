using System;
using WebReports.Api.Common;
using WebReports.Api.ReportMgmt;

namespace WebReports.Api.Reports
{
    /// <summary>
    /// Loads and saves report objects: from and to the report store (by name), from a client's copy, and the
    /// session's active report (SaveToApi), which an Api session keeps with its saved data.
    /// </summary>
    public partial class ReportObjectFactory
    {
        readonly PageInfo pageInfo;

        public ReportObjectFactory(PageInfo pageInfo) { this.pageInfo = pageInfo; }

        /// <summary>The report the session works on, or null.</summary>
        public ReportObject Active { get; set; }

        /// <summary>Reads the report stored under name (a path in the report store).</summary>
        public ReportObject LoadFromRepository(string name, bool isDesign = false, string udfData = null, bool throwIfMissing = true)
        {
            string xml = ReportMgmtBase.GetObject(pageInfo).GetReportXml(name);
            if (xml == null)
            {
                if (throwIfMissing)
                    throw new Exception("Report '" + name + "' does not exist.");
                return null;
            }
            ReportObject report = ReportObject.FromXml(pageInfo, xml);
            report.Name = name;
            return report;
        }

        public ReportObject LoadFromRepository(string name, string udfData, bool throwIfMissing = true)
        {
            return LoadFromRepository(name, false, udfData, throwIfMissing);
        }

        public void SaveToRepository(ReportObject report)
        {
            ReportMgmtBase.GetObject(pageInfo).SaveReportXml(report.Name, report.GetOuterXml());
        }

        /// <summary>Builds a report from the client's copy of it.</summary>
        public ReportObject LoadFromData(string data)
        {
            return ReportObject.FromClientSideData(pageInfo, data);
        }

        /// <summary>Makes the report the session's active one.</summary>
        public void SaveToApi(ReportObject report) { Active = report; }

        public ReportObject LoadFromApi(bool isDesign, bool throwIfMissing)
        {
            if (Active == null && throwIfMissing)
                throw new Exception("The session has no active report.");
            return Active;
        }
    }
}
