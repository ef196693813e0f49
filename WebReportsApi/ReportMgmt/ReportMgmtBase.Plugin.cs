using System;
using System.Collections.Generic;
using WebReports.Api.Common;

namespace WebReports.Api.ReportMgmt
{
    // Plug-in's share of the report store: the assembly hook, and until the owner's files land the
    // members the plug-in store overrides.
    public abstract partial class ReportMgmtBase
    {
        /// <summary>
        /// The store of a plug-in assembly when the report path names one (a ".dll" file or
        /// assembly file name), else null.
        /// </summary>
        public static ReportMgmtBase GetAssemblyObject(PageInfo pageInfo, string path)
        {
            path = path ?? pageInfo.SetupData.ReportPath;
            return path != null && path.Trim().EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? new ReportMgmtAssembly(pageInfo, path.Trim()) : null;
        }

        public static ReportMgmtBase GetObject(PageInfo pageInfo)
        {
            return GetObject(pageInfo, null);
        }

        public static ReportMgmtBase GetObject(PageInfo pageInfo, string path)
        {
            ReportMgmtBase store = GetAssemblyObject(pageInfo, path);
            if (store == null) throw new NotSupportedException("Only the plug-in assembly store is in this build: " + path);
            return store;
        }

        public abstract void TestConnection();
        public abstract void AddFolder(string parentName, string name);
        public abstract void DeleteFolder(string folderName);
        public abstract void RenameFolder(string oldName, string newName);
        public abstract void MoveFolder(string oldName, string newName);
        public abstract bool ExistFolder(string folderName);
        public abstract string GetReportListXml();
        public abstract string GetReportXml(string reportName, out wrReportType? reportType);
        public abstract void SaveReportXml(wrReportType reportType, string reportName, string reportXml);
        public abstract void DeleteReport(string reportName);
        public abstract void RenameReport(string oldName, string newName);
        public abstract List<string> GetTemplateList();
        public abstract string GetTemplate(string templateName);
        public abstract void SaveTemplate(string templateName, byte[] templateData);
        public abstract List<string> GetThemeList(string themeType);
        public abstract bool ExistTheme(string themeType, string themeName);
        public abstract string GetThemeXml(string themeType, string themeName);
        public abstract void SaveTheme(string themeType, string themeName, string themeXml);
    }
}
