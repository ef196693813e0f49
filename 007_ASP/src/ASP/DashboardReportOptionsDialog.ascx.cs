/*
 * Builds the dashboard report options dialog's control tree in code: a main div holding a tab
 * control with Report, Filters, Parameters and Options tabs. FrameworkInitialize starts the chain,
 * and each Build method creates its elements through CreateElement, CreateCheckBox or
 * CreateUserControl. Each created control is stored in an inherited property so the base class can
 * reach it, then attached with AddContent. Strings passed to AddContent become literal markup, so
 * the order of arguments is the order in which children render.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.UI.Controls;

namespace ASP
{
    public class dashboardreportoptionsdialog_ascx : DashboardReportOptionsDialog
    {
        /// <summary>
        /// Header style shared by the Report, Filters and Parameters tab labels.
        /// </summary>
        private const string TabHeaderCss = "wrLabel1 wrDashboardReportOptionsTabHeader";
        private const string TabContainerCss = "wrDashboardReportOptionsTabContainer";
        private const string TopFieldSetCss = "wrDashboardReportTopFieldSet";
        /// <summary>
        /// Row separator between items of the Execute fieldset; it is also concatenated onto the
        /// raw title input markup.
        /// </summary>
        private const string LineBreak = "\r\n\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t\t";

        public dashboardreportoptionsdialog_ascx()
        {
            AppRelativeVirtualPath = "~/DashboardReportOptionsDialog.ascx";
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();

            // Turning view state off here also turns it off for every child control added below.
            EnableViewState = false;

            MainDiv = CreateElement("div", "MainDiv", "wrDialogMainDiv");
            // The tab control subtree is built fully before MainDiv itself is attached to this
            // control.
            AddContent(MainDiv, "\r\n\t", BuildReportOptionsTabCtrl(), "\r\n");

            AddContent(this, MainDiv, "\r\n");
        }

        private tabctrl_ascx BuildReportOptionsTabCtrl()
        {
            // CreateUserControl passes Page, so this must run after base.FrameworkInitialize.
            tabctrl_ascx tabCtrl = CreateUserControl<tabctrl_ascx>("ReportOptionsTabCtrl");
            ReportOptionsTabCtrl = tabCtrl;

            // TabItem is assigned once per tab, and the order of these four calls is the order in
            // which the tabs are handed to the control.
            tabCtrl.TabItem = BuildReportTab();
            tabCtrl.TabItem = BuildFiltersTab();
            tabCtrl.TabItem = BuildParametersTab();
            tabCtrl.TabItem = BuildOptionsTab();

            return tabCtrl;
        }

        private TabItem BuildReportTab()
        {
            TabItem tab = CreateTab("DashboardReportOptionsReportTab", "report", "Report");
            // Only the Report tab is marked selected; the other three keep their default state.
            tab.Selected = true;

            DashboardReportOptionsReportLbl = CreateElement("div", "DashboardReportOptionsReportLbl", TabHeaderCss);
            AddContent(DashboardReportOptionsReportLbl, "Select the report that will fill this dashboard item.");

            reportsctrl_ascx reportsCtrl = CreateUserControl<reportsctrl_ascx>("ReportsCtrl");
            ReportsCtrl = reportsCtrl;
            // The report picker has folders disabled and leaves dashboard reports out of its list.
            reportsCtrl.ReportFoldersDisabled = true;
            reportsCtrl.IncludeDashboardReports = false;

            DashboardReportOptionsReportContainer = CreateElement("div", "DashboardReportOptionsReportContainer", TabContainerCss);
            AddContent(DashboardReportOptionsReportContainer, "\r\n\t\t\t\t", reportsCtrl, "\r\n\t\t\t");

            // The help key is written into a hidden var element ahead of the header and body.
            AddTabContent(tab, "tabDashboardReportOptions", DashboardReportOptionsReportLbl, DashboardReportOptionsReportContainer);
            return tab;
        }

        private TabItem BuildFiltersTab()
        {
            TabItem tab = CreateTab("DashboardReportOptionsFiltersTab", "filters", "Filters");

            DashboardReportOptionsFiltersLbl = CreateElement("div", "DashboardReportOptionsFiltersLbl", TabHeaderCss);
            AddContent(DashboardReportOptionsFiltersLbl, "Drag promptable filters to the top area to enter a value for this dashboard item, drag to the bottom area to prompt for this report, leave alone to prompt as a common filter for the dashboard.");

            compositereportfilterpromptsctrl_ascx filterPromptsCtrl = CreateUserControl<compositereportfilterpromptsctrl_ascx>("CompositeReportFilterPromptsCtrl");
            CompositeReportFilterPromptsCtrl = filterPromptsCtrl;

            DashboardReportOptionsFiltersContainer = CreateElement("div", "DashboardReportOptionsFiltersContainer", TabContainerCss);
            AddContent(DashboardReportOptionsFiltersContainer, "\r\n\t\t\t\t", filterPromptsCtrl, "\r\n\t\t\t");

            AddTabContent(tab, "tabDashboardReportOptionsFilterPrompts", DashboardReportOptionsFiltersLbl, DashboardReportOptionsFiltersContainer);
            return tab;
        }

        private TabItem BuildParametersTab()
        {
            TabItem tab = CreateTab("DashboardReportOptionsParametersTab", "parameters", "Parameters");

            DashboardReportOptionsParametersLbl = CreateElement("div", "DashboardReportOptionsParametersLbl", TabHeaderCss);
            AddContent(DashboardReportOptionsParametersLbl, "Drag promptable parameters to the top area to enter a value for this dashboard item, drag to the bottom area to prompt for this report, leave alone to prompt as a common parameter for the dashboard.");

            compositereportparameterpromptsctrl_ascx parameterPromptsCtrl = CreateUserControl<compositereportparameterpromptsctrl_ascx>("CompositeReportParameterPromptsCtrl");
            CompositeReportParameterPromptsCtrl = parameterPromptsCtrl;

            DashboardReportOptionsParametersContainer = CreateElement("div", "DashboardReportOptionsParametersContainer", TabContainerCss);
            AddContent(DashboardReportOptionsParametersContainer, "\r\n\t\t\t\t", parameterPromptsCtrl, "\r\n\t\t\t");

            AddTabContent(tab, "tabDashboardReportOptionsParameterPrompts", DashboardReportOptionsParametersLbl, DashboardReportOptionsParametersContainer);
            return tab;
        }

        private TabItem BuildOptionsTab()
        {
            TabItem tab = CreateTab("DashboardReportOptionsOptionsTab", "options", "Options");

            // The Options tab has no header label, so its two fieldsets fill the header and body
            // slots.
            AddTabContent(tab, "tabDashboardReportOptionsOptions", BuildExecuteFieldSet(), BuildDesignFieldSet());
            return tab;
        }

        private HtmlGenericControl BuildExecuteFieldSet()
        {
            DashboardReportOptionsReportExecuteLegend = CreateElement("legend", "DashboardReportOptionsReportExecuteLegend", "wrLegend1");
            AddContent(DashboardReportOptionsReportExecuteLegend, "Execute");

            DashboardReportOptionsTitleTextLbl = CreateElement("div", "DashboardReportOptionsTitleTextLbl", "wrLabel1");
            AddContent(DashboardReportOptionsTitleTextLbl, "Report Label:");

            EnableSearchingCB = CreateCheckBox("EnableSearchingCB");

            DashboardReportOptionsEnableSearchingLbl = CreateElement("label", "DashboardReportOptionsEnableSearchingLbl", "wrLabel1");
            AddContent(DashboardReportOptionsEnableSearchingLbl, "Allow searching");

            EnableScrollingCB = CreateCheckBox("EnableScrollingCB");

            DashboardReportOptionsEnableScrollingLbl = CreateElement("label", "DashboardReportOptionsEnableScrollingLbl", "wrLabel1");
            AddContent(DashboardReportOptionsEnableScrollingLbl, "Allow scrolling");

            DashboardReportOptionsReloadIntervalLbl = CreateElement("div", "DashboardReportOptionsReloadIntervalLbl", "wrLabel1");
            AddContent(DashboardReportOptionsReloadIntervalLbl, "Reload Interval (0 means \"never reload\")");

            // The numeric editor accepts 0 to 3600, and BlankWhenZero is false so 0 still shows,
            // matching the label's "never reload" meaning.
            numericeditctrl_ascx reloadIntervalCtrl = CreateUserControl<numericeditctrl_ascx>("ReloadIntervalCtrl");
            ReloadIntervalCtrl = reloadIntervalCtrl;
            reloadIntervalCtrl.Is10Pt = true;
            reloadIntervalCtrl.Width = new Unit(50d, UnitType.Pixel);
            reloadIntervalCtrl.BlankWhenZero = false;
            reloadIntervalCtrl.MaxValue = 3600m;
            reloadIntervalCtrl.MinValue = 0m;

            ExecuteFieldSet = CreateElement("fieldset", "ExecuteFieldSet", TopFieldSetCss);
            // TitleTextTB is raw HTML inside a literal rather than a server control, so no
            // server-side property refers to it. Its markup and LineBreak are joined into one
            // string and become a single LiteralControl.
            AddContent(ExecuteFieldSet,
                "\r\n\t\t\t\t", DashboardReportOptionsReportExecuteLegend,
                "\r\n\t\t\t\t", DashboardReportOptionsTitleTextLbl,
                "\r\n\t\t\t\t<input id=\"TitleTextTB\" type=\"text\" class=\"wrInput wrDashboardReportOptionsTitleText\" />" + LineBreak, EnableSearchingCB,
                "\r\n\t\t\t\t", DashboardReportOptionsEnableSearchingLbl,
                LineBreak, EnableScrollingCB,
                "\r\n\t\t\t\t", DashboardReportOptionsEnableScrollingLbl,
                LineBreak, DashboardReportOptionsReloadIntervalLbl,
                "\r\n\t\t\t\t", reloadIntervalCtrl,
                "\r\n\t\t\t");

            return ExecuteFieldSet;
        }

        private HtmlGenericControl BuildDesignFieldSet()
        {
            DashboardReportOptionsReportDesignLegend = CreateElement("legend", "DashboardReportOptionsReportDesignLegend", "wrLegend1");
            AddContent(DashboardReportOptionsReportDesignLegend, "Design");

            SuppressReportLoadCB = CreateCheckBox("SuppressReportLoadCB");

            DashboardReportOptionsSuppressLoadLbl = CreateElement("label", "DashboardReportOptionsSuppressLoadLbl", "wrLabel1");
            AddContent(DashboardReportOptionsSuppressLoadLbl, "Suppress execution of report in design screen");

            DesignFieldSet = CreateElement("fieldset", "DesignFieldSet", TopFieldSetCss);
            AddContent(DesignFieldSet,
                "\r\n\t\t\t\t", DashboardReportOptionsReportDesignLegend,
                "\r\n\t\t\t\t", SuppressReportLoadCB,
                "\r\n\t\t\t\t", DashboardReportOptionsSuppressLoadLbl,
                "\r\n\t\t\t");

            return DesignFieldSet;
        }

        /// <summary>
        /// Creates a tab with an ID, key and display name. The data-tabtitle attribute carries the
        /// ID, not the display name; for example, the first tab gets
        /// "DashboardReportOptionsReportTab".
        /// </summary>
        private static TabItem CreateTab(string id, string key, string name)
        {
            TabItem tab = new TabItem("TabItem");
            tab.ID = id;
            tab.Key = key;
            tab.Name = name;
            ((IAttributeAccessor)tab).SetAttribute("data-tabtitle", id);
            return tab;
        }

        /// <summary>
        /// Emits, in order: a hidden var whose data-helpkey is the given key, the header control
        /// and the body control, separated by whitespace literals. The key is concatenated into the
        /// markup as given.
        /// </summary>
        private static void AddTabContent(TabItem tab, string helpKey, Control header, Control body)
        {
            AddContent(tab,
                "\r\n\t\t\t<var style=\"display:none\" data-helpkey=\"" + helpKey + "\"></var>\r\n\t\t\t", header,
                "\r\n\t\t\t", body,
                "\r\n\t\t");
        }

        /// <summary>
        /// The new() constraint lets the generic create the control. InitializeAsUserControl
        /// receives this control's Page, and the ID is assigned afterwards.
        /// </summary>
        private T CreateUserControl<T>(string id) where T : UserControl, new()
        {
            T control = new T();
            control.InitializeAsUserControl(Page);
            control.ID = id;
            return control;
        }

        /// <summary>
        /// Sets the class attribute directly through IAttributeAccessor, so the value renders
        /// exactly as passed, including space-separated class lists.
        /// </summary>
        private static HtmlGenericControl CreateElement(string tagName, string id, string cssClass)
        {
            HtmlGenericControl element = new HtmlGenericControl(tagName);
            element.ID = id;
            ((IAttributeAccessor)element).SetAttribute("class", cssClass);
            return element;
        }

        /// <summary>
        /// Creates a checkbox with the given ID and explicitly sets its type attribute and the
        /// wrCheckbox class.
        /// </summary>
        private static HtmlInputCheckBox CreateCheckBox(string id)
        {
            HtmlInputCheckBox checkBox = new HtmlInputCheckBox();
            checkBox.ID = id;
            ((IAttributeAccessor)checkBox).SetAttribute("type", "checkbox");
            ((IAttributeAccessor)checkBox).SetAttribute("class", "wrCheckbox");
            return checkBox;
        }

        /// <summary>
        /// Each string becomes a LiteralControl and any other item is passed to AddParsedSubObject
        /// unchanged. For example, ("\r\n\t", ctrl) adds one literal and then ctrl.
        /// </summary>
        private static void AddContent(Control parent, params object[] items)
        {
            IParserAccessor parser = parent;
            foreach (object item in items)
            {
                string text = item as string;
                parser.AddParsedSubObject(text != null ? new LiteralControl(text) : item);
            }
        }
    }
}
