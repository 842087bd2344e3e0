/*
 * Supplies the provider's fixed name, category, description and image, and creates, edits and
 * deletes socket-channel descriptors. After each descriptor or settings change, the host is told
 * through the matching DoCallAllSources method.
 */
using System.Windows.Forms;
using BosMon.Data;
using TelegramNetIO;

/// <summary>
/// Telegram source provider
/// </summary>
sealed class SettingsProvider : ITelegramInputProvider
{
    private readonly AppContext mContext;

    public SettingsProvider(AppContext context)
    {
        mContext = context;
    }

    public System.Drawing.Image Image
    {
        get
        {
            return IconResources.GetTCPServerImage();
        }
    }
    public string Name
    {
        get
        {
            return Common.PROVIDER_NAME;
        }
    }
    public string Category
    {
        get
        {
            return Common.PROVIDER_CATEGORY;
        }
    }
    public string Description
    {
        get
        {
            return Common.PROVIDER_DESCRIPTION;
        }
    }
    public DialogResult EditSettings(ITelegramSource source)
    {
        // Throws InvalidCastException when source is not a TelegramSocketChannel or its settings
        // are not SettingsData.
        TelegramSocketChannel descriptor = (TelegramSocketChannel) source;
        SettingsData set = (SettingsData) descriptor.GetSettings();

        // Open dialog
        using SettingsEditor dialog = new SettingsEditor(set);
        // Cancel and Ignore leave the stored settings and the registered descriptor unchanged; only OK
        // writes back.
        DialogResult result = dialog.ShowDialog(); 
        if (result == DialogResult.OK)
        {
            // Copies into the object the descriptor returned instead of replacing it.
            set.CopyFrom(dialog.GetSettings());
            // Re-registers the descriptor so the host picks up the new settings.
            mContext.DoCallAllSourcesSourceUpdated(descriptor);
        }
        return result;
    }

    public ITelegramSource CreateSettings()
    {
        // A new channel starts from default SettingsData, and the host is told about it before the
        // descriptor is returned.
        SettingsData set = new SettingsData();
        TelegramSocketChannel descriptor = new TelegramSocketChannel(mContext, set);
        mContext.DoCallAllSourcesSourceAdded(descriptor, false);
        return descriptor;
    }

    public void DeleteSettings(ITelegramSource source)
    {
        TelegramSocketChannel descriptor = (TelegramSocketChannel) source;

        // Only notifies the host, and nothing is asked of the user here.
        mContext.DoCallAllSourcesSourceRemoved(descriptor);
    }
}
