/*
 * Builds the fixed server-side markup of the composite-report filter prompt control and stores its
 * parts in fields inherited from WebReports.UI.Controls.CompositeReportFilterPromptsCtrl.
 * FrameworkInitialize calls the tree builder, which nests a grid control and a hidden no-filters
 * panel under one main div. Each builder creates its element, assigns the matching inherited
 * field, sets ID and attributes, then appends children in markup order. Because the fields are
 * assigned while the builders run, base-class code can use ReportFiltersGrid, NoFiltersContainer
 * and MainDiv only after FrameworkInitialize has run.
 */
namespace ASP {
    public class compositereportfilterpromptsctrl_ascx : WebReports.UI.Controls.CompositeReportFilterPromptsCtrl {
        
        /// <summary>
        /// Set to true by the first constructor call and shared by all instances in the application
        /// domain.
        /// </summary>
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public compositereportfilterpromptsctrl_ascx() {
            this.AppRelativeVirtualPath = "~/CompositeReportFilterPromptsCtrl.ascx";
            if ((global::ASP.compositereportfilterpromptsctrl_ascx.@__initialized == false)) {
                global::ASP.compositereportfilterpromptsctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Casts the current request's profile to DefaultProfile; any other configured profile type
        /// makes this throw InvalidCastException, and it needs a live Context.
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
        private global::ASP.gridctrl_ascx @__BuildControlReportFiltersGrid() {
            global::ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gridctrl_ascx();
            this.ReportFiltersGrid = @__ctrl;
            // Links the nested grid to this control's Page and starts the grid's own
            // initialization before its ID and CellSelectable are set.
            @__ctrl.InitializeAsUserControl(Page);
            @__ctrl.ID = "ReportFiltersGrid";
            @__ctrl.CellSelectable = false;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlCompositeReportOptionsNoFiltersLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CompositeReportOptionsNoFiltersLbl = @__ctrl;
            @__ctrl.ID = "CompositeReportOptionsNoFiltersLbl";
            @__ctrl.Attributes["class"] = "wrDialogFormInstructions";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("There are no promptable filters defined for this report."));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlNoFiltersContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.NoFiltersContainer = @__ctrl;
            @__ctrl.ID = "NoFiltersContainer";
            // display:none makes the panel start hidden in the rendered HTML, so its message shows
            // only if something later changes this style.
            @__ctrl.Attributes["style"] = "display:none;";
            @__ctrl.Attributes["class"] = "wrCompositeFilterParameterNoneContainer";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The whitespace literals around the label keep the markup's line breaks and tabs;
            // they add text nodes but no visible content.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlCompositeReportOptionsNoFiltersLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            // The grid is appended before the no-filters panel, so the panel always renders after
            // the grid inside MainDiv.
            global::ASP.gridctrl_ascx @__ctrl1 = this.__BuildControlReportFiltersGrid();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlNoFiltersContainer();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.compositereportfilterpromptsctrl_ascx @__ctrl) {
            // Disabling view state here also stops the child controls from saving it, so values
            // set on the server last only for the current request.
            @__ctrl.EnableViewState = false;
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // The base call runs first and the tree is built afterwards, so the inherited fields
            // are filled only once this method has run.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
