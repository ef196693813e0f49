using WebReports.Api.Common;
using System;
using System.IO;
using System.Web;
using WebReports.Api.Reports;

namespace WebReports.Api.Common
{
    public static partial class Settings
    {
        /// <summary>The request's language is the default one (for pages shown before a session is known).</summary>
        public static void SetDefaultLanguage()
        {
            SetValue("Language", LanguageDictionary.DefaultLanguage);
        }
    }

    /// <summary>The session's PageInfo as read once per request (kept in the request's items).</summary>
    public static partial class PageInfoCache
    {
        private const string Key = "PageInfoCache";

        public static PageInfo GetPageInfo(bool allowSessionEnd)
        {
            var context = HttpContext.Current;
            var pageInfo = context?.Items[Key] as PageInfo;
            if (pageInfo == null)
            {
                pageInfo = SessionVar.GetPageInfo(allowSessionEnd);
                if (context != null && pageInfo != null)
                    context.Items[Key] = pageInfo;
            }
            return pageInfo;
        }

        public static void Clear()
        {
            HttpContext.Current?.Items.Remove(Key);
        }
    }

    public static partial class Utilities
    {
        /// <summary>A new file name in folder: baseName, a unique part, then extension (given with or without its dot).</summary>
        public static string GetTempFn(string folder, string baseName, string extension)
        {
            Directory.CreateDirectory(folder);
            var name = Path.GetFileName(baseName ?? "") + "_" + GetGuid() + (extension.StartsWith(".") ? "" : ".") + extension;
            return Path.Combine(folder, name);
        }

        /// <summary>The URL the image handler (WrImageResource.axd) serves a file of the temp folder under.</summary>
        public static string GetFullImageSrc(PageInfo pageInfo, string fileName)
        {
            return "WrImageResource.axd?t=" + SymmetricCryptography.EncryptData(pageInfo.SetupData.TempPath) + "&f=" + SymmetricCryptography.EncryptData(fileName);
        }
    }

    /// <summary>Base64 text to bytes and back.</summary>
    public static partial class Base64Encoding
    {
        public static byte[] Decode(string data) { return Convert.FromBase64String(data ?? ""); }
        public static string Encode(byte[] data) { return Convert.ToBase64String(data); }
    }

    /// <summary>Writes report objects in their stored form.</summary>
    public partial class Serialize
    {
        private readonly PageInfo pageInfo;

        public Serialize(PageInfo pageInfo) { this.pageInfo = pageInfo; }
    }

    public partial class General
    {
        /// <summary>Several web servers share the sessions and the temp files (through TempCloudService).</summary>
        public bool IsWebFarmSupport { get; set; }
    }
}

namespace WebReports.Api.CloudStorage
{
    public partial class CloudStorageBase
    {
        /// <summary>Stores a temp file in the cloud service General.TempCloudService names; none named: the file stays local.</summary>
        public static void StoreTempFile(PageInfo pageInfo, string fileName, CloudStoragePathType pathType)
        {
            if (!string.IsNullOrEmpty(pageInfo.SetupData.General.TempCloudService))
                throw new NotSupportedException("No cloud storage client in this build for " + pageInfo.SetupData.General.TempCloudServiceType + ": " + fileName);
        }

        public static void RetrieveTempFile(PageInfo pageInfo, string fullFilepath)
        {
            RetrieveTempFile(pageInfo, fullFilepath, CloudStoragePathType.Temp, false);
        }
    }
}

namespace WebReports.Api.ReportMgmt
{
    public partial class ReportMgmtBase
    {
        /// <summary>The store keeps every report type under one extension (ReportFileExtension); the type is in the XML.</summary>
        public string GetReportExtension(wrReportType reportType) { return ""; }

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
        public string GetTemplate(string name) { return File.ReadAllText(TemplatePath(name)); }

        public void SaveTemplate(string name, byte[] data)
        {
            var fn = TemplatePath(name);
            Directory.CreateDirectory(Path.GetDirectoryName(fn));
            File.WriteAllBytes(fn, data);
        }
    }
}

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

    public partial class Report
    {
        /// <summary>Kinds of a report's pdf template (TemplateType).</summary>
        public static class ReportTemplateType
        {
            public const string Static = "Static";
            public const string Dynamic = "Dynamic";
        }

        /// <summary>The file name of the pdf template the report carries within it (EmbeddedPdfTemplate).</summary>
        public string TemplateName { get; set; }
        /// <summary>The pdf template: a name in the templates folder, or the carried template (base64, or text when Dynamic).</summary>
        public string PdfTemplate { get; set; }
        public string EmbeddedPdfTemplate { get; set; }
    }
}

namespace WebReports.Api.ExpressView
{
    public partial class ExpressView
    {
        public string GetXml() { return GetOuterXml(); }
    }
}
