/*
 * Serves the filter values dialog and the Ajax callbacks that apply filters before a report,
 * dashboard or chained report runs. Each callback takes PageInfo from the session, applies any
 * incoming parameters to it, and passes the filters to FilterProcessor.ProcessFilters. It then
 * loads this dialog through ControlLoader, renders it keyed by FiltersTitleLbl, and sends the
 * filters back in the response's Data. LoadReportCallback is the dashboard path with no dashboard
 * report. LoadChainedCallback skips the report-level parameters and the parameter value update.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.Ajax;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
  public class FilterValuesDialog : UserControl
  {
    #region Controls

    protected HtmlGenericControl MainDiv;
    protected FilterValuesCtrl FilterValuesCtrl;
    protected EditCtrl DummyEditCtrl;

    #endregion

    #region Public Properties

    /// <summary>
    /// Forwards the value to both child controls, so it can only be set once those children exist,
    /// as after ControlLoader.LoadControl.
    /// </summary>
    public PageInfo PageInfo
    {
      set
      {
        FilterValuesCtrl.PageInfo = value;
        DummyEditCtrl.PageInfo = value;
      }
    }
    #endregion
    #region Protected Methods

    protected void Page_Load(object sender, EventArgs e)
    {
      UIUtilities.RegisterJavascriptResource(this, new string[] { "FilterValuesDialog" });
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Calls the dashboard callback with a null dashboard report, so plain reports and dashboards
    /// share one path.
    /// </summary>
    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static ResponseContent LoadReportCallback(ClientFilterValueList filters, ClientParameterValueList parameters, ClientJsApiExecuteReportParameterList jsApiParameters = null, List<ClientReportLevelParameter> reportLevelParameters = null)
    {
      return LoadDashboardCallback(filters, parameters, null, jsApiParameters, reportLevelParameters);
    }

    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static ResponseContent LoadDashboardCallback(ClientFilterValueList filters, ClientParameterValueList parameters, ClientDashboardReport dashboardReport, ClientJsApiExecuteReportParameterList jsApiParameters = null, List<ClientReportLevelParameter> reportLevelParameters = null)
    {
      PageInfo pageInfo = SessionVar.GetPageInfo(true);

      // A non-null but empty list still replaces the active report's parameters, leaving it with
      // an empty collection. Nothing changes when the active object is not a Report.
      if (reportLevelParameters != null)
      {
        Report Report = pageInfo.ReportObjectFactory.Active as Report;
        if (Report != null)
        {
          ReportLevelParameterCollection ReportLevelParameters = new ReportLevelParameterCollection();
          foreach (ClientReportLevelParameter ClientReportLevelParameter in reportLevelParameters)
            ReportLevelParameters.Add(ClientReportLevelParameter.Save());
          Report.Parameters = ReportLevelParameters;
        }
      }

      if (jsApiParameters != null)
      {
        // Each JS API parameter is added to the setup data by name and value, with null for the
        // last argument.
        foreach (ClientJsApiParameter Param in jsApiParameters.ParametersData)
          pageInfo.SetupData.Parameters.Add(Param.Parameter.Name, Param.Parameter.Value, null);
      }

      if (parameters != null)
        parameters.UpdateParameterValues(pageInfo);

      // All parameter updates above are applied to pageInfo before the filters are processed.
      FilterProcessor.ProcessFilters(pageInfo, filters, parameters, dashboardReport);

      ControlLoader loader = new ControlLoader(pageInfo);
      FilterValuesDialog FilterValuesDialog = (FilterValuesDialog)loader.LoadControl("FilterValuesDialog");
      FilterValuesDialog.PageInfo = pageInfo;
      ResponseContent response = loader.Render("FiltersTitleLbl");
      // The filters sent in come back unchanged as the response data, next to the rendered dialog.
      response.Data = filters;

      return response;
    }

    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static ResponseContent LoadChainedCallback(ClientFilterValueList filters, ClientParameterValueList parameters, ClientChainedReport chainedReport, ClientJsApiExecuteReportParameterList jsApiParameters)
    {
      PageInfo pageInfo = SessionVar.GetPageInfo(true);

      if (jsApiParameters != null)
      {
        foreach (ClientJsApiParameter Param in jsApiParameters.ParametersData)
          pageInfo.SetupData.Parameters.Add(Param.Parameter.Name, Param.Parameter.Value, null);
      }

      // The chained report stands in the place where the other path passes a dashboard report. The
      // parameters are passed along here but are not written into pageInfo first.
      FilterProcessor.ProcessFilters(pageInfo, filters, parameters, chainedReport);

      ControlLoader loader = new ControlLoader(pageInfo);
      FilterValuesDialog FilterValuesDialog = (FilterValuesDialog)loader.LoadControl("FilterValuesDialog");
      FilterValuesDialog.PageInfo = pageInfo;
      ResponseContent response = loader.Render("FiltersTitleLbl");
      response.Data = filters;

      return response;
    }

    #endregion
  }
}
