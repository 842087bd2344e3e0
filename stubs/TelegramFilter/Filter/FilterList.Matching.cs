// Stand-in for the host program's API (telegram filter lists): how a list judges a telegram. A
// rule is an address pattern (`*` any characters, `?` one), led by `-` to reject or `+` (or
// nothing) to accept; the first rule whose pattern fits the telegram's address decides.
using BosMon.Data.Telegrams;
using System.Text.RegularExpressions;

namespace TelegramFilter.Filter
{
    public partial class FilterList
    {
        public enum MATCH
        {
            NO_MATCH = 0,
            ACCEPTED = 1,
            REJECTED = 2
        }

        public MATCH Matching(ITelegram telegram)
        {
            foreach (string rule in rules)
            {
                bool reject = rule.StartsWith("-");
                string pattern = rule.TrimStart('-', '+');
                if (Regex.IsMatch(telegram.Address ?? string.Empty, "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$"))
                    return reject ? MATCH.REJECTED : MATCH.ACCEPTED;
            }
            return MATCH.NO_MATCH;
        }
    }
}
