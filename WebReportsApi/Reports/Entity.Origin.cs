using System.Xml.Serialization;

namespace WebReports.Api.Reports
{
    public partial class Entity
    {
        /// <summary>False for data objects of a static (parent) configuration.</summary>
        [XmlIgnore] public bool IsUpdatable { get; set; } = true;
        /// <summary>The database object as the admin shows it: schema.name.</summary>
        [XmlIgnore] public string DbDisplayName { get { return string.IsNullOrEmpty(Schema) ? DbName ?? "" : Schema + "." + DbName; } }
        /// <summary>The id of the data object this one was cloned from.</summary>
        public string ClonedFrom { get; set; }
        [XmlIgnore] public bool IsClonedEntity { get { return !string.IsNullOrEmpty(ClonedFrom); } }
    }
}
