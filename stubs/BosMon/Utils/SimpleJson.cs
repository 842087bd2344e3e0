// Stand-in for the host program's API (JSON reading), handed on to Newtonsoft.Json: objects become
// JsonObject, arrays JsonArray, whole numbers long, other numbers double; malformed text throws
// SerializationException.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BosMon.Utils
{
    public class JsonObject : Dictionary<string, object>
    {
    }

    public class JsonArray : List<object>
    {
    }

    public static class SimpleJson
    {
        public static T DeserializeObject<T>(string json)
        {
            return (T)DeserializeObject(json);
        }

        public static object DeserializeObject(string json)
        {
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    JToken token = JToken.ReadFrom(reader);
                    if (reader.Read())
                        throw new JsonReaderException("Additional text after the JSON value at position " + reader.LinePosition);
                    return ToValue(token);
                }
            }
            catch (JsonException ex)
            {
                throw new SerializationException(ex.Message, ex);
            }
        }

        private static object ToValue(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var value = new JsonObject();
                    foreach (JProperty property in ((JObject)token).Properties())
                        value[property.Name] = ToValue(property.Value);
                    return value;
                case JTokenType.Array:
                    var array = new JsonArray();
                    array.AddRange(token.Select(ToValue));
                    return array;
                case JTokenType.Integer:
                    return ((JValue)token).Value is long whole ? whole : (double)token;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
