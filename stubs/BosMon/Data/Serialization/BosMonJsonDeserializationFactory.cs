// Stand-in for the host program's API (JSON deserialization): builds an object from a JSON object
// of the form {"name":{...}} by the creator registered for that name.
using System;
using System.Collections.Generic;
using BosMon.Utils;

namespace BosMon.Data.Serialization
{
    public class BosMonJsonDeserializationFactory
    {
        private readonly Dictionary<string, Func<JsonObject, object>> creators = new Dictionary<string, Func<JsonObject, object>>();

        public void Register(string name, Func<JsonObject, object> creator)
        {
            creators[name] = creator;
        }

        public bool TryDeserialize(JsonObject json, out object value)
        {
            foreach (KeyValuePair<string, object> pair in json)
            {
                if (pair.Value is JsonObject content && creators.TryGetValue(pair.Key, out Func<JsonObject, object> creator))
                {
                    value = creator(content);
                    return true;
                }
            }
            value = null;
            return false;
        }
    }
}
