using System;
using System.Collections;
using System.Collections.Generic;

namespace WebReports.Api.Reports
{
    // Members the REST sessions read and set on a report's filters.
    public partial class Filter
    {
        /// <summary>The filter text as it is saved with the report.</summary>
        public string SaveName { get { return FilterText; } }

        /// <summary>A formula filter's text starts with "=".</summary>
        public bool IsFormula { get { return FilterText != null && FilterText.StartsWith("="); } }

        /// <summary>The data objects of an "Entity.Column" filter.</summary>
        public string[] EntityNames { get { return IsFormula || FilterText == null ? new string[0] : new[] { FilterText.Split('.')[0] }; } }

        public string ColumnName
        {
            get { int i = FilterText == null || IsFormula ? -1 : FilterText.IndexOf('.'); return i < 0 ? null : FilterText.Substring(i + 1); }
        }

        /// <summary>The filter opens a parenthesis that the next one closes.</summary>
        public bool GroupWithNext
        {
            get { return GroupStartCnt > 0; }
            set { GroupStartCnt = value ? 1 : 0; }
        }

        /// <summary>The values as DataValue items; clearing them clears the filter's values.</summary>
        public DataValueCollection DataValues { get { return new DataValueCollection(Values); } }

        /// <summary>The operator's name as the designers show it.</summary>
        public static string FilterUIOperatorText(wrFilterOperator op) { return op.ToString(); }

        public static wrFilterOperator FilterOperatorEnum(string text)
        {
            return (wrFilterOperator)Enum.Parse(typeof(wrFilterOperator), text, true);
        }
    }

    public partial class DataValue
    {
        public string Value { get; set; }
    }

    public partial class DataValueCollection : IEnumerable<DataValue>
    {
        readonly List<string> values;

        public DataValueCollection(List<string> values) { this.values = values; }

        public int Count { get { return values.Count; } }
        public void Clear() { values.Clear(); }

        public IEnumerator<DataValue> GetEnumerator()
        {
            foreach (string v in values)
                yield return new DataValue { Value = v };
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
