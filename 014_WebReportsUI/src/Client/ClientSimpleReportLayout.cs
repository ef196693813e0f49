/*
 * Converts between a client-side layout model of a simple tabular report and the report definition
 * held by an ExpressReportBuilder. Save writes columns, groups, group and report totals, page
 * header, page footer, shading and detail-row suppression into a builder made from the PageInfo,
 * in that order, and changes the layout's own flags and spans as it goes. Load does the reverse
 * and builds a fresh layout from a builder. Both match groups to the report's sorts by sort text
 * or first entity name, so by default a group with no matching sort is neither written nor read.
 * Each column keeps one group-total cell per entry in Groups, at the same position, so those two
 * lists must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.ReportBuild;

namespace WebReports.UI.Client
{
	/// <summary>
	/// Client-side layout of a simple report, with plain public fields so it can be filled from or
	/// handed to the client and then passed to Save.
	/// </summary>
	public class ClientSimpleReportLayout
	{
		public ClientSimpleReportLayout() { }

		public ClientSimpleReportLayoutPageHeader PageHeader = new ClientSimpleReportLayoutPageHeader();
		public ClientSimpleReportLayoutPageFooter PageFooter = new ClientSimpleReportLayoutPageFooter();
		/// <summary>
		/// Data columns from left to right; each column's GroupTotalCells list follows the order of
		/// Groups.
		/// </summary>
		public List<ClientSimpleReportLayoutColumn> Columns = new List<ClientSimpleReportLayoutColumn>();
		/// <summary>
		/// Groups in client order; Save reorders them by the report's sorts before writing, but
		/// still finds group-total cells by position in this list.
		/// </summary>
		public List<ClientSimpleReportLayoutGroup> Groups = new List<ClientSimpleReportLayoutGroup>();
		public ClientSectionShading SectionShading = new ClientSectionShading();
		public bool SuppressDetailRow;
		public bool HasReportTotal;


		/// <summary>
		/// Returns false only when there are no columns and createSimpleIfEmpty is false; every
		/// other path writes into the builder and returns true. With groupsMustHaveSort true,
		/// groups without a matching report sort are left out.
		/// </summary>
		public bool Save(PageInfo pageInfo, bool createSimpleIfEmpty = true, bool groupsMustHaveSort = true)
		{
			var builder = new ExpressReportBuilder(pageInfo);

			// Dashboard designs never get a title, so this is cleared first and the title branches
			// below are skipped.
			if (pageInfo.SetupData.ReportDesignerMode == wrReportDesignerMode.DashboardDesigner)
			{
				PageHeader.HasTitle = false;
			}

			if (Columns.Count == 0)
			{
				if (!createSimpleIfEmpty)
				{
					return false;
				}

				// An empty layout becomes five blank columns. Each gets one empty group-total cell
				// per group, so the positional lookup in the group loop below finds a cell for
				// every group.
				for (var i = 0; i < 5; ++i)
				{
					var blankColumn = new ClientSimpleReportLayoutColumn();
					foreach (var blankGroup in Groups)
						blankColumn.GroupTotalCells.Add(new ClientCell());
					Columns.Add(blankColumn);
				}

				if (pageInfo.SetupData.ReportDesignerMode != wrReportDesignerMode.DashboardDesigner || builder.HasPageHeader)
				{
					// A default title is added only if a title was still wanted; its span of 5
					// covers the five blank columns, and it shows the report's base name in bold,
					// 14, centred.
					if (PageHeader != null && PageHeader.HasTitle)
					{
						PageHeader.HasTitle = true;
						PageHeader.TitleColSpan = 5;
						PageHeader.TitleCell.Text = pageInfo.Report.BaseName;
						PageHeader.TitleCell.Style.Bold = true;
						PageHeader.TitleCell.Style.Size = 14;
						PageHeader.TitleCell.Style.HorizontalAlign = "center";
					}
				}
			}

			foreach (var column in Columns)
			{
				// AddDataColumn returns the builder's index for the new column, which all the
				// per-column getters below use.
				var i = builder.AddDataColumn(column.Width, column.HeaderCell.Text, column.BodyCell.Text,
					ClientHelper.StringToAggMethod(column.AggregateMethod));

				var headerCell = builder.GetDataHeaderCell(i);
				column.HeaderCell.Save(pageInfo, headerCell, true);
				// The header text goes in as column info, except in dashboard mode, where null is
				// passed.
				builder.SetColumnInfo(i, pageInfo.SetupData.ReportDesignerMode == wrReportDesignerMode.DashboardDesigner ? null : column.HeaderCell.Text);

				var cell = builder.GetDataCell(i);
				column.BodyCell.Save(pageInfo, cell);
			}


			if (Groups.Count > 0)
			{
				// Groups are gathered in report sort order, not client order, and Contains stops a
				// group that matches two sorts from being added twice. Example: sorts [Region,
				// Year] and Groups [Year, Region] give [Region, Year].
				var groups = new List<ClientSimpleReportLayoutGroup>();
				foreach (var sort in pageInfo.Report.Sorts)
				{
					for (var j = 0; j < Groups.Count; ++j)
					{
						var groupName = Groups[j].Name;
						if (groupName == sort.SortText || groupName == sort.EntityNames[0])
						{
							if (!groups.Contains(Groups[j]))
								groups.Add(Groups[j]);
						}
					}
				}
				// When sorts are not required, unmatched groups are appended after the matched
				// ones, in their client order.
				if (!groupsMustHaveSort)
				{
					for (var j = 0; j < Groups.Count; ++j)
					{
						if (!groups.Contains(Groups[j]))
							groups.Add(Groups[j]);
					}
				}

				for (var j = 0; j < groups.Count; ++j)
				{
					var group = groups[j];
					var groupName = group.Name;
					// The header text is passed as null when the group has no header cell.
					builder.AddGroup(groupName, group.HasHeader, group.HasSpace, group.HeaderCell != null ? group.HeaderCell.Text : null, group.HasTotal);

					if (group.HasHeader && group.HeaderCell != null)
					{
						var headerCell = builder.GetGroupHeaderCell(group.Name);
						group.HeaderCell.Save(pageInfo, headerCell, false);
					}

					if (group.HasSpace && group.SpaceCell != null)
					{
						var spaceCell = builder.GetGroupSpaceCell(group.Name);
						group.SpaceCell.Save(pageInfo, spaceCell, false);
					}

					if (group.HasTotal)
					{
						for (var m = 0; m < Columns.Count; ++m)
						{
							// Groups.IndexOf maps the reordered group back to its client position,
							// where that column's total cell is stored. The last argument is true
							// only for text-concatenation columns.
							Columns[m].GroupTotalCells[Groups.IndexOf(groups[j])].Save(pageInfo, builder.GetGroupTotalCell(groupName, m),
								builder.GetAggregateMethod(m) == CellAggFunction.AggMethod.ExTextConcat);
						}
					}
				}
			}

			// Adds one report-total row and saves each column's TotalCell into that row.
			if (HasReportTotal)
			{
				builder.AddReportTotal();

				for (var m = 0; m < Columns.Count; ++m)
				{
					Columns[m].TotalCell.Save(pageInfo, builder.GetReportTotalCell(m),
						builder.GetAggregateMethod(m) == CellAggFunction.AggMethod.ExTextConcat);
				}
			}

			// The page header is written only outside dashboard mode; the footer below has no such
			// check.
			if (pageInfo.SetupData.ReportDesignerMode != wrReportDesignerMode.DashboardDesigner)
			{
				if (PageHeader.HasTitle || PageHeader.HasImage)
				{
					// With both a title and an image but fewer than two data columns, the image is
					// dropped.
					if (PageHeader.HasTitle && PageHeader.HasImage && builder.NumDataColumns < 2)
					{
						PageHeader.HasImage = false;
					}

					if (PageHeader.HasImage && PageHeader.ImageCell != null)
					{
						// An image with blank text, or text containing "NoPreview.", counts as no
						// image, and the title takes over its columns. Example: TitleColSpan 3 and
						// ImageColSpan 2 give a title span of 5.
						if (string.IsNullOrWhiteSpace(PageHeader.ImageCell.Text) || PageHeader.ImageCell.Text.Contains("NoPreview."))
						{
							PageHeader.HasImage = false;
							if (PageHeader.HasTitle)
							{
								PageHeader.TitleColSpan += PageHeader.ImageColSpan;
							}
						}
					}

					// The header cells are fetched from the builder only after AddPageHeader, so
					// they are the cells of the header just added.
					builder.AddPageHeader(PageHeader.HasTitle, PageHeader.HasImage, PageHeader.IsTitleLeft, PageHeader.TitleColSpan, PageHeader.ImageColSpan, PageHeader.ImageCell != null ? PageHeader.ImageCell.Text : "");

					var separatorCell = builder.PageHeaderSeparatorCell;
					PageHeader.SeparatorCell.Save(pageInfo, separatorCell);

					if (PageHeader.HasTitle && PageHeader.TitleCell != null)
					{
						var titleCell = builder.PageHeaderTitleCell;
						PageHeader.TitleCell.Save(pageInfo, titleCell, true);
					}

					if (PageHeader.HasImage && PageHeader.ImageCell != null)
					{
						var imageCell = builder.PageHeaderImageCell;
						PageHeader.ImageCell.Save(pageInfo, imageCell);
					}
				}
			}

			// The footer follows the same rules as the header: its image is dropped for fewer than
			// two columns or a blank or "NoPreview." image, and the number widens to fill the gap.
			if (PageFooter.HasNumber || PageFooter.HasImage)
			{
				if (PageFooter.HasNumber && PageFooter.HasImage && builder.NumDataColumns < 2)
				{
					PageFooter.HasImage = false;
				}

				if (PageFooter.HasImage && PageFooter.ImageCell != null)
				{
					if (string.IsNullOrWhiteSpace(PageFooter.ImageCell.Text) || PageFooter.ImageCell.Text.Contains("NoPreview."))
					{
						PageFooter.HasImage = false;
						if (PageFooter.HasNumber)
						{
							PageFooter.NumberColSpan += PageFooter.ImageColSpan;
						}
					}
				}

				builder.AddPageFooter(PageFooter.HasNumber, PageFooter.HasImage, PageFooter.IsNumberLeft, PageFooter.NumberColSpan, PageFooter.ImageColSpan, PageFooter.ImageCell != null ? PageFooter.ImageCell.Text : "");

				if (PageFooter.HasNumber && PageFooter.NumberCell != null)
				{
					var numberCell = builder.PageFooterNumberCell;
					PageFooter.NumberCell.Save(pageInfo, numberCell);
				}

				if (PageFooter.HasImage && PageFooter.ImageCell != null)
				{
					var imageCell = builder.PageFooterImageCell;
					PageFooter.ImageCell.Save(pageInfo, imageCell);
				}
			}

			// Shading colours and detail-row suppression are copied over last.
			builder.ShadingPattern = SectionShading.Colors;
			builder.SuppressDetailRow = SuppressDetailRow;

			return true;
		}


		/// <summary>
		/// Reads with a new builder for the PageInfo and requires groups to match a sort.
		/// </summary>
		public static ClientSimpleReportLayout Load(PageInfo pageInfo)
		{
			return Load(pageInfo, new ExpressReportBuilder(pageInfo));
		}

		/// <summary>
		/// Builds a new layout from the builder's current state; any section the builder lacks
		/// keeps the layout's defaults.
		/// </summary>
		public static ClientSimpleReportLayout Load(PageInfo pageInfo, ExpressReportBuilder builder, bool groupsMustHaveSort = true)
		{
			var layout = new ClientSimpleReportLayout();

			var separatorCell = builder.PageHeaderSeparatorCell;
			if (separatorCell != null)
			{
				layout.PageHeader.SeparatorCell = ClientCell.Load(pageInfo, separatorCell);
			}

			var titleCell = builder.PageHeaderTitleCell;
			if (titleCell != null)
			{
				layout.PageHeader.IsTitleLeft  = builder.IsPageHeaderTitleLeft;
				layout.PageHeader.TitleColSpan = titleCell.ColSpan;
				layout.PageHeader.TitleCell    = ClientCell.Load(pageInfo, titleCell, true);
			}
			else
			{
				// HasTitle defaults to true, so it must be cleared when the builder has no title
				// cell.
				layout.PageHeader.HasTitle = false;
			}

			var imageCell = builder.PageHeaderImageCell;
			if (imageCell != null)
			{
				layout.PageHeader.HasImage     = true;
				layout.PageHeader.IsImageLeft  = builder.IsPageHeaderImageLeft;
				layout.PageHeader.ImageColSpan = imageCell.ColSpan;
				layout.PageHeader.ImageCell    = ClientCell.Load(pageInfo, imageCell, true);
			}

			// Title and image are forced to opposite sides: if both report left, the image moves
			// right, and if neither does, it moves left.
			if (layout.PageHeader.IsTitleLeft == layout.PageHeader.IsImageLeft)
			{
				layout.PageHeader.IsImageLeft = !layout.PageHeader.IsImageLeft;
			}

			var groupNames = builder.GroupNames;
			if (groupNames.Count > 0)
			{
				var groups = new List<string>();
				// Keeps only groups that match a sort, in sort order, as Save does; otherwise the
				// builder's list is used as it stands.
				if (groupsMustHaveSort)
				{
					foreach (var sort in pageInfo.Report.Sorts)
					{
						for (var j = 0; j < groupNames.Count; ++j)
						{
							var groupName = groupNames[j];
							if (groupName == sort.SortText || groupName == sort.EntityNames[0])
							{
								if (!groups.Contains(groupNames[j]))
									groups.Add(groupNames[j]);
							}
						}
					}
				}
				else
				{
					groups = groupNames;
				}

				foreach (var groupName in groups)
				{
					var group = new ClientSimpleReportLayoutGroup();
					group.Name = groupName;
					group.HasHeader = builder.HasGroupHeader(groupName);
					// A missing header or space cell is replaced with an empty cell rather than
					// left null.
					group.HeaderCell = group.HasHeader ? ClientCell.Load(pageInfo, builder.GetGroupHeaderCell(groupName), true) : new ClientCell();
					group.HasSpace = builder.HasGroupSpace(groupName);
					group.SpaceCell = group.HasSpace ? ClientCell.Load(pageInfo, builder.GetGroupSpaceCell(groupName), true) : new ClientCell();
					group.HasTotal = builder.HasGroupTotal(groupName);
					layout.Groups.Add(group);
				}
			}

			// Columns are read after groups because each column needs one group-total cell for
			// each loaded group, in layout.Groups order, to match the positional lookup in Save.
			for (var i = 0; i < builder.NumDataColumns; ++i)
			{
				var column = new ClientSimpleReportLayoutColumn();
				var cell = builder.GetDataCell(i);

				column.Width = builder.GetColumnWidth(i);

				if (cell != null)
				{
					var entities = cell.Entities;
					if (entities.Length > 0)
					{
						// Category is the name of the first entity in the body cell; it stays
						// empty when there is none.
						column.Category = entities[0].Name;
					}
					column.BodyCell = ClientCell.Load(pageInfo, builder.GetDataCell(i), true);
					// The aggregate method is read only when a body cell exists; otherwise it
					// keeps the default "none".
					column.AggregateMethod = ClientHelper.AggMethodToString(builder.GetAggregateMethod(i));
				}
				else
				{
					column.BodyCell = new ClientCell();
				}

				var headerCell = builder.GetDataHeaderCell(i);
				column.HeaderCell = headerCell != null ? ClientCell.Load(pageInfo, headerCell, true) : new ClientCell();

				foreach (var group in layout.Groups)
				{
					var groupTotalCell = builder.GetGroupTotalCell(group.Name, i);
					if (groupTotalCell != null)
					{
						column.GroupTotalCells.Add(ClientCell.Load(pageInfo, groupTotalCell, builder.GetAggregateMethod(i) == CellAggFunction.AggMethod.ExTextConcat));
					}
					else
					{
						column.GroupTotalCells.Add(new ClientCell());
					}
				}

				// TotalCell is loaded only when the report has a total row; otherwise it keeps its
				// default empty cell.
				if (builder.HasReportTotal)
				{
					var reportTotalCell = builder.GetReportTotalCell(i);
					if (reportTotalCell != null)
					{
						column.TotalCell = ClientCell.Load(pageInfo, reportTotalCell, builder.GetAggregateMethod(i) == CellAggFunction.AggMethod.ExTextConcat);
					}
					else
					{
						column.TotalCell = new ClientCell();
					}
				}

				layout.Columns.Add(column);
			}

			layout.HasReportTotal = builder.HasReportTotal;

			var numberCell = builder.PageFooterNumberCell;
			if (numberCell != null)
			{
				layout.PageFooter.HasNumber = true;
				layout.PageFooter.IsNumberLeft = builder.IsPageFooterNumberLeft;
				layout.PageFooter.NumberColSpan = numberCell.ColSpan;
				layout.PageFooter.NumberCell = ClientCell.Load(pageInfo, numberCell);
			}

			imageCell = builder.PageFooterImageCell;
			if (imageCell != null)
			{
				layout.PageFooter.HasImage = true;
				layout.PageFooter.IsImageLeft = builder.IsPageFooterImageLeft;
				layout.PageFooter.ImageColSpan = imageCell.ColSpan;
				layout.PageFooter.ImageCell = ClientCell.Load(pageInfo, imageCell, true);
			}

			// The same opposite-side rule as the header, applied to page number and image.
			if (layout.PageFooter.IsNumberLeft == layout.PageFooter.IsImageLeft)
			{
				layout.PageFooter.IsImageLeft = !layout.PageFooter.IsImageLeft;
			}

			layout.SectionShading.Colors = builder.ShadingPattern;
			layout.SuppressDetailRow = builder.SuppressDetailRow;

			return layout;
		}
	}

	/// <summary>
	/// Page header settings. By default it has a title on the left and no image.
	/// </summary>
	public class ClientSimpleReportLayoutPageHeader
	{
		public bool HasTitle = true;
		public bool IsTitleLeft = true;
		public int TitleColSpan = 1;
		public ClientCell TitleCell = new ClientCell();

		public bool HasImage = false;
		public bool IsImageLeft = false;
		public int ImageColSpan = 1;
		public ClientCell ImageCell = new ClientCell();

		public ClientCell SeparatorCell = new ClientCell();
	}

	/// <summary>
	/// Page footer settings. By default it has neither a page number nor an image.
	/// </summary>
	public class ClientSimpleReportLayoutPageFooter
	{
		public bool HasNumber = false;
		public bool IsNumberLeft = true;
		public int NumberColSpan = 1;
		public ClientCell NumberCell = new ClientCell();

		public bool HasImage = false;
		public bool IsImageLeft = false;
		public int ImageColSpan = 1;
		public ClientCell ImageCell = new ClientCell();
	}

	/// <summary>
	/// One data column. AggregateMethod is a string converted to and from the builder's enum
	/// through ClientHelper.
	/// </summary>
	public class ClientSimpleReportLayoutColumn
	{
		public int Width = 100;
		public string Category = "";

		public ClientCell HeaderCell = new ClientCell();
		public ClientCell BodyCell = new ClientCell();
		public ClientCell TotalCell = new ClientCell();
		/// <summary>
		/// One cell per group, at the same position as that group in the layout's Groups list.
		/// </summary>
		public List<ClientCell> GroupTotalCells = new List<ClientCell>();

		public string AggregateMethod = "none";
	}

	/// <summary>
	/// A grouping level. Name is compared with a sort's text or first entity name to decide whether
	/// the group is kept.
	/// </summary>
	public class ClientSimpleReportLayoutGroup
	{
		public bool HasHeader;
		public bool HasTotal;
		public bool HasSpace;

		public ClientCell HeaderCell = new ClientCell();
		public ClientCell SpaceCell = new ClientCell();

		public string Name = "";
	}
}
