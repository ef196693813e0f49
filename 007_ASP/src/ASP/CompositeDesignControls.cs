using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.UI.Controls;

namespace ASP
{
    /// <summary>The parameter prompts of a dashboard tile or chained report (no markup or compiled class of it ships): the grid the
    /// code-behind fills and the note shown when the report has no promptable parameters.</summary>
    public class compositereportparameterpromptsctrl_ascx : CompositeReportParameterPromptsCtrl
    {
        public compositereportparameterpromptsctrl_ascx() { AppRelativeVirtualPath = "~/CompositeReportParameterPromptsCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            var grid = new gridctrl_ascx { ID = "ReportParametersGrid", CellSelectable = false };
            grid.InitializeAsUserControl(Page);
            ReportParametersGrid = grid;
            CompositeReportOptionsNoParametersLbl = new HtmlGenericControl("div") { ID = "CompositeReportOptionsNoParametersLbl", InnerText = "There are no promptable parameters defined for this report." };
            CompositeReportOptionsNoParametersLbl.Attributes["class"] = "wrDialogFormInstructions";
            NoParametersContainer = new HtmlGenericControl("div") { ID = "NoParametersContainer" };
            NoParametersContainer.Attributes["style"] = "display:none;";
            NoParametersContainer.Attributes["class"] = "wrCompositeFilterParameterNoneContainer";
            NoParametersContainer.Controls.Add(CompositeReportOptionsNoParametersLbl);
            MainDiv = new HtmlGenericControl("div") { ID = "MainDiv" };
            MainDiv.Controls.Add(grid);
            MainDiv.Controls.Add(NoParametersContainer);
            ((IParserAccessor)this).AddParsedSubObject(MainDiv);
        }
    }

    /// <summary>The chained designer's report list, built after its markup (ChainedReportsCtrl.ascx), which has no compiled class here:
    /// instructions, a splitter with the report tree and its add button on the left and the reports grid on the right.</summary>
    public class chainedreportsctrl_ascx : ChainedReportsCtrl
    {
        public chainedreportsctrl_ascx() { AppRelativeVirtualPath = "~/ChainedReportsCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            ChainedReportsInstructions = new HtmlGenericControl("div") { ID = "ChainedReportsInstructions", InnerText = "Select reports to include in the output." };
            ChainedReportsInstructions.Attributes["class"] = "wrLabel1 wrFullWidth";
            var reports = new reportsctrl_ascx { ID = "ReportsCtrl" };
            reports.InitializeAsUserControl(Page);
            reports.ReportFoldersDisabled = true;
            ReportsCtrl = reports;
            var add = new imagebtn_ascx { ID = "AddBtn", CssClass = "wrDialogAddButton", ImageName = "Add2.png" };
            add.InitializeAsUserControl(Page);
            AddBtn = add;
            var grid = new gridctrl_ascx { ID = "ReportsGrid", DefaultRowHeight = 17 };
            grid.InitializeAsUserControl(Page);
            ReportsGrid = grid;
            var splitter = new splitterctrl_ascx { ID = "StartupReportsSplitter" };
            splitter.InitializeAsUserControl(Page);
            StartupReportsSplitter = splitter;
            var tree = new HtmlGenericControl("div");
            tree.Attributes["class"] = "wrFullWidth wrDialogTreeContainer";
            tree.Controls.Add(reports);
            splitter.SplitterPaneContent = Pane("wrStartupReportsLeftPane", tree, add);
            splitter.SplitterPaneContent = Pane(null, grid);
            var container = new HtmlGenericControl("div");
            container.Attributes["class"] = "wrChainedReportsSplitterContainer";
            container.Controls.Add(splitter);
            MainDiv = new HtmlGenericControl("div") { ID = "MainDiv" };
            MainDiv.Controls.Add(ChainedReportsInstructions);
            MainDiv.Controls.Add(container);
            ((IParserAccessor)this).AddParsedSubObject(MainDiv);
        }

        static SplitterPane Pane(string cssClass, params Control[] content)
        {
            var pane = new SplitterPane("SplitterPaneContent");
            if (cssClass != null) pane.CssClass = cssClass;
            foreach (var c in content) ((IParserAccessor)pane).AddParsedSubObject(c);
            return pane;
        }
    }

    /// <summary>The chained designer's report options dialog after its code-behind's fields (no markup or compiled class of it ships): tabs
    /// for the report's filter prompts and parameter prompts, and the hidden edit control the prompts' value cells copy.</summary>
    public class chainedreportoptionsdialog_ascx : ChainedReportOptionsDialog
    {
        const string Instructions = "For each promptable {0}: prompt once for the chained report, prompt for this report or give a value.";

        public chainedreportoptionsdialog_ascx() { AppRelativeVirtualPath = "~/ChainedReportOptionsDialog.ascx"; }

