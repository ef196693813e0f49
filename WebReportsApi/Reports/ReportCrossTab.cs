using System;
using System.Linq;
using System.Collections.Generic;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    /// <summary>A crosstab of a report: row headers, column headers and the values tabulated where they cross.</summary>
    public partial class ReportCrossTab
    {
        public enum CrossTabCellType { Normal = 0, Original = 1, Header = 2, Total = 3, None = 4 }
        // NewColumn and SeparateColumn are Column: the designers offer and default to a column each by those names
        public enum RowHeaderPlacement { Hierarchical = 0, Column = 1, NewColumn = Column, SeparateColumn = Column }
        public enum TotalPlacement { None = 0, Before = 1, After = 2, Top = 3, Bottom = 4, Left = 5, Right = 6, OMIT = 7 }
    }

    /// <summary>A row or column header of a crosstab and how its values are sorted.</summary>
    public partial class ReportCrossTabHeader
    {
        public ReportCrossTabHeader() { }
        public ReportCrossTabHeader(ReportCrossTab crossTab) { }

        /// <summary>The field (or formula) whose values make the headers.</summary>
        public Cell SourceCell { get; set; }
        public Cell LabelCell { get; set; }
        public Cell TotalCell { get; set; }
        public wrSortDirection SortDirection { get; set; }

        internal ReportCrossTabHeader CloneFor(ReportCrossTab crossTab)
        {
            return new ReportCrossTabHeader(crossTab) { SourceCell = CellCopy.Of(SourceCell), LabelCell = CellCopy.Of(LabelCell), TotalCell = CellCopy.Of(TotalCell),
                TotalPlacement = TotalPlacement, SortMethod = SortMethod, SortDirection = SortDirection, Text = Text };
        }
        public enum CrossTabSortMethod { None = 0, HeaderString = 1, HeaderNumber = 2, HeaderText = 3, TabularTotal = 4 }
    }

    /// <summary>A value a crosstab tabulates: its aggregate and whether it shows as a share of its row or column.</summary>
    public partial class ReportCrossTabTabulation
    {
        public ReportCrossTabTabulation() { }
        public ReportCrossTabTabulation(ReportCrossTab crossTab) { }

        /// <summary>The field (or formula) tabulated.</summary>
        public Cell SourceCell { get; set; }
        public Cell LabelCell { get; set; }
        public TabulationMethod Method { get; set; }
        public TabulationValue Value { get; set; }

        // The look of the tabulated values and of the labels, by the row and column header they total for (null: the plain values).
        readonly Dictionary<Tuple<ReportCrossTabHeader, ReportCrossTabHeader>, Cell> tabStyles = new Dictionary<Tuple<ReportCrossTabHeader, ReportCrossTabHeader>, Cell>();
        readonly Dictionary<object, Cell> labelStyles = new Dictionary<object, Cell>();
        static readonly object plain = new object();

        public Cell GetTabStyle(ReportCrossTabHeader row, ReportCrossTabHeader col)
        {
            Cell cell;
            return tabStyles.TryGetValue(Tuple.Create(row, col), out cell) ? cell : null;
        }

        public void CreateTabStyle(ReportCrossTabHeader row, ReportCrossTabHeader col, Cell style) { tabStyles[Tuple.Create(row, col)] = style; }

        public Cell GetLabelStyle(ReportCrossTabHeader header)
        {
            Cell cell;
            return labelStyles.TryGetValue(header ?? plain, out cell) ? cell : null;
        }

        public void CreateLabelStyle(ReportCrossTabHeader header, Cell style) { labelStyles[header ?? plain] = style; }

        internal ReportCrossTabTabulation CloneFor(ReportCrossTab crossTab)
        {
            var copy = new ReportCrossTabTabulation(crossTab) { SourceCell = CellCopy.Of(SourceCell), LabelCell = CellCopy.Of(LabelCell), Method = Method, Value = Value };
            foreach (var kv in tabStyles.Where(kv => kv.Key.Item1 == null && kv.Key.Item2 == null)) copy.tabStyles[kv.Key] = CellCopy.Of(kv.Value);
            Cell label;
            if (labelStyles.TryGetValue(plain, out label)) copy.labelStyles[plain] = CellCopy.Of(label);
            return copy;
        }
        public enum TabulationMethod { None = 0, Sum = 1, Average = 2, Count = 3, Min = 4, Max = 5, Avg = Average, mcTallySUMA = Sum }
        public enum TabulationValue { Aggregate = 0, TabulationPercentOfRow = 1, TabulationPercentOfColumn = 2, PercentageOfRow = TabulationPercentOfRow, PercentageOfColumn = TabulationPercentOfColumn, mcTotalCell = Aggregate }
    }
}

namespace WebReports.Api.Reports
{
    using System;
    using System.Linq;

    public partial class ReportCrossTab
    {
        static int lastId;
        public ReportCrossTab() { Id = System.Threading.Interlocked.Increment(ref lastId); }
        /// <summary>A crosstab of a report whose cells are given (its id stays clear of theirs).</summary>
        public ReportCrossTab(ReportCellCollection cells) : this() { }

        public int Id { get; set; }
        public string Theme { get; set; } = "custom";
        /// <summary>Column headers repeat on every page.</summary>
        public bool HeaderPerPage { get; set; }
        public RowHeaderPlacement RowPlacement { get; set; }

        /// <summary>A copy of the crosstab with new cells, under a new id.</summary>
        public ReportCrossTab Clone()
        {
            var copy = new ReportCrossTab { Theme = Theme, HeaderPerPage = HeaderPerPage, RowPlacement = RowPlacement };
            copy.RowHeaders.AddRange(RowHeaders.Select(h => h.CloneFor(copy)));
            copy.ColumnHeaders.AddRange(ColumnHeaders.Select(h => h.CloneFor(copy)));
            copy.Tabulations.AddRange(Tabulations.Select(t => t.CloneFor(copy)));
            return copy;
        }
        /// <summary>Ids of the cells the crosstab lays out, and the kind of each.</summary>
        public Dictionary<int, CrossTabCellType> CellTypes { get; } = new Dictionary<int, CrossTabCellType>();
    }

    static class CellCopy
    {
        /// <summary>A new cell with the text, type, look and format of the given one (null for null).</summary>
        public static Cell Of(Cell c)
        {
            if (c == null) return null;
            var copy = new Cell { Type = c.Type, Text = c.Text, SumFlag = c.SumFlag, AggFunction = c.AggFunction, ColSpan = c.ColSpan, RowSpan = c.RowSpan };
            copy.Style.CloneStyle(c.Style);
            copy.Format.CloneFormat(c.Format);
            copy.Conditionals = c.Conditionals;
            return copy;
        }
    }

    public partial class ReportCrossTabCollection : List<ReportCrossTab>
    {
        public ReportCrossTab GetItem(int id) { return this.FirstOrDefault(c => c.Id == id); }
        public void RemoveItem(int id) { RemoveAll(c => c.Id == id); }

        /// <summary>The kind of a crosstab's cell; None for a cell no crosstab holds.</summary>
        public ReportCrossTab.CrossTabCellType GetCrossTabCellType(int cellId)
        {
            foreach (var c in this)
            {
                ReportCrossTab.CrossTabCellType type;
                if (c.CellTypes.TryGetValue(cellId, out type)) return type;
            }
            return ReportCrossTab.CrossTabCellType.None;
        }
    }
}
