using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using WebReports.Api.Common;
using WebReports.Api.Composite.Chained;
using WebReports.Api.ReportMgmt;
using WebReports.Api.Reports;

namespace WebReports.Api.Composite.Dashboard
{
    public partial class DashboardMain
    {
        public DefaultBoolean PromptAtExecution { get; set; }
        public bool ShowReportTitleBar { get; set; } = true;
        public string BackgroundColor { get; set; }
    }

    public partial class DashboardLayout
    {
        public List<DashboardEmptyItem> EmptyItems { get; set; } = new List<DashboardEmptyItem>();
        public List<DashboardTextItem> TextItems { get; set; } = new List<DashboardTextItem>();
        public List<DashboardAdvancedReportItem> AdvancedReportItems { get; set; } = new List<DashboardAdvancedReportItem>();
        public List<DashboardExpressViewItem> ExpressViewItems { get; set; } = new List<DashboardExpressViewItem>();
        public List<DashboardImageItem> ImageItems { get; set; } = new List<DashboardImageItem>();
        public List<DashboardUrlItem> UrlItems { get; set; } = new List<DashboardUrlItem>();
        public List<DashboardFilterItem> FilterItems { get; set; } = new List<DashboardFilterItem>();
        public List<DashboardVisualizationItem> VisualizationItems { get; set; } = new List<DashboardVisualizationItem>();
    }

    /// <summary>
    /// A dashboard: tiles on a canvas (reports, ExpressViews, visualizations, filters, text, images, web pages).
    /// Stored as report XML whose Dashboard element holds the canvas, layout and parameters as JSON.
    /// </summary>
    public partial class DashboardReport : CompositeReport
    {
        static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None, NullValueHandling = NullValueHandling.Ignore };

        public DashboardReport(PageInfo pageInfo) : base(pageInfo)
        {
            ReportType = wrReportType.Dashboard;
            Id = Guid.NewGuid().ToString();
        }

        // Description is ReportObject's: the report info (ClientReportInfo) reads it there
        public DashboardMain Main { get; set; } = new DashboardMain();
        public DashboardCanvasFormat CanvasFormat { get; set; } = new DashboardCanvasFormat();
        public DashboardLayout Layout { get; set; } = new DashboardLayout();
        public List<DashboardParameterModel> ParameterModels { get; set; } = new List<DashboardParameterModel>();

        /// <summary>The dashboard's report and ExpressView tiles as a chained report (what the scheduler and the non-html viewer run for it).</summary>
        public ChainedReport ChainedReport { get { return ToChainedReport(pageInfo); } }

        internal ChainedReport ToChainedReport(PageInfo pageInfo)
        {
            var chained = new ChainedReport(pageInfo) { Name = Name, Id = Id, ExportType = ExportType, Description = Description };
            // the filter tiles' values on a tile filter its report, as in the viewer's tile run (ExecuteReportAsDashboard.Execute):
            // several values with EqualTo are one of them (ExecuteReport.ApplyDynamicFilters)
            Func<int, List<FilterValue>> tileFilters = id => Layout.FilterItems.Where(f => f.ReportTiles.Contains(id) && f.Values.Count > 0)
                .Select(f => new FilterValue(pageInfo)
                {
                    DisplayName = f.FieldName,
                    Operator = f.Values.Count > 1 && f.Operator == (int)wrFilterOperator.EqualTo ? wrFilterOperator.OneOf : (wrFilterOperator)f.Operator,
                    AddFilterWhenMissing = true,
                    Values = f.Values.Select(v => new FilterValueItem { Value = v }).ToList()
                }).ToList();
            foreach (var item in Layout.AdvancedReportItems)
            {
                var filterValues = item.FilterValues.Concat(tileFilters(item.Id)).ToList();
                chained.ReportItems.Add(new ReportItem(pageInfo)
                    { Report = item.Report, UdfData = item.UdfData, FilterValues = filterValues, ParameterValues = item.ParameterValues });
            }
            // then its ExpressView tiles: the tile's own view, else the stored one, embedded with no report name, as the chained viewer
            // (ChainedExecuteCtrl) takes a dashboard's; the run converts it (ReportItem.LoadReport)
            foreach (var item in Layout.ExpressViewItems.Where(i => i.ExpressView != null || !string.IsNullOrEmpty(i.ReportName)))
            {
                var view = item.ExpressView == null ? ReportMgmtBase.GetObject(pageInfo).GetReportXml(item.ReportName) : item.ExpressView.GetOuterXml();
                chained.ReportItems.Add(new ReportItem(pageInfo)
                    { Report = null, ReportType = wrReportType.ExpressView.ToString(), EmbeddedReport = view, UdfData = item.UdfData,
                      FilterValues = tileFilters(item.Id) });
            }
            return chained;
        }

