/*
 * Lets an admin pick folders for a role from a report tree. The Ajax callback loads this control
 * and passes the session's PageInfo straight to the embedded ReportsCtrl. It then sets ReportPath
 * from the named role's general settings, and refuses with a user message when the role is not in
 * SetupData. On load, the tree is set to show all folders with report names disabled. It is loaded
 * from the mapped report path, or from null when the role has no path.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Roles;

namespace WebReports.UI.Controls
{
    public class AdminRoleFoldersFoldersCtrl : System.Web.UI.UserControl
    {
        #region Variable

        public string ReportPath;

        protected HtmlGenericControl dialogName;
        protected HtmlGenericControl MainDiv;
        protected ReportsCtrl ReportsCtrl;
        
        #endregion Variable

        #region UI Events

        protected void Page_Load(object sender, System.EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminRoleFoldersFoldersCtrl", "ReportNameCtrl"}, false);
            ReportsCtrl.ReportNamesDisabled = true;
            ReportsCtrl.IncludeAllFolders = true;
            // An empty or null ReportPath is passed on as null instead of being mapped.
            var reportPath = string.IsNullOrEmpty(ReportPath)
                ? null
                : PathInfo.MapPath(ReportPath, false);
            ReportsCtrl.LoadData("",reportPath);
        }
        #endregion UI Events

        #region Properties

        /// <summary>
        /// The PageInfo object to use
        /// </summary>
        public PageInfo PageInfo
        {
            // Not stored here; the value goes straight to ReportsCtrl, which must exist when this
            // setter runs.
            set
            {
                this.ReportsCtrl.PageInfo = value;
            }
        }

        #endregion Properties

        #region Ajax Methods

        /// <summary>
        /// Returns an <see cref="ResponseContent"/> containing the needed items to show this dialog
        /// </summary>
        /// <returns></returns>
        [AjaxMethod(AjaxSessionStateRequirement.Read)]
        public static ResponseContent LoadCallback(string roleName)
        {
            // create a page info
            PageInfo info = SessionVar.GetPageInfo();
            ControlLoader ctrlLoader = new ControlLoader(info);
            Control control = ctrlLoader.LoadControl("AdminRoleFoldersFoldersCtrl");
            AdminRoleFoldersFoldersCtrl mainCtrl = ((AdminRoleFoldersFoldersCtrl) ctrlLoader.UserControl);
            mainCtrl.PageInfo = info;
            Role role = info.SetupData.Roles.GetRole(roleName);
            // A role that is not yet in SetupData cannot have folders picked, so a user message is
            // thrown instead of rendering.
            if (role == null)
            {
                throw new WrUserMessage(
                    "AdminRoleApplyBeforeAddingFolders"
                );
            }

            // Assigned before rendering, because Page_Load reads ReportPath to choose the tree's
            // root.
            mainCtrl.ReportPath = role.General.ReportPath;

            // return a response
            return ctrlLoader.Render();
        }
        #endregion Ajax Methods
    }
}
