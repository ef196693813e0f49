/*
 * Hosts the chained-report editor, which pairs a filtered report tree with a grid of selected
 * reports, and provides three AJAX methods for the client. ReloadCallback re-renders the whole
 * control for a named chained report. GetAllowedExportTypes and GetReportSorts each take a list of
 * report identifiers, load every report through the session's PageInfo and return one string list
 * per report. PageInfo assigned on the control is forwarded to the embedded tree, so both share
 * one page context.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using NodaTime;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Charts;
using WebReports.Api.Common;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Reports;
using WebReports.UI.Client;
using WebReports.Api.ExpressView;

namespace WebReports.UI.Controls
{
	public class ChainedReportsCtrl : UserControl
	{
		private PageInfo pageInfo;

		protected HtmlGenericControl MainDiv;
		protected HtmlGenericControl ChainedReportsInstructions;
		protected SplitterCtrl StartupReportsSplitter;
		protected ReportsCtrl ReportsCtrl;
		protected ImageBtn AddBtn;
		protected GridCtrl ReportsGrid;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "ChainedReportsCtrl");
			UIExtentions.AddHelpKey(this, "tabChainedReports");
			// Dashboard and chained reports are excluded from the pick list and express views are
			// kept. All these flags are assigned ahead of LoadData.
			ReportsCtrl.SearchMode = TreeCtrl.SearchModes.FilterTree;
			ReportsCtrl.IncludeDashboardReports = false;
			ReportsCtrl.IncludeChainedReports = false;
			ReportsCtrl.IncludeExpressViews = true;
			ReportsCtrl.LoadData("");

			// Columns are added in display order: row index, name, allowed export types at width
			// 84, an edit button at width 20, then move, move-ticker and delete.
			ReportsGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.Index;

			HtmTableColumn nameCol = ReportsGrid.Columns.AddNewColumn();
			nameCol.Id = "UserPreferencesStartupReportName";
			nameCol.Key = "name";
			nameCol.Resizable = true;
			nameCol.Draggable = true;

			HtmTableColumn allowedExportTypesCol = ReportsGrid.Columns.AddNewColumn(84);
			allowedExportTypesCol.Id = "ChainedReportsAllowedExportTypes";
			allowedExportTypesCol.Key = "allowedexporttypes";

			HtmTableColumn editbuttonCol = ReportsGrid.Columns.AddNewColumn(20);
			editbuttonCol.Key = "edit";
			editbuttonCol.Template.Button.ImageName = "Edit.png";
			editbuttonCol.Template.TemplateType = HtmlTableColumnTemplateType.Button;
			editbuttonCol.Template.Button.Id = "ChainedReportsEditReportBtn";
			editbuttonCol.Template.Button.Key = "edit";

			ReportsGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.Move;
			ReportsGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.MoveTicker;
			ReportsGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.Delete;
		}

		public PageInfo PageInfo
		{
			get { return pageInfo; }
			// The setter also hands the value to the embedded ReportsCtrl, so that child control
			// must already exist when PageInfo is assigned.
			set
			{
				pageInfo = value;
				ReportsCtrl.PageInfo = value;
			}
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static ResponseContent ReloadCallback(ClientChainedReport chainedReport)
		{
			// Loads the chained report by name, with false as the second argument, then builds a
			// fresh instance of this control. It renders that instance with
			// ChainedReportsTitleLbl.
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			pageInfo.ReportObjectFactory.LoadFromRepository(chainedReport.Name.Name, false);

			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("ChainedReportsCtrl");

			((ChainedReportsCtrl)loader.UserControl).PageInfo = pageInfo;

			return loader.Render("ChainedReportsTitleLbl");
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static List<List<string>> GetAllowedExportTypes(ClientReportIdentifierList reportIdentifiers)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);

			List<List<string>> result = new List<List<string>>();
			foreach (ClientReportIdentifier id in reportIdentifiers.ReportIdentifiers)
			{
				ReportObject reportObject = pageInfo.ReportObjectFactory.LoadFromRepository(id.FullReportName,
																							id.UdfData);
				// A report that loads as null adds no inner list, so the result can be shorter
				// than the identifier list. Otherwise a format is listed only when both the report
				// and the site setup allow it, in the order Csv, Excel, Pdf, Rtf. Example: a
				// report allowing Excel and Pdf on a site with PDF disabled yields ["Excel"].
				if (reportObject != null)
				{
					List<string> list = new List<string>();
					result.Add(list);
					if (reportObject.AllowOutputCsv && pageInfo.SetupData.General.AllowCsvOutput)
					{
						list.Add("Csv");
					}
					if (reportObject.AllowOutputExcel && pageInfo.SetupData.General.AllowExcelOutput)
					{
						list.Add("Excel");
					}
					if (reportObject.AllowOutputPdf && pageInfo.SetupData.General.AllowPdfOutput)
					{
						list.Add("Pdf");
					}
					if (reportObject.AllowOutputRtf && pageInfo.SetupData.General.AllowRtfOutput)
					{
						list.Add("Rtf");
					}
				}
			}

			return result;
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static List<List<string>> GetReportSorts(ClientReportIdentifierList reportIdentifiers)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);

			List<List<string>> result = new List<List<string>>();

			foreach (ClientReportIdentifier id in reportIdentifiers.ReportIdentifiers)
			{
				List<string> sortList = new List<string>();
				ReportObject reportObject = pageInfo.ReportObjectFactory.LoadFromRepository(id.FullReportName,
																							id.UdfData);
				// Unlike in GetAllowedExportTypes, a missing report aborts the whole call with a
				// ReportNotFoundMsg user message instead of being skipped.
				if (reportObject == null)
				{
					throw new WrUserMessage("ReportNotFoundMsg", WrUserMessageType.Internal, pageInfo);
				}

				Report report = null;
				// Express views are converted to an advanced report with these options so their
				// sorts can be read from a Report. Any other type goes through a plain cast.
				if (reportObject.ReportType == wrReportType.ExpressView)
				{
					report = ExpressViewConverter.ConvertToAdvancedReport(pageInfo,
																		  reportObject as WebReports.Api.ExpressView.ExpressView,
																		  new ExpressViewConverterOptions
																		  {
																			  IncludeAllAggTypes =
																				  false,
																			  IncludePageHeader =
																				  true,
																			  IncludeTotalsText
																				  =
																				  true,
																			  FlattenGroups
																				  =
																				  false,
																			  IncludeColumnHeaderText
																				  =
																				  true,
																			  PadSectionsWithBlankRows
																				  =
																				  true,
																			  UseGroupColors
																				  =
																				  true
																		  }, true);
				}
				else
				{
					report = reportObject as Report;
				}

				// An object that is neither an express view nor a Report casts to null and adds no
				// inner list. Example: sorts "Region", "" and "=Year()" give ["Region"].
				if (report != null)
				{
					foreach (Sort sort in report.Sorts)
					{
						//Ignore empty sorts and dynamic sorts
						if (!string.IsNullOrEmpty(sort.SortText) && sort.SortText[0] != '=')
						{
							sortList.Add(sort.SortText);
						}
					}
					result.Add(sortList);
				}
			}

			return result;
		}
	}
}
