/*
 * Shows the folders assigned to a role in an admin dialog, along with whether each one is
 * read-only. The Ajax callback loads the control with the session's PageInfo and the role name. On
 * load, the control registers its script and builds a grid with a folder column, a read-only
 * checkbox column and a filler column. It then adds one row per folder from the role's security
 * settings. Without a role name, the grid has no rows and the close button is hidden.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Roles;
using System.Web;

namespace WebReports.UI.Controls
{
    public class AdminRoleFoldersCtrl : System.Web.UI.UserControl
    {
        #region Variable

        private PageInfo pageInfo;
        private string name;

        protected HtmlGenericControl CtrlWrapper;
        protected HtmlGenericControl AdminRoleFolders;
        protected HtmlImage CloseBtn;
        protected GridCtrl FoldersGrid;
        protected ImageBtn AddBtn;
        
        #endregion Variable

        #region UI Events

        protected void Page_Load(object sender, System.EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[]{ "AdminRoleFoldersCtrl"}, false);
            LoadData();
        }

        /// <summary>
        /// Columns are added before rows, because each row's cells are then found by the column Key
        /// values "folder" and "readonly".
        /// </summary>
        private void LoadData()
        {
            // add the folder data column and cell
            HtmTableColumn col = FoldersGrid.Columns.AddNewColumn();
            col.Id = "AdminRoleFoldersFolderName";
            col.Key = "folder";
            col.Template.TemplateType = HtmlTableColumnTemplateType.Custom;
            col.Resizable = true;
            // Each folder cell is rendered through this AdminEditableMenuItemCtrl, which serves as
            // the custom template for the column.
            AdminEditableMenuItemCtrl menuItemCtrl = new AdminEditableMenuItemCtrl();
            col.Template.Custom.UserControl = menuItemCtrl;

            // add wetherer this report is readonly or not
            HtmTableColumn col2 = FoldersGrid.Columns.AddNewColumn(100);
            col2.Id = "AdminRoleFoldersReadOnly";
            col2.Key = "readonly";
            col2.Template.TemplateType = HtmlTableColumnTemplateType.Checkbox;

            // add an extra column so that the previous columns fit
            FoldersGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.Html;

            // add the data
            if (name != null)
            {
                // name is expected to be an existing role. Rows follow the order of
                // role.Security.Folders.
                Role role = pageInfo.SetupData.Roles.GetRole(name);
                foreach (Folder item in role.Security.Folders)
                {
                    HtmTableRow row = FoldersGrid.Rows.AddNewRow();
                    row.Cells.GetCell("folder").Value = item.Name;
                    row.Cells.GetCell("readonly").Checked = item.ReadOnly;
                }
                // The close button is shown only when a named role is loaded.
                CloseBtn.Style["display"]="";
            }
            else
            {
                CloseBtn.Style["display"]="none";
            }
        }
        #endregion UI Events

        #region Properties

        /// <summary>
        /// The PageInfo object to use
        /// </summary>
        public PageInfo PageInfo
        {
            set
            {
                pageInfo = value;
            }
        }

        public string Name
        {
            set
            {
                name = value;
            }
        }
        #endregion Properties

        #region Ajax Methods

        /// <summary>
        /// Returns an <see cref="ResponseContent"/> containing the needed items to show this dialog
        /// </summary>
        /// <returns></returns>
        [AjaxMethod(AjaxSessionStateRequirement.Read)]
        public static ResponseContent LoadCallback(string name)
        {
            // create a page info
            PageInfo info = SessionVar.GetPageInfo();
            // PageInfo and Name are assigned before rendering, because LoadData reads both.
            ControlLoader ctrlLoader = new ControlLoader(info);
            Control control = ctrlLoader.LoadControl("AdminRoleFoldersCtrl");
            AdminRoleFoldersCtrl mainCtrl = ((AdminRoleFoldersCtrl) ctrlLoader.UserControl);
            mainCtrl.PageInfo = info;
            mainCtrl.Name = name;

            // return a response
            return ctrlLoader.Render();
        }
        #endregion Ajax Methods
    }
}
