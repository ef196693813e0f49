namespace WebReports.Api
{
    /// <summary>What a scheduled job does with its report. The other names are spellings the callers use for the same kinds.</summary>
    public enum wrSchedulerJobType
    {
        Report = 0, Batch = 1, Cache = 2, Etl = 3, RepeatinglJob = 4,
        Standard = Report, BatchFull = Batch, CacheReport = Cache, ExecutionCache = Cache, ETL = Etl, ExecutionEtl = Etl
    }
}
