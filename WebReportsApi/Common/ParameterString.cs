using System;

namespace WebReports.Api.Common
{
    /// <summary>
    /// A setting written as name=value pairs joined by a separator ("control=MyCtrl;height=300;width=400"), as the
    /// general settings hold custom windows. Names are matched without regard to case.
    /// </summary>
    public partial class ParameterString
    {
        readonly string text;

        public ParameterString(string text) { this.text = text ?? ""; }

        /// <summary>The value of the named pair (trimmed), null when there is none.</summary>
        public string GetParam(string name, char separator)
        {
            foreach (var pair in text.Split(separator))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && string.Equals(pair.Substring(0, eq).Trim(), name, StringComparison.OrdinalIgnoreCase))
                    return pair.Substring(eq + 1).Trim();
            }
            return null;
        }

        /// <summary>The named pair's value as a number; defaultValue when it is missing or not a number.</summary>
        public int GetIntParam(string name, int defaultValue, char separator)
        {
            int value;
            return int.TryParse(GetParam(name, separator), out value) ? value : defaultValue;
        }
    }
}
