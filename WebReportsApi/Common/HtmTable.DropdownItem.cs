namespace WebReports.Api.Common
{
    public partial class HtmlTableColumnTemplateDropdownItem
    {
        /// <summary>An item that shows its value as it is (no language entry).</summary>
        public HtmlTableColumnTemplateDropdownItem(string value) { Text = value; Value = value; }
    }
}
