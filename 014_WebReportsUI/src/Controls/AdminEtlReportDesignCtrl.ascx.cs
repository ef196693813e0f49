/*
 * Opens the ETL report designer. LoadCallback first makes sure the scheduler service answers.
 * Then, under PageInfo.IsApiLock, it builds a separate Api instance configured for ETL design,
 * either for a new report or for editing a named report. It returns the rendered control with that
 * Api's URL parameter string in rc.Data.
 */
using System;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.ReportMgmt;
using WebReports.Api.Reports;
using WebReports.Api.Scheduler;


namespace WebReports.UI.Controls
{
  public class AdminEtlReportDesignCtrl : System.Web.UI.UserControl
  {
    protected HtmlGenericControl MainDiv;

    protected void Page_Load(object sender, EventArgs e)
    {
      UIUtilities.RegisterJavascriptResource(this, new[] { "AdminEtlReportDesignCtrl" });
    }

    #region Ajax
    
    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static ResponseContent LoadCallback(string reportName, int dataSourceId)
    {
      PageInfo pi = SessionVar.GetPageInfo();

      var scheduler = new ReportScheduler(pi, false);
      // Any failure of the connection test is replaced by a localized user message, and the
      // original exception is not passed on.
      try
      {
        scheduler.TestConnection();
      }
      catch
      {
        throw new WrUserMessage("EtlDesignerSchedulerConnectionError");
      }

      // The lock serializes callers. The finally block resets PageInfo.IsApi to false even when
      // building the Api throws.
      lock (PageInfo.IsApiLock)
      {
        try
        {
          string appPath = pi.SetupData.RawData.appPath;
          string configFn = pi.SetupData.RawData.configFn;
          string urlParams = null;

          using (new PageInfoActive("AdminEtlReportDesignCtrl.LoadCallback"))
          {
            var api = new WebReports.Api.Api(appPath, configFn, null, false);
            api.SetupData.ReportDesignerMode = wrReportDesignerMode.Etl;
            // Designer settings for ETL: rows step by 1000, interactive HTML is off and user
            // reports are disallowed.
            api.SetupData.General.DbRowLimitStepSize = 1000;
            api.SetupData.General.AllowInteractiveHtml = false;
            api.SetupData.General.UserAllowUserReports = false;

            if (String.IsNullOrWhiteSpace(reportName))
            {
              api.Action = wrApiAction.NewReport;
              var reportMgmt = ReportMgmtBase.GetObject(api.PageInfo, api.PageInfo.SetupData.General.EtlReportPath);
              // The ETL report folder is created at the root, with an empty parent, if it does not
              // exist yet.
              if (!reportMgmt.ExistFolder(api.PageInfo.SetupData.General.EtlReportFolder))
              {
                reportMgmt.AddFolder("", api.PageInfo.SetupData.General.EtlReportFolder);
              }
            }
            else
            {
              // The stored report is pushed into the Api before it is switched to edit mode.
              Report report = api.ReportObjectFactory.LoadFromRepository(reportName, false, null, true) as Report;
              api.ReportObjectFactory.SaveToApi(report);
              api.Action = wrApiAction.EditReport;
            }

            // Records the destination data source so the designer session knows where the ETL
            // output goes.
            api.SetupData.EtlDataSourceId = dataSourceId;
            urlParams = api.GetUrlParamString("LanvalinHome", true);
          }

          var loader = new ControlLoader(pi);
          loader.LoadControl("AdminEtlReportDesignCtrl");

          ResponseContent rc = loader.Render();
          rc.Data = urlParams;

          return rc;
        }
        finally
        {
          PageInfo.IsApi = false;
        }
      }
    }

    #endregion
  }
}
