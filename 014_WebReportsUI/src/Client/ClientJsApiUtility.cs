/*
 * Converts data sent by the client-side JavaScript API into server report objects, and converts
 * some of those objects back. ClientJsApiExecuteReportFiltersList builds a ReportFilterCollection
 * from posted filters and then validates it. ClientJsApiPromptingFilterValueList keeps state
 * between calls: an IsJsApiPromptingFilter call records a match, and the next UpdateFilter call
 * applies that match and removes it. This means Validate can report any posted prompting values
 * that never matched a filter. The parameter list pushes values into the page's setup parameters,
 * and the join, key-column and options classes copy fields one by one between client and API
 * objects.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using WebReports.Api;
using WebReports.Api.Reports;
using WebReports.Api.Common;

namespace WebReports.UI.Client
{
    /// <summary>
    /// Holds the filters posted through the JavaScript API. Save turns them into report filters,
    /// and GetEntitiesNames gathers the entity names they refer to.
    /// </summary>
    public class ClientJsApiExecuteReportFiltersList
    {
        public List<ClientJsApiNewFilter> FiltersData = new List<ClientJsApiNewFilter>();

        /// <summary>
        /// Builds one Filter per FiltersData entry, in list order. It ends by calling Validate, so
        /// a list with any unknown field or bad formula throws a warning instead of returning. When
        /// transformedExpressView is true, every prompting filter is applied as a fixed filter
        /// instead of prompting.
        /// </summary>
        public ReportFilterCollection Save(PageInfo pageInfo, bool transformedExpressView = false)
        {
            Logger logger = null;
            // The logger is only created in this case, and it is only used inside the branch at
            // 321, which is guarded by the same flag.
            if (transformedExpressView)
            {
                logger = Log.GetLogger("Lanvalin Logger");
            }

            ReportFilterCollection filters = new ReportFilterCollection(pageInfo);
            foreach (var filterData in this.FiltersData)
            {
                Filter filter = new Filter(pageInfo);
                // An Id of -1 asks for a new filter. The generated id is written back into the
                // posted entry so the caller can see it. Any other Id replaces the generated one.
                if (filterData.Id == -1)
                    filterData.Id = filter.Id;
                else
                    filter.Id = filterData.Id;
                if (transformedExpressView && filterData.Filter.PromptFlag)
                {
                    filterData.Filter.PromptFlag = false;
                    logger.Info("The filter: " + filterData.Filter.FilterText + " was applied but not prompted because ExpressViews do not support prompting filters.");
                }
                filter.FilterText = filterData.Filter.FilterText;
                filter.Operator = ClientHelper.StringToFilterOperator(filterData.Filter.Operator);
                filter.Prompt = filterData.Filter.PromptFlag;
                filter.AndFlag = filterData.Filter.AndFlag;
                filter.GroupWithNext = filterData.Filter.GroupWithNextFlag;
                filter.Title = filterData.Filter.Title;
                // Values is iterated without a null check, so each posted filter needs a Values
                // list, even an empty one.
                foreach (string value in filterData.Filter.Values)
                {
                    filter.AddValue(value);
                }
                filters.Add(filter);
            }
            Validate(pageInfo, filters);
            return filters;
        }

        /// <summary>
        /// Collects every problem before throwing, so the user sees all bad filters in one warning,
        /// each separated by HTML line breaks. Formula filters are checked for syntax errors; any
        /// other filter's text must name a column in the report's entity columns. An empty errors
        /// string means every filter passed.
        /// </summary>
        public void Validate(PageInfo pageInfo, ReportFilterCollection filters)
        {
            string errors = "";
            foreach (var filter in filters)
            {
                if (filter.IsFormula)
                {
                    // The formula has to be created before Formula.HasSyntaxError can be read.
                    filter.CreateFormula();
                    if (filter.Formula.HasSyntaxError)
                    {
                        errors += "The Filter Formula [" + filter.FilterText + "] contains one or more syntax erros and could not be added to the report through the Javascript API<br><br>";
                    }
                }
                else
                {
                    if (pageInfo.Report.Entities.EntityColumns.GetColumn(filter.FilterText) == null)
                    {
                        errors += "The Filter Field [" + filter.FilterText + "] was not found and could not be added to the report through the Javascript API<br><br>";
                    }
                }
            }
            if (errors != "")
            {
                throw new WrUserMessage(errors, WrUserMessageType.Warning);
            }
        }

        /// <summary>
        /// Adds to the caller's list each distinct entity name used by FiltersData, skipping names
        /// already present and never removing any. For example, plain filter text "Orders.Total"
        /// adds "Orders". Text starting with "=" is treated as a formula and is scanned for
        /// data-field matches instead.
        /// </summary>
        public void GetEntitiesNames(PageInfo pageInfo, List<string> entitiesNames)
        {
            foreach (var filter in FiltersData)
            {
                if(filter.Filter.FilterText.StartsWith("="))
                {
                    foreach (Match innerMatch in EntityColumnsCollection.DataFieldRegex.Matches(filter.Filter.FilterText))
                    {
                        // The data field alias could include any characters, so we use a regex to identify
                        // if it's a data field and transform to its id if so
                        string dataFieldId = Utilities.ConvertIdToAlias(pageInfo, innerMatch.Value);
                        // Only matches that resolve to a column in the setup data count, so
                        // formula text that merely looks like a data field adds no entity.
                        if (pageInfo.SetupData.Entities.GetColumn(dataFieldId, false) != null)
                        {
                            string entityNameFromJsApi = innerMatch.Value.Split('.')[0];
                            if (!entitiesNames.Contains(entityNameFromJsApi))
                            {
                                entitiesNames.Add(entityNameFromJsApi);
                            }
                        }
                    }
                }
                else
                {
                    // Plain filter text is split without checking that the column exists; text
                    // with no '.' adds the whole text as the name.
                    if (!entitiesNames.Contains(filter.Filter.FilterText.Split('.')[0]))
                    {
                        entitiesNames.Add(filter.Filter.FilterText.Split('.')[0]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// One filter as posted by the client. Operator is a string that Save converts through
    /// ClientHelper.StringToFilterOperator.
    /// </summary>
    public class ClientJsApiExecuteReportFilter
    {
        public string FilterText;
        public string Operator;
        public bool PromptFlag;
        public bool AndFlag;
        public bool GroupWithNextFlag;
        public List<string> Values;
        public string Title;
    }

    /// <summary>
    /// Pairs posted filter data with an Id, where -1 requests a newly generated id in Save.
    /// </summary>
    public class ClientJsApiNewFilter
    {
        public ClientJsApiExecuteReportFilter Filter;
        public int Id;
    }

    /// <summary>
    /// Values posted for prompting filters that already exist in the report. An entry is matched
    /// either by FilterText plus its occurrence Index, or by Index alone.
    /// </summary>
    public class ClientJsApiPromptingFilterValueList
    {
        public List<ClientJsApiPromptingFilterValue> Filters = new List<ClientJsApiPromptingFilterValue>();
        /// <summary>
        /// Counts how many times each FilterText has been passed to IsJsApiPromptingFilter(Filter),
        /// starting at 0 for the first occurrence.
        /// </summary>
        private Dictionary<string, int> filterIndexCount = new Dictionary<string, int>();
        private ClientJsApiPromptingFilterValue lastMatchedFilter;

        /// <summary>
        /// The counter advances on every call, even when nothing matches, so the result depends on
        /// the order filters are passed in. For example, two prompting filters on "Orders.Date"
        /// give counts 0 and then 1, so a posted entry with Index 1 matches only the second one. On
        /// a match, the entry is stored for the next UpdateFilter call.
        /// </summary>
        public bool IsJsApiPromptingFilter(Filter promptFilter)
        {
            if (filterIndexCount.ContainsKey(promptFilter.FilterText))
            {
                filterIndexCount[promptFilter.FilterText]++;
            }
            else
            {
                filterIndexCount.Add(promptFilter.FilterText, 0);
            }
            foreach (var filter in Filters)
            {
                if (filter.FilterText == promptFilter.FilterText && filterIndexCount[promptFilter.FilterText] == filter.Index)
                {
                    lastMatchedFilter = filter;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches on Index alone and ignores FilterText; the first entry with that index wins and
        /// is stored for the next UpdateFilter call.
        /// </summary>
        public bool IsJsApiPromptingFilter(int filterIndex)
        {
            foreach(var filter in Filters)
            {
                if (filter.Index == filterIndex)
                {
                    lastMatchedFilter = filter;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing unless a preceding IsJsApiPromptingFilter call matched. It assigns the
        /// posted Values list and, only when one was posted, the operator; a null operator keeps
        /// the filter's own. The entry is then removed, so it cannot be applied twice and Validate
        /// will not report it.
        /// </summary>
        public ClientFilterValue UpdateFilter(ClientFilterValue filter)
        {
            if (lastMatchedFilter != null)
            {
                filter.Values = lastMatchedFilter.Values;
                if (lastMatchedFilter.Operator != null)
                {
                    filter.Operator = lastMatchedFilter.Operator;
                }
                ClearLastMatchedFilter();
            }
            return filter;
        }

        public Filter UpdateFilter(Filter filter)
        {
            // A null filter discards any pending match, removing it from Filters, and returns
            // null.
            if (filter == null)
            {
                // If Filters is not empty in Validate, that means that
                // there were filter IDs that did not reference actual
                // prompting filters.
                ClearLastMatchedFilter();
                return null;
            }
            if (lastMatchedFilter != null)
            {
                // Turning Prompt off makes the filter run with the posted values instead of asking
                // the user for them.
                filter.Prompt = false;
                if (lastMatchedFilter.Operator != null)
                {
                    filter.Operator = ClientHelper.StringToFilterOperator(lastMatchedFilter.Operator);
                }
                // Existing values are cleared first, so the filter ends up with exactly the posted
                // values rather than the old ones plus the new.
                filter.DataValues.Clear();
                foreach (var value in lastMatchedFilter.Values)
                {
                    filter.AddValue(value);
                }
                ClearLastMatchedFilter();
            }
            return filter;
        }

        /// <summary>
        /// Dashboard counterpart of the overloads above. The operator is stored as its integer
        /// value, and Values is assigned directly rather than added one at a time.
        /// </summary>
        public WebReports.Api.Composite.Dashboard.DashboardFilterItem UpdateFilter(WebReports.Api.Composite.Dashboard.DashboardFilterItem filter)
        {
            if (lastMatchedFilter != null)
            {
                filter.Prompting = false;
                if (lastMatchedFilter.Operator != null)
                {
                    filter.Operator = (int)ClientHelper.StringToFilterOperator(lastMatchedFilter.Operator);
                }
                filter.Values = lastMatchedFilter.Values;
                ClearLastMatchedFilter();
            }
            return filter;
        }

        /// <summary>
        /// Remove has to run before the reference is nulled, because it uses that reference.
        /// Removing a null reference leaves the list unchanged when no match is pending.
        /// </summary>
        private void ClearLastMatchedFilter()
        {
            Filters.Remove(lastMatchedFilter);
            lastMatchedFilter = null;
        }

        /// <summary>
        /// Meant to run after all prompting filters have been processed. Any entry still in Filters
        /// never matched, so each one is listed by FilterText (shown as "NA" when null) and Index
        /// in a single warning.
        /// </summary>
        public void Validate()
        {
            if (Filters.Count > 0)
            {
                string errors = "You cannot change prompting filters that don't exist. Please check that the following filters have a correct filterText and/or index:<br><br>";
                foreach (var filter in Filters)
                {
                    errors += "FilterText: " + (filter.FilterText == null ? "NA" : filter.FilterText) + ", Index: " + filter.Index + "<br><br>";
                }
                throw new WrUserMessage(errors, WrUserMessageType.Warning);
            }
        }
    }

    public class ClientJsApiPromptingFilterValue
    {
        public string FilterText;
        public int Index;
        public List<string> Values;
        public string Operator;
    }

    public class ClientJsApiExecuteReportParameter
    {
        public string Name;
        public string Value;
        public string PromptText;
    }

    public class ClientJsApiParameter
    {
        public ClientJsApiExecuteReportParameter Parameter;
        public string Type;
    }

    /// <summary>
    /// Parameters posted through the JavaScript API, each carrying a name, value, prompt text and
    /// type string.
    /// </summary>
    public class ClientJsApiExecuteReportParameterList
    {
        public List<ClientJsApiParameter> ParametersData = new List<ClientJsApiParameter>();

        /// <summary>
        /// Each parameter is passed to AddOrUpdateVisible, and the names of those that return false
        /// are collected. Only after every parameter has been tried is one warning thrown listing
        /// them, so the calls that succeeded have already been made by then.
        /// </summary>
        public void TryAddJsApiParameters(PageInfo pageInfo)
        {
            string jsApiParameterMessages = "";
            foreach(var parameterData in this.ParametersData)
            {
                if(!pageInfo.SetupData.Parameters.AddOrUpdateVisible(
                    parameterData.Parameter.Name, parameterData.Parameter.Value, parameterData.Parameter.PromptText, parameterData.Type))
                {
                    jsApiParameterMessages += parameterData.Parameter.Name + "<br><br>";
                }
            }
            if (jsApiParameterMessages != "")
            {
                ShowJsApiParameterError(jsApiParameterMessages);
            }
        }

        /// <summary>
        /// Always throws a warning message and never returns normally.
        /// </summary>
        private void ShowJsApiParameterError(string errorMsg)
        {
            throw new WrUserMessage("You cannot modify the following hidden parameters:<br><br>" + errorMsg, WrUserMessageType.Warning);
        }
    }

    /// <summary>
    /// Client copy of a CartesianJoin; Save and Load copy the same three fields in opposite
    /// directions.
    /// </summary>
    public class ClientReportCartesianJoin
    {
        public string OneEntityName;
        public string ManyEntityName;
        public Boolean MustHaveRow;

        /// <summary>
        /// Sets <paramref name="join"/>
        /// </summary>
        public void Save(CartesianJoin join)
        {
            join.OneEntityName = OneEntityName;
            join.ManyEntityName = ManyEntityName;
            join.MustHaveRow = MustHaveRow;
        }

        /// <summary>
        /// Converts CartesianJoin <paramref name="join"/> parameter to a client object
        /// </summary>
        public static ClientReportCartesianJoin Load(CartesianJoin join)
        {
            return new ClientReportCartesianJoin
            {
                OneEntityName = join.OneEntityName,
                ManyEntityName = join.ManyEntityName,
                MustHaveRow = join.MustHaveRow
            };
        }
    }

    /// <summary>
    /// A list of client Cartesian joins, converted to and from a CartesianJoinCollection.
    /// </summary>
    public class ClientReportCartesianJoinCollection : List<ClientReportCartesianJoin>
    {
        /// <summary>
        /// Sets <paramref name="joinCollection"/>
        /// </summary>
        public void Save(PageInfo pageInfo, CartesianJoinCollection joinCollection)
        {
            // Clearing first makes the target hold exactly this list's joins, instead of appending
            // them to joins it already held.
            joinCollection.Clear();
            foreach (ClientReportCartesianJoin join in this)
            {
                CartesianJoin cartesianJoin = new CartesianJoin();
                join.Save(cartesianJoin);
                joinCollection.Add(cartesianJoin);
            }
        }

        /// <summary>
        /// Converts CartesianJoinCollection <paramref name="joinCollection"/> parameter to a client object
        /// </summary>
        public static ClientReportCartesianJoinCollection Load(CartesianJoinCollection joinCollection)
        {
            ClientReportCartesianJoinCollection Joins = new ClientReportCartesianJoinCollection();
            foreach (CartesianJoin join in joinCollection)
            {
                Joins.Add(ClientReportCartesianJoin.Load(join));
            }
            return Joins;
        }
    }

    /// <summary>
    /// Client copy of a KeyColumn; Save and Load copy all four fields, including the full key name.
    /// </summary>
    public class ClientReportKeyColumn
    {
        public String entityName;
        public String keyName;
        public String fullKeyName;
        public JoinExpressionType expressionType;

        /// <summary>
        /// Sets <paramref name="keyColumn"/>
        /// </summary>
        public void Save(KeyColumn keyColumn)
        {
            keyColumn.EntityName = entityName;
            keyColumn.KeyName = keyName;
            keyColumn.FullKeyName = fullKeyName;
            keyColumn.ExpressionType = expressionType;
        }

        /// <summary>
        /// Converts KeyColumn <paramref name="keyColumn"/> parameter to a client object
        /// </summary>
        public static ClientReportKeyColumn Load(KeyColumn keyColumn)
        {
            ClientReportKeyColumn ClientKeyColumn = new ClientReportKeyColumn();
            ClientKeyColumn.entityName = keyColumn.EntityName;
            ClientKeyColumn.keyName = keyColumn.KeyName;
            ClientKeyColumn.fullKeyName = keyColumn.FullKeyName;
            ClientKeyColumn.expressionType = keyColumn.ExpressionType;
            return ClientKeyColumn;
        }
    }
    
    public class ClientReportJoinColumn
    {
        public ClientReportKeyColumn fromColumn;
        public ClientReportKeyColumn toColumn;
        public JoinConjunction conjunction;
        public JoinComparison comparison;
        public int level;

        /// <summary>
        /// Sets <paramref name="joinColumn"/>
        /// </summary>
        public void Save(JoinColumn joinColumn)
        {
            // The from and to columns are replaced with new KeyColumn instances built from the
            // entity name, key name and expression type, so this needs both fromColumn and
            // toColumn to be set.
            joinColumn.FromColumn = new KeyColumn(fromColumn.entityName, fromColumn.keyName, fromColumn.expressionType);
            joinColumn.ToColumn = new KeyColumn(toColumn.entityName, toColumn.keyName, toColumn.expressionType);
            joinColumn.Conjunction = conjunction;
            joinColumn.Comparison = comparison;
            joinColumn.Level = level;
        }

        /// <summary>
        /// Converts JoinColumn <paramref name="joinColumn"/> parameter to a client object
        /// </summary>
        public static ClientReportJoinColumn Load(JoinColumn joinColumn)
        {
            ClientReportJoinColumn ClientJoinColumn = new ClientReportJoinColumn();
            // Loading goes through ClientReportKeyColumn.Load, so the client key columns also
            // carry the full key name.
            ClientJoinColumn.fromColumn = ClientReportKeyColumn.Load(joinColumn.FromColumn);
            ClientJoinColumn.toColumn = ClientReportKeyColumn.Load(joinColumn.ToColumn);
            ClientJoinColumn.conjunction = joinColumn.Conjunction;
            ClientJoinColumn.comparison = joinColumn.Comparison;
            ClientJoinColumn.level = joinColumn.Level;
            return ClientJoinColumn;
        }
    }

    /// <summary>
    /// Client copy of wrApiReportOptions. SetFromApiReportOptions and ConvertToApiReportOptions
    /// copy the same four fields, mapping DataSourceID to and from DataSourceId.
    /// </summary>
    public class ClientApiReportOptions
    {
        public string EntityName;
        public string SqlStmt;
        public string Keys;
        public int DataSourceID;

        public static ClientApiReportOptions SetFromApiReportOptions(wrApiReportOptions options)
        {
            ClientApiReportOptions clientOptions = new ClientApiReportOptions();
            clientOptions.EntityName = options.EntityName;
            clientOptions.SqlStmt = options.SqlStmt;
            clientOptions.Keys = options.Keys;
            clientOptions.DataSourceID = options.DataSourceId;
            return clientOptions;
        }

        public wrApiReportOptions ConvertToApiReportOptions()
        {
            return new wrApiReportOptions
            {
                EntityName = this.EntityName,
                SqlStmt = this.SqlStmt,
                Keys = this.Keys,
                DataSourceId = this.DataSourceID,
            };
        }
    }
}
