using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using WebReports.Api.Common;
using WebReports.Api.Execute;

namespace WebReports.Api.Reports
{
    public enum wrExecuteReturnValue { Success = 0, ValidationError = 1, Error = 2, Cancelled = 3 }

    public enum ReportErrorType { FilterMissingValue, InvalidFilterField, InvalidSortField, InvalidCellField, NoDataFields, InvalidFormula }

    public partial class ReportValidationError
    {
        public ReportValidationError(ReportErrorType type, string message)
        {
            ReportErrorType = type;
            Message = message;
        }

        public ReportErrorType ReportErrorType { get; private set; }
        public string Message { get; private set; }
    }

    public enum CellType { Text, Data, Formula, Snapshot, MidlineRule }

    /// <summary>
    /// A layout cell. Data cells hold a field ("Entity.Column"); in a group or report footer with SumFlag they
    /// show the field's aggregate (AggFunction: Sum, Count, Avg, Min, Max) over the group's rows. Formula cells
    /// hold a CellFormula. Text cells show their text.
    /// </summary>
    public partial class Cell
    {
        public CellType Type { get; set; }
        public string Text { get; set; }
        public bool SumFlag { get; set; }
        public string AggFunction { get; set; }
        /// <summary>How the value shows; as text, a .NET format string such as N2 or yyyy-MM-dd.</summary>
        public CellFormat Format { get; set; } = new CellFormat();
        public bool IsData { get { return Type == CellType.Data; } }
        public bool IsFormula { get { return Type == CellType.Formula; } }
    }

    /// <summary>A layout row of a section: Report Header, Page Header, Group Header, Detail, Group Footer, Page Footer, Report Footer.</summary>
    public partial class Row
    {
        public string SectionType { get; set; } = "Detail";
        /// <summary>The sorted field a group header or footer breaks on.</summary>
        public string GroupBreakName { get; set; }
        public bool SuppressFlag { get; set; }
        public List<Cell> Cells { get; set; } = new List<Cell>();
    }

    public partial class RowCollection : List<Row> { }

    /// <summary>An advanced (banded) report: rows of cells in sections, filters, sorts and groups.</summary>
    public partial class Report : ReportObject
    {
        public Report(PageInfo pageInfo) : base(pageInfo) { }

        public ReportFilterCollection Filters { get; set; } = new ReportFilterCollection();
        /// <summary>The filters a run uses, with the values given for it; null: the report's Filters.</summary>
        public ReportFilterCollection ExecFilters { get; set; }
        public SortCollection Sorts { get; set; } = new SortCollection();
        public RowCollection Rows { get; set; } = new RowCollection();
        /// <summary>Body rows on one html page.</summary>
        public int RowsPerPage { get; set; } = 50;
        /// <summary>Names of the data sources the run statements go to, one per GetExecuteSql statement.</summary>
        public string[] DataSources { get; set; }
        private List<ReportValidationError> validationErrors;
        /// <summary>The report's mistakes that stop a run, checked on first use after ReportExecuteInit.</summary>
        public List<ReportValidationError> ValidationErrors { get { return validationErrors ?? CheckErrors(); } }
        public wrExecuteReturnValue ExecuteReturnValue { get; set; }
        public string TemplateType { get; set; }
        public bool OpenNewWindow { get; set; }
        public bool ShowStatus { get; set; }
        /// <summary>Set by a run limited to RangeStart..RangeEnd when the data had more rows.</summary>
        public bool MetOrExceededDbRowLimit { get; set; }
        /// <summary>
        /// An html run of it can be read in row ranges and continued ("load more"): it has no group filters, top N items, group
        /// sections, report footer, crosstab or total outside the detail (a report header's), which need all the rows.
        /// </summary>
        public bool IsResumable
        {
            get
            {
                return GroupFilters.Count == 0 && !TopNItems.Any(t => t.UseTopNItem)
                    && !Rows.Any(r => !r.SuppressFlag && (r.IsGroup || r.SectionType == "Report Footer"
                        || r.Cells.Any(c => c.CrossTabFlag || c.SumFlag && r.SectionType != "Detail")));
            }
        }
        public int RowRangeLimit { get; set; }
        public int DbRowLimitCounter { get; set; }
        public bool SimulatePdf { get; set; }
        public bool ShowGrid { get; set; }
        public bool FitToPageWidth { get; set; }

        /// <summary>Clears the outcome of an earlier run.</summary>
        public void ReportExecuteInit()
        {
            validationErrors = null;
            ExecuteReturnValue = wrExecuteReturnValue.Success;
        }

