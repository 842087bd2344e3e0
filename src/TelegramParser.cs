/*
 * Turns a received telegram, given either as a key/value dictionary or as an XML document with
 * root "t", into one of four telegram types chosen by its protocol number. Both methods follow the
 * same steps. They read each field and record it in a CommState bit set, convert the timestamp to
 * ticks, then check the bits the chosen protocol needs before building the telegram. A missing
 * required field, an unparsable number or an unknown protocol yields false with the telegram left
 * null.
 */
using BosMon.Data.Telegrams;
using BosMon.Utils;
using System.Collections.Generic;
using System.Xml;
using BosMon.Xml;

internal static class TelegramParser
{
    /// <summary>
    /// One bit per field seen during parsing; the Mask values are the field sets each protocol
    /// requires, and a telegram passes only when (state &amp; mask) == mask.
    /// </summary>
    private enum CommState
    {
        Timestamp = 1,
        Sender = 2,
        Protocol = 4,
        Flags = 8,
        Receivers = 16,
        Message = 32,
        SubFunction = 64,
        Supplement = 128,
        Code = 256,
        /// <summary>
        /// Timestamp, sender, protocol and flags, which every handled protocol requires.
        /// </summary>
        Mask1 = Timestamp | Sender | Protocol | Flags,
        /// <summary>
        /// Mask1 plus subfunction and supplement, checked for protocol 2.
        /// </summary>
        Mask2 = Mask1 | SubFunction | Supplement,
        /// <summary>
        /// Mask1 plus receivers and message, checked for protocol 3.
        /// </summary>
        Mask3 = Mask1 | Receivers | Message
    }

    /// <summary>
    /// Create telegram from json
    /// </summary>

    public static bool TryParseDictionary(IDictionary<string, object> json, int channel, out ITelegram telegram, out long ts)
    {
        // ts stays -1 whenever the method returns before the timestamp step that follows the loop.
        CommState commState = 0;
        telegram = null;
        ts = -1;

        try
        {
            // Absent keys keep these defaults; a missing protocol leaves 0, which no case below
            // accepts.
            int protocol = 0;
            uint flags = 0;
            long timestamp = 0L;
            string sender = null;
            string receivers = null;
            string message = null;
            string code = null;
            byte subFunction = 0;
            byte supplement = 0;

            // Keys are matched case-sensitively and unknown keys are ignored; a repeated key
            // overwrites the earlier value.
            foreach (KeyValuePair<string, object> pair in json)
            {
                // A null value, even under an unknown key, rejects the whole telegram, as a
                // numeric field that fails to parse does.
                if (pair.Value == null)
                    return false;
                string value = pair.Value.ToString();

                switch (pair.Key)
                {
                    case "sender":
                        sender = pair.Value.ToString();
                        commState |= CommState.Sender;
                        break;

                    case "protocol":
                        if (!int.TryParse(value, out protocol))
                            return false;
                        commState |= CommState.Protocol;
                        break;

                    case "flags":
                        if (!uint.TryParse(value, out flags))
                            return false;
                        commState |= CommState.Flags;
                        break;

                    case "timestamp":
                        if (!long.TryParse(value, out timestamp))
                            return false;

                        // Values from 1 up to uint.MaxValue - 1 are taken as Unix seconds and
                        // scaled to milliseconds; larger ones are taken as milliseconds already.
                        // For example 1700000000 becomes 1700000000000, while 1700000000000 is
                        // left as is. Zero and negative values pass through unscaled.
                        if (timestamp < uint.MaxValue && timestamp > 0)
                            timestamp *= 1000;

                        // From here on the stored value is a tick count, not milliseconds.
                        timestamp = Misc.ConvertFromUnixTimestampMilli(timestamp, false).Ticks;

                        commState |= CommState.Timestamp;
                        break;

                    case "receivers":
                        receivers = value;
                        commState |= CommState.Receivers;
                        break;

                    case "message":
                        message = value;
                        commState |= CommState.Message;
                        break;

                    case "subfunction":
                        if (!byte.TryParse(value, out subFunction))
                            return false;
                        commState |= CommState.SubFunction;
                        break;

                    case "supplement":
                        if (!byte.TryParse(value, out supplement))
                            return false;
                        commState |= CommState.Supplement;
                        break;

                    case "code":
                        code = value;
                        commState |= CommState.Code;
                        break;
                }
            }

            // ts was set to -1 above, so only bit 0x10000000 of flags decides here. When that bit
            // is clear, ts reports the parsed time and the telegram gets a unique timestamp from
            // the telegram sources instead; when it is set, both use the parsed time.
            if ((flags & 0x10000000) == 0 && ts <= 0)
            {
                ts = timestamp;
                timestamp = AppContext.GetTelegramSources().GetUniqueTimestamp();
            }
            else
                ts = timestamp;


            // Any protocol other than 1, 2, 3 or 5 leaves the switch and returns false.
            switch (protocol)
            {
                case 5:
                    // Protocol 5 checks only Mask1, so code is passed as null when its key was
                    // absent.
                    if ((commState & CommState.Mask1) != CommState.Mask1)
                        return false;

                    telegram = new ZveiDtmfTelegram(timestamp, sender, code, flags, channel, null);
                    return true;

                case 1:
                    if ((commState & CommState.Mask1) != CommState.Mask1)
                        return false;

                    telegram = new ZveiTelegram(timestamp, sender, flags, channel, null);
                    return true;

                case 2:
                    if ((commState & CommState.Mask2) != CommState.Mask2)
                        return false;

                    // receivers is not part of Mask2, so it is passed as null when its key was
                    // absent.
                    telegram = new FmsTelegram(timestamp, sender, subFunction, supplement, flags, channel, receivers, null);
                    return true;

                case 3:
                    if ((commState & CommState.Mask3) != CommState.Mask3)
                        return false;

                    telegram = new PocsagTelegram(timestamp, sender, receivers, message, flags, channel, null);
                    return true;
            }

        }
        catch (XmlException e)
        {
            // Only XmlException is caught; other exceptions leave the method, and the out values
            // keep whatever was assigned before the throw.
            BosMonLog.WriteLine(LogSeverity.Error, "TelegramNetIO", "Received a malformed telegram", "Failed to parse message. The message will be ignored. Details: " + e.Message);
        }

        // Reached for an unknown protocol or after a logged XmlException.
        return false;
    }

