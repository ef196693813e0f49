namespace WebReports.UI.Controls {

  public partial class DashboardReportInfoCtrl {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DashboardReportInfoNameTitle;
    protected global::System.Web.UI.HtmlControls.HtmlInputText DashboardReportInfoNameInput;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DashboardReportInfoDescriptionTitle;
    protected global::System.Web.UI.HtmlControls.HtmlTextArea DashboardReportInfoDescriptionTextArea;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DashboardReportInfoFolderTitle;
    protected ReportsCtrl ReportsCtrl;
  }
}
