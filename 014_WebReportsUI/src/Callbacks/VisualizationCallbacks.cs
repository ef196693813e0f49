/*
 * Handles the visualization editor's Ajax calls by loading the session's PageInfo, turning a
 * client suggestion or visualization into a Report through Suggestion.CreateReport, and then
 * previewing, executing, reading back or saving it. A live widget takes two round trips:
 * GetWidgetExecutionCallback starts an asynchronous HTML run and returns a WidgetExecutionInfo,
 * and the client passes that same object to GetWidgetFromExecutionCallback to get the widget
 * parcel. Tabular widgets share GetTabularReportWidgetParcel for both sample and executed data,
 * while other widget types take their parcel from the widget or from the execution's custom data.
 * Where a WrVisualizationNonCriticalException is caught during report creation, it goes back to
 * the client as an ErrorId.
 */
using System;
using System.Collections.Generic;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Export;
using WebReports.Api.Execute;
using WebReports.Api.Reports;
using WebReports.Api.TabularReports;
using WebReports.Api.Visualization;
using WebReports.Api.Widgets;
using WebReports.UI.Client;
using WebReports.UI.Controls;

namespace WebReports.UI.Callbacks
{
    /// <summary>
    /// Static Ajax endpoints with no state of their own; all context comes from the per-session
    /// PageInfo.
    /// </summary>
    public class VisualizationCallbacks
    {
        #region Public Methods

        [AjaxMethod()]
        public static WidgetExecutionInfo GetWidgetExecutionCallback(ClientSuggestion clientSuggestion, string fullReportName, ClientDashboardExternalFilters externalFilters, string parentId)
        {
            // Variable Initialization
            PageInfo pageInfo = SessionVar.GetPageInfo();
            // The function mode is set on the session's PageInfo before the Suggestion is
            // constructed from it.
            pageInfo.FunctionMode = FunctionMode.Suggestion;
            pageInfo.LoadLanguageDict();
            Suggestion suggestion = new Suggestion(pageInfo);
            // Copies the client's choices into the server-side Suggestion; the report below is
            // built from this filled object.
            clientSuggestion.Save(pageInfo, suggestion);

            // Create the report (Does not save)
            Report report;
            try
            {
                // The true argument is the same flag that GetSampleWidgetInfoCallback passes on as
                // preserveWidgetParcel.
                report = Suggestion.CreateReport(pageInfo, suggestion, true);
            }
            catch (WrVisualizationNonCriticalException ex)
            {
                // Only ErrorId is set and ExecutionId stays null, so the client has to check
                // ErrorId before calling GetWidgetFromExecutionCallback.
                return new WidgetExecutionInfo
                {
                    ErrorId = ex.Message
                };
            }

            // Turn off PDF and Setup sheets.
            report.SimulatePdf = false;
            report.IncludeSetupInfo = "No";
            // Example: fullReportName "Sales" gives "Sales (Visualization Item)", while null or
            // empty gives the fixed default name.
            if (!string.IsNullOrEmpty(fullReportName))
                report.Name = fullReportName + " (Visualization Item)";
            else
                report.Name = "New Report Visualization Item";
            var executionId = Guid.Empty;

            // Filters
            if (externalFilters != null)
                foreach (var clientExternalFilter in externalFilters.Filters)
                    if (!string.IsNullOrWhiteSpace(clientExternalFilter.Text))
                    {
                        // Only filters with non-blank text are applied; blank ones are skipped.
                        var dashboardFilter = clientExternalFilter.Save(pageInfo);
                        // The id is passed through Guid, which puts it in standard form and throws
                        // if the client id is not a valid GUID.
                        dashboardFilter.Id = new Guid(clientExternalFilter.Id).ToString();
                        report.DynamicFilters.Add(dashboardFilter);
                    }
            // Records the owning dashboard item on the report before it is executed and serialized
            // for the client.
            report.ParentId = parentId;
            report.ParentReportType = wrParentReportType.Dashboard;

            // Execute
            var executeReport = new ExecuteReport(pageInfo, report, wrExportType.FHTM, null, report.Filters);
            // Returns without waiting for the run; this id is what GetWidgetFromExecutionCallback
            // later uses to find the execution.
            executionId = ExecutionManager.ExecuteAsync(pageInfo, executeReport);
            // Return to client.
            return new WidgetExecutionInfo
            {
                ExecutionId = executionId.ToString(),
                ReportData =  report.GetClientSideData(true),
                Joins = ClientReportJoinCollection.Load(report.Joins),
                WidgetType = suggestion.WidgetType.ToString(),
                ErrorId = null
            };
        }

