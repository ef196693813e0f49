/*
 * Serves a dialog for picking a report. LoadCallback loads the control, assigns PageInfo and
 * renders it; the PageInfo setter forwards the value to the embedded reports tree. Page_Load
 * excludes chained and dashboard reports, disables folders and only then loads the tree.
 */
using System;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.UI.Client;

namespace WebReports.UI.Controls {

  public partial class SelectReportDialog : System.Web.UI.UserControl {
    private PageInfo pageInfo;
    /// <summary>
    /// The setter updates ReportInfoCtrl first and then the field, so the tree and this control
    /// hold the same value.
    /// </summary>
    private PageInfo PageInfo { get { return pageInfo; } set { ReportInfoCtrl.PageInfo = value; pageInfo = value; } }

    protected void Page_Load(object sender, EventArgs e) {
      this.ReportInfoCtrl.IncludeChainedReports = false;
      this.ReportInfoCtrl.IncludeDashboardReports = false;
      this.ReportInfoCtrl.ReportFoldersDisabled = true;
      // The three flags above are set before LoadData is called.
      this.ReportInfoCtrl.LoadData("", null);

      UIUtilities.RegisterJavascriptResource(this, new string[] { "SelectReportDialog" });
    }

    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static ResponseContent LoadCallback() {
      var pageInfo = SessionVar.GetPageInfo();
      var controlLoader = new ControlLoader(pageInfo);
      controlLoader.LoadControl("SelectReportDialog");
      ((SelectReportDialog)controlLoader.UserControl).PageInfo = pageInfo;
      return controlLoader.Render("SelectReportDialog");
    }
  }
}
