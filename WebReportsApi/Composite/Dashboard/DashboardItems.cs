using System.Collections.Generic;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.Composite.Dashboard
{
    public enum DashboardLayoutFit { FitAll = 0, FitWidth = 1, None = 2 }
    public enum DashboardFilterInteractiveBasicStyle { Dropdown = 0, Value = 1, RangeLowerBoundIsValue = 2, RangeUpperBoundIsValue = 3, Slider = 4 }
    public enum DashboardExpressViewTileState { Design = 0, Execute = 1 }

    /// <summary>Position and size of a tile on the canvas (pixels).</summary>
    public partial class DashboardTileDimensions
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public static DashboardTileDimensions CloneFromObject(DashboardTileDimensions source)
        {
            return source == null ? null : (DashboardTileDimensions)source.MemberwiseClone();
        }
    }

    /// <summary>Border of a tile or the canvas' default tile border.</summary>
    public partial class TileBorderFormat
    {
        public bool ShowBorder { get; set; }
        public string Color { get; set; } = "#d9d9d9";
        public int Width { get; set; } = 1;
        public int Radius { get; set; }
        public bool Top { get; set; } = true;
        public bool Bottom { get; set; } = true;
        public bool Left { get; set; } = true;
        public bool Right { get; set; } = true;

        public static TileBorderFormat CloneFromObject(TileBorderFormat source)
        {
            return source == null ? new TileBorderFormat() : (TileBorderFormat)source.MemberwiseClone();
        }
    }

    /// <summary>Text styling of a text tile or a filter tile's content.</summary>
    public partial class DashboardTileTextFormatting
    {
        public string FontFamily { get; set; } = "Roboto";
        public int FontSize { get; set; } = 12;
        public string FontColor { get; set; } = "#5a5a5a";
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public string HorizontalAlign { get; set; } = "left";
        public string VerticalAlign { get; set; } = "top";

        public static DashboardTileTextFormatting CloneFromObject(DashboardTileTextFormatting source)
        {
            return source == null ? new DashboardTileTextFormatting() : (DashboardTileTextFormatting)source.MemberwiseClone();
        }
    }

    /// <summary>A tile's title bar, background, border and fit.</summary>
    public partial class DashboardTileFormat
    {
        public string Title { get; set; } = "";
        public bool ShowTitle { get; set; } = true;
        public int TitleFontSize { get; set; } = 14;
        public string TitleBackgroundColor { get; set; }
        public int TitleBackgroundOpacity { get; set; } = 100;
        public bool HasBackground { get; set; } = true;
        public string BackgroundColor { get; set; }
        public int BackgroundOpacity { get; set; } = 100;
        public bool HasShadow { get; set; }
        public DashboardLayoutFit Fit { get; set; }
        public TileBorderFormat Borders { get; set; } = new TileBorderFormat();

        public static DashboardTileFormat CloneFromObject(DashboardTileFormat source)
        {
            if (source == null) return new DashboardTileFormat();
            var copy = (DashboardTileFormat)source.MemberwiseClone();
            copy.Borders = TileBorderFormat.CloneFromObject(source.Borders);
            return copy;
        }
    }

    public partial class DashboardCanvasFormat
    {
        public DashboardLayoutFit CanvasFit { get; set; }
        public int CanvasHeight { get; set; } = 768;
        public int CanvasWidth { get; set; } = 1024;
        public string CanvasBackgroundColor { get; set; } = "#ffffff";
        public int CanvasBackgroundOpacity { get; set; } = 100;
        public bool DefaultTileHasBackground { get; set; } = true;
        public string DefaultTileBackgroundColor { get; set; } = "#ffffff";
        public int DefaultTileBackgroundOpacity { get; set; } = 100;
        public string DefaultTileTitleBackgroundColor { get; set; } = "#ffffff";
        public int DefaultTileTitleBackgroundOpacity { get; set; } = 100;
        public TileBorderFormat DefaultTileBorders { get; set; } = new TileBorderFormat();
        public bool DefaultTileHasShadows { get; set; }
        public bool IsGridSnappingEnabled { get; set; } = true;
        public bool IsDashboardReflowEnabled { get; set; }
    }

    /// <summary>A dashboard-level parameter shown to the user; it sets the report parameter of that name in every tile.</summary>
    public partial class DashboardParameterModel
    {
        public string Name { get; set; }
        public string ParameterTitle { get; set; }
        public string Value { get; set; }
        public string DisplayValue { get; set; }
        public int DataType { get; set; }
        public int DisplayDataType { get; set; }
        public string Description { get; set; }
        public bool Prompt { get; set; }
        public bool Prompting { get; set; }
        public bool IsHidden { get; set; }
        public bool HasDefaultValue { get; set; }
        public bool ShowDropdown { get; set; }
        public bool IsReportLevelParameter { get; set; }

        public static DashboardParameterModel CloneFromObject(PageInfo pageInfo, DashboardParameterModel source)
        {
            return (DashboardParameterModel)source.MemberwiseClone();
        }
    }

    public abstract partial class DashboardItem
    {
        public int Id { get; set; }
        public bool AllowAlign { get; set; }
        public bool IsAnchor { get; set; }
        public bool IsAnchorable { get; set; }
        public bool AllowElementInteraction { get; set; }
        public DashboardTileDimensions Bounds { get; set; }
        public DashboardTileFormat Format { get; set; } = new DashboardTileFormat();
    }

    public partial class DashboardEmptyItem : DashboardItem { }

    public partial class DashboardTextItem : DashboardItem
    {
        public string Text { get; set; } = "";
        public DashboardTileTextFormatting TextSettings { get; set; } = new DashboardTileTextFormatting();
    }

    /// <summary>A tile that runs a stored advanced report, with the filter and parameter values the dashboard gives it.</summary>
    public partial class DashboardAdvancedReportItem : DashboardItem
    {
        public string Report { get; set; } = "";
        public string TitleText { get; set; } = "";
        public bool AllowSearching { get; set; }
        public bool AllowScrolling { get; set; } = true;
        public bool DesignSuppressExecution { get; set; }
        public bool AutoSizeExecution { get; set; } = true;
        public int ReloadInterval { get; set; }
        public string UdfData { get; set; } = "";
        public List<FilterValue> FilterValues { get; set; } = new List<FilterValue>();
        public List<ParameterValue> ParameterValues { get; set; } = new List<ParameterValue>();
        public List<FilterPrompt> FilterPrompts { get; set; } = new List<FilterPrompt>();
        public List<ParameterPrompt> ParameterPrompts { get; set; } = new List<ParameterPrompt>();

        /// <summary>Sets the operator and values the tile gives its report's filter on filterName; the report gets the filter when it has none.</summary>
        public void SetFilterValue(string filterName, wrFilterOperator op, List<string> values, PageInfo pageInfo)
        {
            var value = FilterValues.Find(f => f.DisplayName == filterName);
            if (value == null)
                FilterValues.Add(value = new FilterValue(pageInfo) { DisplayName = filterName, AddFilterWhenMissing = true });
            value.Operator = op;
            value.Values = values.ConvertAll(v => new FilterValueItem { Value = v });
        }

        public void SetParameterValue(string parameterName, string value)
        {
            var parameter = ParameterValues.Find(p => p.Name == parameterName);
            if (parameter == null)
                ParameterValues.Add(parameter = new ParameterValue { Name = parameterName });
            parameter.Value = value;
        }
    }

    /// <summary>A tile holding an ExpressView: a stored one (ReportName) or its own (ExpressView).</summary>
    public partial class DashboardExpressViewItem : DashboardItem
    {
        public string ReportName { get; set; } = "";
        public string UdfData { get; set; } = "";
        public bool IsReadOnly { get; set; }
        public bool AllowSearching { get; set; }
        public bool IsLocked { get; set; }
        public int ReloadInterval { get; set; }
        public DashboardExpressViewTileState TileState { get; set; }
        [Newtonsoft.Json.JsonIgnore] public ExpressView.ExpressView ExpressView { get; set; }
        /// <summary>The tile's own view in the dashboard's JSON: its stored XML, as a chained report embeds a report.</summary>
        public string ExpressViewXml
        {
            get { return ExpressView == null ? null : ExpressView.GetOuterXml(); }
            set { ExpressView = value == null ? null : (ExpressView.ExpressView)ReportObject.FromXml(null, value); }
        }
    }

    public partial class DashboardImageItem : DashboardItem
    {
        public string Image { get; set; } = "";
        public string ImageName { get; set; } = "";
    }

    public partial class DashboardUrlItem : DashboardItem
    {
        public string Url { get; set; } = "";
    }

    /// <summary>
    /// A filter tile: a field (or formula) with operator and values, applied to the report, ExpressView and
    /// visualization tiles listed in ReportTiles.
    /// </summary>
    public partial class DashboardFilterItem : DashboardItem
    {
        public string FieldName { get; set; } = "";
        public string Break { get; set; } = "";
        public int Operator { get; set; }
        public List<string> Values { get; set; } = new List<string>();
        public bool PullReportSettings { get; set; }
        public string FilterLevel { get; set; } = "Dashboard";
        public bool Prompting { get; set; }
        public bool Interactive { get; set; } = true;
        public bool WithOperator { get; set; }
        public int DataType { get; set; }
        public List<int> ReportTiles { get; set; } = new List<int>();
        public DashboardFilterInteractiveBasicStyle InteractiveBasicStyle { get; set; }
        public bool IsFromReport { get; set; }
        public int ReportFilterIndex { get; set; } = -1;
        public string Orientation { get; set; } = "Horizontal";
        public DashboardTileTextFormatting ContentFormatting { get; set; } = new DashboardTileTextFormatting();
        public CellFormat DataFormat { get; set; } = new CellFormat();
        public string SortDirection { get; set; } = "ascending";
        public bool PullFromDatabase { get; set; }
        public string FilterTitle { get; set; } = "";
        public string SelectorColor { get; set; }
        public bool HasReportLevelParameter { get; set; }
    }
}

namespace WebReports.Api.Composite.Dashboard
{
    /// <summary>A field a dashboard filter tile can filter on.</summary>
    public partial class DashboardDataField
    {
        public string FieldName { get; set; }
        public string EntityName { get; set; }
        public string EntityId { get; set; }
        public int DataType { get; set; }
        public bool IsCustomColumn { get; set; }
    }
}
