using System;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Callbacks
{
  public static class ExecuteParamsHelper
  {
    /// <summary>
    /// The show type in force for the report: Managed (and the report dialog's Default, saved as Toggle) defers to the
    /// site setting; the dialogs' choices Auto, Always and Never are the viewer's AutoHide, VisualyHide and Hide.
    /// </summary>
    public static Api.wrUiManagedShowType GetShowType(PageInfo pageInfo, Report report)
    {
      bool managed = report.ShowHtmlToolbar == Api.wrUiManagedShowType.Managed || report.ShowHtmlToolbar == Api.wrUiManagedShowType.Toggle;
      var showType = managed ? pageInfo.SetupData.General.IsShowHtmlToolbar : report.ShowHtmlToolbar;
      switch (showType)
      {
        case Api.wrUiManagedShowType.Auto: return Api.wrUiManagedShowType.AutoHide;
        case Api.wrUiManagedShowType.Always: return Api.wrUiManagedShowType.VisualyHide;
        case Api.wrUiManagedShowType.Never: return Api.wrUiManagedShowType.Hide;
      }
      return showType;
    }

    /// <summary>
    /// Decides whether the HTML toolbar shows when a report (the page's when none is given) runs. AutoHide shows it
    /// only when there is body content.
    /// </summary>
    public static bool GetExecShowHtmlToolbar(PageInfo pageInfo, Report report = null)
    {
      report = report ?? pageInfo.Report;
      var showType = GetShowType(pageInfo, report);
      switch (showType)
      {
        case Api.wrUiManagedShowType.VisualyHide: return true;
        case Api.wrUiManagedShowType.Hide: return false;
        case Api.wrUiManagedShowType.AutoHide:
          {
            foreach (Row row in report.Rows)
            {
              // Any unsuppressed row outside the report and page headers and footers counts as
              // body content.
              if (!row.SuppressFlag && row.SectionType != "Report Header" && row.SectionType != "Report Footer" && row.SectionType != "Page Header" && row.SectionType != "Page Footer")
                return true;

              // This check is inside the loop, so a report with no rows returns false even when
              // the row limit was hit.
              if (report.MetOrExceededDbRowLimit)
                return true;
            }
            return false;
          }
      }

      // Reached for Managed if the site setting itself is Managed, or for any other value.
      throw new Exception("Unknown effective show type: " + showType);
    }
  }

  public class ExecuteParams
  {
    public string ExecutionId;
    public ClientReportInfo ReportInfo;
    public string ExportType;
    public bool ShowExportsInTab;
    public bool SimulatePdf;
    public bool FitToPage;
    public string ShowHtmlToolbar;
    public bool ShowHtmlToolbarIsAutoHide;
    public bool ShowGrid;
    public bool ShowDock;
    public bool PrintPdf;

    public ExecuteParams(PageInfo pageInfo, Report report, wrExportType exportType, Guid executionId)
    {
      ExecutionId = executionId.ToString();
      ReportInfo = ClientReportInfo.Load(pageInfo, report);
      ExportType = Utilities.GetExportTypeText(exportType);
      // Opening exports in a tab applies only to Excel and PDF.
      this.ShowExportsInTab = pageInfo.SetupData.General.IsShowExportsInTab && (exportType == wrExportType.Excel || exportType == wrExportType.Pdf);
      this.SimulatePdf = report.SimulatePdf;
      this.ShowGrid = report.ShowGrid;
      this.FitToPage = report.FitToPageWidth;
      this.ShowDock = report.DynamicFilters.Count > 0;
      this.PrintPdf = exportType == wrExportType.Pdf;

      var showType = ExecuteParamsHelper.GetShowType(pageInfo, report);
      this.ShowHtmlToolbar = showType.ToString();
      // True only when AutoHide is in effect and no body content was found, so the client hides
      // the toolbar.
      this.ShowHtmlToolbarIsAutoHide = showType == Api.wrUiManagedShowType.AutoHide && !ExecuteParamsHelper.GetExecShowHtmlToolbar(pageInfo, report);
    }
  }
}
