/*
 * Collects the parameter and filter prompts that one child report of a composite report needs to
 * show. Each method builds the child's exec parameters or filters and skips any not marked Prompt.
 * It also skips any that already have a supplied value, unless defaults are included and the value
 * is not assigned. A prompt defined on the child item sends the value to the per-report list.
 * Otherwise, an entry with the same name in globalGroup only gains this report, and a new value
 * goes per-report when report-level, else into globalGroup. Callers share globalGroup across
 * children so that later children merge into earlier entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Composite;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Client
{
    public abstract class CompositeExecuteCtrl : BaseExecuteCtrl
    {
        /// <summary>
        /// Start parameters for a composite run, with a list of report ids that starts empty.
        /// </summary>
        public class StartCompositeExecuteParams : BaseExecuteCtrl.StartExecuteParams
        {
            public List<string> ReportIds = new List<string>();
        }

        /// <summary>
        /// Fills parameters, which are per-report, and globalGroup, which is shared, for the child
        /// report in options. parameterValues and parameterPrompts are the values and prompts
        /// defined on this child item. Returns true if at least one parameter needs a prompt.
        /// </summary>
        public static bool LoadParameters(
            List<ParameterValue> parameterValues,
            List<ParameterPrompt> parameterPrompts,
            ClientParameterValueList parameters,
            ClientParameterValueList globalGroup,
            LoadCompositeChildFilterParameterOptions options)
        {
            bool hasPrompt = false;

            // CreateExecParameters runs first so that ExecParameters.SortedList is built for this
            // run before the server event and the loop use it.
            options.Report.CreateExecParameters();
            // When the BeforeOpenParameterForm server event is defined, it receives the sorted
            // parameter list before the loop reads it, so the loop sees any changes the event
            // makes to those parameters.
            if (options.Report.ServerEvents.IsEventDefined(WebReports.Api.Programmability.ServerEventType.BeforeOpenParameterForm))
            {
                options.Report.ServerEvents.Execute(WebReports.Api.Programmability.ServerEventType.BeforeOpenParameterForm, null, new object[] { options.Report.ExecParameters.SortedList });
            }
            foreach (Parameter parameter in options.Report.ExecParameters.SortedList)
            {
                if (parameter.Prompt)
                {
                    bool found = false;
                    ParameterValue parameterValue = null;
                    // A supplied value matches when its Name equals the parameter's Id. The first
                    // match wins.
                    foreach (ParameterValue param in parameterValues)
                    {
                        if (param.Name == parameter.Id)
                        {
                            found = true;
                            parameterValue = param;
                            break;
                        }
                    }

                    // A parameter that has a supplied value is skipped unless
                    // IncludeFiltersOrParametersWithDefaultValues is set, and even then it stays
                    // hidden when that value IsAssignedValue. Example: a value is supplied but not
                    // assigned and the flag is true, so the parameter is shown and prefilled with
                    // that value. If the flag is false, the parameter is skipped.
                    if (!found || options.IncludeFiltersOrParametersWithDefaultValues)
                    {
                        if (parameterValue == null || !parameterValue.IsAssignedValue) // If the parameter is defined and if the value is assigned to the parameter, don't display it
                        {
                            hasPrompt = true;
                            ClientParameterValue clientParameterValue = new ClientParameterValue(parameter);

                            // Value precedence: the parameter's UIValue first, then the supplied
                            // value, then a non-blank DefaultValue from a matching item prompt,
                            // which is applied last and wins.
                            clientParameterValue.Value = parameter.UIValue;

                            if (found)
                            {
                                clientParameterValue.Value = parameterValue.Value;
                                clientParameterValue.DisplayValue = parameterValue.DisplayValue;
                            }

                            // found is reused here to record whether an item-level prompt with the
                            // parameter's Id exists.
                            found = false;
                            foreach (ParameterPrompt prompt in parameterPrompts)
                            {
                                if (prompt.Name == parameter.Id)
                                {
                                    if (!string.IsNullOrWhiteSpace(prompt.PromptText))
                                    {
                                        clientParameterValue.Description = prompt.PromptText;
                                    }
                                    if (!string.IsNullOrWhiteSpace(prompt.DefaultValue))
                                    {
                                        clientParameterValue.Value = prompt.DefaultValue;
                                    }
                                    if (!string.IsNullOrWhiteSpace(prompt.DefaultDisplayValue))
                                    {
                                        clientParameterValue.DisplayValue = prompt.DefaultDisplayValue;
                                    }
                                    found = true;
                                    break;
                                }
                            }

                            // No item-level prompt exists, so the value may be shared across child
                            // reports through globalGroup.
                            if (!found)
                            {
                                found = false;
                                foreach (ClientParameterValue param in globalGroup.Values)
                                {
                                    if (clientParameterValue.Name == param.Name)
                                    {
                                        // Already added a ClientParameterValue for this item when iterating through a previous report object
                                        param.Reports.Add(new ClientParameterValueReport()
                                        {
                                            Id = options.Index,
                                            Name = options.Report.Name,
                                            DisplayText = options.Report.Name
                                        });
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    clientParameterValue.Reports.Add(new ClientParameterValueReport()
                                    {
                                        Id = options.Index,
                                        Name = options.Report.Name,
                                        DisplayText = options.Report.Name
                                    });
                                    // Takes the composite report's prompt text for this name when
                                    // it is non-blank. A blank text leaves Description as it was.
                                    foreach (ParameterPrompt prompt in options.CompositeReport.ParameterPrompts)
                                    {
                                        if (prompt.Name == clientParameterValue.Name)
                                        {
                                            if (string.IsNullOrWhiteSpace(prompt.PromptText))
                                            {
                                                break;
                                            }
                                            clientParameterValue.Description = prompt.PromptText;
                                            break;
                                        }
                                    }

                                    // Report-level parameters stay per-report even on the shared
                                    // path; all others join globalGroup, where later children
                                    // merge into them.
                                    if (clientParameterValue.IsReportLevelParameter)
                                    {
                                        parameters.Values.Add(clientParameterValue);
                                    }
                                    else
                                    {
                                        globalGroup.Values.Add(clientParameterValue);
                                    }
                                }
                            }
                            else
                            {
                                // With an item-level prompt, the value always goes to this
                                // report's own list and is never merged with other children.
                                clientParameterValue.Reports.Add(new ClientParameterValueReport()
                                {
                                    Id = options.Index,
                                    Name = options.Report.Name,
                                    DisplayText = options.Report.Name
                                });
                                parameters.Values.Add(clientParameterValue);
                            }
                        }
                    }
                }
            }

            return hasPrompt;
        }

        /// <summary>
        /// Filter counterpart of LoadParameters. A supplied filter value or prompt matches an exec
        /// filter when its DisplayName equals the filter's FilterText. In this method, a prompt's
        /// text can also become a localized description.
        /// </summary>
        public static bool LoadFilters(
            PageInfo pageInfo,
            List<FilterValue> filterValues, 
            List<FilterPrompt> filterPrompts,
            ClientFilterValueList filters, 
            ClientFilterValueList globalGroup, 
            LoadCompositeChildFilterParameterOptions options)
        {
            bool hasPrompt = false;
            // make a copy of the FilterPrompts so we can track which ones we've used
            List<FilterPrompt> filterPromptsCopy = new List<FilterPrompt>(filterPrompts);

            // Builds this run's exec filters, passing false, before they are enumerated.
            options.Report.CreateExecFilters(false);
            foreach (Filter filter in options.Report.ExecFilters)
            {
                if (filter.Prompt)
                {
                    bool found = false;
                    FilterValue filterValue = null;
                    // The first supplied value whose DisplayName equals the filter's FilterText is
                    // used.
                    foreach (FilterValue filterVal in filterValues)
                    {
                        if (filterVal.DisplayName == filter.FilterText)
                        {
                            found = true;
                            filterValue = filterVal;
                            break;
                        }
                    }

                    if (!found || options.IncludeFiltersOrParametersWithDefaultValues)
                    {
                        if (filterValue == null || !filterValue.IsAssignedValue) // If the filter is defined and if an override value is assigned to the filter, don't display it
                        {
                            hasPrompt = true;
                            ClientFilterValue clientFilterValue = new ClientFilterValue();
                            clientFilterValue.Name = filter.FilterText;
                            // Starts as the language key itself. It is replaced only by the prompt
                            // handling below, so a shared value with no matching composite prompt
                            // keeps this text.
                            clientFilterValue.Description = "CompositeReportOptionsFilterDefaultPromptText";
                            // Operator and values come from the supplied filter value when one
                            // matched, otherwise from the report filter itself.
                            clientFilterValue.Operator = found ? ClientHelper.FilterOperatorToString(filterValue.Operator) : ClientHelper.FilterOperatorToString(filter.Operator);
                            clientFilterValue.Values = found ? filterValue.ValuesAsStrings : filter.ValueArray(DataValue.ValueType.String);
                            clientFilterValue.IsFormula = filter.IsFormula;
                            clientFilterValue.CanTranslateFormulaToSql = filter.CanTranslateFormulaToSql();
                            // Formula filters take their DataType from the filter and are never
                            // compare filters. Other filters look up their entity column by
                            // FilterText and count as compare when it has a non-empty
                            // FilterCompareColumnName.
                            if (filter.IsFormula)
                            {
                                clientFilterValue.DataType = filter.DataType;
                                clientFilterValue.IsCompare = false;
                            }
                            else
                            {
                                EntityColumn entityColumn = options.Report.Entities.EntityColumns.GetColumn(filter.FilterText, null);
                                clientFilterValue.DataType = entityColumn.FormatDataType;
                                clientFilterValue.IsCompare = !String.IsNullOrEmpty(entityColumn.FilterCompareColumnName);
                            }
                            // The filter's position in ExecFilters. It is reset to -1 below if the
                            // value goes into globalGroup.
                            clientFilterValue.ReportFilterIndex = options.Report.ExecFilters.IndexOf(filter);

                            found = false;
                            // Each matched prompt is removed from the copy, so two exec filters
                            // with the same FilterText use distinct prompts in order. Example: two
                            // "Region" filters and one "Region" prompt: the first filter takes the
                            // prompt and the second falls through to the shared path. The break
                            // straight after Remove also ends the foreach before the changed list
                            // is enumerated again.
                            foreach(FilterPrompt prompt in filterPromptsCopy)
                            {
                                if (prompt.DisplayName == filter.FilterText)
                                {
                                    // For Composite-type reports with blank prompt text, the
                                    // description is the localized default text formatted with the
                                    // filter name.
                                    if (options.CompositeReport.ReportType == WebReports.Api.Common.wrReportType.Composite && string.IsNullOrWhiteSpace(prompt.PromptText))
                                    {
                                        clientFilterValue.Description = String.Format(pageInfo.LanguageDict.GetInfo("CompositeReportOptionsFilterDefaultPromptText", false).Html, clientFilterValue.Name);
                                        
                                    }
                                    if (!string.IsNullOrWhiteSpace(prompt.PromptText))
                                    {
                                        // Text containing a brace is used as written, so its
                                        // braces are never read as String.Format items. Other text
                                        // is used as a language key and formatted with the filter
                                        // name as argument 0.
                                        if (prompt.PromptText.Contains("{") || prompt.PromptText.Contains("}"))
                                        {
                                            clientFilterValue.Description = prompt.PromptText;
                                        }
                                        else
                                        {
                                            clientFilterValue.Description = String.Format(pageInfo.LanguageDict.GetInfo(prompt.PromptText, true).Html, clientFilterValue.Name);
                                        }
                                    }
                                    // Non-empty prompt defaults replace the values taken from the
                                    // supplied value or the filter.
                                    if (prompt.DefaultValues != null && prompt.DefaultValues.Count() > 0)
                                    {
                                        clientFilterValue.Values = prompt.DefaultValues;
                                    }
                                    found = true;
                                    // Copied from the prompt. For chained reports,
                                    // ClientChainedReportItem.Save sets this flag.
                                    clientFilterValue.HasReportLevelParameter = prompt.HasReportLevelParameter;
                                    filterPromptsCopy.Remove(prompt);
                                    break;
                                }
                            }
                            
                            if (!found)
                            {
                                found = false;
                                // A value with the same Name already in globalGroup gains this
                                // report, including its UdfData, and no new value is added.
                                foreach (ClientFilterValue gblFilter in globalGroup.Values)
                                {
                                    if (clientFilterValue.Name == gblFilter.Name)
                                    {
                                        // Already added a ClientFilterValue for this item when iterating through a previous report object
                                        found = true;
                                        gblFilter.Reports.Add(new ClientFilterValueReport()
                                        {
                                            Id = options.Index,
                                            Name = options.Report.Name,
                                            DisplayText = options.Report.Name,
                                            UdfData = options.UdfData
                                        });
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    clientFilterValue.Reports.Add(new ClientFilterValueReport()
                                    {
                                        Id = options.Index, 
                                        Name = options.Report.Name,
                                        DisplayText = options.Report.Name,
                                        UdfData = options.UdfData
                                    });
                                    // Same description rules as the item-level prompt above,
                                    // applied to the composite report's own filter prompts; blank
                                    // text stops the search with Description left as it is.
                                    foreach (FilterPrompt prompt in options.CompositeReport.FilterPrompts)
                                    {
                                        if (prompt.DisplayName == clientFilterValue.Name)
                                        {
                                            if (options.CompositeReport.ReportType == WebReports.Api.Common.wrReportType.Composite && string.IsNullOrWhiteSpace(prompt.PromptText))
                                            {
                                                clientFilterValue.Description = String.Format(pageInfo.LanguageDict.GetInfo("CompositeReportOptionsFilterDefaultPromptText", false).Html, clientFilterValue.Name);
                                                
                                            }
                                            if (String.IsNullOrWhiteSpace(prompt.PromptText))
                                            {
                                                break;
                                            }
                                            if (prompt.PromptText.Contains("{") || prompt.PromptText.Contains("}"))
                                            {
                                                clientFilterValue.Description = prompt.PromptText;
                                                break;
                                            } else {
                                                clientFilterValue.Description = String.Format(pageInfo.LanguageDict.GetInfo(prompt.PromptText, true).Html, clientFilterValue.Name);
                                                break;
                                            }
                                        }
                                    }

                                    // Only new values on the shared path compute the flag from
                                    // FilterText. Item-level values copy it from their prompt
                                    // instead.
                                    clientFilterValue.SetHasReportLevelParameter(pageInfo, filter.FilterText);

                                    if (clientFilterValue.HasReportLevelParameter)
                                    {
                                        filters.Values.Add(clientFilterValue);
                                    }
                                    else
                                    {
                                        // A shared value can apply to several reports, so it keeps
                                        // no single report's filter index.
                                        clientFilterValue.ReportFilterIndex = -1;
                                        globalGroup.Values.Add(clientFilterValue);
                                    }
                                }
                            }
                            else
                            {
                                // With an item-level prompt, the value always stays in this
                                // report's own list, tagged with this report's index, name and
                                // UdfData.
                                clientFilterValue.Reports.Add(new ClientFilterValueReport() 
                                { 
                                    Id = options.Index, 
                                    Name = options.Report.Name,
                                    DisplayText = options.Report.Name,
                                    UdfData = options.UdfData
                                });
                                filters.Values.Add(clientFilterValue);
                            }
                        }
                    }
                }
            }

            return hasPrompt;
        }
    }

    /// <summary>
    /// Identifies the child report being scanned. Index becomes the Id of each report entry the two
    /// methods add, and UdfData is passed on to filter report entries.
    /// </summary>
    public class LoadCompositeChildFilterParameterOptions
    {
        public Report Report;
        public string Name;
        public string DisplayName;
        public int Index;
        public CompositeReport CompositeReport;
        public bool IncludeFiltersOrParametersWithDefaultValues;
        public String UdfData;
    }
}
