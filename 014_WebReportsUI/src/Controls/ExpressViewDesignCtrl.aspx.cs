/*
 * Serves the ExpressView designer page. On page setup it gives the page context to its child
 * controls, registers the client scripts, and builds the toolbar, group-state, truncated-data and
 * cell-style menus and the theme and data-format selects on the server. The static Ajax callbacks
 * share one data path: the client sends a ClientExpressView, the callback rebuilds a server
 * ExpressView from it with Save, and ExpressViewConverter turns that into an advanced Report. The
 * result is then validated, saved, or executed asynchronously. Each callback works on the session
 * PageInfo, and the execution callbacks set its active report before executing.
 * StartExecuteCallback returns an execution id that the client later passes back to GetChunks and
 * StartReExecuteCallback.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.UI.Client;
using WebReports.UI.Controls;
using WebReports.UI.Callbacks;
using WebReports.Api.Data;
using WebReports.Api.Charts;
using WebReports.Api.Theme;
using WebReports.Api.ExpressView;
using WebReports.Api.Export;
using WebReports.Api.ReportMgmt;
using System.IO;
using System.Linq;
using WebReports.Api.Execute;
using WebReports.Api.Reports;
using WebReports.Ajax;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace WebReports.UI.Controls
{
    public partial class ExpressViewDesignCtrl : BaseDesignCtrl
    {
        /// <summary>
        /// Static logger shared by every request; StartExecuteCallback writes conversion errors to
        /// it and GetFormatThemes writes duplicate theme names.
        /// </summary>
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");
        /// <summary>
        /// Defaults to false, so read-only state depends only on the API action until a caller sets
        /// ReadOnlyMode.
        /// </summary>
        private bool forceReadOnly = false;

        /// <summary>
        /// True when read-only mode is forced or when the API action only allows viewing.
        /// </summary>
        public bool ReadOnlyMode
        {
            // The two conditions are ORed, so setting ReadOnlyMode to false cannot lift read-only
            // mode while ApiAction is View.
            get { return forceReadOnly || PageInfo.SetupData.ApiAction == wrApiAction.View; }
            set { forceReadOnly = value; }
        }

        /// <summary>
        /// Hands the page context to each child control that needs it. NewReportCallback calls this
        /// right after loading the control and before rendering it.
        /// </summary>
        public override void Initialize(PageInfo pageInfo)
        {
            base.Initialize(pageInfo);

            this.ReportFiltersEditCtrl.PageInfo = pageInfo;
            wrExpressViewExportTypeMenu.PageInfo = pageInfo;
            // In read-only mode the export menu is built without its settings entry; otherwise the
            // entry is shown.
            if (ReadOnlyMode)
                wrExpressViewExportTypeMenu.ShowSettingsOption = false;
            else
                wrExpressViewExportTypeMenu.ShowSettingsOption = true;
            ExpressViewUseTopNCheckbox.PageInfo = pageInfo;
            ExpressViewFormatDecimalPlaces.PageInfo = pageInfo;
            ExpressViewFormatUseThousandsSeparator.PageInfo = pageInfo;
            ExpressViewFormatUseCurrencySymbol.PageInfo = pageInfo;
            ExpressViewFormatUsePercentSign.PageInfo = pageInfo;
            ExpressViewFormatBlankWhenZero.PageInfo = pageInfo;
            ExpressViewFormatShowNegativeSymbol.PageInfo = pageInfo;
            ExpressViewFormatShowParenthesis.PageInfo = pageInfo;
            ExpressViewFormatUseNegativeColor.PageInfo = pageInfo;
            ExpressViewFormatStylingFontSizeCtrl.PageInfo = pageInfo;
            ExpressViewFormatStylingWrapText.PageInfo = pageInfo;
            ExpressViewFormatStylingUniformBorder.PageInfo = pageInfo;
            ExpressViewFormatStylingTopBorderWeight.PageInfo = pageInfo;
            ExpressViewFormatStylingBottomBorderWeight.PageInfo = PageInfo;
            ExpressViewFormatStylingLeftBorderWeight.PageInfo = pageInfo;
            ExpressViewFormatStylingRightBorderWeight.PageInfo = pageInfo;
            ExpressViewFormatBackgroundColor.PageInfo = pageInfo;
            wrEVToolbarButtonsMenu.PageInfo = pageInfo;
            this.FormulaEditorCtrl.PageInfo = pageInfo;
            wrEVTruncatedDataMenu.PageInfo = pageInfo;
            ExecuteCellEditPopupMenu.PageInfo = pageInfo;
        }

        /// <summary>
        /// Registers the client scripts, builds the popup menus at run time, and fills the select
        /// lists from the language dictionary and the theme list.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Each string names a client script resource that is registered for this control.
            UIUtilities.RegisterJavascriptResource(this, new string[] {
                "ListCtrl",
                "ReportCategoriesCtrl", 
                "AccordionCtrl", 
                "ToggleSwitchCtrl", 
                "ExpressView", 
                "RightPaneCtrl", 
                "RightPane", 
                "ExpressViewDesignCtrl", 
                "ExpressViewDataCollator", 
                "ExpressViewSampleDataGenerator", 
                "ExpressViewReportCanvasController", 
                "ExpressViewReportRenderer",
                "ExpressViewScrollBarHandler",
                "ExpressViewSearchController",
                "ExpressViewPagingController",
                "ExpressViewDataDragHandler",
                "RadialMenu",
                "ExecutionManager",
                "ExpressViewColumnResizeHandler",
                "ExpressViewReportInfoController",
                "SimpleReport",
                "ExpressViewExecutionManager",
                "ReportFiltersEditCtrl",
                "ExpressViewFiltersMenu",
                "ExpressViewSortsMenu",
                "ExpressViewExportSettingsController",
                "EditableListCtrl",
                "ExpressViewVizMenu",
                "ExpressViewSelectedCellMenuCtrl",
                "ExpressViewSelectedStyleMenuCtrl",
                "ExpressViewVizCanvasController",
                "FusionChartWidget",
                "Widget",
                "ExpressViewDesignPaneController",
                "ExpressViewSettingsMenu",
                "ExpressViewConvertController",
                "ExpressViewVizTypeTabController",
                "ExpressViewVizDataTabController",
                "ExpressViewVizAppearanceTabController",
                "ModernColorChooser",
                "ExpressViewFormatMenu",
                "UndoController",
                "ExpressViewEntityJoinLists",
                "ExpressViewUndoAction",
                "ExpressViewTopToolbarResizer",
                "FormulaEditorCtrl",
                "ExpressViewChartPointFilter",
                "ExpressViewTransactionManager",
                "VizValidator",
                "ExpressViewFormulaViewer",
                "ColorPaletteCtrl",
                "ExpressViewSelectedFormulaMenuCtrl",
                "ColorList",
                "ExpressViewTutorial",
                "TipCtrl",
                "TutorialCtrl",
                "StyleCtrl",
                "FontDropDownCtrl"
            });

            // The chart widget script goes through the widget registration path, which also takes
            // PageInfo.
            UIUtilities.RegisterWidgetJavascriptResource(this, "Chart", PageInfo);

            // The formula editor on this page is switched to text-editor-only mode.
            FormulaEditorCtrl.TextEditorOnly = true;

            this.AddHelpKey("tabExpressView");

            // The export settings and visualization menu controls are initialized here with the
            // page context instead of in Initialize.
            ExportSettingsCtrl.Initialize(PageInfo);

            ExpressViewVizMenuCtrl.Initialize(PageInfo);

            // Collapsed SectionDisplay Menu
            PopupMenuCtrl WrExpressViewGroupStateMenu = new PopupMenuCtrl();
            // The group-state menu is added to Controls first, then gets its context, a fixed ID
            // and the CSS class wrExpressViewGroupStateMenu. The toolbar's sectiondisplay item
            // below is given the same class.
            Controls.Add(WrExpressViewGroupStateMenu);
            WrExpressViewGroupStateMenu.PageInfo = PageInfo;
            WrExpressViewGroupStateMenu.ID = "wrExpressViewGroupStateMenu";
            WrExpressViewGroupStateMenu.CssClass = "wrExpressViewGroupStateMenu";
            // Each entry is built from a language id and a key (expandall, collapseall). A
            // parameterless PopupMenuItem is placed between groups of entries.
            WrExpressViewGroupStateMenu.AddItem(new PopupMenuItem("ExpressViewExpandAllGroups", "expandall", null, false, false, false, true, false, false), null);
            WrExpressViewGroupStateMenu.AddItem(new PopupMenuItem("ExpressViewCollapseAllGroups", "collapseall", null, false, false, false, true, false, false), null);
            WrExpressViewGroupStateMenu.AddItem(new PopupMenuItem(), null);
            // This entry differs from the two above only by the fifth argument, which is true.
            // CreateCollapsedMenuSectionDisplayItem sets that same argument through hasCheckbox.
            WrExpressViewGroupStateMenu.AddItem(new PopupMenuItem("ExpressViewIncludeDetail", "includedetail", null, false, true, false, true, false, false), null);

            // In read-only mode the button that opens the right pane is hidden with CSS; it is
            // still rendered.
            if (ReadOnlyMode)
            {
                ExpressViewRightPaneButtonDiv.Style["display"] = "none";
            }

            // The search box placeholder is taken from the language dictionary's HTML text.
            ExpressViewSearchInput.Attributes["placeholder"] = PageInfo.LanguageDict.GetInfo("ExpressViewSearchInputPlaceholder").Html;

            // Shown only when advanced reports are enabled. SaveCopyAsAdvancedReport checks the
            // same setting on the server.
            ConvertToAdvancedContainer.Visible = PageInfo.SetupData.General.IsShowAdvancedReports;
            // Shown only when no default report name is set; null, empty and whitespace names all
            // count as unset.
            ExpressViewReportInfoContainer.Visible = String.IsNullOrWhiteSpace(PageInfo.SetupData.DefaultReportName);

            // A "custom" entry comes first, then one entry per ExpressView theme. Each theme's
            // label is looked up with the theme name plus "_wrThemeId", and the theme name is
            // passed as the second argument. For example, a theme named Blue is looked up as
            // Blue_wrThemeId.
            ExpressViewFormatThemeSelect.Items.Add(new System.Web.UI.WebControls.ListItem(PageInfo.LanguageDict.GetInfo("CustomThemeName").Html, "custom"));
            foreach (string themeName in ReportTheme.GetThemeList(PageInfo, ReportTheme.ReportThemeType.ExpressView))
            {
                ExpressViewFormatThemeSelect.Items.Add(new System.Web.UI.WebControls.ListItem(PageInfo.LanguageDict.GetInfo(themeName + "_wrThemeId", themeName).Html, themeName));
            }
            // Four data-format categories with localized labels and fixed values: General, Number,
            // Date and Text.
            ExpressViewFormatDataFormatTypeSelect.Items.Add(new System.Web.UI.WebControls.ListItem(PageInfo.LanguageDict.GetInfo("DataFormatCategorySelectGeneral").Html, "General"));
            ExpressViewFormatDataFormatTypeSelect.Items.Add(new System.Web.UI.WebControls.ListItem(PageInfo.LanguageDict.GetInfo("DataFormatCategorySelectNumber").Html, "Number"));
            ExpressViewFormatDataFormatTypeSelect.Items.Add(new System.Web.UI.WebControls.ListItem(PageInfo.LanguageDict.GetInfo("DataFormatCategorySelectDate").Html, "Date"));
            ExpressViewFormatDataFormatTypeSelect.Items.Add(new System.Web.UI.WebControls.ListItem(PageInfo.LanguageDict.GetInfo("DataFormatCategorySelectText").Html, "Text"));

            // Add toolbar buttons menu items
            wrEVToolbarButtonsMenu.AddItem(CreateToolbarButtonsMenuItem("", "livedata"), null);
            // Items are added in display order. A null parent puts an item on the top level, and a
            // parameterless item separates groups of buttons.
            wrEVToolbarButtonsMenu.AddItem(CreateToolbarButtonsMenuItem("Images/ExpressViewRefresh.png", "refresh"), null);
            wrEVToolbarButtonsMenu.AddItem(new PopupMenuItem(), null);
            wrEVToolbarButtonsMenu.AddItem(CreateToolbarButtonsMenuItem("Images/Save.png", "save", "ExpressViewSaveButton"), null);
            wrEVToolbarButtonsMenu.AddItem(CreateToolbarButtonsMenuItem("Images/Export.png", "export"), null);
            wrEVToolbarButtonsMenu.AddItem(new PopupMenuItem(), null);
            // The section-display button is kept in a variable because it becomes the parent of
            // the submenu items added below it.
            PopupMenuItem sectionDisplay = CreateToolbarButtonsMenuItem("Images/GroupStateMenu.png", "sectiondisplay");
            sectionDisplay.CssClass = "wrExpressViewGroupStateMenu";
            wrEVToolbarButtonsMenu.AddItem(sectionDisplay, null);
            // These entries get sectionDisplay as parent, so they form its submenu. They repeat
            // the three entries of the standalone group-state menu.
            wrEVToolbarButtonsMenu.AddItem(CreateCollapsedMenuSectionDisplayItem("expandall", "ExpressViewExpandAllGroups"), sectionDisplay);
            wrEVToolbarButtonsMenu.AddItem(CreateCollapsedMenuSectionDisplayItem("collapseall", "ExpressViewCollapseAllGroups"), sectionDisplay);
            wrEVToolbarButtonsMenu.AddItem(new PopupMenuItem(), sectionDisplay);
            // Only includedetail passes hasCheckbox as true, matching the standalone menu entry.
            wrEVToolbarButtonsMenu.AddItem(CreateCollapsedMenuSectionDisplayItem("includedetail", "ExpressViewIncludeDetail", true), sectionDisplay);
            wrEVToolbarButtonsMenu.AddItem(new PopupMenuItem(), null);
            wrEVToolbarButtonsMenu.AddItem(CreateToolbarButtonsMenuItem("Images/Undo.png", "undo"), null);
            wrEVToolbarButtonsMenu.AddItem(CreateToolbarButtonsMenuItem("Images/Redo.png", "redo"), null);

            // The first item is flagged as a header. After a separator come the addmore and addall
            // choices.
            wrEVTruncatedDataMenu.AddItem(new PopupMenuItem("TruncatedDataLabel", "label", null, false, false, false, true, false, false) { IsHeader = true }, null);
            wrEVTruncatedDataMenu.AddItem(new PopupMenuItem(), null);
            wrEVTruncatedDataMenu.AddItem(new PopupMenuItem("TruncatedDataMoreRows", "addmore", null, false, false, false, true, false, false), null);
            wrEVTruncatedDataMenu.AddItem(new PopupMenuItem("TruncatedDataAllRows", "addall", null, false, false, false, true, false, false), null);


            //execute cells edit contextual menu
            ControlLoader styleLoader = new ControlLoader(PageInfo);
            // StyleCtrl is loaded by name through ControlLoader, cast to its type and given the
            // page context. It is then embedded whole as the "style" item of the cell-edit menu.
            styleLoader.LoadControl("StyleCtrl");
            StyleCtrl styleCtrl = (StyleCtrl)styleLoader.UserControl;
            styleCtrl.PageInfo = PageInfo;

            ExecuteCellEditPopupMenu.AddItem(new PopupMenuItem(styleCtrl, "style", true, true), null);

        }

        /// <summary>
        /// Wraps a div with the shared toolbar-item class in a PopupMenuItem. The livedata item
        /// passes an empty image path, so it gets no background image. Only the save item passes a
        /// tooltip id.
        /// </summary>
        private PopupMenuItem CreateToolbarButtonsMenuItem(string imageSrc, string key, string tooltipId = null)
        {
            System.Web.UI.HtmlControls.HtmlGenericControl button = new HtmlGenericControl("div");
            button.Attributes["class"] = "wrExpressViewToolbarButtonsMenuItem";
            if (!String.IsNullOrEmpty(imageSrc))
            {
                // The image path is resolved through UIUtilities and placed in an inline CSS
                // background-image.
                button.Attributes["style"] = String.Format("background-image:url({0})", UIUtilities.GetImageSource(imageSrc, PageInfo));
            }
            if (tooltipId != null)
            {
                // The tooltip comes from the Tooltip text of the language entry, not its Html
                // text.
                button.Attributes["data-title"] = PageInfo.LanguageDict.GetInfo(tooltipId).Tooltip;
            }
            return new PopupMenuItem(button, key, true, false);
        }

        /// <summary>
        /// Builds a text submenu item with the same arguments as the group-state menu entries, plus
        /// one more trailing false.
        /// </summary>
        private PopupMenuItem CreateCollapsedMenuSectionDisplayItem(string key, string languageId, bool hasCheckbox = false)
        {
            return new PopupMenuItem(languageId, key, null, false, hasCheckbox, false, true, false, false, false);
        }

        /// <summary>
        /// Runs with read-only session state. Loads a fresh ExpressViewDesignCtrl, initializes it
        /// with the session page context and renders it as the new-tab markup.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent NewReportCallback()
        {
            PageInfo sessionVar = WebReports.Api.Common.SessionVar.GetPageInfo(true);
            ControlLoader loader = new ControlLoader(sessionVar);
            loader.LoadControl("ExpressViewDesignCtrl");
            ((ExpressViewDesignCtrl)loader.UserControl).Initialize(sessionVar);
            return loader.Render("NewExpressViewTab", "TabExpressViewSelected.png");
        }

        /// <summary>
        /// Saving is delegated entirely to ExpressViewDesign.SaveCallbackProcess, with the session
        /// PageInfo.
        /// </summary>
        [AjaxMethod()]
        public static SaveExpressViewResponse SaveCallback(ClientExpressView clientReport)
        {
            return ExpressViewDesign.SaveCallbackProcess(WebReports.Api.Common.SessionVar.GetPageInfo(true), clientReport);
        }

        /// <summary>
        /// Returns only the joins whose from and to entities are both allowed by the active role's
        /// data-object security. For example, a join from A to B is dropped when B is denied, even
        /// if A is allowed.
        /// </summary>
        [AjaxMethod()]
        public static JoinCollection GetJoins()
        {
            PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);
            JoinCollection filteredJoins = new JoinCollection();

            foreach (Join join in pageInfo.SetupData.Joins)
            {
                // The join stores entity names, so each end is looked up by name to get the Id
                // that the security check needs.
                bool isEntityFromAllowed = pageInfo.SetupData.Roles.ActiveRole.Security.DataObjects.IsAllowed(pageInfo.SetupData.Entities.GetEntity(join.EntityFromName).Id);
                bool isEntityToAllowed = pageInfo.SetupData.Roles.ActiveRole.Security.DataObjects.IsAllowed(pageInfo.SetupData.Entities.GetEntity(join.EntityToName).Id);

                if (isEntityFromAllowed && isEntityToAllowed)
                {
                    filteredJoins.Add(join);
                }
            }

            return filteredJoins;
        }

        /// <summary>
        /// Converts the view only to find out whether a join path exists. The converted report is
        /// discarded. WrNoJoinPathFoundException gives false, success gives true, and any other
        /// exception propagates to the caller.
        /// </summary>
        [AjaxMethod()]
        public static bool ValidateFieldRelationsCallback(ClientExpressView clientReport)
        {
            PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);
            ExpressView expressReport = new ExpressView(pageInfo);
            clientReport.Save(pageInfo, expressReport);

            try
            {
                // Uses the same options as the execution callbacks but with no filters.
                ExpressViewConverter.ConvertToAdvancedReport(pageInfo, expressReport, new ExpressViewConverterOptions()
                {
                    IncludeAllAggTypes = true,
                    IncludePageHeader = false,
                    IncludeTotalsText = false,
                    FlattenGroups = false,
                    IncludeColumnHeaderText = false,
                    PadSectionsWithBlankRows = false,
                    UseGroupColors = false,
                    UseInvariantDataFormats = true
                });
            }
            catch (WrNoJoinPathFoundException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Converts the client view, with its dashboard and JS API filters, into an advanced
        /// report, makes that report active, and starts an asynchronous execution. The response
        /// carries the execution id and the ids of rejected linking filters.
        /// </summary>
        [AjaxMethod()]
        public static ExpressViewStartExecuteResponse StartExecuteCallback(ClientExpressView clientReport, List<ClientSerializableFilter> dashboardAdvFilters, List<ClientExternalFilter> dashboardDynamicFilters, ClientJsApiExecuteReportFiltersList jsApiNewFilters, ClientJsApiExecuteReportParameterList jsApiParameters)
        {
            PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);
            // The page is switched to Execute mode and its language dictionary is loaded before
            // any conversion.
            pageInfo.FunctionMode = FunctionMode.Execute;
            pageInfo.LoadLanguageDict();

            var jsApiEntitiesNames = new List<string>();
            // Entity names referenced by the JS API filters are collected and passed to the
            // converter as JsApiEntitiesNames.
            if (jsApiNewFilters != null)
                jsApiNewFilters.GetEntitiesNames(pageInfo, jsApiEntitiesNames);

            ExpressView expressReport = new ExpressView(pageInfo);
            clientReport.Save(pageInfo, expressReport);

            List<SerializableFilter> dashboardVisualizationFilters = new List<SerializableFilter>();
            if (dashboardAdvFilters != null)
            {
                // Each filter is added to the list before sf.Save fills it. The list holds the
                // same object, so the filled filter is what the converter sees.
                foreach (ClientSerializableFilter sf in dashboardAdvFilters)
                {
                    SerializableFilter filter = new SerializableFilter();
                    dashboardVisualizationFilters.Add(filter);
                    sf.Save(filter);
                }
            }

            // ConvertClientDynamicFilters fills this list with the ids of linking filters it
            // rejected, and it is returned to the client as NonValidLinkingFilters.
            var nonValidLinkingFilters = new List<int>();
            // isReExecution is false, so linking filters may add entities to the view and are
            // turned into report filters.
            List<ReportDynamicFilter> dynamicFilters = ConvertClientDynamicFilters(pageInfo, dashboardDynamicFilters, expressReport, false, nonValidLinkingFilters);

            Report report;

            try
            {
                // A chart placed inside a column is moved to the top of the content before
                // conversion. The change applies only to this server-side copy. If Chart is null,
                // the comparison is false and the step is skipped.
                if (expressReport.Chart?.ChartLocation == ExpressViewChartDesignPaneLocation.InsideColumn)
                {
                    expressReport.Chart.ChartLocation = ExpressViewChartDesignPaneLocation.TopOfContent;
                }

                report = ExpressViewConverter.ConvertToAdvancedReport(pageInfo, expressReport, new ExpressViewConverterOptions()
                {
                    IncludeAllAggTypes = true,
                    IncludePageHeader = false,
                    IncludeTotalsText = false,
                    FlattenGroups = false,
                    IncludeColumnHeaderText = false,
                    PadSectionsWithBlankRows = false,
                    UseGroupColors = false,
                    UseInvariantDataFormats = true,
                    DashboardVisualizationFilters = dashboardVisualizationFilters,
                    DynamicFilters = dynamicFilters,
                    JsApiEntitiesNames = jsApiEntitiesNames,
                });
            }
            catch (WrNoJoinPathFoundException exception)
            {
                // A missing join path becomes an error response with a localized message. Any
                // other exception is logged and rethrown with its original stack trace.
                logger.Error("WrNoJoinPathFoundException", exception);
                pageInfo.LoadLanguageDict();
                return new ExpressViewStartExecuteResponse
                {
                    IsError = true,
                    ErrorMessage = pageInfo.LanguageDict.GetInfo("ExpressViewNoJoinPathBetweenEntities").Html
                };
            }
            catch (Exception e)
            {
                logger.Error("Exception during ConvertToAdvancedReport", e);
                throw;
            }

            // Only an exact empty BaseName counts as unsaved. For example, FolderName "Sales" and
            // BaseName "Q1" give "Sales\Q1 (Converted from ExpressView)".
            if (expressReport.BaseName == "") //unsaved report
            {
                report.Name = "Unsaved ExpressView (Converted from ExpressView)";
            }
            else //named report, convert to advanced
            {
                report.Name = expressReport.FolderName + @"\" + expressReport.BaseName + " (Converted from ExpressView)";
            }

            // The converted report becomes the factory's active report and is saved to the API
            // with export type ExpressViewChart. Only after that are the JS API parameters added
            // and the execution built.
            pageInfo.ReportObjectFactory.Active = report;
            report.ExportType = wrExportType.ExpressViewChart;
            pageInfo.ReportObjectFactory.SaveToApi(report);
            if (jsApiParameters != null)
            {
                jsApiParameters.TryAddJsApiParameters(pageInfo);
            }
            // The JS API filters are saved with true only when present; otherwise null is passed.
            ExecuteReport executeReport = new ExecuteReport(pageInfo, report, wrExportType.ExpressViewChart, null, pageInfo.Report.Filters, jsApiNewFilters == null ? null : jsApiNewFilters.Save(pageInfo, true));
            // The returned Guid is sent to the client as a string and identifies the run for
            // GetChunks and StartReExecuteCallback.
            Guid executionId = ExecutionManager.ExecuteAsync(pageInfo, executeReport);

            return new ExpressViewStartExecuteResponse { ExecutionId = executionId.ToString(), NonValidLinkingFilters = nonValidLinkingFilters };
        }

        /// <summary>
        /// Re-runs an existing execution with the current view and dynamic filters. A malformed
        /// executionId makes the Guid constructor throw FormatException. A well-formed id with no
        /// execution behind it raises the explicit exception below.
        /// </summary>
        [AjaxMethod()]
        public static ExpressViewStartExecuteResponse StartReExecuteCallback(ClientExpressView clientReport, List<ClientExternalFilter> dashboardDynamicFilters, string executionId)
        {
            PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);
            pageInfo.FunctionMode = FunctionMode.Execute;
            pageInfo.LoadLanguageDict();
            IExecution execution = ExecutionManager.GetExecution(pageInfo, new Guid(executionId));
            if (execution == null)
            {
                throw new Exception("Cannot re-execute ExpressView: bad execution ID");
            }

            ExpressView expressReport = new ExpressView(pageInfo);
            clientReport.Save(pageInfo, expressReport);

            //NOTE: Do not include Linking dynamic filters when converting from dashboard refresh, because
            //the report wrapper will already have attached the dynamic filters onto the original report.
            List<ReportDynamicFilter> dynamicFilters;
            // With isReExecution true, linking filters neither add entities nor become report
            // filters. Only plain dynamic filters come back, and no rejected-id list is kept.
            dynamicFilters = ConvertClientDynamicFilters(pageInfo, dashboardDynamicFilters, expressReport, true);

            Report report;
            try
            {
                if (expressReport.Chart?.ChartLocation == ExpressViewChartDesignPaneLocation.InsideColumn)
                {
                    expressReport.Chart.ChartLocation = ExpressViewChartDesignPaneLocation.TopOfContent;
                }

                // Unlike the first execution, no dashboard visualization filters or JS API entity
                // names are passed here.
                report = ExpressViewConverter.ConvertToAdvancedReport(pageInfo, expressReport, new ExpressViewConverterOptions()
                {
                    IncludeAllAggTypes = true,
                    IncludePageHeader = false,
                    IncludeTotalsText = false,
                    FlattenGroups = false,
                    IncludeColumnHeaderText = false,
                    PadSectionsWithBlankRows = false,
                    UseGroupColors = false,
                    UseInvariantDataFormats = true,
                    DynamicFilters = dynamicFilters,
                });

                // Only the first Top N entry is switched off. An empty list is skipped by the
                // count check.
                if (report.TopNItems.Count > 0)
                {
                    report.TopNItems[0].UseTopNItem = false; //if a top N is still applied then the getting IsSameReportOutput will report true, meaning that no re-execution is needed, so cancel the top N
                }
            }
            catch (WrNoJoinPathFoundException)
            {
                pageInfo.LoadLanguageDict();
                return new ExpressViewStartExecuteResponse
                {
                    IsError = true,
                    ErrorMessage = pageInfo.LanguageDict.GetInfo("ExpressViewNoJoinPathBetweenEntities").Html
                };
            }

            if (expressReport.BaseName == "") //unsaved report
            {
                report.Name = "Unsaved ExpressView (Converted from ExpressView)";
            }
            else //named report, convert to advanced
            {
                report.Name = expressReport.FolderName + @"\" + expressReport.BaseName + " (Converted from ExpressView)";
            }

            pageInfo.ReportObjectFactory.Active = report;
            report.ExportType = wrExportType.ExpressViewChart;
            pageInfo.ReportObjectFactory.SaveToApi(report);

            // The new execution wraps the previous one, and ExecuteAsync is called with true. The
            // client receives a new id to use from now on.
            ExecuteReportAsReExecute executeReport = new ExecuteReportAsReExecute(pageInfo, report, wrExportType.ExpressViewChart, execution);
            Guid newExecutionId = ExecutionManager.ExecuteAsync(pageInfo, executeReport, true);

            return new ExpressViewStartExecuteResponse { ExecutionId = newExecutionId.ToString() };
        }

        /// <summary>
        /// Returns one result per input entry, in input order. Each result pairs the formula's
        /// expected return type with whether the filter can be translated to SQL.
        /// </summary>
        [AjaxMethod()]
        public static List<FormulaFilterInfo> GetFormulaFilterInfoBatch(List<ClientFormulaFilterInfo> filterClientInfoCollection)
        {
            PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);
            List<FormulaFilterInfo> filterInfoCollection = new List<FormulaFilterInfo>();

            foreach (var filterClientInfo in filterClientInfoCollection)
            {
                string filterText = filterClientInfo.FilterText;
                // A report is loaded from the repository for every entry with a non-empty
                // ReportName, so entries naming different reports each trigger their own load.
                if (filterClientInfo.ReportName != "") //anything but new report
                {
                    pageInfo.ReportObjectFactory.LoadFromRepository(filterClientInfo.ReportName, filterClientInfo.UdfData, true); //Need the correct certified report for the overridden security, because this report's security will be overridden anyway
                }
                // The formula is parsed with the filter variable collections to get its return
                // type. A separate Filter built from the same text decides the SQL flag.
                CellFormula formula = CellFormula.CreateFormula(pageInfo, filterText, CellFormula.FilterCellVariableCollections);
                int formulaReturnType = FormulaDataTypeParser.GetExpectedReturnType(pageInfo, formula);
                Filter filter = new Filter(pageInfo, filterText);
                filterInfoCollection.Add(new FormulaFilterInfo(formulaReturnType, filter.CanTranslateFormulaToSql()));
            }

            return filterInfoCollection;
        }

        /// <summary>
        /// Converts ClientExternalFilters from JS to ReportDynamicFilters on the server.
        /// </summary>
        public static List<ReportDynamicFilter> ConvertClientDynamicFilters(PageInfo pageInfo, List<ClientExternalFilter> dashboardDynamicFilters, ExpressView report, bool isReExecution = false, List<int> NonValidLinkingFilters = null)
        {
            // Returns an empty list when dashboardDynamicFilters is null. Filters with blank text
            // are skipped entirely.
            List<ReportDynamicFilter> dynamicFilters = new List<ReportDynamicFilter>();

            if (dashboardDynamicFilters != null)
            {
                HashSet<string> allReportEntityIds = new HashSet<string>();
                // The entity join graph is built once per call and reused by TryAddEntity for
                // every filter.
                Graph<Join> graph = ReportJoinCollection.GenerateEntityJoinGraph(pageInfo, null, false);

                // The set starts with the view's entity ids. It grows as entities are added, so
                // later filters in the loop see entities added for earlier ones.
                foreach (Entity entity in report.Entities)
                {
                    allReportEntityIds.Add(entity.Id);
                }

                foreach (ClientExternalFilter clientFilter in dashboardDynamicFilters)
                {
                    if (!String.IsNullOrWhiteSpace(clientFilter.Text))
                    {
                        var newFilter = clientFilter.Save(pageInfo);
                        bool filterIsValid = true;
                        // The client's Id is copied onto the saved filter so results can be
                        // matched back to the client filter.
                        newFilter.Id = clientFilter.Id;

                        // Entity checks run only for linking filters, and only on a first
                        // execution. Non-linking filters and re-executions skip straight to the
                        // validity branch.
                        if (clientFilter.LinkingInfo != null && !isReExecution)
                        {
                            foreach (string entityId in newFilter.GetEntityIds(pageInfo))
                            {
                                // A soft linking filter that names an entity outside the view
                                // tries to add that entity. In DirectlyJoinable mode it is added
                                // only if it joins directly to the current entities, and then goes
                                // into both the set and report.Entities. Otherwise TryAddEntity
                                // searches the join graph.
                                if (!clientFilter.LinkingInfo.IsHardFilter && !allReportEntityIds.Contains(entityId)) //linking filter which adds new entities to the report
                                {
                                    if (pageInfo.SetupData.General.ExpressViewDataFieldsDisplay == DataFieldsDisplay.DirectlyJoinable)
                                    {
                                        if (report.Entities.DoesDirectlyJoinById(entityId))
                                        {
                                            allReportEntityIds.Add(entityId);
                                            report.Entities.Add(pageInfo.SetupData.Entities.GetById(entityId));
                                        }
                                    }
                                    else
                                    {
                                        // The check below reads allReportEntityIds, so the entity
                                        // counts as added only if it is in that set afterwards.
                                        report.Entities.TryAddEntity(entityId, graph, allReportEntityIds);
                                    }
                                }

                                // Any entity still missing invalidates the whole filter, including
                                // entities of hard linking filters. The loop breaks at the first
                                // one. The id is recorded only when a list was supplied and the Id
                                // parses as an integer: "12" is recorded, "abc" is not.
                                if (!allReportEntityIds.Contains(entityId))
                                {
                                    filterIsValid = false;
                                    
                                    int nonValidLinkingFilterId;
                                    if (NonValidLinkingFilters != null && Int32.TryParse(clientFilter.Id, out nonValidLinkingFilterId))
                                    {
                                        NonValidLinkingFilters.Add(nonValidLinkingFilterId); //The join link is invalid, so cant show this filter
                                    }
                                    break;
                                } 
                            }
                        }

                        // Valid non-linking filters go into the returned list. Valid linking
                        // filters become ExpressViewFilters in report.AllFilters on a first
                        // execution, with aliases converted to ids. On re-execution they are added
                        // to neither.
                        if (filterIsValid)
                        {
                            if (clientFilter.LinkingInfo == null)
                            {
                                //new normal dynamic filter
                                dynamicFilters.Add(newFilter);
                            }
                            else
                            {
                                if (!isReExecution)
                                {
                                    //convert linking filter to normal report filter
                                    ExpressViewFilter expressViewFilter = new ExpressViewFilter();
                                    expressViewFilter.FilterText = Utilities.ConvertAliasToId(pageInfo, newFilter.Text);
                                    expressViewFilter.Operator = clientFilter.Operator;
                                    expressViewFilter.Values = newFilter.Values.ToArray();
                                    expressViewFilter.Title = newFilter.Title;
                                    report.AllFilters.Add(expressViewFilter);
                                }
                            }

                            // Runs on every valid filter, including linking filters that were not
                            // added to the result. Filters already in the list are the same
                            // objects, so the converted values show there too.
                            newFilter.ConvertFilterFunctionValues(pageInfo);
                        }
                    }
                }
            }

            return dynamicFilters;
        }

        /// <summary>
        /// For a remote execution, its own JSON chunks are tried first. A null, empty or whitespace
        /// result falls back to JsonExporter, as does every other kind of execution. The index
        /// range is passed through unchanged.
        /// </summary>
        [AjaxMethod()]
        public static string GetChunks(string executionId, int startIndex, int endIndex)
        {
            PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);
            // A malformed id throws in the Guid constructor. A null execution fails the type test
            // and goes to JsonExporter as is.
            IExecution execution = ExecutionManager.GetExecution(pageInfo, new Guid(executionId));

            if (execution is ActiveRemoteExecution)
            {
                string result = ((ActiveRemoteExecution)execution).GetJsonChunks(startIndex, endIndex);

                if (!String.IsNullOrWhiteSpace(result))
                {
                    return result;
                }
            }

            return JsonExporter.GetJson(pageInfo, execution, startIndex, endIndex);
        }

        /// <summary>
        /// Saves the view as a new advanced report under newFullName. The response says whether the
        /// name was accepted and, on success, carries the saved report's udf data.
        /// </summary>
        [AjaxMethod()]
        public static ExpressViewFileNameValidationResponse SaveCopyAsAdvancedReport(string newFullName, ClientExpressView clientExpressView, List<ClientSerializableFilter> advancedFilters = null)
        {
            PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);
            pageInfo.LoadLanguageDict();
            ReportMgmtBase wrReportMgmt = ReportMgmtBase.GetObject(pageInfo);

            try
            {
                // This plain Exception is not a WrUserMessage, so the catch below does not turn it
                // into a response; it reaches the caller.
                if (!pageInfo.SetupData.General.IsShowAdvancedReports)
                {
                    throw new Exception("Access denied, user not allowed to create an advanced report");
                }

                ExpressView expressReport = new ExpressView(pageInfo);
                clientExpressView.Save(pageInfo, expressReport);

                // Only the part after the last directory separator is checked by
                // ValidFileNameCheck. For example, "Folder\Copy" checks "Copy", while
                // ValidateReportName gets the full name.
                string newReportName = System.IO.Path.GetFileName(newFullName); 
                ExpressViewFileNameValidationResponse validResponse = ExpressViewReportInfoCtrl.ValidFileNameCheck(pageInfo, newReportName);

                if (!validResponse.IsValidName)
                {
                    return validResponse;
                }

                // A WrUserMessage thrown anywhere in this try block, from validation, conversion
                // or saving, becomes an invalid-name response carrying its user text.
                wrReportMgmt.ValidateReportName(newFullName);

                // Convert advanced filters
                List<SerializableFilter> filters = new List<SerializableFilter>();
                if (advancedFilters != null)
                {
                    foreach (var advFilter in advancedFilters)
                    {
                        var filter = new SerializableFilter();
                        filters.Add(filter);
                        advFilter.Save(filter);
                    }
                }

                // Unlike the execution paths, this conversion keeps presentation parts: page
                // header, totals text, column header text and blank-row padding. Group colors come
                // from the view's export settings, and invariant data formats and
                // all-aggregate-types are off.
                Report report = ExpressViewConverter.ConvertToAdvancedReport(pageInfo, expressReport, new ExpressViewConverterOptions()
                {
                    IncludeAllAggTypes = false,
                    IncludePageHeader = true,
                    IncludeTotalsText = true,
                    FlattenGroups = false,
                    IncludeColumnHeaderText = true,
                    PadSectionsWithBlankRows = true,
                    UseGroupColors = expressReport.ExportSettings.UseGroupColors,
                    DashboardVisualizationFilters = filters,
                });

                // The report is named with the full path, folder included, not just the file name
                // that was validated.
                report.Name = newFullName;
                // a report of its own, not the view it was built from (as the simple designer's advanced copy)
                report.Id = Guid.NewGuid().ToString();
                pageInfo.ReportObjectFactory.SaveToRepository(report);
            }
            catch (WrUserMessage e)
            {
                return new ExpressViewFileNameValidationResponse { IsValidName = false, Message = e.UserText };
            }

            string udfData = string.Empty;
            // After saving, the report list is queried for the new name. udfData is filled only
            // when exactly one udf element comes back; otherwise it stays empty.
            XmlNodeList udfElements = wrReportMgmt.GetReportList(newFullName, true, pageInfo.SetupData.ReportPath, false).GetElementsByTagName("udf");
            if (udfElements != null && udfElements.Count == 1)
            {
                udfData = udfElements[0].InnerText;
            }
            return new ExpressViewFileNameValidationResponse { IsValidName = true, udfData = udfData };
        }

        [AjaxMethod()]
        public static void SaveNewFormatThemeCallback(string name, ExpressViewReportFormatting clientTheme)
        {
            PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);

            // The theme is saved under the given name with the client's formatting. Nothing is
            // returned to the client.
            ExpressViewTheme.Save(pageInfo, clientTheme, name);
        }

        /// <summary>
        /// Builds a map from theme name to client formatting for ExpressView themes. The map always
        /// has a Legacy key, because Legacy is appended to the list when missing.
        /// </summary>
        public static Dictionary<string, ClientExpressViewReportFormatting> GetFormatThemes(PageInfo pageInfo)
        {
            Dictionary<string, ClientExpressViewReportFormatting> results = new Dictionary<string, ClientExpressViewReportFormatting>();
            List<string> themes = ReportTheme.GetThemeList(pageInfo, ReportTheme.ReportThemeType.ExpressView);
            // Contains is an ordinal, case-sensitive match, so a theme named "legacy" does not
            // stop "Legacy" from being added.
            if (!themes.Contains("Legacy"))
            {
                themes.Add("Legacy");
            }
            foreach (string themeName in themes)
            {
                ReportTheme theme = ReportTheme.GetTheme(pageInfo, ReportTheme.ReportThemeType.ExpressView, themeName);
                ClientExpressViewReportFormatting clientTheme = null;
                // When GetTheme returns null, the name is still added with a null value.
                if (theme != null)
                {
                    ExpressViewTheme expressTheme = (ExpressViewTheme)theme;
                    clientTheme = ClientExpressViewReportFormatting.Load(pageInfo, expressTheme.ReportFormat);
                }
                // When a name appears twice in the list, the first entry is kept and the second is
                // only logged at debug level.
                if (results.ContainsKey(themeName))
                {
                    logger.Debug("Theme " + themeName + " exists in both the repository and the Themes folder.");
                }
                else
                {
                    results.Add(themeName, clientTheme);
                }
            }
            return results;
        }
    }
}
