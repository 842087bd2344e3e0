// Stand-in for the host program's API (plug-in contract): only the members the plug-in calls.
using BosMon.Data;
using BosMon.Data.Processors;
using BosMon.Gui;
using BosMon.Prefs;
using BosMon.UserManagement;
using BosMon.Utils;
using HttpServer;
using System;
using System.Collections.Generic;

namespace BosMon.Plugins
{
    public enum PluginType
    {
        CLIENT,
        SERVER
    }

    public interface IBosMonPlugin
    {
        string PluginName { get; }
        string PluginDescription { get; }
        int PluginVersion { get; }
        PluginType PluginType { get; }
        int PluginFlags { get; }
        string[] StartPluginAfter { get; }
        IBosMonHost PluginHost { get; set; }
        IBosMonConfigurationStorage ConfigurationStorage { get; set; }
        void InitializePlugin();
        void StartPlugin();
        void StopPlugin();
    }

    public interface IBosMonHost
    {
        void AddMessage(MessageType type, string message);

        /// <summary>The host's event processor of that name (the stand-in has one for every name).</summary>
        IEventProcessor GetEventProcessor(string name);

        IMonitoredSourcesManager GetMonitoredSources();

        IBosMonWebServer GetWebServer();

        AccessManager GetAccessManager();

        void RegisterInputProvider(ITelegramInputProvider provider);

        void UnregisterInputProvider(ITelegramInputProvider provider);

        /// <summary>Offers a page; the host creates it each time its preferences dialog opens.</summary>
        void RegisterPreferencesPage(string title, Func<IPreferencesUserControl> createPage);

        void UnregisterPreferencesPage(string title);
    }
}
