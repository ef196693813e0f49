using System;
using System.Collections.Generic;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    // What the report designers set on a filter beside what a run reads.
    public partial class Filter
    {
        public string Title { get; set; }

        /// <summary>"and" or "or": how the filter joins the one before it.</summary>
        public string AndOrValue
        {
            get { return AndFlag ? "and" : "or"; }
            set { AndFlag = !string.Equals(value, "or", System.StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>Takes the values of a filter grid row: one value, or several joined by commas for the list and between operators.</summary>
        public void SetFilterGridValue(string value)
        {
            Values = new List<string>();
            if (Operator == wrFilterOperator.Between || Operator == wrFilterOperator.NotBetween || Operator == wrFilterOperator.OneOf || Operator == wrFilterOperator.NotOneOf)
                foreach (var v in value.Split(',')) Values.Add(v.Trim());
            else
                Values.Add(value);
        }
    }

    /// <summary>A filter on a group's totals: the group, the operator and the values.</summary>
    public partial class GroupFilter
    {
        public GroupFilter(PageInfo pageInfo) { }

        public string Name { get; set; }
        public string GroupName { get; set; }
        public string OperatorText { get; set; }
        public bool IgnoreOtherGroups { get; set; }
    }

    public partial class GroupFilterCollection : List<GroupFilter>
    {
        /// <summary>
        /// Sets the group filters from a run's group filter string: rows joined by "|*{*}*|", each row's fields by "|^|"
        /// (field, group name, operator "min" or "max", ignore-other-groups flag), as the group filters grid's rows hold them.
        /// </summary>
        public void SetFilters(string groupFilterStr)
        {
            Clear();
            foreach (var row in groupFilterStr.Split(new[] { "|*{*}*|" }, StringSplitOptions.RemoveEmptyEntries))
            {
                var f = row.Split(new[] { "|^|" }, StringSplitOptions.None);
                Add(new GroupFilter(PageInfo.Active) { Name = f[0], GroupName = f[1], OperatorText = f[2], IgnoreOtherGroups = f.Length > 3 && f[3] == "true" });
            }
        }
    }

    public partial class ReportFilterCollection
    {
        /// <summary>A value offered in a filter's dropdown: what is stored and what is shown.</summary>
        public partial class EditCtrlValue
        {
            public string Value { get; set; }
            public string Title { get; set; }
        }

        /// <summary>The values a filter's dropdown offers.</summary>
        public partial class EditCtrlDropDownReturnValue
        {
            public EditCtrlDropDownReturnValue(List<EditCtrlValue> values) { Values = values; }
            public List<EditCtrlValue> Values { get; set; }
        }
    }

    public partial class Report
    {
        public GroupFilterCollection GroupFilters { get; set; } = new GroupFilterCollection();
    }

    /// <summary>How a filter links a dashboard's or chained report's items: a hard filter applies even where its data object is not joined.</summary>
    public partial class LinkingFiltersInfo
    {
        public bool IsHardFilter { get; set; }
    }

    public enum LegacyChartLegendLocation { Default = 0, Right = 1, Bottom = 2, Top = 3, Left = 4, None = 5 }

    public enum JoinConjunction { And = 0, Or = 1 }
    public enum JoinComparison { Equals = 0, NotEquals = 1, Greater = 2, GreaterOrEquals = 3, Less = 4, LessOrEquals = 5, In = 6 }

    public partial class JoinColumn
    {
        public JoinConjunction Conjunction { get; set; }
        public JoinComparison Comparison { get; set; }
        public int Level { get; set; }
    }

    /// <summary>A join between two data objects with no key columns: every row of the one side with the rows of the many side.</summary>
    public partial class CartesianJoin
    {
        public string OneEntityName { get; set; }
        public string ManyEntityName { get; set; }
        public bool MustHaveRow { get; set; }
    }

    public partial class CartesianJoinCollection : List<CartesianJoin> { }
}
