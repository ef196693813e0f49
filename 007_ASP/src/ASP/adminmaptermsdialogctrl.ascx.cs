/*
 * Builds a dialog that shows a terms notice and two labelled text boxes, one for typing an
 * acceptance phrase and one for a full-name signature. FrameworkInitialize runs the base setup and
 * then __BuildControlTree, which appends literal HTML and three server-side elements in markup
 * order. Each builder method stores its element in an inherited field, so the base control can
 * reach the description div and both labels by name. The two text boxes are plain literal HTML
 * rather than server controls, so server code sees only the labels and the description. View state
 * is switched off for the whole control.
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
    
    
    public class adminmaptermsdialogctrl_ascx : WebReports.UI.Controls.AdminMapTermsDialogCtrl {
        
        /// <summary>
        /// Static flag shared by every instance. The constructor sets it to true on the first
        /// construction, and it then stays true for the life of the application domain.
        /// </summary>
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public adminmaptermsdialogctrl_ascx() {
            // Sets the virtual path of the markup this class renders, before any control tree is
            // built.
            base.AppRelativeVirtualPath = "~/AdminMapTermsDialogCtrl.ascx";
            if ((adminmaptermsdialogctrl_ascx.@__initialized == false)) {
                adminmaptermsdialogctrl_ascx.@__initialized = true;
            }
        }

        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                // Casts the current request's profile to DefaultProfile. If the configured profile
                // is of another type, the cast throws InvalidCastException.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        protected global_asax ApplicationInstance {
            get {
                // If the running application object is not a global_asax, the cast throws
                // InvalidCastException.
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminMapTermsDescription() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // The field is assigned before the element is returned, so base-class code can use the
            // div once the tree is built.
            this.AdminMapTermsDescription = @__ctrl;
            @__ctrl.ID = "AdminMapTermsDescription";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The whole notice, including its link, is fixed literal markup placed inside the div.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("<p>eWebReports uses the Google Charts API to provide mapping functionality.</p><p>Please read through the terms available here:<br /><a href=\"https://developers.google.com/chart/terms#license\" target=\"_blank\">https://developers.google.com/chart/terms#license</a></p>"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminMapTermsAcceptLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.AdminMapTermsAcceptLbl = @__ctrl;
            @__ctrl.ID = "AdminMapTermsAcceptLbl";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "display:block");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("for", "MapTermsAcceptInput");
            // The for attribute set above matches the id of a literal input written later in
            // __BuildControlTree. That input is not a server control, so its id is emitted
            // unchanged and the label stays paired with it.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("To indicate that you accept the terms, type \"<strong>I accept</strong>\" into the input box:"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminMapTermsSignatureLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.AdminMapTermsSignatureLbl = @__ctrl;
            @__ctrl.ID = "AdminMapTermsSignatureLbl";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "display:block");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("for", "MapTermsSignatureInput");
            // Same pairing as the acceptance label: the for attribute names the signature input,
            // which is written as literal HTML with exactly that id.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Your digital signature (full name):"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void @__BuildControlTree(adminmaptermsdialogctrl_ascx @__ctrl) {
            // With view state off on the control, none of its children save state in the page's
            // hidden view state field either.
            @__ctrl.EnableViewState = false;
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // Children are appended in the order they appear in the HTML: the opening wrappers,
            // the description div, the acceptance block, the signature block, then the closing
            // tags spread over the literals that follow.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div id=\"MainDiv\">\r\n\t<div class=\"wrDialogContentContainer\">\r\n\t\t<div class=\"wrMapTermsInnerDiv\">\r\n\t\t\t<div id=\"MapTermsMeasureDiv\">\r\n\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlAdminMapTermsDescription();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\t\t\t\t<div class=\"wrMapTermsAcceptInput\">\r\n\t\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlAdminMapTermsAcceptLbl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t<input type=\"text\" id=\"MapTermsAcceptInput\" class=\"\" />\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrMapTermsSignatureInput\">\r\n\t\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3 = this.__BuildControlAdminMapTermsSignatureLbl();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t<input type=\"text\" id=\"MapTermsSignatureInput\" class=\"\" />\r\n\t\t\t\t</div>\r\n\t\t\t</div>\r\n\t\t</div>\r\n\t</div>\r\n</div>"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // The base setup runs first, so the tree is built on an already initialized control.
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
