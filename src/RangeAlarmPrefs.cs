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
    private DemodWaveBML.RangeAlarm.RangeAlarmConfiguration _rangeAlarmConfiguration;
    public enum LOAD_MODES { ALL, HOURS, LINES };
    /// <summary>
    /// Basiskonstruktor
    /// </summary>
    public RangeAlarmPrefs()
        : base(ChannelBase.AlarmState.NETWORKIO)
    {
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
            // was never written; then a plain-text file name from older settings is encrypted in
            // place, since LoadSettings always decrypts it.
            string FileName = aStorage.ReadString(STR_FilenameVar, string.Empty);
            if(FileName != string.Empty)
            {
                aStorage.Write(STR_FilenameVar, SettingsCipher.Encrypt(FileName));
            }
        }

        // The template must be applied before the section is read and before LoadSettings runs, so
        // the storage knows the declared keys, defaults and sections.
        GetStorage().ApplyTemplate(this);
        // The range-alarm configuration works on its own storage section, declared in Sections;
        // the parameterless constructor builds one without any storage.
        _rangeAlarmConfiguration = new DemodWaveBML.RangeAlarm.RangeAlarmConfiguration(GetStorage().GetSection(INT_RangeAlarmCfgvar));
        LoadSettings();
    }

    /// <summary>
    /// Liefert die RangeAlarm-Config, die während der Laufzeit verwendet wird
    /// und persistent für das nächste Laden geschrieben wird
    /// </summary>
    /// <returns></returns>
    public DemodWaveBML.RangeAlarm.RangeAlarmConfiguration GetRangeAlarmConfiguration ()
    {
        return _rangeAlarmConfiguration;
    }

    private string _ReportPath = string.Empty;
    public string GetReportPath()
    {  
        return _ReportPath;
    }

    public void SetReportPath(string aPath)
    {
        _ReportPath = aPath;
        // Every setter updates the field and at once writes the value under its storage key; the
        // key names do not match the property names, so keep them in step with LoadSettings,
        // SaveSettings and the variable lists.
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_HttpAutoLoadPathVar, aPath);
    }

    private bool _AlarmEnabled = false;
    public bool IsAlarmEnabled()
    {
        return _AlarmEnabled;
    }
    public void SetAlarmEnabled(bool aAlarmEnabled)
    {
        _AlarmEnabled = aAlarmEnabled;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_AutoLoadVar, aAlarmEnabled);
    }

    private bool _SoundEnabled = false;
    public bool IsSoundEnabled()
    {
        return _SoundEnabled;
    }
    public void SetSoundEnabled(bool aSoundEnabled)
    {
        _SoundEnabled = aSoundEnabled;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_HttpHourSplitVar, aSoundEnabled);
    }

    private bool _AutoStart = false;
    public bool IsAutoStart()
    {
        return _AutoStart;
    }
    public void SetAutoStart(bool aAutoStart)
    {
        _AutoStart = aAutoStart;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_HttpLineSplitVar, aAutoStart);
    }

    private string _Title = string.Empty;
    public string GetTitle()
    {
        return _Title;
    }
    public void SetTitle(string aTitle)
    {
        _Title = aTitle;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_TimestampVar, aTitle);
    }

    private string _Filename = string.Empty;
    /// <summary>
    /// Gibt den letzten zu ladenden Dateinamen zurück
    /// </summary>
    /// <returns></returns>
    public string GetFileName()
    {
        return _Filename;
    }
    public void SetFileName(string aFilename)
    {
        _Filename = aFilename;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_FilenameVar, SettingsCipher.Encrypt(aFilename));
    }

    private bool _StrictLoad = false;
    public bool IsStrictLoad()
    {
        return _StrictLoad;
    }
    public void SetStrictLoad(bool aStrictLoad)
    {
        _StrictLoad = aStrictLoad;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_LoadHourVar, aStrictLoad);
    }

    private LOAD_MODES _LoadMode = LOAD_MODES.ALL;
    public LOAD_MODES GetLoadMode()
    {
        return _LoadMode;
    }
    public void SetLoadMode(LOAD_MODES aLoadMode)
    {
        _LoadMode = aLoadMode;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_LoadModeVar, (int)aLoadMode);
    }

    private int _MaxCount = 0;
    public int GetMaxCount()
    {
        return _MaxCount;
    }
    public void SetMaxCount(int aMaxCount)
    {
        // Negative counts are refused; zero is allowed.
        if(aMaxCount < 0)
        {
            throw new BosMonArgumentException();
        }
        _MaxCount = aMaxCount;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_LoadFromVar, aMaxCount);
    }
    private int _MinCount = 0;
    public int GetMinCount()
    {
        return _MinCount;
    }
    public void SetMinCount(int aMinCount)
    {
        if(aMinCount < 0)
        {
            throw new BosMonArgumentException();
        }
        _MinCount = aMinCount;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), STR_LoadToVar, aMinCount);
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
        // Only strictly positive intervals are allowed, because the defaults of 30000 ms and 90000
        // ms replace anything else on load.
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
        // Only the two input modes are allowed; any other alarm state throws and leaves the mode
        // unchanged.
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


    public void CopyFrom(RangeAlarmPrefs aConf)
    {
        base.CopyFrom(aConf);
        _StrictLoad = aConf.IsStrictLoad();
        _MaxCount = aConf.GetMaxCount();
        _LoadMode = aConf.GetLoadMode();
        _MinCount = aConf.GetMinCount();
        _Filename = aConf.GetFileName();
        _ReportPath = aConf.GetReportPath();
        _SoundEnabled = aConf.IsSoundEnabled();
        _AutoStart = aConf.IsAutoStart();
        _AlarmEnabled = aConf.IsAlarmEnabled();
        _Title = aConf.GetTitle();
        _Flagged = aConf.IsFlagged();
        _EnabledByDefault = aConf.IsEnabledByDefault();
        _TimeoutMs = aConf.GetTimeoutMs();
        _RetryIntervalMs = aConf.GetRetryIntervalMs();
        // Goes through the base setter, so the mode is taken over without the NETWORKIO/FILEIO
        // check of SetMode.
        SetKind(aConf.GetKind());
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
        base.LoadSettings();
        IBosMonConfigurationStorage Storage = GetStorage();
        if(Storage != null)
        {
            _SoundEnabled = Storage.ReadBoolean (STR_HttpHourSplitVar);
            _AlarmEnabled = Storage.ReadBoolean (STR_AutoLoadVar);
            _AutoStart = Storage.ReadBoolean (STR_HttpLineSplitVar);
            _EnabledByDefault = Storage.ReadBoolean(STR_LoadBackupVar);
            _Title = Storage.ReadString(STR_TimestampVar);
            _Flagged = Storage.ReadBoolean(STR_SkipDistribution);
            try
            {
                // The stored name is always encrypted; an unreadable value leaves the previous
                // file name in place and only shows an error box, so loading goes on.
                _Filename = SettingsCipher.Decrypt (Storage.ReadString(STR_FilenameVar));
            }
            catch(Exception)
            {
                BosMonErrorBox.Show("Fehler beim Laden des letzten Dateinamens");
            }
            _ReportPath = Storage.ReadString(STR_HttpAutoLoadPathVar);

            _StrictLoad = Storage.ReadBoolean (STR_LoadHourVar);

            _MaxCount = Storage.ReadInteger (STR_LoadFromVar);
            _MinCount = Storage.ReadInteger (STR_LoadToVar);
            // Negative counts from storage are clamped to 0, matching the rule that SetMaxCount
            // and SetMinCount throw on negative values.
            if(_MaxCount < 0)
                { _MaxCount = 0; } 
            if(_MinCount < 0)
                { _MinCount = 0; }
            // The mode is written as an int (for example ALL = 0, HOURS = 1, LINES = 2) but read
            // back as a string, so parsing must accept the number text; on failure strict loading
            // is switched off and the mode falls back to ALL.
            if(!EnumEx.TryParse <LOAD_MODES>(Storage.ReadString (STR_LoadModeVar), out _LoadMode))
            {
                BosMonLog.WriteLine(LogSeverity.WARN, "TelegramNetIO", "LoadSettings", "Lade-Modus konnte nicht gelesen werden.");
                _StrictLoad = false;
                _LoadMode = LOAD_MODES.ALL;
            }

            _TimeoutMs = Storage.ReadInteger(STR_SendBufferedKeyInterval);
            if(_TimeoutMs <= 0)
            {
                // Zero or negative stored intervals are replaced by the defaults, 30000 ms here
                // and 90000 ms below, through the setters, which also write the default back to
                // storage.
                SetTimeoutMs(30000);
            }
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
        base.SaveSettings();
        IBosMonConfigurationStorage Storage = GetStorage();
        if(Storage != null)
        {
            Storage.Write (STR_AutoLoadVar, _AlarmEnabled);
            Storage.Write (STR_HttpHourSplitVar, _SoundEnabled);
            Storage.Write (STR_HttpLineSplitVar, _AutoStart);
            Storage.Write (STR_TimestampVar, _Title);
            Storage.Write (STR_FilenameVar, SettingsCipher.Encrypt(_Filename));
            Storage.Write (STR_HttpAutoLoadPathVar, _ReportPath);

            Storage.Write (STR_LoadHourVar, _StrictLoad);
            Storage.Write (STR_LoadFromVar, _MaxCount);
            Storage.Write (STR_LoadToVar, _MinCount);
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
            // Declares this class's boolean keys with their defaults ahead of the base class keys;
            // a key read or written above but missing here has no declared default.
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
            return ArrayEx.Merge (
                                new TKeyVal<bool>[]{new TKeyVal<bool>(INT_RangeAlarmCfgvar, true)},
                                base.Sections);

        }
    }

}
#endregion
