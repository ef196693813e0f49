/*
 * Builds the fixed control tree of the admin general-settings panel. FrameworkInitialize calls
 * __BuildControlTree, which adds a close image and then an HTML table whose rows each pair a label
 * span with an input control, alternating literal markup with controls from the __BuildControl
 * helpers. Each helper creates one control, usually stores it in the matching base-class field so
 * inherited AdminGeneralMainCtrl code works on that same instance, sets its ID and attributes, and
 * returns it for the caller to add. Cell helpers call their inner builders, so the nesting of
 * calls follows the nesting of elements. The order of AddParsedSubObject calls is the order in
 * which the panel renders.
 */
using System.Diagnostics;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.UI.Controls;

namespace ASP
{
	/// <summary>
	/// Subclasses the settings control so the base class's control fields point at live instances
	/// once FrameworkInitialize has run. Profile and ApplicationInstance give typed access to the
	/// current request's profile and application objects.
	/// </summary>
	public class admingeneralmainctrl_ascx : global::WebReports.UI.Controls.AdminGeneralMainCtrl
	{
		/// <summary>
		/// Static, so every instance in the application domain shares it; the first constructor
		/// call sets it to true.
		/// </summary>
		private static bool @__initialized;

		[DebuggerNonUserCode]
		public admingeneralmainctrl_ascx()
		{
			// Sets the control's app-relative path. The control's template source directory comes
			// from this path, and relative URLs such as the close image's Src are resolved against
			// that directory.
			base.AppRelativeVirtualPath = "~/AdminGeneralMainCtrl.ascx";
			if (!@__initialized)
			{
				@__initialized = true;
			}
		}

		/// <summary>
		/// Direct cast: if Context.Profile is not a DefaultProfile, reading this property throws
		/// InvalidCastException.
		/// </summary>
		protected DefaultProfile Profile => (DefaultProfile)base.Context.Profile;

		/// <summary>
		/// Direct cast, so this throws InvalidCastException when the running application object is
		/// not global_asax.
		/// </summary>
		protected global_asax ApplicationInstance => (global_asax)base.Context.ApplicationInstance;

		[DebuggerNonUserCode]
		private HtmlImage __BuildControlCloseBtn()
		{
			HtmlImage htmlImage = new HtmlImage();
			// The field is assigned before the image is configured, and the same instance is
			// returned and added to the tree, so the base class and the rendered page share one
			// object.
			base.CloseBtn = htmlImage;
			htmlImage.Alt = "";
			// A relative path, resolved from the control's directory when the image renders.
			htmlImage.Src = "Images/CloseButtonSmall.png";
			htmlImage.ID = "CloseBtn";
			// HtmlImage has no CSS-class property, so the class goes in through the raw attribute
			// collection and renders exactly as written.
			htmlImage.Attributes.Add("class", "wrAdminItemCloseBtn");
			return htmlImage;
		}

		[DebuggerNonUserCode]
		private HtmlGenericControl __BuildControlAdminGeneralMainSettings()
		{
			// The heading span for the panel. Unlike the row labels, it carries no
			// data-issettingskey attribute.
			HtmlGenericControl htmlGenericControl = new HtmlGenericControl("span");
			base.AdminGeneralMainSettings = htmlGenericControl;
			htmlGenericControl.ID = "AdminGeneralMainSettings";
			IParserAccessor parserAccessor = htmlGenericControl;
			// Adds fixed text as a literal child. Any text that the base class assigns to the span
			// later is separate from this child.
			parserAccessor.AddParsedSubObject(new LiteralControl("Main Settings"));
			return htmlGenericControl;
		}

		[DebuggerNonUserCode]
		private HtmlGenericControl __BuildControlAdminGeneralReportPath()
		{
			HtmlGenericControl htmlGenericControl = new HtmlGenericControl("span");
			base.AdminGeneralReportPath = htmlGenericControl;
			htmlGenericControl.ID = "AdminGeneralReportPath";
			// Of the spans in this panel, only the nine row labels carry data-issettingskey="1".
			// Anything that selects on this attribute therefore finds those nine but skips the
			// heading span.
			htmlGenericControl.Attributes.Add("data-issettingskey", "1");
			IParserAccessor parserAccessor = htmlGenericControl;
			parserAccessor.AddParsedSubObject(new LiteralControl("Report Path"));
			return htmlGenericControl;
		}

