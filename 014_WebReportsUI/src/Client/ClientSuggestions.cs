/*
 * Converts suggestion objects between their API and client forms, recursing through related
 * suggestions, and builds a readable description of each one. Load copies the widget type name and
 * clones the widget parcel. It then loads each column, looking up its data type from the entity
 * setup, and computes Html. Save reverses this. It parses the widget name into a BuiltInWidgetType
 * and turns the parcel data from JSON text into the typed parcel that WidgetFactory reports. Then
 * it rebuilds columns, related suggestions and filters. Html is output only and is never written
 * back.
 */
using System.Collections.Generic;
using System.Linq;
using WebReports.Api;
using WebReports.Api.Charts;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.Visualization;
using WebReports.Api.Widgets;

namespace WebReports.UI.Client
{
    public class ClientSuggestionCollection : List<ClientSuggestion>
    {
        /// <summary>
        /// Appends to the given collection without clearing it first, in list order.
        /// </summary>
        public void Save(PageInfo pageInfo, SuggestionCollection collection)
        {
            foreach (ClientSuggestion clientSuggestion in this)
            {
                Suggestion suggestion = new Suggestion(pageInfo);
                clientSuggestion.Save(pageInfo, suggestion);
                collection.Add(suggestion);
            }
        }

        public static ClientSuggestionCollection Load(PageInfo pageInfo, SuggestionCollection suggestionCollection)
        {
            ClientSuggestionCollection clientSuggestionCollection = new ClientSuggestionCollection();
            foreach (Suggestion suggestion in suggestionCollection)
            {
                clientSuggestionCollection.Add(ClientSuggestion.Load(pageInfo, suggestion));
            }
            return clientSuggestionCollection;
        }
    }
    public class ClientSuggestion
    {
        public string WidgetName;
        /// <summary>
        /// Save casts this parcel's data to string, so by the time Save runs the data must hold
        /// JSON text.
        /// </summary>
        public WidgetParcel WidgetParcel;
        public List<ClientSuggestionColumn> Columns = new List<ClientSuggestionColumn>();
        public ClientSuggestionCollection RelatedSuggestions = new ClientSuggestionCollection();
        public List<ClientSerializableFilter> Filters = new List<ClientSerializableFilter>();
        public string Html;

        public void Save(PageInfo pageInfo, Suggestion suggestion)
        {
            // Enum.Parse is case-sensitive here and throws if WidgetName is not a
            // BuiltInWidgetType name.
            suggestion.WidgetType = (BuiltInWidgetType) System.Enum.Parse(typeof (BuiltInWidgetType), WidgetName);
            // The parcel's data is replaced in place, and the same parcel object is then given to
            // the suggestion, so both share it afterwards.
            WidgetParcel.data = Json.Deserialize((string)WidgetParcel.data,
                                                 WidgetFactory.GetInstance(WidgetName).WidgetDataParcelType);
            suggestion.WidgetParcel = WidgetParcel;
            suggestion.Columns.Clear();
            foreach (ClientSuggestionColumn clientColumn in Columns)
            {
                SuggestionColumn column = new SuggestionColumn(pageInfo);
                clientColumn.Save(pageInfo, column);
                suggestion.Columns.Add(column);
            }
            // Related suggestions get a fresh collection, which the recursive Save then fills.
            suggestion.RelatedSuggestions = new SuggestionCollection();
            RelatedSuggestions.Save(pageInfo, suggestion.RelatedSuggestions);
            suggestion.Filters.Clear();
            foreach (ClientSerializableFilter clientFilter in Filters)
            {
                SerializableFilter filter = new SerializableFilter();
                clientFilter.Save(filter);
                suggestion.Filters.Add(filter);
            }
        }

        public static ClientSuggestion Load(PageInfo pageInfo, Suggestion suggestion)
        {
            ClientSuggestion result = new ClientSuggestion();
            result.WidgetName = suggestion.WidgetType.ToString();
            // The JSON round trip gives the client its own copy, so changes to it do not reach the
            // API suggestion's parcel.
            result.WidgetParcel = CloneWidgetParcel(suggestion.WidgetParcel);

            foreach (SuggestionColumn column in suggestion.Columns)
            {
                ClientSuggestionColumn clientColumn = ClientSuggestionColumn.Load(pageInfo, column);
                result.Columns.Add(clientColumn);
            }
            result.RelatedSuggestions = ClientSuggestionCollection.Load(pageInfo, suggestion.RelatedSuggestions);
            result.Html = GetHtml(suggestion);
            foreach (SerializableFilter filter in suggestion.Filters)
            {
                ClientSerializableFilter clientFilter = ClientSerializableFilter.Load(filter);
                result.Filters.Add(clientFilter);
            }
            return result;
        }

        private static WidgetParcel CloneWidgetParcel(WidgetParcel widgetParcel)
        {
            return (WidgetParcel)Json.Deserialize(Json.Serialize(widgetParcel), typeof(WidgetParcel));
        }

