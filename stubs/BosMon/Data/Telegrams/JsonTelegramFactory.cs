// Stand-in for the host program's API (reading telegrams from JSON): a telegram is an object with
// the fields of TelegramFields, either itself or under the member "t" (as the JSON writer puts a
// named telegram, and as objects that carry a telegram hold it). Several telegrams are an array of
// such objects. Malformed JSON gives false.
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using BosMon.Utils;

namespace BosMon.Data.Telegrams
{
    public static class JsonTelegramFactory
    {
        public static bool TryFromJson(string json, int channel, out ITelegram telegram, string memberName = null, string[] extensions = null, bool showUnknowns = false, bool assignLocalTimestamp = true)
        {
            telegram = null;
            return Parse(json) is JsonObject value && TryFromJson(value, channel, out telegram, memberName, extensions, showUnknowns, assignLocalTimestamp);
        }

        /// <summary>One telegram object, or an array of them; an empty array gives false.</summary>
        public static bool TryFromJson(string json, int channel, out IEnumerable<ITelegram> telegrams, string memberName = null, string[] extensions = null, bool showUnknowns = false, bool assignLocalTimestamp = true)
        {
            telegrams = null;
            object value = Parse(json);
            IEnumerable<object> items = value is JsonArray array ? array : (IEnumerable<object>)new[] { value };
            var list = new List<ITelegram>();
            foreach (object item in items)
            {
                if (!(item is JsonObject telegramJson) || !TryFromJson(telegramJson, channel, out ITelegram telegram, memberName, extensions, showUnknowns, assignLocalTimestamp))
                    return false;
                list.Add(telegram);
            }
            telegrams = list;
            return list.Count > 0;
        }

        /// <param name="memberName">The member that holds the telegram object; null: "t". Without
        /// such a member the object itself is the telegram.</param>
        /// <param name="extensions">Extension values to give the telegram, by extension index.</param>
        public static bool TryFromJson(JsonObject json, int channel, out ITelegram telegram, string memberName = null, string[] extensions = null, bool showUnknowns = false, bool assignLocalTimestamp = true)
        {
            if (json.TryGetValue(memberName ?? Telegram.ELEMENT_NAME, out object member) && member is JsonObject inner)
                json = inner;
            var fields = new TelegramFields(extensions);
            foreach (KeyValuePair<string, object> pair in json)
            {
                if (pair.Value != null)
                    fields.Add(pair.Key, System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
            return fields.TryCreate(channel, showUnknowns, assignLocalTimestamp, out telegram);
        }

        private static object Parse(string json)
        {
            try
            {
                return SimpleJson.DeserializeObject(json);
            }
            catch (SerializationException)
            {
                return null;
            }
        }
    }
}
