using System.Collections.Generic;
using System.Xml.Serialization;

namespace WebReports.Api.Common
{
    /// <summary>The kind of value a custom option holds (the second names are the editors the admin shows).</summary>
    public enum wrCustomOptionType
    {
        Text,
        Boolean,
        Integer,
        Decimal,
        List,
        CheckBox = Boolean,
        IntNumericEdit = Integer,
        DecimalNumericEdit = Decimal,
        ListOfValues = List,
        Selector = List
    }

    /// <summary>A setting the setup defines for its own use (read by server events and the client).</summary>
    public partial class CustomOption
    {
        [XmlAttribute] public string Id { get; set; }
        [XmlAttribute] public wrCustomOptionType Type { get; set; }
        public string Value { get; set; }
        /// <summary>Comes from a static (parent) configuration: shown, not edited.</summary>
        [XmlIgnore] public bool IsStatic { get; set; }
        [XmlIgnore] public bool IsFromParent { get; set; }
    }

    public partial class CustomOptionCollection : List<CustomOption>
    {
    }
}
