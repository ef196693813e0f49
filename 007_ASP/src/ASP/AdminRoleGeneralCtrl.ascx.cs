using System;
using System.Web.UI;

namespace ASP {
    
    
    public class
    adminrolegeneralctrl_ascx : WebReports.UI.Controls.AdminRoleGeneralCtrl {
        // declared by the page compiler from the markup (the code-behind does not read them)
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminGeneralShowExpressReports;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminGeneralShowExpressReportsFormulaButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminGeneralShowExpressReportsGrouping;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminGeneralShowExpressReportsStylingToolbar;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminGeneralShowExpressReportsThemes;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ShowExpressReports;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ShowExpressReportsFormulaButton;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ShowExpressReportsGrouping;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ShowExpressReportsStylingToolbar;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ShowExpressReportsThemes;

        #pragma warning disable 1591

        private static bool __initialized;

        #pragma warning restore 1591

        [global::System.Diagnostics.DebuggerNonUserCode()]
        public adminrolegeneralctrl_ascx() {
            this.AppRelativeVirtualPath = "~/AdminRoleGeneralCtrl.ascx";
            if ((global::ASP.adminrolegeneralctrl_ascx.__initialized == false)) {
                global::ASP.adminrolegeneralctrl_ascx.__initialized = true;
            }
        }

        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlCloseBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.CloseBtn = @__ctrl;
            @__ctrl.Alt = "";
            @__ctrl.Src = "Images/CloseButtonSmall.png";
            @__ctrl.ID = "CloseBtn";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminItemCloseBtn");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminRoleGeneral() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminRoleGeneral = @__ctrl;
            @__ctrl.ID = "AdminRoleGeneral";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("General"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralReportPath() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralReportPath = @__ctrl;
            @__ctrl.ID = "AdminGeneralReportPath";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Report Path"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.admincheckabletextinputctrl_ascx __BuildControlReportPath() {
            global::ASP.admincheckabletextinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.admincheckabletextinputctrl_ascx();
            this.ReportPath = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportPath";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralDateFormat() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralDateFormat = @__ctrl;
            @__ctrl.ID = "AdminGeneralDateFormat";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Date Format"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlDateFormat() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.DateFormat = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DateFormat";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralTimeFormat() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralTimeFormat = @__ctrl;
            @__ctrl.ID = "AdminGeneralTimeFormat";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Time Format"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlTimeFormat() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.TimeFormat = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "TimeFormat";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralDateTimeFormat() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralDateTimeFormat = @__ctrl;
            @__ctrl.ID = "AdminGeneralDateTimeFormat";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("DateTime Format"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlDateTimeFormat() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.DateTimeFormat = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DateTimeFormat";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralNumericSeparator() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralNumericSeparator = @__ctrl;
            @__ctrl.ID = "AdminGeneralNumericSeparator";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Numeric Separator Symbol"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlSeparatorSymbol() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.SeparatorSymbol = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "SeparatorSymbol";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralNumericCurrency() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralNumericCurrency = @__ctrl;
            @__ctrl.ID = "AdminGeneralNumericCurrency";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Numeric Currency Symbol"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlCurrencySymbol() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.CurrencySymbol = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "CurrencySymbol";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralNumericDecimal() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralNumericDecimal = @__ctrl;
            @__ctrl.ID = "AdminGeneralNumericDecimal";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Numeric Decimal Symbol"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlDecimalSymbol() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.DecimalSymbol = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DecimalSymbol";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralServerTimeZoneOffset() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralServerTimeZoneOffset = @__ctrl;
            @__ctrl.ID = "AdminGeneralServerTimeZoneOffset";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Server Time Zone Offset"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.numericeditctrl_ascx __BuildControlServerTimeZoneOffset() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            this.ServerTimeZoneOffset = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ServerTimeZoneOffset";
            @__ctrl.Is10Pt = false;
            @__ctrl.CssClass = "wrSelect1 wrAdminFullWidthDD";
            @__ctrl.AllowDecimals = true;
            @__ctrl.AllowBlank = true;
            @__ctrl.MinValue = new decimal(new int[] {
                    24,
                    0,
                    0,
                    -2147483648});
            @__ctrl.MaxValue = new decimal(new int[] {
                    24,
                    0,
                    0,
                    0});
            @__ctrl.BlankWhenZero = false;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowDesignGrid() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowDesignGrid = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowDesignGrid";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Show Design Grid"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowGrid() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowGrid = @__ctrl;
            @__ctrl.ID = "ShowGrid";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowExpressReports() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowExpressReports = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowExpressReports";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Allow Creation/Editing of Express Reports"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowExpressReports() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowExpressReports = @__ctrl;
            @__ctrl.ID = "ShowExpressReports";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowAdvancedReports() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowAdvancedReports = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowAdvancedReports";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Allow Creation/Editing of Advanced Reports"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowAdvancedReports() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowAdvancedReports = @__ctrl;
            @__ctrl.ID = "ShowAdvancedReports";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowCrosstabReports() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowCrosstabReports = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowCrosstabReports";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Allow Creation/Editing of Crosstab Reports"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowCrosstabReports() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowCrosstabReports = @__ctrl;
            @__ctrl.ID = "ShowCrosstabReports";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowCrosstabWizard() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowCrosstabWizard = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowCrosstabWizard";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Allow Creation/Editing of Crosstabs from within Advanced Report Designer"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowCrosstabWizard() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowCrosstabWizard = @__ctrl;
            @__ctrl.ID = "ShowCrosstabWizard";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowDashboardReports() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowDashboardReports = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowDashboardReports";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Allow Creation/Editing of Dashboard Reports"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowDashboardReports() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowDashboardReports = @__ctrl;
            @__ctrl.ID = "ShowDashboardReports";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowChainedReports() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowChainedReports = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowChainedReports";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Allow Creation/Editing of Chained Reports"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowChainedReports() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowChainedReports = @__ctrl;
            @__ctrl.ID = "ShowChainedReports";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowExpressViews() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowExpressViews = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowExpressViews";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Allow Creation/Editing of ExpressViews"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowExpressViews() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowExpressViews = @__ctrl;
            @__ctrl.ID = "ShowExpressViews";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralAllowExpressViewLiveEdit() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralAllowExpressViewLiveEdit = @__ctrl;
            @__ctrl.ID = "AdminGeneralAllowExpressViewLiveEdit";
            @__ctrl.Attributes["data-issettingskey"] = "1";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Allow Editing with Live Data"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlAllowExpressViewLiveEdit() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.AllowExpressViewLiveEdit = @__ctrl;
            @__ctrl.ID = "AllowExpressViewLiveEdit";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowExpressReportsStylingToolbar() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowExpressReportsStylingToolbar = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowExpressReportsStylingToolbar";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Show Express Reports Styling Toolbar"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowExpressReportsStylingToolbar() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowExpressReportsStylingToolbar = @__ctrl;
            @__ctrl.ID = "ShowExpressReportsStylingToolbar";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowExpressReportsThemes() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowExpressReportsThemes = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowExpressReportsThemes";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Show Express Reports Themes"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowExpressReportsThemes() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowExpressReportsThemes = @__ctrl;
            @__ctrl.ID = "ShowExpressReportsThemes";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowExpressReportsGrouping() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowExpressReportsGrouping = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowExpressReportsGrouping";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Show Express Reports Grouping"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowExpressReportsGrouping() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowExpressReportsGrouping = @__ctrl;
            @__ctrl.ID = "ShowExpressReportsGrouping";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowExpressReportsFormulaButton() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowExpressReportsFormulaButton = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowExpressReportsFormulaButton";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Show Express Reports Formula Button"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowExpressReportsFormulaButton() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowExpressReportsFormulaButton = @__ctrl;
            @__ctrl.ID = "ShowExpressReportsFormulaButton";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralDatabaseTimeout() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralDatabaseTimeout = @__ctrl;
            @__ctrl.ID = "AdminGeneralDatabaseTimeout";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Database Timeout"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.numericeditctrl_ascx __BuildControlDbTimeout() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            this.DbTimeout = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DbTimeout";
            @__ctrl.Is10Pt = false;
            @__ctrl.CssClass = "wrSelect1 wrAdminFullWidthDD";
            @__ctrl.BlankWhenZero = false;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralReadFilterValues() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralReadFilterValues = @__ctrl;
            @__ctrl.ID = "AdminGeneralReadFilterValues";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Read Database for Filter Values"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlReadFilterValues() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ReadFilterValues = @__ctrl;
            @__ctrl.ID = "ReadFilterValues";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowScheduleReports() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowScheduleReports = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowScheduleReports";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Show Report Scheduling Option"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowScheduleReports() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowScheduleReports = @__ctrl;
            @__ctrl.ID = "ShowScheduleReports";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowScheduleReportsEmail() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowScheduleReportsEmail = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowScheduleReportsEmail";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Show Email Report Options"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowScheduleReportsEmail() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowScheduleReportsEmail = @__ctrl;
            @__ctrl.ID = "ShowScheduleReportsEmail";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowScheduleReportsManager() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowScheduleReportsManager = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowScheduleReportsManager";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Show Schedule Reports Manager"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowScheduleReportsManager() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowScheduleReportsManager = @__ctrl;
            @__ctrl.ID = "ShowScheduleReportsManager";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralScheduleManagerViewLevel() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralScheduleManagerViewLevel = @__ctrl;
            @__ctrl.ID = "AdminGeneralScheduleManagerViewLevel";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Show Schedule Manager User View"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlScheduleManagerViewLevel() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ScheduleManagerViewLevel = @__ctrl;
            @__ctrl.ID = "ScheduleManagerViewLevel";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowDashboardNewVisualizationButton() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            this.AdminGeneralShowDashboardNewVisualizationButton = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowDashboardNewVisualizationButton";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Show Schedule Manager User View"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlDashboardShowNewVisualizationButton() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.DashboardShowNewVisualizationButton = @__ctrl;
            @__ctrl.ID = "DashboardShowNewVisualizationButton";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.adminrolegeneralctrl_ascx __ctrl) {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl1 = this.__BuildControlCloseBtn();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n<table class=\"wrAdminItemTable\">\r\n\t<tr class=\"wrAdminHeaderRow\">\r\n\t\t<td class=\"wrAdminHeaderCell\" colspan=\"6\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlAdminRoleGeneral();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t</tr>\r\n    <tr class=\"wrAdminTableRow\" >\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3 = this.__BuildControlAdminGeneralReportPath();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::ASP.admincheckabletextinputctrl_ascx @__ctrl4 = this.__BuildControlReportPath();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5 = this.__BuildControlAdminGeneralDateFormat();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl6 = this.__BuildControlDateFormat();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl7 = this.__BuildControlAdminGeneralTimeFormat();
            @__parser.AddParsedSubObject(@__ctrl7);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl8 = this.__BuildControlTimeFormat();
            @__parser.AddParsedSubObject(@__ctrl8);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl9 = this.__BuildControlAdminGeneralDateTimeFormat();
            @__parser.AddParsedSubObject(@__ctrl9);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl10 = this.__BuildControlDateTimeFormat();
            @__parser.AddParsedSubObject(@__ctrl10);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl11 = this.__BuildControlAdminGeneralNumericSeparator();
            @__parser.AddParsedSubObject(@__ctrl11);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl12 = this.__BuildControlSeparatorSymbol();
            @__parser.AddParsedSubObject(@__ctrl12);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl13 = this.__BuildControlAdminGeneralNumericCurrency();
            @__parser.AddParsedSubObject(@__ctrl13);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl14 = this.__BuildControlCurrencySymbol();
            @__parser.AddParsedSubObject(@__ctrl14);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl15 = this.__BuildControlAdminGeneralNumericDecimal();
            @__parser.AddParsedSubObject(@__ctrl15);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl16 = this.__BuildControlDecimalSymbol();
            @__parser.AddParsedSubObject(@__ctrl16);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl17 = this.__BuildControlAdminGeneralServerTimeZoneOffset();
            @__parser.AddParsedSubObject(@__ctrl17);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.numericeditctrl_ascx @__ctrl18 = this.__BuildControlServerTimeZoneOffset();
            @__parser.AddParsedSubObject(@__ctrl18);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n\t    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl19 = this.__BuildControlAdminGeneralShowDesignGrid();
            @__parser.AddParsedSubObject(@__ctrl19);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl20 = this.__BuildControlShowGrid();
            @__parser.AddParsedSubObject(@__ctrl20);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n\t    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl21 = this.__BuildControlAdminGeneralShowExpressReports();
            @__parser.AddParsedSubObject(@__ctrl21);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl22 = this.__BuildControlShowExpressReports();
            @__parser.AddParsedSubObject(@__ctrl22);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n\t    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl23 = this.__BuildControlAdminGeneralShowAdvancedReports();
            @__parser.AddParsedSubObject(@__ctrl23);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl24 = this.__BuildControlShowAdvancedReports();
            @__parser.AddParsedSubObject(@__ctrl24);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n\t    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl25 = this.__BuildControlAdminGeneralShowCrosstabReports();
            @__parser.AddParsedSubObject(@__ctrl25);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl26 = this.__BuildControlShowCrosstabReports();
            @__parser.AddParsedSubObject(@__ctrl26);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"crosstabWizardRow\" class=\"wrAdminTableRow\">\r\n\t    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl27 = this.__BuildControlAdminGeneralShowCrosstabWizard();
            @__parser.AddParsedSubObject(@__ctrl27);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl28 = this.__BuildControlShowCrosstabWizard();
            @__parser.AddParsedSubObject(@__ctrl28);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n\t    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl29 = this.__BuildControlAdminGeneralShowDashboardReports();
            @__parser.AddParsedSubObject(@__ctrl29);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl30 = this.__BuildControlShowDashboardReports();
            @__parser.AddParsedSubObject(@__ctrl30);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n\t    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl31 = this.__BuildControlAdminGeneralShowChainedReports();
            @__parser.AddParsedSubObject(@__ctrl31);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl32 = this.__BuildControlShowChainedReports();
            @__parser.AddParsedSubObject(@__ctrl32);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n\t    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl33 = this.__BuildControlAdminGeneralShowExpressViews();
            @__parser.AddParsedSubObject(@__ctrl33);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl34 = this.__BuildControlShowExpressViews();
            @__parser.AddParsedSubObject(@__ctrl34);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    \r\n    <tr id=\"Tr47\" class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl35 = this.__BuildControlAdminGeneralAllowExpressViewLiveEdit();
            @__parser.AddParsedSubObject(@__ctrl35);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl36 = this.__BuildControlAllowExpressViewLiveEdit();
            @__parser.AddParsedSubObject(@__ctrl36);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n\t    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl37 = this.__BuildControlAdminGeneralShowExpressReportsStylingToolbar();
            @__parser.AddParsedSubObject(@__ctrl37);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl38 = this.__BuildControlShowExpressReportsStylingToolbar();
            @__parser.AddParsedSubObject(@__ctrl38);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n\t    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl39 = this.__BuildControlAdminGeneralShowExpressReportsThemes();
            @__parser.AddParsedSubObject(@__ctrl39);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl40 = this.__BuildControlShowExpressReportsThemes();
            @__parser.AddParsedSubObject(@__ctrl40);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n\t    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl41 = this.__BuildControlAdminGeneralShowExpressReportsGrouping();
            @__parser.AddParsedSubObject(@__ctrl41);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl42 = this.__BuildControlShowExpressReportsGrouping();
            @__parser.AddParsedSubObject(@__ctrl42);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n\t    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl43 = this.__BuildControlAdminGeneralShowExpressReportsFormulaButton();
            @__parser.AddParsedSubObject(@__ctrl43);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl44 = this.__BuildControlShowExpressReportsFormulaButton();
            @__parser.AddParsedSubObject(@__ctrl44);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl45 = this.__BuildControlAdminGeneralDatabaseTimeout();
            @__parser.AddParsedSubObject(@__ctrl45);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t    <td class=\"wrAdminTableCell\"> "));
            global::ASP.numericeditctrl_ascx @__ctrl46 = this.__BuildControlDbTimeout();
            @__parser.AddParsedSubObject(@__ctrl46);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl47 = this.__BuildControlAdminGeneralReadFilterValues();
            @__parser.AddParsedSubObject(@__ctrl47);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl48 = this.__BuildControlReadFilterValues();
            @__parser.AddParsedSubObject(@__ctrl48);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr11\" class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl49 = this.__BuildControlAdminGeneralShowScheduleReports();
            @__parser.AddParsedSubObject(@__ctrl49);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl50 = this.__BuildControlShowScheduleReports();
            @__parser.AddParsedSubObject(@__ctrl50);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr13\" class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl51 = this.__BuildControlAdminGeneralShowScheduleReportsEmail();
            @__parser.AddParsedSubObject(@__ctrl51);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl52 = this.__BuildControlShowScheduleReportsEmail();
            @__parser.AddParsedSubObject(@__ctrl52);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr14\" class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl53 = this.__BuildControlAdminGeneralShowScheduleReportsManager();
            @__parser.AddParsedSubObject(@__ctrl53);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl54 = this.__BuildControlShowScheduleReportsManager();
            @__parser.AddParsedSubObject(@__ctrl54);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr16\" class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl55 = this.__BuildControlAdminGeneralScheduleManagerViewLevel();
            @__parser.AddParsedSubObject(@__ctrl55);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl56 = this.__BuildControlScheduleManagerViewLevel();
            @__parser.AddParsedSubObject(@__ctrl56);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr17\" class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl57 = this.__BuildControlAdminGeneralShowDashboardNewVisualizationButton();
            @__parser.AddParsedSubObject(@__ctrl57);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl58 = this.__BuildControlDashboardShowNewVisualizationButton();
            @__parser.AddParsedSubObject(@__ctrl58);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n</table>\r\n"));
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
            // the controls of the code-behind that this compiled version does not build
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminRoleGeneralCtrl));
        }
    }
}
