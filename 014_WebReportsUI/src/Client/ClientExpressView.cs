/*
 * Converts an express view report between its server-side ExpressView form and a flat client form,
 * in both directions. Save writes this object's scalar settings onto an existing ExpressView. It
 * then rebuilds each child list by creating a fresh server object, adding it, and letting the
 * matching client class's Save fill it in. Load does the reverse, building a new client object
 * whose children come from each client class's static Load. Both directions pass the same PageInfo
 * to every child, which uses it to switch column references between stored ids and client aliases
 * and to reach setup data such as categories and entities.
 */
using System.Collections.Generic;

using WebReports.Api.Common;
using WebReports.Api.ExpressView;
using WebReports.Api.Reports;


namespace WebReports.UI.Client
{
    public class ClientExpressView
    {
        private static Logger logger = Log.GetLogger("Lanvalin Logger");

        public string Id;
        public string Name;
        public string Description;
        public string ExportType;
        public string CustomEntities;
        public string CustomJoins;
        public string SingleCategoryName;
        public List<ClientExpressViewGroupByField> GroupByFields;
        public List<ClientExpressViewColumn> Columns;
        public List<ClientExpressViewFilter> AllFilters;
        public List<ClientExpressViewFilter> AnyFilters;
        public ClientExpressViewTopNFilter TopNFilter;
        public List<ClientExpressViewSort> Sorts;
        public ClientExpressViewReportFormatting Formatting;
        public ClientExpressViewDataFormatting DataFormatting;
        public ClientExpressViewChart Chart;
        public ClientExpressViewExportSettings ExportSettings;
        public bool UseTopN;
        public bool IncludeDetailRows;
        public List<ClientExpressViewFilter> PromptFilters;
        public bool AllowOutputHtml;
        public Report.TreeShortcut ReportTreeShortcut;
        public bool AllowOutputPdf;
        public bool AllowOutputCsv;
        public bool AllowOutputExcel;
        public bool AllowOutputRtf;
        public ClientApiReportOptions ApiReportOptions;
        /// <summary>
        /// Save writes this value to the report, but Load does not set it, so an instance built by
        /// Load carries 0 here.
        /// </summary>
        public int DbRowLimitCounter;
        /// <summary>
        /// Starts as an empty list, so a client object created without labels still saves and
        /// copies no labels into the report.
        /// </summary>
        public List<string> ColumnHeaderLabels = new List<string>();

