using System;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Lists the active report's validation errors and, when the report has no entities, a no-data
    /// notice, under a header line.
    /// </summary>
    public class ReportErrorsCtrl : BaseCtrl
    {
        // to avoid compiler warning "is never assigned to and will always have its default value null":
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl wrReportErrorsContainer;

        protected void Page_Load(object sender, EventArgs e)
        {
            // display the header and empty line
            AddTextError("ReportErrorsHeader", "wrReportErrorsMsg");

            System.Web.UI.HtmlControls.HtmlGenericControl emptyLine = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            emptyLine.Attributes["class"] = "wrLine";
            wrReportErrorsContainer.Controls.Add(emptyLine);

            // display the errors if any
            foreach (WebReports.Api.Reports.ReportValidationError error in PageInfo.ReportObjectFactory.Active.ValidationErrors)
            {
                // Errors render in the order ValidationErrors yields them; an empty list leaves
                // only the header and blank line.
                AddReportError(error);
            }


            // if there is no data in the report, then report it
            if (PageInfo.Report != null && PageInfo.Report.Entities.Count == 0)
            {
                AddTextError("ReportErrorsNoDataMsg", "wrReportErrorsError");
            }
        }

        private void AddTextError(string languageId, string className)
        {
            AddError(PageInfo.LanguageDict.GetInfo(languageId).Html, className);
        }

        private void AddReportError(WebReports.Api.Reports.ReportValidationError error)
        {
            // get a string html of the error
            string msgHtml = error.GetErrorHtml(PageInfo, null);

            // display it to the container
            AddError(msgHtml, "wrReportErrorsError");
        }

        /// <summary>
        /// Html is assigned as InnerHtml without encoding, so callers pass markup already built for
        /// display.
        /// </summary>
        private void AddError(string html, string className)
        {
            System.Web.UI.HtmlControls.HtmlGenericControl e = new System.Web.UI.HtmlControls.HtmlGenericControl("p");
            e.InnerHtml = html;
            e.Attributes["class"] = className;
            wrReportErrorsContainer.Controls.Add(e);
        }
    }
}
