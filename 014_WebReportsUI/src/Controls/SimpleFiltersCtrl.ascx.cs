/*
 * Shows the filters step and can rebuild itself on request. The PageInfo setter passes the page to
 * the standard filters tab. ReloadCallback saves the client's categories and then its filters into
 * the session PageInfo, validates the report and renders a new instance of this control.
 */
namespace WebReports.UI.Controls
{
    using System;
    using System.Globalization;
    using System.Web;
    using System.Web.UI;
    using WebReports.Ajax;
    using WebReports.Api.Common;
    using WebReports.Api.Reports;
    using WebReports.UI.Client;

    public partial class SimpleFiltersCtrl : UserControl
    {
        private PageInfo pageInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new[] { "SimpleFiltersCtrl" });
        }

        public PageInfo PageInfo
        {
            set
            {
                pageInfo = value;

                ReportFiltersStandardTabCtrl.PageInfo = value;
            }
        }

        [AjaxMethod()]
        public static ResponseContent ReloadCallback(ClientSimpleReport simpleReport, string reportType)
        {
            var pageInfo = SessionVar.GetPageInfo(true);

            // Categories are saved before filters, and Validate runs afterwards, so the rendered
            // filters match the report as updated.
            simpleReport.Categories.Save(pageInfo);
            simpleReport.Filters.Save(pageInfo);
            pageInfo.Report.Validate(true);

            // Uses the same title-casing as SimpleDesignCtrl.ReportType, so "express" is stored as
            // "Express".
            HttpContext.Current.Items["reporttype"] = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(reportType.ToLower());

            ControlLoader controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("SimpleFiltersCtrl");

            SimpleFiltersCtrl filtersCtrl = (SimpleFiltersCtrl)controlLoader.UserControl;
            // The new instance gets the session PageInfo before rendering so its filters tab is
            // populated.
            filtersCtrl.PageInfo = pageInfo;

            return controlLoader.Render();
        }
    }
}
