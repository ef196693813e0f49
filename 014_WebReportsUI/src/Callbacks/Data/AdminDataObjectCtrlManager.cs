/*
 * Applies a data object parcel from the admin screen to the setup's entity collection, and lists a
 * data object's columns for a table dropdown. ApplyParcel HTML-decodes the incoming names. It then
 * either creates or updates a clone of another entity, or creates or updates a plain entity from
 * the parcel's keys, parameters, tenants, filters and column metadata. LoadColumnsProcess swaps in
 * a deep copy of the entities through UseCopyOfEntities and applies the parcel to that copy. It
 * then asks the data object for its column names and puts the original collection back in a
 * finally block. The live setup therefore keeps none of the load's edits.
 */
using System;
using System.Data.Linq;
using System.Linq;
using System.Web;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.UI.Controls;

namespace WebReports.UI.Callbacks.Data
{
    #region AdminSourceParcel
    public class AdminSourceParcel
    {
        public string Name;
        public string Type;
        public string OdbcDelimiter;
        public string Conn;
        public string SchemaName;
        public string OrigName;
    }
    #endregion

    #region AdminObjectParcel
    /// <summary>
    /// Describes one data object as the client posts it. KeyString, ParameterString and
    /// TenantString are comma-separated lists, and the Orig fields identify the entity being
    /// edited.
    /// </summary>
    public class AdminObjectParcel
    {
        public string Name;
        public string Type;
        public int SourceId;
        public string ObjectDescription;
        public string Alias;
        public string KeyString;
        public string CategoryString;
        public string IdString;
        public string ParameterString;
        public string TenantString;
        public string SchemaAccessString;
        public string SchemaName;
        public string SQLText;
        public string FilterDbName;
        public string FilterObjectType;
        public int FilterDataSourceId;
        public string FilterSchema;
        public string FilterSQLText;
        /// <summary>
        /// ApplyParcel compares this with Name; a non-null value that differs clears the entity's
        /// existing column metadata.
        /// </summary>
        public string OrigName;
        /// <summary>
        /// Empty means a new entity; otherwise it is the alias used to find the entity to update.
        /// </summary>
        public string OrigAlias;
        public string OrigId;
        public bool SuppressSortFilter;
        /// <summary>
        /// Non-empty marks a clone. For clones, ApplyParcel applies only the id, category,
        /// description and inherit flags.
        /// </summary>
        public string ClonedFrom;
        public bool InheritCategory;
        public bool InheritDescription;

        public AdminColumnMetadataParcelList ColumnMetaDataParcels;
    }
    #endregion

    #region AdminDataObjectCtrlManager
    public class AdminDataObjectCtrlManager
    {
        private static Logger logger = Log.GetLogger("Lanvalin Logger");

        /// <summary>
        /// Every method reads and changes this page info's SetupData.
        /// </summary>
        private PageInfo pageInfo;

        #region Constructor
        public AdminDataObjectCtrlManager(PageInfo pageInfo)
        {
            this.pageInfo = pageInfo;
        }
        #endregion

        #region UseCopyOfEntities()
        /// <summary>
        /// One static serializer, shared by all instances, for the XML round trip in
        /// UseCopyOfEntities.
        /// </summary>
        private static readonly System.Xml.Serialization.XmlSerializer entitiesSerializer = new System.Xml.Serialization.XmlSerializer(typeof(EntityCollection));

        /// <summary>
        /// Puts a copy of the setup's data objects in their place and returns the setup's own, which the caller puts
        /// back when done: a screen that only loads applies its parcel to the copy and leaves the setup as it was.
        /// </summary>
        public EntityCollection UseCopyOfEntities()
        {
            EntityCollection live = pageInfo.SetupData.Entities;
            var text = new System.IO.StringWriter();
            // Serializing to text and reading it back builds new objects, so edits to the copy
            // don't reach the live collection. Only the members XmlSerializer writes (public
            // read/write fields and properties) survive in the copy.
            entitiesSerializer.Serialize(text, live);
            pageInfo.SetupData.Entities = (EntityCollection)entitiesSerializer.Deserialize(new System.IO.StringReader(text.ToString()));
            return live;
        }
        #endregion

