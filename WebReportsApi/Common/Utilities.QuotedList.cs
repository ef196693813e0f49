using System.Collections.Generic;
using System.Text;

namespace WebReports.Api.Common
{
    public static partial class Utilities
    {
        /// <summary>The items of a comma-separated list, trimmed; an item in double quotes may hold commas (its quotes are dropped).</summary>
        public static List<string> ParseQuotedCommaSepString(string text)
        {
            var items = new List<string>();
            if (string.IsNullOrWhiteSpace(text)) return items;
            var item = new StringBuilder();
            bool quoted = false;
            foreach (char c in text)
            {
                if (c == '"') quoted = !quoted;
                else if (c == ',' && !quoted) { items.Add(item.ToString().Trim()); item.Clear(); }
                else item.Append(c);
            }
            items.Add(item.ToString().Trim());
            return items;
        }
    }
}
