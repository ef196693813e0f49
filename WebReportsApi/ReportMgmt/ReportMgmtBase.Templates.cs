using System;
using System.IO;
using WebReports.Api.Common;

namespace WebReports.Api.ReportMgmt
{
    public partial class ReportMgmtBase
    {
        /// <summary>The store keeps every report type under one extension (ReportFileExtension); the type is in the XML.</summary>
        public string GetReportExtension(wrReportType reportType) { return ""; }

        /// <summary>A stored name carries no type (see GetReportExtension): Advanced; LoadReport takes the type from the XML.</summary>
        public wrReportType GetReportTypeFromFullName(string fullName) { return wrReportType.Advanced; }

        public string GetReportNameFromFullName(string fullName) { return fullName; }

        public void SaveReportXml(wrReportType reportType, string reportName, string xml) { SaveReportXml(reportName, xml); }

        private string TemplatePath(string name)
        {
            if (string.IsNullOrEmpty(name) || Path.GetFileName(name) != name)
                throw new ArgumentException("Invalid template name: " + name);
            return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(RootPath).TrimEnd(Path.DirectorySeparatorChar)), "Templates", name);
        }

        /// <summary>The template file's text; throws when there is none.</summary>
        public virtual string GetTemplate(string name) { return File.ReadAllText(TemplatePath(name)); }

        public virtual void SaveTemplate(string name, byte[] data)
        {
            var fn = TemplatePath(name);
            Directory.CreateDirectory(Path.GetDirectoryName(fn));
            File.WriteAllBytes(fn, data);
        }
    }
}