        /// <summary>A dashboard from its stored XML.</summary>
        public static DashboardReport Deserialize(string xml)
        {
            var dashboard = new DashboardReport(null);
            dashboard.LoadXml(XElement.Parse(xml));
            return dashboard;
        }

        /// <summary>The dashboard stored as xml under name, for the session.</summary>
        public static DashboardReport Load(PageInfo pageInfo, string name, bool isDesign, string xml)
        {
            var dashboard = new DashboardReport(pageInfo);
            dashboard.LoadXml(XElement.Parse(xml));
            dashboard.Name = name;
            return dashboard;
        }

        /// <summary>Builds the advanced report that gives a visualization its data: one row per label group, values aggregated.</summary>
        public static Report ConvertVisualizationToAdvancedReport(DashboardVisualizationConverterOptions options)
        {
            var pageInfo = options.PageInfo;
            var viz = options.VisualizationItem;
            if (viz.DataLabels.Count == 0 && viz.DataValues.Count == 0)
                throw new WrUserMessage("DashboardVisualizationNoDataMsg");
            var report = new Report(pageInfo) { Name = viz.Format.Title, RowsPerPage = int.MaxValue };
            var labels = viz.DataLabels.Concat(viz.SeriesLabel == null ? new DashboardVisualizationDataObject[0] : new[] { viz.SeriesLabel }).ToList();
            foreach (var label in labels)
                report.Sorts.Add(new Sort(pageInfo, label.FieldText, label.Sort != DashboardVisualizationItem.DashboardVizDatObjectSort.Descending));
            foreach (var f in viz.AdvancedVisualizationFilters)
                report.Filters.Add(new Filter(pageInfo, f.FilterText) { Operator = f.Operator, Values = new List<string>(f.Values), Prompt = f.PromptFlag, AndFlag = f.AndFlag, GroupStartCnt = f.GroupStartCnt, GroupEndCnt = f.GroupEndCnt });

            var header = new Row { SectionType = "Page Header" };
            var body = new Row { SectionType = labels.Count == 0 ? "Report Footer" : "Group Footer", GroupBreakName = labels.Count == 0 ? null : labels.Last().FieldText };
            foreach (var label in labels)
            {
                header.Cells.Add(new Cell { Type = CellType.Text, Text = label.SeriesName ?? label.FieldText });
                body.Cells.Add(new Cell { Type = CellType.Data, Text = label.FieldText });
            }
            foreach (var value in viz.DataValues)
            {
                var agg = value.AggType == CellAggFunction.AggMethod.None ? CellAggFunction.AggMethod.Sum : value.AggType;
                header.Cells.Add(new Cell { Type = CellType.Text, Text = value.SeriesName ?? value.FieldText });
                body.Cells.Add(value.IsAggFormula || value.FieldText.StartsWith("=")
                    ? new Cell { Type = CellType.Formula, Text = value.FieldText.TrimStart('=') }
                    : new Cell { Type = CellType.Data, Text = value.FieldText, SumFlag = true, AggFunction = CellAggFunction.FunctionName(agg) ?? "Sum" });
            }
            report.Rows.Add(header);
            report.Rows.Add(new Row { SectionType = "Detail", SuppressFlag = true, Cells = labels.Select(l => new Cell { Type = CellType.Data, Text = l.FieldText }).ToList() });
            report.Rows.Add(body);
            // the data objects its fields name and their joins (a linked filter's data object is checked against them)
            report.CreateJoins();
            return report;
        }

        public override XElement ToXml()
        {
            var e = base.ToXml();
            e.Add(new XElement("Description", Description ?? ""),
                new XElement("Dashboard", JsonConvert.SerializeObject(new Stored { Main = Main, CanvasFormat = CanvasFormat, Layout = Layout, ParameterModels = ParameterModels }, jsonSettings)));
            return e;
        }

        public override void LoadXml(XElement e)
        {
            base.LoadXml(e);
            Description = (string)e.Element("Description");
            var stored = JsonConvert.DeserializeObject<Stored>((string)e.Element("Dashboard") ?? "{}", jsonSettings);
            Main = stored.Main ?? new DashboardMain();
            CanvasFormat = stored.CanvasFormat ?? new DashboardCanvasFormat();
            Layout = stored.Layout ?? new DashboardLayout();
            ParameterModels = stored.ParameterModels ?? new List<DashboardParameterModel>();
        }

        class Stored
        {
            public DashboardMain Main;
            public DashboardCanvasFormat CanvasFormat;
            public DashboardLayout Layout;
            public List<DashboardParameterModel> ParameterModels;
        }
    }
}
