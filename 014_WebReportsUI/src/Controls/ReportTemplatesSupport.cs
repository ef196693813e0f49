/*
 * Serves the report templates dialog's callbacks. Each callback first reads the page state from
 * the session and saves the client's report data and design grid into it, so the later steps work
 * on what the user currently has. Loading renders the templates control, reloading builds the grid
 * data for one template file, and confirming rebuilds the report's template field mappings from a
 * JSON list and returns the updated client-side report data.
 */
namespace WebReports.UI.Controls
{
    #region Use directives

    using System.Collections.Generic;
    using System.Web.UI;

    using WebReports.Api.Common;
    using WebReports.Api.Reports;
    using WebReports.UI.Callbacks;

    #endregion

    public class ReportTemplatesSupport
    {
        #region Private vars

        private PageInfo pageInfo;

        #endregion

        #region Public methods

        public ResponseContent LoadCallback(string designGridHtml, string reportData)
        {
            this.pageInfo = SessionVar.GetPageInfo();
            Design.SaveReportData(this.pageInfo, reportData, designGridHtml);

            ControlLoader ctrl = new ControlLoader(this.pageInfo);
            ctrl.LoadControl("ReportTemplatesCtrl");
            ((ReportTemplatesCtrl)ctrl.UserControl).PageInfo = this.pageInfo;
            return ctrl.Render("ReportTemplatesTitleLbl");
        }

        public ClientReportGridTemplate ReloadCallback(string fileName, string designGridHtml, string reportData)
        {
            this.pageInfo = SessionVar.GetPageInfo();
            Design.SaveReportData(this.pageInfo, reportData, designGridHtml);

            ControlLoader ctrl = new ControlLoader(this.pageInfo);
            ctrl.LoadControl("ReportTemplatesGridCtrl");
            ReportTemplatesGridCtrl gridCtrl = (ReportTemplatesGridCtrl)ctrl.UserControl;
            gridCtrl.PageInfo = this.pageInfo;
            gridCtrl.TemplateFileName = fileName;
            return gridCtrl.GenerateClientReportTemplateData(fileName);
        }

        public string OkCallback(string designGridHtml, string reportData, string templateFieldDataString, string fileName)
        {
            this.pageInfo = SessionVar.GetPageInfo();
            Design.SaveReportData(this.pageInfo, reportData, designGridHtml);

            // Trim strips surrounding whitespace from the file name; a null fileName throws here,
            // after the report data has already been saved.
            this.pageInfo.Report.PdfTemplate = fileName.Trim();
            // Existing mappings are cleared first, so the submitted list replaces them instead of
            // adding to them, and any field left out of it loses its mapping.
            this.pageInfo.Report.PdfMaps.Clear();
            List<ClientTemplateFieldData> clientTemplateFieldDataList = (List<ClientTemplateFieldData>)Json.Deserialize(templateFieldDataString, typeof(List<ClientTemplateFieldData>));
            foreach (ClientTemplateFieldData fieldData in clientTemplateFieldDataList)
            {
                string fieldName = fieldData.TemplateField;
                string reportFieldId = fieldData.ReportField;
                bool allowEdit = fieldData.AllowEdit;

                // An entry is kept only if it names a report field or allows editing. For example,
                // TemplateField "Total" with an empty ReportField and AllowEdit true gives a map
                // with CellId -1, while the same entry with AllowEdit false is dropped.
                if (!string.IsNullOrEmpty(reportFieldId) || allowEdit)
                {
                    PdfMap map = new PdfMap();
                    map.FieldName = fieldName;
                    // -1 is used when no report field was given; a non-numeric ReportField makes
                    // int.Parse throw a FormatException before the map is added.
                    map.CellId = !string.IsNullOrEmpty(reportFieldId)?int.Parse(reportFieldId):-1;
                    map.AllowEdit = allowEdit;
                    this.pageInfo.Report.PdfMaps.Add(map);
                }
            }

            return this.pageInfo.Report.GetClientSideData();
        }
        #endregion
    }

    public class TemplateMappingItemClass
    {
        public int cellId;
        public string fieldName;
        public TemplateMappingItemClass(int cellId, string fieldName)
        {
            this.cellId = cellId;
            this.fieldName = fieldName;
        }
    }

    public class ClientTemplateFieldData
    {
        public string TemplateField;
        public string ReportField;
        public bool AllowEdit;
    }

    public class ClientReportGridTemplate
    {
        public IList<ClientReportGridTemplateFieldOptions> TemplateField;
        public IList<ClientReportGridReportFieldOptions> ReportField;
        public IList<bool> AllowEdit;
        public bool AllowEditOnReport;

        /// <summary>
        /// Starts with empty lists, so callers can add to them without null checks, and with
        /// AllowEditOnReport false.
        /// </summary>
        public ClientReportGridTemplate()
        {
            AllowEdit = new List<bool>();
            ReportField = new List<ClientReportGridReportFieldOptions>();
            TemplateField = new List<ClientReportGridTemplateFieldOptions>();
            AllowEditOnReport = false;
        }
    }

    public class ClientReportGridReportFieldOptions
    {
        public string OptionText;
        public string OptionValue;
    }

    public class ClientReportGridTemplateFieldOptions
    {
        public string TemplateField;
        public string SelectedId;
        public string Css;

    }
}
