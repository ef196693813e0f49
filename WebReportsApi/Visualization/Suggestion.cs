using System;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Charts;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.TabularReports;
using WebReports.Api.Widgets;

namespace WebReports.Api.Visualization
{
    /// <summary>A visualization the user can fix (no fields, a chart without a group): the message's language id.</summary>
    public partial class WrVisualizationNonCriticalException : Exception
    {
        public WrVisualizationNonCriticalException(string languageId) : base(languageId) { }
    }

    /// <summary>A field of a visualization: data object and column, its aggregate (by name), grouped and sorted on or not.</summary>
    public partial class VisualizationColumn
    {
        public string CategoryName { get; set; }
        public string DataObjectName { get; set; }
        public string FieldName { get; set; }
        public string AggregateType { get; set; }
        public bool GroupBy { get; set; }
        public bool OrderBy { get; set; }
        public bool AscendingOrder { get; set; } = true;
    }

    /// <summary>A stored visualization: its fields, widget kind and settings, filters.</summary>
    public partial class Visualization
    {
        public List<VisualizationColumn> Columns { get; set; } = new List<VisualizationColumn>();
        public string WidgetType { get; set; }
        public object WidgetData { get; set; }
        public List<SerializableFilter> Filters { get; set; } = new List<SerializableFilter>();
    }

    /// <summary>A report that holds one visualization.</summary>
    public partial class VisualizationReport : ReportObject
    {
        public VisualizationReport(PageInfo pageInfo) : base(pageInfo) { }
        public Visualization Visualization { get; set; } = new Visualization();
    }

    public partial class SuggestionColumn
    {
        public SuggestionColumn(PageInfo pageInfo) { }
        public string CategoryName { get; set; }
        public string DataObjectName { get; set; }
        public string FieldName { get; set; }
        public CellAggFunction.AggMethod AggregateType { get; set; }
        public bool GroupBy { get; set; }
        public bool OrderBy { get; set; }
        public bool AscendingOrder { get; set; } = true;
        /// <summary>The field as reports name it: DataObject.Column.</summary>
        public string FieldText { get { return DataObjectName + "." + FieldName; } }
    }

    public partial class SuggestionCollection : List<Suggestion> { }

    /// <summary>
    /// A visualization suggested for some fields: a chart (labels from the grouped fields, series from the aggregated
    /// ones), a gauge (one aggregated value), a map (a value per grouped location) or a tabular report of the fields.
    /// </summary>
    public partial class Suggestion
    {
        public Suggestion(PageInfo pageInfo) { }

        /// <summary>The suggestion a stored visualization stands for.</summary>
        public Suggestion(PageInfo pageInfo, Visualization visualization)
        {
            WidgetType = (BuiltInWidgetType)Enum.Parse(typeof(BuiltInWidgetType), visualization.WidgetType);
            WidgetParcel = new WidgetParcel { Name = visualization.WidgetType, data = visualization.WidgetData };
            Columns.AddRange(visualization.Columns.Select(c => new SuggestionColumn(pageInfo)
            {
                CategoryName = c.CategoryName, DataObjectName = c.DataObjectName, FieldName = c.FieldName, GroupBy = c.GroupBy, OrderBy = c.OrderBy, AscendingOrder = c.AscendingOrder,
                AggregateType = string.IsNullOrEmpty(c.AggregateType) ? CellAggFunction.AggMethod.None : (CellAggFunction.AggMethod)Enum.Parse(typeof(CellAggFunction.AggMethod), c.AggregateType, true)
            }));
            Filters.AddRange(visualization.Filters);
        }

        public BuiltInWidgetType WidgetType { get; set; }
        public WidgetParcel WidgetParcel { get; set; }
        public List<SuggestionColumn> Columns { get; } = new List<SuggestionColumn>();
        public SuggestionCollection RelatedSuggestions { get; set; } = new SuggestionCollection();
        public List<SerializableFilter> Filters { get; } = new List<SerializableFilter>();
        public bool IsChartVisualization { get { return WidgetType == BuiltInWidgetType.Chart; } }

        List<string> Labels { get { return Columns.Where(c => c.GroupBy).Select(c => c.FieldText).ToList(); } }

        List<WidgetValueField> Values
        {
            get { return Columns.Where(c => !c.GroupBy && c.AggregateType != CellAggFunction.AggMethod.None).Select(c => new WidgetValueField { Field = c.FieldText, Agg = c.AggregateType, SeriesName = c.FieldName }).ToList(); }
        }