        /// <summary>
        /// Overwrites the given report in place rather than returning a new one. GroupByFields,
        /// Columns, AllFilters, AnyFilters, Sorts, TopNFilter, Formatting, DataFormatting and
        /// ExportSettings must be non-null, because each is enumerated or has Save called on it
        /// without a check. Chart and ApiReportOptions may be null.
        /// </summary>
        public void Save(PageInfo pageInfo, ExpressView report)
        {
            report.Id = Id;
            report.Description = Description;
            // ExportType travels as text on the client; Utilities.GetExportType turns it into the
            // report's export type, and Load uses GetExportTypeText for the reverse.
            report.ExportType = Utilities.GetExportType(ExportType);
            report.Name = Name;
            report.AllowOutputHtml = AllowOutputHtml;
            report.ReportTreeShortcut = ReportTreeShortcut;
            report.AllowOutputPdf = AllowOutputPdf;
            report.AllowOutputCsv = AllowOutputCsv;
            report.AllowOutputExcel = AllowOutputExcel;
            report.AllowOutputRtf = AllowOutputRtf;
            report.DbRowLimitCounter = DbRowLimitCounter;
            // When no options came from the client, the report keeps whatever ApiReportOptions it
            // already had instead of being cleared.
            if (ApiReportOptions != null)
            {
                report.ApiReportOptions = ApiReportOptions.ConvertToApiReportOptions();
            }

            // Under the one-category setup limit, the client's category name is resolved to an id
            // through the setup categories. Otherwise any earlier category id is cleared, so the
            // report is not tied to a single category.
            if (pageInfo.SetupData.General.IsOneCategoryLimit)
            {
                report.SingleCategoryId = pageInfo.SetupData.Categories.GetId(SingleCategoryName);
            }
            else
            {
                report.SingleCategoryId = null;
            }

            report.CustomEntitiesXml = CustomEntities;
            report.CustomJoinsXml = CustomJoins;

            // Runs after the custom entity and join XML have been assigned and before any child
            // list is rebuilt, so at this point the report holds the new XML but still has its
            // previous child lists.
            report.OnDeserialization();

            // Each child list is replaced, not merged, so an item removed on the client is gone
            // from the report. Each new server object is added to the list before the client
            // item's Save fills it, so list order matches the client order.
            report.GroupByFields = new List<ExpressViewGroupByField>();
            foreach (ClientExpressViewGroupByField field in GroupByFields)
            {
                ExpressViewGroupByField newField = new ExpressViewGroupByField();
                report.GroupByFields.Add(newField);
                field.Save(pageInfo, newField);
            }

            report.Columns = new List<ExpressViewColumn>();
            foreach (ClientExpressViewColumn column in Columns)
            {
                ExpressViewColumn newColumn = new ExpressViewColumn();
                report.Columns.Add(newColumn);
                column.Save(pageInfo, newColumn);
            }

            report.AllFilters = new List<ExpressViewFilter>();
            foreach (ClientExpressViewFilter filter in AllFilters)
            {
                ExpressViewFilter newFilter = new ExpressViewFilter();
                report.AllFilters.Add(newFilter);
                filter.Save(pageInfo, newFilter);
            }

            report.AnyFilters = new List<ExpressViewFilter>();
            foreach (ClientExpressViewFilter filter in AnyFilters)
            {
                ExpressViewFilter newFilter = new ExpressViewFilter();
                report.AnyFilters.Add(newFilter);
                filter.Save(pageInfo, newFilter);
            }

            // TopNFilter is rebuilt on every save even when UseTopN is false, so its settings are
            // kept alongside the flag.
            report.TopNFilter = new ExpressViewTopNFilter();
            TopNFilter.Save(pageInfo, report.TopNFilter);

            report.UseTopN = UseTopN;
            report.IncludeDetailRows = IncludeDetailRows;

            report.Sorts = new List<ExpressViewSort>();
            foreach (ClientExpressViewSort sort in Sorts)
            {
                ExpressViewSort newSort = new ExpressViewSort();
                report.Sorts.Add(newSort);
                sort.Save(pageInfo, newSort);
            }

            report.Formatting = new ExpressViewReportFormatting();
            Formatting.Save(pageInfo, report.Formatting);
            
            // Labels are copied into a new list, so the report does not share the client's list
            // object.
            report.ColumnHeaderLabels = new List<string>();
            for (int i = 0; i < ColumnHeaderLabels.Count; i++)
            {
                report.ColumnHeaderLabels.Add(ColumnHeaderLabels[i]);
            }
            
            report.DataFormatting = new ExpressViewDataFormatting();
            DataFormatting.Save(pageInfo, report.DataFormatting);

            // Without a client chart, the report's existing Chart is left as it was rather than
            // set to null.
            if (Chart != null)
            {
                report.Chart = new ExpressViewChart();
                Chart.Save(pageInfo, report.Chart);
            }

            report.ExportSettings = new ExpressViewExportSettings();
            ExportSettings.Save(pageInfo, report.ExportSettings);
        }

