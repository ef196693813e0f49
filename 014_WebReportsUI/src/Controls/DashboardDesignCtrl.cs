/*
 * Server-side part of the dashboard designer, built as an ASP.NET user control with a set of
 * static Ajax callbacks. Initialize hands the shared PageInfo to the many child controls held in
 * protected fields and fills several option lists. Page_Load then registers the client scripts,
 * fills more select lists and builds the chart and cell-edit popup menus on top of what Initialize
 * prepared. Each static callback takes PageInfo from the session and times its work with PerfLog.
 * It either renders a freshly loaded and initialized copy of this control, or returns report data
 * (fields, filters, parameters, result chunks, design layout) for the client designer.
 */
using System;
using System.Collections.Generic;
using NodaTime;
using System.Linq;
using System.Web;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.Composite;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Execute;
using WebReports.Api.Export;
using WebReports.Api.ExpressView;
using WebReports.Api.Theme;
using WebReports.Api.Widgets;
using WebReports.Ajax;
using WebReports.UI.Client;
using WebReports.UI.Callbacks;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebControls = System.Web.UI.WebControls;

namespace WebReports.UI.Controls {
	/// <summary>
	/// The protected fields further down are never assigned in this class. Initialize and Page_Load
	/// use them as already populated, the way ASP.NET fills fields whose names match server control
	/// IDs in the markup.
	/// </summary>
	public class DashboardDesignCtrl : BaseDesignCtrl {
		/// <summary>
		/// Static logger shared by all requests; in this class only GetFilterFieldsAndJoins writes
		/// to it, when an entity has no metadata columns.
		/// </summary>
		private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

		/// <summary>
		/// Gets its PageInfo in Initialize and its single style item in Page_Load.
		/// </summary>
		protected PopupMenuCtrl ExecuteCellEditPopupMenu;
		/// <summary>
		/// Gets its PageInfo in Initialize; the chart type, theme, legend, sort and flip-data items
		/// are added in Page_Load.
		/// </summary>
		protected PopupMenuCtrl DashVizChartTypePopupMenu;

		/// <summary>
		/// Set only through the ReadOnlyMode setter; it can add read-only state but cannot remove
		/// the Analyze-based one.
		/// </summary>
		private bool forceReadOnly;

		/// <summary>
		/// Declared with new, so code holding a BaseDesignCtrl reference reaches the base member
		/// instead; LoadExecuteCallback casts to DashboardDesignCtrl before assigning for that
		/// reason.
		/// </summary>
		public new bool ReadOnlyMode {
			// True when forced or when the API action is Analyze, so setting false while the
			// action is Analyze still reads back true.
			get { return forceReadOnly || PageInfo.SetupData.ApiAction == wrApiAction.Analyze; }
			set { forceReadOnly = value; }
		}

