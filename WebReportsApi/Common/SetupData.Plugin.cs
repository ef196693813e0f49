using WebReports.Api.Data;
using WebReports.Api.Programmability;

namespace WebReports.Api.Common
{
    // Plug-in's share of SetupData until the owner's files land.
    public partial class SetupData
    {
        private PageInfo pageInfo;

        /// <summary>The session the setup belongs to; server events run in its name.</summary>
        public PageInfo PageInfo
        {
            get { return pageInfo; }
            set { pageInfo = value; ServerEvents.PageInfo = value; }
        }

        public ParameterCollection Parameters { get; } = new ParameterCollection();
        public DataSourceCollection DataSources { get; } = new DataSourceCollection();
        public ServerEventCollection ServerEvents { get; } = new ServerEventCollection();
        public string ReportPath { get; set; }
        public string UserId { get; set; }
    }
}
