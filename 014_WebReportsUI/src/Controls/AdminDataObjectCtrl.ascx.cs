/*
 * Builds the admin editor for one data object: dropdowns for data source, schema access and
 * sort/filter suppression, plus fields filled from the stored entity. LoadCallback takes an alias
 * and a clone flag from the client, sets them and the session page info on a freshly loaded
 * control, and renders it. Page_Load reads those three fields, so they must be set first.
 * Page_Load fills the dropdowns before PopulateFields, because PopulateFields picks options by
 * value and needs them present. With no alias a blank new-object form is shown; for an alias,
 * GetDataObjectData returns the entity's column metadata as parcels beside the rendered HTML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebReports.Api.Common.Constants;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
    public partial class AdminDataObjectCtrl : UserControl
    {
        /// <summary>
        /// Session page info; every setup method reads setup data and language text through it, so
        /// it must be set before Page_Load runs.
        /// </summary>
        private Api.Common.PageInfo pageInfo;
        /// <summary>
        /// Alias of the data object to load; null or empty means a new object is being created.
        /// </summary>
        private string alias;
        /// <summary>
        /// True when a new clone of the aliased object is being made, as opposed to editing that
        /// object or an existing clone.
        /// </summary>
        private bool isClone;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup drop downs
            SetupSchemaDD();
            SetupSuppressSortFilterDD();
            SetupSourceNameDD();

            // An empty alias skips PopulateFields entirely, so the dropdowns keep their first
            // items as defaults and only the new-object title is set.
            if (!string.IsNullOrEmpty(alias))
            {
                PopulateFields();
            }
            else
            {
                NewDataObjectTitle.InnerText = pageInfo.LanguageDict.GetInfo("NewDataObjectName").Html;
            }

            // Reorder the fields if it's a clone, since we're inserting them after the name field
            if (isClone)
            {
                // Reached for a new clone, while an existing clone is reordered inside
                // PopulateFields; if both run, the second call leaves the same row order.
                ReorderFieldsForClones();
            }

            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminEditableMenuItemCtrl", "AdminDataObjectNameCtrl", "DataObjectKeyCtrl", 
                                                            "AdminDataObjectParameterCtrl", "AdminDataObjectTenantCtrl" }, false);
        }
        private void SetupSourceNameDD()
        {
            // The blank first entry lets the filter source show no selection; PopulateFields
            // selects index 0 when the entity has no filter object.
            AdminFilterSourceDD.Items.Add(new ListItem("",""));
            // Each source goes into the main list, and only source types that
            // DatabaseType.IsValidFilterObject accepts also go into the filter list. Option values
            // are the source Id as text, which PopulateFields matches with
            // DataSourceId.ToString().
            foreach (Api.Data.DataSource dataSource in pageInfo.SetupData.DataSources.GetListSortedByName())
            {
                // For main data object
                ListItem item = new ListItem(dataSource.Name, dataSource.Id.ToString());
                // The db type is carried as a data-type attribute on main-list options only;
                // filter options get none.
                item.Attributes.Add("data-type", dataSource.DbType);
                SourceNameDD.Items.Add(item);
                // Some source types are valid as filter objects, add them
                if (DatabaseType.IsValidFilterObject(dataSource.DbType))
                {
                    ListItem filterItem = new ListItem(dataSource.Name, dataSource.Id.ToString());
                    AdminFilterSourceDD.Items.Add(filterItem);
                }
            }
        }
        private void SetupSchemaDD()
        {
            // Default schema
            Api.Common.LanguageInfo schemaAccessDefaultInfo = pageInfo.LanguageDict.GetInfo("AdminDefaultSchema");
            // Option values are the enum member names Default, DataSource and Metadata, so
            // PopulateFields selects one by comparing with entity.SchemaAccessType.ToString(). The
            // tooltip goes into the Title attribute.
            var defaultSchemaItem = new ListItem(schemaAccessDefaultInfo.Html, Api.wrSchemaAccessType.Default.ToString());
            defaultSchemaItem.Attributes["Title"] = schemaAccessDefaultInfo.Tooltip;
            SchemaAccessDD.Items.Add(defaultSchemaItem);

            // Datasource schema
            Api.Common.LanguageInfo schemaAccessDataSourceInfo = pageInfo.LanguageDict.GetInfo("AdminDatasourceSchema");
            var datasourceSchemaItem = new ListItem(schemaAccessDataSourceInfo.Html, Api.wrSchemaAccessType.DataSource.ToString());
            datasourceSchemaItem.Attributes["Title"] = schemaAccessDataSourceInfo.Tooltip;
            SchemaAccessDD.Items.Add(datasourceSchemaItem);

            // Metadata schema
            Api.Common.LanguageInfo schemaAccessMetadataInfo = pageInfo.LanguageDict.GetInfo("AdminMetadataSchema");
            var metadataSchemaItem = new ListItem(schemaAccessMetadataInfo.Html, Api.wrSchemaAccessType.Metadata.ToString());
            metadataSchemaItem.Attributes["Title"] = schemaAccessMetadataInfo.Tooltip;
            SchemaAccessDD.Items.Add(metadataSchemaItem);
        }
        private void SetupSuppressSortFilterDD()
        {
            // False
            Api.Common.LanguageInfo suppressSortFilterInfo = pageInfo.LanguageDict.GetInfo("False");
            // Values are bool text, "False" then "True", so False is the default first option and
            // PopulateFields matches against entity.SuppressSortAndFilter.ToString().
            var suppressSortFilterItem = new ListItem(suppressSortFilterInfo.Html, false.ToString());
            suppressSortFilterItem.Attributes["Title"] = suppressSortFilterInfo.Tooltip;
            SuppressSortFilterDD.Items.Add(suppressSortFilterItem);

            // True
            suppressSortFilterInfo = pageInfo.LanguageDict.GetInfo("True");
            suppressSortFilterItem = new ListItem(suppressSortFilterInfo.Html, true.ToString());
            suppressSortFilterItem.Attributes["Title"] = suppressSortFilterInfo.Tooltip;
            SuppressSortFilterDD.Items.Add(suppressSortFilterItem);
        }

        /// <summary>
        /// Copies the aliased entity into the form controls and client data attributes. For an
        /// existing clone it swaps to the base entity so inherited values show, keeping only the
        /// clone's category, description and inherit flags.
        /// </summary>
        private void PopulateFields()
        {
            // Get the Entity
            var entity = pageInfo.SetupData.Entities.GetEntity(alias, false, true);

            // Alias and Id are filled only when editing; a new clone starts with both blank and
            // both inherit boxes checked.
            if (!isClone)
            {
                AliasInput.Value = entity.Name;
                IdInput.Value = entity.Id;
            }
            else
            {
                InheritCategory.Checked = true;
                InheritDescription.Checked = true;
            }

            // Stays null unless the loaded entity is itself a clone; later branches use it to tell
            // an existing clone from a plain object.
            Entity clonedEntityCopy = null;

            // Add the cloned summary
            if (entity.IsClonedEntity)
            {
                // Keep the unmodified version
                clonedEntityCopy = entity;

                // Get the base entity so we can show fields that this one inherits
                entity = pageInfo.SetupData.Entities.GetEntity(clonedEntityCopy.ClonedFrom, true, true);

                // Get the save category, it will be overrideen in the base entity
                entity.SaveCategory = clonedEntityCopy.SaveCategory;
                // The description is copied too, so these two fields show the clone's own values
                // while every other field comes from the base.
                entity.ObjectDescription = clonedEntityCopy.ObjectDescription;

                // The inherit boxes take the stored clone's flags, overriding the values set
                // above.
                InheritCategory.Checked = clonedEntityCopy.HasInheritedCategory;
                InheritDescription.Checked = clonedEntityCopy.HasInheritedDescription;
                ReorderFieldsForClones();
            }
            // Set the source entity it was cloned from if it's a clone
            if (clonedEntityCopy != null ||  isClone) // Get data attribute also for clones
            {
                // For an existing clone, entity is now the base; for a new clone it is the source
                // object, so data-clonedfrom gets the Id of whichever object entity now holds.
                NameString.SetWrapperAttribute("data-clonedfrom", entity.Id);
            }

            // Setup the page information from the data object
            var dataSource = pageInfo.SetupData.DataSources.GetItem(entity.DataSourceId);
            // The schema prefix is added only when set: schema "dbo" with DbName "Orders" gives
            // "dbo.Orders", and an empty schema gives "Orders".
            var entityName = (!string.IsNullOrEmpty(entity.Schema) ? entity.Schema + "." : "") + entity.DbName;

            // isClone is tested before clonedEntityCopy, so cloning an existing clone shows the
            // new-clone title. For source "Sales" the title ends with "Sales.dbo.Orders".
            if (isClone)
            {
                NewDataObjectTitle.InnerText = pageInfo.LanguageDict.GetInfo("AdminCloneTitleNew").Html + " " + dataSource.Name + "." + entityName;
            }
            else if (clonedEntityCopy != null)
            {
                NewDataObjectTitle.InnerText = pageInfo.LanguageDict.GetInfo("AdminCloneTitle").Html + " " + dataSource.Name + "." + entityName;
            }
            else
            {
                NewDataObjectTitle.InnerText = dataSource.Name + "." + entityName;
            }

            // Categories
            CategoryInput.Value = entity.SaveCategory == null ? entity.SaveCategory : entity.SaveCategory.Replace("|*{*}*|", @"\");

            // Datasource
            NameString.Value = entityName;
            // These wrapper attributes describe the chosen source object for the client; data-type
            // becomes "clone" for a new clone instead of the object type.
            NameString.SetWrapperAttribute("data-sourceid", entity.DataSourceId.ToString());
            NameString.SetWrapperAttribute("data-schemaname", entity.Schema);
            NameString.SetWrapperAttribute("data-dbname", entity.DbName);
            NameString.SetWrapperAttribute("data-type", (isClone ? "clone" : entity.ObjectType));
            NameString.SetWrapperAttribute("data-filetype", dataSource.FileType);

            // SQL Text
            if (Api.Data.DataObjectType.IsStmtType(entity.ObjectType))
            {
                // SQL text is filled only for object types that IsStmtType accepts; for other
                // types the container is left empty.
                SQLContainer.InnerText = entity.SqlStmt;
            }

            // Selects the main source option whose value is the Id text built in
            // SetupSourceNameDD.
            SourceNameDD.Value = entity.DataSourceId.ToString();

            // Key fields
            var keys = entity.KeyColumns;
            // Key names are joined by commas, so keys A and B give "A,B"; with no keys, KeyFields
            // is left unset.
            var concatenatedKeys = "";
            for (int i = 0; i < keys.Count; i++)
            {
                if(i > 0){concatenatedKeys += ",";}
                concatenatedKeys += keys[i].KeyName;
            }
            if (!string.IsNullOrEmpty(concatenatedKeys))
            {
                KeyFields.Value = concatenatedKeys;
            }

            //Description
            ObjectDescriptionInput.Value = entity.ObjectDescription;

            // Parameters
            var parameters = entity.Parameters;
            // Parameter Ids are joined by commas in list order; an empty list leaves
            // ParameterFields unset.
            var concatenatedParameters = "";
            for (int i = 0; i < parameters.Count; i++)
            {
                var param = parameters[i];
                if (i > 0){concatenatedParameters += ",";}
                concatenatedParameters += param.Id;
            }
            if (!string.IsNullOrEmpty(concatenatedParameters))
            {
                ParameterFields.Value = concatenatedParameters;
            }

            // Tenants
            var tenants = entity.Tenants;
            var concatenatedTenants = "";
            for (int i = 0; i < tenants.Count; i++)
            {
                var tenant = tenants[i];
                if (i > 0){concatenatedTenants += ",";}
                // Each tenant becomes ColumnName-ParameterId, so two tenants give e.g.
                // "Region-P1,Dept-P2".
                concatenatedTenants = concatenatedTenants + tenant.ColumnName + "-" + tenant.ParameterId;
            }
            if (!string.IsNullOrEmpty(concatenatedTenants))
            {
                TenantFields.Value = concatenatedTenants;
            }

            // Schema Access
            foreach (ListItem item in SchemaAccessDD.Items)
            {
                // Selects the first option whose value equals the entity's schema access name; if
                // none match, no item is marked selected here.
                if (item.Value == entity.SchemaAccessType.ToString())
                {
                    item.Selected = true;
                    break;
                }
            }

            // Suppress Sort & Filter
            SuppressSortFilterDD.Disabled = entity.ObjectType != "procedure"
                                                && entity.ObjectType != "assembly";
            // The box is disabled unless the object type is procedure or assembly, but the stored
            // value is still selected so it displays.
            foreach (ListItem item in SuppressSortFilterDD.Items)
            {
                if (item.Value == entity.SuppressSortAndFilter.ToString())
                {
                    item.Selected = true;
                    break;
                }
            }
 
            // Columns Metadata
            var metadataCollection = entity.ColumnMetadatas;

            var metadataString = "";

            // The counter puts a comma before every name after the first, giving e.g.
            // "Id,Name,Total" in the order the collection yields its values.
            int iter = 0;
            foreach (var metadata in metadataCollection.Values)
            {
                if (iter++ > 0)
                {
                    metadataString += ",";
                }
                metadataString += metadata.ColumnName;
            }
            // With no metadata, the wrapper keeps its existing markup.
            if (!string.IsNullOrEmpty(metadataString))
            {
                MetadataStringWrapper.InnerHtml = metadataString;
            }

            // Filter object
            var filterName = (!string.IsNullOrEmpty(entity.FilterSchema) ? entity.FilterSchema + "." : "") + entity.FilterDbName;
            // The filter name is built the same way as entityName, with a schema prefix only when
            // one is set.
            AdminFilterNameCtrl.Value = filterName;

            if (string.IsNullOrEmpty(filterName))
            {
                // With no filter object, the blank entry added in SetupSourceNameDD is selected.
                AdminFilterSourceDD.SelectedIndex = 0;
            }
            else
            {
                // Otherwise the source comes from GetEffectiveDataSourceId(true), while the
                // wrapper attribute below uses FilterDataSourceId.
                AdminFilterSourceDD.Value = entity.GetEffectiveDataSourceId(true).ToString();
            }

            AdminFilterNameCtrl.SetWrapperAttribute("data-sourceid", entity.FilterDataSourceId.ToString());
            AdminFilterNameCtrl.SetWrapperAttribute("data-schemaname", entity.FilterSchema);
            AdminFilterNameCtrl.SetWrapperAttribute("data-dbname", entity.FilterDbName);
            AdminFilterNameCtrl.SetWrapperAttribute("data-type", entity.FilterObjectType);
            // The file type comes from the main object's source, not from the filter source.
            AdminFilterNameCtrl.SetWrapperAttribute("data-filetype", dataSource.FileType);
            FilterSQLContainer.InnerText = entity.FilterSqlStmt;
        }

        /// <summary>
        /// Used to reorder the name field when editing clones
        /// </summary>
        private void ReorderFieldsForClones()
        {
            // Removing and then adding moves both rows to the end of the table, category first and
            // description second.
            DataObjectTable.Rows.Remove(CategoryRow);
            DataObjectTable.Rows.Remove(DescriptionRow);

            
            DataObjectTable.Rows.Add(CategoryRow);
            DataObjectTable.Rows.Add(DescriptionRow);
        }

        #region Public Properties

        /// <summary>
        /// These three setters hand state to the control before it loads; nothing reads them back
        /// through the properties.
        /// </summary>
        public string Alias
        {
            set { alias = value; }
        }

        public bool IsClone
        {
            set { isClone = value; }
        }

        public Api.Common.PageInfo PageInfo
        {
            set { pageInfo = value; }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Called to load the dialog the first time
        /// </summary>
        [Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadOnly, false, true)]
        public static ResponseContent LoadCallback(string alias, bool isClone)
        {
            // Each call builds a fresh control and takes the page info from the session, not from
            // the client.
            var pageInfo = Api.Common.SessionVar.GetPageInfo();

            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("AdminDataObjectCtrl");

            ((AdminDataObjectCtrl)loader.UserControl).PageInfo = pageInfo;
            ((AdminDataObjectCtrl)loader.UserControl).Alias = alias;
            ((AdminDataObjectCtrl)loader.UserControl).isClone = isClone;

            // The render happens first; GetDataObjectData then fetches the entity again by alias.
            var response = loader.Render("AdminObjectsNode");
            
            // If the alias is null it's a new report, so we don't need the column metadata
            response.Data = alias == null ? null : ((AdminDataObjectCtrl)loader.UserControl).GetDataObjectData();

            return response;
        }

        /// <summary>
        /// Generates a data set of the data object's structure for loading
        /// </summary>
        public DataObjectData GetDataObjectData()
        {
            // The entity is loaded by alias without the base-entity swap that PopulateFields does,
            // so for a clone this returns the clone's own column metadata.
            var data = new DataObjectData();

            var entity = pageInfo.SetupData.Entities.GetEntity(alias, false, true);

            data.ColumnMetadataList = GetColumnMetadataParcel(entity);

            return data;
        }

        /// <summary>
        /// Payload sent beside the rendered HTML; it holds only the column metadata list.
        /// </summary>
        public class DataObjectData
        {
            public AdminColumnMetadataParcelList ColumnMetadataList;
        }

        /// <summary>
        /// Loads the column metadata from the data source and formats for transfer to client
        /// </summary>
        private AdminColumnMetadataParcelList GetColumnMetadataParcel(Entity entity)
        {
            var metadataCollection = entity.ColumnMetadatas;

            // An entity with no metadata yields an empty list, not null.
            var metadataList = new AdminColumnMetadataParcelList();
            metadataList.parcels = new List<AdminColumnMetadataParcel>();

            // One parcel is made per metadata value, in the collection's value order.
            foreach (var metadataProperty in metadataCollection.Values)
            {
                metadataList.parcels.Add(GetMetadataParcel(metadataProperty));
            }

            return metadataList;
        }

        /// <summary>
        /// Creates a parcel out of a metadata object
        /// </summary>
        private AdminColumnMetadataParcel GetMetadataParcel(EntityColumnMetadata columnMetadata)
        {
            var metadataParcel = new AdminColumnMetadataParcel();

            metadataParcel.ColumnName = columnMetadata.ColumnName;
            metadataParcel.Alias = columnMetadata.MnemonicName;
            metadataParcel.DataType = columnMetadata.ColumnType;
            // We're parsing this in the client, so the values are keyed to parse
            // The input box will be empty if false
            metadataParcel.IsVisibleStr = "True";
            // The mapping is: False gives "", Conditional gives "False", and any other value keeps
            // "True".
            if (columnMetadata.IsVisible == Api.Reports.ConditionalBoolean.False)
            {
                metadataParcel.IsVisibleStr = "";
            }
            else if (columnMetadata.IsVisible == Api.Reports.ConditionalBoolean.Conditional)
            {
                metadataParcel.IsVisibleStr = "False";
            }

            // None gives ""; any other member becomes its lowercased name.
            metadataParcel.IsFilterableStr = columnMetadata.IsFilterable == Api.Reports.FilterableType.None ? "" : columnMetadata.IsFilterable.ToString().ToLower();
            
            // Uses the same three-way mapping as visibility.
            metadataParcel.IsSortableStr = "True";
            if (columnMetadata.IsSortable == Api.Reports.ConditionalBoolean.False)
            {
                metadataParcel.IsSortableStr = "";
            }
            else if (columnMetadata.IsSortable == Api.Reports.ConditionalBoolean.Conditional)
            {
                metadataParcel.IsSortableStr = "False";
            }

            // The source is sent as the enum's text name.
            metadataParcel.Source = columnMetadata.ColumnSource.ToString();
            metadataParcel.Value = columnMetadata.ColumnValue;
            metadataParcel.SortAndGroupByFormula = columnMetadata.SortAndGroupByFormula;
            metadataParcel.DateFormat = columnMetadata.DateFormat;
            metadataParcel.ColumnDescription = columnMetadata.ColumnDescription;

            return metadataParcel;
        }
        #endregion
    }
}
