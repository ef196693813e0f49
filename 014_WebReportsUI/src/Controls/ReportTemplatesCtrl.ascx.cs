/*
 * Backs the PDF template dialog. Page_Load fills the template drop-down through LoadData. When
 * setup disallows uploads, it then hides the upload area and the "or" label and gives the heading
 * label a different ID. The PageInfo setter passes the context on to the templates grid and the
 * upload control, and it must run before Page_Load because LoadData reads the report's current
 * template from it. The three Ajax callbacks hand their arguments to ReportTemplatesSupport.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    using Client;

    using WebReports.Api.Common;
    using WebReports.Api.ReportMgmt;
    using WebReports.Api.Reports;
    using WebReports.Ajax;

    public class ReportTemplatesCtrl : System.Web.UI.UserControl
    {
        protected HtmlGenericControl MainDiv;
        protected HtmlGenericControl ReportTemplatesLbl;
        protected HtmlSelect TemplateFileDD;
        protected HtmlGenericControl TemplateUploadOrLbl;
        protected HtmlGenericControl UploadContainer;
        protected HtmlButton TemplateUploadBtn;
        protected FileUploadCtrl UploadCtrl;
        protected ReportTemplatesGridCtrl ReportTemplatesGrid;

        private PageInfo pageInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "ReportTemplatesCtrl", "PaginationCtrl" }, false);
            LoadData();

            if (!this.pageInfo.SetupData.General.IsShowTemplateUploadButton)
            {
                this.UploadContainer.Visible = false;
                this.ReportTemplatesLbl.ID = "ReportTemplatesLblNoUpload";
                this.TemplateUploadOrLbl.Visible = false;
            }

            UIExtentions.AddHelpKey(this, "dialogTemplates");
        }

        private void LoadData()
        {
            // Template names come from the report management object and are sorted alphabetically
            // for display.
            List<string> templateList = ReportMgmtBase.GetObject(pageInfo, null).GetTemplateList();
            templateList.Sort();

            this.TemplateFileDD.Items.Clear();
            // The leading empty entry stands for no template selected.
            this.TemplateFileDD.Items.Add("");

            foreach (string fileName in templateList)
            {
                this.TemplateFileDD.Items.Add(fileName);
            }

            // The stored template name is trimmed before it is matched against the entries, and
            // the grid is then given the same value the drop-down holds.
            this.TemplateFileDD.Value = pageInfo.Report.PdfTemplate.Trim();
            this.ReportTemplatesGrid.TemplateFileName = this.TemplateFileDD.Value;
        }

        public PageInfo PageInfo
        {
            set
            {
                this.pageInfo = value;
                this.ReportTemplatesGrid.PageInfo = value;
                this.UploadCtrl.PageInfo = value;
            }
        }

        /// <summary>
        /// Walks the report rows for the one whose Index equals the cell's row and returns that
        /// row's section type joined to the cell text; a cell "Total" on a row of section type X
        /// gives "X: Total". Returns an empty string when no row matches.
        /// </summary>
        private string GetReportItemText(Cell cell)
        {
            foreach (Row row in this.pageInfo.Report.Rows)
            {
                if (row.Index == cell.Row)
                {
                    return row.SectionType + ": " + cell.Text;
                }
            }
            return "";
        }


        [AjaxMethod]
        public static ResponseContent LoadCallback(string designGridHtml, string reportData)
        {
            return new ReportTemplatesSupport().LoadCallback(designGridHtml, reportData);
        }

        [AjaxMethod]
        public static ClientReportGridTemplate ReloadCallback(string designGridHtml, string reportData, string fileName)
        {
            // The file name moves to the front because ReportTemplatesSupport.ReloadCallback takes
            // it as its first argument.
            return new ReportTemplatesSupport().ReloadCallback(fileName, designGridHtml, reportData);
        }

        [AjaxMethod]
        public static string OkCallback(string designGridHtml, string reportData, string templatesGridHtml, string fileName)
        {
            return new ReportTemplatesSupport().OkCallback(designGridHtml, reportData, templatesGridHtml, fileName);
        }
    }
}
