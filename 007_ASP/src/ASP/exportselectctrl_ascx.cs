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
    /// Binds ExportSelectCtrl.ascx to ExportSelectCtrl. The tree holds a popup menu control
    /// followed by an empty container div. That div is given content elsewhere.
    /// </summary>
    public class exportselectctrl_ascx : WebReports.UI.Controls.ExportSelectCtrl {
        
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public exportselectctrl_ascx() {
            // Relative paths in the template resolve against this path, so it must be set before
            // the tree is built.
            this.AppRelativeVirtualPath = "~/ExportSelectCtrl.ascx";
            if ((global::ASP.exportselectctrl_ascx.__initialized == false)) {
                global::ASP.exportselectctrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// Hard cast. It throws if Context.Profile is not a DefaultProfile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Hard cast. It throws if the application instance is not of the global_asax type.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private popupmenuctrl_ascx __BuildControlPopupMenuCtrl() {
            global::ASP.popupmenuctrl_ascx __ctrl;
            #line 1 "ExportSelectCtrl.ascx"
            __ctrl = new global::ASP.popupmenuctrl_ascx();
            #line default
            #line hidden
            #line 1 "ExportSelectCtrl.ascx"
            this.PopupMenuCtrl = __ctrl;
            #line default
            #line hidden
            #line 1 "ExportSelectCtrl.ascx"
            ((System.Web.UI.UserControl)(__ctrl)).InitializeAsUserControl(this.Page);
            #line default
            #line hidden
            #line 1 "ExportSelectCtrl.ascx"
            __ctrl.ID = "PopupMenuCtrl";
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExportSelectCtrlContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 5 "ExportSelectCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            #line default
            #line hidden
            #line 5 "ExportSelectCtrl.ascx"
            this.ExportSelectCtrlContainer = __ctrl;
            #line default
            #line hidden
            #line 5 "ExportSelectCtrl.ascx"
            __ctrl.ID = "ExportSelectCtrlContainer";
            #line default
            #line hidden
            #line 5 "ExportSelectCtrl.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrExportSelectContainer");
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.exportselectctrl_ascx __ctrl) {
            #line 1 "ExportSelectCtrl.ascx"
            // View state is off, so the menu and container are rebuilt fresh on every request.
            __ctrl.EnableViewState = false;
            #line default
            #line hidden
            global::ASP.popupmenuctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlPopupMenuCtrl();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            // The menu is added before the container, so it renders ahead of the container in the
            // page.
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlExportSelectCtrlContainer();
            __parser.AddParsedSubObject(__ctrl2);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
