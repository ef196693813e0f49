/*
 * Builds the server side of the Express View visualization menu. Initialize passes the page state
 * to the numeric, checkbox and popup menu child controls and groups the checkboxes. Page_Load
 * relies on PageInfo being available: it registers the client scripts, fills the color theme and
 * sort dropdowns, and builds two popup menus. The chart edit menu holds change-type, color-theme,
 * legend, sort and flip-data entries, three of which host other user controls as their submenu.
 * The tabular right-click menu holds formula, filter, sort, group and ungroup entries.
 */
using System;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Theme;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
  public partial class ExpressViewVizMenuCtrl : BaseDesignCtrl
  {
    /// <summary>
    /// Override set through ReadOnlyMode; the getter also reports read-only for print requests
    /// whatever this flag holds.
    /// </summary>
    private bool forceReadOnly;

    private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

    /// <summary>
    /// Example: with forceReadOnly false and ApiAction AJAX_Print, the getter returns true, so
    /// setting false cannot lift read-only mode during a print request.
    /// </summary>
    public bool ReadOnlyMode { get { return forceReadOnly || PageInfo.SetupData.ApiAction == wrApiAction.AJAX_Print; } set { forceReadOnly = value; } }

    /// <summary>
    /// Runs base.Initialize first, then hands pageInfo to each child control that takes it through
    /// a PageInfo property.
    /// </summary>
    public override void Initialize(PageInfo pageInfo)
    {
      base.Initialize(pageInfo);
      ExpressViewVizValueAxisMin.PageInfo = pageInfo;
      ExpressViewVizValueAxisMax.PageInfo = pageInfo;
      ExpressViewVizExcludeLessThan.PageInfo = pageInfo;
      ExpressViewVizExcludeGreaterThan.PageInfo = pageInfo;
      ExpressViewVizDecimalPlaces.PageInfo = pageInfo;
      ExpressViewVizUseThousandsSeparator.PageInfo = pageInfo;
      ExpressViewVizUseCurrencySymbol.PageInfo = pageInfo;
      ExpressViewVizUsePercentSign.PageInfo = pageInfo;
      ExpressViewVizTitleFontSize.PageInfo = pageInfo;
      ExpressViewVizSubtitleFontSize.PageInfo = pageInfo;
      ExpressViewVizLabelsFontSize.PageInfo = pageInfo;
      ExpressViewChartAppearanceThemeCheckbox.PageInfo = pageInfo;
      ExpressViewChartAppearanceLinearRangeCheckbox.PageInfo = pageInfo;
      ExpressViewChartAppearanceCustomColorsCheckbox.PageInfo = pageInfo;
      ExpressViewChartAppearance3DCheckbox.PageInfo = pageInfo;
      LegendDisplayNone.PageInfo = pageInfo;
      LegendDisplayRight.PageInfo = pageInfo;
      LegendDisplayBottom.PageInfo = pageInfo;
      ExpressViewVizScrollCheckbox.PageInfo = pageInfo;

      // The three theme-type checkboxes share one group id built from a fixed prefix and a
      // GetGuidInt value; the legend checkboxes below get a second id from a fresh call, so the
      // two sets form separate groups.
      var groupName = "ExpressViewAppearanceThemeType" + Utilities.GetGuidInt().ToString();
      ExpressViewChartAppearanceThemeCheckbox.GroupId = groupName;
      ExpressViewChartAppearanceLinearRangeCheckbox.GroupId = groupName;
      ExpressViewChartAppearanceCustomColorsCheckbox.GroupId = groupName;

      groupName = "ExpressViewAppearanceLegendPosition" + Utilities.GetGuidInt().ToString();
      LegendDisplayNone.GroupId = groupName;
      LegendDisplayRight.GroupId = groupName;
      LegendDisplayBottom.GroupId = groupName;

      ExpressViewVizTitleFontSize.PageInfo = pageInfo;
      ExpressViewVizSubtitleFontSize.PageInfo = pageInfo;
      ExpressViewVizLabelsFontSize.PageInfo = pageInfo;

      // Chart palette popup menu
      EVChartEditPopupMenu.PageInfo = pageInfo;
      // Both popup menus receive PageInfo here, before Page_Load adds their items.
      EVTabularStructureEditPopupMenu.PageInfo = pageInfo;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
      // Registers the scripts the Express View client side runs on, then the chart widget scripts
      // through RegisterWidgetJavascriptResource.
      UIUtilities.RegisterJavascriptResource(this, new string[] { "ListCtrl", "ReportCategoriesCtrl", "AccordionCtrl", "ToggleSwitchCtrl", "ExpressView",
        "RightPaneCtrl", "RightPane", "ExpressViewDesignCtrl", "ExpressViewDataCollator", "ExpressViewSampleDataGenerator", "ExpressViewReportCanvasController",
        "ExpressViewReportRenderer", "ExpressViewScrollBarHandler", "ExpressViewSearchController", "ExpressViewPagingController", "ExpressViewDataDragHandler",
        "RadialMenu", "ExecutionManager", "ExpressViewColumnResizeHandler", "ExpressViewReportInfoController", "SimpleReport", 
        "ExpressViewExecutionManager", "ReportFiltersEditCtrl", "ExpressViewFiltersMenu", "ExpressViewSortsMenu", "ExpressViewExportSettingsController", 
        "EditableListCtrl", "ExpressViewVizMenu", "ExpressViewVizCanvasController", "FusionChartWidget", "Widget", "ExpressViewDesignPaneController",
        "ExpressViewSettingsMenu", "ExpressViewConvertController", "ExpressViewVizTypeTabController", "ExpressViewVizDataTabController",
        "ExpressViewVizAppearanceTabController", "ModernColorChooser", "ExpressViewFormatMenu", "UndoController", "ExpressViewEntityJoinLists",
        "ExpressViewUndoAction", "ExpressViewTopToolbarResizer", "FormulaEditorCtrl", "ExpressViewChartPointFilter", "ExpressViewRightClickHandler" }, false);

      UIUtilities.RegisterWidgetJavascriptResource(this, "Chart", PageInfo);

      // The default entry comes first with value "-2", the same value the color theme chooser in
      // the chart edit menu starts with.
      ColorThemeSelect.Items.Add(new ListItem(PageInfo.LanguageDict.GetInfo("ColorTypeDefault").Html, "-2"));

      var availThemeIds = ReportTheme.GetThemeList(PageInfo, ReportTheme.ReportThemeType.Dashboard);
      foreach (string availThemeId in availThemeIds)
      {
        // Each dashboard theme id becomes an option whose text comes from the language entry keyed
        // by the id plus "_wrThemeId", with the id itself passed as the second GetInfo argument.
        ColorThemeSelect.Items.Add(new ListItem(PageInfo.LanguageDict.GetInfo(availThemeId + "_wrThemeId", availThemeId).Html, availThemeId));
      }

      // Option values are fixed tokens (None, SortByDataLabels, SortByDataValues, Ascending,
      // Descending); only the displayed texts come from the language dictionary.
      SortDataBySelect.Items.Add(new ListItem(PageInfo.LanguageDict.GetInfo("ChartWizardSortByOptionNone").Html, "None"));
      SortDataBySelect.Items.Add(new ListItem(PageInfo.LanguageDict.GetInfo("ChartWizardSortByOptionDataLabels").Html, "SortByDataLabels"));
      SortDataBySelect.Items.Add(new ListItem(PageInfo.LanguageDict.GetInfo("ChartWizardSortByOptionDataValues").Html, "SortByDataValues"));

      SortDataByDirectionSelect.Items.Add(new ListItem(PageInfo.LanguageDict.GetInfo("ChartWizardSortDirectionOptionAscending").Html, "Ascending"));
      SortDataByDirectionSelect.Items.Add(new ListItem(PageInfo.LanguageDict.GetInfo("ChartWizardSortDirectionOptionDescending").Html, "Descending"));

      // Associates this control with the "tabExpressView" help key.
      UIExtentions.AddHelpKey(this, "tabExpressView");

      // Chart Edit Popup Menu
      ControlLoader loader = new ControlLoader(PageInfo);

      // Change Chart Type menu
      PopupMenuItem changeChartTypeMenuItem = new PopupMenuItem("ChartEditMenuChangeType", "changecharttype", null, false, false, false, true, false);
      // Marked as a custom submenu; the legend entry below, whose children are plain items, keeps
      // the default type.
      changeChartTypeMenuItem.SubMenuType = PopupMenuType.Custom;
      EVChartEditPopupMenu.AddItem(changeChartTypeMenuItem, null);
      // The chooser is loaded as a user control and given PageInfo, a fixed ID and a CSS class. It
      // is then wrapped in a PopupMenuItem and added as the only child of the change-type entry.
      ChartTypeChooserCtrl chartTypeChooser = (ChartTypeChooserCtrl)loader.LoadControl("ChartTypeChooserCtrl");
      chartTypeChooser.PageInfo = PageInfo;
      chartTypeChooser.ID = "EVChartTypeChooserCtrl";
      chartTypeChooser.CssClass = "wrChartTypeChooserContextMenuItem";
      PopupMenuItem charttypes = new PopupMenuItem(chartTypeChooser, "charttypes", true);
      // NoHoverEffect and KeepOpen are set on each of the three entries that host a control: the
      // chart type chooser, the color chooser and the sort container.
      charttypes.NoHoverEffect = true;
      charttypes.KeepOpen = true;
      EVChartEditPopupMenu.AddItem(charttypes, changeChartTypeMenuItem);

      // Color Palette selection Menu
      PopupMenuItem chartPaletteMenuItem = new PopupMenuItem("ChartEditMenuTheme", "theme", null, false, false, false, true, false);
      chartPaletteMenuItem.SubMenuType = PopupMenuType.Custom;
      chartPaletteMenuItem.CssClass = "wrPopupMenu_Custom";
      EVChartEditPopupMenu.AddItem(chartPaletteMenuItem, null);
      // Configured for dashboard themes in compact layout with custom colors allowed, starting at
      // "-2" like the default ColorThemeSelect entry.
      ColorThemeChooserCtrl colorThemeChooser = (ColorThemeChooserCtrl)loader.LoadControl("ColorThemeChooserCtrl");
      colorThemeChooser.PageInfo = PageInfo;
      colorThemeChooser.ThemeType = ReportTheme.ReportThemeType.Dashboard;
      colorThemeChooser.LayoutType = ColorChoserLayoutType.Compact;
      colorThemeChooser.IncludeCustomColors = true;
      colorThemeChooser.Value = "-2";
      PopupMenuItem chartColors = new PopupMenuItem(colorThemeChooser, "chartcolors", true);
      chartColors.NoHoverEffect = true;
      chartColors.KeepOpen = true;
      EVChartEditPopupMenu.AddItem(chartColors, chartPaletteMenuItem);

      // Legend Location selection menu
      PopupMenuItem legendMenuItem = new PopupMenuItem("ChartEditMenuLegendLocation", "legend", null, false, false, false, true, false);
      // Added with a null parent, so it sits at the top level; the three legend items pass it as
      // their parent and become its children.
      EVChartEditPopupMenu.AddItem(legendMenuItem, null);
      EVChartEditPopupMenu.AddItem(new PopupMenuItem("ChartWizardLegendNoLbl", "legendno", null, false, true, false, true, false), legendMenuItem);
      EVChartEditPopupMenu.AddItem(new PopupMenuItem("ChartWizardLegendRightLbl", "legendright", null, false, true, false, true, false), legendMenuItem);
      EVChartEditPopupMenu.AddItem(new PopupMenuItem("ChartWizardLegendBottomLbl", "legendbottom", null, false, true, false, true, false), legendMenuItem);

      // Sort By selection menu
      PopupMenuItem sortByMenuItem = new PopupMenuItem("ChartEditMenuSortBy", "sortby", null, false, false, false, true, false);
      sortByMenuItem.CssClass = "wrPopupMenu_Custom";
      sortByMenuItem.SubMenuType = PopupMenuType.Custom;
      EVChartEditPopupMenu.AddItem(sortByMenuItem, null);

      // The sort type control is wrapped in a div with class wrSortByItemContainer, and that div
      // becomes the hosted content of the sort submenu.
      HtmlGenericControl sortByContainer = new HtmlGenericControl("div");
      sortByContainer.Attributes["class"] = "wrSortByItemContainer";
      SortTypeSelectCtrl sortTypeSelect = (SortTypeSelectCtrl)loader.LoadControl("SortTypeSelectCtrl");
      sortByContainer.Controls.Add(sortTypeSelect);

      PopupMenuItem sortByItem = new PopupMenuItem(sortByContainer, "sortByItem", true);
      sortByItem.NoHoverEffect = true;
      sortByItem.KeepOpen = true;
      EVChartEditPopupMenu.AddItem(sortByItem, sortByMenuItem);

      // Flip Data
      EVChartEditPopupMenu.AddItem(new PopupMenuItem("ChartEditMenuFlipData", "flipdata", null, false, false, false, true, false), null);

      // EV Tabular Structure Right Click menu
      // Add formula menu option
      PopupMenuItem evFormulaMenuItem = new PopupMenuItem("ExpressViewRightClickMenuFormulaOption", "addformula", "Images/MenuFormula.png", false, false, false, true, false);
      // Each tabular right-click entry is a top-level custom item with an icon path; no child
      // items are added to any of them here.
      evFormulaMenuItem.SubMenuType = PopupMenuType.Custom;
      EVTabularStructureEditPopupMenu.AddItem(evFormulaMenuItem, null);

      // Add Filter
      PopupMenuItem evAddFilterMenuItem = new PopupMenuItem("ExpressViewColumnRadialMenuFilter", "addfilter", "Images/Filter.png", false, false, false, true, false);
      evAddFilterMenuItem.SubMenuType = PopupMenuType.Custom;
      EVTabularStructureEditPopupMenu.AddItem(evAddFilterMenuItem, null);

      // Change Sort
      PopupMenuItem evChangeSortMenuItem = new PopupMenuItem("ExpressViewGroupRadialMenuSortAscending", "changeSort", "Images/MenuSorts.png", false, false, false, true, false);
      evChangeSortMenuItem.SubMenuType = PopupMenuType.Custom;
      EVTabularStructureEditPopupMenu.AddItem(evChangeSortMenuItem, null);

      // Update Group
      PopupMenuItem evUpdateGroupMenuItem = new PopupMenuItem("ExpressViewColumnRadialMenuGroup", "updategroup", "Images/MenuGroup.png", false, false, false, true, false);
      evUpdateGroupMenuItem.SubMenuType = PopupMenuType.Custom;
      EVTabularStructureEditPopupMenu.AddItem(evUpdateGroupMenuItem, null);

      // Ungroup or Delete
      PopupMenuItem evDelete = new PopupMenuItem("ExpressViewGroupRadialMenuUngroup", "ungroupordelete", "Images/TileModeTabular.png", false, false, false, true, false);
      // The ungroup-or-delete entry uses the ungroup language key for its text.
      evDelete.SubMenuType = PopupMenuType.Custom;
      EVTabularStructureEditPopupMenu.AddItem(evDelete, null);
    }
  }
}
