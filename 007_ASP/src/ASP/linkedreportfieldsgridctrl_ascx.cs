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
    /// Binds LinkedReportFieldsGridCtrl.ascx to LinkedReportFieldsGridCtrl. It holds a grid inside
    /// a full-width div, followed by an add button.
    /// </summary>
    public class linkedreportfieldsgridctrl_ascx : WebReports.UI.Controls.LinkedReportFieldsGridCtrl {
        
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public linkedreportfieldsgridctrl_ascx() {
            // Must be set before the tree is built so that relative paths in the template resolve.
            this.AppRelativeVirtualPath = "~/LinkedReportFieldsGridCtrl.ascx";
            if ((global::ASP.linkedreportfieldsgridctrl_ascx.__initialized == false)) {
                global::ASP.linkedreportfieldsgridctrl_ascx.__initialized = true;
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
        private gridctrl_ascx __BuildControlLinkedReportFieldsGrid() {
            global::ASP.gridctrl_ascx __ctrl;
            #line 1 "LinkedReportFieldsGridCtrl.ascx"
            __ctrl = new global::ASP.gridctrl_ascx();
            #line default
            #line hidden
            #line 1 "LinkedReportFieldsGridCtrl.ascx"
            this.LinkedReportFieldsGrid = __ctrl;
            #line default
            #line hidden
            #line 1 "LinkedReportFieldsGridCtrl.ascx"
            ((System.Web.UI.UserControl)(__ctrl)).InitializeAsUserControl(this.Page);
            #line default
            #line hidden
            #line 1 "LinkedReportFieldsGridCtrl.ascx"
            __ctrl.ID = "LinkedReportFieldsGrid";
            #line default
            #line hidden
            #line 1 "LinkedReportFieldsGridCtrl.ascx"
            __ctrl.DefaultRowHeight = 17;
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private imagebtn_ascx __BuildControlAddBtn() {
            global::ASP.imagebtn_ascx __ctrl;
            #line 5 "LinkedReportFieldsGridCtrl.ascx"
            __ctrl = new global::ASP.imagebtn_ascx();
            #line default
            #line hidden
            #line 5 "LinkedReportFieldsGridCtrl.ascx"
            this.AddBtn = __ctrl;
            #line default
            #line hidden
            #line 5 "LinkedReportFieldsGridCtrl.ascx"
            ((System.Web.UI.UserControl)(__ctrl)).InitializeAsUserControl(this.Page);
            #line default
            #line hidden
            #line 5 "LinkedReportFieldsGridCtrl.ascx"
            __ctrl.ID = "AddBtn";
            #line default
            #line hidden
            #line 5 "LinkedReportFieldsGridCtrl.ascx"
            __ctrl.CssClass = "wrLinkedReportFieldsAddButton";
            #line default
            #line hidden
            #line 5 "LinkedReportFieldsGridCtrl.ascx"
            __ctrl.ImageName = "Add2.png";
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.linkedreportfieldsgridctrl_ascx __ctrl) {
            #line 1 "LinkedReportFieldsGridCtrl.ascx"
            // View state is off, so grid rows and button state are not kept across postbacks.
            __ctrl.EnableViewState = false;
            #line default
            #line hidden
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            // The container div opens in this literal and closes in the next one. The grid must
            // stay between the two.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div class=\"wrFullWidth wrLinkedReportFieldsGridContainer\">\r\n\t\t"));
            global::ASP.gridctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlLinkedReportFieldsGrid();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>\r\n\t"));
            global::ASP.imagebtn_ascx __ctrl2;
            __ctrl2 = this.__BuildControlAddBtn();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
