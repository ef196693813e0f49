using System.Collections.Generic;
using WebReports.Api.Data;

namespace WebReports.Api.Common
{
    public partial class SetupData
    {
        /// <summary>The drivers that "cdata[key]" data sources connect through (listed on the data source screen).</summary>
        public List<CDataConfig> CDataDrivers { get; set; } = new List<CDataConfig>();

        /// <summary>Writes what the admin console changed to the config file.</summary>
        public void SaveAdminData()
        {
            foreach (Programmability.ServerEvent serverEvent in ServerEvents)
                serverEvent.StoreServerCode();
            Save();
        }
    }

    public static partial class LanvalinTime
    {
        public static System.TimeZoneInfo LocalDateTimeZone { get { return System.TimeZoneInfo.Local; } }
    }
}
