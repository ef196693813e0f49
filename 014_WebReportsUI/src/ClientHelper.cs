/*
 * Converts between the short text codes used by the web client and the reporting library's enums
 * and dynamic filter objects, and copies a report cell onto an HTML table cell. Nearly every
 * setting has a pair of methods. The parser matches exact, case-sensitive text and throws a plain
 * Exception for anything it does not know, including null. Many writers instead map unlisted
 * values to a fallback string rather than throwing. FillCell uses HorizontalAlignToString,
 * VerticalAlignToString and GetEntityImage, then adds data-u-* attributes for the cell's widget,
 * cross-tab, link, format and conditional settings, most of them only when they differ from a
 * default.
 */
using System;
using System.Linq;
using System.Web;
using Newtonsoft.Json;

using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Composite;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Reports;
using WebReports.Api.Widgets;
using WebReports.UI.Controls;


/// <summary>
/// Client API's various "helper" functions.
/// </summary>
public class ClientHelper
{
    /// <summary>
    /// Serves as the text for wrFilterExecutionWindow.Custom in both the parser and the writer, so
    /// changing it changes both directions at once and the client must send the new value.
    /// </summary>
    public const string CustomThemeName = "custom";

    #region Report No Data
    /// <summary>
    /// Matching is exact and case-sensitive, so "Skip" or " skip" throws. A null argument also
    /// reaches the default branch and throws, because the switch has no null case.
    /// </summary>
    public static ReportNoDataRenderAction StringToNoDataRenderAction(string noDataRenderAction)
    {
        switch (noDataRenderAction)
        {
            case "skip": return ReportNoDataRenderAction.Skip;
            case "show": return ReportNoDataRenderAction.Show;
            default: throw new Exception("Unknown report no data render action type");
        }
    }
    /// <summary>
    /// The inverse of StringToNoDataRenderAction: each value it writes parses back to the same
    /// enum. Any enum value other than Skip or Show throws here, rather than falling back to a
    /// default.
    /// </summary>
    public static string NoDataRenderActionToString(ReportNoDataRenderAction noDataRenderAction)
    {
        switch (noDataRenderAction)
        {
            case ReportNoDataRenderAction.Skip: return "skip";
            case ReportNoDataRenderAction.Show: return "show";
            default: throw new Exception("Unknown report no data render action type");
        }
    }
    #endregion Report No Data

    #region Filter Styles
    /// <summary>
    /// Accepts only the lowercase words "horizontal" and "vertical". Other text and null both reach
    /// the throw.
    /// </summary>
    public static FilterStyle StringToFilterStyle(string filterStyle)
    {
        switch (filterStyle)
        {
            case "horizontal": return FilterStyle.Horizontal;
            case "vertical": return FilterStyle.Vertical;
            default: throw new Exception("Unknown filter style type");
        }
    }

    /// <summary>
    /// Writes the same lowercase words that StringToFilterStyle reads, so a round trip returns the
    /// original style. Values outside the two cases throw.
    /// </summary>
    public static string FilterStyleToString(FilterStyle filterStyle)
    {
        switch (filterStyle)
        {
            case FilterStyle.Horizontal: return "horizontal";
            case FilterStyle.Vertical: return "vertical";
            default: throw new Exception("Unknown filter style type");
        }
    }
    #endregion Filter Styles

    #region Column Formatting
    /// <summary>
    /// Unlike most parsers here, this one expects capitalized names. They are the same strings
    /// FillCell compares Format.Type against ("General", "Number", "Date"), so a lowercase "number"
    /// throws.
    /// </summary>
    public static TextFormatType StringToTextFormatType(string textFormatType)
    {
        switch (textFormatType)
        {
            case "General":
                return TextFormatType.General;
            case "Number":
                return TextFormatType.Number;
            case "Date":
                return TextFormatType.Date;
            case "Text":
                return TextFormatType.Text;
            default:
                throw new Exception("Unknown text format type");
        }
    }

    /// <summary>
    /// Writes the capitalized names that StringToTextFormatType accepts. Any value other than the
    /// four listed throws instead of being written as "General".
    /// </summary>
    public static string TextFormatTypeToString(TextFormatType textFormatType)
    {
        switch (textFormatType)
        {
            case TextFormatType.General:
                return "General";
            case TextFormatType.Number:
                return "Number";
            case TextFormatType.Date:
                return "Date";
            case TextFormatType.Text:
                return "Text";
            default:
                throw new Exception("Unknown text format type");
        }
    }
    #endregion Column Formatting

