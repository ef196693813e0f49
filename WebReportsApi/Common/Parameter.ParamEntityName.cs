namespace WebReports.Api.Common
{
    public partial class Parameter
    {
        /// <summary>The id of the data object a parameter's own dropdown statement is read through.</summary>
        public const string ParamEntityName = "ParameterDropdown";
    }
}
