using System.Collections.Generic;
using System.Linq;

namespace WebReports.Api.Common
{
    // The advanced designer's grid: label and row number columns drawn as header cells, header (marker) rows,
    // rows of a height, and css classes, styles and ids on the grid's parts.

    /// <summary>What a column's cells are: report cells, labels (a section's name) or the row numbers.</summary>
    public enum HtmTableColumnType { Normal, LabelColumn, RowNumberColumn }

    /// <summary>An element's attributes by name; one not given reads as null (as the designer's code reads them).</summary>
    public partial class HtmAttributeCollection : Dictionary<string, string>
    {
        public new string this[string name]
        {
            get { string v; return TryGetValue(name, out v) ? v : null; }
            set { base[name] = value; }
        }
    }

    public partial class HtmTableColumn
    {
        public HtmTableColumnType ColumnType { get; set; }
        /// <summary>The column's title (html), also kept as its data-label.</summary>
        public string Label { get; set; }
        public string HeaderCssClass { get; set; }
        public string CssClass { get { return GetAttributeValue("class", ""); } set { Attributes["class"] = value; } }
    }

    public partial class HtmTableCell
    {
        /// <summary>Css properties set beside the cell's look.</summary>
        public Dictionary<string, string> Style { get; } = new Dictionary<string, string>();
        public string CssClass { get { return GetAttributeValue("class", ""); } set { Attributes["class"] = value; } }
        public string ID { get { return GetAttributeValue("id", null); } set { Attributes["id"] = value; } }
    }

    public partial class HtmTableRow
    {
        public string CssClass { get { return GetAttributeValue("class", ""); } set { Attributes["class"] = value; } }
    }

    public partial class HtmTableRowCollection
    {
        /// <summary>A row of header cells only (a marker row, not a report row).</summary>
        public HtmTableRow AddNewHeaderRow()
        {
            HtmTableRow row = AddNewRow();
            row.IsHeader = true;
            row.Cells.ForEach(c => c.IsHeader = true);
            return row;
        }

        /// <summary>A report row of this height (pixels; 0: the default); label and row number columns give header cells.</summary>
        public HtmTableRow AddNewRow(int height)
        {
            HtmTableRow row = AddNewRow();
            if (height > 0)
            {
                row.Height = System.Web.UI.WebControls.Unit.Pixel(height);
                row.Attributes["style"] = "height:" + height + "px";
            }
            foreach (HtmTableCell cell in row.Cells.Where(c => c.Column.ColumnType == HtmTableColumnType.Normal))
            {
                cell.TextAlign = "left";   // an empty place's look until a report cell fills it
                cell.VerticalAlign = "top";
            }
            foreach (HtmTableCell cell in row.Cells.Where(c => c.Column.ColumnType != HtmTableColumnType.Normal))
            {
                cell.IsHeader = true;
                if (cell.Column.ColumnType == HtmTableColumnType.RowNumberColumn)
                    cell.Text = this.Count(r => !r.IsHeader).ToString();
            }
            return row;
        }
    }
}
