namespace WebReports.Api
{
    /// <summary>What the web UI does when an Api session opens it.</summary>
    public enum wrApiAction { LanvalinHome = 0, NewReport = 1, EditReport = 2, RunReport = 3, View = 4, Analyze = 5, AJAX_Print = 6 }
    // Aliases: the admin screens send and select (by ToString) the names Date/DateTime and user/company/all, the engine and
    // the schedule manager name the others; declared in this order ToString gives the admin's names.
    public enum wrDateTimeTreatedAs { AsDateTime = 0, DateTime = AsDateTime, Date = 1, AsDate = Date }
    public enum wrScheduleManagerViewLevel { User = 0, Company = 1, All = 2, UserOnly = User, CompanyUsers = Company, ControlPanel = All }
    public enum wrTutorialAvailability { Disabled = 0, Enabled = 1, EnabledAutoOff = 2, Locked = 3 }
    public enum DataFieldsDisplay { All = 0, AnyPath = 1, Direct = 2, DirectlyJoinable = 3 }
    public enum wrExpressViewJoinAlgorithm { Standard = 0, Legacy = 1 }
    public enum wrDataFieldsSearchMode { Diabled = 0, AsYouType = 1, OnSubmit = 2 }
    // Aliases: the admin's options (LocalStorage, EmbeddedFolder, ServerEngine) are the values ClientHelper writes as cookie/ei/se
    // ("se": the server events Core.GetUserPreference calls). v2003..v2016: the admin's Excel targets.
    public enum wrUserPreferenceStorage { Cookie = 0, ServerEvent = 1, None = 2, LocalStorage = Cookie, EmbeddedFolder = 4, EnterpriseInformation = EmbeddedFolder, Metadata = 6,
        ServerEngine = ServerEvent, SActiveDB = 8, StubEncryption = ServerEvent }
    public enum wrExcelExportTarget { Xlsx = 0, Xls = 1, v2003 = 2, v2007 = 3, v2010 = 4, v2013 = 5, v2016 = 6 }
    public enum wrLinkedReportDisplay { NewTab = 0, AtCursor = 1, ScreenCenter = 2 }
    public enum wrUiManagedShowType { Managed = 0, Hide = 1, AutoHide = 2, Toggle = 3, VisualyHide = 4, Auto = 5, Always = 6, Never = 7 }
    public enum wrFilterExecutionWindow { Default = 0, Global = 1, Standard = 2, Simple = 3, SimpleOp = 4, Advanced = 5, Custom = 6, Prompt = 7, New = 8, NewAndView = 9, Undefined = 10, SimpleOperator = SimpleOp,
        FilterExecutionStandardWindow = Standard, FilterExecutionSimpleWindow = Simple, FilterExecutionSimpleOpWindow = SimpleOp, FilterExecutionCustomWindow = Custom }
    // Aliases (the admin saves Datasource/Metadata, lists DataSource.ToString(), the tree tests METADATA); ToString gives Datasource, Metadata.
    public enum wrSchemaAccessType { Default = 0, Datasource = 1, DataSource = Datasource, METADATA = 3, Metadata = METADATA, Cached = 5, FromParent = 6, NONE = 7,
        UndefinedTable = 8 }
    public enum wrCacheVisibility { User = 0, Company = 1, Global = 2 }
    public enum wrCloudServiceType { Local = 0, Azure = 1, AmazonS3 = 2 }
    /// <summary>Data type of a parameter or a data object column.</summary>
    public enum DataType { String = 0, Date = 1, Integer = 2, Time = 3, Numeric = 4, Float = 5, Decimal = 6, Uuid = 7, DateTime = 8, Int64 = 10, Double = 11, Currency = 12, Boolean = 13, GlobalBinary = 14, Image = 15 }
    public enum wrSortDirection { Ascending = 0, Descending = 1 }
    public enum wrFilterAndOrWithNext { And = 0, Or = 1 }
}
