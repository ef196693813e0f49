/*
 * Builds a progress bar from one server-side container div, stored in the inherited MainDiv field.
 * The container's contents are fixed literal HTML: a percentage bar div holding an indicator div.
 * Only the container is reachable from server code; the inner divs carry plain ids and classes
 * written into the HTML as they are. View state is off.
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
    
    
    public class progressbarctrl_ascx : WebReports.UI.Controls.ProgressBarCtrl {
        
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public progressbarctrl_ascx() {
            base.AppRelativeVirtualPath = "~/ProgressBarCtrl.ascx";
            if ((progressbarctrl_ascx.@__initialized == false)) {
                progressbarctrl_ascx.@__initialized = true;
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
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // The container is stored in the inherited field so base-class code can reach it by
            // name.
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrProgressBarContainer");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The bar and indicator are literal text, so their ids are emitted unchanged and they
            // cannot be reached as server controls.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div id=\"PcntBar\" class=\"wrProgressBarPcntBar\">\r\n\t\t<div id=\"ActiveIndicator\" class=\"wrProgressBarPeg\"></div>\r\n\t</div>\r\n"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void @__BuildControlTree(progressbarctrl_ascx @__ctrl) {
            // View state is turned off for the bar and for everything inside it.
            @__ctrl.EnableViewState = false;
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
