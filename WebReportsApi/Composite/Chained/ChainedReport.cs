using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using NPOI.SS.UserModel;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using WebReports.Api.CloudStorage;
using WebReports.Api.Common;
using WebReports.Api.Execute;
using WebReports.Api.Export;
using WebReports.Api.Reports;

namespace WebReports.Api.Composite.Chained
{
    public enum ReportNoDataRenderAction { CreatePageWithoutDataError = 0, CreatePageWithDataError = 1, NoPage = 2, Skip = NoPage, Show = CreatePageWithoutDataError }

    public partial class ChainedMain
    {
        public ReportNoDataRenderAction ReportNoDataAction { get; set; }
    }

    /// <summary>A report of a chained report (or a dashboard's report tile): its name or embedded XML, and the values it runs with.</summary>
    public partial class ReportItem
    {
        public ReportItem(PageInfo pageInfo) { }
        [JsonConstructor] ReportItem() { }

        public string Report { get; set; } = "";
        public string ReportType { get; set; } = "";
        /// <summary>The child report's XML, kept with the chained report (see EmbedChildReports).</summary>
        public string EmbeddedReport { get; set; } = "";
        public string UdfData { get; set; } = "";
        public List<FilterValue> FilterValues { get; set; } = new List<FilterValue>();
        public List<ParameterValue> ParameterValues { get; set; } = new List<ParameterValue>();
        public List<FilterPrompt> FilterPrompts { get; set; } = new List<FilterPrompt>();
        public List<ParameterPrompt> ParameterPrompts { get; set; } = new List<ParameterPrompt>();

        /// <summary>
        /// The child report (an ExpressView converted): its embedded copy when there is one, else the stored report, with the item's
        /// values applied; an ExpressView to an Excel or csv export type with its groups flattened as the view says.
        /// </summary>
        public Report LoadReport(PageInfo pageInfo, wrExportType exportType)
        {
            var stored = string.IsNullOrEmpty(EmbeddedReport)
                ? pageInfo.ReportObjectFactory.LoadFromRepository(Report, UdfData)
                : ReportObject.FromXml(pageInfo, EmbeddedReport);
            if (stored == null)
                throw new WrUserMessage("ReportNotFoundMsg", Report);
            // an ExpressView child (the designer's report tree offers them) runs as its converted report, as the chained viewer converts it
            var view = stored as ExpressView.ExpressView;
            if (view != null)
            {
                var flatten = view.ExportSettings.FlattenGroupsInExcelAndCsv && (exportType == wrExportType.Excel || exportType == wrExportType.Csv);
                var options = new ExpressView.ExpressViewConverterOptions
                {
                    IncludePageHeader = true,
                    IncludeTotalsText = true,
                    IncludeColumnHeaderText = true,
                    FlattenGroups = flatten,
                    PadSectionsWithBlankRows = !flatten
                };
                stored = ExpressView.ExpressViewConverter.ConvertToAdvancedReport(pageInfo, view, options, true);
            }
            var report = stored as Report;
            if (report == null)
                throw new WrUserMessage("ChainedReportNotAdvancedMsg");
            if (!string.IsNullOrEmpty(EmbeddedReport)) report.Name = Report;
            CompositeReportUtils.ApplyValues(pageInfo, report, FilterValues, ParameterValues);
            return report;
        }
    }


    /// <summary>A chained report: several reports run one after the other into one output.</summary>
    public partial class ChainedReport : CompositeReport
    {
        public ChainedReport(PageInfo pageInfo) : base(pageInfo)
        {
            ReportType = wrReportType.Chained;
            Id = Guid.NewGuid().ToString();
            ExportType = wrExportType.Pdf;
        }

        public ChainedMain Main { get; set; } = new ChainedMain();
        public List<ReportItem> ReportItems { get; set; } = new List<ReportItem>();
        public bool Collate { get; set; }
        public string CollateColumn { get; set; }
        public bool PageBreak { get; set; } = true;
        public bool IsReadOnly { get; set; }

        /// <summary>A chained report from its stored XML.</summary>
        public static ChainedReport Deserialize(string xml)
        {
            var chained = new ChainedReport(null);
            chained.LoadXml(XElement.Parse(xml));
            return chained;
        }

        /// <summary>The chained report that runs a dashboard's report tiles, their reports embedded when asked.</summary>
        public static ChainedReport LoadFromDashboard(PageInfo pageInfo, Dashboard.DashboardReport dashboard, bool embedReports)
        {
            var chained = dashboard.ToChainedReport(pageInfo);
            if (embedReports) chained.EmbedChildReports();
            return chained;
        }

