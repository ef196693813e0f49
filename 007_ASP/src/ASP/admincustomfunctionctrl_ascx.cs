/*
 * Builds the child control tree of an admin form for editing a custom function. The form has name
 * and description inputs, minimum and maximum argument counts, a category select, an
 * other-category dropdown, a code editor area, and Apply and OK buttons. FrameworkInitialize calls
 * __BuildControlTree, which calls the __BuildControl methods in document order. Each one creates a
 * control, stores it in a field, sets its ID and attributes, and appends its children. Those
 * fields are null until the tree is built. After the build, FrameworkInitialize calls
 * AdminMarkup.Fields and then detaches both argument-count rows from the tree.
 */
namespace ASP {
    /// <summary>
    /// Fields such as NameString, CategoryRow or OkBtn are assigned with this. but not declared in
    /// this non-partial class, so they are accessible members of the base type; this class only
    /// fills them.
    /// </summary>
    public class admincustomfunctionctrl_ascx : WebReports.UI.Controls.AdminCustomFunctionCtrl {
        // declared by the page compiler from the markup (the code-behind does not read them)
        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminCustomFunctionMinArgs;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminCustomFunctionMaxArgs;
        /// <summary>
        /// These two stay referenced after FrameworkInitialize detaches the rows that contain them,
        /// so they exist and were initialized but are not part of the rendered tree.
        /// </summary>
        protected numericeditctrl_ascx MinArgs;
        protected numericeditctrl_ascx MaxArgs;
        /// <summary>
        /// Read in FrameworkInitialize, which uses their Parent to remove them, so both must be
        /// assigned by __BuildControlTree before that point.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlTableRow MinArgumentsRow;
        protected System.Web.UI.HtmlControls.HtmlTableRow MaxArgumentsRow;
        private static bool __initialized;

        [System.Diagnostics.DebuggerNonUserCode()]
        public admincustomfunctionctrl_ascx() {
            // The app-relative virtual path is what ASP.NET uses when it resolves "~/" URLs for
            // this control, so it must match the control's real location.
            this.AppRelativeVirtualPath = "~/AdminCustomFunctionCtrl.ascx";
            if ((global::ASP.admincustomfunctionctrl_ascx.__initialized == false)) {
                global::ASP.admincustomfunctionctrl_ascx.__initialized = true;
            }
        }

        /// <summary>
        /// Casts on each access, with no caching; an InvalidCastException follows if the configured
        /// profile object is not a DefaultProfile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the running application object is not of type
        /// global_asax.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }

        /// <summary>
        /// The label text is a LiteralControl child, not InnerText; setting InnerText or InnerHtml
        /// on the field later clears that child and puts a new literal in its place.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminCustomFunctionName() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");

            this.AdminCustomFunctionName = @__ctrl;

            @__ctrl.ID = "AdminCustomFunctionName";

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Name"));
            return @__ctrl;
        }

        /// <summary>
        /// InitializeAsUserControl gives the new user control this page and lets it build its own
        /// child tree now, so it can be configured before it joins this control's tree.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private adminwrappedinputctrl_ascx __BuildControlNameString() {
            adminwrappedinputctrl_ascx @__ctrl = new adminwrappedinputctrl_ascx();

