/*
 * Keeps a group of settings in private fields; each setter updates its field and then passes the
 * new value to WriteIfNotNull under a key from Constants, so the in-memory value and the written
 * value change together. The getters only return the field. The setters for buffer size, timeout
 * and retry count check the value first and throw BosMonArgumentException, so a rejected value
 * leaves both the field and the written value unchanged.
 */
using BosMon;
using BosMon.Exceptions;
using BosMon.Prefs;
using BosMon.Configuration;
using TelegramNetIO;

internal sealed partial class ExtendedConfiguration : BosMonConfiguration
{
    private int bufferSize;

    private bool enabled;

    private ExtendedConfiguration.OperatingMode mode;

    private int retryCount;

    private int timeout;

    private bool loggingEnabled;

    private bool autoStart;

    private bool autoReconnect;

    private string hostname = string.Empty;

    private string hostAddress = string.Empty;

    private string userName = string.Empty;

    private string logPath = string.Empty;

    public ExtendedConfiguration()
    {
    }

    public string GetHostname() => this.hostname;

    public void SetHostname(string value)
    {
        this.hostname = value;
        WriteIfNotNull(Constants.DataOutChannelHost, value);
    }

    public int GetBufferSize() => this.bufferSize;

    public void SetBufferSize(int value)
    {
        // Zero is rejected along with negative values, so 1 is the smallest accepted size; the
        // timeout and retry count setters below accept 0.
        if (value <= 0)
        {
            throw new BosMonArgumentException();
        }

        this.bufferSize = value;
        WriteIfNotNull(Constants.DataOutChannelBosMonV2Port, value);
    }

    public bool GetAutoStart() => this.autoStart;

    public void SetAutoStart(bool value)
    {
        this.autoStart = value;
        WriteIfNotNull(Constants.OutChannelFlag, value);
    }

    public string GetHostAddress() => this.hostAddress;

    public void SetHostAddress(string value)
    {
        this.hostAddress = value;
        WriteIfNotNull(Constants.DataOutChannelInMemoryId, value);
    }

    public bool GetLoggingEnabled() => this.loggingEnabled;

    public void SetLoggingEnabled(bool value)
    {
        this.loggingEnabled = value;
        WriteIfNotNull(Constants.IsShowChannelTeal, value);
    }

    public bool GetAutoReconnect() => this.autoReconnect;

    public void SetAutoReconnect(bool value)
    {
        this.autoReconnect = value;
        WriteIfNotNull(Constants.IsShowDescrDTMF, value);
    }

    public string GetUserName() => this.userName;

    public void SetUserName(string value)
    {
        this.userName = value;
        WriteIfNotNull(Constants.DataOutChannelToFileName, value);
    }

    public string GetLogPath() => this.logPath;

    public void SetLogPath(string value)
    {
        this.logPath = value;
        // Only the written copy goes through SettingsCipher.Encrypt; the field keeps the plain
        // text, so GetLogPath returns the value that was passed in, not the encrypted form.
        WriteIfNotNull(Constants.DataOutChannelBosMonV2Host, SettingsCipher.Encrypt(value));
    }

    public bool GetEnabled() => this.enabled;

    public void SetEnabled(bool value)
    {
        this.enabled = value;
        WriteIfNotNull(Constants.IsShowDescrTONE, value);
    }

    public OperatingMode GetMode() => this.mode;

    public void SetMode(OperatingMode value)
    {
        this.mode = value;
        // The mode is written as its underlying integer, so changing the numeric values of
        // OperatingMode members would change how already stored values map back to modes.
        WriteIfNotNull(Constants.DataOutChannelEmbeddedServerHttpEndpointType, (int)value);
    }

    public int GetTimeout() => this.timeout;

    public void SetTimeout(int value)
    {
        // 0 passes this check; only negative values throw.
        if (value < 0)
        {
            throw new BosMonArgumentException();
        }

        this.timeout = value;
        WriteIfNotNull(Constants.DataOutChannelEmbeddedServerHttpEndpointInfo, value);
    }

    public int GetRetryCount() => this.retryCount;

    public void SetRetryCount(int value)
    {
        if (value < 0)
        {
            throw new BosMonArgumentException();
        }

        this.retryCount = value;
        WriteIfNotNull(Constants.DataOutChannelEmbeddedServerHttpEndpointPort, value);
    }
}
