/*
 * Builds the editing form of the DataObjectSQLCtrl.ascx user control on top of
 * WebReports.UI.Controls.DataObjectSQLCtrl. FrameworkInitialize calls __BuildControlTree, which
 * adds one CtrlWrapper div; __BuildControlCtrlWrapper then lays out a one-row header table of four
 * cells (object name, data source, parameter with an add button, and a test checkmark), a wrapper
 * around the SQL text area, and a unique-key-fields section. Each small builder creates one
 * control, stores it in an inherited field and returns it, and the wrapper builders interleave
 * those controls with literal HTML. Because literals open and close table and div tags around the
 * controls, the order of the AddParsedSubObject calls is what keeps the markup well formed.
 */
namespace ASP {
    
    
    public class dataobjectsqlctrl_ascx : WebReports.UI.Controls.DataObjectSQLCtrl {
        
        /// <summary>
        /// Static and shared by all instances in the application domain; the first constructor call
        /// sets it and nothing clears it.
        /// </summary>
        private static bool __initialized;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public dataobjectsqlctrl_ascx() {
            // Markup path relative to the application root that this control is tied to.
            this.AppRelativeVirtualPath = "~/DataObjectSQLCtrl.ascx";
            if ((global::ASP.dataobjectsqlctrl_ascx.__initialized == false)) {
                global::ASP.dataobjectsqlctrl_ascx.__initialized = true;
            }
        }
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                // Direct cast, so a profile of another type makes the getter throw
                // InvalidCastException.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                // Throws on access if the running application object is not a global_asax.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminSQLObjectNameLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Label div for the name input; its only child is the literal text Object Name.
            this.AdminSQLObjectNameLbl = @__ctrl;
            @__ctrl.ID = "AdminSQLObjectNameLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Object Name"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlNameString() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            // A user control created in code; InitializeAsUserControl below attaches it to the
            // page so it can build its own children.
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.NameString = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "NameString";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminSQLObjectSourceLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Label div for the data source drop-down, holding the text Data Source.
            this.AdminSQLObjectSourceLbl = @__ctrl;
            @__ctrl.ID = "AdminSQLObjectSourceLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Data Source"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlSourceDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            // Built with no options; nothing in this file adds items, so the list is empty unless
            // filled after initialization.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.SourceDD = @__ctrl;
            @__ctrl.ID = "SourceDD";
            // Full width so the select fills its table cell.
            @__ctrl.Attributes.Add("style", "width:100%;");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminSQLObjectParameterLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Label div holding the text Parameter.
            this.AdminSQLObjectParameterLbl = @__ctrl;
            @__ctrl.ID = "AdminSQLObjectParameterLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Parameter"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlParameterDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ParameterDD = @__ctrl;
            @__ctrl.ID = "ParameterDD";
            // The right margin leaves room between this select and the add button that follows it
            // in the same div.
            @__ctrl.Attributes.Add("style", "margin-right:20px;");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.imagebtn_ascx __BuildControlAddBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            // Each user control is its own naming container, so an AddBtn ID here does not clash
            // with AddBtn in other controls on the same page.
            this.AddBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "AddBtn";
            // Uses the wrImageButton class, unlike the add buttons in the dialog and key controls,
            // which use their own classes.
            @__ctrl.CssClass = "wrImageButton";
            @__ctrl.ImageName = "Add2.png";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminSQLObjectTestLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.AdminSQLObjectTestLbl = @__ctrl;
            @__ctrl.ID = "AdminSQLObjectTestLbl";
            // Fixed 40px width for the Test label in the last header cell.
            @__ctrl.Attributes.Add("style", "width:40px;");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Test"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlCheckmarkBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.CheckmarkBtn = @__ctrl;
            // The path has no ~ prefix, so it is written without application-root mapping.
            @__ctrl.Src = "Images/Checkmark.png";
            @__ctrl.ID = "CheckmarkBtn";
            // Custom data attribute written to the HTML as is.
            @__ctrl.Attributes.Add("data-languageid", "AdminGeneralCheckmarkCustomCodeBtn");
            @__ctrl.Alt = "Check SQL";
            @__ctrl.Attributes.Add("class", "wrTestConnectionCheckmark");
            // Inline position:static overrides any positioning set by the
            // wrTestConnectionCheckmark class.
            @__ctrl.Attributes.Add("style", "position:static;");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlTextArea __BuildControlSQLArea() {
            global::System.Web.UI.HtmlControls.HtmlTextArea @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlTextArea();
            this.SQLArea = @__ctrl;
            @__ctrl.ID = "SQLArea";
            // Rows 40 and Cols 120 become the textarea rows and cols attributes, its default size
            // before CSS.
            @__ctrl.Rows = 40;
            @__ctrl.Cols = 120;
            @__ctrl.Attributes.Add("class", "wrAdminContentTextArea");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminDataObjectSqlCodeWrapper() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.AdminDataObjectSqlCodeWrapper = @__ctrl;
            @__ctrl.ID = "AdminDataObjectSqlCodeWrapper";
            // Two classes, so rules for the general control div and the SQL code wrapper both
            // apply.
            @__ctrl.Attributes.Add("class", "wrGeneralCtrlDiv wrDataObjectSqlCodeWrapper");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Only whitespace around the text area; the wrapper's sole control child is SQLArea.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
				"));
            global::System.Web.UI.HtmlControls.HtmlTextArea @__ctrl1;
            @__ctrl1 = this.__BuildControlSQLArea();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminObjectsKeyFields() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.AdminObjectsKeyFields = @__ctrl;
            @__ctrl.ID = "AdminObjectsKeyFields";
            // The label and its container use different classes, so the label can be styled apart
            // from the section.
            @__ctrl.Attributes.Add("class", "wrReportLevelUniqueKeyFieldsLbl");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Unique Key Fields"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.admineditablemenuitemctrl_ascx __BuildControlKeyFields() {
            global::ASP.admineditablemenuitemctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.admineditablemenuitemctrl_ascx();
            this.KeyFields = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "KeyFields";
            // Sets KeyString on the editable menu item to the literal keys.
            @__ctrl.KeyString = "keys";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlReportLevelUniqueKeyFieldsContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ReportLevelUniqueKeyFieldsContainer = @__ctrl;
            @__ctrl.ID = "ReportLevelUniqueKeyFieldsContainer";
            @__ctrl.Attributes.Add("class", "wrUniqueKeyFieldsContainer");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The section holds the label first and the KeyFields control after it, separated only
            // by whitespace literals.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlAdminObjectsKeyFields();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::ASP.admineditablemenuitemctrl_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlKeyFields();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCtrlWrapper() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CtrlWrapper = @__ctrl;
            // Absolute positioning with all four offsets stretches the wrapper over its positioned
            // ancestor, starting 5px from the top.
            @__ctrl.Attributes.Add("style", "position:absolute; left:0; right:0; top:5px; bottom:0;");
            @__ctrl.ID = "CtrlWrapper";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Opens the header table, its single row and the first cell; each later literal closes
            // one cell and opens the next, so the controls must be added in this order to land in
            // cells one to four.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t <table class=\"wrDataObjectSqlHeader\">\r\n                <tr class=\"wrTableRow\">\r\n                    <td class=\"wrAdminTableCell wrTableLabelCell\">\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlAdminSQLObjectNameLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlNameString();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</td>\r\n                    <td class=\"wrAdminTableCell wrTableLabelCell\">\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControlAdminSQLObjectSourceLbl();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl4;
            @__ctrl4 = this.__BuildControlSourceDD();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</td>\r\n                    <td class=\"wrAdminTableCell wrTableLabelCell\">\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.__BuildControlAdminSQLObjectParameterLbl();
            @__parser.AddParsedSubObject(@__ctrl5);
            // Opens an inner div so the parameter select and the add button sit together in the
            // third cell.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t<div>\r\n\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl6;
            @__ctrl6 = this.__BuildControlParameterDD();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            global::ASP.imagebtn_ascx @__ctrl7;
            @__ctrl7 = this.__BuildControlAddBtn();
            @__parser.AddParsedSubObject(@__ctrl7);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</td>\r\n\t\t\t\t\t<td class=\"wrAdminTableCell wrTableLabelCell\">\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl8;
            @__ctrl8 = this.__BuildControlAdminSQLObjectTestLbl();
            @__parser.AddParsedSubObject(@__ctrl8);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl9;
            @__ctrl9 = this.__BuildControlCheckmarkBtn();
            @__parser.AddParsedSubObject(@__ctrl9);
            // Closes the last cell, the row and the table; the SQL wrapper and the key-fields
            // section follow outside the table.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(" \r\n\t\t\t\t\t</td>\r\n\t\t\t\t</tr>\r\n\t\t\t</table>\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl10;
            @__ctrl10 = this.__BuildControlAdminDataObjectSqlCodeWrapper();
            @__parser.AddParsedSubObject(@__ctrl10);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl11;
            @__ctrl11 = this.__BuildControlReportLevelUniqueKeyFieldsContainer();
            @__parser.AddParsedSubObject(@__ctrl11);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.dataobjectsqlctrl_ascx __ctrl) {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlCtrlWrapper();
            System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            // Trailing whitespace after the wrapper, kept as a literal so the output matches the
            // markup.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n"));
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // Base initialization runs first, then the tree; every inherited control field stays
            // null until this returns.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
