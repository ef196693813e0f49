using System.Xml.Serialization;

namespace WebReports.Api.Roles
{
    public partial class Role
    {
        /// <summary>Comes from a static (parent) configuration: shown, not edited.</summary>
        [XmlIgnore] public bool IsStatic { get; set; }
    }
}
