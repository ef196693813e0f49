namespace WebReports.Api.Common
{
    /// <summary>Which designer the session works in (the UI shows the tabs and exports that fit it).</summary>
    public enum wrReportDesignerMode
    {
        /// <summary>A session in none of the modes below (the default; ReportDesigner is the ETL report designer's tree).</summary>
        None,
        ReportDesigner,
        Basic,
        Advanced,
        Optimized,
        ExpressView,
        DashboardDesigner,
        Etl,
        ETL = Etl
    }
}
