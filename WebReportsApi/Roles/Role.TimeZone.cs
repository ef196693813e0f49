using System.Globalization;
using System.Xml.Serialization;

namespace WebReports.Api.Roles
{
    public partial class RoleGeneral
    {
        public string ClientTimeZoneName { get; set; }

        /// <summary>ServerTimeZoneOffset as text; empty when the role keeps the general one.</summary>
        [XmlIgnore] public string ServerTimeZoneOffsetStr
        {
            get { return ServerTimeZoneOffset.HasValue ? ServerTimeZoneOffset.Value.ToString(CultureInfo.InvariantCulture) : ""; }
            set { ServerTimeZoneOffset = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, CultureInfo.InvariantCulture); }
        }
    }

    public partial class RoleSecurity
    {
        public bool IncludeReportCustomSQLObjects { get; set; }
    }
}
