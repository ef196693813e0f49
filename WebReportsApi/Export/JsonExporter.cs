using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebReports.Api.Common;
using WebReports.Api.Execute;

namespace WebReports.Api.Export
{
    /// <summary>A run's laid-out rows as JSON, a chunk at a time (the dashboard and ExpressView tiles page through them).</summary>
    public static partial class JsonExporter
    {
        /// <summary>Rows startIndex to endIndex (inclusive; endIndex below 0: to the last) of the run with the total row count; null while it has no output.</summary>
        public static string GetJson(PageInfo pageInfo, IExecution execution, int startIndex, int endIndex)
        {
            var run = execution as ExecuteReport;
            if (run == null || run.Output == null) return null;
            var rows = run.Output.Rows;
            int start = Math.Max(0, startIndex), end = endIndex < 0 ? rows.Count - 1 : Math.Min(endIndex, rows.Count - 1);
            return Chunk(rows.Count, rows.Skip(start).Take(Math.Max(0, end - start + 1)).Select(r => new { section = r.Section, values = r.Values.Select(v => v is DBNull ? null : v) }));
        }

        internal static string Chunk(int rowCount, object rows)
        {
            return JsonConvert.SerializeObject(new { rowCount, rows }, new JsonSerializerSettings { DateFormatString = "yyyy-MM-dd" });
        }
    }
}

namespace WebReports.Api.Execute
{
    public partial class ActiveRemoteExecution
    {
        /// <summary>Rows startIndex to endIndex of the other server's json output (DownloadFn), null when its output is not json or not there yet.</summary>
        public string GetJsonChunks(int startIndex, int endIndex)
        {
            if (!".json".Equals(Path.GetExtension(DownloadFn), StringComparison.OrdinalIgnoreCase) || !File.Exists(DownloadFn)) return null;
            var rows = (JArray)JObject.Parse(File.ReadAllText(DownloadFn))["rows"] ?? new JArray();
            int start = Math.Max(0, startIndex), end = endIndex < 0 ? rows.Count - 1 : Math.Min(endIndex, rows.Count - 1);
            return Export.JsonExporter.Chunk(rows.Count, rows.Skip(start).Take(Math.Max(0, end - start + 1)));
        }
    }
}
