using System;
using System.Drawing;
using System.Windows.Forms;
using BosMon.Data;
using System.Runtime.CompilerServices;


/// <summary>
/// Plug-in entry that names the legacy telegram source and opens its settings dialog; the app
/// context is held to announce the sources it builds, edits and deletes.
/// </summary>
sealed class WebSocketInputProvider : ITelegramInputProvider
{

    AppContext context;


    public WebSocketInputProvider(AppContext p)
    {

        context = p;

    }



    public Image Image
    {
        get
        {
            return IconResources.GetProviderImage();
        }
    }



    public string Name
    {
        get
        {
            return "TelegramNetIO";
        }
    }


    public string Category
    {
        get
        {
            return "Legacy";
        }
    }



    public string Description
    {
        get
        {
            return "Telegram.Net client 1.2+ support";
        }
    }


    /// <summary>
    /// The source must be a WebSocketInChannel or the cast throws. Stored prefs change only when
    /// the dialog returns OK.
    /// </summary>
    public DialogResult EditSettings(ITelegramSource itelegramsource)
    {

        RangeAlarmPrefs teleNetIOSettings = ((WebSocketInChannel)itelegramsource).GetConfig();

        using AlarmSettingsForm dlgTelegramNetIO = new AlarmSettingsForm(teleNetIOSettings);

        DialogResult r = dlgTelegramNetIO.ShowDialog();

        if (r == DialogResult.OK)
        {
            // Copying into the existing prefs object keeps every holder of that reference in step
            // with the edit.
            teleNetIOSettings.CopyFrom(dlgTelegramNetIO.GetCurrentSettings());
            context.DoCallAllSourcesSourceUpdated((WebSocketInChannel)itelegramsource);
        }

        return r;

    }


    /// <summary>
    /// Builds prefs and a source with default settings; it is announced, not yet started.
    /// </summary>
    public ITelegramSource CreateSettings()
    {

        RangeAlarmPrefs teleNetIOSettings = new RangeAlarmPrefs();

        WebSocketInChannel channel = new WebSocketInChannel(context, teleNetIOSettings);

        context.DoCallAllSourcesSourceAdded(channel, false);

        return channel;

    }



    public void DeleteSettings(ITelegramSource itelegramsource)
    {

        WebSocketInChannel channel = (WebSocketInChannel)itelegramsource;

        context.DoCallAllSourcesSourceRemoved(channel);

    }


}
