/*
 * Builds the fixed content of a user control that extends AdminBulkMetaDataCtrl: one div with ID
 * AdminMasterInner and class wrAdminDiscoveryMainContainer, followed by a line break.
 * FrameworkInitialize runs the base setup and then __BuildControlTree. That method calls the div
 * builder and appends the result to this control's child list, so the div exists before any later
 * lifecycle stage of the base class touches it.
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
    using WebReports.UI.Controls;
    
    public class adminbulkmetadatactrl_ascx : AdminBulkMetaDataCtrl {

        private static bool __initialized;

        [System.Diagnostics.DebuggerNonUserCode()]
        public adminbulkmetadatactrl_ascx() {
            // The app-relative path of the markup file. The control's template source directory
            // derives from it, and so does the resolution of any relative URL inside the control.
            this.AppRelativeVirtualPath = "~/AdminBulkMetaDataCtrl.ascx";
            if ((global::ASP.adminbulkmetadatactrl_ascx.__initialized == false)) {
                global::ASP.adminbulkmetadatactrl_ascx.__initialized = true;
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

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminMasterInner() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Stores the div in the inherited field so base class code can reach it directly. The
            // div starts out empty apart from a single line break.
            this.AdminMasterInner = @__ctrl;
            @__ctrl.ID = "AdminMasterInner";
            @__ctrl.Attributes["class"] = "wrAdminDiscoveryMainContainer";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.adminbulkmetadatactrl_ascx __ctrl) {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlAdminMasterInner();
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // Base setup must run first. The children are then added in document order, which is
            // also the order they render in.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