        /// <summary>
        /// Builds the description column by column. The first column adds the widget name, then "
        /// 3D" for 3D charts, then " with". Each later column adds a comma first. For example, a
        /// bar chart with a grouped Region column and a Sales column in ascending order gives "Bar
        /// Chart with group by Region, Sales ascending order". A suggestion with no columns returns
        /// null.
        /// </summary>
        public static string GetHtml(Suggestion suggestion)
        {
            string result = null;
            foreach (SuggestionColumn column in suggestion.Columns)
            {
                if (result == null)
                {
                    result = GetWidgetHtmlName(suggestion.WidgetParcel);
                    // The cast to ChartWidgetDataParcel runs only after IsChartVisualization is
                    // true, because && short-circuits.
                    if (suggestion.IsChartVisualization && ((ChartWidgetDataParcel)suggestion.WidgetParcel.data).is3d)
                    {
                        result = string.Format("{0} 3D", result);
                    }
                    result = string.Format("{0} with", result);
                }
                else result = string.Format("{0},", result);
                if (column.GroupBy)
                {
                    result = string.Format("{0} {1}", result, "group by");
                }
                result = string.Format("{0} {1}", result, column.FieldName);
                if (column.AggregateType != CellAggFunction.AggMethod.None)
                {
                    // The aggregate appears as its enum name in lower case, in parentheses. None
                    // adds nothing.
                    result = string.Format("{0} ({1})", result, column.AggregateType.ToString().ToLower());
                }
                if (column.OrderBy)
                {
                    result = string.Format("{0} {1} order", result, column.AscendingOrder ? "ascending" : "descending");
                }
            }
            return result;
        }

        private static string GetWidgetHtmlName(WidgetParcel widgetParcel)
        {
            // Only a parcel named TabularReport skips the chart cast. Any other parcel must carry
            // ChartWidgetDataParcel data whose chartType is a ChartType name.
            if (widgetParcel.name == "TabularReport")
            {
                return "Tabular Report";
            }
            var data = (ChartWidgetDataParcel)widgetParcel.data;
            switch ((ChartType)System.Enum.Parse(typeof(ChartType), data.chartType))
            {
                case ChartType.PIE_2D:
                    return "Pie Chart";
                case ChartType.DOUGHNUT_2D:
                    return "Doughnut Chart";
                case ChartType.PYRAMID_2D:
                    return "Pyramid Chart";
                case ChartType.FUNNEL_2D:
                    return "Funnel Chart";
                case ChartType.LINE_2D:
                    return "Line Chart";
                case ChartType.SPLINE_LINE_2D:
                    return "Spline Chart";
                case ChartType.AREA_2D:
                    return "Area Chart";
                case ChartType.SPLINE_AREA_2D:
                    return "Spline Area Chart";
                case ChartType.BAR_2D:
                    return "Bar Chart";
                case ChartType.COLUMN_2D:
                    return "Column Chart";
                case ChartType.PARETO_2D:
                    return "Pareto Chart";
                case ChartType.STACKED_BAR_2D:
                    return "Stacked Bar Chart";
                case ChartType.MULTI_SERIES_PERCENT_BAR_2D:
                    return "Stacked Bar 100% Chart";
                case ChartType.MULTI_SERIES_COLUMN_2D:
                    return "Stacked Column Chart";
                case ChartType.MULTI_SERIES_PERCENT_COLUMN_2D:
                    return "Stacked Column 100% Chart";
                // Chart types not listed throw here, which makes GetHtml and ClientSuggestion.Load
                // fail for such suggestions.
                default:
                    throw new System.Exception("Visualization Type not translated");
            }
        }
    }

    public class ClientSuggestionColumn
    {
        public string CategoryName;
        public string DataObjectName;
        public string FieldName;
        public string AggregateType;
        public bool GroupBy;
        public bool OrderBy;
        /// <summary>
        /// Order is ascending unless the client says otherwise.
        /// </summary>
        public bool AscendingOrder = true;
        public string DataType;

        public static ClientSuggestionColumn Load(PageInfo pageInfo, SuggestionColumn column)
        {
            // A null category is looked up as an empty string. The entity column is needed only to
            // derive DataType.
            EntityColumn entityColumn = pageInfo.SetupData.Entities.GetEntity(pageInfo, column.CategoryName == null ? "" : column.CategoryName, column.DataObjectName).GetColumn(column.FieldName);
            ClientSuggestionColumn result = new ClientSuggestionColumn
            {
                CategoryName = column.CategoryName,
                DataObjectName = column.DataObjectName,
                FieldName = column.FieldName,
                AggregateType = column.AggregateType.ToString(),
                GroupBy = column.GroupBy,
                OrderBy = column.OrderBy,
                AscendingOrder = column.AscendingOrder,
                DataType = EntityColumn.GetDataType(entityColumn.FormatDataType)
            };
            return result;
        }

        public void Save(PageInfo pageInfo, SuggestionColumn column)
        {
            column.CategoryName = CategoryName;
            column.DataObjectName = DataObjectName;
            column.FieldName = FieldName;
            // Parsing ignores case, so a lower-case aggregate name from the client is accepted.
            column.AggregateType = (CellAggFunction.AggMethod)System.Enum.Parse(typeof(CellAggFunction.AggMethod), AggregateType, true);
            column.GroupBy = GroupBy;
            column.OrderBy = OrderBy;
            column.AscendingOrder = AscendingOrder;
        }
    }
}
