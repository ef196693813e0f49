using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using WebReports.Api.Common;

namespace WebReports.Api.Execute
{
    /// <summary>Stage of a run. Transmit: the output is being sent; Complete: the run is done; Error (6) carries the message.</summary>
    public enum ExecutionPhase { Queued = 0, Initialize = 1, Query = 2, Process = 3, Export = 4, Transmit = 5, Error = 6, Cancelled = 7, Complete = 8 }

    /// <summary>The status the client polls while a report runs.</summary>
    public partial class ExecuteStatusData
    {
        public ExecutionPhase phase;
        public bool isExecuting;
        public string msg;
        public int rowCnt;
        public int pageCnt;
    }

    /// <summary>A report run that the ExecutionManager holds: started in the background, polled, cancelled, sent.</summary>
    public interface IExecution
    {
        Guid Id { get; }
        string Name { get; }
        /// <summary>The output file of the run.</summary>
        string DownloadFn { get; }
        void Execute();
        ExecuteStatusData GetStatus();
        void Cancel();
        void Transmit(PageInfo pageInfo);
        /// <summary>What the run keeps beside its output (ExecuteReport.ReportCustomData), null when nothing.</summary>
        object Custom { get; }
    }

    /// <summary>The runs of this process, by id: started in the background and kept until their output is fetched.</summary>
    public static partial class ExecutionManager
    {
        private static readonly ConcurrentDictionary<Guid, IExecution> executions = new ConcurrentDictionary<Guid, IExecution>();

        /// <summary>Registers the run, starts it on the thread pool and returns its id at once.</summary>
        public static Guid ExecuteAsync(PageInfo pageInfo, IExecution execution)
        {
            executions[execution.Id] = execution;
            Task.Run(() => execution.Execute());
            return execution.Id;
        }

        public static IExecution GetActiveExecution(Guid executionId)
        {
            IExecution execution;
            return executions.TryGetValue(executionId, out execution) ? execution : null;
        }

        public static IExecution GetExecution(PageInfo pageInfo, Guid executionId)
        {
            return GetActiveExecution(executionId);
        }

        /// <summary>The run by id; the temp paths name where a run of another server keeps its files (not held here).</summary>
        public static IExecution GetExecution(PageInfo pageInfo, string tempPath, string sharedTempPath, Guid executionId)
        {
            return GetActiveExecution(executionId);
        }

        /// <summary>Removes the run from the list and returns it (its output is being fetched).</summary>
        public static IExecution DeleteExecution(Guid executionId)
        {
            IExecution execution;
            return executions.TryRemove(executionId, out execution) ? execution : null;
        }
    }
}
