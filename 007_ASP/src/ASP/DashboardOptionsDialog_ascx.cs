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
