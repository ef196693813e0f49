/*
 * Builds the content of a user control derived from AdminEtlReportsCtrl: a wrDialogMainDiv div
 * that wraps a nested reports user control inside a wrFullWidth wrRoleFolderReportsCtrl div.
 * FrameworkInitialize calls __BuildControlTree, which turns off view state for this control and
 * builds MainDiv through __BuildControlMainDiv. That method in turn builds the nested ReportsCtrl.
 * Each built control is stored in an inherited field before it is appended. Literal markup strings
 * supply the wrapper div's opening and closing tags around the nested control.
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
    
    public class adminetlreportsctrl_ascx : AdminEtlReportsCtrl {

        private static bool __initialized;

        [System.Diagnostics.DebuggerNonUserCode()]
        public adminetlreportsctrl_ascx() {
            this.AppRelativeVirtualPath = "~/AdminEtlReportsCtrl.ascx";
            if ((global::ASP.adminetlreportsctrl_ascx.__initialized == false)) {
                global::ASP.adminetlreportsctrl_ascx.__initialized = true;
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
        private global::ASP.reportsctrl_ascx __BuildControlReportsCtrl() {
            global::ASP.reportsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.reportsctrl_ascx();
            this.ReportsCtrl = @__ctrl;
            // InitializeAsUserControl binds the nested control to this page and builds its own
            // tree. It must run before the control is used, because the control is created with
            // new rather than loaded from markup.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportsCtrl";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            @__ctrl.Attributes["class"] = "wrDialogMainDiv";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // This opening tag must stay paired with the closing tag in the literal after
            // ReportsCtrl. Literal text is written out verbatim, with no check on its structure.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    <div class=\"wrFullWidth wrRoleFolderReportsCtrl\">\r\n        "));
            global::ASP.reportsctrl_ascx __ctrl1 = this.__BuildControlReportsCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    </div>\r\n"));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.adminetlreportsctrl_ascx __ctrl) {
            // With view state off for this control, and through it for all its children, nothing
            // they hold is carried across postbacks.
            __ctrl.EnableViewState = false;
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlMainDiv();
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n"));
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
