/*
 * Builds the child controls of an admin form for a custom filter function. The form has a table
 * with Name, Description, Filter Return Type and Weight rows, then a code editor area, then a
 * strip with Apply and OK buttons. FrameworkInitialize runs the base setup and then
 * __BuildControlTree, which appends literal HTML fragments and built controls to this control; the
 * order of the AddParsedSubObject calls is the order they render in. Each builder method creates
 * one control and stores it in the matching inherited member before returning it, so base-class
 * code can reach the inputs, rows and buttons through those members. Row builders pass their Cells
 * collection to a helper that adds a label cell and then a value cell.
 */
namespace ASP {
    using System;
    using System.Diagnostics;
    using System.Resources;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    using System.Security.Permissions;
    using System.Web;
    using System.Web.Caching;
    
    
    /// <summary>
    /// NameString, Weight, ApplyBtn and the other assigned members are declared in
    /// AdminCustomFilterFunctionCtrl, not here; this class only creates those controls, configures
    /// them and places them in the tree.
    /// </summary>
    public class admincustomfilterfunctionctrl_ascx : WebReports.UI.Controls.AdminCustomFilterFunctionCtrl {
        
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public admincustomfilterfunctionctrl_ascx() {
            // The virtual path is set in the constructor, so it is already known when
            // FrameworkInitialize builds the tree.
            this.AppRelativeVirtualPath = "~/AdminCustomFilterFunctionCtrl.ascx";
            if ((admincustomfilterfunctionctrl_ascx.@__initialized == false)) {
                admincustomfilterfunctionctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// The request's profile is cast straight to DefaultProfile, so an InvalidCastException is
        /// thrown if the configured profile is of another type.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// A direct cast: if the running application object is not a global_asax, the getter throws
        /// InvalidCastException rather than returning null.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminCustomFunctionName() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");

            // The member is assigned before the ID and content are set, so it refers to the same
            // span that is later added to the label cell.
            this.AdminCustomFunctionName = @__ctrl;
            @__ctrl.ID = "AdminCustomFunctionName";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // "Name" becomes the span's only child and is the label shown unless other code
            // replaces it through AdminCustomFunctionName.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Name"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private adminwrappedinputctrl_ascx @__BuildControlNameString() {
            adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new adminwrappedinputctrl_ascx();
            this.NameString = @__ctrl;
            // InitializeAsUserControl attaches the nested user control to this page and lets it
            // build its own children, so its subtree already exists when it is handed back and
            // added to a cell.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "NameString";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminCustomFunctionDescription() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");

            // As with the Name label, the member is set first so base-class code can change the
            // "Description" text later.
            this.AdminCustomFunctionDescription = @__ctrl;
            @__ctrl.ID = "AdminCustomFunctionDescription";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Description"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private adminwrappedinputctrl_ascx @__BuildControlDescriptionString() {
            adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new adminwrappedinputctrl_ascx();
            // The description input is built the same way as NameString; only the member it is
            // stored in and its ID differ.
            this.DescriptionString = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DescriptionString";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminCustomFunctionFilterReturnType() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");

            this.AdminCustomFunctionFilterReturnType = @__ctrl;
            @__ctrl.ID = "AdminCustomFunctionFilterReturnType";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Filter Return Type"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlTableCell @__BuildControl__control3() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell wrAdminLabelCell");
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            // The label cell holds only the Filter Return Type span; its text is added by the
            // span's own builder.
            __ctrl1 = this.@__BuildControlAdminCustomFunctionFilterReturnType();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlSelect @__BuildControlwrFilterReturnTypeDD() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();

