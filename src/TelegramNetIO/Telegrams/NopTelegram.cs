using BosMon.Data.Serialization;
using BosMon.Data.Telegrams;


namespace TelegramNetIO.Telegrams
{
    /// <summary>
    /// Keep-alive telegram whose only content is an empty value under the nop tag.
    /// </summary>
    public class NopTelegram : IBosMonSerializable
    {
        public void GetSerializedData(IBosMonSerializationWriter writer, IBosMonSerializationAdditionalInfo additionalInfo)
        {
            ITelegramSerializationAdditionalInfo tInfo = additionalInfo as ITelegramSerializationAdditionalInfo;
            // Without telegram info the non-numeric tag is used.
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
