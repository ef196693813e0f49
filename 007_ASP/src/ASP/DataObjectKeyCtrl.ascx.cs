/*
 * Builds the child controls of the DataObjectKeyCtrl.ascx user control on top of
 * WebReports.UI.Controls.DataObjectKeyCtrl. FrameworkInitialize calls __BuildControlTree, which
 * adds a single MainDiv; __BuildControlMainDiv fills it with a key grid wrapped in a container
 * div, followed by an add button. Each control is stored in an inherited field (MainDiv, KeyGrid,
 * AddBtn) so the base class can work with them after initialization.
 */
namespace ASP {
    
    
    public class dataobjectkeyctrl_ascx : WebReports.UI.Controls.DataObjectKeyCtrl {
        
        private static bool __initialized;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public dataobjectkeyctrl_ascx() {
            this.AppRelativeVirtualPath = "~/DataObjectKeyCtrl.ascx";
            if ((global::ASP.dataobjectkeyctrl_ascx.__initialized == false)) {
                global::ASP.dataobjectkeyctrl_ascx.__initialized = true;
            }
        }
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.gridctrl_ascx __BuildControlKeyGrid() {
            global::ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gridctrl_ascx();
            // Stored before any setup so the inherited field points at the same instance that is
            // placed in the tree.
            this.KeyGrid = @__ctrl;
            // Bound to the hosting page first, because the grid is a user control created in code
            // and has no page of its own yet.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "KeyGrid";
            @__ctrl.DefaultRowHeight = 17;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.imagebtn_ascx __BuildControlAddBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.AddBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "AddBtn";
            // Same image as other add buttons, but this CSS class differs, so styling rules keyed
            // on it apply only here.
            @__ctrl.CssClass = "wrMenuAddButton";
            @__ctrl.ImageName = "Add2.png";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Opens the grid container; the literal after the grid closes it, so the add button
            // renders below the container rather than inside it.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t<div class=\"wrMenuGridContainer\">\r\n\t\t"));
            global::ASP.gridctrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlKeyGrid();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t"));
            global::ASP.imagebtn_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlAddBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.dataobjectkeyctrl_ascx __ctrl) {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // Base initialization first, then the tree; KeyGrid, AddBtn and MainDiv stay null
            // until this runs.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
