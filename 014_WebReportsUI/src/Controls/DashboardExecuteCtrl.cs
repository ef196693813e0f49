/*
 * Prepares dashboard execution: it turns a DashboardReport into StartDashboardExecuteParams while
 * syncing the dashboard's filter items and parameter models with each report tile's current
 * prompts. LoadForExecute and the Ajax LoadCallback both end in GetDashboardData; LoadCallback
 * first saves the client dashboard and renders a fresh control for the response. For each advanced
 * report tile, GetDashboardData loads the report, gathers its parameters and filters, then
 * UpdatePromptingFilters and UpdatePromptingParameters rewrite the dashboard's lists in place,
 * with GetFilterModel and GetParameterModel carrying over earlier report-level settings.
 * Prompt-at-execution is resolved from the dashboard or system setting and decides whether filters
 * are processed right away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using WebReports.UI.Client;

namespace WebReports.UI.Controls {
    public class DashboardExecuteCtrl : CompositeExecuteCtrl {
        /// <summary>
        /// Initialized together with this control in Initialize.
        /// </summary>
        protected DashboardDesignCtrl DashboardDesignCtrl;

        protected void Page_Load(object sender, EventArgs e) {
            UIUtilities.RegisterJavascriptResource(this, new string[] {
                "DashboardReport",
                "DashboardDesignCtrl",
                "ChainedReport",
                "ChainedExecute"
            });

            UIExtentions.AddHelpKey(this, "tabDashboardExecute");
        }

        /// <summary>
        /// The base is initialized before the design control receives the same pageInfo.
        /// </summary>
        public override void Initialize(Api.Common.PageInfo pageInfo) {
            base.Initialize(pageInfo);

            DashboardDesignCtrl.Initialize(pageInfo);
        }

        protected override StartExecuteParams LoadForExecute() {
            // Throws when the loaded report object is not a dashboard.
            var dashboardReport = ReportObj as Api.Composite.Dashboard.DashboardReport;

            if(dashboardReport == null)
                throw new Exception("Attempting to load non-dashboard");

            // Only this path passes JS API prompting filters and parameters; LoadCallback passes
            // neither.
            return GetDashboardData(PageInfo, dashboardReport, ExportType, UdfData, jsApiPromptingFilterValues, jsApiParameters);
        }

        [Ajax.AjaxMethod()]
        public static ResponseContent LoadCallback(Client.ClientDashboardReport dashboardReport, string exportType, string udfData) {
            var pageInfo = Api.Common.SessionVar.GetPageInfo(true);

            pageInfo.FunctionMode = Api.Common.FunctionMode.View;

            pageInfo.LoadLanguageDict();

            var newDashboardReport = dashboardReport.Save(pageInfo);

            var controlLoader = new ControlLoader(pageInfo);

            // The loaded control is initialized before controlLoader.Render() builds the response,
            // and the execute data is attached afterwards.
            var control = controlLoader.LoadControl("DashboardExecuteCtrl") as DashboardExecuteCtrl;

            control.Initialize(pageInfo);

            var ret = controlLoader.Render();

            ret.Data = GetDashboardData(pageInfo, newDashboardReport, exportType, udfData);

            ret.ImageName = "TabInteractiveSelected.png";

            // An unnamed dashboard gets the generic new-dashboard tab text; a named one shows
            // BaseName as HTML with the full Name as tooltip.
            if(string.IsNullOrWhiteSpace(newDashboardReport.Name)) {
                ret.LanguageData = controlLoader.GetLanguageInfo("NewDashboardReportTab");
            }
            else {
                ret.LanguageData.Html = UIUtilities.ConvertTextToHtml(newDashboardReport.BaseName);

                ret.LanguageData.Tooltip = newDashboardReport.Name;
            }

            return ret;
        }

        [Ajax.AjaxMethod()]
        public static List<Client.ClientParameterValue> GetUrlTilePromptingClientParameterValues(List<Client.ClientDashboardUrlItem> urlItems, Client.ClientJsApiExecuteReportParameterList jsApiParameters = null) {
            var pageInfo = Api.Common.SessionVar.GetPageInfo(true);
            var parameters = new List<Client.ClientParameterValue>();
            var parameterIds = new HashSet<string>();

            if(jsApiParameters != null)
                jsApiParameters.TryAddJsApiParameters(pageInfo);

            foreach(var urlItem in urlItems) {
                foreach(var parameterId in pageInfo.SetupData.Parameters.GetEmbeddedParameterIds(urlItem.Url)) {
                    // Only added ids are recorded, so a hidden or non-prompting id is looked up
                    // again each time it appears.
                    if(parameterIds.Contains(parameterId))
                        continue;

                    var parameter = pageInfo.SetupData.Parameters.GetParameter(parameterId, true);

                    if(!parameter.IsHidden && parameter.Prompt) {
                        parameters.Add(new Client.ClientParameterValue(parameter));
                        parameterIds.Add(parameterId);
                    }
                }
            }

            return parameters;
        }

        /// <summary>
        /// Extends the composite parameters with the client dashboard model and the resolved
        /// prompt-at-execution flag.
        /// </summary>
        public class StartDashboardExecuteParams : StartCompositeExecuteParams {
            public Client.ClientDashboardReport Report;
            public bool PromptAtExecution;
        }

        /// <summary>
        /// Mutates dashboardReport: its filter items and parameter models are rewritten per tile
        /// before the client model is built from it.
        /// </summary>
        private static StartDashboardExecuteParams GetDashboardData(Api.Common.PageInfo pageInfo, Api.Composite.Dashboard.DashboardReport dashboardReport, string exportType, string udfData, Client.ClientJsApiPromptingFilterValueList jsApiPromptingFilterValues = null, Client.ClientJsApiExecuteReportParameterList jsApiParameters = null) {
            var ret = new StartDashboardExecuteParams();

            ret.ReportName = dashboardReport.Name;
            ret.ReportType = "dashboard";
            ret.ExportType = exportType;
            ret.UdfData = udfData;
            ret.ShowParameters = false;
            ret.ShowFilters = false;

            var parameters = new Client.ClientParameterValueList();
            var filters = new Client.ClientFilterValueList();

            // Stays null without JS API parameters; otherwise holds their names so those parameter
            // models are refreshed from setup data at the end.
            HashSet<string> jsApiParameterIds = null;

            if(jsApiParameters != null) {
                jsApiParameters.TryAddJsApiParameters(pageInfo);

                jsApiParameterIds = new HashSet<string>();

                foreach(var jsParam in jsApiParameters.ParametersData) {
                    jsApiParameterIds.Add(jsParam.Parameter.Name);
                }
            }

            // The tile position i is passed as Index to both load calls.
            for(var i = 0; i < dashboardReport.Layout.AdvancedReportItems.Count; i++) {
                var reportItem = dashboardReport.Layout.AdvancedReportItems[i];

                var report = pageInfo.ReportObjectFactory.LoadFromRepository(reportItem.Report, reportItem.UdfData, true) as Api.Reports.Report;

                // A null entry keeps ReportIds aligned with tile positions when a report is
                // missing or not executable.
                if(report == null || !report.IsExecuteAllowed) {
                    ret.ReportIds.Add(null);
                    
                    continue;
                }

                ret.ReportIds.Add(report.Id);

                // ShowParameters and ShowFilters are OR-accumulated, so one tile reporting true is
                // enough.
                ret.ShowParameters |= LoadParameters(reportItem.ParameterValues, reportItem.ParameterPrompts, ret.Parameters, parameters, new LoadCompositeChildFilterParameterOptions() {
                    Report = report,
                    Name = reportItem.Report,
                    DisplayName = !string.IsNullOrWhiteSpace(reportItem.TitleText) ? reportItem.TitleText : reportItem.Report,
                    Index = i,
                    CompositeReport = dashboardReport,
                });

                ret.ShowFilters |= LoadFilters(pageInfo, reportItem.FilterValues, reportItem.FilterPrompts, ret.Filters, filters, new LoadCompositeChildFilterParameterOptions() {
                    Report = report,
                    Name = reportItem.Report,
                    DisplayName = !string.IsNullOrWhiteSpace(reportItem.TitleText) ? reportItem.TitleText : reportItem.Report,
                    Index = i,
                    CompositeReport = dashboardReport,
                    UdfData = reportItem.UdfData,
                });

                // Prompts are matched under reportItem.Id, the tile's id, not report.Id.
                var prompts = DashboardDesignCtrl.LoadReportPromptingFilters(report.Name, reportItem.UdfData);

                UpdatePromptingFilters(dashboardReport, prompts, reportItem.Id, pageInfo);

                // Runs once per tile, each time over the whole FilterItems list as it stands after
                // that tile's update.
                if(jsApiPromptingFilterValues != null)
                    ModifyPromptingFilters(dashboardReport, jsApiPromptingFilterValues);

                var paramValues = DashboardDesignCtrl.LoadReportPromptingParameters(report.Name, reportItem.UdfData);

                UpdatePromptingParameters(dashboardReport, paramValues, reportItem.Id, pageInfo);
            }

            for(var i = 0; i < dashboardReport.Layout.ExpressViewItems.Count; i++) {
                var expressViewItem = dashboardReport.Layout.ExpressViewItems[i];

                // Express view tiles with a null or empty name are skipped and add no ReportIds
                // entry.
                if(expressViewItem.ReportName == null || expressViewItem.ReportName == string.Empty)
                    continue;

                // Only existence and execute permission are checked here; no parameters or filters
                // are gathered for these tiles.
                var report = pageInfo.ReportObjectFactory.LoadFromRepository(expressViewItem.ReportName, expressViewItem.UdfData, true);

                if(report == null || !report.IsExecuteAllowed) {
                    ret.ReportIds.Add(null);

                    continue;
                }

                ret.ReportIds.Add(report.Id);
            }

            ret.Parameters.Values.AddRange(parameters.Values);
            ret.Filters.Values.AddRange(filters.Values);
            // Built after every tile update so the client model reflects the rewritten filter
            // items and parameter models.
            ret.Report = new Client.ClientDashboardReport(pageInfo, dashboardReport);

            // Parameter models named by the JS API are overwritten with type, prompt text, display
            // data, prompting and value from setup data.
            if(jsApiParameterIds != null) {
                foreach(var parameter in ret.Report.ParameterModels) {
                    if(!jsApiParameterIds.Contains(parameter.Name))
                        continue;

                    var innerParam = pageInfo.SetupData.Parameters.GetParameter(parameter.Name, true);

                    parameter.DataType = (int)innerParam.DataType;
                    parameter.Description = innerParam.PromptText;
                    parameter.DisplayDataType = innerParam.DisplayDataType;
                    parameter.DisplayValue = innerParam.DisplayValue;
                    parameter.Prompting = innerParam.Prompt;
                    parameter.Value = innerParam.Value;
                }
            }

            // UseSystem defers to the system setting; otherwise only Yes gives true.
            if(dashboardReport.Main.PromptAtExecution == Api.DefaultBoolean.UseSystem)
                ret.PromptAtExecution = pageInfo.SetupData.General.IsDashboardPromptAtExecution;
            else
                ret.PromptAtExecution = dashboardReport.Main.PromptAtExecution == Api.DefaultBoolean.Yes;

            // Filters are processed now only when the dashboard will not prompt first.
            if(!ret.PromptAtExecution)
                FilterProcessor.ProcessFilters(pageInfo, ret.Filters, ret.Parameters, ret.Report);

            return ret;
        }

        /// <summary>
        /// Removes this tile's report-level items, keeping them to restore settings, and collects
        /// every dashboard-level item that came from a report as a candidate for sharing.
        /// </summary>
        private static void UpdatePromptingFilters(Api.Composite.Dashboard.DashboardReport dashboardReport, List<Client.ClientFilterValue> filters, int reportId, Api.Common.PageInfo pageInfo) {
            var oldReportFilters = new List<Api.Composite.Dashboard.DashboardFilterItem>();
            var matchedReportFilterIds = new List<int>();
            var oldDashboardFilters = new List<Api.Composite.Dashboard.DashboardFilterItem>();

            var filterItems = dashboardReport.Layout.FilterItems;

            // Iterating backwards lets items be removed without skipping the next one.
            for(var i = filterItems.Count - 1; i >= 0; i--) {
                var filterItem = filterItems[i];

                // Report-level items are tied to a tile through their first ReportTiles entry
                // only.
                if(filterItem.FilterLevel == "Report" && filterItem.ReportTiles[0] == reportId) {
                    oldReportFilters.Add(filterItem);

                    filterItems.Remove(filterItem);
                }
                else if(filterItem.FilterLevel == "Dashboard" && filterItem.IsFromReport) {
                    oldDashboardFilters.Add(filterItem);
                }
            }

            var filterNames = new List<string>();

            // Yes means true, No means false, and any other value falls back to the system
            // setting.
            bool alwaysPompting;

            if(dashboardReport.Main.PromptAtExecution == Api.DefaultBoolean.Yes)
                alwaysPompting = true;
            else if(dashboardReport.Main.PromptAtExecution == Api.DefaultBoolean.No)
                alwaysPompting = false;
            else
                alwaysPompting = pageInfo.SetupData.General.IsDashboardPromptAtExecution;

            foreach(var filter in filters) {
                filterNames.Add(filter.Name);

                // The shared id list lets two filters on one field each match a different old
                // item: with old items on F1 ids 5 and 7, the first new F1 takes 5 and the second
                // takes 7.
                var newReportFilter = GetFilterModel(dashboardReport.CanvasFormat, filter, alwaysPompting, reportId, oldReportFilters, ref matchedReportFilterIds);

                Api.Composite.Dashboard.DashboardFilterItem dashboardFilter = null;

                foreach(var oldDashboardFilter in oldDashboardFilters) {
                    // Only a filter that found no old report-level match can join a dashboard
                    // filter, matched by converting its field id to an alias.
                    if(newReportFilter.FilterLevel == "Dashboard" && Api.Common.Utilities.ConvertIdToAlias(pageInfo, oldDashboardFilter.FieldName) == filter.Name) {
                        dashboardFilter = oldDashboardFilter;

                        // A dashboard filter flagged to pull report settings copies operator,
                        // values and data type once, then clears the flag.
                        if(oldDashboardFilter.PullReportSettings) {
                            dashboardFilter.Operator = newReportFilter.Operator;

                            dashboardFilter.Values = new List<string>();

                            foreach(var val in newReportFilter.Values) {
                                dashboardFilter.Values.Add(val);
                            }

                            dashboardFilter.DataType = newReportFilter.DataType;

                            oldDashboardFilter.PullReportSettings = false;
                        }

                        // The tile is added to a shared filter only if it is not already listed.
                        if(dashboardFilter.ReportTiles.IndexOf(reportId) != -1)
                            break;

                        dashboardFilter.ReportTiles.Add(reportId);

                        break;
                    }
                }

                // Without a shared dashboard filter to join, the new item is appended to the
                // layout.
                if(dashboardFilter == null)
                    dashboardReport.Layout.FilterItems.Add(newReportFilter);
                else
                    newReportFilter = dashboardFilter;
            }

            // A dashboard filter that lists this tile but whose field no longer prompts loses the
            // tile; with tiles [3] it is removed, with [3, 8] it keeps [8].
            foreach(var oldDashboardFilter in oldDashboardFilters) {
                if(oldDashboardFilter.ReportTiles.IndexOf(reportId) != -1 && filterNames.IndexOf(Api.Common.Utilities.ConvertIdToAlias(pageInfo, oldDashboardFilter.FieldName)) == -1) {
                    if(oldDashboardFilter.ReportTiles.Count == 1)
                        dashboardReport.Layout.FilterItems.Remove(oldDashboardFilter);
                    else
                        oldDashboardFilter.ReportTiles.Remove(reportId);
                }
            }
        }

        /// <summary>
        /// promptCount numbers only prompting items in list order (0, 1, 2, ...), and JS API values
        /// are matched by that position.
        /// </summary>
        private static void ModifyPromptingFilters(Api.Composite.Dashboard.DashboardReport dashboardReport, Client.ClientJsApiPromptingFilterValueList jsApiPromptingFilterValues) {
            var promptCount = 0;

            for(var i = 0; i < dashboardReport.Layout.FilterItems.Count; i++) {
                var filterItem = dashboardReport.Layout.FilterItems[i];

                if(!filterItem.Prompting)
                    continue;

                if(jsApiPromptingFilterValues.IsJsApiPromptingFilter(promptCount++))
                    filterItem = jsApiPromptingFilterValues.UpdateFilter(filterItem);
            }

            jsApiPromptingFilterValues.Validate();
        }

        /// <summary>
        /// Same scheme as the filter update, but old report-level models are cloned before removal
        /// and every dashboard-level model is a sharing candidate.
        /// </summary>
        private static void UpdatePromptingParameters(Api.Composite.Dashboard.DashboardReport dashboardReport, List<Client.ClientParameterValue> parameters, int reportId, Api.Common.PageInfo pageInfo) {
            var oldReportParameters = new List<Api.Composite.Dashboard.DashboardParameterModel>();
            var oldDashboardParameters = new List<Api.Composite.Dashboard.DashboardParameterModel>();

            var parameterModels = dashboardReport.ParameterModels;

            for(var i = parameterModels.Count - 1; i >= 0; i--) {
                var parameterModel = parameterModels[i];

                if(parameterModel.ParameterLevel == "Report" && parameterModel.ReportTiles[0] == reportId) {
                    oldReportParameters.Add(Api.Composite.Dashboard.DashboardParameterModel.CloneFromObject(pageInfo, parameterModel));

                    parameterModels.Remove(parameterModel);
                }
                else if(parameterModel.ParameterLevel == "Dashboard") {
                    oldDashboardParameters.Add(parameterModel);
                }
            }

            var parameterNames = new List<string>();
            bool alwaysPompting;

            if(dashboardReport.Main.PromptAtExecution == Api.DefaultBoolean.Yes)
                alwaysPompting = true;
            else if(dashboardReport.Main.PromptAtExecution == Api.DefaultBoolean.No)
                alwaysPompting = false;
            else
                alwaysPompting = pageInfo.SetupData.General.IsDashboardPromptAtExecution;

            foreach(var parameter in parameters) {
                parameterNames.Add(parameter.Name);

                var newReportParameter = GetParameterModel(parameter, alwaysPompting, reportId, oldReportParameters);

                Api.Composite.Dashboard.DashboardParameterModel dashboardParameter = null;

                foreach(var oldDashboardParameter in oldDashboardParameters) {
                    // Matched by plain name; ShowDropdown is refreshed from the tile's parameter
                    // on every match.
                    if(newReportParameter.ParameterLevel == "Dashboard" && oldDashboardParameter.Name == parameter.Name) {
                        dashboardParameter = oldDashboardParameter;
                        dashboardParameter.ShowDropdown = newReportParameter.ShowDropdown;

                        if(dashboardParameter.ReportTiles.IndexOf(reportId) != -1)
                            break;

                        dashboardParameter.ReportTiles.Add(reportId);

                        break;
                    }
                }

                if(dashboardParameter == null)
                    dashboardReport.ParameterModels.Add(newReportParameter);
                else
                    newReportParameter = dashboardParameter;
            }

            // Same detach rule as for filters: the last tile removes the model, otherwise only
            // this tile is dropped.
            foreach(var oldDashboardParameter in oldDashboardParameters) {
                if(oldDashboardParameter.ReportTiles.IndexOf(reportId) != -1 && parameterNames.IndexOf(oldDashboardParameter.Name) == -1) {
                    if(oldDashboardParameter.ReportTiles.Count == 1)
                        dashboardReport.ParameterModels.Remove(oldDashboardParameter);
                    else
                        oldDashboardParameter.ReportTiles.Remove(reportId);
                }
            }
        }

        /// <summary>
        /// Starts from a prompting-as-configured, dashboard-level item for this tile, then, if an
        /// unmatched old report-level item has the same field, turns it report-level and restores
        /// its settings.
        /// </summary>
        private static Api.Composite.Dashboard.DashboardFilterItem GetFilterModel(Api.Composite.Dashboard.DashboardCanvasFormat canvasFormat, Client.ClientFilterValue filter, bool shouldPrompt, int reportId, List<Api.Composite.Dashboard.DashboardFilterItem> oldReportFilters, ref List<int> matchedReportFilterIds) {
            var format = new Api.Composite.Dashboard.DashboardTileFormat(canvasFormat, filter.Name);

            var pageInfo = Api.Common.SessionVar.GetPageInfo(true);

            var ret = new Api.Composite.Dashboard.DashboardFilterItem();

            ret.Format = format;
            // The alias is converted to an id so it compares with the stored FieldName of old
            // items.
            ret.FieldName = Api.Common.Utilities.ConvertAliasToId(pageInfo, filter.Name);
            ret.Operator = (int) ClientHelper.StringToFilterOperator(filter.Operator);

            foreach(var val in filter.Values) {
                ret.Values.Add(val);
            }

            ret.FilterLevel = "Dashboard";
            ret.Prompting = shouldPrompt;
            ret.Interactive = false;
            ret.WithOperator = filter.CanModifyOperator;
            ret.DataType = filter.DataType;
            ret.ReportTiles.Add(reportId);
            ret.IsFromReport = true;
            ret.ReportFilterIndex = filter.ReportFilterIndex;
            ret.HasReportLevelParameter = filter.HasReportLevelParameter;

            foreach(var oldFilter in oldReportFilters) {
                if(oldFilter.FieldName == ret.FieldName && matchedReportFilterIds.IndexOf(oldFilter.Id) == -1) {
                    // With PullReportSettings set, the fresh operator and values are kept and the
                    // flag is cleared; otherwise the old operator and values win.
                    if(oldFilter.PullReportSettings) {
                        oldFilter.PullReportSettings = false;
                    }
                    else {
                        ret.Operator = oldFilter.Operator;

                        ret.Values = new List<string>();

                        foreach(var val in oldFilter.Values) {
                            ret.Values.Add(val);
                        }
                    }

                    ret.Prompting = oldFilter.Prompting;
                    ret.Interactive = oldFilter.Interactive;
                    ret.WithOperator = oldFilter.WithOperator;

                    // An old data type of -1 leaves the fresh data type in place.
                    if(oldFilter.DataType != -1)
                        ret.DataType = oldFilter.DataType;

                    ret.FilterLevel = "Report";
                    ret.FilterTitle = oldFilter.FilterTitle;
                    ret.Break = oldFilter.Break;

                    matchedReportFilterIds.Add(oldFilter.Id);

                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Unlike filters there is no matched-id tracking and the loop never breaks, so the last
        /// old parameter with the same name supplies the carried-over settings.
        /// </summary>
        public static Api.Composite.Dashboard.DashboardParameterModel GetParameterModel(Client.ClientParameterValue parameter, bool shouldPrompt, int reportId, List<Api.Composite.Dashboard.DashboardParameterModel> oldReportParameters) {
            var ret = new Api.Composite.Dashboard.DashboardParameterModel();

            ret.Name = parameter.Name;
            ret.Interactive = true;
            ret.Prompting = shouldPrompt;
            ret.ParameterLevel = "Dashboard";
            ret.Description = parameter.Description;
            ret.ReportTiles.Add(reportId);
            ret.ShowDropdown = parameter.ShowDropdown;
            ret.DisplayValue = parameter.DisplayValue;
            ret.DisplayDataType = parameter.DisplayDataType;
            ret.DataType = parameter.DataType;
            ret.Value = parameter.Value;
            ret.IsReportLevelParameter = parameter.IsReportLevelParameter;
            ret.HasDefaultValue = parameter.HasDefaultValue;

            foreach(var oldParam in oldReportParameters) {
                if(oldParam.Name == ret.Name) {
                    ret.Prompting = oldParam.Prompting;
                    ret.Description = oldParam.Description;
                    ret.Interactive = oldParam.Interactive;
                    ret.DisplayValue = oldParam.DisplayValue;
                    ret.ParameterLevel = "Report";
                    ret.Value = oldParam.Value;
                }
            }

            return ret;
        }
    }
}
