// Stand-in for the host program itself: the preferences pages that plug-ins offer, which the host's
// preferences dialog shows.
using BosMon.Gui;
using System;
using System.Collections.Generic;

namespace BosMon.Plugins
{
    public partial interface IBosMonHost
    {
        /// <summary>Offers a page; the host creates it each time its preferences dialog opens.</summary>
        void RegisterPreferencesPage(string title, Func<IPreferencesUserControl> createPage);

        void UnregisterPreferencesPage(string title);
    }
}

namespace BosMon.Host
{
    public partial class StandInHost
    {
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
