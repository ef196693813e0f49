/*
 * Builds the markup and controls of a chart number-format dialog on top of
 * WebReports.UI.Controls.ChartNumberFormatDialog. FrameworkInitialize calls __BuildControlTree,
 * which adds a hidden var element and then the div from __BuildControlMainDiv. That method mixes
 * literal HTML (plain checkboxes, a fieldset, layout divs) with server controls made by the other
 * __BuildControl methods. Each of those methods stores its control in an inherited field before
 * returning it. The order of the AddParsedSubObject calls is the order the dialog renders, so
 * every label and input stays next to its checkbox only while that order is kept.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


using WebReports.UI.Controls;

namespace ASP {
public class chartnumberformatdialog_ascx: WebReports.UI.Controls.ChartNumberFormatDialog {

    private static bool __initialized;

    [System.Diagnostics.DebuggerNonUserCode()]
    public chartnumberformatdialog_ascx() {
        // Gives the control its app-relative location, so relative paths inside it resolve against
        // the .ascx file.
        base.AppRelativeVirtualPath = "~/ChartNumberFormatDialog.ascx";
        if (!__initialized) {
            __initialized = true;
        }
    }
        
    /// <summary>
    /// The explicit cast throws InvalidCastException if the request's profile object is not a
    /// DefaultProfile.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }
        
    protected global_asax ApplicationInstance {
        get { return (global_asax)this.Context.ApplicationInstance; }
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControldialogChartNumberFormat() {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
        // A var element hidden by an inline display:none style, whose only content is the text
        // dialogChartNumberFormat. It renders ahead of MainDiv.
        __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("var");
        this.dialogChartNumberFormat = __ctrl;
        ((System.Web.UI.Control)(__ctrl)).ID = "dialogChartNumberFormat";
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("style", "display:none");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("dialogChartNumberFormat"));
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartNumberFormatUseCellFormatLbl() {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
        __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
        this.ChartNumberFormatUseCellFormatLbl = __ctrl;
        __ctrl.ID = "ChartNumberFormatUseCellFormatLbl";
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("for", "ChartNumberFormatUseCellFormatCB");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Use Cell Format"));
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartNumberFormatFormatLbl() {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
        // Captions the fieldset whose opening tag is in the literal text that MainDiv emits just
        // before this legend.
        __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");
        this.ChartNumberFormatFormatLbl = __ctrl;
        __ctrl.ID = "ChartNumberFormatFormatLbl";
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLegend2 wrDialogFormFieldSetLegend");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Format"));
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatDecimalPlacesLbl() {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
        __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
        // Unlike the checkbox labels this one has no for attribute. It captions the numeric edit
        // control that follows it in MainDiv.
        this.DataFormatDecimalPlacesLbl = __ctrl;
        __ctrl.ID = "DataFormatDecimalPlacesLbl";

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Decimal Places"));
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private numericeditctrl_ascx __BuildControlChartNumberFormatDecimalPlaces() {
        numericeditctrl_ascx __ctrl;
        __ctrl = new numericeditctrl_ascx();
        this.ChartNumberFormatDecimalPlaces = __ctrl;
        ((System.Web.UI.UserControl)(__ctrl)).InitializeAsUserControl(this.Page);
        ((System.Web.UI.Control)(__ctrl)).ID = "ChartNumberFormatDecimalPlaces";
        // Fixed 50-pixel width, so the numeric field fits beside its label inside a side-by-side
        // div.
        __ctrl.Width = new System.Web.UI.WebControls.Unit(50F, System.Web.UI.WebControls.UnitType.Pixel);
        // decimal(int[]) takes the low, middle and high 32-bit words plus a flags word for sign
        // and scale. {0,0,0,0} is therefore 0, and {8,0,0,0} below is 8, so the decimal places
        // range from 0 to 8 inclusive.
        __ctrl.MinValue = new decimal(new int[] {
                0,
                0,
                0,
                0});
        __ctrl.MaxValue = new decimal(new int[] {
                8,
                0,
                0,
                0});
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatDecimalSymbolLbl() {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
        __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
        this.DataFormatDecimalSymbolLbl = __ctrl;
        __ctrl.ID = "DataFormatDecimalSymbolLbl";

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Symbol"));
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlInputText __BuildControlChartNumberFormatDecimalSymbol() {
        System.Web.UI.HtmlControls.HtmlInputText __ctrl;
        // The symbol inputs are server controls reachable through inherited fields, while their
        // checkboxes are only literal HTML. This input has no checkbox and sits beside the
        // decimal-places field.
        __ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
        this.ChartNumberFormatDecimalSymbol = __ctrl;
        __ctrl.ID = "ChartNumberFormatDecimalSymbol";
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrDialogFormSymbolTextInput");
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("type", "text");
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatSeparatorLbl() {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
        __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
        this.DataFormatSeparatorLbl = __ctrl;
        __ctrl.ID = "DataFormatSeparatorLbl";
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("for", "ChartNumberFormatUseThousandsSeparatorCB");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Use 1000 Separator"));
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlInputText __BuildControlChartNumberFormatThousandsSeparator() {
        System.Web.UI.HtmlControls.HtmlInputText __ctrl;
        __ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
        // Rendered after the separator label in the same row, so the checkbox, its label and its
        // text input form one line.
        this.ChartNumberFormatThousandsSeparator = __ctrl;
        __ctrl.ID = "ChartNumberFormatThousandsSeparator";
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrDialogFormSymbolTextInput");
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("type", "text");
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatCurrencySymbolLbl() {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
        __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
        this.DataFormatCurrencySymbolLbl = __ctrl;
        __ctrl.ID = "DataFormatCurrencySymbolLbl";
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("for", "ChartNumberFormatUseCurrencySymbolCB");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Use Currency Symbol"));
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlInputText __BuildControlChartNumberFormatCurrencySymbol() {
        System.Web.UI.HtmlControls.HtmlInputText __ctrl;
        __ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
        // Follows the currency label in its row, the same way the thousands separator input
        // follows its own label.
        this.ChartNumberFormatCurrencySymbol = __ctrl;
        __ctrl.ID = "ChartNumberFormatCurrencySymbol";
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrDialogFormSymbolTextInput");
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("type", "text");
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatPercentLbl() {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
        __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
        this.DataFormatPercentLbl = __ctrl;
        __ctrl.ID = "DataFormatPercentLbl";
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("for", "ChartNumberFormatAppendPercentSignCB");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Append Percent Sign"));
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
        __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
        this.MainDiv = __ctrl;
        __ctrl.ID = "MainDiv";
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrDialogMainDiv wrDialogForm");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
        // The use-cell-format checkbox and its label sit outside the fieldset, above it.
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<input id=\"ChartNumberFormatUseCellFormatCB\" type=\"checkbox\" class=\"wrInlineCheckbox\" />\r\n\t"));
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlChartNumberFormatUseCellFormatLbl();
        __parser.AddParsedSubObject(__ctrl1);
        // The fieldset opens in this literal and closes in the last literal of the method.
        // Changing one string without the other leaves unbalanced markup.
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n    <div class=\"wrLineBreak1\"></div>\r\n\r\n    <fieldset id=\"ChartNumberFormatFormatFieldSet\" class=\"wrDialogFormFieldSet\">\r\n\t\t"));
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlChartNumberFormatFormatLbl();
        __parser.AddParsedSubObject(__ctrl2);
        // The decimal places and decimal symbol pairs each get a wrDialogFormSideBySideDiv, which
        // places them next to each other.
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n        <div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t"));
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3 = this.__BuildControlDataFormatDecimalPlacesLbl();
        __parser.AddParsedSubObject(__ctrl3);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
        numericeditctrl_ascx __ctrl4 = this.__BuildControlChartNumberFormatDecimalPlaces();
        __parser.AddParsedSubObject(__ctrl4);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n        <div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t"));
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl5 = this.__BuildControlDataFormatDecimalSymbolLbl();
        __parser.AddParsedSubObject(__ctrl5);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
        System.Web.UI.HtmlControls.HtmlInputText __ctrl6 = this.__BuildControlChartNumberFormatDecimalSymbol();
        __parser.AddParsedSubObject(__ctrl6);
        // Starts the thousands-separator row: a literal checkbox, then the server label and text
        // input added next.
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\r\n        <div class=\"wrLineBreak1\"></div>\r\n\r\n        <div>\r\n\t\t\t<input id=\"ChartNumberFormatUseThousandsSeparatorCB\" type=\"checkbox\" class=\"wrInlineCheckbox\" />\r\n\t\t\t"));
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7 = this.__BuildControlDataFormatSeparatorLbl();
        __parser.AddParsedSubObject(__ctrl7);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            "));
        System.Web.UI.HtmlControls.HtmlInputText __ctrl8 = this.__BuildControlChartNumberFormatThousandsSeparator();
        __parser.AddParsedSubObject(__ctrl8);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\r\n        <div>\r\n\t\t\t<input id=\"ChartNumberFormatUseCurrencySymbolCB\" type=\"checkbox\" class=\"wrInlineCheckbox\" />\r\n\t\t\t"));
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl9 = this.__BuildControlDataFormatCurrencySymbolLbl();
        __parser.AddParsedSubObject(__ctrl9);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            "));
        System.Web.UI.HtmlControls.HtmlInputText __ctrl10 = this.__BuildControlChartNumberFormatCurrencySymbol();
        __parser.AddParsedSubObject(__ctrl10);
        // Starts the last row, which holds the percent checkbox and its label only.
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\r\n        <div>\r\n\t\t\t<input id=\"ChartNumberFormatAppendPercentSignCB\" type=\"checkbox\" class=\"wrInlineCheckbox\" />\r\n\t\t\t"));
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl11 = this.__BuildControlDataFormatPercentLbl();
        __parser.AddParsedSubObject(__ctrl11);
        // Closes the last row div and the fieldset opened earlier.
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n        \r\n\t</fieldset>\r\n"));
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private void __BuildControlTree(chartnumberformatdialog_ascx __ctrl) {
        // The hidden var is added before MainDiv, so it renders first in the control's output.
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControldialogChartNumberFormat();

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
        __parser.AddParsedSubObject(__ctrl1);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlMainDiv();
        __parser.AddParsedSubObject(__ctrl2);
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    protected override void FrameworkInitialize() {
        base.FrameworkInitialize();
        // Base initialization runs first. Only after it does __BuildControlTree fill in the
        // inherited fields and child controls.
        this.__BuildControlTree(this);
    }
}

}
