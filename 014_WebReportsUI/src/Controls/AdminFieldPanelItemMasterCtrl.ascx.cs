/*
 * Hosts the field panel item editor and the callbacks that render, save and delete items.
 * LoadCallback sets PageInfo and Id: Id goes straight to the inner control, while PageInfo is
 * passed on in Page_Load, before the inner control loads. Saving and deleting go through
 * AdminFieldPanelItemSaveManager with the session PageInfo.
 */
using System;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	public partial class AdminFieldPanelItemMasterCtrl : System.Web.UI.UserControl
	{
		private PageInfo pageInfo;

		protected void Page_Load(object sender, EventArgs e)
		{
			
			FieldPanelItemCtrl.PageInfo = pageInfo;
			// Registers the inner AdminFieldPanelItemCtrl's script along with this control's own.
			UIUtilities.RegisterJavascriptResource(this, "AdminFieldPanelItemMasterCtrl", "AdminFieldPanelItemCtrl");
		}
		//	---------------------------------------------------------
		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
			}
		}
		//	---------------------------------------------------------
		public String Id
		{
			set
			{
				FieldPanelItemCtrl.Id = value;
			}
		}
		//	---------------------------------------------------------
		[Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadOnly)]
		public static ResponseContent LoadCallback(String id)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);

			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("AdminFieldPanelItemMasterCtrl");
			AdminFieldPanelItemMasterCtrl ctrl = (AdminFieldPanelItemMasterCtrl)loader.UserControl;

			ctrl.PageInfo = pageInfo;
			ctrl.Id = id;

			return loader.Render("AdminFieldPanelItemsNode", "TreeFieldPanelItems.png");
		}
		//	---------------------------------------------------------
		[Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadWrite)]
		public static void DeleteCallback(String FieldPanelItemName)
		{
			AdminFieldPanelItemSaveManager dataManager = new AdminFieldPanelItemSaveManager(SessionVar.GetPageInfo(true));
			// An unknown name makes DeleteData throw a warning message, and nothing is saved.
			dataManager.DeleteData(FieldPanelItemName);
		}

		//	---------------------------------------------------------
		[Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadWrite)]
		public static String OkCallback(AdminFieldPanelItemParcelList options)
		{
			AdminFieldPanelItemSaveManager dataManager = new AdminFieldPanelItemSaveManager(SessionVar.GetPageInfo(true));
			// Returns the JSON that SaveData builds for the items it updated.
			return dataManager.SaveData(options);
		}
	}
}
