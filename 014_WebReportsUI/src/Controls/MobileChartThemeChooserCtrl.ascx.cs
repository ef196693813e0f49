/*
 * Chart theme chooser control with no server-side setup. Page_Load is empty, and LoadCallback
 * renders a new instance through ControlLoader using the session's PageInfo.
 */
namespace WebReports.UI.Controls
{
    using Api.Common;
    using Ajax;

    using System;
    using System.Web.UI;

    public partial class MobileChartThemeChooserCtrl : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }


        [AjaxMethod(AjaxSessionStateRequirement.RequiresSessionReadWrite, false, false)]
        public static ResponseContent LoadCallback()
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);


            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("MobileChartThemeChooserCtrl");

            return loader.Render();
        }
    }
}