		/// <summary>
		/// Every caller in this class calls this right after loading the control and before
		/// rendering it, and Page_Load builds on the menus and PageInfo prepared here.
		/// </summary>
		public override void Initialize(PageInfo pageInfo) {
			// The select lists filled below read the PageInfo property instead of the pageInfo
			// argument, so base initialization comes first.
			base.Initialize(pageInfo);

			DashboardFiltersMenuPopoverEditCtrl.PageInfo    = pageInfo;
			DashboardFiltersMenuItemEditCtrl.PageInfo       = pageInfo;
			DashboardParameterMenuPopoverEditCtrl.PageInfo  = pageInfo;
			DashboardParameterItemPopoverPromptingCB.PageInfo  = pageInfo;
			DashboardParameterItemPopoverInteractiveCB.PageInfo = pageInfo;
			DashboardParameterItemPopoverDefaultValueCB.PageInfo = pageInfo;
			// Unlike most child controls, this one takes PageInfo through its own Initialize call.
			DashboardExpressViewVizMenuCtrl.Initialize(pageInfo);

			// Export type menu
			wrDashboardExportTypeMenu.PageInfo = pageInfo;
			// Slim, non-context export menu keyed "exporttype"; its four items get the command
			// keys excel, pdf, rtf and csv from CreateMenuItem, the same lowercase names
			// LoadExecuteCallback maps to tab images.
			ReExportSelectCtrl.PageInfo = pageInfo;
			ReExportSelectCtrl.MenuType = PopupMenuType.Slim;
			ReExportSelectCtrl.IsContextMenu = false;
			ReExportSelectCtrl.ToolbarKey = "exporttype";
			ReExportSelectCtrl.AddItem(CreateMenuItem("Excel", "Excel"), null);
			ReExportSelectCtrl.AddItem(CreateMenuItem("Pdf", "PDF"), null);
			ReExportSelectCtrl.AddItem(CreateMenuItem("Rtf", "RTF"), null);
			ReExportSelectCtrl.AddItem(CreateMenuItem("Csv", "CSV"), null);

			// Appending a GUID-derived integer gives each control instance its own group id, so
			// the fit options of two designers on one page fall into separate groups; the same
			// pattern is used below for canvas fit, viz theme type and filter orientation.
			string tileFitGroupId = "DashboardTileFormatFit" + Utilities.GetGuidInt().ToString();
			DashboardTileFitAllCheckbox.GroupId = tileFitGroupId;
			DashboardTileFitWidthCheckbox.GroupId = tileFitGroupId;
			DashboardTileFitNoneCheckbox.GroupId = tileFitGroupId;
			DashboardTileFitAllCheckbox.PageInfo = pageInfo;
			DashboardTileFitWidthCheckbox.PageInfo = pageInfo;
			DashboardTileFitNoneCheckbox.PageInfo = pageInfo;

			DashboardFormatSnapToGridCB.PageInfo = pageInfo;
			DashboardCanvasReflowCB.PageInfo = pageInfo;

			DashboardCanvasWidthEdit.PageInfo = pageInfo;
			DashboardCanvasHeightEdit.PageInfo = pageInfo;

			DashboardTileFormatTitleFontSizeCtrl.PageInfo = pageInfo;

			DashboardTileFormatTileBackgroundCB.PageInfo = pageInfo;
			DashboardTileFormatTitleBackgroundCB.PageInfo = pageInfo;

			// Both border controls take PageInfo through their own Initialize rather than a
			// property assignment.
			DashboardCanvasMenuBordersCtrl.Initialize(pageInfo);
			DashboardTileFormatBordersCtrl.Initialize(pageInfo);

			DashboardTileFormatShowBorderCB.PageInfo = pageInfo;
			DashboardTileFormatTileShadowCB.PageInfo = pageInfo;

			// A separate group from the tile fit group above, so canvas fit and tile fit choices
			// stay independent.
			string canvasFitGroupId = "DashboardCanvasFormatFit" + Utilities.GetGuidInt().ToString();
			DashboardFormatFitAllCB.GroupId = canvasFitGroupId;
			DashboardFormatFitWidthCB.GroupId = canvasFitGroupId;
			DashboardFormatFitNoneCB.GroupId = canvasFitGroupId;
			DashboardFormatFitAllCB.PageInfo = pageInfo;
			DashboardFormatFitWidthCB.PageInfo = pageInfo;
			DashboardFormatFitNoneCB.PageInfo = pageInfo;
			DashboardFormatDefaultTileBordersShowBorder.PageInfo = pageInfo;
			DashboardTileFormatDefaultTileBackgroundCB.PageInfo = pageInfo;
			DashboardTileFormatDefaultTileShadowCB.PageInfo = pageInfo;

			DashboardTextTileSettingsFontSize.PageInfo = pageInfo;
			DashboardTextTileWrapTextCB.PageInfo = pageInfo;

			DashboardVizThemeCheckbox.PageInfo = pageInfo;
			DashboardVizLinearRangeCheckbox.PageInfo = pageInfo;
			DashboardVizCustomColorsCheckbox.PageInfo = pageInfo;
			DashboardViz3DCheckbox.PageInfo = pageInfo;

			// Groups the theme, linear range and custom colors checkboxes as alternatives of one
			// color choice.
			string vizThemeGroupId = "DashboardVizThemeType" + Utilities.GetGuidInt().ToString();
			DashboardVizThemeCheckbox.GroupId = vizThemeGroupId;
			DashboardVizLinearRangeCheckbox.GroupId = vizThemeGroupId;
			DashboardVizCustomColorsCheckbox.GroupId = vizThemeGroupId;

			// The first entry has value "-2" and stands for the default color type; Page_Load sets
			// the theme chooser in the chart menu to the same "-2". Each theme label is looked up
			// under themeId + "_wrThemeId", with the theme id itself as the fallback text.
			ColorThemeSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("ColorTypeDefault", false).Html, "-2"));
			foreach(string themeId in ReportTheme.GetThemeList(PageInfo, ReportTheme.ReportThemeType.Dashboard)) {
				ColorThemeSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo(themeId + "_wrThemeId", themeId).Html, themeId));
			}

			DashboardVizTileChartTitleCB.PageInfo = pageInfo;
			DashboardVizTileChartSubtitleCB.PageInfo = pageInfo;
			DashboardVizTileChartAxesCB.PageInfo = pageInfo;
			DashboardVizTileChartPointsCB.PageInfo = pageInfo;
			DashboardVizTileLegendCB.PageInfo = pageInfo;

			DashboardVizUseDecimal.PageInfo = pageInfo;
			DashboardVizUseThousandsSeparator.PageInfo = pageInfo;
			DashboardVizUseCurrencySymbol.PageInfo = pageInfo;
			DashboardVizUsePercentSign.PageInfo = pageInfo;

			DashboardVizDecimalPlaces.PageInfo = pageInfo;

			DashboardParameterMenuReportCBTemplate.PageInfo = pageInfo;
			DashboardMenuParameterValueEdit.PageInfo = pageInfo;

			string orientationGroupId = "DashboardFilterOrientation" + Utilities.GetGuidInt().ToString();
			DashboardFilterTileContentHorizontalOrient.GroupId = orientationGroupId;
			DashboardFilterTileContentVerticalOrient.GroupId = orientationGroupId;
			DashboardFilterTileContentHorizontalOrient.PageInfo = pageInfo;
			DashboardFilterTileContentVerticalOrient.PageInfo = pageInfo;

			DashboardFilterContentFontSize.PageInfo = pageInfo;

			DashboardFilterFormatDecimalPlaces.PageInfo = pageInfo;
			DashboardFilterFormatUseThousandsSeparator.PageInfo = pageInfo;
			DashboardFilterFormatUseCurrencySymbol.PageInfo = pageInfo;
			DashboardFilterFormatUsePercentSign.PageInfo = pageInfo;
			DashboardFilterFormatBlankWhenZero.PageInfo = pageInfo;
			DashboardFilterFormatShowNegativeSymbol.PageInfo = pageInfo;
			DashboardFilterFormatShowParenthesis.PageInfo = pageInfo;
			DashboardFilterFormatUseNegativeColor.PageInfo = pageInfo;

			DashboardFilterTileSettingsDefaultValueCtrl.PageInfo = pageInfo;
			DashboardFilterSettingsReportCBTemplate.PageInfo = pageInfo;
			DashboardFilterMenuReportCBTemplate.PageInfo = pageInfo;
			DashboardFilterPromptingCB.PageInfo = pageInfo;
			DashboardFilterInteractiveCB.PageInfo = pageInfo;

			DashboardReportSettingsAllowSearchCB.PageInfo = pageInfo;
			DashboardReportSettingsAllowScrollCB.PageInfo = pageInfo;
			DashboardReportTileSettingsReload.PageInfo = pageInfo;
			DashboardReportSettingsRefreshOnChangeCB.PageInfo = pageInfo;
			DashboardReportSettingsAutoRefreshCB.PageInfo = pageInfo;
			DashboardReportTileSelectedReportCtrl.PageInfo = pageInfo;

			DashboardEVTileSettingsToggleCB.PageInfo = pageInfo;
			DashboardExpressViewTileSuppressDetailCB.PageInfo = pageInfo;
			DashboardVizTileSuppressDetailCB.PageInfo = pageInfo;
			DashboardVizAdvancedLimitValuesCB.PageInfo = pageInfo;
			DashboardVizValueAxisMin.PageInfo = pageInfo;
			DashboardVizValueAxisMax.PageInfo = pageInfo;
			DashboardVizAdvancedExcludeValuesCB.PageInfo = pageInfo;
			DashboardVizExcludeLessThan.PageInfo = pageInfo;
			DashboardVizExcludeGreaterThan.PageInfo = pageInfo;
			DashboardVizScrollCheckbox.PageInfo = pageInfo;
			// Option values are enum numbers written by ToString("d"), so the client receives the
			// numeric sorting type and direction rather than their names.
			VizTileSortDataBySelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("DashboardVizSortByOptionNone", false).Html, ExpressViewDataSortingType.NoSorting.ToString("d")));
			VizTileSortDataBySelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("ChartWizardSortByOptionDataLabels", false).Html, ExpressViewDataSortingType.SortByLabels.ToString("d")));
			VizTileSortDataBySelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("ChartWizardSortByOptionDataValues", false).Html, ExpressViewDataSortingType.SortByValues.ToString("d")));
			VizTileSortDataByDirectionSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("ChartWizardSortDirectionOptionAscending", false).Html, ExpressViewDataSortingDirection.Ascending.ToString("d")));
			VizTileSortDataByDirectionSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("ChartWizardSortDirectionOptionDescending", false).Html, ExpressViewDataSortingDirection.Descending.ToString("d")));
			DashboardVizTitleFontColor.PageInfo = pageInfo;
			DashboardVizTitleFontSize.PageInfo = pageInfo;
			DashboardVizSubtitleFontColor.PageInfo = pageInfo;
			DashboardVizSubtitleFontSize.PageInfo = pageInfo;
			DashboardVizLabelsFontColor.PageInfo = pageInfo;
			DashboardVizLabelsFontSize.PageInfo = pageInfo;

			// Only PageInfo is set here; both menus receive their items in Page_Load.
			ExecuteCellEditPopupMenu.PageInfo = pageInfo;
			DashVizChartTypePopupMenu.PageInfo = pageInfo;
		}

		/// <summary>
		/// Registers the fixed list of client scripts the designer needs, then adds script
		/// resources per widget type.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e) {
			UIUtilities.RegisterJavascriptResource(this, new string[] {
				"RightPaneCtrl", "RightPane", "DashboardPopupMenuCtrl", "ExpressViewDesignCtrl", "ExpressViewReportCanvasController",
				"ExpressView", "ExpressViewReportRenderer", "ExpressViewVizCanvasController", "ExpressViewSearchController", "ExportSelectCtrl",
				"DashboardExpressViewVizMenuCtrl", "DashboardBordersCtrl", "DashboardUpdateCtrl", "ExpressViewExportSettingsController", "DashboardDesignCtrl",
				"DashboardDataDragHandler", "DashboardCanvasController", "DashboardDesignPaneController", "DashboardTileContentController", "DashboardReport",
				"CompositeReport", "ChainedExecute", "DashboardSettingsMenu", "DashboardReportInfoController", "ReportNameCtrl",
				"ReportDescriptionCtrl", "DashboardSelectedTileRightPaneCtrl", "DashboardTileEditRightPaneHelper", "DashboardTileMenu", "SimpleReport",
				"ReportFiltersEditCtrl", "DashboardTileEditAdvancedMenu", "DashboardTileEditStyleMenu", "DashboardTileEditContentMenu", "DashboardFiltersMenu",
				"AccordionCtrl", "HtmlViewer", "ParameterValuesCtrl", "FilterValuesCtrl", "AccordionCtrl",
				"DashboardTileContent", "DashboardTileContentExpressView", "DashboardTileContentAdvancedReport", "DashboardTileContentEmpty", "DashboardTileContentFilter",
				"DashboardTileContentImage", "DashboardTileContentText", "DashboardTileContentUrl", "DashboardTileContentVisualization", "DashboardFormatMenu",
				"DropZone", "FilterWidgets", "SliderCtrl", "DashboardTilePagingCtrl", "DashboardParametersMenu",
				"ExpressViewVizTypeTabController", "ExpressViewVizDataTabController", "ExpressViewVizAppearanceTabController", "ExpressViewTransactionManager", "DashboardTileContentExpressViewPaneController",
				"DataFieldsCtrl", "VizValidator", "FileViewer", "FloatingButtonGroup", "ColorPaletteCtrl",
				"ColorList", "StyleCtrl", "ExpressViewSelectedStyleMenuCtrl", "FontDropDownCtrl", "ExpressViewRightClickHandler",
				"DashboardFormulaDialogCtrl", "DashboardNewTileMenu", "DashboardVisualizationRightClickHandler", "DashboardUndoCtrl"
			}, false);

			// Each widget type decides from the current PageInfo whether it is allowed; only
			// allowed types get their script registered.
			foreach (string widgetName in WidgetFactory.WidgetNames) {
				if (WidgetFactory.GetInstance(widgetName).IsWidgetTypeAllowed(PageInfo)) {
					UIUtilities.RegisterWidgetJavascriptResource(this, widgetName, PageInfo);
				}
			}

			UIExtentions.AddHelpKey(this, "tabDashboard");

			// Values are the fixed category names General, Number, Date and Text; only the labels
			// are localized.
			DashboardFilterFormatDataFormatTypeSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("DataFormatCategorySelectGeneral",  false).Html, "General"));
			DashboardFilterFormatDataFormatTypeSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("DataFormatCategorySelectNumber",   false).Html, "Number"));
			DashboardFilterFormatDataFormatTypeSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("DataFormatCategorySelectDate",     false).Html, "Date"));
			DashboardFilterFormatDataFormatTypeSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("DataFormatCategorySelectText",     false).Html, "Text"));

			// Each option value is the integer of an ExpressViewAggregation member written as a
			// string, and AggTypeNone maps to Unassigned. The same seven options are built again
			// for scatter X and scatter Y, so a change to one list has to be repeated in the other
			// two.
			DashVizDataObjectAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeSum",           false).Html, ((int) ExpressViewAggregation.Sum          ).ToString()));
			DashVizDataObjectAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeAvg",           false).Html, ((int) ExpressViewAggregation.Avg          ).ToString()));
			DashVizDataObjectAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeCount",         false).Html, ((int) ExpressViewAggregation.Count        ).ToString()));
			DashVizDataObjectAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeDistinctCount", false).Html, ((int) ExpressViewAggregation.CountDistinct).ToString()));
			DashVizDataObjectAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeMin",           false).Html, ((int) ExpressViewAggregation.Min          ).ToString()));
			DashVizDataObjectAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeMax",           false).Html, ((int) ExpressViewAggregation.Max          ).ToString()));
			DashVizDataObjectAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeNone",          false).Html, ((int) ExpressViewAggregation.Unassigned   ).ToString()));

			// Scatter X
			DashVizScatterXAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeSum",           false).Html, ((int) ExpressViewAggregation.Sum          ).ToString()));
			DashVizScatterXAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeAvg",           false).Html, ((int) ExpressViewAggregation.Avg          ).ToString()));
			DashVizScatterXAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeCount",         false).Html, ((int) ExpressViewAggregation.Count        ).ToString()));
			DashVizScatterXAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeDistinctCount", false).Html, ((int) ExpressViewAggregation.CountDistinct).ToString()));
			DashVizScatterXAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeMin",           false).Html, ((int) ExpressViewAggregation.Min          ).ToString()));
			DashVizScatterXAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeMax",           false).Html, ((int) ExpressViewAggregation.Max          ).ToString()));
			DashVizScatterXAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeNone",          false).Html, ((int) ExpressViewAggregation.Unassigned   ).ToString()));

			// Scatter Y
			DashVizScatterYAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeSum",           false).Html, ((int) ExpressViewAggregation.Sum          ).ToString()));
			DashVizScatterYAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeAvg",           false).Html, ((int) ExpressViewAggregation.Avg          ).ToString()));
			DashVizScatterYAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeCount",         false).Html, ((int) ExpressViewAggregation.Count        ).ToString()));
			DashVizScatterYAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeDistinctCount", false).Html, ((int) ExpressViewAggregation.CountDistinct).ToString()));
			DashVizScatterYAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeMin",           false).Html, ((int) ExpressViewAggregation.Min          ).ToString()));
			DashVizScatterYAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeMax",           false).Html, ((int) ExpressViewAggregation.Max          ).ToString()));
			DashVizScatterYAggSelect.Items.Add(new WebControls.ListItem(PageInfo.LanguageDict.GetInfo("AggTypeNone",          false).Html, ((int) ExpressViewAggregation.Unassigned   ).ToString()));
			// Added to Controls with the fixed ID "wrDashboardTitleMenu" so it can be found by
			// that id; no items are added to it in this method.
			PopupMenuCtrl titleMenu = new PopupMenuCtrl();
			Controls.Add(titleMenu);
			titleMenu.PageInfo = PageInfo;

			titleMenu.ID       = "wrDashboardTitleMenu";
			titleMenu.MenuType = PopupMenuType.Slim;

			// Viz and express view
			DashboardReportTileSelectedReportCtrl.IncludeChainedReports = false;
			DashboardReportTileSelectedReportCtrl.IncludeDashboardReports = false;
			DashboardReportTileSelectedReportCtrl.ReportFoldersDisabled = true;
			DashboardReportTileSelectedReportCtrl.LoadData("", null);

			// One loader serves every control loaded in the two menu blocks below.
			ControlLoader loader = new ControlLoader(PageInfo);
			{
				// Pattern for each submenu: a top-level item with a Custom submenu type, then a
				// child item hosting a loaded control, with KeepOpen so the menu stays open while
				// the user works in the control and NoHoverEffect so it is not highlighted like a
				// plain item.
				PopupMenuItem chartTypeItem = new PopupMenuItem("ChartEditMenuChangeType", "changecharttype");
				chartTypeItem.SubMenuType = PopupMenuType.Custom;
				DashVizChartTypePopupMenu.AddItem(chartTypeItem, null);
				ChartTypeChooserCtrl ctrl = (ChartTypeChooserCtrl)loader.LoadControl("ChartTypeChooserCtrl");
				ctrl.PageInfo = PageInfo;
				ctrl.ID = "DashVizChartTypeChooserCtrl";
				ctrl.CssClass = "wrChartTypeChooserContextMenuItem";
				PopupMenuItem chartTypeCtrlItem = new PopupMenuItem(ctrl, "charttypes", true);
				chartTypeCtrlItem.NoHoverEffect = true;
				chartTypeCtrlItem.KeepOpen = true;
				DashVizChartTypePopupMenu.AddItem(chartTypeCtrlItem, chartTypeItem);

				PopupMenuItem themeItem = new PopupMenuItem("ChartEditMenuTheme", "theme");
				themeItem.SubMenuType = PopupMenuType.Custom;
				themeItem.CssClass = "wrPopupMenu_Custom";
				DashVizChartTypePopupMenu.AddItem(themeItem, null);
				ColorThemeChooserCtrl colorCtrl = (ColorThemeChooserCtrl)loader.LoadControl("ColorThemeChooserCtrl");
				colorCtrl.PageInfo = PageInfo;
				colorCtrl.ThemeType = ReportTheme.ReportThemeType.Dashboard;
				colorCtrl.LayoutType = ColorChoserLayoutType.Compact;
				colorCtrl.IncludeCustomColors = true;
				// "-2" matches the default entry added to ColorThemeSelect in Initialize.
				colorCtrl.Value = "-2";
				PopupMenuItem themeCtrlItem = new PopupMenuItem(colorCtrl, "chartcolors", true);
				themeCtrlItem.NoHoverEffect = true;
				themeCtrlItem.KeepOpen = true;
				DashVizChartTypePopupMenu.AddItem(themeCtrlItem, themeItem);

				// Three leaf items under the legend item choose no legend, right or bottom, with
				// the command keys legendno, legendright and legendbottom.
				PopupMenuItem legendItem = new PopupMenuItem("ChartEditMenuLegendLocation", "legend");
				DashVizChartTypePopupMenu.AddItem(legendItem, null);
				DashVizChartTypePopupMenu.AddItem(new PopupMenuItem("ChartWizardLegendNoLbl", "legendno", null, false, true), legendItem);
				DashVizChartTypePopupMenu.AddItem(new PopupMenuItem("ChartWizardLegendRightLbl", "legendright", null, false, true), legendItem);
				DashVizChartTypePopupMenu.AddItem(new PopupMenuItem("ChartWizardLegendBottomLbl", "legendbottom", null, false, true), legendItem);

				PopupMenuItem sortItem = new PopupMenuItem("ChartEditMenuSortBy", "sortby");
				sortItem.CssClass = "wrPopupMenu_Custom";
				sortItem.SubMenuType = PopupMenuType.Custom;
				DashVizChartTypePopupMenu.AddItem(sortItem, null);

				// The sort control is wrapped in a div carrying the wrSortByItemContainer class
				// before being hosted in the menu item.
				HtmlGenericControl sortControlContainer = new HtmlGenericControl("div");
				sortControlContainer.Attributes["class"] = "wrSortByItemContainer";
				SortTypeSelectCtrl sortCtrl = (SortTypeSelectCtrl)loader.LoadControl("SortTypeSelectCtrl");
				sortControlContainer.Controls.Add(sortCtrl);
				PopupMenuItem sortingCtrlItem = new PopupMenuItem(sortControlContainer, "sortByItem", true);
				sortingCtrlItem.NoHoverEffect = true;
				sortingCtrlItem.KeepOpen = true;
				DashVizChartTypePopupMenu.AddItem(sortingCtrlItem, sortItem);

				// Top-level item with no submenu; its command key is flipdata.
				DashVizChartTypePopupMenu.AddItem(new PopupMenuItem("ChartEditMenuFlipData", "flipdata"), null);
			}
			{
				// Context: StyleCtrl
				loader.LoadControl("StyleCtrl");
				// The control is read back through loader.UserControl after LoadControl, the same
				// way NewReportCallback reaches its loaded control.
				StyleCtrl styleCtrl = (StyleCtrl) loader.UserControl;
				styleCtrl.PageInfo = PageInfo;
				ExecuteCellEditPopupMenu.AddItem(new PopupMenuItem(styleCtrl, "style", true, true), null);
			}
		}

		#region Ajax Methods
		/// <summary>
		/// create new dashboard report
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static ResponseContent NewReportCallback() {
			// Each callback starts from the PageInfo kept in the session and times its body with a
			// PerfLog disposed by using.
			PageInfo pageInfo = SessionVar.GetPageInfo();

			using (PerfLog p = new PerfLog("DashboardDesignCtrl.NewReportCallback", pageInfo)) {

				// Loads a fresh designer control, initializes it and renders it as a new tab
				// labelled with the NewDashboardReportTab text and the dashboard tab image.
				ControlLoader control = new ControlLoader(pageInfo);
				control.LoadControl("DashboardDesignCtrl");
				DashboardDesignCtrl dashboardDesignControl = (DashboardDesignCtrl)control.UserControl;
				dashboardDesignControl.Initialize(pageInfo);

				return control.Render("NewDashboardReportTab", "TabDashboardSelected.png");
			}
		}

		/// <summary>
		/// Get all fields on given entities
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static DashboardFieldsAndJoins GetFilterFieldsAndJoins(List<string> entitiesToFetch, List<string> reportNames, bool returnJoins) {
			// entitiesToFetch must not be null; an empty list means every entity in the setup
			// data. Joins are copied only when returnJoins is true.
			PageInfo pageInfo = SessionVar.GetPageInfo();
			using (PerfLog p = new PerfLog("DashboardDesignCtrl.GetFilterFieldsAndJoins", pageInfo)) {
				DashboardFieldsAndJoins dataReturn = new DashboardFieldsAndJoins();
				if (returnJoins) {
					dataReturn.Joins = pageInfo.SetupData.Joins;
				}

				if (entitiesToFetch.Count == 0) {
					entitiesToFetch = pageInfo.SetupData.Entities.Select(e => e.Name).ToList();
				}

				dataReturn.DataFields = new List<DashboardDataField>();
				// make sure all the entities are loaded
				foreach (string entityName in entitiesToFetch) {
					try {
						Entity entity = pageInfo.SetupData.Entities.GetEntity(entityName, false, true);
						if (entity == null) {
							foreach (string reportName in reportNames) {
								// load any reports of tiles that aren't loaded
								pageInfo.ReportObjectFactory.LoadFromRepository(reportName);
							}

							entity = pageInfo.SetupData.Entities.GetEntity(entityName, false, true);
							if (entity == null) {
								throw new Exception("Report entity not found: " + entityName);
							}
						}
						// Visible columns are kept unless their metadata marks them as not
						// filterable or filterable only by qualification; columns without any
						// metadata are kept. IsCustomColumn is true only when the metadata source
						// is Calculated.
						foreach (EntityColumn column in entity.VisibleColumns) {
							EntityColumnMetadata ecm = pageInfo.Report.AllEntities.GetColumnMetaData(column.FullName, false);
							if (ecm != null && (ecm.IsFilterable == FilterableType.False || ecm.IsFilterable == FilterableType.HasQualificationOnly)) {
								continue;
							}
							DashboardDataField df = new DashboardDataField();
							df.FieldName	= column.Name;
							df.EntityName	= entity.Name;
							df.EntityId		= entity.Id;
							df.DataType		= column.FormatDataType;
							df.IsCustomColumn = ecm != null && ecm.ColumnSource == EntityColumnSource.Calculated;
							dataReturn.DataFields.Add(df);
						}
					} catch (Exception e) {
						// An entity with no metadata columns is logged and skipped, and a database
						// connect failure is skipped without logging. Any other error, including
						// the not-found exception above, ends the whole call.
						if (e is WrNoMetadataColumnsDefinedException) {
							logger.ErrorFormat("There are no metadata columns defined on Entity \"{0}\", " + 
								"so its fields cannot be accessed from the DataFields control.  Please add metadata for all columns in the data object.", entityName);
							continue;
						} else if ( e is WrDbConnectException) {
							continue;
						}
						throw e;
					}
				}

				return dataReturn;
			}
		}

		/// <summary>
		/// Save the dashboard report sent by the client
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static SaveDashboardReportResponse SaveCallback(ClientDashboardReport clientReport) {
			// Saving is delegated to DashboardDesign.SaveCallbackProcess with the session
			// PageInfo.
			PageInfo pageInfo = SessionVar.GetPageInfo();
			using (PerfLog p = new PerfLog("DashboardDesignCtrl.SaveCallback", pageInfo)) {
				return WebReports.UI.Callbacks.DashboardDesign.SaveCallbackProcess(pageInfo, clientReport);
			}
		}

		/// <summary>
		/// Load the report tab.
		/// Fetch report result data for client.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static ResponseContent LoadExecuteCallback(string savedReportName, ClientDashboardReport report, bool isApi, string udfData, bool designerReadOnlyMode, string exportType) {
			// With a saved report name, the report comes from the repository and a missing one
			// raises ReportNotFoundMsg; without a name, the client's copy is saved through
			// report.Save and then validated.
			PageInfo pageInfo = SessionVar.GetPageInfo();

			ReportObject sourceReport;
			if (!String.IsNullOrEmpty(savedReportName)) {
				// if report is specified, get it from repository
				sourceReport = pageInfo.ReportObjectFactory.LoadFromRepository(savedReportName, true, udfData);
				if(sourceReport == null) {
					throw new WrUserMessage("ReportNotFoundMsg", savedReportName);
				}
			} else {
				// otherwise save and validate the report being edited
				sourceReport = report.Save(pageInfo);
				sourceReport.Validate();
			}
			
			// Only dashboard reports are stopped by validation errors here; other report types
			// continue.
			if (sourceReport is DashboardReport && sourceReport.ValidationErrors.Count > 0) {
				throw new WrUserMessage("ReportErrorsExecuteMsg");
			}

			using (PerfLog p = new PerfLog("DashboardDesignCtrl.LoadExecuteCallback", pageInfo)) {
				ControlLoader control = new ControlLoader(pageInfo);

				// The edit permission check comes before the audit entry, so a denied request is
				// not recorded as a design action.
				if (!sourceReport.IsEditAllowed) {
					throw new WrUserMessage("ReportAccessDeniedMsg");
				}

				Utilities.SystemAuditMgr(pageInfo, AuditTransactionType.DesignReport);

				// as yields null when the loaded report is not a DashboardReport, and that null is
				// passed on to DesignLoadCallbackData.
				DashboardReport cloneReport = sourceReport as DashboardReport;
				BaseDesignCtrl designCtrl   = (BaseDesignCtrl)control.LoadControl("DashboardDesignCtrl");
				designCtrl.Initialize(pageInfo);
				// IsApi and ReadOnlyMode are set after Initialize; the cast on the next line is
				// needed because ReadOnlyMode on this class hides the base property.
				designCtrl.IsApi = isApi;
				((DashboardDesignCtrl)designCtrl).ReadOnlyMode = designerReadOnlyMode;

				ResponseContent result;
				// Control markup is rendered only for HTML export; for other export types an empty
				// ResponseContent carries just the data and tab information.
				if (Utilities.GetExportType(exportType) == wrExportType.HTML) {
					result = control.Render();
				} else {
					result = new ResponseContent();
				}

				// Built from the PageInfo, the dashboard (possibly null) and udfData; it becomes
				// result.Data whatever the export type.
				DesignLoadCallbackData initialState = new DesignLoadCallbackData(pageInfo, cloneReport, udfData);

				result.Data = initialState;
				// exportType is lowered first, so "PDF" becomes "pdf" and selects
				// TabPDFSelected.png; a type outside these five leaves ImageName unset.
				switch (exportType.ToLower()) {
					case "html":
						result.ImageName			= "TabInteractiveSelected.png";
						break;
					case "pdf":
						result.ImageName			= "TabPDFSelected.png";
						break;
					case "excel":
						result.ImageName			= "TabExcelSelected.png";
						break;
					case "rtf":
						result.ImageName			= "TabRTFSelected.png";
						break;
					case "csv":
						result.ImageName			= "TabCSVSelected.png";
						break;
				}
				// Tab text is the report's BaseName, or the localized new-dashboard text when
				// BaseName is empty, converted to HTML; the tooltip shows the full Name.
				string tabName = String.IsNullOrEmpty(sourceReport.BaseName) ? pageInfo.LanguageDict.GetInfo("NewDashboardReportTab", false).Html : sourceReport.BaseName;
				result.LanguageData.Html    = UIUtilities.ConvertTextToHtml(tabName);
				result.LanguageData.Tooltip = sourceReport.Name;

				return result;
			}
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static string GetChunks(string executionId, int startIndex, int endIndex) {
			// executionId must be a GUID string or the Guid constructor throws. A remote execution
			// is asked for its own JSON for the index range first; a null, empty or whitespace
			// answer, or any other execution type, falls back to JsonExporter with the same range.
			PageInfo pageInfo = SessionVar.GetPageInfo();
			using (PerfLog p = new PerfLog("DashboardDesignCtrl.GetChunks", pageInfo)) {
				IExecution execution = ExecutionManager.GetExecution(pageInfo, new Guid(executionId));
				if (execution is ActiveRemoteExecution) {
					string json = ((ActiveRemoteExecution) execution).GetJsonChunks(startIndex, endIndex);
					if (!String.IsNullOrWhiteSpace(json)) return json;
				}

				return JsonExporter.GetJson(pageInfo, execution, startIndex, endIndex);
			}
		}

		/// <summary>
		/// Load prompting filters for the report in a dashboard tile
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static List<ClientFilterValue> LoadReportPromptingFilters(string reportName, string udfData) {
			// Returns an empty list for a blank name, a name that does not load as a Report, or a
			// report the user may not execute.
			PageInfo pageInfo = SessionVar.GetPageInfo();
			using (PerfLog p = new PerfLog("DashboardDesignCtrl.LoadReportPromptingFilters", pageInfo)) {
				List<ClientFilterValue> filters = new List<ClientFilterValue>();
				if (!String.IsNullOrWhiteSpace(reportName)) {
					Report report = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, udfData) as Report;
					if (report != null && report.IsExecuteAllowed) {
						// Builds the execution filters, then keeps only the prompting ones,
						// mapping each to a ClientFilterValue whose values are read as strings.
						report.CreateExecFilters(false);
						foreach (Filter filter in report.ExecFilters) {
							if (filter.Prompt) {
								ClientFilterValue filterValue = new ClientFilterValue();
								filterValue.Name = filter.FilterText;
								filterValue.Description = filter.FilterText;
								filterValue.Values = filter.ValueArray(DataValue.ValueType.String);
								filterValue.Operator = ClientHelper.FilterOperatorToString(filter.Operator);
								// The column is used only for non-formula filters, because both
								// DataType and IsCompare check IsFormula first.
								EntityColumn column = report.Entities.EntityColumns.GetColumn(filter.FilterText);
								filterValue.DataType = filter.IsFormula ? filter.GetFormulaDataType() : column.FormatDataType;
								filterValue.IsCompare = !filter.IsFormula && !String.IsNullOrEmpty(column.FilterCompareColumnName);
								filterValue.IsFormula = filter.IsFormula;
								// Position of the filter within ExecFilters, so the client can
								// refer back to the same filter.
								filterValue.ReportFilterIndex = report.ExecFilters.IndexOf(filter);
								filterValue.CanTranslateFormulaToSql = filter.CanTranslateFormulaToSql();
								// A Default window defers to the setup-wide default, and operators
								// stay editable unless the resolved window is Global. For example,
								// Default on the report with Global in setup gives
								// CanModifyOperator false.
								wrFilterExecutionWindow execWindow = report.FilterExecutionWindow;
								if (execWindow == wrFilterExecutionWindow.Default) {
									execWindow = pageInfo.SetupData.General.DefaultFilterExecutionWindow;
								}
								filterValue.CanModifyOperator = execWindow != wrFilterExecutionWindow.Global;
								filterValue.SetHasReportLevelParameter(pageInfo, filter.FilterText);
								filters.Add(filterValue);
							}
						}
					}
				}

				return filters;
			}
		}

		/// <summary>
		/// Load prompting parameters for the report in a dashboard tile
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static List<ClientParameterValue> LoadReportPromptingParameters(string reportName, string udfData, ClientJsApiExecuteReportParameterList jsApiParameters = null) {
			// JS API parameters are added before the report is loaded, so they are in place when
			// the execution parameters are created.
			PageInfo pageInfo = SessionVar.GetPageInfo();
			using (PerfLog p = new PerfLog("DashboardDesignCtrl.LoadReportPromptingParameters", pageInfo)) {
				if (jsApiParameters != null) {
					jsApiParameters.TryAddJsApiParameters(pageInfo);
				}

				// Same empty-list cases as LoadReportPromptingFilters; prompting parameters are
				// returned in SortedList order.
				List<ClientParameterValue> parameters = new List<ClientParameterValue>();
				if (!String.IsNullOrWhiteSpace(reportName)) {
					Report report = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, udfData) as Report;

					if (report != null && report.IsExecuteAllowed) {
						report.CreateExecParameters();
						foreach (Parameter parm in report.ExecParameters.SortedList) {
							if (parm.Prompt) {
								ClientParameterValue parameter = new ClientParameterValue(parm);
								parameters.Add(parameter);
							}
						}
					}
				}

				return parameters;
			}
		}

		/// <summary>
		/// fetches the design layout and communicates it to the client
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static DesignLoadCallbackData LoadClientReportObj(string reportName, bool isApi, string udfData, bool designerReadOnlyMode, string includeDetailRowsInExpressViewString = nameof(wrTrueFalseDefault.Default)) {
			// The last argument defaults to the name of wrTrueFalseDefault.Default.
			PageInfo pageInfo = SessionVar.GetPageInfo();

			// normalize the casing before parsing the enum value
			includeDetailRowsInExpressViewString = includeDetailRowsInExpressViewString.Substring(0,1).ToUpper() + includeDetailRowsInExpressViewString.Substring(1).ToLower();
			// Because of the casing step, "TRUE" or "true" parses as True and "default" as
			// Default. An empty string throws from Substring, and a name not in the enum throws
			// from Enum.Parse.
			wrTrueFalseDefault includeDetailRowsInExpressView = (wrTrueFalseDefault) Enum.Parse(typeof(wrTrueFalseDefault), includeDetailRowsInExpressViewString);
			using (PerfLog p = new PerfLog("DashboardDesignCtrl.LoadClientReportObj", pageInfo)) {
				ControlLoader control = new ControlLoader(pageInfo);
				// A missing report raises ReportNotFoundMsg before any audit entry is written.
				ReportObject report = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, true, udfData);
				if (report == null) {
					throw new WrUserMessage("ReportNotFoundMsg", reportName);
				}

				Utilities.SystemAuditMgr(pageInfo, AuditTransactionType.DesignReport);

				DesignLoadCallbackData result;
				// Dashboard, chained and ExpressView reports each get a callback object carrying
				// the client form of the report, with any validation errors attached before
				// returning.
				if (report.ReportType == wrReportType.Dashboard) {
					DashboardReport dashboardReport = report as DashboardReport;
					result = new DesignLoadCallbackData(pageInfo, dashboardReport, udfData);
					if (report.ValidationErrors.Count > 0) {
						AddValidationErrorsToCallbackData(pageInfo, result);
					}

					return result;
				} else if (report.ReportType == wrReportType.Chained) {
					ChainedReport chainedReport = report as ChainedReport;
					result = new DesignLoadCallbackData(pageInfo, chainedReport, udfData);
					if (report.ValidationErrors.Count > 0) {
						AddValidationErrorsToCallbackData(pageInfo, result);
					}

					return result;
				} else if (report.ReportType == wrReportType.ExpressView) {
					Api.ExpressView.ExpressView expressView = report as Api.ExpressView.ExpressView;

					// if new param specified, override, else leave as report setting
					if (includeDetailRowsInExpressView != wrTrueFalseDefault.Default) {
						expressView.IncludeDetailRows = includeDetailRowsInExpressView == wrTrueFalseDefault.True;
					}

					// After the result is built, the client ExpressView's export settings are set
					// to the Select100PercentRows no-data mode, whatever the report had.
					result = new DesignLoadCallbackData(pageInfo, expressView, udfData);
					((ClientExpressView) result.report).ExportSettings.NoDataQualifiedMode = Api.Reports.Report.ReportNoDataRenderType.Select100PercentRows.ToString();
					if (report.ValidationErrors.Count > 0) {
						AddValidationErrorsToCallbackData(pageInfo, result);
					}

					return result;
				}

				// Other report types get a callback object without a report; simple reports first
				// have their section breaks validated, before the validation error count is read.
				if (report.ReportType == wrReportType.Simple) {
					((Report) report).Sections.ValidateSectionBreaks();
				}

				result = new DesignLoadCallbackData(pageInfo, udfData);
				if (report.ValidationErrors.Count > 0) {
					AddValidationErrorsToCallbackData(pageInfo, result);
				}

				return result;
			}
		}
		#endregion

		/// <summary>
		/// Builds an item whose label key is tagName + "OutputLbl" and whose command key is tagName
		/// lowered, e.g. "Pdf" gives PdfOutputLbl and pdf.
		/// </summary>
		private PopupMenuItem CreateMenuItem(string tagName, string tooltip) {
			return new PopupMenuItem(tagName + "OutputLbl", tagName.ToLower());
		}

		#region Advanced Dashboard UI
		protected HtmlGenericControl DashboardTopBar;
		
		/// <summary>
		/// Export type menu; its only setup in this class is the PageInfo assignment in Initialize.
		/// </summary>
		protected ExportSelectCtrl wrDashboardExportTypeMenu;
		protected HtmlButton DashboardRefreshButton;
		protected HtmlButton DashboardUndoButton;
		protected HtmlButton DashboardRedoButton;
		protected HtmlButton DashboardExportButton;
		protected HtmlButton DashboardRunButton;
		protected HtmlImage DashboardRunButtonIcon;
		protected HtmlGenericControl DashboardRunButtonText;

		protected HtmlImage DashboardHourGlass;

		// Middle
		protected HtmlGenericControl DesignPaneContainer;

		// Tutorial
		protected HtmlGenericControl DashboardCanvasTutorialMsg;

		#region Export Select Controls
		// export type change menu
		protected PopupMenuCtrl ReExportSelectCtrl;
		protected SearchableDropDownCtrl DashboardFilterTileFilterFieldSearchDD;
		protected SearchableDropDownCtrl DashboardReportListDropDown;
		protected HtmlImage DashboardReportItemSearchUpBtn;
		protected HtmlImage DashboardReportItemSearchDownBtn;
		protected HtmlImage DashboardReportItemPageHomeBtn;
		protected HtmlImage DashboardReportItemPageUpBtn;
		protected HtmlImage DashboardReportItemPageDownBtn;
		protected HtmlImage DashboardReportItemPageEndBtn;

		#endregion

		/// <summary>
		/// Takes PageInfo through its own Initialize call rather than a property assignment.
		/// </summary>
		protected ExpressViewVizMenuCtrl DashboardExpressViewVizMenuCtrl;

		#region Hidden Containers for Tiles
		#region Express View Tile
		protected HtmlGenericControl DashboardExpressViewTile;

		protected HtmlGenericControl ExpressViewCanvas;
		protected HtmlInputText ExpressViewSearchInput;
		#endregion
		#region Visualization Tile
		protected HtmlGenericControl DashboardVizTile;
		#endregion
		#region Embedded Report Tile
		// embedded report
		protected HtmlGenericControl EmbeddedReportErrorContainer;
		protected HtmlGenericControl EmbeddedReportErrorMsg;
		#endregion

		#endregion
		#region Right Pane
		#region in the right click menu
		// global level no tile context
		#region Combobox Templates
		protected CustomCheckboxCtrl DashboardParameterMenuReportCBTemplate;
		/// <summary>
		/// Parameter value editor for the parameters menu; receives PageInfo in Initialize.
		/// </summary>
		protected ReportFiltersEditCtrl	DashboardMenuParameterValueEdit;
		#endregion

		// Dash Format menu
		#region Page Fit menu controls
		protected CustomCheckboxCtrl DashboardFormatFitAllCB;
		/// <summary>
		/// Canvas fit option, grouped in Initialize with DashboardFormatFitAllCB and
		/// DashboardFormatFitNoneCB under one DashboardCanvasFormatFit id.
		/// </summary>
		protected CustomCheckboxCtrl DashboardFormatFitWidthCB;
		protected CustomCheckboxCtrl DashboardFormatFitNoneCB;
		#endregion
		#region Canvas Size menu controls
		/// <summary>
		/// Canvas size editors; both receive PageInfo in Initialize.
		/// </summary>
		protected NumericEditCtrl DashboardCanvasHeightEdit;
		protected NumericEditCtrl DashboardCanvasWidthEdit;
		#endregion
		protected CustomCheckboxCtrl DashboardCanvasReflowCB;
		protected CustomCheckboxCtrl DashboardFormatSnapToGridCB;
		#region default background
		protected ModernColorChooser DashboardFormatCanvasBackgroundColorPicker;
		#endregion
		protected CustomCheckboxCtrl DashboardTileFormatDefaultTileBackgroundCB;
		protected ModernColorChooser DashboardFormatCanvasDefaultTileBackgroundColorPicker;
		protected ModernColorChooser DashboardFormatCanvasDefaultTileTitleBackgroundColorPicker;
		protected CustomCheckboxCtrl DashboardTileFormatDefaultTileShadowCB;
		protected CustomCheckboxCtrl DashboardFormatDefaultTileBordersShowBorder;
		/// <summary>
		/// Default tile border settings on the canvas format menu; set up through its own
		/// Initialize call.
		/// </summary>
		protected DashboardBordersCtrl DashboardCanvasMenuBordersCtrl;
		#endregion

		// dash New Tile Menu
		#region Filter Tile Buttons
		protected HtmlButton DashboardFilterMenuAddBtn;

		#endregion

		// dash Filters Menu
		#region Filter Tile Buttons
		protected CustomCheckboxCtrl DashboardFilterMenuReportCBTemplate;

		/// <summary>
		/// Filter editor for the filters menu items; receives PageInfo in Initialize like the
		/// popover editor below.
		/// </summary>
		protected ReportFiltersEditCtrl DashboardFiltersMenuItemEditCtrl;
		protected SearchableDropDownCtrl DashboardFilterFieldNameSearchDD;
		#endregion

		#region Filters Popover Edit
		protected ReportFiltersEditCtrl DashboardFiltersMenuPopoverEditCtrl;
		protected CustomCheckboxCtrl DashboardFilterPromptingCB;
		protected CustomCheckboxCtrl DashboardFilterInteractiveCB;
		protected HtmlButton DashboardFilterPopoverDeleteButton;
		protected HtmlButton DashboardFilterPopoverDoneButton;
		#endregion

		// dash Parameters Menu
		#region Parameters Popover Edit
		protected ReportFiltersEditCtrl	DashboardParameterMenuPopoverEditCtrl;
		/// <summary>
		/// Parameter popover checkboxes for default value, prompting and interactive; each receives
		/// PageInfo in Initialize.
		/// </summary>
		protected CustomCheckboxCtrl	DashboardParameterItemPopoverDefaultValueCB;
		protected CustomCheckboxCtrl	DashboardParameterItemPopoverPromptingCB;
		protected CustomCheckboxCtrl	DashboardParameterItemPopoverInteractiveCB;
		protected HtmlButton			DashboardParameterPopoverCloseButton;
		#endregion
		#endregion
		#region client selected tile menu in right pane

		// dash Tile format menu
		#region Title Format Controls
		protected HtmlImage DashboardTileFormatShowTitleInOutput;
		protected FontDropDownCtrl DashboardTileFormatTitleFontFamilyDD;
		protected ModernColorChooser DashboardTileFormatTitleColor;
		protected NumericEditCtrl DashboardTileFormatTitleFontSizeCtrl;
		#endregion
		#region Tile Fit menu controls
		/// <summary>
		/// Tile fit options sharing the DashboardTileFormatFit group built in Initialize.
		/// </summary>
		protected CustomCheckboxCtrl DashboardTileFitAllCheckbox;
		protected CustomCheckboxCtrl DashboardTileFitWidthCheckbox;
		protected CustomCheckboxCtrl DashboardTileFitNoneCheckbox;
		#endregion
		#region Additional Format menu controls
		#region Embedded Report
		protected CustomCheckboxCtrl DashboardTileFormatTileBackgroundCB;
		protected ModernColorChooser DashboardTileFormatTileBackgroundColor;
		protected CustomCheckboxCtrl DashboardTileFormatTitleBackgroundCB;
		protected ModernColorChooser DashboardTileFormatTitleBackgroundColor;
		protected CustomCheckboxCtrl DashboardTileFormatTileShadowCB;
		protected CustomCheckboxCtrl DashboardTileFormatShowBorderCB;
		/// <summary>
		/// Tile border settings; set up through its own Initialize call.
		/// </summary>
		protected DashboardBordersCtrl DashboardTileFormatBordersCtrl;
		#endregion
		#region Filter Tile
		protected HtmlGenericControl DashboardFilterTileTextFormatLbl;
		protected FontDropDownCtrl DashboardFilterContentFontFamilyDD;
		protected NumericEditCtrl DashboardFilterContentFontSize;
		protected ModernColorChooser DashboardFilterContentFontColorPicker;
		protected HtmlGenericControl DashboardFilterTileSelectFormatLbl;
		protected ModernColorChooser DashboardFilterTileSelectorColor;
		#region Number formatting
		/// <summary>
		/// Filled in Page_Load with the four data format categories.
		/// </summary>
		protected HtmlSelect		DashboardFilterFormatDataFormatTypeSelect;
		protected CustomCheckboxCtrl DashboardFilterFormatUseThousandsSeparator;
		protected CustomCheckboxCtrl DashboardFilterFormatUseCurrencySymbol;
		protected CustomCheckboxCtrl DashboardFilterFormatUsePercentSign;
		protected CustomCheckboxCtrl DashboardFilterFormatBlankWhenZero;
		protected NumericEditCtrl DashboardFilterFormatDecimalPlaces;
		protected CustomCheckboxCtrl DashboardFilterFormatShowNegativeSymbol;
		protected CustomCheckboxCtrl DashboardFilterFormatShowParenthesis;
		protected CustomCheckboxCtrl DashboardFilterFormatUseNegativeColor;
		protected ModernColorChooser DashboardFilterFormatNegativeColor;
		protected HtmlGenericControl DashboardFilterFormatDataFormatDateFormatLbl;
		protected HtmlSelect		DashboardFilterFormatDataFormatDateFormatSelect;
		#endregion
		#endregion
		#region Text Tile
		protected HtmlGenericControl	DashboardTextTileSettingsLbl;
		protected FontDropDownCtrl		DashboardTextTileSettingsFontFamilyDD;
		protected ModernColorChooser	DashboardTextTileSettingsFontColor;
		protected NumericEditCtrl		DashboardTextTileSettingsFontSize;
		protected CustomCheckboxCtrl	DashboardTextTileWrapTextCB;
		#endregion
		#region Visualization appearance
		#region Theme
		/// <summary>
		/// One of three viz color choices, grouped in Initialize with the linear range and custom
		/// colors checkboxes.
		/// </summary>
		protected CustomCheckboxCtrl DashboardVizThemeCheckbox;
		#endregion
		#region Color
		protected CustomCheckboxCtrl DashboardVizLinearRangeCheckbox;
		protected CustomCheckboxCtrl DashboardVizCustomColorsCheckbox;
		/// <summary>
		/// Filled in Initialize with the default "-2" entry followed by the dashboard themes.
		/// </summary>
		protected HtmlSelect ColorThemeSelect;
		#region Layout
		protected HtmlGenericControl BeginColorLbl;
		protected ModernColorChooser BeginColorChooser;
		protected HtmlGenericControl EndColorLbl;
		protected ModernColorChooser EndColorChooser;
		#endregion
		#endregion
		#region Style
		protected CustomCheckboxCtrl DashboardViz3DCheckbox;
		#endregion
		#region Chart Titles
		protected CustomCheckboxCtrl DashboardVizTileChartTitleCB;
		protected FontDropDownCtrl DashboardVizTitleFontFamily;
		protected NumericEditCtrl DashboardVizTitleFontSize;
		protected ModernColorChooser DashboardVizTitleFontColor;
		protected CustomCheckboxCtrl DashboardVizTileChartSubtitleCB;
		protected FontDropDownCtrl DashboardVizSubtitleFontFamily;
		protected NumericEditCtrl DashboardVizSubtitleFontSize;
		protected ModernColorChooser DashboardVizSubtitleFontColor;
		#endregion
		#region Axes
		protected CustomCheckboxCtrl DashboardVizTileChartAxesCB;
		protected FontDropDownCtrl DashboardVizLabelsFontFamily;
		protected NumericEditCtrl DashboardVizLabelsFontSize;
		protected ModernColorChooser DashboardVizLabelsFontColor;
		#endregion
		#region Points
		protected CustomCheckboxCtrl DashboardVizTileChartPointsCB;
		#endregion
		#region Legend
		protected CustomCheckboxCtrl DashboardVizTileLegendCB;
		#endregion
		#region Format
		/// <summary>
		/// Viz number format options; each receives PageInfo in Initialize.
		/// </summary>
		protected CustomCheckboxCtrl DashboardVizUseDecimal;
		protected NumericEditCtrl DashboardVizDecimalPlaces;
		protected CustomCheckboxCtrl DashboardVizUseThousandsSeparator;
		protected CustomCheckboxCtrl DashboardVizUseCurrencySymbol;
		protected CustomCheckboxCtrl DashboardVizUsePercentSign;
		#endregion
		#endregion
		#region Report Tile settings 
		#region Designer Title
		protected HtmlGenericControl DashboardReportTileSettingsDesignerLbl;
		#endregion
		#region refresh
		protected CustomCheckboxCtrl DashboardReportSettingsRefreshOnChangeCB;
		protected HtmlGenericControl DashboardAdvReportSettingsLoadOnChangeDescription;
		#endregion
		#region Viewer Title
		protected HtmlGenericControl DashboardReportTileSettingsViewerLbl;
		#endregion
		#region Load on Change
		protected CustomCheckboxCtrl DashboardReportSettingsAutoRefreshCB;
		protected NumericEditCtrl DashboardReportTileSettingsReload;
		protected HtmlGenericControl DashboardReportTileRefreshAndControlsLbl;
		#endregion
		#region allow search
		protected CustomCheckboxCtrl DashboardReportSettingsAllowSearchCB;
		#endregion
		#region allow scroll
		protected CustomCheckboxCtrl DashboardReportSettingsAllowScrollCB;
		#endregion
		#endregion
		#region Visualization tile settings 
		protected CustomCheckboxCtrl DashboardEVTileSettingsToggleCB;
		/// <summary>
		/// Filled in Initialize with numeric enum values for the sorting type and direction.
		/// </summary>
		protected HtmlSelect		 VizTileSortDataBySelect;
		protected HtmlSelect		 VizTileSortDataByDirectionSelect;
		#region value axis
		protected CustomCheckboxCtrl DashboardVizAdvancedLimitValuesCB;
		protected NumericEditCtrl DashboardVizValueAxisMin;
		protected NumericEditCtrl DashboardVizValueAxisMax;
		protected HtmlGenericControl DashboardVizLimitValuesDescription;
		#endregion
		#region exclude values
		protected CustomCheckboxCtrl DashboardVizAdvancedExcludeValuesCB;
		protected NumericEditCtrl DashboardVizExcludeLessThan;
		protected NumericEditCtrl DashboardVizExcludeGreaterThan;

		#endregion
		#region scroll
		protected CustomCheckboxCtrl DashboardVizScrollCheckbox;
		#endregion
		#endregion
		#region Data API settings menu
		/// <summary>
		/// Tile report picker, configured in Page_Load to leave out chained and dashboard reports.
		/// </summary>
		protected ReportsCtrl DashboardReportTileSelectedReportCtrl;
		#endregion
		#region  Express View Settings Controls
		protected CustomCheckboxCtrl DashboardExpressViewTileSuppressDetailCB;
		#endregion
		#region dash filter tile settings menu
		protected SearchableDropDownCtrl DashboardFilterTileSettingsFilterFieldSearchDD;
		/// <summary>
		/// Horizontal and vertical orientation options, grouped in Initialize under a
		/// DashboardFilterOrientation id.
		/// </summary>
		protected CustomCheckboxCtrl DashboardFilterTileContentHorizontalOrient;
		protected CustomCheckboxCtrl	DashboardFilterTileContentVerticalOrient;
		#region Filter Tile Adv Edit
		protected ReportFiltersEditCtrl DashboardFilterTileSettingsDefaultValueCtrl;
		#endregion
		protected CustomCheckboxCtrl DashboardFilterSettingsReportCBTemplate;
		#endregion

		#region visualization tile settings
		protected SearchableDropDownCtrl DashboardVizLabelsSearchDD;
		protected ImageBtn DashboardVisualizationLabelsSearchDDAddBtn;
		protected HtmlGenericControl DashboardVisualizationLabelDropZoneError;
		protected HtmlGenericControl DashboardVisualizationChartLabelsDropZone;

		protected HtmlGenericControl ExpressViewChartDataValuesLbl;
		protected SearchableDropDownCtrl DashboardVizValuesSearchDD;
		/// <summary>
		/// Aggregation list for viz values, filled in Page_Load with seven options.
		/// </summary>
		protected HtmlSelect DashVizDataObjectAggSelect;
		protected ImageBtn DashboardVisualizationValuesSearchDDAddBtn;
		protected HtmlGenericControl DashboardVisualizationValueDropZoneError;
		protected HtmlGenericControl DashboardVisualizationValuesDropZone;

		#region hide these views based on type of viz
		protected SearchableDropDownCtrl DashboardVizDataScatterSeriesSeriesSearchDD;
		protected HtmlGenericControl ExpressViewChartDataScatterSeriesXLbl;
		protected SearchableDropDownCtrl DashboardVizDataScatterSeriesXSearchDD;
		/// <summary>
		/// Scatter X aggregation list, filled in Page_Load with the same options as
		/// DashVizDataObjectAggSelect.
		/// </summary>
		protected HtmlSelect DashVizScatterXAggSelect;
		protected HtmlGenericControl ExpressViewChartDataScatterSeriesYLbl;
		protected SearchableDropDownCtrl DashboardVizDataScatterSeriesYSearchDD;
		/// <summary>
		/// Scatter Y aggregation list, filled in Page_Load with the same options as
		/// DashVizDataObjectAggSelect.
		/// </summary>
		protected HtmlSelect DashVizScatterYAggSelect;
		#endregion

		#region Chart behavior controls
		/// <summary>
		/// Suppress-detail option for viz tiles; receives PageInfo in Initialize.
		/// </summary>
		protected CustomCheckboxCtrl DashboardVizTileSuppressDetailCB;
		#endregion
		#endregion

		#endregion
		#endregion
		#endregion
	}
}
