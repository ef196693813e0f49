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
        public Guid? ReportId { get { Guid g; return Guid.TryParse(Id, out g) ? g : (Guid?)null; } }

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
        public ReportObject LoadFromXml(string xml, wrReportType? reportType, string name, bool makeActive, bool isDesign)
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
        /// <summary>Sets the filters from the filter grid's rows (data-name, data-operator, data-value, data-andor, data-group*, data-prompt).</summary>
        public void SetFilters(string filterGridInfo, bool clear, bool isDesign)
        {
            if (clear) Clear();
            if (string.IsNullOrWhiteSpace(filterGridInfo)) return;
            var pageInfo = PageInfo.Active;
            foreach (var row in new HtmTable(filterGridInfo).Rows)
            {
                string name, op, value;
                if (!row.Attributes.TryGetValue("data-name", out name) || string.IsNullOrWhiteSpace(name)) continue;
                var filter = new Filter(pageInfo, System.Web.HttpUtility.HtmlDecode(name));
                if (row.Attributes.TryGetValue("data-operator", out op)) filter.Operator = Filter.FilterOperatorEnum(op);
                if (row.Attributes.TryGetValue("data-value", out value)) filter.SetFilterGridValue(value ?? "");
                string a;
                if (row.Attributes.TryGetValue("data-andor", out a)) filter.AndOrValue = a;
                if (row.Attributes.TryGetValue("data-groupstart", out a)) filter.GroupStartCnt = int.Parse(a);
                if (row.Attributes.TryGetValue("data-groupend", out a)) filter.GroupEndCnt = int.Parse(a);
                filter.Prompt = row.Attributes.TryGetValue("data-prompt", out a) && a == "true";
                Add(filter);
            }
        }
    }
}
