/*
 * Holds the settings of one monitor channel and keeps them in step with a configuration storage.
 * Each setter updates its field and writes the value under a fixed key at once. LoadSettings reads
 * every key back with range checks, and SaveSettings writes them all. The BoolVariables,
 * IntVariables, StringVariables and Sections properties list those keys with their defaults in
 * front of the base class lists, and the object passes itself to the storage's ApplyTemplate
 * before anything is loaded. The storage-taking constructor may re-encrypt the stored secret
 * before loading, and the range alarm configuration follows the storage into its Progovator
 * section.
 */
using System;
using BosMon.Exceptions;
using BosMon.Prefs;
using BosMon.Utils;
using DemodWaveBML.RangeAlarm;

internal sealed class MonitorSettingsTemplate : AlarmSettings, IBosMonConfigurationTemplate
{
    public enum LOAD_MODES
    {
        ALL,
        HOURS,
        LINES
    }

    /// <summary>
    /// Created by each constructor; SetStorage points its Storage at the Progovator section of the
    /// new storage, or at null when the storage is null.
    /// </summary>
    private DemodWaveBML.RangeAlarm.RangeAlarmConfiguration rangeAlarmConfiguration;

    private string userName = string.Empty;

    private bool proxyEnabled;

    private bool secure;

    private bool authenticationEnabled;

    /// <summary>
    /// Kept as plain text in memory; only the SettingsCipher.Encrypt form is written to storage,
    /// under Application.CurrentLogFile.
    /// </summary>
    private string storedSecret = string.Empty;

    private string outputPath = string.Empty;

    private bool reloadOnChange;

    /// <summary>
    /// Defaults to true to match the Application.LastLoadHour.OneLastLine default in BoolVariables.
    /// </summary>
    private bool autoReload = true;

    private LOAD_MODES loadMode;

    private int historyLimit;

    private int hourCount;

    /// <summary>
    /// Same 30000 as the AutoLoad.Interval default in IntVariables and the fallback in
    /// LoadSettings; keep all three equal.
    /// </summary>
    private int timeoutMs = 30000;

    /// <summary>
    /// Same 90000 as the AutoConnect.Interval default in IntVariables and the fallback in
    /// LoadSettings.
    /// </summary>
    private int idleTimeoutMs = 90000;

    /// <summary>
    /// The lines that open and close one telegram in the server's XML stream, each on a line of
    /// its own.
    /// </summary>
    public string XmlTelegramBegin => "<t>";

    public string XmlTelegramEnd => "</t>";

    public RangeAlarmConfiguration GetRangeAlarmConfiguration()
    {
		return rangeAlarmConfiguration;
	}


    public string GetOutputPath()
    {
		return outputPath;
	}

    /// <summary>
    /// Writes through to storage at once; SaveSettings and LoadSettings use the same
    /// Analyser.MessageBoard key, and all three must stay matched.
    /// </summary>
    public void SetOutputPath(string a)
    {
		outputPath = a;
		BosMonConfigurationTools.WriteIfNotNull(GetStorage(), "Analyser.MessageBoard", a);
	}

    public bool GetProxyEnabled()
    {
		return proxyEnabled;
	}

    /// <summary>
    /// proxyEnabled is stored under Application.AutoConnect, which is also the key the storage
    /// constructor reads to decide whether to re-encrypt the secret.
    /// </summary>
    public void SetProxyEnabled(bool a)
    {
		proxyEnabled = a;
		BosMonConfigurationTools.WriteIfNotNull(GetStorage(), "Application.AutoConnect", a);
	}

    public bool GetSecure()
    {
		return secure;
	}

    public void SetSecure(bool a)
    {
		secure = a;
		// secure is stored under the MinimizeToTray key. Keep this key matched with
		// LoadSettings and SaveSettings.
		BosMonConfigurationTools.WriteIfNotNull(GetStorage(), "Application.MinimizeToTray", a);
	}

    public bool GetAuthenticationEnabled()
    {
		return authenticationEnabled;
	}

    public void SetAuthenticationEnabled(bool a)
    {
		authenticationEnabled = a;
		// authenticationEnabled is stored under the Autorunning key.
		BosMonConfigurationTools.WriteIfNotNull(GetStorage(), "Application.Autorunning", a);
	}

    public string GetUserName()
    {
		return userName;
	}

    public void SetUserName(string a)
    {
		userName = a;
		BosMonConfigurationTools.WriteIfNotNull(GetStorage(), "Application.EntitiesColorSchemePath", a);
	}

    public string GetStoredSecret()
    {
		return storedSecret;
	}

