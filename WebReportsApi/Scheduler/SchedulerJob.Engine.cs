using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.Scheduler
{
    /// <summary>Where a job meets the report engine: taking the active report, loading it back, running it.</summary>
    public partial class SchedulerJob
    {
        private static readonly XmlSerializer configSerializer
            = new XmlSerializer(typeof(SetupData), ConfigOverrides(), null, new XmlRootAttribute("config"), null);

        /// <summary>
        /// The job's config also keeps RawData (the web app's engine folder, which the setup file leaves out), so the host
        /// reads the report store, templates and files of the app that scheduled the job, not its own working folder.
        /// </summary>
        private static XmlAttributeOverrides ConfigOverrides()
        {
            var overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(SetupData), "RawData", new XmlAttributes());
            return overrides;
        }

        /// <summary>
        /// The web side's setup (data sources, data objects, joins...) as the job's "config" element, so the host runs the report against it;
        /// its parameters hold the values the active report runs with (its ExecParameters, as e-mail now and the schedule screens set them).
        /// </summary>
        private static string GetConfigXml(PageInfo pageInfo)
        {
            if (pageInfo == null || pageInfo.SetupData == null) return null;
            var parameters = pageInfo.SetupData.Parameters.ToList();
            var kept = parameters.Select(p => p.Value).ToList();
            var report = pageInfo.ReportObjectFactory.Active as Report;
            foreach (var p in report == null ? new List<Parameter>() : parameters)
            {
                var value = report.ExecParameters.GetParameter(p.Id);
                if (value != null)
                {
                    p.Value = value.Value;
                }
            }
            try
            {
                using (var w = new StringWriter())
                {
                    General.AsStored(() => configSerializer.Serialize(w, pageInfo.SetupData));
                    return w.ToString();
                }
            }
            finally
            {
                for (int i = 0; i < parameters.Count; i++)
                {
                    parameters[i].Value = kept[i];
                }
            }
        }

        /// <summary>A PageInfo on the job's own setup, writing its temporary files under tempPath.</summary>
        internal static PageInfo CreateRunPageInfo(string configXml, string tempPath)
        {
            var setup = configXml == null ? new SetupData() : (SetupData)configSerializer.Deserialize(new StringReader(configXml));
            setup.TempPath = tempPath;
            setup.General.IsExecuteRemotely = false; // the host runs the job's report itself
            return new PageInfo { SetupData = setup };
        }

        private static string GetActiveReportXml(PageInfo pageInfo)
        {
            var active = pageInfo == null ? null : pageInfo.ReportObjectFactory.Active;
            return active == null ? null : active.GetOuterXml();
        }

        private static string GetActiveReportId(PageInfo pageInfo)
        {
            var active = pageInfo == null ? null : pageInfo.ReportObjectFactory.Active;
            return active == null ? null : active.Id;
        }

        /// <summary>A new schedule carries the active report's name, the user and company it is made for, and the client's time zone (else the machine's, the one a schedule without a zone runs in).</summary>
        internal static void FillFromPageInfo(PageInfo pageInfo, ReportScheduleInfo info)
        {
            if (pageInfo == null) return;
            var active = pageInfo.ReportObjectFactory.Active;
            if (active != null) info.ReportName = active.Name;
            if (pageInfo.SetupData == null) return;
            var user = pageInfo.SetupData.Parameters.GetParameter("userId");
            var company = pageInfo.SetupData.Parameters.GetParameter("companyId");
            info.UserId = user == null ? null : user.Value;
            info.CompanyId = company == null ? null : company.Value;
            info.ClientTimeZoneName = string.IsNullOrEmpty(pageInfo.SetupData.General.ClientTimeZoneName)
                ? NodaTime.DateTimeZoneProviders.Tzdb.GetSystemDefault().Id : pageInfo.SetupData.General.ClientTimeZoneName;
        }

        private void LoadReport()
        {
            pageInfo.ReportObjectFactory.Active = ReportObject.FromXml(pageInfo, ReportXml);
            chainedReport = pageInfo.ReportObjectFactory.Active as Composite.Chained.ChainedReport;
        }

        /// <summary>The job's report when it is a chained report (set when the job's report is loaded).</summary>
        public Composite.Chained.ChainedReport chainedReport;

        /// <summary>Puts the parameter values stored with the job back on the active report.</summary>
        public void UpdateExecParameterValues()
        {
            var report = pageInfo == null ? null : pageInfo.ReportObjectFactory.Active as Report;
            var stored = report == null || ReportXml == null ? null : ReportObject.FromXml(pageInfo, ReportXml) as Report;
            if (stored == null) return;
            if (report.ExecParameters == null) report.CreateExecParameters();
            var values = new ParameterCollection();
            // the job's setup holds the values of the setup's parameters, its report those of its own
            if (ConfigXml != null)
            {
                values.AddRange(CreateRunPageInfo(ConfigXml, null).SetupData.Parameters);
            }
            values.AddRange(stored.Parameters);
            report.ExecParameters.SetFromCollection(values, true);
        }

        /// <summary>
        /// A batch job's recipients: the distinct values of its batch field (BatchEntity.BatchField) under the report's filters; a chained
        /// report's: those of its parts whose data holds the batch field, each under its own filters.
        /// </summary>
        internal List<string> GetBatchAddresses()
        {
            var reportObject = ReportObject.FromXml(pageInfo, ReportXml);
            var chained = reportObject as Composite.Chained.ChainedReport;
            var field = ScheduleInfo.BatchEntity + "." + ScheduleInfo.BatchField;
            var parts = chained == null ? new List<Report> { (Report)reportObject }
                : chained.ReportItems.Select(i => i.LoadReport(pageInfo, chained.ExecExportType)).Where(HoldsBatchField).ToList();
            if (parts.Count == 0)
                throw new System.InvalidOperationException("No report of the chained report reads the batch field " + field + ".");
            var rows = parts.SelectMany(report => Execute.ReportQuery.Build(pageInfo,
                Data.DataObjectBase.GetDropdownReport(pageInfo, field, null, 0, report.Filters, DropDownValueSearchDirection.Ascending), null).Run(null));
            return rows.Select(r => System.Convert.ToString(r[0])).Where(a => a != "").Distinct().ToList();
        }

        /// <summary>True when the report's data (its fields, filters and sorts) reads the batch field's data object.</summary>
        private bool HoldsBatchField(Report report)
        {
            return Execute.ReportQuery.GetReportFields(report)
                .Any(f => f.StartsWith(ScheduleInfo.BatchEntity + ".", System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The report's filters and-ed as a whole with the batch field's filter on the address.</summary>
        private void AddBatchFilter(Report report, string batchValue)
        {
            var field = ScheduleInfo.BatchEntity + "." + ScheduleInfo.BatchField;
            report.Filters.AddAnded(new Filter(pageInfo, field) { Operator = wrFilterOperator.EqualTo, Value = batchValue });
        }

        /// <summary>
        /// Runs the job's report to its export type (a chained report: its children in turn, joined); gives the file bytes, the
        /// extension of the file the run wrote and its row count. With batchValue, the report's rows are those whose batch field holds it
        /// (a chained report's: its parts that read the batch field, so filtered).
        /// </summary>
        internal byte[] RunReport(out string extension, out int rows, string batchValue = null)
        {
            var reportObject = ReportObject.FromXml(pageInfo, ReportXml);
            var chained = reportObject as Composite.Chained.ChainedReport;
            if (chained != null)
            {
                // a batch run: each part whose data holds the batch field runs embedded with the address's filter; the others
                // (whose rows are not the address's) are left out of its mail
                foreach (var item in batchValue == null ? new List<Composite.Chained.ReportItem>() : chained.ReportItems.ToList())
                {
                    var part = item.LoadReport(pageInfo, chained.ExecExportType);
                    if (!HoldsBatchField(part))
                    {
                        chained.ReportItems.Remove(item);
                        continue;
                    }
                    AddBatchFilter(part, batchValue);
                    item.EmbeddedReport = part.GetOuterXml();
                    item.FilterValues.Clear();
                }
                var execution = new Composite.Chained.ExecuteChained(pageInfo, chained, wrExportType.Default, null, null);
                execution.Execute();
                var output = execution.GetOutputBytes();
                if (output == null)
                    throw new System.InvalidOperationException("The report '" + chained.Name + "' did not run: " + execution.GetStatus().msg);
                extension = Path.GetExtension(execution.DownloadFn).Substring(1);
                rows = execution.GetStatus().rowCnt;
                return output;
            }
            var report = reportObject as Report;
            if (report == null) throw new System.InvalidOperationException("The job holds no report to run.");
            if (batchValue != null) AddBatchFilter(report, batchValue);
            if (ScheduleInfo.IsExecutionCache)
                report.ExecutionCacheFile = Execute.ExecuteReport.GetCacheFile(pageInfo.SetupData.TempPath, JobInfo.JobId);
            // under the job's id: a synchronous caller takes the run's html pages and meta file
            var run = new Execute.ExecuteReport(pageInfo, JobInfo.JobId, report, report.ExecExportType, true, false);
            run.Execute();
            var data = run.GetOutputBytes();
            if (data == null) throw new System.InvalidOperationException("The report '" + report.Name + "' did not run: " + run.GetStatus().msg);
            extension = Path.GetExtension(run.DownloadFn).Substring(1); // as the run wrote it: a merged docx/xlsm template keeps its own
            rows = run.GetStatus().rowCnt;
            return data;
        }
    }
}
