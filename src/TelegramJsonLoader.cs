/*
 * Turns a JSON text into either an alarm event or a mobile event. Both overloads parse the text
 * and look for one fixed key in the root object. They wrap the object under that key together with
 * the variables, and pass telegram content to the description plug-in before returning true.
 * Without that key the out value is null and the result is false.
 */
using BosMon.Data.Telegrams;
using BosMon.Data.Variables;
using BosMon.Prefs;
using BosMon.Utils;
using AddTelegramDescriptions;

internal sealed class TelegramJsonLoader
{
    public static bool TryLoadTelegram(string json, IVariablesCollection variables, out AlarmEventWrapper telegram)
    {
        JsonObject root = SimpleJson.DeserializeObject<JsonObject>(json);
        if (root.ContainsKey(StringTable.Get(-1719601972)))
        {
            telegram = new AlarmEventWrapper((JsonObject)root[StringTable.Get(-1719601972)], variables);
            // Content that is not an ITelegram is returned without a description.
            if (telegram.Content is ITelegram)
                DescribeTelegram((ITelegram)telegram.Content);
            return true;
        }
        telegram = null;
        return false;
    }

    public static bool TryLoadTelegram(string json, IVariablesCollection variables, out MobileEvent telegram)
    {
        JsonObject root = SimpleJson.DeserializeObject<JsonObject>(json);
        if (root.ContainsKey(StringTable.Get(-1719601972)))
        {
            telegram = new MobileEvent((JsonObject)root[StringTable.Get(-1719601972)], variables);
            if (telegram.Content is ITelegram)
                DescribeTelegram((ITelegram)telegram.Content);
            return true;
        }
        telegram = null;
        return false;
    }

    private static void DescribeTelegram(ITelegram telegram)
    {
        AddTelegramDescriptionsPlugin.AddDescription(telegram);
    }
}
