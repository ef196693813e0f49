using System;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api;
using System.Reflection;
using WebReports.Api.Scheduler;
using WebReports.Api.Reports;
using WebReports.Api.Export;
using System.IO;

namespace WebReports.UI.Controls
{
    public partial class ReportTemplatesGridCtrl : System.Web.UI.UserControl
    {
        private Api.Common.PageInfo pageInfo = null;
        private string templateFileName;
        private const int MaxReportCellTextLength = 200;

        /// <summary>
        /// LoadData reads templateFileName to decide on the allowedit column, so TemplateFileName
        /// must be set before this control loads.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            LoadData();
            // The popup needs PageInfo before items are added. The setter must therefore have run
            // by now.
            wrReportTemplateAllowEditPopup.PageInfo = pageInfo;
            // Add the popup menu item.
            wrReportTemplateAllowEditPopup.AddItem(new WebReports.UI.Controls.PopupMenuItem("ReportTemplateAllowEditAll", "all", null, false, false, false, true, false, false, false), null);
            wrReportTemplateAllowEditPopup.AddItem(new WebReports.UI.Controls.PopupMenuItem("ReportTemplateAllowEditNone", "none", null, false, false, false, true, false, false, false), null);
        }

        /// <summary>
        /// Get and set the Page Info.  Needed for session data.
        /// </summary>
        public Api.Common.PageInfo PageInfo
        {
            set { pageInfo = value; }
        }

        /// <summary>
        /// Get the Template Grid.
        /// </summary>
        public GridCtrl Grid { get { return TemplatesGrid; } }

        /// <summary>
        /// Get and set the Template File Name.
        /// </summary>
        public string TemplateFileName
        {
            set { templateFileName = value; }
        }

        protected void LoadData()
        {
            // Add the first column.
            WebReports.Api.Common.HtmTableColumn column = TemplatesGrid.Columns.AddNewColumn(50);
            column.Id = "ReportTemplatesTemplateField";
            column.Resizable = true;
            column.Key = "templatefield";

            // Add the second column.
            column = TemplatesGrid.Columns.AddNewColumn(50);
            column.Resizable = true;
            column.Template.TemplateType = WebReports.Api.Common.HtmlTableColumnTemplateType.Dropdown;
            column.Id = "ReportTemplatesReportField";
            column.Key = "reportfield";

            // This empty option needs to be added so the dropdown can be transformed to a select2 dropdown.
            column.Template.Dropdown.Items.Add(new Api.Common.HtmlTableColumnTemplateDropdownItem("", "", "", WebReports.Api.Common.HtmlTableColumnTemplateDropdownItemType.Option));

            // Add the allowedit column if it is a PDF Template
            if (string.Compare(Path.GetExtension(templateFileName), ".pdf", true) == 0)
            {
                // Add the third column.
                column = TemplatesGrid.Columns.AddNewColumn(80);
                column.Resizable = false;
                column.Template.TemplateType = WebReports.Api.Common.HtmlTableColumnTemplateType.Checkbox;
                column.Id = "ReportTemplatesAllowEdit";
                column.Key = "allowedit";
            }
        }

