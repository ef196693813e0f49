using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WebReports.Api.Common
{
    public enum wrCustomOptionType
    {
        Boolean = 0, Integer = 1, Decimal = 2, List = 3, Selector = 4,
        CheckBox = Boolean, IntNumericEdit = Integer, DecimalNumericEdit = Decimal, ListOfValues = List
    }

    /// <summary>An option the admin defines for reports to use: a yes/no, a number or a choice from a list.</summary>
    public partial class CustomOption
    {
        [XmlAttribute] public string Id { get; set; }
        [XmlAttribute] public wrCustomOptionType Type { get; set; }
        /// <summary>The items of a List option, comma separated.</summary>
        public string ListItemStr { get; set; }
        [XmlIgnore] public bool IsStatic { get { return false; } }
        [XmlIgnore] public bool IsFromParent { get { return false; } }
    }

    public partial class CustomOptionCollection : List<CustomOption>
    {
        public CustomOption GetCustomOption(string id)
        {
            return Find(o => string.Equals(o.Id, id, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>An ETL job: a report whose output a schedule saves into a data object of a data source.</summary>
    public partial class EtlJobObject
    {
        [XmlAttribute] public string Name { get; set; }
        public string ObjectName { get; set; }
        public int DataSourceId { get; set; }
        public string ReportName { get; set; }
    }

    public partial class EtlJobObjectCollection : List<EtlJobObject>
    {
        public EtlJobObject GetItem(string name) { return Find(e => e.Name == name); }
    }

    public partial class UdfFunction
    {
        public UdfFunctionAvailableType AvailableIn { get; set; }
        /// <summary>For a filter function: the type of value it gives (Date, Integer, Decimal, String).</summary>
        public string FilterReturnType { get; set; }
        public int Weight { get; set; }
    }

    public partial class UdfFunctionCollection
    {
        public List<UdfFunction> GetListSortedByName()
        {
            var list = new List<UdfFunction>(this);
            list.Sort((x, y) => string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase));
            return list;
        }
    }
}
