using System;
using System.Windows.Forms;
using System.Drawing;
using BosMon;
using BosMon.Data;
using BosMon.Exceptions;

/// <summary>
/// Der Publish/Subscribe-Telegrammprovider für Netzwerk-Sources
/// </summary>
internal sealed class TelegramStreamProvider : ITelegramInputProvider
{
    private AppContext _Context;
    /// <summary>
    /// Konstruktor
    /// </summary>
    public TelegramStreamProvider (AppContext aContext)
    {
        _Context = aContext;
    }

    /// <summary>
    /// Liefert das Bild des Providers
    /// </summary>
    public Image Image
    {
        get { return IconResources.GetWaveIcon(); }
    }

    /// <summary>
    /// Liefert den Namen, wie er im Drop-Down-Menü zur Auswahl zur Verfügung steht
    /// </summary>
    public string Name
    {
        get { return "Netzwerk"; }
    }

    /// <summary>
    /// Liefert die Kategorie
    /// </summary>
    public string Category
    {
        get { return "TCP/IP"; }
    }

    public string Description
    {
        get { return "Netzwerk"; }
    }

    /// <summary>
    /// Öffnet einen Editor zum Bearbeiten der Settings
    /// </summary>
    /// <param name="aSource">Der zu bearbeitende Source</param>
    /// <returns></returns>
    public DialogResult EditSettings(ITelegramSource aSource)
    {
        // Only channels created by this provider are expected; any other ITelegramSource makes the
        // cast throw InvalidCastException.
        TelegramStreamChannel Channel = (TelegramStreamChannel)aSource;
        MonitorSettingsTemplate Settings = Channel.GetConfig();
        //Der Settingseditor für den Source
        using LoadSettingsDialog Editor = new LoadSettingsDialog(Settings);
        DialogResult Result = Editor.ShowDialog();
        if(Result == DialogResult.OK)
        {
            // The edited copy is only taken over on OK, and only then are other sources told about
            // the update; on cancel the settings stay untouched.
            Settings.CopyFrom(Editor.GetSettings());
            _Context.DoCallAllSourcesSourceUpdated(Channel);
        }
        return Result;
    }

    /// <summary>
    /// Erzeugt einen neuen Source mit default-Einstellungen
    /// </summary>
    /// <returns></returns>
    public ITelegramSource CreateSettings()
    {
        MonitorSettingsTemplate Settings = new MonitorSettingsTemplate();
        //Neuer Source
        TelegramStreamChannel Channel = new TelegramStreamChannel(_Context, Settings);
        // The new source starts from default settings and is announced with the flag set to false.
        _Context.DoCallAllSourcesSourceAdded(Channel, false);
        return Channel;
    }

    /// <summary>
    /// Löscht einen Source
    /// </summary>
    /// <param name="aSource"></param>
    public void DeleteSettings(ITelegramSource aSource)
    {
        TelegramStreamChannel Channel = (TelegramStreamChannel)aSource;
        // Removal is only announced through the context; no settings are deleted here.
        _Context.DoCallAllSourcesSourceRemoved(Channel);
    }
}