            // No options are added to this select anywhere in this class, so it renders empty
            // unless other code fills it through wrFilterReturnTypeDD.
            this.wrFilterReturnTypeDD = @__ctrl;
            @__ctrl.ID = "wrFilterReturnTypeDD";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("Class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlTableCell @__BuildControl__control4() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // Whitespace literals are placed on both sides of the select inside the value cell;
            // they render as text around it.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(
                        "\r\n\t\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect __ctrl1;
            __ctrl1 = this.@__BuildControlwrFilterReturnTypeDD();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(
                        "\r\n\t\t\t\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControl__control2(System.Web.UI.HtmlControls.HtmlTableCellCollection @__ctrl) {
            System.Web.UI.HtmlControls.HtmlTableCell __ctrl1;
            __ctrl1 = this.@__BuildControl__control3();
            @__ctrl.Add(__ctrl1);
            System.Web.UI.HtmlControls.HtmlTableCell __ctrl2;
            __ctrl2 = this.@__BuildControl__control4();
            @__ctrl.Add(__ctrl2);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlTableRow @__BuildControlFilterReturnTypeRow() {
            System.Web.UI.HtmlControls.HtmlTableRow @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlTableRow();

            // Unlike the Name and Description rows, which are literal HTML, this row is a
            // server-side HtmlTableRow stored in FilterReturnTypeRow, so code can address the
            // whole row as one control.
            this.FilterReturnTypeRow = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableRow");
            @__ctrl.ID = "FilterReturnTypeRow";
            // The helper receives the row's Cells collection and adds the cells to it directly;
            // nothing is returned.
            this.@__BuildControl__control2(@__ctrl.Cells);
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminCustomFunctionWeight() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");

            // The Weight label follows the same pattern as the other label spans: member first,
            // then ID, then the default text.
            this.AdminCustomFunctionWeight = @__ctrl;
            @__ctrl.ID = "AdminCustomFunctionWeight";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Weight"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlTableCell @__BuildControl__control6() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell wrAdminLabelCell");
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.@__BuildControlAdminCustomFunctionWeight();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private numericeditctrl_ascx @__BuildControlWeight() {
            numericeditctrl_ascx @__ctrl;
            @__ctrl = new numericeditctrl_ascx();

            this.Weight = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            // The editor is given an upper bound of 1000000 and the same wrSelect1
            // wrAdminFullWidthDD classes as the return type dropdown, so both value cells share
            // that styling.
            @__ctrl.MaxValue = 1000000;
            @__ctrl.ID = "Weight";
            @__ctrl.Is10Pt = false;
            @__ctrl.CssClass = "wrSelect1 wrAdminFullWidthDD";
            @__ctrl.BlankWhenZero = false;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlTableCell @__BuildControl__control7() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // A single space literal comes before the numeric editor inside the value cell.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(" "));
            numericeditctrl_ascx __ctrl1;
            __ctrl1 = this.@__BuildControlWeight();
            @__parser.AddParsedSubObject(__ctrl1);
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControl__control5(System.Web.UI.HtmlControls.HtmlTableCellCollection @__ctrl) {
            System.Web.UI.HtmlControls.HtmlTableCell __ctrl1;
            __ctrl1 = this.@__BuildControl__control6();
            @__ctrl.Add(__ctrl1);
            System.Web.UI.HtmlControls.HtmlTableCell __ctrl2;
            __ctrl2 = this.@__BuildControl__control7();
            @__ctrl.Add(__ctrl2);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlTableRow @__BuildControlWeightRow() {
            System.Web.UI.HtmlControls.HtmlTableRow @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlTableRow();

            // WeightRow is a server-side row stored in an inherited member, like
            // FilterReturnTypeRow, so code can address the whole Weight row at once.
            this.WeightRow = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableRow");
            @__ctrl.ID = "WeightRow";
            this.@__BuildControl__control5(@__ctrl.Cells);
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private codeeditorctrl_ascx @__BuildControlFunctionCodeEditor() {
            codeeditorctrl_ascx @__ctrl;
            @__ctrl = new codeeditorctrl_ascx();

            // The code editor is stored in FunctionCodeEditor and initialized against the page
            // before it is returned to the wrapper div.
            this.FunctionCodeEditor = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FunctionCodeEditor";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlCodeAreaWrapper() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

            // CodeAreaWrapper is a server-side div placed after the table, not inside a row; it
            // also carries the wrAdminGeneralCtrlDiv class, the same class as the table.
            this.CodeAreaWrapper = @__ctrl;
            @__ctrl.ID = "CodeAreaWrapper";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminCustomFilterFunctionCodeAreaWrapper wrAdminGeneralCtrlDiv");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            codeeditorctrl_ascx __ctrl1;
            __ctrl1 = this.@__BuildControlFunctionCodeEditor();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private imagebtn_ascx @__BuildControlApplyBtn() {
            imagebtn_ascx @__ctrl;
            @__ctrl = new imagebtn_ascx();

            this.ApplyBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ApplyBtn";
            // Both buttons share wrImageButton and wrRippleButton. Apply also gets
            // wrRippleButtonBold, and OK gets wrAdminOkBtn.
            @__ctrl.CssClass = "wrImageButton wrRippleButton wrRippleButtonBold";
            @__ctrl.ImageName = "";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private imagebtn_ascx @__BuildControlOkBtn() {
            imagebtn_ascx @__ctrl;
            @__ctrl = new imagebtn_ascx();

            this.OkBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "OkBtn";
            @__ctrl.CssClass = "wrImageButton wrAdminOkBtn wrRippleButton";
            @__ctrl.ImageName = "";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(admincustomfilterfunctionctrl_ascx @__ctrl) {
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"

<div class=""AdminMasterOuter"">
	<div class=""AdminMasterInner"">
		<table class=""wrAdminGeneralCtrlDiv"" style=""width:100%;"">
			<tr class=""wrAdminTableRow"">
				<td class=""wrAdminTableCell wrAdminLabelCell"">"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.@__BuildControlAdminCustomFunctionName();
            @__parser.AddParsedSubObject(__ctrl1);
            // In the Name row, only the label span and the wrapped input are controls; the tr and
            // td tags around them are literal text.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t\t\t\t<td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            adminwrappedinputctrl_ascx __ctrl2;
            __ctrl2 = this.@__BuildControlNameString();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr class=\"wrAdminTableRow\">\r\n\t\t\t\t<td class=\"wrAdminT" +
                        "ableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3;
            __ctrl3 = this.@__BuildControlAdminCustomFunctionDescription();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t\t\t\t<td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            adminwrappedinputctrl_ascx __ctrl4;
            __ctrl4 = this.@__BuildControlDescriptionString();
            @__parser.AddParsedSubObject(__ctrl4);
            // After the Description row's literal tags are closed, the two server-side rows
            // follow; they render inside the still-open table.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t\t\t</tr>\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlTableRow __ctrl5;
            __ctrl5 = this.@__BuildControlFilterReturnTypeRow();
            @__parser.AddParsedSubObject(__ctrl5);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlTableRow __ctrl6;
            __ctrl6 = this.@__BuildControlWeightRow();
            @__parser.AddParsedSubObject(__ctrl6);
            // This closes the table and the AdminMasterInner div, so the code area that follows is
            // a child of AdminMasterOuter.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</table>\r\n\t</div>\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7;
            __ctrl7 = this.@__BuildControlCodeAreaWrapper();
            @__parser.AddParsedSubObject(__ctrl7);
            // This closes AdminMasterOuter, draws the separator line and opens the centered button
            // strip and its inline container.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>\r\n<div class=\"wrLine wrAdminOkLine\"></div>\r\n<div class=\"wrAdminOkBtnDi" +
                        "v wrMenuButtonStrip\" style=\"left:0; right:0; text-align:center;\">\r\n\t<div class=\"wrInlineContainer\">\r\n\t\t"));
            imagebtn_ascx __ctrl8;
            __ctrl8 = this.@__BuildControlApplyBtn();
            @__parser.AddParsedSubObject(__ctrl8);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            imagebtn_ascx __ctrl9;
            __ctrl9 = this.@__BuildControlOkBtn();
            @__parser.AddParsedSubObject(__ctrl9);
            // This closes the inline container and the button strip, ending the markup.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n</div>"));
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // The base setup runs first, then the tree is built, and AdminMarkup.Fields is called
            // only after that, with this control and the base type.
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
            // the controls of the code-behind that this compiled version does not build
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminCustomFilterFunctionCtrl));
        }
    }
}
