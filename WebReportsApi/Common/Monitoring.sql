-- Monitoring.sqlite: audit and statistics rows, in the web app (written by Utilities.SystemAuditMgr,
-- read by SystemAudit.Extract) and in the monitoring service (written by MonitoringUtilities.WriteToDb).
CREATE TABLE IF NOT EXISTS SystemStatistics (transactionId TEXT, hostId TEXT, type TEXT, value TEXT, timestamp TEXT);
CREATE TABLE IF NOT EXISTS Audit (auditId TEXT, hostId TEXT, transactionType TEXT, userId TEXT, companyId TEXT, timestamp TEXT);
CREATE TABLE IF NOT EXISTS ExecutionDetail (auditId TEXT, transactionId TEXT, transactionType TEXT, timestamp TEXT);
CREATE TABLE IF NOT EXISTS ReportDetail (auditId TEXT, reportId TEXT, reportType TEXT);
