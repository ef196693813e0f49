/*
 * Builds the fixed control tree of the general admin panel: a header table labelled Parameter and
 * Value, ten div containers that each wrap one user control, and a strip with Apply and OK
 * buttons. FrameworkInitialize calls __BuildControlTree, which calls the builder methods in page
 * order and appends each result to this control's children, with literal HTML between them. Each
 * builder stores the control it creates in a member inherited from AdminGeneralMasterCtrl, so
 * base-class code can reach these instances directly. The opening and closing tags of the outer
 * divs sit in separate literals, so the order of the AddParsedSubObject calls is what keeps the
 * rendered markup balanced.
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
    
    
    /// <summary>
    /// Adds the child tree to the behaviour inherited from
    /// WebReports.UI.Controls.AdminGeneralMasterCtrl. The base type supplies every member the
    /// builders assign, from AdminGeneralParameter through OkBtn and the ETL pair.
    /// </summary>
    public class admingeneralmasterctrl_ascx : WebReports.UI.Controls.AdminGeneralMasterCtrl {
        
        /// <summary>
        /// Casts the request's profile to DefaultProfile. The explicit cast yields null when
        /// Context.Profile is null and throws InvalidCastException when the profile object is of
        /// another type.
        /// </summary>
        protected DefaultProfile Profile {
            get {
                return ((DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Applies the same kind of cast to the application object. It works only when the running
        /// application instance derives from global_asax; otherwise it throws InvalidCastException.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Static, so one value is shared by every instance in the application domain. The first
        /// constructor call sets it to true, and later calls leave it unchanged.
        /// </summary>
        private static bool __initialized;
        
        /// <summary>
        /// Runs before FrameworkInitialize, so at this point no child controls exist yet and every
        /// member set by the builders is still unassigned.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public admingeneralmasterctrl_ascx() {
            // The app-relative path tells the control which .ascx it stands for, and ResolveUrl
            // calls on it resolve relative URLs against that file's folder rather than the hosting
            // page's folder.
            this.AppRelativeVirtualPath = "~/AdminGeneralMasterCtrl.ascx";
            if ((admingeneralmasterctrl_ascx.@__initialized == false)) {
                admingeneralmasterctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Creates the span that holds the literal text Parameter. The span is stored in
        /// AdminGeneralParameter before its ID is set, and the caller places it inside the first
        /// header cell.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralParameter() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralParameter = @__ctrl;
            @__ctrl.ID = "AdminGeneralParameter";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Parameter"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the span for the second header cell. Its text is a LiteralControl child, so code
        /// that sets InnerText or InnerHtml on AdminGeneralValue replaces that child rather than
        /// adding to it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralValue() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralValue = @__ctrl;
            @__ctrl.ID = "AdminGeneralValue";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Value"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Every user-control builder here follows the same steps: construct the control, store it
        /// in the base-class member, call InitializeAsUserControl with the hosting page so the
        /// child builds its own tree, then set the ID. The ID drives FindControl lookups and client
        /// ids, so renaming it changes both.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private admingeneralmainctrl_ascx __BuildControlMainCtrl() {
            admingeneralmainctrl_ascx @__ctrl;
            @__ctrl = new admingeneralmainctrl_ascx();
            this.MainCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "MainCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Wraps MainCtrl in a div with class wrAdminGeneralCtrlDiv, the class all ten containers
        /// share. The div is kept in MainCtrlContainer, so base-class code can address the
        /// container apart from the control inside it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainCtrlContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainCtrlContainer = @__ctrl;
            @__ctrl.ID = "MainCtrlContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminGeneralCtrlDiv");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            // The child is built only here, between the two whitespace literals. The container
            // ends with three children in order: a literal, MainCtrl, and a literal.
            admingeneralmainctrl_ascx __ctrl1 = this.__BuildControlMainCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Uses the same construct, store, initialize and name steps as the MainCtrl builder, here
        /// for CultureCtrl.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private admingeneralculturectrl_ascx __BuildControlCultureCtrl() {
            admingeneralculturectrl_ascx @__ctrl;
            @__ctrl = new admingeneralculturectrl_ascx();
            this.CultureCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "CultureCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Second container in page order. It matches the MainCtrl container apart from the child
        /// it wraps and the IDs.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCultureCtrlContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CultureCtrlContainer = @__ctrl;
            @__ctrl.ID = "CultureCtrlContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminGeneralCtrlDiv");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            admingeneralculturectrl_ascx __ctrl1 = this.__BuildControlCultureCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds FeatureCtrl. It is initialized against the page before it receives its ID, like
        /// every other user control here.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private admingeneralfeaturectrl_ascx __BuildControlFeatureCtrl() {
            admingeneralfeaturectrl_ascx @__ctrl;
            @__ctrl = new admingeneralfeaturectrl_ascx();
            this.FeatureCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FeatureCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Third container. It holds FeatureCtrl between the same two whitespace literals.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlFeatureCtrlContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.FeatureCtrlContainer = @__ctrl;
            @__ctrl.ID = "FeatureCtrlContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminGeneralCtrlDiv");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            admingeneralfeaturectrl_ascx __ctrl1 = this.__BuildControlFeatureCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds ProgrammableObjectCtrl and stores it in the member of the same name before naming
        /// it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private admingeneralprogrammableobjectctrl_ascx __BuildControlProgrammableObjectCtrl() {
            admingeneralprogrammableobjectctrl_ascx @__ctrl;
            @__ctrl = new admingeneralprogrammableobjectctrl_ascx();
            this.ProgrammableObjectCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ProgrammableObjectCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Fourth container, wrapping ProgrammableObjectCtrl with the shared class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlProgrammableObjectCtrlContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ProgrammableObjectCtrlContainer = @__ctrl;
            @__ctrl.ID = "ProgrammableObjectCtrlContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminGeneralCtrlDiv");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            admingeneralprogrammableobjectctrl_ascx __ctrl1 = this.__BuildControlProgrammableObjectCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds FilterCtrl using the same steps as the other user-control builders.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private admingeneralfilterctrl_ascx __BuildControlFilterCtrl() {
            admingeneralfilterctrl_ascx @__ctrl;
            @__ctrl = new admingeneralfilterctrl_ascx();
            this.FilterCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FilterCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Fifth container, for FilterCtrl.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlFilterCtrlContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.FilterCtrlContainer = @__ctrl;
            @__ctrl.ID = "FilterCtrlContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminGeneralCtrlDiv");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            admingeneralfilterctrl_ascx __ctrl1 = this.__BuildControlFilterCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds DatabaseCtrl and assigns it before the ID is set, like the others.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private admingeneraldatabasectrl_ascx __BuildControlDatabaseCtrl() {
            admingeneraldatabasectrl_ascx @__ctrl;
            @__ctrl = new admingeneraldatabasectrl_ascx();
            this.DatabaseCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DatabaseCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Sixth container, wrapping DatabaseCtrl.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDatabaseCtrlContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DatabaseCtrlContainer = @__ctrl;
            @__ctrl.ID = "DatabaseCtrlContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminGeneralCtrlDiv");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            admingeneraldatabasectrl_ascx __ctrl1 = this.__BuildControlDatabaseCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds RemoteExecutionCtrl and stores it in its base-class member.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private admingeneralremoteexecutionctrl_ascx __BuildControlRemoteExecutionCtrl() {
            admingeneralremoteexecutionctrl_ascx @__ctrl;
            @__ctrl = new admingeneralremoteexecutionctrl_ascx();
            this.RemoteExecutionCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "RemoteExecutionCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Seventh container, for RemoteExecutionCtrl.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlRemoteExecutionCtrlContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.RemoteExecutionCtrlContainer = @__ctrl;
            @__ctrl.ID = "RemoteExecutionCtrlContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminGeneralCtrlDiv");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            admingeneralremoteexecutionctrl_ascx __ctrl1 = this.__BuildControlRemoteExecutionCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds UserCtrl and initializes it against the hosting page.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private admingeneraluserctrl_ascx __BuildControlUserCtrl() {
            admingeneraluserctrl_ascx @__ctrl;
            @__ctrl = new admingeneraluserctrl_ascx();
            this.UserCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "UserCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Eighth container, for UserCtrl.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlUserCtrlContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.UserCtrlContainer = @__ctrl;
            @__ctrl.ID = "UserCtrlContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminGeneralCtrlDiv");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            admingeneraluserctrl_ascx __ctrl1 = this.__BuildControlUserCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds OtherCtrl, the last child made by a builder method; the ETL control that follows
        /// is created inline instead.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private admingeneralotherctrl_ascx __BuildControlOtherCtrl() {
            admingeneralotherctrl_ascx @__ctrl;
            @__ctrl = new admingeneralotherctrl_ascx();
            this.OtherCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "OtherCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Ninth container, for OtherCtrl. It is the last container appended through a builder
        /// method.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlOtherCtrlContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.OtherCtrlContainer = @__ctrl;
            @__ctrl.ID = "OtherCtrlContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminGeneralCtrlDiv");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            admingeneralotherctrl_ascx __ctrl1 = this.__BuildControlOtherCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the Apply button for the bottom strip. Its CssClass holds three space-separated
        /// classes and adds wrRippleButtonBold, where the OK button has wrAdminOkBtn instead.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private imagebtn_ascx __BuildControlApplyBtn() {
            imagebtn_ascx @__ctrl;
            @__ctrl = new imagebtn_ascx();
            this.ApplyBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ApplyBtn";
            @__ctrl.CssClass = "wrImageButton wrRippleButton wrRippleButtonBold";
            @__ctrl.ImageName = "";
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the OK button. It is appended after Apply, so it renders after Apply inside the
        /// centred strip.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private imagebtn_ascx __BuildControlOkBtn() {
            imagebtn_ascx @__ctrl;
            @__ctrl = new imagebtn_ascx();
            this.OkBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "OkBtn";
            @__ctrl.CssClass = "wrImageButton wrAdminOkBtn wrRippleButton";
            @__ctrl.ImageName = "";
            return @__ctrl;
        }
        
        /// <summary>
        /// Appends the whole tree to the control passed in; FrameworkInitialize passes this. The
        /// builders still write to this instance's members, so passing any other instance would put
        /// the children on that one and the members on this one.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(admingeneralmasterctrl_ascx __ctrl) {
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            // Opens AdminMasterOuter, AdminMasterInner and the header table, and leaves the first
            // header cell open for the Parameter span. Both divs stay open until the literal that
            // follows the ETL container, so every container added in between lands inside
            // AdminMasterInner.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div class=\"AdminMasterOuter\" id=\"AdminMasterOuter\">\r\n\t<div class=\"AdminMasterInner\" " +
                        "id=\"AdminMasterInner\">\r\n\t\t<table class=\"wrAdminGeneralMasterTable\">\r\n            " +
                        "<tr class=\"wrAdminGridHeader\" style=\"font-weight:bold;\">\r\n                " +
                        "<td class=\"wrAdminLabelCell\" style=\"text-align: center; font-size:10pt;\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlAdminGeneralParameter();
            @__parser.AddParsedSubObject(__ctrl1);
            // Closes the Parameter cell and opens the Value cell, so both spans sit in the same
            // header row.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n                <td style=\"text-align: center; font-size:10pt;\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlAdminGeneralValue();
            @__parser.AddParsedSubObject(__ctrl2);
            // Ends the header table. The ten containers that follow are siblings of the table
            // inside AdminMasterInner.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            </tr>\r\n\t\t</table>\r\n\t\t"));
            // Containers are appended in a fixed order: Main, Culture, Feature,
            // ProgrammableObject, Filter, Database, RemoteExecution, User, Other, then ETL. This
            // is also their order in the rendered HTML and among this control's children.
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3 = this.__BuildControlMainCtrlContainer();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4 = this.__BuildControlCultureCtrlContainer();
            @__parser.AddParsedSubObject(__ctrl4);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl5 = this.__BuildControlFeatureCtrlContainer();
            @__parser.AddParsedSubObject(__ctrl5);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl6 = this.__BuildControlProgrammableObjectCtrlContainer();
            @__parser.AddParsedSubObject(__ctrl6);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7 = this.__BuildControlFilterCtrlContainer();
            @__parser.AddParsedSubObject(__ctrl7);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl8 = this.__BuildControlDatabaseCtrlContainer();
            @__parser.AddParsedSubObject(__ctrl8);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl9 = this.__BuildControlRemoteExecutionCtrlContainer();
            @__parser.AddParsedSubObject(__ctrl9);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl10 = this.__BuildControlUserCtrlContainer();
            @__parser.AddParsedSubObject(__ctrl10);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl11 = this.__BuildControlOtherCtrlContainer();
            @__parser.AddParsedSubObject(__ctrl11);
            // this version has no ETL page: it goes last, in its container like the others
            this.EtlCtrlContainer = new System.Web.UI.HtmlControls.HtmlGenericControl("div") { ID = "EtlCtrlContainer" };
            // Writing Attributes["class"] sets the same class attribute that the other containers
            // receive through IAttributeAccessor.SetAttribute.
            this.EtlCtrlContainer.Attributes["class"] = "wrAdminGeneralCtrlDiv";
            // AdminMarkup.Ctrl receives this control and the ID EtlCtrl and returns an
            // admingeneraletlctrl_ascx, which is stored in EtlCtrl. AdminMarkup.Add then takes the
            // container and that control, before the container joins this control's children.
            this.EtlCtrl = AdminMarkup.Ctrl<admingeneraletlctrl_ascx>(this, "EtlCtrl");
            AdminMarkup.Add(this.EtlCtrlContainer, this.EtlCtrl);
            // Only at this point does the ETL container enter the tree, last of the ten.
            @__parser.AddParsedSubObject(this.EtlCtrlContainer);
            // Closes AdminMasterInner and AdminMasterOuter, draws the wrLine separator, then opens
            // the centred button strip. Moving a container below this literal would place it
            // outside both divs, and dropping the literal would leave the outer divs unclosed.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n</div>\r\n<div class=\"wrLine wrAdminOkLine\"></div>\r\n<div class=\" wrIn" +
                        "lineContainer wrAdminOkBtnDiv wrMenuButtonStrip\" style=\"left:0; right:0; text-a" +
                        "lign:center;\">\r\n\t"));
            imagebtn_ascx __ctrl12 = this.__BuildControlApplyBtn();
            @__parser.AddParsedSubObject(__ctrl12);
            // Only whitespace separates the two buttons, so any gap between them comes from their
            // CSS classes.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            imagebtn_ascx __ctrl13 = this.__BuildControlOkBtn();
            @__parser.AddParsedSubObject(__ctrl13);
            // Closes the button strip, which completes the tree.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>\r\n"));
        }
        
        /// <summary>
        /// The base call runs first, then the tree is built. Every member assigned above is
        /// therefore filled before this control's Init phase, so base-class handlers can use them.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            __BuildControlTree(this);
        }
    }
}