		[DebuggerNonUserCode]
		private admincheckabletextinputctrl_ascx __BuildControlReportPath()
		{
			admincheckabletextinputctrl_ascx obj = new admincheckabletextinputctrl_ascx();
			base.ReportPath = obj;
			// The child is created with new, so InitializeAsUserControl must run to build its own
			// control tree and attach it to this page before it is added. Without this call the
			// child would have no inner controls.
			obj.InitializeAsUserControl(Page);
			obj.ID = "ReportPath";
			return obj;
		}

		[DebuggerNonUserCode]
		private HtmlGenericControl __BuildControlAdminGeneralTempPath()
		{
			HtmlGenericControl htmlGenericControl = new HtmlGenericControl("span");
			base.AdminGeneralTempPath = htmlGenericControl;
			htmlGenericControl.ID = "AdminGeneralTempPath";
			htmlGenericControl.Attributes.Add("data-issettingskey", "1");
			IParserAccessor parserAccessor = htmlGenericControl;
			parserAccessor.AddParsedSubObject(new LiteralControl("Temp Path"));
			return htmlGenericControl;
		}

		[DebuggerNonUserCode]
		private adminwrappedinputctrl_ascx __BuildControlTempPath()
		{
			adminwrappedinputctrl_ascx obj = new adminwrappedinputctrl_ascx();
			// Temp Path, Language File and Temp URL use this wrapped-input type, while Report Path
			// and Temp Cloud Service use the checkable text input. Each base field must accept the
			// type assigned to it.
			base.TempPath = obj;
			obj.InitializeAsUserControl(Page);
			obj.ID = "TempPath";
			return obj;
		}

		[DebuggerNonUserCode]
		private HtmlGenericControl __BuildControlAdminGeneralTempCloudService()
		{
			HtmlGenericControl htmlGenericControl = new HtmlGenericControl("span");
			base.AdminGeneralTempCloudService = htmlGenericControl;
			htmlGenericControl.ID = "AdminGeneralTempCloudService";
			htmlGenericControl.Attributes.Add("data-issettingskey", "1");
			IParserAccessor parserAccessor = htmlGenericControl;
			parserAccessor.AddParsedSubObject(new LiteralControl("Temp Cloud Service"));
			return htmlGenericControl;
		}

		[DebuggerNonUserCode]
		private admincheckabletextinputctrl_ascx __BuildControlTempCloudService()
		{
			admincheckabletextinputctrl_ascx obj = new admincheckabletextinputctrl_ascx();
			base.TempCloudService = obj;
			obj.InitializeAsUserControl(Page);
			obj.ID = "TempCloudService";
			return obj;
		}

		[DebuggerNonUserCode]
		private HtmlGenericControl __BuildControlAdminGeneralLanguageFile()
		{
			HtmlGenericControl htmlGenericControl = new HtmlGenericControl("span");
			base.AdminGeneralLanguageFile = htmlGenericControl;
			htmlGenericControl.ID = "AdminGeneralLanguageFile";
			htmlGenericControl.Attributes.Add("data-issettingskey", "1");
			IParserAccessor parserAccessor = htmlGenericControl;
			parserAccessor.AddParsedSubObject(new LiteralControl("Language File"));
			return htmlGenericControl;
		}

		[DebuggerNonUserCode]
		private adminwrappedinputctrl_ascx __BuildControlLanguageFile()
		{
			adminwrappedinputctrl_ascx obj = new adminwrappedinputctrl_ascx();
			base.LanguageFile = obj;
			obj.InitializeAsUserControl(Page);
			obj.ID = "LanguageFile";
			return obj;
		}

		[DebuggerNonUserCode]
		private HtmlGenericControl __BuildControlAdminGeneralTempURL()
		{
			HtmlGenericControl htmlGenericControl = new HtmlGenericControl("span");
			base.AdminGeneralTempURL = htmlGenericControl;
			htmlGenericControl.ID = "AdminGeneralTempURL";
			htmlGenericControl.Attributes.Add("data-issettingskey", "1");
			IParserAccessor parserAccessor = htmlGenericControl;
			parserAccessor.AddParsedSubObject(new LiteralControl("Temp URL"));
			return htmlGenericControl;
		}

