/*
 * Exposes only a login name for a mobile event recipient.
 */
using BosMon.Data.Serialization;


namespace TelegramNetIO
{
    public interface IMobileEventRecipient
    {
        string LoginName { get; }
    }
}
