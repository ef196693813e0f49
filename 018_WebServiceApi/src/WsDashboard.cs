/*
 * Changes a filter or parameter value on one item of the dashboard report held by an API session,
 * then writes the report back to that session. Both public methods resolve the session by apiId,
 * cast its current report to DashboardReport, edit item reportIndex of Layout.AdvancedReportItems
 * and call WsReportObject.SaveReport. Any exception, including a non-dashboard report or an
 * out-of-range index, goes to WsApi.ThrowException.
 */
using System;
using System.Linq;
using System.Web;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Reports;

namespace WebServiceApi
{
    public class WsDashboard
	{
        public static bool SetReportFilterValue(string apiId, int reportIndex, string filterName, int filterOperator, string[] filterValues)
		{
			try
			{
				var api = WsApi.GetApiObject(apiId);
				var report = GetReport(api);

				// filterOperator is cast straight to wrFilterOperator, so callers pass the enum's
				// numeric value.
				report.Layout.AdvancedReportItems[reportIndex].SetFilterValue(filterName, (WebReports.Api.wrFilterOperator)filterOperator, filterValues.ToList(), api.PageInfo);

				return WsReportObject.SaveReport(api, report);
			}
			catch (Exception ex)
			{
				WsApi.ThrowException(ex);
				// Reached only if ThrowException returns instead of throwing.
				return false;
			}
		}

		public static bool SetReportParameterValue(string apiId, int reportIndex, string parameterName, string parameterValue)
		{
			try
			{
				var api = WsApi.GetApiObject(apiId);
				var report = GetReport(api);

				report.Layout.AdvancedReportItems[reportIndex].SetParameterValue(parameterName, parameterValue);

				return WsReportObject.SaveReport(api, report);
			}
			catch (Exception ex)
			{
				WsApi.ThrowException(ex);
				return false;
			}
		}

		private static DashboardReport GetReport(WebReports.Api.Api api)
		{
			var report = WsReportObject.GetReport(api) as DashboardReport;

			if (report == null)
			{
				throw new Exception("WsReport.GetReport: report object is not a dashboard");
			}

			return report;
		}
    }
}