		[DebuggerNonUserCode]
		private adminwrappedinputctrl_ascx __BuildControlTempUrl()
		{
			adminwrappedinputctrl_ascx obj = new adminwrappedinputctrl_ascx();
			base.TempUrl = obj;
			obj.InitializeAsUserControl(Page);
			obj.ID = "TempUrl";
			return obj;
		}

		[DebuggerNonUserCode]
		private HtmlGenericControl __BuildControlAdminGeneralAllowDirectAccess()
		{
			HtmlGenericControl htmlGenericControl = new HtmlGenericControl("span");
			base.AdminGeneralAllowDirectAccess = htmlGenericControl;
			htmlGenericControl.ID = "AdminGeneralAllowDirectAccess";
			htmlGenericControl.Attributes.Add("data-issettingskey", "1");
			IParserAccessor parserAccessor = htmlGenericControl;
			// The label text is a fixed literal. To change the wording, edit this string.
			parserAccessor.AddParsedSubObject(new LiteralControl("Allow Direct Access to eWebReports (bypassing API)"));
			return htmlGenericControl;
		}

		[DebuggerNonUserCode]
		private HtmlSelect __BuildControlAllowHomeDirect()
		{
			// No options are added here, so the drop-down renders empty unless items are added to
			// it before rendering.
			HtmlSelect htmlSelect = new HtmlSelect();
			base.AllowHomeDirect = htmlSelect;
			htmlSelect.ID = "AllowHomeDirect";
			htmlSelect.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
			return htmlSelect;
		}

		[DebuggerNonUserCode]
		private HtmlTableCell __BuildControlTd1()
		{
			// Td1 is stored in a base field, but the other two server cells (__control2,
			// __control3) are not. Base-class code can therefore reach this cell directly, but it
			// can reach the other two only through their children.
			HtmlTableCell htmlTableCell = new HtmlTableCell("td");
			base.Td1 = htmlTableCell;
			htmlTableCell.ID = "Td1";
			htmlTableCell.Attributes.Add("class", "wrAdminTableCell");
			IParserAccessor parserAccessor = htmlTableCell;
			// The whitespace literals copy the markup's indentation and count as real children.
			// Td1.Controls is [literal, select, literal], so the select sits at index 1, not 0.
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			HtmlSelect value = __BuildControlAllowHomeDirect();
			parserAccessor.AddParsedSubObject(value);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n        "));
			return htmlTableCell;
		}

		[DebuggerNonUserCode]
		private HtmlGenericControl __BuildControlAdminGeneralAllowExecutionInViewer()
		{
			HtmlGenericControl htmlGenericControl = new HtmlGenericControl("span");
			base.AdminGeneralAllowExecutionInViewer = htmlGenericControl;
			htmlGenericControl.ID = "AdminGeneralAllowExecutionInViewer";
			htmlGenericControl.Attributes.Add("data-issettingskey", "1");
			IParserAccessor parserAccessor = htmlGenericControl;
			parserAccessor.AddParsedSubObject(new LiteralControl("Allow Execution in Viewer"));
			return htmlGenericControl;
		}

		[DebuggerNonUserCode]
		private HtmlSelect __BuildControlAllowExecutionToViewer()
		{
			HtmlSelect htmlSelect = new HtmlSelect();
			base.AllowExecutionToViewer = htmlSelect;
			htmlSelect.ID = "AllowExecutionToViewer";
			htmlSelect.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
			return htmlSelect;
		}

		[DebuggerNonUserCode]
		private HtmlTableCell __BuildControl__control2()
		{
			// Not assigned to any field. Because this is a server HtmlTableCell, it writes its own
			// td tags, and the surrounding literals leave a gap for it.
			HtmlTableCell htmlTableCell = new HtmlTableCell("td");
			htmlTableCell.Attributes.Add("class", "wrAdminTableCell");
			IParserAccessor parserAccessor = htmlTableCell;
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			HtmlSelect value = __BuildControlAllowExecutionToViewer();
			parserAccessor.AddParsedSubObject(value);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\t\t"));
			return htmlTableCell;
		}

