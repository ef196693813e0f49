/*
 * Assembles the gauge wizard dialog on top of GaugeCtrl as a nested tree of server controls.
 * FrameworkInitialize calls __BuildControlTree, which adds a single child, MainDiv, and each
 * builder calls the builders of its own children, so the whole tree is created top-down in one
 * pass. MainDiv holds a splitter whose first pane holds a wizard-mode tab control with a Type tab
 * and a Data tab, and whose second pane holds a preview control. Builders for named children also
 * store them in base-class fields, so GaugeCtrl can reach the type, data, tab, preview and
 * splitter controls and MainDiv directly.
 */
namespace ASP {
    using System;
    using System.Resources;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Compilation;
    using System.Web.Security;
    using System.Web.Profile;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using WebReports.UI.Controls;
    
    public class gaugectrl_ascx : WebReports.UI.Controls.GaugeCtrl {
        /// <summary>
        /// Static, so there is one flag per application domain; the constructor sets it true when
        /// the first instance is built.
        /// </summary>
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public gaugectrl_ascx() {
            // The app-relative path links this instance to its markup location, which ASP.NET uses
            // when resolving relative URLs inside the control.
            this.AppRelativeVirtualPath = "~/GaugeCtrl.ascx";
            if ((global::ASP.gaugectrl_ascx.__initialized == false)) {
                global::ASP.gaugectrl_ascx.__initialized = true;
            }
        }
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                // This is a direct cast, so a profile of another type throws InvalidCastException
                // instead of yielding null.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.gaugetypectrl_ascx __BuildControlGaugeTypeCtrl() {
            global::ASP.gaugetypectrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gaugetypectrl_ascx();
            // The field is stored before InitializeAsUserControl binds the control to the page,
            // and the ID is set afterwards.
            this.GaugeTypeCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GaugeTypeCtrl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control3() {
            global::WebReports.UI.Controls.TabItem @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            @__ctrl.ID = "GaugeTypeTab";
            @__ctrl.Key = "gaugeType";
            @__ctrl.Name = "Type";
            // Only the Type tab sets Selected; the Data tab builder leaves it unset, so Type is
            // the tab marked as selected.
            @__ctrl.Selected = true;
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "GaugeTypeTab");
            // data-tabtitle goes through IAttributeAccessor as a plain markup attribute rather
            // than a TabItem property, and the parser accessor places the type control between two
            // whitespace literals as the tab's content.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            
            @__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t"));
            
            global::ASP.gaugetypectrl_ascx __ctrl1 = this.__BuildControlGaugeTypeCtrl();
            
            @__parser.AddParsedSubObject(__ctrl1);
            
            @__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t"));
            
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.gaugedatactrl_ascx __BuildControlGaugeDataCtrl() {
            global::ASP.gaugedatactrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gaugedatactrl_ascx();
            this.GaugeDataCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GaugeDataCtrl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control4() {
            global::WebReports.UI.Controls.TabItem @__ctrl;
            // The Data tab is built the same way as the Type tab, but with key gaugeData, name
            // Data, its own control and no Selected flag.
            @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            @__ctrl.ID = "GaugeDataTab";
            @__ctrl.Key = "gaugeData";
            @__ctrl.Name = "Data";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "GaugeDataTab");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            
            @__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t"));
            
            global::ASP.gaugedatactrl_ascx __ctrl1 = this.__BuildControlGaugeDataCtrl();
            
            @__parser.AddParsedSubObject(__ctrl1);
            
            @__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t"));
            
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.tabctrl_ascx __BuildControlGaugeTabCtrl() {
            global::ASP.tabctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.tabctrl_ascx();
            this.GaugeTabCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GaugeTabCtrl";
            // IsWizard and the two CSS classes are set before any tab is attached, so the tab
            // control already has its wizard setting when the tabs arrive.
            @__ctrl.IsWizard = true;
            @__ctrl.CssClass = "wrChartWizardContainer";
            @__ctrl.ContentCssClass = "wrTabInnerContent2";
            // The TabItem setter is called once per tab, Type first and Data second; what the tab
            // control keeps from each call is decided by that setter, so this order is the order
            // in which the tabs are handed over.
            global::WebReports.UI.Controls.TabItem __control3 = this.__BuildControl__control3();
            @__ctrl.TabItem = __control3;
            global::WebReports.UI.Controls.TabItem __control4 = this.__BuildControl__control4();
            @__ctrl.TabItem = __control4;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.SplitterPane __BuildControl__control2() {
            global::WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            @__ctrl.CssClass = "wrGaugeWizardTopContainer";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            
            // The padding div is literal text, so it renders around the tab control but is not a
            // server control and has no field.
            @__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t<div class=\"wrChartWizardTopContainerPadding\">\r\n\t\t\t"));
            
            global::ASP.tabctrl_ascx __ctrl1 = this.__BuildControlGaugeTabCtrl();
            
            @__parser.AddParsedSubObject(__ctrl1);
            
            @__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t</div>\r\n\t"));
            
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.widgetpreviewctrl_ascx __BuildControlWizardPreviewCtrl() {
            global::ASP.widgetpreviewctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.widgetpreviewctrl_ascx();
            this.WizardPreviewCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "WizardPreviewCtrl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.SplitterPane __BuildControl__control5() {
            global::WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            // The bottom pane holds only the preview control between whitespace literals.
            @__ctrl.CssClass = "wrChartWizardBottomContainer";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            
            @__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t"));
            
            global::ASP.widgetpreviewctrl_ascx __ctrl1 = this.__BuildControlWizardPreviewCtrl();
            
            @__parser.AddParsedSubObject(__ctrl1);
            
            @__parser.AddParsedSubObject(new LiteralControl("\r\n\t"));
            
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.splitterctrl_ascx __BuildControlGaugeWizardSplitter() {
            global::ASP.splitterctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.splitterctrl_ascx();
            this.GaugeWizardSplitter = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GaugeWizardSplitter";
            // Placement is set before either pane is attached.
            @__ctrl.Placement = global::WebReports.UI.Controls.SplitterPlacement.Bottom;
            // SplitterPaneContent is set twice, first with the pane holding the tabs and then with
            // the pane holding the preview; the splitter receives the panes in that order.
            global::WebReports.UI.Controls.SplitterPane __control2 = this.__BuildControl__control2();
            @__ctrl.SplitterPaneContent = __control2;
            global::WebReports.UI.Controls.SplitterPane __control5 = this.__BuildControl__control5();
            @__ctrl.SplitterPaneContent = __control5;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // Unlike the literal markup elsewhere, this div is a server control with an ID and a
            // field, so code can reach it and change its attributes.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDialogMainDiv wrDialogChartWizardDiv");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            
            @__parser.AddParsedSubObject(new LiteralControl("\r\n"));
            
            global::ASP.splitterctrl_ascx __ctrl1 = this.__BuildControlGaugeWizardSplitter();
            
            @__parser.AddParsedSubObject(__ctrl1);
            
            @__parser.AddParsedSubObject(new LiteralControl("\r\n"));
            
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.gaugectrl_ascx @__ctrl) {
            // MainDiv is built with its whole subtree before it is added, so __BuildControlTree
            // adds exactly one child to this control.
            global::System.Web.UI.HtmlControls.HtmlGenericControl __control1 = this.__BuildControlMainDiv();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(__control1);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // Base initialization runs first, then the tree is built; every builder above is
            // reached only from this call, through __BuildControlTree and the builders it calls.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
