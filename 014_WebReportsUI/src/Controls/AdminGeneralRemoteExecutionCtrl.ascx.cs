/*
 * Builds the remote-execution and scheduling part of the admin general settings as a fragment
 * rendered on the server. LoadCallback is called over Ajax with a session. It loads the control
 * through ControlLoader, gives it the session PageInfo and renders it, and rendering runs
 * Page_Load. Page_Load creates every dropdown's options before LoadData selects the stored values,
 * because selecting a value only finds options that already exist. Boolean settings are matched to
 * the option values "true" and "false" through ToString().ToLower(). TestScheduler and
 * TestMethodConnection let the page check a host before the settings are saved.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Scheduler;

namespace WebReports.UI.Controls
{
	public partial class AdminGeneralRemoteExecutionCtrl : UserControl
	{
		/// <summary>
		/// Assigned through PageInfo by LoadCallback before rendering; Page_Load and every helper
		/// read it, so the control cannot render without it.
		/// </summary>
		private PageInfo pageInfo;

		protected HtmlImage CloseBtn;
		protected HtmlGenericControl AdminGeneralRemoteExecutionSettings;
		protected HtmlGenericControl AdminGeneralEnableScheduling;
		protected HtmlSelect EnableScheduling;
		protected HtmlGenericControl AdminGeneralShowScheduleReports;
		protected HtmlSelect ShowScheduleReports;
		protected HtmlGenericControl AdminGeneralShowScheduleReportsEmail;
		protected HtmlSelect ShowScheduleReportsEmail;
		protected HtmlGenericControl AdminGeneralShowScheduleReportsManager;
		protected HtmlSelect ShowScheduleReportsManager;
		protected HtmlGenericControl AdminGeneralShowScheduleNoEndDate;
		protected HtmlSelect ShowScheduleNoEndDate;
		protected HtmlGenericControl AdminGeneralShowScheduleIntradayRecurrence;
		protected HtmlSelect ShowScheduleIntradayRecurrence;
		protected HtmlGenericControl AdminGeneralScheduleManagerViewLevel;
		protected HtmlSelect ScheduleManagerViewLevel;
		protected HtmlGenericControl AdminGeneralEmailScheduledReports;
		protected HtmlSelect EmailScheduledReports;
		protected HtmlGenericControl AdminGeneralEnableBatchReports;
		protected HtmlSelect EnableBatchReports;
		protected HtmlGenericControl AdminGeneralShowScheduleDeliveryTypeOptions;
		protected HtmlSelect ShowScheduleDeliveryTypeOptions;
		protected HtmlGenericControl AdminGeneralUseSecureRemotingChannel;
		protected HtmlSelect UseSecureRemotingChannel;
		protected HtmlGenericControl AdminGeneralScheduleRemotingHost;
		protected AdminCheckableTextInputCtrl ScheduleRemotingHost;
		protected HtmlGenericControl AdminGeneralExecuteRemotely;
		protected HtmlSelect ExecuteRemotely;
		protected HtmlGenericControl AdminGeneralUseExecutionCache;
		protected HtmlSelect UseExecutionCache;
		protected HtmlGenericControl AdminGeneralCacheLevel;
		protected HtmlSelect CacheVisibilityLevel;
		protected HtmlGenericControl AdminGeneralAccessDataSourcesRemotely;
		protected HtmlSelect AccessDataSourcesRemotely;
		protected HtmlGenericControl AdminGeneralSynchronousRemotingHost;
		protected AdminCheckableTextInputCtrl SynchronousRemotingHost;
		protected HtmlGenericControl AdminGeneralSchedulerQueueService;
		protected AdminCheckableTextInputCtrl SchedulerQueueService;
		protected HtmlGenericControl AdminGeneralDeleteSchedulesUponReportDeletion;
		protected HtmlSelect DeleteSchedulesUponReportDeletion;
		protected HtmlGenericControl AdminGeneralReportScheduleEmailSubject;
		protected AdminWrappedInputCtrl ReportScheduleEmailSubject;
		protected HtmlGenericControl AdminGeneralReportScheduleEmailBody;
		protected AdminWrappedInputCtrl ReportScheduleEmailBody;
		protected HtmlGenericControl AdminGeneralPasswordRequirement;
		protected AdminWrappedInputCtrl PasswordRequirement;
		protected HtmlGenericControl AdminGeneralSchedulerRecipientWindow;
		protected AdminWrappedInputCtrl SchedulerRecipientWindow;
		protected HtmlGenericControl AdminGeneralSchedulerShowReplyTo;
		protected HtmlSelect SchedulerShowReplyTo;

		protected void Page_Load(object sender, EventArgs e)
		{
			// Each dropdown listed here gets the same two options; one left out would have no
			// options, and SetDropdownValue would then select nothing in it. UseExecutionCache is
			// filled here but may be cut down again in LoadData.
			var trueFalseDropdowns = new HtmlSelect[] { AccessDataSourcesRemotely, ExecuteRemotely, UseExecutionCache, EnableScheduling, ShowScheduleReports, ShowScheduleReportsEmail, ShowScheduleReportsManager, ShowScheduleNoEndDate, ShowScheduleIntradayRecurrence, DeleteSchedulesUponReportDeletion, EmailScheduledReports, ShowScheduleDeliveryTypeOptions, UseSecureRemotingChannel, EnableBatchReports, SchedulerShowReplyTo };
			SetupTrueFalseDD(trueFalseDropdowns);
			// Must come before LoadData, since LoadData selects options by value and needs them to
			// be present.
			SetupScheduleManagerViewLevel();
			LoadData();
			UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminGeneralRemoteExecutionCtrl" });
		}

		/// <summary>
		/// Copies each stored general setting into its input. A boolean becomes the lowercase text
		/// of the bool, so IsEnableScheduling = true gives "True", then "true", which matches the
		/// option value from SetupTrueFalseDD. The two level settings are lowercased the same way
		/// and must equal one of the values added in SetupScheduleManagerViewLevel. A stored value
		/// with no matching option leaves no option marked as selected.
		/// </summary>
		public void LoadData()
		{
			var data = pageInfo.SetupData.General;
			SetDropdownValue(EnableScheduling, data.IsEnableScheduling.ToString().ToLower());
			SetDropdownValue(ShowScheduleReports, data.IsShowScheduleReports.ToString().ToLower());
			SetDropdownValue(ShowScheduleReportsEmail, data.IsShowScheduleReportsEmail.ToString().ToLower());
			SetDropdownValue(ShowScheduleReportsManager, data.IsShowScheduleReportsManager.ToString().ToLower());
			SetDropdownValue(ShowScheduleNoEndDate, data.IsShowScheduleNoEndDate.ToString().ToLower());
			SetDropdownValue(ShowScheduleIntradayRecurrence, data.IsShowScheduleIntradayRecurrence.ToString().ToLower());
			SetDropdownValue(EmailScheduledReports, data.IsEmailScheduledReports.ToString().ToLower());
			SetDropdownValue(EnableBatchReports, data.IsEnableBatchReports.ToString().ToLower());
			SetDropdownValue(ShowScheduleDeliveryTypeOptions, data.IsShowScheduleDeliveryTypeOptions.ToString().ToLower());
			SetDropdownValue(UseSecureRemotingChannel, data.IsUseSecureRemotingChannel.ToString().ToLower());
			SetDropdownValue(ScheduleManagerViewLevel, data.ScheduleManagerViewLevel.ToString().ToLower());

			SetDropdownValue(CacheVisibilityLevel, data.CacheVisibilityLevel.ToString().ToLower());
			ScheduleRemotingHost.Value = data.ScheduleRemotingHost;
			SetDropdownValue(ExecuteRemotely, data.IsExecuteRemotely.ToString().ToLower());
			SetDropdownValue(AccessDataSourcesRemotely, data.IsAccessDataSourcesRemotely.ToString().ToLower());
			SynchronousRemotingHost.Value = data.SynchronousRemotingHost;
			SchedulerQueueService.Value = data.SchedulerQueueService;
			SetDropdownValue(DeleteSchedulesUponReportDeletion, data.IsDeleteSchedulesUponReportDeletion.ToString().ToLower());
			ReportScheduleEmailSubject.Value = data.ReportScheduleEmailSubject;
			ReportScheduleEmailBody.Value = data.ReportScheduleEmailBody;
			PasswordRequirement.Value = data.PasswordRequirement;
			SchedulerRecipientWindow.Value = data.SchedulerRecipientWindow;
			SetDropdownValue(SchedulerShowReplyTo, data.IsSchedulerShowReplyTo.ToString().ToLower());

			// Without a user id or a company id in the setup data, the execution cache dropdown is
			// reduced to a single False option with an explaining tooltip, and the stored
			// UseExecutionCache value is not shown. Otherwise the stored value is selected as for
			// the other dropdowns. PageInfo here is the property, which returns the same field as
			// pageInfo.
			if (string.IsNullOrEmpty(PageInfo.SetupData.UserId) || string.IsNullOrEmpty(PageInfo.SetupData.CompanyId))
			{
				UseExecutionCache.Items.Clear();
				UseExecutionCache.Items.Add(GetListItem("False", "false"));
				SetDropdownValue(UseExecutionCache, "false");
				UseExecutionCache.Attributes["data-title"] = pageInfo.LanguageDict.GetInfo("AdminGeneralUseExecutionCacheDisabled").Tooltip;
			}
			else
			{
				SetDropdownValue(UseExecutionCache, data.UseExecutionCache.ToString().ToLower());
			}
		}

		/// <summary>
		/// Marks the option whose value equals the given string. If none matches, nothing changes,
		/// and the plain HTML select then shows its first option.
		/// </summary>
		private void SetDropdownValue(HtmlSelect dd, string value)
		{
			var item = dd.Items.FindByValue(value);
			if (item != null)
			{
				item.Selected = true;
			}
		}

		private string GetDropdownValue(HtmlSelect dd)
		{
			return dd.Items[dd.SelectedIndex].Value;
		}

		private ListItem GetListItem(string langId, string engId)
		{
			return GetListItem(langId, engId, false);
		}

		/// <summary>
		/// Looks up langId in the language dictionary to get the visible text (Html) and a Title
		/// tooltip. engId becomes the option value that stored settings are compared with, so the
		/// text can change with the language while the values stay fixed.
		/// </summary>
		private ListItem GetListItem(string langId, string engId, bool setSelected)
		{
			var content = pageInfo.LanguageDict.GetInfo(langId);
			return new ListItem(content.Html, engId)
			{
				Selected = setSelected,
				Attributes = { ["Title"] = content.Tooltip }
			};
		}

		/// <summary>
		/// Clears each dropdown first, so any options from markup are replaced and exactly two
		/// remain, "true" then "false".
		/// </summary>
		private void SetupTrueFalseDD(HtmlSelect[] selects)
		{
			foreach (var select in selects)
			{
				select.Items.Clear();
				select.Items.Add(GetListItem("True", "true"));
				select.Items.Add(GetListItem("False", "false"));
			}
		}

		/// <summary>
		/// Also fills CacheVisibilityLevel. Unlike SetupTrueFalseDD it adds without clearing, so
		/// any options already in markup stay in front of these.
		/// </summary>
		private void SetupScheduleManagerViewLevel()
		{
			ScheduleManagerViewLevel.Items.Add(GetListItem("AdminGeneralScheduleManagerUser", "user"));
			ScheduleManagerViewLevel.Items.Add(GetListItem("AdminGeneralScheduleManagerCompany", "company"));
			ScheduleManagerViewLevel.Items.Add(GetListItem("AdminGeneralScheduleManagerAll", "all"));
			CacheVisibilityLevel.Items.Add(GetListItem("CacheVisibilityUser", "user"));
			CacheVisibilityLevel.Items.Add(GetListItem("CacheVisibilityCompany", "company"));
			CacheVisibilityLevel.Items.Add(GetListItem("CacheVisibilityGlobal", "global"));
		}

		public PageInfo PageInfo
		{
			get { return pageInfo; }
			set { pageInfo = value; }
		}

		/// <summary>
		/// Needs a session with read-only access. The order matters: PageInfo must be set before
		/// Render, because rendering runs Page_Load, which reads pageInfo.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, isSessionRequired:true)]
		public static ResponseContent LoadCallback()
		{
			var pageInfo = SessionVar.GetPageInfo(true);
			var loader = new ControlLoader(pageInfo);
			loader.LoadControl("AdminGeneralRemoteExecutionCtrl");
			((AdminGeneralRemoteExecutionCtrl)loader.UserControl).PageInfo = pageInfo;
			return loader.Render("AdminGeneralRemoteExecutionSettings", "TreeNetwork");
		}

		/// <summary>
		/// Builds a ReportScheduler for the given host with the session PageInfo and calls
		/// TestConnection. Any exception is rethrown as a WrUserMessage that carries only the
		/// original message, so the original exception type does not propagate.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, isSessionRequired:true)]
		public static void TestScheduler(string host)
		{
			try
			{
				new ReportScheduler(SessionVar.GetPageInfo(true), host).TestConnection();
			}
			catch (Exception e)
			{
				throw new WrUserMessage(e.Message);
			}
		}

		/// <summary>
		/// Runs the same kind of check for a method host through MethodObject, but its exceptions
		/// propagate without being wrapped.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, isSessionRequired:true)]
		public static void TestMethodConnection(string host)
		{
			MethodObject.GetMethod(SessionVar.GetPageInfo(true), host).TestConnection();
		}
	}
}
