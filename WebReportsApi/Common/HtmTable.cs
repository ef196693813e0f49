using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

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

    /// <summary>Attributes of a table element, read as text, numbers or flags.</summary>
    public abstract partial class HtmElement
    {
        public HtmAttributeCollection Attributes { get; } = new HtmAttributeCollection();

        public string GetAttributeValue(string name, string defaultValue)
        {
            string v;
            return Attributes.TryGetValue(name, out v) && v != null ? v : defaultValue;
        }

        public int GetAttributeIntValue(string name, int defaultValue)
        {
            int v;
            return int.TryParse(GetAttributeValue(name, null), out v) ? v : defaultValue;
        }

        public bool GetAttributeBoolValue(string name, bool defaultValue)
        {
            string v = GetAttributeValue(name, null);
            return v == null ? defaultValue : v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public void AddAttribute(string name, object value) { Attributes[name] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture); }

        /// <summary>The attributes as html; values callers encoded already keep their entities (no double encoding).</summary>
        internal static string Attrs(Dictionary<string, string> attributes)
        {
            return string.Concat(attributes.Select(a => " " + a.Key + "=\"" + Regex.Replace(a.Value ?? "", "&(?!(amp|lt|gt|quot|#[0-9]+|#x[0-9a-fA-F]+);)", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;") + "\""));
        }
    }

    public partial class HtmTableColumn : HtmElement
    {
        public string Id { get; set; }
        public string Key { get; set; }
        public bool Resizable { get; set; }
        /// <summary>Width of the column (1 when not given).</summary>
        public Unit Width { get; set; } = 1;
        public int Index { get; set; }
        public HtmlTableColumnIdType IdType { get; set; }
        public HtmlTableColumnTemplate Template { get; } = new HtmlTableColumnTemplate();
    }

    public partial class HtmTableColumnCollection : List<HtmTableColumn>
    {
        public HtmTableColumn AddNewColumn() { return AddNewColumn(1); }

        public HtmTableColumn AddNewColumn(int width)
        {
            var column = new HtmTableColumn { Width = width, Key = "c" + Count, Index = Count };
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

    /// <summary>A table cell: its text, value (or the selected value of a dropdown, or an object for a custom control), span and look.</summary>
    public partial class HtmTableCell : HtmElement
    {
        public HtmTableColumn Column { get; set; }
        public HtmTableRow Row { get; set; }
        public bool IsHeader { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
        public string SelectedValue { get; set; }
        public object ObjectValue { get; set; }
        public int RowSpan { get; set; } = 1;
        public int ColSpan { get; set; } = 1;
        public bool WrapText { get; set; }
        public string FontFamily { get; set; } = "";
        public int FontSize { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public string UnderlineStyle { get; set; } = "None";
        public string Color { get; set; } = "";
        public string BackgroundColor { get; set; } = "";
        public string BackgroundImage { get; set; } = "";
        public string TextAlign { get; set; } = "";
        public string VerticalAlign { get; set; } = "";
        public int BorderTopWidth { get; set; }
        public string BorderTopColor { get; set; } = "";
        public int BorderBottomWidth { get; set; }
        public string BorderBottomColor { get; set; } = "";
        public int BorderLeftWidth { get; set; }
        public string BorderLeftColor { get; set; } = "";
        public int BorderRightWidth { get; set; }
        public string BorderRightColor { get; set; } = "";

        /// <summary>The cell's look as a css style.</summary>
        internal string CssText()
        {
            var s = new StringBuilder();
            Action<string, string> add = (k, v) => { if (!string.IsNullOrEmpty(v)) s.Append(k).Append(':').Append(v).Append(';'); };
            add("font-family", FontFamily);
            add("font-size", FontSize > 0 ? FontSize + "pt" : null);
            add("font-weight", Bold ? "bold" : null);
            add("font-style", Italic ? "italic" : null);
            add("text-decoration", Underline ? "underline" : null);
            add("color", Color);
            add("background-color", BackgroundColor);
            add("background-image", string.IsNullOrEmpty(BackgroundImage) ? null : "url(" + BackgroundImage + ")");
            add("text-align", TextAlign);
            add("vertical-align", VerticalAlign);
            add("white-space", WrapText ? "normal" : null);
            add("border-top", BorderTopWidth > 0 ? BorderTopWidth + "px solid " + BorderTopColor : null);
            add("border-bottom", BorderBottomWidth > 0 ? BorderBottomWidth + "px solid " + BorderBottomColor : null);
            add("border-left", BorderLeftWidth > 0 ? BorderLeftWidth + "px solid " + BorderLeftColor : null);
            add("border-right", BorderRightWidth > 0 ? BorderRightWidth + "px solid " + BorderRightColor : null);
            foreach (var kv in Style) add(kv.Key, kv.Value);
            return s.ToString();
        }

        /// <summary>Takes the look from a css style.</summary>
        internal void ReadStyle(string style)
        {
            foreach (var part in (style ?? "").Split(';'))
            {
                int colon = part.IndexOf(':');
                if (colon < 0) continue;
                string k = part.Substring(0, colon).Trim().ToLowerInvariant(), v = part.Substring(colon + 1).Trim();
                switch (k)
                {
                    case "font-family": FontFamily = v.Trim('\'', '"'); break;
                    case "font-size": FontSize = Number(v); break;
                    case "font-weight": Bold = v == "bold" || Number(v) >= 600; break;
                    case "font-style": Italic = v == "italic"; break;
                    case "text-decoration": Underline = v.Contains("underline"); break;
                    case "color": Color = v; break;
                    case "background-color": BackgroundColor = v; break;
                    case "text-align": TextAlign = v; break;
                    case "vertical-align": VerticalAlign = v; break;
                    case "white-space": WrapText = v == "normal"; break;
                    case "border-top": BorderTopWidth = Number(v); BorderTopColor = BorderColor(v); break;
                    case "border-bottom": BorderBottomWidth = Number(v); BorderBottomColor = BorderColor(v); break;
                    case "border-left": BorderLeftWidth = Number(v); BorderLeftColor = BorderColor(v); break;
                    case "border-right": BorderRightWidth = Number(v); BorderRightColor = BorderColor(v); break;
                }
            }
        }

        static int Number(string v)
        {
            var m = Regex.Match(v ?? "", @"\d+");
            return m.Success ? int.Parse(m.Value) : 0;
        }

        static string BorderColor(string v)
        {
            var parts = v.Split(' ');
            return parts.Length >= 3 ? string.Join(" ", parts.Skip(2)) : "";
        }
    }

    public partial class HtmTableCellCollection : List<HtmTableCell>
    {
        /// <summary>The cell of the column with this key, else of the column whose template type this names (an edit or delete column keeps its default key), else (a grid read from html) the cell whose data-key it is.</summary>
        public HtmTableCell GetCell(string key)
        {
            return Find(c => c.Column != null && c.Column.Key == key) ?? Find(c => c.Column != null && c.Column.Template.TemplateType.ToString().ToLowerInvariant() == key)
                ?? Find(c => c.Attributes["data-key"] == key);
        }
    }

    public partial class HtmTableRow : HtmElement
    {
        public HtmTableCellCollection Cells { get; } = new HtmTableCellCollection();
        public int Index { get; set; }
        public bool IsHeader { get; set; }
        public Unit Height { get; set; } = Unit.Empty;
    }

    public partial class HtmTableRowCollection : List<HtmTableRow>
    {
        readonly HtmTableColumnCollection columns;

        public HtmTableRowCollection(HtmTableColumnCollection columns) { this.columns = columns; }

        /// <summary>A new row with one cell per column.</summary>
        public HtmTableRow AddNewRow()
        {
            var row = new HtmTableRow { Index = Count };
            foreach (HtmTableColumn column in columns)
                row.Cells.Add(new HtmTableCell { Column = column, Row = row });
            Add(row);
            return row;
        }
    }

    /// <summary>
    /// An HTML table, built to render (a grid: a header row naming each column by language id, key and template,
    /// then the data rows; dropdown columns render a select, custom columns their control) or read from the
    /// markup a client posts (rows, cells with their spans, attributes and css look, columns from &lt;col&gt;).
    /// </summary>
    public partial class HtmTable
    {
        public HtmTableColumnCollection Columns { get; }
        public HtmTableRowCollection Rows { get; }
        public HtmTableRow HeaderRow { get; } = new HtmTableRow();
        public List<string> Scripts { get; } = new List<string>();
        public string CssClass { get; set; }
        public bool HasExcelHeader { get; set; }
        public int DefaultRowHeight { get; set; }
        public bool VariableWidth { get; set; }
        readonly string id;
        readonly bool hasHeader = true;

        public HtmTable(string id, bool hasHeader)
        {
            this.id = id;
            this.hasHeader = hasHeader;
            Columns = new HtmTableColumnCollection();
            Rows = new HtmTableRowCollection(Columns);
            HeaderRow.Attributes["class"] = "wrGridHeader";
        }

        static readonly Regex tagRx = new Regex(@"<(/?)(tr|td|th|col)\b([^>]*)>", RegexOptions.IgnoreCase);
        static readonly Regex attrRx = new Regex(@"([\w:-]+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))");

        /// <summary>Reads the rows, cells and columns of the first table in html.</summary>
        public HtmTable(string html) : this(null, false)
        {
            var taken = new List<bool[]>();
            HtmTableRow row = null;
            HtmTableCell cell = null;
            int cellStart = 0;
            foreach (Match m in tagRx.Matches(html ?? ""))
            {
                string tag = m.Groups[2].Value.ToLowerInvariant();
                bool close = m.Groups[1].Value == "/";
                if (tag == "col" && !close)
                {
                    var col = Columns.AddNewColumn();
                    ReadAttributes(col, m.Groups[3].Value);
                    col.Width = ParseUnit(Style(col.Attributes, "width") ?? col.GetAttributeValue("width", null));
                }
                else if (tag == "tr" && !close)
                {
                    row = new HtmTableRow { Index = Rows.Count, IsHeader = true };
                    ReadAttributes(row, m.Groups[3].Value);
                    if (row.CssClass.Split(' ').Contains(HeaderRow.CssClass))
                    {
                        row = null;   // a grid's header row (its column titles, as Render draws it) is none of its rows
                        continue;
                    }
                    row.Height = ParseUnit(Style(row.Attributes, "height") ?? row.GetAttributeValue("height", null));
                    Rows.Add(row);
                }
                else if ((tag == "td" || tag == "th") && row != null)
                {
                    if (!close)
                    {
                        cell = new HtmTableCell { Row = row, IsHeader = tag == "th" };
                        ReadAttributes(cell, m.Groups[3].Value);
                        cell.RowSpan = Math.Max(1, cell.GetAttributeIntValue("rowspan", 1));
                        cell.ColSpan = Math.Max(1, cell.GetAttributeIntValue("colspan", 1));
                        cell.ReadStyle(cell.GetAttributeValue("style", ""));
                        cell.UnderlineStyle = cell.GetAttributeValue("data-u-ulstyle", "None");
                        cell.Column = TakeColumn(taken, row.Index, cell.RowSpan, cell.ColSpan);
                        row.IsHeader &= cell.IsHeader;
                        row.Cells.Add(cell);
                        cellStart = m.Index + m.Length;
                    }
                    else if (cell != null)
                    {
                        string inner = html.Substring(cellStart, m.Index - cellStart);
                        cell.Text = HttpUtility.HtmlDecode(Regex.Replace(Regex.Replace(inner, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", ""));
                        Match option = Regex.Match(inner, @"<option\b[^>]*\bselected\b[^>]*>", RegexOptions.IgnoreCase);
                        if (option.Success)
                        {
                            var selected = new HtmTableCell();
                            ReadAttributes(selected, option.Value);
                            cell.SelectedValue = selected.Attributes["value"];
                        }
                        cell = null;
                    }
                }
            }
        }

        /// <summary>The column a cell starting in this row takes: the first one no earlier cell spans; marks what it spans.</summary>
        HtmTableColumn TakeColumn(List<bool[]> taken, int rowIndex, int rowSpan, int colSpan)
        {
            while (taken.Count < rowIndex + rowSpan) taken.Add(new bool[0]);
            int c = 0;
            while (c < taken[rowIndex].Length && taken[rowIndex][c]) c++;
            for (int r = rowIndex; r < rowIndex + rowSpan; r++)
            {
                if (taken[r].Length < c + colSpan) { var a = taken[r]; Array.Resize(ref a, c + colSpan); taken[r] = a; }
                for (int k = c; k < c + colSpan; k++) taken[r][k] = true;
            }
            while (Columns.Count < c + colSpan) Columns.AddNewColumn();
            return Columns[c];
        }

        static void ReadAttributes(HtmElement e, string text)
        {
            foreach (Match a in attrRx.Matches(text))
                e.Attributes[a.Groups[1].Value.ToLowerInvariant()] = HttpUtility.HtmlDecode(a.Groups[2].Success ? a.Groups[2].Value : a.Groups[3].Success ? a.Groups[3].Value : a.Groups[4].Value);
        }

        static string Style(Dictionary<string, string> attributes, string name)
        {
            string style;
            if (!attributes.TryGetValue("style", out style)) return null;
            var m = Regex.Match(style, @"(?:^|;)\s*" + name + @"\s*:\s*([^;]+)", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value.Trim() : null;
        }

        static Unit ParseUnit(string v)
        {
            var m = Regex.Match(v ?? "", @"^\s*(\d+(?:\.\d+)?)");
            return m.Success ? Unit.Pixel((int)double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)) : Unit.Empty;
        }

        public string Render()
        {
            var html = new StringBuilder();
            html.AppendFormat("<table id=\"{0}\" class=\"{1}\">", id, CssClass);
            if (Columns.Any(c => c.ColumnType != HtmTableColumnType.Normal))
                foreach (HtmTableColumn column in Columns)
                    html.AppendFormat("<col style=\"width:{0}px\"{1}{2}>", column.Width.Value, column.Label == null ? "" : " data-label=\"" + column.Label + "\"", HtmElement.Attrs(column.Attributes));
            if (hasHeader)
            {
                html.AppendFormat("<tr{0}>", HtmElement.Attrs(HeaderRow.Attributes));
                foreach (HtmTableColumn column in Columns)
                    html.AppendFormat("<th data-langid=\"{0}\" data-key=\"{1}\" data-template=\"{2}\" data-width=\"{3}\"{4}>{5}</th>",
                        column.Id, column.Key, column.Template.TemplateType, column.Width.Value,
                        column.HeaderCssClass == null ? "" : " class=\"" + column.HeaderCssClass + "\"", column.Label + TemplateHtml(column));
                html.Append("</tr>");
            }
            var covered = new HashSet<Tuple<int, int>>();   // places under an earlier cell's row or column span: not drawn
            for (int r = 0; r < Rows.Count; r++)
            {
                HtmTableRow row = Rows[r];
                html.AppendFormat("<tr{0}>", HtmElement.Attrs(row.Attributes));
                for (int c = 0; c < row.Cells.Count; c++)
                {
                    HtmTableCell cell = row.Cells[c];
                    int col = cell.Column == null ? c : cell.Column.Index;
                    if (covered.Contains(Tuple.Create(r, col)))
                        continue;
                    for (int i = 0; i < cell.RowSpan; i++)
                        for (int k = 0; k < cell.ColSpan; k++)
                            covered.Add(Tuple.Create(r + i, col + k));
                    string style = cell.CssText(), tag = cell.IsHeader ? "th" : "td";
                    html.AppendFormat("<" + tag + " data-key=\"{0}\"{1}{2}{3}{4}>{5}</" + tag + ">", cell.Column == null ? "" : cell.Column.Key,
                        cell.RowSpan > 1 ? " rowspan=\"" + cell.RowSpan + "\"" : "", cell.ColSpan > 1 ? " colspan=\"" + cell.ColSpan + "\"" : "",
                        style == "" ? "" : " style=\"" + style + "\"", HtmElement.Attrs(cell.Attributes), RenderCell(cell));
                }
                html.Append("</tr>");
            }
            html.Append("</table>");
            if (Scripts.Count > 0)
                html.Append("<script type=\"text/javascript\">" + string.Concat(Scripts) + "</script>");
            return html.ToString();
        }

        static string RenderCell(HtmTableCell cell)
        {
            HtmlTableColumnTemplate template = cell.Column == null ? new HtmlTableColumnTemplate() : cell.Column.Template;
            switch (template.TemplateType)
            {
                case HtmlTableColumnTemplateType.Dropdown:
                case HtmlTableColumnTemplateType.DropDown:
                case HtmlTableColumnTemplateType.DropDownList:
                case HtmlTableColumnTemplateType.Combobox:
                    var select = new StringBuilder("<select>");
                    foreach (HtmlTableColumnTemplateDropdownItem item in template.Dropdown.Items)
                        select.AppendFormat("<option value=\"{0}\"{1}>{2}</option>", HttpUtility.HtmlAttributeEncode(item.Value),
                            item.Value == cell.SelectedValue ? " selected=\"selected\"" : "", HttpUtility.HtmlEncode(item.Text ?? item.Value));
                    return select.Append("</select>").ToString();
                case HtmlTableColumnTemplateType.Custom:
                case HtmlTableColumnTemplateType.CustomTemplate:
                case HtmlTableColumnTemplateType.UserControl:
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
