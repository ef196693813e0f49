/*
 * Converts a chart tile between the server DashboardVisualizationItem and its client form, along
 * with nested style, advanced, number-format, color and data-object classes. Loading walks the
 * server item: filters and data objects have their field ids turned into aliases, and each nested
 * part is built by its copying constructor. Save walks the same structure back. It turns aliases
 * into ids, creates a new server object for each nested part before filling it, and marks each
 * data object as an aggregate formula when AggFunctionParser matches its field text.
 */
using System;
using System.Collections.Generic;
using WebReports.Api.Charts;
using WebReports.Api.Common;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Reports;
using WebReports.Api.Theme;

namespace WebReports.UI.Client
{
  public class ClientDashboardVisualizationItem : ClientDashboardItem
  {
    public string UdfData;
    public bool IsLocked;
    /// <summary>
    /// The list fields start as empty lists, so an item made with the parameterless constructor can
    /// still be iterated in Save. The loading constructor fills them by appending.
    /// </summary>
    public List<ClientSerializableFilter> AdvancedVisualizationFilters = new List<ClientSerializableFilter>();
    public bool HasUserModifiedChart;
    public int ReloadInterval;
    public bool AllowSearching;

    public string ChartType;
    public List<ClientDashboardVisualizationDataObject> DataLabels = new List<ClientDashboardVisualizationDataObject>();
    public List<ClientDashboardVisualizationDataObject> DataValues = new List<ClientDashboardVisualizationDataObject>();
    public bool SuppressDetail;

    public ClientDashboardVisualizationDataObject SeriesLabel;

    /// <summary>
    /// Style and advanced settings start with their defaults. The loading constructor replaces both
    /// with copies built from the server item.
    /// </summary>
    public ClientDashboardVisualizationStyle VizStyle = new ClientDashboardVisualizationStyle();
    public ClientDashboardVisualizationAdvanced VizAdvanced = new ClientDashboardVisualizationAdvanced();

    /// <summary>
    /// Starts UdfData empty; SeriesLabel stays null until it is set.
    /// </summary>
    public ClientDashboardVisualizationItem()
    {
      this.UdfData                 = "";
    }

    public ClientDashboardVisualizationItem(PageInfo pageInfo, DashboardVisualizationItem vizItem) : base(vizItem)
    {
      this.UdfData             = vizItem.UdfData;
      this.ReloadInterval      = vizItem.ReloadInterval;
      this.AllowSearching      = vizItem.AllowSearching;

      // Each filter is loaded first, and then its FilterText is turned from ids into aliases, so
      // the client works with aliases.
      foreach (SerializableFilter sf in vizItem.AdvancedVisualizationFilters)
      {
        ClientSerializableFilter cf = ClientSerializableFilter.Load(sf);
        cf.FilterText = Utilities.ConvertIdToAlias(pageInfo, cf.FilterText);
        AdvancedVisualizationFilters.Add(cf);
      }

      this.ChartType              = vizItem.ChartType;
      this.SuppressDetail         = vizItem.SuppressDetail;

      // SeriesLabel is optional. It is built only when the server item has one and otherwise stays
      // null.
      if (vizItem.SeriesLabel != null)
        this.SeriesLabel = new ClientDashboardVisualizationDataObject(pageInfo, vizItem.SeriesLabel);

      // Labels and values keep their server order, with one client data object per server entry.
      foreach (DashboardVisualizationDataObject sp in vizItem.DataLabels)
      {
        DataLabels.Add(new ClientDashboardVisualizationDataObject(pageInfo, sp));
      }

      foreach (DashboardVisualizationDataObject cs in vizItem.DataValues)
      {
        DataValues.Add(new ClientDashboardVisualizationDataObject(pageInfo, cs));
      }
      VizStyle                    = new ClientDashboardVisualizationStyle(vizItem.VizStyle);
      VizAdvanced                 = new ClientDashboardVisualizationAdvanced(vizItem.VizAdvanced);
    }

