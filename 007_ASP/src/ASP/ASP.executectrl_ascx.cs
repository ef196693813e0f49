/*
 * Sets up a user control whose markup only turns off view state and adds no child controls:
 * FrameworkInitialize runs base setup, then __BuildControlTree, which sets EnableViewState to
 * false on the control itself.
 */
namespace ASP {
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Web.Profile;
    using System.Web.Configuration;
    
    
    public class executectrl_ascx : WebReports.UI.Controls.ExecuteCtrl {
        
        /// <summary>
        /// Set on the first construction and not read anywhere else in this class.
        /// </summary>
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public executectrl_ascx() {
            this.AppRelativeVirtualPath = "~/ExecuteCtrl.ascx";
            if ((ASP.executectrl_ascx.__initialized == false)) {
                ASP.executectrl_ascx.__initialized = true;
            }
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(((System.Web.HttpContext)(this.Context)).Profile));
            }
        }
        
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(((System.Web.HttpContext)(this.Context)).ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(executectrl_ascx __ctrl) {
            
            #line 1 "~\ExecuteCtrl.ascx"
            // With view state off, values this control or its children change at run time are not
            // kept across postbacks and must be set again on each request.
            __ctrl.EnableViewState = false;
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // Base setup runs before view state is disabled.
            this.__BuildControlTree(this);
        }
    }
}
