/*
 * Turns a dashboard edited in the browser into a saved dashboard report, and turns one dashboard
 * visualization into a standalone advanced report in the repository. SaveCallbackProcess converts
 * the client model, makes it the page's active report object, and can persist it and refresh its
 * schedule. It then returns a SaveDashboardReportResponse that the client reads. The two response
 * classes share one shape: report info, HTML-encoded language text, and a flag that is set only
 * when a report object was given.
 */
using System;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Reports;
using WebReports.Api.Scheduler;
using WebReports.UI.Client;
using WebReports.UI.Controls;

namespace WebReports.UI.Callbacks
{
    public class DashboardDesign
    {
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        /// <summary>
        /// With saveToRepository false, the dashboard is still built and made active but nothing is
        /// persisted, so the caller gets a response without a repository write.
        /// </summary>
        public static SaveDashboardReportResponse SaveCallbackProcess(PageInfo pageInfo, ClientDashboardReport clientReport, bool saveToRepository = true)
        {
            DashboardReport dashboard = clientReport.Save(pageInfo);
            // The converted dashboard becomes active before any save, so later calls on this page
            // work on the new state even when saving fails.
            pageInfo.ReportObjectFactory.Active = dashboard;

            if (saveToRepository)
            {
                try
                {
                    if (dashboard.IsReadOnly)
                    {
                        throw new WrUserMessage("ReportReadOnlyMsg", new string[0]);
                    }
                    pageInfo.ReportObjectFactory.SaveToRepository(dashboard);

                    // When scheduling is on, the dashboard's chained report has its child reports
                    // embedded. It is made active only for the scheduler's UpdateReport call, and
                    // the dashboard is made active again afterward.
                    if (pageInfo.SetupData.General.IsReportSchedulingActive)
                    {
                        ChainedReport chainedReport = dashboard.ChainedReport;
                        chainedReport.EmbedChildReports();
                        ReportScheduler scheduler = new ReportScheduler(pageInfo, false);
                        pageInfo.ReportObjectFactory.Active = chainedReport;
                        scheduler.UpdateReport();
                        pageInfo.ReportObjectFactory.Active = dashboard;
                    }
                }
                catch (WrUserMessage)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged with its full exception, and the client gets
                    // only the ReportSaveError message key.
                    logger.Error("Error trying to save report", ex);
                    throw new WrUserMessage("ReportSaveError", new string[0]);
                }
            }

            return new SaveDashboardReportResponse(pageInfo, dashboard);
        }

        /// <summary>
        /// Builds a fresh visualization item from the client data, converts it into an advanced
        /// report, renames it to reportName and saves it. The dashboard itself is left untouched.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.Read, false, false)]
        public static void CreateReportCallback(string reportName, ClientDashboardVisualizationItem clientViz)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            // Loads the language dictionary for the session before conversion, ahead of any work
            // that may read localized text.
            pageInfo.LoadLanguageDict();

            DashboardVisualizationItem visualizationItem = new DashboardVisualizationItem();
            clientViz.Save(pageInfo, visualizationItem);

            Report report = DashboardReport.ConvertVisualizationToAdvancedReport(new DashboardVisualizationConverterOptions
            {
                PageInfo = pageInfo,
                VisualizationItem = visualizationItem
            });
            report.Name = reportName;
            pageInfo.ReportObjectFactory.SaveToRepository(report);
        }
    }

    public class SaveDashboardReportResponse
    {
        public LanguageInfo languageData;
        public ClientReportInfo reportInfo;
        public bool didSaveOccur;

        public SaveDashboardReportResponse(PageInfo pageInfo, DashboardReport dashboardReport)
        {
            // With a null report the fields keep their defaults, so didSaveOccur stays false and
            // the client can tell nothing was returned.
            if (dashboardReport != null)
            {
                reportInfo = ClientReportInfo.Load(pageInfo, dashboardReport);
                languageData = new LanguageInfo(UIUtilities.ConvertTextToHtml(dashboardReport.BaseName));
                didSaveOccur = true;
            }
        }
    }

    public class SaveDashboardVizResponse
    {
        public LanguageInfo languageData;
        public ClientReportInfo reportInfo;
        public bool didSaveOccur;

        public SaveDashboardVizResponse(string newReportName, PageInfo pageInfo, ReportObject report)
        {
            if (report != null)
            {
                reportInfo = ClientReportInfo.Load(pageInfo, report);
                // The Html and Tooltip are both the HTML-converted new name, so the label and
                // hover text match the renamed report.
                languageData = new LanguageInfo
                {
                    Html = UIUtilities.ConvertTextToHtml(newReportName),
                    Tooltip = UIUtilities.ConvertTextToHtml(newReportName)
                };
                didSaveOccur = true;
            }
        }
    }
}
