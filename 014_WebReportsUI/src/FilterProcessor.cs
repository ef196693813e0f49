/*
 * Fills client filter values with server-computed values, descriptions and names, once for each
 * target report of a dashboard or chained report. For each report it builds a parameter collection
 * and puts it in SetupData.Parameters.ExtraLookup. It then saves the client filters again so that
 * parameter references resolve against that report, and copies the results into the matching
 * client values. Report-level @Id@ tokens are resolved from reports that are loaded once and
 * cached in a per-call dictionary. ExtraLookup and the active report object are shared page state,
 * so each pass clears the lookup and puts the original active report back.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Composite;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.UI.Client;

public class FilterProcessor
{
    public static void ProcessFilters(PageInfo pageInfo, ClientFilterValueList filters, ClientParameterValueList parameters, ClientDashboardReport dashboardReport)
    {
        // In this overload the base collection is never filled, so each report's parameters come
        // only from the client list and the dashboard tile bindings.
        ParameterCollection baseParameters = new ParameterCollection();
        ReportObject activeReport = pageInfo.ReportObjectFactory.Active;
        // Shared across all report passes and passed into CheckForReportLevelParameters, so each
        // named report is loaded from the repository at most once per call.
        Dictionary<string, Report> loadedReports = new Dictionary<string, Report>();

        for (int i = 0; i < filters.Reports.Count; i++)
        {
            ParameterCollection reportParameters = new ParameterCollection();
            reportParameters.AddRange(baseParameters);

            // A report entry with a blank name gets only the base parameters and no report- or
            // tile-specific ones.
            if (!string.IsNullOrWhiteSpace(filters.Reports[i].Name))
            {
                if (parameters != null)
                {
                    for (int p = 0; p < parameters.Reports.Count; p++)
                    {
                        if (parameters.Reports[p].Name == filters.Reports[i].Name)
                        {
                            // If any client parameter entry has the same name as this report, the
                            // whole saved parameter list is added once, and the break prevents
                            // adding it twice.
                            reportParameters.AddRange(parameters.Save(pageInfo));
                            break;
                        }
                    }
                }
                if (dashboardReport != null)
                {
                    List<DashboardParameterModel> tileParameters = dashboardReport.ParameterModels.FindAll(
                        pm => pm.ReportTiles.Contains(dashboardReport.Layout.GetAllTileModels()[filters.Reports[i].Id].Id));
                    foreach (DashboardParameterModel parameterModel in tileParameters)
                    {
                        reportParameters.Add(parameterModel.Name, parameterModel.Value, null);
                    }
                }
            }

            pageInfo.SetupData.Parameters.ExtraLookup = reportParameters;

            // Saving the filters inside the report loop re-evaluates them with this report's
            // ExtraLookup, so the same filter can give different values for different reports.
            foreach (Filter filter in filters.Save(pageInfo))
            {
                foreach (ClientFilterValue filterValue in filters.Values)
                {
                    // A client value is updated only when its Id matches the saved filter and its
                    // report list includes the report of the current pass.
                    if (filterValue.Id != filter.Id)
                        continue;
                    if (filterValue.Reports.Find(r => r.Id == filters.Reports[i].Id) == null)
                        continue;

                    if (filterValue.HasReportLevelParameter)
                    {
                        // An already-loaded report is made active again so the filter works
                        // against it. A report not yet loaded is fetched from the repository and
                        // cached.
                        if (loadedReports.ContainsKey(filterValue.Reports[0].Name))
                        {
                            pageInfo.ReportObjectFactory.Active = loadedReports[filterValue.Reports[0].Name];
                        }
                        else
                        {
                            loadedReports.Add(filterValue.Reports[0].Name, (Report)pageInfo.ReportObjectFactory.LoadFromRepository(filterValue.Reports[0].Name, filterValue.Reports[0].UdfData, true));
                        }
                    }

                    filterValue.Values = filter.ValueArray(DataValue.ValueType.Formatted);
                    // Prompt text is resolved while this report's ExtraLookup is still in place,
                    // so @name@ tokens see its parameters.
                    string description = ProcessFormulaFilterPromptText(pageInfo, filterValue);
                    filterValue.IsFormula = filter.IsFormula;
                    filterValue.CanTranslateFormulaToSql = filter.CanTranslateFormulaToSql();
                    filterValue.Description = description;
                    filterValue.Name = filter.FilterText;

                    if (!filterValue.HasReportLevelParameter)
                    {
                        CheckForReportLevelParameters(pageInfo, filterValue, loadedReports);
                    }
                }
            }

            // Cleared and restored at the end of each pass, so the next report does not inherit
            // these parameters or a temporarily activated report.
            pageInfo.SetupData.Parameters.ExtraLookup.Clear();
            pageInfo.ReportObjectFactory.Active = activeReport;
        }
    }

    public static void ProcessFilters(PageInfo pageInfo, ClientFilterValueList filters, ClientParameterValueList parameters, ClientChainedReport chainedReport)
    {
        ParameterCollection baseParameters = new ParameterCollection();
        ReportObject activeReport = pageInfo.ReportObjectFactory.Active;

        // A first parameter entry with a blank name is treated as shared: its saved values become
        // the base that every report's collection starts from.
        if (parameters != null && parameters.Reports.Count > 0 && string.IsNullOrWhiteSpace(parameters.Reports[0].Name))
        {
            baseParameters.AddRange(parameters.Save(pageInfo));
        }

        foreach (ClientFilterValue filterValue in filters.Values)
        {
            // The return type of each formula filter is computed once, before the report loop,
            // from the formula text in its Name.
            if (filterValue.IsFormula)
            {
                filterValue.DataType = FormulaDataTypeParser.GetExpectedReturnType(pageInfo, filterValue.Name);
            }
        }

        Dictionary<string, Report> loadedReports = new Dictionary<string, Report>();

        for (int i = 0; i < filters.Reports.Count; i++)
        {
            ParameterCollection reportParameters = new ParameterCollection();
            reportParameters.AddRange(baseParameters);

            if (!string.IsNullOrWhiteSpace(filters.Reports[i].Name))
            {
                if (parameters != null)
                {
                    for (int p = 0; p < parameters.Reports.Count; p++)
                    {
                        if (parameters.Reports[p].Name == filters.Reports[i].Name)
                        {
                            reportParameters.AddRange(parameters.Save(pageInfo));
                            break;
                        }
                    }
                }
                if (chainedReport != null)
                {
                    // filters.Reports[i].Id indexes the chained report's items. That item's report
                    // is loaded from the repository, and its saved parameter values are added to
                    // this pass.
                    var reportItem = chainedReport.ReportItems[filters.Reports[i].Id];
                    pageInfo.ReportObjectFactory.LoadFromRepository(reportItem.ReportName, reportItem.UdfData, true);
                    foreach (ParameterValue parameterValue in reportItem.ParameterValues.Save(pageInfo))
                    {
                        reportParameters.Add(parameterValue.Name, parameterValue.Value, null);
                    }
                }
            }

            pageInfo.SetupData.Parameters.ExtraLookup = reportParameters;

            foreach (Filter filter in filters.Save(pageInfo))
            {
                foreach (ClientFilterValue filterValue in filters.Values)
                {
                    // A value tied to zero or several reports matches any report. A value tied to
                    // exactly one report matches only when that report is the current one and its
                    // Id equals the filter's ParentReportIndex.
                    bool belongsToReport = filterValue.Reports.Count != 1
                        || (filterValue.Reports.Find(r => r.Id == filters.Reports[i].Id) != null
                            && filterValue.Reports[0].Id == filter.ParentReportIndex);

                    // Values are also paired with filters by ReportFilterIndex and filter text,
                    // because this overload has no filter Id to compare.
                    if (filterValue.ReportFilterIndex != filter.ReportFilterIndex || filterValue.Name != filter.FilterText || !belongsToReport)
                        continue;

                    if (filterValue.HasReportLevelParameter)
                    {
                        if (loadedReports.ContainsKey(filterValue.Reports[0].Name))
                        {
                            pageInfo.ReportObjectFactory.Active = loadedReports[filterValue.Reports[0].Name];
                        }
                        else
                        {
                            loadedReports.Add(filterValue.Reports[0].Name, (Report)pageInfo.ReportObjectFactory.LoadFromRepository(filterValue.Reports[0].Name, filterValue.Reports[0].UdfData, true));
                        }
                    }

                    filterValue.Values = filter.ValueArray(DataValue.ValueType.Formatted);
                    string description = ProcessFormulaFilterPromptText(pageInfo, filterValue);
                    filterValue.Description = description;
                    filterValue.Name = filter.FilterText;

                    if (!filterValue.HasReportLevelParameter)
                    {
                        CheckForReportLevelParameters(pageInfo, filterValue, loadedReports);
                    }
                    // Stops after the first matching client value, so each saved filter updates at
                    // most one value per report pass.
                    break;
                }
            }

            pageInfo.SetupData.Parameters.ExtraLookup.Clear();
            pageInfo.ReportObjectFactory.Active = activeReport;
        }
    }

    public static string ProcessFormulaFilterPromptText(PageInfo pageInfo, ClientFilterValue filterValue)
    {
        // The lookarounds do not consume the @ signs, so "@a@b@" yields both "a" and "b". Tokens
        // next to each other can therefore share a delimiter.
        MatchCollection matches = new Regex("(?<=@)[^@]+(?=@)").Matches(filterValue.Description);
        string text = filterValue.Description;

        foreach (Match match in matches)
        {
            string parameterName = match.Value;
            Parameter parameter = pageInfo.SetupData.Parameters.GetParameter(parameterName, true);
            // Unknown or hidden parameters leave their token in the text unchanged.
            if (parameter != null && !parameter.IsHidden)
            {
                string token = "@" + parameterName + "@";
                // Prompted parameters show their display value, and all others show their stored
                // value.
                string value = parameter.Prompt ? parameter.DisplayValue : parameter.Value;
                if (parameter.DataType == DataType.String || parameter.DataType == DataType.Date)
                {
                    value = "'" + value + "'";
                }
                text = text.Replace(token, value);
            }
        }
        return text;
    }

    /// <summary>
    /// Replaces report-level tokens in every entry of the filter's Values list, in place.
    /// </summary>
    public static void CheckForReportLevelParameters(PageInfo pageInfo, ClientFilterValue filterValue, Dictionary<string, Report> loadedReports)
    {
        for (int index = 0; index < filterValue.Values.Count; index++)
        {
            filterValue.Values[index] = ReplaceReportLevelParameters(pageInfo, filterValue, filterValue.Values[index], loadedReports);
        }
    }

    /// <summary>
    /// Replaces each parameter token in target with the matching parameter of the filter's single
    /// report. Boolean parameters use their saved value and all others their display value. A
    /// target with no tokens comes back unchanged.
    /// </summary>
    public static string ReplaceReportLevelParameters(PageInfo pageInfo, ClientFilterValue filterValue, string target, Dictionary<string, Report> loadedReports)
    {
        Report report = null;

        foreach (Match paramMatch in ParameterCollection.ParamRegex.Matches(target))
        {
            // When the filter spans several reports, the first token found makes the whole value
            // an empty string, because no single report can supply it.
            if (filterValue.Reports.Count > 1)
            {
                return "";
            }

            if (report == null)
            {
                // The report is looked up or loaded only when the first token is found, and it is
                // then reused for the rest of the tokens in this target.
                if (loadedReports.ContainsKey(filterValue.Reports[0].Name))
                {
                    report = loadedReports[filterValue.Reports[0].Name];
                }
                else
                {
                    report = pageInfo.ReportObjectFactory.LoadFromRepository(filterValue.Reports[0].Name, filterValue.Reports[0].UdfData, false) as Report;
                    loadedReports.Add(filterValue.Reports[0].Name, report);
                }
            }

            // A token whose Id does not match any parameter on the report is left in the text
            // unchanged.
            Parameter parameter = report.Parameters.Find(p => p.Id == paramMatch.Value);
            if (parameter != null)
            {
                target = target.Replace("@" + parameter.Id + "@", parameter.DataType == DataType.Boolean ? parameter.SaveValue : parameter.DisplayValue);
            }
        }
        return target;
    }
}
