using System.Collections.Generic;
using System.Linq;

namespace WebReports.Api.Reports
{
    /// <summary>An argument of a formula function, as the formula editor lists it.</summary>
    public partial class FormulaFunctionArgumentInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Required { get; set; } = true;
    }

    /// <summary>A function a formula can call: its category, arguments and help text.</summary>
    public partial class FormulaFunctionInfo
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public List<FormulaFunctionArgumentInfo> Arguments { get; set; } = new List<FormulaFunctionArgumentInfo>();
        public string Summary { get; set; }
        public string Example { get; set; }
        public string ExampleExplanation { get; set; }
        public bool VariableArguments { get; set; }
        public bool IsCustomAggregate { get; set; }
    }

    /// <summary>A parameter a formula can read.</summary>
    public partial class FormulaParameterInfo
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool Prompting { get; set; }
        public string DisplayValue { get; set; }
    }

    /// <summary>What the formula editor's client gets: the functions and the parameters.</summary>
    public partial class FormulaFunctionAndParameterInfos
    {
        public List<FormulaFunctionInfo> FormulaInfos { get; set; }
        public List<FormulaParameterInfo> ParameterInfos { get; set; }
    }

    /// <summary>The categories and functions the formula editor's client leaves out.</summary>
    public partial class FormulaFunctionExclusionInfo
    {
        public List<string> CategoriesToExclude { get; set; } = new List<string>();
        public List<string> FunctionsToExclude { get; set; } = new List<string>();
    }

    public partial class CellFormula
    {
        /// <summary>The functions CellFormula evaluates, by category (name, category, argument count; -1: any number).</summary>
        static readonly string[][] BuiltIns =
        {
            new[] { "AVG", "Aggregate", "1" }, new[] { "COUNT", "Aggregate", "1" }, new[] { "DISTINCTCOUNT", "Aggregate", "1" },
            new[] { "MAX", "Aggregate", "1" }, new[] { "MIN", "Aggregate", "1" }, new[] { "SUM", "Aggregate", "1" },
            new[] { "IF", "Logical", "3" },
            new[] { "ABS", "Math", "1" }, new[] { "ROUND", "Math", "2" },
            new[] { "CONCAT", "Text", "-1" }, new[] { "LEN", "Text", "1" }, new[] { "LOWER", "Text", "1" }, new[] { "UPPER", "Text", "1" },
        };

        /// <summary>A new list of the built-in functions, grouped by category.</summary>
        public static List<FormulaFunctionInfo> GetBuiltInFunctionInfos()
        {
            return BuiltIns.Select(f => new FormulaFunctionInfo
            {
                Name = f[0], Category = f[1], VariableArguments = f[2] == "-1",
                Arguments = Enumerable.Range(0, System.Math.Max(1, int.Parse(f[2]))).Select(i => new FormulaFunctionArgumentInfo()).ToList()
            }).ToList();
        }
    }
}

namespace WebReports.Api.Common
{
    public partial class PageInfo
    {
        private List<Reports.FormulaFunctionInfo> formulaFunctionInfos;

        /// <summary>The built-in formula functions (the formula editor fills in their text in the session's language).</summary>
        public List<Reports.FormulaFunctionInfo> FormulaFunctionInfos
        {
            get { return formulaFunctionInfos ?? (formulaFunctionInfos = Reports.CellFormula.GetBuiltInFunctionInfos()); }
        }
    }

    public partial class UdfFunctionArgumentInfo
    {
        public bool Required { get { return !Optional; } }
    }

    public partial class UdfFunction
    {
        public string Example { get; set; }
        public string ExampleExplanation { get; set; }
    }

    public partial class UdfFunctionCollection
    {
        /// <summary>Orders custom functions by category (none: "Other"), then by name.</summary>
        public class UdfFunctionCategoryComparer : IComparer<UdfFunction>
        {
            public int Compare(UdfFunction x, UdfFunction y)
            {
                int c = string.Compare(string.IsNullOrEmpty(x.Category) ? "Other" : x.Category, string.IsNullOrEmpty(y.Category) ? "Other" : y.Category, System.StringComparison.OrdinalIgnoreCase);
                return c != 0 ? c : string.Compare(x.Name, y.Name, System.StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