		[DebuggerNonUserCode]
		private HtmlGenericControl __BuildControlAdminGeneralAllowedOutputTypes()
		{
			HtmlGenericControl htmlGenericControl = new HtmlGenericControl("span");
			base.AdminGeneralAllowedOutputTypes = htmlGenericControl;
			htmlGenericControl.ID = "AdminGeneralAllowedOutputTypes";
			htmlGenericControl.Attributes.Add("data-issettingskey", "1");
			IParserAccessor parserAccessor = htmlGenericControl;
			parserAccessor.AddParsedSubObject(new LiteralControl("Allowed Export Types"));
			return htmlGenericControl;
		}

		[DebuggerNonUserCode]
		private HtmlInputCheckBox __BuildControlAllowExcelOutputCB()
		{
			HtmlInputCheckBox htmlInputCheckBox = new HtmlInputCheckBox();
			base.AllowExcelOutputCB = htmlInputCheckBox;
			htmlInputCheckBox.Attributes.Add("type", "checkbox");
			htmlInputCheckBox.ID = "AllowExcelOutputCB";
			// Only the Excel checkbox lacks the wrUnboundItem class that the PDF, RTF and CSV
			// checkboxes carry. Styles or scripts that select on that class treat Excel
			// differently.
			htmlInputCheckBox.Attributes.Add("class", "wrInlineCheckbox");
			return htmlInputCheckBox;
		}

		[DebuggerNonUserCode]
		private HtmlGenericControl __BuildControlExcelOutputLbl()
		{
			// Each output-type label is created empty, with only an ID and a class. Its visible
			// text must be set on the base field before rendering.
			HtmlGenericControl htmlGenericControl = new HtmlGenericControl("label");
			base.ExcelOutputLbl = htmlGenericControl;
			htmlGenericControl.ID = "ExcelOutputLbl";
			htmlGenericControl.Attributes.Add("class", "wrLabel1 wrBoundItem");
			return htmlGenericControl;
		}

		[DebuggerNonUserCode]
		private HtmlInputCheckBox __BuildControlAllowPdfOutputCB()
		{
			HtmlInputCheckBox htmlInputCheckBox = new HtmlInputCheckBox();
			base.AllowPdfOutputCB = htmlInputCheckBox;
			htmlInputCheckBox.Attributes.Add("type", "checkbox");
			htmlInputCheckBox.ID = "AllowPdfOutputCB";
			htmlInputCheckBox.Attributes.Add("class", "wrInlineCheckbox wrUnboundItem");
			return htmlInputCheckBox;
		}

		[DebuggerNonUserCode]
		private HtmlGenericControl __BuildControlPdfOutputLbl()
		{
			HtmlGenericControl htmlGenericControl = new HtmlGenericControl("label");
			base.PdfOutputLbl = htmlGenericControl;
			htmlGenericControl.ID = "PdfOutputLbl";
			htmlGenericControl.Attributes.Add("class", "wrLabel1 wrBoundItem");
			return htmlGenericControl;
		}

		[DebuggerNonUserCode]
		private HtmlInputCheckBox __BuildControlAllowRtfOutputCB()
		{
			HtmlInputCheckBox htmlInputCheckBox = new HtmlInputCheckBox();
			base.AllowRtfOutputCB = htmlInputCheckBox;
			htmlInputCheckBox.Attributes.Add("type", "checkbox");
			htmlInputCheckBox.ID = "AllowRtfOutputCB";
			htmlInputCheckBox.Attributes.Add("class", "wrInlineCheckbox wrUnboundItem");
			return htmlInputCheckBox;
		}

		[DebuggerNonUserCode]
		private HtmlGenericControl __BuildControlRtfOutputLbl()
		{
			HtmlGenericControl htmlGenericControl = new HtmlGenericControl("label");
			base.RtfOutputLbl = htmlGenericControl;
			htmlGenericControl.ID = "RtfOutputLbl";
			htmlGenericControl.Attributes.Add("class", "wrLabel1 wrBoundItem");
			return htmlGenericControl;
		}

		[DebuggerNonUserCode]
		private HtmlInputCheckBox __BuildControlAllowCsvOutputCB()
		{
			HtmlInputCheckBox htmlInputCheckBox = new HtmlInputCheckBox();
			base.AllowCsvOutputCB = htmlInputCheckBox;
			htmlInputCheckBox.Attributes.Add("type", "checkbox");
			htmlInputCheckBox.ID = "AllowCsvOutputCB";
			htmlInputCheckBox.Attributes.Add("class", "wrInlineCheckbox wrUnboundItem");
			return htmlInputCheckBox;
		}

