using System;
using System.Drawing;
using System.Windows.Forms;
using BosMon.Data;
using System.Runtime.CompilerServices;


/// <summary>
/// Plug-in entry that names the legacy telegram source and opens its settings dialog; the app
/// context is held only to build new sources.
/// </summary>
sealed class TelegramInputProvider4 : ITelegramInputProvider
{

    AppContext context;


    public TelegramInputProvider4(AppContext p)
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
    /// The source must be a TelegramSourceAdapter or the cast throws. Stored prefs change only when
    /// the dialog returns OK.
    /// </summary>
    public DialogResult EditSettings(ITelegramSource itelegramsource)
    {

        RangeAlarmPrefs teleNetIOSettings = ((TelegramSourceAdapter)itelegramsource).GetPrefs();

        AlarmSettingsForm dlgTelegramNetIO = new AlarmSettingsForm(teleNetIOSettings);

        DialogResult r = dlgTelegramNetIO.ShowDialog();

        if (r == DialogResult.OK)
        {
            // Copying into the existing prefs object keeps every holder of that reference in step
            // with the edit.
            teleNetIOSettings.CopyFrom(dlgTelegramNetIO.GetCurrentSettings());
        }

        return r;

    }


    /// <summary>
    /// Builds prefs and an adapter, yet the caller always receives null from this method.
    /// </summary>
    public ITelegramSource CreateSettings()
    {

        RangeAlarmPrefs teleNetIOSettings = new RangeAlarmPrefs();

        TelegramSourceAdapter teleNetIOTelegramProvider = new TelegramSourceAdapter(context, teleNetIOSettings);

        return null;

    }



    public void DeleteSettings(ITelegramSource itelegramsource)
    {

        TelegramSourceAdapter teleNetIOTelegramProvider = (TelegramSourceAdapter)itelegramsource;

    }


}
