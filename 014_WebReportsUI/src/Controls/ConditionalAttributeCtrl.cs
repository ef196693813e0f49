/*
 * Builds the editing controls for one conditional-formatting row: a color input with drop-down, a
 * foreground color button, a numeric editor, alignment and font selects, and a parameter select
 * with a formula button. RenderControl clears and rebuilds every child on each call. It reads
 * pageInfo for labels, image paths and the report's parameters, so PageInfo must be set before
 * rendering. The client-side handlers find the enclosing grid row object and call methods on it.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Linq;
using System.Drawing.Text;
using System.Drawing;

using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Rendors a control used for editing conditional formatting on report objects.
	/// </summary>
	public class ConditionalAttributeCtrl : global::WebReports.Api.Common.CustomUserControl
	{
		private PageInfo pageInfo;

		protected void Page_Load(object sender, EventArgs e)
		{
			
		}

		public PageInfo PageInfo
		{
			set { pageInfo = value; }
		}

		/// <summary>
		/// Clearing first stops repeated calls from adding duplicate children. The text input sits
		/// inside the color container, while the foreground button, the numeric editor and the
		/// selects are added directly to this control.
		/// </summary>
		protected override void RenderControl(bool renderChildren)
		{
			// ***** Clear all controls from this UserControl ***** //
			Controls.Clear();

			// ***** Render the color picker for the cell foreground ***** //
			HtmlGenericControl MainDiv = new HtmlGenericControl("div");
			Controls.Add(MainDiv);
			MainDiv.ID = "DropDownContainer";
			// ClientID matches ID when no naming container adds a prefix. In that case a unique
			// prefix is added so that several instances on one page get distinct element ids.
			if (MainDiv.ID == MainDiv.ClientID)
				MainDiv.ID = string.Format("{0}_DropDownContainer", UIUtilities.GetUniqueIdPrefix());
			MainDiv.Attributes["class"] = string.Format("wrDDContainer {0}", "grEmbeddedControlColorPickerTextBox").Trim();
			MainDiv.Attributes["data-dd"] = "1";
			MainDiv.Attributes["data-dropid"] = "wrColorPickerDD";
			MainDiv.Attributes["runat"] = "server";

			HtmlGenericControl InputContainer = new HtmlGenericControl("div");
			MainDiv.Controls.Add(InputContainer);
			InputContainer.ID = "InputContainer";
			InputContainer.Attributes["class"] = "wrCPInputContainer";

			// See http://stackoverflow.com/a/147976 for the reason why the HtmlInputText object is being used here
			HtmlInputText DropDownInput = new HtmlInputText("text");
			InputContainer.Controls.Add(DropDownInput);
			DropDownInput.ID = "DropDownInput";
			// The small 8pt input style is always applied here.
			DropDownInput.Attributes["class"] = string.Format("wrDDInput wrInputText {0}", "wrDD8Pt".Trim());
			DropDownInput.Attributes["autocomplete"] = "off";
			// When the input loses focus, the typed color is handed to the enclosing grid row.
			DropDownInput.Attributes["onblur"] = "Utilities.GetGridObject(this).Row.SetColorValueOnChange(this);";

			HtmlGenericControl DropDownImage = new HtmlGenericControl("div");
			DropDownImage.ID = "ConditionalColorChooser";
			DropDownImage.Attributes["class"] = "wrForegroundColorBtn wrDesignToolbarBtn";
			// The button is added beside the color container, not inside it.
			Controls.Add(DropDownImage);

			// ***** Render the conditional align menus ***** //
			NumericEditCtrl NumericEdit = new NumericEditCtrl();
			NumericEdit.ID = "NumericEdit";
			NumericEdit.CssClass = "grEmbeddedControl";
			NumericEdit.ShowBorder = false;
			NumericEdit.PageInfo = pageInfo;
			Controls.Add(NumericEdit);

			// The two arrays have the same length and order: the alignment enum names and their
			// matching language keys.
			HtmlGenericControl HorizontalAlignDd = UIUtilities.BuildSelectCtrl(pageInfo, "HorizontalAlign", "grEmbeddedControl grDD", new string[] { 
				wrHorizontalAlign.Left.ToString(),
				wrHorizontalAlign.Center.ToString(),
				wrHorizontalAlign.Right.ToString(),
				wrHorizontalAlign.Justify.ToString() }, new string[] { 
				"CellFormatConditionalAlignLeft", 
				"CellFormatConditionalAlignCenter", 
				"CellFormatConditionalAlignRight", 
				"CellFormatConditionalAlignJustify" }, false);
			Controls.Add(HorizontalAlignDd);
		
			HtmlGenericControl VerticalAlignDd = UIUtilities.BuildSelectCtrl(pageInfo, "VerticalAlign", "grEmbeddedControl grDD", new string[] { 
				wrVerticalAlign.Top.ToString(),
				wrVerticalAlign.Middle.ToString(),
				wrVerticalAlign.Bottom.ToString() }, new string[] { 
				"CellFormatConditionalAlignTop", 
				"CellFormatConditionalAlignMiddle", 
				"CellFormatConditionalAlignBottom" }, false);
			Controls.Add(VerticalAlignDd);
			
			// The font list comes from the families installed on the machine running the server,
			// so it can differ between hosts. The same array fills both lists.
			InstalledFontCollection installedFontCollection = new InstalledFontCollection();
			
			string[] fonts = installedFontCollection.Families.Select(x => x.Name).ToArray();
			
			HtmlGenericControl FontFamilyDd = UIUtilities.BuildSelectCtrl(pageInfo, 
			                                                              "FontFamily",
			                                                              "grEmbeddedControl grDD",
			                                                              fonts,
			                                                              fonts, true);
			Controls.Add(FontFamilyDd);

			// ***** Controls related to the parameter for this attribute ***** //
			HtmlGenericControl ParameterValueContainer = new HtmlGenericControl("div");
			ParameterValueContainer.ID = "ParameterValueContainer";
			ParameterValueContainer.Attributes["class"] = "wrDivTableNoBorder";

			HtmlGenericControl ParameterCell = new HtmlGenericControl("div");
			ParameterCell.Attributes["class"] = "wrDivTableCell";
			ParameterValueContainer.Controls.Add(ParameterCell);

			// Only the report's non-hidden execution parameters are offered. The same id array
			// fills both lists.
			string[] parameterList = pageInfo.Report.ExecParameters.GetNonHiddenParameterIds(true);
			HtmlGenericControl ParameterDd = UIUtilities.BuildSelectCtrl(pageInfo,
				"ParameterId",
				"wrConditionalParameterSelect grDD",
				parameterList,
				parameterList, true);
			ParameterCell.Controls.Add(ParameterDd);

			HtmlGenericControl ParameterBtnCell = new HtmlGenericControl("div");
			ParameterBtnCell.Attributes["class"] = "wrDivTableCell wrConditionalParameterBtnCell";
			ParameterValueContainer.Controls.Add(ParameterBtnCell);

			HtmlGenericControl EditFormulaImg = new HtmlGenericControl("img");
			EditFormulaImg.Attributes["src"] = UIUtilities.GetImageSource("Images/Formula.png", pageInfo);
			EditFormulaImg.Attributes["class"] = "grBtn";
			// Clicking the image asks the grid row to handle the 'editformula2' action for this
			// control.
			EditFormulaImg.Attributes["onclick"] = "Utilities.GetGridObject(this).Row.BtnClickBySender(this, 'editformula2');";
			ParameterBtnCell.Controls.Add(EditFormulaImg);

			Controls.Add(ParameterValueContainer);

			// NumericEdit is a new instance on every call, so when renderChildren is false its
			// inner controls are not built during this pass.
			if (renderChildren)
				NumericEdit.RenderControl(); // This control needs special handling because within it, it contains child controls that need to be rendered
		}
	}
}
