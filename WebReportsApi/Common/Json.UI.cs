using System;
using Newtonsoft.Json;

namespace WebReports.Api.Common
{
    public static partial class Json
    {
        public static string Serialize(object value) { return JsonConvert.SerializeObject(value); }

        public static object Deserialize(string json, Type type) { return JsonConvert.DeserializeObject(json, type); }
    }
}
