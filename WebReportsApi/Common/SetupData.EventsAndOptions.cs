using System.Collections.Generic;
using System.Xml.Serialization;
using WebReports.Api.Data;
using WebReports.Api.Programmability;

namespace WebReports.Api.Common
{
    public partial class SetupData
    {
        /// <summary>A session of the admin console.</summary>
        [XmlIgnore] public bool IsAdmin { get; set; }
        /// <summary>Which designer the session works in.</summary>
        [XmlIgnore] public wrReportDesignerMode ReportDesignerMode { get; set; }
        public ActionEventCollection ActionEvents { get; set; } = new ActionEventCollection();
        public CustomOptionCollection CustomOptions { get; set; } = new CustomOptionCollection();
        public EtlJobObjectCollection EtlObjects { get; set; } = new EtlJobObjectCollection();
    }

    public partial class SetupRawData
    {
        /// <summary>The folder of the configuration files.</summary>
        public string configPath { get { return System.IO.Path.Combine(appPath ?? "", "Config"); } }
    }
}
