namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.Profile;
    using WebReports.UI.Controls;
    
    
    /// <summary>
    /// Binds ReportJoinsGridCtrl.ascx to ReportJoinsGridCtrl. At construction it builds one child,
    /// a grid control with row height 60 and cell selection off. It also turns off view state for
    /// the whole control.
    /// </summary>
    public class reportjoinsgridctrl_ascx : WebReports.UI.Controls.ReportJoinsGridCtrl {
        
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public reportjoinsgridctrl_ascx() {
            // Set in the constructor so that it is in place before FrameworkInitialize runs.
            // Relative paths in the template resolve against this path.
            this.AppRelativeVirtualPath = "~/ReportJoinsGridCtrl.ascx";
            if ((global::ASP.reportjoinsgridctrl_ascx.__initialized == false)) {
                global::ASP.reportjoinsgridctrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// This is a hard cast. It throws InvalidCastException if the profile is not a
        /// DefaultProfile, and it fails if there is no current Context.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// This is a hard cast to the application class. It throws if the running application
        /// instance is of another type.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private gridctrl_ascx __BuildControlJoinsGrid() {
            global::ASP.gridctrl_ascx __ctrl;
            #line 1 "ReportJoinsGridCtrl.ascx"
            __ctrl = new global::ASP.gridctrl_ascx();
            #line default
            #line hidden
            #line 1 "ReportJoinsGridCtrl.ascx"
            // The field is filled before InitializeAsUserControl. Any code that runs during
            // initialisation and reads JoinsGrid therefore sees this same instance.
            this.JoinsGrid = __ctrl;
            #line default
            #line hidden
            #line 1 "ReportJoinsGridCtrl.ascx"
            ((System.Web.UI.UserControl)(__ctrl)).InitializeAsUserControl(this.Page);
            #line default
            #line hidden
            #line 1 "ReportJoinsGridCtrl.ascx"
            // Set only after InitializeAsUserControl, so the ID is applied to a control that is
            // already tied to the page. Script or styles that find the grid by this ID depend on
            // it staying "JoinsGrid".
            __ctrl.ID = "JoinsGrid";
            #line default
            #line hidden
            #line 1 "ReportJoinsGridCtrl.ascx"
            // The row height for this grid is 60. It is much taller than the 17 used by the
            // categories and linked-fields grids, because each row here shows more.
            __ctrl.DefaultRowHeight = 60;
            #line default
            #line hidden
            #line 1 "ReportJoinsGridCtrl.ascx"
            // Turns off cell selection, so rows in the joins grid cannot be chosen cell by cell.
            __ctrl.CellSelectable = false;
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.reportjoinsgridctrl_ascx __ctrl) {
            #line 1 "ReportJoinsGridCtrl.ascx"
            // With view state off, nothing in this control is carried across postbacks. Every
            // property the code-behind sets must be set again on each request.
            __ctrl.EnableViewState = false;
            #line default
            #line hidden
            global::ASP.gridctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlJoinsGrid();
            // Children are added through IParserAccessor in template order. The order of
            // AddParsedSubObject calls is the order the controls render in.
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            // The literal keeps the template's trailing line break in the output. Removing it
            // changes only whitespace in the rendered HTML.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
