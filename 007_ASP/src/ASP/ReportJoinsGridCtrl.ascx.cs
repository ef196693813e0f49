namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.Profile;
    using WebReports.UI.Controls;
    
    
    /// <summary>
    /// Binds DashboardOptionsDialog.ascx to DashboardOptionsDialog. One fieldset holds, in this
    /// order: a legend, a background colour label and picker, a prompt label and select list, and a
    /// title-bar checkbox with its label.
    /// </summary>
    public class dashboardoptionsdialog_ascx : WebReports.UI.Controls.DashboardOptionsDialog {
        
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public dashboardoptionsdialog_ascx() {
            // Must be set before the tree is built so that relative paths in the template resolve.
            this.AppRelativeVirtualPath = "~/DashboardOptionsDialog.ascx";
            if ((global::ASP.dashboardoptionsdialog_ascx.__initialized == false)) {
                global::ASP.dashboardoptionsdialog_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// Hard cast. It throws if the profile is not a DefaultProfile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Hard cast. It throws if the application instance is not global_asax.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardOptionsGeneralLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 4 "DashboardOptionsDialog.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            #line default
            #line hidden
            #line 4 "DashboardOptionsDialog.ascx"
            this.DashboardOptionsGeneralLbl = __ctrl;
            #line default
            #line hidden
            #line 4 "DashboardOptionsDialog.ascx"
            __ctrl.ID = "DashboardOptionsGeneralLbl";
            #line default
            #line hidden
            #line 4 "DashboardOptionsDialog.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLegend1");
            #line default
            #line hidden
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("General Options"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardOptionsBackgroundColorLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 5 "DashboardOptionsDialog.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            #line default
            #line hidden
            #line 5 "DashboardOptionsDialog.ascx"
            this.DashboardOptionsBackgroundColorLbl = __ctrl;
            #line default
            #line hidden
            #line 5 "DashboardOptionsDialog.ascx"
            __ctrl.ID = "DashboardOptionsBackgroundColorLbl";
            #line default
            #line hidden
            #line 5 "DashboardOptionsDialog.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1Float wrDashboardOptionsLabel");
            #line default
            #line hidden
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Background Color:"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private colorpickerctrl_ascx __BuildControlCanvasColorCtrl() {
            global::ASP.colorpickerctrl_ascx __ctrl;
            #line 6 "DashboardOptionsDialog.ascx"
            __ctrl = new global::ASP.colorpickerctrl_ascx();
            #line default
            #line hidden
            #line 6 "DashboardOptionsDialog.ascx"
            this.CanvasColorCtrl = __ctrl;
            #line default
            #line hidden
            #line 6 "DashboardOptionsDialog.ascx"
            ((System.Web.UI.UserControl)(__ctrl)).InitializeAsUserControl(this.Page);
            #line default
            #line hidden
            #line 6 "DashboardOptionsDialog.ascx"
            __ctrl.ID = "CanvasColorCtrl";
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardOptionsPromptAtExecutionLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 8 "DashboardOptionsDialog.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            #line default
            #line hidden
            #line 8 "DashboardOptionsDialog.ascx"
            this.DashboardOptionsPromptAtExecutionLbl = __ctrl;
            #line default
            #line hidden
            #line 8 "DashboardOptionsDialog.ascx"
            __ctrl.ID = "DashboardOptionsPromptAtExecutionLbl";
            #line default
            #line hidden
            #line 8 "DashboardOptionsDialog.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            #line default
            #line hidden
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Prompt user for filters and/or parameters on execution:"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlPromptAtExecutionDD() {
            System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            #line 10 "DashboardOptionsDialog.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            #line default
            #line hidden
            #line 10 "DashboardOptionsDialog.ascx"
            this.PromptAtExecutionDD = __ctrl;
            #line default
            #line hidden
            #line 10 "DashboardOptionsDialog.ascx"
            __ctrl.ID = "PromptAtExecutionDD";
            #line default
            #line hidden
            #line 10 "DashboardOptionsDialog.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrSelect1 wrInputText");
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlShowReportTitleBarCB() {
            System.Web.UI.HtmlControls.HtmlInputCheckBox __ctrl;
            #line 12 "DashboardOptionsDialog.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlInputCheckBox();
            #line default
            #line hidden
            #line 12 "DashboardOptionsDialog.ascx"
            this.ShowReportTitleBarCB = __ctrl;
            #line default
            #line hidden
            #line 12 "DashboardOptionsDialog.ascx"
            __ctrl.ID = "ShowReportTitleBarCB";
            #line default
            #line hidden
            #line 12 "DashboardOptionsDialog.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("type", "checkbox");
            #line default
            #line hidden
            #line 12 "DashboardOptionsDialog.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCheckbox");
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardOptionsShowReportTitleBarLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 13 "DashboardOptionsDialog.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            #line default
            #line hidden
            #line 13 "DashboardOptionsDialog.ascx"
            this.DashboardOptionsShowReportTitleBarLbl = __ctrl;
            #line default
            #line hidden
            #line 13 "DashboardOptionsDialog.ascx"
            __ctrl.ID = "DashboardOptionsShowReportTitleBarLbl";
            #line default
            #line hidden
            #line 13 "DashboardOptionsDialog.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            #line default
            #line hidden
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Show report title bar on execution"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 2 "DashboardOptionsDialog.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            #line default
            #line hidden
            #line 2 "DashboardOptionsDialog.ascx"
            this.MainDiv = __ctrl;
            #line default
            #line hidden
            #line 2 "DashboardOptionsDialog.ascx"
            __ctrl.ID = "MainDiv";
            #line default
            #line hidden
            #line 2 "DashboardOptionsDialog.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrDialogMainDiv");
            #line default
            #line hidden
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            // The literal opens the fieldset that the final literal in this method closes. Adding
            // or moving a child must keep it between these two literals, or the HTML will not be
            // well formed.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<fieldset id=\"GeneralFieldSet\">\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlDashboardOptionsGeneralLbl();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlDashboardOptionsBackgroundColorLbl();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            global::ASP.colorpickerctrl_ascx __ctrl3;
            __ctrl3 = this.__BuildControlCanvasColorCtrl();
            __parser.AddParsedSubObject(__ctrl3);
            // The wrLineBreak2 divs separate the three option rows. They are part of the literal
            // text, so they cannot be toggled from code.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrLineBreak2\"></div>\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4;
            __ctrl4 = this.__BuildControlDashboardOptionsPromptAtExecutionLbl();
            __parser.AddParsedSubObject(__ctrl4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect __ctrl5;
            __ctrl5 = this.__BuildControlPromptAtExecutionDD();
            __parser.AddParsedSubObject(__ctrl5);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrLineBreak2\"></div>\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlInputCheckBox __ctrl6;
            __ctrl6 = this.__BuildControlShowReportTitleBarCB();
            __parser.AddParsedSubObject(__ctrl6);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7;
            __ctrl7 = this.__BuildControlDashboardOptionsShowReportTitleBarLbl();
            __parser.AddParsedSubObject(__ctrl7);
            // Closes the fieldset opened in the first literal.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</fieldset>\r\n"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.dashboardoptionsdialog_ascx __ctrl) {
            #line 1 "DashboardOptionsDialog.ascx"
            // View state is off. The picker, select list and checkbox state must come from posted
            // form values or be set again each request.
            __ctrl.EnableViewState = false;
            #line default
            #line hidden
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.Profile;
    using WebReports.UI.Controls;
    
    
    /// <summary>
    /// Binds ExecuteProgressCtrl.ascx to ExecuteProgressCtrl. It holds two matching containers, top
    /// and bottom. Each has a status label, a time label and a progress bar wrapped in a
    /// wrExecuteProgressPcnt div.
    /// </summary>
    public class executeprogressctrl_ascx : WebReports.UI.Controls.ExecuteProgressCtrl {
        
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public executeprogressctrl_ascx() {
            // Must be set before the tree is built so that relative paths in the template resolve.
            this.AppRelativeVirtualPath = "~/ExecuteProgressCtrl.ascx";
            if ((global::ASP.executeprogressctrl_ascx.__initialized == false)) {
                global::ASP.executeprogressctrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// Hard cast. It throws if the profile is not a DefaultProfile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Hard cast. It throws if the application instance is not global_asax.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExecuteProgressTopStatus() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 5 "ExecuteProgressCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            #line default
            #line hidden
            #line 5 "ExecuteProgressCtrl.ascx"
            this.ExecuteProgressTopStatus = __ctrl;
            #line default
            #line hidden
            #line 5 "ExecuteProgressCtrl.ascx"
            __ctrl.ID = "ExecuteProgressTopStatus";
            #line default
            #line hidden
            #line 5 "ExecuteProgressCtrl.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2");
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExecuteProgressTopTime() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 6 "ExecuteProgressCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            #line default
            #line hidden
            #line 6 "ExecuteProgressCtrl.ascx"
            this.ExecuteProgressTopTime = __ctrl;
            #line default
            #line hidden
            #line 6 "ExecuteProgressCtrl.ascx"
            __ctrl.ID = "ExecuteProgressTopTime";
            #line default
            #line hidden
            #line 6 "ExecuteProgressCtrl.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2 wrRightLabel");
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private progressbarctrl_ascx __BuildControlProgressTopBarCtrl() {
            global::ASP.progressbarctrl_ascx __ctrl;
            #line 8 "ExecuteProgressCtrl.ascx"
            __ctrl = new global::ASP.progressbarctrl_ascx();
            #line default
            #line hidden
            #line 8 "ExecuteProgressCtrl.ascx"
            this.ProgressTopBarCtrl = __ctrl;
            #line default
            #line hidden
            #line 8 "ExecuteProgressCtrl.ascx"
            ((System.Web.UI.UserControl)(__ctrl)).InitializeAsUserControl(this.Page);
            #line default
            #line hidden
            #line 8 "ExecuteProgressCtrl.ascx"
            __ctrl.ID = "ProgressTopBarCtrl";
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlTopProgressBarContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 4 "ExecuteProgressCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            #line default
            #line hidden
            #line 4 "ExecuteProgressCtrl.ascx"
            this.TopProgressBarContainer = __ctrl;
            #line default
            #line hidden
            #line 4 "ExecuteProgressCtrl.ascx"
            __ctrl.ID = "TopProgressBarContainer";
            #line default
            #line hidden
            #line 4 "ExecuteProgressCtrl.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrExecuteProgressTopContainer");
            #line default
            #line hidden
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlExecuteProgressTopStatus();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlExecuteProgressTopTime();
            __parser.AddParsedSubObject(__ctrl2);
            // The wrapping div is plain literal text. Only the bar inside it is reachable from
            // code.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrExecuteProgressPcnt\">\r\n\t\t\t\t"));
            global::ASP.progressbarctrl_ascx __ctrl3;
            __ctrl3 = this.__BuildControlProgressTopBarCtrl();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExecuteProgressStatus() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 12 "ExecuteProgressCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            #line default
            #line hidden
            #line 12 "ExecuteProgressCtrl.ascx"
            this.ExecuteProgressStatus = __ctrl;
            #line default
            #line hidden
            #line 12 "ExecuteProgressCtrl.ascx"
            __ctrl.ID = "ExecuteProgressStatus";
            #line default
            #line hidden
            #line 12 "ExecuteProgressCtrl.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2");
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExecuteProgressTime() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 13 "ExecuteProgressCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            #line default
            #line hidden
            #line 13 "ExecuteProgressCtrl.ascx"
            this.ExecuteProgressTime = __ctrl;
            #line default
            #line hidden
            #line 13 "ExecuteProgressCtrl.ascx"
            __ctrl.ID = "ExecuteProgressTime";
            #line default
            #line hidden
            #line 13 "ExecuteProgressCtrl.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2 wrRightLabel");
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private progressbarctrl_ascx __BuildControlProgressBarCtrl() {
            global::ASP.progressbarctrl_ascx __ctrl;
            #line 15 "ExecuteProgressCtrl.ascx"
            __ctrl = new global::ASP.progressbarctrl_ascx();
            #line default
            #line hidden
            #line 15 "ExecuteProgressCtrl.ascx"
            this.ProgressBarCtrl = __ctrl;
            #line default
            #line hidden
            #line 15 "ExecuteProgressCtrl.ascx"
            ((System.Web.UI.UserControl)(__ctrl)).InitializeAsUserControl(this.Page);
            #line default
            #line hidden
            #line 15 "ExecuteProgressCtrl.ascx"
            __ctrl.ID = "ProgressBarCtrl";
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlBottomProgressBarContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 11 "ExecuteProgressCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            #line default
            #line hidden
            #line 11 "ExecuteProgressCtrl.ascx"
            this.BottomProgressBarContainer = __ctrl;
            #line default
            #line hidden
            #line 11 "ExecuteProgressCtrl.ascx"
            __ctrl.ID = "BottomProgressBarContainer";
            #line default
            #line hidden
            #line 11 "ExecuteProgressCtrl.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrExecuteProgressBottomContainer");
            #line default
            #line hidden
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlExecuteProgressStatus();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlExecuteProgressTime();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrExecuteProgressPcnt\">\r\n\t\t\t\t"));
            global::ASP.progressbarctrl_ascx __ctrl3;
            __ctrl3 = this.__BuildControlProgressBarCtrl();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 1 "ExecuteProgressCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            #line default
            #line hidden
            #line 1 "ExecuteProgressCtrl.ascx"
            this.MainDiv = __ctrl;
            #line default
            #line hidden
            #line 1 "ExecuteProgressCtrl.ascx"
            __ctrl.ID = "MainDiv";
            #line default
            #line hidden
            #line 1 "ExecuteProgressCtrl.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrDialogMainDiv");
            #line default
            #line hidden
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div id=\"ExecuteProgressMeasureContainer\">\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlTopProgressBarContainer();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlBottomProgressBarContainer();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.executeprogressctrl_ascx __ctrl) {
            #line 1 "ExecuteProgressCtrl.ascx"
            // View state is off, so label texts and bar values are not kept across postbacks.
            __ctrl.EnableViewState = false;
            #line default
            #line hidden
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.Profile;
    using WebReports.UI.Controls;
    
    
    /// <summary>
    /// Binds AdminRoleFoldersCtrl.ascx to AdminRoleFoldersCtrl. The wrapper holds a header div, a
    /// close image, a folders grid and an add button. This control does not turn off view state,
    /// unlike the others here.
    /// </summary>
    public class adminrolefoldersctrl_ascx : WebReports.UI.Controls.AdminRoleFoldersCtrl {
        
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public adminrolefoldersctrl_ascx() {
            // Must be set before the tree is built. The close image's relative Src resolves
            // against this path.
            this.AppRelativeVirtualPath = "~/AdminRoleFoldersCtrl.ascx";
            if ((global::ASP.adminrolefoldersctrl_ascx.__initialized == false)) {
                global::ASP.adminrolefoldersctrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// Hard cast. It throws if the profile is not a DefaultProfile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Hard cast. It throws if the application instance is not global_asax.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminRoleFolders() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 2 "AdminRoleFoldersCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            #line default
            #line hidden
            #line 2 "AdminRoleFoldersCtrl.ascx"
            this.AdminRoleFolders = __ctrl;
            #line default
            #line hidden
            #line 2 "AdminRoleFoldersCtrl.ascx"
            __ctrl.ID = "AdminRoleFolders";
            #line default
            #line hidden
            #line 2 "AdminRoleFoldersCtrl.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrAdminHeaderNoTableRow wrAdminHeaderCell");
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlImage __BuildControlCloseBtn() {
            System.Web.UI.HtmlControls.HtmlImage __ctrl;
            #line 3 "AdminRoleFoldersCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            #line default
            #line hidden
            #line 3 "AdminRoleFoldersCtrl.ascx"
            this.CloseBtn = __ctrl;
            #line default
            #line hidden
            #line 3 "AdminRoleFoldersCtrl.ascx"
            __ctrl.Alt = "";
            #line default
            #line hidden
            #line 3 "AdminRoleFoldersCtrl.ascx"
            // This is a relative path, resolved from the control's own location.
            __ctrl.Src = "Images/CloseButtonSmall.png";
            #line default
            #line hidden
            #line 3 "AdminRoleFoldersCtrl.ascx"
            __ctrl.ID = "CloseBtn";
            #line default
            #line hidden
            #line 3 "AdminRoleFoldersCtrl.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrAdminTableItemCloseBtn");
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private gridctrl_ascx __BuildControlFoldersGrid() {
            global::ASP.gridctrl_ascx __ctrl;
            #line 6 "AdminRoleFoldersCtrl.ascx"
            __ctrl = new global::ASP.gridctrl_ascx();
            #line default
            #line hidden
            #line 6 "AdminRoleFoldersCtrl.ascx"
            this.FoldersGrid = __ctrl;
            #line default
            #line hidden
            #line 6 "AdminRoleFoldersCtrl.ascx"
            ((System.Web.UI.UserControl)(__ctrl)).InitializeAsUserControl(this.Page);
            #line default
            #line hidden
            #line 6 "AdminRoleFoldersCtrl.ascx"
            __ctrl.ID = "FoldersGrid";
            #line default
            #line hidden
            #line 6 "AdminRoleFoldersCtrl.ascx"
            __ctrl.CellSelectable = false;
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private imagebtn_ascx __BuildControlAddBtn() {
            global::ASP.imagebtn_ascx __ctrl;
            #line 8 "AdminRoleFoldersCtrl.ascx"
            __ctrl = new global::ASP.imagebtn_ascx();
            #line default
            #line hidden
            #line 8 "AdminRoleFoldersCtrl.ascx"
            this.AddBtn = __ctrl;
            #line default
            #line hidden
            #line 8 "AdminRoleFoldersCtrl.ascx"
            ((System.Web.UI.UserControl)(__ctrl)).InitializeAsUserControl(this.Page);
            #line default
            #line hidden
            #line 8 "AdminRoleFoldersCtrl.ascx"
            __ctrl.ID = "AddBtn";
            #line default
            #line hidden
            #line 8 "AdminRoleFoldersCtrl.ascx"
            __ctrl.CssClass = "wrAdminTableAddButton";
            #line default
            #line hidden
            #line 8 "AdminRoleFoldersCtrl.ascx"
            __ctrl.ImageName = "Add2.png";
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCtrlWrapper() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 1 "AdminRoleFoldersCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            #line default
            #line hidden
            #line 1 "AdminRoleFoldersCtrl.ascx"
            this.CtrlWrapper = __ctrl;
            #line default
            #line hidden
            #line 1 "AdminRoleFoldersCtrl.ascx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrAdminRoleItemListContainer");
            #line default
            #line hidden
            #line 1 "AdminRoleFoldersCtrl.ascx"
            __ctrl.ID = "CtrlWrapper";
            #line default
            #line hidden
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlAdminRoleFolders();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlImage __ctrl2;
            __ctrl2 = this.__BuildControlCloseBtn();
            __parser.AddParsedSubObject(__ctrl2);
            // The grid sits inside a literal wrAdminRoleGridDiv. The add button is placed after
            // that div closes, so it is not inside the grid's area.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrAdminRoleGridDiv\">\r\n\t\t"));
            global::ASP.gridctrl_ascx __ctrl3;
            __ctrl3 = this.__BuildControlFoldersGrid();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t"));
            global::ASP.imagebtn_ascx __ctrl4;
            __ctrl4 = this.__BuildControlAddBtn();
            __parser.AddParsedSubObject(__ctrl4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.adminrolefoldersctrl_ascx __ctrl) {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlCtrlWrapper();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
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
