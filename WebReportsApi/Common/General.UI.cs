namespace WebReports.Api.Common
{
    public partial class General
    {
        public wrExportType DefaultOutputType { get; set; }
        public bool AllowHtmlOutput { get; set; } = true;
        public bool AllowExcelOutput { get; set; } = true;
        public bool AllowPdfOutput { get; set; } = true;
        public bool AllowRtfOutput { get; set; } = true;
        public bool AllowCsvOutput { get; set; } = true;
        public bool UseSVGForAppIcons { get; set; } = true;
    }
}
