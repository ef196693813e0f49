/*
 * Shows the parameter-name settings for programmable objects in ten text inputs, taken from
 * pageInfo.SetupData.General. LoadCallback loads the control, sets PageInfo and renders the
 * "AdminGeneralProgrammableObjectSettings" element. Page_Load then calls LoadData, which copies
 * each stored name into its input. No dropdowns are built here, and nothing is written back.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	public class AdminGeneralProgrammableObjectCtrl : UserControl
	{
		/// <summary>
		/// This field is null until the PageInfo setter runs, and LoadData dereferences it without
		/// a check.
		/// </summary>
		private PageInfo pageInfo;

		protected HtmlImage CloseBtn;
		protected HtmlGenericControl AdminGeneralProgrammableObjectSettings;
		protected HtmlGenericControl AdminGeneralCallTypeParamName;
		protected AdminWrappedInputCtrl CallTypeParamName;
		protected HtmlGenericControl AdminGeneralColumnParamName;
		protected AdminWrappedInputCtrl ColumnParamName;
		protected HtmlGenericControl AdminGeneralFilterParamName;
		protected AdminWrappedInputCtrl FilterParamName;
		protected HtmlGenericControl AdminGeneralFullFilterParamName;
		protected AdminWrappedInputCtrl FullFilterParamName;
		protected HtmlGenericControl AdminGeneralSortParamName;
		protected AdminWrappedInputCtrl SortParamName;
		protected HtmlGenericControl AdminGeneralDataCategoryParamName;
		protected AdminWrappedInputCtrl DataCategoryParamName;
		protected HtmlGenericControl AdminGeneralObjectIDParamName;
		protected AdminWrappedInputCtrl ObjectIdParamName;
		protected HtmlGenericControl AdminGeneralDatabaseRowLimitParamName;
		protected AdminWrappedInputCtrl DbRowLimitParamName;
		protected HtmlGenericControl AdminGeneralDatabaseRowRangeStartParamName;
		protected AdminWrappedInputCtrl DbRowRangeStartParamName;
		protected HtmlGenericControl AdminGeneralDatabaseRowRangeEndParamName;
		protected AdminWrappedInputCtrl DbRowRangeEndParamName;

		/// <summary>
		/// Only copies the stored values into the inputs. Unlike the other general panel, there are
		/// no option lists to fill first.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			LoadData();
			UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminGeneralProgrammableObjectCtrl" }, false);
		}

		/// <summary>
		/// Each assignment maps one stored parameter name to one input. A field whose name differs
		/// from its setting, such as DbRowLimitParamName, still reads the matching General
		/// property.
		/// </summary>
		public void LoadData()
		{
			General general = pageInfo.SetupData.General;

			CallTypeParamName.Value		    = general.CallTypeParamName;
			ColumnParamName.Value		    = general.ColumnParamName;
			FilterParamName.Value		    = general.FilterParamName;
			FullFilterParamName.Value	    = general.FullFilterParamName;
			SortParamName.Value			    = general.SortParamName;
			DataCategoryParamName.Value     = general.DataCategoryParamName;
			ObjectIdParamName.Value		    = general.ObjectIdParamName;
			DbRowLimitParamName.Value       = general.DbRowLimitParamName;
			DbRowRangeStartParamName.Value	= general.DbRowRangeStartParamName;
			DbRowRangeEndParamName.Value	= general.DbRowRangeEndParamName;
		}

		private void SetDropdownValue(HtmlSelect dd, string value)
		{
			ListItem item = dd.Items.FindByValue(value);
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
		/// Builds an item whose display text and Title tooltip are localized, while its value stays
		/// the engId passed in.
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

		private void SetupTrueFalseDD(HtmlSelect[] selects)
		{
			foreach (HtmlSelect dd in selects)
			{
				dd.Items.Clear();
				dd.Items.Add(GetListItem("True", "true"));
				dd.Items.Add(GetListItem("False", "false"));
			}
		}

		#region Public Properties
		/// <summary>
		/// Unlike the other general panel, the setter only stores the value, since this control has
		/// no numeric child controls to pass it to.
		/// </summary>
		public PageInfo PageInfo
		{
			get { return pageInfo; }
			set
			{
				pageInfo = value;
			}
		}
		#endregion

		#region Ajax Methods

		/// <summary>
		/// PageInfo is assigned between LoadControl and Render, so LoadData has setup data when the
		/// control loads. The second argument to Render is "TreeStoredProc.png".
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, true)]
		public static ResponseContent LoadCallback()
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("AdminGeneralProgrammableObjectCtrl");
			((AdminGeneralProgrammableObjectCtrl)loader.UserControl).PageInfo = pageInfo;

			return loader.Render("AdminGeneralProgrammableObjectSettings", "TreeStoredProc.png");
		}

		#endregion
	}
}
