namespace ASP
{
    /// <summary>
    /// ~/WebReportsCtrl.ascx: the home layout. A splitter holds the left pane (logo, toolbar with the report
    /// upload entry and the new report button, the report library with its export type menu) and the main tabs,
    /// whose first tab is Getting Started.
    /// </summary>
    public class webreportsctrl_ascx : global::WebReports.UI.Controls.WebReportsCtrl
    {
        public webreportsctrl_ascx()
        {
            this.AppRelativeVirtualPath = "~/WebReportsCtrl.ascx";
        }

        protected global::ASP.global_asax ApplicationInstance
        {
            get { return ((global::ASP.global_asax)(this.Context.ApplicationInstance)); }
        }

        private global::WebReports.UI.Controls.SplitterPane @__BuildControlLeftPane()
        {
            global::WebReports.UI.Controls.SplitterPane @__ctrl = new global::WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            @__ctrl.CssClass = "wrMainLeftPane";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("<div id=\"WebReportsLogo\" class=\"wrMainLeftPaneLogo\"></div><div id=\"MainToolbarContainer\" class=\"wrTbContainer wrMainTbContainer\">"));
            global::ASP.fileuploadctrl_ascx upload = new global::ASP.fileuploadctrl_ascx();
            this.ReportUploadCtrl = upload;
            upload.InitializeAsUserControl(this.Page);
            upload.ID = "ReportUploadCtrl";
            upload.UploadType = global::WebReports.UI.Controls.FileUploadCtrl.FileUploadType.Report;
            upload.CssClass = "wrMainTbUploadCtrl";
            @__parser.AddParsedSubObject(upload);
            global::ASP.imagebtn_ascx newReport = new global::ASP.imagebtn_ascx();
            this.NewReportBtn = newReport;
            newReport.InitializeAsUserControl(this.Page);
            newReport.ID = "NewReportBtn";
            newReport.ImageName = "NewReport.png";
            newReport.CssClass = "wrMainTbNewReportBtn";
            @__parser.AddParsedSubObject(newReport);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</div><div class=\"wrMainReportsTreeContainer\">"));
            global::ASP.reportsctrl_ascx reports = new global::ASP.reportsctrl_ascx();
            this.ReportsCtrl = reports;
            reports.InitializeAsUserControl(this.Page);
            reports.ID = "ReportsCtrl";
            @__parser.AddParsedSubObject(reports);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</div>"));
            // the export type menu of the tree's export buttons, without buttons of its own (as ExpressView's export menu)
            global::ASP.exportselectctrl_ascx export = new global::ASP.exportselectctrl_ascx();
            this.ExportSelectCtrl = export;
            export.InitializeAsUserControl(this.Page);
            export.ID = "ExportSelectCtrl";
            export.UsesClientCode = true;
            export.PopupMenuId = "wrReportTreeExportTypeMenu";
            export.RenderButtons = false;
            @__parser.AddParsedSubObject(export);
            return @__ctrl;
        }

        private global::WebReports.UI.Controls.TabItem @__BuildControlGettingStartedTab()
        {
            global::WebReports.UI.Controls.TabItem @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            @__ctrl.ID = "GettingStartedTab";
            @__ctrl.Name = "Getting Started";
            @__ctrl.Key = "start";
            @__ctrl.Selected = true;
            @__ctrl.ContentCssClass = "wrGettingStarted";
            @__ctrl.ImageName = "TabHomeSelected.png";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "GettingStartedTab");
            global::ASP.gettingstartedctrl_ascx start = new global::ASP.gettingstartedctrl_ascx();
            this.GettingStartedCtrl = start;
            start.InitializeAsUserControl(this.Page);
            start.ID = "GettingStartedCtrl";
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(start);
            return @__ctrl;
        }

        private global::WebReports.UI.Controls.SplitterPane @__BuildControlRightPane()
        {
            global::WebReports.UI.Controls.SplitterPane @__ctrl = new global::WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            @__ctrl.CssClass = "wrMainRightPane";
            global::ASP.tabctrl_ascx tabs = new global::ASP.tabctrl_ascx();
            this.MainTabCtrl = tabs;
            tabs.InitializeAsUserControl(this.Page);
            tabs.ID = "MainTabCtrl";
            tabs.AllowDynamicTabs = true;
            tabs.ContentContainerCssClass = "wrTabContent wrMainTabContentContainer";
            tabs.TabStripOuterContainerCssClass = "wrMainTabStripOuterContainer";
            tabs.TabItem = this.@__BuildControlGettingStartedTab();
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(tabs);
            return @__ctrl;
        }

        private void @__BuildControlTree(global::ASP.webreportsctrl_ascx @__ctrl)
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl container = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.wrWebReportsContainer = container;
            container.ID = "wrWebReportsContainer";
            container.Attributes["class"] = "wrWebReportsContainer";
            global::ASP.splitterctrl_ascx splitter = new global::ASP.splitterctrl_ascx();
            this.MainSplitter = splitter;
            splitter.InitializeAsUserControl(this.Page);
            splitter.ID = "MainSplitter";
            splitter.IsMaterialSplitter = true;
            splitter.KeepFirstPaneWidth = true;
            splitter.ShowExpandCollapseButton = true;
            splitter.OnClientLoad = "wrWebReportsCtrl.OnMainSplitterLoad";
            splitter.SplitterPaneContent = this.@__BuildControlLeftPane();
            splitter.SplitterPaneContent = this.@__BuildControlRightPane();
            ((global::System.Web.UI.IParserAccessor)(container)).AddParsedSubObject(splitter);
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(container);
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
