using System.Linq;
using WebReports.Api.Programmability;
using WebReports.Api.Reports;

namespace WebReports.Api.Common
{
    // What user code (server events, plug-in assemblies) reads of the session.
    public partial class SessionInfo
    {
        private readonly ReportObject report;
        private JavascriptAction javascriptAction;

        /// <summary>The session while it runs a report, which may not be its active one.</summary>
        internal SessionInfo(PageInfo pageInfo, ReportObject report) : this(pageInfo)
        {
            this.report = report;
        }

        public ReportObject ReportObject { get { return report ?? PageInfo.ReportObjectFactory.Active; } }
        public Report Report { get { return ReportObject as Report; } }
        public string UserId { get { return SetupData.UserId; } }

        public JavascriptAction JavascriptAction
        {
            get { return javascriptAction ?? (javascriptAction = new JavascriptAction()); }
        }

        public Parameter GetParameter(string id)
        {
            return SetupData.Parameters.FirstOrDefault(p => p.Id == id);
        }
    }
}