		[DebuggerNonUserCode]
		private HtmlGenericControl __BuildControlCsvOutputLbl()
		{
			HtmlGenericControl htmlGenericControl = new HtmlGenericControl("label");
			base.CsvOutputLbl = htmlGenericControl;
			htmlGenericControl.ID = "CsvOutputLbl";
			htmlGenericControl.Attributes.Add("class", "wrLabel1 wrBoundItem");
			return htmlGenericControl;
		}

		[DebuggerNonUserCode]
		private HtmlTableCell __BuildControl__control3()
		{
			HtmlTableCell htmlTableCell = new HtmlTableCell("td");
			htmlTableCell.Attributes.Add("class", "wrAdminTableCell");
			IParserAccessor parserAccessor = htmlTableCell;
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			// Each checkbox is followed directly by its label, in the order Excel, PDF, RTF, CSV.
			// With a whitespace literal before, between and after them, the cell ends up with 17
			// children: 9 literals and 8 controls.
			HtmlInputCheckBox value = __BuildControlAllowExcelOutputCB();
			parserAccessor.AddParsedSubObject(value);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			HtmlGenericControl value2 = __BuildControlExcelOutputLbl();
			parserAccessor.AddParsedSubObject(value2);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			HtmlInputCheckBox value3 = __BuildControlAllowPdfOutputCB();
			parserAccessor.AddParsedSubObject(value3);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			HtmlGenericControl value4 = __BuildControlPdfOutputLbl();
			parserAccessor.AddParsedSubObject(value4);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			HtmlInputCheckBox value5 = __BuildControlAllowRtfOutputCB();
			parserAccessor.AddParsedSubObject(value5);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			HtmlGenericControl value6 = __BuildControlRtfOutputLbl();
			parserAccessor.AddParsedSubObject(value6);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			HtmlInputCheckBox value7 = __BuildControlAllowCsvOutputCB();
			parserAccessor.AddParsedSubObject(value7);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			HtmlGenericControl value8 = __BuildControlCsvOutputLbl();
			parserAccessor.AddParsedSubObject(value8);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\t\t"));
			return htmlTableCell;
		}

		[DebuggerNonUserCode]
		private HtmlGenericControl __BuildControlDefaultOutputTypeLbl()
		{
			HtmlGenericControl htmlGenericControl = new HtmlGenericControl("span");
			base.DefaultOutputTypeLbl = htmlGenericControl;
			htmlGenericControl.ID = "DefaultOutputTypeLbl";
			htmlGenericControl.Attributes.Add("data-issettingskey", "1");
			IParserAccessor parserAccessor = htmlGenericControl;
			parserAccessor.AddParsedSubObject(new LiteralControl("Default Output Type"));
			return htmlGenericControl;
		}

		[DebuggerNonUserCode]
		private HtmlSelect __BuildControlDefaultOutputDD()
		{
			HtmlSelect htmlSelect = new HtmlSelect();
			base.DefaultOutputDD = htmlSelect;
			htmlSelect.ID = "DefaultOutputDD";
			htmlSelect.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
			return htmlSelect;
		}

