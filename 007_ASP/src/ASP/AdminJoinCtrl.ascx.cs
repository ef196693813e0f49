namespace ASP {
    
    
    /// <summary>
    /// adminjoinctrl_ascx class.
    /// 
    /// </summary>
    public class adminjoinctrl_ascx : WebReports.UI.Controls.AdminJoinCtrl {
        
        private static bool @__initialized;
        
        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the adminjoinctrl_ascx class.
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public adminjoinctrl_ascx() {
            ((global::System.Web.UI.UserControl)(this)).AppRelativeVirtualPath = "~/AdminJoinCtrl.ascx";
            if ((global::ASP.adminjoinctrl_ascx.@__initialized == false)) {
                global::ASP.adminjoinctrl_ascx.@__initialized = true;
            }
        }
        #endregion
        
        #region Properties
        
        /// <summary>
        /// Profile property.
        /// 
        /// </summary>
        protected new global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// ApplicationInstance property.
        /// 
        /// </summary>
        protected new global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        #endregion
        
        #region Methods
        
        #region Control Tree Building
        /// <summary>
        /// BuildControlCloseBtn
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlCloseBtn() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.CloseBtn = @__ctrl;
            @__ctrl.Alt = "";
            @__ctrl.Src = "Images/CloseButtonSmall.png";
            @__ctrl.ID = "CloseBtn";
            @__ctrl.Attributes.Add("class", "wrAdminItemCloseBtn");
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlNewJoinTitleSpan
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlNewJoinTitleSpan() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.NewJoinTitleSpan = @__ctrl;
            @__ctrl.ID = "NewJoinTitleSpan";
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("New Join"));
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlAdminJoinNameLbl
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminJoinNameLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminJoinNameLbl = @__ctrl;
            @__ctrl.ID = "AdminJoinNameLbl";
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("From Object - To Object"));
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlNameString
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.admineditablemenuitemctrl_ascx __BuildControlNameString() {
            global::ASP.admineditablemenuitemctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.admineditablemenuitemctrl_ascx();
            this.NameString = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "NameString";
            @__ctrl.KeyString = "names";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlAdminJoinColumnsLbl
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminJoinColumnsLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminJoinColumnsLbl = @__ctrl;
            @__ctrl.ID = "AdminJoinColumnsLbl";
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Join Columns"));
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlJoinColumns
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.admineditablemenuitemctrl_ascx __BuildControlJoinColumns() {
            global::ASP.admineditablemenuitemctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.admineditablemenuitemctrl_ascx();
            this.JoinColumns = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "JoinColumns";
            @__ctrl.KeyString = "joincolumns";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlAdminJoinTypeLbl
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminJoinTypeLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminJoinTypeLbl = @__ctrl;
            @__ctrl.ID = "AdminJoinTypeLbl";
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Join Type"));
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlJoinTypeDD
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlJoinTypeDD() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.JoinTypeDD = @__ctrl;
            @__ctrl.ID = "JoinTypeDD";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlAdminJoinRelationTypeLbl
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminJoinRelationTypeLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminJoinRelationTypeLbl = @__ctrl;
            @__ctrl.ID = "AdminJoinRelationTypeLbl";
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Relation Type"));
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlRelationTypeDD
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlRelationTypeDD() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.RelationTypeDD = @__ctrl;
            @__ctrl.ID = "RelationTypeDD";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlAdminJoinWeightLbl
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminJoinWeightLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminJoinWeightLbl = @__ctrl;
            @__ctrl.ID = "AdminJoinWeightLbl";
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Weight"));
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlJoinWeight
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.numericeditctrl_ascx __BuildControlJoinWeight() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            this.JoinWeight = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "JoinWeight";
            @__ctrl.Is10Pt = false;
            @__ctrl.CssClass = "wrSelect1 wrAdminFullWidthDD";
            @__ctrl.MaxValue = 100M;
            @__ctrl.Value = 0M;
            @__ctrl.BlankWhenZero = false;
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlCtrlWrapper
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCtrlWrapper() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CtrlWrapper = @__ctrl;
            @__ctrl.Attributes.Add("style", "position:relative; margin-bottom:10px;");
            @__ctrl.ID = "CtrlWrapper";
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl1;
            __ctrl1 = this.__BuildControlCloseBtn();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<table class=\"wrAdminGeneralCtrlDiv\" style=\"width:100%;\">\r\n        <tr class=\"wrAdminHeaderRow\">\r\n                <td class=\"wrAdminHeaderCell\" colspan=\"2\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlNewJoinTitleSpan();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        </tr>\r\n        <tr class=\"wrAdminTableRow\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3;
            __ctrl3 = this.__BuildControlAdminJoinNameLbl();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t\t"));
            global::ASP.admineditablemenuitemctrl_ascx __ctrl4;
            __ctrl4 = this.__BuildControlNameString();
            @__parser.AddParsedSubObject(__ctrl4);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</td>\r\n        </tr>\r\n\t\t<tr class=\"wrAdminTableRow\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl5;
            __ctrl5 = this.__BuildControlAdminJoinColumnsLbl();
            @__parser.AddParsedSubObject(__ctrl5);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t\t"));
            global::ASP.admineditablemenuitemctrl_ascx __ctrl6;
            __ctrl6 = this.__BuildControlJoinColumns();
            @__parser.AddParsedSubObject(__ctrl6);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</td>\r\n        </tr>\r\n        <tr id=\"Tr21\" class=\"wrAdminTableRow\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7;
            __ctrl7 = this.__BuildControlAdminJoinTypeLbl();
            @__parser.AddParsedSubObject(__ctrl7);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            <td class=\"wrAdminTableCell wrAdminDDWrapper\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl8;
            __ctrl8 = this.__BuildControlJoinTypeDD();
            @__parser.AddParsedSubObject(__ctrl8);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            </td>\r\n        </tr>\r\n\t\t<tr id=\"Tr1\" class=\"wrAdminTableRow\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl9;
            __ctrl9 = this.__BuildControlAdminJoinRelationTypeLbl();
            @__parser.AddParsedSubObject(__ctrl9);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            <td class=\"wrAdminTableCell wrAdminDDWrapper\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl10;
            __ctrl10 = this.__BuildControlRelationTypeDD();
            @__parser.AddParsedSubObject(__ctrl10);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            </td>\r\n        </tr>\r\n\t\t<tr class=\"wrAdminTableRow\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl11;
            __ctrl11 = this.__BuildControlAdminJoinWeightLbl();
            @__parser.AddParsedSubObject(__ctrl11);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t        <td class=\"wrAdminTableCell wrAdminDDWrapper\"> "));
            global::ASP.numericeditctrl_ascx __ctrl12;
            __ctrl12 = this.__BuildControlJoinWeight();
            @__parser.AddParsedSubObject(__ctrl12);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        </tr>\r\n\t</table>\r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlTree
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.adminjoinctrl_ascx __ctrl) {
            System.Web.UI.IParserAccessor @__parser;
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlCtrlWrapper();
            @__parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\r\n"));
        }
        #endregion
        
        /// <summary>
        /// FrameworkInitialize method.
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Compilation.WebPageBuildProvider", "9.0.0.0")]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
            // the controls of the code-behind that this compiled version does not build
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminJoinCtrl));
        }
        #endregion
    }
}

#pragma warning restore 1591
