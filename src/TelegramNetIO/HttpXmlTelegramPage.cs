/*
 * Builds the XML text an HTTP page streams to clients, and sends chunked keep-alive and timestamp
 * messages. Each builder chooses between two XML namespaces on the numericTags flag. The timestamp
 * variants convert the given time to Unix milliseconds through Misc.ConvertToUnixTimestampMilli
 * before writing it. CreateTelegram serializes a whole telegram with the BosMon XML writer, using
 * its SHOULD_ALWAYS_SKIP empty-element option.
 */
using BosMon.Data.Serialization;
using BosMon.Data.Telegrams;
using BosMon.Utils;
using HttpServer;
using HttpServer.Components.BosMon;
using System;
using System.Collections.Generic;
using Unosquare.Labs.EmbedIO;
using Unosquare.Labs.EmbedIO.Modules;
using System.Threading.Tasks;
using BosMon.Data.Variables;
using System.Threading;

namespace TelegramNetIO
{
    public abstract class HttpXmlTelegramPage : HttpTelegramPageBase
    {
        /// <summary>
        /// Content type passed with both chunked replies sent from this class.
        /// </summary>
        public const string RESPONSE_CONTENT_TYPE_UTF8 = "text/xml; charset=utf-8";

        protected HttpXmlTelegramPage(string moduleName) : base(moduleName)
        {
        }

        /// <summary>
        /// XML declaration for UTF-8, ending in a line break.
        /// </summary>
        public const string XML_HELLO = @"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""yes""?>
";


        /// <summary>
        /// Writes one nop element as a chunk; numericTags selects its namespace.
        /// </summary>
        public static async Task SendChunkedNopAsync(IBosMonHttpListenerContext context, bool numericTags, CancellationToken ct)
        {
            await context.RespondChunkedAsync(CreateChunkedNop(numericTags), RESPONSE_CONTENT_TYPE_UTF8, ct).ConfigureAwait(false);
        }
        /// <summary>
        /// Writes one timestamp element as a chunk; ConfigureAwait(false) lets the continuation run
        /// off the caller's synchronization context.
        /// </summary>
        public static async Task SendChunkedTimestampAsync(IBosMonHttpListenerContext context, bool numericTags, long timestamp, CancellationToken ct)
        {
            await context.RespondChunkedAsync(CreateChunkedTimestamp(numericTags, timestamp), RESPONSE_CONTENT_TYPE_UTF8, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// The element name comes from the telegram for the same info object, so name and content
        /// are built with the same numericTags and extensionIds.
        /// </summary>
        public static string CreateTelegram(ITelegram telegram, List<int> extensionIds, bool numericTags)
        {

            BosMonXmlSerializationWriter xmlWriter = new BosMonXmlSerializationWriter(BosMonXmlSerializationWriter.EMPTY_ELEMENT_OPTIONS.SHOULD_ALWAYS_SKIP);
            TelegramSerializationAdditionalInfo info = new TelegramSerializationAdditionalInfo(numericTags, extensionIds);

            return xmlWriter.Serialize(telegram, telegram.GetSerializedObjectName(info), info);
        }

        /// <summary>
        /// Each returned element ends in a line break, in both namespaces.
        /// </summary>
        public static string CreateChunkedNop(bool numericTags)
        {
            if (numericTags) return @"<nop xmlns=""http://www.bosmon.com/19993"" />
";
            return @"<nop xmlns=""http://www.bosmon.com/2006/telegram"" />
";

        }
        /// <summary>
        /// Adds the time as a timestamp attribute in Unix milliseconds; without the numeric flag
        /// the default telegram namespace is used.
        /// </summary>
        public static string CreateChunkedNop(bool numericTags, long timestamp)
        {
            if (numericTags) return @"<nop xmlns=""http://www.bosmon.com/19993"" timestamp=""" + Misc.ConvertToUnixTimestampMilli(timestamp, false).ToString() + @""" />
";
            return @"<nop xmlns=""http://www.bosmon.com/2006/telegram"" timestamp=""" + Misc.ConvertToUnixTimestampMilli(timestamp, false).ToString() + @""" />
";
        }

        /// <summary>
        /// The numeric form puts the Unix milliseconds in a timestamp attribute and uses 0 as
        /// element text, while the other form puts the milliseconds as the element text itself.
        /// </summary>
        public static string CreateChunkedTimestamp(bool numericTags, long timestamp)
        {
            if (numericTags) return @"<timestamp xmlns=""http://www.bosmon.com/19993"" timestamp=""" + Misc.ConvertToUnixTimestampMilli(timestamp, false).ToString() + @""" >0</timestamp>
";
            return @"<timestamp xmlns=""http://www.bosmon.com/2006/telegram"">" + Misc.ConvertToUnixTimestampMilli(timestamp, false).ToString() + @"</timestamp>
";
        }

    }
}
