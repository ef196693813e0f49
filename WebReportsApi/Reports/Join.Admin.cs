using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WebReports.Api.Reports
{
    public partial class Join
    {
        /// <summary>Ids of the joined data objects (the join stores ids under EntityFromName/EntityToName).</summary>
        [XmlIgnore] public string EntityFromId { get { return EntityFromName; } set { EntityFromName = value; } }
        [XmlIgnore] public string EntityToId { get { return EntityToName; } set { EntityToName = value; } }
        [XmlIgnore] public bool IsStatic { get { return false; } }
        /// <summary>The joined data objects as the admin tree names them (their ids).</summary>
        [XmlIgnore] public string DisplayFromName { get { return EntityFromName; } }
        [XmlIgnore] public string DisplayToName { get { return EntityToName; } }

        /// <summary>A join with a column pair other than a plain column = column (value, literal, expression).</summary>
        [XmlIgnore] public bool IsAdvancedJoin
        {
            get
            {
                return JoinColumns.Any(c => (c.FromColumn != null && c.FromColumn.ExpressionType != JoinExpressionType.InnerJoin)
                    || (c.ToColumn != null && c.ToColumn.ExpressionType != JoinExpressionType.InnerJoin));
            }
        }
    }

    public partial class EntityJoinObjectManager
    {
        public Join GetItem(string from, string to)
        {
            return FindJoin(from, to, false);
        }

        public List<Join> GetListSortedByFromName()
        {
            return this.OrderBy(j => j.DisplayFromName, System.StringComparer.OrdinalIgnoreCase).ThenBy(j => j.DisplayToName, System.StringComparer.OrdinalIgnoreCase).ToList();
        }

        public Join GetItem(Entity from, Entity to)
        {
            return FindJoin(from.Id, to.Id, false);
        }

        /// <summary>A copy of the joins, so that the loop may change the collection.</summary>
        public List<Join> IterateLocal() { return new List<Join>(this); }
    }
}
