namespace WebReports.Api.Common
{
    /// <summary>A named value that a report filter refers to as @Name@.</summary>
    public partial class Parameter
    {
        public Parameter(string name, string value, bool isHidden, bool isRequired, string displayValue)
        {
            Id = name;
            Value = value;
            IsHidden = isHidden;
        }
    }

    public partial class ParameterCollection
    {
        public void AddOrReplace(Parameter parameter)
        {
            RemoveAll(p => string.Equals(p.Id, parameter.Id, System.StringComparison.OrdinalIgnoreCase));
            Add(parameter);
        }
    }
}
