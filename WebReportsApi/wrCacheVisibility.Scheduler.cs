namespace WebReports.Api
{
    /// <summary>Who sees a cached report: its user, its company, or everyone (in that order of width).</summary>
    public enum wrCacheVisibility { User = 0, Company = 1, Global = 2 }
}
