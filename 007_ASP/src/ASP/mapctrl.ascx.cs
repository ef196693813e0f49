/*
 * Builds the map wizard dialog: one div holding a splitter whose upper pane carries a three-step
 * tab control (Type, Locations, Data) and whose lower pane shows a widget preview.
 * FrameworkInitialize calls __BuildControlTree, which builds MainDiv. Building MainDiv pulls in
 * the splitter, the two panes, the tab control, its tab items and the user control in each tab,
 * with the innermost controls finished first. The div and every user control are stored in members
 * inherited from MapCtrl. Tab items and panes are handed to their parent only through properties
 * and are not kept in members.
 */
namespace ASP {
    using System;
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
    
    
    /// <summary>
    /// Adds the wizard's child tree on top of MapCtrl. The base type supplies MainDiv,
    /// MapWizardSplitter, MapTabCtrl, WizardPreviewCtrl and the three step controls that the
    /// builders assign.
    /// </summary>
    public class mapctrl_ascx : WebReports.UI.Controls.MapCtrl {
        
        /// <summary>
        /// Casts the profile in the same way as the admin panel. It yields null for a null profile
        /// and throws InvalidCastException for any type other than DefaultProfile.
        /// </summary>
        protected DefaultProfile Profile {
            get {
                return ((DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Throws InvalidCastException unless the running application object derives from
        /// global_asax.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Shared by every instance in the application domain. It becomes true on the first
        /// construction and stays true.
        /// </summary>
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public mapctrl_ascx() {
            // The path ~/MapCtrl.ascx is the folder that ResolveUrl calls on this control resolve
            // against.
            this.AppRelativeVirtualPath = "~/MapCtrl.ascx";
            if ((mapctrl_ascx.@__initialized == false)) {
                mapctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Builds the Type step's user control. It is initialized against the hosting page before
        /// it receives its ID.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private maptypectrl_ascx __BuildControlMapTypeCtrl() {
            maptypectrl_ascx @__ctrl;
            @__ctrl = new maptypectrl_ascx();
            this.MapTypeCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "MapTypeCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// First tab, with Key mapType and the name Type. It is the only one of the three tab items
        /// marked Selected. Its data-tabtitle attribute repeats the ID.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private WebReports.UI.Controls.TabItem __BuildControl__control3() {
            WebReports.UI.Controls.TabItem @__ctrl;
            @__ctrl = new WebReports.UI.Controls.TabItem("TabItem");
            @__ctrl.ID = "MapTypeTab";
            @__ctrl.Key = "mapType";
            @__ctrl.Name = "Type";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "MapTypeTab");
            @__ctrl.Selected = true;
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The step control sits between two whitespace literals, so the tab item ends with
            // three children.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t    "));
            maptypectrl_ascx __ctrl1 = this.__BuildControlMapTypeCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t    "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the Locations step control and stores it in MapLocationsCtrl.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private maplocationsctrl_ascx __BuildControlMapLocationsCtrl() {
            maplocationsctrl_ascx @__ctrl;
            @__ctrl = new maplocationsctrl_ascx();
            this.MapLocationsCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "MapLocationsCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Second tab, with Key mapLocations and the name Locations. Selected is left at its
        /// default, and data-tabtitle again repeats the ID.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private WebReports.UI.Controls.TabItem __BuildControl__control4() {
            WebReports.UI.Controls.TabItem @__ctrl;
            @__ctrl = new WebReports.UI.Controls.TabItem("TabItem");
            @__ctrl.ID = "MapLocationsTab";
            @__ctrl.Key = "mapLocations";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "MapLocationsTab");
            @__ctrl.Name = "Locations";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t    "));
            maplocationsctrl_ascx __ctrl1 = this.__BuildControlMapLocationsCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t    "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the Data step control. This is the last step control the tab control receives.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private mapdatactrl_ascx __BuildControlMapDataCtrl() {
            mapdatactrl_ascx @__ctrl;
            @__ctrl = new mapdatactrl_ascx();
            this.MapDataCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "MapDataCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Third tab, with Key mapData and the name Data. It is built like the Locations tab.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private WebReports.UI.Controls.TabItem __BuildControl__control5() {
            WebReports.UI.Controls.TabItem @__ctrl;
            @__ctrl = new WebReports.UI.Controls.TabItem("TabItem");
            @__ctrl.ID = "MapDataTab";
            @__ctrl.Key = "mapData";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "MapDataTab");
            @__ctrl.Name = "Data";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t    "));
            mapdatactrl_ascx __ctrl1 = this.__BuildControlMapDataCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t    "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the tab control in wizard mode with its container and content CSS classes. The
        /// three tab items are passed to its TabItem property one after another in the order Type,
        /// Locations, Data; that order of assignments is the order in which the control receives
        /// the steps.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private tabctrl_ascx __BuildControlMapTabCtrl() {
            tabctrl_ascx @__ctrl;
            @__ctrl = new tabctrl_ascx();
            this.MapTabCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "MapTabCtrl";
            @__ctrl.IsWizard = true;
            @__ctrl.CssClass = "wrChartWizardContainer";
            @__ctrl.ContentCssClass = "wrTabInnerContent2";
            WebReports.UI.Controls.TabItem __ctrl1 = this.__BuildControl__control3();
            @__ctrl.TabItem = __ctrl1;
            WebReports.UI.Controls.TabItem __ctrl2 = this.__BuildControl__control4();
            @__ctrl.TabItem = __ctrl2;
            WebReports.UI.Controls.TabItem __ctrl3 = this.__BuildControl__control5();
            @__ctrl.TabItem = __ctrl3;
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the upper splitter pane. An inner padding div wraps the tab control, and that
        /// div's opening and closing tags are in the two literals around it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private WebReports.UI.Controls.SplitterPane __BuildControl__control2() {
            WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            @__ctrl.CssClass = "wrMapWizardTopContainer";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t    <div class=\"wrMapWizardTopContainerPadding\">\r\n\t\t    "));
            tabctrl_ascx __ctrl1 = this.__BuildControlMapTabCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t    </div>\r\n\t    "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the preview user control shown beneath the steps and stores it in
        /// WizardPreviewCtrl.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private widgetpreviewctrl_ascx __BuildControlWizardPreviewCtrl() {
            widgetpreviewctrl_ascx @__ctrl;
            @__ctrl = new widgetpreviewctrl_ascx();
            this.WizardPreviewCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "WizardPreviewCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the lower pane, which holds only the preview control between whitespace literals.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private WebReports.UI.Controls.SplitterPane __BuildControl__control6() {
            WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            @__ctrl.CssClass = "wrMapWizardBottomContainer";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t    "));
            widgetpreviewctrl_ascx __ctrl1 = this.__BuildControlWizardPreviewCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t    "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the splitter with its Placement set to Right. SplitterPaneContent is assigned
        /// twice, first the pane with the tabs and then the pane with the preview, so swapping the
        /// two calls swaps the order in which the splitter receives them.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private splitterctrl_ascx __BuildControlMapWizardSplitter() {
            splitterctrl_ascx @__ctrl;
            @__ctrl = new splitterctrl_ascx();
            this.MapWizardSplitter = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "MapWizardSplitter";
            @__ctrl.Placement = WebReports.UI.Controls.SplitterPlacement.Right;
            WebReports.UI.Controls.SplitterPane __ctrl1 = this.__BuildControl__control2();
            @__ctrl.SplitterPaneContent = __ctrl1;
            WebReports.UI.Controls.SplitterPane __ctrl2 = this.__BuildControl__control6();
            @__ctrl.SplitterPaneContent = __ctrl2;
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the outer dialog div with both dialog classes. It is the only child this control
        /// adds, so every other control here sits inside it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDialogMainDiv wrDialogChartWizardDiv");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    "));
            splitterctrl_ascx __ctrl1 = this.__BuildControlMapWizardSplitter();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds MainDiv before it fetches the parser. No literal surrounds the div, so nothing
        /// outside it is rendered.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(mapctrl_ascx __ctrl) {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(__ctrl1);
        }
        
        /// <summary>
        /// Calls the base first and then builds the tree, so every member assigned above is set
        /// before this control's Init phase runs.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            __BuildControlTree(this);
        }
    }
}
