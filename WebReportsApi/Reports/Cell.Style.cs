using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    public enum wrHorizontalAlign { Default = 0, Left = 1, Center = 2, Right = 3, Justify = 4 }
    public enum wrVerticalAlign { Default = 0, Top = 1, Middle = 2, Bottom = 3 }

    /// <summary>The look of a layout cell: font, colours, alignment and borders.</summary>
    public partial class CellStyle
    {
        public enum UnderlineType { None = 0, Single = 1, Double = 2, SingleAccounting = 3, DoubleAccounting = 4 }

        public string Name { get; set; } = "Arial";
        public int Size { get; set; } = 8;
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public UnderlineType UnderlineStyle { get; set; }
        public string ForegroundColor { get; set; } = "";
        public string BackgroundColor { get; set; } = "";
        public wrHorizontalAlign HorizontalAlign { get; set; }
        public wrVerticalAlign VerticalAlign { get; set; }
        public string BorderTopColor { get; set; } = "";
        public string BorderBottomColor { get; set; } = "";
        public string BorderLeftColor { get; set; } = "";
        public string BorderRightColor { get; set; } = "";
        public int BorderTopWidth { get; set; }
        public int BorderBottomWidth { get; set; }
        public int BorderLeftWidth { get; set; }
        public int BorderRightWidth { get; set; }

        /// <summary>Takes every setting of another style.</summary>
        public void CloneStyle(CellStyle other) { if (other != null) DesignXmlIo.Read(DesignXmlIo.Write(new XElement("s"), other), this); }
    }

    /// <summary>Aggregate a total cell shows over its group's rows.</summary>
    public partial class CellAggFunction
    {
        /// <summary>The engine formula function of a method (Sum, Count, DistinctCount, Avg, Min, Max); null where the formulas have none.</summary>
        public static string FunctionName(AggMethod method)
        {
            switch (method)
            {
                case AggMethod.Sum: return "Sum";
                case AggMethod.Average: return "Avg";
                case AggMethod.Minimum: return "Min";
                case AggMethod.Maximum: return "Max";
                case AggMethod.Count: return "Count";
                case AggMethod.DistinctCount: return "DistinctCount";
            }
            return null;
        }
    }

    // What the designers keep on a cell beside what a run reads: style, spans, its place in the express layout.
    public partial class Cell
    {
        public Cell() { }
        public Cell(PageInfo pageInfo) { }

        public CellStyle Style { get; set; } = new CellStyle();
        public int ColSpan { get; set; } = 1;
        public int RowSpan { get; set; } = 1;
        public bool WrapTextFlag { get; set; }
        /// <summary>Part of the express layout the cell holds (title, image, separator, number); null for others.</summary>
        public string Role { get; set; }

        public int Id { get { return id; } set { id = value; IsNamed = true; } }
        static int lastId;
        public int WidgetId { get; set; } = -1;
        public bool CrossTabFlag { get; set; }
        public int CrossTabId { get; set; } = -1;
        /// <summary>The cell that holds a crosstab's settings (its top left cell, the one that carries the crosstab's id).</summary>
        public bool IsCrossTabControl { get { return CrossTabFlag && CrossTabId >= 0; } }
        public bool SuppressDuplicatesFlag { get; set; }
        public bool DirtyBit { get; set; }
        public string EntityImage { get; set; }
        public LinkedReportData LinkedReportData { get; set; } = new LinkedReportData();
        public DelimitedList ActionItems { get; set; } = new DelimitedList();
        public DelimitedList Conditionals { get; set; } = new DelimitedList();

        /// <summary>A cell worth keeping: one with text or with a look of its own, or one named by its id (an empty place the designer's client selected).</summary>
        public bool IsSaveable { get { return !string.IsNullOrEmpty(Text) || Style.Bold || Style.BackgroundColor != "" || WidgetId != -1 || CrossTabFlag || IsNamed; } }

        /// <summary>A formula that names other cells (by their ids, as [#id]).</summary>
        public bool HasCellReferences { get { return IsFormula && (Text ?? "").Contains("[#"); } }

        /// <summary>The text as the designer shows it (a formula with its leading "=", as SetType reads it back).</summary>
        public string DisplayText { get { return (IsFormula ? "=" : "") + (Text ?? ""); } }

        /// <summary>The data objects of the setup the cell's fields name.</summary>
        public Entity[] Entities
        {
            get
            {
                var setup = PageInfo.Active == null ? null : PageInfo.Active.SetupData;
                if (setup == null || Type == CellType.Text) return new Entity[0];
                var fields = Type == CellType.Formula ? new CellFormula(Text).Fields : new System.Collections.Generic.List<string> { Text };
                return fields.Select(f => setup.Entities.GetEntity(f.Trim('[', ']', '{', '}').Split('.')[0]))
                    .Where(e => e != null).Distinct().ToArray();
            }
        }

        internal XElement DesignXml(int row, int col)
        {
            var e = DesignXmlIo.Write(new XElement("Cell", new XAttribute("r", row), new XAttribute("c", col)), this, "ColSpan", "RowSpan", "WrapTextFlag", "Role", "Id", "WidgetId", "CrossTabFlag", "CrossTabId", "IsCrossTabControl", "SuppressDuplicatesFlag", "EntityImage");
            e.Add(DesignXmlIo.Write(new XElement("Link"), LinkedReportData), new XElement("Actions", ActionItems.DelimitedString), new XElement("Conditionals", Conditionals.DelimitedString));
            e.Add(DesignXmlIo.Write(new XElement("Style"), Style), DesignXmlIo.Write(new XElement("Format"), Format));
            return e;
        }

        internal void ReadDesignXml(XElement e)
        {
            DesignXmlIo.Read(e, this);
            DesignXmlIo.Read(e.Element("Style"), Style);
            DesignXmlIo.Read(e.Element("Link"), LinkedReportData);
            ActionItems.DelimitedString = (string)e.Element("Actions");
            Conditionals.DelimitedString = (string)e.Element("Conditionals");
            if (e.Element("Format") != null) DesignXmlIo.Read(e.Element("Format"), Format = new CellFormat());
        }
    }

    /// <summary>A cell's link to another report: the report, its udf data, the condition and the fields it passes.</summary>
    public partial class LinkedReportData
    {
        public string LinkedReportName { get; set; } = "";
        public string LinkedReportUdfData { get; set; } = "";
        public string LinkedReportCondition { get; set; } = "";
        [System.Xml.Serialization.XmlIgnore] public DelimitedList LinkedReportFields { get; set; } = new DelimitedList();
        public string Fields { get { return LinkedReportFields.DelimitedString; } set { LinkedReportFields.DelimitedString = value; } }
        public bool HasData { get { return !string.IsNullOrEmpty(LinkedReportName); } }
        public bool HasSpecficFields { get { return LinkedReportFields.Count > 0; } }
    }

    /// <summary>A list of items the client sends and reads as one string, items separated by '|'.</summary>
    public partial class DelimitedList : List<string>
    {
        public string DelimitedString
        {
            get { return string.Join("|", this); }
            set { Clear(); if (!string.IsNullOrEmpty(value)) AddRange(value.Split('|')); }
        }

        public string DisplayString { get { return string.Join(", ", this); } }
    }

    /// <summary>Writes and reads an object's simple properties (text, numbers, flags, enums) as XML attributes.</summary>
    internal static class DesignXmlIo
    {
        public static XElement Write(XElement e, object o, params string[] names)
        {
            if (o == null) return e;
            foreach (var p in o.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && (names.Length == 0 || names.Contains(p.Name))))
            {
                var t = p.PropertyType;
                if (t != typeof(string) && !t.IsPrimitive && !t.IsEnum) continue;
                var v = p.GetValue(o, null);
                if (v != null) e.SetAttributeValue(p.Name, v);
            }
            return e;
        }

        public static void Read(XElement e, object o)
        {
            if (e == null || o == null) return;
            foreach (var a in e.Attributes())
            {
                var p = o.GetType().GetProperty(a.Name.LocalName);
                if (p == null || !p.CanWrite || p.GetIndexParameters().Length > 0) continue;
                var t = p.PropertyType;
                if (t == typeof(string)) p.SetValue(o, a.Value, null);
                else if (t.IsEnum) p.SetValue(o, Enum.Parse(t, a.Value), null);
                else if (t.IsPrimitive) p.SetValue(o, Convert.ChangeType(a.Value, t, System.Globalization.CultureInfo.InvariantCulture), null);
            }
        }
    }
}
