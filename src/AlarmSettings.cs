/*
 * Holds the enabled flag, host and port of a channel and persists them through the storage
 * supplied by ChannelBase. The fields get their values from storage in LoadSettings, from another
 * instance in CopyFrom, or from the setters, and SaveSettings writes all three back. The three
 * variable arrays add this class's keys to the lists exposed by the base.
 */
using BosMon.Resources;
using BosMon.Prefs;

using Resources = TelegramNetIO.Resources.Resources;
using BosMon.Utils;

/// <summary>
/// Channel settings for the enabled state, host and port. Each setter writes straight
/// through to storage whenever storage is available.
/// </summary>
internal class AlarmSettings : ChannelBase
{
    #region Members

    private int _port;
    private string _host = string.Empty;
    /// <summary>
    /// Enabled until storage or a copied instance says otherwise.
    /// </summary>
    private bool _enabled = true;

    #endregion

    public AlarmSettings(ChannelBase.AlarmState state) : base(state) { }

    public AlarmSettings(IBosMonConfigurationStorage storage, ChannelBase.AlarmState state) : base(storage, state) { }

    public int GetPort()
    {
        return this._port;
    }

    /// <summary>
    /// Only positive ports are accepted. The value is stored under the same key that LoadSettings
    /// and SaveSettings use for the port.
    /// </summary>
    public void SetPort(int value)
    {
        if (value <= 0)
            throw new BosMon.Exceptions.BosMonArgumentException();
        this._port = value;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), Resources.strHTTPAPIPortPersistence, value);
    }

    public virtual string GetHost()
    {
        return this._host;
    }

    /// <summary>
    /// Unlike SetPort, there is no check here, so a null or empty host is stored as given.
    /// </summary>
    public virtual void SetHost(string value)
    {
        this._host = value;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), Resources.strHTTPAPIHostPersistence, value);
    }

    public bool IsEnabled()
    {
        return this._enabled;
    }

    public void SetEnabled(bool value)
    {
        this._enabled = value;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), Resources.strHTTPAPIEnabledPersistence, value);
    }

    protected override void CopyFrom(ChannelBase defaults)
    {
        base.CopyFrom(defaults);
        // The cast requires defaults to be an AlarmSettings; any other ChannelBase throws
        // InvalidCastException. Host is read through the virtual getter, so a subclass overriding
        // GetHost supplies the copied value.
        AlarmSettings input = (AlarmSettings)defaults;
        this._enabled = input.IsEnabled();
        this._host = input.GetHost();
        this._port = input.GetPort();
    }

    protected override void LoadSettings()
    {
        base.LoadSettings();
        IBosMonConfigurationStorage persistence = GetStorage();
        // Without storage, the fields keep the values they already had. The port is read without
        // the positive check in SetPort, so a stored 0 is kept.
        if (persistence != null)
        {
            this._host = persistence.ReadString(Resources.strHTTPAPIHostPersistence);
            this._port = persistence.ReadInteger(Resources.strHTTPAPIPortPersistence);
            this._enabled = persistence.ReadBoolean(Resources.strHTTPAPIEnabledPersistence);
        }
    }

    protected override void SaveSettings()
    {
        base.SaveSettings();
        IBosMonConfigurationStorage persistence = GetStorage();
        if (persistence != null)
        {
            // Writes the same three keys that LoadSettings reads, so a save followed by a load
            // restores the values.
            persistence.Write(Resources.strHTTPAPIHostPersistence, this._host);
            persistence.Write(Resources.strHTTPAPIPortPersistence, this._port);
            persistence.Write(Resources.strHTTPAPIEnabledPersistence, this._enabled);
        }
    }

    public override TKeyVal<bool>[] BoolVariables
    {
        get
        {
            TKeyVal<bool>[] ourValues = new TKeyVal<bool>[]
            {
                new TKeyVal<bool>(Resources.strHTTPAPIEnabledPersistence, this._enabled)
            };
            // Unlike the int and string lists, which give fixed defaults, this entry carries the
            // current enabled value.
            return BosMon.Utils.ArrayEx.Merge(ourValues, base.BoolVariables);
        }
    }

    /// <summary>
    /// The default listed here is 0, whereas SetPort refuses anything below 1.
    /// </summary>
    public override TKeyVal<int>[] IntVariables
    {
        get
        {
            TKeyVal<int>[] ourValues = new TKeyVal<int>[]
            {
                new TKeyVal<int>(Resources.strHTTPAPIPortPersistence, 0)
            };
            return BosMon.Utils.ArrayEx.Merge(ourValues, base.IntVariables);
        }
    }

    public override TKeyVal<string>[] StringVariables
    {
        get
        {
            TKeyVal<string>[] ourValues = new TKeyVal<string>[]
            {
                new TKeyVal<string>(Resources.strHTTPAPIHostPersistence, string.Empty)
            };
            return BosMon.Utils.ArrayEx.Merge(ourValues, base.StringVariables);
        }
    }
}
