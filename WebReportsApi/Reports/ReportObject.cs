using System;
using System.Text;
using System.Xml.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    /// <summary>
    /// A stored report object. Its stored form is the XML of GetOuterXml; the client holds the same XML as
    /// base64 (GetClientSideData).
    /// </summary>
    public partial class ReportObject
    {
        protected PageInfo pageInfo;

        public ReportObject(PageInfo pageInfo)
        {
            this.pageInfo = pageInfo;
        }

        public PageInfo PageInfo { get { return pageInfo; } }
        public string Name { get; set; }
        public string Id { get; set; }
        public wrReportType ReportType { get; set; }
        public wrExportType ExportType { get; set; }
        /// <summary>Row range of a resumable html run (1-based, end exclusive); 0 means all rows.</summary>
        public int RangeStart { get; set; }
        public int RangeEnd { get; set; }

        /// <summary>The export type a run uses: the report's own, html when none is set.</summary>
        public wrExportType ExecExportType
        {
            get { return ExportType == wrExportType.Default || ExportType == wrExportType.None ? wrExportType.Html : ExportType; }
            set { ExportType = value; }
        }

        /// <summary>The report name without its folder path.</summary>
        public string BaseName
        {
            get { return Name == null ? null : Name.Substring(Name.LastIndexOfAny(new[] { '\\', '/' }) + 1); }
        }

        public string GetOuterXml()
        {
            return ToXml().ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>The report's file form (its stored XML), as a report download holds it.</summary>
        public string SerializeData(bool forClient, bool full)
        {
            return GetOuterXml();
        }

        public string GetClientSideData(bool full = false)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(GetOuterXml()));
        }

        public virtual XElement ToXml()
        {
            return new XElement("Report", new XAttribute("Name", Name ?? ""), new XAttribute("Id", Id ?? ""),
                new XAttribute("ReportType", ReportType), new XAttribute("ExportType", ExportType));
        }

        public virtual void LoadXml(XElement e)
        {
            Name = (string)e.Attribute("Name");
            Id = (string)e.Attribute("Id");
            ReportType = Enum<wrReportType>(e, "ReportType");
            ExportType = Enum<wrExportType>(e, "ExportType");
        }

        /// <summary>Builds a report object from its stored XML.</summary>
        public static ReportObject FromXml(PageInfo pageInfo, string xml)
        {
            var e = XElement.Parse(xml);
            var obj = Create(pageInfo, e);
            obj.LoadXml(e);
            return obj;
        }

        /// <summary>Builds a report object from the client's copy (GetClientSideData) or from plain XML.</summary>
        public static ReportObject FromClientSideData(PageInfo pageInfo, string data)
        {
            data = data.Trim();
            return FromXml(pageInfo, data.StartsWith("<") ? data : Encoding.UTF8.GetString(Convert.FromBase64String(data)));
        }

        internal static T Enum<T>(XElement e, string name) where T : struct
        {
            T v;
            System.Enum.TryParse((string)e.Attribute(name), out v);
            return v;
        }
    }
}
