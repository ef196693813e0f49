using System.Linq;
using System.Text.RegularExpressions;
using WebReports.Api.Reports;

namespace WebReports.Api.Common
{
    // Field texts between the stored form (data object ids) and the form users see (data object names).
    public static partial class Utilities
    {
        /// <summary>"Id.Column" (a field, or the fields in a formula's brackets) as "Name.Column".</summary>
        public static string ConvertIdToAlias(PageInfo pageInfo, string text)
        {
            return ConvertFields(text, entity => { var e = pageInfo.SetupData.Entities.GetById(entity); return e == null ? entity : e.Name; });
        }

        /// <summary>"Name.Column" (a field, or the fields in a formula's brackets) as "Id.Column".</summary>
        public static string ConvertAliasToId(PageInfo pageInfo, string text)
        {
            return ConvertFields(text, entity => { var e = pageInfo.SetupData.Entities.GetEntity(entity); return e == null ? entity : e.Id; });
        }

        static string ConvertFields(string text, System.Func<string, string> entity)
        {
            if (string.IsNullOrEmpty(text)) return text;
            if (!text.StartsWith("="))
            {
                int dot = text.IndexOf('.');
                return dot <= 0 ? text : entity(text.Substring(0, dot)) + text.Substring(dot);
            }
            return EntityColumnsCollection.DataFieldRegex.Replace(text, m => { int dot = m.Value.IndexOf('.'); return entity(m.Value.Substring(0, dot)) + m.Value.Substring(dot); });
        }

        /// <summary>A formula can be sorted on unless it aggregates (its value belongs to a group, not a row).</summary>
        public static bool IsFormulaSortable(PageInfo pageInfo, string formula)
        {
            return !AggFunctionParser.IsMatch(pageInfo, formula);
        }
    }
}

namespace WebReports.Api.Reports
{
    public partial class EntityColumnsCollection
    {
        /// <summary>A field reference in a formula: the "DataObject.Column" inside [..] or {..}.</summary>
        public static readonly Regex DataFieldRegex = new Regex(@"(?<=[\[{])[^\[\]{}.]+\.[^\[\]{}]+(?=[\]}])");
    }

    /// <summary>Finds the aggregate functions (SUM, COUNT, AVG, MIN, MAX) in a formula.</summary>
    public static partial class AggFunctionParser
    {
        static readonly Regex agg = new Regex(@"\b(SUM|COUNT|AVG|MIN|MAX)\s*\(", RegexOptions.IgnoreCase);

        public static bool IsMatch(Common.PageInfo pageInfo, string text)
        {
            return !string.IsNullOrEmpty(text) && text.StartsWith("=") && agg.IsMatch(text);
        }
    }

    public partial class EntityColumn
    {
        /// <summary>"DataObjectName.Column".</summary>
        public string FullName { get { return (Entity == null ? "" : Entity.Name + ".") + Name; } }

        /// <summary>A column the setup defines by a formula (not a database column).</summary>
        public bool IsLanvalinFormula
        {
            get { var m = Entity == null ? null : Entity.ColumnMetadatas.GetMetadata(Name, false); return m != null && m.ColumnSource == EntityColumnSource.Lanvalin; }
        }
    }

    public partial class DataValue
    {
        public DataValue(Common.PageInfo pageInfo, DataType dataType) : this(pageInfo, (int)dataType) { }

        /// <summary>The value as stored (numbers in the invariant culture) from the way the session's culture writes it.</summary>
        public string GetCultureInvariantValue(string value)
        {
            FormattedDataValue = value;
            return Value;
        }

        /// <summary>The text a yes/no value shows ("True"/"False"); other values as they are.</summary>
        public string GetBooleanDisplayValue()
        {
            bool b;
            return bool.TryParse(Value, out b) ? b.ToString() : Value == "1" ? "True" : Value == "0" ? "False" : Value;
        }
    }
}
