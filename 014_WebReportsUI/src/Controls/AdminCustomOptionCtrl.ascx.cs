/*
 * Renders the editor for one custom option, with a type dropdown listing every wrCustomOptionType
 * name. For an existing id, the form shows the id, selects the option's type and hands its
 * list-item string to client script in a data attribute. LoadCallback sets PageInfo and Id before
 * rendering.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	public partial class AdminCustomOptionCtrl : UserControl
	{
		private PageInfo pageInfo;
		private String id;

		protected void Page_Load(object sender, EventArgs e)
		{
			SetupTypeDD();

			// The id must name an existing option, because its Type is read directly.
			if (!String.IsNullOrEmpty(id))
			{
				CustomOptionIdString.Value = id;
				AdminCustomOptionTitle.InnerText = id;
				CustomOption option = pageInfo.SetupData.CustomOptions.GetCustomOption(id);
				// Counts items until one's value equals the type name; when none matches, the
				// count reaches Items.Count and the first item is selected instead.
				int selectedItemPos = 0;
				foreach (ListItem li in CustomOptionTypeDD.Items)
				{
					if (option.Type.ToString() == li.Value)
						break;
					selectedItemPos++;
				}
				if (selectedItemPos == CustomOptionTypeDD.Items.Count)
					selectedItemPos = 0;
				CustomOptionTypeDD.SelectedIndex = selectedItemPos;
				CustomOptionTypeDDWrapper.Attributes["data-itemstring"] = option.ListItemStr;
			}
			else
			{
				AdminCustomOptionTitle.InnerText = pageInfo.LanguageDict.GetInfo("AdminNewCustomOptionName").Html;
			}
		}

		private ListItem GetListItem(String langId, String engId)
		{
			LanguageInfo requestResult = pageInfo.LanguageDict.GetInfo(langId);
			return new ListItem(requestResult.Html, engId) { Attributes = { ["Title"] = requestResult.Tooltip } };
		}

		//	---------------------------------------------------------
		private void SetupTypeDD()
		{
			HtmlSelect select = CustomOptionTypeDD;

			select.Items.Clear();
			foreach (string customOptionType in Enum.GetNames(typeof(wrCustomOptionType)))
			{
				// A ListItem built from one string uses it as both text and value, so each value
				// is the enum name that Page_Load compares.
				select.Items.Add(new ListItem(customOptionType));
			}
		}

		//	---------------------------------------------------------
		public PageInfo PageInfo
		{
			set { pageInfo = value; }
		}

		//	---------------------------------------------------------
		public String Id
		{
			set { id = value; }
		}

		//	---------------------------------------------------------
		[Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadOnly)]
		public static ResponseContent LoadCallback(String id)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);

			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("AdminCustomOptionCtrl");
			AdminCustomOptionCtrl ctrl = (AdminCustomOptionCtrl)loader.UserControl;

			ctrl.PageInfo = pageInfo;
			ctrl.Id = id;

			return loader.Render("AdminParametersNode");
		}

	}
}
