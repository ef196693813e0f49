using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    /// <summary>One laid-out row of a run: its section and its cell values (with their formats).</summary>
    public partial class OutputRow
    {
        public string Section;
        public object[] Values;
        public string[] Formats;

        public string GetText(int i)
        {
            var v = i < Values.Length ? Values[i] : null;
            if (v == null || v is DBNull) return "";
            var f = Formats[i];
            if (f == null && Defaults != null) return Defaults.GetText(v);
            if (v is DateTime) return ((DateTime)v).ToString(f ?? "yyyy-MM-dd", CultureInfo.InvariantCulture);
            var formattable = v as IFormattable;
            return formattable != null && f != null ? formattable.ToString(f, Numbers(i)) : Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The laid-out report: the query rows run through the report's sections. Group headers and footers break
    /// on their group's field (groups nest in the order of the report's sorts); footers and the report footer
    /// hold totals over their rows.
    /// </summary>
    public partial class ReportOutput
    {
        public List<OutputRow> Rows { get; } = new List<OutputRow>();
        public int ColumnCount { get; private set; }
        public int DataRowCount { get; private set; }

        public static ReportOutput Render(Report report, List<string> fields, List<object[]> data)
        {
            var output = new ReportOutput { DataRowCount = data.Count };
            Func<string, int> index = f => fields.FindIndex(x => string.Equals(x, (f ?? "").Trim().TrimStart('[', '{').TrimEnd(']', '}'), StringComparison.OrdinalIgnoreCase));
            var formulas = new Dictionary<Cell, CellFormula>();
            var rows = report.Rows.Where(r => !r.SuppressFlag).ToList();
            output.ColumnCount = rows.Count == 0 ? 0 : rows.Max(r => r.Cells.Count);
            var groups = report.Sorts.Select(s => s.SortText).Where(g => rows.Any(r => string.Equals(r.GroupBreakName, g, StringComparison.OrdinalIgnoreCase))).ToList();

            Action<string, string, object[], IList<object[]>> emit = (section, group, row, scope) =>
            {
                foreach (var r in rows.Where(r => r.SectionType == section && (group == null || string.Equals(r.GroupBreakName, group, StringComparison.OrdinalIgnoreCase))))
                {
                    if (output.EmitCrossTabs(report, r, section, scope, index)) continue;
                    var outRow = new OutputRow { Source = r, Section = section, Values = new object[r.Cells.Count], Formats = r.Cells.Select(c => (string)c.Format).ToArray() };
                    for (int i = 0; i < r.Cells.Count; i++)
                    {
                        var cell = r.Cells[i];
                        var s = new FormulaScope { Row = row, Rows = scope, FieldIndex = index };
                        if (cell.Type == CellType.Text) outRow.Values[i] = cell.Text;
                        else if (cell.Type == CellType.Formula)
                        {
                            CellFormula formula;
                            if (!formulas.TryGetValue(cell, out formula)) formulas[cell] = formula = new CellFormula(cell.Text);
                            outRow.Values[i] = formula.Evaluate(s);
                        }
                        else if (cell.SumFlag && section != "Detail")
                            outRow.Values[i] = new CellFormula((cell.AggFunction ?? "Sum") + "([" + cell.Text + "])").Evaluate(s);
                        else outRow.Values[i] = row == null || index(cell.Text) < 0 ? null : row[index(cell.Text)];
                    }
                    SetLinks(outRow, r, row, index);
                    if (output.FormatRow(report, r, outRow, new FormulaScope { Row = row, Rows = scope, FieldIndex = index })) output.Rows.Add(outRow);
                }
            };

            var first = data.FirstOrDefault();
            emit("Report Header", null, first, data);
            emit("Page Header", null, first, data);
            var starts = new int[groups.Count];
            for (int n = 0; n <= data.Count; n++)
            {
                // the outermost group whose field changes at row n (all of them at the end)
                int level = groups.Count;
                if (n == data.Count) level = 0;
                else if (n > 0)
                    for (int g = 0; g < groups.Count; g++)
                        if (CellFormula.Compare(data[n][index(groups[g])], data[n - 1][index(groups[g])]) != 0) { level = g; break; }
                if (n > 0)
                    for (int g = groups.Count - 1; g >= level; g--)
                        emit("Group Footer", groups[g], data[n - 1], data.GetRange(starts[g], n - starts[g]));
                if (n == data.Count) break;
                for (int g = n == 0 ? 0 : level; g < groups.Count; g++)
                {
                    starts[g] = n;
                    int end = n + 1;
                    while (end < data.Count && Enumerable.Range(0, g + 1).All(k => CellFormula.Compare(data[end][index(groups[k])], data[n][index(groups[k])]) == 0)) end++;
                    emit("Group Header", groups[g], data[n], data.GetRange(n, end - n));
                }
                emit("Detail", null, data[n], data);
            }
            emit("Report Footer", null, data.LastOrDefault(), data);
            emit("Page Footer", null, data.LastOrDefault(), data);
            output.UseSettingsFormats(report);
            return output;
        }
    }
}
