namespace WebReports.Api.Common
{
    public partial class ParameterString
    {
        /// <summary>The named pair's value as a number (a custom window's height, width); defaultValue when it is missing or not a number.</summary>
        public int GetIntParam(string name, int defaultValue, char separator)
        {
            int value;
            return int.TryParse(GetParam(name, separator), out value) ? value : defaultValue;
        }
    }
}
