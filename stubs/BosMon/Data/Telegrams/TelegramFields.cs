// Stand-in for the host program's API: the rules both telegram factories read fields by, the same
// as the plug-in's TelegramParser. Every kind needs timestamp, sender, protocol and flags; FMS (2)
// also subfunction and supplement; POCSAG (3) also receivers and message. A timestamp below
// uint.MaxValue is taken as Unix seconds, a larger one as Unix milliseconds.
using System;
using System.Globalization;
using BosMon.Utils;

namespace BosMon.Data.Telegrams
{
    internal sealed class TelegramFields
    {
        public const string TIMESTAMP = "timestamp";
        public const string SENDER = "sender";
        public const string PROTOCOL = "protocol";
        public const string FLAGS = "flags";
        public const string RECEIVERS = "receivers";
        public const string MESSAGE = "message";
        public const string SUBFUNCTION = "subfunction";
        public const string SUPPLEMENT = "supplement";
        public const string CODE = "code";

        public const int PROTOCOL_ZVEI = 1;
        public const int PROTOCOL_FMS = 2;
        public const int PROTOCOL_POCSAG = 3;
        public const int PROTOCOL_ZVEI_DTMF = 5;

        /// <summary>With this flag set the sender's time is kept even where a local one is asked for.</summary>
        public const uint FLAG_KEEP_TIMESTAMP = 0x10000000;

        private const int TIMESTAMP_BIT = 1, SENDER_BIT = 2, PROTOCOL_BIT = 4, FLAGS_BIT = 8, RECEIVERS_BIT = 16,
            MESSAGE_BIT = 32, SUBFUNCTION_BIT = 64, SUPPLEMENT_BIT = 128, CODE_BIT = 256;
        private const int REQUIRED_ALL = TIMESTAMP_BIT | SENDER_BIT | PROTOCOL_BIT | FLAGS_BIT;
        private const int REQUIRED_FMS = REQUIRED_ALL | SUBFUNCTION_BIT | SUPPLEMENT_BIT;
        private const int REQUIRED_POCSAG = REQUIRED_ALL | RECEIVERS_BIT | MESSAGE_BIT;

        private readonly string[] extensions = new string[TelegramExtensionManager.ExtCount];
        private int present;
        private bool hasUnknown;
        private bool malformed;
        private int protocol;
        private uint flags;
        private long timestamp;
        private string sender, receivers, message, code;
        private byte subfunction, supplement;

        public TelegramFields(string[] extensions)
        {
            if (extensions != null)
                Array.Copy(extensions, this.extensions, Math.Min(extensions.Length, this.extensions.Length));
        }

        /// <summary>Takes one field; a later field of the same name replaces the earlier one. A
        /// numeric field that does not parse fails the telegram.</summary>
        public void Add(string name, string value)
        {
            switch (name)
            {
                case TIMESTAMP: malformed |= !long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out timestamp); present |= TIMESTAMP_BIT; break;
                case SENDER: sender = value; present |= SENDER_BIT; break;
                case PROTOCOL: malformed |= !int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out protocol); present |= PROTOCOL_BIT; break;
                case FLAGS: malformed |= !uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out flags); present |= FLAGS_BIT; break;
                case RECEIVERS: receivers = value; present |= RECEIVERS_BIT; break;
                case MESSAGE: message = value; present |= MESSAGE_BIT; break;
                case SUBFUNCTION: malformed |= !byte.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out subfunction); present |= SUBFUNCTION_BIT; break;
                case SUPPLEMENT: malformed |= !byte.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out supplement); present |= SUPPLEMENT_BIT; break;
                case CODE: code = value; present |= CODE_BIT; break;
                default:
                    if (TelegramExtensionManager.GetInstance().TryGetExtIndex(name, out int extension))
                        extensions[extension] = value;
                    else
                        hasUnknown = true;
                    break;
            }
        }

        /// <param name="showUnknowns">A field that is neither a telegram field nor an extension fails the telegram.</param>
        /// <param name="assignLocalTimestamp">The telegram gets a new unique local timestamp unless its flags carry FLAG_KEEP_TIMESTAMP.</param>
        public bool TryCreate(int channel, bool showUnknowns, bool assignLocalTimestamp, out ITelegram telegram)
        {
            telegram = null;
            if (malformed || (showUnknowns && hasUnknown))
                return false;
            long ticks = timestamp;
            if (ticks < uint.MaxValue && ticks > 0)
                ticks *= 1000;
            ticks = Misc.ConvertFromUnixTimestampMilli(ticks, false).Ticks;
            if (assignLocalTimestamp && (flags & FLAG_KEEP_TIMESTAMP) == 0)
                ticks = UniqueTimestamp.Next();

            switch (protocol)
            {
                case PROTOCOL_ZVEI:
                    if ((present & REQUIRED_ALL) == REQUIRED_ALL)
                        telegram = new ZveiTelegram(ticks, sender, flags, channel, extensions);
                    break;
                case PROTOCOL_ZVEI_DTMF:
                    if ((present & REQUIRED_ALL) == REQUIRED_ALL)
                        telegram = new ZveiDtmfTelegram(ticks, sender, code, flags, channel, extensions);
                    break;
                case PROTOCOL_FMS:
                    if ((present & REQUIRED_FMS) == REQUIRED_FMS)
                        telegram = new FmsTelegram(ticks, sender, subfunction, supplement, flags, channel, receivers, extensions);
                    break;
                case PROTOCOL_POCSAG:
                    if ((present & REQUIRED_POCSAG) == REQUIRED_POCSAG)
                        telegram = new PocsagTelegram(ticks, sender, receivers, message, flags, channel, extensions);
                    break;
            }
            return telegram != null;
        }
    }
}
