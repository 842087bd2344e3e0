/*
 * Holds the persisted settings of one channel as typed fields and keeps them in step with an
 * IBosMonConfigurationStorage. Each setter updates its field and then passes the new value to the
 * storage under its key. LoadSettings reads every key back into the fields, and SaveSettings
 * writes all fields at once. The Bool/Int/Long/String variable properties and Sections list the
 * keys and defaults this template declares, merged with those of AlarmSettings. A range alarm
 * configuration object lives in its own storage section and follows the storage when it is
 * replaced. The password is encrypted with SettingsCipher whenever it is written and decrypted
 * when it is loaded.
 */
using System;
using System.Windows.Forms;
using BosMon;
using BosMon.Data;
using BosMon.Exceptions;
using BosMon.Gui;
using BosMon.Prefs;
using BosMon.Utils;

#region //IConfigurationTemplate
/// <summary>
/// Template für die Konfiguration. Die Settings werden aus einem
/// <s>BosMon.Prefs.IBosMonConfigurationStorage</s> geladen und
/// in dieses geschrieben.
/// </summary>
internal sealed class RangeAlarmPrefs : AlarmSettings, IBosMonConfigurationTemplate
{
    /// <summary>
    /// Each key is tied to one field only through its setter, LoadSettings, SaveSettings and the
    /// variable arrays below. The key text does not follow the field names: for example, _Password
    /// is stored under STR_FilenameVar. Changing a key means updating all of these places.
    /// </summary>
    private const string STR_AutoLoadVar = "WebSocket.AlarmEnabled";
    private const string STR_FilenameVar = "WebSocket.FileName";
    private const string STR_HttpAutoLoadPathVar = "WebSocket.ReportPath";
    private const string STR_HttpHourSplitVar = "WebSocket.SoundEnabled";
    private const string STR_HttpLineSplitVar = "WebSocket.AutoStart";
    private const string STR_TimestampVar = "WebSocket.Title";
    private const string STR_LoadHourVar = "WebSocket.StrictLoad";
    private const string STR_LoadModeVar = "WebSocket.LoadMode";
    private const string STR_LoadFromVar = "WebSocket.MaxCount";
    private const string STR_LoadToVar = "WebSocket.MinCount";
    private const string STR_LoadBackupVar = "WebSocket.EnabledByDefault";
    private const string STR_SendBufferedKeyInterval = "WebSocket.Timeout";
    private const string STR_AliveTimeoutVar = "WebSocket.RetryInterval";
    private const string STR_SkipDistribution = "WebSocket.Flagged";
    /// <summary>Section that holds the range alarm configuration.</summary>
    private const string INT_RangeAlarmCfgvar = "WebSocket.RangeAlarm";
    /// <summary>What reading STR_AutoLoadVar gives while the key was never written.</summary>
    private const string _AutoLoadVar = "WebSocket.AlarmEnabled.Unset";
    /// <summary>
    /// Created in both constructors, so it is never null after construction; SetStorage and
    /// CopyFrom dereference it without a check.
    /// </summary>
    private DemodWaveBML.RangeAlarm.RangeAlarmConfiguration _rangeAlarmConfiguration;
    /// <summary>
    /// Stored as the member's int value, so reordering or inserting members changes how existing
    /// stored values are read back.
    /// </summary>
    public enum LOAD_MODES { ALL, HOURS, LINES };
    /// <summary>
    /// Basiskonstruktor
    /// </summary>
    public RangeAlarmPrefs()
        : base(ChannelBase.AlarmState.NETWORKIO)
    {
        // No storage is passed here, so the range alarm configuration starts without a section,
        // and every field keeps its initializer until LoadSettings or CopyFrom runs.
        _rangeAlarmConfiguration = new DemodWaveBML.RangeAlarm.RangeAlarmConfiguration();
    }
    /// <summary>
    /// Aus dem Storage laden
    /// </summary>
    /// <param name="aStorage"></param>
    public RangeAlarmPrefs(IBosMonConfigurationStorage aStorage)
        : base(aStorage, ChannelBase.AlarmState.FILEIO)
    {
        //Kompatibilität: fehlt die Variable noch, wird der Dateiname verschlüsselt zurückgeschrieben
        if(aStorage.ReadString(STR_AutoLoadVar, _AutoLoadVar) == _AutoLoadVar)
        {
            // Only reached when the stored auto-load flag still equals its default, i.e. the key
            // was never written; then a plain-text password from older settings is encrypted in
            // place, since LoadSettings always decrypts it.
            string FileName = aStorage.ReadString(STR_FilenameVar, string.Empty);
            // An empty stored name is left untouched, so nothing is written for channels that
            // never had one.
            if(FileName != string.Empty)
            {
                aStorage.Write(STR_FilenameVar, SettingsCipher.Encrypt(FileName));
            }
        }

        // The template is applied to the storage before the section is fetched and LoadSettings
        // reads values, so the keys and defaults declared below are known to the storage first.
        GetStorage().ApplyTemplate(this);
        // Uses the section named by INT_RangeAlarmCfgvar, which the Sections property declares.
        _rangeAlarmConfiguration = new DemodWaveBML.RangeAlarm.RangeAlarmConfiguration(GetStorage().GetSection(INT_RangeAlarmCfgvar));
        // Overwrites the field initializers with the stored values; the storage constructor passes
        // FILEIO to the base, while the parameterless one passes NETWORKIO.
        LoadSettings();
    }

