using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using WebReports.Api.Scheduler;

namespace WebReports.Api.Execute
{
    /// <summary>
    /// The execution cache: a cache job's run keeps its statement and rows (Report.ExecutionCacheFile: temp/ in the
    /// scheduler's output folder, under the job's id); a run of a report that uses cache execution, while its cache job
    /// is valid, takes those rows in place of the data source's when it would run the same statement.
    /// </summary>
    public partial class ExecuteReport
    {
        /// <summary>The file a cache job's run keeps its rows in (its temp folder, the job's id).</summary>
        public static string GetCacheFile(string tempPath, Guid jobId)
        {
            return Path.Combine(tempPath, jobId + ".cache");
        }

        /// <summary>The rows of the report's valid cache for this statement, or null.</summary>
        private List<object[]> ReadCache(ReportQuery query)
        {
            if (!report.UseCacheExecution || report.ExecutionCacheFile != null || !pageInfo.SetupData.IsUseCacheReportingActive || query.FiltersRows)
                return null;
            var parameters = pageInfo.SetupData.Parameters;
            var job = new ReportScheduler(pageInfo, false).GetInfoForCacheJob(report.Id, parameters.GetValue("companyId"), parameters.GetValue("userId"));
            if (job == null || !job.JobInfo.IsCacheValid || string.IsNullOrEmpty(job.JobInfo.OutputFile))
                return null;
            var file = GetCacheFile(Path.Combine(Path.GetDirectoryName(job.JobInfo.OutputFile), "temp"), job.JobInfo.JobId);
            if (!File.Exists(file))
                return null;
            using (var stream = File.OpenRead(file))
            {
                var cache = (object[])new BinaryFormatter().Deserialize(stream);
                return (string)cache[0] == query.SqlWithValues() ? (List<object[]>)cache[1] : null;
            }
        }

        /// <summary>A cache job's run keeps its statement and rows.</summary>
        private void WriteCache(ReportQuery query, List<object[]> data)
        {
            if (report.ExecutionCacheFile == null)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(report.ExecutionCacheFile));
            using (var stream = File.Create(report.ExecutionCacheFile))
                new BinaryFormatter().Serialize(stream, new object[] { query.SqlWithValues(), data });
        }
    }
}
