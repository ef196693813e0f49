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
}
