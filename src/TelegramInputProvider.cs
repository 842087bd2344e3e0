/*
 * Exposes the API telegram input to the host, with a fixed name, category and icon. It creates,
 * edits and removes ChannelSource channels and reports each change to the AppContext.
 */
using BosMon.Data;
using System;
using System.Drawing;
using System.Windows.Forms;

using Resources = TelegramNetIO.Resources.Resources;

sealed class TelegramInputProvider : ITelegramInputProvider
{
    private AppContext _context;

    public TelegramInputProvider(AppContext context)
    {
        this._context = context;
    }

    public System.Drawing.Image Image { get { return IconResources.GetWebServerImage(); } }

    public string Name { get { return Resources.strAPIName; } }

    public string Category { get { return Resources.strAPICategory; } }

    public string Description { get { return Resources.strAPIName; } }

    public DialogResult EditSettings(ITelegramSource input)
    {
        ChannelSource channel = (ChannelSource)input;
        ConfigTemplate prefs = (ConfigTemplate)channel.GetSettings();
        using SettingsDialog settings = new SettingsDialog(this._context, prefs);
        DialogResult ret = settings.ShowDialog();
        // Only an OK result copies the dialog's settings into the channel's template and tells all
        // sources about the update; cancelling leaves the template untouched.
        if (ret == DialogResult.OK)
        {
            prefs.CopyFrom(settings.GetSource());
            this._context.DoCallAllSourcesSourceUpdated(channel);
        }
        return ret;
    }

    public ITelegramSource CreateSettings()
    {
        ConfigTemplate prefs = new ConfigTemplate();
        ChannelSource channel = new ChannelSource(this._context, prefs, this);
        this._context.DoCallAllSourcesSourceAdded(channel, false);
        return channel;
    }

    public void DeleteSettings(ITelegramSource input)
    {
        ChannelSource channel = (ChannelSource)input;
        // Only notifies the context of the removal; the channel itself is not otherwise changed
        // here.
        this._context.DoCallAllSourcesSourceRemoved(channel);
    }
}