    #region Filter Types
    /// <summary>
    /// Uses the same five lowercase codes as StringToDynamicFilter, so a single client string can
    /// yield both an enum value here and a filter object there.
    /// </summary>
    public static wrFilterType StringToFilterType(string filterType)
    {
        switch (filterType)
        {
            case "singlechoice":
                return wrFilterType.SingleChoice;
            case "multichoice":
                return wrFilterType.MultiChoice;
            case "rangeslider":
                return wrFilterType.RangeSlider;
            case "singleslider":
                return wrFilterType.SingleSlider;
            case "docked":
                return wrFilterType.Docked;
            default:
                throw new Exception("Unknown filter type");
        }
    }
    
    /// <summary>
    /// Writes the codes read by StringToFilterType, keeping the round trip exact for all five
    /// types. Any other value throws.
    /// </summary>
    public static string FilterTypeToString(wrFilterType filterType)
    {
        switch (filterType)
        {
            case wrFilterType.SingleChoice:
                return "singlechoice";
            case wrFilterType.MultiChoice:
                return "multichoice";
            case wrFilterType.RangeSlider:
                return "rangeslider";
            case wrFilterType.SingleSlider:
                return "singleslider";
            case wrFilterType.Docked:
                return "docked";
            default:
                throw new Exception("Unknown filter type");
        }
    }
    #endregion Filter Types

    #region Dynamic Filter Types
    /// <summary>
    /// Each call builds a new filter instance, so callers never share one object. The instance
    /// carries whatever state its constructor gives it, and the caller must fill in any further
    /// settings.
    /// </summary>
    public static ReportDynamicFilter StringToDynamicFilter(string dynamicFilterType)
    {
        switch (dynamicFilterType)
        {
            case "singlechoice":
                return new ReportSingleChoiceDynamicFilter();
            case "multichoice":
                return new ReportMultiChoiceDynamicFilter();
            case "rangeslider":
                return new ReportRangeSliderDynamicFilter();
            case "singleslider":
                return new ReportSingleSliderDynamicFilter();
            case "docked":
                return new ReportDockedDynamicFilter();
            default:
                throw new Exception("Unknown dynamic filter");
        }
    }

    /// <summary>
    /// Chooses the code by runtime type checks, taken in the order written. A null argument fails
    /// every is test and reaches the throw, as does any type not listed. For each of the five types
    /// this gives back the string that StringToDynamicFilter used to build it.
    /// </summary>
    public static string DynamicFilterToString(ReportDynamicFilter dynamicFilter)
    {
        if (dynamicFilter is ReportSingleChoiceDynamicFilter)
            return "singlechoice";
        if (dynamicFilter is ReportMultiChoiceDynamicFilter)
            return "multichoice";
        if (dynamicFilter is ReportRangeSliderDynamicFilter)
            return "rangeslider";
        if (dynamicFilter is ReportSingleSliderDynamicFilter)
            return "singleslider";
        if (dynamicFilter is ReportDockedDynamicFilter)
            return "docked";
        throw new Exception("Unknown dynamic filter");
    }
    #endregion Dynamic Filter Types

    #region Dock Location
    /// <summary>
    /// Only "left" and "right" are accepted. Any other text, including null, throws.
    /// </summary>
    public static wrDockLocation StringToDockLocation(string dockLocation)
    {
        switch (dockLocation)
        {
            case "left": return wrDockLocation.left;
            case "right": return wrDockLocation.right;
            default: throw new Exception("Unknown dock location");
        }
    }
    /// <summary>
    /// Unlike the parser, this never throws: only right gives "right", and every other value,
    /// including left, is written as "left", which parses back as left.
    /// </summary>
    public static string DockLocationToString(wrDockLocation dockLocation)
    {
        if (dockLocation == wrDockLocation.right)
            return "right";

        return "left";
    }
    #endregion Dock Location

    #region Data Fields Display
    /// <summary>
    /// Only a writer exists for this setting. All and AnyPath get their own names, while Direct and
    /// any other value fall through to "Direct".
    /// </summary>
    public static string DataFieldsDisplayToString(DataFieldsDisplay fieldDisplay)
    {
        switch (fieldDisplay)
        {
            case DataFieldsDisplay.All: return "All";
            case DataFieldsDisplay.AnyPath: return "AnyPath";
            default: return "Direct";
        }
    }
    #endregion Data Fields Display

    #region Default Boolean
    /// <summary>
    /// Three-way switch; "default" is a real value here, not the fallback branch. Text outside the
    /// three words, and null, throws.
    /// </summary>
    public static DefaultBoolean StringToDefaultBoolean(string defaultBoolean)
    {
        switch (defaultBoolean)
        {
            case "true": return DefaultBoolean.True;
            case "false": return DefaultBoolean.False;
            case "default": return DefaultBoolean.Default;
            default: throw new Exception("Unknown default boolean value from client");
        }
    }

    /// <summary>
    /// True and False are written explicitly. Every other value becomes "default", so an unlisted
    /// enum value would come back from the parser as DefaultBoolean.Default.
    /// </summary>
    public static string DefaultBooleanToString(DefaultBoolean defaultBoolean)
    {
        switch (defaultBoolean)
        {
            case DefaultBoolean.True: return "true";
            case DefaultBoolean.False: return "false";
            default: return "default";
        }
    }
    #endregion Default Boolean

