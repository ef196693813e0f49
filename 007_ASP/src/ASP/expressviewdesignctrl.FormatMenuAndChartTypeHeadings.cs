namespace ASP {
    public partial class expressviewdesignctrl_ascx : global::WebReports.UI.Controls.ExpressViewDesignCtrl {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control63() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line default
            #line hidden
            __ctrl.Attributes.Add("data-languageid", "ExpressViewFormatStylingBottomBorderColorLbl");
            __ctrl.Attributes.Add("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            
            #line 2263 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            
            #line default
            #line hidden
            
            #line 2263 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("Bottom"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private moderncolorchooser_ascx __BuildControlExpressViewFormatStylingBottomBorderColor() {
            moderncolorchooser_ascx __ctrl;
            __ctrl = new moderncolorchooser_ascx();
            
            #line default
            #line hidden
            this.ExpressViewFormatStylingBottomBorderColor = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 2264 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatStylingBottomBorderColor";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private numericeditctrl_ascx __BuildControlExpressViewFormatStylingBottomBorderWeight() {
            numericeditctrl_ascx __ctrl;
            __ctrl = new numericeditctrl_ascx();
            
            #line default
            #line hidden
            this.ExpressViewFormatStylingBottomBorderWeight = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 2266 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatStylingBottomBorderWeight";
            
            #line default
            #line hidden
            
            #line 2266 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.CssClass = "wrSelect1";
            
            #line default
            #line hidden
            
            #line 2266 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.BlankWhenZero = false;
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlExpressViewFormatStylingLeftBorderimg() {
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line default
            #line hidden
            this.ExpressViewFormatStylingLeftBorderimg = __ctrl;
            
            #line 2268 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatStylingLeftBorderimg";
            
            #line default
            #line hidden
            
            #line 2268 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Src = "Images/EVBorderLeft.png";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control64() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line default
            #line hidden
            __ctrl.Attributes.Add("data-languageid", "ExpressViewFormatStylingLeftBorderColorLbl");
            __ctrl.Attributes.Add("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            
            #line 2271 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            
            #line default
            #line hidden
            
            #line 2271 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("Left"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private moderncolorchooser_ascx __BuildControlExpressViewFormatStylingLeftBorderColor() {
            moderncolorchooser_ascx __ctrl;
            __ctrl = new moderncolorchooser_ascx();
            
            #line default
            #line hidden
            this.ExpressViewFormatStylingLeftBorderColor = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 2272 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatStylingLeftBorderColor";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private numericeditctrl_ascx __BuildControlExpressViewFormatStylingLeftBorderWeight() {
            numericeditctrl_ascx __ctrl;
            __ctrl = new numericeditctrl_ascx();
            
            #line default
            #line hidden
            this.ExpressViewFormatStylingLeftBorderWeight = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 2274 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatStylingLeftBorderWeight";
            
            #line default
            #line hidden
            
            #line 2274 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.CssClass = "wrSelect1";
            
            #line default
            #line hidden
            
            #line 2274 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.BlankWhenZero = false;
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlExpressViewFormatStylingRightBorderimg() {
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line default
            #line hidden
            this.ExpressViewFormatStylingRightBorderimg = __ctrl;
            
            #line 2276 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatStylingRightBorderimg";
            
            #line default
            #line hidden
            
            #line 2276 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Src = "Images/EVBorderRight.png";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control65() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line default
            #line hidden
            __ctrl.Attributes.Add("data-languageid", "ExpressViewFormatStylingRightBorderColorLbl");
            __ctrl.Attributes.Add("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            
            #line 2279 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            
            #line default
            #line hidden
            
            #line 2279 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("Right"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private moderncolorchooser_ascx __BuildControlExpressViewFormatStylingRightBorderColor() {
            moderncolorchooser_ascx __ctrl;
            __ctrl = new moderncolorchooser_ascx();
            
            #line default
            #line hidden
            this.ExpressViewFormatStylingRightBorderColor = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 2280 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatStylingRightBorderColor";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private numericeditctrl_ascx __BuildControlExpressViewFormatStylingRightBorderWeight() {
            numericeditctrl_ascx __ctrl;
            __ctrl = new numericeditctrl_ascx();
            
            #line default
            #line hidden
            this.ExpressViewFormatStylingRightBorderWeight = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 2282 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatStylingRightBorderWeight";
            
            #line default
            #line hidden
            
            #line 2282 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.CssClass = "wrSelect1";
            
            #line default
            #line hidden
            
            #line 2282 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.BlankWhenZero = false;
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewFormatDataFormatTypeLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            
            #line default
            #line hidden
            this.ExpressViewFormatDataFormatTypeLbl = __ctrl;
            
            #line 2388 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatDataFormatTypeLbl";
            
            #line default
            #line hidden
            
            #line 2388 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("Format Type"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlExpressViewFormatDataFormatTypeSelect() {
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            
            #line default
            #line hidden
            this.ExpressViewFormatDataFormatTypeSelect = __ctrl;
            
            #line 2389 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatDataFormatTypeSelect";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control66() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line default
            #line hidden
            __ctrl.Attributes.Add("data-languageid", "ExpressViewFormatDataFormatGeneralDescription");
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control67() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            
            #line default
            #line hidden
            __ctrl.Attributes.Add("data-languageid", "ExpressViewNumberFormatLbl");
            
            #line 2399 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            
            #line default
            #line hidden
            
            #line 2399 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("Number Format"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control68() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line default
            #line hidden
            __ctrl.Attributes.Add("data-languageid", "ExpressViewDecPlacesLbl");
            __ctrl.Attributes.Add("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            
            #line 2402 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            
            #line default
            #line hidden
            
            #line 2402 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("Decimal Places"));
            
            #line default
            #line hidden
            return __ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private numericeditctrl_ascx __BuildControlExpressViewFormatDecimalPlaces() {
            numericeditctrl_ascx __ctrl;
            __ctrl = new numericeditctrl_ascx();
            
            #line default
            #line hidden
            this.ExpressViewFormatDecimalPlaces = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 2403 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatDecimalPlaces";
            
            #line default
            #line hidden
            
            #line 2403 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.CssClass = "wrSelect1";
            
            #line default
            #line hidden
            
            #line 2403 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.AllowBlank = true;
            
            #line default
            #line hidden
            
            #line 2403 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.BlankWhenZero = false;
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private customcheckboxctrl_ascx __BuildControlExpressViewFormatUseThousandsSeparator() {
            customcheckboxctrl_ascx __ctrl;
            __ctrl = new customcheckboxctrl_ascx();
            
            #line default
            #line hidden
            this.ExpressViewFormatUseThousandsSeparator = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 2405 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatUseThousandsSeparator";
            
            #line default
            #line hidden
            
            #line 2405 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.LabelLanguageId = "DataFormatSeparatorLbl";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private customcheckboxctrl_ascx __BuildControlExpressViewFormatUseCurrencySymbol() {
            customcheckboxctrl_ascx __ctrl;
            __ctrl = new customcheckboxctrl_ascx();
            
            #line default
            #line hidden
            this.ExpressViewFormatUseCurrencySymbol = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 2409 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatUseCurrencySymbol";
            
            #line default
            #line hidden
            
            #line 2409 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.LabelLanguageId = "DataFormatCurrencySymbolLbl";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private customcheckboxctrl_ascx __BuildControlExpressViewFormatUsePercentSign() {
            customcheckboxctrl_ascx __ctrl;
            __ctrl = new customcheckboxctrl_ascx();
            
            #line default
            #line hidden
            this.ExpressViewFormatUsePercentSign = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 2411 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatUsePercentSign";
            
            #line default
            #line hidden
            
            #line 2411 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.LabelLanguageId = "DataFormatPercentLbl";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private customcheckboxctrl_ascx __BuildControlExpressViewFormatBlankWhenZero() {
            customcheckboxctrl_ascx __ctrl;
            __ctrl = new customcheckboxctrl_ascx();
            
            #line default
            #line hidden
            this.ExpressViewFormatBlankWhenZero = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 2415 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatBlankWhenZero";
            
            #line default
            #line hidden
            
            #line 2415 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.LabelLanguageId = "DataFormatBlankZeroLbl";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control69() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line default
            #line hidden
            __ctrl.Attributes.Add("data-languageid", "ExpressViewChartSymbolLbl");
            __ctrl.Attributes.Add("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            
            #line 2421 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            
            #line default
            #line hidden
            
            #line 2421 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("Symbol"));
            
            #line default
            #line hidden
            return __ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control70() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            
            #line default
            #line hidden
            __ctrl.Attributes.Add("data-languageid", "DataFormatNegativeNumbersLbl");
            
            #line 2431 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            
            #line default
            #line hidden
            
            #line 2431 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("Negative Number Format"));
            
        #line default
        #line hidden
        return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private customcheckboxctrl_ascx __BuildControlExpressViewFormatShowNegativeSymbol() {
            customcheckboxctrl_ascx __ctrl;
            __ctrl = new customcheckboxctrl_ascx();
            
            #line default
            #line hidden
            this.ExpressViewFormatShowNegativeSymbol = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 2433 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatShowNegativeSymbol";
            
            #line default
            #line hidden
            
            #line 2433 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.LabelLanguageId = "DataFormatNegativeSymbolLbl";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private customcheckboxctrl_ascx __BuildControlExpressViewFormatShowParenthesis() {
            customcheckboxctrl_ascx __ctrl;
            __ctrl = new customcheckboxctrl_ascx();
            
            #line default
            #line hidden
            this.ExpressViewFormatShowParenthesis = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 2435 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatShowParenthesis";
            
            #line default
            #line hidden
            
            #line 2435 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.LabelLanguageId = "DataFormatParensLbl";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private customcheckboxctrl_ascx __BuildControlExpressViewFormatUseNegativeColor() {
            customcheckboxctrl_ascx __ctrl;
            __ctrl = new customcheckboxctrl_ascx();
            
            #line default
            #line hidden
            this.ExpressViewFormatUseNegativeColor = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 2437 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatUseNegativeColor";
            
            #line default
            #line hidden
            
            #line 2437 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.LabelLanguageId = "DataFormatNegativeColorLbl";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private moderncolorchooser_ascx __BuildControlExpressViewFormatNegativeColor() {
            moderncolorchooser_ascx __ctrl;
            __ctrl = new moderncolorchooser_ascx();
            
            #line default
            #line hidden
            this.ExpressViewFormatNegativeColor = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 2438 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatNegativeColor";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewFormatDataFormatDateFormatLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            
            #line default
            #line hidden
            this.ExpressViewFormatDataFormatDateFormatLbl = __ctrl;
            
            #line 2452 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatDataFormatDateFormatLbl";
            
            #line default
            #line hidden
            
            #line 2452 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("Date/Time Format"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control71() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2454 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "MM/dd/yyyy";
            
            #line default
            #line hidden
            
            #line 2454 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "MM/dd/yyyy";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control72() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2455 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "MM/dd/yy";
            
            #line default
            #line hidden
            
            #line 2455 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "MM/dd/yy";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control73() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();

            #line default
            #line hidden
            
            #line 2456 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "M/d/yy";
            
            #line default
            #line hidden
            
            #line 2456 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "M/d/yy";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control74() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2457 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "M/d/yyyy";
            
            #line default
            #line hidden
            
            #line 2457 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "M/d/yyyy";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control75() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2458 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "yyyy-MM-dd";
            
            #line default
            #line hidden
            
            #line 2458 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "yyyy-MM-dd";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control76() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2459 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "M/d";
            
            #line default
            #line hidden
            
            #line 2459 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "M/d";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control77() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2460 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "d-MMM";
            
            #line default
            #line hidden
            
            #line 2460 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "d-MMM";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control78() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2461 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "d-MMM-yy";
            
            #line default
            #line hidden
            
            #line 2461 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "d-MMM-yy";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control79() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2462 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "d-MMM-yyyy";
            
            #line default
            #line hidden
            
            #line 2462 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "d-MMM-yyyy";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control80() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2463 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "dd-MMM-yy";
            
            #line default
            #line hidden
            
            #line 2463 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "dd-MMM-yy";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control81() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2464 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "dddd, MMMM dd, yyyy";
            
            #line default
            #line hidden
            
            #line 2464 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "dddd, MMMM dd, yyyy";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control82() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2465 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "MMM-yy";
            
            #line default
            #line hidden
            
            #line 2465 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "MMM-yy";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control83() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2466 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "MMMM-yy";
            
            #line default
            #line hidden
            
            #line 2466 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "MMMM-yy";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control84() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2467 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "MMMM d, yyyy";
            
            #line default
            #line hidden
            
            #line 2467 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "MMMM d, yyyy";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control85() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2468 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "M/d/yy h:mm tt";
            
            #line default
            #line hidden
            
            #line 2468 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "M/d/yy h:mm AM/PM";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control86() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2469 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "M/d/yy H:mm";
            
            #line default
            #line hidden
            
            #line 2469 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "M/d/yy H:mm";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control87() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2470 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "M/d/yyyy h:mm";
            
            #line default
            #line hidden
            
            #line 2470 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "M/d/yyyy h:mm";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control88() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2471 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "h:mm:ss tt";
            
            #line default
            #line hidden
            
            #line 2471 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "h:mm:ss AM/PM";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control89() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2472 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "h:mm:ss";
            
            #line default
            #line hidden
            
            #line 2472 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "h:mm:ss";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control90() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2473 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "h:mm tt";
            
            #line default
            #line hidden
            
            #line 2473 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "h:mm AM/PM";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control91() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2474 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "h:mm";
            
            #line default
            #line hidden
            
            #line 2474 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "h:mm";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control92() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2475 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "H:mm:ss";
            
            #line default
            #line hidden
            
            #line 2475 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "H:mm:ss";
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.ListItem __BuildControl__control93() {
            global::System.Web.UI.WebControls.ListItem __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.ListItem();
            
            #line default
            #line hidden
            
            #line 2476 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Value = "H:mm";
            
            #line default
            #line hidden
            
            #line 2476 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Text = "H:mm";
            
            #line default
            #line hidden
        #line default
        #line hidden
        return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlExpressViewFormatDataFormatDateFormatSelect() {
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            
            #line default
            #line hidden
            this.ExpressViewFormatDataFormatDateFormatSelect = __ctrl;
            
            #line 2453 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatDataFormatDateFormatSelect";
            
            #line default
            #line hidden
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            
            #line 2454 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control71());
            
            #line default
            #line hidden
            
            #line 2455 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control72());
            
            #line default
            #line hidden
            
            #line 2456 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control73());
            
            #line default
            #line hidden
            
            #line 2457 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control74());
            
            #line default
            #line hidden
            
            #line 2458 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control75());
            
            #line default
            #line hidden
            
            #line 2459 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control76());
            
            #line default
            #line hidden
            
            #line 2460 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control77());
            
            #line default
            #line hidden
            
            #line 2461 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control78());
            
            #line default
            #line hidden
            
            #line 2462 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control79());
            
            #line default
            #line hidden
            
            #line 2463 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control80());
            
            #line default
            #line hidden
            
            #line 2464 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control81());
            
            #line default
            #line hidden
            
            #line 2465 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control82());
            
            #line default
            #line hidden
            
            #line 2466 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control83());
            
            #line default
            #line hidden
            
            #line 2467 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control84());
            
            #line default
            #line hidden
            
            #line 2468 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control85());
            
            #line default
            #line hidden
            
            #line 2469 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control86());
            
            #line default
            #line hidden
            
            #line 2470 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control87());
            
            #line default
            #line hidden
            
            #line 2471 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control88());
            
            #line default
            #line hidden
            
            #line 2472 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control89());
            
            #line default
            #line hidden
            
            #line 2473 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control90());
            
            #line default
            #line hidden
            
            #line 2474 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control91());
            
            #line default
            #line hidden
            
            #line 2475 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control92());
            
            #line default
            #line hidden
            
            #line 2476 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __parser.AddParsedSubObject(this.__BuildControl__control93());
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control94() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line default
            #line hidden
            __ctrl.Attributes.Add("data-languageid", "ExpressViewFormatDataFormatTextDescription");
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewFormatRowShadingColorPickerLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            
            #line default
            #line hidden
            this.ExpressViewFormatRowShadingColorPickerLbl = __ctrl;
            
            #line 2665 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatRowShadingColorPickerLbl";
            
            #line default
            #line hidden
            
            #line 2665 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("Alternate Shading Colors"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewFormatGroupColorsLegend() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            
            #line default
            #line hidden
            this.ExpressViewFormatGroupColorsLegend = __ctrl;
            
            #line 2668 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ExpressViewFormatGroupColorsLegend";
            
            #line default
            #line hidden
            
            #line 2668 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("Radial Menu Group Colors"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control95() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("h1");
            
            #line default
            #line hidden
            __ctrl.Attributes.Add("class", "wrExpressViewToolbarMenuTitle");
            __ctrl.Attributes.Add("data-languageid", "ExpressViewChartMenuTitle");
            
            #line 2874 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            
            #line default
            #line hidden
            
            #line 2874 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("Visualizations"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartTypeColumnandBarDescription() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line default
            #line hidden
            this.ChartTypeColumnandBarDescription = __ctrl;
            
            #line 2893 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ChartTypeColumnandBarDescription";
            
            #line default
            #line hidden
            
            #line 2893 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Attributes.Add("class", "wrChartTypeDescription wrChartTypeTopDescription");
            
            #line default
            #line hidden
            
            #line 2894 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            
            #line default
            #line hidden
            
            #line 2894 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("Bar and Column"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartTypePieandSingleSeriesDescription() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line default
            #line hidden
            this.ChartTypePieandSingleSeriesDescription = __ctrl;
            
            #line 2896 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ChartTypePieandSingleSeriesDescription";
            
            #line default
            #line hidden
            
            #line 2896 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Attributes.Add("class", "wrChartTypeDescription");
            
            #line default
            #line hidden
            
            #line 2897 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            
            #line default
            #line hidden
            
            #line 2897 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("Pie and Other Single-Series"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartTypeLineAreaDescription() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line default
            #line hidden
            this.ChartTypeLineAreaDescription = __ctrl;
            
            #line 2899 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.ID = "ChartTypeLineAreaDescription";
            
            #line default
            #line hidden
            
            #line 2899 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Attributes.Add("class", "wrChartTypeDescription");
            
            #line default
            #line hidden
            
            #line 2900 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            
            #line default
            #line hidden
            
            #line 2900 "WebReports/UI/Controls/ExpressViewDesignCtrl.ascx"
            __ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("Line, Area and Scatter"));
            
            #line default
            #line hidden
            return __ctrl;
        }
    }
}
