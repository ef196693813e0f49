/*
 * Builds the sorts editor for a report. Page_Load registers the client scripts, points the
 * embedded data-fields picker at the sorts window, fills the sorts grid from the report, then
 * picks a help key. The PageInfo setter stores the page context and passes it to the data-fields
 * picker. It must run before Page_Load, because LoadData reads the report's sorts from it. The
 * grid gets a fixed column layout, then one row per existing sort, and each row carries its sort
 * details as HTML data attributes.
 */
using System;
using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    using System.Web;

    using WebReports.Api.Common;
    using WebReports.Api.Reports;
    using WebReports.UI.Callbacks;

    public class ReportSortsCtrl : System.Web.UI.UserControl
    {
        protected HtmlGenericControl MainDiv;
        protected HtmlGenericControl ReportSortsLbl;
        protected SplitterCtrl ReportSortsSplitter;
        protected DataFieldsCtrl DataFieldsCtrl;
        protected ImageBtn AddBtn;
        protected ImageBtn AddFormulaBtn;
        protected GridCtrl SortsGrid;

        private PageInfo pageInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "FormulaCompletionCtrl", "codemirror", "matchbrackets", "lint", "CodeMirrorLanvalinMode", "codemirror.runmode", "ReportSortsCtrl" }, false);
            this.DataFieldsCtrl.UiWindow = wrUiWindow.Sorts;
            LoadData();

            if (HttpContext.Current.Items["reporttype"] != null)
            {
                // The help key embeds the request's report type, so an item value of "Express"
                // gives "tabExpressSorts"; without a report type the dialog key is used.
                UIExtentions.AddHelpKey(this, string.Format("tab{0}Sorts", HttpContext.Current.Items["reporttype"].ToString()));
            }
            else
            {
                UIExtentions.AddHelpKey(this, "dialogSorts");
            }
        }

        public PageInfo PageInfo
        {
            set 
            {
                this.pageInfo = value;
                this.DataFieldsCtrl.PageInfo = value;
            }
        }

        private void LoadData()
        {
            HtmTableColumnCollection cols = SortsGrid.Columns;
            cols.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.RowSelect;

            HtmTableColumn column = cols.AddNewColumn();
            column.Id = "ReportSortsSortBy";
            column.Key = "name";
            column.Resizable = true;
            column.Draggable = true;

            // A column twenty wide that holds a formula button keyed "formula" on each row.
            HtmTableColumn formulaColumn = cols.AddNewColumn(20);
            formulaColumn.Key = "formula";
            formulaColumn.Template.Button.ImageName = "Formula.png";
            formulaColumn.Template.TemplateType = HtmlTableColumnTemplateType.Button;
            formulaColumn.Template.Button.Id = "ReportSortsEditFormulaButton";
            formulaColumn.Template.Button.Key = "formula";

            HtmTableColumn orderColumn = cols.AddNewColumn();
            orderColumn.Id = "ReportSortsSortOrder";
            orderColumn.Key = "order";
            // Ascending is dropdown item 0 and descending is item 1, and the SelectedIndex mapping
            // below relies on that order.
            orderColumn.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
            orderColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ReportSortsAscending", "asc", HtmlTableColumnTemplateDropdownItemType.Default));
            orderColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ReportSortsDescending", "desc", HtmlTableColumnTemplateDropdownItemType.Default));

            cols.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.Copy;
            cols.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.Paste;
            cols.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.Delete;
            
            foreach (Sort sort in this.pageInfo.Report.Sorts)
            {
                HtmTableRow row = SortsGrid.Rows.AddNewRow();

                if (sort.IsFormula)
                {
                    // A formula sort is marked only by the presence of this attribute; its value
                    // is left empty.
                    row.AddAttribute("data-formulasort", "");
                }
                // An ascending sort selects index 0 ("asc") and a descending one selects index 1
                // ("desc").
                row.Cells.GetCell("order").SelectedIndex = sort.AscendingFlag ? 0 : 1;
                // Sort text and title are HTML-attribute-encoded so that quotes or angle brackets
                // in them cannot break the row markup.
                row.AddAttribute("data-originalsorttext", HttpUtility.HtmlAttributeEncode(sort.SortText));
                row.AddAttribute("data-title", HttpUtility.HtmlAttributeEncode(sort.Title));
            }
        }

    }
}
