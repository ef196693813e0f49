/*
 * Renders a chart-type picker made of grouped popup menus of chart-type icons and a 3D checkbox.
 * These sit inside a container whose id, initial value and optional CSS class are written as
 * attributes for the client script. The host sets PageInfo, which is copied into the menus and
 * checkbox and used for icon tooltips; Page_Load then fills the menus. CreatePopupMenuItem
 * packages a configured instance as a single popup-menu entry so the picker can sit inside another
 * menu.
 */
using System;
using System.Runtime.CompilerServices;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Ajax;
using WebReports.Api.Charts;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
	public class ChartTypeChooserCtrl : UserControl
	{
        protected PopupMenuCtrl wrChartTypeLinePopupMenu;
        protected PopupMenuCtrl wrChartTypeBarPopupMenu;
        protected PopupMenuCtrl wrChartTypeColumnPopupMenu;
        protected PopupMenuCtrl wrChartTypePiePopupMenu;
        protected PopupMenuCtrl wrChartTypeScatterPopupMenu;
        protected PopupMenuCtrl wrChartTypeCombinationPopupMenu;
        protected HtmlGenericControl ChartTypeChooserCtrlContainer;
        protected HtmlImage ChartWizardChartTypePieButton;
        protected HtmlImage ChartWizardChartTypeLineButton;
        protected HtmlImage ChartWizardChartTypeBarButton;
        protected HtmlImage ChartWizardChartTypeColumnButton;
        protected HtmlImage ChartWizardChartTypeScatterButton;
        protected HtmlImage ChartWizardChartTypeTabularButton;
        protected HtmlImage ChartWizardChartTypeCombinationButton;
        protected CustomCheckboxCtrl ChartWizardIs3DCB;

        private PageInfo pageInfo;
        public PageInfo PageInfo
        {
            // The value goes to the pie, line, bar, column and scatter menus and to the 3D
            // checkbox. It must be set before Page_Load, because CreateChartTypeImg reads pageInfo
            // for every tooltip.
            set
            {
                pageInfo = value;
                wrChartTypePiePopupMenu.PageInfo = value;
                wrChartTypeLinePopupMenu.PageInfo = value;
                wrChartTypeBarPopupMenu.PageInfo = value;
                wrChartTypeColumnPopupMenu.PageInfo = value;
                wrChartTypeScatterPopupMenu.PageInfo = value;
                ChartWizardIs3DCB.PageInfo = value;
            }
        }

        /// <summary>
        /// This is the chart type the picker starts on. Page_Load writes its enum name into
        /// data-initvalue, and if it is never assigned it stays at the enum's default member.
        /// </summary>
        public ChartType Value { get; set; }

        /// <summary>
        /// An optional class for the container; null leaves the class attribute unset.
        /// </summary>
        public string CssClass { get; set; }

        protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, new [] { "ChartTypeChooserCtrl", "FusionChartWidget"});
            // The container takes this control's own ID in static client-id mode, so the rendered
            // element id is exactly that ID, with no naming-container prefix.
            ChartTypeChooserCtrlContainer.Attributes.Add("data-initvalue", Value.ToString());
            ChartTypeChooserCtrlContainer.ID = this.ID;
            ChartTypeChooserCtrlContainer.ClientIDMode = ClientIDMode.Static;
            if (CssClass != null)
            {
                ChartTypeChooserCtrlContainer.Attributes.Add("class", CssClass);
            }
            // The 3D checkbox also keeps its server ID unprefixed on the client.
            ChartWizardIs3DCB.ClientIDMode = ClientIDMode.Static;

            // Pie Types
            wrChartTypePiePopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypePie.png", "ChartWizardTypePie"), "pie"));
            wrChartTypePiePopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeDonut.png", "ChartWizardTypeDoughnut"), "doughnut"));
            wrChartTypePiePopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypePyramid.png", "ChartWizardTypePyramid"), "pyramid"));
            wrChartTypePiePopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeFunnel.png", "ChartWizardTypeFunnel"), "funnel"));
            wrChartTypePiePopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeKPI.png", "ChartWizardTypeKPI"), "kpi"));

            // Line Types
            wrChartTypeLinePopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeLine.png", "ChartWizardTypeLine"), "line"));
            wrChartTypeLinePopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeSpline.png", "ChartWizardTypeSpline"), "spline"));
            wrChartTypeLinePopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeArea.png", "ChartWizardTypeArea"), "area"));
            wrChartTypeLinePopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeSplineArea.png", "ChartWizardTypeSplineArea"), "splinearea"));
            wrChartTypeLinePopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeSparkLine.png", "ChartWizardTypeSparkLine"), "sparkline"));
            wrChartTypeLinePopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeZoomLine.png", "ChartWizardTypeZoomLine"), "zoomline"));
            wrChartTypeLinePopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeSPC.png", "ChartWizardTypeSpc"), "spc"));

            // Bar Types
            wrChartTypeBarPopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeBar.png", "ChartWizardTypeBar"), "bar"));
            wrChartTypeBarPopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeStackBar.png", "ChartWizardTypeStackBar"), "stackbar"));
            wrChartTypeBarPopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeStackBar100.png", "ChartWizardTypeStackBar100"), "stackbar100"));

            // Column types
            wrChartTypeColumnPopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeColumn.png", "ChartWizardTypeColumn"), "column"));
            wrChartTypeColumnPopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeStackColumn.png", "ChartWizardTypeStackColumn"), "stackcolumn"));
            wrChartTypeColumnPopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeStackColumn100.png", "ChartWizardTypeStackColumn100"), "stackcolumn100"));
            wrChartTypeColumnPopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypePareto.png", "ChartWizardTypePareto"), "pareto"));
            wrChartTypeColumnPopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeSparkColumn.png", "ChartWizardTypeSparkColumn"), "sparkcolumn"));

            // Scatter types
            wrChartTypeScatterPopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeScatter.png", "ChartWizardTypeScatter"), "scatter"));
            wrChartTypeScatterPopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeZoomScatter.png", "ChartWizardTypeZoomScatter"), "zoomscatter"));
            wrChartTypeScatterPopupMenu.AddItem(new PopupMenuItem(CreateChartTypeImg("Images/ChartTypeBubble.png", "ChartWizardTypeBubble"), "bubble"));
		}

		/// <summary>
		/// The source path is used as given. The title holds the Html form of the dictionary entry,
		/// and every icon gets an empty data-showstandardtooltip attribute.
		/// </summary>
		private HtmlImage CreateChartTypeImg(string path, string languageId)
		{
			var img = new HtmlImage
			{
				Src = path,
			};
            img.Attributes.Add("title", pageInfo.LanguageDict.GetInfo(languageId).Html);
            img.Attributes.Add("data-showstandardtooltip", "");
            return img;
		}

		/// <summary>
		/// PageInfo, ID and CssClass are assigned right after loading, since Page_Load reads all
		/// three. The picker is then wrapped under the key charttypes with NoHoverEffect and
		/// KeepOpen set.
		/// </summary>
		public static PopupMenuItem CreatePopupMenuItem(PageInfo pageInfo, string id)
		{
			ControlLoader loader = new ControlLoader(pageInfo);
			var chartTypeChooserCtrl = (ChartTypeChooserCtrl)loader.LoadControl("ChartTypeChooserCtrl");
			chartTypeChooserCtrl.PageInfo = pageInfo;
			chartTypeChooserCtrl.ID = id;
			chartTypeChooserCtrl.CssClass = "wrChartTypeChooserContextMenuItem";
			return new PopupMenuItem(chartTypeChooserCtrl, "charttypes", true, false) { NoHoverEffect=true, KeepOpen=true};
		}

	}
}
