/*
 * Fills an admin panel of miscellaneous general settings from the stored setup and does not save
 * anything back. LoadCallback builds the control through ControlLoader, assigns PageInfo, and
 * renders it into the "AdminGeneralOtherSettings" element. Page_Load then fills the dropdown
 * option lists from the language dictionary and calls LoadData, which selects the items and fills
 * the inputs from pageInfo.SetupData.General. PageInfo must be assigned before Page_Load runs,
 * because every setup method and LoadData read it. Stored passwords are never written into the
 * page; only a placeholder marks that one exists.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Data;

namespace WebReports.UI.Controls
{
	public class AdminGeneralOtherCtrl : UserControl
	{
		/// <summary>
		/// Gives access to the setup data and the language dictionary. It is null until the
		/// PageInfo setter runs, and GetListItem, SetupSchemaAccessDD and LoadData all dereference
		/// it.
		/// </summary>
		private PageInfo pageInfo;

		protected HtmlImage CloseBtn;
		protected HtmlGenericControl AdminGeneralOtherSettings;
		protected HtmlGenericControl AdminGeneralExcelExportTarget;
		protected HtmlSelect ExcelExportTarget;
		protected HtmlGenericControl AdminGeneralExternalInterface;
		protected AdminCheckableTextInputCtrl ExternalInterface;
		protected HtmlGenericControl AdminGeneralHTMLPaging;
		protected HtmlSelect HtmlPaging;
		protected HtmlGenericControl AdminGeneralRenewSession;
		protected HtmlSelect RenewSession;
		protected HtmlGenericControl AdminGeneralWriteLog;
		protected HtmlSelect WriteLog;
		protected HtmlGenericControl AdminGeneralEnableDebugging;
		protected HtmlSelect EnableDebugging;
		protected HtmlGenericControl AdminGeneralMaxJobExecutionMinutes;
		protected NumericEditCtrl MaxJobExecutionMinutes;
		protected HtmlGenericControl AdminGeneralMaxTempFileAge;
		protected NumericEditCtrl MaxTempFileAge;
		protected HtmlGenericControl AdminGeneralDataMapping;
		protected HtmlSelect DataMapping;
		protected HtmlGenericControl AdminGeneralOneCategoryLimit;
		protected HtmlSelect OneCategoryLimit;
		protected HtmlGenericControl AdminGeneralIsAggregateRecordLevel;
		protected HtmlSelect IsAggregateRecordLevel;
		protected HtmlGenericControl AdminGeneralCacheServices;
		protected HtmlSelect CacheServices;
		protected HtmlGenericControl AdminSchemaAccessType;
		protected HtmlSelect SchemaAccessDD;
		protected HtmlGenericControl AdminGeneralAllowMultipleSessions;
		protected HtmlSelect AllowMultipleSessions;
		protected HtmlGenericControl AdminGeneralAllowMD5OnFIPS;
		protected HtmlSelect AllowMD5OnFIPS;
		protected HtmlGenericControl AdminGeneralWriteBOMtoCsv;
		protected HtmlSelect WriteBOMtoCsv;
		protected HtmlGenericControl AdminGeneralReportListCacheEnabled;
		protected HtmlSelect ReportListCacheEnabled;
		protected HtmlGenericControl AdminGeneralReportXmlCacheEnabled;
		protected HtmlSelect ReportXmlCacheEnabled;
		protected HtmlGenericControl AdminGeneralReportXmlCacheTimeout;
		protected NumericEditCtrl ReportXmlCacheTimeout;
		protected HtmlGenericControl AdminGeneralLoadImageFuncParamPrefix;
		protected AdminWrappedInputCtrl LoadImageFuncParamPrefix;
		protected HtmlGenericControl AdminGeneralIgnoreInaccessibleReportFolders;
		protected HtmlSelect IgnoreInaccessibleReportFolders;
		protected HtmlGenericControl AdminGeneralUserId;
		protected AdminWrappedInputCtrl UserId;
		protected HtmlGenericControl AdminGeneralPassword;
		protected AdminWrappedPasswordCtrl Password;
		protected HtmlGenericControl AdminGeneralConfirmPassword;
		protected AdminWrappedPasswordCtrl ConfirmPassword;
		protected HtmlGenericControl AdminGeneralDebugExtractionPassword;
		protected AdminWrappedPasswordCtrl DebugExtractionPassword;
		protected HtmlGenericControl AdminGeneralRESTKey;
		protected AdminWrappedInputCtrl RESTKey;
		protected HtmlGenericControl AdminGeneralExpirationDate;
		protected AdminWrappedInputCtrl ExpirationDate;
		protected HtmlGenericControl AdminGeneralCustomCode;
		protected AdminWrappedInputCtrl CustomCode;
		protected HtmlGenericControl AdminGeneralLicenseKey;
		protected AdminWrappedInputCtrl LicenseKey;
		protected HtmlGenericControl AdminGeneralLicenseKeyDescriptionContainer;
		protected HtmlGenericControl AdminGeneralLicenseKeyDescriptionSpan;

		protected void Page_Load(object sender, EventArgs e)
		{
			// The option lists have to exist before LoadData, because SetDropdownValue can only
			// select an item that is already present. Each dropdown gets the values "true" and
			// "false", which is why LoadData lowercases bool.ToString(): true becomes "True" and
			// then "true".
			SetupTrueFalseDD(new HtmlSelect[]
			{
				HtmlPaging,
				RenewSession,
				EnableDebugging,
				DataMapping,
				OneCategoryLimit,
				IsAggregateRecordLevel,
				CacheServices,
				AllowMultipleSessions,
				AllowMD5OnFIPS,
				WriteBOMtoCsv,
				IgnoreInaccessibleReportFolders,
				ReportXmlCacheEnabled,
				ReportListCacheEnabled
			});

			SetupLogging(WriteLog);
			SetupSchemaAccessDD();
			SetupExcelExportTarget();
			LoadData();
			UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminGeneralOtherCtrl" }, false);
		}

		public void LoadData()
		{
			General general = pageInfo.SetupData.General;

			// An item is selected only if the enum's name equals one of the values added in
			// SetupExcelExportTarget, such as "v2010". Otherwise the browser shows its own
			// default.
			SetDropdownValue(ExcelExportTarget, general.ExcelExportTarget.ToString());
			ExternalInterface.Value = general.ExternalInterface;
			SetDropdownValue(HtmlPaging, general.IsHtmlPaging.ToString().ToLower());
			// This string is passed through without lowercasing, so it matches only if it is
			// already "true" or "false".
			SetDropdownValue(RenewSession, general.IsRenewSessionStr);
			// FindByValue compares case-sensitively. The stored level must be exactly NONE, ERROR,
			// WARN, INFO or DEBUG; a value like "Info" selects nothing.
			SetDropdownValue(WriteLog, general.LoggingLevel);
			SetDropdownValue(EnableDebugging, general.IsDebugging.ToString().ToLower());
			MaxTempFileAge.Value = general.MaxTempFileAge;
			MaxJobExecutionMinutes.Value = general.MaxJobExecutionMinutes;
			SetDropdownValue(DataMapping, general.IsDataMappingActual.ToString().ToLower());
			SetDropdownValue(OneCategoryLimit, general.IsOneCategoryLimit.ToString().ToLower());
			SetDropdownValue(IsAggregateRecordLevel, general.IsAggregateRecordLevel.ToString().ToLower());
			SetDropdownValue(CacheServices, general.IsCacheServices.ToString().ToLower());
			// This does the same job as SetDropdownValue, inline. It selects the first item whose
			// value equals the enum name and then stops.
			foreach (ListItem item in SchemaAccessDD.Items)
			{
				if (item.Value == general.SchemaAccessType.ToString())
				{
					item.Selected = true;
					break;
				}
			}
			SetDropdownValue(AllowMultipleSessions, general.AllowMultipleSessions.ToString().ToLower());
			SetDropdownValue(AllowMD5OnFIPS, general.AllowMD5OnFIPS.ToString().ToLower());
			SetDropdownValue(WriteBOMtoCsv, general.WriteBOMtoCsv.ToString().ToLower());
			SetDropdownValue(ReportListCacheEnabled, general.IsReportListCacheEnabled.ToString().ToLower());
			SetDropdownValue(ReportXmlCacheEnabled, general.IsReportXmlCacheEnabled.ToString().ToLower());
			// Only this numeric control has BlankWhenZero switched off, and the flag is set before
			// Value is assigned. The other two numeric controls keep the control's own default.
			ReportXmlCacheTimeout.BlankWhenZero = false;
			ReportXmlCacheTimeout.Value = general.ReportXmlCacheTimeout;
			SetDropdownValue(IgnoreInaccessibleReportFolders, general.IgnoreInaccessibleReportFolders.ToString().ToLower());
			LoadImageFuncParamPrefix.Value = general.LoadImageFuncParamPrefix;

			UserId.Value = general.UserId;
			RESTKey.Value = general.RESTKey;
			// Can not restore the actual password so all we are doing is putting in dots.
			if (general.Password != "")
			{
				Password.SetPlaceholder();
			}
			if (general.DebugExtractionPassword != "")
			{
				DebugExtractionPassword.SetPlaceholder();
			}



			#region ServerInterop
			ExpirationDate.Value = general.ExpirationDateStr;
			CustomCode.Value = general.CustomCode;
			LicenseKey.Value = general.LicenseKey;

			// License details appear only for a valid license. The localized format string
			// receives the registration name as {0}, the date as {1} and the features as {2}. For
			// example, features ["A","B"] are joined into "A, B".
			if (general.License.ValidLicense)
			{
				string features = string.Join(", ", general.License.RegisteredFeatures);
				var info = LanguageDictionary.GetLanguageInfo("AdminGeneralLicenseKeyDescription", false);
				string html = info.Html;
				html = string.Format(html,
					general.License.RegistrationName,
					general.License.RegistrationDate,
					features
					);

				AdminGeneralLicenseKeyDescriptionSpan.InnerHtml = html;
				// The two style limits are added to the container only when the description is
				// filled.
				AdminGeneralLicenseKeyDescriptionContainer.Style.Add("max-height", "20px");
				AdminGeneralLicenseKeyDescriptionContainer.Style.Add("max-width", "100%");
			}
			#endregion
		}

		/// <summary>
		/// If no item has the value, this does nothing, so no existing selection is cleared.
		/// </summary>
		private void SetDropdownValue(HtmlSelect dd, string value)
		{
			ListItem item = dd.Items.FindByValue(value);
			if (item != null)
			{
				item.Selected = true;
			}
		}

		/// <summary>
		/// Returns the item's value, such as "true" or "WARN", rather than its localized display
		/// text.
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
		/// The display text is the localized Html and the tooltip becomes the Title attribute. The
		/// value is the language-neutral engId, which is what LoadData matches against.
		/// </summary>
		private ListItem GetListItem(string langId, string engId, bool setSelected)
		{
			LanguageInfo info = pageInfo.LanguageDict.GetInfo(langId, false);
			return new ListItem(info.Html, engId)
			{
				Attributes = { ["Title"] = info.Tooltip },
				Selected = setSelected
			};
		}

		/// <summary>
		/// Each list is cleared before the two items are added, so calling this again never
		/// produces duplicate entries.
		/// </summary>
		private void SetupTrueFalseDD(HtmlSelect[] selects)
		{
			foreach (HtmlSelect dd in selects)
			{
				dd.Items.Clear();
				dd.Items.Add(GetListItem("True", "true"));
				dd.Items.Add(GetListItem("False", "false"));
			}
		}

		/// <summary>
		/// The item values are the exact strings that LoadData compares with general.LoggingLevel.
		/// </summary>
		private void SetupLogging(HtmlSelect select)
		{
			select.Items.Clear();
			select.Items.Add(GetListItem("AdminLoggingNone", "NONE"));
			select.Items.Add(GetListItem("AdminLoggingError", "ERROR"));
			select.Items.Add(GetListItem("AdminLoggingWarn", "WARN"));
			select.Items.Add(GetListItem("AdminLoggingInfo", "INFO"));
			select.Items.Add(GetListItem("AdminLoggingDebug", "DEBUG"));
		}

		/// <summary>
		/// The values are the enum names, built from wrSchemaAccessType.ToString(), so they line up
		/// with LoadData's comparison against SchemaAccessType.ToString().
		/// </summary>
		private void SetupSchemaAccessDD()
		{
			SchemaAccessDD.Items.Clear();

			LanguageInfo info = pageInfo.LanguageDict.GetInfo("AdminDatasourceSchema", false);
			ListItem item = new ListItem(info.Html, wrSchemaAccessType.Datasource.ToString());
			item.Attributes["Title"] = info.Tooltip;
			SchemaAccessDD.Items.Add(item);

			info = pageInfo.LanguageDict.GetInfo("AdminMetadataSchema", false);
			item = new ListItem(info.Html, wrSchemaAccessType.Metadata.ToString());
			item.Attributes["Title"] = info.Tooltip;
			SchemaAccessDD.Items.Add(item);
		}

		/// <summary>
		/// These values are the strings that LoadData matches against
		/// general.ExcelExportTarget.ToString().
		/// </summary>
		private void SetupExcelExportTarget()
		{
			ExcelExportTarget.Items.Add(GetListItem("AdminGeneralExcel2003", "v2003"));
			ExcelExportTarget.Items.Add(GetListItem("AdminGeneralExcel2007", "v2007"));
			ExcelExportTarget.Items.Add(GetListItem("AdminGeneralExcel2010", "v2010"));
			ExcelExportTarget.Items.Add(GetListItem("AdminGeneralExcel2013", "v2013"));
			ExcelExportTarget.Items.Add(GetListItem("AdminGeneralExcel2016", "v2016"));
		}

		#region Public Properties
		/// <summary>
		/// The setter also hands the same PageInfo to the three NumericEditCtrl children.
		/// </summary>
		public PageInfo PageInfo
		{
			get { return pageInfo; }
			// The setter dereferences the child controls, so they must already exist when it runs.
			// LoadCallback assigns it right after LoadControl.
			set
			{
				pageInfo = value;
				MaxTempFileAge.PageInfo = value;
				MaxJobExecutionMinutes.PageInfo = value;
				ReportXmlCacheTimeout.PageInfo = value;
			}
		}
		#endregion

		#region Ajax Methods

		/// <summary>
		/// This Ajax entry point takes PageInfo from the session and loads the control by name. It
		/// sets PageInfo before Render, since the control's loading code needs it, then renders the
		/// settings element with "TreeOther".
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, true)]
		public static ResponseContent LoadCallback()
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("AdminGeneralOtherCtrl");
			((AdminGeneralOtherCtrl)loader.UserControl).PageInfo = pageInfo;

			return loader.Render("AdminGeneralOtherSettings", "TreeOther");
		}

		/// <summary>
		/// This looks up the method object for the given host and runs TestConnection(false).
		/// Nothing is returned to the caller, so any outcome comes only from TestConnection itself.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, true)]
		public static void TestMethodConnection(string host)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			MethodObject method = MethodObject.GetMethod(pageInfo, host);
			method.TestConnection(false);
		}
		#endregion
	}
}
