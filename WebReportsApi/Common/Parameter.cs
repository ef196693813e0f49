using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using WebReports.Api.Reports;

namespace WebReports.Api.Common
{
    /// <summary>A named value of a setup that data objects, filters and tenants refer to.</summary>
    public partial class Parameter
    {
        public Parameter() { }

        public Parameter(string id) { Id = id; }

        [XmlAttribute] public string Id { get; set; }
        /// <summary>The id, as filters name it (@Name@).</summary>
        [XmlIgnore] public string Name { get { return Id; } set { Id = value; } }
        public DataType DataType { get; set; }
        public string PromptText { get; set; }
        public string Value { get; set; }
        public bool IsHidden { get; set; }
        /// <summary>Set by the engine for its own parameters; never shown to clients.</summary>
        public bool IsInternal { get; set; }
    }

    /// <summary>Finds, creates and removes the parameters of a setup.</summary>
    public partial class ParameterObjectManager : List<Parameter>
    {
        public Parameter GetParameter(string id, bool ignoreCase = true)
        {
            return Find(p => string.Equals(p.Id, id, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
        }

        public Parameter GetItem(string id, bool ignoreCase = true)
        {
            return GetParameter(id, ignoreCase);
        }

        public Parameter NewParameter(string id)
        {
            var p = new Parameter(id);
            Add(p);
            return p;
        }
    }

    public partial class ParameterCollection : ParameterObjectManager { }
}
