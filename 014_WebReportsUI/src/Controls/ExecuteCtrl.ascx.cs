using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

// Framework or third party
using System.Web.UI;

// WebReports framework
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Programmability;
using WebReports.Api.Common;
using WebReports.Api.Execute;
using WebReports.Api.Reports;
using WebReports.UI.Callbacks;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    /// <summary>Represents an instance of the report execution User Control</summary>
    public class ExecuteCtrl : BaseExecuteCtrl
    {
        /// <summary>
        /// Loads the control and registers any needed javascript resources.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new[] { "Execute", "FileViewer", "ExecutionManager", "FilterParameterPromptCtrl" });
        }

        /// <summary>
        /// Loads the report in preparation for execution.
        /// </summary>
        /// <returns>An instance of StartExecuteParams with the data for the client to start the query.</returns>
        protected override StartExecuteParams LoadForExecute()
        {
            // Only Report instances can be executed here; any other object is rejected before any
            // client data is built.
            if (!(ReportObj is Report))
                throw new Exception("Attempting to load non-report");

            var data = new StartReportExecuteParams();
            var report = ReportObj as Report;

            // Set first because LoadParameters and LoadFilters tag every prompting entry with
            // parms.ReportName.
            data.ReportName = ReportObj.Name;
            // Every report type other than Express is sent to the client as "advanced".
            data.ReportType = PageInfo.Report.ReportType == wrReportType.Express ? "express" : "advanced";
            data.ExportType = ExportType;
            data.UdfData = UdfData;

            // Builds ExecParameters so their Prompt flag can be read. LoadParameters rebuilds them
            // after any JS API parameters are added.
            report.CreateExecParameters();
            // This is only the starting value. LoadParameters can turn it on for any prompting
            // parameter but never turns it off.
            data.ShowParameters = PageInfo.Report.ExecParameters.Prompt;
            data.ShowProgress = report.ShowStatus;

            // Check to see if we should show the filter execution window based on setup options and report settings.
            wrFilterExecutionWindow filterWindow = GetFilterExecutionWindowType(PageInfo, report);
            // LoadFilters can only set this to true, so the always-show rule keeps the window open
            // even when no filter prompts.
            data.ShowFilters = report.Filters.Prompt || ShouldAlwaysShowFilterWindow(PageInfo, report, filterWindow);
            data.FilterExecutionWindow = ClientHelper.FilterExecutionWindowToString(filterWindow);

            // Must be set before LoadFilters, which copies parms.ReportData into each prompting
            // filter's report entry.
            data.ReportData = report.GetClientSideData(true);
            data.HasOnOkFiltersDialogEvent = report.ServerEvents.IsEventDefined(ServerEventType.ReportFiltersDialogOkAction);
            data.HasOnOkParametersDialogEvent = report.ServerEvents.IsEventDefined(ServerEventType.ReportParametersDialogOkAction);

            LoadParameters(report, data, PageInfo, jsApiParameters);
            LoadFilters(report, data, filterWindow, jsApiPromptingFilterValues, jsApiNewFilters, PageInfo);

            // Interactive report data
            if (ExportType == "html")
                data.HtmlOptions = new ExecuteInteractiveHtmlOptions(PageInfo, report);

            report.AllowOutputHtml = false;

            data.ReportInfo = ClientReportInfo.Load(PageInfo, report);
            return data;
        }

        /// <summary>
        /// The report's own window type is used only when it is defined and the setup lets users
        /// change it. Otherwise the setup default is used.
        /// </summary>
        public static wrFilterExecutionWindow GetFilterExecutionWindowType(PageInfo pageInfo, Report report)
        {
            // Send the filter execution window type to the client if it's either determined by the report or the setup option.  The value "Undefined" means that 
            // the report doesn't care about it, and the setup option determined that the user doesn't have the ability to change it.
            wrFilterExecutionWindow filterWindow = report.FilterExecutionWindow;
            if (filterWindow == wrFilterExecutionWindow.Undefined || !pageInfo.SetupData.General.IsChangeableFilterExecutionWindow)
                filterWindow = pageInfo.SetupData.General.DefaultFilterExecutionWindow;

            // An Advanced window falls back to Prompt when the setup has no filter execution
            // window. For example, a report set to Advanced on such a setup gets Prompt.
            if (filterWindow == wrFilterExecutionWindow.Advanced && !pageInfo.SetupData.General.HasFilterExecutionWindow)
                filterWindow = wrFilterExecutionWindow.Prompt;

            return filterWindow;
        }

        /// <summary>
        /// True only when the report shows its execute form, the setup allows new filters at
        /// execution, and the resolved window type is Prompt.
        /// </summary>
        public static bool ShouldAlwaysShowFilterWindow(PageInfo pageInfo, Report report, wrFilterExecutionWindow filterExecutionWindow)
        {
            return report.ShowExecuteForm && pageInfo.SetupData.General.AllowExecuteNewFilters &&
                   filterExecutionWindow == wrFilterExecutionWindow.Prompt;
        }

        /// <summary>
        /// Hide or show parameters, depending on the user's settings, and set so that the user can't change what's hidden.
        /// </summary>
        private static void LoadParameters(Report report, StartReportExecuteParams parms, PageInfo pageInfo, ClientJsApiExecuteReportParameterList jsApiParameters)
        {
            // Collects only prompting parameters. The list is assigned even when it ends up empty.
            var parameterValueList = new ClientParameterValueList();

            // JS API parameters are applied before the exec parameters are rebuilt below and
            // before the load event runs.
            if (jsApiParameters != null)
                jsApiParameters.TryAddJsApiParameters(pageInfo);

            report.CreateExecParameters();
            // The load event gets the sorted list itself, so handlers can change parameters before
            // the Prompt checks in the loop read them.
            if (report.ServerEvents.IsEventDefined(ServerEventType.ReportExecParametersLoad))
                report.ServerEvents.Execute(ServerEventType.ReportExecParametersLoad, null, new object[] { report.ExecParameters.SortedList });

            foreach (Parameter parameter in report.ExecParameters.SortedList)
            {
                // Non-prompting parameters are not sent to the client at all.
                if (parameter.Prompt)
                {
                    parms.ShowParameters = true;
                    var parameterValue = new ClientParameterValue(parameter);
                    // Tagged with the report name so the combined prompt window knows which report
                    // the value belongs to.
                    parameterValue.Reports.Add(new ClientParameterValueReport { Name = parms.ReportName, DisplayText = parms.ReportName });
                    if (parameter.HasDropdownData)
                    {
                        // If the parameter has a dropdown, set it to the first default value and display value.  
                        // (the row's Value is the value, its Title the text shown, as ClientParameterValueList.Save reads them back)
                        parameterValue.MappedValues = ParameterValuesCtrl.GetDropdownValues(parameterValue.Name, parameter.CultureInvariantValue, "", true, report.GetClientSideData(), null, null, DropDownValueSearchDirection.Forward).EditCtrlValues;
                        // With no dropdown rows, the value and display text are blanked instead of
                        // keeping the parameter's own value.
                        if (parameterValue.MappedValues.Count > 0)
                        {
                            parameterValue.Value = parameterValue.MappedValues[0].Value;
                            parameterValue.DisplayValue = parameterValue.MappedValues[0].Title;
                        }
                        else
                        {
                            parameterValue.Value = "";
                            parameterValue.DisplayValue = "";
                        }
                        parameterValue.DropdownSqlStmt = parameter.DropdownSqlStmt;
                    }

                    // Only "1" shows as the localized True. Anything else, including the blank
                    // left by an empty dropdown, shows as False.
                    if (parameterValue.DataType == (int)DataType.Boolean)
                        parameterValue.DisplayValue = parameterValue.Value == "1" ? pageInfo.LanguageDict.GetInfo("True", false).Html : pageInfo.LanguageDict.GetInfo("False", false).Html;

                    parameterValueList.Values.Add(parameterValue);
                }
            }

            parms.Parameters = parameterValueList;
        }

        /// <summary>
        /// Hide or show filters, depending on the user's settings, and set so that the user can't change what's hidden.
        /// </summary>
        /// <param name="jsApiPromptingFilterValues">Any filter values assigned for execution using the JavaScript API.</param>
        /// <param name="jsApiNewFilters">Any new filters set for execution using the JavaScript API.</param>
        private static void LoadFilters(Report report, StartReportExecuteParams parms, wrFilterExecutionWindow filterType, 
            ClientJsApiPromptingFilterValueList jsApiPromptingFilterValues, ClientJsApiExecuteReportFiltersList jsApiNewFilters, PageInfo pageInfo)
        {
            // Collects only prompting filters. Filters added through the JS API above are included
            // when they prompt.
            var filterValueList = new ClientFilterValueList();

            // First add any new filters specified to the report through the JS API IExecuteReport.AddFilter function call.
            if (jsApiNewFilters != null)
                report.Filters.AddRange(jsApiNewFilters.Save(pageInfo, report.TransformedExpressView));


            foreach (Filter filter in report.Filters)
            {
                if (filter.Prompt)
                {
                    // If there's a filter value specified through the JS API, don't prompt at all - it'll get set later on.
                    if (jsApiPromptingFilterValues != null && jsApiPromptingFilterValues.IsJsApiPromptingFilter(filter))
                    {
                        jsApiPromptingFilterValues.UpdateFilter((Filter)null);
                        continue;
                    }

                    // Allow the execution window to be to be shown if it's an advanced report, or the title of the filter is filled in.
                    // We show the title of the filter instead of the full name, because a full name might look 
                    // something like: "Account.Account Key = 10 and (Account.Account Name like 'A%' or Account.Account Name = 'B')"
                    bool allowExecutionWindow = (filterType == wrFilterExecutionWindow.New || filterType == wrFilterExecutionWindow.NewAndView) && (!string.IsNullOrEmpty(filter.Title));

                    // Placed after the JS API skip above, so filters whose value comes from the JS
                    // API never force the filter window open.
                    parms.ShowFilters = true;

                    // With the window allowed, a title containing a brace is shown as is.
                    // Otherwise the title's language entry is formatted with FilterText as {0}: an
                    // entry "Region: {0}" with FilterText "Account.Region" gives "Region:
                    // Account.Region". Without the window, FilterText is shown.
                    var filterValue = new ClientFilterValue
                    {
                        Name        = filter.FilterText,
                        Description = allowExecutionWindow
                                          ? filter.Title.Contains("{") || filter.Title.Contains("}")
                                              ? filter.Title
                                              : string.Format(pageInfo.LanguageDict.GetInfo(filter.Title, true).Html, filter.FilterText)
                                          : filter.FilterText,
                        Values      = filter.ValueArray(DataValue.ValueType.vtString),
                        Operator    = ClientHelper.FilterOperatorToString(filter.Operator),
                    };

                    // Non-formula filters need FilterText to resolve to an entity column, because
                    // the two lines below read from it. Formula filters never touch the result.
                    EntityColumn entity = report.Entities.EntityColumns.GetColumn(filter.FilterText);
                    filterValue.DataType = filter.IsFormula ? filter.GetFormulaDataType() : entity.FormatDataType;
                    filterValue.IsCompare = !filter.IsFormula && !String.IsNullOrEmpty(entity.FilterCompareColumnName);
                    filterValue.Id = filter.Id;
                    filterValue.IsFormula = filter.IsFormula;
                    filterValue.IsFormula = filter.CanTranslateFormulaToSql();

                    // Prior to v10.2.0.035 we used to have multiple filter prompting windows.  We now have those all 
                    // combined into one window, but we need to be able to tell which report it belongs/execute when
                    // the user presses OK.  So mark it with it's respective report name.
                    filterValue.Reports.Add(new ClientFilterValueReport { Name = parms.ReportName, DisplayText = parms.ReportName, Data = parms.ReportData });
                    // Lets the client match the prompt value back to the filter's position in the
                    // report.
                    filterValue.ReportFilterIndex = filter.ReportFilterIndex;



                    // Keep values only when
                    // o) we don't need new filter's prompt
                    // o) and we happen to be on View page (where we don't have New tab!)
                    if (filterType == wrFilterExecutionWindow.New || filterType == wrFilterExecutionWindow.NewAndView)
                        filterValue.Values = filter.ValueArray(DataValue.ValueType.vtUndefined);

                    filterValueList.Values.Add(filterValue);
                }
            }

            // Now after looping through the prompting filters, validate any additional ones specified through the JavaScript API.
            if (jsApiPromptingFilterValues != null)
                jsApiPromptingFilterValues.Validate();

            parms.Filters        = filterValueList;
            parms.jsApiNewFilters = jsApiNewFilters;
        }

        /// <summary>
        /// Loads the given report, with the given password, for debugging.
        /// </summary>
        /// <param name="reportName">Name of the report (full path and file name)</param>
        /// <param name="password">The password the user entered to prevent unauthorized debugging.</param>
        /// <param name="udfData">The user defined fields (UDF) that can apply to the rendered report.</param>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ResponseContent DebugCallback(string reportName, string password, string udfData)
        {
            // The debug password is checked before any report is loaded. A mismatch ends the call
            // with a user message.
            PageInfo pageInfo = SessionVar.GetPageInfo();

            if (password != pageInfo.SetupData.General.DebugExtractionPassword)
                throw new WrUserMessage("ReportDebugInvalidPasswordMsg");

            bool useCache = true;
            var reportObj = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, useCache, udfData, true);
            // ExpressView reports are converted to an advanced report so the execute control can
            // run them. The name is set back to the requested path afterwards.
            if (reportObj.ReportType == wrReportType.ExpressView)
            {
                var options = new WebReports.Api.ExpressView.ExpressViewConverterOptions
                {
                    IncludeAllAggTypes = false,
                    IncludePageHeader = true,
                    IncludeTotalsText = true,
                    FlattenGroups = false,
                    IncludeColumnHeaderText = true,
                    PadSectionsWithBlankRows = true,
                    UseGroupColors = ((WebReports.Api.ExpressView.ExpressView)reportObj).ExportSettings.UseGroupColors
                };

                reportObj = WebReports.Api.ExpressView.ExpressViewConverter.ConvertToAdvancedReport(pageInfo, (WebReports.Api.ExpressView.ExpressView)reportObj, options, true);
                reportObj.Name = reportName;
            }
            else
                reportObj = reportObj as Report;

            ControlLoader controlLoader = new ControlLoader(pageInfo);
            var ctrl = (ExecuteCtrl)controlLoader.LoadControl("ExecuteCtrl");
            ctrl.Initialize(pageInfo, reportObj, "html", udfData);

            // Null reports and reports with any linked-report cell cannot be debugged.
            if (reportObj == null || ((Report)reportObj).Cells.Any(c => c.IsLinkedReport))
                throw new WrUserMessage("ReportTypeUnsupportedWithDebugger");

            // Run before Render so the execute parameters travel back as the response data.
            var data = ctrl.LoadForExecute();

            var response = controlLoader.Render();
            // The tab text is only the last path segment, HTML-encoded ("Reports/Sales" gives
            // "Sales"). The tooltip keeps the full name.
            response.LanguageData.Html = UIUtilities.ConvertTextToHtml(Path.GetFileName(pageInfo.Report.Name));
            response.LanguageData.Tooltip = pageInfo.Report.Name;

            response.ImageName = "TabInteractiveSelected.png";
            response.Data      = data;
            return response;
        }

        /// <summary>
        /// Client payload for starting a report execution, returned as the response data by
        /// DebugCallback.
        /// </summary>
        public class StartReportExecuteParams : StartExecuteParams
        {
            public ClientReportInfo ReportInfo;
            public bool ShowProgress;                           // display/not display progress bar
            public string FilterExecutionWindow;                // Show the filter execution window for the user
            public string ReportData;                           // Report string to display while waiting for data from server
            public ExecuteInteractiveHtmlOptions HtmlOptions;   // To pass another data to "Execute" object
            public ClientJsApiExecuteReportFiltersList jsApiNewFilters; // If there are any new filters applied to the report using the JS API
            public List<ClientReportLevelParameter> reportLevelParameters;
        }
    }
}
