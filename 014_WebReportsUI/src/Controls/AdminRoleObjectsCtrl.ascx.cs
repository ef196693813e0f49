/*
 * Builds the role data-objects editor: a grid whose rows each pick one entity from a dropdown and
 * can be deleted. LoadCallback loads the control over Ajax, hands it the session's PageInfo and a
 * role name, and renders it. Page_Load then fills the dropdown from all entities. When a name was
 * given, it adds one row per data object of that role, shows the close button and sets the
 * custom-SQL checkbox from the role.
 */
using System;
using System.ComponentModel;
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
    public class AdminRoleObjectsCtrl : System.Web.UI.UserControl {
        private PageInfo pageInfo;
        private string name;
        protected HtmlGenericControl CtrlWrapper;
        protected HtmlGenericControl AdminRoleObjects;
        protected HtmlImage CloseBtn;
        protected GridCtrl ObjectsGrid;
        protected ImageBtn AddBtn;
        protected HtmlInputCheckBox IncludeCustomSQLObjectsCB;
        protected HtmlGenericControl AdminRoleIncludeCustomSQLObjectsLbl;

        protected void Page_Load(object sender, EventArgs e) {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminRoleObjectsCtrl" }, false);
            LoadData();
        }

        private void LoadData() {
            // The "object" key is what GetCell("object") uses below to reach this column in each
            // row.
            HtmTableColumn column = ObjectsGrid.Columns.AddNewColumn(1);
            column.Id = "AdminRoleDataObjectsName";
            column.Key = "object";
            column.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
            column.Resizable = true;

            List<Entity> entities = pageInfo.SetupData.Entities.ToList();
            // Entities are ordered by their display label, so the dropdown is alphabetical. The
            // label is DbName alone when Id equals DbName, otherwise DbName followed by the Id in
            // brackets; DbName Orders with Id ord1 gives Orders(ord1).
            entities.Sort((x, y) =>
                string.Format(x.DbName + "{0}", x.Id != x.DbName ? "(" + x.Id + ")" : "")
                    .CompareTo(string.Format(y.DbName + "{0}", y.Id != y.DbName ? "(" + y.Id + ")" : "")));
            foreach (Entity entity in entities) {
                // Each item shows the same label used as the sort key and carries the entity Id as
                // its value, which is what a row's SelectedValue must match.
                column.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(null,
                    string.Format(entity.DbName + "{0}", entity.Id != entity.DbName ? "(" + entity.Id + ")" : ""),
                    entity.Id, HtmlTableColumnTemplateDropdownItemType.Normal));
            }

            column = ObjectsGrid.Columns.AddNewColumn();
            column.Template.TemplateType = HtmlTableColumnTemplateType.Delete;

            // A null name means no role: the grid gets only its columns and the close button is
            // hidden.
            if (name != null) {
                Role role = pageInfo.SetupData.Roles.GetRole(name, false);
                // Sorting by Name makes the rows appear in alphabetical order of object.
                role.Security.DataObjects.Sort((a, b) => a.Name.CompareTo(b.Name));
                foreach (DataObject dataObject in role.Security.DataObjects) {
                    ObjectsGrid.Rows.AddNewRow().Cells.GetCell("object").SelectedValue = dataObject.Name;
                }
                CloseBtn.Style["display"] = "";
                IncludeCustomSQLObjectsCB.Checked = role.Security.IncludeReportCustomSQLObjects;
            } else {
                CloseBtn.Style["display"] = "none";
            }
            // Pointing the label's for attribute at the checkbox's client id lets a click on the
            // label toggle the box.
            AdminRoleIncludeCustomSQLObjectsLbl.Attributes["for"] = IncludeCustomSQLObjectsCB.ClientID;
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
            controlLoader.LoadControl("AdminRoleObjectsCtrl");
            AdminRoleObjectsCtrl uc = (AdminRoleObjectsCtrl)controlLoader.UserControl;
            uc.PageInfo = pageInfo;
            uc.Name = name;
            return controlLoader.Render();
        }
        #region Render

        #endregion
    }
}
