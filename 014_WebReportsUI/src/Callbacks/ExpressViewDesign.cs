/*
 * Saves an express view posted from the client and returns the name and report info the client
 * displays. SaveCallbackProcess fills a new view from the client data and makes sure it has an id.
 * It then either converts the view to an advanced report that is only made active, or stores the
 * view in the repository and refreshes scheduling. Unexpected storage errors are logged and
 * replaced by a user message. SaveExpressViewResponse fills its fields and sets didSaveOccur only
 * for a non-null report.
 */
using System;
using System.Xml.Linq;
using Newtonsoft.Json;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.ExpressView;
using WebReports.Api.ReportMgmt;
using WebReports.Api.Reports;
using WebReports.Api.Scheduler;
using WebReports.UI.Client;
using WebReports.UI.Controls;

namespace WebReports.UI.Callbacks
{
    //AUTODOC: section Callbacks
    public class ExpressViewDesign
    {
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        public static SaveExpressViewResponse SaveCallbackProcess(PageInfo pageInfo, ClientExpressView clientExpressView, bool saveAsAdvanced = false, string udfData = null, bool saveToRepository = true)
        {
            var expressView = new WebReports.Api.ExpressView.ExpressView(pageInfo);

            clientExpressView.Save(pageInfo, expressView);

            // Schedules, cache jobs and dashboards name a report by its id: a view posted without one (a new view, also
            // when the report info dialog stored it first) keeps the id of its stored copy, else it gets its own.
            if (string.IsNullOrWhiteSpace(expressView.Id))
            {
                // An existing view's stored XML is looked up by name so its Id attribute can be
                // reused; a new view skips the lookup.
                string storedXml = expressView.IsNew ? null : ReportMgmtBase.GetObject(pageInfo).GetReportXml(expressView.Name);
                string storedId = storedXml == null ? null : (string)XElement.Parse(storedXml).Attribute("Id");
                // Example: a blank id whose stored copy has Id "abc" becomes "abc"; with no stored
                // copy or a blank attribute, a fresh GUID is assigned.
                expressView.Id = string.IsNullOrWhiteSpace(storedId) ? Guid.NewGuid().ToString() : storedId;
            }

            // The id is settled before this call so that later log entries on this thread carry
            // the final id.
            Log.SetThreadReportId(expressView.Id);

            if (saveAsAdvanced)
            {
                // Converting and storing in one call is refused; this branch only builds an
                // in-memory advanced report.
                if (saveToRepository)
                    throw new Exception("To save an ExpressView as a standard report to the repository, please use ExpressViewDesignCtrl.SaveCopyAsStandardReport");

                var convertOptions = new ExpressViewConverterOptions
                {
                    IncludeAllAggTypes = false,
                    IncludePageHeader = true,
                    IncludeTotalsText = true,
                    FlattenGroups = false,
                    IncludeColumnHeaderText = true,
                    PadSectionsWithBlankRows = true,
                    UseGroupColors = expressView.ExportSettings.UseGroupColors
                };

                // These options fix the layout of the converted report; only the group colours
                // follow the view's export settings.
                var advancedReport = ExpressViewConverter.ConvertToAdvancedReport(pageInfo, expressView, convertOptions, true);
                advancedReport.Name = expressView.Name;
                // The converted report, not the view, becomes active, and the method returns
                // before the view would be made active below.
                pageInfo.ReportObjectFactory.Active = advancedReport;

                return new SaveExpressViewResponse(expressView.Name, pageInfo, advancedReport);
            }
            else if (saveToRepository)
            {
                // Read-only views are rejected before any repository write.
                if (expressView.IsReadOnly)
                    throw new WrUserMessage("ReportReadOnlyMsg");

                try
                {
                    pageInfo.ReportObjectFactory.SaveToRepository(expressView);
                    if (pageInfo.SetupData.General.IsReportSchedulingActive)
                    {
                        // The scheduler conversion runs only after the repository save succeeds,
                        // because any save failure leaves through the catch blocks.
                        ExpressViewConverter.ConvertForScheduler(pageInfo, expressView);
                        new ReportScheduler(pageInfo, false).UpdateReport();
                    }
                }
                catch (WrUserMessage)
                {
                    // User messages pass through unchanged so their own text reaches the client.
                    throw;
                }
                catch (Exception e)
                {
                    logger.Error("Error trying to save report", e);
                    // Other failures are logged in full, and the client gets only the generic
                    // save-error message.
                    throw new WrUserMessage("ReportSaveError");
                }
            }
            // This is reached both after a repository save and when saveToRepository is false, so
            // a view that was not stored still becomes active.
            pageInfo.ReportObjectFactory.Active = expressView;
            return new SaveExpressViewResponse(expressView.Name, pageInfo, expressView);

        }
    }

    public class SaveExpressViewResponse
    {
        public LanguageInfo languageData;
        public ClientReportInfo reportInfo;

        /// <summary> the save was executed, any response values are valid </summary>
        public bool didSaveOccur;

        /// <summary>
        /// newReportName is used only for the display text; reportInfo is loaded from the report
        /// object itself.
        /// </summary>
        public SaveExpressViewResponse(string newReportName, PageInfo pageInfo, ReportObject report)
        {
            if (report != null)
            {
                reportInfo = ClientReportInfo.Load(pageInfo, report);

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
