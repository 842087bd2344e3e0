using HttpPages.Handlers;

/// <summary>
/// The plug-in's web pages (channel list, device registration, endpoint listing) and its
/// preferences pages.
/// </summary>
public partial class AppContext
{
    private TelegramListPage channelListPage;

    private DeviceRegistrationPage registrationPage;

    private ListingApiPage listingPage;

    /// <summary>
    /// Serves the channel list and the device registration; the endpoint listing follows with
    /// InitializeEndPoints.
    /// </summary>
    internal void StartTelegramIO()
    {
        channelListPage = new TelegramListPage(this);
        channelListPage.RegisterPaths();
        registrationPage = new DeviceRegistrationPage();
        registrationPage.Register(GetWebServer());
    }

    /// <summary>
    /// Takes every page of the plug-in off the web server, the endpoint listing included.
    /// </summary>
    internal void StopTelegramIO()
    {
        listingPage?.Unregister();
        listingPage = null;
        registrationPage?.Unregister();
        registrationPage = null;
        channelListPage?.UnregisterPaths();
        channelListPage = null;
    }

    /// <summary>
    /// Serves the endpoint listing (called while endpoints are switched on).
    /// </summary>
    internal void InitializeEndPoints()
    {
        listingPage = new ListingApiPage(this);
        listingPage.Register(GetWebServer(), Common.HTTP_LISTING_PATH);
    }

    private void OfferPreferencesPages()
    {
        GetPluginHost().RegisterPreferencesPage(Common.PREFERENCES_GENERAL, () => new GeneralSettingsControl(this));
        GetPluginHost().RegisterPreferencesPage(Common.PREFERENCES_ENDPOINTS, () => new AccountsPreferencesControl(this));
    }

    private void WithdrawPreferencesPages()
    {
        GetPluginHost().UnregisterPreferencesPage(Common.PREFERENCES_GENERAL);
        GetPluginHost().UnregisterPreferencesPage(Common.PREFERENCES_ENDPOINTS);
    }
}
