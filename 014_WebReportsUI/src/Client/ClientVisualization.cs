/*
 * Converts visualizations, meaning their columns, widget type, widget data and filters, between
 * the API form and a client form, and wraps them in a report with id, name and description. On the
 * client side the widget data is a JSON string. On the API side it is the typed parcel that
 * WidgetFactory names for the widget. Load resolves each column against the entity setup and hands
 * out display names. Save with a pageInfo maps those names back to entity ids and actual field
 * names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WebReports.Api.Charts;
using WebReports.Api.Common;
using WebReports.Api.Widgets;
using WebReports.Api.Reports;
using WebReports.Api.Visualization;


namespace WebReports.UI.Client
{
    public class ClientVisualizationCollection
    {
        public List<ClientVisualization> Visualizations = new List<ClientVisualization>();
    }

    public class ClientVisualization
    {
        public List<ClientVisualizationColumn> Columns;
        public string WidgetName;
        public string WidgetData;
        public List<ClientSerializableFilter> Filters;

        /// <summary>
        /// This overload passes no pageInfo, so columns are stored with the names the client holds.
        /// </summary>
        public void Save(VisualizationReport report)
        {
            Save(report.Visualization);
        }

        public void Save(Api.Visualization.Visualization visualization, PageInfo pageInfo = null)
        {
            // Existing columns are dropped. Each new column is added to the list before it is
            // filled.
            visualization.Columns.Clear();
            foreach (ClientVisualizationColumn column in Columns)
            {
                var dbColumn = new Api.Visualization.VisualizationColumn();
                visualization.Columns.Add(dbColumn);
                column.Save(dbColumn);
                if (pageInfo != null)
                {
                    // The mnemonic is first tried as an entity id. If that yields null, the
                    // database name from GetDbFromMnemonic is used instead.
                    string entityId = pageInfo.GetIdFromMnemonic(column.DataObjectName);
                    if (entityId == null)
                    {
                        // We saved localized names
                        dbColumn.DataObjectName = pageInfo.GetDbFromMnemonic(column.DataObjectName);
                    }
                    else
                        dbColumn.DataObjectName = entityId;
                    // When both the entity and the column are found, the field name becomes the
                    // column's ActualName. Otherwise it stays as the client sent it.
                    Entity entity = pageInfo.SetupData.Entities.GetEntity(dbColumn.DataObjectName);
                    if (entity != null)
                    {
                        EntityColumn entityColumn = entity.GetColumn(dbColumn.FieldName);
                        if (entityColumn != null)
                            dbColumn.FieldName = entityColumn.ActualName;
                    }
                }
            }
            visualization.WidgetType = WidgetName;
            // A null WidgetData stays null. Otherwise the JSON is deserialized into the parcel
            // type registered for WidgetName.
            visualization.WidgetData = WidgetData == null ? null : Json.Deserialize(WidgetData, WidgetFactory.GetInstance(WidgetName).WidgetDataParcelType);
            // Filters are replaced by a new list, and this.Filters must not be null for the loop
            // to run.
            visualization.Filters = new List<SerializableFilter>();
            foreach ( ClientSerializableFilter filter in this.Filters )
            {
                SerializableFilter dbFilter = new SerializableFilter();
                visualization.Filters.Add(dbFilter);
                filter.Save(dbFilter);
            }
        }

        public static ClientVisualization Load(PageInfo pageInfo, Api.Visualization.Visualization visualization)
        {
            ClientVisualization result = new ClientVisualization();

            result.Columns = new List<ClientVisualizationColumn>();
            foreach (Api.Visualization.VisualizationColumn column in visualization.Columns)
            {
                result.Columns.Add(ClientVisualizationColumn.Load(pageInfo, column));
            }
            result.WidgetName = visualization.WidgetType;
            // Widget data is handed to the client as a JSON string, and null stays null.
            result.WidgetData = visualization.WidgetData == null ? null : Json.Serialize(visualization.WidgetData);
            result.Filters = new List<ClientSerializableFilter>();
            foreach (SerializableFilter filter in visualization.Filters)
            {
                result.Filters.Add(ClientSerializableFilter.Load(filter));
            }
            return result;
        }
    }

    public class ClientVisualizationColumn
    {
        public string CategoryName;
        public string DataObjectName;
        public string FieldName;
        public string AggregateType;
        public bool GroupBy;
        public bool OrderBy;
        public bool AscendingOrder;
        public string DataType;

        public static ClientVisualizationColumn Load(PageInfo pageInfo, Api.Visualization.VisualizationColumn column)
        {
            // The entity is looked up by data object name alone first, then by category (null read
            // as "") plus name. If both fail it throws; category Sales and object Orders gives the
            // message Entity "Sales\Orders" not found.
            Entity entity = pageInfo.SetupData.Entities.GetEntity(column.DataObjectName);
            if (entity == null)
                entity = pageInfo.SetupData.Entities.GetEntity(pageInfo, column.CategoryName == null ? "" : column.CategoryName, column.DataObjectName);
            if (entity == null)
                throw new Exception(string.Format("Entity \"{0}\" not found, please check config", column.CategoryName == null ? column.DataObjectName : column.CategoryName + @"\" + column.DataObjectName));
            EntityColumn entityColumn = null;
            // The field is matched by name first, then by actual name. If neither matches, the
            // stored FieldName is kept and DataType is null.
            entityColumn = entity.GetColumn(column.FieldName);
            if (entityColumn == null)
                entityColumn = entity.GetColumnByActualName(column.FieldName);
            ClientVisualizationColumn result = new ClientVisualizationColumn
            {
                CategoryName = column.CategoryName,
                DataObjectName = entityColumn != null ? entityColumn.GetEntity().Name : entity.Name,
                FieldName = entityColumn != null ? entityColumn.Name : column.FieldName,
                AggregateType = column.AggregateType,
                GroupBy = column.GroupBy,
                OrderBy = column.OrderBy,
                AscendingOrder = column.AscendingOrder,
                DataType = entityColumn != null ? EntityColumn.GetDataType(entityColumn.FormatDataType) : null
            };
            return result;
        }

        public void Save(Api.Visualization.VisualizationColumn column)
        {
            column.CategoryName = CategoryName;
            column.DataObjectName = DataObjectName;
            column.FieldName = FieldName;
            column.AggregateType = AggregateType;
            column.GroupBy = GroupBy;
            column.OrderBy = OrderBy;
            column.AscendingOrder = AscendingOrder;
        }
    }

    public class ClientVisualizationReport
    {
        public string Id;
        public ClientReportName Name;
        public ClientReportDescription Description;
        public ClientVisualization Visualization;

        public ClientVisualizationReport()
        {
        }

        public ClientVisualizationReport(PageInfo pageInfo, VisualizationReport visualizationReport)
        {
            Id = visualizationReport.Id;
            Name = ClientReportName.Load(visualizationReport);
            Description = ClientReportDescription.Load(visualizationReport);
            Visualization = ClientVisualization.Load(pageInfo, visualizationReport.Visualization);
        }

        public void Save(VisualizationReport report)
        {
            // A blank Id leaves the report's existing Id in place.
            if (!String.IsNullOrWhiteSpace(Id))
            {
                report.Id = Id;
            }
            Name.Save(report);
            Description.Save(report);
            // This path uses the Save overload without pageInfo, so no name mapping happens here.
            Visualization.Save(report);
        }
    }
}
