/*
 * Builds the dashboard visualization options dialog: a main div holding a two-tab control, where
 * the first tab shows report filters and the second holds a name box and a reload-interval number
 * editor. FrameworkInitialize runs the tree builder, which calls the other builders depth-first.
 * Each builder creates its element, stores it in an inherited field where one exists, sets IDs and
 * attributes, and appends children in markup order between whitespace literals. The two TabItem
 * builders keep no field, so those tabs are reachable only through the tab control. View state is
 * off for the whole dialog.
 */
namespace ASP {
    public class dashboardvisualizationoptionsdialog_ascx : WebReports.UI.Controls.DashboardVisualizationOptionsDialog {
        
        /// <summary>
        /// Set to true by the first constructor call and shared by all instances in the application
        /// domain.
        /// </summary>
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public dashboardvisualizationoptionsdialog_ascx() {
            this.AppRelativeVirtualPath = "~/DashboardVisualizationOptionsDialog.ascx";
            if ((global::ASP.dashboardvisualizationoptionsdialog_ascx.@__initialized == false)) {
                global::ASP.dashboardvisualizationoptionsdialog_ascx.@__initialized = true;
            }
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Casts the running HttpApplication to global_asax; any other application type makes this
        /// throw InvalidCastException.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.reportfiltersstandardtabctrl_ascx @__BuildControlReportFiltersStandardTabCtrl() {
            global::ASP.reportfiltersstandardtabctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.reportfiltersstandardtabctrl_ascx();
            this.ReportFiltersStandardTabCtrl = @__ctrl;
            // Ties the nested filters control to this control's Page and starts its own
            // initialization before its ID is set.
            @__ctrl.InitializeAsUserControl(Page);
            @__ctrl.ID = "ReportFiltersStandardTabCtrl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDashboardVisualizationOptionsFiltersNoColumnsDefined() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardVisualizationOptionsFiltersNoColumnsDefined = @__ctrl;
            @__ctrl.ID = "DashboardVisualizationOptionsFiltersNoColumnsDefined";
            @__ctrl.Attributes["class"] = "wrDialogFormInstructions";
            // No child content is added, so this div renders empty unless other code fills it.
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDashboardVisualizationOptionsFiltersContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardVisualizationOptionsFiltersContainer = @__ctrl;
            @__ctrl.ID = "DashboardVisualizationOptionsFiltersContainer";
            @__ctrl.Attributes["class"] = "wrDashboardReportOptionsTabContainer";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // Whitespace literals around the nested control keep the markup's line breaks and
            // indentation; they render no visible content.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::ASP.reportfiltersstandardtabctrl_ascx @__ctrl1 = this.__BuildControlReportFiltersStandardTabCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                "));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlDashboardVisualizationOptionsFiltersNoColumnsDefined();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private WebReports.UI.Controls.TabItem @__BuildControl__control2() {
            WebReports.UI.Controls.TabItem @__ctrl;
            // Unlike the builders for named parts, this one stores its item in no field, so the
            // tab is reachable only through the tab control it is handed to.
            @__ctrl = new WebReports.UI.Controls.TabItem("TabItem");
            @__ctrl.ID = "DashboardReportOptionsFiltersTab";
            // Key and Name hold different strings, filters and Filters, so code that matches tabs
            // must use the property it was written against.
            @__ctrl.Key = "filters";
            @__ctrl.Name = "Filters";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "DashboardReportOptionsFiltersTab");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The literal inserts a hidden var element carrying a data-helpkey attribute ahead of
            // the filters container; it is plain markup with no server-side object.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t<var style=\"display:none\" data-helpkey=\"tabDashboardReportOptionsFilterPrompts\"></var>\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlDashboardVisualizationOptionsFiltersContainer();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDashboardVisualizationOptionsNameLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardVisualizationOptionsNameLbl = @__ctrl;
            @__ctrl.ID = "DashboardVisualizationOptionsNameLbl";
            @__ctrl.Attributes["class"] = "wrLabel1";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Name"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDashboardReportOptionsReloadIntervalLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardReportOptionsReloadIntervalLbl = @__ctrl;
            @__ctrl.ID = "DashboardReportOptionsReloadIntervalLbl";
            @__ctrl.Attributes["class"] = "wrLabel1";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The label states that 0 means never reload; the editor's minimum of 0 set below
            // keeps that value within range.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Reload Interval (0 means \"never reload\")"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.numericeditctrl_ascx @__BuildControlReloadIntervalCtrl() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            this.ReloadIntervalCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(Page);
            @__ctrl.ID = "ReloadIntervalCtrl";
            @__ctrl.Is10Pt = true;
            @__ctrl.Width = new System.Web.UI.WebControls.Unit(50D, System.Web.UI.WebControls.UnitType.Pixel);
            // BlankWhenZero is false, so the editor is not told to blank out zero, the value the
            // label gives a meaning.
            @__ctrl.BlankWhenZero = false;
            // new decimal(int[]) reads the array as the low, middle and high 32-bit words plus a
            // flags word; {3600,0,0,0} is therefore 3600 with scale 0 and positive sign, so the
            // editor's upper bound is 3600.
            int[] __tmp = new int[] {
                    3600,
                    0,
                    0,
                    0};
            @__ctrl.MaxValue = new decimal(__tmp);
            // The all-zero array builds decimal 0 the same way, so the editor's bounds are 0 and
            // 3600.
            __tmp = new int[] {
                    0,
                    0,
                    0,
                    0};
            @__ctrl.MinValue = new decimal(__tmp);
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private WebReports.UI.Controls.TabItem @__BuildControl__control3() {
            WebReports.UI.Controls.TabItem @__ctrl;
            @__ctrl = new WebReports.UI.Controls.TabItem("TabItem");
            @__ctrl.ID = "DashboardReportOptionsOptionsTab";
            @__ctrl.Key = "options";
            @__ctrl.Name = "Options";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "DashboardReportOptionsOptionsTab");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // This literal opens a div wrapper that the literal after the reload editor closes;
            // the label, name input, second label and editor added in between therefore render
            // inside it.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t<var style=\"display:none\" data-helpkey=\"tabDashboardReportOptionsOptions\"></var>\r\n            <div class=\"wrDashboardReportOptionsTabContainer\">\r\n\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlDashboardVisualizationOptionsNameLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            // The name input is plain HTML, not a server control, so no field refers to it;
            // lacking a name attribute, it is also left out of a standard form post.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t<input id=\"DashboardVisualizationOptionsName\" />\r\n\r\n\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t\r\n\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlDashboardReportOptionsReloadIntervalLbl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::ASP.numericeditctrl_ascx @__ctrl3 = this.__BuildControlReloadIntervalCtrl();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.tabctrl_ascx @__BuildControlVisualizationOptionsTabCtrl() {
            global::ASP.tabctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.tabctrl_ascx();
            this.VisualizationOptionsTabCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(Page);
            @__ctrl.ID = "VisualizationOptionsTabCtrl";
            // TabItem is assigned twice, filters first and options second; both items go through
            // the same setter, and this order is the order the tab control receives them.
            WebReports.UI.Controls.TabItem @__ctrl1 = this.__BuildControl__control2();
            @__ctrl.TabItem = @__ctrl1;
            WebReports.UI.Controls.TabItem @__ctrl2 = this.__BuildControl__control3();
            @__ctrl.TabItem = @__ctrl2;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            @__ctrl.Attributes["class"] = "wrDialogMainDiv wrDialogForm";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            global::ASP.tabctrl_ascx @__ctrl1 = this.__BuildControlVisualizationOptionsTabCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.dashboardvisualizationoptionsdialog_ascx @__ctrl) {
            // View state is off for the dialog and, by inheritance, for the controls under it, so
            // each request rebuilds their settings from this code.
            @__ctrl.EnableViewState = false;
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // The base call comes first, then the tree is built, so inherited fields such as
            // MainDiv and ReloadIntervalCtrl are usable only after this returns.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
