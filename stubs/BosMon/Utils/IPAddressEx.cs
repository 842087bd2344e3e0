// Stand-in for the host program's API (utilities): addresses as the host's log writes them.
using System.Net;

namespace BosMon.Utils
{
    public static class IPAddressEx
    {
        /// <summary>An IPv4 address mapped into IPv6 is written as IPv4; null gives an empty text.</summary>
        public static string ToString(IPAddress address)
        {
            if (address == null)
                return string.Empty;
            return (address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address).ToString();
        }
    }
}
