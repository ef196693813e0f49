using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace WebReports.Api.Common
{
    // A parameter as the designers and the parameter prompts show it: its prompt, the value shown and the
    // value kept, and whether the report defines it.
    public partial class Parameter
    {
        public Parameter(int dataType, string value, string id) : this(id)
        {
            DataType = (DataType)dataType;
            Value = value;
        }

        /// <summary>Prompts for its value when a report runs: as set, else when it has a prompt text.</summary>
        [XmlIgnore] public bool Prompt { get { return prompt ?? !string.IsNullOrEmpty(PromptText); } set { prompt = value; } }
        bool? prompt;
        [XmlIgnore] public bool IsEnabled { get; set; } = true;
        [XmlIgnore] public int DisplayDataType { get; set; }
        [XmlIgnore] public string DisplayValue { get; set; }
        /// <summary>Its dropdown lists the rows of its statement or of the data object it names.</summary>
        [XmlIgnore] public bool HasDropdownData { get { return !string.IsNullOrEmpty(DropdownSqlStmt) || !string.IsNullOrEmpty(DropdownDbName); } }
        [XmlIgnore] public List<string> DependencyList { get; set; } = new List<string>();
        /// <summary>Defined by a report rather than the setup.</summary>
        [XmlIgnore] public bool IsReportLevelParameter { get; set; }

        /// <summary>The value written the same in every culture (numbers with '.', dates as yyyy-MM-dd).</summary>
        [XmlIgnore] public string CultureInvariantValue
        {
            get
            {
                double d;
                if ((DataType == DataType.Numeric || DataType == DataType.Float || DataType == DataType.Decimal || DataType == DataType.Double)
                    && double.TryParse(Value, NumberStyles.Any, CultureInfo.CurrentCulture, out d))
                    return d.ToString(CultureInfo.InvariantCulture);
                return Value;
            }
        }
    }

    public partial class ParameterCollection
    {
        /// <summary>Matches the name of a parameter named in text as @Name@ (the match is the name, the @s around it are not part of it).</summary>
        public static readonly Regex ParamRegex = new Regex(@"(?<=@)([^@\s]+)(?=@)");

        /// <summary>The value of the parameter with this id; null when there is none.</summary>
        public string GetValue(string id)
        {
            var p = GetParameter(id);
            return p == null ? null : p.Value;
        }
    }
}
