// Stand-in for the host program's API, pending: the smallest FilterList the filter editor stand-in
// needs; the settings model brings the real one (then this file goes).
namespace TelegramFilter.Filter
{
    public class FilterList
    {
    }
}
