using System.Linq;

namespace WebReports.Api.Common
{
    public partial class SetupData
    {
        static readonly string[][] builtInDateFunctions =
        {
            new[] { "Today", "return DateTime.Today;" },
            new[] { "Yesterday", "return DateTime.Today.AddDays(-1);" },
            new[] { "Tomorrow", "return DateTime.Today.AddDays(1);" },
            new[] { "StartOfMonth", "return new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);" },
            new[] { "EndOfMonth", "return new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1).AddDays(-1);" },
            new[] { "StartOfYear", "return new DateTime(DateTime.Today.Year, 1, 1);" },
            new[] { "EndOfYear", "return new DateTime(DateTime.Today.Year, 12, 31);" }
        };

        /// <summary>Puts the built-in date filter functions back (replacing changed ones of the same name).</summary>
        public void EstablishBuiltInDateFunctions()
        {
            foreach (string[] f in builtInDateFunctions)
            {
                Functions.RemoveAll(u => u.Name == f[0] && u.AvailableIn == UdfFunctionAvailableType.Filters);
                Functions.Add(new UdfFunction { Name = f[0], Language = "CSharp", ProgramCode = f[1], AvailableIn = UdfFunctionAvailableType.Filters, FilterReturnType = "Date" });
            }
            General.AreDateFunctionsLoaded = true;
        }

        /// <summary>
        /// A filter value written as a filter function (=Today(), as the filter value editor offers them): the function's value
        /// (a date as yyyy-MM-dd HH:mm:ss, numbers invariant); any other value as it is.
        /// </summary>
        public string GetFilterFunctionValue(string value)
        {
            var function = value != null && value.StartsWith("=") && value.EndsWith("()") ? Functions.GetItem(value.Substring(1, value.Length - 3)) : null;
            if (function == null || function.AvailableIn != UdfFunctionAvailableType.Filters) return value;
            object result = function.EvaluateFunction(function.FilterReturnType);
            var invariant = System.Globalization.CultureInfo.InvariantCulture;
            return result is System.DateTime ? ((System.DateTime)result).ToString("yyyy-MM-dd HH:mm:ss", invariant) : System.Convert.ToString(result, invariant);
        }

        /// <summary>
        /// The engine's formula functions are part of its formula evaluator (CellFormula), not custom code in the
        /// setup, so restoring them leaves the custom functions as they are and marks them loaded.
        /// </summary>
        public void EstablishBuiltInFormulaFunctions()
        {
            General.AreFormulaFunctionsLoaded = true;
        }
    }
}