    /// <summary>
    /// Create telegram from xml
    /// </summary>

    public static bool TryParseXml(string s, int channel, out ITelegram telegram, out long ts)
    {
        // Applies the same field handling, timestamp scaling and protocol checks as
        // TryParseDictionary, but reads the child elements of an XML document.
        CommState commState = 0;
        telegram = null;
        ts = -1;

        try
        {
            int protocol = 0;
            uint flags = 0;
            long timestamp = 0L;
            string sender = null;
            string receivers = null;
            string message = null;
            string code = null;
            byte subFunction = 0;
            byte supplement = 0;

            FastXMLNode x = new FastXMLDocument(s).RootNode;

            // A root element with any other name returns false without logging.
            if (x.Name != "t")
                return false;

            // Only direct children are read, by element name; unknown elements are ignored and a
            // repeated element overwrites the earlier one.
            foreach (FastXMLNode node in x.SubNodes)
            {
                switch (node.Name)
                {
                    case "sender":
                        sender = node.Value;
                        commState |= CommState.Sender;
                        break;

                    case "protocol":
                        if (!int.TryParse(node.Value, out protocol))
                            return false;
                        commState |= CommState.Protocol;
                        break;

                    case "flags":
                        if (!uint.TryParse(node.Value, out flags))
                            return false;
                        commState |= CommState.Flags;
                        break;

                    case "timestamp":
                        if (!long.TryParse(node.Value, out timestamp))
                            return false;

                        if (timestamp < uint.MaxValue && timestamp > 0)
                            timestamp *= 1000;

                        timestamp = Misc.ConvertFromUnixTimestampMilli(timestamp, false).Ticks;

                        commState |= CommState.Timestamp;
                        break;

                    case "receivers":
                        receivers = node.Value;
                        commState |= CommState.Receivers;
                        break;

                    case "message":
                        message = node.Value;
                        commState |= CommState.Message;
                        break;

                    case "subfunction":
                        if (!byte.TryParse(node.Value, out subFunction))
                            return false;
                        commState |= CommState.SubFunction;
                        break;

                    case "supplement":
                        if (!byte.TryParse(node.Value, out supplement))
                            return false;
                        commState |= CommState.Supplement;
                        break;

                    case "code":
                        code = node.Value;
                        commState |= CommState.Code;
                        break;
                }
            }

            // Same flag rule as in TryParseDictionary.
            if ((flags & 0x10000000) == 0 && ts <= 0)
            {
                ts = timestamp;
                timestamp = AppContext.GetTelegramSources().GetUniqueTimestamp();
            }
            else
                ts = timestamp;

            switch (protocol)
            {
                case 5:
                    if ((commState & CommState.Mask1) != CommState.Mask1)
                        return false;

                    telegram = new ZveiDtmfTelegram(timestamp, sender, code, flags, channel, null);
                    return true;

                case 1:
                    if ((commState & CommState.Mask1) != CommState.Mask1)
                        return false;

                    telegram = new ZveiTelegram(timestamp, sender, flags, channel, null);
                    return true;

                case 2:
                    if ((commState & CommState.Mask2) != CommState.Mask2)
                        return false;

                    telegram = new FmsTelegram(timestamp, sender, subFunction, supplement, flags, channel, receivers, null);
                    return true;

                case 3:
                    if ((commState & CommState.Mask3) != CommState.Mask3)
                        return false;

                    telegram = new PocsagTelegram(timestamp, sender, receivers, message, flags, channel, null);
                    return true;
            }
        }
        catch (XmlException e)
        {
            BosMonLog.WriteLine(LogSeverity.Error, "TelegramNetIO", "Received a malformed telegram", "Failed to parse message. The message will be ignored. Details: " + e.Message);
        }

        // Reached for an unknown protocol or after a logged XmlException.
        return false;
    }

}
