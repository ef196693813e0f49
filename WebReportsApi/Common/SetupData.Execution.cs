using WebReports.Api.Data;
using WebReports.Api.Reports;

namespace WebReports.Api.Common
{
    // Members the report execution reads (data objects, joins, data sources, temp folder).
    public partial class PageInfo
    {
        public SetupData SetupData { get; set; }
    }

    public partial class SetupData
    {
        public EntityCollection Entities { get; set; } = new EntityCollection();
        public JoinCollection Joins { get; set; } = new JoinCollection();
        public DataSourceCollection DataSources { get; set; } = new DataSourceCollection();
        public string TempPath { get; set; }
    }

    /// <summary>A named value that a report filter refers to as @Name@.</summary>
    public partial class Parameter
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public Parameter(string name, string value, bool isHidden, bool isRequired, string displayValue)
        {
            Name = name;
            Value = value;
        }
    }

    public partial class ParameterCollection : System.Collections.Generic.List<Parameter>
    {
        public void AddOrReplace(Parameter parameter)
        {
            RemoveAll(p => string.Equals(p.Name, parameter.Name, System.StringComparison.OrdinalIgnoreCase));
            Add(parameter);
        }
    }
}
