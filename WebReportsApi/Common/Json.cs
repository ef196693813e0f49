using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebReports.Api.Common
{
    /// <summary>JSON as the engine writes and reads it (Json.NET).</summary>
    public static partial class Json
    {
        public static string Serialize(object value) { return JsonConvert.SerializeObject(value); }

        /// <param name="isStrict">when false, members of the text that the type lacks are ignored</param>
        public static object Deserialize(string json, Type type, bool isStrict = false)
        {
            var settings = new JsonSerializerSettings { MissingMemberHandling = isStrict ? MissingMemberHandling.Error : MissingMemberHandling.Ignore };
            object value = JsonConvert.DeserializeObject(json, type, settings);
            var parcel = value as Widgets.WidgetParcel;
            // a parcel's data (an object) as plain values, as the AJAX answer's serializer writes them (it writes a JObject's strings unquoted)
            if (parcel != null && parcel.data is JToken)
                parcel.data = PlainTree((JToken)parcel.data);
            return type == typeof(object[][]) ? Plain(value) : value;
        }

        static object PlainTree(JToken token)
        {
            var obj = token as JObject;
            if (obj != null)
                return obj.Properties().ToDictionary(p => p.Name, p => PlainTree(p.Value));
            var arr = token as JArray;
            return arr != null ? arr.Select(PlainTree).ToArray() : ((JValue)token).Value;
        }

        /// <summary>Turns the JToken values Json.NET leaves in object arrays into plain .NET values.</summary>
        static object Plain(object value)
        {
            var arr = value as object[][];
            if (arr != null)
            {
                foreach (object[] row in arr)
                    for (int i = 0; row != null && i < row.Length; i++)
                        row[i] = Plain(row[i]);
                return arr;
            }
            var jarr = value as JArray;
            if (jarr != null)
                return jarr.ToObject<string[]>();
            var jval = value as JValue;
            object plain = jval != null ? jval.Value : value;
            if (plain is long && (long)plain >= int.MinValue && (long)plain <= int.MaxValue)
            {
                // as the framework's JavaScriptSerializer reads them: an integer that fits is an int, so reflection calls find int parameters
                return (int)(long)plain;
            }
            return plain;
        }
    }
}
