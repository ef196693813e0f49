/*
 * Gives the composite report filter prompt edit user control its app-relative path and an empty
 * child tree, so everything it shows comes from the inherited CompositeReportFilterPromptEditCtrl.
 */
namespace ASP {
    using WebReports.UI.Controls;

    
    public class compositereportfilterprompteditctrl_ascx : WebReports.UI.Controls.CompositeReportFilterPromptEditCtrl {
        
        private static bool @__initialized;
        
        public compositereportfilterprompteditctrl_ascx() {
            this.AppRelativeVirtualPath = "~/CompositeReportFilterPromptEditCtrl.ascx";
            if ((compositereportfilterprompteditctrl_ascx.@__initialized == false)) {
                compositereportfilterprompteditctrl_ascx.@__initialized = true;
            }
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Casts the current HttpApplication to global_asax; any other application type throws
        /// InvalidCastException.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Adds no children and, unlike the sibling controls, leaves EnableViewState at its
        /// default.
        /// </summary>
        private void __BuildControlTree(compositereportfilterprompteditctrl_ascx @__ctrl) {
        }
        
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            __BuildControlTree(this);
        }
    }
}
#pragma warning restore 1591
