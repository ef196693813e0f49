/*
 * Renders a grid of one custom option's list items. Each load adds an editable "item" column and
 * an icon column, then one row per item when the option exists and has type ListOfValues.
 * LoadCallback sets PageInfo and OptionId before rendering.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;
using WebReports.UI.Core;

namespace WebReports.UI.Controls
{
	public partial class AdminCustomOptionListItemsCtrl : UserControl
	{
		private PageInfo pageInfo;
		private String optionId;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "AdminCustomOptionListItemsCtrl");

			LoadData();
		}

		private void LoadData()
		{
			// Cells in this column use GridCustomInputCtrl, so each item id appears in an editable
			// input; the Key "item" is also how rows find the cell below.
			HtmTableColumn column = ItemsGrid.Columns.AddNewColumn(ColumnCreatePosition.Last);
			column.Id = "AdminCustomOptionId";
			column.Key = "item";
			column.Template.TemplateType = HtmlTableColumnTemplateType.CustomTemplate;
			column.Template.Custom.UserControl = new GridCustomInputCtrl();
			column.Resizable = true;
			HtmTableColumn deleteCol = ItemsGrid.Columns.AddNewColumn();
			deleteCol.Template.TemplateType = HtmlTableColumnTemplateType.IconTemplate;

			CustomOption crrOption = pageInfo.SetupData.CustomOptions.GetCustomOption(optionId);
			// A missing option, or one of any other type, leaves the grid with its columns but no
			// rows.
			if (crrOption != null && crrOption.Type == wrCustomOptionType.ListOfValues)
			{
				foreach (CustomOptionListItem item in crrOption.ListItems)
				{
					HtmTableRow row = ItemsGrid.Rows.AddNewRow();
					HtmTableCell cell = row.Cells.GetCell(column.Key);
					cell.Value = item.Id;
				}
			}
		}

		//	****************************************************************
		public PageInfo PageInfo
		{
			set { pageInfo = value; }
		}

		//	--------------------------------------------------------
		public String OptionId
		{
			set { optionId = value; }
		}

		//	--------------------------------------------------------
		[Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadOnly)]
		public static ResponseContent LoadCallback(String optionId)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);

			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("AdminCustomOptionListItemsCtrl");
			AdminCustomOptionListItemsCtrl ctrl = (AdminCustomOptionListItemsCtrl)loader.UserControl;

			ctrl.PageInfo = pageInfo;
			ctrl.OptionId = optionId;

			return loader.Render();
		}
	}
}
