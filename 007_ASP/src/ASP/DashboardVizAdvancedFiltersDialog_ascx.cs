/*
 * Builds a dialog body for a control derived from DashboardVizAdvancedFiltersDialog: a MainDiv
 * holding a hidden help marker and a tab container that wraps the standard report filters control.
 * The building is nested. __BuildControlTree calls __BuildControlMainDiv, which calls the
 * container builder, which in turn calls the filters builder. As a result, the innermost control
 * exists and is stored in its inherited field before its parents are assembled. View state is
 * switched off for this control before anything is added.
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
    
    public class dashboardvizadvancedfiltersdialog_ascx : DashboardVizAdvancedFiltersDialog {

        private static bool __initialized;

        [System.Diagnostics.DebuggerNonUserCode()]
        public dashboardvizadvancedfiltersdialog_ascx() {
            this.AppRelativeVirtualPath = "~/DashboardVizAdvancedFiltersDialog.ascx";
            if ((global::ASP.dashboardvizadvancedfiltersdialog_ascx.__initialized == false)) {
                global::ASP.dashboardvizadvancedfiltersdialog_ascx.__initialized = true;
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
        private global::ASP.reportfiltersstandardtabctrl_ascx __BuildControlReportFiltersStandardTabCtrl() {
            global::ASP.reportfiltersstandardtabctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.reportfiltersstandardtabctrl_ascx();
            this.ReportFiltersStandardTabCtrl = @__ctrl;
            // Initializing against this page builds the filters control's own tree, so its
            // contents exist once this call returns.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportFiltersStandardTabCtrl";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardVisualizationOptionsFiltersContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardVisualizationOptionsFiltersContainer = @__ctrl;
            @__ctrl.ID = "DashboardVisualizationOptionsFiltersContainer";
            // The container reuses the wrDashboardReportOptionsTabContainer class, so style rules
            // written for that class apply to it as well.
            @__ctrl.Attributes["class"] = "wrDashboardReportOptionsTabContainer";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            global::ASP.reportfiltersstandardtabctrl_ascx __ctrl1 = this.__BuildControlReportFiltersStandardTabCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            // Three classes: the shared dialog and form classes, plus one unique to this dialog
            // that lets styles target it alone.
            @__ctrl.Attributes["class"] = "wrDialogMainDiv wrDialogForm wrDashboardVizAdvancedFiltersDialog";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // A hidden var element carries the help key tabDashboardReportOptionsFilterPrompts. It
            // has no ID and is not a server control, so it can be found only by its data-helpkey
            // attribute.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<var style=\"display:none\" data-helpkey=\"tabDashboardReportOptionsFilterPrompt" +
                    "s\"></var>\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlDashboardVisualizationOptionsFiltersContainer();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.dashboardvizadvancedfiltersdialog_ascx __ctrl) {
            // View state is disabled before any child is added. This also covers the nested
            // filters control, whose state is then not carried across postbacks.
            __ctrl.EnableViewState = false;
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlMainDiv();
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            // No literal follows MainDiv, so the output ends exactly at the div's closing tag.
            __parser.AddParsedSubObject(__ctrl1);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // Base setup runs first. After this call, MainDiv, the container and the filters
            // control are all reachable through their fields.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
