using BosMon.Host;
using BosMon.UserManagement;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using TelegramNetIO;
using Xunit;

/// <summary>The plug-in's own pages (jobs 7, 8, 9, 12), as the host runs it, over HTTP on 127.0.0.1.</summary>
public class PagesTests
{
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>The host with its web server on a free port, running the plug-in on a settings file.</summary>
    sealed class Host : IDisposable
    {
        /// <summary>
        /// Public so that tests can reach the preferences pages and the web server's authentication
        /// switch.
        /// </summary>
        public readonly StandInHost StandIn = new StandInHost();
        readonly TelegramNetIOPlugin plugin = new TelegramNetIOPlugin();
        readonly HttpClient client = new HttpClient { Timeout = Wait };
        readonly string baseUrl;

        public Host(string file)
        {
            int port = RunningPlugin.StartWebServer(StandIn);
            baseUrl = "http://127.0.0.1:" + port + "/";
            plugin.PluginHost = StandIn;
            plugin.ConfigurationStorage = new FileConfigurationStorage(file);
            plugin.InitializePlugin();
            plugin.StartPlugin();
        }

        public AccessManager Access => StandIn.GetAccessManager();

        public HttpResponseMessage Get(string path, string credentials = null) => Send(HttpMethod.Get, path, credentials, null);

