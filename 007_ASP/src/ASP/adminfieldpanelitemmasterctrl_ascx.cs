/*
 * Builds a smaller admin panel: two nested wrapper divs around one field-panel item user control,
 * followed by the same Apply and OK button strip as the other admin forms. FrameworkInitialize
 * calls the base and then __BuildControlTree, which adds literal HTML and the three built controls
 * to this control in render order. Each builder stores its control in the inherited member
 * (FieldPanelItemCtrl, ApplyBtn, OkBtn) before returning it.
 */
namespace ASP {
    using System.Diagnostics;
    using System.Resources;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    using System.Security.Permissions;
    using System.Web;
    using System.Web.Caching;
    
    
    /// <summary>
    /// The members assigned by the builders are declared in AdminFieldPanelItemMasterCtrl; this
    /// class only creates them and places them in the tree.
    /// </summary>
    public class adminfieldpanelitemmasterctrl_ascx : WebReports.UI.Controls.AdminFieldPanelItemMasterCtrl {
        
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public adminfieldpanelitemmasterctrl_ascx() {
            this.AppRelativeVirtualPath = "~/AdminFieldPanelItemMasterCtrl.ascx";
            if ((adminfieldpanelitemmasterctrl_ascx.@__initialized == false)) {
                adminfieldpanelitemmasterctrl_ascx.@__initialized = true;
            }
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private adminfieldpanelitemctrl_ascx @__BuildControlFieldPanelItemCtrl() {
            adminfieldpanelitemctrl_ascx @__ctrl;
            @__ctrl = new adminfieldpanelitemctrl_ascx();

            this.FieldPanelItemCtrl = @__ctrl;
            // The nested item control is attached to the page and builds its own subtree before it
            // is added between the wrapper divs.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.Id = "FieldPanelItemCtrl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private imagebtn_ascx @__BuildControlApplyBtn() {
            imagebtn_ascx @__ctrl;
            @__ctrl = new imagebtn_ascx();

            this.ApplyBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ApplyBtn";
            // The two buttons are configured the same way as in the custom filter function form:
            // same classes, with the bold ripple on Apply only.
            @__ctrl.CssClass = "wrImageButton wrRippleButton wrRippleButtonBold";
            @__ctrl.ImageName = "";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private imagebtn_ascx @__BuildControlOkBtn() {
            imagebtn_ascx @__ctrl;
            @__ctrl = new imagebtn_ascx();

            this.OkBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "OkBtn";
            @__ctrl.CssClass = "wrImageButton wrAdminOkBtn wrRippleButton";
            @__ctrl.ImageName = "";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(adminfieldpanelitemmasterctrl_ascx @__ctrl) {
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The wrapper divs carry id attributes as well as classes, but they are literal HTML
            // rather than server controls, so server code cannot look them up by those ids.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"

<div class=""AdminMasterOuter"" id=""AdminMasterOuter"">
	<div class=""AdminMasterInner"" id=""AdminMasterInner"">
		"));
            adminfieldpanelitemctrl_ascx __ctrl1;
            __ctrl1 = this.@__BuildControlFieldPanelItemCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            // Both wrappers are closed before the separator line and the button strip open, so the
            // buttons sit outside AdminMasterOuter.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\t\r\n</div>\r\n<div class=\"wrLine wrAdminOkLine\"></div>\r\n<div cla" +
                        "ss=\"wrAdminOkBtnDiv wrMenuButtonStrip\" style=\"left:0; right:0; text-align:cente" +
                        "r;\">\r\n\t<div class=\"wrInlineContainer\">\r\n\t\t"));
            imagebtn_ascx __ctrl2;
            __ctrl2 = this.@__BuildControlApplyBtn();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            imagebtn_ascx __ctrl3;
            __ctrl3 = this.@__BuildControlOkBtn();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n</div>"));
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // The base setup runs before the tree is built; no extra step follows here.
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