        #region ApplyParcel()
        public Entity ApplyParcel(AdminObjectParcel parcel)
        {
            // Un-encode incoming strings so they can be properly put into the database
            parcel.Name = HttpUtility.HtmlDecode(parcel.Name);
            parcel.Alias = HttpUtility.HtmlDecode(parcel.Alias);

            if (parcel.ColumnMetaDataParcels != null && parcel.ColumnMetaDataParcels.parcels != null)
            {
                foreach (AdminColumnMetadataParcel columnParcel in parcel.ColumnMetaDataParcels.parcels)
                {
                    columnParcel.ColumnName = HttpUtility.HtmlDecode(columnParcel.ColumnName);
                    columnParcel.Alias = HttpUtility.HtmlDecode(columnParcel.Alias);
                }
            }

            // Step 1: Create the entity
            bool isNew = String.IsNullOrEmpty(parcel.OrigAlias);
            Entity entity = null;
            bool isClone = !string.IsNullOrEmpty(parcel.ClonedFrom);

            // If it's a cloned entity
            if (isClone)
            {
                logger.Info((isNew ? "New" : "Update") + " Cloned Entity " + parcel.Alias + " from " + parcel.ClonedFrom);
                if (isNew)
                {
                    // A new clone is built from the entity named by ClonedFrom, under the parcel's
                    // alias.
                    entity = pageInfo.SetupData.Entities.GetEntityClone(parcel.Alias, parcel.ClonedFrom, true);
                }
                else
                {
                    entity = pageInfo.SetupData.Entities.GetEntity(parcel.OrigAlias, false, true);
                    if (entity == null)
                    {
                        throw new Exception("Unable to obtain original entity: " + parcel.OrigAlias);
                    }
                    // An existing clone may be renamed but must keep its source; a different
                    // ClonedFrom throws.
                    if (entity.ClonedFrom == parcel.ClonedFrom)
                    {
                        entity.Name = parcel.Alias;
                    }
                    else
                    {
                        throw new Exception("You can't change the source of a cloning");
                    }
                }
                // Apply changes
                entity.Id = parcel.IdString;
                // Each backslash in the category is replaced with the marker text before storing;
                // a null or empty category is stored as "".
                entity.SaveCategory = !String.IsNullOrEmpty(parcel.CategoryString) ? parcel.CategoryString.Replace("\\", "|*{*}*|") : "";
                entity.ObjectDescription = parcel.ObjectDescription;
                entity.HasInheritedCategory = parcel.InheritCategory;
                entity.HasInheritedDescription = parcel.InheritDescription;
                // Clones return here, so none of the plain-entity fields below are applied to
                // them.
                return entity;
            }
            else
            {
                // Normal and cloned entity creation are different processes.
                // Get or create base entity
                if (!String.IsNullOrEmpty(parcel.OrigAlias))
                {
                    entity = pageInfo.SetupData.Entities.GetEntity(parcel.OrigAlias, false, true);
                    if (entity == null)
                    {
                        throw new Exception("Unable to locate entity " + parcel.OrigAlias);
                    }

                    // In case of changing object type the columns need to be removed because it's possible that the new object type has different columns
                    if (parcel.OrigName != null && parcel.OrigName != parcel.Name)
                        entity.ColumnMetadatas.Clear();

                    // Only use the DB object's name if the ID field isn't populated (assembly or json)
                    if (String.IsNullOrWhiteSpace(parcel.IdString))
                    {
                        entity.DbName = parcel.Name;
                    }

                    entity.Name = parcel.Alias;
                }
                else
                {
                    // With no OrigAlias, NewEntity adds a fresh entity under the alias.
                    entity = pageInfo.SetupData.Entities.NewEntity(parcel.Alias);
                    isNew = true;
                }

                // Get data source
                Api.Data.DataSource dataSource = pageInfo.SetupData.DataSources.GetItem(parcel.SourceId);

                // Apply changes
                logger.Info((isNew ? "New" : "Update") + " Entity " + parcel.Alias);
                if (!String.IsNullOrEmpty(parcel.IdString))
                {
                    entity.Id = parcel.IdString;
                }
                entity.DbName = parcel.Name;
                // The schema is stored only when it differs from the data source's schema. With
                // source schema "dbo", a parcel schema "dbo" stores "" and "sales" stores "sales".
                entity.Schema = (parcel.SchemaName != dataSource.Schema ? parcel.SchemaName : "");
                entity.ObjectType = parcel.Type;
                entity.ObjectDescription = parcel.ObjectDescription;
                entity.DataSourceId = parcel.SourceId;
                entity.SuppressSortAndFilter = parcel.SuppressSortFilter;
                // Key columns, parameters and tenants are each cleared and rebuilt, so an empty
                // list string removes them all.
                entity.KeyColumns.Clear();
                if (!String.IsNullOrEmpty(parcel.KeyString))
                {
                    // For example, "Id,Code" becomes two key columns on parcel.Name with an
                    // undefined join type.
                    String[] keys = HttpUtility.HtmlDecode(parcel.KeyString).Split(',');
                    for (int i = 0; i < keys.Length; i++)
                    {
                        entity.KeyColumns.Add(new KeyColumn(
                            parcel.Name
                            , keys[i]
                            , JoinExpressionType.Undefined
                            ));
                    }
                }
                entity.SaveCategory = !String.IsNullOrEmpty(parcel.CategoryString) ? parcel.CategoryString.Replace("\\", "|*{*}*|") : "";
                entity.Parameters.Clear();
                if (!String.IsNullOrEmpty(parcel.ParameterString))
                {
                    // Unlike keys and tenants, the parameter list is split without HTML decoding.
                    String[] parameters = parcel.ParameterString.Split(',');
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        entity.Parameters.Add(new EntityParameter(parameters[i]));
                    }
                }
                entity.Tenants.Clear();
                if (!String.IsNullOrEmpty(parcel.TenantString))
                {
                    String[] tenants = HttpUtility.HtmlDecode(parcel.TenantString).Split(',');
                    foreach (var t in tenants)
                    {
                        var tenants2 = t.Split('-');
                        // Each tenant item has the form a-b and becomes EntityTenant(parcel.Name,
                        // a, b); when an item has more hyphens, only the first two parts are used.
                        entity.Tenants.Add(new EntityTenant(parcel.Name, tenants2[0], tenants2[1]));
                    }
                }

                // Matching is exact and case-sensitive; null or any other text gives Default.
                switch(parcel.SchemaAccessString)
                {
                    case "Default": entity.SchemaAccessType = wrSchemaAccessType.Default; break;
                    case "Datasource": entity.SchemaAccessType = wrSchemaAccessType.Datasource; break;
                    case "Metadata": entity.SchemaAccessType = wrSchemaAccessType.Metadata; break;
                    default: entity.SchemaAccessType = wrSchemaAccessType.Default; break;
                }

                entity.SqlStmt = "";
                if (!String.IsNullOrEmpty(parcel.SQLText))
                {
                    entity.SqlStmt = parcel.SQLText;
                }
                entity.FilterDbName = parcel.FilterDbName;
                entity.FilterDataSourceId = parcel.FilterDataSourceId;
                entity.FilterObjectType = parcel.FilterObjectType;
                entity.FilterSchema = "";
                // GetEffectiveSchema is read after Schema and DataSourceId are set above. The
                // filter schema is kept only when it differs from that value; otherwise it is
                // stored as "".
                if (entity.GetEffectiveSchema() != parcel.FilterSchema)
                {
                    entity.FilterSchema = parcel.FilterSchema;
                }
                entity.FilterSqlStmt = parcel.FilterSQLText;

                // Column metadata updates
                if (parcel.ColumnMetaDataParcels != null)
                {
                    // A non-null metadata list replaces all existing column metadata with the
                    // posted columns.
                    entity.ColumnMetadatas.Clear();
                    foreach (AdminColumnMetadataParcel column in parcel.ColumnMetaDataParcels.parcels)
                    {
                        ConditionalBoolean isVisible = ConditionalBoolean.True;
                        // Empty text gives Inherit, "false" in any case gives False, and any other
                        // text gives True; for example, "no" gives True. Sortable below follows
                        // the same rule.
                        if (string.IsNullOrEmpty(column.IsVisibleStr))
                            isVisible = ConditionalBoolean.Inherit;

                        else if (column.IsVisibleStr.ToLower() == "false")
                            isVisible = ConditionalBoolean.False;

                        FilterableType isFilterable = EntityColumnMetadata.ParseFilterableType(column.IsFilterableStr);

                        ConditionalBoolean isSortable = ConditionalBoolean.True;
                        if (string.IsNullOrEmpty(column.IsSortableStr))
                            isSortable = ConditionalBoolean.Inherit;

                        else if (column.IsSortableStr.ToLower() == "false")
                            isSortable = ConditionalBoolean.False;

                        // Parses the source name without regard to case; Enum.Parse throws
                        // ArgumentException for a name that isn't an EntityColumnSource member.
                        EntityColumnSource isSourceColumn = (EntityColumnSource)Enum.Parse(typeof(EntityColumnSource), column.Source, true);

                        EntityColumnMetadata entityColumnMetadata = new EntityColumnMetadata(column.ColumnName, column.DataType, column.Alias, column.ColumnDescription, null,
                            column.SortAndGroupByFormula, column.DateFormat, isVisible, isFilterable, isSortable, isSourceColumn, column.Value);
                        // Metadata is keyed by column name.
                        entity.ColumnMetadatas.Add(column.ColumnName, entityColumnMetadata);
                    }
                }
            }

