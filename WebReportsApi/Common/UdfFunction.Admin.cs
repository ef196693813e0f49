namespace WebReports.Api.Common
{
    /// <summary>Where a custom function can be used: formulas, filters, as an aggregate, or on the report server.</summary>
}