        /// <summary>
        /// Checks the filters (enough values; a prompted one of the report's own, before a run's filters, takes them when the
        /// user is asked), the fields (written Entity.Column) and the cell formulas.
        /// </summary>
        private List<ReportValidationError> CheckErrors()
        {
            validationErrors = new List<ReportValidationError>();
            foreach (var f in (ExecFilters ?? Filters).Where(f => !f.HasEnoughValues && (ExecFilters != null || !f.Prompt)))
                validationErrors.Add(new ReportValidationError(ReportErrorType.FilterMissingValue, "Filter on " + f.FilterText + " has no value."));
            foreach (var field in ReportQuery.GetReportFields(this).Where(f => f.IndexOf('.') <= 0))
                validationErrors.Add(new ReportValidationError(ReportErrorType.InvalidCellField, "Field '" + field + "' is not written as DataObject.Column."));
            foreach (var cell in Rows.SelectMany(r => r.Cells).Where(c => c.Type == CellType.Formula))
            {
                var formula = new CellFormula(cell.Text);
                if (formula.HasSyntaxError) validationErrors.Add(new ReportValidationError(ReportErrorType.InvalidFormula, formula.SyntaxError));
            }
            return validationErrors;
        }

        /// <summary>The run's SQL, one statement per data source; parameter values are shown inline when asked.</summary>
        public string[] GetExecuteSql(bool showValues)
        {
            var query = ReportQuery.Build(pageInfo, this, null);
            DataSources = new[] { query.DataSource.Name };
            return new[] { showValues ? query.SqlWithValues() : query.Sql };
        }

        /// <summary>Runs the report to html (all pages), csv or json; throws when the run fails.</summary>
        public string GetExecuteHtml() { return RunText(wrExportType.Html); }
        public string GetExecuteCsv() { return RunText(wrExportType.Csv); }
        public string GetExecuteJson() { return RunText(wrExportType.Json); }

        /// <summary>The file the last GetExecuteData run wrote (a merged template's keeps the template's extension).</summary>
        public string ExecuteDataFile { get; private set; }

        /// <summary>Runs the report to its own export type and returns the file bytes, or null when it fails (see ExecuteReturnValue).</summary>
        public byte[] GetExecuteData()
        {
            var execution = new ExecuteReport(pageInfo, this, ExecExportType, true);
            execution.Execute();
            ExecuteDataFile = execution.DownloadFn;
            return execution.GetOutputBytes();
        }

        private string RunText(wrExportType type)
        {
            var execution = new ExecuteReport(pageInfo, this, type, true);
            execution.TestExecute();
            return System.Text.Encoding.UTF8.GetString(execution.GetOutputBytes());
        }

        public override XElement ToXml()
        {
            var e = base.ToXml();
            e.Add(new XAttribute("RowsPerPage", RowsPerPage), ShowStatus ? new XAttribute("ShowStatus", true) : null,
                new XElement("Filters", Filters.Select(f => f.ToXml())),
                new XElement("Sorts", Sorts.Select(s => new XElement("Sort", new XAttribute("SortText", s.SortText ?? ""), new XAttribute("AscendingFlag", s.AscendingFlag)))),
                new XElement("Rows", Rows.Select(r => new XElement("Row", new XAttribute("SectionType", r.SectionType ?? ""),
                    new XAttribute("GroupBreakName", r.GroupBreakName ?? ""), new XAttribute("SuppressFlag", r.SuppressFlag),
                    r.Cells.Select(c => new XElement("Cell", new XAttribute("Type", c.Type), new XAttribute("Text", c.Text ?? ""),
                        new XAttribute("SumFlag", c.SumFlag), new XAttribute("AggFunction", c.AggFunction ?? ""), new XAttribute("Format", (string)c.Format ?? "")))))),
                WriteDesign());
            return e;
        }

        public override void LoadXml(XElement e)
        {
            base.LoadXml(e);
            RowsPerPage = (int?)e.Attribute("RowsPerPage") ?? 50;
            ShowStatus = (bool?)e.Attribute("ShowStatus") ?? false;
            Filters.AddRange(e.Elements("Filters").Elements("Filter").Select(f => Filter.FromXml(pageInfo, f)));
            // a filter's place in the report: the viewer's filter values carry it, and a value dropdown lists under the filters before it
            for (int i = 0; i < Filters.Count; i++)
            {
                Filters[i].ReportFilterIndex = i;
            }
            Sorts.AddRange(e.Elements("Sorts").Elements("Sort").Select(s => new Sort(pageInfo, (string)s.Attribute("SortText"), (bool?)s.Attribute("AscendingFlag") ?? true)));
            Rows.AddRange(e.Elements("Rows").Elements("Row").Select(r => new Row
            {
                SectionType = (string)r.Attribute("SectionType"),
                GroupBreakName = NullIfEmpty((string)r.Attribute("GroupBreakName")),
                SuppressFlag = (bool?)r.Attribute("SuppressFlag") ?? false,
                Cells = r.Elements("Cell").Select(c => new Cell
                {
                    Type = Enum<CellType>(c, "Type"),
                    Text = (string)c.Attribute("Text"),
                    SumFlag = (bool?)c.Attribute("SumFlag") ?? false,
                    AggFunction = NullIfEmpty((string)c.Attribute("AggFunction")),
                    Format = NullIfEmpty((string)c.Attribute("Format"))
                }).ToList()
            }));
            ReadDesign(e.Element("Design"));
        }

        private static string NullIfEmpty(string s) { return string.IsNullOrEmpty(s) ? null : s; }
    }
}
