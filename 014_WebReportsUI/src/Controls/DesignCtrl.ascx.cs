/*
 * Builds the report designer page: the design grid that shows the report's columns, sections, rows
 * and cells, and the pop-up menus the designer opens on cells, rows, columns, sections, crosstabs
 * and toolbar buttons. Page_Load first calls LoadReport, then registers client scripts, including
 * one per widget in the report, and fills each menu, adding or hiding entries according to the
 * setup flags and the report's suppress options. LoadReport adds two leading grid columns and one
 * per report column, then hands each section to LoadSection, which appends its rows, recursing
 * into repeating groups and marking crosstab areas. GetGridHtml runs LoadReport and returns the
 * rendered grid.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Charts;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.Api.Widgets;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
  /// <summary>
  /// A report designer control used for designing a report layout.
  /// The grid that renders the report with its design elements.
  /// It renders all the report's columns, sections, rows and cells and the design elements.
  /// </summary>
  public partial class DesignCtrl : BaseDesignCtrl
  {
    /// <summary>
    /// Pop-up menu items in cell.
    /// </summary>
    protected PopupMenuCtrl CellEditPopupMenu;

    /// <summary>
    /// Pop-up menu items in row.
    /// </summary>
    protected PopupMenuCtrl wrRowMenu;

    /// <summary>
    /// Pop-up menu items in column.
    /// </summary>
    protected PopupMenuCtrl wrColumnMenu;

    /// <summary>
    /// Pop-up menu items in group.
    /// </summary>
    protected PopupMenuCtrl wrGroupMenu;

    /// <summary>
    /// Pop-up menu items in Cross Tab.
    /// </summary>
    protected PopupMenuCtrl wrCrossTabMenu;

    /// <summary>
    /// Pop-up menu items in options.
    /// </summary>
    protected PopupMenuCtrl wrOptionsMenu;

    /// <summary>
    /// Pop-up menu items of underline menu.
    /// </summary>
    protected PopupMenuCtrl wrUnderlineMenu;

    /// <summary>
    /// Pop-up menu items of align horizontal.
    /// </summary>
    protected PopupMenuCtrl wrAlignHorizMenuId;

    /// <summary>
    /// Pop-up menu items of align vertical.
    /// </summary>
    protected PopupMenuCtrl wrAlignVerticalMenuId;

    /// <summary>
    /// Tool bar for report designer.
    /// </summary>
    protected DesignToolbarCtrl DesignToolbarCtrl;

    /// <summary>
    /// Report grid control.
    /// </summary>
    protected GridCtrl DesignGrid;

    /// <summary>
    /// This is a static index for Section.
    /// </summary>
    private const int SectionColumnIdx = 0;
    /// <summary>
    /// Define how many columns in header
    /// </summary>
    private const int HeaderColumns = 2;


    /// <summary>
    /// Initializes the specified page information.
    /// </summary>
    /// <param name="pageInfo">The page information.</param>
    public override void Initialize(PageInfo pageInfo)
    {
      base.Initialize(pageInfo);
      // The toolbar is handed the same page information the control itself was given, so both work
      // from one setup.
      DesignToolbarCtrl.PageInfo = pageInfo;
    }

    /// <summary>
    /// Page load event. Add menus, load the report, register javascript.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void Page_Load(object sender, EventArgs e)
    {
      // LoadReport runs first and throws when ReportObj is not a Report, so the direct cast in the
      // widget loop below is reached only for a report. It also fills DesignGrid, so the grid's
      // columns and rows are in place before any menu is built.
      LoadReport();

      // These script names are registered for every designer page; the loop after it adds the
      // script of each widget the report holds, looked up by the widget's name.
      UIUtilities.RegisterJavascriptResource(this, new string[] { "Design", "GridCtrl", "Section", "Widget", "ExecutionManager", "JobManager", "ModernColorChooser", "ColorList", "FontDropDownCtrl", "DropDownCtrl" });
      foreach (Widget widget in ((Report)ReportObj).Widgets)
      {
        UIUtilities.RegisterWidgetJavascriptResource(this, widget.Name, PageInfo);
      }

      DesignToolbarCtrl.IsShowNewReport = !IsApi;

      // Set up cell context menu items.
      CellEditPopupMenu.PageInfo = PageInfo;
      // An AddItem parent of null places the entry at the top level of the menu; passing an item
      // instead nests the entry beneath it, as the Insert entries below show.
      CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuCut", "cut", "Images/Cut.png", false, false, false, true, false, false, false), null);
      CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuCopy", "copy", "Images/Copy.png", false, false, false, true, false, false, false), null);
      CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuPaste", "paste", "Images/Paste.png", false, false, false, true, false, false, false), null);
      CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuClear", "clear", "Images/DeleteReportSmall.png", false, false, false, true, false, false, false), null);
      CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuFormatCells", "cellformat", "Images/FormatCellsSmall.png", false, false, false, true, false, false, false), null);
      // The argument-less item is added between the clipboard and format entries and the link and
      // format-condition entries.
      CellEditPopupMenu.AddItem(new PopupMenuItem(), null);
      CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuRemoveLink", "removelinkvalue", null, false, false, false, true, false, false, false), null);
      CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuRemoveFormatCondition", "removeformatcondition", null, false, false, false, true, false, false, false), null);
      // The Insert entry is kept in a variable because the image, chart, map, Google map, gauge,
      // crosstab and formula entries that follow are nested under it. Only the formula entry is
      // added unconditionally, so Insert always has at least one child even when every wizard flag
      // is off.
      PopupMenuItem insertMenuItem = new PopupMenuItem("DesignCellContextMenuEditInsert", "insert", null, false, false, false, true, false, false, false);
      CellEditPopupMenu.AddItem(insertMenuItem, null);

      // The image entry wraps an upload control rather than plain text: FileUploadCtrl builds the
      // HtmlGenericControl, and it is added under Insert only when image insertion is enabled in
      // the setup.
      if (PageInfo.SetupData.General.IsShowInsertImage)
      {
        HtmlGenericControl imageUploadDiv = FileUploadCtrl.CreatePopupMenuItem(PageInfo, FileUploadCtrl.FileUploadType.Image, "CellContextMenuImageUploadCtrl", "wrCellContextMenuUploadPictureImage_wrItemImage", "DesignCellContextMenuEditInsertImage", "Images/MenuImage.png");
        CellEditPopupMenu.AddItem(new PopupMenuItem(imageUploadDiv, "uploadimage", true, false), insertMenuItem);
      }

      // Each wizard flag gates its own Insert entry; the same chart, map, Google map, gauge and
      // crosstab flags gate the matching edit entries added further down, so a wizard that is off
      // offers neither an insert nor an edit entry.
      if (PageInfo.SetupData.General.IsShowChartWizard)
      {
        CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuEditInsertChart", "insertchart", "Images/MenuChart.png", false, false, false, true, false, false, false), insertMenuItem);
      }

      if (PageInfo.SetupData.General.IsShowMapWizard)
      {
        CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuEditInsertMap", "insertmap", "Images/MenuMap.png", false, false, false, true, false, false, false), insertMenuItem);
      }
      if (PageInfo.SetupData.General.IsShowGoogleMapWizard)
      {
        CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuEditInsertGoogleMap", "insertgooglemap", "Images/MenuMap.png", false, false, false, true, false, false, false), insertMenuItem);
      }

      if (PageInfo.SetupData.General.IsShowGaugeWizard)
      {
        CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuEditInsertGauge", "insertgauge", "Images/MenuGauge.png", false, false, false, true, false, false, false), insertMenuItem);
      }

      if (PageInfo.SetupData.General.IsShowCrosstabWizard)
      {
        CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuEditInsertCrosstab", "insertcrosstab", "Images/NewCrossTabReport.png", false, false, false, true, false, false, false), insertMenuItem);
      }

      // The formula entry has no flag of its own and is always present under Insert; the matching
      // edit entry at the end of this block is likewise unconditional.
      CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuEditInsertFormula", "insertformula", "Images/MenuFormula.png", false, false, false, true, false, false, false), insertMenuItem);

      // The chart edit entry carries a submenu of change type, theme, legend position and edit
      // chart, all nested under editMenuItem. The whole group is built only when the chart wizard
      // is enabled.
      if (PageInfo.SetupData.General.IsShowChartWizard)
      {
        PopupMenuItem editMenuItem = new PopupMenuItem("DesignCellContextMenuEdit", "editChart", "Images/MenuChart.png", false, false, false, true, false, false, false);
        CellEditPopupMenu.AddItem(editMenuItem, null);

        PopupMenuItem changeTypeMenuItem = new PopupMenuItem("ChartEditMenuChangeType", "changecharttype", null, false, false, false, true, false, false, false);
        // The change-type entry is given a Custom submenu type, and its only child is the chooser
        // item built by ChartTypeChooserCtrl.
        changeTypeMenuItem.SubMenuType = PopupMenuType.Custom;
        CellEditPopupMenu.AddItem(changeTypeMenuItem, editMenuItem);
        PopupMenuItem chartTypeChooserItem = ChartTypeChooserCtrl.CreatePopupMenuItem(PageInfo, "wrDesignGridChartTypeChooserCtrl");
        CellEditPopupMenu.AddItem(chartTypeChooserItem, changeTypeMenuItem);

        PopupMenuItem themeMenuItem = new PopupMenuItem("ChartEditMenuTheme", "theme", null, false, false, false, true, false, false, false);
        themeMenuItem.SubMenuType = PopupMenuType.Custom;
        // The theme entry follows the same pattern with the colour theme chooser as its only
        // child, and also carries the wrPopupMenu_Custom class.
        themeMenuItem.CssClass = "wrPopupMenu_Custom";
        CellEditPopupMenu.AddItem(themeMenuItem, editMenuItem);
        PopupMenuItem colorThemeChooserItem = ColorThemeChooserCtrl.CreatePopupMenuItem(PageInfo, "wrDesignGridColorThemeChooserCtrl");
        CellEditPopupMenu.AddItem(colorThemeChooserItem, themeMenuItem);

        PopupMenuItem legendMenuItem = new PopupMenuItem("ChartEditMenuLegendLocation", "legend", null, false, false, false, true, false, false, false);
        CellEditPopupMenu.AddItem(legendMenuItem, editMenuItem);
        // The three legend positions are siblings under the legend entry; they pass true as the
        // fifth constructor flag, as do the row flag entries, the column hide entry and the sort
        // directions further down.
        CellEditPopupMenu.AddItem(new PopupMenuItem("ChartWizardLegendNoLbl", "legendno", null, false, true, false, true, false, false, false), legendMenuItem);
        CellEditPopupMenu.AddItem(new PopupMenuItem("ChartWizardLegendRightLbl", "legendright", null, false, true, false, true, false, false, false), legendMenuItem);
        CellEditPopupMenu.AddItem(new PopupMenuItem("ChartWizardLegendBottomLbl", "legendbottom", null, false, true, false, true, false, false, false), legendMenuItem);

        CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuEditChart", "editchart", null, false, false, false, true, false, false, false), editMenuItem);
      }

      // These edit entries sit at the top level of the cell menu, unlike the insert entries, and
      // each is gated by the same wizard flag as its insert counterpart.
      if (PageInfo.SetupData.General.IsShowMapWizard)
      {
        CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuEditMap", "editmap", "Images/Map.png", false, false, false, true, false, false, false), null);
      }
      if (PageInfo.SetupData.General.IsShowGoogleMapWizard)
      {
        CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuEditGoogleMap", "editgooglemap", "Images/GoogleMaps.png", false, false, false, true, false, false, false), null);
      }

      if (PageInfo.SetupData.General.IsShowGaugeWizard)
      {
        CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuEditGauge", "editgauge", "Images/Gauge.png", false, false, false, true, false, false, false), null);
      }

      if (PageInfo.SetupData.General.IsShowCrosstabWizard)
      {
        CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuEditCrosstab", "editcrosstab", "Images/CrossTabWizard.png", false, false, false, true, false, false, false), null);
      }

      CellEditPopupMenu.AddItem(new PopupMenuItem("DesignCellContextMenuEditFormula", "editformula", "Images/MenuFormula.png", false, false, false, true, false, false, false), null);


      // Set up row context menu items
      wrRowMenu.PageInfo = PageInfo;
      wrRowMenu.AddItem(new PopupMenuItem("RowMenuInsertBefore", "insertbefore", "Images/InsertRowBefore.png", false, false, false, true, false, false, false), null);
      wrRowMenu.AddItem(new PopupMenuItem("RowMenuInsertAfter", "insertafter", "Images/InsertRowAfter.png", false, false, false, true, false, false, false), null);
      wrRowMenu.AddItem(new PopupMenuItem("RowMenuDelete", "delete", "Images/DeleteReportSmall.png", false, false, false, true, false, false, false), null);
      wrRowMenu.AddItem(new PopupMenuItem(), null);
      wrRowMenu.AddItem(new PopupMenuItem("RowMenuAutoHeight", "autoheight", null, false, false, false, true, false, false, false), null);
      wrRowMenu.AddItem(new PopupMenuItem("RowMenuHeight", "setheight", null, false, false, false, true, false, false, false), null);
      wrRowMenu.AddItem(new PopupMenuItem(), null);
      // The suppress, collapse, repeat and page break entries share names with the row flags that
      // LoadSection renders as data-sup, data-clps, data-rpt and data-pg.
      wrRowMenu.AddItem(new PopupMenuItem("RowMenuSuppress", "suppress", null, false, true, false, true, false, false, false), null);
      wrRowMenu.AddItem(new PopupMenuItem("RowMenuCollapse", "collapse", null, false, true, false, true, false, false, false), null);
      wrRowMenu.AddItem(new PopupMenuItem("RowMenuRepeat", "repeat", null, false, true, false, true, false, false, false), null);
      wrRowMenu.AddItem(new PopupMenuItem("RowMenuPageBreak", "pagebreak", null, false, true, false, true, false, false, false), null);

      // Setup column context menu items
      wrColumnMenu.PageInfo = PageInfo;
      // The column menu always has insert, delete and width entries; the rest depends on
      // AllowInteractiveHtml and, in ETL designer mode, on a data type submenu appended near the
      // end of Page_Load.
      wrColumnMenu.AddItem(new PopupMenuItem("ColumnMenuInsertBefore", "insertbefore", "Images/InsertColumnBefore.png", false, false, false, true, false, false, false), null);
      wrColumnMenu.AddItem(new PopupMenuItem("ColumnMenuInsertAfter", "insertafter", "Images/InsertColumnAfter.png", false, false, false, true, false, false, false), null);
      wrColumnMenu.AddItem(new PopupMenuItem("ColumnMenuDelete", "delete", "Images/DeleteReportSmall.png", false, false, false, true, false, false, false), null);
      wrColumnMenu.AddItem(new PopupMenuItem(), null);
      wrColumnMenu.AddItem(new PopupMenuItem("ColumnMenuIdenticalWidths", "spaceevenly", null, false, false, false, true, false, false, false), null);
      wrColumnMenu.AddItem(new PopupMenuItem("ColumnMenuWidth", "setwidth", null, false, false, false, true, false, false, false), null);
      // Interactive HTML enables the hide entry, a sort submenu with none, ascending and
      // descending, and, outside ETL mode, the info entry.
      if (PageInfo.SetupData.General.AllowInteractiveHtml)
      {
        wrColumnMenu.AddItem(new PopupMenuItem(), null);
        wrColumnMenu.AddItem(new PopupMenuItem("ColumnMenuHide", "hide", null, false, true, false, true, false, false, false), null);
        PopupMenuItem sortItem = new PopupMenuItem("ColumnMenuSort", "sort", "Images/MenuSorts.png", false, false, false, true, false, false, false);
        wrColumnMenu.AddItem(sortItem, null);
        wrColumnMenu.AddItem(new PopupMenuItem("ColumnMenuSortNone", "sortnone", null, false, true, false, true, false, false, false), sortItem);
        wrColumnMenu.AddItem(new PopupMenuItem("ColumnMenuSortAscending", "sortascending", null, false, true, false, true, false, false, false), sortItem);
        wrColumnMenu.AddItem(new PopupMenuItem("ColumnMenuSortDescending", "sortdescending", null, false, true, false, true, false, false, false), sortItem);
        if (PageInfo.SetupData.ReportDesignerMode != wrReportDesignerMode.Etl)
        {
          wrColumnMenu.AddItem(new PopupMenuItem("ColumnMenuInfo", "setinfo", null, false, false, false, true, false, false, false), null);
        }
      }

      // Set up group/section context menu items
      PopupMenuItem addMenuItem = new PopupMenuItem("", "add", "Images/AddNew.png", false, false, false, false, false, false, false);
      // Two parents with empty text keys are created: add collects the top-level section types and
      // the group entries, while addsub collects the header, detail and footer entries for a
      // repeating group. Both are built before the menu's PageInfo is set, but added to the menu
      // only after it.
      PopupMenuItem subAddMenuItem = new PopupMenuItem("", "addsub", "Images/AddNew.png", false, false, false, false, false, false, false);
      wrGroupMenu.PageInfo = PageInfo;
      wrGroupMenu.AddItem(addMenuItem, null);
      wrGroupMenu.AddItem(subAddMenuItem, null);
      wrGroupMenu.AddItem(new PopupMenuItem("SectionAddMenuPageHeader", "pageheader", "Images/PageHeader.png", false, false, false, true, false, false, false), addMenuItem);
      wrGroupMenu.AddItem(new PopupMenuItem("SectionAddMenuReportHeader", "reportheader", "Images/ReportHeader.png", false, false, false, true, false, false, false), addMenuItem);
      wrGroupMenu.AddItem(new PopupMenuItem("SectionAddMenuDetail", "detail", "Images/Detail.png", false, false, false, true, false, false, false), addMenuItem);
      wrGroupMenu.AddItem(new PopupMenuItem("SectionAddMenuReportFooter", "reportfooter", "Images/ReportFooter.png", false, false, false, true, false, false, false), addMenuItem);
      wrGroupMenu.AddItem(new PopupMenuItem("SectionAddMenuPageFooter", "pagefooter", "Images/PageFooter.png", false, false, false, true, false, false, false), addMenuItem);
      // An argument-less item is placed inside the add submenu, between the page, report and
      // detail types and the group types.
      wrGroupMenu.AddItem(new PopupMenuItem(), addMenuItem);
      wrGroupMenu.AddItem(new PopupMenuItem("SectionAddMenuGroupHeader", "groupheader", "Images/GroupHeader.png", false, false, false, true, false, false, false), addMenuItem);
      wrGroupMenu.AddItem(new PopupMenuItem("SectionAddMenuGroupFooter", "groupfooter", "Images/GroupFooter.png", false, false, false, true, false, false, false), addMenuItem);
      wrGroupMenu.AddItem(new PopupMenuItem("SectionAddMenuRepeatingGroup", "subreport", "Images/RepeatingGroup.png", false, false, false, true, false, false, false), addMenuItem);
      wrGroupMenu.AddItem(new PopupMenuItem("RepeatingAddMenuHeader", "subheader", "Images/GroupHeader.png", false, false, false, true, false, false, false), subAddMenuItem);
      wrGroupMenu.AddItem(new PopupMenuItem("RepeatingAddMenuDetail", "subdetail", "Images/Detail.png", false, false, false, true, false, false, false), subAddMenuItem);
      wrGroupMenu.AddItem(new PopupMenuItem("RepeatingAddMenuFooter", "subfooter", "Images/GroupFooter.png", false, false, false, true, false, false, false), subAddMenuItem);
      wrGroupMenu.AddItem(new PopupMenuItem("SectionMenuDelete", "delete", "Images/DeleteReportSmall.png", false, false, false, true, false, false, false), null);
      wrGroupMenu.AddItem(new PopupMenuItem("SectionMenuModify", "modify", "Images/Edit.png", false, false, false, true, false, false, false), null);
      wrGroupMenu.AddItem(new PopupMenuItem(), null);
      wrGroupMenu.AddItem(new PopupMenuItem("SectionMenuMoveUp", "moveup", "Images/MoveUp.png", false, false, false, true, false, false, false), null);
      wrGroupMenu.AddItem(new PopupMenuItem("SectionMenuMoveDown", "movedown", "Images/MoveDown.png", false, false, false, true, false, false, false), null);
      wrGroupMenu.AddItem(new PopupMenuItem(), null);
      wrGroupMenu.AddItem(new PopupMenuItem("SectionMenuShading", "shading", "Images/Shading.png", false, false, false, true, false, false, false), null);


      // Set up cross tab context menu items
      wrCrossTabMenu.PageInfo = PageInfo;
      // The crosstab menu has three fixed entries that no setup flag affects.
      wrCrossTabMenu.AddItem(new PopupMenuItem("CrossTabModify", "modify", "Images/Edit.png", false, false, false, true, false, false, false), null);
      wrCrossTabMenu.AddItem(new PopupMenuItem("CrossTabSaveAsTheme", "saveastheme", "Images/Save.png", false, false, false, true, false, false, false), null);
      wrCrossTabMenu.AddItem(new PopupMenuItem("CrossTabDelete", "delete", "Images/DeleteReportSmall.png", false, false, false, true, false, false, false), null);

      wrUnderlineMenu.PageInfo = PageInfo;
      // The underline and alignment menus are each given a ToolbarKey, as is the options menu
      // below; the cell, row, column, section and crosstab menus are not.
      wrUnderlineMenu.ToolbarKey = "underlineselect";
      wrUnderlineMenu.AddItem(new PopupMenuItem("SingleUnderline", "single", null, false, false, false, true, false, false, false), null);
      wrUnderlineMenu.AddItem(new PopupMenuItem("DoubleUnderline", "double", null, false, false, false, true, false, false, false), null);

      wrAlignHorizMenuId.PageInfo = PageInfo;
      wrAlignHorizMenuId.ToolbarKey = "alignhoriz";
      wrAlignHorizMenuId.AddItem(new PopupMenuItem("AlignLeft", "left", null, false, false, false, true, false, false, false), null);
      wrAlignHorizMenuId.AddItem(new PopupMenuItem("AlignCenter", "center", null, false, false, false, true, false, false, false), null);
      wrAlignHorizMenuId.AddItem(new PopupMenuItem("AlignRight", "right", null, false, false, false, true, false, false, false), null);
      wrAlignHorizMenuId.AddItem(new PopupMenuItem("AlignJustify", "justify", null, false, false, false, true, false, false, false), null);

      wrAlignVerticalMenuId.PageInfo = PageInfo;
      wrAlignVerticalMenuId.ToolbarKey = "alignvertical";
      wrAlignVerticalMenuId.AddItem(new PopupMenuItem("AlignTop", "top", null, false, false, false, true, false, false, false), null);
      wrAlignVerticalMenuId.AddItem(new PopupMenuItem("AlignMiddle", "middle", null, false, false, false, true, false, false, false), null);
      wrAlignVerticalMenuId.AddItem(new PopupMenuItem("AlignBottom", "bottom", null, false, false, false, true, false, false, false), null);

      // Set up options menu
      wrOptionsMenu.PageInfo = PageInfo;
      wrOptionsMenu.ToolbarKey = "options";
      PopupMenuItem renameItem;
      // renameItem is reused for several unrelated entries; each assignment builds a new item, so
      // an entry already passed to AddItem keeps its own Visible setting.
      renameItem = new PopupMenuItem("OptionsMenuRename", "rename", "Images/Rename.png", false, false, false, true, false, false, false);
      wrOptionsMenu.AddItem(renameItem, null);
      // Rename and description are hidden when the setup supplies a default report name, and shown
      // when that name is null or empty.
      renameItem.Visible = string.IsNullOrEmpty(PageInfo.SetupData.DefaultReportName);

      renameItem = new PopupMenuItem("OptionsMenuDescription", "description", "Images/Description.png", false, false, false, true, false, false, false);
      wrOptionsMenu.AddItem(renameItem, null);
      renameItem.Visible = string.IsNullOrEmpty(PageInfo.SetupData.DefaultReportName);

      // Categories, sorts and filters are left out altogether when the report suppresses them,
      // whereas the template and advanced entries below are always added and only made invisible.
      if (!PageInfo.Report.SuppressCategoryOptions)
      {
        wrOptionsMenu.AddItem(new PopupMenuItem("OptionsMenuCategories", "categories", "Images/Categories.png", false, false, false, true, false, false, false), null);
      }
      if (!PageInfo.Report.SuppressSortsInterface)
      {
        wrOptionsMenu.AddItem(new PopupMenuItem("OptionsMenuSorts", "sorts", "Images/MenuSorts.png", false, false, false, true, false, false, false), null);
      }
      if (!PageInfo.Report.SuppressFiltersInterface)
      {
        wrOptionsMenu.AddItem(new PopupMenuItem("OptionsMenuFilters", "filters", "Images/Filter.png", false, false, false, true, false, false, false), null);
      }

      renameItem = new PopupMenuItem("OptionsMenuTemplate", "template", "Images/Template.png", false, false, false, true, false, false, false);
      wrOptionsMenu.AddItem(renameItem, null);
      renameItem.Visible = PageInfo.SetupData.General.IsShowPdfTemplate;

      PopupMenuItem optionsMenuItem = new PopupMenuItem("OptionsMenuOptions", "options", null, false, false, false, true, false, false, false);
      // The options parent always holds the general and HTML entries; the cache and custom entries
      // join it only when cache reporting is active or at least one custom option exists.
      wrOptionsMenu.AddItem(optionsMenuItem, null);
      wrOptionsMenu.AddItem(new PopupMenuItem("OptionsMenuOptionsGeneral", "optionsgeneral", "Images/Options.png", false, false, false, true, false, false, false), optionsMenuItem);
      wrOptionsMenu.AddItem(new PopupMenuItem("OptionsMenuOptionsHtml", "optionshtml", "Images/ReportViewerOptions.png", false, false, false, true, false, false, false), optionsMenuItem);
      if (PageInfo.SetupData.IsUseCacheReportingActive)
      {
        wrOptionsMenu.AddItem(new PopupMenuItem("OptionsMenuOptionsCache", "optionscache", "Images/ExecutionCacheOptions.png", false, false, false, true, false, false, false), optionsMenuItem);
      }
      if (PageInfo.SetupData.CustomOptions.Count > 0)
      {
        wrOptionsMenu.AddItem(new PopupMenuItem("OptionsMenuOptionsCustom", "optionscustom", "Images/CustomOptions.png", false, false, false, true, false, false, false), optionsMenuItem);
      }

      PopupMenuItem advancedItem = new PopupMenuItem("OptionsMenuAdvanced", "advanced", null, false, false, false, true, false, false, false);
      wrOptionsMenu.AddItem(advancedItem, null);
      // The advanced parent is shown if any of the entries under it are enabled.
      advancedItem.Visible = PageInfo.SetupData.General.IsShowJoinsWindow || PageInfo.SetupData.General.IsShowEventsWindow
        || PageInfo.SetupData.General.IsShowReportParametersWindow || PageInfo.SetupData.General.IsShowSQLWindow;

      // Each advanced child's visibility uses one of the four flags tested for the parent, so the
      // parent is visible exactly when at least one of its children is.
      renameItem = new PopupMenuItem("OptionsAdvancedMenuJoins", "joins", "Images/Join.png", false, false, false, true, false, false, false);
      renameItem.Visible = PageInfo.SetupData.General.IsShowJoinsWindow;
      wrOptionsMenu.AddItem(renameItem, advancedItem);

      renameItem = new PopupMenuItem("OptionsAdvancedMenuEvents", "events", "Images/Event.png", false, false, false, true, false, false, false);
      wrOptionsMenu.AddItem(renameItem, advancedItem);
      renameItem.Visible = PageInfo.SetupData.General.IsShowEventsWindow;

      renameItem = new PopupMenuItem("OptionsAdvancedMenuReportParameter", "reportparameter", "Images/TreeParameter.png", false, false, false, true, false, false, false);
      wrOptionsMenu.AddItem(renameItem, advancedItem);
      renameItem.Visible = PageInfo.SetupData.General.IsShowReportParametersWindow;

      renameItem = new PopupMenuItem("OptionsAdvancedMenuShowSQL", "showsql", "Images/ShowSQL.png", false, false, false, true, false, false, false);
      wrOptionsMenu.AddItem(renameItem, advancedItem);
      renameItem.Visible = PageInfo.SetupData.General.IsShowSQLWindow;

      // ETL designer mode appends a data type submenu to the column menu, filled from the data
      // types of the ETL target connection; the page fails with an exception when that
      // connection's EtlDataTypes is null.
      if (PageInfo.SetupData.ReportDesignerMode == wrReportDesignerMode.Etl)
      {
        wrColumnMenu.AddItem(new PopupMenuItem(), null);
        PopupMenuItem etlDataTypesParentMenu = new PopupMenuItem("ColumnMenuEtlDataType", "etldatatypeparent", null, false, false, false, true, false, false, false);
        wrColumnMenu.AddItem(etlDataTypesParentMenu, null);
        DbConnect dbConnect = PageInfo.SetupData.GetEtlTargetDbConnect();
        if (dbConnect.EtlDataTypes == null)
        {
          throw new Exception("Data types could not be found for the selected ETL data source");
        }
        foreach (KeyValuePair<string, EtlDataType> d in dbConnect.EtlDataTypes)
        {

          // Each data type becomes one entry whose text is its Title and whose Data is its
          // dictionary key, with IsIdTextValue set on every one. Entries follow the enumeration
          // order of EtlDataTypes.
          PopupMenuItem dataTypeItem = new PopupMenuItem(d.Value.Title, "etldatatype", null, false, false, false, true, false, false, false);
          dataTypeItem.Data = d.Key;
          dataTypeItem.IsIdTextValue = true;
          CellEditPopupMenu.AddItem(dataTypeItem, etlDataTypesParentMenu);
        }
      }
    }


    /// <summary>
    /// Loads the report.
    /// </summary>
    /// <exception cref="System.Exception">Attempting to load non-report</exception>
    private void LoadReport()
    {
      // The report comes from ReportObj; anything other than a Report stops the load with an
      // exception before any grid column is added.
      Report report = ReportObj as Report;
      if (report == null)
      {
        throw new Exception("Attempting to load non-report");
      }

      // For SecionId and Row Number
      HtmTableColumn sectionNameColumn = DesignGrid.Columns.AddNewColumn();
      // The section label column is added first and the row number column second, so they occupy
      // grid columns 0 and 1; SectionColumnIdx and the Cells[1] lookups in LoadSection depend on
      // this order, and HeaderColumns is the count of these two.
      sectionNameColumn.ColumnType = HtmTableColumnType.LabelColumn;
      sectionNameColumn.CssClass = "wrDesignGridSectionColumn";
      sectionNameColumn.Id = "SectionLbl";
      HtmTableColumn rowNumberColumn = DesignGrid.Columns.AddNewColumn();
      rowNumberColumn.ColumnType = HtmTableColumnType.RowNumberColumn;
      rowNumberColumn.CssClass = "wrDesignGridRowNumberColumn";

      // The ETL target connection is read once for all columns, in every designer mode; it is only
      // dereferenced inside the ETL branch below.
      DbConnect dbConnect = PageInfo.SetupData.GetEtlTargetDbConnect();

      foreach (Column col in report.Columns)
      {
        // Report columns follow the two leading columns in report order, so report column 0
        // becomes grid column 2, matching the c.Col + HeaderColumns offset used for cells.
        HtmTableColumn column = DesignGrid.Columns.AddNewColumn(col.Width);
        if (PageInfo.SetupData.ReportDesignerMode == wrReportDesignerMode.Etl)
        {
          // In ETL mode the header shows the column's data type title instead of its label. A
          // column with no metadata or no DataTypeId, or one whose id is not among the
          // connection's data types, gets no label from this loop.
          if (col.EtlMetadata != null && col.EtlMetadata.DataTypeId != null)
          {
            column.AddAttribute("data-typeid", col.EtlMetadata.DataTypeId);
            // Missing data types are only an error when some column actually names a data type; a
            // report with no typed columns loads without them.
            if (dbConnect.EtlDataTypes == null)
            {
              throw new Exception("ETL data types haven't been set up for the chosen database type. Please update dbconfigs.json");
            }
            if (dbConnect.EtlDataTypes.ContainsKey(col.EtlMetadata.DataTypeId))
            {
              string dataTypeTitle = dbConnect.EtlDataTypes[col.EtlMetadata.DataTypeId].Title;
              column.Label = HttpUtility.HtmlEncode(dataTypeTitle);
            }
          }
        }
        else
        {
          column.Label = HttpUtility.HtmlEncode(col.Label);
        }
        // bool.ToString gives True or False, so lowering it yields the true and false strings
        // written to data-hidden.
        column.AddAttribute("data-hidden", col.IsHidden.ToString().ToLower());
        column.AddAttribute("data-sortby", HttpUtility.HtmlAttributeEncode(col.SortBy));
        // Only the first interactive sort can mark a column with its initial direction. For
        // example, a column with SortBy Amount and InteractiveSorts[0] with SortText Amount and
        // AscendingFlag false gets data-initsort set to descending; a blank SortBy never matches.
        if (!string.IsNullOrWhiteSpace(col.SortBy) && report.InteractiveSorts.Count > 0 && report.InteractiveSorts[0].SortText == col.SortBy)
        {
          column.AddAttribute("data-initsort", report.InteractiveSorts[0].AscendingFlag ? "ascending" : "descending");
        }
        // A hidden column is still added to the grid; besides data-hidden, only its header is
        // marked, through the wrHiddenColumn class.
        if (col.IsHidden)
        {
          column.HeaderCssClass = "wrHiddenColumn";
        }
      }

      // Top-level sections are loaded in report order with isSubReport false; repeating groups
      // pass true to their own children inside LoadSection. Rows are appended to DesignGrid as
      // each section loads, so grid row order follows section order.
      foreach (Section section in report.Sections)
      {
        LoadSection(report, section, false);
      }
    }


    /// <summary>
    /// Loads the report with one section. One section has serveral rows.
    /// </summary>
    /// <param name="report">The report.</param>
    /// <param name="section">The report section.</param>
    /// <param name="isSubReport">if set to <c>true</c> [is sub report].</param>
    private void LoadSection(Report report, Section section, bool isSubReport)
    {

      // A repeating group section produces no rows of its own: it emits a start header row, then
      // each child section with isSubReport set, then an end header row. Both header rows carry
      // their marker in the section label column.
      if (section.IsSubreport)
      {
        HtmTableRow headerRow = DesignGrid.Rows.AddNewHeaderRow();
        HtmTableCell cell = headerRow.Cells[SectionColumnIdx];
        // The language text serves as a format string, with the HTML-encoded group name
        // substituted for its first placeholder.
        cell.Text = string.Format(PageInfo.LanguageDict.GetInfo("SectionRepeatGroupTxt").Html, HttpUtility.HtmlEncode(section.GroupBreakName));
        cell.CssClass = "wrDesignSubGroupCell wrDesignSubGroupStart";
        cell.AddAttribute("data-subrep-start", 1);
        cell.AddAttribute("data-group", HttpUtility.HtmlAttributeEncode(section.GroupBreakName));

        foreach (Section sectionChild in section.Sections)
        {
          LoadSection(report, sectionChild, true);
        }

        headerRow = DesignGrid.Rows.AddNewHeaderRow();
        cell = headerRow.Cells[SectionColumnIdx];
        cell.CssClass = "wrDesignSubGroupCell wrDesignSubGroupEnd";
        cell.AddAttribute("data-subrep-end", 1);
      }
      else
      {
        // These track the crosstab area within this section: crosstabCell is the report's control
        // cell for the crosstab, and the two HtmTableCell values become the grid cells at its
        // upper-left and lower-right corners as rows are added.
        ControlCell crosstabCell = null;
        HtmTableCell crosstabUpperLeft = null;
        HtmTableCell crosstabBottomRight = null;
        string formatted = null;
        if (section.HasCrossTab)
        {
          crosstabCell = report.Cells.GetControlCellByCrossTabId(section.CrossTabId);
        }
        // StartRowNum and EndRowNum are both inclusive, so a section spanning rows 3 to 5 adds
        // three grid rows, each at the height of its report row.
        for (int r = section.StartRowNum; r <= section.EndRowNum; r++)
        {
          Row row = report.Rows[r];
          HtmTableRow tableRow = DesignGrid.Rows.AddNewRow(row.Height);
          HtmTableCell cell = tableRow.Cells[SectionColumnIdx];
          cell.AddAttribute("data-section", row.SectionType);
          // Every row's label cell is given the section's row count as its span, and its
          // data-section attribute holds that row's own section type.
          cell.RowSpan = section.RowCnt;
          if (isSubReport)
          {
            cell.CssClass = "wrDesignSubGroupCell";
          }
          // Outside a repeating group, a group row's section name is used as a format string with
          // the encoded group break name filled in; rows inside a repeating group show the name as
          // it is.
          if (row.IsGroup && !isSubReport)
          {
            cell.AddAttribute("data-group", HttpUtility.HtmlAttributeEncode(row.GroupBreakName));
            cell.Text = string.Format(row.GetSectionTypeName(isSubReport), HttpUtility.HtmlEncode(row.GroupBreakName));
          }
          else
          {
            cell.Text = row.GetSectionTypeName(isSubReport);
          }

          // Shading colours are written only when the row has at least one, joined by the
          // collection's own delimiter.
          if (row.ShadingColors.Count > 0)
          {
            cell.AddAttribute("data-shading", row.ShadingColors.DelimitedString);
          }

          foreach (Cell c in row.Cells)
          {
            // A report cell at column c lands in grid column c + 2; for example, Col 3 fills grid
            // column 5.
            cell = tableRow.Cells[c.Col + HeaderColumns];
            ClientHelper.FillCell(PageInfo, cell, c);

            // Snapshot and midline rule cells whose rendered text starts with an element tag (an
            // image, a div or a span) are taken to be controls. Their markup is kept as is instead
            // of being escaped; the text of any other cell is escaped, as its author typed it.
            string[] controlStrings = new[] { "<img", "<div", "<span" };
            bool format = true;
            foreach (string controlString in controlStrings)
            {
              // Both conditions are needed: a snapshot or midline rule cell whose text starts with
              // none of the tags, or a cell of any other type that starts with one, is still
              // escaped.
              if ((c.Type == CellType.Snapshot || c.Type == CellType.MidlineRule) && cell.Text.StartsWith(controlString))
              {
                format = false;
                break;
              }
            }
            // Replace works on non-overlapping pairs from left to right, so an odd run keeps one
            // plain space: three spaces become a space, &nbsp; and a space.
            if (format)
            {
              // The ampersand is replaced first, so the entities produced by the later
              // replacements are not escaped twice. Double spaces become a space followed by
              // &nbsp;, so runs of spaces survive HTML whitespace collapsing. For example, "a  <b"
              // becomes "a &nbsp;&lt;b".
              formatted = cell.Text.Replace("&", "&amp;").Replace("  ", " &nbsp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;");
            }
            else
            {
              formatted = cell.Text;
            }

            // Only the Double underline style adds a class; any other value leaves the inner div
            // without one.
            string underlineStyle = "";
            if (cell.UnderlineStyle == "Double")
            {
              underlineStyle = " class='wrDoubleUnderline'";
            }
            // The escaped or raw text is wrapped in two nested divs marked data-content and
            // data-cellitem. With text x and a double underline, the result is <div
            // style='position:relative' data-content><div style='position:relative;'
            // class='wrDoubleUnderline' data-cellitem>x</div></div>.
            cell.Text = string.Format("<div style='position:relative' data-content><div style='position:relative;'{1} data-cellitem>{0}</div></div>", formatted, underlineStyle);

            // Snapshot and midline rule cells are marked not editable whatever their text,
            // including those whose text was escaped above.
            if (c.Type == CellType.Snapshot || c.Type == CellType.MidlineRule)
            {
              cell.AddAttribute("data-editable", "0");
            }

            // A cell is a crosstab candidate when its report row and column are at or past the
            // control cell's. Corners are tracked with grid indexes: a cell replaces the
            // upper-left only when it is neither right of nor below it, and the lower-right only
            // when it is neither left of nor above it. For a control cell at report row 4, column
            // 1 with cells at columns 1 and 2 in rows 4 and 5, the corners end at the grid cells
            // for (4,1) and (5,2), in either visiting order.
            if (section.HasCrossTab && c.Row >= crosstabCell.Row && c.Col >= crosstabCell.Col)
            {
              if (crosstabUpperLeft == null || (cell.Column.Index <= crosstabUpperLeft.Column.Index && cell.Row.Index <= crosstabUpperLeft.Row.Index))
              {
                crosstabUpperLeft = cell;
              }
              if (crosstabBottomRight == null || (cell.Column.Index >= crosstabBottomRight.Column.Index && cell.Row.Index >= crosstabBottomRight.Row.Index))
              {
                crosstabBottomRight = cell;
              }
            }
          }

          // Row flags are written as data attributes on the grid row; page break and repeat also
          // append a class to the row number cell in grid column 1, and collapse gives that cell a
          // background image at its bottom right.
          if (row.PagebreakFlag)
          {
            tableRow.AddAttribute("data-pg", "1");
            HtmTableCell rowNumCell = tableRow.Cells[1];
            rowNumCell.CssClass += " wrPageBreak";
          }
          if (row.SuppressFlag)
          {
            tableRow.AddAttribute("data-sup", "1");
            // A suppressed row's class is replaced outright rather than appended to.
            tableRow.CssClass = "wrSuppressRow";
          }
          if (row.CollapseHeaderFlag)
          {
            tableRow.AddAttribute("data-clps", "1");
            tableRow.Cells[1].Style["background-image"] = UIUtilities.GetImageSource("Images/CollapseRowHeader.png", PageInfo);
            tableRow.Cells[1].Style["background-position"] = "bottom right";
            tableRow.Cells[1].Style["background-repeat"] = "no-repeat";
          }
          if (row.RepeatFlag)
          {
            tableRow.AddAttribute("data-rpt", "1");
            HtmTableCell rowNumCell = tableRow.Cells[1];
            rowNumCell.CssClass += " wrRepeatRow";
          }
        }

        // Render crosstab graphic
        if (section.HasCrossTab)
        {
          // The crosstab pass runs only after all of the section's rows exist, because it walks
          // grid rows from the upper-left corner's row downward using the corners found above.
          string crossTabId = null;
          // Every grid cell in the rectangle between the two corners is fixed, not editable and
          // not deletable, and points to the crosstab through data-ctrlcellid.
          for (int r = crosstabUpperLeft.Row.Index; r <= crosstabBottomRight.Row.Index; r++)
          {
            HtmTableRow row = DesignGrid.Rows[r];
            for (int c = crosstabUpperLeft.Column.Index; c <= crosstabBottomRight.Column.Index; c++)
            {
              HtmTableCell cell = row.Cells[c];
              // The upper-left cell is the first one this loop reaches, so crossTabId is assigned
              // before any other cell's data-ctrlcellid is written. Its span attributes count grid
              // rows and columns inclusively: corners at grid (6,3) and (7,5) give data-grouprows
              // 2 and data-groupcolumns 3.
              if (cell == crosstabUpperLeft)
              {
                cell.CssClass = "wrDesignGridCrossTabCell";
                cell.AddAttribute("data-grouprows", crosstabBottomRight.Row.Index - crosstabUpperLeft.Row.Index + 1);
                cell.AddAttribute("data-groupcolumns", crosstabBottomRight.Column.Index - crosstabUpperLeft.Column.Index + 1);
                cell.AddAttribute("data-grouptitle", "wrCrossTabPopupTitle");
                cell.AddAttribute("data-grouphorizontal", "wrCrossTabPopupHorizontalBar");
                cell.AddAttribute("data-groupvertical", "wrCrossTabPopupVerticalBar");

                // Each load gives the crosstab a fresh GUID as the cell's ID; it is not taken from
                // the report's CrossTabId.
                crossTabId = Guid.NewGuid().ToString();
                cell.ID = crossTabId;
              }
              cell.AddAttribute("data-deletable", "0");
              cell.AddAttribute("data-editable", "0");
              cell.AddAttribute("data-fixed", "1");
              cell.AddAttribute("data-ctrlcellid", crossTabId);
              cell.CssClass = "wrDesignGridGroupCell";
            }
            // In the crosstab's rows, every grid column to the right of its lower-right corner is
            // disabled.
            for (int c = crosstabBottomRight.Column.Index + 1; c < DesignGrid.Columns.Count; c++)
            {
              HtmTableCell cell = row.Cells[c];
              cell.CssClass = "wrDesignGridDisabledCell";
              cell.AddAttribute("data-disabled", "1");
            }
            // data-disableafter holds the control cell's grid column, its report column plus the
            // two leading columns, so a control cell at report column 1 gives 3.
            row.AddAttribute("data-disableafter", crosstabCell.Col + HeaderColumns);
          }
          // Every grid row already added below the crosstab is disabled from the crosstab's first
          // column to the row's end. Rows.Count counts only the rows added so far, so rows of
          // sections loaded later are not touched here.
          for (int r = crosstabBottomRight.Row.Index + 1; r < DesignGrid.Rows.Count; r++)
          {
            HtmTableRow row = DesignGrid.Rows[r];
            for (int c = crosstabUpperLeft.Column.Index; c < row.Cells.Count; c++)
            {
              HtmTableCell cell = row.Cells[c];
              cell.CssClass = "wrDesignGridDisabledCell";
              cell.AddAttribute("data-disabled", "1");
            }
            row.AddAttribute("data-disableafter", crosstabCell.Col + HeaderColumns);
          }
        }
      }
    }

    /// <summary>
    /// Gets the grid HTML.
    /// </summary>
    /// <returns>The HTML for rendering the designer grid.</returns>
    public string GetGridHtml()
    {
      // The grid is filled by LoadReport and then rendered to an HTML string, so the markup
      // reflects the report as it stands at the time of the call.
      LoadReport();
      return DesignGrid.Render();
    }
  }
}
