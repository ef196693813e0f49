using System.Xml.Serialization;

namespace WebReports.Api.Roles
{
    public partial class RoleCollection
    {
        private Role defaultRole;

        /// <summary>What applies while no role is active: the default security (every folder, managed; every data object).</summary>
        [XmlIgnore] public Role DefaultRole { get { return defaultRole ?? (defaultRole = new Role()); } }
    }
}
