/*
 * Server side of the cross-tab wizard, which hosts the design control and exposes AJAX callbacks
 * to load, finish, copy and save a theme. Each callback first takes the session PageInfo and
 * applies the posted report data and design grid HTML to it, so it acts on the client's latest
 * state. LoadCallback renders the wizard and returns either a new cell id or, in edit mode, the
 * existing cross-tab's settings. FinishCallback and CopyCallback change the report through
 * CrossTabHelper and return the report's client data with freshly built designer grid HTML.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.Theme;
using WebReports.Ajax;
using WebReports.UI.Client;
using WebReports.UI.Callbacks;

namespace WebReports.UI.Controls
{
	public class CrossTabWizardCtrl : System.Web.UI.UserControl
	{
		protected HtmlGenericControl MainDiv;
		protected CrossTabDesignCtrl CrossTabDesignCtrl;

		private PageInfo pageInfo;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "CrossTabWizardCtrl");
		}

		/// <summary>
		/// Forwards to the embedded CrossTabDesignCtrl, which passes it on to its field list; it
		/// has to be set before that control's Page_Load reads it.
		/// </summary>
		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
				CrossTabDesignCtrl.PageInfo = value;
			}
		}

		/// <summary>
		/// crossTabData stays null unless a cross-tab with the requested id is found; cellId is set
		/// only when the caller passes -1.
		/// </summary>
		public class CrossTabLoadCallbackPackage
		{
			public ClientCrossTab crossTabData;
			public int cellId;
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite, false)]
		public static ResponseContent LoadCallback(string designGridHtml, string reportData, 
			int cellId, string crossTabId)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			Design.SaveReportData(pageInfo, reportData, designGridHtml);

			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("CrossTabWizardCtrl");
			((CrossTabWizardCtrl)loader.UserControl).PageInfo = pageInfo;

			ResponseContent response = loader.Render("CrossTabWizardTitleLbl");

			CrossTabLoadCallbackPackage package = new CrossTabLoadCallbackPackage();
			// -1 means there is no target cell yet, so a new id is taken from
			// Utilities.GetGuidInt.
			if (cellId == -1)
			{
				package.cellId = Utilities.GetGuidInt();
			}

			//if the control is in edit mode pass back the current values of the control
			if (crossTabId != null)
			{
				// Int32.Parse throws on a non-numeric id; a null crossTabId skips this block and
				// leaves crossTabData null.
				int id = Int32.Parse(crossTabId);
				foreach (ReportCrossTab crossTab in pageInfo.Report.CrossTabs)
				{
					if (crossTab.Id == id)
					{
						//If the cross tab theme is dirty change set the theme to custom
						IEnumerable<Cell> cellList = pageInfo.Report.Cells.GetCellsByCrossTabId(id);
						// A single cell with DirtyBit set is enough to switch the theme to
						// "custom", the first entry of the design control's theme dropdown, before
						// the settings are sent back.
						foreach (Cell cell in cellList)
						{
							if (cell.DirtyBit)
							{
								crossTab.Theme = "custom";
								break;
							}
						}

						package.crossTabData = ClientCrossTab.CreateClientCrossTab(pageInfo, crossTab);
						break;
					}
				}
			}

			response.Data = package;
			return response;
		}

		/// <summary>
		/// Returned by both finish and copy: the report's updated client data and the regenerated
		/// designer grid HTML.
		/// </summary>
		public class CrossTabFinishCallbackPackage
		{
			public string reportData;
			public string designGrid;

			public CrossTabFinishCallbackPackage(string reportData, string designGrid)
			{
				this.reportData = reportData;
				this.designGrid = designGrid;
			}
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite, false)]
		public static CrossTabFinishCallbackPackage FinishCallback(string designGridHtml, string reportData, 
			int cellId, ClientCrossTab clientCrossTab)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			Design.SaveReportData(pageInfo, reportData, designGridHtml);

			// The report changes before DesignCtrl is built, so the returned grid already includes
			// the new cross-tab.
			CrossTabHelper.AddCrossTabToReport(pageInfo, cellId, clientCrossTab);
			
			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("DesignCtrl");
			DesignCtrl design = ((DesignCtrl) loader.UserControl);
			design.Initialize(pageInfo);
			design.ReportObj = pageInfo.Report;

			return new CrossTabFinishCallbackPackage(pageInfo.Report.GetClientSideData(), design.GetGridHtml());
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite, false)]
		public static CrossTabFinishCallbackPackage CopyCallback(string designGridHtml, string reportData,
			int crossTabId, int rowIdx, int colIdx)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			Design.SaveReportData(pageInfo, reportData, designGridHtml);

			// Copying happens before the designer is rebuilt, so the returned grid shows the copy
			// at rowIdx, colIdx.
			CrossTabHelper.CopyCrossTabInReport(pageInfo, crossTabId, rowIdx, colIdx);

			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("DesignCtrl");
			DesignCtrl design = ((DesignCtrl)loader.UserControl);
			design.Initialize(pageInfo);
			design.ReportObj = pageInfo.Report;

			return new CrossTabFinishCallbackPackage(pageInfo.Report.GetClientSideData(), design.GetGridHtml());
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite, false)]
		public static void SaveAsThemeCallback(string designGridHtml, string reportData, int crossTabId, string name)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			Design.SaveReportData(pageInfo, reportData, designGridHtml);

			// Runs after the posted state is applied, so the saved theme is taken from the report
			// as the client last had it.
			CrossTabReportTheme.Save(pageInfo, crossTabId, name);
		}
	}
}
