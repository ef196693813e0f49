using System.Linq;
using System.Text;
using System.Xml.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    // Scheduler's share of the report types until the execution part lands: a report's stored XML, and a
    // run that writes its text cells as csv.
    public partial class ReportObjectFactory
    {
        public ReportObject Active { get; set; }
    }

    public partial class ReportObject
    {
        protected PageInfo pageInfo;
        private XElement xml;

        public ReportObject(PageInfo pageInfo) { this.pageInfo = pageInfo; }

        public string Name { get; set; }
        public string Id { get; set; }
        public wrExportType ExportType { get; set; }
        public wrExportType ExecExportType { get { return ExportType == wrExportType.Default ? wrExportType.Html : ExportType; } }

        public string GetOuterXml()
        {
            return (xml ?? new XElement("Report", new XAttribute("Name", Name ?? ""), new XAttribute("Id", Id ?? ""), new XAttribute("ExportType", ExportType))).ToString(SaveOptions.DisableFormatting);
        }

        public static ReportObject FromXml(PageInfo pageInfo, string xml)
        {
            var e = XElement.Parse(xml);
            wrExportType type;
            System.Enum.TryParse((string)e.Attribute("ExportType"), out type);
            return new Report(pageInfo) { xml = e, Name = (string)e.Attribute("Name"), Id = (string)e.Attribute("Id"), ExportType = type };
        }

        public byte[] GetExecuteData()
        {
            var rows = xml.Elements("Rows").Elements("Row").Select(r => string.Join(",", r.Elements("Cell").Select(c => (string)c.Attribute("Text"))));
            return Encoding.UTF8.GetBytes(string.Join("\r\n", rows) + "\r\n");
        }
    }

    public partial class Report : ReportObject
    {
        public Report(PageInfo pageInfo) : base(pageInfo) { }
    }
}
