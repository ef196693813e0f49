using System.Collections.Generic;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.Composite
{
    /// <summary>A report made of other reports (a dashboard, a chained report): the filters and parameters it asks once for all of them.</summary>
    public abstract partial class CompositeReport : ReportObject
    {
        protected CompositeReport(PageInfo pageInfo) : base(pageInfo) { }

        public List<FilterPrompt> FilterPrompts { get; set; } = new List<FilterPrompt>();
        public List<ParameterPrompt> ParameterPrompts { get; set; } = new List<ParameterPrompt>();
    }
}
