/*
 * Server side of the dashboard report options dialog, whose tabs cover report choice, filter
 * prompts, parameter prompts and execute/design settings. LoadCallback loads the chosen report
 * into the session PageInfo, creates the dialog through ControlLoader, distributes PageInfo to the
 * child controls, narrows the report list to the kinds allowed for the dashboard item and renders
 * the result. Page_Load registers the dialog script, gives the three checkboxes static client IDs
 * tied to their labels, and loads the report list.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.UI.Controls;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
	public class DashboardReportOptionsDialog : UserControl
	{
		protected HtmlGenericControl
			MainDiv;
		protected TabCtrl
			ReportOptionsTabCtrl;
		protected HtmlGenericControl
			DashboardReportOptionsReportLbl,
			DashboardReportOptionsReportContainer;
		protected ReportsCtrl
			ReportsCtrl;
		protected HtmlGenericControl
			DashboardReportOptionsFiltersLbl,
			DashboardReportOptionsFiltersContainer;
		protected CompositeReportFilterPromptsCtrl
			CompositeReportFilterPromptsCtrl;
		protected HtmlGenericControl
			DashboardReportOptionsParametersLbl,
			DashboardReportOptionsParametersContainer;
		protected CompositeReportParameterPromptsCtrl
			CompositeReportParameterPromptsCtrl;
		protected HtmlGenericControl
			ExecuteFieldSet,
			DashboardReportOptionsReportExecuteLegend,
			DashboardReportOptionsTitleTextLbl;
		protected HtmlInputCheckBox
			EnableSearchingCB;
		protected HtmlGenericControl
			DashboardReportOptionsEnableSearchingLbl;
		protected HtmlInputCheckBox
			EnableScrollingCB;
		protected HtmlGenericControl
			DashboardReportOptionsEnableScrollingLbl,
			DashboardReportOptionsReloadIntervalLbl;
		protected NumericEditCtrl
			ReloadIntervalCtrl;
		protected HtmlGenericControl
			DesignFieldSet,
			DashboardReportOptionsReportDesignLegend;
		protected HtmlInputCheckBox
			SuppressReportLoadCB;
		protected HtmlGenericControl
			DashboardReportOptionsSuppressLoadLbl;
		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, new string[] { "DashboardReportOptionsDialog" }, false);
			// With static IDs the client ID equals the server ID, so the label "for" attributes
			// set below and the dialog script can both refer to the checkboxes by a fixed id.
			SuppressReportLoadCB.ClientIDMode = System.Web.UI.ClientIDMode.Static;
			EnableSearchingCB.ClientIDMode = System.Web.UI.ClientIDMode.Static;
			EnableScrollingCB.ClientIDMode = System.Web.UI.ClientIDMode.Static;
			DashboardReportOptionsSuppressLoadLbl.Attributes["for"] = SuppressReportLoadCB.ClientID;
			DashboardReportOptionsEnableSearchingLbl.Attributes["for"] = EnableSearchingCB.ClientID;
			DashboardReportOptionsEnableScrollingLbl.Attributes["for"] = EnableScrollingCB.ClientID;
			// initial report data
			ReportsCtrl.LoadData("");
		}
		/// <summary>
		/// The setter dereferences the child controls, so it works only once the control has been
		/// loaded and they exist. It also fixes the report type of both prompt controls to
		/// Dashboard, which the parameter prompt control requires before its own Page_Load.
		/// </summary>
		public Api.Common.PageInfo PageInfo
		{
			set
			{
				ReportsCtrl.PageInfo = value;
				ReloadIntervalCtrl.PageInfo = value;
				CompositeReportFilterPromptsCtrl.PageInfo = value;
				CompositeReportFilterPromptsCtrl.ReportType = wrReportType.Dashboard;
				CompositeReportParameterPromptsCtrl.PageInfo = value;
				CompositeReportParameterPromptsCtrl.ReportType = wrReportType.Dashboard;
			}
		}

		/// <summary>
		/// Read-only session access; reportItem must not be null because its ReportName is read
		/// straight away.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.RequiresReadOnly)]
		public static ResponseContent LoadCallback(ClientDashboardAdvancedReportItem reportItem, bool isVisualizationItem)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);

			// load the report
			if (!string.IsNullOrEmpty(reportItem.ReportName))
			{
				// When no report name is given, nothing is loaded.
				pageInfo.ReportObjectFactory.LoadFromRepository(reportItem.ReportName, reportItem.UdfData);
			}

			// load the control
			ControlLoader output = new ControlLoader(pageInfo);
			DashboardReportOptionsDialog ctrl = (DashboardReportOptionsDialog)output.LoadControl("DashboardReportOptionsDialog");

			// Set after LoadControl, so the child controls the setter uses already exist.
			ctrl.PageInfo = pageInfo;

			// set the report list types
			ctrl.ReportsCtrl.IncludeChainedReports = false;
            ctrl.ReportsCtrl.IncludeExpressViews = false;

			// Example: when isVisualizationItem is true, only visualization reports are listed;
			// when it is false, visualization reports are removed and the other included kinds
			// remain.
			if (isVisualizationItem)
			{
				ctrl.ReportsCtrl.IncludeVisualizationReportsOnly = true;
			}
			else
			{
				ctrl.ReportsCtrl.IncludeVisualizationReports = false;
			}

			// The argument is the label id used for the dialog title.
			return output.Render("DashboardReportOptionsTitleLbl");
		}
	}
}
