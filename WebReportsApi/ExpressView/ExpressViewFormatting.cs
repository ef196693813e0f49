using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Charts;
using WebReports.Api.Reports;

namespace WebReports.Api.Charts
{
    /// <summary>How chart points come from the rows: a point per row, per group, or per column.</summary>
    public enum ChartDataMethod { RowMajor = 0, Grouped = 1, Column = 2 }
}

namespace WebReports.Api.ExpressView
{
    public enum ExpressViewFormattingFontWeight { Normal = 0, Bold = 1 }
    public enum ExpressViewFormattingUnderline { None = 0, Single = 1, Double = 2 }
    public enum ExpressViewFormattingHorizontalAlign { Left = 0, Center = 1, Right = 2 }
    public enum ExpressViewFormattingVerticalAlign { Top = 0, Middle = 1, Bottom = 2 }
    public enum ExpressViewChartDesignPaneLocation { TopOfContent = 0, InsideColumn = 1 }
    public enum ExpressViewTopNFilterDirection { Top = 0, Bottom = 1 }

    public partial class ExpressViewSectionBorderFormatting
    {
        public string TopColor { get; set; } = "#d9d9d9";
        public int TopWeight { get; set; }
        public string LeftColor { get; set; } = "#d9d9d9";
        public int LeftWeight { get; set; }
        public string BottomColor { get; set; } = "#d9d9d9";
        public int BottomWeight { get; set; }
        public string RightColor { get; set; } = "#d9d9d9";
        public int RightWeight { get; set; }
    }

    /// <summary>Font, colors, alignment and borders of one column in one section.</summary>
    public partial class ExpressViewSectionFormatting
    {
        public string FontFamily { get; set; } = "Roboto";
        public int FontSize { get; set; } = 10;
        public string FontColor { get; set; } = "#545454";
        public string BackgroundColor { get; set; } = "#ffffff";
        public ExpressViewFormattingFontWeight Weight { get; set; }
        public ExpressViewFormattingUnderline Underline { get; set; }
        public ExpressViewFormattingHorizontalAlign HorizontalAlign { get; set; }
        public ExpressViewFormattingVerticalAlign VerticalAlign { get; set; } = ExpressViewFormattingVerticalAlign.Middle;
        public bool WrapText { get; set; } = true;
        public bool UniformBorder { get; set; } = true;
        public ExpressViewSectionBorderFormatting BorderFormatting { get; set; } = new ExpressViewSectionBorderFormatting();
    }

    /// <summary>The section formats per column (group footers per group), the theme, row shading and group colors.</summary>
    public partial class ExpressViewReportFormatting
    {
        public string FormatTheme { get; set; }
        public List<ExpressViewSectionFormatting> GroupHeaderFormats { get; set; } = new List<ExpressViewSectionFormatting>();
        public List<List<ExpressViewSectionFormatting>> GroupFooterFormats { get; set; } = new List<List<ExpressViewSectionFormatting>>();
        public List<ExpressViewSectionFormatting> ColumnHeaderFormats { get; set; } = new List<ExpressViewSectionFormatting>();
        public List<ExpressViewSectionFormatting> DetailFormats { get; set; } = new List<ExpressViewSectionFormatting>();
        public List<ExpressViewSectionFormatting> ReportFooterFormats { get; set; } = new List<ExpressViewSectionFormatting>();
        public List<string> RowShading { get; set; } = new List<string>();
        public List<string> GroupColors { get; set; } = new List<string>();
    }

    /// <summary>The value formats per column of the group headers, group footers (per group), detail and report footer.</summary>
    public partial class ExpressViewDataFormatting
    {
        public List<CellFormat> GroupHeaderFormats { get; set; } = new List<CellFormat>();
        public List<List<CellFormat>> GroupFooterFormats { get; set; } = new List<List<CellFormat>>();
        public List<CellFormat> DetailFormats { get; set; } = new List<CellFormat>();
        public List<CellFormat> ReportFooterFormats { get; set; } = new List<CellFormat>();
    }

    /// <summary>Keep the N groups (per group of ForEachGroups) with the largest (Top) or smallest (Bottom) aggregate of FilterField.</summary>
    public partial class ExpressViewTopNFilter
    {
        public string FilterField { get; set; }
        public ExpressViewTopNFilterDirection Direction { get; set; }
        public int N { get; set; }
        public string AggType { get; set; }
        public List<string> ForEachGroups { get; set; } = new List<string>();
    }

    public partial class ExpressViewChartNumberFormat
    {
        public bool UseSeparator { get; set; }
        public bool UseCurrency { get; set; }
        public bool UsePercentSign { get; set; }
        public int DecimalPlaces { get; set; }
        public string SeparatorSymbol { get; set; } = ",";
        public string CurrencySymbol { get; set; } = "$";
        public string DecimalSymbol { get; set; } = ".";
    }

