/*
 * Builds a report selection dialog for a control derived from SelectReportDialog: a
 * wrSelectReportDialog div, written as literal text, wrapping one nested reports control.
 * FrameworkInitialize calls __BuildControlTree. That method turns off view state and appends three
 * things in order: the opening literal, the nested control and the closing literal.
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
    
    public class selectreportdialog_ascx : SelectReportDialog {

        private static bool __initialized;

        [System.Diagnostics.DebuggerNonUserCode()]
        public selectreportdialog_ascx() {
            this.AppRelativeVirtualPath = "~/SelectReportDialog.ascx";
            if ((global::ASP.selectreportdialog_ascx.__initialized == false)) {
                global::ASP.selectreportdialog_ascx.__initialized = true;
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
        private global::ASP.reportsctrl_ascx __BuildControlReportInfoCtrl() {
            global::ASP.reportsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.reportsctrl_ascx();
            // The nested control is stored in the inherited field ReportInfoCtrl and then bound to
            // the page, which builds its own tree before its ID is assigned.
            this.ReportInfoCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportInfoCtrl";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.selectreportdialog_ascx __ctrl) {
            // The state of this control and of the nested reports control is not kept across
            // postbacks.
            __ctrl.EnableViewState = false;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            // The wrapper div has no ID and is not a server control, so only its class identifies
            // it. Its closing tag comes in the literal after the nested control.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div class=\"wrSelectReportDialog\">\r\n\t"));
            global::ASP.reportsctrl_ascx __ctrl1 = this.__BuildControlReportInfoCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>"));
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
