/*
 * Builds the fixed control tree of the server-event editor panel when the page framework
 * initializes the control. FrameworkInitialize runs the base setup and then __BuildControlTree,
 * which adds a single wrapper div. The wrapper's builder calls the smaller builders in render
 * order and places literal markup between them. The result is a hidden div, a close image, and a
 * table with a title, a name row, a function row and a global-event row. Each builder stores its
 * control in a same-named inherited member before returning it, so the AdminServerEventCtrl base
 * can reach the input, selects, editable item and rows.
 */
namespace ASP {
    public class adminservereventctrl_ascx : WebReports.UI.Controls.AdminServerEventCtrl {
        
        /// <summary>
        /// The first constructor call sets this to true and nothing in this class resets it.
        /// Because it is static, every instance in the app domain shares it.
        /// </summary>
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public adminservereventctrl_ascx() {
            // Records the app-relative path of the markup file this control stands for.
            // TemplateControl derives the control's template directory from this path.
            this.AppRelativeVirtualPath = "~/AdminServerEventCtrl.ascx";
            if ((ASP.adminservereventctrl_ascx.__initialized == false)) {
                ASP.adminservereventctrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// Casts the request's profile object to DefaultProfile. If the configured profile is a
        /// different type, reading this property throws InvalidCastException.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Works the same way for the application object. The cast succeeds only when the running
        /// HttpApplication is a global_asax; otherwise it throws InvalidCastException.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Creates a div rendered with an inline display:none, so its contents reach the browser
        /// but stay hidden. It is the wrapper's first server child and comes ahead of the close
        /// image.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCodeContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CodeContainer = @__ctrl;
            @__ctrl.ID = "CodeContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "display:none;");
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the close image that renders right after the hidden div. It carries the
        /// wrAdminItemCloseBtn class and a server ID, so its client id follows the naming
        /// container.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlImage __BuildControlCloseBtn() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.CloseBtn = @__ctrl;
            @__ctrl.Alt = "";
            @__ctrl.Src = "Images/CloseButtonSmall.png";
            @__ctrl.ID = "CloseBtn";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminItemCloseBtn");
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the title span with the static text "New Server Event". The wrapper places it
        /// inside a header cell that the literal markup spans across six columns.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminNewServerEventTitle() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminNewServerEventTitle = @__ctrl;
            @__ctrl.ID = "AdminNewServerEventTitle";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("New Server Event"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates a label span holding "Name". The span, not the literal, is the server control,
        /// so code can replace its content through the inherited NameLbl member.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlNameLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.NameLbl = @__ctrl;
            @__ctrl.ID = "NameLbl";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Name"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the name row's label cell. It has no ID and is stored in no member, so code can
        /// reach it only through Tr1.Cells.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableCell __BuildControl__control3() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell wrAdminLabelCell");
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlNameLbl();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the nested wrapped-input user control. InitializeAsUserControl attaches it to
        /// this page and runs its own framework initialization, so its inner tree exists before it
        /// is added to the cell. The ID is set afterwards and becomes part of its unique id under
        /// this control.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private ASP.adminwrappedinputctrl_ascx __BuildControlServerEventNameInput() {
            ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new ASP.adminwrappedinputctrl_ascx();
            this.ServerEventNameInput = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ServerEventNameInput";
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the name row's input cell. The whitespace literals around the input only
        /// reproduce the markup layout and render as plain text.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableCell __BuildControl__control4() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            ASP.adminwrappedinputctrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlServerEventNameInput();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Fills Tr1's cell collection. The order of the two Add calls sets the column order: label
        /// cell first, input cell second.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControl__control2(System.Web.UI.HtmlControls.HtmlTableCellCollection @__ctrl) {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl1;
            @__ctrl1 = this.__BuildControl__control3();
            @__ctrl.Add(@__ctrl1);
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl2;
            @__ctrl2 = this.__BuildControl__control4();
            @__ctrl.Add(@__ctrl2);
        }
        
        /// <summary>
        /// Builds the name row as a server-side row, so code can hide or change it through Tr1. The
        /// function row, by contrast, exists only as literal markup.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableRow __BuildControlTr1() {
            System.Web.UI.HtmlControls.HtmlTableRow @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlTableRow();
            this.Tr1 = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableRow");
            @__ctrl.ID = "Tr1";
            this.__BuildControl__control2(@__ctrl.Cells);
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the label span "Function" for the function row, which is otherwise written as
        /// literal markup.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminServerEventFunction() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminServerEventFunction = @__ctrl;
            @__ctrl.ID = "AdminServerEventFunction";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Function"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the source select empty. No options are added here, so any list items must be
        /// supplied at run time.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlSourceNameDD() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.SourceNameDD = @__ctrl;
            @__ctrl.ID = "SourceNameDD";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLabel1 wrInputText wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the nested editable menu item control and sets KeyString to "name" before
        /// returning it. The value is therefore in place before the wrapper adds the control to the
        /// tree.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private ASP.admineditablemenuitemctrl_ascx __BuildControlFunctionString() {
            ASP.admineditablemenuitemctrl_ascx @__ctrl;
            @__ctrl = new ASP.admineditablemenuitemctrl_ascx();
            this.FunctionString = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FunctionString";
            @__ctrl.KeyString = "name";
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the label span "Global Event" for the category row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminServerEventEvents() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminServerEventEvents = @__ctrl;
            @__ctrl.ID = "AdminServerEventEvents";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Global Event"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the category row's label cell. Like the name row's label cell, it has no ID and
        /// no member.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableCell __BuildControl__control6() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell wrAdminLabelCell");
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlAdminServerEventEvents();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the event-list select for the category row. It starts with no options, so its
        /// list must also be filled at run time.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlwrEventListDD() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.wrEventListDD = @__ctrl;
            @__ctrl.ID = "wrEventListDD";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("Class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableCell __BuildControl__control7() {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlTableCell("td");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableCell");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl1;
            @__ctrl1 = this.__BuildControlwrEventListDD();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Fills CategoryRow's cells in column order: the label cell, then the cell holding the
        /// select.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControl__control5(System.Web.UI.HtmlControls.HtmlTableCellCollection @__ctrl) {
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl1;
            @__ctrl1 = this.__BuildControl__control6();
            @__ctrl.Add(@__ctrl1);
            System.Web.UI.HtmlControls.HtmlTableCell @__ctrl2;
            @__ctrl2 = this.__BuildControl__control7();
            @__ctrl.Add(@__ctrl2);
        }
        
        /// <summary>
        /// Builds the global-event row as a server row, so code can address it through the
        /// inherited CategoryRow member.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTableRow __BuildControlCategoryRow() {
            System.Web.UI.HtmlControls.HtmlTableRow @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlTableRow();
            this.CategoryRow = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminTableRow");
            @__ctrl.ID = "CategoryRow";
            this.__BuildControl__control5(@__ctrl.Cells);
            return @__ctrl;
        }
        
