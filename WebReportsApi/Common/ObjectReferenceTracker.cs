using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Web;

namespace WebReports.Api.Common
{
    /// <summary>Counts the live engine objects by kind, for the status page.</summary>
    public static partial class ObjectReferenceTracker
    {
        private static readonly ConcurrentDictionary<string, int> Counts = new ConcurrentDictionary<string, int>();

        public static void Add(object obj) { Counts.AddOrUpdate(obj.GetType().Name, 1, (k, n) => n + 1); }

        public static void Remove(object obj) { Counts.AddOrUpdate(obj.GetType().Name, 0, (k, n) => Math.Max(0, n - 1)); }

        /// <summary>The status as an HTML table: version, uptime, memory and the live objects by kind.</summary>
        public static string HtmlLogStatus()
        {
            Process process = Process.GetCurrentProcess();
            var html = new StringBuilder("<table class=\"wrStatusTable\">");
            Action<string, object> row = (name, value) => html.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>", HttpUtility.HtmlEncode(name), HttpUtility.HtmlEncode(Convert.ToString(value)));
            row("Version", Utilities.GetVersion());
            row("Started", process.StartTime.ToUniversalTime().ToString("u"));
            row("Uptime", DateTime.Now - process.StartTime);
            row("Memory (MB)", GC.GetTotalMemory(false) / (1024 * 1024));
            foreach (var count in Counts.OrderBy(c => c.Key))
                row(count.Key, count.Value);
            return html.Append("</table>").ToString();
        }
    }
}
