using System;
using System.Collections.Generic;

namespace WebReports.Api.Reports
{
    // Members the report execution reads: data objects (entities) and the joins between them.
    public partial class Entity
    {
        public string Name { get; set; }
        /// <summary>Table or view name, optionally schema-qualified.</summary>
        public string DbName { get; set; }
        public int DataSourceId { get; set; }
        /// <summary>Select statement of a SQL-defined data object; empty for tables and views.</summary>
        public string SqlStmt { get; set; }
    }

    public partial class EntityCollection : List<Entity>
    {
        public Entity GetEntity(string name, bool throwIfMissing = false, bool byDbName = false)
        {
            var e = Find(x => string.Equals(byDbName ? x.DbName : x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (e == null && throwIfMissing)
                throw new Exception("Unknown data object: " + name);
            return e;
        }
    }

    public enum JoinType { Inner, LeftOuter, RightOuter, FullOuter }

    public partial class KeyColumn
    {
        public string EntityName { get; set; }
        public string KeyName { get; set; }
        public int ExpressionType { get; set; }

        public KeyColumn(string entityName, string keyName, int expressionType)
        {
            EntityName = entityName;
            KeyName = keyName;
            ExpressionType = expressionType;
        }
    }

    public partial class JoinColumn
    {
        public KeyColumn FromColumn { get; set; }
        public KeyColumn ToColumn { get; set; }
    }

    public partial class Join
    {
        public string EntityFromName { get; set; }
        public string EntityToName { get; set; }
        public JoinType Type { get; set; }
        public List<JoinColumn> JoinColumns { get; set; } = new List<JoinColumn>();
    }

    public partial class JoinCollection : List<Join> { }
}
