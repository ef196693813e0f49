using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.ReportBuild;
using WebReports.Api.ReportMgmt;
using WebReports.Api.Reports;

namespace WebReports.Api.Theme
{
    /// <summary>
    /// A named look users pick in a designer: an express report layout, a crosstab's styles, colours. Themes are
    /// stored as report XML in Themes/&lt;type&gt;/ beside the report store (as its Templates are).
    /// </summary>
    public partial class ReportTheme
    {

        public const string FileExtension = ".wrt";

        public string Name { get; set; }
        public ReportThemeType ThemeType { get; set; }
        /// <summary>The stored report the theme was made from.</summary>
        public Report Report { get; set; }

        static string Folder(PageInfo pageInfo, ReportThemeType type)
        {
            string root = Path.GetFullPath(ReportMgmtBase.GetObject(pageInfo).RootPath).TrimEnd(Path.DirectorySeparatorChar);
            return Path.Combine(Path.GetDirectoryName(root), "Themes", type.ToString());
        }

        static string FileName(PageInfo pageInfo, ReportThemeType type, string name)
        {
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return null;
            return Path.Combine(Folder(pageInfo, type), name + FileExtension);
        }

        /// <summary>Names of the stored themes of a type (of every type for All).</summary>
        public static List<string> GetThemeList(PageInfo pageInfo, ReportThemeType type = ReportThemeType.All)
        {
            var types = type == ReportThemeType.All ? (ReportThemeType[])Enum.GetValues(typeof(ReportThemeType)) : new[] { type };
            return types.Select(t => Folder(pageInfo, t)).Where(Directory.Exists)
                .SelectMany(d => Directory.GetFiles(d, "*" + FileExtension)).Select(Path.GetFileNameWithoutExtension)
                .Distinct().OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
        }

        public static bool Exists(PageInfo pageInfo, ReportThemeType type, string name)
        {
            var fn = FileName(pageInfo, type, name);
            return fn != null && File.Exists(fn);
        }

        /// <summary>The stored theme; null when there is none.</summary>
        public static ReportTheme GetTheme(PageInfo pageInfo, ReportThemeType type, string name)
        {
            if (!Exists(pageInfo, type, name)) return null;
            var stored = ReportObject.FromXml(pageInfo, File.ReadAllText(FileName(pageInfo, type, name)));
            var report = stored as Report;
            ReportTheme theme;
            switch (type)
            {
                case ReportThemeType.Simple: theme = new ExpressReportTheme { Builder = new ExpressReportBuilder(pageInfo, report) }; break;
                case ReportThemeType.CrossTab: theme = new CrossTabReportTheme { CrossTab = report.CrossTabs.FirstOrDefault() }; break;
                case ReportThemeType.ExpressView: theme = new ExpressViewTheme { ReportFormat = ((ExpressView.ExpressView)stored).Formatting }; break;
                default: theme = new ReportTheme(); break;
            }
            theme.Name = name;
            theme.ThemeType = type;
            theme.Report = report;
            return theme;
        }

        /// <summary>Stores the report as the theme name of the type.</summary>
        protected static void Save(PageInfo pageInfo, ReportThemeType type, string name, ReportObject report)
        {
            var fn = FileName(pageInfo, type, name);
            if (fn == null) throw new WrUserMessage("ReportThemeNameInvalid", name);
            Directory.CreateDirectory(Path.GetDirectoryName(fn));
            File.WriteAllText(fn, report.GetOuterXml());
        }
    }

    /// <summary>An express report layout kept as a theme; its builder reads the layout back.</summary>
    public partial class ExpressReportTheme : ReportTheme
    {
        public ExpressReportBuilder Builder { get; set; }

        /// <summary>Stores the session's report layout as the express theme name.</summary>
        public static void Save(PageInfo pageInfo, string name)
        {
            Save(pageInfo, ReportThemeType.Simple, name, pageInfo.Report);
        }
    }

    /// <summary>A crosstab's styles kept as a theme.</summary>
    public partial class CrossTabReportTheme : ReportTheme
    {
        public ReportCrossTab CrossTab { get; set; }
    }
}
