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
