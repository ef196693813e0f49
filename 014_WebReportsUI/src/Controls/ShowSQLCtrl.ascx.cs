/*
 * Backs the Show SQL dialog, which is built through an Ajax load callback. The callback loads the
 * report from client data into the session page state, creates this control through a
 * ControlLoader and hands it that page state. It then returns the rendered markup keyed to the
 * title label. Page load registers the code editor and SQL scripts and the dialog's help key.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.Api.Scheduler;

namespace WebReports.UI.Controls
{
    public class ShowSQLCtrl : System.Web.UI.UserControl
    {
        #region controls
        protected HtmlGenericControl MainDiv;
        #endregion

        #region events
        protected void Page_Load(object sender, System.EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "codemirror", "sql", "ShowSQLCtrl" }, false);
            this.AddHelpKey("dialogShowSQL");
        }
        #endregion
        #region private properties
        PageInfo pageInfo;
        #endregion
        public PageInfo PageInfo { set { pageInfo = value; } }
        #region callbacks

        [AjaxMethod(AjaxSessionStateRequirement.WriteAccess)]
        public static ResponseContent LoadCallback(string reportData)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            pageInfo.ReportObjectFactory.LoadFromData(reportData);

            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("ShowSQLCtrl");
            ((ShowSQLCtrl)loader.UserControl).PageInfo = pageInfo;

            return loader.Render("ShowSQLTitleLbl");
        }
        #endregion
    }
}