    #region User Preference Storage Translations
    /// <summary>
    /// The client uses short codes: "ei" maps to EnterpriseInformation and "se" to StubEncryption.
    /// Only these four exact strings are accepted; anything else throws.
    /// </summary>
    public static wrUserPreferenceStorage StringToUserPreferenceStorage(string userPreferenceStorage)
    {
        switch (userPreferenceStorage)
        {
            case "cookie": return wrUserPreferenceStorage.Cookie;
            case "ei": return wrUserPreferenceStorage.EnterpriseInformation;
            case "se": return wrUserPreferenceStorage.StubEncryption;
            case "none": return wrUserPreferenceStorage.None;
            default: throw new Exception("Unknown user preference storage from client");
        }
    }

    /// <summary>
    /// Each of the three listed values is written with its parser code. None and any other value
    /// become "none", which the parser turns back into None.
    /// </summary>
    public static string UserPreferenceStorageToString(wrUserPreferenceStorage userPreferenceStorage)
    {
        switch (userPreferenceStorage)
        {
            case wrUserPreferenceStorage.Cookie: return "cookie"; 
            case wrUserPreferenceStorage.EnterpriseInformation: return "ei";
            case wrUserPreferenceStorage.StubEncryption: return "se"; 
            default: return "none";
        }
    }
    #endregion User Preference Storage Translations

    #region Filter Execution Window Translations
    /// <summary>
    /// The Custom case is matched through CustomThemeName rather than a literal, so it follows any
    /// change to that constant. Text not matched by one of the five cases throws.
    /// </summary>
    public static wrFilterExecutionWindow StringToFilterExecutionWindow(string filterExecutionWindow)
    {
        switch (filterExecutionWindow)
        {
            case "standard": return wrFilterExecutionWindow.Standard;
            case "simpleop": return wrFilterExecutionWindow.SimpleOperator;
            case "simple": return wrFilterExecutionWindow.Simple;
            case CustomThemeName: return wrFilterExecutionWindow.Custom;
            case "default": return wrFilterExecutionWindow.Default;
            default: throw new Exception("Unknown filter execution window from client");
        }
    }

    /// <summary>
    /// Standard has no case of its own and is produced by the default branch. So are any values not
    /// listed, which would then parse back as Standard.
    /// </summary>
    public static string FilterExecutionWindowToString(wrFilterExecutionWindow filterExecutionWindow)
    {
        switch (filterExecutionWindow)
        {
            case wrFilterExecutionWindow.SimpleOperator: return "simpleop";
            case wrFilterExecutionWindow.Simple: return "simple";
            case wrFilterExecutionWindow.Custom: return CustomThemeName;
            case wrFilterExecutionWindow.Default: return "default";
            default: return "standard";
        }
    }
    #endregion Filter Execution Window Translations

    #region Filter Operator Translations
    /// <summary>
    /// Accepts either the full enum name or a short code for each operator; for example
    /// "LessThanOrEqualTo" and "lte" both give LessThanOrEqualTo. Sixteen operators are listed, and
    /// any other text throws.
    /// </summary>
    public static wrFilterOperator StringToFilterOperator(string filterOperator)
    {
        switch(filterOperator)
        {
            case "EqualTo":
            case "et":
                return wrFilterOperator.EqualTo;
            case "NotEqualTo":
            case "net":
                return wrFilterOperator.NotEqualTo;
            case "LessThan":
            case "lt":
                return wrFilterOperator.LessThan;
            case "GreaterThan":
            case "gt":
                return wrFilterOperator.GreaterThan;
            case "LessThanOrEqualTo":
            case "lte":
                return wrFilterOperator.LessThanOrEqualTo;
            case "GreaterThanOrEqualTo":
            case "gte":
                return wrFilterOperator.GreaterThanOrEqualTo;
            case "StartsWith":
            case "sw":
                return wrFilterOperator.StartsWith;
            case "NotStartsWith":
            case "nsw":
                return wrFilterOperator.NotStartsWith;
            case "EndsWith":
            case "ew":
                return wrFilterOperator.EndsWith;
            case "NotEndsWith":
            case "new":
                return wrFilterOperator.NotEndsWith;
            case "Contains":
            case "ct":
                return wrFilterOperator.Contains;
            case "NotContains":
            case "nct":
                return wrFilterOperator.NotContains;
            case "Between":
            case "bt":
                return wrFilterOperator.Between;
            case "NotBetween":
            case "nbt":
                return wrFilterOperator.NotBetween;
            case "OneOf":
            case "oo":
                return wrFilterOperator.OneOf;
            case "NotOneOf":
            case "noo":
                return wrFilterOperator.NotOneOf;
            default: throw new Exception("Unknown filter operator from client");
        }
    }

