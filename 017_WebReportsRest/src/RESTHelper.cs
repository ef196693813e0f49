/*
 * RESTResponse sets status codes on the current response, and RESTHelper builds Api instances and
 * service URLs. LoadApi validates the optional config parameter and stores the sid in
 * HttpContext.Items, where the LanvalinKey signature check reads it. It then reads the app path
 * and an optional storage connection string from Config/WebReportsApi.xml, builds and loads the
 * Api, and rethrows any exception the Api recorded while loading. MapPath turns a service name and
 * path parts into an application-absolute URL under BaseUrl.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.IO;
using WebReports.Api;
using WebReports.Api.Common;
using System.Web.Mvc;
using Newtonsoft.Json;

namespace WebReports.Rest
{
        public class RESTResponse
    {
        public static void IndicateOk()
        {
            HttpContext.Current.Response.StatusCode = 200;
        }
        public static void IndicateBadStatus()
        {
            HttpContext.Current.Response.StatusCode = 400;
        }
        public static void IndicateNotFound()
        {
            HttpContext.Current.Response.StatusCode = 404;
        }
        public static void IndicateCreated(string serviceName, params string[] path)
        {

            HttpContext.Current.Response.StatusCode = 201;
            // The Location header points at the new resource; for example service reports with
            // path 5 gives ~/rest/reports/5, resolved against the application root.
            HttpContext.Current.Response.RedirectLocation = RESTHelper.MapPath(serviceName, path);           
        }

        public static void IndicateConflict()
        {
            HttpContext.Current.Response.StatusCode = 409;
        }

        public static ActionResult IndicateNoContent()
        {
            HttpContext.Current.Response.StatusCode = 204;
            return new HttpStatusCodeResult(204);
        }
    }

    public class RESTHelper
    {
        public static string BaseUrl = "rest";

        /// <summary>
        /// Load API with the setupData located at the requested sid
        /// </summary>
        /// <param name="sid"></param>
        /// <returns>An Api object with setupData loaded from the database/filestorage</returns>
        public static WebReports.Api.Api LoadApi(string sid)
        {
            RESTErrorHandler errorHandler = new RESTErrorHandler();
            string configName = HttpContext.Current.Request.Params["config"];
            // An .xml suffix only draws a warning; the name is still used, and .xml is appended
            // again below.
            if (configName != null && configName.Contains(".xml"))
            {
                errorHandler.LogSilentWarning("RESTHelper", "Configuration filename " + configName + " contains unnecessary .xml extension.");
            }
            // A name holding characters that are invalid in file names is rejected with a 400
            // before any file name is built from it.
            if (!string.IsNullOrWhiteSpace(configName) && configName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                errorHandler.LogSilentError("RESTHelper", "Configuration filename " + configName + " contains characters that are not allowed in a file name.");
                throw new LanvalinRestException("Invalid configuration name.", 400);
            }
            // For example config=sales gives sales.xml, while a missing or blank parameter passes
            // null.
            string configFile = string.IsNullOrWhiteSpace(configName) ? null : configName + ".xml";
            HttpContext.Current.Items["SID"] = sid;

            string apiConfigPath = HttpContext.Current.Server.MapPath("~/Config") + "/WebReportsApi.xml";
            DataSet apiConfig = new DataSet();
            apiConfig.ReadXml(apiConfigPath);
            // Only the first row of the webreportsapi table is read.
            DataRow apiRow = apiConfig.Tables["webreportsapi"].Rows[0];
            string appPath = apiRow["apppath"].ToString();
            string configStorageConnStr = apiRow.Table.Columns.Contains("configstorageconnstr") ? apiRow["configstorageconnstr"].ToString() : null;
            // A missing column and an empty value both become null.
            configStorageConnStr = string.IsNullOrEmpty(configStorageConnStr) ? null : configStorageConnStr;

            WebReports.Api.Api api = new WebReports.Api.Api(appPath, configFile, configStorageConnStr, true);
            api.LoadFromRestApi(appPath, sid, configStorageConnStr, configFile);
            if (api.Exception != null)
            {
                throw api.Exception;
            }
            return api;
        }




        public static string MapPath(string serviceName, params string[] pathParts)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("~/");
            sb.Append(BaseUrl);
            sb.Append("/");
            sb.Append(serviceName);
            foreach (string part in pathParts)
            {
                sb.Append("/");
                sb.Append(part);
            }

            // The leading ~ is resolved against the application's virtual root; for example
            // ~/rest/reports/5 under /app becomes /app/rest/reports/5.
            return VirtualPathUtility.ToAbsolute(sb.ToString());
        }

    }
}
