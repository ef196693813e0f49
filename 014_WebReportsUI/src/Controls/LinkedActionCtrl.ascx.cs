/*
 * Shows a grid of linked action events for a report. Each row holds one event chosen from a
 * dropdown and can be deleted. On load, the column setup must run before the row loading, because
 * rows are filled through the "action" cell that the setup creates. Both steps read action events
 * through pageInfo. That field is write-only and is set by the Ajax callback, together with
 * EventIdStr, before rendering.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Ajax;
using WebReports.UI.Client;
using WebReports.Api.Reports;
using WebReports.Api.Programmability;

namespace WebReports.UI.Controls {
	public class LinkedActionCtrl : UserControl {
		#region fields
		private PageInfo pageInfo;
		public string EventIdStr { get; set; }

		protected HtmlGenericControl MainDiv;
		protected GridCtrl ActionGrid;
		protected ImageBtn AddBtn;
		#endregion
		#region controlevents
		protected void Page_Load(object sender, EventArgs e) {
			UIUtilities.RegisterJavascriptResource(this, "LinkedActionCtrl");
			SetupEventsGrid();
			LoadData();
		}
		#endregion

		
		#region properties
		/// <summary>
		/// Write-only. Setting the grid up and loading its rows both dereference this value, so it
		/// has to be set before Page_Load.
		/// </summary>
		public PageInfo PageInfo { set { this.pageInfo = value; } }
		#endregion

		#region methods
		private void SetupEventsGrid() {
			HtmTableColumn col = this.ActionGrid.Columns.AddNewColumn();
			col.Id = "ReportActionEventName";
			col.Key = "action";
			col.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
			col.Resizable = true;
			// The dropdown lists only events whose user action is defined. Each item stores the
			// event's id as text, which is the value LoadData selects.
			foreach (ActionEvent ae in this.pageInfo.SetupData.ActionEvents) {
				if (ae.UserAction != UserActionType.Undefined) {
					col.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(null, ae.Name, ae.Id.ToString()));
				}
			}

			col = this.ActionGrid.Columns.AddNewColumn();
			col.Template.TemplateType = HtmlTableColumnTemplateType.Delete;
		}
		/// <summary>
		/// Parses EventIdStr into action items and adds one row for each item whose event id is
		/// found among the setup's action events. Ids that match no event are skipped without
		/// error.
		/// </summary>
		private void LoadData() {
			ReportActionItemCollection data = new ReportActionItemCollection(this.pageInfo);
			data.DelimitedString = this.EventIdStr;
			foreach (ReportActionItem item in data) {
				ActionEvent evt = this.pageInfo.SetupData.ActionEvents.GetItem(item.EventId);
				if (evt == null) {
					continue;
				}
				this.ActionGrid.Rows.AddNewRow().Cells.GetCell("action").SelectedValue = evt.Id.ToString();
			}

		}
		#endregion

		#region callbacks
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, false)]
		public static ResponseContent LoadCallback(string eventIdStr) {
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("LinkedActionCtrl");
			LinkedActionCtrl ctrl = (LinkedActionCtrl)loader.UserControl;
			ctrl.PageInfo = pageInfo;
			ctrl.EventIdStr = eventIdStr;
			return loader.Render("ReportActionTitleLbl");
		}
		#endregion
	}
}
