/*
 * Builds the report filters dialog: a hidden var marker followed by a main div that holds a
 * three-tab control for standard, top/bottom and group min/max filters, with each tab holding its
 * own nested user control. FrameworkInitialize runs the tree builder, which adds the marker first
 * and the main div second, so the marker always precedes the dialog body in the output. Each
 * builder stores its element in an inherited field before setting ID and attributes. Once
 * FrameworkInitialize returns, base-class code finds dialogFilters, MainDiv, ReportFiltersTabCtrl
 * and the three tab controls filled in.
 */
namespace ASP {
    public class reportfiltersdialog_ascx : WebReports.UI.Controls.ReportFiltersDialog {
        
        /// <summary>
        /// Set to true by the first constructor call and shared by all instances in the application
        /// domain.
        /// </summary>
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public reportfiltersdialog_ascx() {
            this.AppRelativeVirtualPath = "~/ReportFiltersDialog.ascx";
            if ((global::ASP.reportfiltersdialog_ascx.@__initialized == false)) {
                global::ASP.reportfiltersdialog_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Casts the request's profile to DefaultProfile; another configured profile type makes
        /// this throw InvalidCastException, and it needs a live Context.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControldialogFilters() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // A var element rather than a div: it is hidden with display:none, and its only
            // content is the text dialogFilters, which matches its ID.
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("var");
            this.dialogFilters = @__ctrl;
            @__ctrl.ID = "dialogFilters";
            @__ctrl.Attributes["style"] = "display:none";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("dialogFilters"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.reportfiltersstandardtabctrl_ascx @__BuildControlReportFiltersStandardTabCtrl() {
            global::ASP.reportfiltersstandardtabctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.reportfiltersstandardtabctrl_ascx();
            this.ReportFiltersStandardTabCtrl = @__ctrl;
            // Links the nested standard-filters control to this Page and starts its own
            // initialization; the other two tab controls follow the same pattern.
            @__ctrl.InitializeAsUserControl(Page);
            @__ctrl.ID = "ReportFiltersStandardTabCtrl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private WebReports.UI.Controls.TabItem @__BuildControl__control2() {
            WebReports.UI.Controls.TabItem @__ctrl;
            @__ctrl = new WebReports.UI.Controls.TabItem("TabItem");
            @__ctrl.ID = "ReportFiltersStandard";
            @__ctrl.Key = "standardTab";
            @__ctrl.Name = "Standard";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "ReportFiltersStandardTabLbl");
            // Only this tab sets Selected to true; the top/bottom and group tabs leave it at
            // whatever TabItem defaults to.
            @__ctrl.Selected = true;
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::ASP.reportfiltersstandardtabctrl_ascx @__ctrl1 = this.__BuildControlReportFiltersStandardTabCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.reportfilterstopntabctrl_ascx @__BuildControlReportFiltersTopnTabCtrl() {
            global::ASP.reportfilterstopntabctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.reportfilterstopntabctrl_ascx();
            this.ReportFiltersTopnTabCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(Page);
            // This control's ID differs from its tab item's ID, ReportFiltersTopn, so a lookup by
            // ID must use the right one.
            @__ctrl.ID = "ReportFiltersTopnTabCtrl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private WebReports.UI.Controls.TabItem @__BuildControl__control3() {
            WebReports.UI.Controls.TabItem @__ctrl;
            @__ctrl = new WebReports.UI.Controls.TabItem("TabItem");
            @__ctrl.ID = "ReportFiltersTopn";
            @__ctrl.Key = "topnTab";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "ReportFiltersTopnTabLbl");
            @__ctrl.Name = "Top/Bottom";
            // Only the top/bottom tab sets a ContentCssClass of its own; the standard and group
            // tabs do not.
            @__ctrl.ContentCssClass = "wrReportFiltersTopNInput";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::ASP.reportfilterstopntabctrl_ascx @__ctrl1 = this.__BuildControlReportFiltersTopnTabCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.reportfiltersgrouptabctrl_ascx @__BuildControlReportFiltersGroupTabCtrl() {
            global::ASP.reportfiltersgrouptabctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.reportfiltersgrouptabctrl_ascx();
            this.ReportFiltersGroupTabCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(Page);
            @__ctrl.ID = "ReportFiltersGroupTabCtrl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private WebReports.UI.Controls.TabItem @__BuildControl__control4() {
            WebReports.UI.Controls.TabItem @__ctrl;
            @__ctrl = new WebReports.UI.Controls.TabItem("TabItem");
            @__ctrl.ID = "ReportFiltersGroup";
            @__ctrl.Key = "groupTab";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "ReportFiltersGroupTabLbl");
            @__ctrl.Name = "Group Min/Max";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::ASP.reportfiltersgrouptabctrl_ascx @__ctrl1 = this.__BuildControlReportFiltersGroupTabCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.tabctrl_ascx @__BuildControlReportFiltersTabCtrl() {
            global::ASP.tabctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.tabctrl_ascx();
            this.ReportFiltersTabCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(Page);
            @__ctrl.ID = "ReportFiltersTabCtrl";
            // IsWizard and the two CSS classes are set before the tabs are passed in, so the tab
            // control already has them when it receives each TabItem.
            @__ctrl.IsWizard = false;
            @__ctrl.CssClass = "wrReportFiltersDialogTabContainer";
            @__ctrl.ContentCssClass = "wrTabInnerContent2";
            // Tabs are passed in the order standard, top/bottom, group; each goes through the same
            // TabItem setter, so this sequence is the order the tab control receives them.
            WebReports.UI.Controls.TabItem @__ctrl1 = this.__BuildControl__control2();
            @__ctrl.TabItem = @__ctrl1;
            WebReports.UI.Controls.TabItem @__ctrl2 = this.__BuildControl__control3();
            @__ctrl.TabItem = @__ctrl2;
            WebReports.UI.Controls.TabItem @__ctrl3 = this.__BuildControl__control4();
            @__ctrl.TabItem = @__ctrl3;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            @__ctrl.Attributes["class"] = "wrDialogMainDiv";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            global::ASP.tabctrl_ascx @__ctrl1 = this.__BuildControlReportFiltersTabCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.reportfiltersdialog_ascx @__ctrl) {
            // View state is off for the dialog and its children, so each request rebuilds their
            // settings from this code.
            @__ctrl.EnableViewState = false;
            // The hidden marker is added before MainDiv with a newline literal between them, so it
            // always comes first in the dialog's output.
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControldialogFilters();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlMainDiv();
            @__parser.AddParsedSubObject(@__ctrl2);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // The base call runs before the tree is built, so dialogFilters, MainDiv and the tab
            // fields are set only after this method returns.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
