using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using WebReports.Api.SqlUtils;

namespace WebReports.Api.Common
{
    /// <summary>What a row of the Audit table records.</summary>
    public enum AuditTransactionType
    {
        DesignReport,
        ChartCtrl,
        GaugeCtrl,
        MapCtrl,
        GoogleMapCtrl,
        ScheduleReportCtrl,
        ScheduleReportManagerCtrl
    }

    /// <summary>
    /// The audit store of one host: a Monitoring.sqlite file (schema in Monitoring.sql) that
    /// Utilities.SystemAuditMgr writes and Extract hands to the monitoring service.
    /// </summary>
    public partial class SystemAudit
    {
        private static readonly DbObjectFactory.DataSourceType db = DbObjectFactory.DataSourceType.SQLite;
        private readonly string connectionString;

        public SystemAudit(string dbFile)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(dbFile));
            connectionString = string.Format("Data Source={0};Version=3;", dbFile);
            using (var reader = new StreamReader(typeof(SystemAudit).Assembly.GetManifestResourceStream("Monitoring.sql")))
            {
                DbSqlHandler handler = new DbSqlHandler(db, connectionString);
                handler.Stmt = reader.ReadToEnd();
                handler.ExecuteNQCmd();
            }
        }

        /// <summary>The web app's file: under the "Monitoring.DbPath" setting, else ~/Monitoring.</summary>
        public static string GetDbFile()
        {
            string dbPath = ConfigurationManager.AppSettings["Monitoring.DbPath"];
            string folder = string.IsNullOrEmpty(dbPath) ? PathInfo.MapPath(Utilities.GetApplicationDir(""), "Monitoring", false) : PathInfo.MapPath(dbPath, false);
            return Path.Combine(folder, "Monitoring.sqlite");
        }

        /// <summary>Adds an audit row, its execution detail and, for a report, its report detail.</summary>
        public void Write(string transactionType, string userId, string companyId, string reportId, int reportType)
        {
            string auditId = Utilities.GetGuid();
            string now = Timestamp();
            DbSqlHandler handler = new DbSqlHandler(db, connectionString);
            handler.Stmt = "INSERT INTO Audit (auditId, hostId, transactionType, userId, companyId, timestamp) VALUES (@id, @host, @type, @user, @company, @ts)";
            AddParams(handler, "@id", auditId, "@host", Environment.MachineName, "@type", transactionType, "@user", userId, "@company", companyId, "@ts", now);
            handler.ExecuteNQCmd();
            handler.Stmt = "INSERT INTO ExecutionDetail (auditId, transactionId, transactionType, timestamp) VALUES (@id, @txn, @type, @ts)";
            AddParams(handler, "@id", auditId, "@txn", Utilities.GetGuid(), "@type", transactionType, "@ts", now);
            handler.ExecuteNQCmd();
            if (reportId != null)
            {
                handler.Stmt = "INSERT INTO ReportDetail (auditId, reportId, reportType) VALUES (@id, @report, @reportType)";
                AddParams(handler, "@id", auditId, "@report", reportId, "@reportType", reportType);
                handler.ExecuteNQCmd();
            }
        }

        /// <summary>
        /// Returns this host's statistics now and, unless statsOnly, moves out the audit rows
        /// written since the last extraction (they are deleted here once read).
        /// </summary>
        public Dictionary<string, DataSet> Extract(bool statsOnly = false)
        {
            var result = new Dictionary<string, DataSet>();
            DataTable stats = new DataTable("SystemStatistics");
            foreach (string c in new[] { "hostId", "type", "value", "timestamp" })
            {
                stats.Columns.Add(c);
            }
            Process process = Process.GetCurrentProcess();
            string now = Timestamp();
            stats.Rows.Add(Environment.MachineName, "WorkingSetMB", (process.WorkingSet64 >> 20).ToString(), now);
            stats.Rows.Add(Environment.MachineName, "ProcessorSeconds", ((int)process.TotalProcessorTime.TotalSeconds).ToString(), now);
            stats.Rows.Add(Environment.MachineName, "Threads", process.Threads.Count.ToString(), now);
            result["SystemStatistics"] = new DataSet("SystemStatistics") { Tables = { stats } };
            if (statsOnly)
            {
                return result;
            }

            var queries = new Dictionary<string, string>
            {
                { "Audit", "SELECT auditId AS id, hostId, transactionType, userId, companyId, timestamp FROM Audit" },
                { "ExecutionDetail", "SELECT auditId, transactionId, transactionType, timestamp FROM ExecutionDetail" },
                { "ReportDetail", "SELECT auditId, reportId, reportType FROM ReportDetail" }
            };
            using (IDbConnection conn = DbObjectFactory.GetConnection(db, connectionString))
            {
                conn.Open();
                using (IDbTransaction txn = conn.BeginTransaction())
                {
                    foreach (var q in queries)
                    {
                        DataTable table = new DataTable(q.Key);
                        using (IDbCommand cmd = conn.CreateCommand())
                        {
                            cmd.Transaction = txn;
                            cmd.CommandText = q.Value;
                            using (IDataReader reader = cmd.ExecuteReader())
                            {
                                table.Load(reader);
                            }
                            cmd.CommandText = "DELETE FROM " + q.Key;
                            cmd.ExecuteNonQuery();
                        }
                        result[q.Key] = new DataSet(q.Key) { Tables = { table } };
                    }
                    txn.Commit();
                }
            }
            return result;
        }

        private static string Timestamp()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private static void AddParams(DbSqlHandler handler, params object[] namesAndValues)
        {
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                handler.SqlParams.Add(DbObjectFactory.GetParameter(db, (string)namesAndValues[i], namesAndValues[i + 1]));
            }
        }
    }
}
