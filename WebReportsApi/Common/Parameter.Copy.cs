using System.Linq;
using System.Net.Mail;
using System.Xml;

namespace WebReports.Api.Common
{
    // Members the schedule endpoints use on parameters, XML documents and utilities.
    public partial class Parameter
    {
        /// <summary>A copy of a parameter (its definition and value).</summary>
        public Parameter(Parameter other)
        {
            Id = other.Id; DataType = other.DataType; PromptText = other.PromptText; Value = other.Value; DisplayValue = other.DisplayValue;
            IsHidden = other.IsHidden; IsInternal = other.IsInternal; DisplayDataType = other.DisplayDataType; IsReportLevelParameter = other.IsReportLevelParameter;
        }

        /// <summary>The value as the user entered it.</summary>
        public string UIValue { get { return Value; } }

        /// <summary>A formula value ("=...") as written, else the culture-invariant value.</summary>
        public string CultureInvariantValueOrFormula { get { return Value != null && Value.StartsWith("=") ? Value : CultureInvariantValue; } }
    }

    public partial class ParameterCollection
    {
        /// <summary>Sets the values of the given parameters; with onlyExisting, ones the collection lacks are left out.</summary>
        public void SetFromCollection(ParameterCollection values, bool onlyExisting)
        {
            var c = new ParameterCollection();
            c.AddRange(onlyExisting ? values.Where(v => GetParameter(v.Id) != null) : values);
            SetFromCollection(c);
        }
    }

    public partial class XmlDoc
    {
        /// <summary>The document element when it has this name, else its first descendant of that name.</summary>
        public XmlNode GetNode(string name)
        {
            return DocumentElement == null || DocumentElement.Name == name ? DocumentElement : DocumentElement.SelectSingleNode(".//" + name);
        }
    }

    public static partial class Utilities
    {
        public static bool IsValidEmail(string address)
        {
            if (string.IsNullOrWhiteSpace(address)) return false;
            try { return new MailAddress(address.Trim()).Address == address.Trim(); }
            catch (System.FormatException) { return false; }
        }
    }
}
