/*
 * Hosts the report categories editor: a splitter holding the tree of data objects that can be
 * added and the grid of objects already in the report, plus add buttons. Setting PageInfo hands
 * the same page state to both child controls. The AJAX ReloadCallback saves the client's category
 * edits into the session's page state, then renders a fresh tree and grid and returns both HTML
 * fragments together.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Ajax;
using WebReports.UI;
using WebReports.UI.Client;
using WebReports.UI.Controls;

namespace WebReports.UI.Controls
{
	public class ReportCategoriesCtrl : System.Web.UI.UserControl
	{
		protected HtmlGenericControl MainDiv;
		protected HtmlGenericControl SelectCategoriesLbl;
		protected SplitterCtrl ReportCategoriesSplitter;
		protected ReportCategoriesTreeCtrl CategoriesTreeCtrl;
		protected ImageBtn AddBtn;
		protected ImageBtn AddSQLBtn;
		protected HtmlImage CategoryInfoBtn;
		protected ReportCategoriesGridCtrl CategoriesGridCtrl;
		private PageInfo pageInfo;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "ReportCategoriesCtrl");

			// The help key follows the report type stored in the request items: a type of
			// Dashboard gives tabDashboardCategories, and with no type the dialog key is used.
			if (HttpContext.Current.Items["reporttype"] != null)
			{
				this.AddHelpKey(string.Format("tab{0}Categories", HttpContext.Current.Items["reporttype"].ToString()));
			}
			else
			{
				this.AddHelpKey("dialogCategories");
			}
		}

		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
				CategoriesTreeCtrl.PageInfo = value;
				CategoriesGridCtrl.PageInfo = value;

				// The custom SQL add button stays visible only when setup allows report-level
				// custom SQL objects; the grid uses the same setting to decide whether to show its
				// SQL edit buttons.
				if (!pageInfo.SetupData.General.IsAllowReportCustomSQLObjects)
					AddSQLBtn.Visible = false;
			}
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
		public static ReloadCallbackData ReloadCallback(ClientReportCategories reportCategories)
		{
			var pageInfo = SessionVar.GetPageInfo(true);
			reportCategories.Save(pageInfo);

			var treeCtrlLoader = new ControlLoader(pageInfo);
			treeCtrlLoader.LoadControl("ReportCategoriesTreeCtrl");
			((ReportCategoriesTreeCtrl)treeCtrlLoader.UserControl).PageInfo = pageInfo;
			var treeCtrlRendered = treeCtrlLoader.Render();

			var gridCtrlLoader = new ControlLoader(pageInfo);
			gridCtrlLoader.LoadControl("ReportCategoriesGridCtrl");
			var gridCtrl = ((ReportCategoriesGridCtrl)gridCtrlLoader.UserControl);
			gridCtrl.PageInfo = pageInfo;
			// Sort off keeps the grid rows in the report's own entity order instead of the sorted
			// order the grid uses by default.
			gridCtrl.Sort = false;
			var gridCtrlRendered = gridCtrlLoader.Render();

			return new ReloadCallbackData(treeCtrlRendered.Html, gridCtrlRendered.Html);
		}

		public class ReloadCallbackData
		{
			public string treeHtml;

			public string gridHtml;

			public ReloadCallbackData(string treeHtml, string gridHtml)
			{
				this.treeHtml = treeHtml;
				this.gridHtml = gridHtml;
			}
		}
	}
}
