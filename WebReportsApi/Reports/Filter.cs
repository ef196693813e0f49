using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    /// <summary>
    /// A report filter: a field ("Entity.Column") compared by an operator with one or more values. A value
    /// written @Name@ takes the run's parameter of that name. AndFlag joins it to the previous filter with AND
    /// (else OR; OR too when that one's AndOrWithNext is Or); GroupStartCnt/GroupEndCnt open and close parentheses around it.
    /// </summary>
    public partial class Filter
    {
        private PageInfo pageInfo;

        public Filter(PageInfo pageInfo) { this.pageInfo = pageInfo; }
        public Filter(PageInfo pageInfo, int dataType) : this(pageInfo) { DataType = dataType; }
        public Filter(PageInfo pageInfo, string filterText) : this(pageInfo) { FilterText = filterText; }

        public string FilterText { get; set; }
        public wrFilterOperator Operator { get; set; }
        public int DataType { get; set; }
        public List<string> Values { get; set; } = new List<string>();
        public bool Prompt { get; set; }
        public bool AndFlag { get; set; } = true;
        public int GroupStartCnt { get; set; }
        public int GroupEndCnt { get; set; }

        public string Value
        {
            get { return Values.FirstOrDefault(); }
            set { Values = new List<string> { value }; }
        }

        public bool AddValue(string value)
        {
            Values.Add(value);
            return true;
        }

        /// <summary>How many values the operator takes: 2 for the between operators, any (at least 1) for the lists.</summary>
        public bool HasEnoughValues
        {
            get
            {
                var n = Values.Count(v => v != null && v != "");
                return Operator == wrFilterOperator.Between || Operator == wrFilterOperator.NotBetween ? n == 2 : n >= 1;
            }
        }

        internal Filter Copy() { return (Filter)MemberwiseClone(); }

        internal XElement ToXml()
        {
            return new XElement("Filter", new XAttribute("FilterText", FilterText ?? ""), new XAttribute("Operator", Operator),
                new XAttribute("DataType", DataType), new XAttribute("Prompt", Prompt), new XAttribute("AndFlag", AndFlag), new XAttribute("AndOrWithNext", AndOrWithNext),
                new XAttribute("GroupStartCnt", GroupStartCnt), new XAttribute("GroupEndCnt", GroupEndCnt), Title == null ? null : new XAttribute("Title", Title),
                Values.Select(v => new XElement("Value", v)));
        }

        internal static Filter FromXml(PageInfo pageInfo, XElement e)
        {
            return new Filter(pageInfo, (string)e.Attribute("FilterText"))
            {
                Operator = ReportObject.Enum<wrFilterOperator>(e, "Operator"),
                DataType = (int?)e.Attribute("DataType") ?? 0,
                Prompt = (bool?)e.Attribute("Prompt") ?? false,
                AndFlag = (bool?)e.Attribute("AndFlag") ?? true,
                AndOrWithNext = ReportObject.Enum<wrFilterAndOrWithNext>(e, "AndOrWithNext"),
                GroupStartCnt = (int?)e.Attribute("GroupStartCnt") ?? 0,
                GroupEndCnt = (int?)e.Attribute("GroupEndCnt") ?? 0,
                Title = (string)e.Attribute("Title"),
                Values = e.Elements("Value").Select(v => v.Value).ToList()
            };
        }
    }

    public partial class ReportFilterCollection : List<Filter>
    {
        /// <summary>
        /// Adds the filter and-ed with all the filters before it: where an or joins them, they go in brackets of their own (counted:
        /// those grouped only with the next closed where ReportQuery closes them), so the filter narrows the whole of them.
        /// </summary>
        public void AddAnded(Filter filter)
        {
            if (this.Skip(1).Any(f => !f.AndFlag) || this.Any(f => f.AndOrWithNext == wrFilterAndOrWithNext.Or))
            {
                // copies get the brackets: the report's own filters (which a run's filters share) keep theirs
                for (int i = 0; i < Count; i++)
                {
                    this[i] = this[i].Copy();
                }
                if (this.All(f => f.GroupEndCnt == 0))
                {
                    for (int i = Count - 1; i > 0; i--)
                    {
                        this[i].GroupEndCnt = this[i - 1].GroupStartCnt;
                    }
                    this[Count - 1].GroupEndCnt += this[Count - 1].GroupStartCnt;
                }
                this[0].GroupStartCnt++;
                this[Count - 1].GroupEndCnt++;
            }
            if (Count > 0)
            {
                this[Count - 1].AndOrWithNext = wrFilterAndOrWithNext.And;
            }
            filter.AndFlag = true;
            Add(filter);
        }
    }

    /// <summary>A sort on a field ("Entity.Column"). Groups break on sorted fields, in sort order.</summary>
    public partial class Sort
    {
        private PageInfo pageInfo;

        public Sort(PageInfo pageInfo) { this.pageInfo = pageInfo; }

        public Sort(PageInfo pageInfo, string sortText, bool ascendingFlag) : this(pageInfo)
        {
            SortText = sortText;
            AscendingFlag = ascendingFlag;
        }

        public string SortText { get; set; }
        public bool AscendingFlag { get; set; } = true;
    }

    public partial class SortCollection : ReportSortCollection { }
}
