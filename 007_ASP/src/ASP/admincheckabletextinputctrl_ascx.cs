/*
 * Builds the server-side control tree for the checkable text input admin control: a wrapper div
 * that holds a toggle button, a nested wrapped input control and a checkmark image, in that order.
 * FrameworkInitialize calls the tree builder. The tree builder calls the wrapper builder, which
 * calls each child builder and appends each child between whitespace literals. This class does not
 * declare the fields the builders assign, so the base class holds the same instances once
 * initialization ends.
 */
using System.Security.Principal;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebReports.UI.Controls;

namespace ASP
{
    public class admincheckabletextinputctrl_ascx : WebReports.UI.Controls.AdminCheckableTextInputCtrl
    {
        /// <summary>
        /// Static, so every instance in the application domain shares it. The first constructor
        /// call sets it to true, and later calls leave it unchanged.
        /// </summary>
        private static bool @__initialized;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public admincheckabletextinputctrl_ascx() {
            // The app-relative path ties each instance to its markup file. It is set on every
            // construction, not only the first one.
            this.AppRelativeVirtualPath = "~/AdminCheckableTextInputCtrl.ascx";
            if ((admincheckabletextinputctrl_ascx.@__initialized == false)) {
                admincheckabletextinputctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Casts the request's profile to DefaultProfile. A profile of any other type makes the
        /// cast throw InvalidCastException.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Casts the running application object to global_asax. The cast throws
        /// InvalidCastException if the application instance is of another type.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Creates the toggle button as a plain HTML button. Setting type=button stops a click from
        /// submitting the enclosing form.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlButton @__BuildControltoggleConnStrBtn() {
            System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlButton();
            this.toggleConnStrBtn = @__ctrl;
            @__ctrl.ID = "toggleConnStrBtn";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "button");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrImageOnlyButton wrConnectionStringHidden");
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the nested input control. InitializeAsUserControl runs before any property is
        /// set, which attaches the child to this page before CssRight and InputCssClass are
        /// assigned.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private ASP.adminwrappedinputctrl_ascx @__BuildControlWrappedInputCtrl() {
            ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new ASP.adminwrappedinputctrl_ascx();
            this.WrappedInputCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "WrappedInputCtrl";
            @__ctrl.CssRight = "6px";
            @__ctrl.InputCssClass = "wrAdminCheckableTextInput";
            return @__ctrl;
        }
        
        /// <summary>
        /// The checkmark is an image, not a button, so it has no default click behaviour. Its alt
        /// text comes from the Alt property, while class and data-languageid are written as raw
        /// attributes.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlImage @__BuildControlCheckmarkBtn() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.CheckmarkBtn = @__ctrl;
            @__ctrl.Src = "Images/CheckmarkAdmin.png";
            @__ctrl.ID = "CheckmarkBtn";
            @__ctrl.Alt = "Check Connection";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminCheckmark");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "AdminGeneralCheckmarkConnectionBtn");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the wrapper div and fills it in render order: toggle button, wrapped input, then
        /// checkmark image, each preceded by a literal. Moving a builder call changes where that
        /// child's HTML appears.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminCheckableWrapper() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.AdminCheckableWrapper = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminWrapperDiv");
            @__ctrl.ID = "AdminCheckableWrapper";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    "));
            System.Web.UI.HtmlControls.HtmlButton @__ctrl1;
            @__ctrl1 = this.@__BuildControltoggleConnStrBtn();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(" <!-- EX-9430 -->\r\n\t"));
            ASP.adminwrappedinputctrl_ascx @__ctrl2;
            @__ctrl2 = this.@__BuildControlWrappedInputCtrl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlImage @__ctrl3;
            @__ctrl3 = this.@__BuildControlCheckmarkBtn();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(" \r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Appends the wrapper div and a trailing two-space literal to this control, so the wrapper
        /// is the only server control at the top level.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(admincheckabletextinputctrl_ascx @__ctrl) {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.@__BuildControlAdminCheckableWrapper();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("  "));
        }
        
        /// <summary>
        /// Base initialization runs first, then the tree is built, so every child field is assigned
        /// from this point on.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