        /// <summary>A tab (its title looked up by its id) holding the given controls.</summary>
        internal static TabItem Tab(string id, string key, string name, params Control[] content)
        {
            var tab = new TabItem("TabItem") { ID = id, Key = key, Name = name };
            tab.Attributes["data-tabtitle"] = id;
            AdminMarkup.Add(tab, content);
            return tab;
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            ChainedReportOptionsFiltersLbl = AdminMarkup.Tag("div", "ChainedReportOptionsFiltersLbl",
                string.Format(Instructions, "filter"), "wrLabel1");
            var filterPrompts = AdminMarkup.Ctrl<compositereportfilterpromptsctrl_ascx>(this, "CompositeReportFilterPromptsCtrl");
            CompositeReportFilterPromptsCtrl = filterPrompts;
            ChainedReportOptionsFiltersContainer = AdminMarkup.Tag("div", "ChainedReportOptionsFiltersContainer");
            AdminMarkup.Add(ChainedReportOptionsFiltersContainer, filterPrompts);
            ChainedReportOptionsParametersLbl = AdminMarkup.Tag("div", "ChainedReportOptionsParametersLbl",
                string.Format(Instructions, "parameter"), "wrLabel1");
            var parameterPrompts = AdminMarkup.Ctrl<compositereportparameterpromptsctrl_ascx>(this, "CompositeReportParameterPromptsCtrl");
            CompositeReportParameterPromptsCtrl = parameterPrompts;
            ChainedReportOptionsParametersContainer = AdminMarkup.Tag("div", "ChainedReportOptionsParametersContainer");
            AdminMarkup.Add(ChainedReportOptionsParametersContainer, parameterPrompts);
            var tabs = AdminMarkup.Ctrl<tabctrl_ascx>(this, "ReportOptionsTabCtrl");
            ReportOptionsTabCtrl = tabs;
            var filters = Tab("ChainedReportOptionsFiltersTab", "filters", "Filters",
                ChainedReportOptionsFiltersLbl, ChainedReportOptionsFiltersContainer);
            filters.Selected = true;
            ChainedReportOptionsFiltersTab = filters;
            tabs.TabItem = filters;
            var parameters = Tab("ChainedReportOptionsParametersTab", "parameters", "Parameters",
                ChainedReportOptionsParametersLbl, ChainedReportOptionsParametersContainer);
            ChainedReportOptionsParametersTab = parameters;
            tabs.TabItem = parameters;
            DummyEditCtrl = AdminMarkup.Ctrl<editctrl_ascx>(this, "DummyEditCtrl");
            MainDiv = AdminMarkup.Tag("div", "MainDiv", null, "wrDialogMainDiv");
            AdminMarkup.Add(MainDiv, tabs, "<div style=\"display:none\">", DummyEditCtrl, "</div>");
            AdminMarkup.Add(this, MainDiv);
        }
    }

    /// <summary>The dashboard filter dialog after its code-behind's fields (no markup or compiled class of it ships): a tab with the filter's
    /// options (DashboardFilterOptionsCtrl, compiled from its markup) and a tab with the grid of the reports the filter drives.</summary>
    public class dashboardfilteroptionsdialog_ascx : DashboardFilterOptionsDialog
    {
        public dashboardfilteroptionsdialog_ascx() { AppRelativeVirtualPath = "~/DashboardFilterOptionsDialog.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            DashboardFilterOptionsCtrl = (DashboardFilterOptionsCtrl)LoadControl("~/DashboardFilterOptionsCtrl.ascx");
            DashboardFilterOptionsCtrl.ID = "DashboardFilterOptionsCtrl";
            DashboardFilterOptionsReportsLbl = AdminMarkup.Tag("div", "DashboardFilterOptionsReportsLbl", "Reports the filter applies to", "wrLabel1");
            ReportsGrid = AdminMarkup.Ctrl<gridctrl_ascx>(this, "ReportsGrid");
            var tabs = AdminMarkup.Ctrl<tabctrl_ascx>(this, "FilterOptionsTabCtrl");
            FilterOptionsTabCtrl = tabs;
            var filter = chainedreportoptionsdialog_ascx.Tab("DashboardFilterOptionsFilterTab", "filter", "Filter", DashboardFilterOptionsCtrl);
            filter.Selected = true;
            tabs.TabItem = filter;
            tabs.TabItem = chainedreportoptionsdialog_ascx.Tab("DashboardFilterOptionsReportsTab", "reports", "Reports",
                DashboardFilterOptionsReportsLbl, ReportsGrid);
            MainDiv = AdminMarkup.Tag("div", "MainDiv", null, "wrDialogMainDiv");
            AdminMarkup.Add(MainDiv, tabs);
            AdminMarkup.Add(this, MainDiv);
        }
    }
}
