/*
 * Read-only fields for a status value, timestamp, reference and comment.
 */
namespace TelegramNetIO
{
    public class MobileStatusResponse
    {
        public readonly string Value;
        public readonly long Timestamp;
        public readonly string Reference;
        public readonly string Comment;
    }
}
