using System.Linq;
using System.Xml.Serialization;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    public partial class Join
    {
        /// <summary>The category the join belongs to (none: every category).</summary>
        [XmlAttribute] public string Category { get; set; }
        /// <summary>The database names of the joined data objects (the setup's, when it holds them).</summary>
        [XmlIgnore] public string DbFromName { get { return DbName(EntityFromName); } }
        [XmlIgnore] public string DbToName { get { return DbName(EntityToName); } }
        [XmlIgnore, Newtonsoft.Json.JsonIgnore] public SetupData Setup { get; set; }

        string DbName(string entityName)
        {
            var e = Setup == null ? null : Setup.Entities.GetEntity(entityName, false, false);
            return e == null ? entityName : e.DbName;
        }
    }

    public partial class EntityColumn
    {
        /// <summary>The data object whose column this is.</summary>
        public Entity GetEntity() { return Entity; }
    }

    public partial class EntityCollection
    {
        /// <summary>The data object of the name in the category (a data object without a category is in every one).</summary>
        public Entity GetEntity(PageInfo pageInfo, string category, string name)
        {
            return this.FirstOrDefault(e => e.Name == name && (string.IsNullOrEmpty(category) || string.IsNullOrEmpty(e.Category) || e.Category == category))
                ?? GetEntity(name, false, false);
        }
    }
}

namespace WebReports.Api.Common
{
    public partial class PageInfo
    {
        /// <summary>The id of the data object the user-facing name (mnemonic) names; null when none does.</summary>
        public string GetIdFromMnemonic(string name)
        {
            var e = SetupData.Entities.GetEntity(name, false, false);
            return e == null ? null : e.Id;
        }

        /// <summary>The database name of the data object the user-facing name names; the name itself when none does.</summary>
        public string GetDbFromMnemonic(string name)
        {
            var e = SetupData.Entities.GetEntity(name, false, false);
            return e == null ? name : e.DbName;
        }
    }
}
