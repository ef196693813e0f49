using System;
using System.Linq;
using System.Xml.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    // The schedule endpoints' share of the report model.
    public partial class Report
    {
        /// <summary>Loads a stored report: into the active report's place when this is the active one, else into this report.</summary>
        public void LoadXml(string xml, bool isFull)
        {
            if (pageInfo != null && pageInfo.ReportObjectFactory.Active == this)
                pageInfo.ReportObjectFactory.Active = FromXml(pageInfo, xml);
            else
                LoadXml(XElement.Parse(xml));
        }

        /// <summary>The filters a run takes values for: a copy of the report's filters.</summary>
        public void CreateExecFilters(bool keepExisting)
        {
            if (keepExisting && ExecFilters != null) return;
            ExecFilters = new ReportFilterCollection();
            ExecFilters.AddRange(Filters);
        }
    }

    public partial class ReportObject
    {
        /// <summary>The report's id as a Guid (null when it is not one).</summary>
        public Guid? ReportId { get { Guid g; return Guid.TryParse(Id, out g) ? g : null; } }

        /// <summary>Checks the report; with throwOnError a report with validation errors throws.</summary>
        public void Validate(bool throwOnError)
        {
            var errors = ValidationErrors;
            if (throwOnError && errors.Count > 0)
                throw new WrUserMessage("ReportErrorsExecuteMsg");
        }
    }

    public partial class ReportObjectFactory
    {
        /// <summary>Builds a report object from its stored XML (or the client's copy), names it and, with makeActive, makes it the active one.</summary>
        public ReportObject LoadFromXml(string xml, wrReportType? reportType, string name, bool makeActive = true, bool isDesign = false)
        {
            var report = ReportObject.FromClientSideData(pageInfo, xml);
            report.Name = name;
            // A dashboard asked for as a chained report runs as its report tiles.
            var dashboard = report as Composite.Dashboard.DashboardReport;
            if (dashboard != null && reportType == wrReportType.Chained) report = dashboard.ChainedReport;
            if (makeActive) Active = report;
            return report;
        }
    }

    public partial class ReportFilterCollection
    {
        internal static readonly string[] shortOperators = { "et", "net", "gt", "gte", "lt", "lte", "bt", "nbt", "oo", "noo", "sw", "nsw", "ew", "new", "ct", "nct" };

        /// <summary>
        /// Sets the filters from a schedule's filter grid string: rows joined by "|*{*}*|", each row's fields by "|^|"
        /// (field, operator code such as "gte", values joined by "|~|", display text, and-flag, group-with-next, group
        /// start and end counts, and the place of the run's prompted filter the row replaces, ExecuteIdx: -1 or none for a row
        /// added with the one before it); setPromptFiltersFlag: the filters prompt.
        /// </summary>
        public void SetFilters(string filterGridInfo, bool clear = true, bool setPromptFiltersFlag = true)
        {
            if (clear) Clear();
            if (string.IsNullOrWhiteSpace(filterGridInfo)) return;
            foreach (var row in filterGridInfo.Split(new[] { "|*{*}*|" }, StringSplitOptions.RemoveEmptyEntries))
            {
                var f = row.Split(new[] { "|^|" }, StringSplitOptions.None);
                int op = Array.IndexOf(shortOperators, f[1]);
                Add(new Filter(PageInfo.Active, f[0])
                {
                    Operator = op >= 0 ? (wrFilterOperator)op : Filter.FilterOperatorEnum(f[1]),
                    Values = f[2].Split(new[] { "|~|" }, StringSplitOptions.None).ToList(),
                    AndFlag = f[4] != "false", GroupStartCnt = int.Parse(f[6]), GroupEndCnt = int.Parse(f[7]), Prompt = setPromptFiltersFlag,
                    ExecuteIdx = f.Length > 8 && f[8] != "" ? int.Parse(f[8]) : -1
                });
            }
        }
    }
}
