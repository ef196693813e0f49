using System;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    // What the advanced designer saves of a row's look beside its values: its height, its section's shading
    // (the colours each repetition of the section takes in turn) and the cells' conditional formats.
    public partial class OutputRow
    {
        /// <summary>Height in pixels (0: as the content needs).</summary>
        public int Height;
        /// <summary>Background colour of the row (its section's shading), null when none.</summary>
        public string Shading;
        /// <summary>Css of each cell's conditional formats that hold, null when none holds.</summary>
        public string[] Styles;
        /// <summary>The repetition of the section the row is part of: its first row and the record.</summary>
        internal Tuple<Row, object[]> Repetition;
    }

    public partial class ReportOutput
    {
        readonly Dictionary<Row, Tuple<object[], int>> repeats = new Dictionary<Row, Tuple<object[], int>>();
        readonly Dictionary<string, CellFormula> conditions = new Dictionary<string, CellFormula>();
        Tuple<Row, object[]> suppressed;

        /// <summary>
        /// Sets the output row's height, shading and the conditional formats of its cells whose formulas hold
        /// (CellValue() is the cell's value); false when one of them suppresses the row (SuppressRow) or its
        /// section (SuppressSection).
        /// </summary>
        bool FormatRow(Report report, Row row, OutputRow outRow, FormulaScope scope)
        {
            outRow.Height = row.Height;
            // the section's first row holds its shading (data-shading on its label); detail rows without one take the report's pattern
            int at = report.Rows.IndexOf(row);
            while (at > 0 && report.Rows[at].ShadingColors.Count == 0 && report.Rows[at - 1].SectionType == row.SectionType && report.Rows[at - 1].GroupBreakName == row.GroupBreakName) at--;
            var first = report.Rows[Math.Max(0, at)];
            outRow.Repetition = Tuple.Create(first, scope.Row);
            if (outRow.Repetition.Equals(suppressed)) return false;
            var colours = first.ShadingColors.Count > 0 ? first.ShadingColors : row.SectionType == "Detail" ? report.ShadingPattern : null;
            for (int i = 0; i < row.Cells.Count; i++)
                foreach (var parts in row.Cells[i].ConditionalFormats)
                {
                    string formula = parts[0], value = parts[2];
                    CellFormula condition;
                    if (!conditions.TryGetValue(formula, out condition)) conditions[formula] = condition = new CellFormula(formula);
                    var held = condition.Evaluate(new FormulaScope { Row = scope.Row, Rows = scope.Rows, FieldIndex = scope.FieldIndex, CellValue = outRow.Values[i] });
                    if (!(held is bool ? (bool)held : held != null && !(held is DBNull) && CellFormula.Num(held) != 0)) continue;
                    CellConditional.ActionType action;
                    if (!Enum.TryParse(parts[1], true, out action)) continue;
                    outRow.PageBreak |= action == CellConditional.ActionType.PageBreak && IsOn(value);
                    if (action == CellConditional.ActionType.SuppressSection)
                    {
                        suppressed = outRow.Repetition;
                        Rows.RemoveAll(o => suppressed.Equals(o.Repetition));
                        Tuple<object[], int> taken;   // a colour its kept rows took goes to the next repetition
                        if (repeats.TryGetValue(first, out taken) && taken.Item1 == scope.Row) repeats[first] = Tuple.Create(new object[0], taken.Item2 - 1);
                    }
                    if (action == CellConditional.ActionType.SuppressRow || action == CellConditional.ActionType.SuppressSection) return false;
                    var css = Css(action, value);
                    if (css == null) continue;
                    if (outRow.Styles == null) outRow.Styles = new string[row.Cells.Count];
                    outRow.Styles[i] += css + ";";
                }
            if (colours != null && colours.Count > 0)
            {
                // a repetition of the section starts at each new record (the same record: the same repetition)
                Tuple<object[], int> seen;
                int n = !repeats.TryGetValue(first, out seen) ? 0 : seen.Item1 == scope.Row ? seen.Item2 : seen.Item2 + 1;
                repeats[first] = Tuple.Create(scope.Row, n);
                outRow.Shading = colours[n % colours.Count];
            }
            return true;
        }

        /// <summary>The css of a conditional format's action with its value (a colour, font, size in points, alignment, or a flag: on unless false/0).</summary>
        static string Css(CellConditional.ActionType action, string value)
        {
            bool on = !(value == "0" || string.Equals(value, "false", StringComparison.OrdinalIgnoreCase));
            switch (action)
            {
                case CellConditional.ActionType.ForeColor: case CellConditional.ActionType.ForegroundChange: return "color:" + value;
                case CellConditional.ActionType.BackColor: case CellConditional.ActionType.BackgroundChange: return "background-color:" + value;
                case CellConditional.ActionType.FontFamily: case CellConditional.ActionType.FontChange: return "font-family:" + value;
                case CellConditional.ActionType.FontSize: case CellConditional.ActionType.SizeChange: return "font-size:" + value + "pt";
                case CellConditional.ActionType.Bold: case CellConditional.ActionType.BoldChange: return "font-weight:" + (on ? "bold" : "normal");
                case CellConditional.ActionType.Italic: case CellConditional.ActionType.ItalicChange: return "font-style:" + (on ? "italic" : "normal");
                case CellConditional.ActionType.Underline: case CellConditional.ActionType.UnderlineChange: return "text-decoration:" + (on ? "underline" : "none");
                case CellConditional.ActionType.WrapTextChange: return "white-space:" + (on ? "normal" : "nowrap");
                case CellConditional.ActionType.HorizontalAlign: case CellConditional.ActionType.HorizontalAlignChange: return "text-align:" + value.ToLowerInvariant();
                case CellConditional.ActionType.VerticalAlign: case CellConditional.ActionType.VerticalAlignChange: return "vertical-align:" + value.ToLowerInvariant().Replace("center", "middle");
            }
            return null;
        }
    }
}
