using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebReports.Rest
{
    /// <summary>Writes a REST response body as JSON, or as XML (the same JSON converted, under the resource's type name).</summary>
    public static class Serializer
    {
        public enum SerializationType { Json, XML }

        public static string Serialize(object data, SerializationType type)
        {
            string json = JsonConvert.SerializeObject(data);
            if (type == SerializationType.Json)
                return json;
            JToken token = JToken.Parse(json);
            string root = data.GetType().IsArray || token is JArray ? "List" : data.GetType().Name;
            var wrapped = token is JObject ? token : new JObject(new JProperty("item", token));
            return JsonConvert.DeserializeXNode(wrapped.ToString(), root).ToString();
        }
    }
}
