using System;
using System.Linq;
using System.Xml.Linq;

namespace WebReports.Api.Reports
{
    // The report's crosstabs (what the crosstab wizard and the crosstab designer set), kept in its <Design> XML so
    // that a stored report's run tabulates them.
    public partial class Report
    {
        partial void WriteRuns(XElement e)
        {
            foreach (var ct in CrossTabs)
            {
                var x = DesignXmlIo.Write(new XElement("CrossTab"), ct, "Id", "Theme", "HeaderPerPage", "RowPlacement");
                foreach (var h in ct.RowHeaders.Select(h => new { h, kind = "Row" }).Concat(ct.ColumnHeaders.Select(h => new { h, kind = "Column" })))
                    x.Add(WithCells(DesignXmlIo.Write(new XElement(h.kind + "Header"), h.h, "Text", "TotalPlacement", "SortMethod", "SortDirection"), h.h.SourceCell, h.h.LabelCell, h.h.TotalCell));
                foreach (var t in ct.Tabulations)
                    x.Add(t.WithStyles(WithCells(DesignXmlIo.Write(new XElement("Tabulation"), t, "Method", "Value"), t.SourceCell, t.LabelCell, null), ct));
                x.Add(ct.CellTypes.Select(kv => new XElement("CellType", new XAttribute("Id", kv.Key), new XAttribute("Type", kv.Value))));
                e.Add(x);
            }
        }

        partial void ReadRuns(XElement e)
        {
            foreach (var x in e.Elements("CrossTab"))
            {
                var ct = new ReportCrossTab();
                DesignXmlIo.Read(x, ct);
                foreach (var h in x.Elements().Where(h => h.Name == "RowHeader" || h.Name == "ColumnHeader"))
                {
                    var header = new ReportCrossTabHeader(ct) { SourceCell = ReadCell(h, "Source"), LabelCell = ReadCell(h, "Label"), TotalCell = ReadCell(h, "Total") };
                    DesignXmlIo.Read(h, header);
                    (h.Name == "RowHeader" ? ct.RowHeaders : ct.ColumnHeaders).Add(header);
                }
                foreach (var t in x.Elements("Tabulation"))
                {
                    var tab = new ReportCrossTabTabulation(ct) { SourceCell = ReadCell(t, "Source"), LabelCell = ReadCell(t, "Label") };
                    DesignXmlIo.Read(t, tab);
                    tab.ReadStyles(t, ct);
                    ct.Tabulations.Add(tab);
                }
                foreach (var c in x.Elements("CellType"))
                    ct.CellTypes[(int)c.Attribute("Id")] = (ReportCrossTab.CrossTabCellType)System.Enum.Parse(typeof(ReportCrossTab.CrossTabCellType), (string)c.Attribute("Type"));
                CrossTabs.Add(ct);
            }
        }

        static XElement WithCells(XElement e, Cell source, Cell label, Cell total)
        {
            foreach (var c in new[] { Tuple.Create("Source", source), Tuple.Create("Label", label), Tuple.Create("Total", total) }.Where(c => c.Item2 != null))
                e.Add(DesignXmlIo.Write(new XElement(c.Item1, new XAttribute("Format", (string)c.Item2.Format ?? "")), c.Item2, "Type", "Text", "SumFlag", "AggFunction"));
            return e;
        }

        static Cell ReadCell(XElement e, string name)
        {
            var x = e.Element(name);
            if (x == null) return null;
            var cell = new Cell { Format = (string)x.Attribute("Format") == "" ? null : (string)x.Attribute("Format") };
            DesignXmlIo.Read(x, cell);
            return cell;
        }

        partial void WriteRuns(XElement e);
        partial void ReadRuns(XElement e);
    }
}
