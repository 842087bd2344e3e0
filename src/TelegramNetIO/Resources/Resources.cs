/*
 * Fixed strings shared across the plug-in: storage keys for the HTTP API settings, and the web
 * input channel's provider names. They also cover the query argument names and the telegram type
 * values, the media types, and the texts of bad request and internal error answers. The last group
 * is the keys of a stored mobile event. Nothing here is computed; the strings matter where they
 * must match what clients send or what storage already holds.
 */
namespace TelegramNetIO.Resources
{
    /// <summary>The plug-in's resource strings.</summary>
    internal static class Resources
    {
        // The storage keys of the channel settings.
        public const string strHTTPAPIHostPersistence = "HttpApi.Host";
        /// <summary>
        /// These keys sit beside the host key in the same settings, so changing a string loses the
        /// value stored under it.
        /// </summary>
        public const string strHTTPAPIPortPersistence = "HttpApi.Port";
        public const string strHTTPAPIEnabledPersistence = "HttpApi.Enabled";

        // The web input channel: provider names, request arguments, media types and the 400 messages.
        public const string strAPIName = "Web Server";
        public const string strAPICategory = "Network";

        /// <summary>
        /// The error texts below quote typ, target, funcdata, callerid, fmssrcisi and fmsdstisi by
        /// name. Renaming an argument here also needs its message changed.
        /// </summary>
        public const string HttpConstCommandQsArgTyp = "typ";
        public const string HttpConstCommandQsArgTarget = "target";
        public const string HttpConstCommandQsArgCallerID = "callerid";
        public const string HttpConstCommandQsArgFuncData = "funcdata";
        public const string HttpConstCommandQsArgFmsSrcISI = "fmssrcisi";
        public const string HttpConstCommandQsArgFmsDstISI = "fmsdstisi";
        public const string HttpConstCommandQsArgCapcode = "capcode";
        public const string HttpConstCommandQsArgMessage = "message";

        /// <summary>
        /// The type values, one of which matches typ. Two of them are ZVEI, and the DTMF one has
        /// its own message about target and funcdata.
        /// </summary>
        public const string HttpConstCommandQsArgTypValueZveiType1 = "zvei";
        public const string HttpConstCommandQsArgTypValueZveiType2 = "zvei-dtmf";
        public const string HttpConstCommandQsArgTypValueFmsType = "fms";
        public const string HttpConstCommandQsArgTypValuePocsagType = "pocsag";

        public const string HttpConstMimeXml = "application/xml";
        public const string HttpConstMimeTextXml = "text/xml";
        public const string HttpConstMimeJson = "application/json";
        public const string HttpConstMimeUrlFormEncoded = "application/x-www-form-urlencoded";

        public const string HttpBadRequestArgumentTypNotFound = "The argument 'typ' is missing or names no known telegram type.";
        public const string HttpBadRequestArgumentTargetInvalid = "The argument 'target' is missing or not a valid address for the telegram type.";
        public const string HttpBadRequestArgumentTargetInvalid2 = "The argument 'target' or 'funcdata' is not valid for a ZVEI DTMF telegram.";
        public const string HttpBadRequestArgumentCallerIDNotNumeric = "The argument 'callerid' is missing or not a number.";
        /// <summary>
        /// Both FMS messages give 0 to 255, the range of one byte, for status and direction alike.
        /// </summary>
        public const string HttpBadRequestArgumentFmsStatusNotNumeric = "The argument 'fmssrcisi' (FMS status) is missing or not a number from 0 to 255.";
        public const string HttpBadRequestArgumentFmsDirectionNotNumeric = "The argument 'fmsdstisi' (FMS direction) is missing or not a number from 0 to 255.";
        public const string HttpBadRequestBodyXmlFormatUnrecognized = "The request body is not in a recognized format.";
        public const string HttpBadRequestWebSocketNotJsonCanceling = "The message is not a JSON telegram; the connection is closed.";
        public const string HttpBadRequestBosMonNotCompatVersion = "The telegram type is not supported by this version.";
        public const string HttpInternalServerErrorWhileParsing = "Internal error while parsing the request.";

        // The keys of a stored mobile event, the same AlarmEventWrapper writes.
        public const string strStoredEvent = "me";
        public const string strStoredEventCode = "1";
        /// <summary>
        /// From Id on, each field pairs a short key with a longer name in its Code constant; the
        /// content key stands alone. These keys must equal those AlarmEventWrapper writes, so
        /// changing one here alone breaks that match.
        /// </summary>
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
