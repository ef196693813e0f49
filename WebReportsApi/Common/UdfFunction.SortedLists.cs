using System;
using System.Collections.Generic;
using System.Linq;

namespace WebReports.Api.Common
{
    public partial class UdfFunction
    {
        /// <summary>Where the function can be used.</summary>
        public UdfFunctionAvailableType AvailableIn { get; set; }
        /// <summary>For filter functions: the data type tag of the value it returns.</summary>
        public string FilterReturnType { get; set; }
    }

    public partial class UdfFunctionCollection
    {
        public List<UdfFunction> GetListSortedByName()
        {
            return this.OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }
    }

    public partial class Parameter
    {
        /// <summary>Comes from a static (parent) configuration: shown, not edited.</summary>
        [System.Xml.Serialization.XmlIgnore] public bool IsStatic { get; set; }
        [System.Xml.Serialization.XmlIgnore] public bool IsFromParent { get; set; }
    }

    public partial class ParameterCollection
    {
        public List<Parameter> GetListSortedById()
        {
            return this.OrderBy(p => p.Id, StringComparer.OrdinalIgnoreCase).ToList();
        }
    }
}
