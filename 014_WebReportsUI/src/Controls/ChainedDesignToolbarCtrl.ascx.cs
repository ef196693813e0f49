/*
 * Toolbar with no load logic; its write-only PageInfo property only passes the value on to the
 * export selector.
 */
using System;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.UI.Callbacks;

namespace WebReports.UI.Controls
{
    public partial class ChainedDesignToolbarCtrl : System.Web.UI.UserControl
    {
        protected HtmlImage ChainedDesignSaveReportBtn;
        protected ExportSelectCtrl ExportSelectCtrl;
        protected HtmlInputHidden ImageUrlParams;
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Write-only; the toolbar stores nothing itself.
        /// </summary>
        public PageInfo PageInfo
        {
            set { ExportSelectCtrl.PageInfo = value; }
        }
    }
}
