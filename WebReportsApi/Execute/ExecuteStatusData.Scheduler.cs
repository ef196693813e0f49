namespace WebReports.Api.Execute
{
    // Until the execution part lands.
    public enum ExecutionPhase { Queued = 0, Initialize = 1, Query = 2, Process = 3, Export = 4, Transmit = 5, Error = 6, Cancelled = 7 }

    public partial class ExecuteStatusData
    {
        public ExecutionPhase phase;
        public bool isExecuting;
        public string msg;
    }
}
