using System.Collections.Generic;
using WebReports.Api.Data;
using WebReports.Api.Programmability;

namespace WebReports.Api.Common
{
    public partial class SetupData
    {
        /// <summary>The drivers that "cdata[key]" data sources connect through (listed on the data source screen).</summary>
        public List<CDataConfig> CDataDrivers { get; set; } = new List<CDataConfig>();
        public ActionEventCollection ActionEvents { get; set; } = new ActionEventCollection();

        /// <summary>Writes what the admin console changed to the config file.</summary>
        public void SaveAdminData()
        {
            Save();
        }
    }
}

namespace WebReports.Api.Common
{
    public partial class SetupData
    {
        public CustomOptionCollection CustomOptions { get; set; } = new CustomOptionCollection();
        public EtlJobObjectCollection EtlObjects { get; set; } = new EtlJobObjectCollection();
    }

    public partial class PageInfo
    {
        /// <summary>Warnings the admin page shows once (and clears).</summary>
        public List<string> AdminMsgs { get; } = new List<string>();
    }

    public partial class Parameter
    {
        /// <summary>This engine has no parent configs: every item is the config's own and editable.</summary>
        [System.Xml.Serialization.XmlIgnore] public bool IsStatic { get { return false; } }
        [System.Xml.Serialization.XmlIgnore] public bool IsFromParent { get { return false; } }
    }

    public partial class ParameterObjectManager
    {
        public List<Parameter> GetListSortedById()
        {
            var list = new List<Parameter>(this);
            list.Sort((x, y) => string.Compare(x.Id, y.Id, System.StringComparison.OrdinalIgnoreCase));
            return list;
        }
    }

    public static partial class LanvalinTime
    {
        public static System.TimeZoneInfo LocalDateTimeZone { get { return System.TimeZoneInfo.Local; } }
    }
}
