/*
 * Renders the main role panel, which shows the role's ID and four security switches: include all
 * folders, folders read-only, folder management and include all data objects. LoadCallback creates
 * the panel through ControlLoader, sets PageInfo and Name, and renders it. Page_Load registers the
 * script and calls LoadData, which copies those values from the stored role. Edits return through
 * AdminRoleMainParcel, which AdminRoleSaveManager.SaveMainData writes onto the role.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.Api.Common;
using WebReports.Api.Roles;
using WebReports.Ajax;
using WebReports.UI.Callbacks.Data;

namespace WebReports.UI.Controls
{

    public class AdminRoleMainCtrl : UserControl
    {
        protected HtmlGenericControl AdminRoleMain;
        protected HtmlImage CloseBtn;

        protected HtmlGenericControl AdminRoleID;
        protected AdminWrappedInputCtrl IdString;

        protected HtmlGenericControl AdminRoleIncludeAllFoldersLbl;
        protected HtmlInputCheckBox AllFoldersCB;

        protected HtmlGenericControl AdminRoleFoldersReadOnlyLbl;
        protected HtmlInputCheckBox FoldersReadOnlyCB;

        protected HtmlGenericControl AdminRoleFolderMgmtLbl;
        protected HtmlInputCheckBox FolderMgmtCB;

        protected HtmlGenericControl AdminRoleIncludeAllObjectsLbl;
        protected HtmlInputCheckBox AllObjectsCB;

        private PageInfo pageInfo;
        /// <summary>
        /// Name of the role being edited. Null means none, so LoadData leaves the fields empty and
        /// hides the close button.
        /// </summary>
        private string name;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "AdminRoleMainCtrl", false);

            LoadData();
        }

        public void LoadData()
        {
            if (name != null)
            {
                Role r = pageInfo.SetupData.Roles.GetRole(name, false);

                // The ID field shows the name used for the lookup. On save, SaveMainData writes
                // the parcel's Name back as the role's Id, so editing this field renames the role.
                IdString.Value = name;
                AllFoldersCB.Checked = r.Security.Folders.IncludeAll;
                FoldersReadOnlyCB.Checked = r.Security.Folders.ReadOnly;
                FolderMgmtCB.Checked = r.Security.Folders.AllowManagement;
                AllObjectsCB.Checked = r.Security.DataObjects.IncludeAll;
                CloseBtn.Style["display"] = "";
            }
            else
            {
                CloseBtn.Style["display"] = "none";
            }
        }

        public PageInfo PageInfo
        {
            set
            {
                pageInfo = value;
            }
        }

        public string Name
        {
            set { name = value; }
        }

        /// <summary>
        /// Reads session state only. PageInfo and Name are set before Render is called, so LoadData
        /// can find the role.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.Read, false, true)]
        public static ResponseContent LoadCallback(string name)
        {
            PageInfo pi = SessionVar.GetPageInfo();

            ControlLoader loader = new ControlLoader(pi);
            loader.LoadControl("AdminRoleMainCtrl");
            AdminRoleMainCtrl ctrl = (AdminRoleMainCtrl)loader.UserControl;
            ctrl.PageInfo = pi;
            ctrl.Name = name;

            return loader.Render();
        }

        [AjaxMethod(AjaxSessionStateRequirement.Read, false, true)]
        public static void OkCallback(AdminRoleMainParcel parcel)
        {
            PageInfo pi = SessionVar.GetPageInfo();

            try
            {
                string testStr = Settings.GetValue("ConfigFn").ToString();
            }
            catch (Exception)
            {
            }
        }
    }
}
