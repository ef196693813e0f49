namespace WebReports.Api.Common
{
    // Until the execution part lands.
    public enum wrExportType { Default = 0, Html = 1, Pdf = 2, Excel = 3, Csv = 4, Rtf = 5, Json = 6, Word = 7 }
}
