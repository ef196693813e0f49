using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    public partial class AdminGeneralMainCtrl
    {
        protected HtmlImage CloseBtn;
        protected HtmlGenericControl AdminGeneralMainSettings;
        protected HtmlGenericControl AdminGeneralReportPath;
        protected AdminCheckableTextInputCtrl ReportPath;
        protected HtmlGenericControl AdminGeneralTempPath;
        protected AdminWrappedInputCtrl TempPath;
        protected HtmlGenericControl AdminGeneralTempCloudService;
        protected AdminCheckableTextInputCtrl TempCloudService;
        protected HtmlGenericControl AdminGeneralLanguageFile;
        protected AdminWrappedInputCtrl LanguageFile;
        protected HtmlGenericControl AdminGeneralTempURL;
        protected AdminWrappedInputCtrl TempUrl;
        protected HtmlGenericControl AdminGeneralAllowDirectAccess;
        protected HtmlTableCell Td1;
        protected HtmlSelect AllowHomeDirect;
        protected HtmlGenericControl AdminGeneralAllowExecutionInViewer;
        protected HtmlSelect AllowExecutionToViewer;
        protected HtmlGenericControl AdminGeneralAllowedOutputTypes;
        protected HtmlInputCheckBox AllowExcelOutputCB;
        protected HtmlGenericControl ExcelOutputLbl;
        protected HtmlInputCheckBox AllowPdfOutputCB;
        protected HtmlGenericControl PdfOutputLbl;
        protected HtmlInputCheckBox AllowRtfOutputCB;
        protected HtmlGenericControl RtfOutputLbl;
        protected HtmlInputCheckBox AllowCsvOutputCB;
        protected HtmlGenericControl CsvOutputLbl;
        protected HtmlGenericControl DefaultOutputTypeLbl;
        protected HtmlSelect DefaultOutputDD;
        protected HtmlGenericControl AdminReportTreeShortcutLbl;
        protected HtmlSelect ReportTreeShortcutDD;
        protected HtmlGenericControl AdminActiveRoleLbl;
        protected HtmlSelect ActiveRoleDD;
    }
}
