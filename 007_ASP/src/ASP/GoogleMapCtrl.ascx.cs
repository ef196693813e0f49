namespace ASP
{
    public class googlemapctrl_ascx : WebReports.UI.Controls.GoogleMapCtrl
    {
        private static bool __initialized;

        [global::System.Diagnostics.DebuggerNonUserCode]
        public googlemapctrl_ascx()
        {
            this.AppRelativeVirtualPath = "~/GoogleMapCtrl.ascx";
            if ((global::ASP.googlemapctrl_ascx.__initialized == false))
            {
                global::ASP.googlemapctrl_ascx.__initialized = true;
            }
        }
        protected global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance
        {
            get
            {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.googlemaplocationsctrl_ascx __BuildControlGoogleMapLocationsCtrl()
        {
            global::ASP.googlemaplocationsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.googlemaplocationsctrl_ascx();
            this.GoogleMapLocationsCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GoogleMapLocationsCtrl";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control2()
        {
            global::WebReports.UI.Controls.TabItem @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "GoogleMapLocationsTab";
            @__ctrl.Key = "mapLocations";
            @__ctrl.Name = "Locations";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "MapLocationsTab");
            @__ctrl.Selected = true;
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::ASP.googlemaplocationsctrl_ascx @__ctrl1 = this.__BuildControlGoogleMapLocationsCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.googlemapdatactrl_ascx __BuildControlGoogleMapDataCtrl()
        {
            global::ASP.googlemapdatactrl_ascx @__ctrl;
            @__ctrl = new global::ASP.googlemapdatactrl_ascx();
            this.GoogleMapDataCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GoogleMapDataCtrl";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control3()
        {
            global::WebReports.UI.Controls.TabItem @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "GoogleMapDataTab";
            @__ctrl.Key = "mapData";
            @__ctrl.Name = "Data";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "MapDataTab");
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::ASP.googlemapdatactrl_ascx @__ctrl1 = this.__BuildControlGoogleMapDataCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.googlemapappearancectrl_ascx __BuildControlGoogleMapAppearanceCtrl()
        {
            global::ASP.googlemapappearancectrl_ascx @__ctrl;
            @__ctrl = new global::ASP.googlemapappearancectrl_ascx();
            this.GoogleMapAppearanceCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GoogleMapAppearanceCtrl";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control4()
        {
            global::WebReports.UI.Controls.TabItem @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "GoogleMapApperanceTab";
            @__ctrl.Key = "mapAppearance";
            @__ctrl.Name = "Appearance";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "MapAppearanceTab");
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::ASP.googlemapappearancectrl_ascx @__ctrl1 = this.__BuildControlGoogleMapAppearanceCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.googlemapsizeandpreviewctrl_ascx __BuildControlGoogleMapSizeAndPreviewCtrl()
        {
            global::ASP.googlemapsizeandpreviewctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.googlemapsizeandpreviewctrl_ascx();
            this.GoogleMapSizeAndPreviewCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GoogleMapSizeAndPreviewCtrl";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control5()
        {
            global::WebReports.UI.Controls.TabItem @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "GoogleMapSizeAndPreviewCtrlTab";
            @__ctrl.Key = "mapSizeAndPreview";
            @__ctrl.Name = "Size And Preview";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "MapSizeAndPreviewTab");
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::ASP.googlemapsizeandpreviewctrl_ascx @__ctrl1 = this.__BuildControlGoogleMapSizeAndPreviewCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.tabctrl_ascx __BuildControlMapTabCtrl()
        {
            global::ASP.tabctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.tabctrl_ascx();
            this.MapTabCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "MapTabCtrl";
            @__ctrl.IsWizard = true;
            @__ctrl.CssClass = "wrChartWizardContainer";
            @__ctrl.ContentCssClass = "wrTabInnerContent2";
            global::WebReports.UI.Controls.TabItem @__ctrl1 = this.__BuildControl__control2();
            @__ctrl.TabItem = @__ctrl1;
            global::WebReports.UI.Controls.TabItem @__ctrl2 = this.__BuildControl__control3();
            @__ctrl.TabItem = @__ctrl2;
            global::WebReports.UI.Controls.TabItem @__ctrl3 = this.__BuildControl__control4();
            @__ctrl.TabItem = @__ctrl3;
            global::WebReports.UI.Controls.TabItem @__ctrl4 = this.__BuildControl__control5();
            @__ctrl.TabItem = @__ctrl4;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "MainDiv";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDialogMainDiv wrDialogChartWizardDiv");
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrMapWizardTopContainerPadding\">\r\n\t\t"));
            global::ASP.tabctrl_ascx @__ctrl1 = this.__BuildControlMapTabCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.googlemapctrl_ascx __ctrl)
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
#pragma warning restore 1591
