/*
 * Returns the server monitoring SQLite database as encrypted text. The database folder comes from
 * the Monitoring.DbPath app setting or, when that is empty, a Monitoring folder under the
 * application root. SystemAudit extracts its contents as a dictionary of DataSets,
 * DataContractSerializer writes that as XML, and the XML is encrypted and sent as UTF-8 plain
 * text. On failure the error is logged and also written to the response with the path, message and
 * stack trace. IReadOnlySessionState gives the handler session data without taking the session
 * write lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using System.Text;
using System.Runtime.Serialization;
using System.Xml;

using WebReports.Api.Common;

namespace WebReports.HttpResource
{
    /// <summary>
    /// Monitoring resource HTTP Handler.
    /// Retrieves the encrypted monitoring data.
    /// </summary>
    public class MonitoringResourceHttpHandler : IHttpHandler, System.Web.SessionState.IReadOnlySessionState
    {
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        /// <summary>
        /// The method that actually reads in and returns the monitoring data.
        /// </summary>
        /// <param name="context">
        /// Context.
        /// </param>
        public void ProcessRequest(HttpContext context)
        {
            HttpResponse response = context.Response;

            // The path is declared outside the try so the catch block can report it.
            string monitoringPath = String.Empty;

            try
            {
                string monitoringDbPath = System.Configuration.ConfigurationManager.AppSettings["Monitoring.DbPath"];
                if (String.IsNullOrEmpty(monitoringDbPath))
                {
                    monitoringPath = PathInfo.MapPath(System.Web.HttpContext.Current.Server.MapPath("~/"), "Monitoring", false);
                }
                else
                {
                    monitoringPath = PathInfo.MapPath(monitoringDbPath, false);
                }

                SystemAudit auditDb = new SystemAudit(Path.Combine(monitoringPath, "Monitoring.sqlite"));
                Dictionary<string, DataSet> dataToReturn = auditDb.Extract();

                StringWriter stringWriter = null;
                XmlTextWriter xmlWriter = null;
                DataContractSerializer xmlSerializer = new DataContractSerializer(typeof(Dictionary<string, DataSet>));
                // Both writers are declared before the using blocks so stringWriter can still be
                // read after disposal. Disposing the XmlTextWriter flushes the XML into it.
                using(stringWriter = new StringWriter())
                using(xmlWriter = new XmlTextWriter(stringWriter))
                {
                    xmlSerializer.WriteObject(xmlWriter, dataToReturn);
                }

                byte[] data = Encoding.UTF8.GetBytes(SymmetricCryptography.EncryptData(stringWriter.ToString(), false));

                response.AppendHeader("Content-Encoding", "utf-8");
                response.AppendHeader("Content-Length", data.Length.ToString());
                response.ContentType = "text/plain";
                response.ContentEncoding = Encoding.UTF8;
                response.OutputStream.Write(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                try
                {
                    // The logging call has its own try so a logger failure cannot stop the error
                    // response.
                    logger.ErrorFormat("Error extracting data from web application server monitoring database: {0}\n{1}\n{2}", monitoringPath, ex.Message, ex.StackTrace);
                }
                catch { }
                response.ContentType = "text/plain";
                response.ContentEncoding = Encoding.UTF8;
                response.Write(string.Format("Error extracting data from web application server monitoring database: {0}\n{1}\n{2}", monitoringPath, ex.Message, ex.StackTrace));
            }
            finally
            {
                response.Flush();
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
