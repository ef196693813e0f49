namespace ASP {
    
    
    public class chartappearancectrl_ascx : global::WebReports.UI.Controls.ChartAppearanceCtrl {
        
        private static bool @__initialized;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public chartappearancectrl_ascx() {
            this.AppRelativeVirtualPath = "~/ChartAppearanceCtrl.ascx";
            if ((global::ASP.chartappearancectrl_ascx.@__initialized == false)) {
                global::ASP.chartappearancectrl_ascx.@__initialized = true;
            }
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartTabAppearanceInstructions() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("h1");
            this.ChartTabAppearanceInstructions = @__ctrl;
            @__ctrl.ID = "ChartTabAppearanceInstructions";
            @__ctrl.Attributes.Add("class", "wrLabel3 wrChartWizardPromptText");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Style the chart"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardColorsLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ChartWizardColorsLbl = @__ctrl;
            @__ctrl.ID = "ChartWizardColorsLbl";
            @__ctrl.Attributes.Add("class", "wrLegend2");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Colors"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.colorthemechooserctrl_ascx __BuildControlChartWizardColorThemeChooser() {
            global::ASP.colorthemechooserctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.colorthemechooserctrl_ascx();
            this.ChartWizardColorThemeChooser = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ChartWizardColorThemeChooser";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlChartWizardIs3DCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            this.ChartWizardIs3DCB = @__ctrl;
            @__ctrl.ID = "ChartWizardIs3DCB";
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.Attributes.Add("class", "wrInlineCheckbox");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardIs3DLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ChartWizardIs3DLbl = @__ctrl;
            @__ctrl.ID = "ChartWizardIs3DLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Use 3D Style"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartAppearanceLabels() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ChartAppearanceLabels = @__ctrl;
            @__ctrl.ID = "ChartAppearanceLabels";
            @__ctrl.Attributes.Add("class", "wrLegend2");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Labels"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardChartTitleLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ChartWizardChartTitleLbl = @__ctrl;
            @__ctrl.ID = "ChartWizardChartTitleLbl";
            @__ctrl.Attributes.Add("for", "ChartWizardTitle");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Chart Title"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlChartWizardTitle() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.ChartWizardTitle = @__ctrl;
            @__ctrl.ID = "ChartWizardTitle";
            @__ctrl.Attributes.Add("type", "text");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardXAxisTitleLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ChartWizardXAxisTitleLbl = @__ctrl;
            @__ctrl.ID = "ChartWizardXAxisTitleLbl";
            @__ctrl.Attributes.Add("for", "ChartWizardXAxisTitle");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("X-Axis Title"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlChartWizardXAxisTitle() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.ChartWizardXAxisTitle = @__ctrl;
            @__ctrl.ID = "ChartWizardXAxisTitle";
            @__ctrl.Attributes.Add("type", "text");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardYAxisTitleLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ChartWizardYAxisTitleLbl = @__ctrl;
            @__ctrl.ID = "ChartWizardYAxisTitleLbl";
            @__ctrl.Attributes.Add("for", "ChartWizardYAxisTitle");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Y-Axis Title"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlChartWizardYAxisTitle() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.ChartWizardYAxisTitle = @__ctrl;
            @__ctrl.ID = "ChartWizardYAxisTitle";
            @__ctrl.Attributes.Add("type", "text");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardPointLabelsLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ChartWizardPointLabelsLbl = @__ctrl;
            @__ctrl.ID = "ChartWizardPointLabelsLbl";
            @__ctrl.Attributes.Add("for", "ChartWizardPointLabelsSelect");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Point Labels"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlChartWizardPointLabelsSelect() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ChartWizardPointLabelsSelect = @__ctrl;
            @__ctrl.ID = "ChartWizardPointLabelsSelect";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardLegendPositionLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ChartWizardLegendPositionLbl = @__ctrl;
            @__ctrl.ID = "ChartWizardLegendPositionLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Legend Position"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlChartWizardLegendTypeSelect() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ChartWizardLegendTypeSelect = @__ctrl;
            @__ctrl.ID = "ChartWizardLegendTypeSelect";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardLabelFontLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ChartWizardLabelFontLbl = @__ctrl;
            @__ctrl.ID = "ChartWizardLabelFontLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Label Font"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.fontdropdownctrl_ascx __BuildControlChartWizardLabelFont() {
            // The code-behind's label font is a FontDropDownCtrl (the fonts and their drop-down are its own).
            global::ASP.fontdropdownctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.fontdropdownctrl_ascx();
            this.ChartWizardLabelFont = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ChartWizardLabelFont";
            @__ctrl.CssClass = "wrChartWizardLabelFontDD";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDiv1() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.Div1 = @__ctrl;
            @__ctrl.ID = "Div1";
            @__ctrl.Attributes.Add("class", "wrFormatButton");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartAxesBtnLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.ChartAxesBtnLbl = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrLabel1");
            @__ctrl.ID = "ChartAxesBtnLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Chart Axes..."));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatButton() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DataFormatButton = @__ctrl;
            @__ctrl.ID = "DataFormatButton";
            @__ctrl.Attributes.Add("class", "wrFormatButton");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardNumberFormatLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.ChartWizardNumberFormatLbl = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrLabel1");
            @__ctrl.ID = "ChartWizardNumberFormatLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Number Format..."));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlBenchmarkLinesButton() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.BenchmarkLinesButton = @__ctrl;
            @__ctrl.ID = "BenchmarkLinesButton";
            @__ctrl.Attributes.Add("class", "wrChartWizardBenchmarkLinesButton");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardBenchmarkLinesLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.ChartWizardBenchmarkLinesLbl = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrLabel1");
            @__ctrl.ID = "ChartWizardBenchmarkLinesLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Benchmark Lines..."));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlBenchmarkLinesButtonContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.BenchmarkLinesButtonContainer = @__ctrl;
            @__ctrl.ID = "BenchmarkLinesButtonContainer";
            @__ctrl.Attributes.Add("class", "wrFormatButtonContainer");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlBenchmarkLinesButton();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlChartWizardBenchmarkLinesLbl();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlConditionalChartFormattingButton() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ConditionalChartFormattingButton = @__ctrl;
            @__ctrl.ID = "ConditionalChartFormattingButton";
            @__ctrl.Attributes.Add("class", "wrFormatButton");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardConditionalChartFormatLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.ChartWizardConditionalChartFormatLbl = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrLabel1");
            @__ctrl.ID = "ChartWizardConditionalChartFormatLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Conditional Chart Formatting..."));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartAppearanceOtherAttributes() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ChartAppearanceOtherAttributes = @__ctrl;
            @__ctrl.ID = "ChartAppearanceOtherAttributes";
            @__ctrl.Attributes.Add("class", "wrLegend2");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Other Attributes"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartAppearanceAdvancedAttributes() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ChartAppearanceAdvancedAttributes = @__ctrl;
            @__ctrl.ID = "ChartAppearanceAdvancedAttributes";
            @__ctrl.Attributes.Add("class", "wrLegend2");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Advanced Attributes"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.chartappearancectrl_ascx __ctrl) {
            __ctrl.EnableViewState = false;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<div id=\"ChartAppearanceCtrlContainer\" class=\"wrDialogForm\">\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlChartTabAppearanceInstructions();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t<div style=\"display:inline-block;vertical-align:top;\">\r\n\t\t<div>\r\n\t\t\t<fieldset class=\"wrDialogFormFieldSet wrDialogFormInlineFieldset\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlChartWizardColorsLbl();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::ASP.colorthemechooserctrl_ascx __ctrl3 = this.__BuildControlChartWizardColorThemeChooser();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t<div id=\"ChartWizardIs3DContainer\" class=\"wrChartWizardIs3DContainer\">\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox __ctrl4 = this.__BuildControlChartWizardIs3DCB();
            @__parser.AddParsedSubObject(__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl5 = this.__BuildControlChartWizardIs3DLbl();
            @__parser.AddParsedSubObject(__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t</fieldset>\r\n\t\t</div>\r\n\t\t<div>\r\n\t\t\t<fieldset class=\"wrDialogFormFieldSet wrDialogFormInlineFieldset\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl6 = this.__BuildControlChartAppearanceLabels();
            @__parser.AddParsedSubObject(__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7 = this.__BuildControlChartWizardChartTitleLbl();
            @__parser.AddParsedSubObject(__ctrl7);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl8 = this.__BuildControlChartWizardTitle();
            @__parser.AddParsedSubObject(__ctrl8);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t<div id=\"ChartWizardXAxisTitleContainer\" class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl9 = this.__BuildControlChartWizardXAxisTitleLbl();
            @__parser.AddParsedSubObject(__ctrl9);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl10 = this.__BuildControlChartWizardXAxisTitle();
            @__parser.AddParsedSubObject(__ctrl10);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div id=\"ChartWizardYAxisTitleContainer\" class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl11 = this.__BuildControlChartWizardYAxisTitleLbl();
            @__parser.AddParsedSubObject(__ctrl11);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl12 = this.__BuildControlChartWizardYAxisTitle();
            @__parser.AddParsedSubObject(__ctrl12);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t\t<div id=\"ChartWizardPointLabelsInputContainer\" class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl13 = this.__BuildControlChartWizardPointLabelsLbl();
            @__parser.AddParsedSubObject(__ctrl13);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl14 = this.__BuildControlChartWizardPointLabelsSelect();
            @__parser.AddParsedSubObject(__ctrl14);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t<div id=\"ChartWizardLegendDiv\" class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl15 = this.__BuildControlChartWizardLegendPositionLbl();
            @__parser.AddParsedSubObject(__ctrl15);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl16 = this.__BuildControlChartWizardLegendTypeSelect();
            @__parser.AddParsedSubObject(__ctrl16);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl17 = this.__BuildControlChartWizardLabelFontLbl();
            @__parser.AddParsedSubObject(__ctrl17);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::ASP.fontdropdownctrl_ascx __ctrl18 = this.__BuildControlChartWizardLabelFont();
            @__parser.AddParsedSubObject(__ctrl18);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t\t<div id=\"ChartAxesButtonContainer\" class=\"wrFormatButtonContainer\" style=\"display:none\">\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl19 = this.__BuildControlDiv1();
            @__parser.AddParsedSubObject(__ctrl19);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl20 = this.__BuildControlChartAxesBtnLbl();
            @__parser.AddParsedSubObject(__ctrl20);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t<div id=\"DataFormatButtonContainer\" class=\"wrFormatButtonContainer\">\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl21 = this.__BuildControlDataFormatButton();
            @__parser.AddParsedSubObject(__ctrl21);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl22 = this.__BuildControlChartWizardNumberFormatLbl();
            @__parser.AddParsedSubObject(__ctrl22);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl23 = this.__BuildControlBenchmarkLinesButtonContainer();
            @__parser.AddParsedSubObject(__ctrl23);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t<div id=\"ConditionalChartFormatButtonContainer\" class=\"wrFormatButtonContainer\">\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl24 = this.__BuildControlConditionalChartFormattingButton();
            @__parser.AddParsedSubObject(__ctrl24);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl25 = this.__BuildControlChartWizardConditionalChartFormatLbl();
            @__parser.AddParsedSubObject(__ctrl25);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t</fieldset>\r\n\t\t</div>\r\n\t</div>\r\n\t<div style=\"display:inline-block;vertical-align:top;\">\r\n\t\t<fieldset id=\"ChartAppearanceListContainer\" class=\"wrDialogFormFieldSet\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl26 = this.__BuildControlChartAppearanceOtherAttributes();
            @__parser.AddParsedSubObject(__ctrl26);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n\t\t</fieldset>\r\n\t\t<fieldset id=\"ChartAppearanceAdvancedListContainer\" class=\"wrDialogFormFieldSet\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl27 = this.__BuildControlChartAppearanceAdvancedAttributes();
            @__parser.AddParsedSubObject(__ctrl27);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n\t\t</fieldset>\r\n\t</div>\r\n</div>\r\n\r\n"));
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
