using System;
using Newtonsoft.Json;

namespace WebReports.Api.Common
{
    // Plug-in's share of Json until the owner's files land.
    public partial class Json
    {
        /// <summary>Reads json as type; typeNames honours "$type" entries.</summary>
        public static object Deserialize(string json, Type type, bool typeNames)
        {
            return JsonConvert.DeserializeObject(json, type, new JsonSerializerSettings { TypeNameHandling = typeNames ? TypeNameHandling.Auto : TypeNameHandling.None });
        }
    }
}
