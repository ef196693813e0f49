namespace WebReports.Api
{
    /// <summary>What the web UI does when an Api session opens it.</summary>
    public enum wrApiAction { LanvalinHome = 0, NewReport = 1, EditReport = 2, RunReport = 3, View = 4, Analyze = 5, AJAX = 6 }
    public enum wrDateTimeTreatedAs { DateTime = 0, Date = 1, AsDateTime = DateTime }
    public enum wrScheduleManagerViewLevel { User = 0, Role = 1, All = 2 }
    public enum wrTutorialAvailability { Never = 0, FirstTime = 1, Always = 2 }
    public enum DataFieldsDisplay { Tree = 0, List = 1, All = 2, AnyPath = 3 }
    public enum wrExpressViewJoinAlgorithm { Default = 0, Shortest = 1 }
    public enum wrDataFieldsSearchMode { None = 0, Search = 1, Filter = 2 }
    public enum wrUserPreferenceStorage { Cookie = 0, ServerEvent = 1, EnterpriseInformation = 2, StubEncryption = 3, None = 4, SActiveDB = 5 }
    public enum wrExcelExportTarget { Xlsx = 0, Xls = 1 }
    public enum wrLinkedReportDisplay { SameWindow = 0, NewWindow = 1, Popup = 2 }
    public enum wrUiManagedShowType { Show = 0, Hide = 1, UiManaged = 2 }
    public enum wrFilterExecutionWindow { Inline = 0, Popup = 1, Standard = 2, SimpleOperator = 3, Simple = 4, Custom = 5, Default = 6, SimpleOp = SimpleOperator }
    public enum wrSchemaAccessType { All = 0, Listed = 1, Default = 2, Datasource = 3, DataSource = Datasource, Metadata = 4, METADATA = Metadata, NONE = 5 }
    public enum wrCacheVisibility { User = 0, Company = 1, Global = 2 }
    public enum wrCloudServiceType { Local = 0, Azure = 1, AmazonS3 = 2 }
    /// <summary>Data type of a parameter or a data object column.</summary>
    public enum DataType { String = 0, Date = 1, Integer = 2, Time = 3, Numeric = 4, Float = 5, Decimal = 6, Uuid = 7, Guid = Uuid, DateTime = 8, Int64 = 10, Double = 11, Currency = 12, Boolean = 13, GlobalBinary = 14, Image = 15 }
    public enum wrSortDirection { Ascending = 0, Descending = 1 }
    public enum wrFilterAndOrWithNext { And = 0, Or = 1 }
}
