/*
 * Row height dialog with an auto-height checkbox and a numeric height box; LoadCallback renders a
 * fresh instance under the RowHeightTitleLbl title, with the session PageInfo passed to the
 * numeric box.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public partial class RowHeightDialog : System.Web.UI.UserControl
    {
        protected HtmlGenericControl MainDiv;
        protected HtmlGenericControl RowHeightAutoHeightLbl;
        protected HtmlInputCheckBox AutoHeightCB;
        protected HtmlGenericControl RowHeightLbl;
        protected NumericEditCtrl RowHeightTB;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "RowHeightDialog" }, false);
            // Points the label's for attribute at the checkbox's ClientID, the id it renders with,
            // so that clicking the label toggles the box.
            RowHeightAutoHeightLbl.Attributes["for"] = AutoHeightCB.ClientID;
        }

        public PageInfo PageInfo
        {
            set
            {
                RowHeightTB.PageInfo = value;
            }
        }

        [AjaxMethod]
        public static ResponseContent LoadCallback()
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            ControlLoader cl = new ControlLoader(pageInfo);
            ((RowHeightDialog)cl.LoadControl("RowHeightDialog")).PageInfo = pageInfo;
            return cl.Render("RowHeightTitleLbl");
        }
    }
}
