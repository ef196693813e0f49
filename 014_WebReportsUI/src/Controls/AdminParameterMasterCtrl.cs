/*
 * Wraps the parameter editor with apply and OK buttons, and exposes the Ajax calls that load, save
 * and delete report parameters. The load callback sets PageInfo and Name on this control. PageInfo
 * is passed on to the inner editor during Page_Load, while Name goes straight to the editor as
 * soon as it is set. Saving and deleting are handed to an AdminParameterSaveManager built from the
 * session's PageInfo.
 */
using System.Web.UI;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Data;

namespace WebReports.UI.Controls
{
    public class AdminParameterMasterCtrl : System.Web.UI.UserControl
    {
        #region Variable

        private PageInfo pageInfo;

        protected AdminParameterCtrl ParameterCtrl;
        protected ImageBtn ApplyBtn;
        protected ImageBtn OkBtn;
       
        #endregion Variable

        #region UI Events

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The parent's Load runs before the child's, so the editor already has PageInfo when
            // its own Page_Load reads it.
            ParameterCtrl.PageInfo = pageInfo;

            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminParameterMasterCtrl", "AdminParameterCtrl", "AdminDataObjectParameterCtrl", "DateTimeEditCtrl" }, false);
        }       

        #endregion UI Events

        #region Properties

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
                // Forwarded at once rather than stored, so ParameterCtrl must already exist when
                // Name is set.
                ParameterCtrl.Name = value;
            }
        }

        #endregion Properties

        #region Ajax Methods

        [AjaxMethod(AjaxSessionStateRequirement.Read)]
        public static ResponseContent LoadCallback(string name)
        {
            PageInfo info = SessionVar.GetPageInfo();
            ControlLoader ctrlLoader = new ControlLoader(info);
            Control control = ctrlLoader.LoadControl("AdminParameterMasterCtrl");
            AdminParameterMasterCtrl mainCtrl = ((AdminParameterMasterCtrl)ctrlLoader.UserControl);
            mainCtrl.PageInfo = info;
            mainCtrl.Name = name;

            //return a response
            return ctrlLoader.Render("AdminParametersNode", "TreeParameter.png");
        }

        /// <summary>
        /// ReadWrite session access is used here and in OkCallback because both change the setup
        /// data reached through the session's PageInfo.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static void DeleteCallback(string parameterName)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            AdminParameterSaveManager manager = new AdminParameterSaveManager(pageInfo);
            manager.DeleteData(parameterName);
        }

        /// <summary>
        /// Receives the edited parameters from the client as a parcel list and saves them all in
        /// one call.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static void OkCallback(AdminParameterParcelList sources)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            AdminParameterSaveManager manager = new AdminParameterSaveManager(pageInfo);
            manager.SaveData(sources);
        }

        #endregion Ajax Methods
    }
}
