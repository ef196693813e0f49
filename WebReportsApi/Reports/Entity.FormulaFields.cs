using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    public partial class EntityObjectManager
    {
        public EntityColumnMetadata GetColumnMetaData(string fullName) { return GetColumnMetaData(fullName, false); }
    }

    public partial class Entity
    {
        /// <summary>
        /// The text with the columns the setup defines by a formula (metadata source Lanvalin, the formula in its
        /// value) written as that formula: a plain field becomes "=formula", a field in a formula "(formula)".
        /// </summary>
        public static string ReplaceLanvalinFormulaFields(PageInfo pageInfo, string text)
        {
            System.Func<string, string> formula = field =>
            {
                var m = pageInfo.SetupData.Entities.GetColumnMetaData(field);
                return m != null && m.ColumnSource == EntityColumnSource.Lanvalin && !string.IsNullOrEmpty(m.ColumnValue) ? m.ColumnValue.TrimStart('=') : null;
            };
            if (string.IsNullOrEmpty(text)) return text;
            if (!text.StartsWith("="))
            {
                var f = formula(text);
                return f == null ? text : "=" + f;
            }
            return System.Text.RegularExpressions.Regex.Replace(text, @"[\[{]([^\[\]{}.]+\.[^\[\]{}]+)[\]}]", match =>
            {
                var f = formula(match.Groups[1].Value);
                return f == null ? match.Value : "(" + f + ")";
            });
        }
    }

    /// <summary>Reads formula filter texts for the fields they use.</summary>
    public static partial class FormulaDataTypeParser
    {
        /// <summary>The formula with the setup's formula columns written out, so every field it rests on shows.</summary>
        public static string FlattenFormulaFilterText(PageInfo pageInfo, string text)
        {
            return Entity.ReplaceLanvalinFormulaFields(pageInfo, text);
        }
    }

    public partial class Filter
    {
        /// <summary>The filter's values (as stored).</summary>
        public List<string> ValueArray(DataValue.ValueType type = DataValue.ValueType.Stored) { return new List<string>(Values); }
    }
}

namespace WebReports.Api.Common
{
    public partial class PageInfo
    {
        /// <summary>The culture values are stored in (numbers with '.', the defaults of number formats).</summary>
        public static readonly CultureInfo InternalCulture = CultureInfo.GetCultureInfo("en-US");
    }
}
