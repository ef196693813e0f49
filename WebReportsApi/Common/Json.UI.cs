using System;
using System.Web;
using Newtonsoft.Json;

namespace WebReports.Api.Common
{
    public static partial class Json
    {
        /// <summary>How serialized text is prepared for where it goes: as is, or escaped for XML/HTML (attribute) text.</summary>
        public enum Encoding
        {
            None,
            XmlUTF8
        }

        /// <param name="typeInfo">write .NET type names so Deserialize(..., true) restores the same types</param>
        public static string Serialize(object value, bool typeInfo = false, Encoding encoding = Encoding.None)
        {
            string json = JsonConvert.SerializeObject(value, Settings(typeInfo));
            return encoding == Encoding.XmlUTF8 ? HttpUtility.HtmlAttributeEncode(json) : json;
        }

        public static object Deserialize(string json, Type type, bool typeInfo = false)
        {
            return JsonConvert.DeserializeObject(json, type, Settings(typeInfo));
        }

        private static JsonSerializerSettings Settings(bool typeInfo)
        {
            return new JsonSerializerSettings { TypeNameHandling = typeInfo ? TypeNameHandling.Auto : TypeNameHandling.None };
        }
    }
}
