#pragma warning disable 1591

namespace ASP {
    
    
    /// <summary>
    /// admingeneralprogrammableobjectctrl_ascx
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Compilation.ControlBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class admingeneralprogrammableobjectctrl_ascx : global::WebReports.UI.Controls.AdminGeneralProgrammableObjectCtrl {
        
        /// <summary>
        /// Profile
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// ApplicationInstance
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        private static bool @__initialized;

        /// <summary>
        /// Default constructor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public admingeneralprogrammableobjectctrl_ascx() {
            this.AppRelativeVirtualPath = "~/AdminGeneralProgrammableObjectCtrl.ascx";
            if ((global::ASP.admingeneralprogrammableobjectctrl_ascx.@__initialized == false)) {
                global::ASP.admingeneralprogrammableobjectctrl_ascx.@__initialized = true;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlCloseBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.CloseBtn = @__ctrl;
            @__ctrl.ID = "CloseBtn";
            @__ctrl.Alt = "";
            @__ctrl.Src = "Images/CloseButtonSmall.png";
            @__ctrl.Attributes["class"] = "wrAdminItemCloseBtn";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralProgrammableObjectSettings() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralProgrammableObjectSettings = @__ctrl;
            @__ctrl.ID = "AdminGeneralProgrammableObjectSettings";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Programmable Data Object Settings"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralCallTypeParamName() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralCallTypeParamName = @__ctrl;
            @__ctrl.ID = "AdminGeneralCallTypeParamName";
            @__ctrl.Attributes["data-issettingskey"] = "1";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Call Type Parameter Name"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.adminwrappedinputctrl_ascx @__BuildControlCallTypeParamName() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.CallTypeParamName = @__ctrl;
            global::System.Web.UI.UserControl @__parser = ((global::System.Web.UI.UserControl)(@__ctrl));
            @__parser.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "CallTypeParamName";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralColumnParamName() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralColumnParamName = @__ctrl;
            @__ctrl.ID = "AdminGeneralColumnParamName";
            @__ctrl.Attributes["data-issettingskey"] = "1";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Column Parameter Name"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.adminwrappedinputctrl_ascx @__BuildControlColumnParamName() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.ColumnParamName = @__ctrl;
            global::System.Web.UI.UserControl @__parser = ((global::System.Web.UI.UserControl)(@__ctrl));
            @__parser.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ColumnParamName";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralFilterParamName() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralFilterParamName = @__ctrl;
            @__ctrl.ID = "AdminGeneralFilterParamName";
            @__ctrl.Attributes["data-issettingskey"] = "1";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Filter Parameter Name"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.adminwrappedinputctrl_ascx @__BuildControlFilterParamName() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.FilterParamName = @__ctrl;
            global::System.Web.UI.UserControl @__parser = ((global::System.Web.UI.UserControl)(@__ctrl));
            @__parser.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FilterParamName";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralFullFilterParamName() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralFullFilterParamName = @__ctrl;
            @__ctrl.ID = "AdminGeneralFullFilterParamName";
            @__ctrl.Attributes["data-issettingskey"] = "1";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Full Filter Parameter Name"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.adminwrappedinputctrl_ascx @__BuildControlFullFilterParamName() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.FullFilterParamName = @__ctrl;
            global::System.Web.UI.UserControl @__parser = ((global::System.Web.UI.UserControl)(@__ctrl));
            @__parser.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FullFilterParamName";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralSortParamName() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralSortParamName = @__ctrl;
            @__ctrl.ID = "AdminGeneralSortParamName";
            @__ctrl.Attributes["data-issettingskey"] = "1";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Sort Parameter Name"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.adminwrappedinputctrl_ascx @__BuildControlSortParamName() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.SortParamName = @__ctrl;
            global::System.Web.UI.UserControl @__parser = ((global::System.Web.UI.UserControl)(@__ctrl));
            @__parser.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "SortParamName";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralDataCategoryParamName() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralDataCategoryParamName = @__ctrl;
            @__ctrl.ID = "AdminGeneralDataCategoryParamName";
            @__ctrl.Attributes["data-issettingskey"] = "1";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Data Category Parameter Name"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.adminwrappedinputctrl_ascx @__BuildControlDataCategoryParamName() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.DataCategoryParamName = @__ctrl;
            global::System.Web.UI.UserControl @__parser = ((global::System.Web.UI.UserControl)(@__ctrl));
            @__parser.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DataCategoryParamName";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralObjectIDParamName() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralObjectIDParamName = @__ctrl;
            @__ctrl.ID = "AdminGeneralObjectIDParamName";
            @__ctrl.Attributes["data-issettingskey"] = "1";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Data Object ID Parameter Name"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.adminwrappedinputctrl_ascx @__BuildControlObjectIdParamName() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.ObjectIdParamName = @__ctrl;
            global::System.Web.UI.UserControl @__parser = ((global::System.Web.UI.UserControl)(@__ctrl));
            @__parser.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ObjectIdParamName";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlTree()
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.admingeneralprogrammableobjectctrl_ascx @__ctrl) {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
            @__ctrl1 = this.@__BuildControlCloseBtn();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n<table class=\"wrAdminItemTable\">\r\n\t<tr class=\"wrAdminHeaderRow\">\r\n        <td class=\"wrAdminHeaderCell\" colspan=\"2\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.@__BuildControlAdminGeneralProgrammableObjectSettings();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.@__BuildControlAdminGeneralCallTypeParamName();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl4;
            @__ctrl4 = this.@__BuildControlCallTypeParamName();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.@__BuildControlAdminGeneralColumnParamName();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl6;
            @__ctrl6 = this.@__BuildControlColumnParamName();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl7;
            @__ctrl7 = this.@__BuildControlAdminGeneralFilterParamName();
            @__parser.AddParsedSubObject(@__ctrl7);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl8;
            @__ctrl8 = this.@__BuildControlFilterParamName();
            @__parser.AddParsedSubObject(@__ctrl8);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl9;
            @__ctrl9 = this.@__BuildControlAdminGeneralFullFilterParamName();
            @__parser.AddParsedSubObject(@__ctrl9);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl10;
            @__ctrl10 = this.@__BuildControlFullFilterParamName();
            @__parser.AddParsedSubObject(@__ctrl10);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl11;
            @__ctrl11 = this.@__BuildControlAdminGeneralSortParamName();
            @__parser.AddParsedSubObject(@__ctrl11);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl12;
            @__ctrl12 = this.@__BuildControlSortParamName();
            @__parser.AddParsedSubObject(@__ctrl12);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl13;
            @__ctrl13 = this.@__BuildControlAdminGeneralDataCategoryParamName();
            @__parser.AddParsedSubObject(@__ctrl13);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl14;
            @__ctrl14 = this.@__BuildControlDataCategoryParamName();
            @__parser.AddParsedSubObject(@__ctrl14);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl15;
            @__ctrl15 = this.@__BuildControlAdminGeneralObjectIDParamName();
            @__parser.AddParsedSubObject(@__ctrl15);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl16;
            @__ctrl16 = this.@__BuildControlObjectIdParamName();
            @__parser.AddParsedSubObject(@__ctrl16);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n</table>\r\n"));
        }
        
        /// <summary>
        /// FrameworkInitialize()
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
            // the controls of the code-behind that this compiled version does not build
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminGeneralProgrammableObjectCtrl));
        }
    }
}

#pragma warning restore 1591
