using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using WebReports.Api.Common;
using WebReports.Api.Execute;
using WebReports.Api.Reports;

namespace WebReports.Api.Export
{
    /// <summary>
    /// Html output in pages for the viewer: the page header rows, then RowsPerPage body rows (fewer where a row breaks the page), then the page
    /// footer rows on each page. Beside the run's file (DownloadFn, all pages) lie one file per page
    /// (_page{n}.htm) and the meta file (.meta: page and row counts).
    /// </summary>
    public static partial class HtmlExporter
    {
        public static void Write(Report report, ReportOutput output, string fileName)
        {
            var head = output.Rows.Where(r => r.Section == "Page Header").ToList();
            var foot = output.Rows.Where(r => r.Section == "Page Footer").ToList();
            var body = output.Rows.Where(r => r.Section != "Page Header" && r.Section != "Page Footer").ToList();
            var pages = Pages(body, Math.Max(1, report.RowsPerPage)); int count = pages.Count;
            var all = new StringBuilder();
            // a "load more" run's pages follow those the viewer has loaded of the run
            int loaded = report.ResumeDataPull ? report.CurrentLoadedPages : 0;
            for (int p = 1; p <= count; p++)
            {
                var html = Table(head.Concat(pages[p - 1]).Concat(foot), output.ColumnCount, loaded + p);
                File.WriteAllText(GetPageFn(fileName, loaded + p), html);
                all.Append(html);
            }
            File.WriteAllText(fileName, "<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(report.BaseName) + "</title></head><body>" + all + "</body></html>");
            var metaFn = Path.ChangeExtension(fileName, ".meta");
            // its rows count on from those of the ranges loaded before (the meta file they left)
            int rows = output.DataRowCount + (loaded > 0 && File.Exists(metaFn) ? new MetaData(File.ReadAllText(metaFn)).RowCount : 0);
            File.WriteAllText(metaFn, JsonConvert.SerializeObject(new { pageCount = loaded + count, rowCount = rows, name = report.Name,
                isResumable = report.MetOrExceededDbRowLimit }));
        }

        private static string Table(IEnumerable<OutputRow> rows, int columns, int page)
        {
            var sb = new StringBuilder("<table class=\"wrReportPage\"" + PageStyle + " data-page=\"" + page + "\">");
            foreach (var row in rows)
            {
                sb.Append("<tr class=\"wr").Append(row.Section.Replace(" ", "")).Append('"').Append(RowStyle(row)).Append('>');
                for (int i = 0; i < row.Values.Length; i++)
                    sb.Append("<td").Append(i == row.Values.Length - 1 && columns > row.Values.Length ? " colspan=\"" + (columns - i) + "\"" : "").Append(CellStyle(row, i)).Append(LinkAttributes(row, i)).Append('>')
                      .Append(WebUtility.HtmlEncode(row.GetText(i))).Append("</td>");
                sb.Append("</tr>");
            }
            return sb.Append("</table>").ToString();
        }

        private static string GetPageFn(string fileName, int page)
        {
            return Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "_page" + page + ".htm");
        }

        public static string GetMetaFn(IExecution execution)
        {
            return Path.ChangeExtension(execution.DownloadFn, ".meta");
        }

        public static string GetMetaContent(PageInfo pageInfo, IExecution execution)
        {
            var fn = GetMetaFn(execution);
            return File.Exists(fn) ? File.ReadAllText(fn) : null;
        }

        public static int GetPageCount(IExecution execution)
        {
            var meta = File.Exists(GetMetaFn(execution)) ? File.ReadAllText(GetMetaFn(execution)) : null;
            return meta == null ? 0 : (int)Newtonsoft.Json.Linq.JObject.Parse(meta)["pageCount"];
        }

        /// <summary>The html of pages startPage to endPage (-1: startPage alone); null when startPage does not exist.</summary>
        public static string GetHtml(PageInfo pageInfo, IExecution execution, object options, int startPage, int endPage)
        {
            if (endPage < startPage) endPage = startPage;
            var sb = new StringBuilder();
            for (int p = startPage; p <= endPage; p++)
            {
                var fn = GetPageFn(execution.DownloadFn, p);
                if (!File.Exists(fn)) break;
                sb.Append(File.ReadAllText(fn));
            }
            return sb.Length == 0 ? null : sb.ToString();
        }
    }
}
