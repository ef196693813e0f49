/*
 * Builds the control tree of the ~/AdminRoleFoldersFoldersCtrl.ascx user control on top of the
 * AdminRoleFoldersFoldersCtrl base class. When ASP.NET calls FrameworkInitialize,
 * __BuildControlTree appends three children in render order: a hidden var element, a line break,
 * and a div that wraps a nested reportsctrl_ascx user control. Each builder method creates its
 * control, stores it in the inherited member of the same name so base-class code can reach it,
 * sets its ID and attributes, and returns it to the caller, which adds it as a child. View state
 * is switched off for the whole tree.
 */
#pragma warning disable 1591

namespace ASP {
    
    
    /// <summary>
    /// adminrolefoldersfoldersctrl_ascx class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public class adminrolefoldersfoldersctrl_ascx : global::WebReports.UI.Controls.AdminRoleFoldersFoldersCtrl {
        
        /// <summary>
        /// Shared by all instances of this type; the constructor sets it to true once, on the first
        /// construction.
        /// </summary>
        private static bool @__initialized;
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public adminrolefoldersfoldersctrl_ascx() {
            // Binds the control to its .ascx location, so relative paths that the control resolves
            // start from there.
            this.AppRelativeVirtualPath = "~/AdminRoleFoldersFoldersCtrl.ascx";
            if ((global::ASP.adminrolefoldersfoldersctrl_ascx.@__initialized == false)) {
                global::ASP.adminrolefoldersfoldersctrl_ascx.@__initialized = true;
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
        /// Creates the hidden var element and publishes it through the inherited dialogName member.
        /// Its only child is the literal text dialogName, so the text is present in the markup
        /// while display:none keeps it out of view.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControldialogName() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("var");
            this.dialogName = @__ctrl;
            @__ctrl.ID = "dialogName";
            @__ctrl.Attributes.Add("style", "display:none");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("dialogName"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.reportsctrl_ascx @__BuildControlReportsCtrl() {
            global::ASP.reportsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.reportsctrl_ascx();
            this.ReportsCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportsCtrl";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            @__ctrl.Attributes.Add("class", "wrDialogMainDiv");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The inner div is plain markup split across this literal and the closing one below,
            // so the reports control placed between them renders inside it. That div is not a
            // server control.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "    <div class=\"wrFullWidth wrRoleFolderReportsCtrl\">\r\n" +
                        "        "));
            // The builder has already tied the nested control to this.Page with
            // InitializeAsUserControl before it is added here.
            global::ASP.reportsctrl_ascx @__ctrl1 = this.__BuildControlReportsCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "    </div>\r\n"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.adminrolefoldersfoldersctrl_ascx @__ctrl) {
            // The setting also covers every child, so none of these controls saves view state
            // across postbacks.
            @__ctrl.EnableViewState = false;
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControldialogName();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlMainDiv();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        ""));
        }
        
        /// <summary>
        /// Base initialization runs first and the tree is built next, so every child exists before
        /// the later lifecycle stages run.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
