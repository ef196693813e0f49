using WebReports.Api.Reports;

namespace WebReports.Api.Common
{
    // Plug-in's share of PageInfo until the owner's files land: the setup and the active report.
    public partial class PageInfo
    {
        private SetupData setupData;

        public SetupData SetupData
        {
            get { return setupData; }
            set { setupData = value; if (value != null) value.PageInfo = this; }
        }

        public Report Report { get; set; }
    }
}
