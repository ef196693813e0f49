using System;
using System.Xml.Linq;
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

        /// <summary>The report the session works on, or null; SetupData.ActiveReportId names it.</summary>
        public ReportObject Active
        {
            get { return active; }
            set
            {
                active = value;
                if (pageInfo.SetupData != null)
                    pageInfo.SetupData.ActiveReportId = value == null ? null : string.IsNullOrEmpty(value.Id) ? value.Name : value.Id;
            }
        }
        ReportObject active;

        /// <summary>Reads the report stored under name (a path in the report store) and makes it the active one; null when there is none.</summary>
        public ReportObject LoadFromRepository(string name, bool isDesign = false, string udfData = null, bool isApi = false)
        {
            string xml = string.IsNullOrEmpty(name) ? null : ReportMgmtBase.GetObject(pageInfo).GetReportXml(name);
            if (xml == null)
                return null;
            ReportObject report = ReportObject.FromXml(pageInfo, xml);
            report.Name = name;
            Active = report;
            return report;
        }

        public ReportObject LoadFromRepository(string name, string udfData, bool isApi = false)
        {
            return LoadFromRepository(name, false, udfData, isApi);
        }

        public void SaveToRepository(ReportObject report)
        {
            // a report is stored under its name: one without a name part would be a nameless file
            if (string.IsNullOrWhiteSpace(System.IO.Path.GetFileName((report.Name ?? "").Replace('\\', '/'))))
                throw new WrUserMessage("ReportNameEmptyFolderMsg");
            ReportMgmtBase.GetObject(pageInfo).SaveReportXml(report.Name, report.GetOuterXml());
        }

        /// <summary>Removes the stored report.</summary>
        public void Delete(string name, string udfData)
        {
            var store = ReportMgmtBase.GetObject(pageInfo);
            if (!store.ExistReport(name))
                throw new Exception("Report '" + name + "' does not exist.");
            store.DeleteReport(name);
        }

        /// <summary>Stores a copy of the report srcName under destName.</summary>
        public void Copy(string srcName, string destName, string udfData)
        {
            var store = ReportMgmtBase.GetObject(pageInfo);
            string xml = store.GetReportXml(srcName);
            if (xml == null)
                throw new Exception("Report '" + srcName + "' does not exist.");
            // the copy is a report of its own: schedules and cache jobs name a report by its id
            var copy = XElement.Parse(xml);
            copy.SetAttributeValue("Id", Guid.NewGuid().ToString());
            store.SaveReportCopyXml(destName, copy.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>Builds a report from the client's copy of it and makes it the session's active one (the one the designers change).</summary>
        public Report LoadFromData(string data)
        {
            var report = (Report)ReportObject.FromClientSideData(pageInfo, data);
            Active = report;
            return report;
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
