/*
 * Renders the user-preference part of the admin general settings. LoadCallback loads the control
 * and sets PageInfo, which also passes it to the numeric editor for the startup report maximum,
 * and then renders it. Page_Load creates the dropdown options before LoadData selects the stored
 * values. The storage mode values come from ClientHelper.UserPreferenceStorageToString both when
 * the options are built and when the stored value is selected, so the two always use the same
 * text.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api;
using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	public partial class AdminGeneralUserCtrl : UserControl
	{
		private PageInfo pageInfo;

		protected HtmlImage CloseBtn;
		protected HtmlGenericControl AdminGeneralUserSettings;
		protected HtmlGenericControl AdminGeneralUserStore;
		protected HtmlSelect UserPreferenceStorageDD;
		protected HtmlGenericControl AdminGeneralUserStartupOverwrite;
		protected HtmlSelect UserStartupReportOverwriteGettingStartedDD;
		protected HtmlGenericControl AdminGeneralUserStartupMax;
		protected NumericEditCtrl UserStartupReportMaxNum;
		protected HtmlGenericControl AdminGeneralAllowUserReport;
		protected HtmlSelect UserAllowUserReportsDD;

		protected void Page_Load(object sender, EventArgs e)
		{
			// These two dropdowns get the fixed true/false options. The storage dropdown is built
			// separately in SetupUserPreferenceStorage.
			HtmlSelect[] trueFalseDropdowns = { UserStartupReportOverwriteGettingStartedDD, UserAllowUserReportsDD };
			SetupTrueFalseDD(trueFalseDropdowns);
			SetupUserPreferenceStorage();
			LoadData();
			UIUtilities.RegisterJavascriptResource(this, new string[]
			{
				"AdminGeneralUserCtrl"
			});
		}

		public void LoadData()
		{
			var data = pageInfo.SetupData.General;
			// Converts the stored enum with the same helper that produced the option values, so it
			// finds its option. If a value has no option, nothing is selected.
			SetDropdownValue(UserPreferenceStorageDD, ClientHelper.UserPreferenceStorageToString(data.UserPreferenceStorage));
			SetDropdownValue(UserStartupReportOverwriteGettingStartedDD, data.UserStartupReportOverwriteGettingStarted.ToString().ToLower());
			SetDropdownValue(UserAllowUserReportsDD, data.UserAllowUserReports.ToString().ToLower());
			// The numeric editor takes the number directly. It got its PageInfo when this
			// control's PageInfo was set.
			UserStartupReportMaxNum.Value = data.UserStartupReportMaxNum;
		}

		private void SetDropdownValue(HtmlSelect dd, string value)
		{
			var item = dd.Items.FindByValue(value);
			if (item != null)
			{
				item.Selected = true;
			}
		}

		/// <summary>
		/// Returns the value of the option at SelectedIndex.
		/// </summary>
		private string GetDropdownValue(HtmlSelect dd)
		{
			return dd.Items[dd.SelectedIndex].Value;
		}

		private ListItem GetListItem(string langId, string engId)
		{
			return GetListItem(langId, engId, false);
		}

		/// <summary>
		/// The option text and Title tooltip come from the language dictionary, and engId is the
		/// value that stored settings are matched against.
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
		/// Adds the four storage modes in this order without clearing, so any options from markup
		/// stay in front of them.
		/// </summary>
		private void SetupUserPreferenceStorage()
		{
			UserPreferenceStorageDD.Items.Add(GetListItem("AdminGeneralUserStoreNone", ClientHelper.UserPreferenceStorageToString(wrUserPreferenceStorage.None)));
			UserPreferenceStorageDD.Items.Add(GetListItem("AdminGeneralUserStoreLocalStorage", ClientHelper.UserPreferenceStorageToString(wrUserPreferenceStorage.LocalStorage)));
			UserPreferenceStorageDD.Items.Add(GetListItem("AdminGeneralUserStoreEI", ClientHelper.UserPreferenceStorageToString(wrUserPreferenceStorage.EmbeddedFolder)));
			UserPreferenceStorageDD.Items.Add(GetListItem("AdminGeneralUserStoreSE", ClientHelper.UserPreferenceStorageToString(wrUserPreferenceStorage.ServerEngine)));
		}

		/// <summary>
		/// The setter also passes the PageInfo on to UserStartupReportMaxNum, so assign this
		/// property rather than the field.
		/// </summary>
		public PageInfo PageInfo
		{
			get { return pageInfo; }
			set {
				pageInfo = value;
				UserStartupReportMaxNum.PageInfo = value;
			}
		}

		/// <summary>
		/// Sets PageInfo before Render, because Page_Load reads it during rendering.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, isSessionRequired:true)]
		public static ResponseContent LoadCallback()
		{
			var pageInfo = SessionVar.GetPageInfo(true);
			var loader = new ControlLoader(pageInfo);
			loader.LoadControl("AdminGeneralUserCtrl");
			((AdminGeneralUserCtrl)loader.UserControl).PageInfo = pageInfo;
			return loader.Render("AdminGeneralUserSettings", "TreeOther");
		}
	}
}