    /// <summary>
    /// Writes the client state into vizItem. Filters, labels and values are appended to vizItem's
    /// existing lists rather than replacing them, so an item that already holds entries keeps them.
    /// Style and advanced settings are replaced with new objects on every call.
    /// </summary>
    public void Save(PageInfo pageInfo, DashboardVisualizationItem vizItem)
    {
      SaveBase(vizItem);
      vizItem.UdfData          = this.UdfData;
      vizItem.ReloadInterval   = this.ReloadInterval;
      vizItem.AllowSearching   = this.AllowSearching;

      foreach (ClientSerializableFilter cf in AdvancedVisualizationFilters)
      {
        // The new SerializableFilter is added to the list first and filled afterwards; it is the
        // same object, so the list holds the filled values. The alias-to-id conversion runs after
        // cf.Save, so it applies to the text Save has just written.
        SerializableFilter sf = new SerializableFilter();
        vizItem.AdvancedVisualizationFilters.Add(sf);
        cf.Save(sf);
        sf.FilterText = Utilities.ConvertAliasToId(pageInfo, sf.FilterText);
      }

      vizItem.ChartType                = ChartType;
      vizItem.SuppressDetail           = SuppressDetail;

      // With no client SeriesLabel, vizItem.SeriesLabel is left as it was.
      if (this.SeriesLabel != null)
      {
        vizItem.SeriesLabel = new DashboardVisualizationDataObject();
        // The third argument tells the data object whether its field text matches an aggregate
        // function. Save stores it as IsAggFormula.
        SeriesLabel.Save(pageInfo, vizItem.SeriesLabel, AggFunctionParser.IsMatch(pageInfo, SeriesLabel.FieldText)); 
      }

      foreach (ClientDashboardVisualizationDataObject label in DataLabels)
      {
        // A blank server object is appended and then filled through index Count - 1, which is the
        // entry just added.
        vizItem.DataLabels.Add(new DashboardVisualizationDataObject());
        label.Save(pageInfo, vizItem.DataLabels[vizItem.DataLabels.Count - 1], AggFunctionParser.IsMatch(pageInfo, DataLabels[vizItem.DataLabels.Count - 1].FieldText));
      }
      
      foreach (ClientDashboardVisualizationDataObject value in DataValues)
      {
        vizItem.DataValues.Add(new DashboardVisualizationDataObject());
        value.Save(pageInfo, vizItem.DataValues[vizItem.DataValues.Count - 1], AggFunctionParser.IsMatch(pageInfo, DataValues[vizItem.DataValues.Count - 1].FieldText));
      }

      vizItem.VizStyle             = new DashboardVisualizationStyle();
      VizStyle.Save(vizItem.VizStyle);

      vizItem.VizAdvanced          = new DashboardVisualizationAdvanced();
      VizAdvanced.Save(vizItem.VizAdvanced);
    }
  } 

  #region Other Visualization Objects

  /// <summary>
  /// Client copy of chart styling. Field initializers give a new chart its defaults, such as an
  /// 18-point title and a 12-point subtitle in Roboto. The copying constructor overwrites every
  /// field from the server style, and Save writes every field back, creating new color and
  /// number-format objects for the nested parts.
  /// </summary>
  public class ClientDashboardVisualizationStyle
  {
    public string ChartTitle = "";
    public ChartTitlePosition ChartTitlePosition;
    public string ChartTitleFontFamily = "Roboto";
    public string ChartTitleFontColor = "#5a5a5a";
    public int ChartTitleFontSize = 18;
    public bool ShowChartTitle;
    public string Subtitle = "";
    public string SubtitleFontFamily = "Roboto";
    public string SubtitleFontColor = "#5a5a5a";
    public int SubtitleFontSize = 12;
    public bool ShowSubtitle;
    public bool ShowAxesLabels;
    public string XAxisTitle = "";
    public string YAxisTitle = "";
    public ChartLegendDisplay LegendDisplay = ChartLegendDisplay.Auto;
    public string AxisLabelFontFamily = "Roboto";
    public string AxisLabelFontColor = "#888888";
    public int AxisLabelFontSize = 11;
    public string AxisLabelDisplay = "auto";
    public ClientDashboardVizDataColorInfo DataColorInfo = new ClientDashboardVizDataColorInfo();
    public bool Is3D;
    public ClientDashboardVizNumberFormat NumberFormat = new ClientDashboardVizNumberFormat();
    public string PointLabelsContent = "None";