        /// <summary>
        /// The report that draws the suggestion: the fields in its detail row, the sorted ones as sorts, its filters, the
        /// setup's joins between its data objects, and the widget (none for a tabular report). Not stored.
        /// </summary>
        public static Report CreateReport(PageInfo pageInfo, Suggestion suggestion, bool preserveWidgetParcel)
        {
            if (suggestion.Columns.Count == 0) throw new WrVisualizationNonCriticalException("VisualizationNoFieldsMsg");
            var report = new Report(pageInfo) { Name = "Visualization" };
            report.Rows.Add(new Row { SectionType = "Detail", Cells = suggestion.Columns.Select(c => new Cell { Type = CellType.Data, Text = c.FieldText }).ToList() });
            // a design column per field, as the designers' reports have (the advanced designer draws the cells in them)
            report.Columns.AddRange(suggestion.Columns.Select(c => new Column(pageInfo)));
            foreach (var c in suggestion.Columns.Where(c => c.OrderBy || c.GroupBy)) report.Sorts.Add(new Sort(pageInfo, c.FieldText, c.AscendingOrder));
            foreach (var f in suggestion.Filters)
                report.Filters.Add(new Filter(pageInfo, f.FilterText) { Operator = f.Operator, AndFlag = f.AndFlag, Values = new List<string>(f.Values ?? new List<string>()) });
            var names = suggestion.Columns.Select(c => c.DataObjectName).Distinct().ToList();
            foreach (var name in names)
                report.Entities.Add(pageInfo.SetupData.Entities.GetEntity(name, false, false), true);
            foreach (var join in pageInfo.SetupData.Joins.Where(j => names.Contains(j.EntityFromName) && names.Contains(j.EntityToName)))
            {
                join.Setup = pageInfo.SetupData;
                report.Joins.Add(join);
            }
            var labels = suggestion.Labels;
            var values = suggestion.Values;
            Widget widget;
            switch (suggestion.WidgetType)
            {
                case BuiltInWidgetType.Chart:
                    if (labels.Count == 0 || values.Count == 0) throw new WrVisualizationNonCriticalException("VisualizationChartNeedsGroupAndValueMsg");
                    widget = CreateChartWidget(pageInfo, suggestion, false, preserveWidgetParcel, report);
                    break;
                case BuiltInWidgetType.Gauge:
                    if (values.Count == 0) throw new WrVisualizationNonCriticalException("VisualizationGaugeNeedsValueMsg");
                    widget = new GaugeWidget { Value = values[0], Name = "Gauge", JavascriptClassName = "wrGaugeWidgetClass" };
                    break;
                case BuiltInWidgetType.Map:
                    if (labels.Count == 0 || values.Count == 0) throw new WrVisualizationNonCriticalException("VisualizationMapNeedsLocationAndValueMsg");
                    widget = new MapWidget { LocationField = labels[0], Value = values[0], Name = "Map", JavascriptClassName = "wrMapWidgetClass" };
                    break;
                default:
                    return report;
            }
            widget.Id = 1;
            report.Widgets.Add(widget);
            return report;
        }

        /// <summary>A column chart of the suggestion's groups and values (of no fields: an empty chart); its type and 3D from the suggestion's parcel when kept.</summary>
        public static Widget CreateChartWidget(PageInfo pageInfo, Suggestion suggestion, bool is3d, bool preserveWidgetParcel, Report report)
        {
            var chart = new FusionChart { Id = 1, Name = "Chart", JavascriptClassName = "wrFusionChartWidgetClass", Type = ChartType.COLUMN_2D, Is3d = is3d };
            if (suggestion != null)
            {
                chart.LabelField = suggestion.Labels.FirstOrDefault();
                chart.ValueFields = suggestion.Values;
                var kept = preserveWidgetParcel && suggestion.WidgetParcel != null ? suggestion.WidgetParcel.data as ChartWidgetDataParcel : null;
                ChartType type;
                if (kept != null && Enum.TryParse(kept.chartType, out type)) { chart.Type = type; chart.Is3d = kept.is3d; }
            }
            return chart;
        }

        public static Widget CreateTabularReportWidget(PageInfo pageInfo, Report report)
        {
            return new TabularReport(new SessionInfo(pageInfo)) { Id = 1, Name = "TabularReport", JavascriptClassName = "wrTabularReportWidgetClass", Report = report };
        }

        /// <summary>The widget that suits the fields: grouped and aggregated fields a chart (its parcel with the report's data), else a tabular report
        /// (the two kinds the client names a suggestion by: ClientSuggestion.GetWidgetHtmlName).</summary>
        public static Suggestion InferBestSuggestion(PageInfo pageInfo, Suggestion suggestion)
        {
            var best = new Suggestion(pageInfo) { RelatedSuggestions = suggestion.RelatedSuggestions };
            best.Columns.AddRange(suggestion.Columns);
            best.Filters.AddRange(suggestion.Filters);
            bool values = best.Values.Count > 0, labels = best.Labels.Count > 0;
            best.WidgetType = labels && values ? BuiltInWidgetType.Chart : BuiltInWidgetType.TabularReport;
            var report = CreateReport(pageInfo, best, false);
            best.WidgetParcel = report.Widgets.Count > 0 ? report.Widgets[0].GetWidgetParcel(true, report) : CreateTabularReportWidget(pageInfo, report).GetWidgetParcel(true, null);
            return best;
        }
    }

