/*
 * Sets up the visualization editor. Page_Load registers the editor's client scripts, builds the
 * widget context menu, and emits a script that gives the client its default widget definitions.
 * The menu is a tree built through AddItem: a null parent adds a top-level entry, and a given item
 * adds a child under it. Chart type, chart colors and sort by carry custom submenus filled with
 * items from chooser controls, while legend gets three fixed children. GetDefaultWidgetParcelsJson
 * builds a default chart widget and a default tabular report widget from PageInfo and serializes
 * their parcels to JSON.
 */
using System;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Api.Visualization;
using WebReports.Api.Widgets;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public class VisualizationEditCtrl : BaseCtrl
    {
        protected PopupMenuCtrl VisualizationEditWidgetContextMenu;
        protected HtmlGenericControl VisualizationEditJoinsContainerClickToClose;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new[] { "VisualizationEditCtrl", "VisualizationReport", "ReportNameCtrl", "ReportDescriptionCtrl", "DataModelCtrl", "Widget", "JoinsVisualizer", "ExecutionManager", "Execute" });

            // The menu gets the same PageInfo that is used below to create the chooser items.
            VisualizationEditWidgetContextMenu.PageInfo = PageInfo;

            var chartTypeItem = new PopupMenuItem("VisualizationEditMenuChartType", "charttype", null, false, false, false, true, false, false, false);
            chartTypeItem.SubMenuType = PopupMenuType.Custom;
            VisualizationEditWidgetContextMenu.AddItem(chartTypeItem, null);

            var chartColorsItem = new PopupMenuItem("ColorTypeTheme", "chartcolors", null, false, false, false, true, false, false, false);
            chartColorsItem.SubMenuType = PopupMenuType.Custom;
            VisualizationEditWidgetContextMenu.AddItem(chartColorsItem, null);

            // Chooser items are added after their parent entries, with the parent passed as the
            // second argument, so each one becomes the content of that parent's custom submenu.
            var chartTypeChooserItem = ChartTypeChooserCtrl.CreatePopupMenuItem(PageInfo, "wrVisualizationEditChartTypeChooserCtrl");
            VisualizationEditWidgetContextMenu.AddItem(chartTypeChooserItem, chartTypeItem);

            var colorThemeChooserItem = ColorThemeChooserCtrl.CreatePopupMenuItem(PageInfo, "wrVisualizationEditColorThemeChooserCtrl");
            VisualizationEditWidgetContextMenu.AddItem(colorThemeChooserItem, chartColorsItem);

            var legendItem = new PopupMenuItem("ChartEditMenuLegendLocation", "legend", null, false, false, false, true, false, false, false);
            VisualizationEditWidgetContextMenu.AddItem(legendItem, null);
            // Legend gets three child entries, keyed legendno, legendright and legendbottom.
            VisualizationEditWidgetContextMenu.AddItem(new PopupMenuItem("ChartWizardLegendNoLbl", "legendno", null, false, true, false, true, false, false, false), legendItem);
            VisualizationEditWidgetContextMenu.AddItem(new PopupMenuItem("ChartWizardLegendRightLbl", "legendright", null, false, true, false, true, false, false, false), legendItem);
            VisualizationEditWidgetContextMenu.AddItem(new PopupMenuItem("ChartWizardLegendBottomLbl", "legendbottom", null, false, true, false, true, false, false, false), legendItem);

            var sortByItem = new PopupMenuItem("ChartEditMenuSortBy", "sortby", null, false, false, false, true, false, false, false);
            sortByItem.CssClass = "wrPopupMenu_Custom";
            sortByItem.SubMenuType = PopupMenuType.Custom;
            VisualizationEditWidgetContextMenu.AddItem(sortByItem, null);

            var sortTypeItem = SortTypeSelectCtrl.CreatePopupMenuItem(PageInfo, "SOMEID");
            VisualizationEditWidgetContextMenu.AddItem(sortTypeItem, sortByItem);

            // The remaining four commands are top-level entries with no submenu.
            VisualizationEditWidgetContextMenu.AddItem(new PopupMenuItem("ChartEditMenuFlipData", "flipdata", null, false, false, false, true, false, false, false), null);
            VisualizationEditWidgetContextMenu.AddItem(new PopupMenuItem("VisualizationEditMenuChangeToChart", "changetochart", null, false, false, false, true, false, false, false), null);
            VisualizationEditWidgetContextMenu.AddItem(new PopupMenuItem("VisualizationEditMenuChangeToTabularReport", "changetotabularreport", null, false, false, false, true, false, false, false), null);
            VisualizationEditWidgetContextMenu.AddItem(new PopupMenuItem("VisualizationEditMenuShowDataObjects", "showdataobjects", null, false, false, false, true, false, false, false), null);

            var scriptControl = new HtmlGenericControl("script");
            scriptControl.Attributes["type"] = "text/javascript";
            // The JSON is embedded as an object literal assigned to DefaultWidgetParcels on
            // wrVisualizationEditCtrlClass. The script is appended after this control's other
            // children.
            scriptControl.InnerHtml = String.Format("wrVisualizationEditCtrlClass.DefaultWidgetParcels = {0}", GetDefaultWidgetParcelsJson());
            Controls.Add(scriptControl);
        }

        public string GetDefaultWidgetParcelsJson()
        {
            // Each widget is built from PageInfo alone, with its other inputs null or false, and
            // converted to a parcel using the same arguments for both.
            var parcels = new DefaultWidgetParcels
            {
                Chart = Suggestion.CreateChartWidget(PageInfo, null, false, false, null).GetWidgetParcel(true, null, false),
                TabularReport = Suggestion.CreateTabularReportWidget(PageInfo, null).GetWidgetParcel(true, null, false)
            };

            return Json.Serialize(parcels);
        }

        /// <summary>
        /// Holds the two parcels so that they serialize as one object.
        /// </summary>
        private class DefaultWidgetParcels
        {
            public WidgetParcel Chart;
            public WidgetParcel TabularReport;
        }
    }
}
