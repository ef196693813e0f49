using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    // Formula filters and sorts the source can't compute (Filter.CanTranslateFormulaToSql: only fields, numbers and
    // arithmetic go into the statement): the formula is evaluated on each row the statement gives, as a cell's is.
    public partial class ReportQuery
    {
        /// <summary>
        /// The formula filters checked on each row (and-ed with the statement's filters; or-ed: one test of the whole filter expression).
        /// </summary>
        private readonly List<Func<object[], bool>> rowFilters = new List<Func<object[], bool>>();
        /// <summary>The run's sorts, when one of them is such a formula: the rows are sorted here, not by the statement.</summary>
        private List<Sort> rowSorts;
        /// <summary>Whether some rows the statement gives are left out here (its text alone does not tell the run's rows).</summary>
        public bool FiltersRows { get { return rowFilters.Count > 0; } }

        private FormulaScope Scope(object[] row)
        {
            return new FormulaScope { Row = row, FieldIndex = f => Fields.FindIndex(x => Eq(x, f)) };
        }

        /// <summary>
        /// Whether a row's value of the filter's formula (or field) meets the filter's operator and values; one the statement holds
        /// meets none where a field of it has no value (SQL's null).
        /// </summary>
        private Func<object[], bool> RowFilter(Filter f, ParameterCollection parameters)
        {
            var inv = CultureInfo.InvariantCulture;
            var vals = f.Values.Where(v => v != null && v != "")
                .Select(v => setup == null ? Resolve(v, parameters) : setup.GetFilterFunctionValue(Resolve(v, parameters))).ToList();
            var formula = f.Formula ?? new CellFormula("[" + f.FilterText.Trim().TrimStart('[', '{').TrimEnd(']', '}') + "]");
            bool held = !f.IsFormula || f.CanTranslateFormulaToSql();
            return row =>
            {
                if (held && formula.Fields.Select(Scope(row).FieldIndex).Any(i => i >= 0 && row[i] is DBNull)) return false;
                object value = formula.Evaluate(Scope(row));
                string text = Convert.ToString(value, inv) ?? "";
                Func<int, int> compare = i =>
                {
                    decimal d;
                    object v = value is DateTime ? DateTime.Parse(vals[i], inv) : value is bool ? vals[i] == "1" || Eq(vals[i], "true")
                        : !(value is string) && decimal.TryParse(vals[i], NumberStyles.Float, inv, out d) ? d : vals[i];
                    return CellFormula.Compare(value, v);
                };
                switch (f.Operator)
                {
                    case wrFilterOperator.NotEqualTo: return compare(0) != 0;
                    case wrFilterOperator.GreaterThan: return compare(0) > 0;
                    case wrFilterOperator.GreaterThanOrEqualTo: return compare(0) >= 0;
                    case wrFilterOperator.LessThan: return compare(0) < 0;
                    case wrFilterOperator.LessThanOrEqualTo: return compare(0) <= 0;
                    case wrFilterOperator.Between: return compare(0) >= 0 && compare(1) <= 0;
                    case wrFilterOperator.NotBetween: return compare(0) < 0 || compare(1) > 0;
                    case wrFilterOperator.OneOf: return vals.Where((v, i) => compare(i) == 0).Any();
                    case wrFilterOperator.NotOneOf: return !vals.Where((v, i) => compare(i) == 0).Any();
                    case wrFilterOperator.StartsWith: return text.StartsWith(vals[0], StringComparison.Ordinal);
                    case wrFilterOperator.NotStartsWith: return !text.StartsWith(vals[0], StringComparison.Ordinal);
                    case wrFilterOperator.EndsWith: return text.EndsWith(vals[0], StringComparison.Ordinal);
                    case wrFilterOperator.NotEndsWith: return !text.EndsWith(vals[0], StringComparison.Ordinal);
                    case wrFilterOperator.Contains: return text.Contains(vals[0]);
                    case wrFilterOperator.NotContains: return !text.Contains(vals[0]);
                    default: return compare(0) == 0;
                }
            };
        }

        /// <summary>The rows are tested by the whole filter expression: shape has x for each filter's test, in order, | for or, brackets.</summary>
        private void FilterRowsBy(string shape, List<Func<object[], bool>> tests)
        {
            rowFilters.Clear();
            rowFilters.Add(row =>
            {
                int i = 0;
                int n = 0;
                return Meets(shape, tests, row, ref i, ref n);
            });
        }

        /// <summary>Whether a row meets the expression from shape[i] to the bracket closing it (and binds before or, as in SQL).</summary>
        private static bool Meets(string shape, List<Func<object[], bool>> tests, object[] row, ref int i, ref int n)
        {
            bool any = false;
            bool all = true;
            for (; i < shape.Length && shape[i] != ')'; i++)
            {
                if (shape[i] == '|')
                {
                    any |= all;
                    all = true;
                }
                else if (shape[i] == 'x')
                {
                    all &= tests[n++](row);
                }
                else
                {
                    i++;
                    all &= Meets(shape, tests, row, ref i, ref n);
                }
            }
            return any || all;
        }

        /// <summary>The rows in the order of the run's sorts (a field's value or a formula's), ties kept in their order.</summary>
        private IEnumerable<object[]> Sorted(List<object[]> rows)
        {
            var keys = rowSorts.Select(s => new { formula = new CellFormula(s.IsFormula ? s.SortText : "[" + s.SortText + "]"), sign = s.AscendingFlag ? 1 : -1 })
                .ToList();
            Comparison<object[]> compare = (a, b) => keys.Select(k => k.sign * CellFormula.Compare(k.formula.Evaluate(Scope(a)), k.formula.Evaluate(Scope(b))))
                .FirstOrDefault(c => c != 0);
            return rows.OrderBy(r => r, Comparer<object[]>.Create(compare));
        }
    }
}
