using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    // A crosstab's values in a run as the wizard saves it: the totals of every header (inner ones: subtotals of each
    // outer value), the row header placement, the headers' sort methods and the tabulations' saved formats.
    public partial class ReportOutput
    {
        /// <summary>A row or column of a crosstab: the values of its first Depth headers; all n of them for a value,
        /// fewer for the total of header (Depth + n - 1) % n (Depth 0: the last header's, the grand total).</summary>
        class CrossTabSlot { public object[] Key; public int Depth; }

        static bool TotalFirst(ReportCrossTabHeader h) { return h.TotalPlacement == ReportCrossTab.TotalPlacement.Before || h.TotalPlacement == ReportCrossTab.TotalPlacement.Top || h.TotalPlacement == ReportCrossTab.TotalPlacement.Left; }
        static bool HasTotal(ReportCrossTabHeader h) { return h.TotalPlacement != ReportCrossTab.TotalPlacement.None && h.TotalPlacement != ReportCrossTab.TotalPlacement.OMIT; }

        /// <summary>
        /// The crosstab's values from column pad on: a row per column header (header values over the tabulated columns),
        /// a row of labels, a row per row header value (with Hierarchical placement the row headers share one column and
        /// each outer value heads its inner ones on a row of its own) with each tabulation's aggregate, or share of its
        /// row/column, in each column, and the totals where each header places them.
        /// </summary>
        void EmitCrossTab(ReportCrossTab ct, int pad, string section, IList<object[]> scope, Func<string, int> index)
        {
            var tabs = ct.Tabulations;
            List<ReportCrossTabHeader> rh = ct.RowHeaders, ch = ct.ColumnHeaders;
            int n = rh.Count, nh = ct.RowPlacement == ReportCrossTab.RowHeaderPlacement.Hierarchical && n > 1 ? 1 : n;
            Func<Cell, object[], object> val = (c, r) => c == null ? null : c.Type == CellType.Formula ? new CellFormula(c.Text).Evaluate(new FormulaScope { Row = r, Rows = scope, FieldIndex = index })
                : c.Type == CellType.Data ? (index(c.Text) < 0 ? null : r[index(c.Text)]) : c.Text;
            Func<List<ReportCrossTabHeader>, object[], CrossTabSlot, bool> within = (hs, r, s) => s == null || Enumerable.Range(0, s.Depth).All(i => CellFormula.Compare(val(hs[i].SourceCell, r), s.Key[i]) == 0);
            Func<CrossTabSlot, CrossTabSlot, ReportCrossTabTabulation, object> cellValue = (rs, cs, t) =>
            {
                Func<CrossTabSlot, CrossTabSlot, object> of = (a, b) => Aggregate(t, scope.Where(r => within(rh, r, a) && within(ch, r, b)).Select(r => val(t.SourceCell, r)));
                var v = of(rs, cs);
                if (t.Value == ReportCrossTabTabulation.TabulationValue.Aggregate || v == null) return v;
                var whole = t.Value == ReportCrossTabTabulation.TabulationValue.TabulationPercentOfRow ? of(rs, null) : of(null, cs);
                return whole == null || Convert.ToDecimal(whole) == 0 ? null : Math.Round(Convert.ToDecimal(v) * 100 / Convert.ToDecimal(whole), 2);
            };
            Func<ReportCrossTabHeader, object> totalText = h => h.TotalCell == null ? "Total" : h.TotalCell.Text ?? "Total";
            Func<CrossTabSlot, List<ReportCrossTabHeader>, int, object> headerValue = (s, hs, i) => i < s.Depth ? s.Key[i] : i == s.Depth ? totalText(hs[(s.Depth + hs.Count - 1) % hs.Count]) : null;
            Func<CrossTabSlot, List<ReportCrossTabHeader>, int, string> headerFormat = (s, hs, i) => i < s.Depth ? (string)hs[i].SourceCell.Format : null;
            var lines = Slots(rh, scope.ToList(), val, tabs.FirstOrDefault());
            var cols = Slots(ch, scope.ToList(), val, tabs.FirstOrDefault());
            Action<IEnumerable<object>, IEnumerable<string>> add = (values, formats) =>
            {
                var v = Enumerable.Repeat<object>(null, pad).Concat(values).ToArray();
                Rows.Add(new OutputRow { Section = section, Values = v, Formats = Enumerable.Repeat<string>(null, pad).Concat(formats).ToArray() });
                ColumnCount = Math.Max(ColumnCount, v.Length);
            };
            Action<IEnumerable<CellStyle>> looks = l => Rows[Rows.Count - 1].Looks = Enumerable.Repeat<CellStyle>(null, pad).Concat(l).ToArray();
            Func<Cell, object> text = c => c == null ? null : c.Text;
            var blank = new string[nh + cols.Count * tabs.Count];
            for (int h = 0; h < ch.Count; h++)
                add(Enumerable.Range(0, nh).Select(i => i == nh - 1 ? text(ch[h].LabelCell) : null).Concat(cols.SelectMany(c => tabs.Select((t, i) => i > 0 ? null : headerValue(c, ch, h)))),
                    Enumerable.Repeat<string>(null, nh).Concat(cols.SelectMany(c => tabs.Select(t => headerFormat(c, ch, h)))));
            var labels = rh.Select(h => text(h.LabelCell)).ToList();
            if (nh < n) labels = new List<object> { string.Join(" / ", labels.Where(l => l != null)) };
            add(labels.Concat(cols.SelectMany(c => tabs.Select(t => text(t.LabelCell)))), blank);
            looks(labels.Select(l => (CellStyle)null).Concat(cols.SelectMany(c => tabs.Select(t => Look(t.GetLabelStyle(null))))));
            CrossTabSlot prev = null;
            foreach (var rs in lines)
            {
                // Hierarchical: each outer value the line starts heads it on a row of its own
                for (int k = 0; nh < n && k < Math.Min(rs.Depth, n - 1); k++)
                    if (prev == null || prev.Depth <= k || Enumerable.Range(0, k + 1).Any(i => CellFormula.Compare(prev.Key[i], rs.Key[i]) != 0))
                        add(new[] { rs.Key[k] }.Concat(new object[cols.Count * tabs.Count]), new[] { (string)rh[k].SourceCell.Format }.Concat(blank.Skip(1)));
                prev = rs;
                var heads = nh < n ? new[] { rs.Depth == n ? rs.Key[n - 1] : headerValue(rs, rh, rs.Depth) } : Enumerable.Range(0, n).Select(i => headerValue(rs, rh, i)).ToArray();
                var headFormats = nh < n ? new[] { rs.Depth == n ? (string)rh[n - 1].SourceCell.Format : null } : Enumerable.Range(0, n).Select(i => headerFormat(rs, rh, i));
                add(heads.Concat(cols.SelectMany(c => tabs.Select(t => cellValue(rs, c, t)))),
                    headFormats.Concat(cols.SelectMany(c => tabs.Select(t => TabFormat(t, rs.Depth < n ? rh[rs.Depth] : null, c.Depth < ch.Count ? ch[c.Depth] : null)))));
                // a total line's text takes the first tabulation's label look for that total
                var totalLook = rs.Depth < n && tabs.Count > 0 ? Look(tabs[0].GetLabelStyle(rh[rs.Depth])) : null;
                looks(heads.Select((h, i) => nh < n || i == rs.Depth ? totalLook : null)
                    .Concat(cols.SelectMany(c => tabs.Select(t => Look(TabStyle(t, rs.Depth < n ? rh[rs.Depth] : null, c.Depth < ch.Count ? ch[c.Depth] : null))))));
            }
        }

        /// <summary>The format of a tabulation's values: its saved style for the total they are part of (keyed, as the
        /// wizard keys it, by the header after the one whose total it is; null: the plain values), else its field's; shares 0.00.</summary>
        static string TabFormat(ReportCrossTabTabulation t, ReportCrossTabHeader row, ReportCrossTabHeader col)
        {
            if (t.Value != ReportCrossTabTabulation.TabulationValue.Aggregate) return "0.00";
            var style = TabStyle(t, row, col);
            string f = style == null ? null : (string)style.Format;
            return string.IsNullOrEmpty(f) ? (string)t.SourceCell.Format : f;
        }

        /// <summary>A tabulation's saved look for the total its values are part of, else its plain values' look.</summary>
        static Cell TabStyle(ReportCrossTabTabulation t, ReportCrossTabHeader row, ReportCrossTabHeader col) { return t.GetTabStyle(row, col) ?? t.GetTabStyle(null, null); }

        static CellStyle Look(Cell c) { return c == null ? null : c.Style; }

        /// <summary>
        /// The rows or columns the headers make: each value of the first header, sorted by its sort method, in turn split
        /// by the next header's values; an inner header's total (before or after) each value of the header, the last
        /// header's around all. TabularTotal sorts by the first tabulation's aggregate over the value's rows.
        /// </summary>
        static List<CrossTabSlot> Slots(List<ReportCrossTabHeader> hs, List<object[]> rows, Func<Cell, object[], object> val, ReportCrossTabTabulation first)
        {
            int n = hs.Count;
            var slots = new List<CrossTabSlot>();
            Action<List<object[]>, object[], int> walk = null;
            walk = (part, key, level) =>
            {
                if (level == n) { slots.Add(new CrossTabSlot { Key = key, Depth = n }); return; }
                var h = hs[level];
                var groups = new List<Tuple<object, List<object[]>>>();
                foreach (var r in part)
                {
                    var v = val(h.SourceCell, r);
                    var g = groups.FirstOrDefault(x => CellFormula.Compare(x.Item1, v) == 0);
                    if (g == null) groups.Add(g = Tuple.Create(v, new List<object[]>()));
                    g.Item2.Add(r);
                }
                Func<Tuple<object, List<object[]>>, object> by = g => g.Item1;
                Comparison<object> compare = CellFormula.Compare;
                if (h.SortMethod == ReportCrossTabHeader.CrossTabSortMethod.TabularTotal && first != null)
                    by = g => Aggregate(first, g.Item2.Select(r => val(first.SourceCell, r)));
                else if (h.SortMethod == ReportCrossTabHeader.CrossTabSortMethod.HeaderString)
                    compare = (a, b) => string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
                else if (h.SortMethod == ReportCrossTabHeader.CrossTabSortMethod.HeaderNumber)
                    compare = (a, b) => { decimal x, y; decimal.TryParse(Convert.ToString(a, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out x); decimal.TryParse(Convert.ToString(b, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out y); return x.CompareTo(y); };
                int sign = h.SortDirection == wrSortDirection.Descending ? -1 : 1;
                bool sub = level < n - 1 && HasTotal(h);
                foreach (var g in groups.OrderBy(by, Comparer<object>.Create((a, b) => sign * compare(a, b))))
                {
                    var k = key.Concat(new[] { g.Item1 }).ToArray();
                    if (sub && TotalFirst(h)) slots.Add(new CrossTabSlot { Key = k, Depth = level + 1 });
                    walk(g.Item2, k, level + 1);
                    if (sub && !TotalFirst(h)) slots.Add(new CrossTabSlot { Key = k, Depth = level + 1 });
                }
            };
            walk(rows, new object[0], 0);
            if (n > 0 && HasTotal(hs[n - 1])) slots.Insert(TotalFirst(hs[n - 1]) ? 0 : slots.Count, new CrossTabSlot { Key = new object[0], Depth = 0 });
            return slots;
        }
    }
}
