namespace WebReports.Api.Common
{
    /// <summary>Where a custom function can be used: formulas, filters, as an aggregate, or on the report server.</summary>
    public enum UdfFunctionAvailableType { Formulas = 0, Filters = 1, Filter = Filters, FilterFunctions = Filters, Aggregate = 2, ReportServer = 3 }
}
