/*
 * Passes the PageInfo it receives to its export selector, while Page_Load does nothing.
 */
namespace WebReports.UI.Controls
{
    using System;

    using WebReports.Api.Common;

    public partial class SimpleDesignToolbarCtrl : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public PageInfo PageInfo
        {
            set
            {
                ExportSelectCtrl.PageInfo = value;
            }
        }
    }
}
