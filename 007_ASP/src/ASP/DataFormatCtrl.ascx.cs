/*
 * Builds the fixed markup of a data format editor: a Category heading, then a list control holding
 * four category panels keyed General, Number, Date and Text. FrameworkInitialize calls
 * __BuildControlTree, which calls __BuildControlMainDiv; that calls __BuildControlListContentCtrl,
 * which builds the four panels, and each panel builder calls the small label and input builders it
 * needs. Each builder that creates a server control stores it in a matching inherited member, so
 * the rest of the class reaches the labels, the numeric edit, the colour picker and the list by
 * reference. Text inputs, checkboxes and the date select are plain HTML literals with fixed id
 * attributes rather than server controls.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.UI.Controls;

namespace ASP {
    
    #line 1 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class dataformatctrl_ascx : WebReports.UI.Controls.DataFormatCtrl {
        
        /// <summary>
        /// Static, so one flag is shared by every instance of this control type; the first
        /// constructor call sets it to true and it stays true for as long as the type is loaded.
        /// </summary>
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public dataformatctrl_ascx() {
            // The application-relative path is what ASP.NET uses to resolve ~-relative URLs
            // against this control's location.
            this.AppRelativeVirtualPath = "~/DataFormatCtrl.ascx";
            if ((global::ASP.dataformatctrl_ascx.@__initialized == false)) {
                global::ASP.dataformatctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Casts the current request's profile to DefaultProfile; the getter throws
        /// InvalidCastException if the site is set up with another profile type, and fails when
        /// there is no current Context.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Casts the running HttpApplication to global_asax; any other application type makes this
        /// getter throw InvalidCastException.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatCategoryLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 7 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line default
            #line hidden
            this.DataFormatCategoryLbl = __ctrl;
            __ctrl.ID = "DataFormatCategoryLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1 wrFullWidth");
            
            #line 7 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 7 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Category"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatGeneralLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 13 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("p");
            
            #line default
            #line hidden
            this.DataFormatGeneralLbl = __ctrl;
            __ctrl.ID = "DataFormatGeneralLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2Par");
            
            #line 13 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 13 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("General format automatically applies formatting to value"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private WebReports.UI.Controls.ListContentItem __BuildControl__control2() {
            WebReports.UI.Controls.ListContentItem __ctrl;
            
            #line 12 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new WebReports.UI.Controls.ListContentItem("ContentItem");
            
            #line default
            #line hidden
            __ctrl.Name = "DataFormatCategorySelectGeneral";
            // Setting Selected on General alone makes it the initially chosen category; setting it
            // on another item as well would leave more than one item marked.
            __ctrl.Selected = true;
            __ctrl.Key = "General";
            
            #line 12 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 12 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 12 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlDataFormatGeneralLbl();
            
            #line default
            #line hidden
            
            #line 12 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl1);
            
            #line default
            #line hidden
            
            #line 12 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatDecimalPlacesLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 19 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line default
            #line hidden
            this.DataFormatDecimalPlacesLbl = __ctrl;
            __ctrl.ID = "DataFormatDecimalPlacesLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2Float wrFloatInputLbl");
            
            #line 19 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 19 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Decimal Places"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private numericeditctrl_ascx __BuildControlDataFormatDecimalPlaces() {
            numericeditctrl_ascx __ctrl;
            
            #line 25 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new numericeditctrl_ascx();
            
            #line default
            #line hidden
            this.DataFormatDecimalPlaces = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "DataFormatDecimalPlaces";
            __ctrl.Is10Pt = true;
            __ctrl.Width = new System.Web.UI.WebControls.Unit(34D, System.Web.UI.WebControls.UnitType.Pixel);
            // The four-int decimal constructor takes the low, middle and high 32 bits of the value
            // plus a flags word; here low is 8 and the rest are 0, so the sign is positive, the
            // scale is 0 and MaxValue is exactly 8.
            __ctrl.MaxValue = new System.Decimal(new int[] {
                        8,
                        0,
                        0,
                        0});
            __ctrl.FloatLeft = true;
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatDecimalSymbolLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 29 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line default
            #line hidden
            this.DataFormatDecimalSymbolLbl = __ctrl;
            __ctrl.ID = "DataFormatDecimalSymbolLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2Float wrFloatInputLbl wrDataFormatDecimalSymbolLbl");
            
            #line 29 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 29 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Symbol"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatSeparatorLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 36 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line default
            #line hidden
            this.DataFormatSeparatorLbl = __ctrl;
            __ctrl.ID = "DataFormatSeparatorLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("for", "DataFormatSeparatorCB");
            
            #line 36 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 36 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Use 1000 Separator"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatCurrencySymbolLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 41 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line default
            #line hidden
            this.DataFormatCurrencySymbolLbl = __ctrl;
            __ctrl.ID = "DataFormatCurrencySymbolLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("for", "DataFormatCurrencySymbolCB");
            
            #line 41 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 41 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Use Currency Symbol"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatPercentLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 46 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line default
            #line hidden
            this.DataFormatPercentLbl = __ctrl;
            __ctrl.ID = "DataFormatPercentLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("for", "DataFormatPercentCB");
            
            #line 46 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 46 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Use Percent Sign"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatBlankZeroLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 51 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line default
            #line hidden
            this.DataFormatBlankZeroLbl = __ctrl;
            __ctrl.ID = "DataFormatBlankZeroLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("for", "DataFormatBlankZeroCB");
            
            #line 51 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 51 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Blank When Zero"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatNegativeNumbersLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 57 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            
            #line default
            #line hidden
            this.DataFormatNegativeNumbersLbl = __ctrl;
            __ctrl.ID = "DataFormatNegativeNumbersLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLegend2");
            
            #line 57 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 57 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Negative Numbers"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatNegativeSymbolLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 60 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line default
            #line hidden
            this.DataFormatNegativeSymbolLbl = __ctrl;
            __ctrl.ID = "DataFormatNegativeSymbolLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("for", "DataFormatNegativeSymbolCB");
            
            #line 60 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 60 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Show Negative Symbol"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatParensLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 65 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line default
            #line hidden
            this.DataFormatParensLbl = __ctrl;
            __ctrl.ID = "DataFormatParensLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("for", "DataFormatParensCB");
            
            #line 65 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 65 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Show Parenthesis"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatNegativeColorLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 70 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line default
            #line hidden
            this.DataFormatNegativeColorLbl = __ctrl;
            __ctrl.ID = "DataFormatNegativeColorLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2Float wrFloatInputLbl");
            
            #line 70 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 70 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Color"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private colorpickerctrl_ascx __BuildControlDataFormatNegativeColor() {
            colorpickerctrl_ascx __ctrl;
            
            #line 74 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new colorpickerctrl_ascx();
            
            #line default
            #line hidden
            this.DataFormatNegativeColor = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "DataFormatNegativeColor";
            __ctrl.CssClass = "wrFloatLeft";
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatNegativeColorContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 68 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line default
            #line hidden
            this.DataFormatNegativeColorContainer = __ctrl;
            __ctrl.ID = "DataFormatNegativeColorContainer";
            
            #line 68 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 68 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t<div class=\"wrLineBreak2\"></div>\r\n\t\t\t\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 68 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlDataFormatNegativeColorLbl();
            
            #line default
            #line hidden
            
            #line 68 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl1);
            
            #line default
            #line hidden
            
            #line 68 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 68 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            colorpickerctrl_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlDataFormatNegativeColor();
            
            #line default
            #line hidden
            
            #line 68 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl2);
            
            #line default
            #line hidden
            
            #line 69 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private WebReports.UI.Controls.ListContentItem __BuildControl__control3() {
            WebReports.UI.Controls.ListContentItem __ctrl;
            
            #line 17 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new WebReports.UI.Controls.ListContentItem("ContentItem");
            
            #line default
            #line hidden
            __ctrl.Name = "DataFormatCategorySelectNumber";
            __ctrl.Key = "Number";
            
            #line 17 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 17 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            // Opens the DataFormatNumberMeasureContainer div, which stays open until the final
            // literal of this panel closes it.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t<div id=\"DataFormatNumberMeasureContainer\">\r\n\t\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 17 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlDataFormatDecimalPlacesLbl();
            
            #line default
            #line hidden
            
            #line 17 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl1);
            
            #line default
            #line hidden
            
            #line 17 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 17 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            numericeditctrl_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlDataFormatDecimalPlaces();
            
            #line default
            #line hidden
            
            #line 17 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl2);
            
            #line default
            #line hidden
            
            #line 17 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 17 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControlDataFormatDecimalSymbolLbl();
            
            #line default
            #line hidden
            
            #line 17 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl3);
            
            #line default
            #line hidden
            
            #line 17 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            // One literal carries the DataFormatDecimalSymbol text input, a line break and the
            // DataFormatSeparatorCB checkbox; the separator label appended next sits right after
            // that checkbox.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t<input id=\"DataFormatDecimalSymbol\" type=\"text\" class=\"wrInput wrD" +
                        "ataFormatSymbol\" />\r\n\t\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t\t\t<input id=" +
                        "\"DataFormatSeparatorCB\" type=\"checkbox\" class=\"wrCheckbox\" />\r\n\t\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 31 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.__BuildControlDataFormatSeparatorLbl();
            
            #line default
            #line hidden
            
            #line 31 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl4);
            
            #line default
            #line hidden
            
            #line 32 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            // Writes the DataFormatSeparator text input after the separator label, then a line
            // break and the DataFormatCurrencySymbolCB checkbox for the currency label that
            // follows.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t<input id=\"DataFormatSeparator\" type=\"text\" class=\"wrInput wr" +
                        "DataFormatSymbol\" />\r\n\t\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t\t\t<input " +
                        "id=\"DataFormatCurrencySymbolCB\" type=\"checkbox\" class=\"wrCheckbox\" />\r\n\t\t" +
                        "\t\t\t"));
            
            #line default
            #line hidden
            
            #line 37 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.__BuildControlDataFormatCurrencySymbolLbl();
            
            #line default
            #line hidden
            
            #line 37 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl5);
            
            #line default
            #line hidden
            
            #line 38 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            // Writes the DataFormatCurrencySymbol text input after its label, then a line break
            // and the DataFormatPercentCB checkbox that the percent label pairs with.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t<input id=\"DataFormatCurrencySymbol\" type=\"text\" class=\"wrInput" +
                        " wrDataFormatSymbol\" />\r\n\t\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t\t\t<input" +
                        " id=\"DataFormatPercentCB\" type=\"checkbox\" class=\"wrCheckbox\" />\r\n\t\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 42 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl6;
            @__ctrl6 = this.__BuildControlDataFormatPercentLbl();
            
            #line default
            #line hidden
            
            #line 42 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl6);
            
            #line default
            #line hidden
            
            #line 43 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t\t\t<input id=\"DataFormat" +
                        "BlankZeroCB\" type=\"checkbox\" class=\"wrCheckbox\" />\r\n\t\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 47 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl7;
            @__ctrl7 = this.__BuildControlDataFormatBlankZeroLbl();
            
            #line default
            #line hidden
            
            #line 47 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl7);
            
            #line default
            #line hidden
            
            #line 48 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            // Two line breaks and an opening fieldset tag; the fieldset stays open across the
            // negative-number label, the two checkbox rows and the colour group.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t\t\t<div class=\"wrLineBreak" +
                        "1\"></div>\r\n\t\t\t\t\t<fieldset>\r\n\t\t\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 52 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl8;
            @__ctrl8 = this.__BuildControlDataFormatNegativeNumbersLbl();
            
            #line default
            #line hidden
            
            #line 52 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl8);
            
            #line default
            #line hidden
            
            #line 53 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t<input id=\"DataFormatNegativeSymbolCB\" type=\"checkbox\" cla" +
                        "ss=\"wrCheckbox\" />\r\n\t\t\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 55 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl9;
            @__ctrl9 = this.__BuildControlDataFormatNegativeSymbolLbl();
            
            #line default
            #line hidden
            
            #line 55 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl9);
            
            #line default
            #line hidden
            
            #line 56 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            // A line break and the DataFormatParensCB checkbox sit between the symbol row and the
            // parenthesis label.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t<div class=\"wrLineBreak2\"></div>\r\n\t\t\t\t\t\t<input id=\"Data" +
                        "FormatParensCB\" type=\"checkbox\" class=\"wrCheckbox\" />\r\n\t\t\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 61 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl10;
            @__ctrl10 = this.__BuildControlDataFormatParensLbl();
            
            #line default
            #line hidden
            
            #line 61 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl10);
            
            #line default
            #line hidden
            
            #line 62 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 62 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl11;
            @__ctrl11 = this.__BuildControlDataFormatNegativeColorContainer();
            
            #line default
            #line hidden
            
            #line 62 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl11);
            
            #line default
            #line hidden
            
            #line 62 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            // Closes the fieldset and the DataFormatNumberMeasureContainer div opened at the start
            // of this panel.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t</div>\r\n\t\t\t"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatDateInputLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 86 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line default
            #line hidden
            this.DataFormatDateInputLbl = __ctrl;
            __ctrl.ID = "DataFormatDateInputLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2 wrDataFormatDateInputLbl");
            
            #line 86 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 86 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Date/Time Format"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private WebReports.UI.Controls.ListContentItem __BuildControl__control4() {
            WebReports.UI.Controls.ListContentItem __ctrl;
            
            #line 82 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new WebReports.UI.Controls.ListContentItem("ContentItem");
            
            #line default
            #line hidden
            __ctrl.Name = "DataFormatCategorySelectDate";
            __ctrl.Key = "Date";
            
            #line 82 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 82 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t<div id=\"DataFormatDateMeasureContainer\">\r\n\t\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 82 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlDataFormatDateInputLbl();
            
            #line default
            #line hidden
            
            #line 82 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl1);
            
            #line default
            #line hidden
            
            #line 82 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            // The select has size 10, so it shows as a ten-row list box rather than a drop-down.
            // Each option's value repeats its visible text and is a date or time pattern such as
            // MM/dd/yyyy or H:mm:ss. No option is marked selected, and the last part of the
            // literal closes the select, its fill container and the measure container.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t<input id=\"DataFormatDateInput\" type=\"text\" class=\"wrInput wrI" +
                        "nputText wrFullWidthInput wrDataFormatDateInput\" />\r\n\t\t\t\t\t<div class=\"wrFill" +
                        "Container wrDataFormatDateSelectContainer\">\r\n\t\t\t\t\t<select id=\"DataFormatD" +
                        "ateSelect\" class=\"wrFullWidthSelect wrDataFormatDateSelect\" size=\"10\">\r\n\t\t\t\t" +
                        "\t\t<option value=\"MM/dd/yyyy\">MM/dd/yyyy</option>\r\n\t\t\t\t\t\t<option value=\"MM/d" +
                        "d/yy\">MM/dd/yy</option>\r\n\t\t\t\t\t\t<option value=\"M/d/yy\">M/d/yy</option>\r\n\t\t\t" +
                        "\t\t\t<option value=\"M/d/yyyy\">M/d/yyyy</option>\r\n\t\t\t\t\t\t<option value=\"yyyy-M" +
                        "M-dd\">yyyy-MM-dd</option>\r\n\t\t\t\t\t\t<option value=\"M/d\">M/d</option>\r\n\t\t\t\t\t\t<o" +
                        "ption value=\"d-MMM\">d-MMM</option>\r\n\t\t\t\t\t\t<option value=\"d-MMM-yy\">d-MMM-yy</o" +
                        "ption>\r\n\t\t\t\t\t\t<option value=\"d-MMM-yyyy\">d-MMM-yyyy</option>\r\n\t\t\t\t\t\t<opti" +
                        "on value=\"dd-MMM-yy\">dd-MMM-yy</option>\r\n\t\t\t\t\t\t<option value=\"dddd, MMMM d" +
                        "d, yyyy\">dddd, MMMM dd, yyyy</option>\r\n\t\t\t\t\t\t<option value=\"MMM-yy\">MMM-yy</" +
                        "option>\r\n\t\t\t\t\t\t<option value=\"MMMM-yy\">MMMM-yy</option>\r\n\t\t\t\t\t\t<option val" +
                        "ue=\"MMMM d, yyyy\">MMMM d, yyyy</option>\r\n\t\t\t\t\t\t<option value=\"M/d/yy h:mm AM" +
                        "/PM\">M/d/yy h:mm AM/PM</option>\r\n\t\t\t\t\t\t<option value=\"M/d/yy H:mm\">M/d/yy H:" +
                        "mm</option>\r\n\t\t\t\t\t\t<option value=\"M/d/yyyy h:mm\">M/d/yyyy h:mm</option>\r\n\t" +
                        "\t\t\t\t\t<option value=\"h:mm:ss AM/PM\">h:mm:ss AM/PM</option>\r\n\t\t\t\t\t\t<option v" +
                        "alue=\"h:mm:ss\">h:mm:ss</option>\r\n\t\t\t\t\t\t<option value=\"h:mm AM/PM\">h:mm AM/PM<" +
                        "/option>\r\n\t\t\t\t\t\t<option value=\"h:mm\">h:mm</option>\r\n\t\t\t\t\t\t<option value" +
                        "=\"H:mm:ss\">H:mm:ss</option>\r\n\t\t\t\t\t\t<option value=\"H:mm\">H:mm</option>\r\n\t\t\t\t\t<" +
                        "/select>\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t\t"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatTextLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 105 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("p");
            
            #line default
            #line hidden
            this.DataFormatTextLbl = __ctrl;
            __ctrl.ID = "DataFormatTextLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2Par");
            
            #line 105 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 105 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Text format does not apply formatting to value"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private WebReports.UI.Controls.ListContentItem __BuildControl__control5() {
            WebReports.UI.Controls.ListContentItem __ctrl;
            
            #line 101 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new WebReports.UI.Controls.ListContentItem("ContentItem");
            
            #line default
            #line hidden
            __ctrl.Name = "DataFormatCategorySelectText";
            __ctrl.Key = "Text";
            
            #line 101 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 101 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 101 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlDataFormatTextLbl();
            
            #line default
            #line hidden
            
            #line 101 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl1);
            
            #line default
            #line hidden
            
            #line 101 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private listcontentctrl_ascx __BuildControlListContentCtrl() {
            listcontentctrl_ascx __ctrl;
            
            #line 16 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new listcontentctrl_ascx();
            
            #line default
            #line hidden
            this.ListContentCtrl = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "ListContentCtrl";
            WebReports.UI.Controls.ListContentItem @__ctrl1;
            @__ctrl1 = this.__BuildControl__control2();
            
            #line default
            #line hidden
            __ctrl.ContentItem = @__ctrl1;
            WebReports.UI.Controls.ListContentItem @__ctrl2;
            @__ctrl2 = this.__BuildControl__control3();
            
            #line default
            #line hidden
            __ctrl.ContentItem = @__ctrl2;
            WebReports.UI.Controls.ListContentItem @__ctrl3;
            @__ctrl3 = this.__BuildControl__control4();
            
            #line default
            #line hidden
            __ctrl.ContentItem = @__ctrl3;
            WebReports.UI.Controls.ListContentItem @__ctrl4;
            @__ctrl4 = this.__BuildControl__control5();
            
            #line default
            #line hidden
            __ctrl.ContentItem = @__ctrl4;
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            #line 5 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line default
            #line hidden
            this.MainDiv = __ctrl;
            __ctrl.ID = "MainDiv";
            
            #line 5 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 5 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            
            #line default
            #line hidden
            
            #line 5 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlDataFormatCategoryLbl();
            
            #line default
            #line hidden
            
            #line 5 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl1);
            
            #line default
            #line hidden
            
            #line 5 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            // The inner container div opened here is closed by the literal added after the list
            // control.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrFillContainer wrDataFormatContainer\">\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 15 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            listcontentctrl_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlListContentCtrl();
            
            #line default
            #line hidden
            
            #line 15 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl2);
            
            #line default
            #line hidden
            
            #line 15 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n"));
            
            #line default
            #line hidden
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(ASP.dataformatctrl_ascx __ctrl) {
            // With view state off here, no child under this control, including the list and the
            // numeric edit, saves view state across postbacks.
            __ctrl.EnableViewState = false;
            
            #line 5 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlMainDiv();
            
            #line default
            #line hidden
            
            #line 5 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 5 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(@__ctrl1);
            
            #line default
            #line hidden
            
            #line 108 "v:\DotNetFramework2.0-WebReports\WebReportsUI\DataFormatCtrl.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
#pragma warning restore 1591
