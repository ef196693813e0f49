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

        /// <summary>The field, as the web service names it.</summary>
        public string DbName { get { return FilterText; } set { FilterText = value; } }

        /// <summary>The values joined by "|~|" ("" for none); set, the text split there (SOAP Report_AddFilter's value).</summary>
        public string ValueStr
        {
            get { return string.Join("|~|", Values); }
            set { Values = new List<string>((value ?? "").Split(new[] { "|~|" }, StringSplitOptions.None)); }
        }

        /// <summary>How the filter joins the next one.</summary>
        public wrFilterAndOrWithNext AndOrWithNext { get; set; }

        /// <summary>The values as DataValue items; clearing them clears the filter's values.</summary>
        public DataValueCollection DataValues { get { return new DataValueCollection(Values); } set { Values = value.Values; } }

        /// <summary>The operator's name as the designers show it.</summary>
        public static string FilterUIOperatorText(wrFilterOperator op) { return op.ToString(); }

        /// <summary>The operator of a name ("GreaterThanOrEqualTo") or of the short code the designers and filter values write ("gte").</summary>
        public static wrFilterOperator FilterOperatorEnum(string text)
        {
            int op = Array.IndexOf(ReportFilterCollection.shortOperators, text);
            return op >= 0 ? (wrFilterOperator)op : (wrFilterOperator)Enum.Parse(typeof(wrFilterOperator), text, true);
        }
    }

    /// <summary>One value of a filter; setting it sets the filter's value.</summary>
    public partial class DataValue
    {
        readonly List<string> values;
        readonly int index;
        string value;

        public DataValue() { }
        public DataValue(Common.PageInfo pageInfo) { }

        internal DataValue(List<string> values, int index) { this.values = values; this.index = index; }

        public string Value
        {
            get { return values == null ? value : values[index]; }
            set { if (values == null) this.value = value; else values[index] = value; }
        }
    }

    public partial class DataValueCollection : IEnumerable<DataValue>
    {
        readonly List<string> values;

        public DataValueCollection(List<string> values) { this.values = values; }
        public DataValueCollection() : this(new List<string>()) { }

        internal List<string> Values { get { return values; } }
        public void AddRange(IEnumerable<DataValue> items) { foreach (var v in items) values.Add(v.Value); }

        public int Count { get { return values.Count; } }
        public void Clear() { values.Clear(); }

        public DataValue this[int index]
        {
            get
            {
                if (index < 0 || index > values.Count)
                    throw new ArgumentOutOfRangeException("index");
                if (index == values.Count)
                    values.Add(null);
                return new DataValue(values, index);
            }
        }

        public IEnumerator<DataValue> GetEnumerator()
        {
            for (int i = 0; i < values.Count; i++)
                yield return new DataValue(values, i);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace WebReports.Api.Reports
{
    // The sort direction the web service sets.
    public partial class Sort
    {
        public wrSortDirection Direction
        {
            get { return AscendingFlag ? wrSortDirection.Ascending : wrSortDirection.Descending; }
            set { AscendingFlag = value != wrSortDirection.Descending; }
        }
    }
}
