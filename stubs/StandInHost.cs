// Stand-in for the host program itself: the part of it that the plug-in talks to. It keeps the
// host's log in memory and hands every entry to Message (the example host prints them). It keeps
// one event processor, whatever name it is asked for, which logs every telegram handed to it,
// its accounts and its web server on 127.0.0.1, and the input providers and preferences pages
// that plug-ins register.
using BosMon.Data;
using BosMon.Data.Processors;
using BosMon.Gui;
using BosMon.Plugins;
using BosMon.UserManagement;
using BosMon.Utils;
using HttpServer;
using System;
using System.Collections.Generic;
using System.Threading;

namespace BosMon.Host
{
    public class StandInHost : IBosMonHost
    {
        public readonly List<string> Messages = new List<string>();

        public event Action<string> Message;

        private StandInEventProcessor eventProcessor;
        private readonly MonitoredSourcesManager monitoredSources = new MonitoredSourcesManager();

        public StandInEventProcessor EventProcessor => LazyInitializer.EnsureInitialized(ref eventProcessor, () => new StandInEventProcessor(Log));

        public IEventProcessor GetEventProcessor(string name)
        {
            return EventProcessor;
        }

        public IMonitoredSourcesManager GetMonitoredSources()
        {
            return monitoredSources;
        }

        public void AddMessage(MessageType type, string message)
        {
            Log(type + ": " + message);
        }

        public void Log(string line)
        {
            lock (Messages)
                Messages.Add(line);
            Message?.Invoke(line);
        }

        private readonly AccessManager accessManager = new AccessManager();
        private readonly HttpServerPlugin webServerPlugin;

        public StandInHost()
        {
            BosMon.Plugins.BosMonClasses.Host = this;
            webServerPlugin = new HttpServerPlugin(accessManager);
        }

        public HttpServerPlugin WebServerPlugin => webServerPlugin;

        public AccessManager GetAccessManager() => accessManager;

        public IBosMonWebServer GetWebServer() => webServerPlugin.WebServer;

        public void StartWebServer(int port) => webServerPlugin.WebServer.Start(port);

        public void StopWebServer() => webServerPlugin.WebServer.Stop();

        public readonly List<ITelegramInputProvider> InputProviders = new List<ITelegramInputProvider>();

        public void RegisterInputProvider(ITelegramInputProvider provider)
        {
            InputProviders.Add(provider);
        }

        public void UnregisterInputProvider(ITelegramInputProvider provider)
        {
            InputProviders.Remove(provider);
        }

        /// <summary>The offered pages in the order they were offered.</summary>
        public readonly List<KeyValuePair<string, Func<IPreferencesUserControl>>> PreferencesPages = new List<KeyValuePair<string, Func<IPreferencesUserControl>>>();

        public void RegisterPreferencesPage(string title, Func<IPreferencesUserControl> createPage)
        {
            PreferencesPages.Add(new KeyValuePair<string, Func<IPreferencesUserControl>>(title, createPage));
        }

        public void UnregisterPreferencesPage(string title)
        {
            PreferencesPages.RemoveAll(page => page.Key == title);
        }
    }
}
