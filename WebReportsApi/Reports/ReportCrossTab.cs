using System.Collections.Generic;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    /// <summary>A crosstab of a report: row headers, column headers and the values tabulated where they cross.</summary>
    public partial class ReportCrossTab
    {
        public enum CrossTabCellType { Normal = 0, Original = 1, Header = 2, Total = 3, None = 4 }
        public enum RowHeaderPlacement { Hierarchical = 0, Column = 1, NewColumn = 2, SeparateColumn = 3 }
        public enum TotalPlacement { None = 0, Before = 1, After = 2, Top = 3, Bottom = 4, Left = 5, Right = 6, OMIT = 7 }
    }

    /// <summary>A row or column header of a crosstab and how its values are sorted.</summary>
    public partial class ReportCrossTabHeader
    {
        public enum CrossTabSortMethod { None = 0, HeaderString = 1, HeaderNumber = 2, HeaderText = 3, TabularTotal = 4 }
    }

    /// <summary>A value a crosstab tabulates: its aggregate and whether it shows as a share of its row or column.</summary>
    public partial class ReportCrossTabTabulation
    {
        public enum TabulationMethod { None = 0, Sum = 1, Average = 2, Count = 3, Min = 4, Max = 5, Avg = Average }
        public enum TabulationValue { Aggregate = 0, TabulationPercentOfRow = 1, TabulationPercentOfColumn = 2, PercentageOfRow = TabulationPercentOfRow, PercentageOfColumn = TabulationPercentOfColumn }
    }
}

namespace WebReports.Api.Reports
{
    using System.Linq;

    public partial class ReportCrossTab
    {
        public int Id { get; set; }
        /// <summary>Ids of the cells the crosstab lays out, and the kind of each.</summary>
        public Dictionary<int, CrossTabCellType> CellTypes { get; } = new Dictionary<int, CrossTabCellType>();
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
