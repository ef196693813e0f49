using System.Collections.Generic;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.Composite
{
    // Members the schedule endpoints use on composite reports' values and prompts.
    public partial class FilterValue
    {
        [Newtonsoft.Json.JsonIgnore] public PageInfo PageInfo { get; set; }
    }

    public partial class FilterPrompt
    {
        /// <summary>Values a scheduled run takes when none is given.</summary>
        public List<string> DefaultValues { get; set; } = new List<string>();
    }

    public partial class ParameterPrompt
    {
        public string DefaultValue { get; set; }
        public string DefaultDisplayValue { get; set; }
    }
}

namespace WebReports.Api.ExpressView
{
    public partial class ExpressView
    {
        public static ExpressView Deserialize(string xml) { return ReportObject.FromXml(PageInfo.Active ?? new PageInfo(), xml) as ExpressView; }

        /// <summary>Binds the view to a session's PageInfo.</summary>
        public void UpdatePageInfo(PageInfo pageInfo) { this.pageInfo = pageInfo; }
    }
}
