using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Programmability;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    // The server events a run fires.
    public partial class ExecuteReport
    {
        /// <summary>
        /// OnReportExecuteStart, before the run is checked: the event may change the run's filters
        /// (ExecFilters, copied from the report's when the run has none) and reads its parameters.
        /// </summary>
        private void FireReportExecuteStart()
        {
            ServerEventCollection serverEvents = pageInfo.SetupData.ServerEvents;
            if (serverEvents.GetItems(ServerEventType.OnReportExecuteStart).Count == 0) return;
            if (report.ExecFilters == null)
            {
                report.ExecFilters = new ReportFilterCollection();
                report.ExecFilters.AddRange(report.Filters.Select(f => Filter.FromXml(pageInfo, f.ToXml())));
            }
            if (parameters != null) report.ExecParameters = parameters;
            string message = serverEvents.Execute(new SessionInfo(pageInfo, report), ServerEventType.OnReportExecuteStart, null) as string;
            if (!string.IsNullOrEmpty(message)) throw new System.Exception(message);
        }
    }
}
