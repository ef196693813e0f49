using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Serialization;

namespace WebReports.Api.Common
{
    /// <summary>What a debug run (Execute.ExecuteData with isDebug) records of the user's report and contact.</summary>
    public partial class SetupData
    {
        [XmlIgnore] public string DebugTicketIdOrUrl { get; set; }
        [XmlIgnore] public string DebugContactEmail { get; set; }
        [XmlIgnore] public bool IsClientDebugging { get; set; }
        [XmlIgnore] public string DebugReportName { get; set; }
        [XmlIgnore] public string DebugReportUdfData { get; set; }
        /// <summary>True once the setup was handed over by the API (a report run through a url made by GetExecuteUrl).</summary>
        [XmlIgnore] public bool IsApiSetup { get; private set; }
        public void SetSetupTypeToApi() { IsApiSetup = true; }
    }

    public partial class ParameterCollection
    {
        /// <summary>Sets the parameter's value, adding the parameter when the collection lacks it.</summary>
        public void Add(string name, string value)
        {
            var p = GetParameter(name) ?? new Parameter(name);
            p.Value = value;
            AddOrReplace(p);
        }

        /// <summary>The text with each @Id@ of a parameter here replaced by its value.</summary>
        public string SetValues(string text)
        {
            return text == null ? null : Regex.Replace(text, "@" + ParamRegex + "@", m => { var p = GetParameter(m.Groups[1].Value); return p == null ? m.Value : p.Value; });
        }

        /// <summary>The parameters in id order, the last of each id (what the ReportExecParametersLoad event gets).</summary>
        public List<Parameter> SortedList
        {
            get { return this.GroupBy(p => p.Id, StringComparer.OrdinalIgnoreCase).Select(g => g.Last()).OrderBy(p => p.Id, StringComparer.OrdinalIgnoreCase).ToList(); }
        }
    }

    /// <summary>User preferences kept in the browser's cookies (General.UserPreferenceStorage Cookie).</summary>
    public static partial class ExternalInterface
    {
        const string CookiePrefix = "wrUserPref_";

        public static string GetUserPreference(PageInfo pageInfo, string id)
        {
            var cookie = HttpContext.Current == null ? null : HttpContext.Current.Request.Cookies[CookiePrefix + id];
            return cookie == null ? null : HttpUtility.UrlDecode(cookie.Value);
        }

        public static void SetUserPreference(PageInfo pageInfo, string id, string value)
        {
            if (HttpContext.Current == null) return;
            HttpContext.Current.Response.Cookies.Add(new HttpCookie(CookiePrefix + id, HttpUtility.UrlEncode(value ?? "")) { Expires = DateTime.Now.AddYears(1), HttpOnly = true });
        }
    }

    /// <summary>The lz-string format's UTF-16 decompression (the client compresses large report html with compressToUTF16).</summary>
    public static partial class LZString
    {
        public static string decompressFromUTF16(string input)
        {
            if (input == null) return "";
            if (input.Length == 0) return null;
            return Decompress(input.Length, 16384, i => input[i] - 32);
        }

        private static string Decompress(int length, int resetValue, Func<int, int> getNextValue)
        {
            var dictionary = new System.Collections.Generic.List<string> { "0", "1", "2" };
            int enlargeIn = 4, dictSize = 4, numBits = 3, index = 1;
            int val = getNextValue(0), position = resetValue;
            Func<int, int> bits = n =>
            {
                int result = 0, power = 1, maxpower = 1 << n;
                while (power != maxpower)
                {
                    int resb = val & position;
                    position >>= 1;
                    if (position == 0) { position = resetValue; val = index < length ? getNextValue(index++) : 0; }
                    result |= (resb > 0 ? 1 : 0) * power;
                    power <<= 1;
                }
                return result;
            };
            string c;
            switch (bits(2))
            {
                case 0: c = ((char)bits(8)).ToString(); break;
                case 1: c = ((char)bits(16)).ToString(); break;
                default: return "";
            }
            dictionary.Add(c);
            string w = c;
            var result2 = new StringBuilder(c);
            while (true)
            {
                if (index > length) return "";
                int cc = bits(numBits);
                switch (cc)
                {
                    case 0: dictionary.Add(((char)bits(8)).ToString()); cc = dictSize++ ; enlargeIn--; break;
                    case 1: dictionary.Add(((char)bits(16)).ToString()); cc = dictSize++; enlargeIn--; break;
                    case 2: return result2.ToString();
                }
                if (enlargeIn == 0) { enlargeIn = 1 << numBits; numBits++; }
                string entry;
                if (cc < dictionary.Count) entry = dictionary[cc];
                else if (cc == dictSize) entry = w + w[0];
                else return null;
                result2.Append(entry);
                dictionary.Add(w + entry[0]);
                dictSize++;
                if (--enlargeIn == 0) { enlargeIn = 1 << numBits; numBits++; }
                w = entry;
            }
        }
    }
}
