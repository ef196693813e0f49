using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WebReports.Api.Reports
{
    public enum JoinType { Inner = 0, LeftOuter = 1, RightOuter = 2, FullOuter = 3 }

    /// <summary>A column pair of a join.</summary>
    public partial class JoinColumn
    {
        public KeyColumn FromColumn { get; set; }
        public KeyColumn ToColumn { get; set; }
    }

    public partial class JoinColumnCollection : List<JoinColumn>
    {
        public void Add(string entityFrom, string columnFrom, string entityTo, string columnTo)
        {
            Add(new JoinColumn
            {
                FromColumn = new KeyColumn(entityFrom, columnFrom, JoinExpressionType.InnerJoin),
                ToColumn = new KeyColumn(entityTo, columnTo, JoinExpressionType.InnerJoin)
            });
        }
    }

    /// <summary>A join between two data objects (by their ids).</summary>
    public partial class Join
    {
        public enum RelationshipType { OneToOne = 0, OneToMany = 1 }

        [XmlAttribute] public string EntityFromName { get; set; }
        [XmlAttribute] public string EntityToName { get; set; }
        [XmlAttribute] public JoinType Type { get; set; }
        /// <summary>A RelationshipType value.</summary>
        [XmlAttribute] public int RelationType { get; set; }
        [XmlAttribute] public int Weight { get; set; }
        public JoinColumnCollection JoinColumns { get; set; } = new JoinColumnCollection();
    }

    /// <summary>Finds, creates and removes the joins of a setup.</summary>
    public partial class EntityJoinObjectManager : List<Join>
    {
        /// <summary>The join from one data object to another; either way round when bothWays is set.</summary>
        public Join FindJoin(string from, string to, bool bothWays)
        {
            return Find(j => Is(j, from, to) || (bothWays && Is(j, to, from)));
        }

        public Join GetItem(string from, string to, bool bothWays)
        {
            return FindJoin(from, to, bothWays);
        }

        public Join NewJoin(string from, string to)
        {
            var j = new Join { EntityFromName = from, EntityToName = to };
            Add(j);
            return j;
        }

        public Join NewJoinById(string fromId, string toId)
        {
            return NewJoin(fromId, toId);
        }

        static bool Is(Join j, string from, string to)
        {
            return string.Equals(j.EntityFromName, from, StringComparison.OrdinalIgnoreCase) && string.Equals(j.EntityToName, to, StringComparison.OrdinalIgnoreCase);
        }
    }

    public partial class JoinCollection : EntityJoinObjectManager { }
}
