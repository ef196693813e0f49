/*
 * Renders three plain HTML buttons labelled as sync and async tests, each of which calls a
 * client-side function by name when clicked. All three buttons come from a single literal string,
 * so the server cannot reach them as controls, and a click causes no server event.
 */
namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    
    
    public class searchreportsctrl_ascx : WebReports.UI.Controls.SearchReportsCtrl {
        
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public searchreportsctrl_ascx() {
            base.AppRelativeVirtualPath = "~/SearchReportsCtrl.ascx";
            if ((searchreportsctrl_ascx.@__initialized == false)) {
                searchreportsctrl_ascx.@__initialized = true;
            }
        }

        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private void @__BuildControlTree(searchreportsctrl_ascx @__ctrl) {
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // Each onclick calls a global script function by name, so that function has to exist
            // on the page at the moment the button is clicked.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n<input type=\"button\" value=\"Sync Test\" onclick=\"SyncTest();\" />\r\n<input type=\"button\" value=\"Async Test\" onclick=\"AsyncTest();\" />\r\n<input type=\"button\" value=\"Async Test 2\" onclick=\"AsyncTest2();\" />\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
