/*
 * Builds a two-pane layout control: an outer wrListContentContainer div that holds a left pane
 * (ListItemContainer) and a right pane (ListItemContentContainer), with view state turned off.
 * FrameworkInitialize calls __BuildControlTree, which disables view state, gets the outer div from
 * __BuildControlMainDiv and appends it followed by a newline literal. __BuildControlMainDiv calls
 * the two pane builders and adds the panes between whitespace literals, so the left pane comes
 * before the right pane in the rendered HTML. Each builder stores its div in an inherited field
 * (MainDiv, ListItemContainer, ListItemContentContainer) before returning it, giving base-class
 * code direct access to the panes once the tree exists.
 */
namespace ASP {
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Web.Profile;
    using System.Web.Configuration;
    
    
    public class listcontentctrl_ascx : WebReports.UI.Controls.ListContentCtrl {
        
        /// <summary>
        /// Set on the first construction and not read anywhere else in this class.
        /// </summary>
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public listcontentctrl_ascx() {
            this.AppRelativeVirtualPath = "~/ListContentCtrl.ascx";
            if ((ASP.listcontentctrl_ascx.__initialized == false)) {
                ASP.listcontentctrl_ascx.__initialized = true;
            }
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(((System.Web.HttpContext)(this.Context)).Profile));
            }
        }
        
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(((System.Web.HttpContext)(this.Context)).ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlListItemContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Stored in the inherited field so base-class code can fill the left pane after the
            // tree is built.
            this.ListItemContainer = __ctrl;
            
            #line 1 "~\ListContentCtrl.ascx"
            __ctrl.ID = "ListItemContainer";
            
            #line default
            #line hidden
            
            #line 1 "~\ListContentCtrl.ascx"
            // The wrListContentLeftPane class places this div as the left column of the layout.
            __ctrl.Attributes["class"] = "wrListContentLeftPane";
            
            #line default
            #line hidden
            
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlListItemContentContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Stored in the inherited field so base-class code can fill the right pane.
            this.ListItemContentContainer = __ctrl;
            
            #line 2 "~\ListContentCtrl.ascx"
            __ctrl.ID = "ListItemContentContainer";
            
            #line default
            #line hidden
            
            #line 2 "~\ListContentCtrl.ascx"
            // The wrListContentRightPane class places this div as the right column.
            __ctrl.Attributes["class"] = "wrListContentRightPane";
            
            #line default
            #line hidden
            
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // The outer div is stored before its panes are added, so the field already holds it
            // while the children are attached.
            this.MainDiv = __ctrl;
            
            #line 1 "~\ListContentCtrl.ascx"
            __ctrl.ID = "MainDiv";
            
            #line default
            #line hidden
            
            #line 1 "~\ListContentCtrl.ascx"
            __ctrl.Attributes["class"] = "wrListContentContainer";
            
            #line default
            #line hidden
            
            #line 2 "~\ListContentCtrl.ascx"
            // Children added through this accessor render in call order: tab, left pane, tab,
            // right pane, newline.
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 2 "~\ListContentCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            
            #line 2 "~\ListContentCtrl.ascx"
            // The left pane is built and attached before the right pane, which keeps the
            // left-then-right order in the HTML.
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlListItemContainer();
            
            #line default
            #line hidden
            
            #line 2 "~\ListContentCtrl.ascx"
            __parser.AddParsedSubObject(__ctrl1);
            
            #line default
            #line hidden
            
            #line 2 "~\ListContentCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            
            #line default
            #line hidden
            
            #line 3 "~\ListContentCtrl.ascx"
            // The right pane comes second; swapping these calls would swap the panes' order in the
            // HTML.
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlListItemContentContainer();
            
            #line default
            #line hidden
            
            #line 3 "~\ListContentCtrl.ascx"
            __parser.AddParsedSubObject(__ctrl2);
            
            #line default
            #line hidden
            
            #line 3 "~\ListContentCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            
            #line default
            #line hidden
            
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(listcontentctrl_ascx __ctrl) {
            
            #line 1 "~\ListContentCtrl.ascx"
            // Disabling view state here also stops it being saved for every child, so pane content
            // set in code must be rebuilt on each request.
            __ctrl.EnableViewState = false;
            
            #line default
            #line hidden
            
            #line 1 "~\ListContentCtrl.ascx"
            // Building the outer div also builds both panes, so the whole tree exists before it is
            // attached here.
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlMainDiv();
            
            #line default
            #line hidden
            
            #line 1 "~\ListContentCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 1 "~\ListContentCtrl.ascx"
            __parser.AddParsedSubObject(__ctrl1);
            
            #line default
            #line hidden
            
            #line 9 "~\ListContentCtrl.ascx"
            // The trailing newline renders after the outer div.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // Base setup runs first, then view state is disabled and the layout tree is added.
            this.__BuildControlTree(this);
        }
    }
}