    public partial class ExpressViewChartDataColorInfo
    {
        public ChartDataColorType Type { get; set; }
        public string ThemeName { get; set; }
        public string[] LinearRangeColors { get; set; } = Theme.ColorTheme.DefaultLinearRangeColors;
        /// <summary>The theme's colors as they were when saved (the chart draws with them).</summary>
        public List<string> ThemeColors { get; set; } = new List<string>();
        public List<string> CustomColors { get; set; } = new List<string>();
    }

    public partial class ExpressViewChartStyle
    {
        public ChartTitlePosition TitlePosition { get; set; }
        public int TitleFontSize { get; set; } = 18;
        public string TitleFontColor { get; set; } = "#5a5a5a";
        public string TitleFontFamily { get; set; } = "Roboto";
        public int SubtitleFontSize { get; set; } = 12;
        public string SubtitleFontColor { get; set; } = "#5a5a5a";
        public string SubtitleFontFamily { get; set; } = "Roboto";
        public int LabelsFontSize { get; set; } = 11;
        public string LabelsFontColor { get; set; } = "#888888";
        public string LabelsFontFamily { get; set; } = "Roboto";
    }

    public partial class ExpressViewChartAppearance
    {
        public string Title { get; set; } = "";
        public string Subtitle { get; set; } = "";
        public string XAxisTitle { get; set; } = "";
        public string YAxisTitle { get; set; } = "";
        public double? ValueAxisMin { get; set; }
        public double? ValueAxisMax { get; set; }
        public double? ExcludeLessThan { get; set; }
        public double? ExcludeGreaterThan { get; set; }
        public string PointLabelsContent { get; set; } = "None";
        public ChartLegendDisplay LegendDisplay { get; set; }
        public string LabelDisplay { get; set; } = "auto";
        public string KPIValueFormat { get; set; } = "expanded";
        public ExpressViewChartNumberFormat NumberFormat { get; set; } = new ExpressViewChartNumberFormat();
        public ExpressViewChartDataColorInfo DataColorInfo { get; set; } = new ExpressViewChartDataColorInfo();
        public bool Is3D { get; set; }
        public ExpressViewChartStyle Style { get; set; } = new ExpressViewChartStyle();
        public string SortDataBy { get; set; }
        public string SortDataByDirection { get; set; }
        public bool UseScroll { get; set; }
    }

    /// <summary>The chart point the user picked (its data and series labels); it filters the rows to that point.</summary>
    public partial class ExpressViewChartSelectedPoint
    {
        public string DataLabel { get; set; }
        public string SeriesLabel { get; set; }
    }

    public partial class ExpressViewChart
    {
        public ChartDataMethod DataMethod { get; set; }
        public ExpressViewChartDesignPaneLocation ChartLocation { get; set; }
        public ExpressViewChartAppearance Appearance { get; set; } = new ExpressViewChartAppearance();
    }

    public partial class ExpressViewFilter
    {
        public string Title { get; set; }
        public bool IsFormula() { return FilterText != null && FilterText.StartsWith("="); }
    }

    public partial class ExpressView
    {
        public ExpressViewReportFormatting Formatting { get; set; } = new ExpressViewReportFormatting();
        public ExpressViewDataFormatting DataFormatting { get; set; } = new ExpressViewDataFormatting();
        public ExpressViewTopNFilter TopNFilter { get; set; } = new ExpressViewTopNFilter();
        public bool UseTopN { get; set; }
    }
}

namespace WebReports.Api.Theme
{
    public partial class ReportTheme
    {
        public enum ReportThemeType { All = 0, Simple = 1, CrossTab = 2, Chart = 3, Map = 4, Dashboard = 5, ExpressView = 6, rttCustom = 7 }
    }

    /// <summary>
    /// Chart color themes. The built-in theme ("-2", "-1" or blank) is a fixed palette; a named theme is a
    /// text file of colors, one a line, Themes/&lt;name&gt;.txt under the report store.
    /// </summary>
    public static partial class ColorTheme
    {
        public static readonly string[] DefaultLinearRangeColors = { "#c8e6f7", "#0b5394" };
        static readonly string[] builtIn = { "#4e80f4", "#f4a340", "#58b768", "#e8574b", "#9a6fd0", "#45b5c6", "#f2cb3d", "#8d6e63", "#ec6fa8", "#7f8c8d" };

        public static List<string> GetColors(Common.PageInfo pageInfo, string themeName, ReportTheme.ReportThemeType type)
        {
            if (string.IsNullOrWhiteSpace(themeName) || themeName.StartsWith("-"))
                return builtIn.ToList();
            var file = System.IO.Path.Combine(pageInfo.SetupData.ReportPath, "Themes", themeName + ".txt");
            return System.IO.File.Exists(file) ? System.IO.File.ReadAllLines(file).Where(l => l.Trim().Length > 0).Select(l => l.Trim()).ToList() : builtIn.ToList();
        }
    }
}

namespace WebReports.Api.ExpressView
{
    public partial class ExpressViewExportSettings
    {
        public string PageSize { get; set; } = "Letter";
        public string PageOrientation { get; set; } = "Portrait";
        public bool FitToPageWidth { get; set; }
        public string IncludeSetupInfo { get; set; } = "No";
    }
}