    /// <summary>
    /// Always writes the short code, never the long name, so parsing "GreaterThan" and writing it
    /// back produces "gt". Any operator not listed is written as "et", which parses back as EqualTo
    /// rather than failing.
    /// </summary>
    public static string FilterOperatorToString(wrFilterOperator filterOperator)
    {
        switch (filterOperator)
        {
            case wrFilterOperator.EqualTo: return "et";
            case wrFilterOperator.NotEqualTo: return "net";
            case wrFilterOperator.GreaterThan: return "gt";
            case wrFilterOperator.GreaterThanOrEqualTo: return "gte";
            case wrFilterOperator.LessThan: return "lt";
            case wrFilterOperator.LessThanOrEqualTo: return "lte";
            case wrFilterOperator.StartsWith: return "sw";
            case wrFilterOperator.NotStartsWith: return "nsw";
            case wrFilterOperator.EndsWith: return "ew";
            case wrFilterOperator.NotEndsWith: return "new";
            case wrFilterOperator.Contains: return "ct";
            case wrFilterOperator.NotContains: return "nct";
            case wrFilterOperator.Between: return "bt";
            case wrFilterOperator.NotBetween: return "nbt";
            case wrFilterOperator.OneOf: return "oo";
            case wrFilterOperator.NotOneOf: return "noo";
            default: return "et";
        }
    }
    #endregion Filter Operator Translations

    #region Cell Aggfunc Translations
    /// <summary>
    /// Eleven lowercase names are accepted, from "none" to "mode". Capitalized forms such as "Sum",
    /// and null, throw.
    /// </summary>
    public static CellAggFunction.AggMethod StringToAggMethod(string aggMethod)
    {
        switch(aggMethod)
        {
            case "none": return CellAggFunction.AggMethod.None;
            case "sum": return CellAggFunction.AggMethod.Sum;
            case "average": return CellAggFunction.AggMethod.Average;
            case "minimum": return CellAggFunction.AggMethod.Minimum;
            case "maximum": return CellAggFunction.AggMethod.Maximum;
            case "count": return CellAggFunction.AggMethod.Count;
            case "distinctcount": return CellAggFunction.AggMethod.DistinctCount;
            case "variance": return CellAggFunction.AggMethod.Variance;
            case "standarddeviation": return CellAggFunction.AggMethod.StandardDeviation;
            case "median": return CellAggFunction.AggMethod.Median;
            case "mode": return CellAggFunction.AggMethod.Mode;
            default: throw new Exception("Unknown aggmethod from client");
        }
    }

    /// <summary>
    /// Every method accepted by StringToAggMethod has its own text here. Any other method is written
    /// as "none", which parses back as None.
    /// </summary>
    public static string AggMethodToString(CellAggFunction.AggMethod aggMethod)
    {
        switch(aggMethod)
        {
            case CellAggFunction.AggMethod.Sum: return "sum";
            case CellAggFunction.AggMethod.Average: return "average";
            case CellAggFunction.AggMethod.Minimum: return "minimum";
            case CellAggFunction.AggMethod.Maximum: return "maximum";
            case CellAggFunction.AggMethod.Count: return "count";
            case CellAggFunction.AggMethod.DistinctCount: return "distinctcount";
            case CellAggFunction.AggMethod.Variance: return "variance";
            case CellAggFunction.AggMethod.StandardDeviation: return "standarddeviation";
            case CellAggFunction.AggMethod.Median: return "median";
            case CellAggFunction.AggMethod.Mode: return "mode";
            default: return "none";
        }
    }
    #endregion Cell Aggfunc Translations

    #region Report Type Translations
    /// <summary>
    /// The client code "chained" maps to wrReportType.Composite, so the client and enum names
    /// differ for that one type. All other codes match their enum names in lowercase.
    /// </summary>
    public static wrReportType StringToReportType(string reportType)
    {
        switch(reportType)
        {
            case "chained": return wrReportType.Composite;
            case "dashboard": return wrReportType.Dashboard;
            case "express": return wrReportType.Express;
            case "expressview": return wrReportType.ExpressView;
            case "advanced": return wrReportType.Advanced;
            default: throw new Exception("Unknown report type from client");
        }
    }

    /// <summary>
    /// Advanced and any value not listed both produce "advanced". An unlisted enum value therefore
    /// comes back as Advanced after a round trip.
    /// </summary>
    public static string ReportTypeToString(wrReportType reportType)
    {
        switch (reportType)
        {
            case wrReportType.Dashboard: return "dashboard";
            case wrReportType.Express: return "express";
            case wrReportType.Composite: return "chained";
            case wrReportType.ExpressView: return "expressview";
            default: return "advanced";
        }
    }
    #endregion Report Type Translations

