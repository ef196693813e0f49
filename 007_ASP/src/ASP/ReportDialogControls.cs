using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ASP
{
    /// <summary>
    /// The filter dialog's top-N tab after its markup (ReportFiltersTopnTabCtrl.ascx): use check box and description,
    /// top/bottom, count (with the all box its code-behind reads), value cell, direction, and the for-each groups.
    /// </summary>
    public class reportfilterstopntabctrl_ascx : WebReports.UI.Controls.ReportFiltersTopnTabCtrl
    {
        public reportfilterstopntabctrl_ascx() { AppRelativeVirtualPath = "~/ReportFiltersTopnTabCtrl.ascx"; }

        static HtmlGenericControl Label(string tag, string id, string languageId, string text)
        {
            var label = new HtmlGenericControl(tag) { ID = id, InnerText = text };
            if (languageId != null) label.Attributes["data-languageid"] = languageId;
            return label;
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            ReportFiltersUseTopN = new HtmlInputCheckBox { ID = "ReportFiltersUseTopN" };
            ReportFiltersDescriptionLabel = Label("div", "ReportFiltersDescriptionLabel", "ReportFiltersTopNFilterDescription", "Limit the report to the top or bottom values of a defined dataset");
            ReportFiltersTopNTopBottomLabel = Label("label", "ReportFiltersTopNTopBottomLabel", "ReportFiltersTopnTabLbl", "Top/Bottom");
            ReportFiltersTopnTopBottomDD = new HtmlSelect { ID = "ReportFiltersTopnTopBottomDD" };
            ReportFiltersTopnNLabel = Label("label", "ReportFiltersTopnNLabel", null, "#");
            ReportFiltersTopnNInput = new HtmlInputText { ID = "ReportFiltersTopnNInput", Value = "10" };
            ReportFiltersTopNAllCB = new HtmlInputCheckBox { ID = "ReportFiltersTopNAllCB" };
            ReportFiltersTopNValueLabel = Label("label", "ReportFiltersTopNValueLabel", "ReportFiltersValueLabel", "Value");
            ReportFiltersTopNCellDD = new WebReports.UI.Controls.DataDropDownCtrl { ID = "ReportFiltersTopNCellDD" };
            ReportFiltersTopNCellDD.Attributes["CssClass"] = "wrChartDataDropdownSelect wrReportFiltersTopNText";
            ReportFiltersTopnDirectionDD = new HtmlSelect { ID = "ReportFiltersTopnDirectionDD" };
            ReportFiltersTopNForeachLabel = Label("label", "ReportFiltersTopNForeachLabel", "ReportFiltersForeachLabel", "For Each");
            var group = new searchabledropdownctrl_ascx();
            ReportFiltersTopNGroupDD = group;
            group.InitializeAsUserControl(Page);
            group.ID = "ReportFiltersTopNGroupDD";
            group.CssClass = "wrReportFiltersTopNForeachGroupDD";

            MainDivTopNTab = SimpleTab.Div(this, "MainDivTopNTab", "wrReportFiltersTopNMainDiv");
            ReportFiltersTopNDescription = SimpleTab.Div(MainDivTopNTab, "ReportFiltersTopNDescription", "wrReportFiltersTopNFilterDescription wrReportFiltersTopNFilterBody", ReportFiltersUseTopN, ReportFiltersDescriptionLabel);
            var body = SimpleTab.Div(MainDivTopNTab, "wrReportFiltersTopNFilterBody", "wrReportFiltersTopNFilterBody");
            SimpleTab.Div(body, null, "wrReportFiltersTopNBodyForItem", ReportFiltersTopNTopBottomLabel, ReportFiltersTopnTopBottomDD);
            SimpleTab.Div(body, null, "wrReportFiltersTopNBodyItem", ReportFiltersTopnNLabel, ReportFiltersTopnNInput, ReportFiltersTopNAllCB);
            SimpleTab.Div(body, "ReportFiltersTopNCellDDDiv", "wrReportFiltersTopNBodyValueItem", ReportFiltersTopNValueLabel, ReportFiltersTopNCellDD, ReportFiltersTopnDirectionDD);
            ReportFiltersForeachDiv = SimpleTab.Div(MainDivTopNTab, "ReportFiltersForeachDiv", "wrReportFiltersTopNFilterForeachDiv wrReportFiltersTopNFilterBody",
                new HtmlGenericControl("div") { ID = "TopNForEachGroupContainer" });
            var template = SimpleTab.Div(ReportFiltersForeachDiv, "TopNForEachGroupTemplate", "wrReportFiltersTopNFilterBody", ReportFiltersTopNForeachLabel, group);
            template.Attributes["data-seriestemplate"] = "1";
            template.Style["display"] = "none";
        }
    }

    /// <summary>The categories dialog (no markup of it ships): its hidden help marker and the categories control.</summary>
    public class reportcategoriesdialog_ascx : WebReports.UI.Controls.ReportCategoriesDialog
    {
        public reportcategoriesdialog_ascx() { AppRelativeVirtualPath = "~/ReportCategoriesDialog.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            dialogCategories = new HtmlGenericControl("var") { ID = "dialogCategories", InnerText = "dialogCategories" };
            dialogCategories.Style["display"] = "none";
            ((IParserAccessor)this).AddParsedSubObject(dialogCategories);
            var categories = new reportcategoriesctrl_ascx();
            ReportCategoriesCtrl = categories;
            categories.InitializeAsUserControl(Page);
            categories.ID = "ReportCategoriesCtrl";
            MainDiv = SimpleTab.Div(this, "MainDiv", "wrDialogMainDiv", categories);
        }
    }

    /// <summary>
    /// The joins dialog after its markup (ReportJoinsCtrl.ascx): label, joins grid, the advanced part (add and recreate
    /// buttons, the from/to data object selects its code-behind fills, cartesian processing).
    /// </summary>
    public class reportjoinsctrl_ascx : WebReports.UI.Controls.ReportJoinsCtrl
    {
        public reportjoinsctrl_ascx() { AppRelativeVirtualPath = "~/ReportJoinsCtrl.ascx"; }

        static HtmlGenericControl Label(string tag, string id, string css, string text)
        {
            var label = new HtmlGenericControl(tag) { ID = id, InnerText = text };
            label.Attributes["class"] = css;
            return label;
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            ReportJoinsLbl = Label("div", "ReportJoinsLbl", "wrLabel1 wrFullWidth", "Select data options below");
            var grid = new reportjoinsgridctrl_ascx();
            ReportJoinsGridCtrl = grid;
            grid.InitializeAsUserControl(Page);
            grid.ID = "ReportJoinsGridCtrl";
            AddBtn = SimpleTab.Button(Page, "AddBtn", "Add2.png");
            ReportJoinsRecreateBtn = SimpleTab.Button(Page, "ReportJoinsRecreateBtn", "Refresh.png");
            JoinEditFromLbl = Label("label", "JoinEditFromLbl", "wrLabel1", "From");
            JoinEditFromSelect = new HtmlSelect { ID = "JoinEditFromSelect" };
            JoinEditToLbl = Label("label", "JoinEditToLbl", "wrLabel1", "To");
            JoinEditToSelect = new HtmlSelect { ID = "JoinEditToSelect" };
            ReportJoinsEnableCartesianLbl = Label("label", "ReportJoinsEnableCartesianLbl", "wrLabel1 wrJoinsCartesianLbl", "Enable Special Cartesian Processing");
            ReportJoinsEnableCartesianDD = new HtmlSelect { ID = "ReportJoinsEnableCartesianDD" };
            ReportJoinsEnableCartesianDD.Attributes["class"] = "wrSelect1 wrInputText";

            MainDiv = SimpleTab.Div(this, "MainDiv", "wrDialogMainDiv", ReportJoinsLbl);
            JoinsGridContainer = SimpleTab.Div(MainDiv, "JoinsGridContainer", "wrDialogSplitter wrJoinsGridAdvancedWithCartesian", grid);
            JoinsAdvancedContainer = SimpleTab.Div(MainDiv, "JoinsAdvancedContainer", "wrFillContainer wrJoinsAdvancedContainer",
                AddBtn, JoinEditFromLbl, JoinEditFromSelect, JoinEditToLbl, JoinEditToSelect, ReportJoinsRecreateBtn);
            JoinsCartesianContainer = SimpleTab.Div(JoinsAdvancedContainer, "JoinsCartesianContainer", "wrJoinsCartesianContainer", ReportJoinsEnableCartesianLbl, ReportJoinsEnableCartesianDD);
        }
    }

    /// <summary>The custom options control (no markup of it ships): a fieldset with its legend, filled by the code-behind.</summary>
    public class reportoptionscustomctrl_ascx : WebReports.UI.Controls.ReportOptionsCustomCtrl
    {
        public reportoptionscustomctrl_ascx() { AppRelativeVirtualPath = "~/ReportOptionsCustomCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            ReportOptionsCustomFieldsetLbl = new HtmlGenericControl("legend") { ID = "ReportOptionsCustomFieldsetLbl", InnerText = "Custom Options" };
            CustomOptionsFieldset = SimpleTab.Div(this, "CustomOptionsFieldset", "wrFieldset", ReportOptionsCustomFieldsetLbl);
        }
    }

    /// <summary>
    /// The html options dialog after its code-behind's fields (its markup ships for another version, on a list control): tabs for
    /// the display options (grid, simulated pdf, column hiding, toolbar, row range), the dynamic filters and the dynamic sorts.
    /// </summary>
    public class reportoptionshtmldialog_ascx : WebReports.UI.Controls.ReportOptionsHtmlDialog
    {
        public reportoptionshtmldialog_ascx() { AppRelativeVirtualPath = "~/ReportOptionsHtmlDialog.ascx"; }

        static WebReports.UI.Controls.TabItem Tab(string key, string title, params Control[] content)
        {
            var tab = new WebReports.UI.Controls.TabItem("TabItem") { Key = key, Name = title };
            tab.Attributes["data-tabtitle"] = title;
            foreach (var c in content) ((IParserAccessor)tab).AddParsedSubObject(c);
            return tab;
        }

        static System.Web.UI.WebControls.Label Label(string id, string forId)
        {
            return new System.Web.UI.WebControls.Label { ID = id, CssClass = "wrLabel1", AssociatedControlID = forId };
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            ReportOptionsHtmlDisplayLbl = new HtmlGenericControl("legend") { ID = "ReportOptionsHtmlDisplayLbl", InnerText = "Display" };
            ShowGridCB = new HtmlInputCheckBox { ID = "ShowGridCB" };
            ShowGridLbl = Label("ShowGridLbl", "ShowGridCB");
            SimulatePdfCB = new HtmlInputCheckBox { ID = "SimulatePdfCB" };
            SimulatePDFLbl = Label("SimulatePDFLbl", "SimulatePdfCB");
            AllowColumnHideCB = new HtmlInputCheckBox { ID = "AllowColumnHideCB" };
            AllowColumnHideLbl = Label("AllowColumnHideLbl", "AllowColumnHideCB");
            ShowHtmlToolbarDD = new HtmlSelect { ID = "ShowHtmlToolbarDD" };
            ShowHtmlToolbarLbl = Label("ShowHtmlToolbarLbl", "ShowHtmlToolbarDD");
            ReportRowRangeLbl = new HtmlGenericControl("label") { ID = "ReportRowRangeLbl", InnerText = "Rows per page" };
            var rowRange = new numericeditctrl_ascx();
            ReportRowRangeValue = rowRange;
            rowRange.InitializeAsUserControl(Page);
            rowRange.ID = "ReportRowRangeValue";
            var display = new HtmlGenericControl("fieldset");
            foreach (Control c in new Control[] { ReportOptionsHtmlDisplayLbl, ShowGridCB, ShowGridLbl, SimulatePdfCB, SimulatePDFLbl, AllowColumnHideCB, AllowColumnHideLbl,
                ShowHtmlToolbarLbl, ShowHtmlToolbarDD, ReportRowRangeLbl, rowRange })
                ((IParserAccessor)display).AddParsedSubObject(c);
            var filters = new reportdynamicfiltersctrl_ascx();
            DynamicFiltersCtrl = filters;
            filters.InitializeAsUserControl(Page);
            filters.ID = "DynamicFiltersCtrl";
            var sorts = new reportdynamicsortsctrl_ascx();
            DynamicSortsCtrl = sorts;
            sorts.InitializeAsUserControl(Page);
            sorts.ID = "DynamicSortsCtrl";
            var tabs = new tabctrl_ascx();
            ReportOptionsHtmlTabCtrl = tabs;
            tabs.InitializeAsUserControl(Page);
            tabs.ID = "ReportOptionsHtmlTabCtrl";
            tabs.IsWizard = false;
            var general = Tab("exporthtmlgeneral", "ReportOptionsHtmlGeneralTabLbl", display);
            general.Selected = true;
            tabs.TabItem = general;
            tabs.TabItem = Tab("exporthtmlfilters", "ReportOptionsHtmlFiltersTabLbl", filters);
            tabs.TabItem = Tab("exporthtmlsorts", "ReportOptionsHtmlSortsTabLbl", DynamicSortsCtrl);
            MainDiv = SimpleTab.Div(this, "MainDiv", "wrDialogMainDiv", tabs);
        }
    }

    /// <summary>The user preferences' tutorials tab, which this compiled version of the dialog predates (its code-behind sets it up).</summary>
    public partial class userpreferencesdialog_ascx
    {
        WebReports.UI.Controls.TabItem BuildTutorialsTab()
        {
            var tab = new WebReports.UI.Controls.TabItem("TabItem") { Key = "tutorials", Name = "Tutorials" };
            tab.Attributes["data-tabtitle"] = "UserPreferencesTutorialsTabLbl";
            UserPreferencesTutorialsDescription = new HtmlGenericControl("div") { ID = "UserPreferencesTutorialsDescription" };
            var overview = new customcheckboxctrl_ascx();
            UserPrefTutorialsEVOverviewEnableCB = overview;
            overview.InitializeAsUserControl(Page);
            overview.ID = "UserPrefTutorialsEVOverviewEnableCB";
            overview.LabelLanguageId = "UserPrefTutorialsEVOverviewEnableLbl";
            var tips = new customcheckboxctrl_ascx();
            UserPrefTutorialsEVTipsEnableCB = tips;
            tips.InitializeAsUserControl(Page);
            tips.ID = "UserPrefTutorialsEVTipsEnableCB";
            tips.LabelLanguageId = "UserPrefTutorialsEVTipsEnableLbl";
            UserPrefTutorialsEVTipsResetBtn = new HtmlAnchor { ID = "UserPrefTutorialsEVTipsResetBtn" };
            UserPrefTutorialsEVTipsResetMsg = new HtmlGenericControl("span") { ID = "UserPrefTutorialsEVTipsResetMsg" };
            UserPrefTutorialsEVTipsResetUndo = new HtmlAnchor { ID = "UserPrefTutorialsEVTipsResetUndo" };
            foreach (Control c in new Control[] { UserPreferencesTutorialsDescription, overview, tips, UserPrefTutorialsEVTipsResetBtn, UserPrefTutorialsEVTipsResetMsg, UserPrefTutorialsEVTipsResetUndo })
                ((IParserAccessor)tab).AddParsedSubObject(c);
            return tab;
        }
    }

    /// <summary>
    /// The linked report dialog after its code-behind's fields (no compiled class or markup of it ships): the linked report's
    /// name box and delete button, the report tree, and tabs for the linked fields and the link formula.
    /// </summary>
    public class linkedreportctrl_ascx : WebReports.UI.Controls.LinkedReportCtrl
    {
        public linkedreportctrl_ascx() { AppRelativeVirtualPath = "~/LinkedReportCtrl.ascx"; }

        static T Child<T>(Page page, string id) where T : UserControl, new()
        {
            var c = new T();
            c.InitializeAsUserControl(page);
            c.ID = id;
            return c;
        }

        static WebReports.UI.Controls.TabItem Tab(string key, string title, params Control[] content)
        {
            var tab = new WebReports.UI.Controls.TabItem("TabItem") { Key = key, Name = title };
            tab.Attributes["data-tabtitle"] = title;
            foreach (var c in content) ((IParserAccessor)tab).AddParsedSubObject(c);
            return tab;
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            LinkedReportLbl = new HtmlGenericControl("label") { ID = "LinkedReportLbl", InnerText = "Linked Report" };
            LinkedReportNameTb = new HtmlInputText { ID = "LinkedReportNameTb" };
            LinkedReportNameTb.Attributes["readonly"] = "readonly";
            LinkedReportDeleteBtn = new HtmlImage { ID = "LinkedReportDeleteBtn", Src = "Images/Delete.png", Alt = "" };
            var reports = Child<reportsctrl_ascx>(Page, "ReportsCtrl");
            ReportsCtrl = reports;
            var fields = Child<linkedreportfieldsctrl_ascx>(Page, "LinkedReportFieldsCtrl");
            LinkedReportFieldsCtrl = fields;
            var formula = Child<formulaeditorctrl_ascx>(Page, "FormulaEditorCtrl");
            FormulaEditorCtrl = formula;
            var tabs = Child<tabctrl_ascx>(Page, "LinkedReportTab");
            LinkedReportTab = tabs;
            tabs.IsWizard = false;
            var report = Tab("report", "LinkedReportReportTabLbl", LinkedReportLbl, LinkedReportNameTb, LinkedReportDeleteBtn, reports);
            report.Selected = true;
            tabs.TabItem = report;
            tabs.TabItem = Tab("fields", "LinkedReportFieldsTabLbl", fields);
            tabs.TabItem = Tab("formula", "LinkedReportFormulaTabLbl", formula);
            MainDiv = SimpleTab.Div(this, "MainDiv", "wrDialogMainDiv", tabs);
        }
    }

    /// <summary>The templates grid after its markup (ReportTemplatesGridCtrl.ascx): the grid and the allow-edit menu its code-behind fills.</summary>
    public class reporttemplatesgridctrl_ascx : WebReports.UI.Controls.ReportTemplatesGridCtrl
    {
        public reporttemplatesgridctrl_ascx() { AppRelativeVirtualPath = "~/ReportTemplatesGridCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            var grid = new gridctrl_ascx();
            TemplatesGrid = grid;
            grid.InitializeAsUserControl(Page);
            grid.ID = "TemplatesGrid";
            grid.DefaultRowHeight = 17;
            grid.CanResizeColumns = true;
            var popup = new popupmenuctrl_ascx();
            wrReportTemplateAllowEditPopup = popup;
            popup.InitializeAsUserControl(Page);
            popup.ID = "wrReportTemplateAllowEditPopup";
            ((IParserAccessor)this).AddParsedSubObject(grid);
            ((IParserAccessor)this).AddParsedSubObject(popup);
        }
    }

    /// <summary>The categories select (no compiled class of it ships): the div its code-behind fills with the data objects' fields.</summary>
    public class categoriesselectctrl_ascx : WebReports.UI.Controls.CategoriesSelectCtrl
    {
        public categoriesselectctrl_ascx() { AppRelativeVirtualPath = "~/CategoriesSelectCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            MainDiv = SimpleTab.Div(this, "MainDiv", "wrCategoriesSelect");
        }
    }
}
