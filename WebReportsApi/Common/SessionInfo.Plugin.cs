using System.Linq;
using WebReports.Api.Programmability;
using WebReports.Api.Reports;

namespace WebReports.Api.Common
{
    /// <summary>
    /// The session as user code (server events, plug-in assemblies) sees it: a view of one PageInfo.
    /// </summary>
    public partial class SessionInfo
    {
        private readonly PageInfo pageInfo;
        private readonly Report report;
        private JavascriptAction javascriptAction;

        public SessionInfo(PageInfo pageInfo)
        {
            this.pageInfo = pageInfo;
        }

        /// <summary>The session while it runs report, which may not be its active one.</summary>
        internal SessionInfo(PageInfo pageInfo, Report report) : this(pageInfo)
        {
            this.report = report;
        }

        public PageInfo PageInfo { get { return pageInfo; } }
        public SetupData SetupData { get { return pageInfo.SetupData; } }
        public Report Report { get { return report ?? pageInfo.Report; } }
        public ReportObject ReportObject { get { return Report; } }
        public string UserId { get { return pageInfo.SetupData.UserId; } }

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
