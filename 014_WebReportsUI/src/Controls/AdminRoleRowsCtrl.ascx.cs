/*
 * Builds the role row-filter editor: a grid whose rows pair an entity, picked from a dropdown,
 * with a free-text filter string, plus a delete column. LoadCallback loads the control with the
 * session's PageInfo and a role name and renders it. Page_Load fills the dropdown from all
 * entities. For a named role, it adds one row per stored data-object row, holding its object and
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.Roles;

namespace WebReports.UI.Controls {
    public class AdminRoleRowsCtrl : System.Web.UI.UserControl {
        private PageInfo pageInfo;
        private string name;
        protected HtmlGenericControl CtrlWrapper;
        protected HtmlGenericControl AdminRoleRows;
        protected HtmlImage CloseBtn;
        protected GridCtrl RowsGrid;
        protected ImageBtn AddBtn;

        protected void Page_Load(object sender, EventArgs e) {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminRoleRowsCtrl" }, false);
            LoadData();
        }

        private void LoadData() {
            HtmTableColumn column = RowsGrid.Columns.AddNewColumn(2);
            column.Id = "AdminRoleRowsObjectName";
            column.Key = "object";
            column.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
            column.Resizable = true;

            List<Entity> entities = pageInfo.SetupData.Entities.ToList();
            // The sort key is DbName and Id joined by an underscore, which differs from the shown
            // label: DbName Orders with Id Orders sorts as Orders_Orders but shows as Orders.
            entities.Sort((x, y) => (x.DbName + "_" + x.Id).CompareTo(y.DbName + "_" + y.Id));
            foreach (Entity entity in entities) {
                column.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(null,
                    entity.DbName + (entity.Id != entity.DbName ? "(" + entity.Id + ")" : ""),
                    entity.Id, HtmlTableColumnTemplateDropdownItemType.Normal));
            }

            // The filter column uses a custom template hosting a GridCustomInputCtrl; rows fill it
            // through the "filter" key and Value, not SelectedValue.
            column = RowsGrid.Columns.AddNewColumn(1);
            column.Id = "AdminRoleRowsFilterString";
            column.Key = "filter";
            column.Template.TemplateType = HtmlTableColumnTemplateType.Custom;
            column.Resizable = true;
            GridCustomInputCtrl inputCtrl = new GridCustomInputCtrl();
            column.Template.Custom.UserControl = inputCtrl;

            column = RowsGrid.Columns.AddNewColumn();
            column.Template.TemplateType = HtmlTableColumnTemplateType.Delete;

            if (name != null) {
                // Rows keep the order of the role's DataObjectRows; they are not sorted here.
                foreach (DataObjectRow objectRow in pageInfo.SetupData.Roles.GetRole(name, false).Security.DataObjectRows) {
                    HtmTableRow row = RowsGrid.Rows.AddNewRow();
                    row.Cells.GetCell("object").SelectedValue = objectRow.ObjectName;
                    row.Cells.GetCell("filter").Value = objectRow.FilterString;
                }
                // The close button is shown only when editing a named role.
                CloseBtn.Style["display"] = "";
            } else {
                CloseBtn.Style["display"] = "none";
            }
        }

        public PageInfo PageInfo {
            set { pageInfo = value; }
        }

        public string Name {
            set { name = value; }
        }

        [AjaxMethod(AjaxSessionStateRequirement.RequiresReadOnly, GenerateOnError = true)]
        public static ResponseContent LoadCallback(string name) {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            ControlLoader controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("AdminRoleRowsCtrl");
            AdminRoleRowsCtrl uc = (AdminRoleRowsCtrl)controlLoader.UserControl;
            uc.PageInfo = pageInfo;
            uc.Name = name;
            return controlLoader.Render();
        }
        #region Render

        #endregion
    }
}
