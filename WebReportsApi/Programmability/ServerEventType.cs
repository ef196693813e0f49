namespace WebReports.Api.Programmability
{
    /// <summary>The points where a configured server event can run.</summary>
    public enum ServerEventType
    {
        Exception,
        OnGetUserPreference,
        OnSetUserPreference,
        BeforeOpenParameterForm,
        OnOkFiltersDialog,
        OnOkParametersDialog,
        PromptParameters,
        RenderingDataFieldsSortFields,
        ReportExecParametersLoad,
        ReportFiltersDialogOkAction,
        ReportParametersDialogOkAction,
        ReportsCtrlLoadData,
        OnReportExecuteStart, OnExecuteSqlStatementConstructed, OnFilterSqlStatmentConstructed
    }
}
