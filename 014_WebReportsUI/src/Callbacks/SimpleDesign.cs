using System;
using System.IO;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.Scheduler;
using WebReports.UI.Client;
using WebReports.UI.Controls;

namespace WebReports.UI.Callbacks
{
    //AUTODOC: section Callbacks
    public class SimpleDesign
    {
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        /// <summary>
        /// Stores nothing unless save-on-execute is on or forceSave is set; the response then
        /// reports no save.
        /// </summary>
        public static SaveSimpleReportResponse SaveExpressCallbackProcess(PageInfo pageInfo, ClientExpressReport expressReport, bool saveAsAdvanced, bool forceSave, string udfData, bool saveToRepository = true)
        {
            if (pageInfo.SetupData.General.IsSaveOnExecute || forceSave)
            {
                // Creates a fresh simple report in the page so the client data is applied to a
                // clean report rather than the previous one.
                pageInfo.ReportObjectFactory.Create(wrReportType.wrSimple, true);

                expressReport.Save(pageInfo); // this will update the report in the pageInfo
                var newReport = pageInfo.Report;
                newReport.CreateJoins();// go through the created report's shape and create join items 

                if (saveAsAdvanced)
                {
                    // A new id makes the advanced copy a separate report from the express one it
                    // was built from.
                    newReport.Id = Guid.NewGuid().ToString();

                    // Deletes the existing entry matching the new report before storing it under
                    // the new id.
                    if (saveToRepository)
                        pageInfo.ReportObjectFactory.Delete(newReport, false, udfData);

                    // An advanced report is given at least one column so it is never stored
                    // without columns.
                    if (newReport.Columns.Count == 0)
                        newReport.Columns.Add(new Column(pageInfo));
                    // stored as an advanced report, designed further in the advanced designer
                    newReport.ReportType = wrReportType.AdvancedReport;
                }
                else
                {
                    // The express type is set after Save so the stored report is marked as
                    // express, not simple.
                    pageInfo.Report.ReportType = wrReportType.wrExpress;

                    // We need to check for moved chained reports as well as the created report name
                    if (saveToRepository && !String.IsNullOrEmpty(expressReport.Name.OriginalName) && !expressReport.Name.Name.Equals(expressReport.Name.OriginalName))
                        pageInfo.ReportObjectFactory.Rename(expressReport.Name.OriginalName, expressReport.Name.Name, null);
                }

                if (saveToRepository)
                {
                    try
                    {
                        pageInfo.ReportObjectFactory.SaveToRepository(newReport);
                    }
                    catch (WrUserMessage)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        logger.Error("Error trying to save report", e);
                        throw new WrUserMessage("ReportSaveError");
                    }

                    // The scheduler is refreshed only after a successful store write; a failed
                    // write throws before this point.
                    if (pageInfo.SetupData.General.IsReportSchedulingActive)
                    {
                        new ReportScheduler(pageInfo, false).UpdateReport();
                    }
                }

                // Only the file name part is shown, so a name with folders such as "Sales/Q1"
                // displays as "Q1".
                return new SaveSimpleReportResponse(Path.GetFileName(expressReport.Name.Name), pageInfo, pageInfo.Report);
            }
            
            return new SaveSimpleReportResponse(Path.GetFileName(expressReport.Name.Name), pageInfo, null);
        }

        /// <summary> Save a crosstab report to the report factory and return a SaveSimpleReportResponse </summary>
        public static SaveSimpleReportResponse SaveCrossTabCallbackProcess(PageInfo pageInfo, ClientCrossTabReport crossTabReport, bool saveAsAdvanced, bool forceSave, bool saveToRepository = true)
        {
            // Unlike the express save, this always runs, whatever save-on-execute or forceSave
            // says.
            pageInfo.ReportObjectFactory.Create(wrReportType.wrSimple, true);

            crossTabReport.Save(pageInfo); // this will update the report in the pageInfo
            var newReport = pageInfo.Report;
            newReport.CreateJoins(); // go through the created report's shape and create join items

            if (saveToRepository)
            {
                try
                {
                    pageInfo.ReportObjectFactory.SaveToRepository(newReport);
                }
                catch (WrUserMessage)
                {
                    throw;
                }
                catch (Exception e)
                {
                    logger.Error("Error trying to save report", e);
                    throw new WrUserMessage("ReportSaveError");
                }
            }

            return new SaveSimpleReportResponse(Path.GetFileName(crossTabReport.Name.Name), pageInfo, pageInfo.Report);
        }

        /// <summary> Save a advanced report to the report factory and return a SaveSimpleReportResponse </summary>
        public static SaveSimpleReportResponse SaveAdvancedCallbackProcess(PageInfo pageInfo, ClientAdvancedReport advancedReport, bool saveAsAdvanced, bool forceSave, bool saveToRepository = true)
        {
            pageInfo.ReportObjectFactory.Create(wrReportType.wrSimple, true);

            advancedReport.Save(pageInfo); // this will update the report in the pageInfo
            var newReport = pageInfo.Report;
            newReport.ReportType = wrReportType.AdvancedReport;
            // Set once Save has filled the report, so later log entries carry its id.
            Log.SetThreadReportId(newReport.Id);
            newReport.CreateJoins(); // go through the created report's shape and create join items

            if (saveToRepository)
            {
                try
                {
                    pageInfo.ReportObjectFactory.SaveToRepository(newReport);
                }
                catch (WrUserMessage)
                {
                    throw;
                }
                catch (Exception e)
                {
                    logger.Error("Error trying to save report", e);
                    throw new WrUserMessage("ReportSaveError");
                }
            }

            return new SaveSimpleReportResponse(Path.GetFileName(advancedReport.Name.Name), pageInfo, pageInfo.Report);
        }
    }

    public class SaveSimpleReportResponse
    {
        public LanguageInfo languageData;
        public ClientReportInfo reportInfo;

        /// <summary> the save was executed, any response values are valid </summary>
        public bool didSaveOccur;

        public SaveSimpleReportResponse(string newReportName, PageInfo pageInfo, Report report)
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