        /// <summary>
        /// Builds a new client object from the report. report.GroupByFields, Columns, AllFilters,
        /// AnyFilters, Sorts and ColumnHeaderLabels must be non-null, since they are enumerated
        /// directly.
        /// </summary>
        public static ClientExpressView Load(PageInfo pageInfo, ExpressView report)
        {
            ClientExpressView clientReport = new ClientExpressView();
            clientReport.Id = report.Id;
            clientReport.Description = report.Description;
            clientReport.ExportType = Utilities.GetExportTypeText(report.ExportType);
            clientReport.Name = report.Name;
            clientReport.AllowOutputHtml = report.AllowOutputHtml;
            clientReport.ReportTreeShortcut = report.ReportTreeShortcut;
            clientReport.AllowOutputPdf = report.AllowOutputPdf;
            clientReport.AllowOutputRtf = report.AllowOutputRtf;
            clientReport.AllowOutputExcel = report.AllowOutputExcel;
            clientReport.AllowOutputCsv = report.AllowOutputCsv;

            // The client's ApiReportOptions stays null when the report has none.
            if (report.ApiReportOptions != null)
            {
                clientReport.ApiReportOptions = ClientApiReportOptions.SetFromApiReportOptions(report.ApiReportOptions);
            }

            // Mirrors Save: the stored category id is turned into a name only under the
            // one-category limit; otherwise the name is null.
            if (pageInfo.SetupData.General.IsOneCategoryLimit)
            {
                clientReport.SingleCategoryName = pageInfo.SetupData.Categories.GetName(report.SingleCategoryId);
            }
            else
            {
                clientReport.SingleCategoryName = null;
            }

            clientReport.CustomEntities = report.CustomEntitiesXml;
            clientReport.CustomJoins = report.CustomJoinsXml;

            clientReport.GroupByFields = new List<ClientExpressViewGroupByField>();
            foreach (ExpressViewGroupByField field in report.GroupByFields)
            {
                clientReport.GroupByFields.Add(ClientExpressViewGroupByField.Load(pageInfo, field));
            }

            clientReport.Columns = new List<ClientExpressViewColumn>();
            foreach (ExpressViewColumn column in report.Columns)
            {
                clientReport.Columns.Add(ClientExpressViewColumn.Load(pageInfo, column));
            }

            clientReport.AllFilters = new List<ClientExpressViewFilter>();
            foreach (ExpressViewFilter filter in report.AllFilters)
            {
                clientReport.AllFilters.Add(ClientExpressViewFilter.Load(pageInfo, filter));
            }

            clientReport.AnyFilters = new List<ClientExpressViewFilter>();
            foreach (ExpressViewFilter filter in report.AnyFilters)
            {
                clientReport.AnyFilters.Add(ClientExpressViewFilter.Load(pageInfo, filter));
            }
            clientReport.TopNFilter = new ClientExpressViewTopNFilter();
            clientReport.TopNFilter = ClientExpressViewTopNFilter.Load(pageInfo, report.TopNFilter);
            clientReport.UseTopN = report.UseTopN;
            clientReport.IncludeDetailRows = report.IncludeDetailRows;

            clientReport.Sorts = new List<ClientExpressViewSort>();
            foreach (ExpressViewSort sort in report.Sorts)
            {
                clientReport.Sorts.Add(ClientExpressViewSort.Load(pageInfo, sort));
            }

            clientReport.Formatting = ClientExpressViewReportFormatting.Load(pageInfo, report.Formatting);

            clientReport.ColumnHeaderLabels = new List<string>();
            for (int i = 0; i < report.ColumnHeaderLabels.Count; i++)
            {
                clientReport.ColumnHeaderLabels.Add(report.ColumnHeaderLabels[i]);
            }
            
            clientReport.DataFormatting = ClientExpressViewDataFormatting.Load(pageInfo, report.DataFormatting);

            // Chart stays null on the client when the report has none, and Save then leaves the
            // report's chart as it is.
            if (report.Chart != null)
            {
                clientReport.Chart = new ClientExpressViewChart();
                clientReport.Chart = ClientExpressViewChart.Load(pageInfo, report.Chart);
            }

            clientReport.ExportSettings = ClientExpressViewExportSettings.Load(pageInfo, report.ExportSettings);

            return clientReport;
        }
    }
}
