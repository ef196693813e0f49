using System;
using System.IO;
using WebReports.Api.Common;
using WebReports.Api.Export;

namespace WebReports.Api.Execute
{
    /// <summary>
    /// A run that another server of a web farm holds: this server reaches it only through its output files in the
    /// shared temp folder (DownloadFn, its html pages and meta file), so status is read from those files.
    /// </summary>
    public partial class ActiveRemoteExecution : IExecution
    {
        public ActiveRemoteExecution(Guid id, string name, string downloadFn)
        {
            Id = id;
            Name = name;
            DownloadFn = downloadFn;
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public string DownloadFn { get; private set; }

        /// <summary>Runs on its own server.</summary>
        public void Execute() { }

        public ExecuteStatusData GetStatus()
        {
            bool done = File.Exists(DownloadFn);
            return new ExecuteStatusData { phase = done ? ExecutionPhase.Complete : ExecutionPhase.Query, isExecuting = !done, pageCnt = done ? HtmlExporter.GetPageCount(this) : 0 };
        }

        /// <summary>The html of pages startPage to endPage (-1: startPage alone), null when there is none.</summary>
        public string GetPage(int startPage, int endPage)
        {
            return HtmlExporter.GetHtml(null, this, null, startPage, endPage);
        }

        public string GetMetaContent()
        {
            return HtmlExporter.GetMetaContent(null, this);
        }

        /// <summary>Only its own server can stop it.</summary>
        public void Cancel() { }

        public void Transmit(PageInfo pageInfo)
        {
            var context = System.Web.HttpContext.Current;
            if (context == null || !File.Exists(DownloadFn)) return;
            context.Response.AppendHeader("Content-Disposition", "attachment;filename*=UTF-8''" + Uri.EscapeDataString(Path.GetFileName(Name) + Path.GetExtension(DownloadFn)));
            context.Response.ContentType = "application/" + Path.GetExtension(DownloadFn).Substring(1);
            context.Response.TransmitFile(DownloadFn);
            // the file alone, as ExecuteReport.Transmit sends it
            context.Response.Flush();
            context.Response.SuppressContent = true;
        }
    }
}
