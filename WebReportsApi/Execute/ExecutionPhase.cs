namespace WebReports.Api.Execute
{
    /// <summary>Where an execution is; the client reads 6 as Error.</summary>
    public enum ExecutionPhase
    {
        Start,
        Initialize,
        Load,
        Execute,
        Render,
        Transmit,
        Error
    }
}
