/*
 * Copies an ExpressView chart's appearance settings between a client-side object made of public
 * fields and the API's ExpressViewChartAppearance, in both directions. Save writes the client
 * values onto an existing API object. It creates new nested number-format, data-color and style
 * objects and hands each one to the matching nested class's Save. The static Load methods go the
 * other way and build a fresh client object from an API object. Titles pass through
 * Utilities.RemoveScriptAttacks in both directions, while every other value is copied as it is.
 * PageInfo is passed down to every nested call, but only the data-color Save uses it, to look up
 * theme colors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using WebReports.Api.Charts;
using WebReports.Api.Common;
using WebReports.Api.ExpressView;

namespace WebReports.UI.Client
{

    /// <summary>
    /// A new instance starts with empty titles, PointLabelsContent "None", LabelDisplay "auto" and
    /// KPIValueFormat "expanded". NumberFormat, DataColorInfo and Style start null, so they must be
    /// assigned, as Load does, before Save is called.
    /// </summary>
    public class ClientExpressViewChartAppearance
    {
        public string Title = "";
        public string Subtitle = "";
        public string XAxisTitle = "";
        public string YAxisTitle = "";
        /// <summary>
        /// Null is a valid value and is copied through unchanged. Neither Save nor Load checks that
        /// ValueAxisMin is below ValueAxisMax.
        /// </summary>
        public double? ValueAxisMin;
        public double? ValueAxisMax;
        /// <summary>
        /// These nullable thresholds are copied as they are in both directions, with null kept as
        /// null. No check relates the lower bound to the upper one.
        /// </summary>
        public double? ExcludeLessThan;
        public double? ExcludeGreaterThan;
        public string PointLabelsContent = "None";
        public ChartLegendDisplay LegendDisplay;
        public string LabelDisplay = "auto";
        public string KPIValueFormat = "expanded";
        public ClientExpressViewChartNumberFormat NumberFormat;
        public ClientExpressViewChartDataColorInfo DataColorInfo;
        public bool Is3D;
        public ClientExpressViewChartStyle Style;
        public string SortDataBy;
        public string SortDataByDirection;
        public bool UseScroll;

        /// <summary>
        /// Overwrites every appearance setting on the given API object. Scalars are assigned
        /// directly, and the three nested objects are replaced with newly built ones rather than
        /// updated in place.
        /// </summary>
        public void Save(PageInfo pageInfo, ExpressViewChartAppearance appearance)
        {
            // Only the four title strings go through RemoveScriptAttacks. PointLabelsContent,
            // LabelDisplay, KPIValueFormat and the sort strings are stored exactly as received.
            appearance.Title = Utilities.RemoveScriptAttacks(Title);
            appearance.Subtitle = Utilities.RemoveScriptAttacks(Subtitle);
            appearance.XAxisTitle = Utilities.RemoveScriptAttacks(XAxisTitle);
            appearance.YAxisTitle = Utilities.RemoveScriptAttacks(YAxisTitle);
            appearance.ValueAxisMin = ValueAxisMin;
            appearance.ValueAxisMax = ValueAxisMax;
            appearance.ExcludeLessThan = ExcludeLessThan;
            appearance.ExcludeGreaterThan = ExcludeGreaterThan;
            appearance.PointLabelsContent = PointLabelsContent;
            appearance.LegendDisplay = LegendDisplay;
            appearance.LabelDisplay = LabelDisplay;
            appearance.KPIValueFormat = KPIValueFormat;

            // Each nested API object is created first and then filled by the client object's own
            // Save. A null NumberFormat, DataColorInfo or Style on this instance throws
            // NullReferenceException at the matching call, leaving the appearance partly written.
            appearance.NumberFormat = new ExpressViewChartNumberFormat();
            this.NumberFormat.Save(pageInfo, appearance.NumberFormat);
            appearance.DataColorInfo = new ExpressViewChartDataColorInfo();
            this.DataColorInfo.Save(pageInfo, appearance.DataColorInfo);
            appearance.Is3D = Is3D;
            appearance.Style = new ExpressViewChartStyle();
            this.Style.Save(pageInfo, appearance.Style);
            appearance.SortDataBy = SortDataBy;
            appearance.SortDataByDirection = SortDataByDirection;
            appearance.UseScroll = UseScroll;
        }

        /// <summary>
        /// Builds a new client object in one initializer. The nested Load calls read
        /// appearance.NumberFormat, DataColorInfo and Style, so the API object must have all three
        /// set.
        /// </summary>
        public static ClientExpressViewChartAppearance Load(PageInfo pageInfo, ExpressViewChartAppearance appearance)
        {
            ClientExpressViewChartAppearance clientAppearance = new ClientExpressViewChartAppearance
            {
                Title = Utilities.RemoveScriptAttacks(appearance.Title),
                Subtitle = Utilities.RemoveScriptAttacks(appearance.Subtitle),
                XAxisTitle = Utilities.RemoveScriptAttacks(appearance.XAxisTitle),
                YAxisTitle = Utilities.RemoveScriptAttacks(appearance.YAxisTitle),
                ValueAxisMin = appearance.ValueAxisMin,
                ValueAxisMax = appearance.ValueAxisMax,
                ExcludeLessThan = appearance.ExcludeLessThan,
                ExcludeGreaterThan = appearance.ExcludeGreaterThan,
                PointLabelsContent = appearance.PointLabelsContent,
                LegendDisplay = appearance.LegendDisplay,
                LabelDisplay = appearance.LabelDisplay,
                KPIValueFormat = appearance.KPIValueFormat,

                NumberFormat = ClientExpressViewChartNumberFormat.Load(pageInfo, appearance.NumberFormat),
                DataColorInfo = ClientExpressViewChartDataColorInfo.Load(pageInfo, appearance.DataColorInfo),
                Is3D = appearance.Is3D,
                Style = ClientExpressViewChartStyle.Load(pageInfo, appearance.Style),
                SortDataBy = appearance.SortDataBy,
                SortDataByDirection = appearance.SortDataByDirection,
                UseScroll = appearance.UseScroll
            };
            return clientAppearance;
        }
    }

    /// <summary>
    /// Client form of a chart's data-color choice: a color type, an optional theme name, a
    /// two-color linear range and a list of custom colors.
    /// </summary>
    public class ClientExpressViewChartDataColorInfo
    {
        public ChartDataColorType Type;
        public string ThemeName;
        public string[] LinearRangeColors;
        public List<string> CustomColors;

        /// <summary>
        /// Rebuilds the API color info from this object. It reads exactly two linear-range colors,
        /// derives the theme colors from ThemeName and copies the custom colors.
        /// </summary>
        public void Save(PageInfo pageInfo, ExpressViewChartDataColorInfo dataColorInfo)
        {
            dataColorInfo.Type = this.Type;
            dataColorInfo.ThemeName = this.ThemeName;
            // Only indexes 0 and 1 are read. A third entry is dropped, an array shorter than two
            // throws IndexOutOfRangeException, and a null array throws NullReferenceException.
            dataColorInfo.LinearRangeColors = new string[] { this.LinearRangeColors[0], this.LinearRangeColors[1] };
            dataColorInfo.ThemeColors = new List<string>();
            // The theme colors are not taken from the client. They are fetched from
            // ColorTheme.GetColors for the named theme with ReportThemeType.All. A null or empty
            // ThemeName leaves ThemeColors as an empty list.
            if (!string.IsNullOrEmpty(this.ThemeName))
            {
                foreach (String clr in WebReports.Api.Theme.ColorTheme.GetColors(pageInfo, this.ThemeName, WebReports.Api.Theme.ReportTheme.ReportThemeType.All))
                {
                    dataColorInfo.ThemeColors.Add(clr);
                }
            }
            // Custom colors go into a new list, so later changes to the client list do not reach
            // the saved object. A null CustomColors throws on the foreach.
            dataColorInfo.CustomColors = new List<string>();
            foreach (string clr in CustomColors)
            {
                dataColorInfo.CustomColors.Add(clr);
            }
        }

        /// <summary>
        /// Load does not read ThemeColors, because Save recomputes them from ThemeName each time.
        /// The same two-entry rule applies to LinearRangeColors, and CustomColors must be non-null.
        /// </summary>
        public static ClientExpressViewChartDataColorInfo Load(PageInfo pageInfo, ExpressViewChartDataColorInfo dataColorInfo)
        {
            ClientExpressViewChartDataColorInfo clientDataColorInfo = new ClientExpressViewChartDataColorInfo();
            clientDataColorInfo.Type = dataColorInfo.Type;
            clientDataColorInfo.ThemeName = dataColorInfo.ThemeName;
            clientDataColorInfo.LinearRangeColors = new string[] { dataColorInfo.LinearRangeColors[0], dataColorInfo.LinearRangeColors[1] };
            clientDataColorInfo.CustomColors = new List<string>();
            foreach (string clr in dataColorInfo.CustomColors)
            {
                clientDataColorInfo.CustomColors.Add(clr);
            }
            return clientDataColorInfo;
        }
    }

    /// <summary>
    /// Title, subtitle and label font settings copied field by field between client and API styles.
    /// pageInfo is accepted but not used in either direction.
    /// </summary>
    public class ClientExpressViewChartStyle
    {
        public ChartTitlePosition TitlePosition;
        public int TitleFontSize;
        public string TitleFontColor;
        public string TitleFontFamily;
        public int SubtitleFontSize;
        public string SubtitleFontColor;
        public string SubtitleFontFamily;
        public int LabelsFontSize;
        public string LabelsFontColor;
        public string LabelsFontFamily;

        public void Save(PageInfo pageInfo, ExpressViewChartStyle style)
        {
            style.TitlePosition = this.TitlePosition;
            style.TitleFontSize = this.TitleFontSize;
            style.TitleFontColor = this.TitleFontColor;
            style.TitleFontFamily = this.TitleFontFamily;
            style.SubtitleFontSize = this.SubtitleFontSize;
            style.SubtitleFontColor = this.SubtitleFontColor;
            style.SubtitleFontFamily = this.SubtitleFontFamily;
            style.LabelsFontSize = this.LabelsFontSize;
            style.LabelsFontColor = this.LabelsFontColor;            
            style.LabelsFontFamily = this.LabelsFontFamily;
        }

        public static ClientExpressViewChartStyle Load(PageInfo pageInfo, ExpressViewChartStyle style)
        {
            ClientExpressViewChartStyle clientStyle = new ClientExpressViewChartStyle
            {
                TitlePosition = style.TitlePosition,
                TitleFontSize = style.TitleFontSize,
                TitleFontColor = style.TitleFontColor,
                TitleFontFamily = style.TitleFontFamily,
                SubtitleFontSize = style.SubtitleFontSize,
                SubtitleFontColor = style.SubtitleFontColor,
                SubtitleFontFamily = style.SubtitleFontFamily,
                LabelsFontSize = style.LabelsFontSize,
                LabelsFontColor = style.LabelsFontColor,
                LabelsFontFamily = style.LabelsFontFamily
            };
            return clientStyle;
        }
    }

    /// <summary>
    /// Number-format flags and symbols copied field by field in both directions. No value, such as
    /// a negative DecimalPlaces or a null symbol, is checked or changed here, and pageInfo is
    /// unused.
    /// </summary>
    public class ClientExpressViewChartNumberFormat
    {
        public bool UseSeparator;
        public bool UseCurrency;
        public bool UsePercentSign;
        public int DecimalPlaces;
        public string SeparatorSymbol;
        public string CurrencySymbol;
        public string DecimalSymbol;

        public void Save(PageInfo pageInfo, ExpressViewChartNumberFormat format)
        {
            format.UseSeparator = UseSeparator;
            format.UseCurrency = UseCurrency;
            format.UsePercentSign = UsePercentSign;
            format.DecimalPlaces = DecimalPlaces;
            format.SeparatorSymbol = SeparatorSymbol;
            format.CurrencySymbol = CurrencySymbol;
            format.DecimalSymbol = DecimalSymbol;
        }

        public static ClientExpressViewChartNumberFormat Load(PageInfo pageInfo, ExpressViewChartNumberFormat format)
        {
            ClientExpressViewChartNumberFormat clientFormat = new ClientExpressViewChartNumberFormat
            {
                UseSeparator = format.UseSeparator,
                UseCurrency = format.UseCurrency,
                UsePercentSign = format.UsePercentSign,
                DecimalPlaces = format.DecimalPlaces,
                SeparatorSymbol = format.SeparatorSymbol,
                CurrencySymbol = format.CurrencySymbol,
                DecimalSymbol = format.DecimalSymbol
            };
            return clientFormat;
        }
    }
}
