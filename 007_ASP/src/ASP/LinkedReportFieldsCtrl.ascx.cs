namespace ASP {
    
    
    /// <summary>
    /// linkedreportfieldsctrl_ascx class.
    /// 
    /// </summary>
    public class linkedreportfieldsctrl_ascx : WebReports.UI.Controls.LinkedReportFieldsCtrl {
        
        private static bool @__initialized;
        
        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the linkedreportfieldsctrl_ascx class.
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public linkedreportfieldsctrl_ascx() {
            ((global::System.Web.UI.UserControl)(this)).AppRelativeVirtualPath = "~/LinkedReportFieldsCtrl.ascx";
            if ((global::ASP.linkedreportfieldsctrl_ascx.@__initialized == false)) {
                global::ASP.linkedreportfieldsctrl_ascx.@__initialized = true;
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
        /// BuildControlLinkedReportFieldInfoLbl
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLinkedReportFieldInfoLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.LinkedReportFieldInfoLbl = @__ctrl;
            @__ctrl.ID = "LinkedReportFieldInfoLbl";
            @__ctrl.Attributes.Add("class", "wrLabel1 wrFullWidth wrLinkedReportFieldsTopLabel");
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlLinkedReportFromCategoryLbl
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLinkedReportFromCategoryLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.LinkedReportFromCategoryLbl = @__ctrl;
            @__ctrl.ID = "LinkedReportFromCategoryLbl";
            @__ctrl.Attributes.Add("class", "wrLabel1");
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Select field to link from"));
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlLinkedReportFromCategoryDD
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlLinkedReportFromCategoryDD() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.LinkedReportFromCategoryDD = @__ctrl;
            @__ctrl.ID = "LinkedReportFromCategoryDD";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrInputText");
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlLinkedReportToCategoryLbl
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLinkedReportToCategoryLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.LinkedReportToCategoryLbl = @__ctrl;
            @__ctrl.ID = "LinkedReportToCategoryLbl";
            @__ctrl.Attributes.Add("class", "wrLabel1 wrOptionsLeftMargin");
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Select field to link to"));
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlLinkedReportToCategoryDD
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlLinkedReportToCategoryDD() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.LinkedReportToCategoryDD = @__ctrl;
            @__ctrl.ID = "LinkedReportToCategoryDD";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrInputText");
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlLinkedReportFieldsGridCtrl
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.linkedreportfieldsgridctrl_ascx __BuildControlLinkedReportFieldsGridCtrl() {
            global::ASP.linkedreportfieldsgridctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.linkedreportfieldsgridctrl_ascx();
            this.LinkedReportFieldsGridCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "LinkedReportFieldsGridCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlFieldsGridContainer
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlFieldsGridContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.FieldsGridContainer = @__ctrl;
            @__ctrl.ID = "FieldsGridContainer";
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            global::ASP.linkedreportfieldsgridctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlLinkedReportFieldsGridCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlLinkedReportFieldsMainDiv
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLinkedReportFieldsMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.LinkedReportFieldsMainDiv = @__ctrl;
            @__ctrl.ID = "LinkedReportFieldsMainDiv";
            @__ctrl.Attributes.Add("class", "wrLinkedReportFieldsMainDiv");
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlLinkedReportFieldInfoLbl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrLinkedReportFromCategoryObjectWrapper\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlLinkedReportFromCategoryLbl();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl3;
            __ctrl3 = this.__BuildControlLinkedReportFromCategoryDD();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t\t<div class=\"wrLinkedReportToCategoryObjectWrapper\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4;
            __ctrl4 = this.__BuildControlLinkedReportToCategoryLbl();
            @__parser.AddParsedSubObject(__ctrl4);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl5;
            __ctrl5 = this.__BuildControlLinkedReportToCategoryDD();
            @__parser.AddParsedSubObject(__ctrl5);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl6;
            __ctrl6 = this.__BuildControlFieldsGridContainer();
            @__parser.AddParsedSubObject(__ctrl6);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlTree
        /// 
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.linkedreportfieldsctrl_ascx __ctrl) {
            __ctrl.EnableViewState = false;
            System.Web.UI.IParserAccessor @__parser;
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlLinkedReportFieldsMainDiv();
            @__parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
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
        }
        #endregion
    }
}

#pragma warning restore 1591