        /// <summary>Copies each child's stored XML into the chained report, so a scheduled run does not depend on the children staying put.</summary>
        public void EmbedChildReports()
        {
            foreach (var item in ReportItems.Where(i => string.IsNullOrEmpty(i.EmbeddedReport)))
            {
                var child = pageInfo.ReportObjectFactory.LoadFromRepository(item.Report, item.UdfData);
                if (child == null)
                    throw new WrUserMessage("ReportNotFoundMsg", item.Report);
                item.EmbeddedReport = child.GetOuterXml();
                item.ReportType = child.ReportType.ToString();
            }
        }

        public override XElement ToXml()
        {
            var e = base.ToXml();
            e.Add(new XElement("Description", Description ?? ""),
                new XElement("Chained", JsonConvert.SerializeObject(new Stored
                {
                    Main = Main, ReportItems = ReportItems, FilterPrompts = FilterPrompts, ParameterPrompts = ParameterPrompts,
                    Collate = Collate, CollateColumn = CollateColumn, PageBreak = PageBreak,
                    AllowOutputPdf = AllowOutputPdf, AllowOutputRtf = AllowOutputRtf, AllowOutputExcel = AllowOutputExcel, AllowOutputCsv = AllowOutputCsv
                })));
            return e;
        }

        public override void LoadXml(XElement e)
        {
            base.LoadXml(e);
            Description = (string)e.Element("Description");
            var s = JsonConvert.DeserializeObject<Stored>((string)e.Element("Chained") ?? "{}");
            Main = s.Main ?? new ChainedMain();
            ReportItems = s.ReportItems ?? new List<ReportItem>();
            FilterPrompts = s.FilterPrompts ?? new List<FilterPrompt>();
            ParameterPrompts = s.ParameterPrompts ?? new List<ParameterPrompt>();
            Collate = s.Collate;
            CollateColumn = s.CollateColumn;
            PageBreak = s.PageBreak;
            AllowOutputPdf = s.AllowOutputPdf;
            AllowOutputRtf = s.AllowOutputRtf;
            AllowOutputExcel = s.AllowOutputExcel;
            AllowOutputCsv = s.AllowOutputCsv;
        }

        class Stored
        {
            public ChainedMain Main;
            public List<ReportItem> ReportItems;
            public List<FilterPrompt> FilterPrompts;
            public List<ParameterPrompt> ParameterPrompts;
            public bool Collate;
            public string CollateColumn;
            public bool PageBreak = true;
            // the designer's output choices (ClientChainedOptions.AllowExport*), all allowed in chained reports stored without them
            public bool AllowOutputPdf = true, AllowOutputRtf = true, AllowOutputExcel = true, AllowOutputCsv = true;
        }
    }

    /// <summary>
    /// Runs a chained report: each child report in turn to the export type; the outputs are joined in order (html and
    /// rtf with a page break between reports when PageBreak is set, pdf pages, Excel sheets). A child without rows is left
    /// out when the no-data action is NoPage.
    /// </summary>
    public partial class ExecuteChained : IExecution
    {
        readonly PageInfo pageInfo;
        readonly ChainedReport report;
        readonly wrExportType exportType;
        readonly object sync = new object();
        ExecuteStatusData status = new ExecuteStatusData { phase = ExecutionPhase.Queued, isExecuting = true };
        volatile ExecuteReport current;
        volatile bool cancelled;

        public ExecuteChained(PageInfo pageInfo, ChainedReport report, wrExportType exportType, string udfData, string parentId)
        {
            this.pageInfo = pageInfo;
            this.report = report;
            this.exportType = exportType == wrExportType.Default || exportType == wrExportType.None ? report.ExecExportType : exportType;
            Id = Guid.NewGuid();
        }

        public Guid Id { get; private set; }
        public string Name { get { return report.Name; } }
        public string DownloadFn { get; private set; }

