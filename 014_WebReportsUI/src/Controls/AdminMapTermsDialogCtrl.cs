/*
 * Serves this dialog's markup to the client through the static Ajax callback. The callback loads
 * the control with the session's PageInfo and returns the rendered result. The control has no
 * server-side logic beyond its three label elements.
 */
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
    public class AdminMapTermsDialogCtrl : System.Web.UI.UserControl
    {
        protected HtmlGenericControl AdminMapTermsDescription;
        protected HtmlGenericControl AdminMapTermsAcceptLbl;
        protected HtmlGenericControl AdminMapTermsSignatureLbl;

        protected void Page_Load(object sender, System.EventArgs e)
        {
        }

        #region Ajax Methods

        [AjaxMethod(AjaxSessionStateRequirement.Read)]
        public static ResponseContent LoadCallback()
        {
            // The loaded control is cast but not configured further, because nothing on it needs
            // data before rendering.
            ControlLoader ctrlLoader = new ControlLoader(SessionVar.GetPageInfo());
            AdminMapTermsDialogCtrl mapTermsCtrl = (AdminMapTermsDialogCtrl)ctrlLoader.LoadControl("AdminMapTermsDialogCtrl");
            
            // return a response
            return ctrlLoader.Render();
        }

        #endregion 
    }

}
