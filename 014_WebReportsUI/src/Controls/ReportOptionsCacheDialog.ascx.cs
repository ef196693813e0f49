/*
 * Backs the report cache options dialog, whose content is built by an Ajax load callback. The
 * callback loads the report from client data, creates this control through a ControlLoader, and
 * gives its recurrence control a scheduler job. That job is a default daily cache schedule at
 * 08:00, replaced by the stored cache job for this report, company and user when one exists. The
 * rendered dialog is returned with schedule data for either that stored job, marked read-only when
 * the user may not edit it, or a new daily-only task carrying the report data.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.Api.Scheduler;
using NodaTime;

namespace WebReports.UI.Controls
{
    public class ReportOptionsCacheDialog : System.Web.UI.UserControl
    {
        #region controls
        protected HtmlGenericControl MainDiv;
        protected HtmlInputCheckBox UseCachingCB;
        protected Label UseCachingLbl;
        protected HtmlGenericControl ScheduleRecurrenceCtrlContent;
        protected ScheduleRecurrenceCtrl ScheduleRecurrenceCtrl;
        #endregion

        #region events
        protected void Page_Load(object sender, System.EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "ReportOptionsCacheDialog", "ReportDynamicFiltersCtrl", "EditCtrl", "ScheduleRecurrenceCtrl" }, false);
            this.AddHelpKey("listItemReportCacheOptionsGeneral");
        }
        #endregion
        #region private properties
        private PageInfo pageInfo;
        private string reportData;
        #endregion
        public PageInfo PageInfo { set { pageInfo = value; this.ScheduleRecurrenceCtrl.PageInfo = value; } }

        #region server ajax 
        //called the first time the dialog is opened - creates the dialog and gets the initial data                                         

        private static Logger logger = Api.Common.Log.GetLogger("Lanvalin Logger");
        [AjaxMethod(AjaxSessionStateRequirement.WriteAccess)]
        public static ResponseContent LoadCallback(String reportData)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            pageInfo.ReportObjectFactory.LoadFromData(reportData);
            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("ReportOptionsCacheDialog");
            ReportOptionsCacheDialog control = (ReportOptionsCacheDialog)loader.UserControl;  //should have the same type as 'this'
            control.PageInfo = pageInfo;
            control.reportData = reportData;

            //Need to create an empty schedule here for the ui to be immediately visible
            SchedulerJob scheduleJob = new SchedulerJob(pageInfo);
            ReportSchedule schedule = new ReportSchedule(pageInfo);
            // The default is a daily schedule named after the report's base name, run at 08:00
            // local time and typed as a cache job.
            schedule.CreateScheduleInfo("daily", true);
            schedule.ScheduleInfo.ScheduleName = pageInfo.Report.BaseName;
            schedule.ScheduleInfo.ScheduleTime = new LocalTime(8, 0, 0);
            schedule.ScheduleInfo.SchedulerJobType = wrSchedulerJobType.Cache;
            scheduleJob.LoadSchedule(schedule, null);

            // Looks up the stored cache job by report id and the companyId and userId setup
            // parameters; a null result keeps the default job.
            var existingJob = new ReportScheduler(pageInfo, false)
                                            .GetInfoForCacheJob(pageInfo.Report.Id,
                                                    pageInfo.SetupData.Parameters.GetValue("companyId"),
                                                    pageInfo.SetupData.Parameters.GetValue("userId"),
                                                    false);
            if (null != existingJob)
            {
                //Overwrite the schedule with the data from the database (this is done here to avoid altering the rest of the code)
                scheduleJob = existingJob;
            }

            control.ScheduleRecurrenceCtrl.SchedulerJob = scheduleJob;
            // The job is assigned to the recurrence control before rendering, so the markup is
            // produced with it.
            ResponseContent ret = loader.Render("ReportOptionsCacheTitleLbl");
            ScheduleReportCtrlData data = null;
            if (existingJob != null)
            {
                data = control.GetScheduleReportCtrlData(existingJob.JobInfo.JobId.ToString(), existingJob.HostIdx);
                data.isExecutionCache = true;
                // Read-only when the stored job's edit check fails for the cache visibility level
                // set in setup.
                data.isReadOnly = (!existingJob.CanUserEditCacheSchedule(pageInfo.SetupData.General.CacheVisibilityLevel));
            }
            else
            {
                data = control.GetScheduleReportCtrlData(reportData);
            }
            ret.Data = data;

            return ret;
        }

        /// <summary>
        /// Data for a new task: no job id and host index 0, plus the report data and a daily-only
        /// flag.
        /// </summary>
        private ScheduleReportCtrlData GetScheduleReportCtrlData(string reportData)
        {
            ScheduleReportCtrlData data = GetScheduleReportCtrlData(null, 0); //default to scheduling a new task
            data.reportData = reportData;
            data.dailyOnly = true;
            return data;
        }
        private ScheduleReportCtrlData GetScheduleReportCtrlData(string jobId, int hostIdx)
        {
            return new ScheduleReportCtrlData(pageInfo, jobId, hostIdx);
        }
        #endregion
    }
}
