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
    /// Binds ReportCategoriesGridCtrl.ascx to ReportCategoriesGridCtrl. It builds a single grid
    /// with a row height of 17.
    /// </summary>
    public class reportcategoriesgridctrl_ascx : WebReports.UI.Controls.ReportCategoriesGridCtrl {
        
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public reportcategoriesgridctrl_ascx() {
            // Must be set before the tree is built so that relative paths in the template resolve.
            this.AppRelativeVirtualPath = "~/ReportCategoriesGridCtrl.ascx";
            if ((global::ASP.reportcategoriesgridctrl_ascx.__initialized == false)) {
                global::ASP.reportcategoriesgridctrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// Hard cast. It throws if the profile is not a DefaultProfile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Hard cast. It throws if the application instance is not global_asax.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private gridctrl_ascx __BuildControlCategoriesGrid() {
            global::ASP.gridctrl_ascx __ctrl;
            #line 1 "ReportCategoriesGridCtrl.ascx"
            __ctrl = new global::ASP.gridctrl_ascx();
            #line default
            #line hidden
            #line 1 "ReportCategoriesGridCtrl.ascx"
            this.CategoriesGrid = __ctrl;
            #line default
            #line hidden
            #line 1 "ReportCategoriesGridCtrl.ascx"
            ((System.Web.UI.UserControl)(__ctrl)).InitializeAsUserControl(this.Page);
            #line default
            #line hidden
            #line 1 "ReportCategoriesGridCtrl.ascx"
            __ctrl.ID = "CategoriesGrid";
            #line default
            #line hidden
            #line 1 "ReportCategoriesGridCtrl.ascx"
            // A row height of 17 gives single-line rows. The linked-fields grid uses the same
            // value.
            __ctrl.DefaultRowHeight = 17;
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.reportcategoriesgridctrl_ascx __ctrl) {
            #line 1 "ReportCategoriesGridCtrl.ascx"
            // View state is off, so the grid is rebuilt on each request.
            __ctrl.EnableViewState = false;
            #line default
            #line hidden
            global::ASP.gridctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlCategoriesGrid();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
