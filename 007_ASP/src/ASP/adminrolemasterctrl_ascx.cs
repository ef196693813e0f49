/*
 * Builds the markup tree of the ~/AdminRoleMasterCtrl.ascx user control on top of the
 * AdminRoleMasterCtrl base class. __BuildControlTree runs from FrameworkInitialize and places five
 * container divs inside two plain-HTML wrapper divs: main, general, folders, objects and rows.
 * Each container holds one nested user control. A button strip with an Apply button and an OK
 * button follows. Every container builder calls its inner builder, which creates the user control,
 * ties it to this.Page with InitializeAsUserControl, stores it in the inherited member and sets
 * its ID. This tree does not set EnableViewState, so it keeps the value it inherits.
 */
#pragma warning disable 1591

namespace ASP {
    
    
    /// <summary>
    /// adminrolemasterctrl_ascx class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public class adminrolemasterctrl_ascx : global::WebReports.UI.Controls.AdminRoleMasterCtrl {
        
        /// <summary>
        /// Shared by all instances of this type; the constructor sets it to true once, on the first
        /// construction.
        /// </summary>
        private static bool @__initialized;
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public adminrolemasterctrl_ascx() {
            // Binds the control to its .ascx location, so relative paths that the control resolves
            // start from there.
            this.AppRelativeVirtualPath = "~/AdminRoleMasterCtrl.ascx";
            if ((global::ASP.adminrolemasterctrl_ascx.@__initialized == false)) {
                global::ASP.adminrolemasterctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Gets the Profile property. Provides strongly typed access
        /// to custom profiles. To use, add a profile property to the
        /// web.config file.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                // A plain cast: it throws InvalidCastException if the configured profile is
                // another type, and it yields null when Context.Profile is null.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Gets the ApplicationInstance property. Returns a
        /// strongly typed reference to the ASP.global_asax class
        /// associated with the application.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                // Casts the running application object; it throws InvalidCastException if that
                // object is not a global_asax.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Creates the nested adminrolemainctrl_ascx. The assignment to the inherited MainCtrl
        /// member is what lets base-class code reach it directly, since in the tree it is only a
        /// child of MainCtrlContainer.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminrolemainctrl_ascx @__BuildControlMainCtrl() {
            global::ASP.adminrolemainctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminrolemainctrl_ascx();
            this.MainCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "MainCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Wraps MainCtrl in a div with class wrAdminGeneralCtrlDiv. The literals before and after
        /// the child hold only line breaks and tabs, so they shape the HTML source and add no
        /// elements.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainCtrlContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainCtrlContainer = @__ctrl;
            @__ctrl.ID = "MainCtrlContainer";
            @__ctrl.Attributes.Add("class", "wrAdminGeneralCtrlDiv");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t\t"));
            global::ASP.adminrolemainctrl_ascx @__ctrl1 = this.__BuildControlMainCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the nested adminrolegeneralctrl_ascx and publishes it as GeneralCtrl, following
        /// the same steps as the MainCtrl builder.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminrolegeneralctrl_ascx @__BuildControlGeneralCtrl() {
            global::ASP.adminrolegeneralctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminrolegeneralctrl_ascx();
            this.GeneralCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GeneralCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Same pattern as MainCtrlContainer. Both divs share the same class, so in the markup they
        /// differ only by ID and by the control they wrap.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGeneralCtrlContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.GeneralCtrlContainer = @__ctrl;
            @__ctrl.ID = "GeneralCtrlContainer";
            @__ctrl.Attributes.Add("class", "wrAdminGeneralCtrlDiv");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t\t"));
            global::ASP.adminrolegeneralctrl_ascx @__ctrl1 = this.__BuildControlGeneralCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the nested adminrolefoldersctrl_ascx and publishes it as FoldersCtrl.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminrolefoldersctrl_ascx @__BuildControlFoldersCtrl() {
            global::ASP.adminrolefoldersctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminrolefoldersctrl_ascx();
            this.FoldersCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FoldersCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Container for FoldersCtrl; apart from the ID and the child, it is built the same way as
        /// the other four containers.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlFoldersCtrlContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.FoldersCtrlContainer = @__ctrl;
            @__ctrl.ID = "FoldersCtrlContainer";
            @__ctrl.Attributes.Add("class", "wrAdminGeneralCtrlDiv");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t\t"));
            global::ASP.adminrolefoldersctrl_ascx @__ctrl1 = this.__BuildControlFoldersCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the nested adminroleobjectsctrl_ascx and publishes it as ObjectsCtrl.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminroleobjectsctrl_ascx @__BuildControlObjectsCtrl() {
            global::ASP.adminroleobjectsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminroleobjectsctrl_ascx();
            this.ObjectsCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ObjectsCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Container for ObjectsCtrl; apart from the ID and the child, it is built the same way as
        /// the other four containers.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlObjectsCtrlContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ObjectsCtrlContainer = @__ctrl;
            @__ctrl.ID = "ObjectsCtrlContainer";
            @__ctrl.Attributes.Add("class", "wrAdminGeneralCtrlDiv");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t\t"));
            global::ASP.adminroleobjectsctrl_ascx @__ctrl1 = this.__BuildControlObjectsCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the nested adminrolerowsctrl_ascx and publishes it as RowsCtrl.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminrolerowsctrl_ascx @__BuildControlRowsCtrl() {
            global::ASP.adminrolerowsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminrolerowsctrl_ascx();
            this.RowsCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "RowsCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Container for RowsCtrl, the last of the five containers added inside the wrapper divs.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlRowsCtrlContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.RowsCtrlContainer = @__ctrl;
            @__ctrl.ID = "RowsCtrlContainer";
            @__ctrl.Attributes.Add("class", "wrAdminGeneralCtrlDiv");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t\t"));
            global::ASP.adminrolerowsctrl_ascx @__ctrl1 = this.__BuildControlRowsCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the Apply image button and publishes it as ApplyBtn. CssClass and ImageName are
        /// assigned after InitializeAsUserControl and before the button is added to the strip.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.imagebtn_ascx @__BuildControlApplyBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.ApplyBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ApplyBtn";
            @__ctrl.CssClass = "wrImageButton wrRippleButton wrRippleButtonBold";
            @__ctrl.ImageName = "";
            return @__ctrl;
        }
        
        /// <summary>
        /// Differs from the Apply button only in its ID and CSS classes: it adds wrAdminOkBtn and
        /// lacks wrRippleButtonBold.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.imagebtn_ascx @__BuildControlOkBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.OkBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "OkBtn";
            @__ctrl.CssClass = "wrImageButton wrAdminOkBtn wrRippleButton";
            @__ctrl.ImageName = "";
            return @__ctrl;
        }
        
        /// <summary>
        /// Adds the children to this control in the order they render. Moving a pair of
        /// AddParsedSubObject calls moves the matching elements in the output.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.adminrolemasterctrl_ascx @__ctrl) {
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // AdminMasterOuter and AdminMasterInner are plain markup inside a literal, not server
            // controls. Their ids render exactly as written and FindControl cannot reach them.
            // Their closing tags come in a later literal, so all five containers land inside both
            // of them.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\r\n" +
                        "<div class=\"AdminMasterOuter\" id=\"AdminMasterOuter\">\r\n" +
                        "\t<div class=\"AdminMasterInner\" id=\"AdminMasterInner\">\r\n" +
                        "\t\t"));
            // The containers are added in this fixed order: main, general, folders, objects, rows.
            // Only whitespace literals separate them.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlMainCtrlContainer();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlGeneralCtrlContainer();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3 = this.__BuildControlFoldersCtrlContainer();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4 = this.__BuildControlObjectsCtrlContainer();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5 = this.__BuildControlRowsCtrlContainer();
            @__parser.AddParsedSubObject(@__ctrl5);
            // Closes both wrapper divs, adds a separator div, and opens the centred button strip.
            // The strip's closing tag is in the final literal, so both buttons render inside it.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t</div>\r\n" +
                        "</div>\r\n" +
                        "<div class=\"wrLine wrAdminOkLine\"></div>\r\n" +
                        "<div class=\" wrInlineContainer wrAdminOkBtnDiv wrMenuButtonStrip\" style=\"left:0; right:0; text-align:center;\">\r\n" +
                        "\t"));
            // Apply comes first, so it renders to the left of OK in the strip.
            global::ASP.imagebtn_ascx @__ctrl6 = this.__BuildControlApplyBtn();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t"));
            global::ASP.imagebtn_ascx @__ctrl7 = this.__BuildControlOkBtn();
            @__parser.AddParsedSubObject(@__ctrl7);
            // The hidden input is plain markup, so its id stays TmpId in the output, unlike server
            // controls, whose client ids come from their naming container. It has no name
            // attribute, so a browser does not post its value with a form.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t<input type=\"hidden\" id=\"TmpId\" />\r\n" +
                        "</div>"));
        }
        
        /// <summary>
        /// Base initialization runs first and the tree is built next, so the nested controls and
        /// buttons exist before the later lifecycle stages run.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
