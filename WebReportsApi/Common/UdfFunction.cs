using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace WebReports.Api.Common
{
    /// <summary>A custom (user-defined) formula function.</summary>
    public partial class UdfFunction
    {
        [XmlAttribute] public string Name { get; set; }
        public string Description { get; set; }
        public string Language { get; set; }
        public List<string> Namespaces { get; set; } = new List<string>();
        public List<string> References { get; set; } = new List<string>();
        public string ProgramCode { get; set; }
    }

    public partial class UdfFunctionCollection : List<UdfFunction>
    {
        /// <summary>By exact name; null when there is none.</summary>
        public UdfFunction GetItem(string name) { return Find(f => f.Name == name); }
    }

    /// <summary>The engine's XML document.</summary>
    public partial class XmlDoc : XmlDocument { }
}
