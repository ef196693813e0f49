namespace WebReports.Api.Execute
{
    // The looks the crosstab wizard saves, carried by a crosstab's output cells (which have no design row) for the html run.
    public partial class OutputRow
    {
        /// <summary>Each cell's look (null: none) where the row has no design row to take it from.</summary>
        public Reports.CellStyle[] Looks;
    }
}
