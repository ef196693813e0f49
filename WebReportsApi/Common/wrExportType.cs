namespace WebReports.Api.Common
{
    /// <summary>Output format of a report execution. The upper-case and prefixed names are older spellings of the same values.</summary>
    public enum wrExportType
    {
        Default = 0, Html = 1, Pdf = 2, Excel = 3, Csv = 4, Rtf = 5, Json = 6, Word = 7, External = 8,
        ExpressViewChart = 9, FHTM = 10, Etl = 11, PdfSnapshot = 12, None = 13,
        Empty = Default, HTML = Html, PDF = Pdf, wrExportTypePdf = Pdf, CSV = Csv, RTF = Rtf, JSON = Json
    }

    /// <summary>Kind of a stored report object; Composite is the chained report (014 takes a Composite report as a ChainedReport, "chained").</summary>
    public enum wrReportType { Advanced = 0, Simple = 1, ExpressView = 2, Chained = 3, Dashboard = 4, Composite = Chained, Cube = 6, Express = Simple, ExpressReport = Simple, wrSimple = Simple, wrExpress = Simple, AdvancedReport = Advanced, wrTypeExpress = Simple, Pivot = 7, ChainedReport = Chained, Json = 8, Olap = 9, DashboardReport = Dashboard, ExpressViewPage = ExpressView, DynamicGrid = 10, Adhoc = Advanced, SqlExpress = 11 }

    /// <summary>Data type of a field or filter value, numbered as the engine's DataType (the numbers a column's FormatDataType and the client give).</summary>
    public enum wrDataType { String = 0, Date = 1, Integer = 2, Time = 3, Numeric = 4, Float = 5, Decimal = 6, Guid = 7, DateTime = 8, Int64 = 10, Double = 11, Currency = 12, Boolean = 13 }
}
