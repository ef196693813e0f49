/*
 * Turns the client-side description of one cross-tab tabulation, held as plain string and integer
 * fields, into a report tabulation object, and converts a report tabulation back into that client
 * form. CreateReportTabulation builds the source and optional label cells, parses the method and
 * value strings, and then creates tab and label styles for the general case, for each row total,
 * for each column total and for each row and column total pair. Each style takes its visual Style
 * from the tabulation at the same position in a style cross-tab, and its Format and Conditionals
 * from the tabulation at OriginalIndex in a base cross-tab. CreateClientTabulation records the
 * report tabulation's position as OriginalIndex, so a later rebuild can find that tabulation's
 * formatting in the base cross-tab.
 */
using System;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using ReportCrossTabTabulation = WebReports.Api.Reports.ReportCrossTabTabulation;
using TabulationMethod = WebReports.Api.Reports.ReportCrossTabTabulation.TabulationMethod;
using TabulationValue = WebReports.Api.Reports.ReportCrossTabTabulation.TabulationValue;

namespace WebReports.UI.Client
{
	/// <summary>
	/// Public fields carry the client state; the defaults give a "tab" source, no label and the
	/// SUM-tally method on the total cell.
	/// </summary>
	public class ClientCrossTabTabulation
	{
		public string Source = "tab";
		public string LabelText = "";
		public string TabMethod = ClientHelper.TabulationMethodToString(TabulationMethod.mcTallySUMA);
		public string TabValue = ClientHelper.TabulationValueToString(TabulationValue.mcTotalCell);
		/// <summary>
		/// Position of this tabulation in the base cross-tab's list; -1, the default, means no base
		/// tabulation is looked up, so no Format or Conditionals are copied.
		/// </summary>
		public int OriginalIndex = -1;

