namespace WebReports.Api
{
    /// <summary>What the web UI does when an Api session opens it.</summary>
    public enum wrApiAction { LanvalinHome = 0, NewReport = 1, EditReport = 2, RunReport = 3, View = 4, Analyze = 5, AJAX_Print = 6 }
    public enum wrDateTimeTreatedAs { AsDateTime = 0 }
    public enum wrScheduleManagerViewLevel { UserOnly = 0, CompanyUsers = 1, ControlPanel = 2 }
    public enum wrTutorialAvailability { Enabled = 0, Disabled = 1, EnabledAutoOff = 2, Locked = 3 }
    public enum DataFieldsDisplay { Direct = 0, AnyPath = 1, All = 2, DirectlyJoinable = 3 }
    public enum wrExpressViewJoinAlgorithm { Standard = 0, Legacy = 1 }
    public enum wrDataFieldsSearchMode { OnSubmit = 0, Diabled = 1, AsYouType = 2 }
    public enum wrUserPreferenceStorage { None = 0, Cookie = 1, LocalStorage = 2, ServerEngine = 3, ServerEvent = 4, EmbeddedFolder = 5, Metadata = 6, EnterpriseInformation = 7, SActiveDB = 8, StubEncryption = 9 }
    public enum wrExcelExportTarget { Xlsx = 0, Xls = 1 }
    public enum wrLinkedReportDisplay { AtCursor = 0, NewTab = 1, ScreenCenter = 2 }
    public enum wrUiManagedShowType { Managed = 0, Hide = 1, AutoHide = 2, Toggle = 3, VisualyHide = 4 }
    public enum wrFilterExecutionWindow
    {
        Default = 0, Standard = 1, Simple = 2, SimpleOp = 3, Custom = 4, Advanced = 5, Global = 6, New = 7, NewAndView = 8, Prompt = 9, Undefined = 10,
        SimpleOperator = SimpleOp, FilterExecutionStandardWindow = Standard, FilterExecutionSimpleWindow = Simple,
        FilterExecutionSimpleOpWindow = SimpleOp, FilterExecutionCustomWindow = Custom
    }
    public enum wrSchemaAccessType { Default = 0, DataSource = 1, Metadata = 2, Cached = 3, FromParent = 4, UndefinedTable = 5, NONE = 6, Datasource = DataSource, METADATA = Metadata }
    public enum wrCacheVisibility { User = 0, Company = 1, Global = 2 }
    public enum wrCloudServiceType { Local = 0, Azure = 1, AmazonS3 = 2 }
    /// <summary>Data type of a parameter or a data object column.</summary>
    public enum DataType { String = 0, Date = 1, Integer = 2, Time = 3, Numeric = 4, Float = 5, Decimal = 6, Uuid = 7, Guid = Uuid, DateTime = 8, Int64 = 10, Double = 11, Currency = 12, Boolean = 13, GlobalBinary = 14, Image = 15 }
    public enum wrSortDirection { Ascending = 0, Descending = 1 }
    public enum wrFilterAndOrWithNext { And = 0, Or = 1 }
}
