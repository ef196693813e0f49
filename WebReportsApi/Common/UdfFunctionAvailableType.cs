namespace WebReports.Api.Common
{
    /// <summary>Where a custom function can be used: in formulas, as an aggregate, in filters, or by the report server.</summary>
    public enum UdfFunctionAvailableType
    {
        Formulas,
        Aggregate,
        Filters,
        Filter = Filters,
        FilterFunctions = Filters,
        ReportServer
    }
}
