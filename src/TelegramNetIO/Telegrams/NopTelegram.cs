/*
 * Serializes a keep-alive as one empty-string value named nop between writer.Begin and writer.End,
 * taking the Numeric flag from telegram serialization info when present; it reports no object
 * name.
 */
using BosMon.Data.Serialization;
using BosMon.Data.Telegrams;


namespace TelegramNetIO.Telegrams
{
    public class NopTelegram : IBosMonSerializable
    {
        // Both tag sets name the keep-alive "nop", as HttpXmlTelegramPage.CreateChunkedNop writes it.
        private const string TELEGRAM_TAG_NAME_NOP = "nop";
        private const string TELEGRAM_TAG_NAME_NOP_NUMERIC = "nop";

        public void GetSerializedData(IBosMonSerializationWriter writer, IBosMonSerializationAdditionalInfo additionalInfo)
        {
            ITelegramSerializationAdditionalInfo tInfo = additionalInfo as ITelegramSerializationAdditionalInfo;
            // Null info, or info that is not telegram serialization info, counts as non-numeric.
            bool numeric = (tInfo != null) ? tInfo.Numeric : false;

            writer.Begin();
            writer.Write((numeric ? TELEGRAM_TAG_NAME_NOP_NUMERIC : TELEGRAM_TAG_NAME_NOP), string.Empty);
            writer.End();
        }

        public string GetSerializedObjectName(IBosMonSerializationAdditionalInfo additionalInfo)
        {
            return null;
        }
    }
}
