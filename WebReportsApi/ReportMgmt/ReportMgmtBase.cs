using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.ReportMgmt
{
    /// <summary>
    /// The report store: folders and report files (*.wr) under a report path. GetObject gives the file-system
    /// store of a setup's report path; folder and report names are paths relative to it ("Sales/2024").
    /// </summary>
    public partial class ReportMgmtBase
    {
        public const string ReportFileExtension = ".wr";

        protected PageInfo pageInfo;

        public ReportMgmtBase(PageInfo pageInfo, string reportPath)
        {
            this.pageInfo = pageInfo;
            RootPath = reportPath;
        }

        /// <summary>
        /// The store of reportPath (relative to the engine folder), or of the setup's report path when null. Its folder is not
        /// made here (TestConnection reports a missing one): a store without its folder lists nothing and makes it on a write.
        /// </summary>
        public static ReportMgmtBase GetObject(PageInfo pageInfo, string reportPath = null)
        {
            ReportMgmtBase plugin = GetAssemblyObject(pageInfo, reportPath);
            if (plugin != null)
                return plugin;
            SetupData setup = pageInfo.SetupData;
            string path = string.IsNullOrWhiteSpace(reportPath) ? setup.ReportPath
                : Path.IsPathRooted(reportPath) || setup.AppPath == null ? reportPath : Path.Combine(setup.AppPath, reportPath);
            return new ReportMgmtBase(pageInfo, path);
        }

        public string RootPath { get; private set; }

        /// <summary>The full path of a folder or report name; names that leave the store are refused.</summary>
        public string GetFullPath(string name)
        {
            string rel = (name ?? "").Replace('\\', '/').Trim('/');
            if (rel == ".")
                rel = "";
            string full = Path.GetFullPath(Path.Combine(RootPath, rel));
            string root = Path.GetFullPath(RootPath).TrimEnd(Path.DirectorySeparatorChar);
            if (full != root && !full.StartsWith(root + Path.DirectorySeparatorChar))
                throw new ArgumentException("Invalid folder or report name: " + name);
            return full;
        }

        public virtual bool ExistFolder(string folderName)
        {
            return Directory.Exists(GetFullPath(folderName));
        }

        /// <summary>Adds folder name under parentName ("" or "." for the root).</summary>
        public virtual void AddFolder(string parentName, string name)
        {
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw new ArgumentException("Invalid folder name: " + name);
            if (!ExistFolder(parentName) && GetFullPath(parentName) != Path.GetFullPath(RootPath).TrimEnd(Path.DirectorySeparatorChar))
                throw new DirectoryNotFoundException("Folder '" + parentName + "' does not exist.");
            Directory.CreateDirectory(Path.Combine(GetFullPath(parentName), name));
        }

        /// <summary>Renames a folder; newName is a name within the same parent.</summary>
        public virtual void RenameFolder(string oldName, string newName)
        {
            string from = GetFullPath(oldName);
            string to = Path.Combine(Path.GetDirectoryName(from), Path.GetFileName(newName.Replace('\\', '/').TrimEnd('/')));
            if (Directory.Exists(to))
                throw new WrUserMessage("FolderExistsMsg", newName);
            Directory.Move(from, to);
        }

        public virtual void DeleteFolder(string folderName)
        {
            string path = GetFullPath(folderName);
            if (path == Path.GetFullPath(RootPath).TrimEnd(Path.DirectorySeparatorChar))
                throw new ArgumentException("The root folder cannot be deleted.");
            Directory.Delete(path, true);
        }

        /// <summary>The report templates: the files of the Templates folder beside the report store's root.</summary>
        public virtual List<string> GetTemplateList()
        {
            string dir = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(RootPath).TrimEnd(Path.DirectorySeparatorChar)), "Templates");
            return Directory.Exists(dir) ? Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList() : new List<string>();
        }

        public virtual bool IsReadOnly(string folderName)
        {
            return (new DirectoryInfo(GetFullPath(folderName)).Attributes & FileAttributes.ReadOnly) != 0;
        }

        public string GetReportFile(string reportName)
        {
            return GetFullPath(reportName) + ReportFileExtension;
        }

        public virtual bool ExistReport(string reportName)
        {
            return File.Exists(GetReportFile(reportName));
        }

        /// <summary>The stored XML of a report, null when there is none.</summary>
        public virtual string GetReportXml(string reportName)
        {
            string fn = GetReportFile(reportName);
            return File.Exists(fn) ? File.ReadAllText(fn) : null;
        }

        public virtual void SaveReportXml(string reportName, string xml)
        {
            string fn = GetReportFile(reportName);
            Directory.CreateDirectory(Path.GetDirectoryName(fn));
            File.WriteAllText(fn, xml);
        }

        /// <summary>Stores a copy of another report under reportName.</summary>
        public virtual void SaveReportCopyXml(string reportName, string xml)
        {
            SaveReportXml(reportName, xml);
        }

        public virtual void DeleteReport(string reportName)
        {
            File.Delete(GetReportFile(reportName));
        }

        /// <summary>Moves the stored report oldName to newName (a name in any folder).</summary>
        public virtual void RenameReport(string oldName, string newName)
        {
            string fn = GetReportFile(newName);
            Directory.CreateDirectory(Path.GetDirectoryName(fn));
            File.Move(GetReportFile(oldName), fn);
        }

        /// <summary>
        /// The folder tree with its reports: &lt;reportlist&gt;&lt;entity&gt;&lt;name/&gt;&lt;leaf_flag/&gt;&lt;readonly_flag/&gt;&lt;type/&gt;&lt;user/&gt;
        /// [child entities]&lt;/entity&gt;...&lt;/reportlist&gt;; a report's type is its root element's ReportType.
        /// Only the folders of the active role are listed (see ForActiveRole).
        /// </summary>
        public string GetReportListXml()
        {
            return ForActiveRole(XElement.Parse(GetStoreListXml())).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>The list of the whole store, whatever the active role (see GetReportListXml).</summary>
        protected virtual string GetStoreListXml()
        {
            object[] entities = Directory.Exists(RootPath) ? ListEntities(new DirectoryInfo(RootPath)) : new object[0];
            return new XElement("reportlist", entities).ToString(SaveOptions.DisableFormatting);
        }

        static object[] ListEntities(DirectoryInfo dir)
        {
            var folders = dir.GetDirectories().OrderBy(d => d.Name, StringComparer.OrdinalIgnoreCase)
                .Select(d => Node(d.Name, false, (d.Attributes & FileAttributes.ReadOnly) != 0, "folder", ListEntities(d)));
            var reports = dir.GetFiles("*" + ReportFileExtension).OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase)
                .Select(f => Node(Path.GetFileNameWithoutExtension(f.Name), true, f.IsReadOnly, ReportTypeOf(f.FullName), null));
            return folders.Concat(reports).ToArray();
        }

        static XElement Node(string name, bool leaf, bool readOnly, string type, object[] children)
        {
            return new XElement("entity", new XElement("name", name), new XElement("leaf_flag", leaf ? "true" : "false"),
                new XElement("readonly_flag", readOnly ? "true" : "false"), new XElement("type", type), new XElement("user", ""), children);
        }

        static string ReportTypeOf(string fn)
        {
            try { return TreeType((string)XElement.Load(fn).Attribute("ReportType") ?? ""); }
            catch (Exception) { return ""; }
        }

        /// <summary>The report tree's name of a stored report type (any of the type's names): express, advanced, chained, dashboard, expressview.</summary>
        static string TreeType(string stored)
        {
            wrReportType type;
            if (!Enum.TryParse(stored, out type))
            {
                return stored;
            }
            switch (type)
            {
                case wrReportType.Simple:
                    return "express";
                case wrReportType.Advanced:
                    return "advanced";
                case wrReportType.Chained:
                    return "chained";
                case wrReportType.Dashboard:
                    return "dashboard";
                case wrReportType.ExpressView:
                    return "expressview";
                default:
                    return stored;
            }
        }
    }
}
