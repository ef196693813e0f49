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
        // the names other code reads windows under: the unset window is the default (Design, where the designer's data
        // fields start), the formula editor's is Formula, and a conditional widget format's is ConditionalFormat
        None = Design,
        Base = Design,
        FormulaEditor = Formula,
        ConditionalWidgetUI = ConditionalFormat
    }
}