        /// <summary>
        /// Assembles the whole panel. The div gets position:relative and a bottom margin inline,
        /// plus the wrAdminGeneralCtrlDiv class. Children are added strictly in render order. The
        /// table, its header row and the function row are plain markup text split across literals,
        /// so only the parts made by the helper builders are server controls.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCtrlWrapper() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CtrlWrapper = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "position:relative; margin-bottom:10px;");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminGeneralCtrlDiv");
            @__ctrl.ID = "CtrlWrapper";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlCodeContainer();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlImage @__ctrl2;
            @__ctrl2 = this.__BuildControlCloseBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            // Opens the table and the header cell. The literal after the title span closes them,
            // so the two literals must stay paired around that span.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<table class=\"wrAdminItemTable\">\r\n\t\t<tr class=\"wrAdminHeaderRow" +
                        "\">\r\n\t\t\t<td class=\"wrAdminHeaderCell\" colspan=\"6\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControlAdminNewServerEventTitle();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t\t</tr>\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlTableRow @__ctrl4;
            @__ctrl4 = this.__BuildControlTr1();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t   <tr class=\"wrAdminTableRow\">\r\n\t\t\t<td class=\"wrAdminTableCell " +
                        "wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.__BuildControlAdminServerEventFunction();
            @__parser.AddParsedSubObject(@__ctrl5);
            // Opens the function row's value cell and two nested divs. The literals after
            // SourceNameDD and FunctionString close these tags, which places the select in
            // SourceDDWrapper and the editable item in FunctionStringWrapper. Moving any of these
            // calls would break the HTML nesting.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t\t<div class=\"wrAdminObjectCon" +
                        "tainerAndButtonWrapper\" id=\"AdminObjectContainerAndButtonWrapper\">\r\n\t\t\t\t\t<d" +
                        "iv id=\"SourceDDWrapper\" class=\"wrAdminSourceDDWrapper\">\r\n\t\t\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl6;
            @__ctrl6 = this.__BuildControlSourceNameDD();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div id=\"FunctionStringWrapper\" class=\"wrAdminObject" +
                        "ContainerNoButtonWrapper\">\r\n\t\t\t\t\t\t"));
            ASP.admineditablemenuitemctrl_ascx @__ctrl7;
            @__ctrl7 = this.__BuildControlFunctionString();
            @__parser.AddParsedSubObject(@__ctrl7);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t\t</td>\r\n\t\t</tr>\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlTableRow @__ctrl8;
            @__ctrl8 = this.__BuildControlCategoryRow();
            @__parser.AddParsedSubObject(@__ctrl8);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</table>\r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Attaches the wrapper div as the control's only child; every other element sits beneath
        /// it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(ASP.adminservereventctrl_ascx @__ctrl) {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlCtrlWrapper();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
        }
        
        /// <summary>
        /// Runs base initialization first and then builds the tree. This order means the child
        /// controls exist before the later Init and Load stages reach them.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