    /// <summary>
    /// Encrypts before writing, so storage holds only the encrypted form of the value set here;
    /// LoadSettings decrypts it back.
    /// </summary>
    public void SetStoredSecret(string a)
    {
		storedSecret = a;
		BosMonConfigurationTools.WriteIfNotNull(GetStorage(), "Application.CurrentLogFile", SettingsCipher.Encrypt(a));
	}

    public bool GetReloadOnChange()
    {
		return reloadOnChange;
	}

	public void SetReloadOnChange(bool a)
	{
		reloadOnChange = a;
		BosMonConfigurationTools.WriteIfNotNull(GetStorage(), "Application.LastLoadHour.Enable", a);
	}

	public LOAD_MODES GetLoadMode()
	{
		return loadMode;
	}

	public void SetLoadMode(LOAD_MODES a)
	{
		loadMode = a;
		// Written as an int, while LoadSettings reads the key as a string and parses it; for
		// example, LINES is written as 2.
		BosMonConfigurationTools.WriteIfNotNull(GetStorage(), "Application.LastLoadHour.Mode", (int)a);
	}

    public int GetHourCount()
    {
		return hourCount;
	}

	/// <summary>
	/// Zero is accepted, and a negative value throws before the field or the storage changes;
	/// SetHistoryLimit follows the same rule.
	/// </summary>
	public void SetHourCount(int a)
	{
		if (a < 0)
		{
			throw new BosMonArgumentException();
		}
		hourCount = a;
		BosMonConfigurationTools.WriteIfNotNull(GetStorage(), "Application.LastLoadHour.Count", a);
	}

    public int GetHistoryLimit()
    {
		return historyLimit;
	}

	public void SetHistoryLimit(int a)
	{
		if (a < 0)
		{
			throw new BosMonArgumentException();
		}
		historyLimit = a;
		BosMonConfigurationTools.WriteIfNotNull(GetStorage(), "Application.LastLoadHour.Last", a);
	}

	public bool GetAutoReload()
	{
		return autoReload;
	}

	public void SetAutoReload(bool a)
	{
		autoReload = a;
		BosMonConfigurationTools.WriteIfNotNull(GetStorage(), "Application.LastLoadHour.OneLastLine", a);
	}

	public int GetTimeoutMs()
	{
		return timeoutMs;
	}

	/// <summary>
	/// Rejects zero as well as negatives, so a timeout is at least 1 ms, and nothing is written
	/// when it throws; SetIdleTimeoutMs follows the same rule.
	/// </summary>
	public void SetTimeoutMs(int a)
	{
		if (a <= 0)
		{
			throw new BosMonArgumentException("Интервал времени подключения не может быть меньше нуля секунд");
		}
		timeoutMs = a;
		BosMonConfigurationTools.WriteIfNotNull(GetStorage(), "AutoLoad.Interval", a);
	}

	public int GetIdleTimeoutMs()
	{
		return idleTimeoutMs;
	}

	public void SetIdleTimeoutMs(int a)
	{
		if (a <= 0)
		{
			throw new BosMonArgumentException("Интервал времени загрузки не может быть меньше нуля секунд");
		}
		idleTimeoutMs = a;
		BosMonConfigurationTools.WriteIfNotNull(GetStorage(), "AutoConnect.Interval", a);
	}

    public ChannelBase.AlarmState GetMode()
    {
		return GetKind();
	}

	public void SetMode(ChannelBase.AlarmState a)
	{
		// Only HTTP and W3C_WEBSOCKET are accepted; any other state throws and leaves the kind
		// unchanged.
		if (a != ChannelBase.AlarmState.HTTP && a != ChannelBase.AlarmState.W3C_WEBSOCKET)
		{
			throw new BosMonArgumentException();
		}
		SetKind(a);
	}

    public override IBosMonConfigurationStorage GetStorage()
    {
		return base.GetStorage();
	}

    /// <summary>
    /// Applies this template to the new storage before the base class switches to it; a null
    /// storage skips that step and also detaches the range alarm configuration.
    /// </summary>
    public override void SetStorage(IBosMonConfigurationStorage a)
    {
        if (a != null)
		{
			a.ApplyTemplate(this);
		}
		base.SetStorage(a);
		// The range alarm configuration moves to the new storage's section too, so it is saved
		// with the channel.
		rangeAlarmConfiguration.Storage = a?.GetSection("Progovator");
	}

