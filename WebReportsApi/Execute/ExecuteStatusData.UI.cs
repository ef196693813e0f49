namespace WebReports.Api.Execute
{
    /// <summary>An execution's status as the client polls it.</summary>
    public partial class ExecuteStatusData
    {
        public ExecutionPhase phase;
        public string msg;
    }
}
