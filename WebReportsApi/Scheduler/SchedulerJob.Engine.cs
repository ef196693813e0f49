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

        /// <summary>A batch job's recipients: the distinct values of its batch field (BatchEntity.BatchField) under the report's filters.</summary>
        internal List<string> GetBatchAddresses()
        {
            var report = (Report)ReportObject.FromXml(pageInfo, ReportXml);
            var field = ScheduleInfo.BatchEntity + "." + ScheduleInfo.BatchField;
            var list = Data.DataObjectBase.GetDropdownReport(pageInfo, field, null, 0, report.Filters, DropDownValueSearchDirection.Ascending);
            var rows = Execute.ReportQuery.Build(pageInfo, list, null).Run(null);
            return rows.Select(r => System.Convert.ToString(r[0])).Where(a => a != "").Distinct().ToList();
        }

        /// <summary>
        /// Runs the job's report to its export type (a chained report: its children in turn, joined); gives the file bytes, the
        /// extension of the file the run wrote and its row count. With batchValue, the report's rows are those whose batch field holds it.
        /// </summary>
        internal byte[] RunReport(out string extension, out int rows, string batchValue = null)
        {
            var reportObject = ReportObject.FromXml(pageInfo, ReportXml);
            var chained = reportObject as Composite.Chained.ChainedReport;
            if (chained != null)
            {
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
            if (batchValue != null)
            {
                var filters = report.Filters;
                if (filters.Count > 0)
                {
                    // the report's filters in brackets of their own (counted: those grouped only with the next closed where ReportQuery
                    // closes them), and-ed with the address's, so an or among them keeps to the address's rows
                    if (filters.All(f => f.GroupEndCnt == 0))
                    {
                        for (int i = filters.Count - 1; i > 0; i--)
                        {
                            filters[i].GroupEndCnt = filters[i - 1].GroupStartCnt;
                        }
                        filters[filters.Count - 1].GroupEndCnt += filters[filters.Count - 1].GroupStartCnt;
                    }
                    filters[0].GroupStartCnt++;
                    filters[filters.Count - 1].GroupEndCnt++;
                    filters[filters.Count - 1].AndOrWithNext = wrFilterAndOrWithNext.And;
                }
                var field = ScheduleInfo.BatchEntity + "." + ScheduleInfo.BatchField;
                filters.Add(new Filter(pageInfo, field) { Operator = wrFilterOperator.EqualTo, Value = batchValue });
            }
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