    public ClientDashboardVisualizationStyle()
    {
    }

    /// <summary>
    /// The nested color and number-format settings are built as new client objects rather than
    /// shared with the server style.
    /// </summary>
    public ClientDashboardVisualizationStyle(DashboardVisualizationStyle vizStyle)
    {
      this.ShowChartTitle = vizStyle.ShowChartTitle;
      this.ChartTitle = vizStyle.ChartTitle;
      this.ChartTitlePosition = vizStyle.ChartTitlePosition;
      this.ChartTitleFontFamily = vizStyle.ChartTitleFontFamily;
      this.ChartTitleFontColor = vizStyle.ChartTitleFontColor;
      this.ChartTitleFontSize = vizStyle.ChartTitleFontSize;
      this.ShowSubtitle = vizStyle.ShowSubtitle;
      this.Subtitle = vizStyle.Subtitle;
      this.SubtitleFontFamily = vizStyle.SubtitleFontFamily;
      this.SubtitleFontColor = vizStyle.SubtitleFontColor;
      this.SubtitleFontSize = vizStyle.SubtitleFontSize;
      this.ShowAxesLabels = vizStyle.ShowAxesLabels;
      this.XAxisTitle = vizStyle.XAxisTitle;
      this.YAxisTitle = vizStyle.YAxisTitle;
      this.AxisLabelFontFamily = vizStyle.AxisLabelFontFamily;
      this.AxisLabelFontColor = vizStyle.AxisLabelFontColor;
      this.AxisLabelFontSize = vizStyle.AxisLabelFontSize;
      this.AxisLabelDisplay = vizStyle.AxisLabelDisplay;
      this.PointLabelsContent = vizStyle.PointLabelsContent;
      this.LegendDisplay = vizStyle.LegendDisplay;
      this.DataColorInfo = new ClientDashboardVizDataColorInfo(vizStyle.DataColorInfo);
      this.Is3D = vizStyle.Is3D;
      this.NumberFormat = new ClientDashboardVizNumberFormat(vizStyle.NumberFormat);
    }

    public void Save(DashboardVisualizationStyle vizStyle)
    {
      vizStyle.ShowChartTitle = this.ShowChartTitle;
      vizStyle.ChartTitle = this.ChartTitle;
      vizStyle.ChartTitlePosition = this.ChartTitlePosition;
      vizStyle.ChartTitleFontFamily = this.ChartTitleFontFamily;
      vizStyle.ChartTitleFontColor = this.ChartTitleFontColor;
      vizStyle.ChartTitleFontSize = this.ChartTitleFontSize;
      vizStyle.ShowSubtitle = this.ShowSubtitle;
      vizStyle.Subtitle = this.Subtitle;
      vizStyle.SubtitleFontFamily = this.SubtitleFontFamily;
      vizStyle.SubtitleFontColor = this.SubtitleFontColor;
      vizStyle.SubtitleFontSize = this.SubtitleFontSize;
      vizStyle.ShowAxesLabels = this.ShowAxesLabels;
      vizStyle.XAxisTitle = this.XAxisTitle;
      vizStyle.YAxisTitle = this.YAxisTitle;
      vizStyle.AxisLabelFontFamily = this.AxisLabelFontFamily;
      vizStyle.AxisLabelFontColor = this.AxisLabelFontColor;
      vizStyle.AxisLabelFontSize = this.AxisLabelFontSize;
      vizStyle.AxisLabelDisplay = this.AxisLabelDisplay;
      vizStyle.PointLabelsContent = this.PointLabelsContent;
      vizStyle.LegendDisplay = this.LegendDisplay;
      vizStyle.DataColorInfo = new DashboardVizDataColorInfo();
      this.DataColorInfo.Save(vizStyle.DataColorInfo);
      vizStyle.Is3D = Is3D;
      vizStyle.NumberFormat = new DashboardVizNumberFormat();
      NumberFormat.Save(vizStyle.NumberFormat);
    }
  }

