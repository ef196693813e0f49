namespace ASP {
    
    
    public class admincustomoptionctrl_ascx : WebReports.UI.Controls.AdminCustomOptionCtrl {
        
        private static bool @__initialized;

        /// <summary>
        /// Sets the virtual path of the control.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public admincustomoptionctrl_ascx() {
            this.AppRelativeVirtualPath = "~/AdminCustomOptionCtrl.ascx";
            if ((admincustomoptionctrl_ascx.@__initialized == false)) {
                admincustomoptionctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Profile property.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// ApplicationInstance property.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }

        #region Control Tree Initialization

        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlImage __BuildControlCloseBtn() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;

            #line 10 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();

            #line default
            #line hidden
            this.CloseBtn = @__ctrl;

            #line 10 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.Alt = "";

            #line default
            #line hidden

            #line 10 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.Src = "Images/CloseButtonSmall.png";

            #line default
            #line hidden

            #line 10 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.ID = "CloseBtn";

            #line default
            #line hidden

            #line 10 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.Attributes["class"] = "wrAdminItemCloseBtn";

            #line default
            #line hidden

            #line 10 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminCustomOptionTitle() {

            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 13 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");

            #line default
            #line hidden
            this.AdminCustomOptionTitle = @__ctrl;

            #line 13 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.ID = "AdminCustomOptionTitle";

            #line default
            #line hidden

            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            #line 13 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("New Custom Option"));

            #line default
            #line hidden

            #line 13 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminCustomOptionId() {

            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 21 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");

            #line default
            #line hidden
            this.AdminCustomOptionId = @__ctrl;

            #line 21 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.ID = "AdminCustomOptionId";

            #line default
            #line hidden

            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            #line 21 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Id"));

            #line default
            #line hidden

            #line 21 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private adminwrappedinputctrl_ascx __BuildControlCustomOptionIdString() {
            ASP.adminwrappedinputctrl_ascx @__ctrl;

            #line 23 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl = new ASP.adminwrappedinputctrl_ascx();

            #line default
            #line hidden
            this.CustomOptionIdString = @__ctrl;

            #line 23 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.InitializeAsUserControl(this.Page);

            #line default
            #line hidden

            #line 23 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.ID = "CustomOptionIdString";

            #line default
            #line hidden

            #line 23 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminCustomOptionType() {

            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 30 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");

            #line default
            #line hidden
            this.AdminCustomOptionType = @__ctrl;

            #line 30 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.ID = "AdminCustomOptionType";

            #line default
            #line hidden

            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            #line 30 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Type"));

            #line default
            #line hidden

            #line 30 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlCustomOptionTypeDD() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;

            #line 33 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();

            #line default
            #line hidden
            this.CustomOptionTypeDD = @__ctrl;

            #line 33 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.ID = "CustomOptionTypeDD";

            #line default
            #line hidden

            #line 33 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";

            #line default
            #line hidden

            #line 33 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCustomOptionTypeDDWrapper() {

            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 36 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

            #line default
            #line hidden
            this.CustomOptionTypeDDWrapper = @__ctrl;

            #line 36 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.ID = "CustomOptionTypeDDWrapper";

            #line default
            #line hidden

            #line 36 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.Attributes["style"] = "position:absolute; top:-2px; bottom:0; left:0; right:0;";

            #line default
            #line hidden

            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            #line 36 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t    "));

            #line default
            #line hidden

            #line 38 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl1;
            @__ctrl1 = this.__BuildControlCustomOptionTypeDD();

            #line default
            #line hidden

            #line 38 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl1);

            #line default
            #line hidden

            #line 38 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t    "));

            #line default
            #line hidden

            #line 36 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlImage __BuildControlAdminCustomOptionAddListItemsBtn() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;

            #line 40 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();

            #line default
            #line hidden
            this.AdminCustomOptionAddListItemsBtn = @__ctrl;

            #line 40 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.ID = "AdminCustomOptionAddListItemsBtn";

            #line default
            #line hidden

            #line 40 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.Src = "Images/Add2.png";

            #line default
            #line hidden

            #line 40 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.Attributes["style"] = "position:absolute; right:0; top:0; display:none;";

            #line default
            #line hidden

            #line 40 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCtrlWrapper() {

            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 2 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

            #line default
            #line hidden
            this.CtrlWrapper = @__ctrl;

            #line 2 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.Attributes["style"] = "position:relative; margin-bottom:10px;";

            #line default
            #line hidden

            #line 2 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__ctrl.ID = "CtrlWrapper";

            #line default
            #line hidden

            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            #line 2 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));

            #line default
            #line hidden

            #line 3 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
            @__ctrl1 = this.__BuildControlCloseBtn();

            #line default
            #line hidden

            #line 3 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl1);

            #line default
            #line hidden

            #line 3 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t <table class=\"wrAdminGeneralCtrlDiv\" style=\"width:100%;\">\r\n            " +
                    "<tr class=\"wrAdminHeaderRow\">\r\n                    <td class=\"wrAdminHeaderCell" +
                    "\" colspan=\"2\">"));

            #line default
            #line hidden

            #line 11 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlAdminCustomOptionTitle();

            #line default
            #line hidden

            #line 11 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl2);

            #line default
            #line hidden

            #line 11 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            </tr>\r\n            <tr class=\"wrAdminTableRow\">\r\n            " +
                    "    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));

            #line default
            #line hidden

            #line 19 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControlAdminCustomOptionId();

            #line default
            #line hidden

            #line 19 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl3);

            #line default
            #line hidden

            #line 19 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n                <td class=\"wrAdminTableCell\">\r\n\t\t\t\t\t"));

            #line default
            #line hidden

            #line 23 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            ASP.adminwrappedinputctrl_ascx @__ctrl4;
            @__ctrl4 = this.__BuildControlCustomOptionIdString();

            #line default
            #line hidden

            #line 23 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl4);

            #line default
            #line hidden

            #line 23 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t</td>\r\n            </tr>\r\n\t\t\t<tr class=\"wrAdminTableRow\">\r\n   " +
                    "             <td class=\"wrAdminTableCell wrAdminLabelCell\">"));

            #line default
            #line hidden

            #line 28 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.__BuildControlAdminCustomOptionType();

            #line default
            #line hidden

            #line 28 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl5);

            #line default
            #line hidden

            #line 28 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n                <td class=\"wrAdminTableCell wrAdminDDWrapper\" style=\"p" +
                    "osition:relative;\">\r\n                    "));

            #line default
            #line hidden

            #line 36 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl6;
            @__ctrl6 = this.__BuildControlCustomOptionTypeDDWrapper();

            #line default
            #line hidden

            #line 36 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl6);

            #line default
            #line hidden

            #line 36 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                    "));

            #line default
            #line hidden

            #line 40 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage @__ctrl7;
            @__ctrl7 = this.__BuildControlAdminCustomOptionAddListItemsBtn();

            #line default
            #line hidden

            #line 40 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl7);

            #line default
            #line hidden

            #line 40 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                </td>\r\n            </tr>\r\n\t\t</table>\r\n"));

            #line default
            #line hidden

            #line 2 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(admincustomoptionctrl_ascx __ctrl) {

            #line 1 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlCtrlWrapper();

            #line default
            #line hidden
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);

            #line 45 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n"));

            #line default
            #line hidden

            #line 1 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\AdminCustomOptionCtrl.ascx"
            
								

#line default
#line hidden

        }
        
        /// <summary>
        /// FrameworkInitialize method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            __BuildControlTree(this);
        }

        #endregion
    }
}
