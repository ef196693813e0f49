using System;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    // What the filters dialog's group and top-N tabs save, applied to a run's rows before they are laid out.
    public partial class ReportOutput
    {
        /// <summary>
        /// The rows the group filters and the used top-N setting keep, in the report's order. A group filter keeps, in
        /// each group of its GroupName (a sort field, a data object: its sorted fields, or the entire data set), the
        /// rows whose Name field holds the group's minimum or maximum; without IgnoreOtherGroups the groups outside
        /// it split the rows too. The top-N keeps the first (top: largest) or last Number rows by its cell's value,
        /// or whole groups when the cell sits in a group's header or footer, in each group of ForEachGroup; Direction
        /// orders what it keeps.
        /// </summary>
        public static List<object[]> ApplyFilters(Report report, List<string> fields, List<object[]> data)
        {
            Func<string, int> index = f => fields.FindIndex(x => string.Equals(x, (f ?? "").Trim().TrimStart('[', '{').TrimEnd(']', '}'), StringComparison.OrdinalIgnoreCase));
            var sorts = report.Sorts.Select(s => s.SortText).ToList();
            foreach (var g in report.GroupFilters)
            {
                int col = index(g.Name);
                if (col < 0) continue;
                var key = GroupFields(sorts, g.GroupName == GroupFilter.ForEntireDataSet ? null : g.GroupName, !g.IgnoreOtherGroups);
                var max = string.Equals(g.OperatorText, "max", StringComparison.OrdinalIgnoreCase);
                var keep = new HashSet<object[]>();
                foreach (var part in Split(data, key, index))
                {
                    var best = part.Select(r => r[col]).Aggregate((a, b) => (CellFormula.Compare(b, a) > 0) == max ? b : a);
                    keep.UnionWith(part.Where(r => CellFormula.Compare(r[col], best) == 0));
                }
                data = data.Where(keep.Contains).ToList();
            }

            var topN = report.TopNItems.FirstOrDefault(t => t.UseTopNItem);
            int cellId;
            if (topN == null || topN.Number < 0 || !int.TryParse(topN.CellId, out cellId)) return data;
            var cell = report.Cells.GetCellById(cellId);
            var row = cell == null ? null : report.Rows.FirstOrDefault(r => r.Cells.Contains(cell));
            if (row == null) return data;
            // the units ranked: single rows, or the groups of the section's group field
            var unitKey = row.IsGroup ? GroupFields(sorts, row.GroupBreakName, true) : null;
            Func<List<object[]>, object> value = rows =>
            {
                var s = new FormulaScope { Row = rows[0], Rows = rows, FieldIndex = index };
                if (cell.Type == CellType.Formula) return new CellFormula(cell.Text).Evaluate(s);
                if (cell.SumFlag && row.IsGroup) return new CellFormula((cell.AggFunction ?? "Sum") + "([" + cell.Text + "])").Evaluate(s);
                return index(cell.Text) < 0 ? null : rows[0][index(cell.Text)];
            };
            var result = new List<object[]>();
            foreach (var part in Split(data, topN.ForEachGroup, index))
            {
                var units = unitKey == null ? part.Select(r => new List<object[]> { r }).ToList() : Split(part, unitKey, index);
                var ranked = units.Select((u, i) => new { u, i, v = value(u) }).ToList();
                ranked.Sort((a, b) => { int c = CellFormula.Compare(a.v, b.v) * (topN.Action == "bottom" ? 1 : -1); return c != 0 ? c : a.i - b.i; });
                var kept = ranked.Take(topN.Number).ToList();
                if (topN.Direction == "asc") kept.Sort((a, b) => CellFormula.Compare(a.v, b.v));
                else if (topN.Direction == "desc") kept.Sort((a, b) => CellFormula.Compare(b.v, a.v));
                else kept = kept.OrderBy(k => k.i).ToList();
                result.AddRange(kept.SelectMany(k => k.u));
            }
            return result;
        }

        /// <summary>The fields that make a group: a field, or a data object's sorted fields; with outer, the sorts before them too.</summary>
        static List<string> GroupFields(List<string> sorts, string group, bool outer)
        {
            if (string.IsNullOrEmpty(group)) return new List<string>();
            var own = group.Contains('.') ? new List<string> { group } : sorts.Where(s => s.StartsWith(group + ".", StringComparison.OrdinalIgnoreCase)).ToList();
            if (!outer || own.Count == 0) return own;
            int last = own.Max(f => sorts.FindIndex(s => string.Equals(s, f, StringComparison.OrdinalIgnoreCase)));
            return sorts.Take(last + 1).Union(own, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>The rows split by the values of the fields, each part in the order of its first row.</summary>
        static List<List<object[]>> Split(List<object[]> data, List<string> key, Func<string, int> index)
        {
            var cols = key.Select(index).Where(i => i >= 0).ToList();
            var parts = new List<List<object[]>>();
            foreach (var r in data)
            {
                var part = parts.FirstOrDefault(p => cols.All(c => CellFormula.Compare(p[0][c], r[c]) == 0));
                if (part == null) parts.Add(part = new List<object[]>());
                part.Add(r);
            }
            return parts;
        }

        /// <summary>
        /// A row that holds crosstab cells gives way to its crosstab's values over the section's rows (the row holding the
        /// crosstab's top left cell writes them, its other rows nothing; see EmitCrossTab).
        /// </summary>
        bool EmitCrossTabs(Report report, Row row, string section, IList<object[]> scope, Func<string, int> index)
        {
            if (!row.Cells.Any(c => c.CrossTabFlag)) return false;
            foreach (var anchor in row.Cells.Where(c => c.CrossTabFlag && c.CrossTabId >= 0))
            {
                var ct = report.CrossTabs.GetItem(anchor.CrossTabId);
                if (ct == null) continue;
                EmitCrossTab(ct, row.Cells.IndexOf(anchor), section, scope, index);
            }
            return true;
        }

        /// <summary>The tabulation's aggregate (Sum when none is named) of the values; null over no values.</summary>
        static object Aggregate(ReportCrossTabTabulation t, IEnumerable<object> values)
        {
            var list = values.Where(v => v != null && !(v is DBNull)).ToList();
            switch (t.Method)
            {
                case ReportCrossTabTabulation.TabulationMethod.Count: return list.Count;
                case ReportCrossTabTabulation.TabulationMethod.Min: return list.Count == 0 ? null : list.Aggregate((a, b) => CellFormula.Compare(b, a) < 0 ? b : a);
                case ReportCrossTabTabulation.TabulationMethod.Max: return list.Count == 0 ? null : list.Aggregate((a, b) => CellFormula.Compare(b, a) > 0 ? b : a);
                case ReportCrossTabTabulation.TabulationMethod.Average: return list.Count == 0 ? null : list.Sum(v => Convert.ToDecimal(v)) / list.Count;
                default: return list.Count == 0 ? null : list.Sum(v => Convert.ToDecimal(v));
            }
        }
    }
}
