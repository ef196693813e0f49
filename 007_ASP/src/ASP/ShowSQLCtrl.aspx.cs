/*
 * Builds the child controls of the ShowSQLCtrl.ascx user control on top of
 * WebReports.UI.Controls.ShowSQLCtrl. FrameworkInitialize calls __BuildControlTree, which turns
 * view state off for the control and adds one scrollable MainDiv holding only a line break. The
 * div is stored in the inherited MainDiv field so base-class code can reach it.
 */
namespace ASP {
    
    
    public class showsqlctrl_ascx : WebReports.UI.Controls.ShowSQLCtrl {
        
        private static bool __initialized;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public showsqlctrl_ascx() {
            // Root-relative path of the markup this control stands for.
            this.AppRelativeVirtualPath = "~/ShowSQLCtrl.ascx";
            if ((global::ASP.showsqlctrl_ascx.__initialized == false)) {
                global::ASP.showsqlctrl_ascx.__initialized = true;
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
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            // Both classes apply, one for scrolling dialog content and one specific to this
            // control.
            @__ctrl.Attributes.Add("class", "wrDialogScrollDiv wrShowSQLInnerDiv");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The div starts with only a newline; any other content has to be added to MainDiv
            // after initialization.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.showsqlctrl_ascx __ctrl) {
            // Set before children are added; with view state off, run-time changes to this control
            // and its children are not carried across postbacks and must be rebuilt on each
            // request.
            __ctrl.EnableViewState = false;
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // Base initialization first, then the tree, so MainDiv is null until this has run.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