    #region HorizontalAlign Translations
    /// <summary>
    /// Four lowercase alignment words are accepted, and anything else throws. The writer below is
    /// the one FillCell uses to produce text-align values.
    /// </summary>
    public static wrHorizontalAlign StringToHorizontalAlign(string horizontalAlign)
    {
        switch(horizontalAlign)
        {
            case "left": return wrHorizontalAlign.Left;
            case "center": return wrHorizontalAlign.Center;
            case "right": return wrHorizontalAlign.Right;
            case "justify": return wrHorizontalAlign.Justify;
            default: throw new Exception("Unknown horizontal alignment from client");
        }
    }

    /// <summary>
    /// Justify has no case of its own and is produced by the default branch. Any unlisted alignment
    /// is therefore written as "justify" as well, which also becomes the cell's text alignment in
    /// FillCell.
    /// </summary>
    public static string HorizontalAlignToString(wrHorizontalAlign horizontalAlign)
    {
        switch(horizontalAlign)
        {
            case wrHorizontalAlign.Left: return "left";
            case wrHorizontalAlign.Center: return "center";
            case wrHorizontalAlign.Right: return "right";
            default: return "justify";
        }
    }    
    #endregion HorizontalAlign Translations

    #region VerticalAlign Translations
    /// <summary>
    /// Accepts "top", "middle" or "bottom"; other text or null throws.
    /// </summary>
    public static wrVerticalAlign StringToVerticalAlign(string verticalAlign)
    {
        switch(verticalAlign)
        {
            case "top": return wrVerticalAlign.Top;
            case "middle": return wrVerticalAlign.Middle;
            case "bottom": return wrVerticalAlign.Bottom;
            default: throw new Exception("Unknown vertical alignment from client");
        }
    }

    /// <summary>
    /// Bottom and any value not listed both produce "bottom". FillCell calls this only when the
    /// alignment is not Middle.
    /// </summary>
    public static string VerticalAlignToString(wrVerticalAlign verticalAlign)
    {
        switch(verticalAlign)
        {
            case wrVerticalAlign.Top: return "top";
            case wrVerticalAlign.Middle: return "middle";
            default: return "bottom";
        }
    }
    #endregion VerticalAlign Translations

    #region TabulationValue Translations
    /// <summary>
    /// The client codes are abbreviated: "percofrow" and "percofcol" map to the percent-of-row and
    /// percent-of-column values. Unknown text throws.
    /// </summary>
    public static ReportCrossTabTabulation.TabulationValue StringToTabulationValue(string tabulationValue)
    {
        switch(tabulationValue)
        {
            case "aggregate": return ReportCrossTabTabulation.TabulationValue.Aggregate;
            case "percofrow": return ReportCrossTabTabulation.TabulationValue.TabulationPercentOfRow;
            case "percofcol": return ReportCrossTabTabulation.TabulationValue.TabulationPercentOfColumn;
            default: throw new Exception("Unknown tabulation value from client");
        }
    }

    /// <summary>
    /// Aggregate has an explicit case and is also the fallback, so an unlisted value is written as
    /// "aggregate" and parses back as Aggregate.
    /// </summary>
    public static string TabulationValueToString(ReportCrossTabTabulation.TabulationValue tabulationMethod)
    {
        switch(tabulationMethod)
        {
            case ReportCrossTabTabulation.TabulationValue.Aggregate: return "aggregate";
            case ReportCrossTabTabulation.TabulationValue.TabulationPercentOfRow: return "percofrow";
            case ReportCrossTabTabulation.TabulationValue.TabulationPercentOfColumn: return "percofcol";
            default: return "aggregate";
        }
    }
    #endregion TabulationValue Translations
    
    #region TabulationMethod Translations
    /// <summary>
    /// The short codes "avg", "max" and "min" differ from the enum names Average, Max and Min. Text
    /// outside the six codes throws.
    /// </summary>
    public static ReportCrossTabTabulation.TabulationMethod StringToTabulationMethod(string tabulationMethod)
    {
        switch(tabulationMethod)
        {
            case "none": return ReportCrossTabTabulation.TabulationMethod.None;
            case "avg": return ReportCrossTabTabulation.TabulationMethod.Average;
            case "count": return ReportCrossTabTabulation.TabulationMethod.Count;
            case "max": return ReportCrossTabTabulation.TabulationMethod.Max;
            case "min": return ReportCrossTabTabulation.TabulationMethod.Min;
            case "sum": return ReportCrossTabTabulation.TabulationMethod.Sum;
            default: throw new Exception("Unknown tabulation method from client");
        }
    }