        /// <summary>
        /// Builds a tabular widget parcel in one of two modes: with useSampleData true it embeds
        /// the report so sample rows can be shown, and with false it attaches serialized
        /// DashboardExecuteParams for the execution named in executionInfo. executionInfo is read
        /// only in the false branch, so it may be null in sample mode. numPages is copied onto the
        /// data parcel unchanged.
        /// </summary>
        static WidgetParcel GetTabularReportWidgetParcel(PageInfo pageInfo, Report report, WidgetExecutionInfo executionInfo, bool useSampleData,
            int numPages)
        {
            var sessionInfo = new SessionInfo(pageInfo);

            var tabular = new TabularReport(sessionInfo)
            {
                Report = report
            };
            var exportType = wrExportType.FHTM;
            // The report is passed as the second argument only in sample mode.
            var tmp = tabular.GetWidgetParcel(useSampleData, useSampleData ? report : null);
            // The cast expects the tabular widget's data to be a TabularReportWidgetDataParcel;
            // any other type throws InvalidCastException.
            var data = (TabularReportWidgetDataParcel)tmp.data;
            if (!useSampleData)
                data.ExecuteParams = Json.Serialize(new Execute.DashboardExecuteParams(pageInfo, report, exportType, new Guid(executionInfo.ExecutionId)));
            else
            {
                data.ExecuteParams = null;
                // ClientAdvancedReport.Load reads the session's active report: the new one meanwhile (a dashboard's session has no report)
                var active = pageInfo.ReportObjectFactory.Active;
                pageInfo.ReportObjectFactory.Active = report;
                data.Report = ClientAdvancedReport.Load(pageInfo);
                // Puts the previous active report back so the session ends as it began.
                pageInfo.ReportObjectFactory.Active = active;

            }
            data.NumPages = numPages;
            return tmp;
        }

        /// <summary>
        /// Rebuilds the Report from the ReportData sent back by the client, finds the execution by
        /// ExecutionId, and returns the widget parcel with the execution's metadata.
        /// </summary>
        [AjaxMethod()]
        public static VisualizationWidgetInfo GetWidgetFromExecutionCallback(WidgetExecutionInfo executionInfo)
        {
            // Variable Initialization
            PageInfo pageInfo = SessionVar.GetPageInfo();
            pageInfo.LoadLanguageDict();

            // Create a report from the client report
            var report = pageInfo.ReportObjectFactory.LoadFromData(executionInfo.ReportData);
            // new Guid throws if ExecutionId is null, as it is in an error response.
            var execution = ExecutionManager.GetExecution(pageInfo, new Guid(executionInfo.ExecutionId));

            WidgetParcel widgetParcel;
            // Compares by the enum's name string, matching the WidgetType.ToString() value stored
            // by GetWidgetExecutionCallback.
            if (executionInfo.WidgetType == BuiltInWidgetType.TabularReport.ToString())
            {
                // The page count comes from the HTML export of the finished execution.
                widgetParcel = GetTabularReportWidgetParcel(pageInfo, report, executionInfo, false,
                    HtmlExporter.GetPageCount(execution));
            }
            else
            {
                // The cast expects the execution's custom data to be
                // ExecuteReport.ReportCustomData.
                var obj = ((ExecuteReport.ReportCustomData)execution.Custom).ExecutionWidgetDataParcel;
                widgetParcel = new WidgetParcel(Utilities.GetGuidInt(), 100, 100, executionInfo.WidgetType, true,
                    "wrFusionChartWidgetClass", new List<int> { -1, -1, -1, -1, -1 }, obj);
            }
            return new VisualizationWidgetInfo
            {
                WidgetParcel = widgetParcel,
                Meta = HtmlViewer.GetMetaData(pageInfo, execution, true)
            };

        }

