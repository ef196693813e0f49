namespace WebReports.UI.Controls {

  public partial class SelectReportDialog {
    protected ReportsCtrl ReportInfoCtrl;
  }
}