            return entity;
        }
        #endregion

        #region LoadColumnsProcess()
        public void LoadColumnsProcess(HtmTableColumn tableColumn, AdminObjectParcel parcel)
        {
            // The swap happens before anything touches the entities; the finally block restores
            // the live collection whatever happens.
            EntityCollection live = UseCopyOfEntities();
            try
            {
                // for json type of data (raw and assembly), the id will be always be reset to '' during rendering, so set to a dummy value
                // so as to not get into the columns cache. in the case of raw, because json is in user section of the report and not
                // pulled in from any setup json file. in the case of the assembly, the id is most likely set to dll's name so load columns
                // using the cache won't be applicable
                if (parcel.Type != "assembly")
                    parcel.IdString = "wrLanvalinInternalDummyObjectId";

                // Setup the language dictionary
                pageInfo.LoadLanguageDict();

                // Apply the OrigName so the ApplyParcel function can detect whether the object type has changed or not
                Api.Reports.Entity entity = ApplyParcel(parcel);
                // The data source comes from the parcel's SourceId, which ApplyParcel copies onto
                // the entity.
                Api.Data.DataSource ds = pageInfo.SetupData.DataSources.GetItem(entity.DataSourceId);

                // The data object is chosen by data source and object type, then pointed at the
                // entity's database object name.
                DataObjectBase dataObject = DataObjectBase.GetDataObject(pageInfo, ds.Id, entity.ObjectType);
                dataObject.BaseDataObjectName = entity.DbName;

                // Get column names using label enumeration
                string[] columnNames = dataObject.GetEntityColumnNames(entity.Name, false);

                // Setup metadata according to returned column names
                foreach (var columnName in columnNames)
                {
                    // Each column name serves as both the text and the value of a Change-type
                    // dropdown item.
                    tableColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(null, columnName, columnName, HtmlTableColumnTemplateDropdownItemType.Change));
                }
            }
            catch (DuplicateKeyException ex)
            {
                // This catch has to come before the general one. Its message uses the language
                // entry AdminErrorDuplicateId instead of the exception text.
                logger.Error("Exception in LoadColumnsProcess", ex);
                throw new WrUserMessage("AdminErrorLoadingColumnsMsg", parcel.Name, pageInfo.LanguageDict.GetInfo("AdminErrorDuplicateId", false).Html);
            }
            catch (Exception ex)
            {
                logger.Error("Exception in LoadColumnsProcess", ex);
                // Both catches log the error and rethrow it as a WrUserMessage naming the parcel's
                // object.
                throw new WrUserMessage("AdminErrorLoadingColumnsMsg", parcel.Name, ex.Message);
            }
            finally
            {
                // Discards every change ApplyParcel made to the copy, on success or failure.
                pageInfo.SetupData.Entities = live;
            }
        }
        #endregion
    }
    #endregion
}
