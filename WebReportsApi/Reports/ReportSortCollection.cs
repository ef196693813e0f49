using System;
using System.Collections.Generic;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    /// <summary>A report's sorts (Report.Sorts is one): found by sort text, new ones made by NewSort.</summary>
    public partial class ReportSortCollection : List<Sort>
    {
        public ReportSortCollection() { }

        public ReportSortCollection(PageInfo pageInfo) { this.pageInfo = pageInfo; }

        PageInfo pageInfo;

        /// <summary>The sort on this sort text, or null.</summary>
        public Sort GetSort(string sortText)
        {
            return Find(s => string.Equals(s.SortText, sortText, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A new sort, not yet in the collection.</summary>
        public Sort NewSort() { return new Sort(pageInfo ?? PageInfo.Active); }
    }
}
