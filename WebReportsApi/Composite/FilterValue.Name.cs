namespace WebReports.Api.Composite
{
    public partial class FilterValue
    {
        /// <summary>The filter's name as the schedule wizard sends it (the same text as DisplayName).</summary>
        public string Name { get; set; }
    }
}