        /// <summary>
        /// Builds a preview without starting any execution: the suggestion becomes an unsaved
        /// report, and its widget parcel is filled with sample data.
        /// </summary>
        [AjaxMethod()]
        public static SampleVisualizationWidgetInfo GetSampleWidgetInfoCallback(ClientSuggestion clientSuggestion, bool preserveWidgetParcel)
        {
            // Variable Initialization
            PageInfo pageInfo = SessionVar.GetPageInfo();
            pageInfo.LoadLanguageDict();
            var suggestion = new Suggestion(pageInfo);
            clientSuggestion.Save(pageInfo, suggestion);

            // Create the report (Does not save)
            Report report;
            try
            {
                report = Suggestion.CreateReport(pageInfo, suggestion, preserveWidgetParcel);
            }
            catch(WrVisualizationNonCriticalException ex)
            {
                return new SampleVisualizationWidgetInfo
                {
                    ErrorId = ex.Message
                };
            }

            // Create a widget parcel with sample data.
            WidgetParcel widgetParcel;
            if (suggestion.WidgetType == BuiltInWidgetType.TabularReport)
            {
                // executionInfo is null and the page count is 1, both allowed by the sample branch
                // of GetTabularReportWidgetParcel.
                widgetParcel = GetTabularReportWidgetParcel(pageInfo, report, null, true,
                    1);
            }
            else
            {
                // Only the first widget is used; a report with no widgets throws here.
                widgetParcel = report.Widgets[0].GetWidgetParcel(true, report);
            }
            

            return new SampleVisualizationWidgetInfo
            {
                WidgetParcel = widgetParcel,
                Joins = ClientReportJoinCollection.Load(report.Joins),
                ErrorId = null
            };
        }

        /// <summary>
        /// Saves a visualization as a named report; unlike the other callbacks it does not catch
        /// WrVisualizationNonCriticalException, so that error reaches the caller.
        /// </summary>
        [AjaxMethod()]
        public static void CreateReportCallback(string reportName, ClientVisualization clientViz)
        {
            // Variable Initialization
            PageInfo pageInfo = SessionVar.GetPageInfo();
            pageInfo.LoadLanguageDict();

            // Create a report from the client report
            var viz = new WebReports.Api.Visualization.Visualization();
            clientViz.Save(viz, null);
            var suggestion = new Suggestion(pageInfo, viz);
            var report = Suggestion.CreateReport(pageInfo, suggestion, false);
            // The name is set after creation and replaces the one given by CreateReport.
            report.Name = reportName;
            pageInfo.ReportObjectFactory.SaveToRepository(report);
        }

        /// <summary>
        /// Fills the client suggestion into a Suggestion, lets InferBestSuggestion pick a
        /// replacement, and converts the result back to client form.
        /// </summary>
        [AjaxMethod()]
        public static ClientSuggestion GetBestSuggestionCallback(ClientSuggestion clientSuggestion, string widgetName)
        {
            // Variable Initialization
            PageInfo pageInfo = SessionVar.GetPageInfo();
            pageInfo.LoadLanguageDict();
            var origSuggestion = new Suggestion(pageInfo);
            clientSuggestion.Save(pageInfo, origSuggestion);
            var bestSuggestion = Suggestion.InferBestSuggestion(pageInfo, origSuggestion);
            return ClientSuggestion.Load(pageInfo, bestSuggestion);

        }

        /// <summary>
        /// Turns free text into client suggestions through Keyword.Suggest, with parentColumnId
        /// passed as null.
        /// </summary>
        [AjaxMethod()]
        public static ClientSuggestionCollection SuggestCallback(string inputText, string clientWidgetParcel)
        {
            // Variable Initialization
            PageInfo pageInfo = SessionVar.GetPageInfo();
            string parentColumnId = null;

            return ClientSuggestionCollection.Load(pageInfo,
                Keyword.Suggest(pageInfo, inputText, clientWidgetParcel, parentColumnId));
        }

        #endregion
    }

    #region Callback Parcel Objects

    /// <summary>
    /// Carries the result of GetWidgetExecutionCallback to the client and back into
    /// GetWidgetFromExecutionCallback; on failure only ErrorId is set.
    /// </summary>
    public class WidgetExecutionInfo
    {
        /// <summary>
        /// Serialized client-side report data, turned back into a Report by
        /// ReportObjectFactory.LoadFromData.
        /// </summary>
        public string ReportData;
        public string ExecutionId;
        public List<ClientReportJoin> Joins;
        /// <summary>
        /// Name of a BuiltInWidgetType value, compared as a string on the return trip.
        /// </summary>
        public string WidgetType;
        public string ErrorId;
    }

    public class VisualizationWidgetInfo
    {
        public WidgetParcel WidgetParcel;
        public string Meta;
    }

    /// <summary>
    /// Result of the sample preview; GetSampleWidgetInfoCallback does not set the inherited Meta.
    /// </summary>
    public class SampleVisualizationWidgetInfo : VisualizationWidgetInfo
    {
        public List<ClientReportJoin> Joins;
        public string ErrorId;
    }

    #endregion
}
