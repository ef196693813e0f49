namespace ASP {
    
    
    public class gaugetypectrl_ascx : WebReports.UI.Controls.GaugeTypeCtrl {
        
        private static bool @__initialized;

        /// <summary>
        /// Sets the virtual path of the control.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public gaugetypectrl_ascx() {
            this.AppRelativeVirtualPath = "~/GaugeTypeCtrl.ascx";
            if ((gaugetypectrl_ascx.@__initialized == false)) {
                gaugetypectrl_ascx.@__initialized = true;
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
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGaugeWizardTypeLbl() {

            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 12 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");

            #line default
            #line hidden
            this.GaugeWizardTypeLbl = @__ctrl;

            #line 12 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.ID = "GaugeWizardTypeLbl";

            #line default
            #line hidden

            #line 12 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.Attributes["class"] = "wrLegend2";

            #line default
            #line hidden

            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            #line 12 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Type"));

            #line default
            #line hidden

            #line 12 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlImage __BuildControlGaugeWizardGaugeTypeAngularButton() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;

            #line 18 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();

            #line default
            #line hidden
            this.GaugeWizardGaugeTypeAngularButton = @__ctrl;

            #line 18 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            ((System.Web.UI.HtmlControls.HtmlImage)(@__ctrl)).Src = "Images/GaugeTypeAngular.png";

            #line default
            #line hidden

            #line 18 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.ID = "GaugeWizardGaugeTypeAngularButton";

            #line default
            #line hidden

            #line 18 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.Attributes["class"] = "wrChartWizardChartTypeCategoryButton";

            #line default
            #line hidden

            #line 18 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlImage __BuildControlGaugeWizardGaugeTypeLinearButton() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;

            #line 19 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();

            #line default
            #line hidden
            this.GaugeWizardGaugeTypeLinearButton = @__ctrl;

            #line 19 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            ((System.Web.UI.HtmlControls.HtmlImage)(@__ctrl)).Src = "Images/GaugeTypeLinear.png";

            #line default
            #line hidden

            #line 19 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.ID = "GaugeWizardGaugeTypeLinearButton";

            #line default
            #line hidden

            #line 19 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.Attributes["class"] = "wrChartWizardChartTypeCategoryButton";

            #line default
            #line hidden

            #line 19 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlImage __BuildControlGaugeWizardGaugeTypeBulbButton() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;

            #line 20 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();

            #line default
            #line hidden
            this.GaugeWizardGaugeTypeBulbButton = @__ctrl;

            #line 20 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            ((System.Web.UI.HtmlControls.HtmlImage)(@__ctrl)).Src = "Images/GaugeTypeBulb.png";

            #line default
            #line hidden

            #line 20 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.ID = "GaugeWizardGaugeTypeBulbButton";

            #line default
            #line hidden

            #line 20 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.Attributes["class"] = "wrChartWizardChartTypeCategoryButton";

            #line default
            #line hidden

            #line 20 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlImage __BuildControlGaugeWizardGaugeTypeThermometerButton() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;

            #line 21 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();

            #line default
            #line hidden
            this.GaugeWizardGaugeTypeThermometerButton = @__ctrl;

            #line 21 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            ((System.Web.UI.HtmlControls.HtmlImage)(@__ctrl)).Src = "Images/GaugeTypeThermometer.png";

            #line default
            #line hidden

            #line 21 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.ID = "GaugeWizardGaugeTypeThermometerButton";

            #line default
            #line hidden

            #line 21 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.Attributes["class"] = "wrChartWizardChartTypeCategoryButton";

            #line default
            #line hidden

            #line 21 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGaugeWizardDimensionsLbl() {

            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 24 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");

            #line default
            #line hidden
            this.GaugeWizardDimensionsLbl = @__ctrl;

            #line 24 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.ID = "GaugeWizardDimensionsLbl";

            #line default
            #line hidden

            #line 24 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.Attributes["class"] = "wrLegend2";

            #line default
            #line hidden

            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            #line 24 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Dimensions"));

            #line default
            #line hidden

            #line 24 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGaugeWizardHeightLbl() {

            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 27 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

            #line default
            #line hidden
            this.GaugeWizardHeightLbl = @__ctrl;

            #line 27 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.ID = "GaugeWizardHeightLbl";

            #line default
            #line hidden

            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            #line 27 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Height"));

            #line default
            #line hidden

            #line 27 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private numericeditctrl_ascx __BuildControlGaugeWizardHeight() {
            ASP.numericeditctrl_ascx @__ctrl;

            #line 28 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl = new ASP.numericeditctrl_ascx();

            #line default
            #line hidden
            this.GaugeWizardHeight = @__ctrl;

            #line 28 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.InitializeAsUserControl(this.Page);

            #line default
            #line hidden

            #line 28 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.ID = "GaugeWizardHeight";

            #line default
            #line hidden

            #line 28 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.Width = new System.Web.UI.WebControls.Unit(50D, System.Web.UI.WebControls.UnitType.Pixel);

            #line default
            #line hidden

            #line 28 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.MinValue = 50M;

            #line default
            #line hidden

            #line 28 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGaugeWizardWidthLbl() {

            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 31 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

            #line default
            #line hidden
            this.GaugeWizardWidthLbl = @__ctrl;

            #line 31 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.ID = "GaugeWizardWidthLbl";

            #line default
            #line hidden

            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            #line 31 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Width"));

            #line default
            #line hidden

            #line 31 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private numericeditctrl_ascx __BuildControlGaugeWizardWidth() {
            ASP.numericeditctrl_ascx @__ctrl;

            #line 32 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl = new ASP.numericeditctrl_ascx();

            #line default
            #line hidden
            this.GaugeWizardWidth = @__ctrl;

            #line 32 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.InitializeAsUserControl(this.Page);

            #line default
            #line hidden

            #line 32 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.ID = "GaugeWizardWidth";

            #line default
            #line hidden

            #line 32 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.Width = new System.Web.UI.WebControls.Unit(50D, System.Web.UI.WebControls.UnitType.Pixel);

            #line default
            #line hidden

            #line 32 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.MinValue = 50M;

            #line default
            #line hidden

            #line 32 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGaugeWizardFitToCell() {

            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 35 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

            #line default
            #line hidden
            this.GaugeWizardFitToCell = @__ctrl;

            #line 35 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.ID = "GaugeWizardFitToCell";

            #line default
            #line hidden

            #line 35 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.Attributes["for"] = "GaugeWizardFitToCellCB";

            #line default
            #line hidden

            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            #line 35 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Fit to Cell"));

            #line default
            #line hidden

            #line 35 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGaugeWizardDimensionsWrapper() {

            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 26 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

            #line default
            #line hidden
            this.GaugeWizardDimensionsWrapper = @__ctrl;

            #line 26 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.ID = "GaugeWizardDimensionsWrapper";

            #line default
            #line hidden

            #line 26 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__ctrl.Attributes["class"] = "wrInlineContainer";

            #line default
            #line hidden

            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            #line 26 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t"));

            #line default
            #line hidden

            #line 27 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlGaugeWizardHeightLbl();

            #line default
            #line hidden

            #line 27 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl1);

            #line default
            #line hidden

            #line 27 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));

            #line default
            #line hidden

            #line 28 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            ASP.numericeditctrl_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlGaugeWizardHeight();

            #line default
            #line hidden

            #line 28 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl2);

            #line default
            #line hidden

            #line 28 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t"));

            #line default
            #line hidden

            #line 31 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControlGaugeWizardWidthLbl();

            #line default
            #line hidden

            #line 31 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl3);

            #line default
            #line hidden

            #line 31 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));

            #line default
            #line hidden

            #line 32 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            ASP.numericeditctrl_ascx @__ctrl4;
            @__ctrl4 = this.__BuildControlGaugeWizardWidth();

            #line default
            #line hidden

            #line 32 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl4);

            #line default
            #line hidden

            #line 32 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n            <div class=\"wrDialogFormSideBySideDiv wrWidget" +
                    "WizardFitToCellContainer\">\r\n\t\t\t\t<input id=\"GaugeWizardFitToCellCB\" type=\"ch" +
                    "eckbox\" class=\"wrInlineCheckbox\" />\r\n\t\t\t\t"));

            #line default
            #line hidden

            #line 35 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.__BuildControlGaugeWizardFitToCell();

            #line default
            #line hidden

            #line 35 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl5);

            #line default
            #line hidden

            #line 35 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t"));

            #line default
            #line hidden

            #line 26 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            
			
#line default
#line hidden

            return @__ctrl;
        }
        
        /// <summary>
        /// Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(gaugetypectrl_ascx __ctrl) {

            #line 1 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            __ctrl.EnableViewState = false;

            #line default
            #line hidden
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(__ctrl));

            #line 3 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div id=\"GaugeTypeCtrlContainer\" class=\"wrDialogForm\">\r\n\t<fieldset clas" +
                    "s=\"wrDialogFormFieldSet\">\r\n\t\t"));

            #line default
            #line hidden

            #line 5 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlGaugeWizardTypeLbl();

            #line default
            #line hidden

            #line 5 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl1);

            #line default
            #line hidden

            #line 5 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));

            #line default
            #line hidden

            #line 6 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage @__ctrl2;
            @__ctrl2 = this.__BuildControlGaugeWizardGaugeTypeAngularButton();

            #line default
            #line hidden

            #line 6 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl2);

            #line default
            #line hidden

            #line 6 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t    "));

            #line default
            #line hidden

            #line 7 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage @__ctrl3;
            @__ctrl3 = this.__BuildControlGaugeWizardGaugeTypeLinearButton();

            #line default
            #line hidden

            #line 7 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl3);

            #line default
            #line hidden

            #line 7 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t    "));

            #line default
            #line hidden

            #line 8 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage @__ctrl4;
            @__ctrl4 = this.__BuildControlGaugeWizardGaugeTypeBulbButton();

            #line default
            #line hidden

            #line 8 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl4);

            #line default
            #line hidden

            #line 8 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t    "));

            #line default
            #line hidden

            #line 9 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage @__ctrl5;
            @__ctrl5 = this.__BuildControlGaugeWizardGaugeTypeThermometerButton();

            #line default
            #line hidden

            #line 9 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl5);

            #line default
            #line hidden

            #line 9 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</fieldset>\r\n\r\n\t<fieldset class=\"wrDialogFormFieldSet\">\r\n\t\t"));

            #line default
            #line hidden

            #line 13 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl6;
            @__ctrl6 = this.__BuildControlGaugeWizardDimensionsLbl();

            #line default
            #line hidden

            #line 13 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl6);

            #line default
            #line hidden

            #line 13 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\t\t"));

            #line default
            #line hidden

            #line 15 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl7;
            @__ctrl7 = this.__BuildControlGaugeWizardDimensionsWrapper();

            #line default
            #line hidden

            #line 15 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(@__ctrl7);

            #line default
            #line hidden

            #line 15 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</fieldset>\r\n</div>\r\n\r\n"));

            #line default
            #line hidden

            #line 2 "C:\WebReports\DbWebReport_CS_SqlServer_Generated\GaugeTypeCtrl.ascx"
            
								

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
