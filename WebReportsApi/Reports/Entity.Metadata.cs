using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace WebReports.Api.Reports
{
    /// <summary>The data object members the admin console edits: clone source, description, inheritance flags.</summary>
    public partial class Entity
    {
        public string ObjectDescription { get; set; }
        public bool HasInheritedCategory { get; set; }
        public bool HasInheritedDescription { get; set; }
        public bool SuppressSortAndFilter { get; set; }

        /// <summary>The category as the admin console saves it.</summary>
        [XmlIgnore] public string SaveCategory { get { return Category; } set { Category = value; } }
        [XmlIgnore] public List<EntityColumn> SortedColumns { get { return Columns.OrderBy(c => c.ActualName, StringComparer.OrdinalIgnoreCase).ToList(); } }

        public string GetEffectiveSchema() { return Schema ?? ""; }

        /// <summary>How the data object's columns are read: its own setting, or the general one when Default.</summary>
        public wrSchemaAccessType GetEffectiveSchemaAccessType(bool unused)
        {
            return SchemaAccessType != wrSchemaAccessType.Default || Setup == null ? SchemaAccessType : Setup.General.SchemaAccessType;
        }

        /// <summary>The data source of the object, or of its filter (dropdown) object when forFilter and one is set.</summary>
        public int GetEffectiveDataSourceId(bool forFilter)
        {
            return forFilter && HasFilterData && FilterDataSourceId > 0 ? FilterDataSourceId : DataSourceId;
        }
    }

    public partial class EntityColumn
    {
        /// <summary>The data object the column was read for.</summary>
        [XmlIgnore] public Entity Entity { get; set; }
        public string ColumnData { get; set; }
        [XmlIgnore] public DataType DataType { get { return DataTypeEnum; } }
        [XmlIgnore] public string DataTypeString { get { return DataTypeEnum.ToString(); } }
        /// <summary>"DataObjectName.Column".</summary>
        [XmlIgnore] public string ActualFullName { get { return (Entity == null ? "" : Entity.Name + ".") + ActualName; } }
    }

    public partial class EntityColumnCollection : List<EntityColumn> { }

    public partial class KeyColumn
    {
        public KeyColumn(string entityName, string keyName) : this(entityName, keyName, JoinExpressionType.InnerJoin) { }
    }

    public partial class KeyColumnCollection
    {
        /// <summary>The key column names, comma separated.</summary>
        [XmlIgnore] public string DelimitedString { get { return string.Join(",", this.Select(k => k.KeyName)); } }
    }

    public partial class EntityColumnMetadata
    {
        /// <param name="unusedCategory">not kept</param>
        public EntityColumnMetadata(string columnName, string columnType, string mnemonicName, string description, string unusedCategory,
            string sortAndGroupByFormula, string dateFormat, ConditionalBoolean isVisible, FilterableType isFilterable,
            ConditionalBoolean isSortable, EntityColumnSource columnSource, string columnValue)
        {
            ColumnName = columnName; ColumnType = columnType; MnemonicName = mnemonicName; ColumnDescription = description;
            SortAndGroupByFormula = sortAndGroupByFormula; DateFormat = dateFormat; IsVisible = isVisible; IsFilterable = isFilterable;
            IsSortable = isSortable; ColumnSource = columnSource; ColumnValue = columnValue;
        }

        public string DateFormat { get; set; }
        public ConditionalBoolean IsSortable { get; set; }

        /// <summary>A FilterableType by name (any case); empty is NotSet.</summary>
        public static FilterableType ParseFilterableType(string value)
        {
            return string.IsNullOrEmpty(value) ? FilterableType.NotSet : (FilterableType)Enum.Parse(typeof(FilterableType), value, true);
        }
    }

    public partial class EntityColumnMetadataCollection
    {
        /// <summary>Adds the metadata of a column; a second one for the same column is refused.</summary>
        public void Add(string columnName, EntityColumnMetadata metadata)
        {
            if (GetMetadata(columnName, false) != null)
                throw new DuplicateKeyException(columnName);
            Add(metadata);
        }

        [XmlIgnore] public List<EntityColumnMetadata> SortedItems { get { return this.OrderBy(m => m.ColumnName, StringComparer.OrdinalIgnoreCase).ToList(); } }
        [XmlIgnore] public List<EntityColumnMetadata> Values { get { return this; } }
    }

    public partial class EntityParameter
    {
        public EntityParameter() { }
        public EntityParameter(string id) { Id = id; }
    }

    [XmlInclude(typeof(EntityTenant))]
    public partial class Tenant { }

    public partial class EntityTenant : Tenant
    {
        public EntityTenant() { }
        public EntityTenant(string entityName, string columnName, string parameterId)
        {
            EntityName = entityName; ColumnName = columnName; ParameterId = parameterId;
        }
    }

    public partial class EntityObjectManager
    {
        public List<Entity> ToList() { return new List<Entity>(this); }

        /// <summary>A copy of the data object clonedFrom under a new name, marked as its clone; added when add is set.</summary>
        public Entity GetEntityClone(string name, string clonedFrom, bool add)
        {
            Entity source = GetEntity(clonedFrom, true, true);
            var serializer = new XmlSerializer(typeof(Entity));
            var writer = new StringWriter();
            serializer.Serialize(writer, source);
            var clone = (Entity)serializer.Deserialize(new StringReader(writer.ToString()));
            clone.Id = clone.Name = name;
            clone.ClonedFrom = source.Id;
            if (add)
                Add(clone);
            return clone;
        }

        /// <summary>The metadata of "DataObject.Column"; created when create is set and the data object exists.</summary>
        public EntityColumnMetadata GetColumnMetaData(string fullName, bool create)
        {
            int dot = fullName == null ? -1 : fullName.LastIndexOf('.');
            Entity entity = dot < 0 ? null : GetEntity(fullName.Substring(0, dot), false, true);
            return entity == null ? null : entity.ColumnMetadatas.GetMetadata(fullName.Substring(dot + 1), create);
        }

        /// <summary>
        /// Removes the data objects of a data source and the joins that use them; their names are added to
        /// entityNames and joinNames.
        /// </summary>
        public void RemoveAllForDataSourceId(int dataSourceId, List<string> entityNames, List<string> joinNames)
        {
            foreach (Entity entity in this.Where(e => e.DataSourceId == dataSourceId).ToList())
            {
                entityNames.Add(entity.Name);
                if (entity.Setup != null)
                    foreach (Join join in entity.Setup.Joins.Where(j => j.EntityFromName == entity.Id || j.EntityToName == entity.Id).ToList())
                    {
                        joinNames.Add(join.EntityFromName + "=>" + join.EntityToName);
                        entity.Setup.Joins.Remove(join);
                    }
                Remove(entity);
            }
        }
    }
}
