using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;

namespace WebReports.Api.Common
{
    public enum HtmlTableColumnTemplateType
    {
        Text, String, Label, Html, Value, Key, Index, Blank, DummyTd, DummyTh, Element, Image, IconTemplate,
        Dropdown, DropDown, DropDownList, Combobox, NonSelectionDropdown, DropDownFilterType, DropDownSortDirection,
        ComparisonOperator, AndOr, Options, Select, RowSelect, Multirow, TextBox, Edit, ClickToEdit, CheckBox, Checkbox,
        ClientCheckBox, WebReportsRadioButton, Button, ButtonA, Buttons, FaButton, ImageButton, SelectFewButtonsContainer,
        AddRowButton, Delete, DeleteButton, DeleteFilter, DeleteIcon, DeleteRowButton, Remove, RemoveButton, Cancel, Copy,
        Paste, Drag, Move, MoveUp, MoveDown, MoveUpDown, MoveTicker, UpDownButtons, GroupUp, GroupDown, Sort, Banner,
        SectionShadingFrom, SectionShadingTo, Custom, CustomTemplate, CustomUserControl, CustomUserControlInputControl,
        UserControl, Control, WebControl, ClientPlugin
    }

    /// <summary>Where a new column goes.</summary>
    public enum ColumnCreatePosition { Last }

    /// <summary>What a column's cells hold besides their text: an image, or a row attribute.</summary>
    public enum HtmlTableColumnIdType { Normal, Image, RowAttribute }

    public enum HtmlTableColumnTemplateDropdownItemType { Normal, None, Default, Text, Language, LanguageTag, Option, Change }

    public partial class HtmlTableColumnTemplateDropdownItem
    {
        public string LanguageId, Text, Value;
        public HtmlTableColumnTemplateDropdownItemType ItemType;

        public HtmlTableColumnTemplateDropdownItem(string languageId, string value) : this(languageId, value, value) { }

        public HtmlTableColumnTemplateDropdownItem(string languageId, string text, string value,
            HtmlTableColumnTemplateDropdownItemType itemType = HtmlTableColumnTemplateDropdownItemType.Normal)
        {
            LanguageId = languageId; Text = text; Value = value; ItemType = itemType;
        }
    }

    public partial class HtmlTableColumnTemplateDropdown
    {
        public List<HtmlTableColumnTemplateDropdownItem> Items { get; } = new List<HtmlTableColumnTemplateDropdownItem>();
    }

    public partial class HtmlTableColumnTemplateCustom
    {
        public Control UserControl { get; set; }
    }

    public partial class HtmlTableColumnTemplate
    {
        public HtmlTableColumnTemplateType TemplateType { get; set; }
        public HtmlTableColumnTemplateDropdown Dropdown { get; } = new HtmlTableColumnTemplateDropdown();
        public HtmlTableColumnTemplateCustom Custom { get; } = new HtmlTableColumnTemplateCustom();
    }

    public partial class HtmTableColumn
    {
        public string Id { get; set; }
        public string Key { get; set; }
        public bool Resizable { get; set; }
        /// <summary>Relative width of the column (1 when not given).</summary>
        public int Width { get; set; } = 1;
        public HtmlTableColumnIdType IdType { get; set; }
        public HtmlTableColumnTemplate Template { get; } = new HtmlTableColumnTemplate();
    }

    public partial class HtmTableColumnCollection : List<HtmTableColumn>
    {
        public HtmTableColumn AddNewColumn() { return AddNewColumn(1); }

        public HtmTableColumn AddNewColumn(int width)
        {
            var column = new HtmTableColumn { Width = width, Key = "c" + Count };
            Add(column);
            return column;
        }

        public HtmTableColumn AddNewColumn(ColumnCreatePosition position)
        {
            return AddNewColumn(1);
        }

        public HtmTableColumn AddNewColumn(HtmlTableColumnIdType idType)
        {
            HtmTableColumn column = AddNewColumn(1);
            column.IdType = idType;
            return column;
        }
    }

    /// <summary>A grid cell: its text (HTML), value, the selected value of a dropdown, or an object for a custom control.</summary>
    public partial class HtmTableCell
    {
        public HtmTableColumn Column { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
        public string SelectedValue { get; set; }
        public object ObjectValue { get; set; }
    }

    public partial class HtmTableCellCollection : List<HtmTableCell>
    {
        /// <summary>The cell of the column with this key.</summary>
        public HtmTableCell GetCell(string key) { return Find(c => c.Column.Key == key); }
    }

