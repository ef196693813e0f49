/*
 * Builds the fixed child-control tree for an admin panel that lists a role's folders.
 * FrameworkInitialize calls __BuildControlTree, which asks __BuildControlCtrlWrapper for a wrapper
 * div. That method calls the four child builders in turn and adds their results, with literal text
 * in between, to the wrapper. Each builder also stores its new control in an inherited field
 * (CtrlWrapper, AdminRoleFolders, CloseBtn, FoldersGrid, AddBtn), so the base class can reach the
 * controls by field. Those fields stay null until FrameworkInitialize has run.
 */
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
    
    
    public class adminrolefoldersctrl_ascx : WebReports.UI.Controls.AdminRoleFoldersCtrl {
        
        /// <summary>
        /// Static, so one flag is shared by every instance in the process. The first constructed
        /// instance sets it to true, and it stays true from then on.
        /// </summary>
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public adminrolefoldersctrl_ascx() {
            // Ties this control to its markup path relative to the application root, as seen by
            // the framework's path handling.
            this.AppRelativeVirtualPath = "~/AdminRoleFoldersCtrl.ascx";
            if ((global::ASP.adminrolefoldersctrl_ascx.__initialized == false)) {
                global::ASP.adminrolefoldersctrl_ascx.__initialized = true;
            }
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                // A direct cast, so it throws InvalidCastException if the request's profile is not
                // a DefaultProfile.
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                // Like Profile, this is a direct cast and throws if the running application object
                // is not global_asax.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminRoleFolders() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            #line 2 "AdminRoleFoldersCtrl.ascx"
            // HtmlGenericControl("div") renders as a div element. The class attribute set below is
            // written out verbatim.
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
            // An empty Alt still renders an alt attribute, so the image carries alt text even
            // though it says nothing.
            __ctrl.Alt = "";
            #line default
            #line hidden
            #line 3 "AdminRoleFoldersCtrl.ascx"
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
            // The field is assigned before InitializeAsUserControl, so it already refers to the
            // grid while that call runs.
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
            // The grid's cells are set to not be selectable.
            __ctrl.CellSelectable = false;
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private imagebtn_ascx __BuildControlAddBtn() {
            global::ASP.imagebtn_ascx __ctrl;
            #line 8 "AdminRoleFoldersCtrl.ascx"
            // A user control built in code instead of parsed from markup needs
            // InitializeAsUserControl with the hosting page. That call gives it its Page and
            // builds its own child tree before the properties below are set.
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
            // ImageName is a bare file name here, unlike CloseBtn's Src, which includes the
            // Images/ folder.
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
            // Children are added through IParserAccessor in the same order they render. The
            // literal controls carry the whitespace and plain markup between the server controls.
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlAdminRoleFolders();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlImage __ctrl2;
            __ctrl2 = this.__BuildControlCloseBtn();
            __parser.AddParsedSubObject(__ctrl2);
            // This literal opens a plain-text div and the literal after the grid closes it, so the
            // grid renders inside that div. Moving, removing or reordering either literal breaks
            // the HTML nesting, because the div is not a server control.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrAdminRoleGridDiv\">\r\n\t\t"));
            global::ASP.gridctrl_ascx __ctrl3;
            __ctrl3 = this.__BuildControlFoldersGrid();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t"));
            global::ASP.imagebtn_ascx __ctrl4;
            __ctrl4 = this.__BuildControlAddBtn();
            __parser.AddParsedSubObject(__ctrl4);
            // Only the trailing newline follows AddBtn, so the add button renders last inside the
            // wrapper.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.adminrolefoldersctrl_ascx __ctrl) {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            // The wrapper and all its children are fully built, and their fields assigned, before
            // the wrapper is attached to this control.
            __ctrl1 = this.__BuildControlCtrlWrapper();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // The base initialization runs first. Then the tree is built, so the inherited control
            // fields are populated before later page lifecycle stages use them.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
