/*
 * Sort selector for charts. Page_Load stamps enum names into each sort-by and sort-direction
 * option's value attribute, so the client reads the same strings the server enums produce.
 * CreatePopupMenuItem embeds a loaded instance in a popup menu.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Charts;
using WebReports.Api.Common;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public class SortTypeSelectCtrl : UserControl
	{
		protected HtmlGenericControl ChartWizardSortByOptionNone;
		protected HtmlGenericControl ChartWizardSortByOptionDataLabels;
		protected HtmlGenericControl ChartWizardSortByOptionDataValues;
		protected HtmlGenericControl ChartWizardSortDirectionOptionAscending;
		protected HtmlGenericControl ChartWizardSortDirectionOptionDescending;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "SortTypeSelectCtrl");

			// The values are the plain names None, DataLabels, DataValues, Ascending and
			// Descending. Renaming an enum member therefore changes what the client receives.
			ChartWizardSortByOptionNone.Attributes["value"] = ChartDataSortType.None.ToString();
			ChartWizardSortByOptionDataLabels.Attributes["value"] = ChartDataSortType.DataLabels.ToString();
			ChartWizardSortByOptionDataValues.Attributes["value"] = ChartDataSortType.DataValues.ToString();
			ChartWizardSortDirectionOptionAscending.Attributes["value"] = ChartDataSortDirection.Ascending.ToString();
			ChartWizardSortDirectionOptionDescending.Attributes["value"] = ChartDataSortDirection.Descending.ToString();
		}

		public static PopupMenuItem CreatePopupMenuItem(PageInfo pageInfo, string id)
		{
			ControlLoader loader = new ControlLoader(pageInfo);
			// The control is wrapped in a div with class wrSortByItemContainer. The item, keyed
			// sortByItem, has NoHoverEffect and KeepOpen set, and no PageInfo is assigned to the
			// loaded control.
			var container = new HtmlGenericControl("div") { Attributes = { ["class"] = "wrSortByItemContainer" } };
			var sortTypeSelectCtrl = (SortTypeSelectCtrl)loader.LoadControl("SortTypeSelectCtrl");
			container.Controls.Add(sortTypeSelectCtrl);
			return new PopupMenuItem(container, "sortByItem", true, false) { NoHoverEffect = true, KeepOpen=true };
		}
	}
}
