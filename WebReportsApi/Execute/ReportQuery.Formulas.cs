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
        /// <summary>The formula filters checked on each row (and-ed with the statement's filters).</summary>
        private readonly List<Func<object[], bool>> rowFilters = new List<Func<object[], bool>>();
        /// <summary>The run's sorts, when one of them is such a formula: the rows are sorted here, not by the statement.</summary>
        private List<Sort> rowSorts;
        /// <summary>Whether some rows the statement gives are left out here (its text alone does not tell the run's rows).</summary>
        public bool FiltersRows { get { return rowFilters.Count > 0; } }

        private FormulaScope Scope(object[] row)
        {
            return new FormulaScope { Row = row, FieldIndex = f => Fields.FindIndex(x => Eq(x, f)) };
        }

        /// <summary>Whether a row's value of the filter's formula meets the filter's operator and values.</summary>
        private Func<object[], bool> RowFilter(Filter f, ParameterCollection parameters)
        {
            var inv = CultureInfo.InvariantCulture;
            var vals = f.Values.Where(v => v != null && v != "")
                .Select(v => setup == null ? Resolve(v, parameters) : setup.GetFilterFunctionValue(Resolve(v, parameters))).ToList();
            var formula = f.Formula;
            return row =>
            {
                object value = formula.Evaluate(Scope(row));
                string text = Convert.ToString(value, inv) ?? "";
                Func<int, int> compare = i =>
                {
                    decimal d;
                    object v = value is DateTime ? DateTime.Parse(vals[i], inv) : decimal.TryParse(vals[i], NumberStyles.Float, inv, out d) ? d : (object)vals[i];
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
