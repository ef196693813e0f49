using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.ExpressView
{
    public partial class ExpressViewConverterOptions
    {
        /// <summary>Data formats are given invariantly (the designer's client formats the values itself).</summary>
        public bool UseInvariantDataFormats { get; set; }
        /// <summary>A dashboard's filters on the view, run with the report (ReportDynamicFilters).</summary>
        public List<ReportDynamicFilter> DynamicFilters { get; set; }
    }

    public static partial class ExpressViewConverter
    {
        /// <summary>Throws WrNoJoinPathFoundException when the setup's joins do not link all the report's data objects.</summary>
        static void CheckJoinPath(PageInfo pageInfo, Report report)
        {
            var ids = Execute.ReportQuery.GetReportFields(report).Select(Utilities.GetEntityName).Distinct()
                .Select(n => pageInfo.SetupData.Entities.GetEntity(n, false, false)).Where(e => e != null).Select(e => e.Id).Distinct().ToList();
            if (ids.Count < 2) return;
            var graph = ReportJoinCollection.GenerateEntityJoinGraph(pageInfo, null, false);
            var reached = new HashSet<string> { ids[0] };
            var queue = new Queue<string>(reached);
            while (queue.Count > 0)
            {
                List<string> next;
                if (graph.TryGetValue(queue.Dequeue(), out next))
                    foreach (var n in next.Where(reached.Add)) queue.Enqueue(n);
            }
            if (!ids.All(reached.Contains)) throw new WrNoJoinPathFoundException(string.Join(", ", ids.Where(i => !reached.Contains(i))));
        }
    }
}

namespace WebReports.Api.Common
{
    /// <summary>No chain of the setup's joins links a report's data objects (their ids in the message).</summary>
    public partial class WrNoJoinPathFoundException : System.Exception
    {
        public WrNoJoinPathFoundException(string entityIds) : base("No join path to " + entityIds) { }
    }
}

namespace WebReports.Api.Reports
{
    /// <summary>The setup's data objects (by id) and the data objects each one joins to, its edges being joins of type T.</summary>
    public partial class Graph<T> : Dictionary<string, List<string>> { }

    public partial class CellFormula
    {
        /// <summary>The variables a filter's formula can read: its fields (this engine's formulas read no cell variables).</summary>
        public const int FilterCellVariableCollections = 1;

        public static CellFormula CreateFormula(PageInfo pageInfo, string formulaText, int variableCollections)
        {
            return new CellFormula(formulaText);
        }
    }

    public static partial class FormulaDataTypeParser
    {
        /// <summary>The data type of the formula's value with its fields empty: 0 (none) for a formula with a syntax error.</summary>
        public static int GetExpectedReturnType(PageInfo pageInfo, CellFormula formula)
        {
            if (formula.HasSyntaxError) return 0;
            try
            {
                var value = formula.Evaluate(new FormulaScope { Row = new object[0], Rows = new List<object[]>(), FieldIndex = f => -1 });
                return value is decimal || value is double || value is int || value is long ? (int)DataType.Numeric : value is System.DateTime ? (int)DataType.Date : (int)DataType.String;
            }
            catch (System.Exception) { return (int)DataType.String; }
        }
    }
}

namespace WebReports.Api.Execute
{
    public static partial class ExecutionManager
    {
        /// <param name="isReExecution">The run repeats an earlier one of the session (ExecuteReportAsReExecute).</param>
        public static System.Guid ExecuteAsync(PageInfo pageInfo, IExecution execution, bool isReExecution)
        {
            return ExecuteAsync(pageInfo, execution);
        }
    }
}

namespace WebReports.Api.Theme
{
    /// <summary>An ExpressView's formatting kept as a theme (an ExpressView holding it, in Themes/ExpressView/).</summary>
    public partial class ExpressViewTheme : ReportTheme
    {
        public ExpressView.ExpressViewReportFormatting ReportFormat { get; set; }

        public static void Save(PageInfo pageInfo, ExpressView.ExpressViewReportFormatting format, string name)
        {
            Save(pageInfo, ReportThemeType.ExpressView, name, new ExpressView.ExpressView(pageInfo) { Name = name, Formatting = format });
        }
    }
}
