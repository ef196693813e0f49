/*
 * Copies the settings from the admin page's General screen onto the shared General setup object,
 * then persists that setup. SaveData is the only public entry point for writing. For each section
 * parcel present in the wrapper it calls the matching Save method, and each method copies fields
 * onto the same General instance. It then calls SaveAdminData and, if the license key changed,
 * refreshes the ETL jobs. Validation failures surface as WrUserMessage exceptions. Most of them
 * stop the save before anything is persisted, but an error from the Other section is held back
 * until after persisting.
 */
using System;

using WebReports.Api;
using WebReports.Api.Common;
using WebReports.UI.Callbacks.Data;
using WebReports.Api.Data;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Lives for one save request: construct it with the page context and the posted wrapper, then
    /// call SaveData once.
    /// </summary>
    public class AdminGeneralSaveManager
    {
        /// <summary>
        /// Page context; supplies SetupData for persisting, the debug path, the ETL objects and the
        /// language dictionary.
        /// </summary>
        private PageInfo pageInfo;
        /// <summary>
        /// Taken from pageInfo.SetupData.General once in the constructor, so every Save method
        /// mutates that same live object rather than a copy held here.
        /// </summary>
        private General general;
        /// <summary>
        /// Holds one optional parcel per settings section; a null parcel means that section was not
        /// posted and its settings stay as they are.
        /// </summary>
        private AdminGeneralWrapperOkParcel wrapper;

        /// <summary>
        /// Reads SetupData.General right away, so pageInfo and its SetupData must already be loaded
        /// when the manager is built.
        /// </summary>
        public AdminGeneralSaveManager(PageInfo pageInfo, AdminGeneralWrapperOkParcel wrapper)
        {
            this.pageInfo = pageInfo;
            this.general = this.pageInfo.SetupData.General;
            this.wrapper = wrapper;
        }

        /// <summary>
        /// Copies the culture and number-format settings field by field, with no validation of the
        /// format strings or decimal counts.
        /// </summary>
        protected void SaveCultureData(AdminGeneralCultureOkParcel parcel)
        {
            general.DateFormat = parcel.DateFormat;
            general.TimeFormat = parcel.TimeFormat;
            general.DateTimeFormat = parcel.DateTimeFormat;
            // Parsing ignores case, so "utc" and "UTC" both match a member name; a name that
            // matches nothing, or a null, throws before the remaining culture fields are written.
            general.DateTimeTreatedAs = (wrDateTimeTreatedAs)Enum.Parse(typeof(wrDateTimeTreatedAs), parcel.DateTimeTreatedAs, true);
            general.SeparatorSymbol = parcel.SeparatorSymbol;
            general.CurrencySymbol = parcel.CurrencySymbol;
            general.DecimalSymbol = parcel.DecimalSymbol;
            general.DecimalPlaces = parcel.DecimalPlaces;
            general.CurrencyDecimalPlaces = parcel.CurrencyDecimalPlaces;
            general.ApplyGeneralFormatDecimalPlaces = parcel.ApplyGeneralFormatDecimalPlaces;
            general.ApplyGeneralCurrencyRightAlignment = parcel.ApplyGeneralCurrencyRightAlignment;

            // A missing offset is stored as 0 rather than leaving the previous value, so an empty
            // client field resets it.
            general.ServerTimeZoneOffset = parcel.ServerTimeZoneOffset ?? 0;
            general.ClientTimeZoneName = parcel.TimeZoneName;
        }

        /// <summary>
        /// Writes the timeouts, row limits and query-processing switches, then the per-provider
        /// schema settings. SaveData runs this before SaveFeatureData, which reads
        /// IsDetectJoinedObjects as set here.
        /// </summary>
        protected void SaveDatabaseData(AdminGeneralDatabaseOkParcel parcel)
        {
            general.DbTimeout = parcel.DbTimeout;
            general.DbRowLimit = parcel.DbRowLimit;
            general.DbRowLimitStepSize = parcel.DbRowLimitStepSize;

            general.IsDetectJoinedObjects = parcel.DetectJoinedObjects;
            general.IsEnableSpecialCartesianProcessing = parcel.EnableSpecialCartesianProcessing;
            general.IsAggregateAndGroupInDatabase = parcel.AggregateAndGroupInDatabase;
            general.EvaluateFormulasInDatabase = parcel.EvaluateFormulasInDatabase;

            // Each provider has its own ProviderSettings object on General, filled in place from
            // the parcel's entry for that provider.
            SaveDbInfo(parcel.MsSql, general.MsSql);
            SaveDbInfo(parcel.MySql, general.MySql);
            SaveDbInfo(parcel.ODBC, general.ODBC);
            SaveDbInfo(parcel.Oracle, general.Oracle);
            SaveDbInfo(parcel.Postgres, general.Postgres);
            SaveDbInfo(parcel.DB2, general.DB2);
            SaveDbInfo(parcel.Informix, general.Informix);
        }

        /// <summary>
        /// Copies the provider name and the four schema names from the posted entry onto the
        /// existing settings object; the target object itself is kept, not replaced.
        /// </summary>
        private void SaveDbInfo(AdminGeneralDatabaseDb db, ProviderSettings dbInfo)
        {
            dbInfo.Provider = db.Provider;
            dbInfo.TableSchema = db.TableSchema;
            dbInfo.ViewSchema = db.ViewSchema;
            dbInfo.FunctionSchema = db.FunctionSchema;
            dbInfo.ProcedureSchema = db.ProcedureSchema;
        }

        /// <summary>
        /// Copies the feature toggles, the colour and key strings, the dock and font options and
        /// the theme. It ends with a cross-field check that can reject the combination.
        /// </summary>
        protected void SaveFeatureData(AdminGeneralFeatureOkParcel parcel)
        {
            general.IsShowAdvancedReports = parcel.ShowAdvancedReports;
            general.IsShowCrosstabReports = parcel.ShowCrosstabReports;
            general.IsShowCrosstabWizard = parcel.ShowCrosstabWizard;
            general.IsShowDashboardReports = parcel.ShowDashboardReports;
            general.IsShowChainedReports = parcel.ShowChainedReports;

            general.IsShowExpressViews = parcel.ShowExpressViews;
            general.IsShowTutorialExpressView = parcel.ShowTutorialExpressView;
            general.IsShowTipsExpressView = parcel.ShowTipsExpressView;
            general.IsAllowExpressViewLiveEdit = parcel.AllowExpressViewLiveEdit;
            general.ExpressViewDataFieldsDisplay = parcel.ExpressViewDataFieldsDisplay;
            general.ExpressviewJoinAlgorithm = parcel.ExpressViewJoinAlgorithm;

            general.IsDashboardPromptAtExecution = parcel.DashboardPromptAtExecution;
            general.IsDashboardShowUrlItemButton = parcel.DashboardShowUrlItemButton;
            general.IsShowDashboardNewVisualizationButton = parcel.DashboardShowNewVisualizationButton;
            general.DataFieldsSearchMode = parcel.DataFieldsSearchMode;
            general.IsUseSampleDataForDashboardVisualizationDesign = parcel.DashboardUseSampleDataForVisualizationDesign;
            general.VisualizationDbRowLimit = parcel.VisualizationDbRowLimit;
            general.IsSilentDashboardRefresh = parcel.SilentDashboardRefresh;
            general.MinTileWidth = parcel.MinTileWidth;
            general.MinDesktopWidth = parcel.MinDesktopWidth;
            general.IsDashboardPromptKeywordByDefault = parcel.DashboardPromptKeywordByDefault;
            general.IsVisualizationShowKeyword = parcel.VisualizationShowKeyword;

            general.IsShowGrid = parcel.ShowGrid;
            general.IsShowChartWizard = parcel.ShowChartWizard;
            general.IsShowMapWizard = parcel.ShowMapWizard;
            general.IsShowGoogleMapWizard = parcel.ShowGoogleMapWizard;
            general.IsShowGaugeWizard = parcel.ShowGaugeWizard;
            // An exact empty string keeps the stored signature. Any other value is encrypted
            // together with a semicolon and the current UTC date in yyyy-MM-dd form, so the stored
            // text also records when the terms were accepted.
            general.MapTermsSignature = parcel.MapTermsSignature != "" ? SymmetricCryptography.EncryptData(parcel.MapTermsSignature + ";" + DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd"), false) : general.MapTermsSignature;
            general.IsShowHelp = parcel.ShowHelp;
            general.CustomHelpSource = parcel.CustomHelpSource;

            general.ChartColors = parcel.ChartColors;
            general.GeochartMapKey = parcel.GeochartMapKey;
            general.MapColors = parcel.MapColors;
            general.GoogleMapColors = parcel.GoogleMapColors;
            general.GoogleMapJSAPIKey = parcel.GoogleMapJSAPIKey;
            general.GoogleMapGeocodeAPIKey = parcel.GoogleMapGeocodeAPIKey;
            general.GaugeColors = parcel.GaugeColors;
            
            general.IsShowPdfTemplate = parcel.ShowDocTemplate;
            general.IsShowTemplateUploadButton = parcel.ShowTemplateUploadButton;

            general.CrossTabMaximumFields = parcel.CrossTabMaximumFields;

            general.IsShowLinkReport = parcel.ShowLinkedReport;
            general.IsShowLinkReportFields = parcel.ShowLinkedReportFields;
            general.IsShowLinkReportFormula = parcel.ShowLinkedReportFormula;
            general.LinkedReportDisplay = parcel.LinkedReportDisplay;
            general.IsShowLinkAction = parcel.ShowLinkedAction;

            general.IsShowInsertImage = parcel.ShowInsertImage;
            general.IsShowExportsInTab = parcel.ShowExportsInTab;

            general.IsShowJoinsWindow = parcel.ShowJoinsWindow;
            general.IsShowAdvancedJoins = parcel.ShowAdvancedJoins;
            general.IsShowComplexJoins = parcel.ShowComplexJoins;
            general.IsShowCategoryAlias = parcel.ShowCategoryAlias;
            general.IsShowEventsWindow = parcel.ShowEventsWindow;
            general.IsShowSQLWindow = parcel.ShowSQLWindow;
            general.IsShowReportParametersWindow = parcel.ShowReportParametersWindow;

            general.IsShowIeDownloadButton = parcel.ShowIeDownloadButton;

            general.IsShowJoinFields = parcel.ShowJoinFields;
            general.IsShowGroupHeadersFormulaButton = parcel.ShowGroupHeadersFormulaButton;
            general.IsAllowReportCustomSQLObjects = parcel.AllowReportCustomSQLObjects;
            general.ExcludeDataSourcesReportCustomSQL = parcel.ExcludeDataSourcesReportCustomSQL;

            general.IsShowEnhancedTooltips = parcel.ShowEnhancedTooltips;
            general.IsSaveOnExecute = parcel.SaveOnExecute;
            general.IsSaveOnFinish = parcel.SaveOnFinish;
            general.IsEnableRightClickMenus = parcel.EnableRightClickMenus;
            general.IsEnableReportsTreeDragAndDrop = parcel.EnableReportsTreeDragAndDrop;

            general.IsShowReportUploadDownloadOptions = parcel.ShowReportUploadDownloadOptions;

            general.AllowInteractiveHtml = parcel.AllowInteractiveHtml;
            
            general.DefaultIsDockOpen = parcel.DefaultIsDockOpen;
            // The posted dock placement is a string and is mapped to the dock enum by
            // ClientHelper.
            general.DockPlacement = ClientHelper.StringToDockLocation(parcel.DockPlacement);
            // Unlike the other enum parses here, this one passes no ignore-case flag, so the
            // string must match a member name's casing exactly.
            general.IsShowHtmlToolbar = (wrUiManagedShowType)Enum.Parse(typeof(wrUiManagedShowType), parcel.ShowHtmlToolbar);
            general.AllowExecuteSaveToDesign = parcel.AllowExecuteSaveToDesign;

            general.MaxNumberOfChartPoints = parcel.MaxNumberOfChartPoints;
            general.DefaultFont = parcel.DefaultFont;
            general.DefaultFontSize = parcel.DefaultFontSize;
            general.DefaultChartFont = parcel.DefaultChartFont;

            general.UseSVGForAppIcons = parcel.UseSVGForAppIcons;

            general.CssTheme = parcel.CssTheme;

            // Runs after every feature field has been assigned. A rejected save therefore leaves
            // these values on the in-memory General, but SaveData never reaches SaveAdminData.
            // IsDetectJoinedObjects is the value already on General, which is the freshly posted
            // one when a database parcel came in the same request.
            if (parcel.ShowCategoryAlias && general.IsDetectJoinedObjects)
            {
                throw new WrUserMessage("AdminDetectJoinsCategoryAliasMsg");
            }
        }

        /// <summary>
        /// Copies the filter settings; the default execution window comes in as a string and is
        /// converted through ClientHelper.
        /// </summary>
        protected void SaveFilterData(AdminGeneralFilterOkParcel parcel)
        {
            general.IsShowGroupFilters = parcel.ShowGroupFilters;
            general.IsShowTopN = parcel.ShowTopN;
            general.AllowExecuteNewFilters = parcel.AllowExecuteNewFilters;
            general.IsReadFilterValues = parcel.ReadFilterValues;
            general.AllowDependantFilters = parcel.AllowDependentFilters;
            general.IsShowFilterDescription = parcel.ShowFilterDescription;
            general.DefaultFilterExecutionWindow = ClientHelper.StringToFilterExecutionWindow(parcel.DefaultFilterExecutionWindow);
            general.IsChangeableFilterExecutionWindow = parcel.IsChangeableFilterExecutionWindow;
            general.IsIncludeNotFilterNullValues = parcel.IncludeNotFilterNullValues;
            general.FilterExecutionWindow = parcel.FilterExecutionWindow;
        }

        /// <summary>
        /// Copies paths, output permissions and the active role. DefaultOutputType is a string
        /// converted to an export type by Utilities.GetExportType.
        /// </summary>
        protected void SaveMainData(AdminGeneralMainOkParcel parcel)
        {
            general.ReportPath = parcel.ReportPath;
            general.TempPath = parcel.TempPath;
            general.TempCloudService = parcel.TempCloudService;
            general.LanguageFile = parcel.LanguageFile;
            general.TempUrl = parcel.TempUrl;
            general.AllowHomeDirect = parcel.AllowHomeDirect;
            general.AllowHtmlOutput = parcel.AllowHtmlOutput;
            general.ReportTreeShortcutRun = parcel.ReportTreeShortcutRun;
            general.ActiveRoleId = parcel.ActiveRoleId;
            general.AllowExcelOutput = parcel.AllowExcelOutput;
            general.AllowPdfOutput = parcel.AllowPdfOutput;
            general.AllowRtfOutput = parcel.AllowRtfOutput;
            general.AllowCsvOutput = parcel.AllowCsvOutput;
            general.DefaultOutputType = Utilities.GetExportType(parcel.DefaultOutputType);
        }

        /// <summary>
        /// Copies the user preference storage mode, which is converted from a string, and the
        /// startup-report limits.
        /// </summary>
        protected void SaveUserData(AdminGeneralUserOkParcel parcel)
        {
            general.UserPreferenceStorage = ClientHelper.StringToUserPreferenceStorage(parcel.UserPreferenceStorage);
            general.UserStartupReportOverwriteGettingStarted = parcel.UserStartupReportOverwriteGettingStarted;
            general.UserStartupReportMaxNum = parcel.UserStartupReportMaxNum;
            general.UserAllowUserReports = parcel.UserAllowUserReports;
        }

        /// <summary>
        /// Copies miscellaneous runtime, caching, security and license settings. It ends by
        /// checking the debug directory, which can raise a WrUserMessage only after every other
        /// field here has been written.
        /// </summary>
        protected void SaveOtherData(AdminGeneralOtherOkParcel parcel)
        {            
            general.ExternalInterface = parcel.ExternalInterface;

            general.IsHtmlPaging = parcel.HtmlPaging;
            general.IsRenewSession = parcel.RenewSession;
            general.LoggingLevel = parcel.WriteLog;
            general.MaxTempFileAge = parcel.MaxTempFileAge;
            general.MaxJobExecutionMinutes = parcel.MaxJobExecutionMinutes;
            general.IsDataMapping = parcel.DataMapping;
            general.IsOneCategoryLimit = parcel.OneCategoryLimit;
            general.IsAggregateRecordLevel = parcel.IsAggregateRecordLevel;
            general.IsCacheServices = parcel.CacheServices;

            // The match is case-sensitive, and any other value, including null, falls back to
            // Datasource. For example, "metadata" in lower case is stored as Datasource.
            switch (parcel.SchemaAccessType)
            {
                case "Datasource":
                    general.SchemaAccessType = wrSchemaAccessType.Datasource;
                    break;
                case "Metadata":
                    general.SchemaAccessType = wrSchemaAccessType.Metadata;
                    break;
                default:
                    general.SchemaAccessType = wrSchemaAccessType.Datasource;
                    break;
            }

            general.AllowMultipleSessions = parcel.AllowMultipleSessions;
            general.AllowMD5OnFIPS = parcel.AllowMD5OnFIPS;
            general.WriteBOMtoCsv = parcel.WriteBOMtoCsv;

            general.IsReportListCacheEnabled = parcel.ReportListCacheEnabled;
            general.IsReportXmlCacheEnabled = parcel.ReportXmlCacheEnabled;
            general.ReportXmlCacheTimeout = parcel.ReportXmlCacheTimeout;

            general.IgnoreInaccessibleReportFolders = parcel.IgnoreInaccessibleReportFolders;
            general.LoadImageFuncParamPrefix = parcel.LoadImageFuncParamPrefix;

            general.UserId = parcel.UserId;

            // Three-way rule: null leaves the stored password untouched, an empty string clears
            // it, and any other text is stored in the form returned by General.EncryptPassword.
            if (parcel.Password != null)
            {
                if (parcel.Password == "")
                    general.Password = "";
                else
                    general.Password = general.EncryptPassword(parcel.Password);
            }
            
            // Null means not posted, so the existing value is kept; any other value, including an
            // empty string, replaces it.
            if (parcel.DebugExtractionPassword != null)
            {
                general.DebugExtractionPassword = parcel.DebugExtractionPassword;
            }

            general.RESTKey = parcel.RESTKey;
            general.ExpirationDateStr = parcel.ExpirationDate;
            general.CustomCode = parcel.CustomCode;
            general.LicenseKey = parcel.LicenseKey;

            // Parsed ignoring case. An unknown name throws ArgumentException, which SaveData does
            // not catch, so nothing is persisted.
            wrExcelExportTarget wrTarget = (wrExcelExportTarget)Enum.Parse(typeof(wrExcelExportTarget), parcel.ExcelExportTarget, true);
            general.ExcelExportTarget = wrTarget;

            // Debugging is switched on only when the debug directory can be reached. With the
            // option off, IsDebugging is always cleared.
            if (parcel.EnableDebugging)
            {
                string errMsg = null;
                try
                {
                    // The returned access-control object is discarded; the call serves only as a
                    // check that the path exists and can be queried, and any exception sends the
                    // code to the error branch.
                    System.IO.Directory.GetAccessControl(pageInfo.SetupData.DebugPath);
                    general.IsDebugging = true;
                }
                catch (System.IO.DirectoryNotFoundException e)
                {
                    errMsg = "Directory Not Found: " + e.Message;
                }
                catch (Exception e)
                {
                    errMsg = "Error writing to path: " + e.Message;
                }

                // errMsg is set only by a catch block, so a non-null value means the check failed
                // and debugging must stay off.
                if (errMsg != null)
                {
                    general.IsDebugging = false;
                    pageInfo.LoadLanguageDict();
                    // The dictionary is loaded first so that GetInfo can find the localized
                    // template. The caught error text is passed as its format argument, and the
                    // result is raised as a plain-text user message.
                    throw new WrUserMessage(string.Format(pageInfo.LanguageDict.GetInfo("AdminDebugSetupError", false).Html, errMsg), WrUserMessageType.Text, null);
                }
            }
            else
            {
                // Explicitly turning debugging off here keeps the flag from keeping a true value
                // from an earlier save.
                general.IsDebugging = false;
            }
        }

        /// <summary>
        /// Copies the parameter names that are used to pass call type, columns, filters, sorting,
        /// category, object id and row range to programmable objects.
        /// </summary>
        protected void SaveProgrammableObjectData(AdminGeneralProgrammableObjectOkParcel parcel)
        {
            general.CallTypeParamName = parcel.CallTypeParamName;
            general.ColumnParamName = parcel.ColumnParamName;
            general.FilterParamName = parcel.FilterParamName;
            general.FullFilterParamName = parcel.FullFilterParamName;
            general.SortParamName = parcel.SortParamName;
            general.DataCategoryParamName = parcel.DataCategoryParamName;
            general.ObjectIdParamName = parcel.ObjectIdParamName;
            general.DbRowLimitParamName = parcel.DbRowLimitParamName;
            general.DbRowRangeStartParamName = parcel.DbRowRangeStartParamName;
            general.DbRowRangeEndParamName = parcel.DbRowRangeEndParamName;
        }

        /// <summary>
        /// Copies the scheduling and remote-execution options. The batch rule below can throw
        /// partway through, after the first group of fields is already set.
        /// </summary>
        protected void SaveRemoteExecutionData(AdminGeneralRemoteExecutionOkParcel parcel)
        {
            general.IsEnableScheduling = parcel.EnableScheduling;
            general.IsShowScheduleReports = parcel.ShowScheduleReports;
            general.IsShowScheduleReportsEmail = parcel.ShowScheduleReportsEmail;
            general.IsShowScheduleReportsManager = parcel.ShowScheduleReportsManager;
            general.IsShowScheduleNoEndDate = parcel.ShowScheduleNoEndDate;
            general.IsShowScheduleIntradayRecurrence = parcel.ShowScheduleIntradayRecurrence;
            general.IsEmailScheduledReports = parcel.EmailScheduledReports;
            general.IsEnableBatchReports = parcel.EnableBatchReports;
            general.UseExecutionCache = parcel.UseExecutionCache;

            // For example, EnableBatchReports true with both EmailScheduledReports and
            // ShowScheduleDeliveryTypeOptions false is rejected. SaveData lets this propagate, so
            // the admin data is not saved.
            if (parcel.EnableBatchReports && !parcel.EmailScheduledReports && !parcel.ShowScheduleDeliveryTypeOptions)
            { // error out on unsupported batch settings
                throw new WrUserMessage("AdminUnsupportedBatchSetting");
            }
            
            // These fields are assigned only after the batch check passes, so a rejected request
            // never changes them on General.
            general.IsShowScheduleDeliveryTypeOptions = parcel.ShowScheduleDeliveryTypeOptions;
            general.IsUseSecureRemotingChannel = parcel.UseSecureRemotingChannel;
            // Both enum parses ignore case, and an unknown name throws ArgumentException out of
            // the save.
            general.ScheduleManagerViewLevel = (wrScheduleManagerViewLevel)Enum.Parse(typeof(wrScheduleManagerViewLevel), parcel.ScheduleManagerViewLevel, true);
            general.CacheVisibilityLevel = (wrCacheVisibility)Enum.Parse(typeof(wrCacheVisibility), parcel.CacheVisibilityLevel, true);
            general.ScheduleRemotingHost = parcel.ScheduleRemotingHost;
            general.IsExecuteRemotely = parcel.ExecuteRemotely;
            general.IsAccessDataSourcesRemotely = parcel.AccessDataSourcesRemotely;
            general.SynchronousRemotingHost = parcel.SynchronousRemotingHost;
            general.SchedulerQueueService = parcel.SchedulerQueueService;
            general.IsDeleteSchedulesUponReportDeletion = parcel.DeleteSchedulesUponReportDeletion;
            general.ReportScheduleEmailSubject = parcel.ReportScheduleEmailSubject;
            general.ReportScheduleEmailBody = parcel.ReportScheduleEmailBody;
            general.PasswordRequirement = parcel.PasswordRequirement;
            general.SchedulerRecipientWindow = parcel.SchedulerRecipientWindow;
            general.IsSchedulerShowReplyTo = parcel.SchedulerShowReplyTo;
        }

        /// <summary>
        /// Only the ETL report folder name is saved; this method does not check that the folder
        /// exists.
        /// </summary>
        protected void SaveEtlData(AdminGeneralEtlOkParcel parcel)
        {
            general.EtlReportFolder = parcel.ReportFolder;
        }

        /// <summary>
        /// Refreshes every ETL job's stored page information so that existing ETL schedules pick up
        /// the new license key. SaveData calls it only after persisting.
        /// </summary>
        private void UpdateETLJobs()
        {
            foreach (EtlJobObject etlObject in pageInfo.SetupData.EtlObjects)
            {
                // Each job is attempted on its own, and a failure is logged, so one bad job
                // neither stops the rest nor fails the save.
                try
                {
                    etlObject.UpdateJobPageInfo(); // update report setup with the new license key for etl reports
                }
                catch (Exception ex)
                {
                    Log.GetLogger("Lanvalin Logger").Error("ERROR: Exception thrown when trying to update existing ETL schedules with new license key", ex);
                }
            }
        }

        /// <summary>
        /// Resolves a report manager for the ETL report path and asks it whether the configured ETL
        /// folder exists. SaveData does not call it, so callers check separately.
        /// </summary>
        public bool DoesEtlFolderExist()
        {
            WebReports.Api.ReportMgmt.ReportMgmtBase reportManager = WebReports.Api.ReportMgmt.ReportMgmtBase.GetObject(pageInfo, pageInfo.SetupData.General.EtlReportPath);
            return reportManager.ExistFolder(pageInfo.SetupData.General.EtlReportFolder);
        }

        /// <summary>
        /// Applies each parcel that was posted, persists once, and then reports any deferred
        /// message. The Database parcel is applied before Feature because Feature's check reads
        /// IsDetectJoinedObjects.
        /// </summary>
        public void SaveData() // determine which parcel was sent to write
        {
            // The comparison must happen before SaveOtherData overwrites LicenseKey. Without an
            // Other parcel the key cannot change, so the flag is false.
            bool licenseKeyChanged = wrapper.OtherParcel != null ? wrapper.OtherParcel.LicenseKey != pageInfo.SetupData.General.LicenseKey : false;
            WrUserMessage updatedMsg = null;

            // Each section is independent and optional; a WrUserMessage from any of these calls
            // escapes immediately, skipping persistence and the ETL update.
            if (wrapper.CultureParcel != null)
            {
                SaveCultureData(wrapper.CultureParcel);
            }

            if (wrapper.DatabaseParcel != null)
            {
                SaveDatabaseData(wrapper.DatabaseParcel);
            }

            if (wrapper.FilterParcel != null)
            {
                SaveFilterData(wrapper.FilterParcel);
            }

            if (wrapper.FeatureParcel != null)
            {
                SaveFeatureData(wrapper.FeatureParcel);
            }

            if (wrapper.MainParcel != null)
            {
                SaveMainData(wrapper.MainParcel);
            }

            if (wrapper.ProgrammableParcel != null)
            {
                SaveProgrammableObjectData(wrapper.ProgrammableParcel);
            }

            if (wrapper.RemoteExecutionParcel != null)
            {
                SaveRemoteExecutionData(wrapper.RemoteExecutionParcel);
            }

            if (wrapper.UserParcel != null)
            {
                SaveUserData(wrapper.UserParcel);
            }

            if (wrapper.EtlParcel != null)
            {
                SaveEtlData(wrapper.EtlParcel);
            }

            // Other runs last. Its WrUserMessage, raised only by the debug-path check, is caught
            // so that the rest of the settings still get saved.
            if (wrapper.OtherParcel != null)
            {
                try
                {
                    SaveOtherData(wrapper.OtherParcel);
                }
                catch (WrUserMessage ex)
                {
                    updatedMsg = ex;
                }
            }
            
            // A single persist for every section applied above; until this call the changes exist
            // only on the in-memory General object.
            pageInfo.SetupData.SaveAdminData();

            // Runs after persisting, so the ETL jobs see the saved key.
            if (licenseKeyChanged)
            {
                UpdateETLJobs();
            }

            // A held debug-path message is raised only now, after the save and the ETL refresh, so
            // the caller still reports it even though the other settings were kept.
            if (updatedMsg != null)
            {
                throw updatedMsg;
            }
        }
    }
}
