using System;
using System.Collections.Generic;
using System.Text;

using WebReports.Api.Common;
using WebReports.Api.Scheduler;

namespace WebReports.UI.Controls
{
	public partial class BatchReportCtrl : System.Web.UI.UserControl
	{
		/// <summary>
		/// Gets and sets the pageInfo.
		/// </summary>
		private PageInfo pageInfo;

		/// <summary>
		/// Gets and sets the Schdeduler Job.
		/// </summary>
		private SchedulerJob schedulerJob;

		/// <summary>
		/// Gets and sets the Schedule Info.
		/// </summary>
		private ReportScheduleInfo scheduleInfo;

		/// <summary>
		/// Page Load Event.
		/// </summary>
		/// <param name="sender">The Object containing the event.</param>
		/// <param name="e">The event arguements.</param>
		protected void Page_Load(object sender, EventArgs e)
		{
			// The script resource is registered on every load, so the client-side behaviour is
			// present whether or not a job is set.
			UIUtilities.RegisterJavascriptResource(this, "BatchReportCtrl");
			// LoadData reads schedulerJob, so the SchedulerJob setter must run before this load
			// for the fields to be filled.
			this.LoadData();
			this.AddHelpKey("tabScheduleBatch");
			// Static client ID keeps the checkbox id exactly "isBatchReportCB" so client script
			// can find it without the naming-container prefix.
			this.isBatchReportCB.ClientIDMode = System.Web.UI.ClientIDMode.Static;
		}

		/// <summary>
		/// Gets or sets the PageInfo object.
		/// </summary>
		public PageInfo PageInfo
		{
			set 
			{
				this.pageInfo = value;
				this.DataFieldsCtrl.ShowReportTree = true;
				this.DataFieldsCtrl.ShowJoinableObjects = true;
				this.DataFieldsCtrl.PageInfo = value;
				this.DataFieldsCtrl.IncludeDataFieldsTreeFormulaAddButton = false;
				// A page with no report yet passes null name and id to the data fields tree
				// instead of failing.
				this.DataFieldsCtrl.ReportName = value.Report == null ? null : value.Report.Name;
				this.DataFieldsCtrl.ReportId = value.Report == null ? null : value.Report.Id;
			}
		}

		/// <summary>
		/// Set the Scheduler Job.
		/// </summary>
		public SchedulerJob SchedulerJob
		{
			set 
			{
				this.schedulerJob = value;
			}
		}

		/// <summary>
		/// Format a list of emails to display in a text box control.
		/// </summary>
		/// <param name="emails">The emails to format.</param>
		/// <returns>The formated emails as a text box control.</returns>
		private string formatEmailList(List<string> emails)
		{
			// Each address is followed by ';', including the last, so ["a@x","b@x"] becomes
			// "a@x;b@x;" and an empty list becomes "".
			StringBuilder listAsString = new StringBuilder();
			foreach (var email in emails)
			{
				listAsString.Append(email);
				//because using the text box control
				listAsString.Append(';');
			}

			return listAsString.ToString();
		}

		/// <summary>
		/// Accessor for the IsBatchReport value.
		/// </summary>
		public bool IsBatchReport
		{
			// False when no job is set; otherwise true only for the exact, case-sensitive type
			// "BatchReport".
			get { return this.schedulerJob != null && this.schedulerJob.JobInfo.Type == "BatchReport"; }
		}

		/// <summary>
		/// Gets the formatted List of emails in the To Email Header.
		/// </summary>
		public string BatchTo
		{
			// Reads scheduleInfo, which is only assigned in LoadData when a job exists; calling
			// this before that throws.
			get { return this.formatEmailList(this.scheduleInfo.BatchEmailToList); }
		}

		/// <summary>
		/// Gets the formatted List of emails in the CC Email Header.
		/// </summary>
		public string BatchCC
		{
			get { return this.formatEmailList(this.scheduleInfo.BatchEmailCcList); }
		}

		/// <summary>
		/// Gets the BatchCategory from the report schedule.
		/// </summary>
		public string BatchEmailCategory
		{
			get { return this.scheduleInfo.BatchCategory; }
		}

		/// <summary>
		/// Gets the BatchField from the report schedule.
		/// </summary>
		public string BatchEmailField
		{
			get { return this.scheduleInfo.BatchField; }
		}

		/// <summary>
		/// Gets the BatchEntity from the report schedule.
		/// </summary>
		public string BatchEmailEntity
		{
			get { return this.scheduleInfo.BatchEntity; }
		}

		/// <summary>
		/// Gets the value to include the report as an attachment.
		/// </summary>
		public bool IncludeReportAttachment
		{
			get { return this.scheduleInfo.IncludeReportAttachment; }
		}

		/// <summary>
		/// Load the data.
		/// </summary>
		private void LoadData()
		{	
			if (this.schedulerJob != null)
			{
				// scheduleInfo must be taken from the job before the BatchTo and BatchCC getters
				// run below.
				this.scheduleInfo = this.schedulerJob.ScheduleInfo;

				this.BatchEmailTo.Value = this.BatchTo;
				this.BatchEmailCc.Value = this.BatchCC;
				this.isBatchReportCB.Checked = this.IsBatchReport;
			}
		}
	}
}
