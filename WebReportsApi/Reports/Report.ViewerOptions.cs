using System;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Programmability;

namespace WebReports.Api.Reports
{
    /// <summary>Where a run was started from: a report opened from the report list, or none.</summary>
    public enum wrParentReportType { None = 0, FromReportList = 1, Dashboard = 2 }

    /// <summary>The viewer's members of a report: dock filters, interactive sorts, toolbar and column options.</summary>
    public partial class Report
    {
        /// <summary>The filters the viewer offers beside the report (dock, sliders, choice lists).</summary>
        public ReportDynamicFilterCollection DynamicFilters { get; set; } = new ReportDynamicFilterCollection();
        public bool ShowInteractiveSorts { get; set; } = true;
        public wrUiManagedShowType ShowHtmlToolbar { get; set; }
        public bool AllowColumnHide { get; set; }
        public wrParentReportType ParentReportType { get; set; }
        /// <summary>The report's own server events, and through them the setup's global ones, which a report's run fires.</summary>
        public ReportServerEventCollection ServerEvents { get { return serverEvents ?? (serverEvents = new ReportServerEventCollection(() => pageInfo.SetupData)); } }
        ReportServerEventCollection serverEvents;

        /// <summary>The sorts a run uses: the report's sorts then the viewer's interactive ones.</summary>
        public SortCollection ExecSorts { get; private set; } = new SortCollection();

        /// <summary>The order a run's rows take: the report's sorts (its groups), then the viewer's interactive ones.</summary>
        public List<Sort> RunSorts { get { return Sorts.Concat(InteractiveSorts.Where(i => !Sorts.Any(s => s.SortText == i.SortText))).ToList(); } }

        /// <summary>Makes the run's sorts from the report's sorts and the interactive ones; changed marks a user re-sort.</summary>
        public void CreateExecSorts(bool changed)
        {
            ExecSorts = new SortCollection();
            ExecSorts.AddRange(Sorts);
            ExecSorts.AddRange(InteractiveSorts.Where(s => !Sorts.Any(x => x.SortText == s.SortText)));
            ExecSorts.HasChangedDynamicSort = changed;
        }
    }

    public partial class SortCollection
    {
        /// <summary>Set when the viewer re-sorted the report.</summary>
        public bool HasChangedDynamicSort { get; set; }
    }

    public partial class ReportObject
    {
        /// <summary>Marks a report converted from an ExpressView (its fetched data is cached by the session).</summary>
        public bool TransformedExpressView { get; set; }
        /// <summary>A "load more" run: the next row range of a resumable run, after CurrentLoadedPages pages.</summary>
        public bool ResumeDataPull { get; set; }
        public int CurrentLoadedPages { get; set; }
    }

    public partial class RowCollection
    {
        /// <summary>True when a group header row can be collapsed in the viewer (there is a group to collapse).</summary>
        public bool ContainsCollapsible { get { return this.Any(r => r.SectionType == "Group Header" && !r.SuppressFlag); } }
    }

    public partial class Section
    {
        public string GroupBreakName { get; set; }
        public string SectionType { get; set; }
        public List<Row> Rows { get; set; } = new List<Row>();
        /// <summary>Hides the row in this run.</summary>
        public void SuppressRow(Row row) { row.SuppressFlag = true; }
    }

    public partial class SectionCollection
    {
        public bool HasReportHeader { get { return ReportHeader != null; } }
        public Section ReportHeader { get { return this.FirstOrDefault(s => s.SectionType == "Report Header"); } }
    }

    public partial class ColumnCollection
    {
        /// <summary>Sets the columns' widths in order; missing columns are added.</summary>
        public void SetWidths(List<int> widths)
        {
            for (int i = 0; i < widths.Count; i++)
            {
                if (i >= Count) Add(new Column());
                this[i].Width = widths[i];
            }
        }
    }

    public partial class Filter
    {
        /// <summary>The place of the run's filter this one replaces (-1: added with the one before it).</summary>
        public int ExecuteIdx { get; set; } = -1;
    }

    public partial class ReportFilterCollection
    {
        /// <summary>Takes the values of the given filters into this one's filters of the same place and field.</summary>
        public void SetFromCollection(ReportFilterCollection values)
        {
            for (int i = 0; i < values.Count; i++)
            {
                var f = i < Count && this[i].FilterText == values[i].FilterText ? this[i] : this.FirstOrDefault(x => x.FilterText == values[i].FilterText);
                if (f == null) { Add(values[i]); continue; }
                f.Operator = values[i].Operator;
                f.Values = new List<string>(values[i].Values);
            }
        }

        /// <summary>Numbers the filters in run order and drops the empty ones the user was not asked for.</summary>
        public void ExecuteValidate()
        {
            RemoveAll(f => !f.Prompt && !f.HasEnoughValues);
            for (int i = 0; i < Count; i++) this[i].ExecuteIdx = i;
        }

        /// <summary>True when every filter is asked of the user at run time.</summary>
        public bool AllPromptable { get { return this.All(f => f.Prompt); } }
    }

