using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using WebReports.Api.Common;
using WebReports.Api.Programmability;

namespace WebReports.Api.ReportMgmt
{
    /// <summary>
    /// Report store kept by a plug-in assembly instead of the file system: the report path names the
    /// assembly, which is loaded by reflection; its FolderMgmtAssembly class's static methods, each
    /// taking the session first, hold folders, reports, templates and themes. Their string results
    /// are null on success and the error text otherwise.
    /// </summary>
    public partial class ReportMgmtAssembly : ReportMgmtBase
    {
        private const string ClassName = "FolderMgmtAssembly";
        private static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();
        private readonly string assemblyFile;

        public ReportMgmtAssembly(PageInfo pageInfo, string assemblyFile) : base(pageInfo, assemblyFile)
        {
            this.assemblyFile = assemblyFile;
        }

        private Type GetClass()
        {
            lock (classes)
            {
                Type type;
                if (!classes.TryGetValue(assemblyFile, out type))
                {
                    string path = AssemblyServerCode.ResolvePath(assemblyFile);
                    Assembly assembly = File.Exists(path) ? Assembly.LoadFrom(path) : Assembly.Load(Path.GetFileNameWithoutExtension(assemblyFile));
                    type = assembly.GetTypes().FirstOrDefault(t => t.Name == ClassName);
                    if (type == null) throw new Exception(string.Format("Class {0} not found in {1}", ClassName, assemblyFile));
                    classes.Add(assemblyFile, type);
                }
                return type;
            }
        }

        private object Call(string method, params object[] args)
        {
            try
            {
                return GetClass().GetMethod(method).Invoke(null, new object[] { new SessionInfo(pageInfo) }.Concat(args).ToArray());
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>Throws the error text a plug-in method returned.</summary>
        private void Check(string method, params object[] args)
        {
            string error = Call(method, args) as string;
            if (error != null) throw new Exception(error);
        }

        /// <summary>Builds the plug-in class once, which reads its configuration.</summary>
        public override void TestConnection()
        {
            try
            {
                Activator.CreateInstance(GetClass());
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public override void AddFolder(string parentName, string name)
        {
            Check("AddFolder", string.IsNullOrEmpty(parentName) || parentName == "." ? name : parentName + "\\" + name);
        }

        /// <summary>newName is a name within the old folder's parent, as in the file-system store.</summary>
        public override void RenameFolder(string oldName, string newName)
        {
            int parent = oldName.LastIndexOfAny(new[] { '\\', '/' });
            string name = newName.Substring(newName.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            string to = parent < 0 ? name : oldName.Substring(0, parent + 1) + name;
            if (ExistFolder(to))
                throw new WrUserMessage("FolderExistsMsg", newName);
            Check("RenameFolder", oldName, to);
        }

        public override void DeleteFolder(string folderName) { Check("DeleteFolder", folderName); }
        public override bool ExistFolder(string folderName) { return (bool)Call("ExistFolder", folderName); }

        /// <summary>The service keeps no read-only folders.</summary>
        public override bool IsReadOnly(string folderName) { return false; }

        protected override string GetStoreListXml() { return (string)Call("GetReportListXml"); }
        /// <summary>Null when the store lacks the report (the plug-in answers its error text in place of the XML).</summary>
        public override string GetReportXml(string reportName) { return ExistReport(reportName) ? (string)Call("GetReportXml", reportName) : null; }
        public override void SaveReportXml(string reportName, string xml) { Check("SaveReport", reportName, xml); }
        /// <summary>A copy is no save of the session's open report: DuplicateReport sends no OldName, SaveReport sends the open one's.</summary>
        public override void SaveReportCopyXml(string reportName, string xml) { Check("DuplicateReport", reportName, xml); }
        public override void DeleteReport(string reportName) { Check("DeleteReport", reportName); }

        /// <summary>The plug-in has no such call: a report is there when the plug-in's report list holds it (by its folder path, whatever the active role).</summary>
        public override bool ExistReport(string reportName)
        {
            string[] path = (reportName ?? "").Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            IEnumerable<XElement> level = new[] { XElement.Parse(GetStoreListXml()) };
            for (int i = 0; i < path.Length; i++)
            {
                string name = path[i];
                bool leaf = i == path.Length - 1;
                level = level.Elements("entity").Where(e => (string)e.Element("name") == name && ((string)e.Element("leaf_flag") == "true") == leaf).ToList();
            }
            return path.Length > 0 && level.Any();
        }

        /// <summary>Onto an existing folder: FolderExistsMsg, as the file-system store answers (rename too).</summary>
        public override void MoveFolder(string oldName, string newName)
        {
            if (ExistFolder(newName))
                throw new WrUserMessage("FolderExistsMsg", newName);
            Check("MoveFolder", oldName, newName);
        }

        public override void RenameReport(string oldName, string newName) { Check("RenameReport", oldName, newName); }
        public override List<string> GetTemplateList() { return (List<string>)Call("GetTemplateList"); }

        public override string GetTemplate(string templateName)
        {
            byte[] data = (byte[])Call("GetTemplate", templateName);
            if (data == null) throw new Exception(string.Format("Template {0} does not exist", templateName));
            return Encoding.UTF8.GetString(data);
        }

        public override void SaveTemplate(string templateName, byte[] templateData) { Check("SaveTemplate", templateName, templateData); }
        public List<string> GetThemeList(string themeType) { return (List<string>)Call("GetThemeList", themeType); }
        public bool ExistTheme(string themeType, string themeName) { return (bool)Call("ExistTheme", themeType, themeName); }
        public string GetThemeXml(string themeType, string themeName) { return (string)Call("GetThemeXml", themeType, themeName); }
        public void SaveTheme(string themeType, string themeName, string themeXml) { Check("SaveTheme", themeType, themeName, themeXml); }
    }
}
