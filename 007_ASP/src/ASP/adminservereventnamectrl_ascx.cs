/*
 * Builds the child controls of a user control derived from AdminServerEventNameCtrl.
 * FrameworkInitialize runs the base setup and then __BuildControlTree, which adds one wrapper div.
 * That div holds literal markup around a nested tree control. Each builder stores its new control
 * in an inherited field (MainDiv, ServerEventNameTree) so the base class code can reach it. The
 * order of the AddParsedSubObject calls fixes the order in which the children render.
 */
namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.SessionState;
    using System.Web.Security;
    using System.Web.Profile;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    
    
    /// <summary>
    ///adminservereventnamectrl_ascx 的 UserControl
    ///</summary>
    public class adminservereventnamectrl_ascx : WebReports.UI.Controls.AdminServerEventNameCtrl {
        /// <summary>
        /// Static flag that the first constructor call in the application domain sets to true, and
        /// that then stays true; the constructor reads it only to decide whether to set it.
        /// </summary>
        private static bool @__initialized;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public adminservereventnamectrl_ascx() {
            this.AppRelativeVirtualPath = "~/AdminServerEventNameCtrl.ascx";
            if ((global::ASP.adminservereventnamectrl_ascx.@__initialized == false)) {
                global::ASP.adminservereventnamectrl_ascx.@__initialized = true;
            }
        }

        /// <summary>
        ///宣告 Profile 屬性。  	
        ///</summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                // Casts the request's profile to DefaultProfile; a profile of another type makes
                // the getter throw InvalidCastException, while a null profile comes back as null.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        ///宣告 ApplicationInstance 屬性。
        ///</summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private treectrl_ascx @__BuildControlServerEventNameTree() {
            treectrl_ascx @__ctrl;
            @__ctrl = new treectrl_ascx();
            // The tree is stored in the inherited field before it is initialized against the
            // hosting page and given the ID that its rendered client ID is built from.
            this.ServerEventNameTree = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ServerEventNameTree";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.Attributes["class"] = "wrAdminObjectNameWrapper";
            @__ctrl.ID = "MainDiv";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The inner container div is plain literal markup, not a server control, so code can
            // reach only the wrapper div and the tree.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t<div class=\"wrAdminObjectTreeContainer\">\r\n\t\t"));
            treectrl_ascx @__ctrl1;
            @__ctrl1 = this.@__BuildControlServerEventNameTree();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t</div>\r\n"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.adminservereventnamectrl_ascx @__ctrl) {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.@__BuildControlMainDiv();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // The base call runs first so any setup it does is in place before the children are
            // added under this control.
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
