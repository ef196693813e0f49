/*
 * Saves a chained report posted from the client and builds the response sent back to it.
 * SaveCallbackProcess turns the client data into a chained report and makes it the factory's
 * active report. When save-on-execute is on or a save is forced, it may rename and store that
 * report and refresh scheduling. SaveChainedReportResponse fills its report info and
 * HTML-converted name text, and sets didSaveOccur only when it is given a non-null report, so a
 * skipped save yields an empty response.
 */
using System;
using WebReports.Api.Common;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Scheduler;
using WebReports.UI.Client;
using WebReports.UI.Controls;

namespace WebReports.UI.Callbacks
{
    //AUTODOC: section Callbacks
    public class ChainedDesign
    {
        public static SaveChainedReportResponse SaveCallbackProcess(PageInfo pageInfo, ClientChainedReport clientReport, bool forceSave, bool saveToRepository = true)
        {
            var chainedReport = clientReport.Save(pageInfo);
            // The report becomes active even when the save below is skipped.
            pageInfo.ReportObjectFactory.Active = chainedReport;

            if (pageInfo.SetupData.General.IsSaveOnExecute || forceSave)
            {
                if (saveToRepository)
                {
                    // We need to check for moved chained reports as well as the created report name
                    if (!string.IsNullOrEmpty(clientReport.Name.OriginalName) && !clientReport.Name.Name.Equals(clientReport.Name.OriginalName))
                        pageInfo.ReportObjectFactory.Rename(clientReport.Name.OriginalName, clientReport.Name.Name, null);

                    pageInfo.ReportObjectFactory.SaveToRepository(chainedReport);

                    if (pageInfo.SetupData.General.IsReportSchedulingActive)
                    {
                        // Child reports are embedded before the scheduler update runs.
                        chainedReport.EmbedChildReports();
                        new ReportScheduler(pageInfo, false).UpdateReport();
                    }
                }

                // With saveToRepository false, this still reports a save although nothing was
                // stored.
                return new SaveChainedReportResponse(pageInfo, chainedReport);
            }

            return new SaveChainedReportResponse(pageInfo, null);
        }
    }

    public class SaveChainedReportResponse
    {
        public LanguageInfo languageData;
        public ClientReportInfo reportInfo;

        public bool didSaveOccur;

        public SaveChainedReportResponse(PageInfo pageInfo, ChainedReport chainedReport)
        {
            if (chainedReport != null)
            {
                reportInfo = ClientReportInfo.Load(pageInfo, chainedReport);

                languageData = new LanguageInfo
                {
                    Html = UIUtilities.ConvertTextToHtml(chainedReport.BaseName),
                    Tooltip = UIUtilities.ConvertTextToHtml(chainedReport.BaseName)
                };

                didSaveOccur = true;
            }
        }
    }
}
