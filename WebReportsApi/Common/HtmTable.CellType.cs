namespace WebReports.Api.Common
{
    /// <summary>Whether a column's cells are items of the row, or attributes of it.</summary>
    public enum HtmlTableColumnType { Item, Attribute }

    public partial class HtmTableColumn
    {
        public HtmlTableColumnType CellType { get; set; }
    }

    public partial class HtmTableColumnCollection
    {
        public HtmTableColumn AddNewColumn(HtmlTableColumnType columnType)
        {
            HtmTableColumn column = AddNewColumn(1);
            column.CellType = columnType;
            return column;
        }
    }
}
