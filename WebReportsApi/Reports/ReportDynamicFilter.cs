using System.Collections.Generic;

namespace WebReports.Api
{
    public enum wrFilterType { SingleChoice = 0, MultiChoice = 1, RangeSlider = 2, SingleSlider = 3, Docked = 4 }
}

namespace WebReports.Api.Reports
{
    public enum FilterStyle { Horizontal = 0, Vertical = 1 }

    /// <summary>A filter the report's viewer offers on a field, shown as a choice list, a slider or docked beside the report.</summary>
    public abstract partial class ReportDynamicFilter
    {
        public string Id { get; set; } = System.Guid.NewGuid().ToString("N");
        /// <summary>The field (Entity.Column) or formula the filter is on.</summary>
        public string Text { get; set; }
        public string Title { get; set; }
        /// <summary>The values offered (or chosen), as stored.</summary>
        public List<string> Values { get; set; } = new List<string>();
        public wrFilterOperator Operation { get; set; }
        public wrFilterOperator FilterOperator { get { return Operation; } }
        public wrSortDirection SortDirection { get; set; }
        public bool ShouldDisplay { get; set; } = true;
        /// <summary>Date part the values break on (year, month, ...); empty for none.</summary>
        public string Break { get; set; }
        public CellFormat Format { get; set; } = new CellFormat();
        public abstract wrFilterType FilterType { get; }
    }

    public partial class ReportSingleChoiceDynamicFilter : ReportDynamicFilter { public override wrFilterType FilterType { get { return wrFilterType.SingleChoice; } } }
    public partial class ReportMultiChoiceDynamicFilter : ReportDynamicFilter { public override wrFilterType FilterType { get { return wrFilterType.MultiChoice; } } }
    public partial class ReportRangeSliderDynamicFilter : ReportDynamicFilter { public override wrFilterType FilterType { get { return wrFilterType.RangeSlider; } } }
    public partial class ReportSingleSliderDynamicFilter : ReportDynamicFilter { public override wrFilterType FilterType { get { return wrFilterType.SingleSlider; } } }
    public partial class ReportDockedDynamicFilter : ReportDynamicFilter { public override wrFilterType FilterType { get { return wrFilterType.Docked; } } }

    public partial class ReportDynamicFilterCollection : List<ReportDynamicFilter> { }
}

namespace WebReports.Api.Reports
{
    /// <summary>How a filter dropdown matches the typed value: from it on in the search direction (MinValue), or the values
    /// that start with it or contain it (the filter edit's search mode menu).</summary>
    public enum wrReportFilterSearchMode { MinValue = 0, StartsWith = 1, Contains = 2 }
    /// <summary>Which way a filter dropdown pages through values.</summary>
    public enum DropDownValueSearchDirection { Ascending = 0, Descending = 1, Forward = Ascending, SearchDown = Ascending, SearchUp = Descending }
}
