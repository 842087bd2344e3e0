// Stand-in for the host program's API (web pages): helpers for URLs.
namespace HttpPages
{
    public static class Misc
    {
        /// <summary>True for a non-empty text of letters, digits and "-._~" only, which a URL path carries as it is.</summary>
        public static bool IsUrlPartValid(string part)
        {
            if (string.IsNullOrEmpty(part))
                return false;
            foreach (char c in part)
            {
                if (!(c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9' || c == '-' || c == '.' || c == '_' || c == '~'))
                    return false;
            }
            return true;
        }
    }
}