		public ReportCrossTabTabulation CreateReportTabulation(int tabulationIdx, PageInfo pageInfo,
			ReportCrossTab crossTab, ReportCrossTab styleCrossTab, ReportCrossTab baseCrossTab) {
			ReportCrossTabTabulation reportTabulation = new ReportCrossTabTabulation(crossTab);
			// Style comes from the tabulation at the same position in the style cross-tab; if
			// there is no style cross-tab or the position is past its list, styleTabulation is
			// null and plain new cells are used.
			ReportCrossTabTabulation styleTabulation = (styleCrossTab == null || tabulationIdx > styleCrossTab.Tabulations.Count - 1) ? null : styleCrossTab.Tabulations[tabulationIdx];
			// A negative or too-large OriginalIndex gives a null baseTabulation rather than an
			// index error.
			ReportCrossTabTabulation baseTabulation = (baseCrossTab == null || OriginalIndex < 0 || OriginalIndex > baseCrossTab.Tabulations.Count - 1) ? null : baseCrossTab.Tabulations[OriginalIndex];

			reportTabulation.SourceCell = new Cell(pageInfo);
			reportTabulation.SourceCell.Text = Source;
			reportTabulation.SourceCell.SetType();
			// A blank or whitespace label leaves LabelCell unset, and every label style below is
			// skipped on the same test.
			if (!string.IsNullOrWhiteSpace(LabelText)) {
				reportTabulation.LabelCell = new Cell(pageInfo);
				reportTabulation.LabelCell.Text = LabelText;
				reportTabulation.LabelCell.SetType();
			}
			reportTabulation.Method = ClientHelper.StringToTabulationMethod(TabMethod);
			reportTabulation.Value = ClientHelper.StringToTabulationValue(TabValue);

			// Two independent sources feed each style cell: Style from styleTabulation, and Format
			// plus Conditionals from baseTabulation; either may be missing, which leaves that part
			// at the new cell's defaults.
			Cell defaultTabStyle = new Cell(pageInfo);
			Cell generalCell = new Cell(pageInfo);
			if (styleTabulation != null) {
				Cell sourceCell = styleTabulation.GetTabStyle(null, null);
				if (sourceCell != null) {
					defaultTabStyle.Style.CloneStyle(sourceCell.Style);
				}

				sourceCell = styleTabulation.GetLabelStyle(null);
				if (sourceCell != null) {
					generalCell.Style.CloneStyle(sourceCell.Style);
				}
			}
			if (baseTabulation != null) {
				Cell sourceCell = baseTabulation.GetTabStyle(null, null);
				if (sourceCell != null) {
					defaultTabStyle.Format.CloneFormat(sourceCell.Format);
					defaultTabStyle.Conditionals = sourceCell.Conditionals;
				}

				sourceCell = baseTabulation.GetLabelStyle(null);
				if (sourceCell != null) {
					generalCell.Format.CloneFormat(sourceCell.Format);
					generalCell.Conditionals = sourceCell.Conditionals;
				}
			}

			// Null row and column headers key the general style used where no header-specific
			// style applies.
			reportTabulation.CreateTabStyle(null, null, defaultTabStyle);
			if (!string.IsNullOrWhiteSpace(LabelText)) {
				reportTabulation.CreateLabelStyle(null, generalCell);
			}

			// Create row styles
			for (int i = 0; i < crossTab.RowHeaders.Count; i++) {
				ReportCrossTabHeader rowHeader = crossTab.RowHeaders[i];
				if (rowHeader.TotalPlacement != ReportCrossTab.TotalPlacement.OMIT) {
					// Styles are keyed on the next header, wrapping round: with 3 row headers, i =
					// 0 gives 1, i = 1 gives 2 and i = 2 gives 0.
					int rowIdx = (i + 1) % crossTab.RowHeaders.Count;
					defaultTabStyle = new Cell(pageInfo);
					generalCell = new Cell(pageInfo);
					if (styleTabulation != null && rowIdx < styleCrossTab.RowHeaders.Count) {
						// When the style cross-tab has more headers, indexes are aligned from the
						// end: with 4 style headers and 3 here, offset is 1 and rowIdx 0 maps to
						// style header 1; with fewer style headers the offset is 0 and the rowIdx
						// check above bounds the lookup.
						int offset = Math.Max(styleCrossTab.RowHeaders.Count - crossTab.RowHeaders.Count, 0);
						int styleRowIdx = offset + rowIdx;
						Cell sourceCell = styleTabulation.GetTabStyle(styleCrossTab.RowHeaders[styleRowIdx], null);
						if (sourceCell != null) {
							defaultTabStyle.Style.CloneStyle(sourceCell.Style);
						}

						sourceCell = styleTabulation.GetLabelStyle(styleCrossTab.RowHeaders[styleRowIdx]);
						if (sourceCell != null) {
							generalCell.Style.CloneStyle(sourceCell.Style);
						}
					}
					if (baseTabulation != null && rowIdx < baseCrossTab.RowHeaders.Count) {
						int offset = Math.Max(baseCrossTab.RowHeaders.Count - crossTab.RowHeaders.Count, 0);
						int styleRowIdx = offset + rowIdx;
						Cell sourceCell = baseTabulation.GetTabStyle(baseCrossTab.RowHeaders[styleRowIdx], null);
						if (sourceCell != null) {
							defaultTabStyle.Format.CloneFormat(sourceCell.Format);
							defaultTabStyle.Conditionals = sourceCell.Conditionals;
						}

						sourceCell = baseTabulation.GetLabelStyle(baseCrossTab.RowHeaders[styleRowIdx]);
						if (sourceCell != null) {
							generalCell.Format.CloneFormat(sourceCell.Format);
							generalCell.Conditionals = sourceCell.Conditionals;
						}
					}

					reportTabulation.CreateTabStyle(crossTab.RowHeaders[rowIdx], null, defaultTabStyle);
					if (!string.IsNullOrWhiteSpace(LabelText)) {
						reportTabulation.CreateLabelStyle(crossTab.RowHeaders[rowIdx], generalCell);
					}
				}

				// Create general col styles
				for (int j = 0; j < crossTab.ColumnHeaders.Count; j++) {
					ReportCrossTabHeader colHeader = crossTab.ColumnHeaders[j];
					if (colHeader.TotalPlacement != ReportCrossTab.TotalPlacement.OMIT) {
						int colIdx = (j + 1) % crossTab.ColumnHeaders.Count;
						defaultTabStyle = new Cell(pageInfo);
						// Column styles have no label counterpart, so only defaultTabStyle is
						// rebuilt here.
						if (styleTabulation != null && colIdx < styleCrossTab.ColumnHeaders.Count) {
							int offset = Math.Max(styleCrossTab.ColumnHeaders.Count - crossTab.ColumnHeaders.Count, 0);
							int styleColIdx = offset + colIdx;
							Cell sourceCell = styleTabulation.GetTabStyle(null, styleCrossTab.ColumnHeaders[styleColIdx]);
							if (sourceCell != null) {
								defaultTabStyle.Style.CloneStyle(sourceCell.Style);
							}
						}
						if (baseTabulation != null && colIdx < baseCrossTab.ColumnHeaders.Count) {
							int offset = Math.Max(baseCrossTab.ColumnHeaders.Count - crossTab.ColumnHeaders.Count, 0);
							int styleColIdx = offset + colIdx;
							Cell sourceCell = baseTabulation.GetTabStyle(null, baseCrossTab.ColumnHeaders[styleColIdx]);
							if (sourceCell != null) {
								defaultTabStyle.Format.CloneFormat(sourceCell.Format);
								defaultTabStyle.Conditionals = sourceCell.Conditionals;
							}
						}

						reportTabulation.CreateTabStyle(null, crossTab.ColumnHeaders[colIdx], defaultTabStyle);
					}

					// Create specific tab styles
					if (rowHeader.TotalPlacement != ReportCrossTab.TotalPlacement.OMIT && colHeader.TotalPlacement != ReportCrossTab.TotalPlacement.OMIT) {
						int rowIdx = (i + 1) % crossTab.RowHeaders.Count;
						int colIdx = (j + 1) % crossTab.ColumnHeaders.Count;
						defaultTabStyle = new Cell(pageInfo);
						// Both header indexes must fall inside the style cross-tab's lists before
						// the offset mapping is applied.
						if (styleTabulation != null && rowIdx < styleCrossTab.RowHeaders.Count && colIdx < styleCrossTab.ColumnHeaders.Count) {
							int offsetRow = Math.Max(styleCrossTab.RowHeaders.Count - crossTab.RowHeaders.Count, 0);
							int styleRowIdx = offsetRow + rowIdx;
							int offsetCol = Math.Max(styleCrossTab.ColumnHeaders.Count - crossTab.ColumnHeaders.Count, 0);
							int styleColIdx = offsetCol + colIdx;
							Cell sourceCell = styleTabulation.GetTabStyle(styleCrossTab.RowHeaders[styleRowIdx], styleCrossTab.ColumnHeaders[styleColIdx]);
							if (sourceCell != null) {
								defaultTabStyle.Style.CloneStyle(sourceCell.Style);
							}
						}
						if (baseTabulation != null && rowIdx < baseCrossTab.RowHeaders.Count && colIdx < baseCrossTab.ColumnHeaders.Count) {
							int offsetRow = Math.Max(baseCrossTab.RowHeaders.Count - crossTab.RowHeaders.Count, 0);
							int styleRowIdx = offsetRow + rowIdx;
							int offsetCol = Math.Max(baseCrossTab.ColumnHeaders.Count - crossTab.ColumnHeaders.Count, 0);
							int styleColIdx = offsetCol + colIdx;
							Cell sourceCell = baseTabulation.GetTabStyle(baseCrossTab.RowHeaders[styleRowIdx], baseCrossTab.ColumnHeaders[styleColIdx]);
							if (sourceCell != null) {
								defaultTabStyle.Format.CloneFormat(sourceCell.Format);
								defaultTabStyle.Conditionals = sourceCell.Conditionals;
							}
						}

						reportTabulation.CreateTabStyle(crossTab.RowHeaders[rowIdx], crossTab.ColumnHeaders[colIdx], defaultTabStyle);
					}
				}
			}
			return reportTabulation;
		}

		/// <summary>
		/// index should be the tabulation's position in the report cross-tab's list, because it
		/// becomes OriginalIndex and is used to find the base tabulation when the report tabulation
		/// is rebuilt.
		/// </summary>
		public static ClientCrossTabTabulation CreateClientTabulation(ReportCrossTabTabulation reportTabulation, int index) {
			ClientCrossTabTabulation clientTabulation = new ClientCrossTabTabulation();
			clientTabulation.Source = reportTabulation.SourceCell.Text;
			// Without a label cell, LabelText keeps its empty default, so a rebuild creates no
			// label.
			if (reportTabulation.LabelCell != null) {
				clientTabulation.LabelText = reportTabulation.LabelCell.Text;
			}
			clientTabulation.TabMethod = ClientHelper.TabulationMethodToString(reportTabulation.Method);
			clientTabulation.TabValue = ClientHelper.TabulationValueToString(reportTabulation.Value);
			clientTabulation.OriginalIndex = index;
			return clientTabulation;
		}
	}
}
