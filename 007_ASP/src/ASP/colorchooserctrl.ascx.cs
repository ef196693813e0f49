/*
 * Binds the color chooser control to its markup path and leaves its control tree empty. Whatever
 * it outputs is therefore produced by the base ColorChooserCtrl class rather than by child
 * controls added here.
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
    
    
    public class colorchooserctrl_ascx : WebReports.UI.Controls.ColorChooserCtrl {
        
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public colorchooserctrl_ascx() {
            base.AppRelativeVirtualPath = "~/ColorChooserCtrl.ascx";
            if ((colorchooserctrl_ascx.@__initialized == false)) {
                colorchooserctrl_ascx.@__initialized = true;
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

        /// <summary>
        /// Adds no children and changes no settings, so view state keeps its inherited value.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void @__BuildControlTree(colorchooserctrl_ascx @__ctrl) {
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // Runs after the base setup; because the tree builder is empty, this call leaves the
            // control unchanged.
            this.@__BuildControlTree(this);
        }
    }
}
