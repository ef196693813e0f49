using System;
using System.Collections.Generic;
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// What the dashboard viewer (DashboardExecuteCtrl) uses of the dashboard designer until DashboardDesignCtrl.cs
	/// joins the build: the control type and its tiles' prompting filter and parameter loaders (the same as there).
	/// Drop this file when DashboardDesignCtrl.cs compiles.
	/// </summary>
	public partial class DashboardDesignCtrl : BaseDesignCtrl {
		/// Load prompting filters for the report in a dashboard tile
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static List<ClientFilterValue> LoadReportPromptingFilters(string reportName, string udfData) {
			PageInfo pageInfo = SessionVar.GetPageInfo();
			using (PerfLog p = new PerfLog("DashboardDesignCtrl.LoadReportPromptingFilters", pageInfo)) {
				List<ClientFilterValue> filters = new List<ClientFilterValue>();
				if (!String.IsNullOrWhiteSpace(reportName)) {
					Report report = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, udfData) as Report;
					if (report != null && report.IsExecuteAllowed) {
						// Execution filters must be built before they can be read.
						report.CreateExecFilters(false);
						foreach (Filter filter in report.ExecFilters) {
							if (filter.Prompt) {
								ClientFilterValue filterValue = new ClientFilterValue();
								filterValue.Name = filter.FilterText;
								filterValue.Description = filter.FilterText;
								filterValue.Values = filter.ValueArray(DataValue.ValueType.String);
								filterValue.Operator = ClientHelper.FilterOperatorToString(filter.Operator);
								EntityColumn column = report.Entities.EntityColumns.GetColumn(filter.FilterText);
								// Formula filters take their type from the formula. Other filters
								// take it from the entity column whose name matches the filter
								// text.
								filterValue.DataType = filter.IsFormula ? filter.GetFormulaDataType() : column.FormatDataType;
								filterValue.IsCompare = !filter.IsFormula && !String.IsNullOrEmpty(column.FilterCompareColumnName);
								filterValue.IsFormula = filter.IsFormula;
								// This is the position in ExecFilters, counted over all filters,
								// not only the prompted ones.
								filterValue.ReportFilterIndex = report.ExecFilters.IndexOf(filter);
								filterValue.CanTranslateFormulaToSql = filter.CanTranslateFormulaToSql();
								wrFilterExecutionWindow execWindow = report.FilterExecutionWindow;
								// A report set to Default inherits the setup-wide execution
								// window. The operator is editable unless the effective window is
								// Global.
								if (execWindow == wrFilterExecutionWindow.Default) {
									execWindow = pageInfo.SetupData.General.DefaultFilterExecutionWindow;
								}
								filterValue.CanModifyOperator = execWindow != wrFilterExecutionWindow.Global;
								filterValue.SetHasReportLevelParameter(pageInfo, filter.FilterText);
								filters.Add(filterValue);
							}
						}
					}
				}

				return filters;
			}
		}

		/// <summary>
		/// Load prompting parameters for the report in a dashboard tile
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static List<ClientParameterValue> LoadReportPromptingParameters(string reportName, string udfData, ClientJsApiExecuteReportParameterList jsApiParameters = null) {
			PageInfo pageInfo = SessionVar.GetPageInfo();
			using (PerfLog p = new PerfLog("DashboardDesignCtrl.LoadReportPromptingParameters", pageInfo)) {
				// Parameters from the JS API are applied to the session before the report loads,
				// so they are in place when its parameters are built.
				if (jsApiParameters != null) {
					jsApiParameters.TryAddJsApiParameters(pageInfo);
				}

				List<ClientParameterValue> parameters = new List<ClientParameterValue>();
				if (!String.IsNullOrWhiteSpace(reportName)) {
					Report report = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, udfData) as Report;

					if (report != null && report.IsExecuteAllowed) {
						report.CreateExecParameters();
						foreach (Parameter parm in report.ExecParameters.SortedList) {
							if (parm.Prompt) {
								ClientParameterValue parameter = new ClientParameterValue(parm);
								parameters.Add(parameter);
							}
						}
					}
				}

				return parameters;
			}
		}
	}
}
