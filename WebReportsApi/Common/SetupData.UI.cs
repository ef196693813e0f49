using WebReports.Api.Programmability;

namespace WebReports.Api.Common
{
    public partial class SetupData
    {
        public string ConfigFn { get; set; }
        public General General { get; set; } = new General();
        public wrReportDesignerMode ReportDesignerMode { get; set; }
        public bool IsAdmin { get; set; }
        public ServerEventCollection ServerEvents { get; set; } = new ServerEventCollection();
    }
}
