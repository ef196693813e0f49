namespace WebReports.Api.Common
{
    /// <summary>Which designer the session works in (the UI shows the tabs and exports that fit it).</summary>
    public enum wrReportDesignerMode
    {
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
