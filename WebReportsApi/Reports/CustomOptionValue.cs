using System.Collections.Generic;

namespace WebReports.Api.Reports
{
    /// <summary>The value a report gives a custom option of the setup (by the option's id).</summary>
    public partial class CustomOptionValue
    {
        public string Id { get; set; }
        public string Value { get; set; }
    }

    public partial class Report
    {
        public List<CustomOptionValue> CustomOptionValues { get; set; } = new List<CustomOptionValue>();
    }
}
