/*
 * Builds the simple filters control: one main div that wraps a padding div around a nested
 * standard-filters tab control. FrameworkInitialize runs the tree builder, which creates the
 * nested control, stores it and the main div in inherited fields, and appends them in markup
 * order. View state is turned off for the whole tree.
 */
namespace ASP {
    public class simplefiltersctrl_ascx : WebReports.UI.Controls.SimpleFiltersCtrl {
        
        /// <summary>
        /// Set to true by the first constructor call and shared by all instances in the application
        /// domain.
        /// </summary>
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public simplefiltersctrl_ascx() {
            this.AppRelativeVirtualPath = "~/SimpleFiltersCtrl.ascx";
            if ((global::ASP.simplefiltersctrl_ascx.@__initialized == false)) {
                global::ASP.simplefiltersctrl_ascx.@__initialized = true;
            }
        }
        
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
        private global::ASP.reportfiltersstandardtabctrl_ascx @__BuildControlReportFiltersStandardTabCtrl() {
            global::ASP.reportfiltersstandardtabctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.reportfiltersstandardtabctrl_ascx();
            this.ReportFiltersStandardTabCtrl = @__ctrl;
            // Ties the nested standard-filters control to this control's Page and starts its own
            // initialization before its ID is set.
            @__ctrl.InitializeAsUserControl(Page);
            @__ctrl.ID = "ReportFiltersStandardTabCtrl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The literal opens a padding div that the literal after the nested control closes, so
            // the filters control renders inside it.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrSimpleDesignerPaddingDiv\">\r\n\t\t"));
            global::ASP.reportfiltersstandardtabctrl_ascx @__ctrl1 = this.__BuildControlReportFiltersStandardTabCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.simplefiltersctrl_ascx @__ctrl) {
            // View state is off here and for all children, so server-side settings hold for one
            // request only.
            @__ctrl.EnableViewState = false;
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // Base initialization runs first; the tree build afterwards fills MainDiv and
            // ReportFiltersStandardTabCtrl.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
