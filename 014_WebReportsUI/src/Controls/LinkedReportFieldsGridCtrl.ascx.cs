/*
 * Builds an editable grid that pairs fields of a From category with fields of a To category, one
 * row per link. The parent control or ReloadCallback supplies PageInfo and the two entity names
 * through write-only setters. Page_Load builds the grid only when a To name is present. LoadData
 * adds two combobox columns, filled by LoadColumnsProcess with the visible columns of each
 * category from pageInfo.SetupData, then a delete-button column, and then one row for each stored
 * link.
 */
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using System;
using System.Web.UI;

namespace WebReports.UI.Controls
{
    public partial class LinkedReportFieldsGridCtrl : UserControl
    {
        private PageInfo pageInfo;
        private string entityFromName;
        private string entityToName;
        private string linkedFields;

        protected GridCtrl LinkedReportFieldsGrid;
        protected ImageBtn AddBtn;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "LinkedReportFieldsGridCtrl");

            // An empty or unset To name means there is no linked category, so no columns or rows
            // are built.
            if (!string.IsNullOrEmpty(entityToName))
            {
                LoadData();
            }
        }

        /// <summary>
        /// Load Data
        /// </summary>
        public void LoadData()
        {
            // Sets Up the From Columns
            HtmTableColumn column = LinkedReportFieldsGrid.Columns.AddNewColumn();
            column.Resizable = true;
            column.Id = "LinkedReportFromField";
            // This key ties the column to row.Cells.GetCell("fromcolumn") further down; the two
            // strings must match, as must "tocolumn" for the second column.
            column.Key = "fromcolumn";
            column.Template.TemplateType = HtmlTableColumnTemplateType.Combobox;
            LoadColumnsProcess(column, entityFromName);

            // Sets Up the To Colunms
            column = LinkedReportFieldsGrid.Columns.AddNewColumn();
            column.Resizable = true;
            column.Id = "LinkedReportToField";
            column.Template.TemplateType = HtmlTableColumnTemplateType.Combobox;
            column.Key = "tocolumn";
            LoadColumnsProcess(column, entityToName);

            // Delete Column 
            column = LinkedReportFieldsGrid.Columns.AddNewColumn();
            // The third column has no key and only offers a delete button on each row.
            column.Template.TemplateType = HtmlTableColumnTemplateType.DeleteButton;

            // If already has linked fields, add them.  
            if(!string.IsNullOrEmpty(linkedFields))
            {
                // Links are separated by |~| and the two sides by |^|, with each side written
                // category.field. For "Orders.Id|^|Customers.OrderId" one row is added with From
                // set to Id and To set to OrderId; the category part is left to the parent's
                // dropdowns.
                string[] linkedFieldsArray = Utilities.SplitString(linkedFields, "|~|");       // Stores the array of fields separated by |~|

                foreach (string singleLink in linkedFieldsArray)
                {
                    string[] singleLinkArray = Utilities.SplitString(singleLink, "|^|");          // Gets the array of L and R fields
                    
                    string[] fromCategory = Utilities.SplitString(singleLinkArray[0], ".");       // EX: fromCategory.FieldName
                    string[] toCategory = Utilities.SplitString(singleLinkArray[1], ".");       // EX: toCategory.FieldName

                    HtmTableRow row = LinkedReportFieldsGrid.Rows.AddNewRow();

                    // Index 1 is the field name, so each side is expected to contain a dot.
                    row.Cells.GetCell("fromcolumn").SelectedValue = fromCategory[1];
                    row.Cells.GetCell("tocolumn").SelectedValue = toCategory[1];
                }
            }
        }

        /// <summary>
        /// Load Columns Process
        /// </summary>
        /// <param name="tableColumn"></param>
        /// <param name="objectEntityName"></param>
        private void LoadColumnsProcess(HtmTableColumn tableColumn, string objectEntityName)
        {
            // Load Columns
            {
                // Set Category Columns
                foreach (EntityColumn objectColumn in pageInfo.SetupData.Entities.GetEntity(objectEntityName, false, true).VisibleColumns)
                {
                    // Each visible column of the named entity becomes one dropdown item, with its
                    // name passed twice. The entity name must resolve in SetupData, since
                    // VisibleColumns is read straight from GetEntity's result.
                    tableColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(null, objectColumn.Name, objectColumn.Name,  HtmlTableColumnTemplateDropdownItemType.None));
                }
            }
        }

        // Setters for page info, entity names and linked fields
        public PageInfo PageInfo
        {
            set { pageInfo = value; }
        }

        public string EntityFromName
        {
            set { entityFromName = value; }
        }

        public string EntityToName
        {
            set { entityToName = value; }
        }

        public string LinkedFields
        {
            set { linkedFields = value; }
        }

        /// <summary>
        /// Ajax entry point that rebuilds the grid for a given pair of category names. LinkedFields
        /// is not set here, so the grid comes back with columns but no preset rows.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.RequiresSessionReadWrite, false, false)]
        public static ResponseContent ReloadCallback(string entityFromName, string entityToName)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            // Load the control into session
            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("LinkedReportFieldsGridCtrl");

            LinkedReportFieldsGridCtrl linkedReportFieldsCtrl = (LinkedReportFieldsGridCtrl)loader.UserControl;

            // Sets EntityName
            linkedReportFieldsCtrl.PageInfo = pageInfo;
            linkedReportFieldsCtrl.EntityFromName = entityFromName;
            linkedReportFieldsCtrl.EntityToName = entityToName;

            return loader.Render();

        }
    }
}
