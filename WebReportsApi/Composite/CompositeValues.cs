using System.Collections.Generic;
using Newtonsoft.Json;
using WebReports.Api.Common;

namespace WebReports.Api.Composite
{
    /// <summary>A filter value a composite report (dashboard tile, chained child) gives one of its reports.</summary>
    public partial class FilterValue
    {
        public FilterValue(PageInfo pageInfo) { }
        [JsonConstructor] public FilterValue() { }

        /// <summary>The filtered field ("Entity.Column") or a formula ("=...").</summary>
        public string DisplayName { get; set; }
        public wrFilterOperator Operator { get; set; }
        public List<FilterValueItem> Values { get; set; } = new List<FilterValueItem>();
        public bool AddFilterWhenMissing { get; set; }
        public bool IsAssignedValue { get; set; } = true;
        /// <summary>Position of the report filter this value is for; -1: the first filter on the field.</summary>
        public int ReportFilterIndex { get; set; } = -1;
    }

    public partial class FilterValueItem
    {
        public string Value { get; set; }
    }

    public partial class ParameterValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string DisplayValue { get; set; }
        public bool IsAssignedValue { get; set; } = true;
    }

    /// <summary>Prompt text that replaces a report filter's own when the composite report prompts.</summary>
    public partial class FilterPrompt
    {
        public FilterPrompt(PageInfo pageInfo) { }
        [JsonConstructor] FilterPrompt() { }

        public string DisplayName { get; set; }
        public string PromptText { get; set; }
        /// <summary>The filter's field text names a report-level parameter.</summary>
        public bool HasReportLevelParameter { get; set; }
    }

    public partial class ParameterPrompt
    {
        public string Name { get; set; }
        public string PromptText { get; set; }
    }
}