  /// <summary>
  /// Sorting, value-axis limit, value-exclusion and scroll options, copied unchanged in both
  /// directions.
  /// </summary>
  public class ClientDashboardVisualizationAdvanced
  {
    public ChartDataSortType SortDataBy;
    public ChartDataSortDirection SortDataByDirection;
    public bool LimitValues;
    public double ValueAxisMin;
    public double ValueAxisMax;
    public bool ExcludeValues;
    public double ExcludeLessThan;
    public double ExcludeGreaterThan;
    public bool UseScroll;

    public ClientDashboardVisualizationAdvanced()
    {
    }

    public ClientDashboardVisualizationAdvanced(DashboardVisualizationAdvanced vizAdvanced)
    {
      this.SortDataBy = vizAdvanced.SortDataBy;
      this.SortDataByDirection = vizAdvanced.SortDataByDirection;
      this.LimitValues = vizAdvanced.LimitValues;
      this.ValueAxisMin = vizAdvanced.ValueAxisMin;
      this.ValueAxisMax = vizAdvanced.ValueAxisMax;
      this.ExcludeValues = vizAdvanced.ExcludeValues;
      this.ExcludeLessThan = vizAdvanced.ExcludeLessThan;
      this.ExcludeGreaterThan = vizAdvanced.ExcludeGreaterThan;
      this.UseScroll = vizAdvanced.UseScroll;
    }

    public void Save(DashboardVisualizationAdvanced vizAdvanced)
    {
      vizAdvanced.SortDataBy = SortDataBy;
      vizAdvanced.SortDataByDirection = SortDataByDirection;
      vizAdvanced.LimitValues = LimitValues;
      vizAdvanced.ValueAxisMin = ValueAxisMin;
      vizAdvanced.ValueAxisMax = ValueAxisMax;
      vizAdvanced.ExcludeValues = ExcludeValues;
      vizAdvanced.ExcludeLessThan = ExcludeLessThan;
      vizAdvanced.ExcludeGreaterThan = ExcludeGreaterThan;
      vizAdvanced.UseScroll = UseScroll;
    }
  }

  /// <summary>
  /// Number display settings for the chart. The decimal, separator and currency defaults come from
  /// PageInfo.InternalCulture when an instance is created. The copying constructor runs after these
  /// initializers and overwrites them with the server values.
  /// </summary>
  public class ClientDashboardVizNumberFormat
  {
    public string KPIValueFormat = "expanded";
    public bool UseDecimal;
    public string DecimalSymbol = PageInfo.InternalCulture.NumberFormat.NumberDecimalSeparator;
    public int DecimalPlaces = PageInfo.InternalCulture.NumberFormat.NumberDecimalDigits;
    public bool UseSeparator;
    public string SeparatorSymbol = PageInfo.InternalCulture.NumberFormat.NumberGroupSeparator;
    public bool UseCurrency;
    public string CurrencySymbol = PageInfo.InternalCulture.NumberFormat.CurrencySymbol;
    public bool UsePercentSign;

    public ClientDashboardVizNumberFormat()
    {
    }

    public ClientDashboardVizNumberFormat(DashboardVizNumberFormat vizObject)
    {
      this.KPIValueFormat = vizObject.KPIValueFormat;
      this.UseDecimal = vizObject.UseDecimal;
      this.DecimalSymbol = vizObject.DecimalSymbol;
      this.DecimalPlaces = vizObject.DecimalPlaces;
      this.UseSeparator = vizObject.UseSeparator;
      this.SeparatorSymbol = vizObject.SeparatorSymbol;
      this.UseCurrency = vizObject.UseCurrency;
      this.CurrencySymbol = vizObject.CurrencySymbol;
      this.UsePercentSign = vizObject.UsePercentSign;
    }

