/*
 * Info tab of the chained designer, holding name and description controls that are given the same
 * PageInfo through a write-only property. ReloadCallback loads the named report from the
 * repository into the session's factory. It then renders a fresh instance of this control with the
 * ChainedInfoTitleLbl title.
 */
using System;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Composite.Chained;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public partial class ChainedInfoCtrl : System.Web.UI.UserControl
    {
        private PageInfo pageInfo;
        protected HtmlGenericControl MainDiv;
        protected SplitterCtrl InfoSplitter;
        protected ReportNameCtrl ReportNameCtrl;
        protected ReportDescriptionCtrl ReportDescriptionCtrl;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "ChainedInfoCtrl", false);
            this.AddHelpKey("tabChainedName");
        }

        public PageInfo PageInfo
        {
            set { this.pageInfo = value; this.ReportNameCtrl.PageInfo = value; this.ReportDescriptionCtrl.PageInfo = value; }
        }

        [AjaxMethod]
        public static ResponseContent ReloadCallback(ClientChainedReport chainedReport)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            // Only the report name is read from the client object; its other fields are not used
            // here.
            pageInfo.ReportObjectFactory.LoadFromRepository(chainedReport.Name.Name, false, null, true);
            ControlLoader cl = new ControlLoader(pageInfo);
            cl.LoadControl("ChainedInfoCtrl");
            ((ChainedInfoCtrl)cl.UserControl).PageInfo = pageInfo;
            return cl.Render("ChainedInfoTitleLbl");
        }
    }
}
