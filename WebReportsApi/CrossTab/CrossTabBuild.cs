using System;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.CrossTab
{
    /// <summary>A block of cells laid out by row and column (a crosstab's cells).</summary>
    public partial class ExecuteCellCollection
    {
        readonly Dictionary<Tuple<int, int>, Cell> cells = new Dictionary<Tuple<int, int>, Cell>();

        public int RowCnt { get; private set; }
        public int ColCnt { get; private set; }

        public void SetCell(int row, int col, Cell cell)
        {
            cell.Row = row;
            cell.Col = col;
            cells[Tuple.Create(row, col)] = cell;
            RowCnt = Math.Max(RowCnt, row + cell.RowSpan);
            ColCnt = Math.Max(ColCnt, col + cell.ColSpan);
        }

        /// <summary>The cell at a place; an empty text cell where none was set.</summary>
        public Cell GetCell(int row, int col)
        {
            Cell cell;
            if (!cells.TryGetValue(Tuple.Create(row, col), out cell))
                cell = new Cell { Type = CellType.Text, Text = "", Row = row, Col = col };
            return cell;
        }
    }
}

namespace WebReports.Api.CrossTab
{
    /// <summary>
    /// Lays a crosstab out as a block of cells: the column headers' rows on top (with their totals to the
    /// right), a row of labels, then the row headers' fields on the left of the tabulated fields, and a total row
    /// for each row header that has one. Each cell is recorded in the crosstab with its kind.
    /// </summary>
    public partial class CrossTabBuild
    {
        readonly PageInfo pageInfo;
        public CrossTabBuild(PageInfo pageInfo) { this.pageInfo = pageInfo; }

        public ExecuteCellCollection Build(ReportCrossTab crossTab)
        {
            var cells = new ExecuteCellCollection();
            int left = Math.Max(1, crossTab.RowHeaders.Count), top = crossTab.ColumnHeaders.Count, tabs = Math.Max(1, crossTab.Tabulations.Count);
            Action<int, int, Cell, ReportCrossTab.CrossTabCellType> put = (r, c, cell, type) =>
            {
                if (cell == null) return;
                cell = Copy(cell);
                cells.SetCell(r, c, cell);
                crossTab.CellTypes[cell.Id] = type;
            };
            for (int h = 0; h < top; h++)
            {
                var header = crossTab.ColumnHeaders[h];
                put(h, left, header.SourceCell, ReportCrossTab.CrossTabCellType.Header);
                if (header.LabelCell != null) put(h, left - 1, header.LabelCell, ReportCrossTab.CrossTabCellType.Header);
                if (HasTotal(header)) put(h, left + tabs, header.TotalCell ?? Text("Total"), ReportCrossTab.CrossTabCellType.Total);
            }
            for (int h = 0; h < crossTab.RowHeaders.Count; h++)
            {
                var header = crossTab.RowHeaders[h];
                put(top, h, header.LabelCell, ReportCrossTab.CrossTabCellType.Header);
                put(top + 1, h, header.SourceCell, ReportCrossTab.CrossTabCellType.Header);
            }
            for (int t = 0; t < crossTab.Tabulations.Count; t++)
            {
                var tab = crossTab.Tabulations[t];
                put(top, left + t, tab.LabelCell, ReportCrossTab.CrossTabCellType.Header);
                put(top + 1, left + t, tab.SourceCell, t == 0 ? ReportCrossTab.CrossTabCellType.Original : ReportCrossTab.CrossTabCellType.Normal);
            }
            int row = top + 2;
            foreach (var header in crossTab.RowHeaders.Where(HasTotal))
                put(row++, crossTab.RowHeaders.IndexOf(header), header.TotalCell ?? Text("Total"), ReportCrossTab.CrossTabCellType.Total);
            if (cells.RowCnt == 0) put(0, 0, Text(""), ReportCrossTab.CrossTabCellType.Normal);
            return cells;
        }

        static bool HasTotal(ReportCrossTabHeader header)
        {
            return header.TotalPlacement != ReportCrossTab.TotalPlacement.None && header.TotalPlacement != ReportCrossTab.TotalPlacement.OMIT;
        }

        static Cell Text(string text) { return new Cell { Type = CellType.Text, Text = text }; }

        static Cell Copy(Cell c)
        {
            var copy = new Cell { Type = c.Type, Text = c.Text, SumFlag = c.SumFlag, AggFunction = c.AggFunction };
            copy.Style.CloneStyle(c.Style);
            copy.Format.CloneFormat(c.Format);
            copy.Conditionals = c.Conditionals;
            return copy;
        }
    }

    /// <summary>The designer's preview of a crosstab: its layout as the build lays it out.</summary>
    public partial class CrossTabPreview
    {
        readonly PageInfo pageInfo;
        public CrossTabPreview(PageInfo pageInfo) { this.pageInfo = pageInfo; }

        public ExecuteCellCollection Preview(ReportCrossTab crossTab) { return new CrossTabBuild(pageInfo).Build(crossTab); }
    }
}
