using WebReports.Api.Common;
using WebReports.Api.Reports;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api.CrossTab;

namespace WebReports.UI.Client
{
	public class CrossTabHelper
	{
        public static void CopyCrossTabInReport(PageInfo pageInfo, int crossTabId, int rowIdx, int colIdx)
        {
            // A clone is placed so the copy has its own cross-tab object apart from the source.
            ReportCrossTab crossTab = pageInfo.Report.CrossTabs.GetItem(crossTabId).Clone();            
            Cell cell = pageInfo.Report.Cells.GetCell(rowIdx, colIdx);
            // Pasting onto an empty position needs an anchor cell to place the cross-tab at.
            if (cell == null) { // Cell doesn't exist
                cell = new Cell(pageInfo, rowIdx, colIdx);                
                pageInfo.Report.Cells.Add(cell);
            }

            SetCrossTabInReport(pageInfo, cell.Id, crossTab);
        }

        public static void AddCrossTabToReport(PageInfo pageInfo, int cellId, ClientCrossTab clientCrossTab)
        {
            ReportCrossTab crossTab = clientCrossTab.CreateReportCrossTab(pageInfo);
            SetCrossTabInReport(pageInfo, cellId, crossTab);
            // An existing id means an edit: the new cross-tab has already been placed, so the old
            // definition is removed afterwards.
            if (!string.IsNullOrWhiteSpace(clientCrossTab.Id)) {
                pageInfo.Report.CrossTabs.RemoveItem(int.Parse(clientCrossTab.Id));
            }
        }

        private class CellPos {
            public int Row;
            public int Col;
            public CellPos(int row, int col) {
                Row = row;
                Col = col;
            }
        }

        private static void SetCrossTabInReport(PageInfo pageInfo, int cellId, ReportCrossTab crossTab) {
            Report report = pageInfo.Report;
            Cell cell = report.Cells.GetCellById(cellId);

            // Update cells
            CrossTabBuild builder = new CrossTabBuild(pageInfo);
            ExecuteCellCollection cellCollection = builder.Build(crossTab);

            // Remove previous references to crosstab and delete any columns
            // that won't be required by this object
            CleanReport(pageInfo, report, -1, cell.Row, cell.Col, cellCollection.RowCnt, cellCollection.ColCnt);
            List<CellPos> fillerCells = new List<CellPos>();
            for (int i = 0; i < cellCollection.RowCnt; i++) {
                for (int j = 0; j < cellCollection.ColCnt; j++) {
                    bool insertCurrentCell = true;
                    Cell currCell = cellCollection.GetCell(i, j);

                    // Check that the cells are appropriate
                    foreach (CellPos currFillerCell in fillerCells) {
                        if (currFillerCell.Row == currCell.Row && currFillerCell.Col == currCell.Col ) {
                            fillerCells.Remove(currFillerCell);
                            insertCurrentCell = false;
                            break;                            
                        } 
                    }

                    if (insertCurrentCell) {
                        // Create filler cells
                        if (currCell.RowSpan > 1 || currCell.ColSpan > 1) {
                            for (int x = 0; x < currCell.RowSpan; x++) {
                                for (int y = 0; y < currCell.ColSpan; y++) {
                                    // The top-left position is the spanning cell itself, not a
                                    // filler.
                                    if (x != 0 || y != 0) {
                                        CellPos fillerCell = new CellPos(currCell.Row + x, currCell.Col + y);
                                        fillerCells.Add(fillerCell);
                                    }
                                }
                            }
                        }

                        // Modify cell
                        currCell.Row = cell.Row + currCell.Row;
                        currCell.Col = cell.Col + currCell.Col;
                        currCell.CrossTabFlag = true;
                        currCell.SetType();
                        // Only the top-left cell carries the cross-tab id, marking where the
                        // cross-tab starts.
                        if (i == 0 && j == 0) {
                            currCell.CrossTabId = crossTab.Id;
                        }

                        report.Cells.Add(currCell);
                    }
                }
            }

            // Recreate the sections for those cells crossing adjacent conventional ones
            report.RecreateSections();
            report.CrossTabs.Add(crossTab);
        }

