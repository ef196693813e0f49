/*
 * Serves two client-side API calls: one lists the repository's reports as a JSON tree, and one
 * runs a named report with optional client-supplied filters, prompt values and parameters.
 * GetExecuteData loads the report, applies each client input to the loaded object or page state,
 * and then asks ReportsAccessor for execution data in the requested export type.
 */
using System;
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.ReportMgmt;
using WebReports.Api.Reports;
using WebReports.Rest.Services;
using WebReports.UI.Client;

namespace WebReports.UI.Callbacks
{
    public class JavaScriptApi
    {
        [AjaxMethod(AjaxSessionStateRequirement.Read, false, false)]
        public static string GetReportTreeJson()
        {
            ReportMgmtBase reportMgmt = ReportMgmtBase.GetObject(SessionVar.GetPageInfo(true), null);
            reportMgmt.GetReportListXml();

            ReportTree reportTree = new ReportTree();
            // Converts the repository list XML into a ReportTree, which then produces the JSON
            // string sent to the browser.
            reportTree.PopulateFromXml(reportMgmt.GetReportListXml());
            return reportTree.GetJsonString();
        }

        [AjaxMethod(AjaxSessionStateRequirement.Read, false, false)]
        public static string GetExecuteData(string reportName, string exportType, string udfData, ClientJsApiExecuteReportFiltersList jsApiNewFilters = null, ClientJsApiPromptingFilterValueList jsApiPromptingFilters = null, ClientJsApiExecuteReportParameterList jsApiParameters = null)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            ReportObject reportObject = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, udfData, true);

            if (reportObject.ReportType != wrReportType.Advanced)
            {
                ReportExecuteResource errorResource = new ReportExecuteResource();
                errorResource.ReportPath = reportObject.Name;
                errorResource.ExportType = exportType;
                errorResource.IsError = true;
                errorResource.ErrorList = new string[] { "Executing static reports is only available for advanced reports." };
                return errorResource.GetJsonString();
            }

            if (jsApiNewFilters != null)
            {
                ((Report)reportObject).Filters.AddRange(jsApiNewFilters.Save(pageInfo, false));
            }
            if (jsApiPromptingFilters != null)
            {
                // Prompt values replace matching filters first, and Validate runs only afterward,
                // on the updated list.
                ModifyJsApiPromptingFilterValues(jsApiPromptingFilters, (Report)reportObject);
                jsApiPromptingFilters.Validate();
            }
            if (jsApiParameters != null)
            {
                jsApiParameters.TryAddJsApiParameters(pageInfo);
            }

            // The export type name is parsed case-insensitively, so "PDF" and "pdf" give the same
            // member. A name that matches no member makes Enum.Parse throw.
            wrExportType exportTypeValue = (wrExportType)Enum.Parse(typeof(wrExportType), exportType, true);
            return ReportsAccessor.GetExecuteData(pageInfo, reportObject, exportTypeValue, ExecuteDataType.Auto, true).GetJsonString();
        }

        /// <summary>
        /// Replaces, by index, each filter that is marked Prompt and that the client list
        /// recognizes, so filter positions and unrelated filters stay as they were.
        /// </summary>
        private static void ModifyJsApiPromptingFilterValues(ClientJsApiPromptingFilterValueList jsApiPromptingFilterValues, Report report)
        {
            for (int index = 0; index < report.Filters.Count; index++)
            {
                if (report.Filters[index].Prompt && jsApiPromptingFilterValues.IsJsApiPromptingFilter(report.Filters[index]))
                {
                    report.Filters[index] = jsApiPromptingFilterValues.UpdateFilter(report.Filters[index]);
                }
            }
        }
    }
}
