/*
 * Ajax endpoints that test a data source connection and a scheduler host for the current session's
 * page, plus a helper that deletes a stored page session. Each one gets the page info from
 * SessionVar, and failures reach the caller as exceptions.
 */
using System;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Scheduler;

namespace WebReports.UI.Core
{
    public class AjaxCallbacks
    {
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        [AjaxMethod(AjaxSessionStateRequirement.Read, false, false)]
        public static void TestConnection(string sessionNum, string dbType, string connectStr, string sqlStmt)
        {
            // Builds a data object for the given database type and connection string, then tests
            // that connection with the optional SQL statement. It returns nothing, so success is
            // simply the absence of an exception.
            DataObjectBase.GetDataObject(SessionVar.GetPageInfo(true), dbType, connectStr).TestDataSourceConnection(dbType, connectStr, sqlStmt);
        }

        [AjaxMethod(AjaxSessionStateRequirement.Read, false, false)]
        public static void TestScheduler(string sessionNum, string host)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            try
            {
                new ReportScheduler(pageInfo, host).TestConnection();
            }
            catch (Exception ex)
            {
                // Logs the scheduler failure here and then throws it again, so the Ajax caller
                // still receives the error.
                logger.Error(ex);
                throw ex;
            }
        }

        public static void KillSession(string sessionNum)
        {
            // Deletion runs only when the current request has page info, and it removes the page
            // info stored under the given sessionNum.
            if (SessionVar.GetPageInfo(true) != null)
            {
                SessionVar.DeletePageInfo(sessionNum);
                logger.DebugFormat("Deleted SessionNum: {0}", new object[] { sessionNum });
            }
        }
    }
}
