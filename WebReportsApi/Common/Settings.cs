using System.Collections.Generic;
using System.Web;

namespace WebReports.Api.Common
{
    /// <summary>
    /// Values of the current request: the "Settings" argument the client sends with an AJAX call (the AJAX
    /// processor stores it in HttpContext.Items["settings"]) and what the server sets during the request.
    /// </summary>
    public static partial class Settings
    {
        private static Dictionary<string, object> Values
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null)
                    return null;
                var values = context.Items["settings"] as Dictionary<string, object>;
                if (values == null)
                    context.Items["settings"] = values = new Dictionary<string, object>();
                return values;
            }
        }

        public static object GetValue(string key)
        {
            var values = Values;
            object value;
            return values != null && values.TryGetValue(key, out value) ? value : null;
        }

        public static void SetValue(string key, object value)
        {
            var values = Values;
            if (values != null)
                values[key] = value;
        }
    }
}
