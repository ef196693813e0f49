/*
 * Builds, in code, the control tree of an administration panel for feature settings: a close
 * button, a hidden input, then an HTML table of section headers and label/editor rows.
 * FrameworkInitialize calls BuildControlTree, which walks the sections in a fixed order.
 * AddHeaderRow and AddSettingRow write the row markup, and the Create helpers make each label
 * span, select, wrapped input, numeric editor or font drop-down, which is stored in its field as
 * it is passed. Static HTML collects in one shared StringBuilder and becomes a LiteralControl only
 * when the next control is added or the table ends, so text and controls enter Controls in page
 * order.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.UI.Controls;

namespace ASP
{
    /// <summary>
    /// Fields assigned in BuildControlTree but not declared in this class, such as CloseBtn or
    /// ShowAdvancedReports, belong to the base AdminGeneralFeatureCtrl. This class only creates and
    /// places them.
    /// </summary>
    public class admingeneralfeaturectrl_ascx : WebReports.UI.Controls.AdminGeneralFeatureCtrl
    {
        // declared by the page compiler from the markup (the code-behind does not read them)
        protected HtmlGenericControl AdminGeneralExpressReportSettings;
        protected HtmlGenericControl AdminGeneralGoogleMapKey;
        protected HtmlGenericControl AdminGeneralShowDashboardDataFieldsSearch;
        protected HtmlGenericControl AdminGeneralShowExpressReports;
        protected HtmlGenericControl AdminGeneralShowExpressReportsFormulaButton;
        protected HtmlGenericControl AdminGeneralShowExpressReportsGrouping;
        protected HtmlGenericControl AdminGeneralShowExpressReportsStylingToolbar;
        protected HtmlGenericControl AdminGeneralShowExpressReportsThemes;
        protected HtmlGenericControl AdminGeneralShowExpressViewDataFieldsSearch;
        protected HtmlGenericControl AdminGeneralShowLinkedReportsInNewTab;
        protected HtmlGenericControl AdminGeneralUseSampleDataForDashboardVisualizationDesign;
        protected HtmlGenericControl AdminGeneralVisualizationDbRowLimit;
        protected HtmlSelect DashboardShowDataFieldsSearch;
        protected HtmlSelect DashboardUseSampleDataForVisualizationDesign;
        protected HtmlSelect ExpressViewShowDataFieldsSearch;
        /// <summary>
        /// Typed as the wrapped-input user control rather than HtmlSelect, because the Google Map
        /// Key row takes free text; CreateWrappedInput's return type matches, so the assignment
        /// needs no cast.
        /// </summary>
        protected global::ASP.adminwrappedinputctrl_ascx GoogleMapKey;
        protected global::System.Web.UI.HtmlControls.HtmlSelect LinkedReportsInNewTab;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ShowExpressReports;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ShowExpressReportsFormulaButton;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ShowExpressReportsGrouping;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ShowExpressReportsStylingToolbar;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ShowExpressReportsThemes;
        /// <summary>
        /// One class string shared by every CreateSelect and CreateNumericEdit result, so selects
        /// and numeric editors render with the same full-width drop-down styling.
        /// </summary>
        private const string SelectCssClass = "wrSelect1 wrAdminFullWidthDD";
        /// <summary>
        /// Font drop-downs get this class instead of SelectCssClass, so they can be styled apart
        /// from the other editors.
        /// </summary>
        private const string FontDropDownCssClass = "wrAdminDefaultFontDD";

        /// <summary>
        /// Holds literal HTML written since the last control was added. It is state shared by
        /// AppendMarkup, AddControl and FlushMarkup, and it is empty after every flush.
        /// </summary>
        private readonly StringBuilder pendingMarkup = new StringBuilder();

        public admingeneralfeaturectrl_ascx()
        {
            // Gives the control its app-relative virtual path. ASP.NET derives
            // TemplateSourceDirectory from this path when it resolves relative URLs such as the
            // close button's image source.
            AppRelativeVirtualPath = "~/AdminGeneralFeatureCtrl.ascx";
        }

        #region Protected Methods

        /// <summary>
        /// Casts HttpContext.Profile on every read and caches nothing. If the profile object is not
        /// a DefaultProfile, the cast throws InvalidCastException.
        /// </summary>
        protected DefaultProfile Profile
        {
            get
            {
                return (DefaultProfile)Context.Profile;
            }
        }

        /// <summary>
        /// Same pattern as Profile: the application instance is cast to global_asax on each access,
        /// and an instance of another type makes the cast throw.
        /// </summary>
        protected global_asax ApplicationInstance
        {
            get
            {
                return (global_asax)Context.ApplicationInstance;
            }
        }

        /// <summary>
        /// Order matters here. The base initialization runs first, then BuildControlTree fills
        /// Controls and assigns the fields, and only after that is AdminMarkup.Fields handed this
        /// instance and the base type, so it sees fields that are already set.
        /// </summary>
        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            BuildControlTree();
            // the controls of the code-behind that this compiled version does not build
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminGeneralFeatureCtrl));
        }

        #endregion

        /// <summary>
        /// Rows render in the order of the calls below, and each call also stores its label and
        /// editor in their fields. Moving a call moves the row on the page; dropping one leaves
        /// that field unassigned.
        /// </summary>
        private void BuildControlTree()
        {
            CloseBtn = new HtmlImage();
            CloseBtn.Alt = "";
            CloseBtn.Src = "Images/CloseButtonSmall.png";
            CloseBtn.ID = "CloseBtn";
            CloseBtn.Attributes["class"] = "wrAdminItemCloseBtn";
            AddControl(CloseBtn);
            // This line break stays in the buffer and is emitted as a literal only when
            // IsMapTermsSigned is added, so it ends up between the two controls.
            AppendMarkup("\r\n");

            // The hidden input is added outside the table, right after the close button.
            IsMapTermsSigned = new HtmlInputHidden();
            IsMapTermsSigned.Attributes["type"] = "hidden";
            IsMapTermsSigned.ID = "IsMapTermsSigned";
            AddControl(IsMapTermsSigned);

            // The opening table tag is only buffered here. The first AddHeaderRow call flushes it
            // together with that header's row and cell markup as one LiteralControl.
            AppendMarkup("\r\n\r\n<table class=\"wrAdminItemTable\">");

            // Headers pass false to CreateLabel, so their spans carry no data-issettingskey
            // attribute. Only the labels of setting rows get it.
            AddHeaderRow(AdminGeneralReportTypeSettings = CreateLabel("AdminGeneralReportTypeSettings", "Available Report Types", false));
            // Traced: rowId "Tr14" buffers <tr id="Tr14" class="wrAdminTableRow"> plus the label
            // cell tag. The ShowExpressReports label span is added, then the editor cell markup,
            // then the select, and finally the closing tags stay buffered for the next row.
            AddSettingRow("Tr14",
                AdminGeneralShowExpressReports = CreateLabel("AdminGeneralShowExpressReports", "Allow Creation/Editing of Express Reports", true),
                ShowExpressReports = CreateSelect("ShowExpressReports"));
            AddSettingRow("Tr15",
                AdminGeneralShowAdvancedReports = CreateLabel("AdminGeneralShowAdvancedReports", "Allow Creation/Editing of Advanced Reports", true),
                ShowAdvancedReports = CreateSelect("ShowAdvancedReports"));
            AddSettingRow("Tr13",
                AdminGeneralShowCrosstabReports = CreateLabel("AdminGeneralShowCrosstabReports", "Allow Creation/Editing of Crosstabs Reports", true),
                ShowCrosstabReports = CreateSelect("ShowCrosstabReports"));
            AddSettingRow("Tr23",
                AdminGeneralShowDashboardReports = CreateLabel("AdminGeneralShowDashboardReports", "Allow Creation/Editing of Dashboard Reports", true),
                ShowDashboardReports = CreateSelect("ShowDashboardReports"));
            AddSettingRow("Tr44",
                AdminGeneralShowChainedReports = CreateLabel("AdminGeneralShowChainedReports", "Allow Creation/Editing of Chained Reports", true),
                ShowChainedReports = CreateSelect("ShowChainedReports"));
            AddSettingRow("Tr45",
                AdminGeneralShowExpressViews = CreateLabel("AdminGeneralShowExpressViews", "Allow Creation/Editing of ExpressViews", true),
                ShowExpressViews = CreateSelect("ShowExpressViews"));

            AddHeaderRow(AdminGeneralExpressViewSettings = CreateLabel("AdminGeneralExpressViewSettings", "ExpressView Settings", false));
            AddSettingRow("Tr47",
                AdminGeneralAllowExpressViewLiveEdit = CreateLabel("AdminGeneralAllowExpressViewLiveEdit", "Allow Editing with Live Data", true),
                AllowExpressViewLiveEdit = CreateSelect("AllowExpressViewLiveEdit"));
            AddSettingRow("Tr48",
                AdminGeneralShowExpressViewDataFieldsSearch = CreateLabel("AdminGeneralShowExpressViewDataFieldsSearch", "Show Data Fields Search Box", true),
                ExpressViewShowDataFieldsSearch = CreateSelect("ExpressViewShowDataFieldsSearch"));
            AddSettingRow("Tr49",
                AdminGeneralExpressViewDataFieldsDisplay = CreateLabel("AdminGeneralExpressViewDataFieldsDisplay", "Fields Enabled in Data Fields Tree", true),
                ExpressViewDataFieldsDisplay = CreateSelect("ExpressViewDataFieldsDisplay"));

            AddHeaderRow(AdminGeneralExpressReportSettings = CreateLabel("AdminGeneralExpressReportSettings", "Express Report Designer Settings", false));
            AddSettingRow("Tr16",
                AdminGeneralShowExpressReportsStylingToolbar = CreateLabel("AdminGeneralShowExpressReportsStylingToolbar", "Show Express Reports Styling Toolbar", true),
                ShowExpressReportsStylingToolbar = CreateSelect("ShowExpressReportsStylingToolbar"));
            AddSettingRow("Tr17",
                AdminGeneralShowExpressReportsThemes = CreateLabel("AdminGeneralShowExpressReportsThemes", "Show Express Reports Themes", true),
                ShowExpressReportsThemes = CreateSelect("ShowExpressReportsThemes"));
            AddSettingRow("Tr18",
                AdminGeneralShowExpressReportsGrouping = CreateLabel("AdminGeneralShowExpressReportsGrouping", "Show Express Reports Grouping", true),
                ShowExpressReportsGrouping = CreateSelect("ShowExpressReportsGrouping"));
            AddSettingRow("Tr19",
                AdminGeneralShowExpressReportsFormulaButton = CreateLabel("AdminGeneralShowExpressReportsFormulaButton", "Show Express Reports Formula Button", true),
                ShowExpressReportsFormulaButton = CreateSelect("ShowExpressReportsFormulaButton"));

            AddHeaderRow(AdminGeneralAdvancedReportSettings = CreateLabel("AdminGeneralAdvancedReportSettings", "Standard Report Designer Settings", false));
            AddSettingRow("crosstabWizardRow",
                AdminGeneralShowCrosstabWizard = CreateLabel("AdminGeneralShowCrosstabWizard", "Show Crosstab Wizard", true),
                ShowCrosstabWizard = CreateSelect("ShowCrosstabWizard"));
            AddSettingRow("Tr1",
                AdminGeneralShowChartWizard = CreateLabel("AdminGeneralShowChartWizard", "Show Chart Wizard", true),
                ShowChartWizard = CreateSelect("ShowChartWizard"));
            // A null rowId writes the row without an id attribute; only the class is emitted.
            AddSettingRow(null,
                AdminGeneralChartColors = CreateLabel("AdminGeneralChartColors", "Chart Colors", true),
                ChartColors = CreateWrappedInput("ChartColors"));
            // The numeric editor is created through CreateNumericEdit, so it gets the page, the ID
            // and the shared select styling before it is placed in the row.
            AddSettingRow("Tr100",
                AdminGeneralMaxNumberOfChartPoints = CreateLabel("AdminGeneralMaxNumberOfChartPoints", "Maximum Number of Chart Data Points", true),
                MaxNumberOfChartPoints = CreateNumericEdit("MaxNumberOfChartPoints"));
            // Uses CreateFontDropDown, so this editor carries FontDropDownCssClass rather than the
            // select class.
            AddSettingRow(null,
                AdminGeneralDefaultChartFont = CreateLabel("AdminGeneralDefaultChartFont", "Default Chart Font", true),
                DefaultChartFont = CreateFontDropDown("DefaultChartFont"));
            AddSettingRow("Tr21",
                AdminGeneralShowMapWizard = CreateLabel("AdminGeneralShowMapWizard", "Show Geochart Map Wizard", true),
                ShowMapWizard = CreateSelect("ShowMapWizard"));
            AddSettingRow(null,
                AdminGeneralGeochartMapKey = CreateLabel("AdminGeneralGeochartMapKey", "Geochart Map Key (optional)", true),
                GeochartMapKey = CreateWrappedInput("GeochartMapKey"));
            AddSettingRow(null,
                AdminGeneralMapColors = CreateLabel("AdminGeneralMapColors", "Geochart Map Colors", true),
                MapColors = CreateWrappedInput("MapColors"));
            AddSettingRow("Tr200",
                AdminGeneralShowGoogleMapWizard = CreateLabel("AdminGeneralShowGoogleMapWizard", "Show Google Map Wizard", true),
                ShowGoogleMapWizard = CreateSelect("ShowGoogleMapWizard"));
            // This row's id and its editor's field are declared in this class, unlike most rows
            // whose fields come from the base type.
            AddSettingRow("GoogleMapKeyRow",
                AdminGeneralGoogleMapKey = CreateLabel("AdminGeneralGoogleMapKey", "Google Map Key", true),
                GoogleMapKey = CreateWrappedInput("GoogleMapKey"));
            AddSettingRow(null,
                AdminGeneralGoogleMapColors = CreateLabel("AdminGeneralGoogleMapColors", "Google Map Colors", true),
                GoogleMapColors = CreateWrappedInput("GoogleMapColors"));
            AddSettingRow(null,
                AdminGeneralShowGaugeWizard = CreateLabel("AdminGeneralShowGaugeWizard", "Show Gauge Wizard", true),
                ShowGaugeWizard = CreateSelect("ShowGaugeWizard"));
            AddSettingRow(null,
                AdminGeneralGaugeColors = CreateLabel("AdminGeneralGaugeColors", "Gauge Colors", true),
                GaugeColors = CreateWrappedInput("GaugeColors"));
            AddSettingRow("Tr2",
                AdminGeneralShowDocTemplate = CreateLabel("AdminGeneralShowDocTemplate", "Show Document Template", true),
                ShowDocTemplate = CreateSelect("ShowDocTemplate"));
            AddSettingRow(null,
                AdminGeneralShowTemplateUploadButton = CreateLabel("AdminGeneralShowTemplateUploadButton", "Show Document Template Upload Button", true),
                ShowTemplateUploadButton = CreateSelect("ShowTemplateUploadButton"));
            AddSettingRow(null,
                AdminGeneralShowLinkedReport = CreateLabel("AdminGeneralShowLinkedReport", "Show Linked Report", true),
                ShowLinkedReport = CreateSelect("ShowLinkedReport"));
            AddSettingRow(null,
                AdminGeneralShowLinkedReportFields = CreateLabel("AdminGeneralShowLinkedReportFields", "Show Linked Report Fields", true),
                ShowLinkedReportFields = CreateSelect("ShowLinkedReportFields"));
            AddSettingRow(null,
                AdminGeneralShowLinkedReportFormula = CreateLabel("AdminGeneralShowLinkedReportFormula", "Show Linked Report Fields", true),
                ShowLinkedReportFormula = CreateSelect("ShowLinkedReportFormula"));
            AddSettingRow(null,
                AdminGeneralShowLinkedAction = CreateLabel("AdminGeneralShowLinkedAction", "Show Linked Action", true),
                ShowLinkedAction = CreateSelect("ShowLinkedAction"));
            AddSettingRow("Tr4",
                AdminGeneralShowInsertImage = CreateLabel("AdminGeneralShowInsertImage", "Show Insert Image", true),
                ShowInsertImage = CreateSelect("ShowInsertImage"));
            AddSettingRow("Tr5",
                AdminGeneralShowJoinsWindow = CreateLabel("AdminGeneralShowJoinsWindow", "Show Joins Window", true),
                ShowJoinsWindow = CreateSelect("ShowJoinsWindow"));
            AddSettingRow("Tr6",
                AdminGeneralShowAdvancedJoins = CreateLabel("AdminGeneralShowAdvancedJoins", "Show Advanced Joins", true),
                ShowAdvancedJoins = CreateSelect("ShowAdvancedJoins"));
            AddSettingRow("Tr22",
                AdminGeneralShowEventsWindow = CreateLabel("AdminGeneralShowEventsWindow", "Show Events Window", true),
                ShowEventsWindow = CreateSelect("ShowEventsWindow"));
            AddSettingRow("Tr10",
                AdminGeneralShowLinkedReportsInNewTab = CreateLabel("AdminGeneralShowLinkedReportsInNewTab", "Show Linked Reports in New Tab", true),
                LinkedReportsInNewTab = CreateSelect("LinkedReportsInNewTab"));
            AddSettingRow("Tr20",
                AdminGeneralShowGroupHeadersFormulaButton = CreateLabel("AdminGeneralShowGroupHeadersFormulaButton", "Show Group Headers Formula Button", true),
                ShowGroupHeadersFormulaButton = CreateSelect("ShowGroupHeadersFormulaButton"));

            // The dashboard section starts here. Its rows follow the same header-then-settings
            // pattern as the sections above.
            AddHeaderRow(AdminGeneralDashboardReportSettings = CreateLabel("AdminGeneralDashboardReportSettings", "Dashboard Report Designer Settings", false));
            AddSettingRow("Tr24",
                AdminGeneralDashboardPromptAtExecution = CreateLabel("AdminGeneralDashboardPromptAtExecution", "Prompt user for Parameters/Filters on Execution", true),
                DashboardPromptAtExecution = CreateSelect("DashboardPromptAtExecution"));
            AddSettingRow("Tr30",
                AdminGeneralDashboardShowUrlItemButton = CreateLabel("AdminGeneralDashboardShowUrlItemButton", "Show URL Item Button", true),
                DashboardShowUrlItemButton = CreateSelect("DashboardShowUrlItemButton"));
            AddSettingRow("Tr26",
                AdminGeneralShowDashboardNewVisualizationButton = CreateLabel("AdminGeneralShowDashboardNewVisualizationButton", "Show New Visualization Button", true),
                DashboardShowNewVisualizationButton = CreateSelect("DashboardShowNewVisualizationButton"));
            AddSettingRow("Tr27",
                AdminGeneralShowDashboardDataFieldsSearch = CreateLabel("AdminGeneralShowDashboardDataFieldsSearch", "Show Data Fields Search Box", true),
                DashboardShowDataFieldsSearch = CreateSelect("DashboardShowDataFieldsSearch"));
            AddSettingRow("Tr28",
                AdminGeneralUseSampleDataForDashboardVisualizationDesign = CreateLabel("AdminGeneralUseSampleDataForDashboardVisualizationDesign", "Use Sample Data for Dashboard Visualization Design", true),
                DashboardUseSampleDataForVisualizationDesign = CreateSelect("DashboardUseSampleDataForVisualizationDesign"));
            AddSettingRow("Tr29",
                AdminGeneralVisualizationDbRowLimit = CreateLabel("AdminGeneralVisualizationDbRowLimit", "Visualization Database Row Limit", true),
                VisualizationDbRowLimit = CreateNumericEdit("VisualizationDbRowLimit"));
            // Row ids are written into the markup verbatim; AddSettingRow neither escapes them nor
            // checks them against ids used earlier.
            AddSettingRow("Tr20",
                AdminGeneralSilentDashboardRefresh = CreateLabel("AdminGeneralSilentDashboardRefresh", "Automatically Refresh Reports/Visualizations on Dashboards Silently", true),
                SilentDashboardRefresh = CreateSelect("SilentDashboardRefresh"));

            // The last section holds settings shared across designers. After its final row, the
            // table is closed.
            AddHeaderRow(AdminGeneralCommonFeatureSettings = CreateLabel("AdminGeneralCommonFeatureSettings", "Common Settings", false));
            AddSettingRow(null,
                AdminGeneralDefaultFont = CreateLabel("AdminGeneralDefaultFont", "Default Designer Font", true),
                DefaultFont = CreateFontDropDown("DefaultFont"));
            AddSettingRow(null,
                AdminGeneralDefaultFontSize = CreateLabel("AdminGeneralDefaultFontSize", "Default Font Size", true),
                DefaultFontSize = CreateNumericEdit("DefaultFontSize"));
            AddSettingRow("Tr11",
                AdminGeneralShowHelp = CreateLabel("AdminGeneralShowHelp", "Show Help Button", true),
                ShowHelp = CreateSelect("ShowHelp"));
            AddSettingRow("Tr12",
                AdminGeneralCustomHelpSource = CreateLabel("AdminGeneralCustomHelpSource", "Custom Help Source", true),
                CustomHelpSource = CreateWrappedInput("CustomHelpSource"));
            AddSettingRow("Tr7",
                AdminGeneralShowExportsinTab = CreateLabel("AdminGeneralShowExportsinTab", "Show Exports in Tab", true),
                ShowExportsInTab = CreateSelect("ShowExportsInTab"));
            AddSettingRow("Tr8",
                AdminGeneralShowIeDownloadButton = CreateLabel("AdminGeneralShowIeDownloadButton", "Show IE Download Button", true),
                ShowIeDownloadButton = CreateSelect("ShowIeDownloadButton"));
            AddSettingRow("Tr9",
                AdminGeneralShowJoinFields = CreateLabel("AdminGeneralShowJoinFields", "Show Join Fields", true),
                ShowJoinFields = CreateSelect("ShowJoinFields"));
            AddSettingRow(null,
                AdminGeneralShowDesignGrid = CreateLabel("AdminGeneralShowDesignGrid", "Show HTML Export Grid Lines", true),
                ShowGrid = CreateSelect("ShowGrid"));
            AddSettingRow(null,
                AdminGeneralShowEnhancedTooltips = CreateLabel("AdminGeneralShowEnhancedTooltips", "Show Enhanced Tooltips", true),
                ShowEnhancedTooltips = CreateSelect("ShowEnhancedTooltips"));
            AddSettingRow(null,
                AdminGeneralSaveOnExecute = CreateLabel("AdminGeneralSaveOnExecute", "Save Report On Execution", true),
                SaveOnExecute = CreateSelect("SaveOnExecute"));
            AddSettingRow(null,
                AdminGeneralSaveOnFinish = CreateLabel("AdminGeneralSaveOnFinish", "Save Report On Press of Finish Button", true),
                SaveOnFinish = CreateSelect("SaveOnFinish"));
            AddSettingRow(null,
                AdminGeneralEnableRightClickMenus = CreateLabel("AdminGeneralEnableRightClickMenus", "Enable Right-Click Menus", true),
                EnableRightClickMenus = CreateSelect("EnableRightClickMenus"));
            AddSettingRow(null,
                AdminGeneralEnableReportsTreeDragAndDrop = CreateLabel("AdminGeneralEnableReportsTreeDragAndDrop", "Enable Reports Tree Drag And Drop", true),
                EnableReportsTreeDragAndDrop = CreateSelect("EnableReportsTreeDragAndDrop"));
            AddSettingRow(null,
                AdminGeneralShowReportUploadDownloadOptions = CreateLabel("AdminGeneralShowReportUploadDownloadOptions", "Show Report Import/Export Options", true),
                ShowReportUploadDownloadOptions = CreateSelect("ShowReportUploadDownloadOptions"));
            AddSettingRow(null,
                AdminGeneralInteractiveHtml = CreateLabel("AdminGeneralInteractiveHtml", "Allow Interactive HTML", true),
                AllowInteractiveHtmlDD = CreateSelect("AllowInteractiveHtmlDD"));
            AddSettingRow(null,
                AdminGeneralShowHtmlToolbar = CreateLabel("AdminGeneralShowHtmlToolbar", "Show HTML Toolbar", true),
                ShowHtmlToolbarDD = CreateSelect("ShowHtmlToolbarDD"));
            AddSettingRow(null,
                AdminGeneralDefaultIsDockOpen = CreateLabel("AdminGeneralDefaultIsDockOpen", "Default Interactive HTML dock is open", true),
                DefaultIsDockOpenDD = CreateSelect("DefaultIsDockOpenDD"));
            AddSettingRow(null,
                AdminGeneralDockPlacement = CreateLabel("AdminGeneralDockPlacement", "Dock Placement", true),
                DockPlacementDD = CreateSelect("DockPlacementDD"));
            AddSettingRow(null,
                AdminGeneralExecuteSaveToDesign = CreateLabel("AdminGeneralExecuteSaveToDesign", "Allow save to report design for interactive HTML", true),
                AllowExecuteSaveToDesignDD = CreateSelect("AllowExecuteSaveToDesignDD"));
            AddSettingRow(null,
                AdminGeneralCrossTabMaximumFields = CreateLabel("AdminGeneralCrossTabMaximumFields", "Maximum number of fields in a crosstab header or tabulation source", true),
                CrossTabMaximumFields = CreateNumericEdit("CrossTabMaximumFields"));
            AddSettingRow(null,
                AdminGeneralUseSVGForAppIcons = CreateLabel("AdminGeneralUseSVGForAppIcons", "Use SVG for Application Icons", true),
                UseSVGForAppIcons = CreateSelect("UseSVGForAppIcons"));
            AddSettingRow(null,
                AdminGeneralCssTheme = CreateLabel("AdminGeneralCssTheme", "Css and Images Theme", true),
                CssTheme = CreateSelect("CssTheme"));

            // The closing table tag has no control after it to trigger a flush.
            AppendMarkup("\r\n</table>\r\n");
            // Without this explicit flush, the buffered closing markup would never become a
            // LiteralControl and the table would render unclosed.
            FlushMarkup();
        }

        /// <summary>
        /// The header cell spans both columns (colspan 2), matching the two-cell label/editor
        /// layout of setting rows. The closing tags stay in the buffer until the next control is
        /// added.
        /// </summary>
        private void AddHeaderRow(HtmlGenericControl header)
        {
            AppendMarkup("\r\n\t<tr class=\"wrAdminHeaderRow\">\r\n\t\t<td class=\"wrAdminHeaderCell\" colspan=\"2\">");
            AddControl(header);
            AppendMarkup("</td>\r\n\t</tr>");
        }

        /// <summary>
        /// Emits one two-cell row: the label goes in the left cell and the editor in the right.
        /// Each AddControl call flushes the preceding markup first, so the literal pieces and
        /// controls interleave correctly inside the row.
        /// </summary>
        private void AddSettingRow(string rowId, HtmlGenericControl label, Control editor)
        {
            // Chooses between the two opening tags. A null rowId gives a row with only a class;
            // any other string, including an empty one, is written into an id attribute.
            if (rowId == null)
                AppendMarkup("\r\n\t<tr class=\"wrAdminTableRow\">");
            else
                AppendMarkup("\r\n\t<tr id=\"" + rowId + "\" class=\"wrAdminTableRow\">");
            AppendMarkup("\r\n\t\t<td class=\"wrAdminTableCell wrAdminLabelCell\">");
            AddControl(label);
            AppendMarkup("</td>\r\n\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t");
            AddControl(editor);
            AppendMarkup("\r\n\t\t</td>\r\n\t</tr>");
        }

        /// <summary>
        /// The text becomes a LiteralControl child, which renders its text without HTML encoding.
        /// When isSettingsKey is true, the attribute data-issettingskey="1" marks the span; headers
        /// pass false.
        /// </summary>
        private static HtmlGenericControl CreateLabel(string id, string text, bool isSettingsKey)
        {
            HtmlGenericControl label = new HtmlGenericControl("span");
            label.ID = id;
            if (isSettingsKey)
                label.Attributes["data-issettingskey"] = "1";
            label.Controls.Add(new LiteralControl(text));
            return label;
        }

        /// <summary>
        /// Returns an empty select with only its ID and the shared CSS class. This method adds no
        /// options.
        /// </summary>
        private static HtmlSelect CreateSelect(string id)
        {
            HtmlSelect select = new HtmlSelect();
            select.ID = id;
            select.Attributes["class"] = SelectCssClass;
            return select;
        }

        /// <summary>
        /// The control is created with new rather than LoadControl, so InitializeAsUserControl is
        /// called with the hosting Page to run its user-control initialization before the ID is set
        /// and it joins the tree.
        /// </summary>
        private adminwrappedinputctrl_ascx CreateWrappedInput(string id)
        {
            adminwrappedinputctrl_ascx input = new adminwrappedinputctrl_ascx();
            input.InitializeAsUserControl(Page);
            input.ID = id;
            return input;
        }

        /// <summary>
        /// Initialized like the wrapped input, then configured: Is10Pt and BlankWhenZero are both
        /// turned off, and it takes the shared select class through CssClass.
        /// </summary>
        private numericeditctrl_ascx CreateNumericEdit(string id)
        {
            numericeditctrl_ascx edit = new numericeditctrl_ascx();
            edit.InitializeAsUserControl(Page);
            edit.ID = id;
            edit.Is10Pt = false;
            edit.CssClass = SelectCssClass;
            edit.BlankWhenZero = false;
            return edit;
        }

        /// <summary>
        /// Same creation pattern as the other user-control helpers, except the drop-down receives
        /// FontDropDownCssClass.
        /// </summary>
        private fontdropdownctrl_ascx CreateFontDropDown(string id)
        {
            fontdropdownctrl_ascx dropDown = new fontdropdownctrl_ascx();
            dropDown.InitializeAsUserControl(Page);
            dropDown.ID = id;
            dropDown.CssClass = FontDropDownCssClass;
            return dropDown;
        }

        /// <summary>
        /// Only buffers the text; nothing reaches Controls until FlushMarkup runs.
        /// </summary>
        private void AppendMarkup(string markup)
        {
            pendingMarkup.Append(markup);
        }

        /// <summary>
        /// Flushing before adding keeps page order. Markup appended before this control is inserted
        /// ahead of it as a literal, instead of being merged with text written after it.
        /// </summary>
        private void AddControl(Control control)
        {
            FlushMarkup();
            Controls.Add(control);
        }

        /// <summary>
        /// Turns the whole buffer into one LiteralControl. Consecutive AppendMarkup calls therefore
        /// yield a single literal, not one literal per call.
        /// </summary>
        private void FlushMarkup()
        {
            // When two controls are added back to back, the buffer is empty and this guard avoids
            // adding an empty LiteralControl between them.
            if (pendingMarkup.Length == 0)
                return;
            Controls.Add(new LiteralControl(pendingMarkup.ToString()));
            // Clears the buffer while keeping its capacity. Without this reset, the next flush
            // would emit this text a second time.
            pendingMarkup.Length = 0;
        }
    }
}
