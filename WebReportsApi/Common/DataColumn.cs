namespace WebReports.Api.Common
{
    /// <summary>A column that a data object's dropdown query selects besides its field, named Entity.Column.</summary>
    public partial class DataColumn
    {
        public DataColumn(PageInfo pageInfo, string fullName) { FullName = fullName; }

        public string FullName { get; }
    }
}