    /// <summary>Suggestions from the words a user types: the setup's columns named in the text.</summary>
    public static partial class Keyword
    {
        /// <summary>
        /// Columns of the setup's data objects whose name (or DataObject.Column) is a word of the text: numeric ones
        /// summed, the others grouped on; the best visualization of them, none when the text names no column.
        /// </summary>
        public static SuggestionCollection Suggest(PageInfo pageInfo, string inputText, string clientWidgetParcel, string parentColumnId)
        {
            var words = new HashSet<string>((inputText ?? "").Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries), StringComparer.OrdinalIgnoreCase);
            var suggestion = new Suggestion(pageInfo);
            foreach (var entity in pageInfo.SetupData.Entities)
                foreach (var column in entity.Columns.Where(c => words.Contains(c.Name) || words.Contains(entity.Name + "." + c.Name)))
                {
                    bool numeric = column.DataTypeEnum == DataType.Numeric || column.DataTypeEnum == DataType.Integer || column.DataTypeEnum == DataType.Decimal
                        || column.DataTypeEnum == DataType.Float || column.DataTypeEnum == DataType.Double || column.DataTypeEnum == DataType.Currency || column.DataTypeEnum == DataType.Int64;
                    suggestion.Columns.Add(new SuggestionColumn(pageInfo) { DataObjectName = entity.Name, FieldName = column.Name, GroupBy = !numeric, AggregateType = numeric ? CellAggFunction.AggMethod.Sum : CellAggFunction.AggMethod.None });
                }
            var result = new SuggestionCollection();
            if (suggestion.Columns.Count > 0) result.Add(Suggestion.InferBestSuggestion(pageInfo, suggestion));
            return result;
        }
    }
}

namespace WebReports.Api.TabularReports
{
    /// <summary>What a tabular report widget shows: where its run is (execute parameters), its report, its page count.</summary>
    public partial class TabularReportWidgetDataParcel
    {
        public string ExecuteParams;
        public object Report;
        public int NumPages;
    }

    /// <summary>A report shown as a widget: its own run's html pages.</summary>
    public partial class TabularReport : Widget
    {
        public TabularReport() { }
        public TabularReport(SessionInfo sessionInfo) { }

        [Newtonsoft.Json.JsonIgnore] public Report Report { get; set; }

        public override object GetData(PageInfo pageInfo, Report report) { return new TabularReportWidgetDataParcel(); }

        /// <summary>The parcel with an empty data parcel the caller fills (the run or the sample report).</summary>
        public new WidgetParcel GetWidgetParcel(bool forDesign, object context, bool forExecution = false)
        {
            var parcel = base.GetWidgetParcel(forDesign, context, forExecution);
            parcel.data = parcel.data ?? new TabularReportWidgetDataParcel();
            return parcel;
        }
    }
}

namespace WebReports.Api.Widgets
{
    public partial class WidgetFactory
    {
        /// <summary>The widget kinds by the names suggestions use (BuiltInWidgetType), besides the report widgets' names.</summary>
        static readonly Dictionary<string, Type> builtInTypes = new Dictionary<string, Type>
        {
            { "Chart", typeof(FusionChart) }, { "TabularReport", typeof(TabularReport) }
        };

        static readonly Dictionary<Type, Type> dataParcelTypes = new Dictionary<Type, Type>
        {
            { typeof(FusionChart), typeof(ChartWidgetDataParcel) }, { typeof(GaugeWidget), typeof(GaugeWidgetDataParcel) },
            { typeof(MapWidget), typeof(MapWidgetDataParcel) }, { typeof(TabularReport), typeof(TabularReportWidgetDataParcel) }
        };

        /// <summary>The type of the data parcel the widget kind draws from.</summary>
        public Type WidgetDataParcelType { get { return dataParcelTypes[WidgetType]; } }
    }
}

namespace WebReports.Api.Execute
{
    public partial class ExecuteReport
    {
        /// <summary>What a run keeps beside its output: the data parcel of the report's first widget, from the run's data.</summary>
        public partial class ReportCustomData
        {
            public object ExecutionWidgetDataParcel;
        }

        private ReportCustomData custom;

        /// <summary>The run's widget data (worked out once the run is complete, with the filters it ran with).</summary>
        public object Custom
        {
            get
            {
                if (custom == null && GetStatus().phase == ExecutionPhase.Complete)
                    custom = new ReportCustomData { ExecutionWidgetDataParcel = report.Widgets.Count == 0 ? null : report.Widgets[0].GetData(pageInfo, report) };
                return custom;
            }
        }
    }

    public partial class ActiveRemoteExecution
    {
        /// <summary>Kept by the server that runs it.</summary>
        public object Custom { get { return null; } }
    }

}

namespace WebReports.Api.Composite.Chained
{
    public partial class ExecuteChained
    {
        public object Custom { get { return null; } }
    }
}
