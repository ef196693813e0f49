using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WebReports.Api.Common;

namespace WebReports.Api.Composite.Dashboard
{
    public partial class DashboardParameterModel
    {
        public bool Interactive { get; set; }
        /// <summary>"Dashboard" (one value for all tiles) or "Report" (a tile's own).</summary>
        public string ParameterLevel { get; set; }
        /// <summary>Ids of the report tiles the parameter applies to.</summary>
        public List<int> ReportTiles { get; set; } = new List<int>();
    }

    public partial class DashboardTileFormat
    {
        public DashboardTileFormat() { }

        /// <summary>A new tile's format: the canvas's default tile look, with the title.</summary>
        public DashboardTileFormat(DashboardCanvasFormat canvas, string title)
        {
            Title = title ?? "";
            HasBackground = canvas.DefaultTileHasBackground;
            BackgroundColor = canvas.DefaultTileBackgroundColor;
            BackgroundOpacity = canvas.DefaultTileBackgroundOpacity;
            TitleBackgroundColor = canvas.DefaultTileTitleBackgroundColor;
            TitleBackgroundOpacity = canvas.DefaultTileTitleBackgroundOpacity;
            Borders = TileBorderFormat.CloneFromObject(canvas.DefaultTileBorders);
            HasShadow = canvas.DefaultTileHasShadows;
        }
    }
}

namespace WebReports.Api.Common
{
    public partial class ParameterCollection
    {
        /// <summary>Ids of the setup's parameters the text names as @Id@, each once.</summary>
        public List<string> GetEmbeddedParameterIds(string text)
        {
            return ParamRegex.Matches(text ?? "").Cast<Match>().Select(m => m.Groups[1].Value).Distinct()
                .Where(id => GetParameter(id) != null).ToList();
        }
    }
}

namespace WebReports.Api.Composite
{
    public partial class FilterValue
    {
        /// <summary>The values as their stored text.</summary>
        [Newtonsoft.Json.JsonIgnore] public List<string> ValuesAsStrings { get { return Values.Select(v => v.Value).ToList(); } }
    }
}

namespace WebReports.Api.Common
{
    public partial class ParameterCollection
    {
        /// <summary>A dashboard tile's own parameter values, set while its filters' texts are worked out.</summary>
        public ParameterCollection ExtraLookup { get; set; }

        public void Add(string name, string value, string displayValue)
        {
            Add(name, value);
            GetParameter(name).DisplayValue = displayValue;
        }
    }
}

namespace WebReports.Api.Reports
{
    public static partial class FormulaDataTypeParser
    {
        /// <summary>The data type a formula's value has: a number when it evaluates to one with no data, else text.</summary>
        public static int GetExpectedReturnType(PageInfo pageInfo, string formulaText)
        {
            var formula = new CellFormula((formulaText ?? "").TrimStart('='));
            if (formula.HasSyntaxError || formula.Fields.Count > 0) return (int)DataType.String;
            try
            {
                var value = formula.Evaluate(new FormulaScope { Row = new object[0], Rows = new List<object[]>(), FieldIndex = f => -1 });
                return value is decimal || value is double || value is int || value is long ? (int)DataType.Numeric : value is System.DateTime ? (int)DataType.Date : (int)DataType.String;
            }
            catch (System.Exception) { return (int)DataType.String; }
        }
    }
}
