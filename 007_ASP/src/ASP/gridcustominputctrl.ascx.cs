/*
 * Binds the grid custom input control to its markup path and gives it no child controls of its
 * own. The only setting its tree builder makes is to switch view state off, so anything the
 * control outputs comes from the base GridCustomInputCtrl class.
 */
namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    
    
    public class gridcustominputctrl_ascx : WebReports.UI.Controls.GridCustomInputCtrl {
        
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public gridcustominputctrl_ascx() {
            base.AppRelativeVirtualPath = "~/GridCustomInputCtrl.ascx";
            if ((gridcustominputctrl_ascx.@__initialized == false)) {
                gridcustominputctrl_ascx.@__initialized = true;
            }
        }

        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private void @__BuildControlTree(gridcustominputctrl_ascx @__ctrl) {
            // With view state off, nothing this control or any child added later stores in view
            // state is saved for a postback.
            @__ctrl.EnableViewState = false;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
