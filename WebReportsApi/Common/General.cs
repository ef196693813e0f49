using WebReports.Api;
using System.Xml.Serialization;

namespace WebReports.Api.Common
{
    /// <summary>A database type's provider and the schemas its object lists read from.</summary>
    public partial class ProviderSettings
    {
        public string Provider { get; set; }
        public string TableSchema { get; set; }
        public string ViewSchema { get; set; }
        public string FunctionSchema { get; set; }
        public string ProcedureSchema { get; set; }
    }

    /// <summary>The general settings of a setup config (the admin console's General page and SetGeneralProperty).</summary>
    public partial class General
    {
        /// <summary>The role named here is the session's active one and cannot be deleted.</summary>
        public string ActiveRoleId { get; set; }
        // The database types' provider settings are fields: the config keeps them (XmlSerializer writes public fields), but they are
        // no general setting of their own, so REST Settings (General's read-write properties) neither lists nor takes them.
        public ProviderSettings DB2 = new ProviderSettings();
        public ProviderSettings Informix = new ProviderSettings();
        public ProviderSettings MsSql = new ProviderSettings();
        public ProviderSettings MySql = new ProviderSettings();
        public ProviderSettings ODBC = new ProviderSettings();
        public ProviderSettings Oracle = new ProviderSettings();
        public ProviderSettings Postgres = new ProviderSettings();
        public bool AreDateFunctionsLoaded { get; set; }
        public bool AreFormulaFunctionsLoaded { get; set; }
        public string VersionNumber { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
        public string ReportPath { get { return Own(reportPath, r => r.ReportPath); } set { reportPath = value; } }
        public bool AllowHomeDirect { get; set; }
        public bool AllowHtmlOutput { get; set; } = true;
        public bool AllowExcelOutput { get; set; } = true;
        public bool AllowPdfOutput { get; set; } = true;
        public bool AllowRtfOutput { get; set; } = true;
        public bool AllowCsvOutput { get; set; } = true;
        public bool WriteBOMtoCsv { get; set; }
        public wrExportType DefaultOutputType { get; set; }
        public bool IsWriteLog { get; set; }
        public string LoggingLevel { get; set; }
        public string CustomCode { get; set; }
        public string DateFormat { get { return Own(dateFormat, r => r.DateFormat); } set { dateFormat = value; } }
        public string TimeFormat { get { return Own(timeFormat, r => r.TimeFormat); } set { timeFormat = value; } }
        public string DateTimeFormat { get { return Own(dateTimeFormat, r => r.DateTimeFormat); } set { dateTimeFormat = value; } }
        public wrDateTimeTreatedAs DateTimeTreatedAs { get; set; }
        public bool IsReadFilterValues { get { return Own(isReadFilterValues, r => r.ReadFilterValuesStr); } set { isReadFilterValues = value; } }
        public int DbTimeout { get { return Own(dbTimeout, r => r.DbTimeoutStr); } set { dbTimeout = value; } }
        public int DbRowLimit { get; set; }
        public int VisualizationDbRowLimit { get; set; }
        public string CallTypeParamName { get; set; }
        public string ColumnParamName { get; set; }
        public string FilterParamName { get; set; }
        public string FullFilterParamName { get; set; }
        public string SortParamName { get; set; }
        public string DataCategoryParamName { get; set; }
        public string ObjectIdParamName { get; set; }
        public string DbRowLimitParamName { get; set; }
        public string DbRowRangeStartParamName { get; set; }
        public string DbRowRangeEndParamName { get; set; }
        public bool IsShowGrid { get { return Own(isShowGrid, r => r.ShowGridStr); } set { isShowGrid = value; } }
        public bool IsDebugging { get; set; }
        public string DebugExtractionPassword { get; set; }
        public string RESTKey { get; set; }
        public bool IsShowPdfTemplate { get; set; }
        public bool IsDashboardPromptAtExecution { get; set; }
        public bool IsDashboardShowUrlItemButton { get; set; }
        public bool IsVisualizationShowKeyword { get; set; }
        public bool IsShowChartWizard { get; set; }
        public bool IsShowMapWizard { get; set; }
        public bool IsShowGoogleMapWizard { get; set; }
        public bool IsShowGaugeWizard { get; set; }
        public string MapTermsSignature { get; set; }
        public bool IsShowLinkReport { get; set; }
        public bool IsShowLinkReportFields { get; set; }
        public bool IsShowLinkReportFormula { get; set; }
        public bool IsShowLinkAction { get; set; }
        public bool IsShowInsertImage { get; set; }
        public string ExpirationDateStr { get; set; }
        public bool IsHtmlPaging { get; set; }
        public int WindowHeight { get; set; }
        public int WindowWidth { get; set; }
        public string SeparatorSymbol { get { return Own(separatorSymbol, r => r.SeparatorSymbol); } set { separatorSymbol = value; } }
        public string CurrencySymbol { get { return Own(currencySymbol, r => r.CurrencySymbol); } set { currencySymbol = value; } }
        public string DecimalSymbol { get { return Own(decimalSymbol, r => r.DecimalSymbol); } set { decimalSymbol = value; } }
        public bool IsDataMapping { get; set; }
        public bool IsShowJoinFields { get; set; }
        public bool IsDetectJoinedObjects { get; set; }
        public string TempPath { get; set; }
        public string TempCloudService { get; set; }
        /// <summary>The kind of store TempCloudService names (Local when none).</summary>
        [XmlIgnore] public wrCloudServiceType TempCloudServiceType { get { return CloudStorage.CloudStorageBase.GetServiceType(TempCloudService); } }
        public bool IsShowScheduleReports
        {
            get { return Own(isShowScheduleReports, r => r.ShowScheduleReportsStr); }
            set { isShowScheduleReports = value; }
        }
        public bool IsShowScheduleReportsManager
        {
            get { return Own(isShowScheduleReportsManager, r => r.ShowScheduleReportsManagerStr); }
            set { isShowScheduleReportsManager = value; }
        }
        public wrScheduleManagerViewLevel ScheduleManagerViewLevel
        {
            get { return Own(scheduleManagerViewLevel, r => r.ScheduleManagerViewLevelStr); }
            set { scheduleManagerViewLevel = value; }
        }
        public bool IsShowScheduleReportsEmail
        {
            get { return Own(isShowScheduleReportsEmail, r => r.ShowScheduleReportsEmailStr); }
            set { isShowScheduleReportsEmail = value; }
        }
        public string ScheduleRemotingHost { get; set; } = "";
        public string SynchronousRemotingHost { get; set; } = "";
        public string SchedulerQueueService { get; set; }
        public string ReportScheduleEmailSubject { get; set; }
        public string ReportScheduleEmailBody { get; set; }
        public bool IsRenewSession { get; set; }
        public string PasswordRequirement { get; set; }
        public bool IsExecuteRemotely { get; set; }
        public int MaxTempFileAge { get; set; }
        public bool AllowExecuteNewFilters { get; set; }
        public string ExternalInterface { get; set; }
        public int DecimalPlaces { get; set; }
        public string ChartColors { get; set; }
        public string GeochartMapKey { get; set; }
        public string MapColors { get; set; }
        public string GoogleMapColors { get; set; }
        public string GoogleMapJSAPIKey { get; set; }
        public string GoogleMapGeocodeAPIKey { get; set; }
        public string GaugeColors { get; set; }
        public bool IsShowGroupFilters { get; set; }
        public bool IsShowTopN { get; set; }
        public bool IsShowJoinsWindow { get; set; }
        public bool IsShowAdvancedJoins { get; set; }
        public bool IsShowComplexJoins { get; set; }
        public bool IsShowCategoryAlias { get; set; }
        public bool IsShowEventsWindow { get; set; }
        public bool IsShowSQLWindow { get; set; }
        public bool IsShowReportParametersWindow { get; set; }
        public bool IsShowCrosstabReports
        {
            get { return Own(isShowCrosstabReports, r => r.ShowCrosstabReportsStr); }
            set { isShowCrosstabReports = value; }
        }
        public bool IsShowCrosstabWizard
        {
            get { return Own(isShowCrosstabWizard, r => r.ShowCrosstabWizardStr); }
            set { isShowCrosstabWizard = value; }
        }
        public bool IsShowDashboardReports
        {
            get { return Own(isShowDashboardReports, r => r.ShowDashboardReportsStr); }
            set { isShowDashboardReports = value; }
        }
        public bool IsShowChainedReports
        {
            get { return Own(isShowChainedReports, r => r.ShowChainedReportsStr); }
            set { isShowChainedReports = value; }
        }
        public bool IsShowExpressViews { get { return Own(isShowExpressViews, r => r.ShowExpressViewStr); } set { isShowExpressViews = value; } }
        public wrTutorialAvailability IsShowTutorialExpressView { get; set; }
        public wrTutorialAvailability IsShowTipsExpressView { get; set; }
        public bool IsAllowExpressViewLiveEdit
        {
            get { return Own(isAllowExpressViewLiveEdit, r => r.AllowExpressViewLiveEditStr); }
            set { isAllowExpressViewLiveEdit = value; }
        }
        public DataFieldsDisplay ExpressViewDataFieldsDisplay { get; set; }
        public wrExpressViewJoinAlgorithm ExpressviewJoinAlgorithm { get; set; }
        public bool IsShowDashboardExistingVisualizationReportButton { get; set; }
        public wrDataFieldsSearchMode DataFieldsSearchMode { get; set; }
        public bool IsUseSampleDataForDashboardVisualizationDesign { get; set; }
        public bool IsDashboardPromptKeywordByDefault { get; set; }
        public bool IsShowExpressReports
        {
            get { return Own(isShowExpressReports, r => r.ShowExpressReportsStr); }
            set { isShowExpressReports = value; }
        }
        public bool IsShowExpressReportsGrouping
        {
            get { return Own(isShowExpressReportsGrouping, r => r.ShowExpressReportsGroupingStr); }
            set { isShowExpressReportsGrouping = value; }
        }
        public bool IsShowExpressReportsFormulaButton
        {
            get { return Own(isShowExpressReportsFormulaButton, r => r.ShowExpressReportsFormulaButtonStr); }
            set { isShowExpressReportsFormulaButton = value; }
        }
        public bool IsShowExpressReportsStylingToolbar
        {
            get { return Own(isShowExpressReportsStylingToolbar, r => r.ShowExpressReportsStylingToolbarStr); }
            set { isShowExpressReportsStylingToolbar = value; }
        }
        public bool IsShowExpressReportsThemes
        {
            get { return Own(isShowExpressReportsThemes, r => r.ShowExpressReportsThemesStr); }
            set { isShowExpressReportsThemes = value; }
        }
        public bool IsShowAdvancedReports
        {
            get { return Own(isShowAdvancedReports, r => r.ShowAdvancedReportsStr); }
            set { isShowAdvancedReports = value; }
        }
        public bool IsShowGroupHeadersFormulaButton { get; set; }
        public bool IsAllowReportCustomSQLObjects
        {
            get { return Own(isAllowReportCustomSQLObjects, r => r.AllowReportCustomSQLObjectsStr); }
            set { isAllowReportCustomSQLObjects = value; }
        }
        public string ExcludeDataSourcesReportCustomSQL { get; set; }
        public bool IsSilentDashboardRefresh { get; set; }
        public int MinTileWidth { get; set; }
        public int MinDesktopWidth { get; set; }
        public bool IsOneCategoryLimit { get; set; }
        public bool IsAggregateRecordLevel { get; set; }
        public bool IsCacheServices { get; set; }
        public string SchedulerRecipientWindow { get; set; }
        public bool IsSchedulerShowReplyTo { get; set; }
        public string FilterExecutionWindow { get; set; }
        public bool IsShowIeDownloadButton { get; set; }
        public bool IsDeleteSchedulesUponReportDeletion { get; set; }
        public bool AllowMultipleSessions { get; set; }
        public bool IsShowScheduleNoEndDate { get; set; }
        public bool IsShowScheduleIntradayRecurrence { get; set; }
        public string TempUrl { get; set; }
        public wrUserPreferenceStorage UserPreferenceStorage { get; set; }
        public bool UserStartupReportOverwriteGettingStarted { get; set; }
        public int UserStartupReportMaxNum { get; set; }
        public wrExcelExportTarget ExcelExportTarget { get; set; }
        public bool AllowDependantFilters { get; set; }
        public wrLinkedReportDisplay LinkedReportDisplay { get; set; }
        public string LoadImageFuncParamPrefix { get; set; }
        public string LanguageFile { get { return Own(languageFile, r => r.LanguageFile); } set { languageFile = value; } }
        public bool IsShowHelp { get; set; }
        public string CustomHelpSource { get; set; }
        public bool IsEmailScheduledReports { get; set; }
        public bool IsEnableBatchReports { get; set; }
        public bool IsShowScheduleDeliveryTypeOptions { get; set; }
        public bool IsUseSecureRemotingChannel { get; set; }
        public bool IsShowTemplateUploadButton { get; set; }
        public int CrossTabMaximumFields { get; set; }
        public bool IsShowExportsInTab { get; set; }
        public wrUiManagedShowType IsShowHtmlToolbar { get; set; } = wrUiManagedShowType.Auto;
        public bool IsEnableScheduling { get; set; }
        public bool IsShowFilterDescription { get; set; }
        public wrFilterExecutionWindow DefaultFilterExecutionWindow { get; set; }
        public bool IsChangeableFilterExecutionWindow { get; set; }
        public bool IgnoreInaccessibleReportFolders { get; set; }
        public wrSchemaAccessType SchemaAccessType { get; set; }
        public decimal ServerTimeZoneOffset
        {
            get { return Own(serverTimeZoneOffset, r => r.ServerTimeZoneOffsetStr); }
            set { serverTimeZoneOffset = value; }
        }
        public bool IsShowEnhancedTooltips { get; set; }
        public bool IsSaveOnExecute { get; set; }
        public string ClientTimeZoneName { get { return Own(clientTimeZoneName, r => r.ClientTimeZoneName); } set { clientTimeZoneName = value; } }
        public bool IsShowReportUploadDownloadOptions { get; set; }
    }
}
