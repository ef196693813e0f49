/*
 * Builds the fixed control tree for the admin parameter dialog: two nested divs around a parameter
 * control, then a centred button strip with Apply and OK image buttons. FrameworkInitialize runs
 * the base setup and then __BuildControlTree. That method interleaves literal HTML with children
 * made by their own factory methods, so the order of children in Controls matches the markup
 * order. Each factory stores its control in an inherited field (ParameterCtrl, ApplyBtn, OkBtn)
 * before returning it, and the base class reaches the children through those fields.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.UI.Controls;

namespace ASP {
    /// <summary>
    /// adminparametermasterctrl_ascx
    ///Represents the administrative UI parameter control, which hosts the parameter control together with
    ///the Apply and OK buttons.
    /// </summary>
    public class adminparametermasterctrl_ascx : global::WebReports.UI.Controls.AdminParameterMasterCtrl {
        
        ///<summary>
        ///Gets the <see cref="System.Web.Profile.DefaultProfile"/> object.
        ///</summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
        // Casts the request's profile to DefaultProfile; if the configured profile is some other
        // type, the cast throws InvalidCastException.
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
        }
        
        ///<summary>
        ///Gets the <see cref="global_asax"/> object.
        ///</summary>
        protected global::ASP.global_asax ApplicationInstance
        {
        // Casts the running HttpApplication to the site's global_asax type; any other application
        // type makes the cast throw.
        get
        {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
        }
        
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public adminparametermasterctrl_ascx() {
            // Ties this instance to its markup file under the application root.
            this.AppRelativeVirtualPath = "~/AdminParameterMasterCtrl.ascx";
            if ((global::ASP.adminparametermasterctrl_ascx.__initialized == false)) {
                global::ASP.adminparametermasterctrl_ascx.__initialized = true;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminparameterctrl_ascx __BuildControlParameterCtrl() {
            global::ASP.adminparameterctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminparameterctrl_ascx();
            // The field is filled before InitializeAsUserControl, so the base class can reach the
            // child from the moment it exists. The ID set next becomes the child's naming segment
            // in client IDs and posted keys.
            this.ParameterCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ParameterCtrl";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.imagebtn_ascx __BuildControlApplyBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.ApplyBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ApplyBtn";
            // Apply and OK differ only in CSS: Apply adds the bold ripple class and OK adds
            // wrAdminOkBtn. Both get an empty ImageName.
            @__ctrl.CssClass = "wrImageButton wrRippleButton wrRippleButtonBold";
            @__ctrl.ImageName = "";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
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
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.adminparametermasterctrl_ascx __ctrl) {
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            // This literal opens AdminMasterOuter and AdminMasterInner. The parameter control
            // added next sits inside both divs, and the literal after it closes them before the
            // button strip starts.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<div class=\"AdminMasterOuter\" id=\"AdminMasterOuter\">\r\n\t<div class=\"AdminMasterI" +
                        "nner\" id=\"AdminMasterInner\">\r\n\t\t"));
            global::ASP.adminparameterctrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlParameterCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t</div>\t\r\n</div>\r\n<div class=\"wrLine wrAdminOkLine\"></div>\r\n<div class=" +
                        "\" wrInlineContainer wrAdminOkBtnDiv wrMenuButtonStrip\" style=\"left:0; right:0; t" +
                        "ext-align:center;\">\r\n\t"));
            global::ASP.imagebtn_ascx @__ctrl2;
            // Apply is added before OK, so Apply is first in the centred strip.
            @__ctrl2 = this.__BuildControlApplyBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            global::ASP.imagebtn_ascx @__ctrl3;
            @__ctrl3 = this.__BuildControlOkBtn();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n</div>\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // The base call runs first. Building the tree here puts every child into Controls
            // before Init, so the children take part in the page lifecycle from the start.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
