/*
 * Thin wrappers over Json.NET. ToJson serializes any value, with an optional TypeNameHandling, and
 * the ToJsonArray overloads give compact array JSON from a list, or by reparsing an array string
 * (JArray.Parse throws on anything else).
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Caldenia.Services {
    public static class FGJson {

        public static string ToJson(object value, TypeNameHandling typeNameHandling = TypeNameHandling.None) {
            return JsonConvert.SerializeObject(value, new JsonSerializerSettings { TypeNameHandling = typeNameHandling });
        }

        public static string ToJsonArray(List<object> values) {
            return ToJson(values);
        }

        public static string ToJsonArray(string json) {
            return JArray.Parse(json).ToString(Formatting.None);
        }
    }
}
