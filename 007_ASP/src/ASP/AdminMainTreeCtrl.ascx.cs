/*
 * Builds the fixed child layout of an admin tree user control: one div with the CSS class
 * wrAdminTreeContainer that wraps a single tree user control, with whitespace literals around it.
 * FrameworkInitialize is the entry point and calls __BuildControlTree. That calls
 * __BuildControlAdminTreeContainer, which calls __BuildControlAdminTree, so the tree exists and
 * sits inside the container before the container is added to this control. Each builder also
 * stores what it creates in the inherited AdminTree or AdminTreeContainer member, which is how the
 * rest of the class reaches these controls.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.UI.Controls;

namespace ASP {
    #line 1 "v:\DotNetFramework2.0-WebReports\WebReportsUI\AdminMainTreeCtrl.ascx"
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class adminmaintreectrl_ascx : WebReports.UI.Controls.AdminMainTreeCtrl {
        
        /// <summary>
        /// Static, so one flag is shared by every instance of this control type; the first
        /// constructor call sets it to true and it stays true from then on.
        /// </summary>
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public adminmaintreectrl_ascx() {
            // The application-relative path is what ASP.NET uses to resolve ~-relative URLs
            // against this control's own location.
            this.AppRelativeVirtualPath = "~/AdminMainTreeCtrl.ascx";
            if ((global::ASP.adminmaintreectrl_ascx.@__initialized == false)) {
                global::ASP.adminmaintreectrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Casts the current request's profile to DefaultProfile; the cast throws
        /// InvalidCastException if the site uses another profile type, and reading it with no
        /// current Context throws as well.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Casts the running HttpApplication to global_asax; any other application type makes this
        /// getter throw InvalidCastException.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private treectrl_ascx __BuildControlAdminTree() {
            treectrl_ascx __ctrl;
            
            #line 5 "v:\DotNetFramework2.0-WebReports\WebReportsUI\AdminMainTreeCtrl.ascx"
            __ctrl = new treectrl_ascx();
            
            #line default
            #line hidden
            this.AdminTree = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "AdminTree";
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminTreeContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 2 "v:\DotNetFramework2.0-WebReports\WebReportsUI\AdminMainTreeCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line default
            #line hidden
            this.AdminTreeContainer = __ctrl;
            __ctrl.ID = "AdminTreeContainer";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrAdminTreeContainer");
            
            #line 2 "v:\DotNetFramework2.0-WebReports\WebReportsUI\AdminMainTreeCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 2 "v:\DotNetFramework2.0-WebReports\WebReportsUI\AdminMainTreeCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            
            #line default
            #line hidden
            
            #line 2 "v:\DotNetFramework2.0-WebReports\WebReportsUI\AdminMainTreeCtrl.ascx"
            treectrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlAdminTree();
            
            #line default
            #line hidden
            
            #line 2 "v:\DotNetFramework2.0-WebReports\WebReportsUI\AdminMainTreeCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl1);
            
            #line default
            #line hidden
            
            #line 2 "v:\DotNetFramework2.0-WebReports\WebReportsUI\AdminMainTreeCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(ASP.adminmaintreectrl_ascx __ctrl) {
            // With view state off here, none of the children under this control save view state
            // across postbacks either.
            __ctrl.EnableViewState = false;
            
            #line 2 "v:\DotNetFramework2.0-WebReports\WebReportsUI\AdminMainTreeCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlAdminTreeContainer();
            
            #line default
            #line hidden
            
            #line 2 "v:\DotNetFramework2.0-WebReports\WebReportsUI\AdminMainTreeCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 2 "v:\DotNetFramework2.0-WebReports\WebReportsUI\AdminMainTreeCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl1);
            
            #line default
            #line hidden
            
            #line 7 "v:\DotNetFramework2.0-WebReports\WebReportsUI\AdminMainTreeCtrl.ascx"
            // A trailing newline literal follows the container, so it renders after the closing
            // div tag.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // The base initialization runs first and the child tree is built right after, so
            // AdminTree and AdminTreeContainer are set before the control's Init event and later
            // page events can use them.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
#pragma warning restore 1591
