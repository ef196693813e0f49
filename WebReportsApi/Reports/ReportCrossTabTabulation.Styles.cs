using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace WebReports.Api.Reports
{
    // The looks the crosstab wizard gives a tabulation's values and labels, kept in the report's design XML.
    public partial class ReportCrossTabTabulation
    {
        /// <summary>Adds the tabulation's looks to its element: a TabStyle and a LabelStyle cell each, whose r and c are
        /// the indexes of the row and column header it is for (-1: none).</summary>
        internal XElement WithStyles(XElement e, ReportCrossTab ct)
        {
            foreach (var kv in tabStyles)
                e.Add(new XElement("TabStyle", kv.Value.DesignXml(kv.Key.Item1 == null ? -1 : ct.RowHeaders.IndexOf(kv.Key.Item1), kv.Key.Item2 == null ? -1 : ct.ColumnHeaders.IndexOf(kv.Key.Item2))));
            foreach (var kv in labelStyles)
                e.Add(new XElement("LabelStyle", kv.Value.DesignXml(ct.RowHeaders.IndexOf(kv.Key as ReportCrossTabHeader), -1)));
            return e;
        }

        /// <summary>Reads the looks WithStyles wrote, after the crosstab's headers.</summary>
        internal void ReadStyles(XElement e, ReportCrossTab ct)
        {
            System.Func<List<ReportCrossTabHeader>, XAttribute, ReportCrossTabHeader> at = (l, a) => (int)a < 0 || (int)a >= l.Count ? null : l[(int)a];
            foreach (var x in e.Elements("TabStyle").Select(s => s.Element("Cell")))
                CreateTabStyle(at(ct.RowHeaders, x.Attribute("r")), at(ct.ColumnHeaders, x.Attribute("c")), Read(x));
            foreach (var x in e.Elements("LabelStyle").Select(s => s.Element("Cell")))
                CreateLabelStyle(at(ct.RowHeaders, x.Attribute("r")), Read(x));
        }

        static Cell Read(XElement x)
        {
            var cell = new Cell();
            cell.ReadDesignXml(x);
            return cell;
        }
    }
}
