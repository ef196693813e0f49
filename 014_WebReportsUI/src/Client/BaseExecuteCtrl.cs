/*
 * Runs a report for display or export through AJAX callbacks that share one session-held PageInfo.
 * Each callback builds or loads a report object and then calls GetResponseContent. That method
 * chooses a concrete execute control by report type and export format, initializes it, and checks
 * access, validation errors and HTML permission. It then hands the JavaScript API inputs to the
 * control before calling its LoadForExecute, renders the control and packs the start parameters
 * into the response. LoadCallback resolves a default export type first, then forwards to
 * ExpressViewCallback or LoadEditCallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.ExpressView;
using WebReports.Api;
using WebReports.UI.Controls;
using WebReports.UI.Callbacks;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Composite.Chained;
using WebReports.Ajax;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebReports.UI.Client {
    /// <summary>
    /// Base for the execute controls that GetResponseContent loads by name: DashboardExecuteCtrl,
    /// ChainedExecuteCtrl and ExecuteCtrl; each must supply LoadForExecute.
    /// </summary>
    public abstract class BaseExecuteCtrl : BaseCtrl {

        #region Public Properties
        /// <summary>
        /// Set by Initialize; the report (or chained report taken from a dashboard) that the
        /// control will execute.
        /// </summary>
        public WebReports.Api.Reports.ReportObject ReportObj {protected get; set;}
        /// <summary>
        /// Lower-case format name such as "html", "pdf", "excel", "rtf" or "csv", as compared
        /// throughout GetResponseContent.
        /// </summary>
        public string ExportType {protected get; set;}
        #endregion

        #region Public Methods
        /// <summary>
        /// Must run before LoadForExecute, because it stores the report, export type and
        /// user-defined data the control reads; base initialization with pageInfo comes first.
        /// </summary>
        public void Initialize(PageInfo pageInfo, WebReports.Api.Reports.ReportObject reportObj, string exportType, string udfData)
        {
            Initialize(pageInfo);
            ReportObj = reportObj;
            ExportType = exportType;
            this.UdfData = udfData;
            // A null export type falls back to the report's own execution export type, converted
            // to its text form by Utilities.
            if (ExportType == null) {
                ExportType = Utilities.GetExportTypeText(ReportObj.ExecExportType);
            }
        }

        #endregion

        #region Private Callback Methods
        [AjaxMethod(sessionStateRequirement = AjaxSessionStateRequirement.Required)]
        public static ResponseContent ChainedLoadCallback(string reportName, string exportType, bool isApi, bool validate, ClientChainedReport chainedReport, string udfData) {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            pageInfo.FunctionMode = FunctionMode.RunReport;
            WebReports.Api.Reports.ReportObject reportObj;
            // Either condition failing (save-on-execute on, or no client definition) means the
            // repository or API copy named by reportName is loaded.
            if ((!(pageInfo.SetupData.General.IsSaveOnExecute)) && (chainedReport != null)) {
                reportObj = chainedReport.Save(pageInfo);
                if (validate) {
                    reportObj.Validate(false);
                }
            } else {
                reportObj = GetReportObject(reportName, pageInfo, isApi, validate, udfData);
            }
            return GetResponseContent(reportObj, pageInfo, exportType, reportName, udfData);
        }

        [AjaxMethod(sessionStateRequirement = AjaxSessionStateRequirement.Required)]
        public static ResponseContent DashboardAsChainedLoadCallback(string reportName, string exportType, bool isApi, bool validate, ClientDashboardReport dashboardReport, string udfData) {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            pageInfo.FunctionMode = FunctionMode.RunReport;

            WebReports.Api.Reports.ReportObject reportObj;
            if ((!(pageInfo.SetupData.General.IsSaveOnExecute)) && (dashboardReport != null)) {
                reportObj = dashboardReport.Save(pageInfo).ChainedReport;
            } else {
                var dashboard = GetReportObject(reportName, pageInfo, isApi, validate, udfData) as DashboardReport;
                reportObj = dashboard.ChainedReport;
            }
            return GetResponseContent(reportObj, pageInfo, exportType, reportName, udfData);
        }

        /// <summary>
        /// Runs an Express report from a client definition or by name, following the same
        /// save-on-execute rule as the chained callback.
        /// </summary>
        [AjaxMethod(sessionStateRequirement = AjaxSessionStateRequirement.Required)]
        public static ResponseContent ExpressLoadCallback(string reportName, string exportType, bool isApi, bool validate, ClientExpressReport expressReport, string udfData) {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            pageInfo.FunctionMode = FunctionMode.RunReport;
            WebReports.Api.Reports.ReportObject reportObj;
            if ((!(pageInfo.SetupData.General.IsSaveOnExecute)) && (expressReport != null))
            {
                // An empty Advanced report is created in the factory first so that
                // expressReport.Save has a target; the result is then read back from
                // pageInfo.Report, joins are built, and the type is set to Express afterwards.
                pageInfo.ReportObjectFactory.Create(WebReports.Api.Common.wrReportType.Advanced, false);
                expressReport.Save(pageInfo);
                reportObj = pageInfo.Report;
                ((Report)reportObj).CreateJoins();
                pageInfo.Report.ReportType = WebReports.Api.Common.wrReportType.Express;
            } else {
                reportObj = GetReportObject(reportName, pageInfo, isApi, validate);
            }
            return GetResponseContent(reportObj, pageInfo, exportType, reportName, udfData);
        }


        /// <summary>
        /// Converts an ExpressView into an Advanced report for running or exporting; the view comes
        /// from the client definition when given, otherwise it is loaded by name, and the optional
        /// dashboard filters and JS API filters and parameters are carried along.
        /// </summary>
        [AjaxMethod(sessionStateRequirement = AjaxSessionStateRequirement.Required)]
        public static ResponseContent ExpressViewCallback(
            string reportName,
            string exportType,
            bool isApi,
            bool validate,
            ClientExpressView clientExpressView,
            string udfData,
            WebReports.Api.ExpressView.ExpressViewAdjustments adjustments,
            bool exportFromDashboard = false,
            ClientJsApiExecuteReportFiltersList jsApiNewFilters = null,
            ClientJsApiExecuteReportParameterList jsApiParameters = null,
            List<ClientSerializableFilter> dashboardVisualizationFilters = null
        ) {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            pageInfo.FunctionMode = FunctionMode.RunReport;

            WebReports.Api.Reports.ReportObject reportObj;
            // Filled by jsApiNewFilters with entity names and passed to the converter, so it stays
            // empty when no JS API filters are sent.
            List<String> jsApiEntitiesNames = new List<string>();
            if(jsApiNewFilters != null)
                jsApiNewFilters.GetEntitiesNames(pageInfo, jsApiEntitiesNames);

            if (clientExpressView != null) {
                var expressView = new ExpressView(pageInfo);
                clientExpressView.Save(pageInfo, expressView);
                // Groups are flattened only for spreadsheet-style output: with the setting on,
                // "excel" gives true and "pdf" gives false.
                bool flattenGroups = expressView.ExportSettings.FlattenGroupsInExcelAndCsv && (exportType == "excel" || exportType == "csv");
                bool useGroupColors = expressView.ExportSettings.UseGroupColors;
                // For Excel or CSV, group colors are dropped when groups are flattened or cell
                // styling is off; e.g. UseGroupColors true, StyleCellsInExcel false, exportType
                // "csv" leaves useGroupColors false, while "pdf" keeps it true.
                if (exportType == "excel" || exportType == "csv")
                {
                    if (expressView.ExportSettings.FlattenGroupsInExcelAndCsv || !expressView.ExportSettings.StyleCellsInExcel)
                        useGroupColors = false;
                }

                // Column widths are adjusted for the target format before conversion so the
                // converted report picks them up.
                ExpressView.ScaleColumnWidthsForExport(exportType, expressView);
                string expressViewName = expressView.Name;  // restore this later
                var dashboardVisualizationFilterObjects = new List<SerializableFilter>();
                // Each client filter is written into a new SerializableFilter; a null list gives
                // an empty list rather than null.
                if (dashboardVisualizationFilters != null) {
                    foreach (var filter in dashboardVisualizationFilters)
                    {
                        var savedFilter = new SerializableFilter();
                        dashboardVisualizationFilterObjects.Add(savedFilter);
                        filter.Save(savedFilter);
                    }
                }
                // Blank-row padding is the inverse of flattening, so flattened spreadsheets get no
                // spacer rows between sections.
                reportObj = ExpressViewConverter.ConvertToAdvancedReport(pageInfo, expressView, new ExpressViewConverterOptions()
                {
                    IncludeAllAggTypes = false,
                    IncludePageHeader = true,
                    IncludeTotalsText = true,
                    FlattenGroups = flattenGroups,
                    IncludeColumnHeaderText = true,
                    PadSectionsWithBlankRows = !flattenGroups,
                    UseGroupColors = useGroupColors,
                    Adjustments = adjustments,
                    ExportAsDashboardVisualization = exportFromDashboard,
                    DashboardVisualizationFilters = dashboardVisualizationFilterObjects,
                    JsApiEntitiesNames = jsApiEntitiesNames
                });
                pageInfo.LoadLanguageDict();
                // An unsaved view (empty name) takes the requested reportName, or the localized
                // unsaved title when that is empty too; the language dictionary is loaded just
                // before so the lookup can succeed.
                if (expressViewName == "") {
                    reportObj.Name = reportName == "" ? pageInfo.LanguageDict.GetInfo("ExpressViewUnsavedExpressViewTitle").Html : reportName;
                } else {
                    reportObj.Name = expressViewName;
                }
            } else {
                // A loaded view is converted only when it has no validation errors; otherwise the
                // unconverted object goes on and GetResponseContent rejects it with
                // ReportErrorsExecuteMsg.
                reportObj = GetReportObject(reportName, pageInfo, isApi, validate);
                if (reportObj.ValidationErrors.Count == 0) {
                    bool flattenGroups = ((ExpressView)reportObj).ExportSettings.FlattenGroupsInExcelAndCsv &&
                            (exportType == "excel" || exportType == "csv");
                    bool useGroupColors = ((ExpressView)reportObj).ExportSettings.UseGroupColors;
                    if (exportType == "excel" || exportType == "csv")
                    {
                        if (((ExpressView)reportObj).ExportSettings.FlattenGroupsInExcelAndCsv || !((ExpressView)reportObj).ExportSettings.StyleCellsInExcel)
                            useGroupColors = false;
                    }

                    ExpressView.ScaleColumnWidthsForExport(exportType, ((ExpressView)reportObj));
                    string expressViewName = reportObj.Name;  // restore this later
                    reportObj = ExpressViewConverter.ConvertToAdvancedReport(pageInfo, ((ExpressView)reportObj),
                        new ExpressViewConverterOptions() {
                            IncludeAllAggTypes = false,
                            IncludePageHeader = true,
                            IncludeTotalsText = true,
                            FlattenGroups = flattenGroups,
                            IncludeColumnHeaderText = true,
                            PadSectionsWithBlankRows = !flattenGroups,
                            UseGroupColors = useGroupColors,
                            Adjustments = adjustments,
                            JsApiEntitiesNames = jsApiEntitiesNames
                        });
                    reportObj.Name = expressViewName;
                }
            }
            reportObj.TransformedExpressView = true;  // used to mark this as a converted express for session caching of fetched data
            pageInfo.ReportObjectFactory.Active = reportObj;  // the viewer reads the converted report as the session's one
            (reportObj as Report)?.ReportExecuteInit();
            // The JS API filters and parameters go to the control, while prompting filter values
            // are passed as null on this path.
            return GetResponseContent(reportObj, pageInfo, exportType, reportName, udfData,null, jsApiNewFilters, jsApiParameters);

        }

        #endregion

        #region Loading Report

        /// <summary>
        /// The fields in this group are set on the control instance by Initialize or
        /// GetResponseContent before LoadForExecute, which reads them.
        /// </summary>
        protected string UdfData;
        protected ClientJsApiPromptingFilterValueList jsApiPromptingFilterValues = null;
        protected ClientJsApiExecuteReportParameterList jsApiParameters = null;
        protected ClientJsApiExecuteReportFiltersList jsApiNewFilters = null;
        protected List<ClientReportLevelParameter> reportLevelParameters = null;

        /// <summary>
        /// Called once by GetResponseContent after Initialize and after the JS API fields are set;
        /// returns the parameters the client uses to begin execution.
        /// </summary>
        protected abstract StartExecuteParams LoadForExecute();

        [AjaxMethod(sessionStateRequirement = AjaxSessionStateRequirement.Required)]
        public static ResponseContent LoadCallback(string reportName, string exportType, bool isApi, bool validate, string udfData, ClientJsApiPromptingFilterValueList jsApiPromptingFilterValues = null,
            ClientJsApiExecuteReportFiltersList jsApiNewFilters = null, ClientJsApiExecuteReportParameterList jsApiParameters = null)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            using (var perfLog = new PerfLog("BaseExecuteCtrl.LoadCallback", pageInfo, PerfLog.Level.High)) {
                // Load the report once just to check for Express, Dashboard and to figure out export types
                WebReports.Api.Reports.ReportObject reportObj;
                // This preliminary load only serves type and export decisions; the delegated
                // callbacks load the report again themselves.
                if (isApi) {
                    reportObj = pageInfo.ReportObjectFactory.LoadFromApi(false, false);
                } else {
                    reportObj = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, udfData, true);
                }
                if (reportObj == null)
                    throw new WrUserMessage("ReportNotFoundMsg", reportName);
                // A null or "default" request uses the report's export type, or for a report set
                // to Default, "html" for dashboards and the site default output type otherwise.
                if ((exportType == null) || (exportType.ToLower() == "default")) {
                    // If no export type specified, use the default
                    if (reportObj.ExportType == wrExportType.Default) {
                        if (reportObj.ReportType == wrReportType.Dashboard) {
                            exportType = "html";
                        } else {
                            exportType = pageInfo.SetupData.General.DefaultOutputType.ToString().ToLower();
                        }
                    } else {
                        exportType = reportObj.ExportType.ToString().ToLower();
                    }

                    // The fallback chain runs excel, pdf, rtf, csv, html, each step taken when the
                    // report or the site disallows the current type; e.g. a default of excel with
                    // excel and pdf blocked ends at "rtf".
                    if (exportType == "excel") {
                        if ((!reportObj.AllowOutputExcel) || (!pageInfo.SetupData.General.AllowExcelOutput)) {
                            exportType = "pdf";
                        }
                    }
                    if (exportType == "pdf") {
                        if ((!reportObj.AllowOutputPdf) || (!pageInfo.SetupData.General.AllowPdfOutput)) {
                            exportType = "rtf";
                        }
                    }
                    if (exportType == "rtf") {
                        if ((!reportObj.AllowOutputRtf) || (!pageInfo.SetupData.General.AllowRtfOutput)) {
                            exportType = "csv";
                        }
                    }
                    if (exportType == "csv") {
                        if ((!reportObj.AllowOutputCsv) || (!pageInfo.SetupData.General.AllowCsvOutput)) {
                            exportType = "html";
                        }
                    }
                    // HTML is the last fallback, so when the site forbids it too no format is
                    // left.
                    if ((exportType == "html") && (!pageInfo.SetupData.General.AllowHtmlOutput)) {
                        throw new Exception("Report has no possible export types");
                    }
                }
                // ExpressViews are routed to conversion, with no client definition, dashboard
                // filters or adjustments.
                if (reportObj.ReportType == wrReportType.ExpressView) {
                    return ExpressViewCallback(reportName, exportType, isApi, validate, null, udfData, null, false, jsApiNewFilters, jsApiParameters);
                }
                List<ClientReportLevelParameter> reportLevelParameters = null;
                // Only Advanced reports carry report-level parameters; they are copied into client
                // form so LoadEditCallback can pass them on to the start parameters.
                if (reportObj.ReportType == wrReportType.Advanced) {
                    reportLevelParameters = new List<ClientReportLevelParameter>();
                    foreach (var parameter in ((Report)reportObj).Parameters) {
                        reportLevelParameters.Add(new ClientReportLevelParameter(parameter.Id, (int)parameter.DataType, parameter.Value, parameter.Prompt, parameter.PromptText, parameter.IsHidden));
                    }
                }
                // reportData is null here, so LoadEditCallback takes its load-by-name branch
                // rather than rebuilding from client data.
                return LoadEditCallback(reportName, exportType, isApi, validate, null, null, null, udfData, false, jsApiPromptingFilterValues, jsApiNewFilters, jsApiParameters, reportLevelParameters);
            }
        }

        [AjaxMethod(sessionStateRequirement = AjaxSessionStateRequirement.Required)]
        public static ResponseContent LoadEditCallback(string reportName, string exportType, bool isApi, bool validate, string html, string reportData, object[] widgetParcels, string udfData, bool isShowSql = false,
            ClientJsApiPromptingFilterValueList jsApiPromptingFilterValues = null, ClientJsApiExecuteReportFiltersList jsApiNewFilters = null, ClientJsApiExecuteReportParameterList jsApiParameters = null,
            List<ClientReportLevelParameter> reportLevelParameters = null
        ) {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            pageInfo.FunctionMode = FunctionMode.RunReport;

            WebReports.Api.Reports.ReportObject reportObj;

            // Show-SQL requests always use the client data when present, even when the setup saves
            // on execute.
            if ((!(pageInfo.SetupData.General.IsSaveOnExecute) || isShowSql) && (reportData != null)) {
                reportObj = pageInfo.ReportObjectFactory.LoadFromData(reportData);

                // Client report-level parameters fully replace the report's parameter collection
                // rather than merging into it.
                if (reportObj.ReportType == wrReportType.Advanced && reportLevelParameters != null) {
                    ReportLevelParameterCollection parameters = new ReportLevelParameterCollection();
                    foreach (var reportLevelParameter in reportLevelParameters) {
                        parameters.Add(reportLevelParameter.Save());
                    }
                    ((Report)reportObj).Parameters = parameters;
                }

                // widgetParcels is read whenever reportData is given, and each element is cast to
                // a JSON string for parsing.
                WebReports.Api.Widgets.WidgetParcel[] parcels = new WebReports.Api.Widgets.WidgetParcel[widgetParcels.Length];
                for (int i = 0; i < widgetParcels.Length; i++) {
                    parcels[i] = WebReports.Api.Widgets.Widget.LoadWidgetParcelFromJson(pageInfo, (string) widgetParcels[i]);
                }
                ((Report)reportObj).Widgets = WebReports.Api.Widgets.ReportWidgetCollection.LoadFromParcels(parcels, pageInfo);

                // The designer's HTML layout is applied to the rebuilt report before the optional
                // validation.
                new Design(pageInfo).SaveReportData((Report) reportObj, html, false, true);
                if (validate) {
                    reportObj.Validate(false);
                }
            } else {
                reportObj = GetReportObject(reportName, pageInfo, isApi, validate, udfData);
            }

            // A null type falls back to the report's execution export type in lower case, matching
            // the strings GetResponseContent compares against.
            if (exportType == null) {
                exportType = reportObj.ExecExportType.ToString().ToLower();  
            }
           
            (reportObj as Report)?.ReportExecuteInit();
            return GetResponseContent(reportObj, pageInfo, exportType, reportName, udfData, jsApiPromptingFilterValues, jsApiNewFilters, jsApiParameters, reportLevelParameters);
        }

        /// <summary>
        /// Picks the API or repository loader; the optional user-defined data goes only to the
        /// repository load.
        /// </summary>
        protected static WebReports.Api.Reports.ReportObject GetReportObject(string reportName, PageInfo pageInfo, bool isApi, bool validate, string udfData = null) {
            if (isApi) {
                return pageInfo.ReportObjectFactory.LoadFromApi(reportName, validate);
            } else {
                return pageInfo.ReportObjectFactory.LoadFromRepository(reportName, validate, udfData);
            }
        }

        /// <summary>
        /// Data returned by LoadForExecute and sent to the client as response.Data; ReportType
        /// holds lower-case names like "dashboard" or "advanced".
        /// </summary>
        public class StartExecuteParams
        {
            public string ReportName;
            public string ReportType;
            public string ExportType;
            public bool ShowParameters;
            public bool ShowFilters;
            public bool HasOnOkFiltersDialogEvent;
            public bool HasOnOkParametersDialogEvent;
            public ClientParameterValueList Parameters = new ClientParameterValueList();
            public ClientFilterValueList Filters = new ClientFilterValueList();
            public string UdfData;
        }


        /// <summary>
        /// Shared final step of every callback: selects the execute control, applies permission and
        /// validation checks, prepares the control and builds the response.
        /// </summary>
        protected static ResponseContent GetResponseContent(WebReports.Api.Reports.ReportObject reportObj, PageInfo pageInfo, string exportType, string reportName, string udfData,
            ClientJsApiPromptingFilterValueList jsApiPromptingFilterValues = null, ClientJsApiExecuteReportFiltersList jsApiNewFilters = null, ClientJsApiExecuteReportParameterList jsApiParameters = null,
            List<ClientReportLevelParameter> reportLevelParameters = null)
        {

            BaseExecuteCtrl ctrl;
            ResponseContent response;

            ControlLoader loader = new ControlLoader(pageInfo);

            if (reportObj == null) {
                throw new WrUserMessage("ReportNotFoundMsg", reportName);
            }

            // Dashboards use the dashboard control only for interactive HTML; any other format
            // runs their chained report through the chained control.
            if (reportObj.ReportType == wrReportType.Dashboard) {
                if (exportType.ToLower() == "html") {
                    ctrl = (BaseExecuteCtrl)loader.LoadControl("DashboardExecuteCtrl");
                } else {
                    ctrl = (BaseExecuteCtrl)loader.LoadControl("ChainedExecuteCtrl");
                    reportObj = ((DashboardReport) reportObj).ChainedReport;
                }
            } else if (reportObj.ReportType == wrReportType.Chained) {
                ctrl = (BaseExecuteCtrl)loader.LoadControl("ChainedExecuteCtrl");
            } else {
                ctrl = (BaseExecuteCtrl)loader.LoadControl("ExecuteCtrl");
            }

            // Initialize runs before the checks below, with the possibly replaced report object.
            ctrl.Initialize(pageInfo, reportObj, exportType, udfData);

            // Execute permission and validation errors are checked on every path, so any callback
            // that skips validation still cannot run a report that already has errors.
            if (!reportObj.IsExecuteAllowed) {
                throw new WrUserMessage("ReportAccessDeniedMsg");
            }
            if (reportObj.ValidationErrors.Count > 0) {
                throw new WrUserMessage("ReportErrorsExecuteMsg");
            }

            // HTML needs both the report's and the site's permission; other formats are not
            // rechecked here.
            if (exportType == "html") {
                if ((!reportObj.AllowOutputHtml) || (!pageInfo.SetupData.General.AllowHtmlOutput)) {
                    throw new WrUserMessage("ReportHtmlNotAllowed", reportName);
                }
            }

            StartExecuteParams start;

            // Only widget types present in the report get their scripts registered, by scanning
            // every factory name and matching its widget type.
            if (exportType == "html") {
                // Register any required widget scripts on the page.
                HashSet<Type> widgetTypes = reportObj.ContainsWidgetTypes();
                foreach (string key in WebReports.Api.Widgets.WidgetFactory.WidgetNames) {
                    WebReports.Api.Widgets.WidgetFactory wf = WebReports.Api.Widgets.WidgetFactory.GetInstance(key);
                    if (widgetTypes.Contains(wf.WidgetType)) {
                        UIUtilities.RegisterWidgetJavascriptResource(ctrl, key, pageInfo);
                    }
                }
            }
            // These must be set before LoadForExecute, which reads them from the control instance.
            ctrl.jsApiPromptingFilterValues = jsApiPromptingFilterValues;
            ctrl.jsApiNewFilters = jsApiNewFilters;
            ctrl.jsApiParameters = jsApiParameters;
            start = ctrl.LoadForExecute();
            
            // Advanced reports always get ExecuteCtrl, so the start parameters are its
            // StartReportExecuteParams and can hold report-level parameters.
            if (reportObj.ReportType == wrReportType.Advanced) {
                ((ExecuteCtrl.StartReportExecuteParams)start).reportLevelParameters = reportLevelParameters;
            }

            // Rendering comes after LoadForExecute so the rendered output reflects the control's
            // prepared state.
            response = loader.Render();
            response.LanguageData.Html = UIUtilities.ConvertTextToHtml(reportObj.BaseName);
            response.LanguageData.Tooltip = reportName;

            // Each known format sets its selected-tab image; any other string leaves ImageName
            // unset.
            switch (exportType) {
                case "html":
                    response.ImageName = "TabInteractiveSelected.png";
                    break;
                case "pdf":
                    response.ImageName = "TabPDFSelected.png";
                    break;
                case "excel":
                    response.ImageName = "TabExcelSelected.png";
                    break;
                case "rtf":
                    response.ImageName = "TabRTFSelected.png";
                    break;
                case "csv":
                    response.ImageName = "TabCSVSelected.png";
                    break;
            }

            // Non-dashboard reports hide the filter window when they have no filter values, but an
            // Advanced report can force it back on through ShouldAlwaysShowFilterWindow.
            if (start.ReportType != "dashboard" && start.Filters.Values.Count == 0) {
                start.ShowFilters = false;
            }
            if (start.ReportType == "advanced" && ExecuteCtrl.ShouldAlwaysShowFilterWindow(pageInfo, (Report)reportObj, ExecuteCtrl.GetFilterExecutionWindowType(pageInfo, (Report)reportObj))) {
                start.ShowFilters = true;
            }
            // Parameters are hidden only for Advanced reports with no parameter values.
            if (start.ReportType == "advanced" && start.Parameters.Values.Count == 0) {
                start.ShowParameters = false;
            }

            response.Data = start;
            return response;
        }
        #endregion
    }

}
