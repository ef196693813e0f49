/*
 * Builds the server side of a dialog for editing a chart's benchmark lines, each shown as one row
 * of an editable grid. On load it registers the dialog's client script, builds the grid's columns
 * and attaches a help key. The columns are a function dropdown, a numeric value editor, a label
 * input, a colour picker, a line-style dropdown and a delete column. The grid starts with no rows.
 * The static Ajax callback loads the control, gives it the session's PageInfo and returns the
 * rendered markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Ajax;
using WebReports.UI.Client;

namespace WebReports.UI.Controls {
	public class ChartBenchmarkLineDialog : UserControl {
		#region fields
		/// <summary>
		/// Set by LoadCallback between loading and rendering. LoadData hands this same object to
		/// the value column's numeric editor, so it must be assigned before the control's load code
		/// runs.
		/// </summary>
		public PageInfo PageInfo;

		protected HtmlGenericControl MainDiv;
		protected GridCtrl BenchmarkLineGrid;
		protected ImageBtn GridAddRowBtn;
		#endregion
		#region controlevents
		/// <summary>
		/// The client script is registered before the columns are built, and the help key is
		/// attached last.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e) {
			UIUtilities.RegisterJavascriptResource(this, "ChartBenchmarkLineDialog");
			LoadData();
			this.AddHelpKey("dialogChartBenchmarkLine");
		}
		#endregion

		#region methods
		private void LoadData() {
			// Each column's Key names its cell within a row, as LinkedActionCtrl shows with
			// GetCell("action"). Columns appear in the order they are added, so function comes
			// first and delete comes last.
			var funcCol = this.BenchmarkLineGrid.Columns.AddNewColumn();
			funcCol.Resizable = true;
			funcCol.Id = "ChartBenchmarkLineFunctionLbl";
			funcCol.Key = "function";
			funcCol.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
			// Each item pairs a display key with the value stored in the cell. The seven function
			// choices store the strings 0 through 6 in the order listed.
			funcCol.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ChartBenchmarkLineFunctionStatic", "0"));
			funcCol.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ChartBenchmarkLineFunctionMin", "1"));
			funcCol.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ChartBenchmarkLineFunctionMax", "2"));
			funcCol.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ChartBenchmarkLineFunctionMean", "3"));
			funcCol.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ChartBenchmarkLineFunctionMedian", "4"));
			funcCol.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ChartBenchmarkLineFunctionStdDevP", "5"));
			funcCol.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ChartBenchmarkLineFunctionStdDevS", "6"));

			var valCol = this.BenchmarkLineGrid.Columns.AddNewColumn();
			valCol.Resizable = true;
			valCol.Id = "ChartBenchmarkLineValueLbl";
			valCol.Key = "value";
			valCol.Template.TemplateType = HtmlTableColumnTemplateType.Custom;
			// The value cell embeds a borderless numeric editor that accepts decimals and
			// parameters. It shares the dialog's PageInfo.
			NumericEditCtrl valueCtrl = new NumericEditCtrl();
			valueCtrl.ID = "NumericEdit";
			valueCtrl.CssClass = "grEmbeddedControl";
			valueCtrl.ShowBorder = false;
			valueCtrl.AllowDecimals = true;
			valueCtrl.AllowParameter = true;
			valueCtrl.PageInfo = this.PageInfo;
			valCol.Template.Custom.UserControl = valueCtrl;

			var labelCol = this.BenchmarkLineGrid.Columns.AddNewColumn();
			labelCol.Resizable = true;
			labelCol.Id = "ChartBenchmarkLineLabelLbl";
			labelCol.Key = "label";
			labelCol.Template.TemplateType = HtmlTableColumnTemplateType.Custom;
			labelCol.Template.Custom.UserControl = new GridCustomInputCtrl();

			var colorCol = this.BenchmarkLineGrid.Columns.AddNewColumn();
			colorCol.Resizable = true;
			colorCol.Id = "ChartBenchmarkLineColorLbl";
			colorCol.Key = "color";
			colorCol.Template.TemplateType = HtmlTableColumnTemplateType.Custom;
			ColorPickerCtrl colorInput = new ColorPickerCtrl();
			colorInput.CssClass = "grEmbeddedControl";
			colorCol.Template.Custom.UserControl = colorInput;

			var lineStyleCol = this.BenchmarkLineGrid.Columns.AddNewColumn();
			lineStyleCol.Resizable = true;
			lineStyleCol.Id = "ChartBenchmarkLineLineStyleLbl";
			lineStyleCol.Key = "linestyle";
			lineStyleCol.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
			// Unlike the function column, line style stores the words Solid or Dashed rather than
			// a number.
			lineStyleCol.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ChartBenchmarkLineLineStyleSolid", "Solid"));
			lineStyleCol.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ChartBenchmarkLineLineStyleDashed", "Dashed"));

			var deleteCol = this.BenchmarkLineGrid.Columns.AddNewColumn();
			deleteCol.Template.TemplateType = HtmlTableColumnTemplateType.Delete;
		}
		#endregion

		#region callbacks
		/// <summary>
		/// Ajax entry point with read-only session access. It takes PageInfo from the session and
		/// loads this control by name. It sets PageInfo on the control and then renders it under
		/// the dialog title key.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, false)]
		public static ResponseContent LoadCallback() {
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("ChartBenchmarkLineDialog");
			((ChartBenchmarkLineDialog)loader.UserControl).PageInfo = pageInfo;
			return loader.Render("ChartBenchmarkLineDialogTitleLbl");
		}
		#endregion
	}
}