		[DebuggerNonUserCode]
		private void __BuildControlTree(admingeneralmainctrl_ascx @__ctrl)
		{
			// The close button is added first, as a sibling placed before the table rather than
			// inside it.
			HtmlImage value = __BuildControlCloseBtn();
			// Going through IParserAccessor on the target control makes each AddParsedSubObject
			// call append a child to that control's Controls collection, in call order.
			IParserAccessor parserAccessor = @__ctrl;
			parserAccessor.AddParsedSubObject(value);
			// The table, its rows and most of its cells exist only as literal text. Only the
			// controls between the literals, plus three server table cells, can be reached from
			// code. A tag split across two literals must stay balanced when either literal is
			// edited.
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n<table class=\"wrAdminItemTable\">\r\n    <tr class=\"wrAdminHeaderRow\">\r\n            <td class=\"wrAdminHeaderCell\" colspan=\"2\">"));
			HtmlGenericControl value2 = __BuildControlAdminGeneralMainSettings();
			parserAccessor.AddParsedSubObject(value2);
			// Each literal closes the previous cell and opens the next one, so each label control
			// lands inside its own td.
			parserAccessor.AddParsedSubObject(new LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\" >\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
			HtmlGenericControl value3 = __BuildControlAdminGeneralReportPath();
			parserAccessor.AddParsedSubObject(value3);
			parserAccessor.AddParsedSubObject(new LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
			admincheckabletextinputctrl_ascx value4 = __BuildControlReportPath();
			parserAccessor.AddParsedSubObject(value4);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\t\t</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
			HtmlGenericControl value5 = __BuildControlAdminGeneralTempPath();
			parserAccessor.AddParsedSubObject(value5);
			parserAccessor.AddParsedSubObject(new LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
			adminwrappedinputctrl_ascx value6 = __BuildControlTempPath();
			parserAccessor.AddParsedSubObject(value6);
			parserAccessor.AddParsedSubObject(new LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\" >\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
			HtmlGenericControl value7 = __BuildControlAdminGeneralTempCloudService();
			parserAccessor.AddParsedSubObject(value7);
			parserAccessor.AddParsedSubObject(new LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
			admincheckabletextinputctrl_ascx value8 = __BuildControlTempCloudService();
			parserAccessor.AddParsedSubObject(value8);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\t\t</td>\r\n    <tr class=\"wrAdminTableRow\" >\r\n\t\t<td class=\"wrAdminTableCell wrAdminLabelCell\">"));
			HtmlGenericControl value9 = __BuildControlAdminGeneralLanguageFile();
			parserAccessor.AddParsedSubObject(value9);
			parserAccessor.AddParsedSubObject(new LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
			adminwrappedinputctrl_ascx value10 = __BuildControlLanguageFile();
			parserAccessor.AddParsedSubObject(value10);
			parserAccessor.AddParsedSubObject(new LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
			HtmlGenericControl value11 = __BuildControlAdminGeneralTempURL();
			parserAccessor.AddParsedSubObject(value11);
			parserAccessor.AddParsedSubObject(new LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
			adminwrappedinputctrl_ascx value12 = __BuildControlTempUrl();
			parserAccessor.AddParsedSubObject(value12);
			parserAccessor.AddParsedSubObject(new LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
			HtmlGenericControl value13 = __BuildControlAdminGeneralAllowDirectAccess();
			parserAccessor.AddParsedSubObject(value13);
			// In this row and the next two, the value cell is a server HtmlTableCell. The literal
			// therefore stops after the label's td and leaves the td tags to the cell control.
			parserAccessor.AddParsedSubObject(new LiteralControl("</td>\r\n        "));
			HtmlTableCell value14 = __BuildControlTd1();
			parserAccessor.AddParsedSubObject(value14);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n    </tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
			HtmlGenericControl value15 = __BuildControlAdminGeneralAllowExecutionInViewer();
			parserAccessor.AddParsedSubObject(value15);
			parserAccessor.AddParsedSubObject(new LiteralControl("</td>\r\n        "));
			HtmlTableCell value16 = __BuildControl__control2();
			parserAccessor.AddParsedSubObject(value16);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
			HtmlGenericControl value17 = __BuildControlAdminGeneralAllowedOutputTypes();
			parserAccessor.AddParsedSubObject(value17);
			parserAccessor.AddParsedSubObject(new LiteralControl("</td>\r\n        "));
			// This row holds the allowed-export checkboxes, built as one server cell by
			// __BuildControl__control3.
			HtmlTableCell value18 = __BuildControl__control3();
			parserAccessor.AddParsedSubObject(value18);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
			HtmlGenericControl value19 = __BuildControlDefaultOutputTypeLbl();
			parserAccessor.AddParsedSubObject(value19);
			parserAccessor.AddParsedSubObject(new LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
			HtmlSelect value20 = __BuildControlDefaultOutputDD();
			parserAccessor.AddParsedSubObject(value20);
			// The final literal closes the last cell, the last row and the table. It is the last
			// child added.
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\t\t</td>\r\n    </tr>\r\n</table>\r\n"));
		}

		[DebuggerNonUserCode]
		protected override void FrameworkInitialize()
		{
			// Base initialization runs first, then the tree is built, so the base fields are
			// filled by the time FrameworkInitialize returns.
			base.FrameworkInitialize();
			// Passes this instance as the target. Running the build a second time would add a
			// second copy of every child and point the base fields at the new copies.
			__BuildControlTree(this);
			// the controls of the code-behind that this compiled version does not build
			AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminGeneralMainCtrl));
		}
	}
}
