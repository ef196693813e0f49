/*
 * Builds the prompted parameter values for a schedule's parameter tab, plus a list of report-level
 * parameter definitions. ParameterData picks its source by report type. Composite reports delegate
 * to ChainedDesignCtrl, and Json and ExpressView reports get an empty list. For other reports, the
 * execution parameters are created, passed to any PromptParameters server event, updated by the
 * scheduler job, and then converted one by one. PageInfo must be set before either getter runs;
 * SchedulerJob may stay null.
 */
using System;
using System.Web.UI;
using WebReports.UI.Client;
using WebReports.Api.Common;
using System.Collections.Generic;
using WebReports.Api.Scheduler;
using WebReports.Api.Reports;
using WebReports.Api.Programmability;
using WebReports.Api;

namespace WebReports.UI.Controls
{
    public partial class ScheduleParametersCtrl : System.Web.UI.UserControl
    {
        Api.Common.PageInfo pageInfo = null;
        /// <summary>
        /// When set, ParameterData calls its UpdateExecParameterValues after the execution
        /// parameters are created.
        /// </summary>
        SchedulerJob schedulerJob = null;

        public Api.Common.PageInfo PageInfo
        {
            // The value is also passed to ParameterValuesCtrl, which ParameterData uses to fetch
            // dropdown entries.
            set { pageInfo = value; ParameterValuesCtrl.PageInfo = value; }
        }

        public SchedulerJob SchedulerJob
        {
            set { schedulerJob = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new[] { "ScheduleParametersCtrl" });
        }

        public ClientParameterValueList ParameterData
        {
            get
            {
                var valueList = new ClientParameterValueList();

                valueList.Reports.Add(new ClientParameterValueReport()
                {
                    Name = pageInfo.ReportObjectFactory.Active.Name,
                    DisplayText = pageInfo.ReportObjectFactory.Active.Name
                });

                // The report entry added above is discarded on this path and the next one.
                // Composite reports get their own list, and Json reports and ExpressViews an empty one.
                if (pageInfo.ReportObjectFactory.Active.ReportType == wrReportType.Composite)
                {
                    return ChainedDesignCtrl.GetChainedReportParameters(pageInfo);
                }
                if (pageInfo.ReportObjectFactory.Active.ReportType == wrReportType.Json
                    || pageInfo.ReportObjectFactory.Active.ReportType == wrReportType.ExpressView)
                {
                    return new ClientParameterValueList();
                }

                // Order matters here. The parameters must exist before the PromptParameters event
                // receives their SortedList and before the job updates them, and the loop reads
                // them only after both steps.
                pageInfo.Report.CreateExecParameters();
                if (pageInfo.Report.ServerEvents.IsEventDefined(ServerEventType.PromptParameters))
                {
                    pageInfo.Report.ServerEvents.Execute(ServerEventType.PromptParameters, null, new object[] { pageInfo.Report.ExecParameters.SortedList });
                }

                if (schedulerJob != null)
                {
                    // This runs after the server event, so the job's update is the last change the
                    // loop sees.
                    schedulerJob.UpdateExecParameterValues();
                }

                foreach (WebReports.Api.Common.Parameter parameter in pageInfo.Report.ExecParameters.SortedList)
                {
                    // Only prompted parameters reach the client list; parameters that are not
                    // prompted are left out.
                    if (parameter.Prompt == true)
                    {
                        var paramValue = new ClientParameterValue(parameter);
                        if (parameter.HasDropdownData == true)
                        {
                            // String values keep their culture-invariant text, while other types
                            // use UIValue.
                            if (parameter.DataType == DataType.String) // string
                            {
                                paramValue.Value = parameter.CultureInvariantValueOrFormula;
                                paramValue.DisplayValue = parameter.CultureInvariantValueOrFormula;
                            }
                            else
                            {
                                // For non-string types only Value is set, so DisplayValue keeps
                                // whatever the ClientParameterValue constructor gave it.
                                paramValue.Value = parameter.UIValue;
                            }

                            // Dropdown entries are fetched by parameter name, passing the
                            // parameter's DisplayValue and the report's client-side data.
                            paramValue.MappedValues = ParameterValuesCtrl.GetDropdownValues(paramValue.Name, parameter.DisplayValue, "", true, pageInfo.Report.GetClientSideData()).EditCtrlValues;

                            // make sure to select the actual current value if it is in the list, or the first value if it is not
                            if (paramValue.MappedValues.Count > 0)
                            {
                                // If either the value or the display text is empty, the first
                                // entry is used, with its Title going into Value and its Value
                                // into DisplayValue. For example, an empty string parameter with
                                // one entry whose Title is "A" and Value is "1" ends with Value
                                // "A" and DisplayValue "1".
                                if (string.IsNullOrEmpty(paramValue.Value) || string.IsNullOrEmpty(paramValue.DisplayValue))
                                {
                                    paramValue.Value = paramValue.MappedValues[0].Title;
                                    paramValue.DisplayValue = paramValue.MappedValues[0].Value;
                                }
                            }

                            else
                            {
                                // With no dropdown entries, both fields are cleared, even if the
                                // parameter already had a value.
                                paramValue.Value = "";
                                paramValue.DisplayValue = "";
                            }
                        }
                        else 
                        {
                            // Parameters without dropdown data send their culture-invariant value
                            // or formula text as both the value and the display value.
                            paramValue.Value = parameter.CultureInvariantValueOrFormula;
                            paramValue.DisplayValue = parameter.CultureInvariantValueOrFormula;
                        }

                        valueList.Values.Add(paramValue);
                    }
                }
                return valueList;
            }
        }

        public List<ClientReportLevelParameter> reportLevelParameterData
        {
            get
            {
                List<ClientReportLevelParameter> valueList = new List<ClientReportLevelParameter>();
                // The as-cast gives null when the active object is not a Report, which leaves the
                // list empty rather than null.
                Report report = pageInfo.ReportObjectFactory.Active as Report;
                if (report != null)
                {
                    foreach (Api.Common.Parameter parameter in report.Parameters)
                    {
                        // The data type is sent as its integer enum value.
                        valueList.Add(new ClientReportLevelParameter(parameter.Id, (int)parameter.DataType, parameter.Value,
                            parameter.Prompt, parameter.PromptText, parameter.IsHidden));
                    }
                }
                return valueList;
            }
        }
    }
}
