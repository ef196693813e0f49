using System;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    // Members the REST sessions and report sorts call on a report's sorts.
    public partial class SortCollection
    {
        /// <summary>The sort on this sort text, or null.</summary>
        public Sort GetSort(string sortText)
        {
            return Find(s => string.Equals(s.SortText, sortText, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A new sort, not yet in the collection.</summary>
        public Sort NewSort() { return new Sort(PageInfo.Active); }
    }

    /// <summary>A report's sorts as a client sees them.</summary>
    public partial class ReportSortCollection : SortCollection
    {
        public ReportSortCollection(PageInfo pageInfo) { }
    }
}
