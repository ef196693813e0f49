using WebReports.Api;
using WebReports.Api.Data;
using WebReports.Api.Common;

namespace WebReports.UI.Callbacks.Data
{
    /// <summary>
    /// The AdminGeneralFeatureOkParcel serializes the data from the Features section of the
    /// Admin Config/Admin page into a single object to be unserialized
    /// </summary>
    public class AdminGeneralFeatureOkParcel
    {
        public bool ShowCrosstabReports;
        public bool ShowCrosstabWizard;
        public bool ShowDashboardReports;
        public bool ShowChainedReports;
        public bool ShowExpressViews;
        public bool ShowAdvancedReports;
        public bool AllowExpressViewLiveEdit;
        public DataFieldsDisplay ExpressViewDataFieldsDisplay;
        public wrExpressViewJoinAlgorithm ExpressViewJoinAlgorithm;
        public wrTutorialAvailability ShowTutorialExpressView;
        public wrTutorialAvailability ShowTipsExpressView;

        public bool DashboardPromptAtExecution;
        public bool DashboardShowUrlItemButton;
        public bool DashboardShowNewVisualizationButton;
        public bool DashboardShowExistingVisualizationButton;
        public bool DashboardPromptKeywordByDefault;
        public bool DashboardUseSampleDataForVisualizationDesign;
        public int VisualizationDbRowLimit;
        public bool SilentDashboardRefresh;
        public int MinTileWidth;
        public int MinDesktopWidth;
        public bool VisualizationShowKeyword;
        /// <summary>
        /// The four wizard flags are declared together on one line but are separate settings.
        /// </summary>
        public bool ShowChartWizard, ShowMapWizard, ShowGoogleMapWizard, ShowGaugeWizard;

        /// <summary>
        /// Colour, map key and signature settings are passed on as plain strings; any formatting or
        /// validation happens where they are used.
        /// </summary>
        public string MapTermsSignature;
        public string ChartColors;
        public string GeochartMapKey;
        public string MapColors;
        public string GoogleMapColors;
        public string GoogleMapJSAPIKey;
        public string GoogleMapGeocodeAPIKey;
        public string GaugeColors;

        public bool ShowDocTemplate;
        public bool ShowTemplateUploadButton;
        public bool ShowLinkedReport;
        public bool ShowLinkedReportFields;
        public bool ShowLinkedReportFormula;
        public bool ShowLinkedAction;
        public bool ShowInsertImage;
        public bool ShowJoinsWindow;
        public bool ShowAdvancedJoins;
        public bool ShowComplexJoins;
        public bool ShowCategoryAlias;
        public bool ShowEventsWindow;
        public bool ShowSQLWindow;
        public bool ShowReportParametersWindow;
        public wrLinkedReportDisplay LinkedReportDisplay;
        public bool ShowGroupHeadersFormulaButton;
        public bool AllowReportCustomSQLObjects;
        public string ExcludeDataSourcesReportCustomSQL;
        public bool ShowGrid;
        public bool ShowHelp;
        public string CustomHelpSource;
        public bool ShowExportsInTab;
        public bool ShowIeDownloadButton;
        public bool ShowJoinFields;
        public bool ShowEnhancedTooltips;
        public bool SaveOnExecute;
        public bool SaveOnFinish;
        public bool EnableRightClickMenus;
        public bool EnableReportsTreeDragAndDrop;
        public bool ShowReportUploadDownloadOptions;
        public bool AllowInteractiveHtml;
        public bool DefaultIsDockOpen;
        public string DockPlacement;
        public string ShowHtmlToolbar;
        public bool AllowExecuteSaveToDesign;
        public int MaxNumberOfChartPoints;
        public string DefaultFont;
        public int DefaultFontSize;
        public string DefaultChartFont;
        public bool UseSVGForAppIcons;
        public string CssTheme;
        public int CrossTabMaximumFields;

        public wrDataFieldsSearchMode DataFieldsSearchMode;
    }

    /// <summary>
    /// The AdminGeneralFilterOkParcel serializes the data from the Filters section of the
    /// Admin Config/Admin page into a single object to be unserialized
    /// </summary>
    public class AdminGeneralFilterOkParcel
    {
        public bool ShowGroupFilters;
        public bool ShowTopN;
        public bool AllowExecuteNewFilters;
        public bool ReadFilterValues;
        public bool AllowDependentFilters;
        public bool ShowFilterDescription;
        public string DefaultFilterExecutionWindow;
        public bool IsChangeableFilterExecutionWindow;
        public bool IncludeNotFilterNullValues;
        /// <summary>
        /// Held as strings, unlike the boolean flags around them.
        /// </summary>
        public string FilterExecutionWindow;
    }
        
    /// <summary>
    /// The AdminGeneralUserOkParcel serializes the data from the User section of the
    /// Admin Config/Admin page into a single object to be unserialized
    /// </summary>
    public class AdminGeneralUserOkParcel
    {
        public string UserPreferenceStorage;
        public bool UserStartupReportOverwriteGettingStarted;
        public int UserStartupReportMaxNum;
        public bool UserAllowUserReports;
    }

