namespace TelegramNetIO.Resources
{
    /// <summary>Resource strings: the keys of a stored mobile event, the same AlarmEventWrapper writes.</summary>
    internal static partial class Resources
    {
        public const string strStoredEvent = "me";
        public const string strStoredEventCode = "1";
        public const string strStoredEventId = "i";
        public const string strStoredEventIdCode = "Id";
        public const string strStoredEventSpeech = "s";
        public const string strStoredEventSpeechCode = "Speech";
        public const string strStoredEventRingtone = "n";
        public const string strStoredEventRingtoneCode = "Ringtone";
        public const string strStoredEventDescription = "d";
        public const string strStoredEventDescriptionCode = "Description";
        public const string strStoredEventFlags = "flags";
        public const string strStoredEventFlagsCode = "Flags";
        public const string strStoredEventResponse = "r";
        public const string strStoredEventResponseCode = "Response";
        public const string strStoredEventContent = "t";
    }
}
