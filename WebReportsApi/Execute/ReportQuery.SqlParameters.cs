using System.Text.RegularExpressions;
using WebReports.Api.Common;

namespace WebReports.Api.Execute
{
    // A data object's own statement naming parameters (@Name@, quoted or not), as a parameter's dropdown statement does.
    public partial class ReportQuery
    {
        private ParameterCollection runParameters;

        /// <summary>The statement with each @Name@ ('@Name@') of a parameter of the run taken as a query parameter of its value.</summary>
        private string BindSqlParameters(string sql)
        {
            return Regex.Replace(sql, @"'?@([^@\s']+)@'?", m =>
            {
                var p = runParameters == null ? null : runParameters.GetParameter(m.Groups[1].Value);
                return p == null ? m.Value : AddValueRaw(p.Value);
            });
        }
    }
}
