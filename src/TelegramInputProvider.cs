using BosMon.Data;
using System;
using System.Drawing;
using System.Windows.Forms;

using Resources = TelegramNetIO.Resources.Resources;

sealed class TelegramInputProvider : ITelegramInputProvider
{
    private AppContext _prot;

    public TelegramInputProvider(AppContext prot)
    {
        this._prot = prot;
    }

    public System.Drawing.Image Image { get { return IconResources.bag(); } }

    public string Name { get { return Resources.strAPIName; } }

    public string Category { get { return Resources.strAPICategory; } }

    public string Description { get { return Resources.strAPIName; } }

    /// <summary>
    /// Changes are copied into the channel's settings only when the dialog returns OK, so
    /// cancelling leaves the stored settings untouched.
    /// </summary>
    public DialogResult EditSettings(ITelegramSource input)
    {
        ChannelSource win32 = (ChannelSource)input;
        ConfigTemplate prefs = (ConfigTemplate)win32.GetSettings();
        using SettingsDialog settings = new SettingsDialog(this._prot, prefs);
        DialogResult ret = settings.ShowDialog();
        if (ret == DialogResult.OK)
        {
            prefs.CopyFrom(settings.GetSource());
            this._prot.DoCallAllSourcesSourceUpdated(win32);
        }
        return ret;
    }

    public ITelegramSource CreateSettings()
    {
        // The new channel starts from default settings and is passed to the context together with
        // this provider.
        ConfigTemplate prefs = new ConfigTemplate();
        ChannelSource win32 = new ChannelSource(this._prot, prefs, this);
        this._prot.DoCallAllSourcesSourceAdded(win32, false);
        return win32;
    }

    public void DeleteSettings(ITelegramSource input)
    {
        ChannelSource win32 = (ChannelSource)input;
        this._prot.DoCallAllSourcesSourceRemoved(win32);
    }
}
