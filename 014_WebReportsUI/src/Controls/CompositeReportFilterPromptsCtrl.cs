/*
 * Sets up the composite report options grid that maps each prompting filter to a source, and
 * serves the Ajax call that lists one report's prompting filters. Page_Load, when the control is
 * visible, registers its scripts and adds three columns: a resizable name column, a type dropdown
 * offering "common", "report" and "value", and a prompt column whose custom template is a
 * CompositeReportFilterPromptEditCtrl. The static LoadReportFilterPrompts loads a report from the
 * repository, builds its execution filters and turns every filter marked Prompt into a client
 * filter value tied to the caller's report id.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls {
    public class CompositeReportFilterPromptsCtrl : UserControl {
        protected HtmlGenericControl MainDiv;
        protected GridCtrl ReportFiltersGrid;
        protected HtmlGenericControl NoFiltersContainer;
        protected HtmlGenericControl CompositeReportOptionsNoFiltersLbl;

        private PageInfo pageInfo;

        public PageInfo PageInfo {
            // Must be set before Page_Load, which passes it to the template control created there.
            set { pageInfo = value; }
        }

        /// <summary>
        /// Read in Page_Load to pick the label of the "common" dropdown item; only DashboardReport
        /// and ChainedReport are accepted.
        /// </summary>
        public wrReportType ReportType;

        protected void Page_Load(object sender, EventArgs e) {
            // A hidden control skips script registration and column setup entirely, leaving the
            // grid without columns.
            if(!Visible)
                return;

            UIUtilities.RegisterJavascriptResource(this, new string[] {
                "CompositeReportFilterPromptsCtrl",
                "CompositeReportFilterPromptEditCtrl",
                "FilterValuesCtrl",
                "FilterValueEditCtrl",
                "EditCtrl",
                "NumericEditCtrl",
                "DateTimeEditCtrl"
            });

            // Column widths are 30, 120 and 70, with keys "name", "type" and "prompt" in that
            // order.
            var filterReportNameColumn = ReportFiltersGrid.Columns.AddNewColumn(30);

            filterReportNameColumn.Id = "CompositeReportOptionsFilterReportPromptNameLbl";
            filterReportNameColumn.Key = "name";
            filterReportNameColumn.Resizable = true;

            var filterValueTypeColumn = ReportFiltersGrid.Columns.AddNewColumn(120);

            filterValueTypeColumn.Id = "CompositeReportOptionsFilterReportPromptTypeLbl";
            filterValueTypeColumn.Key = "type";
            filterValueTypeColumn.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;

            string filterValueCommonLabelId;

            // Any report type other than dashboard or chained throws here, after the first two
            // columns have already been added.
            switch(ReportType) {
                case wrReportType.DashboardReport:
                    filterValueCommonLabelId = "CompositeReportOptionsFilterValueCommonDashboardLbl";
                    break;
                case wrReportType.ChainedReport:
                    filterValueCommonLabelId = "CompositeReportOptionsFilterValueCommonChainedLbl";
                    break;
                default:
                    throw new Exception("Unhandled report type");
            }

            // The items are added in this order, so the dropdown lists common, report, value; the
            // second argument is the stored value.
            filterValueTypeColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(filterValueCommonLabelId, "common", HtmlTableColumnTemplateDropdownItemType.Normal));
            filterValueTypeColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CompositeReportOptionsFilterValueReportLbl", "report", HtmlTableColumnTemplateDropdownItemType.Normal));
            filterValueTypeColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CompositeReportOptionsFilterValueValueLbl", "value", HtmlTableColumnTemplateDropdownItemType.Normal));

            var filterValueColumn = ReportFiltersGrid.Columns.AddNewColumn(70);

            filterValueColumn.Id = "CompositeReportOptionsFilterReportPromptTextLbl";
            filterValueColumn.Key = "prompt";
            filterValueColumn.Resizable = true;
            filterValueColumn.Template.TemplateType = HtmlTableColumnTemplateType.Custom;
            filterValueColumn.Template.NoFocus = true;

            // One control instance serves as the template for the whole column.
            var filterValueControl = new CompositeReportFilterPromptEditCtrl();

            filterValueControl.PageInfo = pageInfo;

            filterValueColumn.Template.Custom.UserControl = filterValueControl;
        }

        [AjaxMethod()]
        public static Client.ClientFilterValueList LoadReportFilterPrompts(string reportName, int id, string udfData) {
            var pageInfo = SessionVar.GetPageInfo(true);

            var filterValues = new Client.ClientFilterValueList();

            if(!string.IsNullOrWhiteSpace(reportName)) {
                var report = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, udfData, true) as Api.Reports.Report;

                if(report != null && report.IsExecuteAllowed) {
                    // ExecFilters is filled by this call, so it must run before the loop reads the
                    // filters.
                    report.CreateExecFilters(false);

                    foreach(Api.Reports.Filter filter in report.ExecFilters) {
                        if(!filter.Prompt)
                            continue;

                        var clientFilterValue = new Client.ClientFilterValue();

                        clientFilterValue.Name = filter.FilterText;
                        // Falls back to FilterText when the filter has no Title.
                        clientFilterValue.Description = filter.Title ?? filter.FilterText;
                        clientFilterValue.Values = filter.ValueArray(DataValue.ValueType.Value);
                        clientFilterValue.Operator = ClientHelper.FilterOperatorToString(filter.Operator);

                        // Formula filters take their data type from the formula, are never compare
                        // filters and leave ReportFilterIndex unset; other filters look up the
                        // entity column by FilterText.
                        if(filter.IsFormula) {
                            clientFilterValue.IsFormula = true;
                            clientFilterValue.DataType = filter.GetFormulaDataType();
                            clientFilterValue.IsCompare = false;

                            clientFilterValue.CanTranslateFormulaToSql = filter.CanTranslateFormulaToSql();
                        }
                        else {
                            var entityColumn = report.Entities.EntityColumns.GetColumn(filter.FilterText, null);

                            clientFilterValue.DataType = entityColumn.FormatDataType;
                            // A filter counts as a compare filter when its column names a
                            // non-empty compare column.
                            clientFilterValue.IsCompare = !string.IsNullOrEmpty(entityColumn.FilterCompareColumnName);
                            // The index counts every exec filter, not only prompting ones: with
                            // ExecFilters [A not prompting, B prompting], B gets index 1.
                            clientFilterValue.ReportFilterIndex = report.ExecFilters.IndexOf(filter);
                        }

                        // Each returned value carries exactly one report entry, using the id
                        // passed by the caller and the loaded report's name as display text.
                        clientFilterValue.Reports.Add(new Client.ClientFilterValueReport() {
                            Id = id,
                            Name = report.Name,
                            DisplayText = report.Name,
                            UdfData = udfData,
                        });

                        clientFilterValue.SetHasReportLevelParameter(pageInfo, filter.FilterText);

                        filterValues.Values.Add(clientFilterValue);
                    }
                }
            }

            return filterValues;
        }
    }
}
