using System;

namespace WebReports.Api.Common
{
    /// <summary>
    /// A setting written as "name=value" pairs between separators, e.g. the scheduler's recipient window
    /// "url=http://host/pick.aspx;height=400;width=600".
    /// </summary>
    public partial class ParameterString
    {
        private readonly string text;

        public ParameterString(string text) { this.text = text ?? ""; }

        /// <summary>The value of the pair named name (case-insensitive), trimmed; "" when there is none.</summary>
        public string GetParam(string name, char separator)
        {
            foreach (string pair in text.Split(separator))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && string.Equals(pair.Substring(0, eq).Trim(), name, StringComparison.OrdinalIgnoreCase))
                    return pair.Substring(eq + 1).Trim();
            }
            return "";
        }
    }
}
