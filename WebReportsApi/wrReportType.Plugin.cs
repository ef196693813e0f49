namespace WebReports.Api
{
    // Until the owner's files land.
    public enum wrReportType
    {
        Simple, Express, Advanced, Crosstab, Dashboard, Chained, Composite, ExpressView
    }
}
