using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Xml.Serialization;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    // Aliases: the admin saves AllowAll/DynamicOnly/StaticOnly/NotAllowed (declared in this order ToString gives them, as its dropdown selects),
    // the run paths test the others (Yes/Partial: dashboards, HasQualificationOnly: not in dashboard filters, No/False/NotAllowedToFilter).
    public enum FilterableType { AllowAll = 0, DynamicOnly = 1, StaticOnly = 2, NotAllowed = 3, NotSet = 4, Yes = AllowAll, Partial = DynamicOnly,
        HasQualificationOnly = StaticOnly, NotFilterable = NotAllowed, No = NotAllowed, False = NotAllowed, NotAllowedToFilter = NotAllowed, None = NotSet }
    // NotSet: the admin's name for the unset (Inherit) state its column metadata grid shows empty; No/NotAllowedToSort (the designer's and
    // ExpressView's tests) are the admin's False.
    public enum ConditionalBoolean { Inherit = 0, True = 1, False = 2, NotSet = Inherit, Conditional = 4, No = False, NotAllowedToSort = False }
    public enum EntityColumnSource { Physical = 0, Calculated = 1, UserDefinedSQL = 2, ColumnData = 3, Lanvalin = 4, NonPersisted = 5 }
    public enum JoinExpressionType { Undefined = 0, InnerJoin = 1, Value = 2, Literal = 3, Expression = 4, SubQuery = 5 }

    /// <summary>A data object: a table, view, function, procedure or SQL statement of a data source.</summary>
    public partial class Entity
    {
        /// <summary>The data object's identifier (its db name unless given).</summary>
        [XmlAttribute] public string Id { get { return id ?? DbName; } set { id = value; } }
        string id;
        /// <summary>The name users see (mnemonic).</summary>
        [XmlAttribute] public string Name { get; set; }
        public string DbName { get; set; }
        public string Schema { get; set; }
        public wrSchemaAccessType SchemaAccessType { get; set; }
        public string Category { get; set; }
        public int DataSourceId { get; set; }
        /// <summary>table, view, function, procedure, sql, websvc, assembly, xmltable, mdx.</summary>
        public string ObjectType { get; set; } = "table";
        public string SqlStmt { get; set; }
        public KeyColumnCollection KeyColumns { get; set; } = new KeyColumnCollection();
        public EntityParameterCollection Parameters { get; set; } = new EntityParameterCollection();
        public TenantCollection Tenants { get; set; } = new TenantCollection();
        public EntityColumnMetadataCollection ColumnMetadatas { get; set; } = new EntityColumnMetadataCollection();

        public string FilterDbName { get; set; }
        public int FilterDataSourceId { get; set; }
        public string FilterObjectType { get; set; }
        public string FilterSchema { get; set; }
        public string FilterSqlStmt { get; set; }
        [XmlIgnore] public bool HasFilterData { get { return !string.IsNullOrEmpty(FilterDbName) || !string.IsNullOrEmpty(FilterSqlStmt); } }

        /// <summary>The setup the data object belongs to (set when read through SetupData.Entities).</summary>
        [XmlIgnore] public SetupData Setup { get; set; }

        /// <summary>
        /// The columns of the data object, read once: under schema access Metadata (its own or the general one) the column metadata's
        /// (names, types), else (or without metadata) those its data source has, from an empty select of it.
        /// </summary>
        [XmlIgnore] public List<EntityColumn> Columns
        {
            get { return columns ?? (columns = ReadColumns(false)); }
            set { columns = value; }
        }
        List<EntityColumn> columns;

        /// <param name="fromSource">Read the data source whatever the schema access type (the admin's column lists).</param>
        internal List<EntityColumn> ReadColumns(bool fromSource)
        {
            if (!fromSource && GetEffectiveSchemaAccessType(false) == wrSchemaAccessType.Metadata && ColumnMetadatas.Count > 0)
                return ColumnMetadatas.Select(m => new EntityColumn
                    { ActualName = m.ColumnName, Name = m.ColumnName, DataTypeEnum = DataTypeOf(m.ColumnType), Entity = this }).ToList();
            var list = new List<EntityColumn>();
            var dataSource = Setup == null ? null : Setup.DataSources.GetItem(DataSourceId);
            if (dataSource == null)
                return list;
            // a statement's @Name@ parameters are bound to their values (ReportQuery.Source), as a run binds them
            if (ObjectType == "function" || ObjectType == "sql" || Execute.ReportQuery.IsReadWhole(dataSource, this))
                return Execute.ReportQuery.ReadTable(Setup, dataSource, this, Setup.Parameters, true).Columns.Cast<System.Data.DataColumn>()
                    .Select(c => new EntityColumn { ActualName = c.ColumnName, Name = c.ColumnName, DataTypeEnum = DataTypeOf(c.DataType), Entity = this }).ToList();
            string from = string.IsNullOrEmpty(Schema) || DbName.Contains(".") ? DbName : Schema + "." + DbName;
            using (DbConnection conn = Execute.ReportQuery.Open(dataSource))
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM " + from + " WHERE 1=0";
                using (DbDataReader reader = cmd.ExecuteReader())
                    for (int i = 0; i < reader.FieldCount; i++)
                        list.Add(new EntityColumn { ActualName = reader.GetName(i), Name = reader.GetName(i), DataTypeEnum = DataTypeOf(reader.GetFieldType(i)), Entity = this });
            }
            return list;
        }

        static DataType DataTypeOf(Type t)
        {
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Byte: case TypeCode.Int16: case TypeCode.Int32: case TypeCode.Int64: case TypeCode.SByte:
                case TypeCode.UInt16: case TypeCode.UInt32: case TypeCode.UInt64: return DataType.Int64;
                case TypeCode.Decimal: return DataType.Decimal;
                case TypeCode.Single: case TypeCode.Double: return DataType.Double;
                case TypeCode.Boolean: return DataType.Boolean;
                case TypeCode.DateTime: return DataType.DateTime;
            }
            return t == typeof(Guid) ? DataType.Uuid : t == typeof(TimeSpan) ? DataType.Time : t == typeof(byte[]) ? DataType.Image : DataType.String;
        }

        /// <summary>A column metadata's type (the admin's int, guid, bit, ... or a DataType name); String when empty or unknown.</summary>
        static DataType DataTypeOf(string columnType)
        {
            DataType type;
            string name = columnType == "int" ? "Int64" : columnType == "guid" ? "Uuid" : columnType == "bit" ? "GlobalBinary" : columnType;
            return Enum.TryParse(name, true, out type) ? type : DataType.String;
        }

        public EntityColumn GetColumnByActualName(string actualName)
        {
            return Columns.FirstOrDefault(c => string.Equals(c.ActualName, actualName, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>A column of a data object as its data source gives it.</summary>
    public partial class EntityColumn
    {
        public string ActualName { get; set; }
        public string Name { get; set; }
        public DataType DataTypeEnum { get; set; }
    }

    /// <summary>What the admin sets over a column: alias, type, visibility, filtering, description, formula.</summary>
    public partial class EntityColumnMetadata
    {
        public EntityColumnMetadata() { }
        public EntityColumnMetadata(string columnName) { ColumnName = columnName; }

        [XmlAttribute] public string ColumnName { get; set; }
        public string MnemonicName { get; set; }
        public string ColumnType { get; set; }
        public string ColumnValue { get; set; }
        public string ColumnDescription { get; set; }
        public EntityColumnSource ColumnSource { get; set; }
        public string SortAndGroupByFormula { get; set; }
        public FilterableType IsFilterable { get; set; }
        public ConditionalBoolean IsVisible { get; set; }

        /// <summary>True when the metadata changes anything about the column.</summary>
        [XmlIgnore] public bool HasOverride
        {
            get
            {
                return !string.IsNullOrEmpty(MnemonicName) || !string.IsNullOrEmpty(ColumnType) || !string.IsNullOrEmpty(ColumnValue)
                    || !string.IsNullOrEmpty(ColumnDescription) || !string.IsNullOrEmpty(SortAndGroupByFormula)
                    || ColumnSource != EntityColumnSource.Physical || IsFilterable != FilterableType.Yes || IsVisible != ConditionalBoolean.Inherit;
            }
        }
    }

    public partial class EntityColumnMetadataCollection : List<EntityColumnMetadata>
    {
        public EntityColumnMetadata GetMetadata(string columnName, bool create)
        {
            var m = Find(x => string.Equals(x.ColumnName, columnName, StringComparison.OrdinalIgnoreCase));
            if (m == null && create)
                Add(m = new EntityColumnMetadata(columnName));
            return m;
        }

        public void Remove(string columnName)
        {
            RemoveAll(x => string.Equals(x.ColumnName, columnName, StringComparison.OrdinalIgnoreCase));
        }

        public void SetColumnAlias(string columnName, string alias)
        {
            GetMetadata(columnName, true).MnemonicName = alias;
        }
    }

    /// <summary>A key column of a data object, the side of a join it takes part in.</summary>
    public partial class KeyColumn
    {
        public KeyColumn() { }
        public KeyColumn(string entityName, string keyName, JoinExpressionType expressionType)
        {
            EntityName = entityName;
            KeyName = keyName;
            ExpressionType = expressionType;
        }

        [XmlAttribute] public string EntityName { get; set; }
        [XmlAttribute] public string KeyName { get; set; }
        [XmlAttribute] public JoinExpressionType ExpressionType { get; set; }
    }

    public partial class KeyColumnCollection : List<KeyColumn>
    {
        public void Add(string entityName, string keyName) { Add(new KeyColumn(entityName, keyName, JoinExpressionType.InnerJoin)); }
    }

    /// <summary>A parameter a data object takes (by parameter id).</summary>
    public partial class EntityParameter
    {
        [XmlAttribute] public string Id { get; set; }
    }

    public partial class EntityParameterCollection : List<EntityParameter>
    {
        public void Add(string parameterId) { Add(new EntityParameter { Id = parameterId }); }
    }

    /// <summary>A tenant column: rows are limited to the value of a parameter.</summary>
    public partial class Tenant
    {
        [XmlAttribute] public string EntityName { get; set; }
        [XmlAttribute] public string ColumnName { get; set; }
        [XmlAttribute] public string ParameterId { get; set; }
    }

    public partial class TenantCollection : List<Tenant>
    {
        public void Add(string entityName, string columnName, string parameterId)
        {
            Add(new Tenant { EntityName = entityName, ColumnName = columnName, ParameterId = parameterId });
        }
    }

    /// <summary>Finds, creates and removes the data objects of a setup.</summary>
    public partial class EntityObjectManager : List<Entity>
    {
        public Entity GetById(string id)
        {
            return id == null ? null : Find(e => string.Equals(e.Id, id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// By name (mnemonic) or id, and by db name as well when byDbName is set; null when there is none (callers
        /// check: byId names the id lookup, which is always made).
        /// </summary>
        public Entity GetEntity(string name, bool byId = false, bool byDbName = false)
        {
            var e = Find(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)) ?? GetById(name);
            if (e == null && byDbName)
                e = Find(x => string.Equals(x.DbName, name, StringComparison.OrdinalIgnoreCase));
            return e;
        }

        public bool ExistsName(string name)
        {
            return GetEntity(name) != null;
        }

        /// <summary>The name users see of the data object with this id (or name); the argument itself when there is none.</summary>
        public string GetMnemonicFromId(string id)
        {
            var e = GetEntity(id, false, true);
            return e == null ? id : e.Name;
        }

        /// <summary>Adds a new data object under the given name (also its id until one is set).</summary>
        public Entity NewEntity(string name)
        {
            var e = new Entity { Id = name, Name = name };
            Add(e);
            return e;
        }
    }

    public partial class EntityCollection : EntityObjectManager { }
}