        public void Execute()
        {
            var parts = new List<string>();
            int rows = 0;
            try
            {
                Set(ExecutionPhase.Initialize, null);
                if (report.ReportItems.Count == 0) throw new WrUserMessage("ChainedReportNoReportsMsg");
                foreach (var item in report.ReportItems)
                {
                    if (cancelled) throw new OperationCanceledException();
                    var child = item.LoadReport(pageInfo, exportType);
                    Set(ExecutionPhase.Query, child.Name);
                    current = new ExecuteReport(pageInfo, child, exportType, false);
                    current.Execute();
                    var s = current.GetStatus();
                    if (s.phase != ExecutionPhase.Complete) throw new Exception(child.Name + ": " + s.msg);
                    rows += s.rowCnt;
                    if (s.rowCnt == 0 && report.Main.ReportNoDataAction == ReportNoDataRenderAction.NoPage) continue;
                    parts.Add(current.DownloadFn);
                }
                Set(ExecutionPhase.Export, null);
                DownloadFn = parts.Count == 0 ? null : Join(parts);
                lock (sync) status.rowCnt = rows;
                Set(ExecutionPhase.Complete, null);
            }
            catch (Exception e)
            {
                Set(cancelled ? ExecutionPhase.Cancelled : ExecutionPhase.Error, cancelled ? "Cancelled" : e.Message);
            }
        }

        string Join(List<string> parts)
        {
            // every type is joined (pdf and Excel kept only the first child's file)
            if (parts.Count == 1) return parts[0];
            var fn = Path.Combine(Path.GetDirectoryName(parts[0]), Id + Path.GetExtension(parts[0]));
            var sep = exportType == wrExportType.Html ? (report.PageBreak ? "<div style=\"page-break-after:always\"></div>" : "") : Environment.NewLine;
            var rtfBodies = parts.Select(p => File.ReadAllText(p).Replace(FileExporter.RtfHead, "").TrimEnd('}'));
            if (exportType == wrExportType.Pdf || exportType == wrExportType.PdfSnapshot)
                JoinPdf(parts, fn);
            else if (exportType == wrExportType.Excel)
                JoinExcel(parts, fn);
            else if (exportType == wrExportType.Rtf || exportType == wrExportType.Word)
                File.WriteAllText(fn, FileExporter.RtfHead + string.Join(report.PageBreak ? @"\page " : "", rtfBodies) + "}", Encoding.ASCII);
            else
                File.WriteAllText(fn, string.Join(sep, parts.Select(File.ReadAllText)));
            CloudStorageBase.StoreTempFile(pageInfo, fn, CloudStoragePathType.Temp);
            return fn;
        }

        /// <summary>The children's pdf pages in order (PDFsharp).</summary>
        static void JoinPdf(List<string> parts, string fn)
        {
            var doc = new PdfDocument();
            foreach (var part in parts)
                using (var child = PdfReader.Open(part, PdfDocumentOpenMode.Import))
                    foreach (var page in child.Pages)
                        doc.AddPage(page);
            doc.Save(fn);
        }

        /// <summary>The first child's workbook with the others' sheets after its own, in order (NPOI); a name taken twice gets a number.</summary>
        static void JoinExcel(List<string> parts, string fn)
        {
            IWorkbook book;
            using (var fs = File.OpenRead(parts[0])) book = WorkbookFactory.Create(fs);
            foreach (var part in parts.Skip(1))
                using (var fs = File.OpenRead(part))
                {
                    var child = WorkbookFactory.Create(fs);
                    for (int i = 0; i < child.NumberOfSheets; i++)
                    {
                        var name = child.GetSheetName(i);
                        if (book.GetSheet(name) != null)
                            name = name.Substring(0, Math.Min(name.Length, 27)) + " " + (book.NumberOfSheets + 1);
                        child.GetSheetAt(i).CopyTo(book, name, true, true);
                    }
                }
            using (var fs = File.Create(fn)) book.Write(fs);
        }

        void Set(ExecutionPhase phase, string msg)
        {
            lock (sync) { status.phase = phase; status.msg = msg; status.isExecuting = phase < ExecutionPhase.Transmit; }
        }

        public ExecuteStatusData GetStatus()
        {
            lock (sync) return new ExecuteStatusData { phase = status.phase, isExecuting = status.isExecuting, msg = status.msg, rowCnt = status.rowCnt };
        }

        public void Cancel()
        {
            cancelled = true;
            var c = current;
            if (c != null) c.Cancel();
        }

        /// <summary>Sends the joined output of a finished run to the current web response (in-session mode), as ExecuteReport does.</summary>
        public void Transmit(PageInfo pageInfo)
        {
            if (GetStatus().phase == ExecutionPhase.Complete && exportType != wrExportType.Html)
                ExecuteReport.Transmit(pageInfo, DownloadFn, report.BaseName);
        }

        /// <summary>The joined output of the finished run, null when it did not finish.</summary>
        public byte[] GetOutputBytes()
        {
            return GetStatus().phase == ExecutionPhase.Complete && DownloadFn != null ? File.ReadAllBytes(DownloadFn) : null;
        }
    }
}
