namespace WebReports.Api.Common
{
    public partial class HtmTable
    {
        /// <summary>
        /// A column whose cells hold a control (WebControl, UserControl templates: the shading grid's colour picker,
        /// the conditional formats' attribute control) and a combo box column (its choices) draw it once, hidden, in its header cell: the client copies
        /// it into each row it adds.
        /// </summary>
        static string TemplateHtml(HtmTableColumn column)
        {
            if (column.Template.TemplateType == HtmlTableColumnTemplateType.Combobox && column.Template.Dropdown.Items.Count > 0)
                return "<div class=\"wrGridColumnTemplate\" style=\"display:none\">" + RenderCell(new HtmTableCell { Column = column }) + "</div>";
            var control = column.Template.Custom.UserControl as CustomUserControl;
            if (control == null || (column.Template.TemplateType != HtmlTableColumnTemplateType.WebControl && column.Template.TemplateType != HtmlTableColumnTemplateType.UserControl))
                return "";
            return "<div class=\"wrGridColumnTemplate\" style=\"display:none\">" + control.GetCellHtml() + "</div>";
        }
    }
}