    /// <summary>
    /// Liefert die RangeAlarm-Config, die während der Laufzeit verwendet wird
    /// und persistent für das nächste Laden geschrieben wird
    /// </summary>
    /// <returns></returns>
    public DemodWaveBML.RangeAlarm.RangeAlarmConfiguration GetRangeAlarmConfiguration ()
    {
        // Returns the field itself, so changes made by the caller go into the object that
        // SetStorage and CopyFrom keep tied to the storage section.
        return _rangeAlarmConfiguration;
    }

    private string _Path = string.Empty;
    public string GetPath()
    {  
        return _Path;
    }

    public void SetPath(string aPath)
    {
        _Path = aPath;
        // Every setter follows this order: first update the field, then hand the value and its key
        // to WriteIfNotNull with the current storage, so the in-memory value and the stored value
        // change together.
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_HttpAutoLoadPathVar, aPath);
    }

    private bool _ProxyEnabled = false;
    public bool IsProxyEnabled()
    {
        return _ProxyEnabled;
    }
    public void SetProxyEnabled(bool aProxyEnabled)
    {
        _ProxyEnabled = aProxyEnabled;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_AutoLoadVar, aProxyEnabled);
    }

    private bool _Secure = false;
    public bool IsSecure()
    {
        return _Secure;
    }
    public void SetSecure(bool aSecure)
    {
        _Secure = aSecure;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_HttpHourSplitVar, aSecure);
    }

    private bool _AuthenticationEnabled = false;
    public bool IsAuthenticationEnabled()
    {
        return _AuthenticationEnabled;
    }
    public void SetAuthenticationEnabled(bool aAuthenticationEnabled)
    {
        _AuthenticationEnabled = aAuthenticationEnabled;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_HttpLineSplitVar, aAuthenticationEnabled);
    }

    private string _UserName = string.Empty;
    public string GetUserName()
    {
        return _UserName;
    }
    public void SetUserName(string aUserName)
    {
        _UserName = aUserName;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_TimestampVar, aUserName);
    }

    private string _Password = string.Empty;
    /// <summary>
    /// Gibt den letzten zu ladenden Dateinamen zurück
    /// </summary>
    /// <returns></returns>
    public string GetPassword()
    {
        return _Password;
    }
    public void SetPassword(string aPassword)
    {
        _Password = aPassword;
        // The storage only ever receives the encrypted form, while GetPassword returns the plain
        // text; LoadSettings reverses this with SettingsCipher.Decrypt.
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_FilenameVar, SettingsCipher.Encrypt(aPassword));
    }

    private bool _ReloadOnChange = false;
    public bool IsReloadOnChange()
    {
        return _ReloadOnChange;
    }
    public void SetReloadOnChange(bool aReloadOnChange)
    {
        _ReloadOnChange = aReloadOnChange;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_LoadHourVar, aReloadOnChange);
    }

    private LOAD_MODES _LoadMode = LOAD_MODES.ALL;
    public LOAD_MODES GetLoadMode()
    {
        return _LoadMode;
    }
    public void SetLoadMode(LOAD_MODES aLoadMode)
    {
        _LoadMode = aLoadMode;
        // Written as an int but read back in LoadSettings as a string and parsed, so the stored
        // text is the number, e.g. "1" for HOURS.
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_LoadModeVar, (int)aLoadMode);
    }

    private int _HourCount = 0;
    public int GetHourCount()
    {
        return _HourCount;
    }
    public void SetHourCount(int aHourCount)
    {
        // Zero is allowed. A negative value throws before the field is assigned, so the previous
        // value and the stored value stay unchanged.
        if(aHourCount < 0)
        {
            throw new BosMonArgumentException();
        }
        _HourCount = aHourCount;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_LoadFromVar, aHourCount);
    }
    private int _LineCount = 0;
    public int GetLineCount()
    {
        return _LineCount;
    }
    public void SetLineCount(int aLineCount)
    {
        // Same rule as SetHourCount: 0 is accepted, -1 throws and leaves the field and storage as
        // they were.
        if(aLineCount < 0)
        {
            throw new BosMonArgumentException();
        }
        _LineCount = aLineCount;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_LoadToVar, aLineCount);
    }

    private bool _EnabledByDefault = true;
    public bool IsEnabledByDefault()
    {
        return _EnabledByDefault;
    }
    public void SetEnabledByDefault(bool aEnabledByDefault)
    {
        _EnabledByDefault = aEnabledByDefault;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_LoadBackupVar, aEnabledByDefault);
    }

    private int _TimeoutMs = 30000;
    /// <summary>
    /// Liefert die Zeit in Millisekunden
    /// </summary>
    /// <returns></returns>
    public int GetTimeoutMs()
    {
        return _TimeoutMs;
    }
    public void SetTimeoutMs(int aTimeoutMs)
    {
        // Zero is rejected along with negatives: 0 throws, 1 is accepted and stored.
        if(aTimeoutMs <= 0)
            { throw new BosMonArgumentException("Intervall muss größer als Null sein."); }
        _TimeoutMs = aTimeoutMs;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_SendBufferedKeyInterval, aTimeoutMs);
    }


    private int _RetryIntervalMs = 90000;
    /// <summary>
    /// Liefert den Zeitraum in Millisekunden
    /// </summary>
    /// <returns></returns>
    public int GetRetryIntervalMs()
    {
        return _RetryIntervalMs;
    }
    public void SetRetryIntervalMs(int aRetryIntervalMs)
    {
        if(aRetryIntervalMs <= 0)
            { throw new BosMonArgumentException("Intervall muss größer als Null sein."); }
        _RetryIntervalMs = aRetryIntervalMs;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_AliveTimeoutVar, aRetryIntervalMs);
    }




    /// <summary>
    /// Liefert den Modus
    /// </summary>
    /// <returns></returns>
    public ChannelBase.AlarmState GetMode()
    {
        return GetKind();
    }
    public void SetMode(ChannelBase.AlarmState aMode)
    {
        // Only these two kinds are accepted; any other AlarmState throws and leaves the current
        // kind unchanged.
        if(aMode == ChannelBase.AlarmState.NETWORKIO || aMode == ChannelBase.AlarmState.FILEIO)
        {
            SetKind(aMode);
        }
        else throw new BosMonArgumentException();
    }


    /// <summary>
    /// internal getter
    /// </summary>
    /// <returns></returns>
    public override IBosMonConfigurationStorage GetStorage()
    {
        // Only delegates to the base, but exists so the template interface exposes the storage.
        return base.GetStorage();
    }

    /// <summary>
    /// internal setter
    /// </summary>
    /// <param name="aConf"></param>
    public override void SetStorage(IBosMonConfigurationStorage aConf)
    {
        //Wir sind die Template, also muss das Storage das Template auschecken
        if(aConf != null)
            { aConf.ApplyTemplate (this); }
        // The new storage gets the template applied before it is attached to the base. With null,
        // ApplyTemplate is skipped and the range alarm configuration's Storage becomes null
        // through the null-conditional below.
        base.SetStorage(aConf);
        // The range alarm configuration moves to the new storage's section too, so it is saved
        // with the channel.
        _rangeAlarmConfiguration.Storage = aConf?.GetSection(INT_RangeAlarmCfgvar);
    }

    private bool _Flagged = false;
    public bool IsFlagged()
    { return _Flagged; }
    public void SetFlagged(bool aFlagged)
    {
        _Flagged = aFlagged;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_SkipDistribution, aFlagged);
    }


    /// <summary>
    /// Copies the values into fields directly rather than through the setters, so none of the
    /// setter checks run here (negative counts or a zero timeout are copied as they are). The
    /// password is copied in plain text and is only encrypted by the closing SaveSettings.
    /// </summary>
    public void CopyFrom(RangeAlarmPrefs aConf)
    {
        base.CopyFrom(aConf);
        _ReloadOnChange = aConf.IsReloadOnChange();
        _HourCount = aConf.GetHourCount();
        _LoadMode = aConf.GetLoadMode();
        _LineCount = aConf.GetLineCount();
        _Password = aConf.GetPassword();
        _Path = aConf.GetPath();
        _Secure = aConf.IsSecure();
        _AuthenticationEnabled = aConf.IsAuthenticationEnabled();
        _ProxyEnabled = aConf.IsProxyEnabled();
        _UserName = aConf.GetUserName();
        _Flagged = aConf.IsFlagged();
        _EnabledByDefault = aConf.IsEnabledByDefault();
        _TimeoutMs = aConf.GetTimeoutMs();
        _RetryIntervalMs = aConf.GetRetryIntervalMs();
        // SetKind is used instead of SetMode, so the kind is copied without the NETWORKIO/FILEIO
        // restriction.
        SetKind(aConf.GetKind());
        // Imports into the existing configuration object instead of replacing it, so it stays tied
        // to this instance's storage section.
        _rangeAlarmConfiguration.Import(aConf._rangeAlarmConfiguration);

        // The fields above were assigned directly without writing to storage, so everything is
        // persisted here in one go.
        SaveSettings ();
    }

    /// <summary>
    /// Gets called by the storage on load.
    /// </summary>
    protected override void LoadSettings()
    {
        // Base values are loaded first. If GetStorage returns null, every field of this class
        // keeps its current value.
        base.LoadSettings();
        IBosMonConfigurationStorage Storage = GetStorage();
        if(Storage != null)
        {
            _Secure = Storage.ReadBoolean (STR_HttpHourSplitVar);
            _ProxyEnabled = Storage.ReadBoolean (STR_AutoLoadVar);
            _AuthenticationEnabled = Storage.ReadBoolean (STR_HttpLineSplitVar);
            _EnabledByDefault = Storage.ReadBoolean(STR_LoadBackupVar);
            _UserName = Storage.ReadString(STR_TimestampVar);
            _Flagged = Storage.ReadBoolean(STR_SkipDistribution);
            try
            {
                // If reading or decrypting throws, an error box is shown, _Password keeps its
                // previous value, and loading goes on with the remaining keys.
                _Password = SettingsCipher.Decrypt (Storage.ReadString(STR_FilenameVar));
            }
            catch(Exception)
            {
                BosMonErrorBox.Show("Fehler beim Laden des letzten Dateinamens");
            }
            _Path = Storage.ReadString(STR_HttpAutoLoadPathVar);

            _ReloadOnChange = Storage.ReadBoolean (STR_LoadHourVar);

            // Negative values from storage are clamped only in the fields below; unlike the
            // timeout handling, nothing is written back to storage.
            _HourCount = Storage.ReadInteger (STR_LoadFromVar);
            _LineCount = Storage.ReadInteger (STR_LoadToVar);
            // Negative counts from storage are clamped to 0, matching the rule that SetHourCount
            // and SetLineCount throw on negative values.
            if(_HourCount < 0)
                { _HourCount = 0; } 
            if(_LineCount < 0)
                { _LineCount = 0; }
            // The mode is written as an int (for example ALL = 0, HOURS = 1, LINES = 2) but read
            // back as a string, so parsing must accept the number text; on failure reloading
            // is switched off and the mode falls back to ALL.
            if(!EnumEx.TryParse <LOAD_MODES>(Storage.ReadString (STR_LoadModeVar), out _LoadMode))
            {
                BosMonLog.WriteLine(LogSeverity.WARN, "TelegramNetIO", "LoadSettings", "Lade-Modus konnte nicht gelesen werden.");
                _ReloadOnChange = false;
                _LoadMode = LOAD_MODES.ALL;
            }

            // A stored timeout of 0 or less is replaced through SetTimeoutMs. That setter also
            // writes the default back, so a stored -5 becomes 30000 both in the field and in
            // storage.
            _TimeoutMs = Storage.ReadInteger(STR_SendBufferedKeyInterval);
            if(_TimeoutMs <= 0)
            {
                SetTimeoutMs(30000);
            }
            // Same handling as the timeout: a stored value of 0 or less is replaced with 90000,
            // and the setter persists it.
            _RetryIntervalMs = Storage.ReadInteger(STR_AliveTimeoutVar);
            if(_RetryIntervalMs <= 0)
                {SetRetryIntervalMs(90000); }
        }
    }

    /// <summary>
    /// Do save the things. Called by persistent storage before writing begins
    /// </summary>
    protected override void SaveSettings()
    {
        // Base settings are saved first. When there is no storage, nothing of this class is
        // written.
        base.SaveSettings();
        IBosMonConfigurationStorage Storage = GetStorage();
        if(Storage != null)
        {
            Storage.Write (STR_AutoLoadVar, _ProxyEnabled);
            Storage.Write (STR_HttpHourSplitVar, _Secure);
            Storage.Write (STR_HttpLineSplitVar, _AuthenticationEnabled);
            Storage.Write (STR_TimestampVar, _UserName);
            // Encrypted on every save, including an empty password; the constructor's
            // compatibility step is the only place that skips empty values.
            Storage.Write (STR_FilenameVar, SettingsCipher.Encrypt(_Password));
            Storage.Write (STR_HttpAutoLoadPathVar, _Path);

            Storage.Write (STR_LoadHourVar, _ReloadOnChange);
            Storage.Write (STR_LoadFromVar, _HourCount);
            Storage.Write (STR_LoadToVar, _LineCount);
            // The cast gives the enum's int value; LoadSettings parses that text back.
            Storage.Write (STR_LoadModeVar, (int)_LoadMode);

            Storage.Write (STR_LoadBackupVar, _EnabledByDefault);

            Storage.Write (STR_SendBufferedKeyInterval, _TimeoutMs);
            Storage.Write (STR_AliveTimeoutVar, _RetryIntervalMs);

            Storage.Write(STR_SkipDistribution, _Flagged);
        }
    }
    /// <summary>
    /// Liefert verfügbare Variablen im <see cref="BosMon.Prefs.IBosMonConfigurationStorage">Storage</see>
    /// </summary>
    override public TKeyVal<bool>[] BoolVariables
    {
        get
        {
            // These defaults match the field initializers: all false except STR_LoadBackupVar,
            // which is true like _EnabledByDefault. The base class's bool keys are merged in.
            return ArrayEx.Merge(
                            new TKeyVal<bool>[]{
                                    new TKeyVal<bool>(STR_HttpLineSplitVar, false),
                                    new TKeyVal<bool>(STR_HttpHourSplitVar, false),
                                    new TKeyVal<bool>(STR_AutoLoadVar, false),
                                    new TKeyVal<bool>(STR_LoadHourVar, false),
                                    new TKeyVal<bool>(STR_LoadBackupVar, true),
                                    new TKeyVal<bool>(STR_SkipDistribution, false)
                                    },
                            base.BoolVariables);
        }
    }
    override public TKeyVal<int>[] IntVariables
    {
        get
        {
            // These defaults match the fields and the fallbacks in LoadSettings: 30*1000 = 30000
            // for the timeout and 90*1000 = 90000 for the retry interval. STR_LoadModeVar defaults
            // to 0, which is LOAD_MODES.ALL.
            return ArrayEx.Merge(
                                new TKeyVal<int>[]{
                                    new TKeyVal<int>(STR_LoadToVar, 0),
                                    new TKeyVal<int>(STR_LoadFromVar, 0),
                                    new TKeyVal<int>(STR_LoadModeVar, 0),
                                    new TKeyVal<int>(STR_SendBufferedKeyInterval, 30*1000),
                                    new TKeyVal<int>(STR_AliveTimeoutVar, 90*1000)
                                    },
                                base.IntVariables);
        }
    }
    /// <summary>
    /// Liefert verfügbare Variablen im 
    /// <see cref="BosMon.Prefs.IBosMonConfigurationStorage">Storage</see>
    /// </summary>
    override public TKeyVal<long>[] LongVariables
    {
        get
        {
            // This class adds no long keys and passes the base class's list through unchanged.
            return base.LongVariables;
        }
    }
    /// <summary>
    /// Liefert verfügbare Variablen im 
    /// <see cref="BosMon.Prefs.IBosMonConfigurationStorage">Storage</see>
    /// </summary>
    override public TKeyVal<string>[] StringVariables
    {
        get
        {
            // The three string keys default to empty; STR_FilenameVar holds the encrypted
            // password.
            return ArrayEx.Merge (
                                new TKeyVal<string>[]{
                                    new TKeyVal<string>(STR_FilenameVar, string.Empty),
                                    new TKeyVal<string>(STR_TimestampVar, string.Empty),
                                    new TKeyVal<string>(STR_HttpAutoLoadPathVar, string.Empty)
                                    },
                                base.StringVariables);
        }
    }
    /// <summary>
    /// Liefert die Sektionen im <see cref="BosMon.Prefs.IBosMonConfigurationStorage">Storage</see>
    /// </summary>
    override public TKeyVal<bool>[] Sections
    {
        get
        {
            // Declares the range alarm section read in the storage constructor and in SetStorage,
            // along with the base class's sections.
            return ArrayEx.Merge (
                                new TKeyVal<bool>[]{new TKeyVal<bool>(INT_RangeAlarmCfgvar, true)},
                                base.Sections);

        }
    }

}
#endregion
