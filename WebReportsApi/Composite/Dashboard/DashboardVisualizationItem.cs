using System.Collections.Generic;
using WebReports.Api.Charts;
using WebReports.Api.Reports;

namespace WebReports.Api.Charts
{
    public enum ChartTitlePosition { Top = 0, Bottom = 1, Left = 2, Right = 3 }
    public enum ChartLegendDisplay { Auto = 0, None = 1, Right = 2, Bottom = 3 }
    public enum ChartDataSortType { None = 0, DataLabels = 1, DataValues = 2 }
    public enum ChartDataSortDirection { Ascending = 0, Descending = 1 }
    public enum ChartDataColorType { Theme = 0, LinearRange = 1, Custom = 2 }
}

namespace WebReports.Api.Composite.Dashboard
{
    public partial class DashboardVizNumberFormat
    {
        public string KPIValueFormat { get; set; } = "expanded";
        public bool UseDecimal { get; set; }
        public string DecimalSymbol { get; set; } = ".";
        public int DecimalPlaces { get; set; } = 2;
        public bool UseSeparator { get; set; }
        public string SeparatorSymbol { get; set; } = ",";
        public bool UseCurrency { get; set; }
        public string CurrencySymbol { get; set; } = "$";
        public bool UsePercentSign { get; set; }
    }

    public partial class DashboardVizDataColorInfo
    {
        public ChartDataColorType Type { get; set; }
        public string ThemeName { get; set; } = "-2";
        public string[] LinearRangeColors { get; set; }
        public List<string> CustomColors { get; set; } = new List<string>();
    }

    public partial class DashboardVisualizationStyle
    {
        public string ChartTitle { get; set; } = "";
        public ChartTitlePosition ChartTitlePosition { get; set; }
        public string ChartTitleFontFamily { get; set; } = "Roboto";
        public string ChartTitleFontColor { get; set; } = "#5a5a5a";
        public int ChartTitleFontSize { get; set; } = 18;
        public bool ShowChartTitle { get; set; }
        public string Subtitle { get; set; } = "";
        public string SubtitleFontFamily { get; set; } = "Roboto";
        public string SubtitleFontColor { get; set; } = "#5a5a5a";
        public int SubtitleFontSize { get; set; } = 12;
        public bool ShowSubtitle { get; set; }
        public bool ShowAxesLabels { get; set; }
        public string XAxisTitle { get; set; } = "";
        public string YAxisTitle { get; set; } = "";
        public ChartLegendDisplay LegendDisplay { get; set; }
        public string AxisLabelFontFamily { get; set; } = "Roboto";
        public string AxisLabelFontColor { get; set; } = "#888888";
        public int AxisLabelFontSize { get; set; } = 11;
        public string AxisLabelDisplay { get; set; } = "auto";
        public DashboardVizDataColorInfo DataColorInfo { get; set; } = new DashboardVizDataColorInfo();
        public bool Is3D { get; set; }
        public DashboardVizNumberFormat NumberFormat { get; set; } = new DashboardVizNumberFormat();
        public string PointLabelsContent { get; set; } = "None";
    }

    public partial class DashboardVisualizationAdvanced
    {
        public ChartDataSortType SortDataBy { get; set; }
        public ChartDataSortDirection SortDataByDirection { get; set; }
        public bool LimitValues { get; set; }
        public double ValueAxisMin { get; set; }
        public double ValueAxisMax { get; set; }
        public bool ExcludeValues { get; set; }
        public double ExcludeLessThan { get; set; }
        public double ExcludeGreaterThan { get; set; }
        public bool UseScroll { get; set; }
    }

    /// <summary>A field of a visualization: a label (category) or a value, with its aggregate.</summary>
    public partial class DashboardVisualizationDataObject
    {
        public string Id { get; set; }
        public string FieldText { get; set; }
        public int DataType { get; set; }
        public CellAggFunction.AggMethod AggType { get; set; }
        public string SeriesName { get; set; }
        public DashboardVisualizationItem.DashboardVizDatObjectSort Sort { get; set; }
        /// <summary>The field text is itself a formula with aggregates, so it is not aggregated again.</summary>
        public bool IsAggFormula { get; set; }
    }

    /// <summary>A chart tile built on the fly from fields: labels group the data, values are aggregated per group.</summary>
    public partial class DashboardVisualizationItem : DashboardItem
    {
        public enum DashboardVizDatObjectSort { None = 0, Ascending = 1, Descending = 2 }

        public string UdfData { get; set; } = "";
        public int ReloadInterval { get; set; }
        public bool AllowSearching { get; set; }
        public List<SerializableFilter> AdvancedVisualizationFilters { get; set; } = new List<SerializableFilter>();
        public string ChartType { get; set; }
        public bool SuppressDetail { get; set; }
        public DashboardVisualizationDataObject SeriesLabel { get; set; }
        public List<DashboardVisualizationDataObject> DataLabels { get; set; } = new List<DashboardVisualizationDataObject>();
        public List<DashboardVisualizationDataObject> DataValues { get; set; } = new List<DashboardVisualizationDataObject>();
        public DashboardVisualizationStyle VizStyle { get; set; } = new DashboardVisualizationStyle();
        public DashboardVisualizationAdvanced VizAdvanced { get; set; } = new DashboardVisualizationAdvanced();
    }

    public partial class DashboardVisualizationConverterOptions
    {
        public Common.PageInfo PageInfo { get; set; }
        public DashboardVisualizationItem VisualizationItem { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public bool InvertData { get; set; }
        public List<string> JoinableEntities { get; set; }
    }
}

namespace WebReports.Api.Reports
{
    /// <summary>A report filter in the plain form a visualization or suggestion stores.</summary>
    public partial class SerializableFilter
    {
        public string FilterText { get; set; }
        public wrFilterOperator Operator { get; set; }
        public bool PromptFlag { get; set; }
        public bool AndFlag { get; set; } = true;
        public bool GroupWithNextFlag { get; set; }
        public int GroupStartCnt { get; set; }
        public int GroupEndCnt { get; set; }
        public List<string> Values { get; set; } = new List<string>();
        public string Title { get; set; }
    }

    public partial class CellAggFunction
    {
        public enum AggMethod { None = 0, Sum = 1, Count = 2, Avg = 3, Min = 4, Max = 5, CountDistinct = 6, ExTextConcat = 7, Variance = 8, StandardDeviation = 9, Median = 10, Mode = 11, Average = Avg, Minimum = Min, Maximum = Max, DistinctCount = CountDistinct }
    }
}
