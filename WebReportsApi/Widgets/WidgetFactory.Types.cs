using System;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Reports;

namespace WebReports.Api.Widgets
{
    /// <summary>The widget kinds by name (each has its client script, Widgets/{name}) and the type that stands for it.</summary>
    public partial class WidgetFactory
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>
        {
            { "FusionChart", typeof(FusionChart) }, { "Gauge", typeof(GaugeWidget) }, { "Map", typeof(MapWidget) }
        };

        public static IEnumerable<string> WidgetNames { get { return types.Keys; } }

        public static WidgetFactory GetInstance(string name) { return new WidgetFactory { WidgetType = types.ContainsKey(name) ? types[name] : builtInTypes[name] }; }

        public Type WidgetType { get; private set; }
    }
}

namespace WebReports.Api.Reports
{
    public partial class ReportObject
    {
        /// <summary>The types of the widgets the report shows (an advanced report's widgets; none for others).</summary>
        public HashSet<Type> ContainsWidgetTypes()
        {
            var report = this as Report;
            return report == null ? new HashSet<Type>() : new HashSet<Type>(report.Widgets.Select(w => w.GetType()));
        }
    }

    public partial class ReportObjectFactory
    {
        /// <summary>The report the API made the session's active one; throws when there is none.</summary>
        public ReportObject LoadFromApi(string reportName, bool validate) { return LoadFromApi(false, true); }
    }

    /// <summary>A top-N setting of a report: when used, the run keeps only the first rows by its sort.</summary>
    public partial class TopNItem
    {
        public bool UseTopNItem { get; set; }
    }

    public partial class Report
    {
        public List<TopNItem> TopNItems { get; set; } = new List<TopNItem>();
    }

    public partial class ReportCellCollection
    {
        public Report Report { get { return report; } }
    }

    public partial class ReportDynamicFilterCollection
    {
        public ReportDynamicFilter GetById(string id) { return Find(f => f.Id == id); }
    }

    public partial class EntityCollection
    {
        public void Add(Entity entity, bool skipIfPresent)
        {
            if (entity != null && (!skipIfPresent || !Contains(entity))) Add(entity);
        }
    }

    public partial class Cell
    {
        /// <summary>True when the cell links to another report (drill-down).</summary>
        public bool IsLinkedReport { get { return !string.IsNullOrEmpty(LinkedReportData.LinkedReportName); } }
    }

    public partial class CellConditional
    {
        /// <summary>A cell's conditionals are kept as text (Cell.Conditionals): formula~action~value.</summary>
        public static implicit operator string(CellConditional c) { return c.Formula + "~" + c.Action + "~" + c.Value; }
    }
}

namespace WebReports.Api.Common
{
    public partial class ParameterCollection
    {
        /// <summary>True when a parameter asks the user for its value at run time.</summary>
        public bool Prompt { get { return this.Any(p => p.Prompt && !p.IsHidden); } }
    }

    public static partial class Utilities
    {
        /// <summary>The spreadsheet label of a 0-based column index: A, B, ..., Z, AA, AB, ...</summary>
        public static string GetExcelLabel(int index)
        {
            var label = "";
            for (index++; index > 0; index = (index - 1) / 26) label = (char)('A' + (index - 1) % 26) + label;
            return label;
        }
    }
}

namespace WebReports.Api.ReportBuild
{
    public partial class ExpressReportBuilder
    {
        /// <summary>A builder over the report the cells, rows and columns belong to.</summary>
        public ExpressReportBuilder(Common.PageInfo pageInfo, ReportCellCollection cells, RowCollection rows, ColumnCollection columns) : this(pageInfo, cells.Report) { }
    }
}
