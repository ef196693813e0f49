using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Displays results of a query.
	/// </summary>
	public class GridCtrl : UserControl
	{
		protected HtmlGenericControl GridContainer;

		private HtmTable htmTable = new HtmTable("wrGridTbl", true);

		private string onClientLoad;
		private bool variableWidth;
		private bool rowSelectable;
		private bool cellSelectable = true;
		private bool editable;
		private bool canResizeColumns;
		private string tableCss = "";
		private string headerCss = "";
		private string cssClass = "";

		protected void Page_Load(object sender, EventArgs e) {
			UIUtilities.RegisterJavascriptResource(this, "GridCtrl");
			if (!string.IsNullOrEmpty(this.onClientLoad)) {
				// The script calls onClientLoad with the container's client id. The name is
				// inserted unescaped, so it must be a valid JS function name.
				htmTable.Scripts.Add(string.Format(" {0}('{1}');", this.onClientLoad, this.GridContainer.ClientID));
			}
			if (!string.IsNullOrWhiteSpace(this.cssClass)) {
				GridContainer.Attributes["class"] += " " + cssClass;
			}
			htmTable.CssClass = "wrGridTbl" + (!string.IsNullOrWhiteSpace(tableCss) ? " " + tableCss : "");
			if (!string.IsNullOrWhiteSpace(headerCss)) {
				htmTable.HeaderRow.Attributes["class"] += " " + headerCss;
			}
			// Flags and CSS must be set before load, because Render reads them here. Calling
			// Render again rebuilds the markup from the current values.
			Render();
			// The grid starts hidden, presumably for client script to reveal it; nothing shown
			// here makes it visible.
			GridContainer.Style["visibility"] = "hidden";
		}

		/// <summary>
		/// Sets custom classes to apply to the grid, in addition to the default grid classes.
		/// </summary>
		/// <value><see cref="String"/> One or more CSS classes to add to the GridContainer.</value>
		public string CssClass { set { cssClass = value; } }
		/// <summary>
		/// Sets custom classes to apply to the underlying table, in addition to the default grid td classes.
		/// </summary>
		/// <value><see cref="String"/> One or more CSS classes to add to all td tags.</value>
		public string TableCss { set { tableCss = value; } }
		/// <summary>
		/// Sets custom classes to apply to the header of the underlying table, in addition to the 
		/// default grid td headeer classes.
		/// </summary>
		/// <value><see cref="String"/> One or more CSS classes to add to all td tags.</value>
		public string HeaderCss { set { headerCss = value; } }
		/// <summary>
		/// Gets the rows for the underlying HTM table.
		/// </summary>
		/// <value>The rows.</value>
		public HtmTableRowCollection Rows { get { return htmTable.Rows; } }
		/// <summary>
		/// Gets the columns for the underlying HTM table.
		/// </summary>
		/// <value>The columns.</value>
		public HtmTableColumnCollection Columns { get { return htmTable.Columns; } }
		/// <summary>
		/// Gets or sets whether the grid has variable width. This means that the width is not fixed
		/// and the grid will be fit to the size of the underlying table.
		/// </summary>
		/// <value>If true, gird is variablewidth.</value>
		public bool VariableWidth { get { return variableWidth; } set { variableWidth = value; } }
		/// <summary>
		/// If true, the grid has row selection enabled
		/// </summary>
		/// <value>If true, the grid has row selection enabled.</value>
		public bool RowSelectable { get { return rowSelectable; } set { rowSelectable = value; } }
		/// <summary>
		/// If false, the grid has cell selection disabled. You might want to disable this in
		/// grids that have rows instead.
		/// </summary>
		/// <value>If true, the grid has cell selection enabled.</value>
		public bool CellSelectable { get { return cellSelectable; } set { cellSelectable = value; } }
		/// <summary>
		/// If true, the grid can be edited (i.e., column widths and placements can be changed).
		/// </summary>
		/// <value>If true, the grid can be edited.</value>
		public bool Editable { get { return editable; } set { editable = value; } }
		/// <summary>
		/// If true, the grid's columns are resizeable (by clicking and dragging the boundary between two column headers).
		/// </summary>
		/// <value>If true, can resize columns.</value>
		public bool CanResizeColumns { get { return canResizeColumns; } set { canResizeColumns = value; } }
		/// <summary>
		///  If true, the grid has an excel style left-hand column for displaying row-numbers
		/// </summary>
		/// <value>If true, has excel header.</value>
		public bool HasExcelHeader { get { return htmTable.HasExcelHeader; } set { htmTable.HasExcelHeader = value; } }
		/// <summary>
		/// The default row height of the grid.
		/// </summary>
		/// <value>Row height.</value>
		public int DefaultRowHeight { get { return htmTable.DefaultRowHeight; } set { htmTable.DefaultRowHeight = value; } }
		/// <summary>
		/// Generates the grid markup and sets it to the GridContainer.
		/// </summary>
		/// <returns>The grid markup.</returns>
		public string Render() {
			if (variableWidth) {
				GridContainer.Attributes["data-variablewidth"] = "1";
			}
			if (rowSelectable) {
				GridContainer.Attributes["data-rowselectable"] = "1";
			}
			// cellSelectable defaults to true, so this attribute is written unless it is turned
			// off.
			if (cellSelectable) {
				GridContainer.Attributes["data-cellselectable"] = "1";
			}
			if (editable) {
				GridContainer.Attributes["data-editable"] = "1";
			}
			if (canResizeColumns) {
				GridContainer.Attributes["data-columnresize"] = "1";
			}
			htmTable.VariableWidth = variableWidth;
			// The hidden overlay and group-bar divs use fixed ids, so two grids on one page would
			// have duplicate ids.
			GridContainer.InnerHtml = "<var style=\"display:none;\">resizable</var>" + htmTable.Render() +
				"<div id=\"GridOverlay\" style=\"display:none;\" class=\"wrGridOverlay\"></div>" +
				"<div id=\"GroupTopBar\" style=\"display:none;\"></div>" +
				"<div id=\"GroupLeftBar\" style=\"display:none;\"></div>" +
				"<div id=\"GroupRightBar\" style=\"display:none;\"></div>" +
				"<div id=\"GroupBottomBar\" style=\"display:none;\"></div>" +
				"<div id=\"GroupTitle\" style=\"display:none;\"></div>";
			return GridContainer.InnerHtml;
		}

		/// <summary>
		/// Gets or sets the on client load, which should be a javascript function that takes
		/// one argument: the result GridContainer ID.  This function will be called when the grid javascript
		/// ready.
		/// </summary>
		/// <value>The on client load.</value>
		public string OnClientLoad {
			get { return this.onClientLoad; }
			set { this.onClientLoad = value; }
		}
	}
}
