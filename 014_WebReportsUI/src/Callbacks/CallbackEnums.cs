namespace WebReports.UI.Callbacks
{
    /// <summary>
    /// Design modes a report can be edited in.
    /// </summary>
    public enum ReportDesignType
    {
        Dashboard,
        Advanced,
        CrossTab,
        Express
    }

    /// <summary>
    /// Windows of the report designer interface.
    /// </summary>
    public enum wrUiWindow
    {
        Design,
        Sorts,
        Filters,
        DynamicFilters,
        Joins,
        Data,
        Formula,
        Metadata,
        Linked,
        ConditionalFormat,
        FormulaEntities,
        None,
        Base,
        FormulaEditor,
        ConditionalWidgetUI
    }
}
