namespace WebReports.UI.Controls
{
    public partial class ReportTemplatesGridCtrl
    {
        protected PopupMenuCtrl wrReportTemplateAllowEditPopup;
        protected GridCtrl TemplatesGrid;
    }
}