	/// <summary>
	/// Copies the fields directly instead of through the setters, so there are no per-field writes
	/// and no range checks. The single SaveSettings call at the end then writes every value, base
	/// fields first, to this object's storage.
	/// </summary>
	public void CopyFrom(MonitorSettingsTemplate a)
	{
		base.CopyFrom(a);
		reloadOnChange = a.GetReloadOnChange();
		hourCount = a.GetHourCount();
		loadMode = a.GetLoadMode();
		historyLimit = a.GetHistoryLimit();
		storedSecret = a.GetStoredSecret();
		outputPath = a.GetOutputPath();
		secure = a.GetSecure();
		authenticationEnabled = a.GetAuthenticationEnabled();
		proxyEnabled = a.GetProxyEnabled();
		userName = a.GetUserName();
		autoReload = a.GetAutoReload();
		timeoutMs = a.GetTimeoutMs();
		idleTimeoutMs = a.GetIdleTimeoutMs();
		SetKind(a.GetKind());
		// Import is given the other object's configuration, while this object keeps its own
		// instance, which stays bound to its own section.
		rangeAlarmConfiguration.Import(a.rangeAlarmConfiguration);
		SaveSettings();
	}

	protected override void LoadSettings()
	{
		base.LoadSettings();
		// With no storage attached, every field keeps its current value.
		IBosMonConfigurationStorage iBosMonConfigurationStorage = GetStorage();
		if (iBosMonConfigurationStorage != null)
		{
			secure = iBosMonConfigurationStorage.ReadBoolean("Application.MinimizeToTray");
			proxyEnabled = iBosMonConfigurationStorage.ReadBoolean("Application.AutoConnect");
			authenticationEnabled = iBosMonConfigurationStorage.ReadBoolean("Application.Autorunning");
			autoReload = iBosMonConfigurationStorage.ReadBoolean("Application.LastLoadHour.OneLastLine");
			userName = iBosMonConfigurationStorage.ReadString("Application.EntitiesColorSchemePath");
			try
			{
				// If decryption fails, an error box is shown and storedSecret keeps its earlier
				// value; loading then goes on with the remaining keys.
				storedSecret = SettingsCipher.Decrypt(iBosMonConfigurationStorage.ReadString("Application.CurrentLogFile"));
			}
			catch (Exception)
			{
				BosMon.Gui.BosMonErrorBox.Show(StringTable.ie(-1719607764));
			}
			outputPath = iBosMonConfigurationStorage.ReadString("Analyser.MessageBoard");
			reloadOnChange = iBosMonConfigurationStorage.ReadBoolean("Application.LastLoadHour.Enable");
			hourCount = iBosMonConfigurationStorage.ReadInteger("Application.LastLoadHour.Count");
			historyLimit = iBosMonConfigurationStorage.ReadInteger("Application.LastLoadHour.Last");
			// Negative stored counts are clamped to 0 here, where the setters would throw instead.
			if (hourCount < 0)
			{
				hourCount = 0;
			}
			if (historyLimit < 0)
			{
				historyLimit = 0;
			}
			// The mode is read as a string and parsed. On failure, reloadOnChange, which was
			// already read above, is forced to false and the mode falls back to ALL.
			if (!EnumEx.TryParse(iBosMonConfigurationStorage.ReadString("Application.LastLoadHour.Mode"), out loadMode))
			{
				BosMonLog.WriteLine(LogSeverity.WARNING, "InChannelMoxa", "Application configuration", "Unknown application configuration value");
				reloadOnChange = false;
				loadMode = LOAD_MODES.ALL;
			}
			timeoutMs = iBosMonConfigurationStorage.ReadInteger("AutoLoad.Interval");
			// Going through the setter also writes the fallback back to storage, so a stored 0 or
			// -5 becomes 30000 in both the field and the storage.
			if (timeoutMs <= 0)
			{
				SetTimeoutMs(30000);
			}
			idleTimeoutMs = iBosMonConfigurationStorage.ReadInteger("AutoConnect.Interval");
			if (idleTimeoutMs <= 0)
			{
				SetIdleTimeoutMs(90000);
			}
		}
	}

