/*
 * Builds the server-side control tree of the admin action/event name control: a wrapper div around
 * a nested tree user control. FrameworkInitialize runs base initialisation and then
 * __BuildControlTree, which calls __BuildControlMainDiv, which in turn calls
 * __BuildControlActionEventNameTree. Each builder stores its control in an inherited member
 * (MainDiv, ActionEventNameTree) before returning it, so the base class can reach both once the
 * tree exists.
 */
namespace ASP {
    using System.Net.Mail;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using WebReports.UI;
    using WebReports.UI.Controls;
    
    
    public class adminactioneventnamectrl_ascx : WebReports.UI.Controls.AdminActionEventNameCtrl {
        
        /// <summary>
        /// Static, so one flag is shared by every instance; the first construction sets it to true
        /// and later constructions skip the branch.
        /// </summary>
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public adminactioneventnamectrl_ascx() {
            this.AppRelativeVirtualPath = "~/AdminActionEventNameCtrl.ascx";
            if ((global::ASP.adminactioneventnamectrl_ascx.__initialized == false)) {
                global::ASP.adminactioneventnamectrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// Casts the request's profile to DefaultProfile, so a profile of any other type makes this
        /// getter throw InvalidCastException.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Same cast pattern for the running application object, typed as the site's global_asax
        /// class.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Creates the nested tree, assigns it to the inherited ActionEventNameTree member and
        /// initialises it against the host page before giving it its ID; that ID is resolved within
        /// this user control's naming container.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.UserControl __BuildControlActionEventNameTree() {
            global::ASP.treectrl_ascx treectrl_ascx;
            treectrl_ascx = new global::ASP.treectrl_ascx();
            this.ActionEventNameTree = treectrl_ascx;
            treectrl_ascx.InitializeAsUserControl(this.Page);
            treectrl_ascx.ID = "ActionEventNameTree";
            return treectrl_ascx;
        }
        
        /// <summary>
        /// The two literals open and close an inner container div around the tree, so they must
        /// stay paired if the markup changes; children render in the order they are added to the
        /// parser.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = __ctrl;
            __ctrl.SetAttribute("class", "wrAdminObjectNameWrapper");
            __ctrl.ID = "MainDiv";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrAdminObjectTreeContainer\">\r\n\t\t"));
            global::System.Web.UI.UserControl __ctrl1;
            __ctrl1 = this.__BuildControlActionEventNameTree();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.adminactioneventnamectrl_ascx __ctrl) {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
        }
        
        /// <summary>
        /// Base initialisation runs first, then the tree is attached, so every child and member
        /// exists before Init and the later lifecycle stages in the base class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
