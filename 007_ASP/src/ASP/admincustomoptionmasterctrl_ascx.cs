/*
 * Builds the server control tree for an admin custom-option dialog on top of
 * AdminCustomOptionMasterCtrl. When FrameworkInitialize runs, __BuildControlTree appends children
 * in render order: wrapper markup, the custom-option control, a separator and button strip, then
 * an Apply button and an OK button. Each child builder creates its control, stores it in the
 * matching base-class field, binds it to the page and sets its ID. The base class can then reach
 * the children through those fields once the tree exists.
 */
namespace ASP {
    using System.Resources;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Compilation;
    using System.Web.Security;
    using System.Web.Profile;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using WebReports.UI.Controls;
    
    public class admincustomoptionmasterctrl_ascx : WebReports.UI.Controls.AdminCustomOptionMasterCtrl {
        /// <summary>
        /// Static, so there is one flag per application domain; the constructor turns it true the
        /// first time any instance is built.
        /// </summary>
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public admincustomoptionmasterctrl_ascx() {
            // The app-relative path links this instance to its markup location, which ASP.NET uses
            // when resolving relative URLs inside the control.
            this.AppRelativeVirtualPath = "~/AdminCustomOptionMasterCtrl.ascx";
            if ((global::ASP.admincustomoptionmasterctrl_ascx.__initialized == false)) {
                global::ASP.admincustomoptionmasterctrl_ascx.__initialized = true;
            }
        }
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                // This is a direct cast, so if the context holds a profile of another type it
                // throws InvalidCastException instead of returning null.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.admincustomoptionctrl_ascx __BuildControlCustomOptionCtrl() {
            global::ASP.admincustomoptionctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.admincustomoptionctrl_ascx();
            // The field is stored first, then InitializeAsUserControl binds the control to the
            // current page, which a user control created in code needs to join the page lifecycle;
            // the ID is set last.
            this.CustomOptionCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "CustomOptionCtrl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.imagebtn_ascx __BuildControlApplyBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.ApplyBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ApplyBtn";
            // Both buttons share the ripple classes, but only Apply gets the bold variant and only
            // OK gets wrAdminOkBtn.
            @__ctrl.CssClass = "wrImageButton wrRippleButton wrRippleButtonBold";
            @__ctrl.ImageName = "";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.imagebtn_ascx __BuildControlOkBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.OkBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "OkBtn";
            @__ctrl.CssClass = "wrImageButton wrAdminOkBtn wrRippleButton";
            @__ctrl.ImageName = "";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.admincustomoptionmasterctrl_ascx @__ctrl) {
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            
            // The AdminMasterOuter and AdminMasterInner divs are literal text, not server
            // controls, so FindControl cannot reach them and their ids exist only in the rendered
            // HTML.
            @__parser.AddParsedSubObject(new LiteralControl("\r\n\r\n<div class=\"AdminMasterOuter\" id=\"AdminMasterOuter\">\r\n\t<div class=\"AdminMasterInner\" id=\"AdminMasterInner\">\r\n\t\t"));
            
            global::ASP.admincustomoptionctrl_ascx __ctrl1 = this.__BuildControlCustomOptionCtrl();
            
            @__parser.AddParsedSubObject(__ctrl1);
            
            // The closing tags end both wrappers before the button strip opens, so the
            // custom-option control sits inside the wrappers while the buttons render below them,
            // centered by the inline style.
            @__parser.AddParsedSubObject(new LiteralControl("\r\n\t</div>\t\r\n</div>\r\n<div class=\"wrLine wrAdminOkLine\"></div>\r\n<div class=\"wrAdminOkBtnDiv wrMenuButtonStrip\" style=\"left:0; right:0; text-align:center;\">\r\n\t<div class=\"wrInlineContainer\">\r\n\t\t"));
            
            // Apply is built and added before OK, so Apply renders first in the strip; swapping
            // these steps swaps the buttons on screen.
            global::ASP.imagebtn_ascx __ctrl2 = this.__BuildControlApplyBtn();
            
            @__parser.AddParsedSubObject(__ctrl2);
            
            @__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t"));
            
            global::ASP.imagebtn_ascx __ctrl3 = this.__BuildControlOkBtn();
            
            @__parser.AddParsedSubObject(__ctrl3);
            
            @__parser.AddParsedSubObject(new LiteralControl("\r\n\t</div>\r\n</div>"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // Base initialization runs first, then the children are appended to this control
            // itself; running the tree builder a second time would add a second copy of every
            // child.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