    public partial class ReportDynamicFilter
    {
        /// <summary>Ids of the data objects the filter's field (Entity.Column) or formula names.</summary>
        public List<string> GetEntityIds(PageInfo pageInfo)
        {
            var ids = new List<string>();
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(Text ?? "", @"([A-Za-z_][\w ]*)\.\w+"))
            {
                var e = pageInfo.SetupData.Entities.GetEntity(m.Groups[1].Value.Trim(), false, false);
                if (e != null && !ids.Contains(e.Id)) ids.Add(e.Id);
            }
            return ids;
        }

        /// <summary>Values written as filter functions (=Today() ...) become their values for the run.</summary>
        public void ConvertFilterFunctionValues(PageInfo pageInfo)
        {
            for (int i = 0; i < Values.Count; i++)
            {
                // a filter function of the setup by its code, another formula by the engine's formulas
                Values[i] = pageInfo.SetupData.GetFilterFunctionValue(Values[i]);
                if (Values[i] != null && Values[i].StartsWith("=")) Values[i] = Convert.ToString(new CellFormula(Values[i].Substring(1)).Evaluate(new FormulaScope { Row = new object[0], Rows = new List<object[]>(), FieldIndex = f => -1 }));
            }
        }
    }

    public partial class Entity
    {
        /// <summary>The columns a user sees (not set hidden).</summary>
        [System.Xml.Serialization.XmlIgnore] public List<EntityColumn> VisibleColumns { get { return Columns.Where(c => IsVisibleColumn(c.ActualName, true, ColumnTypeFilter.Visible)).ToList(); } }
    }

    public partial class ReportEntityCollection
    {
        private SetupData Setup { get { return this.Select(e => e.Setup).FirstOrDefault(x => x != null); } }

        public void Add(Entity entity, bool skipIfPresent)
        {
            if (entity != null && (!skipIfPresent || !Contains(entity))) Add(entity);
        }

        /// <summary>True when a setup join links the data object to one of the report's.</summary>
        public bool DoesDirectlyJoinById(string entityId)
        {
            var setup = Setup;
            var e = setup == null ? null : setup.Entities.GetById(entityId);
            return e != null && setup.Joins.Any(j => (j.EntityFromName == e.Name && this.Any(x => x.Name == j.EntityToName)) || (j.EntityToName == e.Name && this.Any(x => x.Name == j.EntityFromName)));
        }

        /// <summary>Adds the data object and the ones on the shortest join path to the report's; false when none joins.</summary>
        public bool TryAddEntity(string entityId, Dictionary<string, List<string>> graph, HashSet<string> joinedEntities)
        {
            var setup = Setup;
            var prev = new Dictionary<string, string> { { entityId, null } };
            var queue = new Queue<string>(new[] { entityId });
            while (queue.Count > 0)
            {
                var id = queue.Dequeue();
                if (joinedEntities.Contains(id))
                {
                    for (var p = prev[id]; p != null; p = prev[p]) { joinedEntities.Add(p); Add(setup.Entities.GetById(p), true); }
                    return true;
                }
                List<string> next;
                if (graph.TryGetValue(id, out next))
                    foreach (var n in next.Where(n => !prev.ContainsKey(n))) { prev[n] = id; queue.Enqueue(n); }
            }
            return false;
        }
    }

    public partial class ReportJoinCollection
    {
        /// <summary>The setup's joins as a graph of data object ids (both ways).</summary>
        public static Graph<Join> GenerateEntityJoinGraph(PageInfo pageInfo, IEnumerable<Entity> entities, bool directed)
        {
            var graph = new Graph<Join>();
            Action<string, string> link = (a, b) => { if (a == null || b == null) return; List<string> l; if (!graph.TryGetValue(a, out l)) graph[a] = l = new List<string>(); if (!l.Contains(b)) l.Add(b); };
            foreach (var j in pageInfo.SetupData.Joins)
            {
                var from = pageInfo.SetupData.Entities.GetEntity(j.EntityFromName, false, false);
                var to = pageInfo.SetupData.Entities.GetEntity(j.EntityToName, false, false);
                if (from == null || to == null) continue;
                link(from.Id, to.Id);
                if (!directed) link(to.Id, from.Id);
            }
            return graph;
        }
    }

    /// <summary>A cell's conditional format: when the formula holds, the action (a font change: a css class) applies.</summary>
    public partial class CellConditional
    {
        public enum ActionType { FontChange = 0, SizeChange, BoldChange, ItalicChange, UnderlineChange, WrapTextChange, VerticalAlignChange, HorizontalAlignChange, ForegroundChange, BackgroundChange,
            ForeColor, BackColor, FontFamily, FontSize, Bold, Italic, Underline, HorizontalAlign, VerticalAlign, SuppressRow, SuppressSection, PageBreak }

        public CellConditional(PageInfo pageInfo, string formula, ActionType action, string value)
        {
            Formula = formula; Action = action; Value = value;
        }

        public string Formula { get; set; }
        public ActionType Action { get; set; }
        public string Value { get; set; }
    }
}
