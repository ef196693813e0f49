using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.ExpressView
{
    /// <summary>A filter of an ExpressView: field, designer operator text and values.</summary>
    public partial class ExpressViewFilter
    {
        public string FilterText { get; set; }
        public string Operator { get; set; }
        public string[] Values { get; set; }
    }

    // The members the REST sessions use on an ExpressView: its "all" (and-ed) and "any" (or-ed) filters.
    public partial class ExpressView : ReportObject
    {
        public ExpressView(PageInfo pageInfo) : base(pageInfo) { ReportType = wrReportType.ExpressView; }

        public List<ExpressViewFilter> AllFilters { get; set; } = new List<ExpressViewFilter>();
        public List<ExpressViewFilter> AnyFilters { get; set; } = new List<ExpressViewFilter>();
    }
}

namespace WebReports.Api.ExpressView
{
    /// <summary>How an ExpressView's Excel and Csv exports treat its groups.</summary>
    public partial class ExpressViewExportSettings
    {
        public bool FlattenGroupsInExcelAndCsv { get; set; } = true;
        public bool UseGroupColors { get; set; }
        public bool StyleCellsInExcel { get; set; } = true;
    }

    public partial class ExpressView
    {
        public ExpressViewExportSettings ExportSettings { get; set; } = new ExpressViewExportSettings();
    }

    public partial class ExpressViewConverterOptions
    {
        public bool FlattenGroups { get; set; }
        public bool IncludeAllAggTypes { get; set; }
        public bool IncludeColumnHeaderText { get; set; }
        public bool IncludePageHeader { get; set; }
        public bool IncludeTotalsText { get; set; }
        public bool PadSectionsWithBlankRows { get; set; }
        public bool UseGroupColors { get; set; }
    }

    /// <summary>Turns an ExpressView into an advanced report to run it.</summary>
    public static partial class ExpressViewConverter
    {
        /// <summary>
        /// The report carries the ExpressView's export type, its filters (the "all" ones and-ed, the "any" ones or-ed), its top-N of
        /// values and data objects.
        /// </summary>
        public static Report ConvertToAdvancedReport(PageInfo pageInfo, ExpressView expressView, ExpressViewConverterOptions options, bool forExecution)
        {
            var report = new Report(pageInfo) { Name = expressView.Name, Id = expressView.Id, ExportType = expressView.ExportType, Description = expressView.Description,
                AllowOutputHtml = expressView.AllowOutputHtml, AllowOutputPdf = expressView.AllowOutputPdf, AllowOutputRtf = expressView.AllowOutputRtf,
                AllowOutputExcel = expressView.AllowOutputExcel, AllowOutputCsv = expressView.AllowOutputCsv };
            AddLayout(pageInfo, expressView, report, options != null && options.FlattenGroups);
            // the view's top-N of a column's values ("Values") is the report's top-N on that column's detail cell: the top or bottom N rows
            // in each of its "for each" groups; a top-N of an aggregate (Sum...) keeps the view's innermost groups (in each "for each" group)
            // with the top or bottom N aggregates of the field, the formula cell of a group footer not shown (without groups: not applied)
            var topN = expressView.TopNFilter;
            var ranked = report.Rows.Single(r => r.SectionType == "Detail").Cells
                .FirstOrDefault(c => string.Equals(c.Text, topN.FilterField, System.StringComparison.OrdinalIgnoreCase));
            if (expressView.UseTopN && !string.IsNullOrEmpty(topN.AggType) && topN.AggType != "Values" && expressView.GroupByFields.Count > 0)
            {
                var method = (CellAggFunction.AggMethod)System.Enum.Parse(typeof(CellAggFunction.AggMethod), topN.AggType, true);
                ranked = new Cell { Type = CellType.Formula, Text = CellAggFunction.FunctionName(method) + "([" + topN.FilterField + "])" };
                report.Rows.Insert(report.Rows.FindIndex(r => r.SectionType == "Detail") + 1,
                    new Row { SectionType = "Group Footer", GroupBreakName = expressView.GroupByFields.Last().BreakText, SuppressFlag = true,
                        Cells = { ranked } });
            }
            if (expressView.UseTopN && ranked != null
                && (expressView.GroupByFields.Count > 0 || string.IsNullOrEmpty(topN.AggType) || topN.AggType == "Values"))
            {
                report.TopNItems.Add(new TopNItem
                {
                    CellId = ranked.Id.ToString(), Number = topN.N, Action = topN.Direction == ExpressViewTopNFilterDirection.Bottom ? "bottom" : "top",
                    ForEachGroup = new List<string>(topN.ForEachGroups), UseTopNItem = true
                });
            }
            foreach (var f in expressView.AllFilters)
                report.Filters.Add(Convert(pageInfo, f, true));
            foreach (var f in expressView.AnyFilters)
                report.Filters.Add(Convert(pageInfo, f, false));
            // the "any" filters, "or"ed together, are one condition "and"ed with the "all" ones
            if (expressView.AllFilters.Count > 0 && expressView.AnyFilters.Count > 0)
            {
                report.Filters[expressView.AllFilters.Count].AndFlag = true;
                report.Filters[expressView.AllFilters.Count].GroupStartCnt = 1;
                report.Filters[report.Filters.Count - 1].GroupEndCnt = 1;
            }
            ApplyViewerOptions(pageInfo, report, options);
            // the data objects its fields name and the setup's joins between them, as a designer's report holds them
            report.CreateJoins();
            CheckJoinPath(pageInfo, report);
            return report;
        }

        static Filter Convert(PageInfo pageInfo, ExpressViewFilter f, bool andFlag)
        {
            return new Filter(pageInfo, f.FilterText)
            {
                Operator = Filter.FilterOperatorEnum(f.Operator), AndFlag = andFlag, Values = new List<string>(f.Values ?? new string[0])
            };
        }
    }
}