    /// <summary>
    /// The AdminGeneralOtherOkParcel serializes the data from the Other section of the
    /// Admin Config/Admin page into a single object to be unserialized
    /// </summary>
    public class AdminGeneralOtherOkParcel
    {
        public string ExcelExportTarget;
        public string ExternalInterface;
        public bool HtmlPaging;
        public bool RenewSession;
        public string WriteLog;
        public bool EnableDebugging;
        public int MaxTempFileAge;
        public int MaxJobExecutionMinutes;
        public bool DataMapping;
        public bool OneCategoryLimit;
        public bool IsAggregateRecordLevel;
        public bool CacheServices;
        public string SchemaAccessType;
        public bool AllowMultipleSessions;
        public bool AllowMD5OnFIPS;
        public bool WriteBOMtoCsv;
        public bool ReportListCacheEnabled;
        public bool ReportXmlCacheEnabled;
        public int ReportXmlCacheTimeout;
        public bool IgnoreInaccessibleReportFolders;
        public string LoadImageFuncParamPrefix;
        public string UserId;
        /// <summary>
        /// Password and ConfirmPassword are sent as separate fields, so any check that they match
        /// is done where the parcel is read.
        /// </summary>
        public string Password;
        public string ConfirmPassword;
        public string RESTKey;
        public string DebugExtractionPassword;
        public string ExpirationDate;
        public string CustomCode;
        public string LicenseKey;
    }

    /// <summary>
    /// The AdminGeneralProgrammableObjectOkParcel serializes the data from the ProgrammableObject section of the
    /// Admin Config/Admin page into a single object to be unserialized
    /// </summary>
    public class AdminGeneralProgrammableObjectOkParcel
    {
        public string CallTypeParamName;
        public string ColumnParamName;
        public string FilterParamName;
        public string FullFilterParamName;
        public string SortParamName;
        public string DataCategoryParamName;
        public string ObjectIdParamName;
        public string DbRowLimitParamName;
        public string DbRowRangeStartParamName;
        public string DbRowRangeEndParamName;
    }

    /// <summary>
    /// The AdminGeneralRemoteExecutionOkParcel serializes the data from the RemoteExecution section of the
    /// Admin Config/Admin page into a single object to be unserialized
    /// </summary>
    public class AdminGeneralRemoteExecutionOkParcel
    {
        public bool EnableScheduling;
        public bool ShowScheduleReports;
        public bool ShowScheduleReportsEmail;
        public bool ShowScheduleReportsManager;
        public bool ShowScheduleNoEndDate;
        public bool ShowScheduleIntradayRecurrence;
        public bool EmailScheduledReports;
        public bool EnableBatchReports;
        public string ScheduleManagerViewLevel;
        public string CacheVisibilityLevel;
        public string ScheduleRemotingHost;
        public bool ExecuteRemotely;
        public bool UseExecutionCache;
        public bool ShowScheduleDeliveryTypeOptions;
        public bool UseSecureRemotingChannel;
        public bool AccessDataSourcesRemotely;
        public string SynchronousRemotingHost;
        public string SchedulerQueueService;
        public bool DeleteSchedulesUponReportDeletion;
        public string ReportScheduleEmailSubject;
        public string ReportScheduleEmailBody;
        public string PasswordRequirement;
        public string SchedulerRecipientWindow;
        public bool SchedulerShowReplyTo;        
    }

    /// <summary>
    /// The AdminRoleWrapperOkParcel serializes the data from the Modify Role function on the
    /// Admin page into a single object to be unserialized
    /// </summary>
    public class AdminRoleWrapperOkParcel
    {
        public string ClientName;
        public AdminRoleMainParcel MainParcel;
        public AdminRoleGeneralParcel GeneralParcel;
        public string FolderStr;
        public string ObjectStr;
        public bool IncludeReportCustomSQLObjects;
        public string RowStr;
        /// <summary>
        /// OrigName keeps the name the role had before this edit, so a role that is renamed can
        /// still be found under its old name.
        /// </summary>
        public string OrigName;
    }

    /// <summary>
    /// The AdminRoleMainParcel serializes the data from the Main section of the Modify Role function on the
    /// Admin page into a single object to be unserialized
    /// </summary>
    public class AdminRoleMainParcel
    {
        public string Name;
        public bool AllFolders;
        public bool FoldersReadOnly;
        public bool AllowFolderMgmt;
        public bool AllObjects;
        public string OrigName;
    }

    /// <summary>
    /// The AdminRoleGeneralParcel serializes the data from the General section of the Modify Role function on the
    /// Admin page into a single object to be unserialized
    /// </summary>
    public class AdminRoleGeneralParcel
    {
        public string Id;
        public string ReportPath;
        public string DateFormat;
        public string TimeFormat;
        public string DateTimeFormat;
        public string SeparatorSymbol;
        public string CurrencySymbol;
        public string DecimalSymbol;
        public string ServerTimeZoneOffsetStr;
        public string ShowGridStr;
        public string ShowCrosstabReportsStr;
        public string ShowCrosstabWizardStr;
        public string ShowDashboardReportsStr;
        public string ShowChainedReportsStr;
        public string ShowExpressViewsStr;
        public string AllowExpressViewLiveEditStr;
        public string AllowReportCustomSQLObjectsStr;
        public string ShowAdvancedReportsStr;
        /// <summary>
        /// DbTimeout is the only numeric field in this parcel.
        /// </summary>
        public int DbTimeout;
        public string ReadFilterValuesStr;

        public string ShowScheduleReportsStr;
        public string ShowScheduleReportsEmailStr;
        public string ShowScheduleReportsManagerStr;
        public string ScheduleManagerViewLevel;
        public string CacheVisibilityLevel;

        public string DashboardShowNewVisualizationButton;
        public string DashboardShowDataFieldsSearch;

        public string ClientTimeZoneName;
    }

    /// <summary>
    /// The AdminGeneralEtlOkParcel serializes the data from the ETL section of the
    /// Admin Config/Admin page into a single object to be unserialized
    /// </summary>
    public class AdminGeneralEtlOkParcel
    {
        public string ReportPath;
        public string ReportFolder;
    }
}
