// Stand-in for the host program's API (JSON reading): objects become JsonObject, arrays JsonArray,
// whole numbers long, other numbers double; malformed text throws SerializationException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;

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
            int index = 0;
            object value = ParseValue(json, ref index);
            SkipWhitespace(json, ref index);
            if (index != json.Length)
                throw Invalid(index);
            return value;
        }

        private static object ParseValue(string json, ref int index)
        {
            SkipWhitespace(json, ref index);
            if (index >= json.Length)
                throw Invalid(index);
            char c = json[index];
            if (c == '{')
                return ParseObject(json, ref index);
            if (c == '[')
                return ParseArray(json, ref index);
            if (c == '"')
                return ParseString(json, ref index);
            if (c == '-' || char.IsDigit(c))
                return ParseNumber(json, ref index);
            foreach (var literal in new[] { ("true", (object)true), ("false", (object)false), ("null", (object)null) })
            {
                if (string.CompareOrdinal(json, index, literal.Item1, 0, literal.Item1.Length) == 0)
                {
                    index += literal.Item1.Length;
                    return literal.Item2;
                }
            }
            throw Invalid(index);
        }

        private static JsonObject ParseObject(string json, ref int index)
        {
            var value = new JsonObject();
            index++;
            SkipWhitespace(json, ref index);
            if (index < json.Length && json[index] == '}')
            {
                index++;
                return value;
            }
            while (true)
            {
                SkipWhitespace(json, ref index);
                if (index >= json.Length || json[index] != '"')
                    throw Invalid(index);
                string key = ParseString(json, ref index);
                SkipWhitespace(json, ref index);
                Expect(json, ref index, ':');
                value[key] = ParseValue(json, ref index);
                SkipWhitespace(json, ref index);
                if (index < json.Length && json[index] == ',')
                {
                    index++;
                    continue;
                }
                Expect(json, ref index, '}');
                return value;
            }
        }

        private static JsonArray ParseArray(string json, ref int index)
        {
            var value = new JsonArray();
            index++;
            SkipWhitespace(json, ref index);
            if (index < json.Length && json[index] == ']')
            {
                index++;
                return value;
            }
            while (true)
            {
                value.Add(ParseValue(json, ref index));
                SkipWhitespace(json, ref index);
                if (index < json.Length && json[index] == ',')
                {
                    index++;
                    continue;
                }
                Expect(json, ref index, ']');
                return value;
            }
        }

        private static string ParseString(string json, ref int index)
        {
            var text = new StringBuilder();
            index++;
            while (index < json.Length)
            {
                char c = json[index++];
                if (c == '"')
                    return text.ToString();
                if (c != '\\')
                {
                    text.Append(c);
                    continue;
                }
                if (index >= json.Length)
                    break;
                char escaped = json[index++];
                switch (escaped)
                {
                    case 'b': text.Append('\b'); break;
                    case 'f': text.Append('\f'); break;
                    case 'n': text.Append('\n'); break;
                    case 'r': text.Append('\r'); break;
                    case 't': text.Append('\t'); break;
                    case 'u':
                        if (index + 4 > json.Length || !int.TryParse(json.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
                            throw Invalid(index);
                        text.Append((char)code);
                        index += 4;
                        break;
                    default: text.Append(escaped); break;
                }
            }
            throw Invalid(index);
        }

        private static object ParseNumber(string json, ref int index)
        {
            int start = index;
            while (index < json.Length && "+-0123456789.eE".IndexOf(json[index]) >= 0)
                index++;
            string number = json.Substring(start, index - start);
            if (long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long whole))
                return whole;
            if (double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out double fraction))
                return fraction;
            throw Invalid(start);
        }

        private static void SkipWhitespace(string json, ref int index)
        {
            while (index < json.Length && char.IsWhiteSpace(json[index]))
                index++;
        }

        private static void Expect(string json, ref int index, char c)
        {
            if (index >= json.Length || json[index] != c)
                throw Invalid(index);
            index++;
        }

        private static Exception Invalid(int index)
        {
            return new SerializationException("Invalid JSON string at position " + index);
        }
    }
}