    /// <summary>
    /// Sum is not listed separately; it is written through the default branch, as is any other
    /// unlisted method. Those unlisted methods therefore parse back as Sum.
    /// </summary>
    public static string TabulationMethodToString(ReportCrossTabTabulation.TabulationMethod tabulationMethod)
    {
        switch(tabulationMethod)
        {
            case ReportCrossTabTabulation.TabulationMethod.None: return "none";
            case ReportCrossTabTabulation.TabulationMethod.Average: return "avg";
            case ReportCrossTabTabulation.TabulationMethod.Count: return "count";
            case ReportCrossTabTabulation.TabulationMethod.Max: return "max";
            case ReportCrossTabTabulation.TabulationMethod.Min: return "min";
            default: return "sum";
        }
    }
    #endregion TabulationMethod Translations

    #region RowHeaderPlacement Translations
    /// <summary>
    /// Accepts only "column" or "hierarchical"; anything else throws.
    /// </summary>
    public static ReportCrossTab.RowHeaderPlacement StringToRowHeaderPlacement(string rowHeaderPlacement)
    {
        switch(rowHeaderPlacement)
        {
            case "column": return ReportCrossTab.RowHeaderPlacement.Column;
            case "hierarchical": return ReportCrossTab.RowHeaderPlacement.Hierarchical;
            default: throw new Exception("Unknown row header position method from client");
        }
    }

    /// <summary>
    /// Anything that is not Column is written as "hierarchical", so this writer never throws.
    /// </summary>
    public static string RowHeaderPlacementToString(ReportCrossTab.RowHeaderPlacement rowHeaderPlacement)
    {
        if (rowHeaderPlacement == ReportCrossTab.RowHeaderPlacement.Column)
            return "column";

        return "hierarchical";
    }
    #endregion RowHeaderPlacement Translations

    #region SortDirection Translations
    /// <summary>
    /// Accepts the full lowercase words only; short forms such as "asc" throw.
    /// </summary>
    public static wrSortDirection StringToSortDirection(string sortDirection)
    {
        switch(sortDirection)
        {
            case "ascending": return wrSortDirection.Ascending;
            case "descending": return wrSortDirection.Descending;
            default: throw new Exception("Unknown sort direction from client");
        }
    }

    /// <summary>
    /// Ascending is checked, and every other value is written as "descending".
    /// </summary>
    public static string SortDirectionToString(wrSortDirection sortDirection)
    {
        if (sortDirection == wrSortDirection.Ascending)
            return "ascending";

        return "descending";
    }
    #endregion SortDirection Translations

    #region SortMethod Translations
    /// <summary>
    /// Four lowercase codes map to the cross-tab sort methods; other text throws.
    /// </summary>
    public static ReportCrossTabHeader.CrossTabSortMethod StringToSortMethod(string sortMethod)
    {
        switch(sortMethod)
        {
            case "none": return ReportCrossTabHeader.CrossTabSortMethod.None;
            case "headerstring": return ReportCrossTabHeader.CrossTabSortMethod.HeaderString;
            case "headernumber": return ReportCrossTabHeader.CrossTabSortMethod.HeaderNumber;
            case "tabulartotal": return ReportCrossTabHeader.CrossTabSortMethod.TabularTotal;
            default: throw new Exception("Unknown sort method from client");
        }
    }

    /// <summary>
    /// None and any unlisted method are written as "none", which parses back as None.
    /// </summary>
    public static string SortMethodToString(ReportCrossTabHeader.CrossTabSortMethod sortMethod)
    {
        switch(sortMethod)
        {
            case ReportCrossTabHeader.CrossTabSortMethod.HeaderString: return "headerstring";
            case ReportCrossTabHeader.CrossTabSortMethod.HeaderNumber: return "headernumber";
            case ReportCrossTabHeader.CrossTabSortMethod.TabularTotal: return "tabulartotal";
            default: return "none";
        }
    }
    #endregion SortMethod Translations

    #region TotalPlacement Translations
    /// <summary>
    /// Five placements are accepted, including "none"; anything else throws.
    /// </summary>
    public static ReportCrossTab.TotalPlacement StringToTotalPlacement(string totalPlacement)
    {
        switch(totalPlacement)
        {
            case "left": return ReportCrossTab.TotalPlacement.Left;
            case "right": return ReportCrossTab.TotalPlacement.Right;
            case "top": return ReportCrossTab.TotalPlacement.Top;
            case "bottom": return ReportCrossTab.TotalPlacement.Bottom;
            case "none": return ReportCrossTab.TotalPlacement.None;
            default: throw new Exception("Unknown total placement from client");
        }
    }

    /// <summary>
    /// None and any value outside the four sides are written as "none".
    /// </summary>
    public static string TotalPlacementToString(ReportCrossTab.TotalPlacement totalPlacement)
    {
        switch(totalPlacement)
        {
            case ReportCrossTab.TotalPlacement.Left: return "left";
            case ReportCrossTab.TotalPlacement.Right: return "right";
            case ReportCrossTab.TotalPlacement.Top: return "top";
            case ReportCrossTab.TotalPlacement.Bottom: return "bottom";
            default: return "none";
        }
    }
    #endregion TotalPlacement Translations

