using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.ExpressView
{
    /// <summary>A column of an ExpressView: a field or formula ("=..."), aggregated in group and report footers when AggType is set.</summary>
    public partial class ExpressViewColumn
    {
        public string ColumnText { get; set; }
        public int Width { get; set; }
        public CellAggFunction.AggMethod AggType { get; set; }
        public string FormulaTitle { get; set; }
    }

    /// <summary>A field the rows are grouped by (outermost first).</summary>
    public partial class ExpressViewGroupByField
    {
        public string BreakText { get; set; }
        public bool IsSortedAscending { get; set; } = true;
        public string FormulaTitle { get; set; }
    }

    public partial class ExpressViewSort
    {
        public string SortText { get; set; }
        public string DisplayText { get; set; }
        public bool IsAscending { get; set; } = true;
    }

    /// <summary>A chart field: the column at FieldIndex, aggregated by AggType over the group UseValueOfGroup (or the detail rows).</summary>
    public partial class ExpressViewChartFieldObject
    {
        public int FieldIndex { get; set; }
        public string UseValueOfGroup { get; set; }
        public bool IsFromDetail { get; set; }
        public CellAggFunction.AggMethod AggType { get; set; }
        public string SeriesName { get; set; }

        public ExpressViewChartFieldObject Clone() { return (ExpressViewChartFieldObject)MemberwiseClone(); }
    }

    public partial class ExpressViewChart
    {
        public string ChartType { get; set; }
        public List<ExpressViewChartFieldObject> ValuesFields { get; set; } = new List<ExpressViewChartFieldObject>();
        public List<ExpressViewChartFieldObject> LabelsFields { get; set; } = new List<ExpressViewChartFieldObject>();
        public bool ShowChart { get; set; } = true;
        public string ErrorMessage { get; set; }
    }

    // An ExpressView: columns, groups, sorts, filters and a chart; stored as report XML whose ExpressView element holds them as JSON.
    public partial class ExpressView
    {
        // Description is ReportObject's: the report info (ClientReportInfo) reads it there
        public List<ExpressViewColumn> Columns { get; set; } = new List<ExpressViewColumn>();
        public List<ExpressViewGroupByField> GroupByFields { get; set; } = new List<ExpressViewGroupByField>();
        public List<ExpressViewSort> Sorts { get; set; } = new List<ExpressViewSort>();
        public List<string> ColumnHeaderLabels { get; set; } = new List<string>();
        /// <summary>Show the rows under the groups; off, only the group headers and totals show.</summary>
        public bool IncludeDetailRows { get; set; } = true;
        public ExpressViewChart Chart { get; set; }

        public override XElement ToXml()
        {
            var e = base.ToXml();
            e.Add(new XElement("Description", Description ?? ""), new XElement("ExpressView", JsonConvert.SerializeObject(new Stored
            {
                Columns = Columns, GroupByFields = GroupByFields, Sorts = Sorts, ColumnHeaderLabels = ColumnHeaderLabels, IncludeDetailRows = IncludeDetailRows,
                Chart = Chart, AllFilters = AllFilters, AnyFilters = AnyFilters, ExportSettings = ExportSettings,
                Formatting = Formatting, DataFormatting = DataFormatting, TopNFilter = TopNFilter, UseTopN = UseTopN,
                SingleCategoryId = SingleCategoryId, ApiReportOptions = ApiReportOptions, CustomEntitiesXml = CustomEntitiesXml, CustomJoinsXml = CustomJoinsXml,
                AllowOutputHtml = AllowOutputHtml, AllowOutputPdf = AllowOutputPdf, AllowOutputRtf = AllowOutputRtf, AllowOutputExcel = AllowOutputExcel, AllowOutputCsv = AllowOutputCsv
            })));
            return e;
        }

        public override void LoadXml(XElement e)
        {
            base.LoadXml(e);
            Description = (string)e.Element("Description");
            var s = JsonConvert.DeserializeObject<Stored>((string)e.Element("ExpressView") ?? "{}");
            Columns = s.Columns ?? new List<ExpressViewColumn>();
            GroupByFields = s.GroupByFields ?? new List<ExpressViewGroupByField>();
            Sorts = s.Sorts ?? new List<ExpressViewSort>();
            ColumnHeaderLabels = s.ColumnHeaderLabels ?? new List<string>();
            IncludeDetailRows = s.IncludeDetailRows;
            Chart = s.Chart;
            AllFilters = s.AllFilters ?? new List<ExpressViewFilter>();
            AnyFilters = s.AnyFilters ?? new List<ExpressViewFilter>();
            ExportSettings = s.ExportSettings ?? new ExpressViewExportSettings();
            Formatting = s.Formatting ?? new ExpressViewReportFormatting();
            DataFormatting = s.DataFormatting ?? new ExpressViewDataFormatting();
            TopNFilter = s.TopNFilter ?? new ExpressViewTopNFilter();
            UseTopN = s.UseTopN;
            SingleCategoryId = s.SingleCategoryId;
            ApiReportOptions = s.ApiReportOptions;
            CustomEntitiesXml = s.CustomEntitiesXml;
            CustomJoinsXml = s.CustomJoinsXml;
            AllowOutputHtml = s.AllowOutputHtml;
            AllowOutputPdf = s.AllowOutputPdf;
            AllowOutputRtf = s.AllowOutputRtf;
            AllowOutputExcel = s.AllowOutputExcel;
            AllowOutputCsv = s.AllowOutputCsv;
        }

        class Stored
        {
            public List<ExpressViewColumn> Columns;
            public List<ExpressViewGroupByField> GroupByFields;
            public List<ExpressViewSort> Sorts;
            public List<string> ColumnHeaderLabels;
            public bool IncludeDetailRows = true;
            public ExpressViewChart Chart;
            public List<ExpressViewFilter> AllFilters, AnyFilters;
            public ExpressViewExportSettings ExportSettings;
            public ExpressViewReportFormatting Formatting;
            public ExpressViewDataFormatting DataFormatting;
            public ExpressViewTopNFilter TopNFilter;
            public bool UseTopN;
            public string SingleCategoryId, CustomEntitiesXml, CustomJoinsXml;
            public Common.wrApiReportOptions ApiReportOptions;
            // the designer's output choices (ClientExpressView.AllowOutput*), all allowed in views stored without them
            public bool AllowOutputHtml = true, AllowOutputPdf = true, AllowOutputRtf = true, AllowOutputExcel = true, AllowOutputCsv = true;
        }
    }

    public static partial class ExpressViewConverter
    {
        /// <summary>
        /// The report's layout: groups sort first (outermost first) with a header row each, then the sorts;
        /// a header row of column titles, the detail row of the columns (suppressed without detail rows), and
        /// group and report footers with the aggregated columns; a design column each. Flattened (an Excel or Csv export of a view
        /// with detail rows), the group fields are the detail's first columns and the groups' own rows are not shown.
        /// </summary>
        static void AddLayout(PageInfo pageInfo, ExpressView expressView, Report report, bool flatten)
        {
            flatten = flatten && expressView.IncludeDetailRows;
            var flat = flatten ? expressView.GroupByFields : new List<ExpressViewGroupByField>();
            if (expressView.Columns.Count == 0)
                throw new WrUserMessage("ExpressViewNoColumnsMsg");
            foreach (var g in expressView.GroupByFields)
            {
                report.Sorts.Add(new Sort(pageInfo, g.BreakText, g.IsSortedAscending));
                report.Rows.Add(new Row { SectionType = "Group Header", GroupBreakName = g.BreakText, SuppressFlag = flatten,
                    Cells = { Field(g.BreakText) } });
            }
            foreach (var s in expressView.Sorts.Where(s => !expressView.GroupByFields.Any(g => g.BreakText == s.SortText)))
                report.Sorts.Add(new Sort(pageInfo, s.SortText, s.IsAscending));
            report.Rows.Insert(0, new Row
            {
                SectionType = "Page Header",
                Cells = flat.Select(g => new Cell { Type = CellType.Text, Text = g.FormulaTitle ?? Title(pageInfo, g.BreakText) })
                    .Concat(expressView.Columns.Select((c, i) => new Cell { Type = CellType.Text,
                        Text = i < expressView.ColumnHeaderLabels.Count && !string.IsNullOrEmpty(expressView.ColumnHeaderLabels[i])
                            ? expressView.ColumnHeaderLabels[i] : c.FormulaTitle ?? Title(pageInfo, c.ColumnText) })).ToList()
            });
            report.Rows.Add(new Row { SectionType = "Detail", SuppressFlag = !expressView.IncludeDetailRows,
                Cells = flat.Select(g => Field(g.BreakText)).Concat(expressView.Columns.Select(c => Field(c.ColumnText))).ToList() });
            // a design column per view column (its width), as the designers' reports have (the advanced designer draws the cells in them)
            report.Columns.AddRange(expressView.Columns.Select(c => new Column(pageInfo) { Width = c.Width }));
            if (expressView.Columns.All(c => c.AggType == CellAggFunction.AggMethod.None)) return;
            foreach (var g in Enumerable.Reverse(expressView.GroupByFields))
                report.Rows.Add(new Row { SectionType = "Group Footer", GroupBreakName = g.BreakText, SuppressFlag = flatten,
                    Cells = Totals(expressView) });
            report.Rows.Add(new Row { SectionType = "Report Footer",
                Cells = flat.Select(g => new Cell { Type = CellType.Text, Text = "" }).Concat(Totals(expressView)).ToList() });
        }

        /// <summary>
        /// A field's title as the designers list it (Entity.GetDataSourceForDisplay): its column's alias, else its name; the field
        /// itself would be a data cell once the advanced designer saves the copy.
        /// </summary>
        static string Title(PageInfo pageInfo, string field)
        {
            var column = pageInfo.SetupData.Entities.GetColumn(field, false);
            if (column == null)
            {
                return field;
            }
            var metadata = column.Entity.ColumnMetadatas.GetMetadata(column.ActualName, false);
            return metadata != null && !string.IsNullOrEmpty(metadata.MnemonicName) ? metadata.MnemonicName : column.Name;
        }

        static Cell Field(string text)
        {
            return text != null && text.StartsWith("=") ? new Cell { Type = CellType.Formula, Text = text.Substring(1) } : new Cell { Type = CellType.Data, Text = text };
        }

        static List<Cell> Totals(ExpressView expressView)
        {
            // a sum is a summed data cell; another aggregate is its formula (Count([field])), as the advanced designer holds it
            // (its grid keeps a total's sum flag only), with the same value
            return expressView.Columns.Select(c => c.AggType == CellAggFunction.AggMethod.None || c.ColumnText.StartsWith("=")
                ? new Cell { Type = CellType.Text, Text = "" }
                : (CellAggFunction.FunctionName(c.AggType) ?? "Sum") == "Sum"
                ? new Cell { Type = CellType.Data, Text = c.ColumnText, SumFlag = true, AggFunction = "Sum" }
                : new Cell { Type = CellType.Formula, Text = CellAggFunction.FunctionName(c.AggType) + "([" + c.ColumnText + "])" }).ToList();
        }
    }
}
