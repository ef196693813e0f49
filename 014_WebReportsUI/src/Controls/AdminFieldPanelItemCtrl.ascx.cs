/*
 * Fills the editor for one field panel item, with a type dropdown for Text, Formula and Image. For
 * an existing id, it shows the id as title and field, selects the item's type and shows its value.
 * Image items show a preview built from the stored value instead of text, and new items get only a
 * localized title.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	public partial class AdminFieldPanelItemCtrl : UserControl
	{
		private PageInfo pageInfo;
		private String id;

		protected void Page_Load(object sender, EventArgs e)
		{
			SetupTypeDD();

			// The id must name an existing item, because its Type is read directly.
			if (!String.IsNullOrEmpty(id))
			{
				
				FieldPanelItemIdString.Value = id;
				AdminFieldPanelItemTitle.InnerText = id;
				var FPI = pageInfo.SetupData.FieldPanelItems.GetFieldPanelItem(id);
				FieldPanelItemTypeDD.Value = FPI.Type.ToString();
				if (FPI.Type == wrFieldPanelItemType.Image)
				{

					// CreateHtmlFileImage turns the stored image value into a path, and
					// GetImageSrc turns that path into the preview's src; other types put the raw
					// value in the text input.
					var path = Base64Encoding.CreateHtmlFileImage(pageInfo, FPI.Value);
					UploadPreview.Src = Utilities.GetImageSrc(pageInfo, path);
				}
				else
				{
					FieldPanelItemValueString.Value = FPI.Value;
				}
				
			}
			else
			{
				AdminFieldPanelItemTitle.InnerText = pageInfo.LanguageDict.GetInfo("AdminNewFieldPanelItemName").Html;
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
			HtmlSelect select = FieldPanelItemTypeDD;

			select.Items.Clear();
			// The option values are enum names, matching FPI.Type.ToString() above and the
			// case-insensitive Enum.Parse in AdminFieldPanelItemSaveManager.
			select.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("AdminFieldPanelItemTypeText").Html, wrFieldPanelItemType.Text.ToString()));
			select.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("AdminFieldPanelItemTypeFormula").Html, wrFieldPanelItemType.Formula.ToString()));
			select.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("AdminFieldPanelItemTypeImage").Html, wrFieldPanelItemType.Image.ToString()));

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
			loader.LoadControl("AdminFieldPanelItemCtrl");
			AdminFieldPanelItemCtrl ctrl = (AdminFieldPanelItemCtrl)loader.UserControl;

			ctrl.PageInfo = pageInfo;
			ctrl.Id = id;

			return loader.Render("AdminParametersNode");
		}
	}
}