            this.NameString = @__ctrl;

            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "NameString";
            return @__ctrl;
        }

        /// <summary>
        /// Built like the name label; only the ID and the literal text differ.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminCustomFunctionDescription() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");

            this.AdminCustomFunctionDescription = @__ctrl;

            @__ctrl.ID = "AdminCustomFunctionDescription";

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Description"));
            return @__ctrl;
        }

        /// <summary>
        /// This control is a naming container, so "DescriptionString" only has to be unique among
        /// the controls built here, and its client ID is prefixed with this control's ID.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private adminwrappedinputctrl_ascx __BuildControlDescriptionString() {
            adminwrappedinputctrl_ascx @__ctrl = new adminwrappedinputctrl_ascx();

            this.DescriptionString = @__ctrl;

            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DescriptionString";
            return @__ctrl;
        }

        /// <summary>
        /// The span for the minimum-count label; its text becomes the cell's only visible content
        /// in __BuildControl__control3.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminCustomFunctionMinArgs() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");

            this.AdminCustomFunctionMinArgs = @__ctrl;

            @__ctrl.ID = "AdminCustomFunctionMinArgs";

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Minimum Number of Arguments"));
            return @__ctrl;
        }

        /// <summary>
        /// SetAttribute through IAttributeAccessor puts the class into the cell's Attributes, which
        /// are rendered as written on the td tag.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableCell __BuildControl__control3() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell wrAdminLabelCell");
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlAdminCustomFunctionMinArgs();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            return @__ctrl;
        }

        /// <summary>
        /// The properties are set after InitializeAsUserControl, so they override whatever the
        /// child control's own initialization put there. The maximum control is built the same way
        /// except for its ID.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private numericeditctrl_ascx __BuildControlMinArgs() {
            numericeditctrl_ascx @__ctrl = new numericeditctrl_ascx();

            this.MinArgs = @__ctrl;

            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "MinArgs";
            @__ctrl.Is10Pt = false;
            @__ctrl.CssClass = "wrSelect1 wrAdminFullWidthDD";
            @__ctrl.BlankWhenZero = false;
            return @__ctrl;
        }

        /// <summary>
        /// The literal space is rendered before the numeric control inside the value cell.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableCell __BuildControl__control4() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl(" "));

            numericeditctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlMinArgs();
            __parser.AddParsedSubObject(__ctrl1);
            return @__ctrl;
        }

        /// <summary>
        /// Cells are appended in call order, so the label cell becomes the first column and the
        /// value cell the second.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControl__control2(System.Web.UI.HtmlControls.HtmlTableCellCollection __ctrl) {

            System.Web.UI.HtmlControls.HtmlTableCell __ctrl1;
            __ctrl1 = this.__BuildControl__control3();
            __ctrl.Add(__ctrl1);

            System.Web.UI.HtmlControls.HtmlTableCell __ctrl2;
            __ctrl2 = this.__BuildControl__control4();
            __ctrl.Add(__ctrl2);
        }

        /// <summary>
        /// Unlike the name and description rows, which are plain text in the tree literals, this
        /// row is a server object with an ID and a field. That lets FrameworkInitialize find it and
        /// remove it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableRow __BuildControlMinArgumentsRow() {
            System.Web.UI.HtmlControls.HtmlTableRow @__ctrl = new System.Web.UI.HtmlControls.HtmlTableRow();

            this.MinArgumentsRow = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableRow");
            @__ctrl.ID = "MinArgumentsRow";

            // Cells go through the row's Cells collection, which holds only HtmlTableCell objects,
            // so no whitespace literals sit between the two cells.
            this.__BuildControl__control2(@__ctrl.Cells);

            return @__ctrl;
        }

        /// <summary>
        /// Mirrors the minimum-count label with its own ID and text.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminCustomFunctionMaxArgs() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");

            this.AdminCustomFunctionMaxArgs = @__ctrl;

            @__ctrl.ID = "AdminCustomFunctionMaxArgs";

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Maximum Number of Arguments"));
            return @__ctrl;
        }

        /// <summary>
        /// Label cell for the maximum count, same classes as the minimum label cell.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableCell __BuildControl__control6() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell wrAdminLabelCell");
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlAdminCustomFunctionMaxArgs();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            return @__ctrl;
        }

        /// <summary>
        /// Configured exactly like MinArgs apart from the ID, so a change to one's CssClass or
        /// flags leaves the other as it was.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private numericeditctrl_ascx __BuildControlMaxArgs() {
            numericeditctrl_ascx @__ctrl = new numericeditctrl_ascx();

            this.MaxArgs = @__ctrl;

            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "MaxArgs";
            @__ctrl.Is10Pt = false;
            @__ctrl.CssClass = "wrSelect1 wrAdminFullWidthDD";
            @__ctrl.BlankWhenZero = false;
            return @__ctrl;
        }

        /// <summary>
        /// A single space precedes the maximum-count editor, as in the minimum row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableCell __BuildControl__control7() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl(" "));

            numericeditctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlMaxArgs();
            __parser.AddParsedSubObject(__ctrl1);
            return @__ctrl;
        }

        /// <summary>
        /// Label cell first, value cell second, matching the minimum row's column order.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControl__control5(System.Web.UI.HtmlControls.HtmlTableCellCollection __ctrl) {

            System.Web.UI.HtmlControls.HtmlTableCell __ctrl1;
            __ctrl1 = this.__BuildControl__control6();
            __ctrl.Add(__ctrl1);

            System.Web.UI.HtmlControls.HtmlTableCell __ctrl2;
            __ctrl2 = this.__BuildControl__control7();
            __ctrl.Add(__ctrl2);
        }

        /// <summary>
        /// Second detachable row; FrameworkInitialize removes it together with MinArgumentsRow.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableRow __BuildControlMaxArgumentsRow() {
            System.Web.UI.HtmlControls.HtmlTableRow @__ctrl = new System.Web.UI.HtmlControls.HtmlTableRow();

            this.MaxArgumentsRow = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableRow");
            @__ctrl.ID = "MaxArgumentsRow";

            this.__BuildControl__control5(@__ctrl.Cells);

            return @__ctrl;
        }

        /// <summary>
        /// Category label span, placed in the first column of CategoryRow.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminCustomFunctionCategory() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");

            this.AdminCustomFunctionCategory = @__ctrl;

            @__ctrl.ID = "AdminCustomFunctionCategory";

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Category"));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableCell __BuildControl__control9() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell wrAdminLabelCell");
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlAdminCustomFunctionCategory();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            return @__ctrl;
        }

        /// <summary>
        /// The select gets no option items in this method; its value is assigned while it has no
        /// children of its own.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlwrCategoryNameListDD() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();

            this.wrCategoryNameListDD = @__ctrl;

            @__ctrl.ID = "wrCategoryNameListDD";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("Class", "wrSelect1 wrAdminFullWidthDD");
            @__ctrl.Value = "Other";
            return @__ctrl;
        }

        /// <summary>
        /// The whitespace literals around the select only shape the HTML source, not the layout.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableCell __BuildControl__control10() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));

            System.Web.UI.HtmlControls.HtmlSelect __ctrl1;
            __ctrl1 = this.__BuildControlwrCategoryNameListDD();
            __parser.AddParsedSubObject(__ctrl1);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControl__control8(System.Web.UI.HtmlControls.HtmlTableCellCollection __ctrl) {

            System.Web.UI.HtmlControls.HtmlTableCell __ctrl1;
            __ctrl1 = this.__BuildControl__control9();
            __ctrl.Add(__ctrl1);

            System.Web.UI.HtmlControls.HtmlTableCell __ctrl2;
            __ctrl2 = this.__BuildControl__control10();
            __ctrl.Add(__ctrl2);
        }

        /// <summary>
        /// CategoryRow stays in the tree, unlike the two argument-count rows.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableRow __BuildControlCategoryRow() {
            System.Web.UI.HtmlControls.HtmlTableRow @__ctrl = new System.Web.UI.HtmlControls.HtmlTableRow();

            this.CategoryRow = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableRow");
            @__ctrl.ID = "CategoryRow";

            this.__BuildControl__control8(@__ctrl.Cells);

            return @__ctrl;
        }

        /// <summary>
        /// Unlike the other label spans, this one gets no literal child, so it renders empty unless
        /// its content is set later.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminCustomFunctionOtherCategory() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");

            this.AdminCustomFunctionOtherCategory = @__ctrl;

            @__ctrl.ID = "AdminCustomFunctionOtherCategory";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableCell __BuildControl__control12() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell wrAdminLabelCell");
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlAdminCustomFunctionOtherCategory();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            return @__ctrl;
        }

        /// <summary>
        /// InputEnabled is set before the ID, and both are set after the control has initialized
        /// with the page, so neither is overwritten by that step.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private dropdownctrl_ascx __BuildControlOtherCategoryNameDD() {
            dropdownctrl_ascx @__ctrl = new dropdownctrl_ascx();

            this.OtherCategoryNameDD = @__ctrl;

            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.InputEnabled = true;
            @__ctrl.ID = "OtherCategoryNameDD";
            @__ctrl.CssClass = "wrSelect1 wrAdminConfigOtherFnDD";
            return @__ctrl;
        }

        /// <summary>
        /// position:relative makes this cell the containing block for any absolutely positioned
        /// content inside the dropdown control.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableCell __BuildControl__control13() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "position:relative;");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));

            dropdownctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlOtherCategoryNameDD();
            __parser.AddParsedSubObject(__ctrl1);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControl__control11(System.Web.UI.HtmlControls.HtmlTableCellCollection __ctrl) {

            System.Web.UI.HtmlControls.HtmlTableCell __ctrl1;
            __ctrl1 = this.__BuildControl__control12();
            __ctrl.Add(__ctrl1);

            System.Web.UI.HtmlControls.HtmlTableCell __ctrl2;
            __ctrl2 = this.__BuildControl__control13();
            __ctrl.Add(__ctrl2);
        }

        /// <summary>
        /// Fourth and last server row of the table, holding the other-category label and dropdown.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableRow __BuildControlOtherCategoryNameRow() {
            System.Web.UI.HtmlControls.HtmlTableRow @__ctrl = new System.Web.UI.HtmlControls.HtmlTableRow();

            this.OtherCategoryNameRow = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableRow");
            @__ctrl.ID = "OtherCategoryNameRow";

            this.__BuildControl__control11(@__ctrl.Cells);

            return @__ctrl;
        }

        /// <summary>
        /// The editor's child tree is built by InitializeAsUserControl, before the control is
        /// wrapped in CodeAreaWrapper.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private codeeditorctrl_ascx __BuildControlFunctionCodeEditor() {
            codeeditorctrl_ascx @__ctrl = new codeeditorctrl_ascx();

            this.FunctionCodeEditor = @__ctrl;

            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FunctionCodeEditor";
            return @__ctrl;
        }

        /// <summary>
        /// The wrapper sits outside the table but inside the outer AdminMasterOuter div opened in
        /// __BuildControlTree.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCodeAreaWrapper() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

            this.CodeAreaWrapper = @__ctrl;

            @__ctrl.ID = "CodeAreaWrapper";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminCustomFunctionCodeAreaWrapper wrAdminGeneralCtrlDiv");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));

            codeeditorctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlFunctionCodeEditor();
            __parser.AddParsedSubObject(__ctrl1);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }

        /// <summary>
        /// Apply is appended to the button strip before OK, so it renders first.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private imagebtn_ascx __BuildControlApplyBtn() {
            imagebtn_ascx @__ctrl = new imagebtn_ascx();

            this.ApplyBtn = @__ctrl;

            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ApplyBtn";
            @__ctrl.CssClass = "wrImageButton wrRippleButton wrRippleButtonBold";
            @__ctrl.ImageName = "";
            return @__ctrl;
        }

        /// <summary>
        /// Configured like ApplyBtn but with wrAdminOkBtn in its classes and without
        /// wrRippleButtonBold.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private imagebtn_ascx __BuildControlOkBtn() {
            imagebtn_ascx @__ctrl = new imagebtn_ascx();

            this.OkBtn = @__ctrl;

            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "OkBtn";
            @__ctrl.CssClass = "wrImageButton wrAdminOkBtn wrRippleButton";
            @__ctrl.ImageName = "";
            return @__ctrl;
        }

        /// <summary>
        /// Every child is added straight to this control in order. HTML tags are opened in one
        /// literal and closed in a later one, so moving a control means moving the literal text
        /// around it too.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(admincustomfunctionctrl_ascx __ctrl) {


            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));

            // Opens the outer div, the inner div, the table, the first row and its label cell. The
            // table and inner div close in the literal before CodeAreaWrapper, and the outer div
            // closes just after it.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div class=\"AdminMasterOuter\">\r\n\t<div class=\"AdminMasterInner\">\r\n\t\t" +
                    "<table class=\"wrAdminGeneralCtrlDiv\" style=\"width:100%;\">\r\n\t\t\t<tr class=\"wrAdminTab" +
                    "leRow\">\r\n\t\t\t\t<td class=\"wrAdminTableCell wrAdminLabelCell\">"));

            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlAdminCustomFunctionName();
            __parser.AddParsedSubObject(__ctrl1);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t\t\t\t<td class=\"wrAdminTableCell wrAdminLabelCell\">"));

            adminwrappedinputctrl_ascx __ctrl2;
            __ctrl2 = this.__BuildControlNameString();
            __parser.AddParsedSubObject(__ctrl2);

            // Closes the name row and opens the description row's label cell.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr class=\"wrAdminTableRow\">\r\n\t\t\t\t<td class=\"wrAdminTab" +
                    "leCell wrAdminLabelCell\">"));

            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3;
            __ctrl3 = this.__BuildControlAdminCustomFunctionDescription();
            __parser.AddParsedSubObject(__ctrl3);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t\t\t\t<td class=\"wrAdminTableCell wrAdminLabelCell\">"));

            adminwrappedinputctrl_ascx __ctrl4;
            __ctrl4 = this.__BuildControlDescriptionString();
            __parser.AddParsedSubObject(__ctrl4);

            // Closes the description row; the four rows that follow are server HtmlTableRow
            // objects.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t\t\t</tr>\r\n\t\t\t"));

            System.Web.UI.HtmlControls.HtmlTableRow __ctrl5;
            __ctrl5 = this.__BuildControlMinArgumentsRow();
            __parser.AddParsedSubObject(__ctrl5);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));

            System.Web.UI.HtmlControls.HtmlTableRow __ctrl6;
            __ctrl6 = this.__BuildControlMaxArgumentsRow();
            __parser.AddParsedSubObject(__ctrl6);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));

            System.Web.UI.HtmlControls.HtmlTableRow __ctrl7;
            __ctrl7 = this.__BuildControlCategoryRow();
            __parser.AddParsedSubObject(__ctrl7);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));

            System.Web.UI.HtmlControls.HtmlTableRow __ctrl8;
            __ctrl8 = this.__BuildControlOtherCategoryNameRow();
            __parser.AddParsedSubObject(__ctrl8);

            // Closes the table and the inner div, so the code editor sits below the form table.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</table>\r\n\t</div>\r\n\t"));

            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl9;
            __ctrl9 = this.__BuildControlCodeAreaWrapper();
            __parser.AddParsedSubObject(__ctrl9);

            // Closes the outer div, draws a line div and opens the centered button strip that
            // holds Apply and OK.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>\r\n\r\n<div class=\"wrLine wrAdminOkLine\"></div>\r\n<div class=\"wrAdminOkBt" +
                    "nDiv wrMenuButtonStrip\" style=\"left:0; right:0; text-align:center;\">\r\n\t<div class=\"wrIn" +
                    "lineContainer\">\r\n\t\t"));

            imagebtn_ascx __ctrl10;
            __ctrl10 = this.__BuildControlApplyBtn();
            __parser.AddParsedSubObject(__ctrl10);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));

            imagebtn_ascx __ctrl11;
            __ctrl11 = this.__BuildControlOkBtn();
            __parser.AddParsedSubObject(__ctrl11);

            // Closes the inline container and the button strip opened before ApplyBtn.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n</div>"));
        }

        /// <summary>
        /// The order is fixed: base setup first, then the tree, so the fields exist for
        /// AdminMarkup.Fields and the two Remove calls that follow.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();

            // Without this call first, MinArgumentsRow and MaxArgumentsRow would still be null and
            // their Parent access below would throw NullReferenceException.
            this.__BuildControlTree(this);
            // the controls of the code-behind that this compiled version does not build
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminCustomFunctionCtrl));
            // the argument counts of this version are an argument list in the code-behind, which does not set these up
            MinArgumentsRow.Parent.Controls.Remove(MinArgumentsRow);
            // Parent is this control, since __BuildControlTree added both rows directly to it.
            // After removal the rows and the MinArgs and MaxArgs controls inside them neither
            // render nor receive later lifecycle events, though the fields still hold them.
            MaxArgumentsRow.Parent.Controls.Remove(MaxArgumentsRow);
        }
    }
}