        /// <summary>
        /// Sends the fields URL-encoded and without credentials.
        /// </summary>
        public HttpResponseMessage Post(string path, params (string key, string value)[] form) =>
            Send(HttpMethod.Post, path, null, new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.key, f.value))));

        HttpResponseMessage Send(HttpMethod method, string path, string credentials, HttpContent content)
        {
            var request = new HttpRequestMessage(method, baseUrl + path) { Content = content };
            if (credentials != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)));
            return client.SendAsync(request).Result;
        }

        /// <summary>
        /// Disposes the plug-in but leaves the web server running, so its pages then answer 404.
        /// </summary>
        public void StopPlugin() => plugin.Dispose();

        public void Dispose()
        {
            plugin.Dispose();
            StandIn.StopWebServer();
            client.Dispose();
        }
    }

    static string NewFile() => Path.Combine(Path.GetTempPath(), "telegramnetio-" + Guid.NewGuid() + ".xml");

    static string Body(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

    [Fact]
    public void ChannelListShowsTheWebChannelsTheAccountMayReach()
    {
        string file = NewFile();
        var north = new ConfigTemplate();
        north.SetLabel("north");
        var south = new ConfigTemplate();
        south.SetLabel("south");
        // The settings file gets two channels, north and south, before the plug-in starts.
        new AppConfiguration(new FileConfigurationStorage(file)).SetChannels(new ChannelBase[] { north, south });
        using (var host = new Host(file))
        {
            host.Access.Accounts.Add("anna", "pw", null, null);
            // Anna's last argument is null and she sees both channels; ben's lists the channel
            // page and north's URI, and he sees north alone.
            host.Access.Accounts.Add("ben", "pw", null, new[] { "/channels", Common.HTTP_BASEURI + "north" });

            HttpResponseMessage list = host.Get("channels.xml", "anna:pw");
            Assert.Equal(HttpStatusCode.OK, list.StatusCode);
            Assert.Equal(new[] { "north", "south" }, XDocument.Parse(Body(list)).Descendants("DescriptionUri").Select(e => e.Value));
            Assert.Equal(new[] { "north" }, XDocument.Parse(Body(host.Get("channels.xml", "ben:pw"))).Descendants("DescriptionUri").Select(e => e.Value));
            // The channel list in the txt format is refused with 403.
            Assert.Equal(HttpStatusCode.Forbidden, host.Get("channels.txt", "anna:pw").StatusCode);

            host.StopPlugin();
            Assert.Equal(HttpStatusCode.NotFound, host.Get("channels.xml", "anna:pw").StatusCode);
        }
    }

    /// <summary>Shows the tab that holds the named button and presses it.</summary>
    static void Press(Form form, string name)
    {
        // Searches nested controls too; Single fails unless exactly one control has that name.
        Control button = form.Controls.Find(name, true).Single();
        // Walks up from the button and selects each tab page on the way, so the button sits on a
        // visible tab when it is clicked.
        for (Control tab = button; tab != null; tab = tab.Parent)
            if (tab is TabPage page)
                ((TabControl)page.Parent).SelectedTab = page;
        ((Button)button).PerformClick();
    }

    static void CheckListing(Host host)
    {
        HttpResponseMessage xml = host.Get("lib/storage.api", "anna:pw");
        Assert.Equal(HttpStatusCode.OK, xml.StatusCode);
        // The XML listing names the endpoints in the order they were added.
        Assert.Equal(new[] { "east", "west" }, XDocument.Parse(Body(xml)).Descendants("FilesystemSourceName").Select(e => e.Value));
        Assert.Equal(new[] { "east", "west" }, Regex.Matches(Body(host.Get("lib/storage.json", "anna:pw")), "\"FilesystemSourceName\":\"(\\w+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
        // The same listing asked for as xml fails with 500.
        Assert.Equal(HttpStatusCode.InternalServerError, host.Get("lib/storage.xml", "anna:pw").StatusCode);
    }

    [Fact]
    public void EndpointsSavedInThePreferencesAreListedAsXmlAndJson()
    {
        string file = NewFile();
        using (var host = new Host(file))
        {
            host.Access.Accounts.Add("anna", "pw", null, null);
            // The plug-in adds two preferences pages, general first.
            Assert.Equal(new[] { Common.PREFERENCES_GENERAL, Common.PREFERENCES_ENDPOINTS }, host.StandIn.PreferencesPages.Select(p => p.Key));
            // Before any endpoint is saved, the listing does not answer OK.
            Assert.NotEqual(HttpStatusCode.OK, host.Get("lib/storage.api", "anna:pw").StatusCode);

            // Types the label into the dialog's single text box and presses its accept button.
            Action<Form> fillEndpoint(string label) => form =>
            {
                form.Controls.OfType<TextBox>().Single().Text = label;
                ((Button)form.AcceptButton).PerformClick();
            };
            using (var dialog = new PreferencesDialog(host.StandIn))
                Assert.Equal(DialogResult.OK, RunningPlugin.WhenShown<PreferencesDialog, DialogResult>(prefs =>
                {
                    ((CheckBox)prefs.Controls.Find("checkBox_endpoints", true).Single()).Checked = true;
                    RunningPlugin.WhenShown<FilterEditForm>(fillEndpoint("east"), () => Press(prefs, "button_add"));
                    RunningPlugin.WhenShown<FilterEditForm>(fillEndpoint("west"), () => Press(prefs, "button_add"));
                    Press(prefs, "ok");
                }, dialog.ShowDialog));
            CheckListing(host);
        }
        // A new host on the same file lists the endpoints that the preferences saved.
        using (var host = new Host(file))
        {
            host.Access.Accounts.Add("anna", "pw", null, null);
            CheckListing(host);
        }
    }

    [Fact]
    public void DeviceRegistrationIssuesAPasswordAndLocksTheAccount()
    {
        using (var host = new Host(NewFile()))
        {
            // A device has no password yet: the registration is reached without authentication.
            host.StandIn.WebServerPlugin.IsAuthenticationEnabled = false;
            // The accounts carry a prefix in their user names that the posted name leaves out:
            // "phone" is posted for this account.
            Account phone = host.Access.Accounts.Add(StringTable.ie(-1719608698) + "phone", "initial", null, null);
            // The tablet has no password of its own, so it registers with the default registration
            // password and not with "initial".
            Account tablet = host.Access.Accounts.Add(StringTable.ie(-1719608698) + "tablet", null, null, null);
            host.Access.DefaultRegistrationPassword = "register";
            string path = Common.HTTP_REGISTRATION_MODULE;

            // A wrong password, an unknown name and the tablet's wrong password give 403; a
            // missing password gives 400, and no account gets locked.
            Assert.Equal(HttpStatusCode.Forbidden, host.Post(path, ("UserName", "phone"), ("Password", "wrong")).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, host.Post(path, ("UserName", "nobody"), ("Password", "initial")).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, host.Post(path, ("UserName", "tablet"), ("Password", "initial")).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, host.Post(path, ("UserName", "phone")).StatusCode);
            Assert.False(phone.PasswordLocked || tablet.PasswordLocked);

            foreach (var (account, password) in new[] { (phone, "initial"), (tablet, "register") })
            {
                HttpResponseMessage issued = host.Post(path, ("UserName", account.UserName.Substring(StringTable.ie(-1719608698).Length)), ("Password", password));
                Assert.Equal(HttpStatusCode.OK, issued.StatusCode);
                // The JSON response carries the new password, 16 capital letters and digits.
                string newPassword = Regex.Match(Body(issued), "\"Password\":\"([A-Z0-9]{16})\"").Groups[1].Value;
                // The account is locked some time after the response, so the test waits for it.
                Assert.True(SpinWait.SpinUntil(() => account.PasswordLocked, Wait));
                Assert.Equal(newPassword, account.Password);
            }

            string issuedFirst = phone.Password;
            // Registering again with the issued password succeeds and issues yet another password.
            Assert.Equal(HttpStatusCode.OK, host.Post(path, ("UserName", "phone"), ("Password", issuedFirst)).StatusCode);
            Assert.True(SpinWait.SpinUntil(() => phone.Password != issuedFirst, Wait));
            host.Access.PreventDeviceReregistration = true;
            // With re-registration prevented, the same request is refused.
            Assert.Equal(HttpStatusCode.Forbidden, host.Post(path, ("UserName", "phone"), ("Password", phone.Password)).StatusCode);
            host.Access.PreventDeviceReregistration = false;
            host.Access.AllowDeviceRegistration = false;
            // With device registration turned off, every registration is refused.
            Assert.Equal(HttpStatusCode.Forbidden, host.Post(path, ("UserName", "phone"), ("Password", phone.Password)).StatusCode);
        }
    }
}
