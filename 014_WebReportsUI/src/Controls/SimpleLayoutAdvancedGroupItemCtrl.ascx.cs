using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Ajax;
using WebReports.UI;
using WebReports.Api.Theme;

namespace WebReports.UI.Controls {
	/// <summary>
	/// This control handles the UI for a grouping row, above the cell grid.
	/// </summary>
	public partial class SimpleLayoutAdvancedGroupItemCtrl : UserControl {
		/// <summary>
		/// Set through the PageInfo and Entity setters before Page_Load runs; Page_Load reads both
		/// without a null check.
		/// </summary>
		private PageInfo pageInfo;
		private Entity entity;

		/// <summary>
		/// Called from .aspx.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e) {

			UIUtilities.RegisterJavascriptResource(this, new string[] {"SimpleLayoutAdvancedGroupItemCtrl"}, false);

			//GroupBy checkbox bindings
			GroupByCBLbl.Attributes["data-menu"] = GroupDetailPopup.ClientID;
			GroupByCBLbl.InnerText = entity.Name;

			//Group Summarize Header/Total Checkbox bindings
			SimpleLayoutSummarizeHeaderCBLbl.Attributes["for"] = GroupingHeaderCB.ClientID;
			SimpleLayoutSummarizeTotalCBLbl.Attributes["for"] = GroupingTotalCB.ClientID;

			// The entity name is always the first option, ahead of any matching sort texts.
			GroupingName.Items.Add(new ListItem(entity.Name, entity.Name));
			//find all related, non-formula sorts
			foreach (Sort sort in pageInfo.Report.Sorts) {
				// Only the first entity name of a sort is compared, so a sort whose other names
				// include this entity is not offered.
				if (!sort.IsFormula && sort.EntityNames[0] == entity.Name) {
					GroupingName.Items.Add(new ListItem(sort.SortText, sort.SortText));
				}
			}
			//pull out all the column names
			foreach (string str in GetColumns(entity)) {
				GroupingHeaderData.Items.Add(new ListItem(str, str));
			}

			// The formula button is hidden only when setup turns it off; otherwise its markup
			// default stands.
			if (!pageInfo.SetupData.General.IsShowExpressReportsFormulaButton)
				SimpleLayoutSummarizeHeaderFormulaBtn.Visible = false;                                 
		}

		/// <summary>
		/// Public setter for pageInfo.
		/// </summary>
		public PageInfo PageInfo {
			set {
				pageInfo = value;
			}
		}

		/// <summary>
		/// Public setter for entity.
		/// </summary>
		public Entity Entity {
			set {
				entity = value;
			}
		}

		private List<string> GetColumns(Entity entity) {
			List<string> newList = new List<string>();
			// Count taken with both column types included; each option value has the form
			// "Entity.Column", such as "Orders.Total".
			int num = entity.GetRowCountForDisplay(Entity.ColumnTypeFilter.Both);
			for (int index = 0; index < num; ++index) {
				newList.Add(entity.Name + "." + entity.GetColumn(index).Name);
			}
			return newList;
		}
	}
}
