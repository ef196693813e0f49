namespace WebReports.UI.Controls {

  public partial class ReportLevelParametersCtrl {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ReportLevelParametersDescription;
    protected ImageBtn AddBtn;
    protected GridCtrl ReportParametersGrid;
  }
}
