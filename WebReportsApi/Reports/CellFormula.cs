using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WebReports.Api.Reports
{
    /// <summary>The rows a formula sees: the current row, and the rows of the current group for aggregates.</summary>
    public partial class FormulaScope
    {
        public object[] Row;
        public IList<object[]> Rows;
        public Func<string, int> FieldIndex;
    }

    /// <summary>
    /// A cell formula, evaluated by the engine itself: numbers, "text", fields as [Entity.Column] or
    /// {Entity.Column}, + - * / (arithmetic), &amp; (join text), = &lt;&gt; &lt; &gt; &lt;= &gt;= (compare), and the functions
    /// SUM COUNT DISTINCTCOUNT AVG MIN MAX (over the group's rows), IF ROUND ABS UPPER LOWER LEN CONCAT, CELLVALUE (a conditional format's cell).
    /// </summary>
    public partial class CellFormula
    {
        private readonly string text;
        private int pos;
        private Func<FormulaScope, object> root;

        public CellFormula(string formulaText)
        {
            text = (formulaText ?? "").Trim();
            if (text.StartsWith("=")) text = text.Substring(1);
            try
            {
                root = ParseCompare();
                SkipWs();
                if (pos < text.Length) throw Error("unexpected '" + text[pos] + "'");
            }
            catch (FormatException e)
            {
                SyntaxError = e.Message;
            }
        }

        /// <summary>Fields the formula reads, as Entity.Column.</summary>
        public List<string> Fields { get; } = new List<string>();
        public string SyntaxError { get; private set; }
        public bool HasSyntaxError { get { return SyntaxError != null; } }

        public object Evaluate(FormulaScope scope)
        {
            if (HasSyntaxError) throw new Exception("Syntax Error: " + SyntaxError);
            return root(scope);
        }

        private FormatException Error(string msg) { return new FormatException(msg + " at " + pos + " in formula " + text); }

        private void SkipWs() { while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++; }

        private bool Take(string op)
        {
            SkipWs();
            if (string.CompareOrdinal(text, pos, op, 0, op.Length) != 0) return false;
            pos += op.Length;
            return true;
        }

        private Func<FormulaScope, object> ParseCompare()
        {
            var left = ParseConcat();
            foreach (var op in new[] { "<>", "<=", ">=", "=", "<", ">" })
                if (Take(op))
                {
                    var l = left; var r = ParseConcat();
                    return s => { var c = Compare(l(s), r(s)); return op == "=" ? c == 0 : op == "<>" ? c != 0 : op == "<" ? c < 0 : op == ">" ? c > 0 : op == "<=" ? c <= 0 : c >= 0; };
                }
            return left;
        }

        private Func<FormulaScope, object> ParseConcat()
        {
            var left = ParseAdd();
            while (Take("&")) { var l = left; var r = ParseAdd(); left = s => Str(l(s)) + Str(r(s)); }
            return left;
        }

        private Func<FormulaScope, object> ParseAdd()
        {
            var left = ParseMul();
            while (true)
            {
                var l = left;
                if (Take("+")) { var r = ParseMul(); left = s => Num(l(s)) + Num(r(s)); }
                else if (Take("-")) { var r = ParseMul(); left = s => Num(l(s)) - Num(r(s)); }
                else return left;
            }
        }

        private Func<FormulaScope, object> ParseMul()
        {
            var left = ParseUnary();
            while (true)
            {
                var l = left;
                if (Take("*")) { var r = ParseUnary(); left = s => Num(l(s)) * Num(r(s)); }
                else if (Take("/")) { var r = ParseUnary(); left = s => { var d = Num(r(s)); return d == 0 ? null : Num(l(s)) / d; }; }
                else return left;
            }
        }

        private Func<FormulaScope, object> ParseUnary()
        {
            if (Take("-")) { var v = ParseUnary(); return s => -Num(v(s)); }
            return ParsePrimary();
        }

        private Func<FormulaScope, object> ParsePrimary()
        {
            SkipWs();
            if (pos >= text.Length) throw Error("value expected");
            char c = text[pos];
            if (Take("(")) { var e = ParseCompare(); if (!Take(")")) throw Error("')' expected"); return e; }
            if (c == '"' || c == '\'')
            {
                int end = text.IndexOf(c, pos + 1);
                if (end < 0) throw Error("unclosed text");
                var str = text.Substring(pos + 1, end - pos - 1);
                pos = end + 1;
                return s => str;
            }
            if (c == '[' || c == '{')
            {
                int end = text.IndexOf(c == '[' ? ']' : '}', pos);
                if (end < 0) throw Error("unclosed field");
                var field = text.Substring(pos + 1, end - pos - 1).Trim();
                pos = end + 1;
                if (!Fields.Contains(field)) Fields.Add(field);
                return s => { var i = s.FieldIndex(field); return s.Row == null || i < 0 ? null : s.Row[i]; };
            }
            if (char.IsDigit(c) || c == '.')
            {
                int start = pos;
                while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.')) pos++;
                var num = decimal.Parse(text.Substring(start, pos - start), CultureInfo.InvariantCulture);
                return s => num;
            }
            if (char.IsLetter(c))
            {
                int start = pos;
                while (pos < text.Length && char.IsLetterOrDigit(text[pos])) pos++;
                var name = text.Substring(start, pos - start).ToUpperInvariant();
                var args = new List<Func<FormulaScope, object>>();
                if (!Take("(")) throw Error("'(' expected after " + name);
                if (!Take(")"))
                {
                    do args.Add(ParseCompare()); while (Take(","));
                    if (!Take(")")) throw Error("')' expected");
                }
                return Function(name, args);
            }
            throw Error("unexpected '" + c + "'");
        }

        private Func<FormulaScope, object> Function(string name, List<Func<FormulaScope, object>> a)
        {
            Func<FormulaScope, IEnumerable<object>> over = s => (s.Rows ?? new object[0][]).Select(r => a[0](new FormulaScope { Row = r, Rows = s.Rows, FieldIndex = s.FieldIndex })).Where(v => v != null && !(v is DBNull));
            if (name != "CELLVALUE" && !BuiltIns.Any(f => f[0] == name))
            {
                return CustomFunction(name, a);
            }
            int n = name == "IF" ? 3 : name == "ROUND" ? 2 : name == "CONCAT" ? a.Count : name == "CELLVALUE" ? 0 : 1;
            if (a.Count != n || n == 0 && name != "CELLVALUE") throw Error(name + " takes " + n + " argument(s)");
            switch (name)
            {
                case "SUM": return s => over(s).Sum(v => Num(v));
                case "COUNT": return s => (decimal)over(s).Count();
                case "DISTINCTCOUNT": return s => (decimal)over(s).Distinct().Count();
                case "AVG": return s => { var v = over(s).ToList(); return v.Count == 0 ? null : v.Average(x => Num(x)); };
                case "MIN": return s => over(s).OrderBy(v => v, Comparer<object>.Create(Compare)).FirstOrDefault();
                case "MAX": return s => over(s).OrderByDescending(v => v, Comparer<object>.Create(Compare)).FirstOrDefault();
                case "IF": return s => Bool(a[0](s)) ? a[1](s) : a[2](s);
                case "ROUND": return s => Math.Round(Num(a[0](s)), (int)Num(a[1](s)), MidpointRounding.AwayFromZero);
                case "ABS": return s => Math.Abs(Num(a[0](s)));
                case "UPPER": return s => Str(a[0](s)).ToUpperInvariant();
                case "LOWER": return s => Str(a[0](s)).ToLowerInvariant();
                case "LEN": return s => (decimal)Str(a[0](s)).Length;
                case "CONCAT": return s => string.Concat(a.Select(f => Str(f(s))));
                case "CELLVALUE": return s => s.CellValue;
            }
            throw Error("unknown function " + name);
        }

        /// <summary>
        /// A custom function of the setup (of the thread's page info: the request's or the run's) that formulas may use (the
        /// formula editor lists them), called with its arguments' values and its return type.
        /// </summary>
        private Func<FormulaScope, object> CustomFunction(string name, List<Func<FormulaScope, object>> a)
        {
            var setup = Common.PageInfo.Active == null ? null : Common.PageInfo.Active.SetupData;
            var function = setup == null ? null : setup.Functions.Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)
                && f.AvailableIn == Common.UdfFunctionAvailableType.Formulas);
            if (function == null)
            {
                throw Error("unknown function " + name);
            }
            int required = function.ArgumentsList.Count(x => x.Required);
            if (a.Count < required || a.Count > function.ArgumentsList.Count && !function.VariableArguments)
            {
                throw Error(name + " takes " + required + " to " + function.ArgumentsList.Count + " argument(s)");
            }
            return s => function.EvaluateFunction(function.FilterReturnType, a.Select(f => f(s)).ToArray());
        }

        internal static decimal Num(object v)
        {
            if (v == null || v is DBNull) return 0;
            if (v is bool) return (bool)v ? 1 : 0;
            decimal d;
            return decimal.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        private static string Str(object v) { return v == null || v is DBNull ? "" : Convert.ToString(v, CultureInfo.InvariantCulture); }

        private static bool Bool(object v) { return v is bool ? (bool)v : Num(v) != 0; }

        internal static int Compare(object x, object y)
        {
            if (IsNumber(x) && IsNumber(y)) return Num(x).CompareTo(Num(y));
            if (x is DateTime && y is DateTime) return ((DateTime)x).CompareTo((DateTime)y);
            return string.Compare(Str(x), Str(y), StringComparison.Ordinal);
        }

        private static bool IsNumber(object v)
        {
            return v is decimal || v is double || v is float || v is int || v is long || v is short || v is byte || v is bool;
        }
    }
}
