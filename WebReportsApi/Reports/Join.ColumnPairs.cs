using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WebReports.Api.Reports
{
    public partial class Join
    {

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

    public partial class JoinColumnCollection
    {
        /// <summary>The column pairs as "From.column|^|To.column", pairs separated by "|~|".</summary>
        [XmlIgnore] public string DelimitedString
        {
            get { return string.Join("|~|", this.Select(c => c.FromColumn.EntityName + "." + c.FromColumn.KeyName + "|^|" + c.ToColumn.EntityName + "." + c.ToColumn.KeyName)); }
            set
            {
                Clear();
                if (string.IsNullOrEmpty(value))
                    return;
                foreach (string pair in value.Split(new[] { "|~|" }, System.StringSplitOptions.None))
                {
                    string[] sides = pair.Split(new[] { "|^|" }, System.StringSplitOptions.None);
                    int from = sides[0].IndexOf('.'), to = sides[1].IndexOf('.');
                    Add(sides[0].Substring(0, from), sides[0].Substring(from + 1), sides[1].Substring(0, to), sides[1].Substring(to + 1));
                }
            }
        }
    }

    public partial class EntityJoinObjectManager
    {
        public Join GetItem(string from, string to)
        {
            return FindJoin(from, to, false);
        }


        public Join GetItem(Entity from, Entity to)
        {
            return FindJoin(from.Id, to.Id, false);
        }

        /// <summary>A copy of the joins, so that the loop may change the collection.</summary>
        public List<Join> IterateLocal() { return new List<Join>(this); }
    }
}
