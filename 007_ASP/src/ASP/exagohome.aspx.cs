/*
 * Defines the page handler that emits a full HTML document hosting one embedded reports user
 * control inside a full-window container. On its first run per application domain, the constructor
 * records the page and its user-control files as wrapped file dependencies in a static field.
 * FrameworkInitialize then builds the tree and attaches those dependencies to each instance.
 * __BuildControlTree turns off view state and event validation, applies the culture, and appends
 * the doctype, head and form in document order. The head carries the title, a viewport meta tag
 * and inline styles, and the form wraps the user control. The page requires session state through
 * IRequiresSessionState.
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
    
    
    public class exagohome_aspx : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, System.Web.IHttpHandler {
        
        /// <summary>
        /// Set by __BuildControlHead1; other code reaches the head element through this field.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        
        /// <summary>
        /// Holds the single embedded user control created in __BuildControlWebReportsCtrl.
        /// </summary>
        protected webreportsctrl_ascx WebReportsCtrl;
        
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        
        private static bool @__initialized;
        
        /// <summary>
        /// Wrapped dependency list shared by every instance. The constructor fills it once, and
        /// FrameworkInitialize reads it.
        /// </summary>
        private static object @__fileDependencies;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public exagohome_aspx() {
            // The page reports this as its own path, and the same path is the third entry in the
            // dependency list below.
            this.AppRelativeVirtualPath = "~/LanvalinHome.aspx";
            // Only the first construction builds the list. It has eleven paths, the page itself
            // plus ten user-control files, which ties the page to each of those files.
            if ((exagohome_aspx.@__initialized == false)) {
                string[] dependencies = new string[11];
                dependencies[0] = "~/TreeCtrl.ascx";
                dependencies[1] = "~/PopupMenuCtrl.ascx";
                dependencies[2] = "~/LanvalinHome.aspx";
                dependencies[3] = "~/SplitterCtrl.ascx";
                dependencies[4] = "~/WebReportsCtrl.ascx";
                dependencies[5] = "~/FileUploadCtrl.ascx";
                dependencies[6] = "~/ReportsCtrl.ascx";
                dependencies[7] = "~/GettingStartedCtrl.ascx";
                dependencies[8] = "~/ImageBtn.ascx";
                dependencies[9] = "~/TabCtrl.ascx";
                dependencies[10] = "~/ExportSelectCtrl.ascx";
                exagohome_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                // The flag is set after the field is filled, so later instances skip the whole
                // block.
                exagohome_aspx.@__initialized = true;
            }
        }
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Returning false means handlers such as Page_Load are not hooked up by name; events must
        /// be attached explicitly.
        /// </summary>
        protected override bool SupportAutoEvents {
            get {
                return false;
            }
        }
        
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTitle @__BuildControl__control2() {
            System.Web.UI.HtmlControls.HtmlTitle @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlTitle();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Lanvalin"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlMeta @__BuildControl__control3() {
            System.Web.UI.HtmlControls.HtmlMeta @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlMeta();
            @__ctrl.Name = "viewport";
            // The page width follows the device width, at an initial zoom of one.
            @__ctrl.Content = "width=device-width, initial-scale=1";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlHead @__BuildControlHead1() {
            System.Web.UI.HtmlControls.HtmlHead @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlHead("head");
            this.Head1 = @__ctrl;
            @__ctrl.ID = "Head1";
            System.Web.UI.HtmlControls.HtmlTitle @__ctrl1 = this.@__BuildControl__control2();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            System.Web.UI.HtmlControls.HtmlMeta @__ctrl2 = this.@__BuildControl__control3();
            @__parser.AddParsedSubObject(@__ctrl2);
            // The inline styles make html and body fill the window and pin the container div to
            // all four edges, so the embedded control gets the whole viewport. Overflow hidden on
            // html stops the document itself from scrolling.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        <style type=\"text/css\">\r\n            html, body { height:100%; width:100%; margin:0; padding:0; overflow:auto; background-color: #FEFDFD; }\r\n\t\t\thtml { overflow: hidden; } /* Prevents \"bounce scroll\" on the body in MacOS and iOS */\r\n            #WebReportsContainer { position:absolute; top:0; bottom:0; left:0; right:0; overflow:hidden; }\r\n        </style>\r\n    "));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.webreportsctrl_ascx @__BuildControlWebReportsCtrl() {
            global::ASP.webreportsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.webreportsctrl_ascx();
            this.WebReportsCtrl = @__ctrl;
            ((System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            // The ID is assigned only after InitializeAsUserControl, called above, has tied the
            // new control to this page.
            @__ctrl.ID = "WebReportsCtrl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlForm @__BuildControlform1() {
            System.Web.UI.HtmlControls.HtmlForm @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlForm();
            this.form1 = @__ctrl;
            @__ctrl.ID = "form1";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The user control sits inside the div with id WebReportsContainer, which is the
            // element the head's inline styles pin to the window edges.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            <div>\r\n                <div id=\"WebReportsContainer\">\r\n                    "));
            global::ASP.webreportsctrl_ascx @__ctrl1 = this.@__BuildControlWebReportsCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                </div>\r\n            </div>\r\n        "));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void @__BuildControlTree(exagohome_aspx @__ctrl) {
            // Page-wide settings come before any child is added: view state off, event validation
            // off, and view state encryption never applied.
            @__ctrl.EnableViewState = false;
            @__ctrl.EnableEventValidation = false;
            @__ctrl.ViewStateEncryptionMode = System.Web.UI.ViewStateEncryptionMode.Never;
            // InitializeCulture runs here, before any child control is created.
            this.InitializeCulture();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The doctype and the opening html tag are plain text. The head and the form follow as
            // server controls, and then the closing markup.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/transitional.dtd\">\r\n\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n    "));
            System.Web.UI.HtmlControls.HtmlHead @__ctrl1 = this.@__BuildControlHead1();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    <body>\r\n        "));
            System.Web.UI.HtmlControls.HtmlForm @__ctrl2 = this.@__BuildControlform1();
            @__parser.AddParsedSubObject(@__ctrl2);
            // After the form come a style block containing only CSS comments and the closing body
            // and html tags.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        <style type=\"text/css\">\r\n        \t/* Styles can be overidden here like this: .wrDynamicTabItemSelected { color:red; }\r\n\t\t\tPlease duplicate this file (LanvalinHome.aspx) to your own aspx page, since this file will be recreated during next install\r\n            See technical guide for additional information */\r\n\r\n\t\t\t/* Sample style to add a small company logo to the top of the main left toolbar */\r\n\t\t\t/*.wrMainLeftPaneLogo {\r\n\t\t\t\tdisplay: inline-block;\r\n\t\t\t\tbackground-image: url(Images/MyCompanyLogo.png);\r\n\t\t\t}*/\r\n        </style>\r\n    </body>\r\n</html>\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
            // Dependencies are attached after the tree is built, using the static list prepared by
            // the first constructor run.
            this.AddWrappedFileDependencies(exagohome_aspx.@__fileDependencies);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public override int GetTypeHashCode() {
            return 784509533;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            // Processing is left entirely to the base Page pipeline.
            base.ProcessRequest(context);
        }
    }
}
