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

        /// <param name="typeInfo">write .NET type names, so that the same types are read back</param>
        public static string Serialize(object value, bool typeInfo, Encoding encoding = Encoding.None)
        {
            string json = JsonConvert.SerializeObject(value, new JsonSerializerSettings { TypeNameHandling = typeInfo ? TypeNameHandling.Auto : TypeNameHandling.None });
            return encoding == Encoding.XmlUTF8 ? HttpUtility.HtmlAttributeEncode(json) : json;
        }
    }
}
