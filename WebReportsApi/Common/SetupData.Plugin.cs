using WebReports.Api.Programmability;

namespace WebReports.Api.Common
{
    // Plug-in's share of SetupData until the owner's files land.
    public partial class SetupData
    {
        private ServerEventCollection serverEvents;

        /// <summary>The session the setup belongs to; server events called without one run in its name.</summary>
        public PageInfo PageInfo { get; set; }

        public ParameterCollection Parameters { get; } = new ParameterCollection();
        public ServerEventCollection ServerEvents { get { return serverEvents ?? (serverEvents = new ServerEventCollection(this)); } }
        public string ReportPath { get; set; }
        public string UserId { get; set; }
    }
}
