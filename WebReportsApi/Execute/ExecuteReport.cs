using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Web;
using WebReports.Api.CloudStorage;
using WebReports.Api.Common;
using WebReports.Api.Export;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    /// <summary>
    /// One run of a report: check it, build and run its query, lay out the rows and write the output of the
    /// export type under the temp folder (DownloadFn).
    /// </summary>
    public partial class ExecuteReport : IExecution
    {
        private readonly PageInfo pageInfo;
        private readonly Report report;
        private readonly ParameterCollection parameters;
        private readonly object sync = new object();
        private ExecuteStatusData status = new ExecuteStatusData { phase = ExecutionPhase.Queued, isExecuting = true };
        private DbCommand command;
        private volatile bool cancelled;

        public ExecuteReport(PageInfo pageInfo, Report report, wrExportType exportType, bool isTest)
            : this(pageInfo, Guid.NewGuid(), report, exportType, isTest, false) { }

        public ExecuteReport(PageInfo pageInfo, Guid id, Report report, wrExportType exportType, bool isTest, bool isReExecute)
        {
            this.pageInfo = pageInfo;
            this.report = report;
            Id = id;
            ExportType = exportType == wrExportType.Default || exportType == wrExportType.None ? report.ExecExportType : exportType;
        }

        /// <param name="filterStr">The client's filter string (the form ReportFilterCollection.SetFilters reads): the run's filters; none: the report's.</param>
        /// <param name="groupFilterStr">The client's group filter string (GroupFilterCollection.SetFilters): the run's group filters; none: the report's.</param>
        public ExecuteReport(PageInfo pageInfo, Report report, wrExportType exportType, ParameterCollection parameters, string filterStr, string groupFilterStr)
            : this(pageInfo, report, exportType, false)
        {
            this.parameters = parameters;
            if (parameters != null) report.ExecParameters = parameters;
            report.ExecFilters = report.Filters;
            if (!string.IsNullOrWhiteSpace(filterStr))
            {
                report.ExecFilters = new ReportFilterCollection();
                report.ExecFilters.SetFilters(filterStr);
            }
            if (!string.IsNullOrWhiteSpace(groupFilterStr))
            {
                report.GroupFilters.SetFilters(groupFilterStr);
            }
        }

        /// <param name="filters">Filters with the values to run with, in place of the report's; none: the report's.</param>
        /// <param name="newFilters">Filters the caller added to the report; they are run too.</param>
        public ExecuteReport(PageInfo pageInfo, Report report, wrExportType exportType, ParameterCollection parameters, ReportFilterCollection filters, ReportFilterCollection newFilters = null)
            : this(pageInfo, report, exportType, false)
        {
            this.parameters = parameters;
            if (parameters != null) report.ExecParameters = parameters;
            report.ExecFilters = report.Filters;
            if (filters != null && filters != report.Filters)
            {
                report.ExecFilters = new ReportFilterCollection();
                report.ExecFilters.AddRange(filters.Concat((newFilters ?? new ReportFilterCollection()).Except(filters)));
            }
        }

        public Guid Id { get; private set; }
        public string Name { get { return report.Name; } set { report.Name = value; } }
        public ReportObject ReportObject { get { return report; } }
        public wrExportType ExportType { get; set; }
        public string DownloadFn { get; private set; }
        /// <summary>The laid-out rows of the finished run.</summary>
        public ReportOutput Output { get; private set; }

        public ExecuteStatusData GetStatus()
        {
            lock (sync) return new ExecuteStatusData { phase = status.phase, isExecuting = status.isExecuting, msg = status.msg, rowCnt = status.rowCnt, pageCnt = status.pageCnt };
        }

        private void SetPhase(ExecutionPhase phase, string msg = null)
        {
            lock (sync)
            {
                status.phase = phase;
                status.msg = msg;
                status.isExecuting = phase < ExecutionPhase.Transmit;
            }
        }

        public void Execute()
        {
            // the run's page info is the thread's (a formula's custom functions are the setup's)
            using (new PageInfoActive(pageInfo, "ExecuteReport.Execute"))
            try
            {
                SetPhase(ExecutionPhase.Initialize);
                report.ReportExecuteInit();
                ApplyDynamicFilters();
                FireReportExecuteStart();
                report.ExecFilters = report.ExecFilters ?? report.Filters; // a run's filters, prompted ones too, have their values
                if (report.ValidationErrors.Count > 0)
                {
                    report.ExecuteReturnValue = wrExecuteReturnValue.ValidationError;
                    SetPhase(ExecutionPhase.Error, string.Join(" ", report.ValidationErrors.Select(e => e.Message)));
                    return;
                }
                SetPhase(ExecutionPhase.Query);
                if (ExecuteRemotely()) return;
                var query = ReportQuery.Build(pageInfo, report, parameters, true);
                report.DataSources = new[] { query.DataSource.Name };
                var limit = report.RangeEnd > report.RangeStart && report.RangeStart > 0 ? report.RangeEnd - report.RangeStart : 0;
                var data = (limit == 0 ? ReadCache(query) : null) ?? query.Run(c => { command = c; if (cancelled) c.Cancel(); }, Math.Max(0, report.RangeStart - 1), limit);
                WriteCache(query, data);
                report.MetOrExceededDbRowLimit = limit > 0 && data.Count > limit;
                if (report.MetOrExceededDbRowLimit) data.RemoveAt(limit);
                if (cancelled) throw new OperationCanceledException();
                SetPhase(ExecutionPhase.Process);
                Output = ReportOutput.Render(report, query.Fields, ReportOutput.ApplyFilters(report, query.Fields, data));
                lock (sync) status.rowCnt = Output.DataRowCount;
                SetPhase(ExecutionPhase.Export);
                WriteOutput();
                if (File.Exists(DownloadFn))
                    CloudStorageBase.StoreTempFile(pageInfo, DownloadFn, CloudStoragePathType.Temp);
                report.ExecuteReturnValue = wrExecuteReturnValue.Success;
                SetPhase(ExecutionPhase.Complete);
            }
            catch (Exception e)
            {
                report.ExecuteReturnValue = cancelled ? wrExecuteReturnValue.Cancelled : wrExecuteReturnValue.Error;
                SetPhase(cancelled ? ExecutionPhase.Cancelled : ExecutionPhase.Error, cancelled ? "Cancelled" : e.Message);
            }
        }

        private void WriteOutput()
        {
            var dir = string.IsNullOrEmpty(pageInfo.SetupData.TempPath) ? Path.GetTempPath() : pageInfo.SetupData.TempPath;
            Directory.CreateDirectory(dir);
            DownloadFn = Path.Combine(dir, Id + "." + GetDownloadExt(ExportType, report.TemplateType, pageInfo));
            if (MergeTemplate()) return;
            switch (ExportType)
            {
                case wrExportType.Csv: FileExporter.WriteCsv(Output, DownloadFn); break;
                case wrExportType.Json: FileExporter.WriteJson(report, Output, DownloadFn); break;
                case wrExportType.Excel: FileExporter.WriteExcel(report, Output, DownloadFn); break;
                case wrExportType.Pdf: case wrExportType.PdfSnapshot: FileExporter.WritePdf(report, Output, DownloadFn); break;
                case wrExportType.Rtf: case wrExportType.Word: FileExporter.WriteRtf(Output, DownloadFn); break;
                case wrExportType.External: break;
                default:
                    HtmlExporter.Write(report, Output, DownloadFn);
                    CountFromMeta();
                    break;
            }
        }

        /// <summary>Runs the report once and throws when it fails.</summary>
        public void TestExecute()
        {
            Execute();
            var s = GetStatus();
            if (s.phase != ExecutionPhase.Complete) throw new Exception(s.msg);
        }

        /// <summary>The run's page and row counts from the meta file its html pages left (all the ranges a "load more" run has).</summary>
        private void CountFromMeta()
        {
            var meta = new HtmlExporter.MetaData(HtmlExporter.GetMetaContent(pageInfo, this));
            lock (sync)
            {
                status.pageCnt = meta.PageCount;
                status.rowCnt = meta.RowCount;
            }
        }

        /// <summary>The output bytes of the finished run, null when it did not finish.</summary>
        public byte[] GetOutputBytes()
        {
            return GetStatus().phase == ExecutionPhase.Complete && DownloadFn != null && File.Exists(DownloadFn) ? File.ReadAllBytes(DownloadFn) : null;
        }

        public void Cancel()
        {
            cancelled = true;
            var c = command;
            if (c != null) try { c.Cancel(); } catch (Exception) { }
        }

        /// <summary>Sends the output file of a finished run to the current web response (in-session mode).</summary>
        public void Transmit(PageInfo pageInfo)
        {
            if (GetStatus().phase == ExecutionPhase.Complete && ExportType != wrExportType.Html)
                Transmit(pageInfo, DownloadFn, report.BaseName);
        }

        /// <summary>
        /// Sends a run's output file to the current web response, named after its report; a file that is not here is
        /// fetched from the cloud temp store (General.TempCloudService).
        /// </summary>
        internal static void Transmit(PageInfo pageInfo, string downloadFn, string baseName)
        {
            var context = HttpContext.Current;
            if (context == null || downloadFn == null) return;
            CloudStorageBase.RetrieveTempFile(pageInfo, downloadFn);
            var fileName = baseName + Path.GetExtension(downloadFn);
            context.Response.AppendHeader("Content-Disposition", "attachment;filename*=UTF-8''" + Uri.EscapeDataString(fileName));
            context.Response.ContentType = "application/" + Path.GetExtension(downloadFn).Substring(1);
            context.Response.TransmitFile(downloadFn);
            // the file is the whole response: sent now, and the AJAX handler's answer written after it is not sent
            context.Response.Flush();
            context.Response.SuppressContent = true;
        }

        public static string GetDownloadExt(wrExportType exportType, string templateType, PageInfo pageInfo)
        {
            switch (exportType)
            {
                case wrExportType.Pdf: case wrExportType.PdfSnapshot: return "pdf";
                case wrExportType.Excel: return "xlsx";
                case wrExportType.Csv: return "csv";
                case wrExportType.Json: return "json";
                case wrExportType.Rtf: case wrExportType.Word: return "rtf";
                default: return "htm";
            }
        }
    }
}
