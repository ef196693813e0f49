/*
 * Collects monitoring data from scheduler hosts and web application hosts and stores it in a
 * SQLite file beside the executable. GetSchedulerDetails and GetWebAppDetails each obtain a
 * dictionary of DataSets keyed by table name and pass it to WriteToDb, which maps known keys to
 * INSERT statements. CheckDbSchemaChanges adds the transactionId column to SystemStatistics when
 * missing and reports whether the database is usable. All methods share the static file path,
 * connection string and data source type. Nothing here creates the database file; when it is
 * missing, WriteToDb and CheckDbSchemaChanges only log an error.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using DbHandler = WebReports.Api.SqlUtils.DbSqlHandler;
using DbObject = WebReports.Api.SqlUtils.DbObjectFactory;
using HttpUtil = WebReports.Api.Common.HttpUtil;
using Util = WebReports.Api.Common.Utilities;
using WebReports.Api.Scheduler;
using WebReports.Api.Common;

namespace Monitoring
{
    public class MonitoringUtilities
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Resolved against the application base directory, so the path does not depend on the
        /// process's current directory.
        /// </summary>
        private static string dbFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Monitoring.sqlite");
        /// <summary>
        /// Built once from dbFile; every DbHandler created in this class opens the database with
        /// it.
        /// </summary>
        private static string connectionString = string.Format("Data Source={0};Version=3;", dbFile );
        private static DbObject.DataSourceType db = DbObject.DataSourceType.SQLite;

        /// <summary>
        /// Write the Dictionary of Datasets out to the db file
        /// </summary>
        /// <param name="paramset">Dictionary holding DataSets to log</param>
        /// <param name="hostNameOverride">Host name to override any host specified in the DataSets themselves.</param>
        public static void WriteToDb(Dictionary<string, DataSet> paramset, string hostNameOverride = null)
        {
            // When the file is missing, the whole batch is dropped and only logged; no file is
            // created here.
            if ( File.Exists( dbFile ) ) 
            {
                // One handler serves the whole batch: Stmt is replaced once per dictionary key,
                // and parameters are added and the command run once per row.
                DbHandler handler = new DbHandler( db, connectionString );
                foreach (var entry in paramset)
                {
                    log.InfoFormat("Processing dictionary key: {0}", entry.Key);
                    // Keys matching no case are skipped without logging anything beyond the line
                    // above. Each case reads named columns from the rows, and a missing column
                    // makes the DataRow indexer throw; the exception leaves this method and is
                    // handled by the caller's catch.
                    switch (entry.Key)
                    {
                        case "SystemStatistics":
                            handler.Stmt = "INSERT INTO SystemStatistics (transactionid, hostid, type, value, timestamp) VALUES (@txnid, @hostid, @type, @value, @timestamp)";
                            string txnId = null;
                            foreach( DataTable dt in entry.Value.Tables )
                            {
                                // A new GUID per DataTable, so all rows of one table share one
                                // transaction id; for example, a DataSet holding two tables of
                                // five rows each yields two ids, each stored on five rows.
                                txnId = Util.GetGuid();
                                foreach (DataRow r in dt.Rows)
                                {
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@txnid", txnId));
                                    // A non-null override replaces the row's own hostId for every
                                    // row; scheduler data passes the scheduler host name and web
                                    // app data passes the scheme, host and port string.
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@hostid", hostNameOverride == null ? r["hostId"] : hostNameOverride));
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@type", r["type"]));
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@value", r["value"]));
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@timestamp", r["timestamp"]));
                                    handler.ExecuteNQCmd();
                                }
                            }
                            break;
                        case "Audit":
                            handler.Stmt = "INSERT INTO Audit (auditId, hostid, transactionType, userId, companyId, timestamp) VALUES (@auditid, @hostid, @transactionType, @userId, @companyId, @timestamp)";
                            foreach (DataTable dt in entry.Value.Tables)
                            {
                                foreach (DataRow r in dt.Rows)
                                {
                                    // The row's "id" column is stored in the auditId column.
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@auditid", r["id"]));
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@hostid", hostNameOverride == null ? r["hostId"] : hostNameOverride));
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@transactionType", r["transactionType"]));
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@userId", r["userId"]));
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@companyId", r["companyId"]));
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@timestamp", r["timestamp"]));
                                    handler.ExecuteNQCmd();
                                }
                            }
                            break;
                        // ExecutionDetail and ReportDetail have no host column, so
                        // hostNameOverride does not apply to them; they link to Audit rows through
                        // auditId.
                        case "ExecutionDetail":
                            handler.Stmt = "INSERT INTO ExecutionDetail (auditId, transactionId, transactionType, timestamp) VALUES (@auditId, @transactionId, @transactionType, @timestamp)";
                            foreach (DataTable dt in entry.Value.Tables)
                            {
                                foreach (DataRow r in dt.Rows)
                                {
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@auditId", r["auditId"]));
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@transactionId", r["transactionId"]));
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@transactionType", r["transactionType"]));
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@timestamp", r["timestamp"]));
                                    handler.ExecuteNQCmd();
                                }
                            }
                            break;
                        case "ReportDetail":
                            handler.Stmt = "INSERT INTO ReportDetail (auditId, reportId, reportType) VALUES (@auditid, @reportId, @reportType)";
                            foreach (DataTable dt in entry.Value.Tables)
                            {
                                foreach (DataRow r in dt.Rows)
                                {
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@auditid", r["auditId"]));
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@reportId", r["reportId"]));
                                    handler.SqlParams.Add(DbObject.GetParameter(db, "@reportType", r["reportType"]));
                                    handler.ExecuteNQCmd();
                                }
                            }
                            break;
                    }
                }
            }
            else 
            {
                log.Error( "SQLite database file seems to have disappeared." );
            }

        }

        /// <summary>
        /// Retrieve the info about the statistics and logs from the scheduler hosts
        /// </summary>
        /// <param name="statsOnly">Only retrieve the latest statistics and nothing else.</param>
        public static void GetSchedulerDetails(bool statsOnly)
        {
            try
            {
                // The Api is built from the "lanvalinAppPath" and "userConfig" app settings.
                WebReports.Api.Api api = new WebReports.Api.Api(ConfigurationManager.AppSettings["lanvalinAppPath"], true, ConfigurationManager.AppSettings["userConfig"], null, true);
                string hosts = api.General.SynchronousRemotingHost.Trim();
                // For example, SynchronousRemotingHost "a:1" and ScheduleRemotingHost "b:2" give
                // "a:1,b:2"; an empty synchronous host gives just "b:2", with no leading comma.
                hosts = hosts + (hosts.Length > 0 ? "," : "") + api.General.ScheduleRemotingHost;
                log.InfoFormat("Monitoring Service is communicating with these Scheduler hosts: {0}", hosts );
                ReportSchedulerInterfaceBase schedulerInterface = new ReportSchedulerServiceInterface(api.PageInfo, hosts);

                // Get the diagnostics for each scheduler host
                foreach (SchedulerHost host in schedulerInterface.GetAllHosts())
                {
                    // The try wraps the whole loop, so an exception from one host skips all
                    // remaining hosts for this run; it is logged and not rethrown.
                    WriteToDb(host.GetHostAudit(statsOnly), hostNameOverride: host.Host);
                }

            }
            catch (Exception e)
            {
                log.ErrorFormat("Error when instantiating new Api and retrieving remoting and scheduler monitoring data: {0}{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Retrieve the info about the statistics and logs from a web app host
        /// </summary>
        /// <param name="uri">Base address of the web app host.</param>
        public static void GetWebAppDetails(string uri)
        {
            Dictionary<string, DataSet> paramSet = null;
            Uri url = new Uri(string.Format("{0}WrMonitoringResource.axd", uri));
            log.InfoFormat("Web App: Attempting to retrieve Web App data at: {0}", url.AbsoluteUri);

            // Get the web page containing stats and audit details as a stream containing the 
            //   encrypted text, and decrypt.
            try
            {
                // Get the page content as a stream of bytes
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                // A non-success HTTP status throws WebException, which the catch below logs.
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                string encryptedText = "";
                using (System.IO.Stream stream = webResponse.GetResponseStream())
                {
                    encryptedText = new StreamReader(stream, System.Text.Encoding.UTF8).ReadToEnd();
                }

                // Decrypt the page content
                string serializedText = SymmetricCryptography.DecryptData(encryptedText, false);

                // Now we can de-serialize into the in-memory object
                StringReader reader = null;

                // The payload must be DataContract XML of Dictionary<string, DataSet>, the same
                // shape WriteToDb consumes.
                XmlObjectSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, DataSet>));
                using (reader = new StringReader(serializedText))
                {
                    using (var xreader = new System.Xml.XmlTextReader(reader))
                    {
                        // Any document that contains a DTD throws here and is logged rather than
                        // read.
                        xreader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                        paramSet = (Dictionary<string, DataSet>)serializer.ReadObject(xreader);
                    }
                }

                // Pass off what we've got to be written to the sqlite db
                WriteToDb(paramSet, url.Scheme + "://" + url.Host + (url.Port == 80 ? "" : ":" + url.Port));
            }
            catch(Exception ex) 
            {
                // Only the message is logged here, without the stack trace, unlike the scheduler
                // path.
                log.ErrorFormat("Error when retrieving, decrypting, and de-serializing web application Monitoring info: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Check for the existence of a column in the Monitoring.sqlite database and 
        /// add it if it doesn't exist.
        /// </summary>
        public static bool CheckDbSchemaChanges()
        {
            if ( File.Exists( dbFile ) ) 
            {
                try
                {
                    DbHandler handler = new DbHandler(db, connectionString);
                    handler.Stmt = "PRAGMA table_info('systemstatistics')";
                    DataSet sqliteSchema = handler.ExecuteReadCmd();
                    bool hasColumn = false;
                    string schemaColumn = null;
                    if (sqliteSchema != null)
                    {
                        foreach (DataRow r in sqliteSchema.Tables[0].Rows)
                        {
                            // Lowercasing lets "TransactionId" or any other casing of the name
                            // match.
                            schemaColumn = r["name"].ToString().ToLower();
                            if ( "transactionid".Equals( schemaColumn ) )
                            {
                                hasColumn = true;
                                break;
                            }
                        }
                        if (hasColumn)
                        {
                            log.Info("Schema check for SystemStatistics.TransactionId successful.  Column exists.");
                        }
                        else
                        {
                            log.Info("Schema check for SystemStatistics.TransactionId successful.  Column DOES NOT exist.");
                            handler.Clear();
                            // Rows that already exist get null in the new column.
                            handler.Stmt = "ALTER TABLE SystemStatistics ADD COLUMN transactionId TEXT";
                            handler.ExecuteNQCmd();
                            log.Info("SystemStatistics.TransactionId added successfully.");
                        }
                    }
                    else
                    {
                        log.Error("Schema check for SystemStatistics.TransactionId unsuccessful.");
                        // A false result means the caller should not start polling.
                        return false;
                    }
                }
                catch (Exception e)
                {
                    log.ErrorFormat("Error in Monitoring schema check for SystemStatistics.TransactionId: {0}", e.Message);
                    return false;
                }
            }
            else 
            {
                log.Error("SQLite database file seems to have disappeared.");
                return false;
            }
            // Reached only when the column already existed or was just added.
            return true;
        }
        
    }
}
