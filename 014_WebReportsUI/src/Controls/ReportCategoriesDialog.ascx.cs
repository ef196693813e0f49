/*
 * Hosts the categories dialog and its two AJAX entry points. LoadCallback restores the report from
 * client data into the session's page state and renders the dialog. OkCallback restores the report
 * again, applies the category choices and design grid, rebuilds sections and joins, and returns
 * the new client data with fresh design grid and data field HTML. Both callbacks depend on
 * LoadFromData running first, so every later step works on the client's version of the report.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Ajax;
using WebReports.UI;
using WebReports.UI.Callbacks;
using WebReports.UI.Client;
using WebReports.UI.Controls;

namespace WebReports.UI.Controls
{
	public class ReportCategoriesDialog : System.Web.UI.UserControl
	{
		protected HtmlGenericControl dialogCategories;
		protected HtmlGenericControl MainDiv;
		protected ReportCategoriesCtrl ReportCategoriesCtrl;
		private PageInfo pageInfo;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "ReportCategoriesDialog");
		}

		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
				ReportCategoriesCtrl.PageInfo = value;
			}
		}

		public class OkCallbackData
		{
			public string reportData;
			public string designGridHtml;
			public string dataFieldsHtml;
			public bool resetUndo;
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
		public static ResponseContent LoadCallback(string reportData)
		{
			var pageInfo = SessionVar.GetPageInfo(true);
			pageInfo.ReportObjectFactory.LoadFromData(reportData);

			var loader = new ControlLoader(pageInfo);
			loader.LoadControl("ReportCategoriesDialog");
			((ReportCategoriesDialog)loader.UserControl).PageInfo = pageInfo;
			return loader.Render("ReportCategoriesTitleLbl");
		}


		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
		public static OkCallbackData OkCallback(ClientReportCategories reportCategories, string reportData, string designGridHtml, bool clearModifiedJoins)
		{
			var pageInfo = SessionVar.GetPageInfo(true);
			pageInfo.ReportObjectFactory.LoadFromData(reportData);

			// Unless the client has already agreed to drop modified joins, regenerate the joins
			// and compare their JSON with the current ones. The old joins are loaded back before
			// any throw, so the report keeps its joins. When regeneration would change them, the
			// question message stops the save before the categories are applied.
			if (!clearModifiedJoins)
			{
				string oldJoinJson = pageInfo.Report.Joins.SaveToJson();
				pageInfo.Report.Joins.Clear();
				pageInfo.Report.CreateJoins();
				string newJoinJson = pageInfo.Report.Joins.SaveToJson();
				pageInfo.Report.Joins.LoadFromJson(oldJoinJson);
				if (oldJoinJson != newJoinJson)
					throw new WrUserMessage(LanguageDictionary.GetLanguageInfo("ReportCategoriesRecreateJoins").Html) { IsQuestion = true };
			}

			reportCategories.Save(pageInfo);
			Design.SaveReportData(pageInfo, designGridHtml);

			// Counts are taken after saving but before validation and section rebuilding, so
			// resetUndo reports whether those steps added or removed rows or cells; for example, 6
			// rows before and 5 after sets it to true.
			int orgRowCount = pageInfo.Report.Rows.Count;
			int orgCellCount = pageInfo.Report.Cells.Count;

			pageInfo.Report.Validate(true);
			pageInfo.Report.RecreateSections();
			pageInfo.Report.CreateJoins();

			var okResponse = new OkCallbackData()
			{
				reportData = pageInfo.Report.GetClientSideData()
			};

			var designCtrlLoader = new ControlLoader(pageInfo);
			designCtrlLoader.LoadControl("DesignCtrl");
			var designCtrl = (DesignCtrl)designCtrlLoader.UserControl;
			designCtrl.Initialize(pageInfo);
			designCtrl.ReportObj = pageInfo.Report;
			okResponse.designGridHtml = designCtrl.GetGridHtml();

			var dataFieldsCtrlLoader = new ControlLoader(pageInfo);
			dataFieldsCtrlLoader.LoadControl("DataFieldsCtrl");
			var dataFieldsCtrl = (DataFieldsCtrl)dataFieldsCtrlLoader.UserControl;
			dataFieldsCtrl.PageInfo = pageInfo;
			dataFieldsCtrl.UiWindow = wrUiWindow.Design;
			var dataFieldsCtrlHtml = dataFieldsCtrlLoader.Render();
			okResponse.dataFieldsHtml = dataFieldsCtrlHtml.Html;

			okResponse.resetUndo = orgRowCount != pageInfo.Report.Rows.Count
				|| orgCellCount != pageInfo.Report.Cells.Count;
			return okResponse;
		}
	}
}
