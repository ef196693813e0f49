namespace WebReports.Api.ExpressView
{
    /// <summary>The aggregate of a visualization field as the designers post it (the numbers of CellAggFunction.AggMethod).</summary>
    public enum ExpressViewAggregation { Unassigned = 0, Sum = 1, Count = 2, Avg = 3, Min = 4, Max = 5, CountDistinct = 6 }

    /// <summary>How a chart's data is sorted (the numbers of Charts.ChartDataSortType).</summary>
    public enum ExpressViewDataSortingType { NoSorting = 0, SortByLabels = 1, SortByValues = 2 }

    public enum ExpressViewDataSortingDirection { Ascending = 0, Descending = 1 }
}
