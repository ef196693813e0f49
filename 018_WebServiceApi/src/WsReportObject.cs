/*
 * Activates, deletes and duplicates reports by name for an API session looked up by apiId, and
 * provides the load and save helpers that WsDashboard uses. Activate loads a report from the
 * repository and, if it has no validation errors, stores it in the session through SaveReport;
 * Delete and Duplicate go through the factory on PageInfo instead. The public entry points pass
 * any exception to WsApi.ThrowException and return true on success.
 */
using System;
using System.Linq;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Reports;
using System.IO;
using WebReports.Api.Common;

namespace WebServiceApi
{
    public class WsReportObject
	{
        /// <summary>
        /// Activate a report object loaded from the repository.
        /// </summary>
        public static bool Activate(string apiId, string reportName)
        {
            try
            {
                var api = WsApi.GetApiObject(apiId);

                var reportObj = api.ReportObjectFactory.LoadFromRepository(reportName, true, null, true);

                // A report with any validation error is refused before anything is saved, and the
                // message tells the user to correct it in the editor.
                if (reportObj.ValidationErrors.Count > 0)
                {
                    throw new Exception("Report: " + reportName + " has errors.\n\nEdit report to view and correct errors.");
                }
                else
                {
                    return SaveReport(api,reportObj);
                }
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        /// <summary>
        /// Delete a report from the repository.
        /// </summary>
        public static bool Delete(string apiId, string reportName)
        {
            try
            {
                WsApi.GetApiObject(apiId).PageInfo.ReportObjectFactory.Delete(reportName, null);
                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        /// <summary>
        /// Duplicate a report.
        /// </summary>
        public static bool Duplicate(string apiId, string srcReportName, string destReportName)
        {
            try
            {
                var api = WsApi.GetApiObject(apiId);

                var destReportNameOnly = Path.GetFileName(destReportName);
                api.PageInfo.ReportObjectFactory.Copy(srcReportName, destReportName, null);

                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        public static ReportObject GetReport(WebReports.Api.Api api)
		{
			var report = api.ReportObjectFactory.LoadFromApi(false, false);

            // The null check turns a missing report into an explicit exception, so callers such as
            // WsDashboard never receive null.
            if (report == null)
            {
                throw new Exception("WsReportObject.GetReport: report is null");
            }

            return report;
		}

		public static bool SaveReport(WebReports.Api.Api api, ReportObject reportObj)
		{
			// A null report fails before the session is touched, and the exception reaches the
			// caller's catch block.
			if (reportObj == null)
			{
				throw new Exception("WsReport.SaveReport: Report is null");
			}

            // SaveToApi runs before SaveData, so the report is placed in the session before the
            // session data is saved.
            api.ReportObjectFactory.SaveToApi(reportObj);
            api.SaveData(false);

			return true;
		}
    }
}
