/*
 * Assembles the chained-report info user control as a MainDiv holding a splitter, whose two panes
 * hold a report name control and a report description control. FrameworkInitialize calls
 * __BuildControlTree, which turns off view state, builds MainDiv and appends it. MainDiv's builder
 * calls the splitter builder, which calls one pane builder per pane. Each pane builder calls the
 * builder for its nested user control. Each named child is stored in the inherited member of the
 * same name as it is created, so the base class works on the same instances that end up in the
 * tree.
 */
namespace ASP {
    using WebReports.UI.Controls;


    
    public class chainedinfoctrl_ascx : WebReports.UI.Controls.ChainedInfoCtrl {
        
        private static bool @__initialized;
        
        public chainedinfoctrl_ascx() {
            this.AppRelativeVirtualPath = "~/ChainedInfoCtrl.ascx";
            if ((chainedinfoctrl_ascx.@__initialized == false)) {
                chainedinfoctrl_ascx.@__initialized = true;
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
        
        private reportnamectrl_ascx __BuildControlReportNameCtrl() {
            reportnamectrl_ascx @__ctrl;
            @__ctrl = new reportnamectrl_ascx();

            this.ReportNameCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportNameCtrl";
            
            return @__ctrl;
        }
        
        /// <summary>
        /// Top pane, which wraps ReportNameCtrl between whitespace literals and carries the
        /// top-container CSS classes.
        /// </summary>
        private WebReports.UI.Controls.SplitterPane __BuildControl__control2() {
            WebReports.UI.Controls.SplitterPane @__ctrl;
            // Unlike the named children, panes are not stored in any member, so they are reachable
            // only through the splitter.
            @__ctrl = new WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            
            @__ctrl.CssClass = "wrChainedDesignTopContainer wrChainedInfoTopContainer";
            
            
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
			"));
            
            reportnamectrl_ascx @__ctrl1 = __BuildControlReportNameCtrl();

            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
		"));
            
            return @__ctrl;
        }
        
        private reportdescriptionctrl_ascx __BuildControlReportDescriptionCtrl() {
            reportdescriptionctrl_ascx @__ctrl;
            @__ctrl = new reportdescriptionctrl_ascx();

            this.ReportDescriptionCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportDescriptionCtrl";
            
            return @__ctrl;
        }
        
        /// <summary>
        /// Bottom pane, with the same shape as the top one but holding ReportDescriptionCtrl.
        /// </summary>
        private WebReports.UI.Controls.SplitterPane __BuildControl__control3() {
            WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            
            @__ctrl.CssClass = "wrChainedDesignBottomContainer";
            
            
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
			"));
            
            reportdescriptionctrl_ascx @__ctrl1 = __BuildControlReportDescriptionCtrl();

            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
		"));
            
            return @__ctrl;
        }
        
        private splitterctrl_ascx __BuildControlInfoSplitter() {
            splitterctrl_ascx @__ctrl;
            @__ctrl = new splitterctrl_ascx();

            this.InfoSplitter = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "InfoSplitter";
            
            // Placement is set before the panes are handed over.
            @__ctrl.Placement = WebReports.UI.Controls.SplitterPlacement.Top;
            
            // SplitterPaneContent is assigned twice, top pane first and bottom pane second.
            // Swapping the two assignments changes the order in which the setter receives the
            // panes.
            WebReports.UI.Controls.SplitterPane @__ctrl1 = __BuildControl__control2();

            @__ctrl.SplitterPaneContent = @__ctrl1;
            
            WebReports.UI.Controls.SplitterPane @__ctrl2 = __BuildControl__control3();

            @__ctrl.SplitterPaneContent = @__ctrl2;
            
            return @__ctrl;
        }
        
        /// <summary>
        /// MainDiv is a server-side div with an ID, so unlike the plain HTML literals it can be
        /// reached and changed from code through the MainDiv member.
        /// </summary>
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
	"));
            
            splitterctrl_ascx @__ctrl1 = __BuildControlInfoSplitter();

            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
"));
            
            return @__ctrl;
        }
        
        private void __BuildControlTree(chainedinfoctrl_ascx @__ctrl) {
            // Turning view state off on the root also stops every child control from saving view
            // state. Values set on them in code do not survive a postback unless they are set
            // again.
            @__ctrl.EnableViewState = false;
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = __BuildControlMainDiv();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"

"));
            
        }
        
        /// <summary>
        /// Base setup runs first; the inherited members such as InfoSplitter are only set once this
        /// call has built the tree.
        /// </summary>
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            __BuildControlTree(this);
        }
    }
}
#pragma warning restore 1591
