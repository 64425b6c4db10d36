// Replaces JsonFx's JsonFx.Json.JsonReader (Deserialize<T>) with a small reader over Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    /// <summary>
    /// Only the static Deserialize&lt;T&gt;(string) is here; JsonFx's JsonReader can also be
    /// constructed over a string or TextReader and read through instance methods.
    /// </summary>
    public class JsonReader
    {
        // Objects become Dictionary<string, object>, arrays object[], integers int (long when too large),
        // other numbers double; any other target type is filled from its public fields and properties.
        public static T Deserialize<T>(string value)
        {
            if (string.IsNullOrEmpty(value)) return default(T);
            JToken token = JsonConvert.DeserializeObject<JToken>(value, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double });
            if (token == null || token.Type == JTokenType.Null) return default(T);
            object plain = ToPlain(token);
            if (plain is T direct) return direct;
            return token.ToObject<T>();
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = ToPlain(p.Value);
                    return dict;
                case JTokenType.Array:
                    return ((JArray)token).Select(ToPlain).ToArray();
                case JTokenType.Integer:
                    object n = ((JValue)token).Value;
                    if (n is long l) return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                    return n;
                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
