namespace WebReports.Api
{
    /// <summary>What the web UI does when an Api session opens it.</summary>
    public enum wrApiAction { LanvalinHome = 0, NewReport = 1, EditReport = 2, RunReport = 3, View = 4, Analyze = 5, AJAX_Print = 6 }
    public enum wrDateTimeTreatedAs { AsDateTime = 0, AsDate = 1 }
    public enum wrScheduleManagerViewLevel { UserOnly = 0, CompanyUsers = 1, ControlPanel = 2 }
    public enum wrTutorialAvailability { Disabled = 0, Enabled = 1, EnabledAutoOff = 2, Locked = 3 }
    public enum DataFieldsDisplay { All = 0, AnyPath = 1, Direct = 2, DirectlyJoinable = 3 }
    public enum wrExpressViewJoinAlgorithm { Standard = 0, Legacy = 1 }
    public enum wrDataFieldsSearchMode { Diabled = 0, AsYouType = 1, OnSubmit = 2 }
    public enum wrUserPreferenceStorage { Cookie = 0, ServerEvent = 1, None = 2, LocalStorage = 3, EmbeddedFolder = 4, EnterpriseInformation = 5, Metadata = 6, ServerEngine = 7, SActiveDB = 8, StubEncryption = 9 }
    public enum wrExcelExportTarget { Xlsx = 0, Xls = 1 }
    public enum wrLinkedReportDisplay { NewTab = 0, AtCursor = 1, ScreenCenter = 2 }
    public enum wrUiManagedShowType { Managed = 0, Hide = 1, AutoHide = 2, Toggle = 3, VisualyHide = 4, Auto = 5, Always = 6, Never = 7 }
    public enum wrFilterExecutionWindow { Default = 0, Global = 1, Standard = 2, Simple = 3, SimpleOp = 4, Advanced = 5, Custom = 6, Prompt = 7, New = 8, NewAndView = 9, Undefined = 10, SimpleOperator = 11, FilterExecutionStandardWindow = 12, FilterExecutionSimpleWindow = 13, FilterExecutionSimpleOpWindow = 14, FilterExecutionCustomWindow = 15 }
    public enum wrSchemaAccessType { Default = 0, Datasource = 1, DataSource = 2, Metadata = 3, METADATA = 4, Cached = 5, FromParent = 6, NONE = 7, UndefinedTable = 8 }
    public enum wrCacheVisibility { User = 0, Company = 1, Global = 2 }
    public enum wrCloudServiceType { Local = 0, Azure = 1, AmazonS3 = 2 }
    /// <summary>Data type of a parameter or a data object column.</summary>
    public enum DataType { String = 0, Date = 1, Integer = 2, Time = 3, Numeric = 4, Float = 5, Decimal = 6, Uuid = 7, DateTime = 8, Int64 = 10, Double = 11, Currency = 12, Boolean = 13, GlobalBinary = 14, Image = 15 }
    public enum wrSortDirection { Ascending = 0, Descending = 1 }
    public enum wrFilterAndOrWithNext { And = 0, Or = 1 }
}