    public partial class HtmTableRowBase
    {
        public HtmTableCellCollection Cells { get; } = new HtmTableCellCollection();
        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();
    }

    public partial class HtmTableRow : HtmTableRowBase { }

    public partial class HtmTableRowCollection : List<HtmTableRow>
    {
        readonly HtmTableColumnCollection columns;

        public HtmTableRowCollection(HtmTableColumnCollection columns) { this.columns = columns; }

        /// <summary>A new row with one cell per column.</summary>
        public HtmTableRow AddNewRow()
        {
            var row = new HtmTableRow();
            foreach (HtmTableColumn column in columns)
                row.Cells.Add(new HtmTableCell { Column = column });
            Add(row);
            return row;
        }
    }

    /// <summary>
    /// A grid as an HTML table: a header row naming each column (language id, key, template) and one row per
    /// data row; dropdown columns render a select with the cell's value selected, custom columns their control.
    /// </summary>
    public partial class HtmTable
    {
        public HtmTableColumnCollection Columns { get; }
        public HtmTableRowCollection Rows { get; }
        public HtmTableRowBase HeaderRow { get; } = new HtmTableRowBase();
        public List<string> Scripts { get; } = new List<string>();
        public string CssClass { get; set; }
        public bool HasExcelHeader { get; set; }
        public int DefaultRowHeight { get; set; }
        public bool VariableWidth { get; set; }
        readonly string id;

        public HtmTable(string id, bool hasHeader)
        {
            this.id = id;
            Columns = new HtmTableColumnCollection();
            Rows = new HtmTableRowCollection(Columns);
            HeaderRow.Attributes["class"] = "wrGridHeader";
        }

        static string Attrs(Dictionary<string, string> attributes)
        {
            return string.Concat(attributes.Select(a => " " + a.Key + "=\"" + HttpUtility.HtmlAttributeEncode(a.Value) + "\""));
        }

        public string Render()
        {
            var html = new StringBuilder();
            html.AppendFormat("<table id=\"{0}\" class=\"{1}\"><tr{2}>", id, CssClass, Attrs(HeaderRow.Attributes));
            foreach (HtmTableColumn column in Columns)
                html.AppendFormat("<th data-langid=\"{0}\" data-key=\"{1}\" data-template=\"{2}\" data-width=\"{3}\"></th>",
                    column.Id, column.Key, column.Template.TemplateType, column.Width);
            html.Append("</tr>");
            foreach (HtmTableRow row in Rows)
            {
                html.AppendFormat("<tr{0}>", Attrs(row.Attributes));
                foreach (HtmTableCell cell in row.Cells)
                    html.AppendFormat("<td data-key=\"{0}\">{1}</td>", cell.Column.Key, RenderCell(cell));
                html.Append("</tr>");
            }
            html.Append("</table>");
            if (Scripts.Count > 0)
                html.Append("<script type=\"text/javascript\">" + string.Concat(Scripts) + "</script>");
            return html.ToString();
        }

        static string RenderCell(HtmTableCell cell)
        {
            HtmlTableColumnTemplate template = cell.Column.Template;
            switch (template.TemplateType)
            {
                case HtmlTableColumnTemplateType.Dropdown:
                case HtmlTableColumnTemplateType.DropDown:
                case HtmlTableColumnTemplateType.DropDownList:
                    var select = new StringBuilder("<select>");
                    foreach (HtmlTableColumnTemplateDropdownItem item in template.Dropdown.Items)
                        select.AppendFormat("<option value=\"{0}\"{1}>{2}</option>", HttpUtility.HtmlAttributeEncode(item.Value),
                            item.Value == cell.SelectedValue ? " selected=\"selected\"" : "", HttpUtility.HtmlEncode(item.Text ?? item.Value));
                    return select.Append("</select>").ToString();
                case HtmlTableColumnTemplateType.Custom:
                case HtmlTableColumnTemplateType.CustomTemplate:
                    var control = template.Custom.UserControl as CustomUserControl;
                    if (control == null)
                        return HttpUtility.HtmlEncode(cell.Value);
                    control.Value = cell.Value;
                    if (cell.ObjectValue != null)
                        control.ObjectValue = cell.ObjectValue;
                    return control.GetCellHtml();
                default:
                    return cell.Text ?? HttpUtility.HtmlEncode(cell.Value ?? cell.SelectedValue);
            }
        }
    }
}