    #region Cell Helpers
    /// <summary>
    /// Resolves the cell's EntityImage through UIUtilities.GetImageSource using the page context.
    /// FillCell uses the result as the table cell's background image.
    /// </summary>
    public static string GetEntityImage(Cell reportCell, PageInfo pageinfo)
    {
        return UIUtilities.GetImageSource(reportCell.EntityImage, pageinfo);
    }

    /// <summary>
    /// Copies one report cell onto one HTML table cell: text, spans, wrapping and style first, then
    /// data-u-* attributes. Style, Format, LinkedReportData, ActionItems and Conditionals are read
    /// without null checks, so each must be set on the cell. When WidgetId is set, pageInfo.Report
    /// must also contain that widget.
    /// </summary>
    public static void FillCell(PageInfo pageInfo, HtmTableCell tableCell, Cell reportCell)
    {
        tableCell.Text = reportCell.DisplayText;
        tableCell.RowSpan = reportCell.RowSpan;
        tableCell.ColSpan = reportCell.ColSpan;
        tableCell.WrapText = reportCell.WrapTextFlag;

        tableCell.FontFamily = reportCell.Style.Name;
        tableCell.FontSize = reportCell.Style.Size;
        tableCell.Bold = reportCell.Style.Bold;
        tableCell.Italic = reportCell.Style.Italic;
        tableCell.Underline = reportCell.Style.Underline;
        tableCell.UnderlineStyle = reportCell.Style.UnderlineStyle.ToString();
        tableCell.Color = reportCell.Style.ForegroundColor;
        tableCell.BackgroundColor = reportCell.Style.BackgroundColor;
        // Alignment text comes from HorizontalAlignToString, so any alignment outside Left, Center
        // and Right is rendered as "justify".
        tableCell.TextAlign = HorizontalAlignToString(reportCell.Style.HorizontalAlign);
        // The table cell's own vertical alignment is always "top". The report's alignment travels
        // separately in data-u-verticalalign, which is left out for Middle. For example, a Bottom
        // cell gets verticalalign "top" plus data-u-verticalalign="bottom", while a Middle cell
        // gets no attribute.
        tableCell.VerticalAlign = "top";
        if (reportCell.Style.VerticalAlign != wrVerticalAlign.Middle)
            tableCell.AddAttribute("data-u-verticalalign", VerticalAlignToString(reportCell.Style.VerticalAlign));
        tableCell.BorderTopWidth = reportCell.Style.BorderTopWidth;
        tableCell.BorderTopColor = reportCell.Style.BorderTopColor;
        tableCell.BorderBottomWidth = reportCell.Style.BorderBottomWidth;
        tableCell.BorderBottomColor = reportCell.Style.BorderBottomColor;
        tableCell.BorderLeftWidth = reportCell.Style.BorderLeftWidth;
        tableCell.BorderLeftColor = reportCell.Style.BorderLeftColor;
        tableCell.BorderRightWidth = reportCell.Style.BorderRightWidth;
        tableCell.BorderRightColor = reportCell.Style.BorderRightColor;
        // The background image is resolved per cell through GetEntityImage, using the same
        // pageInfo passed in here.
        tableCell.BackgroundImage = GetEntityImage(reportCell, pageInfo);

        // Unlike most attributes, the cell id is added for every cell, whatever its other
        // settings.
        tableCell.AddAttribute("data-u-cellid", reportCell.Id);

        if (reportCell.SumFlag)
            tableCell.AddAttribute("data-u-sum", 1);

        // A WidgetId of -1 means the cell has no widget. Any other id is looked up in the report's
        // widget collection, and the result is dereferenced right away. A missing widget therefore
        // stops rendering at that line.
        if (reportCell.WidgetId != -1)
        {
            tableCell.AddAttribute("data-u-widgetid", reportCell.WidgetId);
            Widget widget = pageInfo.Report.Widgets.GetById(reportCell.WidgetId);
            tableCell.AddAttribute("data-u-widgettype", widget.Name);
            tableCell.AddAttribute("data-u-widgetclass", widget.JavascriptClassName);
        }

        // Every cross-tab cell is marked with data-u-crosstab, but only the controlling cell also
        // carries the cross-tab id.
        if (reportCell.CrossTabFlag)
        {
            tableCell.AddAttribute("data-u-crosstab", "1");
            
            if (reportCell.IsCrossTabControl)
                tableCell.AddAttribute("data-u-crosstabid", reportCell.CrossTabId);
        }

        // Link data is checked once through HasData. Each linked-report value is then added only
        // when non-empty, and is HTML-attribute-encoded because names, conditions and field lists
        // are free text.
        if (reportCell.LinkedReportData.HasData)
        {
            if (!string.IsNullOrEmpty(reportCell.LinkedReportData.LinkedReportName))
                tableCell.AddAttribute("data-u-lnkrep", System.Web.HttpUtility.HtmlAttributeEncode(reportCell.LinkedReportData.LinkedReportName));

            if (!string.IsNullOrEmpty(reportCell.LinkedReportData.LinkedReportUdfData))
                tableCell.AddAttribute("data-u-lnkudf", System.Web.HttpUtility.HtmlAttributeEncode(reportCell.LinkedReportData.LinkedReportUdfData));

            if (!string.IsNullOrEmpty(reportCell.LinkedReportData.LinkedReportCondition))
                tableCell.AddAttribute("data-u-lnkcond", System.Web.HttpUtility.HtmlAttributeEncode(reportCell.LinkedReportData.LinkedReportCondition));

            if (reportCell.LinkedReportData.HasSpecficFields)
                tableCell.AddAttribute("data-u-lnkflds", System.Web.HttpUtility.HtmlAttributeEncode(reportCell.LinkedReportData.LinkedReportFields.DelimitedString));
        }

        // The action list is HTML-attribute-encoded, like the linked-report and conditional
        // values.
        if (reportCell.ActionItems.Count > 0)
            tableCell.AddAttribute("data-u-lnkact", System.Web.HttpUtility.HtmlAttributeEncode(reportCell.ActionItems.DelimitedString));

        // Flags that are off by default are written as 1 only when set, so their absence means
        // off.
        if (reportCell.SuppressDuplicatesFlag)
            tableCell.AddAttribute("data-u-supdup", 1);

        // Absence of data-u-format means General. The Number and Date blocks below add further
        // attributes only for their own format type.
        if (reportCell.Format.Type != "General")
            tableCell.AddAttribute("data-u-format", reportCell.Format.Type);
        
        // Number settings are written only where they differ from a baseline. Decimal places are
        // compared with CellFormat.DefaultDecimalPlaces, and the three symbols are compared with
        // pageInfo.SetupData.General. For example, a cell whose separator symbol equals the
        // setup's gets no data-u-sepsym.
        if (reportCell.Format.Type == "Number")
        {
            if (reportCell.Format.DecimalPlaces != 
                CellFormat.DefaultDecimalPlaces)
                tableCell.AddAttribute("data-u-decpl", reportCell.Format.DecimalPlaces);
            if (reportCell.Format.DecimalSymbol != 
                pageInfo.SetupData.General.DecimalSymbol)
                tableCell.AddAttribute("data-u-decsym", reportCell.Format.DecimalSymbol);
            // UseSeparator and, further down, UseNegativeSymbol are written as 0 when off, while
            // the other flags are written as 1 when on. So a number cell with every option at its
            // usual state carries no flag attributes.
            if (!reportCell.Format.UseSeparator)
                tableCell.AddAttribute("data-u-usesep", 0);
            if (reportCell.Format.SeparatorSymbol != 
                pageInfo.SetupData.General.SeparatorSymbol)
                tableCell.AddAttribute("data-u-sepsym", reportCell.Format.SeparatorSymbol);
            if (reportCell.Format.UseCurrency)
                tableCell.AddAttribute("data-u-usecur", 1);
            if (reportCell.Format.CurrencySymbol != 
                pageInfo.SetupData.General.CurrencySymbol)
                tableCell.AddAttribute("data-u-cursym", reportCell.Format.CurrencySymbol);
            if (reportCell.Format.UsePercentSign)
                tableCell.AddAttribute("data-u-useperc", 1);
            if (reportCell.Format.BlankWhenZero)
                tableCell.AddAttribute("data-u-blankz", 1);

            if (!reportCell.Format.UseNegativeSymbol)
                tableCell.AddAttribute("data-u-useneg", 0);
            if (reportCell.Format.UseNegativeParens)
                tableCell.AddAttribute("data-u-usenegpar", 1);
            if (reportCell.Format.NegativeColor != "")
                tableCell.AddAttribute("data-u-negcol", reportCell.Format.NegativeColor);
        }

        // Only date cells with a non-empty DateTimeFormat carry data-u-dtformat. A date cell with
        // a null or empty pattern gets just data-u-format="Date".
        if (reportCell.Format.Type == "Date" &&
            !String.IsNullOrEmpty(reportCell.Format.DateTimeFormat))
        {
            tableCell.AddAttribute("data-u-dtformat", reportCell.Format.DateTimeFormat);
        }

        // Conditional rules are sent as one delimited string and HTML-attribute-encoded like the
        // link attributes. The attribute is added only when the cell has at least one conditional.
        if (reportCell.Conditionals.Count > 0)
            tableCell.AddAttribute("data-u-cond", HttpUtility.HtmlAttributeEncode(reportCell.Conditionals.DelimitedString));
    }

    #endregion Cell Helpers
}
