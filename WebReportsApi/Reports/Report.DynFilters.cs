using System.Linq;
using System.Xml.Linq;

namespace WebReports.Api.Reports
{
    // The html options' share of the report model: its dynamic filters, interactive sorts switch and sort titles, kept in the
    // report's <Design> XML (ShowInteractiveSorts as its attribute, read back with the design's other attributes).
    public partial class Report
    {
        partial void WriteDynamic(XElement e)
        {
            e.SetAttributeValue("ShowInteractiveSorts", ShowInteractiveSorts);
            foreach (var f in DynamicFilters)
            {
                var x = DesignXmlIo.Write(new XElement("DynamicFilter", new XAttribute("Type", f.FilterType)), f, "Id", "Text", "Title", "Operation", "SortDirection", "ShouldDisplay", "Break");
                x.Add(DesignXmlIo.Write(new XElement("Format"), f.Format), f.Values.Select(v => new XElement("Value", v)));
                e.Add(x);
            }
            e.Add(Sorts.Where(s => !string.IsNullOrEmpty(s.Title)).Select(s => new XElement("SortTitle", new XAttribute("SortText", s.SortText ?? ""), new XAttribute("Title", s.Title))));
        }

        partial void ReadDynamic(XElement e)
        {
            foreach (var x in e.Elements("DynamicFilter"))
            {
                ReportDynamicFilter f;
                switch ((wrFilterType)System.Enum.Parse(typeof(wrFilterType), (string)x.Attribute("Type")))
                {
                    case wrFilterType.MultiChoice: f = new ReportMultiChoiceDynamicFilter(); break;
                    case wrFilterType.RangeSlider: f = new ReportRangeSliderDynamicFilter(); break;
                    case wrFilterType.SingleSlider: f = new ReportSingleSliderDynamicFilter(); break;
                    case wrFilterType.Docked: f = new ReportDockedDynamicFilter(); break;
                    default: f = new ReportSingleChoiceDynamicFilter(); break;
                }
                DesignXmlIo.Read(x, f);
                DesignXmlIo.Read(x.Element("Format"), f.Format);
                f.Values.AddRange(x.Elements("Value").Select(v => v.Value));
                DynamicFilters.Add(f);
            }
            foreach (var x in e.Elements("SortTitle"))
                foreach (var s in Sorts.Where(s => s.SortText == (string)x.Attribute("SortText"))) s.Title = (string)x.Attribute("Title");
        }

        partial void WriteDynamic(XElement e);
        partial void ReadDynamic(XElement e);
    }
}
