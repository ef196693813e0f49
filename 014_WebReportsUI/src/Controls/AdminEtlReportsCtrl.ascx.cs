/*
 * Lists ETL reports for selection. LoadCallback switches the session's report designer mode to
 * Etl, loads the control and passes PageInfo and the report name before rendering. Page_Load fills
 * ReportsCtrl with reports, selects the named report with all its nodes expanded, and adds a
 * context menu with a delete item. PageInfo has to be set before Page_Load, since ReportsCtrl
 * receives it there.
 */
using System;
using System.Web;
using System.Web.UI.HtmlControls;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.ReportMgmt;
using WebReports.Ajax;


namespace WebReports.UI.Controls
{
  public class AdminEtlReportsCtrl : System.Web.UI.UserControl
  {
    protected HtmlGenericControl MainDiv;
    protected ReportsCtrl ReportsCtrl;

    public string ReportName { get; set; }
    public PageInfo PageInfo { get; set; }

    protected void Page_Load(object sender, EventArgs e)
    {
      UIUtilities.RegisterJavascriptResource(this, new[] { "AdminEtlReportsCtrl" });
      this.ReportsCtrl.PageInfo = PageInfo;
      ReportsCtrl.LoadData("", null);

      if (!String.IsNullOrEmpty(ReportName))
      {
        // Selection happens only when a name was passed. Otherwise the tree loads with nothing
        // selected.
        ReportsCtrl.SetSelectedReportName(ReportName, TreeCtrl.ExandNodesType.All);
      }

      var reportMenu = new PopupMenuCtrl();
      reportMenu.ID = "EtlReportTreeReportMenu";
      reportMenu.PageInfo = this.PageInfo;
      reportMenu.AddItem(new PopupMenuItem("ReportTreeContextMenuDeleteReport", "delete", "Images/DeleteReportSmall.png", false, false, false, true, false, false, false));
      this.Controls.Add(reportMenu);
    }

    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static ResponseContent LoadCallback(string reportName)
    {
      var pi = SessionVar.GetPageInfo();

      // The mode is set before the control loads, so the report list is built in ETL mode.
      pi.SetupData.ReportDesignerMode = wrReportDesignerMode.Etl;

      ControlLoader loader = new ControlLoader(pi);
      loader.LoadControl("AdminEtlReportsCtrl");
      var ctrl = (AdminEtlReportsCtrl) loader.UserControl;
      ctrl.PageInfo = pi;
      ctrl.ReportName = reportName;

      return loader.Render();
    }

  }
}
