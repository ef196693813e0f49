using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.ReportMgmt
{
    // The report list as the report tree and the designers' name dialog read it, and the checks on new names.
    public partial class ReportMgmtBase
    {
        /// <summary>What a report list load found: how many folders and reports it listed.</summary>
        public partial class wrReportListResult
        {
            public int FolderCount { get; set; }
            public int ReportCount { get; set; }
        }

        /// <summary>The counts of the last GetReportList.</summary>
        public wrReportListResult ReportListResult { get; private set; } = new wrReportListResult();

        /// <summary>
        /// The folder tree with its reports (see GetReportListXml); with searchText, only the reports whose name or
        /// description holds it (the report tree's search of names and descriptions), each with its folder path as its name.
        /// With includeAllFolders, all folders whatever the active role.
        /// </summary>
        public XmlDocument GetReportList(string searchText, bool includeAllFolders, string reportPath, bool includeReports)
        {
            var list = XElement.Parse(includeAllFolders ? GetStoreListXml() : GetReportListXml());
            if (!string.IsNullOrEmpty(searchText))
            {
                Func<XElement, string> path = e => string.Join("\\", e.AncestorsAndSelf("entity").Reverse().Select(a => (string)a.Element("name")));
                list = new XElement("reportlist", list.Descendants("entity").Where(e => (string)e.Element("leaf_flag") == "true"
                        && (((string)e.Element("name")).IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0
                        || GetReportDescription(path(e)).IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0))
                    .Select(e => { var copy = new XElement(e); copy.Element("name").Value = path(e); return copy; }));
            }
            ReportListResult = new wrReportListResult
            {
                FolderCount = list.Descendants("entity").Count(e => (string)e.Element("leaf_flag") != "true"),
                ReportCount = list.Descendants("entity").Count(e => (string)e.Element("leaf_flag") == "true")
            };
            var doc = new XmlDocument();
            doc.LoadXml(list.ToString(SaveOptions.DisableFormatting));
            return doc;
        }

        /// <summary>The stored report's description (a report's Design attribute, a composite report's or ExpressView's element); "" without one.</summary>
        string GetReportDescription(string reportName)
        {
            try
            {
                XElement report = XElement.Parse(GetReportXml(reportName) ?? "<Report />");
                return (string)report.Element("Design")?.Attribute("Description") ?? (string)report.Element("Description") ?? "";
            }
            catch (XmlException)
            {
                return "";
            }
        }

        /// <summary>Moves a folder (with its reports) to another path.</summary>
        public virtual void MoveFolder(string oldFullName, string newFullName)
        {
            string to = GetFullPath(newFullName);
            if (Directory.Exists(to)) throw new WrUserMessage("FolderExistsMsg", newFullName);
            Directory.Move(GetFullPath(oldFullName), to);
        }

        /// <summary>A new report name (folder\name) must have a name part of allowed characters and name no stored report.</summary>
        public void ValidateReportName(string newReportNameFull, string udfData = null, bool askQuestions = false)
        {
            string name = Path.GetFileName((newReportNameFull ?? "").Replace('\\', '/'));
            if (string.IsNullOrWhiteSpace(name)) throw new WrUserMessage("ReportNameEmptyFolderMsg");
            string invalid = ReportMgmtFileSystem.GetInvalidPathChar(name);
            if (invalid != null) throw new WrUserMessage("ReportNameInvalidCharacterMsg", invalid);
            if (ExistReport(newReportNameFull)) throw new WrUserMessage("ReportNameExistsMsg", newReportNameFull);
        }
    }

    /// <summary>The rules the file-system report store puts on names.</summary>
    public static partial class ReportMgmtFileSystem
    {
        static readonly string[] reserved = { "CON", "PRN", "AUX", "NUL", "COM1", "COM2", "COM3", "COM4", "LPT1", "LPT2", "LPT3" };

        /// <summary>The first character of name a file name may not hold (also / \ : * ? " &lt; &gt; |); null when there is none.</summary>
        public static string GetInvalidPathChar(string name)
        {
            int i = (name ?? "").IndexOfAny(Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray());
            return i < 0 ? null : name[i].ToString();
        }

        /// <summary>The name is one the operating systems keep for devices.</summary>
        public static bool IsFilenameReserved(string name)
        {
            return reserved.Contains((name ?? "").Trim().ToUpperInvariant());
        }
    }
}
