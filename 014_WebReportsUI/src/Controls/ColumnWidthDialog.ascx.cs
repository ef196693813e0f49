/*
 * Column width dialog whose server side only registers its script and hands PageInfo to the
 * numeric box.
 */
using System;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public partial class ColumnWidthDialog : System.Web.UI.UserControl
    {
        protected HtmlGenericControl ColumnWidthLbl;
        protected NumericEditCtrl ColumnWidthTB;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] {"ColumnWidthDialog"}, false);
        }

        public PageInfo PageInfo
        {
            set
            {
                ColumnWidthTB.PageInfo = value;
            }
        }

        [AjaxMethod]
        public static ResponseContent LoadCallback()
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            ControlLoader cl = new ControlLoader(pageInfo);
            ((ColumnWidthDialog)cl.LoadControl("ColumnWidthDialog")).PageInfo = pageInfo;
            // Renders under the ColumnWidthTitleLbl title using the session PageInfo; no report
            // data is loaded first.
            return cl.Render("ColumnWidthTitleLbl");
        }
    }
}
