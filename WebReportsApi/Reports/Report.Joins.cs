using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using WebReports.Api;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    // The report dialogs' share of the report model: the report's own joins, top-N, group filters and the
    // filter strings the filter dialog sends; kept in the report's <Design> XML.
    public partial class Report
    {
        /// <summary>The report's own joins (made from the setup's by CreateJoins, edited in the joins dialog); a run takes them before the setup's.</summary>
        public ReportJoinCollection Joins { get; set; } = new ReportJoinCollection();
        public CartesianJoinCollection CartesianJoins { get; set; } = new CartesianJoinCollection();
        public wrTrueFalseDefault EnableCartesianProcessing { get; set; }

        /// <summary>The pairs of the report's data objects that no join links (with cartesian processing on).</summary>
        public CartesianJoinCollection CreateCartesianJoinCollection()
        {
            var result = new CartesianJoinCollection();
            if (EnableCartesianProcessing != wrTrueFalseDefault.True) return result;
            var setupJoins = pageInfo == null || pageInfo.SetupData == null ? new List<Join>() : pageInfo.SetupData.Joins.ToList();
            var all = Joins.Concat(setupJoins).ToList();
            for (int i = 0; i < Entities.Count; i++)
                for (int j = i + 1; j < Entities.Count; j++)
                {
                    string a = Entities[i].Name, b = Entities[j].Name;
                    if (all.Any(x => (x.EntityFromName == a && x.EntityToName == b) || (x.EntityFromName == b && x.EntityToName == a))) continue;
                    var cj = new CartesianJoin(a, b);
                    var kept = CartesianJoins.FirstOrDefault(c => c.OneEntityName == a && c.ManyEntityName == b);
                    if (kept != null) cj.MustHaveRow = kept.MustHaveRow;
                    result.Add(cj);
                }
            return result;
        }

        /// <summary>Adds the setup's joins between the report's data objects that the report's joins lack.</summary>
        void CreateReportJoins()
        {
            if (pageInfo == null || pageInfo.SetupData == null) return;
            foreach (var j in pageInfo.SetupData.Joins)
                if (Entities.GetEntity(j.EntityFromName) != null && Entities.GetEntity(j.EntityToName) != null
                    && !Joins.Any(x => x.EntityFromName == j.EntityFromName && x.EntityToName == j.EntityToName))
                    Joins.Add((Join)Json.Deserialize(Json.Serialize(j), typeof(Join)));
        }

        partial void WriteDialogs(XElement e)
        {
            DesignXmlIo.Write(e, this, "AllowColumnHide", "ShowHtmlToolbar", "RowRangeLimit", "PdfTemplate");
            e.Add(PdfMaps.Select(m => DesignXmlIo.Write(new XElement("PdfMap"), m)));
            if (Joins.Count > 0) e.Add(new XElement("Joins", Joins.SaveToJson()));
            e.Add(CartesianJoins.Select(c => DesignXmlIo.Write(new XElement("CartesianJoin"), c)));
            e.SetAttributeValue("EnableCartesianProcessing", EnableCartesianProcessing);
            e.Add(TopNItems.Select(t => new XElement("TopN", Json.Serialize(t))));
            e.Add(GroupFilters.Select(g => DesignXmlIo.Write(new XElement("GroupFilter"), g)));
            e.Add(CustomOptionValues.Select(o => DesignXmlIo.Write(new XElement("CustomOption"), o)));
            WriteDynamic(e);
        }

        partial void ReadDialogs(XElement e)
        {
            Joins.LoadFromJson((string)e.Element("Joins"));
            CartesianJoins.AddRange(e.Elements("CartesianJoin").Select(x => { var c = new CartesianJoin(null, null); DesignXmlIo.Read(x, c); return c; }));
            TopNItems.AddRange(e.Elements("TopN").Select(x => (TopNItem)Json.Deserialize(x.Value, typeof(TopNItem))));
            GroupFilters.AddRange(e.Elements("GroupFilter").Select(x => { var g = new GroupFilter(pageInfo); DesignXmlIo.Read(x, g); return g; }));
            PdfMaps.AddRange(e.Elements("PdfMap").Select(x => { var m = new PdfMap(); DesignXmlIo.Read(x, m); return m; }));
            CustomOptionValues.AddRange(e.Elements("CustomOption").Select(x => { var o = new CustomOptionValue(); DesignXmlIo.Read(x, o); return o; }));
            ReadDynamic(e);
        }

        partial void WriteDialogs(XElement e);
        partial void ReadDialogs(XElement e);
    }

    public partial class Join
    {
        /// <summary>Every row of the from (left) side is kept; IsRightOuter: every row of the to side.</summary>
        public bool IsLeftOuter { get { return Type == JoinType.LeftOuter || Type == JoinType.FullOuter; } }
        public bool IsRightOuter { get { return Type == JoinType.RightOuter || Type == JoinType.FullOuter; } }
    }

    public partial class JoinColumn
    {
        public JoinColumn() { }
        public JoinColumn(KeyColumn fromColumn, JoinComparison comparison, KeyColumn toColumn, JoinConjunction conjunction, int level)
        {
            FromColumn = fromColumn; Comparison = comparison; ToColumn = toColumn; Conjunction = conjunction; Level = level;
        }

        /// <summary>The column pair's side names a data object other than its join's.</summary>
        public bool hasFromColumnEntityOverride;
        public bool hasToColumnEntityOverride;
    }

    public partial class CartesianJoinCollection
    {
        public CartesianJoinCollection() { }
        public CartesianJoinCollection(PageInfo pageInfo) { }

        /// <summary>Takes the user's must-have-row choices of the same pairs.</summary>
        public void SetUserParams(CartesianJoinCollection user)
        {
            foreach (var j in this)
            {
                var u = user.FirstOrDefault(x => x.OneEntityName == j.OneEntityName && x.ManyEntityName == j.ManyEntityName);
                if (u != null) j.MustHaveRow = u.MustHaveRow;
            }
        }

        /// <summary>The last place of each group of joins that share their one side.</summary>
        public List<int> EndGroups
        {
            get { return Enumerable.Range(0, Count).Where(i => i == Count - 1 || this[i + 1].OneEntityName != this[i].OneEntityName).ToList(); }
        }
    }

    public partial class ReportEntityCollection
    {
        /// <summary>A new collection of the same data objects (copies of them when deep).</summary>
        public ReportEntityCollection Clone(bool deep)
        {
            var copy = new ReportEntityCollection();
            copy.AddRange(deep ? this.Select(e => e.Clone()) : this);
            return copy;
        }
    }

    public partial class Report
    {
        /// <summary>The report's value of a custom option (null when it has none).</summary>
        public string GetCustomOptionValue(string id)
        {
            var v = CustomOptionValues.FirstOrDefault(o => o.Id == id);
            return v == null ? null : v.Value;
        }
    }


    /// <summary>A report's joins.</summary>
    public partial class ReportObject
    {
        /// <summary>The data objects of the report object (a linked report's, as the linked fields dialog lists them); none for a composite.</summary>
        public ReportEntityCollection Entities { get { var report = this as Report; return report != null ? report.Entities : new ReportEntityCollection(); } }
    }

    public partial class ReportJoinCollection : List<Join>
    {
        public string SaveToJson() { return Json.Serialize(this); }

        public void LoadFromJson(string json)
        {
            Clear();
            if (!string.IsNullOrEmpty(json)) AddRange((List<Join>)Json.Deserialize(json, typeof(List<Join>)));
        }
    }

    public partial class CartesianJoin
    {
        public CartesianJoin() { }
        public CartesianJoin(string oneEntityName, string manyEntityName) { OneEntityName = oneEntityName; ManyEntityName = manyEntityName; }
    }

    /// <summary>
    /// A report's top-N setting: the first (top) or last (bottom) Number rows by the cell's value, in each group of
    /// ForEachGroup; Number -1 keeps all.
    /// </summary>
    public partial class TopNItem
    {
        public string CellId { get; set; }
        public int Number { get; set; } = 10;
        /// <summary>"top" or "bottom".</summary>
        public string Action { get; set; } = "top";
        /// <summary>"asc", "desc" or "none".</summary>
        public string Direction { get; set; } = "none";
        public List<string> ForEachGroup { get; set; } = new List<string>();
    }

    public partial class ReportEntityColumns
    {
        /// <summary>The column a field names; an unknown one throws (ColumnNotFound) when asked, as the setup's data objects do.</summary>
        public EntityColumn GetColumn(string field, bool throwIfMissing)
        {
            var column = GetColumn(field);
            if (column == null && throwIfMissing) throw new WrUserMessage("ColumnNotFound", field);
            return column;
        }
    }

    public partial class Section
    {
        public bool IsDetail { get { return SectionType == "Detail"; } }
    }

    public partial class Filter
    {
        /// <summary>The operator compares text by pattern (starts with, ends with, contains).</summary>
        public bool IsLikeOperatorType { get { return Operator >= wrFilterOperator.StartsWith && Operator <= wrFilterOperator.NotContains; } }
    }

    public partial class ReportFilterCollection
    {
        /// <summary>The filters as a run's filter string (the form SetFilters reads): rows joined by "|*{*}*|", fields by "|^|".</summary>
        public string ExecDelimitedString
        {
            get
            {
                return string.Join("|*{*}*|", this.Select(f => string.Join("|^|", f.FilterText, shortOperators[(int)f.Operator], string.Join("|~|", f.Values),
                    f.Title ?? f.FilterText, f.AndFlag ? "true" : "false", f.GroupWithNext ? "true" : "false", f.GroupStartCnt, f.GroupEndCnt)));
            }
        }

        /// <summary>The filter chain a dropdown sends, in the run's filter string form; set keeps each filter's prompt flag off.</summary>
        public string DelimitedString
        {
            get { return ExecDelimitedString; }
            set { SetFilters(value); ForEach(f => f.Prompt = false); }
        }

        /// <summary>The filters' data types, joined by "|^|".</summary>
        public string DataTypeDelimitedString
        {
            get { return string.Join("|^|", this.Select(f => f.DataType)); }
            set
            {
                var types = (value ?? "").Split(new[] { "|^|" }, StringSplitOptions.None);
                for (int i = 0; i < Count && i < types.Length; i++) { int t; if (int.TryParse(types[i], out t)) this[i].DataType = t; }
            }
        }

        /// <summary>Drops the filters after the given place.</summary>
        public void RemoveAllAfter(int index) { if (index + 1 < Count) RemoveRange(index + 1, Count - index - 1); }

        /// <summary>Takes copies of the other collection's filters in place of these.</summary>
        public void Copy(ReportFilterCollection other)
        {
            Clear();
            foreach (var f in other) Add(new Filter(PageInfo.Active, f));
        }
    }
}
