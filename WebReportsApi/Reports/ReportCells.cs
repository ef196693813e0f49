using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    // The report's cells by place (row, column) as the advanced designer and the crosstabs address them; the
    // cells stay in their rows' lists (a cell's column is its place in its row).
    public partial class Cell
    {
        public Cell(PageInfo pageInfo, int row, int col) { Row = row; Col = col; Type = CellType.Text; Text = ""; }

        public int Row { get; set; }
        public int Col { get; set; }

        /// <summary>Sets the type from the text: '=' starts a formula, a field of the setup (Entity.Column) makes a data cell, else text.</summary>
        public void SetType()
        {
            var text = (Text ?? "").Trim();
            if (text.StartsWith("=")) { Type = CellType.Formula; Text = text.Substring(1); return; }
            var setup = PageInfo.Active == null ? null : PageInfo.Active.SetupData;
            Type = setup != null && setup.Entities.GetColumn(text, false) != null ? CellType.Data : CellType.Text;
        }

        /// <summary>Every field the cell names is a column of the setup's data objects.</summary>
        public bool AreDataFieldsValid
        {
            get
            {
                var setup = PageInfo.Active == null ? null : PageInfo.Active.SetupData;
                if (setup == null || Type == CellType.Text) return true;
                var fields = Type == CellType.Formula ? new CellFormula(Text).Fields : new List<string> { Text };
                return fields.All(f => setup.Entities.GetColumn(f, false) != null);
            }
        }
    }

    public partial class ReportCellCollection : IEnumerable<Cell>
    {
        readonly Report report;
        public ReportCellCollection(Report report) { this.report = report; }

        public IEnumerator<Cell> GetEnumerator()
        {
            for (int r = 0; r < report.Rows.Count; r++)
                for (int c = 0; c < report.Rows[r].Cells.Count; c++)
                {
                    var cell = report.Rows[r].Cells[c];
                    cell.Row = r;
                    cell.Col = c;
                    yield return cell;
                }
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public int Count { get { return this.Count(); } }

        /// <summary>Puts the cell at its row and column (adding detail rows and empty cells up to it), in place of the one there.</summary>
        public void Add(Cell cell)
        {
            while (report.Rows.Count <= cell.Row) report.Rows.Add(new Row { SectionType = "Detail" });
            var cells = report.Rows[cell.Row].Cells;
            while (cells.Count <= cell.Col) cells.Add(new Cell { Type = CellType.Text, Text = "" });
            cells[cell.Col] = cell;
        }

        /// <summary>Empties the cell's place.</summary>
        public void Remove(Cell cell)
        {
            foreach (var row in report.Rows)
            {
                int i = row.Cells.IndexOf(cell);
                if (i >= 0) row.Cells[i] = new Cell { Type = CellType.Text, Text = "" };
            }
        }

        public void Clear() { report.Rows.ForEach(r => r.Cells.Clear()); }

        public Cell GetCell(int row, int col) { return row < report.Rows.Count && col < report.Rows[row].Cells.Count ? this.First(c => c.Row == row && c.Col == col) : null; }
        public Cell GetCellById(int id) { return this.FirstOrDefault(c => c.Id == id); }

        /// <summary>The cells a crosstab lays out.</summary>
        public Cell[] GetCellsByCrossTabId(int crossTabId)
        {
            var crossTab = report.CrossTabs.GetItem(crossTabId);
            return crossTab == null ? new Cell[0] : this.Where(c => crossTab.CellTypes.ContainsKey(c.Id)).ToArray();
        }

        /// <summary>Sets each cell's type from its text.</summary>
        public void SetCellTypes() { foreach (var c in this) if (c.Type != CellType.Formula) c.SetType(); }

        /// <summary>Drops the empty cells at the ends of the rows.</summary>
        public void Validate()
        {
            foreach (var row in report.Rows)
                while (row.Cells.Count > 0 && string.IsNullOrEmpty(row.Cells[row.Cells.Count - 1].Text) && !row.Cells[row.Cells.Count - 1].IsSaveable)
                    row.Cells.RemoveAt(row.Cells.Count - 1);
        }
    }

    /// <summary>Rows next to each other of one section (and group).</summary>
    public partial class Section
    {
        public int StartRowNum { get; set; }
        public int EndRowNum { get; set; }
        public int RowCnt { get { return EndRowNum - StartRowNum + 1; } }
        public List<Cell> Cells { get; set; } = new List<Cell>();
    }

    public partial class SectionCollection : List<Section>
    {
        public SectionCollection(Report report)
        {
            var cells = report.Cells.ToList();
            for (int r = 0; r < report.Rows.Count; r++)
            {
                var row = report.Rows[r];
                if (Count == 0 || report.Rows[r - 1].SectionType != row.SectionType || report.Rows[r - 1].GroupBreakName != row.GroupBreakName
                    || row.SubreportStartFlag || report.Rows[r - 1].SubreportEndFlag)
                    Add(new Section { StartRowNum = r, SectionType = row.SectionType, GroupBreakName = row.GroupBreakName });
                this[Count - 1].EndRowNum = r;
                this[Count - 1].Rows.Add(row);
            }
            foreach (var s in this) s.Cells = cells.Where(c => c.Row >= s.StartRowNum && c.Row <= s.EndRowNum).ToList();
            NestSubreports();
        }

        /// <summary>The section holding the row; for a row past the end, the last section (or an empty one) when asked, else null.</summary>
        public Section GetSection(int row, bool lastWhenPastEnd = false)
        {
            var section = this.FirstOrDefault(s => row >= s.StartRowNum && row <= s.EndRowNum);
            if (section == null && lastWhenPastEnd) section = this.LastOrDefault() ?? new Section { StartRowNum = 0, EndRowNum = -1 };
            return section;
        }

        /// <summary>Sections here are worked out from the rows, so their breaks always line up; nothing to mend.</summary>
        public void ValidateSectionBreaks() { }
    }

    public partial class Report
    {
        public ReportCellCollection Cells { get { return new ReportCellCollection(this); } }
        public SectionCollection Sections { get { return new SectionCollection(this); } }
        /// <summary>Sections follow the rows, so nothing is kept to rebuild.</summary>
        public void RecreateSections() { }
    }
}
