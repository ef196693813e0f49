namespace WebReports.UI.Controls
{
    public partial class ExpressViewReportInfoCtrl
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewReportInfoNameTitle;
        protected System.Web.UI.HtmlControls.HtmlInputText ExpressViewReportInfoNameInput;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewReportInfoDescriptionTitle;
        protected System.Web.UI.HtmlControls.HtmlTextArea ExpressViewReportInfoDescriptionTextArea;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewReportInfoFolderTitle;
        protected ReportsCtrl ReportsCtrl;
    }
}
