using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using WebReports.Api.Charts;
using WebReports.Api.Common;
using WebReports.Api.Execute;
using WebReports.Api.Reports;

namespace WebReports.Api.Charts
{
    public enum ChartType
    {
        COLUMN_2D, BAR_2D, LINE_2D, SPLINE_LINE_2D, AREA_2D, SPLINE_AREA_2D, PIE_2D, DOUGHNUT_2D, PYRAMID_2D, FUNNEL_2D, PARETO_2D,
        MULTI_SERIES_COLUMN_2D, MULTI_SERIES_PERCENT_BAR_2D, MULTI_SERIES_PERCENT_COLUMN_2D, STACKED_BAR_2D
    }
}

namespace WebReports.Api.Widgets
{
    public enum BuiltInWidgetType { Chart, Gauge, Map, GoogleMap, TabularReport, SimpleReport }

    /// <summary>A value a widget shows: a field aggregated over the rows of each label (a formula "=..." is taken as written).</summary>
    public partial class WidgetValueField
    {
        public string Field { get; set; }
        public CellAggFunction.AggMethod Agg { get; set; } = CellAggFunction.AggMethod.Sum;
        public string SeriesName { get; set; }
    }

    public partial class WidgetParcel
    {
        public WidgetParcel() { }

        public WidgetParcel(int id, int width, int height, string name, bool resizable, string javascriptClassName, List<int> margins, object data)
        {
            Id = id; Width = width; Height = height; Name = name; Resizable = resizable; JavascriptClassName = javascriptClassName; Margins = margins; this.data = data;
        }

        public int Width;
        public int Height;
        public bool Resizable;
        public List<int> Margins;
        /// <summary>The widget's data (a chart's categories and series, a gauge's value, a map's locations).</summary>
        public object data;
        [JsonIgnore] public string name { get { return Name; } set { Name = value; } }
    }

    public partial class Widget
    {
        /// <summary>The widget as stored with its report: its type and its properties as JSON.</summary>
        internal System.Xml.Linq.XElement ToXml()
        {
            return new System.Xml.Linq.XElement("Widget", new System.Xml.Linq.XAttribute("Type", GetType().Name), JsonConvert.SerializeObject(this));
        }

        internal static Widget FromXml(System.Xml.Linq.XElement e)
        {
            var type = typeof(Widget).Assembly.GetType("WebReports.Api.Widgets." + (string)e.Attribute("Type")) ?? typeof(Widget);
            return (Widget)JsonConvert.DeserializeObject(e.Value, type);
        }

        /// <summary>The widget's data from the report's rows; null for a widget that draws none.</summary>
        public virtual object GetData(PageInfo pageInfo, Report report) { return null; }

        /// <summary>
        /// The rows of the report's data grouped by the label fields (sorted on them), each with the labels and the
        /// aggregated values; the report's own filters apply. Without labels one row totals all the data.
        /// </summary>
        public static List<object[]> Aggregate(PageInfo pageInfo, Report source, IList<string> labels, IList<WidgetValueField> values)
        {
            var report = new Report(pageInfo) { Name = source.Name, RowsPerPage = int.MaxValue };
            report.Filters.AddRange(source.ExecFilters ?? source.Filters);
            foreach (var label in labels) report.Sorts.Add(new Sort(pageInfo, label, true));
            var body = new Row { SectionType = labels.Count == 0 ? "Report Footer" : "Group Footer", GroupBreakName = labels.LastOrDefault() };
            body.Cells.AddRange(labels.Select(l => new Cell { Type = CellType.Data, Text = l }));
            body.Cells.AddRange(values.Select(v => v.Field.StartsWith("=")
                ? new Cell { Type = CellType.Formula, Text = v.Field.Substring(1) }
                : new Cell { Type = CellType.Data, Text = v.Field, SumFlag = true, AggFunction = v.Agg == CellAggFunction.AggMethod.None ? "Sum" : CellAggFunction.FunctionName(v.Agg) ?? "Sum" }));
            report.Rows.Add(new Row { SectionType = "Detail", SuppressFlag = true, Cells = labels.Select(l => new Cell { Type = CellType.Data, Text = l }).ToList() });
            report.Rows.Add(body);
            var run = new ExecuteReport(pageInfo, report, wrExportType.External, true);
            run.Execute();
            var status = run.GetStatus();
            if (status.phase != ExecutionPhase.Complete) throw new WrUserMessage(status.msg ?? "Error");
            return run.Output.Rows.Where(r => r.Section == body.SectionType).Select(r => r.Values).ToList();
        }
    }

    public partial class ChartWidgetDataParcel
    {
        public string chartType;
        public bool is3d;
        public List<string> categories = new List<string>();
        public List<ChartSeries> series = new List<ChartSeries>();
    }

    public partial class ChartSeries
    {
        public string name;
        public List<decimal?> data = new List<decimal?>();
    }

