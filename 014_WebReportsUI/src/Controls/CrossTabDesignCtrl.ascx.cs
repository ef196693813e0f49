/*
 * Server side of the cross-tab design panel: on load it fills the three group grids and every
 * option dropdown with localized captions, and two static AJAX callbacks render a preview of the
 * cross-tab. The PageInfo setter must run before Page_Load, because LoadGrid reads pageInfo for
 * every caption and the theme list. Both callbacks first write the client's state into the session
 * PageInfo and then share Preview. Preview executes the cross-tab, refuses results of 1000 or more
 * rows or columns, and lays the cells into an HtmTable, blanking positions already covered by a
 * row or column span.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.UI.Client;
using WebReports.UI.Callbacks;
using WebReports.Api.CrossTab;
using WebReports.Api.Theme;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// The protected fields are bound by ID to controls in the matching markup; the field groups
	/// below serve the options, group-header and tabulation dialogs.
	/// </summary>
	public class CrossTabDesignCtrl : System.Web.UI.UserControl
	{
		protected SplitterCtrl DesignSplitter;
		protected SplitterCtrl DataSplitter;
		protected DataFieldsCtrl DataFieldsCtrl;
		protected ImageBtn CrossTabDesignAddRowBtn;
		protected ImageBtn CrossTabDesignAddColumnBtn;
		protected ImageBtn CrossTabDesignAddTabulationBtn;
		protected GridCtrl RowGroupsGrid;
		protected GridCtrl ColumnGroupsGrid;
		protected GridCtrl TabulationGroupsGrid;
		protected HtmlGenericControl CrossTabDesignThemeLbl;
		protected HtmlSelect ThemeDD;
		protected ImageBtn CrossTabDesignOptionsBtn;

		protected HtmlGenericControl PreviewFill;

		//Options
		protected HtmlGenericControl OptionsDialog;
		protected HtmlGenericControl OptionsDialogGeneralFieldSet;
		protected HtmlGenericControl CrossTabDesignOptionsGeneralLbl;
		protected HtmlGenericControl CrossTabDesignOptionsRowHeadersPlacementLbl;
		protected HtmlSelect RowHeadersPlacementDD;
		protected HtmlGenericControl CrossTabDesignOptionsRepeatHeadersPerPageLbl;
		protected HtmlGenericControl CrossTabDesignOptionsGrandTotalRowLbl;
		protected HtmlGenericControl CrossTabDesignOptionsGrandTotalRowPlacementLbl;
		protected HtmlSelect GrandTotalRowDD;
		protected HtmlGenericControl CrossTabDesignOptionsGrandTotalRowLabelLbl;
		protected HtmlInputText GrandTotalRowLabel;
		protected HtmlGenericControl CrossTabDesignOptionsGrandTotalColumnLbl;
		protected HtmlGenericControl CrossTabDesignOptionsGrandTotalColumnPlacementLbl;
		protected HtmlSelect GrandTotalColumnDD;
		protected HtmlGenericControl CrossTabDesignOptionsGrandTotalColumnLabelLbl;
		protected HtmlInputText GrandTotalColumnLabel;

		//GroupHeader
		protected HtmlGenericControl GroupHeaderDialog;
		protected HtmlGenericControl GroupHeaderDialogGeneralFieldSet;
		protected HtmlGenericControl CrossTabDesignGroupHeaderGeneralOptionsLbl;
		protected HtmlGenericControl CrossTabDesignGroupHeaderLabelLbl;
		protected HtmlInputText GroupHeaderLabel;
		protected HtmlGenericControl GroupHeaderDialogSortFieldSet;
		protected HtmlGenericControl CrossTabDesignGroupHeaderSortOptionsLbl;
		protected HtmlGenericControl CrossTabDesignGroupHeaderSortMethodLbl;
		protected HtmlSelect SortMethodDD;
		protected HtmlGenericControl CrossTabDesignGroupHeaderSortDirectionLbl;
		protected HtmlSelect SortDirectionDD;
		protected HtmlGenericControl CrossTabDesignGroupHeaderTotalOptionsLbl;
		protected HtmlGenericControl CrossTabDesignGroupHeaderTotalPlacementLbl;
		protected HtmlSelect RowHeaderTotalPlacementDD;
		protected HtmlSelect ColumnHeaderTotalPlacementDD;
		protected HtmlGenericControl CrossTabDesignGroupHeaderTotalLabelLbl;
		protected HtmlInputText GroupHeaderTotalLabel;

		//Tabulation
		protected HtmlGenericControl TabulationDialog;
		protected HtmlGenericControl TabulationDialogGeneralFieldSet;
		protected HtmlGenericControl CrossTabDesignTabulationGeneralOptionsLbl;
		protected HtmlGenericControl CrossTabDesignTabulationLabelLbl;
		protected HtmlInputText TabulationLabel;
		protected HtmlGenericControl TabulationDialogTabulationFieldSet;
		protected HtmlGenericControl CrossTabDesignTabulationTabulationOptionsLbl;
		protected HtmlGenericControl CrossTabDesignTabulationMethodLbl;
		protected HtmlSelect MethodDD;
		protected HtmlGenericControl CrossTabDesignTabulationValueLbl;
		protected HtmlSelect ValueDD;

		/// <summary>
		/// Assigned only through the PageInfo setter and null until then, so LoadGrid throws if
		/// Page_Load runs before the setter.
		/// </summary>
		private PageInfo pageInfo;

		/// <summary>
		/// A grid position already covered by a spanning cell, so Preview can leave that position
		/// empty instead of rendering it a second time.
		/// </summary>
		public class CellPos
		{
			public int Row;
			public int Col;

			public CellPos(int row, int col)
			{
				this.Row = row;
				this.Col = col;
			}
		}

		/// <summary>
		/// Registers the client scripts, points the embedded field list at the Data window without
		/// an add-node button, links the theme label to its dropdown, and then fills the grids and
		/// dropdowns.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, new string[] { "CrossTabDesignCtrl", "CrossTab" });
			DataFieldsCtrl.UiWindow = WebReports.UI.Callbacks.wrUiWindow.Data;
			DataFieldsCtrl.IncludeAddNodeButton = false;

			// The for attribute must use ClientID, the id ASP.NET actually renders, or the label
			// would not be tied to the theme dropdown.
			CrossTabDesignThemeLbl.Attributes["for"] = ThemeDD.ClientID;

			LoadData();
			UIExtentions.AddHelpKey(this, "dialogCrosstabDesign");
		}

		/// <summary>
		/// Write-only; the same PageInfo is passed on to DataFieldsCtrl so the field list and this
		/// control share one report context.
		/// </summary>
		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
				DataFieldsCtrl.PageInfo = value;
			}
		}

		private void LoadData()
		{
			LoadGrid();
		}

		private void LoadGrid()
		{
			// The row and column grids pass true and get the header-group edit button; the
			// tabulation grid passes false and gets the tabulation edit button.
			LoadGroupGrid(RowGroupsGrid, "CrossTabDesignRowDataGroupSourceFieldLbl", true);
			LoadGroupGrid(ColumnGroupsGrid, "CrossTabDesignColumnDataGroupSourceFieldLbl", true);
			LoadGroupGrid(TabulationGroupsGrid, "CrossTabDesignTabulationDataGroupSourceFieldLbl", false);

			// Row dropdowns get None, Top and Bottom; column dropdowns get None, Before and After.
			LoadTotalDD(GrandTotalRowDD, true);
			LoadTotalDD(RowHeaderTotalPlacementDD, true);
			LoadTotalDD(GrandTotalColumnDD, false);
			LoadTotalDD(ColumnHeaderTotalPlacementDD, false);

			// "custom" is listed first. It is the value the wizard's LoadCallback assigns when any
			// of a cross-tab's cells has its dirty bit set.
			ThemeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("CustomThemeName").Html, "custom"));
			foreach (string themeId in ReportTheme.GetThemeList(pageInfo))
			{
				// Each theme caption is looked up under the key themeId + "_wrThemeId", with
				// themeId also passed to GetInfo.
				ThemeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(themeId + "_wrThemeId", themeId).Html, themeId));
			}

			// Option values in every dropdown come from ClientHelper conversions of the API enums;
			// only the captions come from the language dictionary.
			RowHeadersPlacementDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
				"CrossTabDesignOptionsRowHeadersPlacementColumn").Html, ClientHelper.RowHeaderPlacementToString(ReportCrossTab.RowHeaderPlacement.NewColumn)));
			RowHeadersPlacementDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
				"CrossTabDesignOptionsRowHeadersPlacementHierarchical").Html, ClientHelper.RowHeaderPlacementToString(ReportCrossTab.RowHeaderPlacement.Hierarchical)));


			SortMethodDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
				"CrossTabDesignGroupHeaderSortMethodNone").Html, ClientHelper.SortMethodToString(ReportCrossTabHeader.CrossTabSortMethod.None)));
			SortMethodDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
				"CrossTabDesignGroupHeaderSortMethodHeaderText").Html, ClientHelper.SortMethodToString(ReportCrossTabHeader.CrossTabSortMethod.HeaderText)));
			SortMethodDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
				"CrossTabDesignGroupHeaderSortMethodHeaderNumber").Html, ClientHelper.SortMethodToString(ReportCrossTabHeader.CrossTabSortMethod.HeaderNumber)));
			SortMethodDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
				"CrossTabDesignGroupHeaderSortMethodTabularTotal").Html, ClientHelper.SortMethodToString(ReportCrossTabHeader.CrossTabSortMethod.TabularTotal)));

			SortDirectionDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
				"CrossTabDesignGroupHeaderSortDirectionAscending").Html, ClientHelper.SortDirectionToString(WebReports.Api.wrSortDirection.Ascending)));
			SortDirectionDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
				"CrossTabDesignGroupHeaderSortDirectionDescending").Html, ClientHelper.SortDirectionToString(WebReports.Api.wrSortDirection.Descending)));

			MethodDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("AggTypeSum").Html, ClientHelper.TabulationMethodToString(ReportCrossTabTabulation.TabulationMethod.Sum)));
			MethodDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("AggTypeAvg").Html, ClientHelper.TabulationMethodToString(ReportCrossTabTabulation.TabulationMethod.Avg)));
			MethodDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("AggTypeCount").Html, ClientHelper.TabulationMethodToString(ReportCrossTabTabulation.TabulationMethod.Count)));
			MethodDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("AggTypeMin").Html, ClientHelper.TabulationMethodToString(ReportCrossTabTabulation.TabulationMethod.Min)));
			MethodDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("AggTypeMax").Html, ClientHelper.TabulationMethodToString(ReportCrossTabTabulation.TabulationMethod.Max)));
			MethodDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("AggTypeNone").Html, ClientHelper.TabulationMethodToString(ReportCrossTabTabulation.TabulationMethod.None)));

			ValueDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
				"CrossTabDesignTabulationValueAggregate").Html, ClientHelper.TabulationValueToString(ReportCrossTabTabulation.TabulationValue.Aggregate)));
			ValueDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
				"CrossTabDesignTabulationValuePercOfRow").Html, ClientHelper.TabulationValueToString(ReportCrossTabTabulation.TabulationValue.PercentageOfRow)));
			ValueDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
				"CrossTabDesignTabulationValuePercOfColumn").Html, ClientHelper.TabulationValueToString(ReportCrossTabTabulation.TabulationValue.PercentageOfColumn)));
		}

		/// <summary>
		/// Always adds None first, then two placements chosen by isRow; the column captions read
		/// Left and Right, while their values are TotalPlacement.Before and After.
		/// </summary>
		private void LoadTotalDD(HtmlSelect control, bool isRow)
		{
			control.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
				"CrossTabHeaderTotalPlacementNone").Html, ClientHelper.TotalPlacementToString(ReportCrossTab.TotalPlacement.None)));
			if (isRow)
			{
				control.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
					"CrossTabHeaderTotalPlacementTop").Html, ClientHelper.TotalPlacementToString(ReportCrossTab.TotalPlacement.Top)));
				control.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
					"CrossTabHeaderTotalPlacementBottom").Html, ClientHelper.TotalPlacementToString(ReportCrossTab.TotalPlacement.Bottom)));
			}
			else
			{
				control.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
					"CrossTabHeaderTotalPlacementLeft").Html, ClientHelper.TotalPlacementToString(ReportCrossTab.TotalPlacement.Before)));
				control.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(
					"CrossTabHeaderTotalPlacementRight").Html, ClientHelper.TotalPlacementToString(ReportCrossTab.TotalPlacement.After)));
			}

			// Sets the selection by value to "none", the same starting value for all four total
			// dropdowns.
			control.Value = "none";
		}

		/// <summary>
		/// Builds six columns in order: a resizable name column whose id is the sourceFieldId label
		/// key, formula and edit button columns of width 20 keyed "formula" and "edit", then
		/// Cancel, GroupUp and GroupDown template columns.
		/// </summary>
		private void LoadGroupGrid(GridCtrl grid, string sourceFieldId, bool isHeader)
		{
			HtmTableColumn col = grid.Columns.AddNewColumn();
			col.Key = "name";
			col.Id = sourceFieldId;
			col.Resizable = true;

			col = grid.Columns.AddNewColumn(20);
			col.Key = "formula";
			col.Template.Button.ImageName = "Formula.png";
			col.Template.TemplateType = HtmlTableColumnTemplateType.Button;
			col.Template.Button.Id = "CrossTabDesignHeaderGroupFormulaBtn";
			col.Template.Button.Key = "formula";

			col = grid.Columns.AddNewColumn(20);
			col.Key = "edit";
			col.Template.Button.ImageName = "Edit.png";
			col.Template.TemplateType = HtmlTableColumnTemplateType.Button;
			col.Template.Button.Key = "edit";
			// Only the edit button id tells header grids from the tabulation grid; the formula
			// button id is the same in all three grids.
			if (isHeader)
			{
				col.Template.Button.Id = "CrossTabDesignHeaderGroupEditBtn";
			}
			else
			{
				col.Template.Button.Id = "CrossTabDesignTabulationEditBtn";
			}

			col = grid.Columns.AddNewColumn();
			col.Template.TemplateType = HtmlTableColumnTemplateType.Cancel;

			col = grid.Columns.AddNewColumn();
			col.Template.TemplateType = HtmlTableColumnTemplateType.GroupUp;

			col = grid.Columns.AddNewColumn();
			col.Template.TemplateType = HtmlTableColumnTemplateType.GroupDown;

		}

		/// <summary>
		/// New-report path: saves the client's category selections into the session report and
		/// validates the report before building the preview.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite, false)]
		public static CrossTabPreviewCallbackPackage PreviewNewReportCallback(ClientReportCategories clientCategories, ClientCrossTab clientCrossTab)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			clientCategories.Save(pageInfo);
			pageInfo.Report.Validate();
			return Preview(pageInfo, clientCrossTab);
		}

		/// <summary>
		/// Designer path: applies the posted report data and design grid HTML to the session
		/// PageInfo, then builds the preview.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite, false)]
		public static CrossTabPreviewCallbackPackage PreviewDesignerCallback(string designGridHtml, string reportData, ClientCrossTab clientCrossTab)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			Design.SaveReportData(pageInfo, reportData, designGridHtml);
			return Preview(pageInfo, clientCrossTab);
		}

		/// <summary>
		/// Turns the client definition into a ReportCrossTab, executes it through CrossTabPreview,
		/// and renders the resulting cell collection as HTML.
		/// </summary>
		private static CrossTabPreviewCallbackPackage Preview(PageInfo pageInfo, ClientCrossTab clientCrossTab)
		{
			ReportCrossTab reportCrossTab = clientCrossTab.CreateSafeReportCrossTab(pageInfo);
			CrossTabPreview preview = new CrossTabPreview(pageInfo);
			ExecuteCellCollection executeCellCollection = preview.Preview(reportCrossTab);

			HtmTable htmTable = new HtmTable("wrCrossTabPreviewTable", false);
			// The preview is refused if either dimension reaches 1000. For example, 999 by 999
			// renders, but 1000 rows by 5 columns returns only isPreviewTooBig with a null grid
			// string.
			if (executeCellCollection.RowCnt >= 1000 || executeCellCollection.ColCnt >= 1000)
			{
				return new CrossTabPreviewCallbackPackage() { gridString = null, isPreviewTooBig = true };
			}
			else
			{
				List<CellPos> usedCellList = new List<CellPos>();

				// The table gets one column per result column before any row is added.
				for (int i = 0; i < executeCellCollection.ColCnt; i++)
				{
					htmTable.Columns.AddNewColumn();
				}

				// With hierarchical placement, the first RowHeaders.Count - 1 columns are narrowed
				// to width 5. With 3 row headers, columns 0 and 1 shrink; with 0 or 1 header,
				// nothing changes.
				if (reportCrossTab.RowPlacement == ReportCrossTab.RowHeaderPlacement.Hierarchical)
				{
					for (int i = 0; i < (reportCrossTab.RowHeaders.Count - 1); i++)
					{
						htmTable.Columns[i].Width = 5;
					}
				}

				for (int i = 0; i < executeCellCollection.RowCnt; i++)
				{
					HtmTableRow htmRow = htmTable.Rows.AddNewRow();

					for (int j = 0; j < executeCellCollection.ColCnt; j++)
					{
						bool fillCellFlag = true;
						// usedCellList is matched against the cell's own Row and Col, not against
						// the loop indices.
						Cell cell = executeCellCollection.GetCell(i, j);

						//remove any duplicate cell values that are used the rowspan
						//or colspan
						//instead of actually remove them from the DataTable we just
						//empty out their rendered values
						foreach (CellPos cellPos in usedCellList)
						{
							// A match means an earlier spanning cell already covers this spot. The
							// entry is removed because each position is reached once, and breaking
							// straight after Remove keeps the foreach from continuing over a
							// changed list.
							if ((cellPos.Row == cell.Row) && (cellPos.Col == cell.Col))
							{
								usedCellList.Remove(cellPos);
								fillCellFlag = false;
								break;
							}
						}

						if (fillCellFlag)
						{
							// Only cells not covered by a span are filled, so the anchor of each
							// span gets the content.
							ClientHelper.FillCell(pageInfo, htmRow.Cells[j], cell);

							// Records every position the span covers except the anchor. A cell at
							// row 2, col 3 with RowSpan 2 and ColSpan 2 adds (2,4), (3,3) and
							// (3,4), which are later left empty.
							if (cell.RowSpan > 1 || cell.ColSpan > 1)
							{
								for (int row = 0; row < cell.RowSpan; row++)
								{
									for (int col = 0; col < cell.ColSpan; col++)
									{
										// Offset (0,0) is the anchor just filled, so it is not
										// recorded.
										if ((row == 0) && (col == 0))
										{
										}
										else
										{
											CellPos usedCell = new CellPos(cell.Row + row, cell.Col + col);
											usedCellList.Add(usedCell);
										}
									}
								}
							}
						}
					}
				}
			}

			// Reached only when the result is under the size limit; the rendered table HTML is
			// handed to the callback package.
			return new CrossTabPreviewCallbackPackage(htmTable.Render());
		}
	}
}