    public void Save(DashboardVizNumberFormat vizObject)
    {
      vizObject.KPIValueFormat = this.KPIValueFormat;
      vizObject.UseDecimal = UseDecimal;
      vizObject.DecimalSymbol = DecimalSymbol;
      vizObject.DecimalPlaces = DecimalPlaces;
      vizObject.UseSeparator = UseSeparator;
      vizObject.SeparatorSymbol = SeparatorSymbol;
      vizObject.UseCurrency = UseCurrency;
      vizObject.CurrencySymbol = CurrencySymbol;
      vizObject.UsePercentSign = UsePercentSign;
    }
  }

  /// <summary>
  /// Color choice for chart data. The array and the list are assigned by reference in both
  /// directions, so the client and server objects share the same LinearRangeColors array and
  /// CustomColors list. A new instance starts out sharing ColorTheme.DefaultLinearRangeColors.
  /// </summary>
  public class ClientDashboardVizDataColorInfo
  {
    public ChartDataColorType Type;
    public string ThemeName  = "-2";
    public string[] LinearRangeColors = ColorTheme.DefaultLinearRangeColors;
    public List<string> CustomColors = new List<string>();

    public ClientDashboardVizDataColorInfo()
    {
    }

    public ClientDashboardVizDataColorInfo(DashboardVizDataColorInfo vizObject)
    {
      this.Type = vizObject.Type;
      this.ThemeName = vizObject.ThemeName;
      this.LinearRangeColors = vizObject.LinearRangeColors;
      this.CustomColors = vizObject.CustomColors;
    }

    public void Save(DashboardVizDataColorInfo vizObject)
    {
      vizObject.Type = this.Type;
      vizObject.ThemeName = this.ThemeName;
      vizObject.LinearRangeColors = this.LinearRangeColors;
      vizObject.CustomColors = this.CustomColors;
    }
  }

  /// <summary>
  /// One field placed on a chart: a label, a value or the series label. FieldText holds an alias on
  /// the client side and an id on the server side.
  /// </summary>
  public class ClientDashboardVisualizationDataObject
  {
    public string Id;
    public string FieldText;
    public int DataType;
    public CellAggFunction.AggMethod? AggType;
    public string SeriesName;
    public DashboardVisualizationItem.DashboardVizDatObjectSort Sort;

    public ClientDashboardVisualizationDataObject()
    { }

    public ClientDashboardVisualizationDataObject(PageInfo pageInfo, DashboardVisualizationDataObject vizObject)
    {
      this.Id = vizObject.Id;
      this.FieldText = Utilities.ConvertIdToAlias(pageInfo, vizObject.FieldText);
      this.DataType = vizObject.DataType;
      this.AggType = vizObject.AggType;
      this.SeriesName = vizObject.SeriesName;
      this.Sort = vizObject.Sort;
    }

    /// <summary>
    /// Writes this object into vizObject. containsAggregates comes from the caller and is stored as
    /// IsAggFormula. A null AggType leaves vizObject's AggType unchanged, because the nullable is
    /// cast and assigned only when it holds a value. SeriesName is passed through
    /// RemoveScriptAttacks.
    /// </summary>
    public void Save(PageInfo pageInfo, DashboardVisualizationDataObject vizObject, bool containsAggregates)
    {
      vizObject.Id = this.Id;
      vizObject.FieldText = Utilities.ConvertAliasToId(pageInfo, this.FieldText);
      vizObject.DataType = this.DataType;
      if (this.AggType != null)
        vizObject.AggType = (CellAggFunction.AggMethod)this.AggType;
      vizObject.SeriesName = Utilities.RemoveScriptAttacks(this.SeriesName);
      vizObject.Sort = this.Sort;
      vizObject.IsAggFormula = containsAggregates;
    }
  }
 
  #endregion
}