        /// <summary>
        /// Generate all data for the Report Templates Grid
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public ClientReportGridTemplate GenerateClientReportTemplateData(string fileName)
        {
            // Returns an empty result without touching the report when either name is blank. The
            // field is tested before the argument replaces it, so TemplateFileName must be set
            // first; if it was never set, Trim throws on null.
            if (fileName.Trim() == "" || templateFileName.Trim() == "")
            {
                return new ClientReportGridTemplate();
            }

            // The argument wins from here on. Every later extension check and the map lookup in
            // GetReportPdfMapCollection read this field, not the setter's value.
            templateFileName = fileName;
            ClientReportGridTemplate clientData = new ClientReportGridTemplate();
            if (string.Compare(Path.GetExtension(templateFileName), ".pdf", true) == 0)
            {
                clientData.AllowEditOnReport = true;
            }

            // Get all the Cells from the Report
            foreach (WebReports.Api.Reports.Cell cell in pageInfo.Report.Cells)
            {
                if (cell.Type == WebReports.Api.Reports.CellType.Data || cell.Type == WebReports.Api.Reports.CellType.Formula || cell.Type == WebReports.Api.Reports.CellType.Text)
                {
                    // No use for empty Cells
                    if (string.IsNullOrEmpty(cell.Text))
                    {
                        continue;
                    }

                    Row row = pageInfo.Report.Rows.GetRow(cell.Row);
                    // The localized section name is used as a format string with the cell text as
                    // {0}, so the dictionary entry must carry a {0} placeholder. A literal brace
                    // in it would make string.Format throw.
                    string cellText = string.Format(GetSectionName(row), cell.Text);
                    // Cells can contain <br> tags so cell.Text.Length might be very short and have <br> tags that cause multi-line text
                    // We will give these options the css class "wrReportTemplatesReportFieldDDMultiLine" which allows a height of at most 3 lines
                    // Cell text with no spaces cannot be broken up across lines so a too long string will extend across the grid causing problems
                    // So check whether the string exceeds MaxReportCellTextLength and shorten it if so
                    if (cellText.Length > MaxReportCellTextLength)
                    {
                        // This entire if is only here because Dashboards sometimes give their cells extremely long text values (> 342 characters)
                        cellText = string.Format("{0}...", cellText.Substring(0, MaxReportCellTextLength - 1));
                    }
                    // OptionValue is the cell Id as text, and SelectedId below is compared against
                    // these values.
                    clientData.ReportField.Add(new ClientReportGridReportFieldOptions()
                    {
                        OptionText = cellText,
                        OptionValue = cell.Id.ToString()
                    });
                }
            }

            Api.Reports.ReportPdfMapCollection reportPdfMapColl = GetReportPdfMapCollection();
            if (reportPdfMapColl != null && clientData != null) 
            {
                foreach (Api.Reports.PdfMap reportPdfMap in reportPdfMapColl)
                {
                    // Only maps with Index 0 get a row. Keeping one row per base name keeps
                    // TemplateField and AllowEdit the same length and in the same order.
                    if (reportPdfMap.Index > 0) 
                    { 
                        continue; 
                    }
                
                    // Add the Template Field options.
                    ClientReportGridTemplateFieldOptions clientGridTemplateField = new ClientReportGridTemplateFieldOptions() { TemplateField = reportPdfMap.FieldBaseName };
                    if (reportPdfMap.FieldType == Api.Reports.PdfMapDataType.Report)
                    {   // If the Report field type is Report, then we need to mark this dropdown as styled 'No Fields Mapped'.
                        clientGridTemplateField.Css = "wrReportTemplatesReportFieldDDNoFields";
                    } 
                    clientData.TemplateField.Add(clientGridTemplateField);   
                    // AllowEdit is a list parallel to TemplateField. It gets exactly one entry per
                    // added field so that the IndexOf lookup below lands on the matching slot.
                    clientData.AllowEdit.Add(false);                         // Add a default value of false; updated if appropriate just below.

                    // The active map is looked up by base name in the report's stored maps, not in
                    // the template's fields. A template field with no stored mapping keeps
                    // AllowEdit false and no selection.
                    Api.Reports.PdfMap activeFieldMap = pageInfo.Report.PdfMaps.GetItemByName(reportPdfMap.FieldBaseName);
                    if (activeFieldMap != null)
                    {
                        Api.Reports.Cell cell = pageInfo.Report.Cells.GetCellById(activeFieldMap.CellId);
                        if (cell != null)
                        {
                            // Populate the Report Field if it exists.
                            clientData.TemplateField.FirstOrDefault(tf => tf.TemplateField == activeFieldMap.FieldBaseName).SelectedId = cell.Id.ToString();
                        }
                        // regardless of whether we are setting this option (we are not if no Cell exists, there is a conflict)
                        // we need to set it when we have sufficient information or the setting we have is stale
                        // So here we check that what we have is not stale, if it is stale we set it to default
                        if (activeFieldMap.OptionType.Equals(Api.Reports.PdfMapOptionType.CheckboxRadioButton))
                        { 
                            // This mutates the stored map object itself, not just the client data.
                            // Checkbox and radio-button fields are always reported with AllowEdit
                            // true, whatever was saved.
                            activeFieldMap.AllowEdit = true; // Set the default value.
                        }

                        // AllowEdit is only carried over for PDF templates. For Word and Excel
                        // every entry stays false, matching the grid having no allowedit column
                        // for them.
                        if (string.Compare(Path.GetExtension(templateFileName), ".pdf", true) == 0)
                        {
                            // Let's set the allowedit value if we have it stored in the .map file.
                            ClientReportGridTemplateFieldOptions newOptions =
                                clientData.TemplateField.FirstOrDefault(tf => tf.TemplateField == activeFieldMap.FieldBaseName);
                            if (newOptions != null)
                            {
                                int index = clientData.TemplateField.IndexOf(newOptions);
                                clientData.AllowEdit[index] = activeFieldMap.AllowEdit;
                            }   
                        }
                    }
                }
            }

            return clientData;
        }

        /// <summary>
        /// Returns a localized format string for the row's section. An unrecognised SectionType
        /// leaves the key empty, and the lookup is then made with an empty key.
        /// </summary>
        private string GetSectionName(Row row)
        {
            string sectionName = "";
            // Get the section Id
            switch (row.SectionType)
            {
                case "Detail":
                    sectionName = "ReportTemplatesDetailTxt";
                    break;
                case "Report Header":
                    sectionName = "ReportTemplatesReportHeaderTxt";
                    break;
                case "Report Footer":
                    sectionName = "ReportTemplatesReportFooterTxt";
                    break;
                case "Page Header":
                    sectionName = "ReportTemplatesPageHeaderTxt";
                    break;
                case "Page Footer":
                    sectionName = "ReportTemplatesPageFooterTxt";
                    break;
                case "Header":
                    sectionName = "ReportTemplatesGroupHeaderTxt";
                    break;
                case "Footer":
                    sectionName = "ReportTemplatesGroupFooterTxt";
                    break;
            }
            return pageInfo.LanguageDict.GetInfo(sectionName, false).Html;
        }

        /// <summary>
        /// Picks the field reader by extension, compared case-insensitively. Any other extension
        /// throws, so callers must only pass PDF, Word or Excel templates.
        /// </summary>
        private Api.Reports.ReportPdfMapCollection GetReportPdfMapCollection() 
        {
            Api.Reports.ReportPdfMapCollection mapColl;
            switch (Path.GetExtension(templateFileName).ToLower())
            {
                case ".pdf":
                    mapColl = PdfMerger.GetFields(pageInfo, templateFileName);
                    break;
                case ".rtf":
                case ".doc":
                case ".docx":
                case ".docm":
                    mapColl = RtfMerger.GetFields(pageInfo, templateFileName);
                    break;
                case ".xls":
                case ".xlsx":
                case ".xlsm":
                    mapColl = ExcelMerger.GetFields(pageInfo, templateFileName);
                    break;
                default:
                    throw new Exception("Template Name: " + templateFileName + " is not a PDF, RTF, XLS, or XLSX document");
            }
            return mapColl;
        } 
  }
}
