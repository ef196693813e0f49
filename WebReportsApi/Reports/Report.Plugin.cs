using System.Collections.Generic;
using System.Xml.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    // Plug-in's share of the report model until the owner's files land.
    public partial class ReportObject
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        /// <summary>The name the report was opened under.</summary>
        public string BaseName { get; set; }

        public virtual string GetXml()
        {
            return new XElement("report", new XAttribute("id", Id ?? ""), new XElement("name", Name), new XElement("description", Description)).ToString();
        }
    }

    public partial class Report : ReportObject
    {
        public ReportFilterCollection ExecFilters { get; } = new ReportFilterCollection();
        public ParameterCollection ExecParameters { get; } = new ParameterCollection();
        public List<Entity> Entities { get; } = new List<Entity>();
    }

    public partial class Entity
    {
        public string DbName { get; set; }
    }

    public partial class Filter
    {
        public string DbName { get; set; }
        public wrFilterOperator Operator { get; set; }
        public string Value { get; set; }
        public string ValueStr { get; set; }
        public List<string> DataValues { get; } = new List<string>();

        public void AddValue(string value)
        {
            DataValues.Add(value);
        }
    }

    public partial class ReportFilterCollection : List<Filter>
    {
    }

    public enum wrFilterOperator
    {
        EqualTo, NotEqualTo, GreaterThan, GreaterThanOrEqualTo, LessThan, LessThanOrEqualTo,
        Between, NotBetween, InList, NotInList, StartsWith, NotStartsWith, EndsWith, NotEndsWith, Contains, NotContains
    }
}