        /// <summary>
        /// Clean the report of old crossTabs, if specified, and muti-purpose
        /// other useful cleanup tasks
        /// </summary>
        /// <param name="report">Selected Report</param>
        /// <param name="crossTabId">Cross-Tab identified; if -1, only useful cleanups will be done; if, otherwise, 
        /// the cross-tab will be removed from report.</param>
        /// <param name="rowIdx">Start RowIdx of target location of Cross-Tab</param>
        /// <param name="colIdx">Start ColIdx of target location of Cross-Tab</param>
        /// <param name="numRows">Number of Rows for the target Cross-Tab</param>
        /// <param name="numCols">Number of Cols for the target Cross-Tab</param>
        private static void CleanReport(PageInfo pageInfo, Report report, int crossTabId, int rowIdx, int colIdx, int numRows, int numCols) {

            // The section is looked up before rows are added, so StartRowNum and EndRowNum refer
            // to the layout before insertion.
            Section section = report.Sections.GetSection(rowIdx, true);

            // Create new columns if necessary
            for (int i = report.Columns.Count; i < colIdx + numCols; i++) {
                report.Columns.Add(new Column(pageInfo));
            }

            // Add Rows if necessary and applicable
            if (section.RowCnt < rowIdx - section.StartRowNum + numRows) {
                Section originalSection = report.Sections.GetSection(rowIdx);
                int extraRows = 0;
                for (int i = section.RowCnt; i < rowIdx - section.StartRowNum + numRows; i++) {
                    Row row = new Row(pageInfo);
                    // New rows copy section type and group break from the first row so they stay
                    // in the same section.
                    row.SectionType = report.Rows[section.StartRowNum].SectionType;
                    row.GroupBreakName = report.Rows[section.StartRowNum].GroupBreakName;
                    report.Rows.Insert(section.EndRowNum + 1, row);
                    extraRows++;
                }

                // Push end of subreport box in case report is nested
                if (section != originalSection && report.Rows[section.EndRowNum].SubreportEndFlag) {
                    report.Rows[section.EndRowNum].SubreportEndFlag = false;
                    report.Rows[section.EndRowNum + extraRows].SubreportEndFlag = true;
                }
            }

            // Remove any old crossTab
            Cell[] oldCrossCells;
            if (crossTabId != -1) {
                oldCrossCells = report.Cells.GetCellsByCrossTabId(crossTabId);
            }
            else {
                oldCrossCells = new Cell[0];
            }

            // A cross-tab anchored at the target cell is replaced, so its whole block is cleared too.
            Cell anchorCell = report.Cells.GetCell(rowIdx, colIdx);
            Cell[] replacedCells = anchorCell == null ? new Cell[0] : report.Cells.GetCellsByCrossTabId(anchorCell.CrossTabId);
            int clearRows = replacedCells.Select(c => c.Row + c.RowSpan - rowIdx).Concat(new[] { numRows }).Max();
            int clearCols = replacedCells.Select(c => c.Col + c.ColSpan - colIdx).Concat(new[] { numCols }).Max();

            foreach (Cell cell in section.Cells)
            {
                // Every cell of the section inside the target grid area (and the replaced
                // cross-tab's block) is cleared; cells belonging to the given cross-tab are kept.
                if (cell.Row >= rowIdx && cell.Row < rowIdx + clearRows && cell.Col >= colIdx && cell.Col < colIdx + clearCols)
                {
                    bool remove = true;
                    foreach (Cell oldCell in oldCrossCells) {
                        if (oldCell == cell) {
                            remove = false;
                            break;
                        }
                    }

                    if (remove) {
                        report.Cells.Remove(cell);
                    }
                }
            }

            // Rows of an old cross-tab below the new one's last row, now empty, go: each would run as an empty line.
            foreach (int row in section.Cells.Where(c => c.CrossTabFlag && c.Row >= rowIdx + numRows).Select(c => c.Row).Distinct().OrderByDescending(r => r)) {
                if (!report.Rows[row].Cells.Any(c => c.IsSaveable)) {
                    report.Rows.RemoveAt(row);
                }
            }
        }

		public CrossTabHelper()
		{
		}
	}
}
