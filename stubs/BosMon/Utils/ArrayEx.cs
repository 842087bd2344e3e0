// Stand-in for the host program's API (array helpers): only the members the plug-in calls.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BosMon.Utils
{
    public static class ArrayEx
    {
        /// <summary>The items of first, then those of second; a null array counts as empty (both null gives null).</summary>
        public static T[] Merge<T>(T[] first, T[] second)
        {
            if (first == null)
                return second;
            if (second == null)
                return first;
            return first.Concat(second).ToArray();
        }

        /// <summary>The items as text joined by separator; a null list gives an empty text.</summary>
        public static string Concat<T>(string separator, IEnumerable<T> values, bool skipEmpty)
        {
            if (values == null)
                return string.Empty;
            IEnumerable<string> texts = values.Select(v => System.Convert.ToString(v, CultureInfo.InvariantCulture));
            return string.Join(separator, skipEmpty ? texts.Where(t => t.Length > 0) : texts);
        }

        /// <summary>The numbers in a list joined by the separator text; parts that are no number are left out.</summary>
        public static int[] ExplodeInt(string separator, string text)
        {
            var numbers = new List<int>();
            foreach (string part in (text ?? string.Empty).Split(new[] { separator }, System.StringSplitOptions.None))
            {
                if (int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
                    numbers.Add(number);
            }
            return numbers.ToArray();
        }
    }
}