	/// <summary>
	/// Base settings are written first; each key here must match the key used by the matching
	/// setter and by LoadSettings.
	/// </summary>
	protected override void SaveSettings()
	{
		base.SaveSettings();
		IBosMonConfigurationStorage iBosMonConfigurationStorage = GetStorage();
		if (iBosMonConfigurationStorage != null)
		{
			iBosMonConfigurationStorage.Write("Application.AutoConnect", proxyEnabled);
			iBosMonConfigurationStorage.Write("Application.MinimizeToTray", secure);
			iBosMonConfigurationStorage.Write("Application.Autorunning", authenticationEnabled);
			iBosMonConfigurationStorage.Write("Application.EntitiesColorSchemePath", userName);
			iBosMonConfigurationStorage.Write("Application.CurrentLogFile", SettingsCipher.Encrypt(storedSecret));
			iBosMonConfigurationStorage.Write("Analyser.MessageBoard", outputPath);
			iBosMonConfigurationStorage.Write("Application.LastLoadHour.Enable", reloadOnChange);
			iBosMonConfigurationStorage.Write("Application.LastLoadHour.Count", hourCount);
			iBosMonConfigurationStorage.Write("Application.LastLoadHour.Last", historyLimit);
			iBosMonConfigurationStorage.Write("Application.LastLoadHour.Mode", (int)loadMode);
			iBosMonConfigurationStorage.Write("Application.LastLoadHour.OneLastLine", autoReload);
			iBosMonConfigurationStorage.Write("AutoLoad.Interval", timeoutMs);
			iBosMonConfigurationStorage.Write("AutoConnect.Interval", idleTimeoutMs);
		}
	}

	/// <summary>
	/// Each list puts this class's keys and their defaults in front of the base class list; these
	/// defaults match the field initializers.
	/// </summary>
	public override TKeyVal<bool>[] BoolVariables => ArrayEx.Merge(new TKeyVal<bool>[] { new TKeyVal<bool>("Application.Autorunning", false), new TKeyVal<bool>("Application.MinimizeToTray", false), new TKeyVal<bool>("Application.AutoConnect", false), new TKeyVal<bool>("Application.LastLoadHour.Enable", false), new TKeyVal<bool>("Application.LastLoadHour.OneLastLine", true) }, base.BoolVariables);

	public override TKeyVal<int>[] IntVariables => ArrayEx.Merge(new TKeyVal<int>[] { new TKeyVal<int>("Application.LastLoadHour.Last", 0), new TKeyVal<int>("Application.LastLoadHour.Count", 0), new TKeyVal<int>("Application.LastLoadHour.Mode", 0), new TKeyVal<int>("AutoLoad.Interval", 30000), new TKeyVal<int>("AutoConnect.Interval", 90000) }, base.IntVariables);

	public override TKeyVal<long>[] LongVariables => base.LongVariables;

	public override TKeyVal<string>[] StringVariables => ArrayEx.Merge(new TKeyVal<string>[] { new TKeyVal<string>("Application.CurrentLogFile", string.Empty), new TKeyVal<string>("Application.EntitiesColorSchemePath", string.Empty), new TKeyVal<string>("Analyser.MessageBoard", string.Empty) }, base.StringVariables);

	/// <summary>
	/// Declares the Progovator section, which SetStorage and the storage constructor open for the
	/// range alarm configuration.
	/// </summary>
	public override TKeyVal<bool>[] Sections => ArrayEx.Merge(new TKeyVal<bool>[] { new TKeyVal<bool>("Progovator", true) }, base.Sections);

	/// <summary>
	/// Passes HTTP as the alarm kind and creates the range alarm configuration without a section.
	/// </summary>
	public MonitorSettingsTemplate() : base(ChannelBase.AlarmState.HTTP)
	{
		rangeAlarmConfiguration = new DemodWaveBML.RangeAlarm.RangeAlarmConfiguration();
	}

	/// <summary>
	/// Passes W3C_WEBSOCKET as the kind, where the parameterless constructor passes HTTP.
	/// </summary>
	public MonitorSettingsTemplate(IBosMonConfigurationStorage a)
        : base(a, ChannelBase.AlarmState.W3C_WEBSOCKET)
	{
		// When reading Application.AutoConnect with a string default returns that same default, a
		// non-empty Application.CurrentLogFile is encrypted and written back before anything is
		// loaded, so the Decrypt call in LoadSettings receives encrypted text.
		if (a.ReadString("Application.AutoConnect", StringTable.ie(-1719608127)) == StringTable.ie(-1719608127))
		{
			string currentLogFile;
			if ((currentLogFile = a.ReadString("Application.CurrentLogFile", string.Empty)) != string.Empty)
			{
				a.Write("Application.CurrentLogFile", SettingsCipher.Encrypt(currentLogFile));
			}
		}
		// The template is applied and the range alarm configuration is bound to Progovator before
		// LoadSettings reads any key.
		GetStorage().ApplyTemplate(this);
		rangeAlarmConfiguration = new DemodWaveBML.RangeAlarm.RangeAlarmConfiguration(GetStorage().GetSection("Progovator"));
		LoadSettings();
	}
}
