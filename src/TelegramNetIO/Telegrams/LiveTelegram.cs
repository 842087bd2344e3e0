/*
 * Serializes a timestamp as one value named timestamp between writer.Begin and writer.End. The
 * Numeric flag is read from telegram serialization info when such info is passed. The class
 * reports no object name of its own.
 */
using BosMon.Data.Serialization;
using BosMon.Data.Telegrams;


namespace TelegramNetIO.Telegrams
{
    public class LiveTelegram : IBosMonSerializable
    {
        // Both tag sets name it "timestamp", as HttpXmlTelegramPage.CreateChunkedTimestamp writes it.
        private const string TELEGRAM_TAG_NAME_LIVE_TIMESTAMP = "timestamp";
        private const string TELEGRAM_TAG_NAME_LIVE_TIMESTAMP_NUMERIC = "timestamp";

        private long _timestamp;

        public LiveTelegram(long timestamp)
        {
            _timestamp = timestamp;
        }

        public void GetSerializedData(IBosMonSerializationWriter writer, IBosMonSerializationAdditionalInfo additionalInfo)
        {
            ITelegramSerializationAdditionalInfo tInfo = additionalInfo as ITelegramSerializationAdditionalInfo;
            // Null info, or info of any other type, falls back to the non-numeric tag.
            bool numeric = (tInfo != null) ? tInfo.Numeric : false;

            writer.Begin();
            writer.Write((numeric ? TELEGRAM_TAG_NAME_LIVE_TIMESTAMP_NUMERIC : TELEGRAM_TAG_NAME_LIVE_TIMESTAMP), _timestamp);
            writer.End();
        }

        public string GetSerializedObjectName(IBosMonSerializationAdditionalInfo additionalInfo)
        {
            // Returns null whatever info is passed.
            return null;
        }
    }
}