    /// <summary>A chart in a report cell: categories from the label field, one series per value field.</summary>
    public partial class FusionChart : Widget
    {
        public ChartType Type { get; set; }
        public bool IsSpc { get; set; }
        public bool Is3d { get; set; }
        public LegacyChartLegendLocation LegendLocation { get; set; }
        public string ThemeName { get; set; }
        public string[] RenderColors { get; set; }
        public string[] LinearColors { get; set; }
        public string[] CustomColors { get; set; }
        public ChartDataSortType DataSortType { get; set; }
        public ChartDataSortDirection DataSortDirection { get; set; }
        public bool TransposeData { get; set; }
        public double? ViewRange { get; set; }
        public double? ScrollPosition { get; set; }
        public string LabelField { get; set; }
        public List<WidgetValueField> ValueFields { get; set; } = new List<WidgetValueField>();

        public override object GetData(PageInfo pageInfo, Report report)
        {
            var rows = Aggregate(pageInfo, report, new[] { LabelField }, ValueFields);
            if (DataSortType != ChartDataSortType.None)
            {
                Func<object[], object> key = r => DataSortType == ChartDataSortType.DataLabels ? r[0] : r[1];
                rows = (DataSortDirection == ChartDataSortDirection.Descending ? rows.OrderByDescending(key, Comparer<object>.Create(CellFormula.Compare)) : rows.OrderBy(key, Comparer<object>.Create(CellFormula.Compare))).ToList();
            }
            var data = new ChartWidgetDataParcel { chartType = Type.ToString(), is3d = Is3d, categories = rows.Select(r => Convert.ToString(r[0])).ToList() };
            for (int i = 0; i < ValueFields.Count; i++)
                data.series.Add(new ChartSeries { name = ValueFields[i].SeriesName ?? ValueFields[i].Field, data = rows.Select(r => r[i + 1] == null ? (decimal?)null : Convert.ToDecimal(r[i + 1])).ToList() });
            return data;
        }
    }

    public partial class GaugeWidgetDataParcel
    {
        public decimal? value;
        public decimal min, max;
        public decimal? target;
    }

    /// <summary>A gauge: one aggregated value of the report's data between Min and Max.</summary>
    public partial class GaugeWidget : Widget
    {
        public WidgetValueField Value { get; set; } = new WidgetValueField();
        public decimal Min { get; set; }
        public decimal Max { get; set; } = 100;
        public decimal? Target { get; set; }

        public override object GetData(PageInfo pageInfo, Report report)
        {
            var v = Aggregate(pageInfo, report, new string[0], new[] { Value }).Select(r => r[0]).FirstOrDefault();
            return new GaugeWidgetDataParcel { value = v == null ? null : Convert.ToDecimal(v), min = Min, max = Max, target = Target };
        }
    }

    public partial class MapLocationValue
    {
        public string name;
        public decimal? value;
    }

    public partial class MapWidgetDataParcel
    {
        public string map;
        public List<MapLocationValue> locations = new List<MapLocationValue>();
    }

    /// <summary>A region map: the value per location (a country, state or region name of the data).</summary>
    public partial class MapWidget : Widget
    {
        public string Map { get; set; } = "world";
        public string LocationField { get; set; }
        public WidgetValueField Value { get; set; } = new WidgetValueField();

        public override object GetData(PageInfo pageInfo, Report report)
        {
            return new MapWidgetDataParcel
            {
                map = Map,
                locations = Aggregate(pageInfo, report, new[] { LocationField }, new[] { Value })
                    .Select(r => new MapLocationValue { name = Convert.ToString(r[0]), value = r[1] == null ? null : Convert.ToDecimal(r[1]) }).ToList()
            };
        }
    }
}

namespace WebReports.Api.Charts
{
    /// <summary>What a chart writes at its points.</summary>
    public enum ChartPointLabelsDisplayType { None = 0, DataLabels = 1, DataLabelsAndValues = 2, ValuesWithoutPercent = 3, PercentWithoutValues = 4 }
}

namespace WebReports.Api.Widgets
{
    public partial class WidgetParcel
    {
        [JsonIgnore] public int id { get { return Id; } set { Id = value; } }
    }

    /// <summary>Makes the widget a parcel describes: a chart, gauge or map by the parcel's name, else a plain widget.</summary>
    public partial class WidgetFactory
    {
        public static Widget LoadFromWidgetParcel(SessionInfo sessionInfo, string name, WidgetParcel parcel)
        {
            Widget widget;
            switch (name)
            {
                case "Chart": case "FusionChart": widget = new FusionChart(); break;
                case "Gauge": widget = new GaugeWidget(); break;
                case "Map": widget = new MapWidget(); break;
                default: widget = new Widget(); break;
            }
            widget.Id = parcel.Id;
            widget.Name = name;
            widget.JavascriptClassName = parcel.JavascriptClassName;
            widget.Settings = parcel.Settings;
            if (!string.IsNullOrWhiteSpace(parcel.Settings) && parcel.Settings.TrimStart().StartsWith("{"))
                JsonConvert.PopulateObject(parcel.Settings, widget);   // the chart's fields and values, the gauge's value, ...
            return widget;
        }
    }
}
