/*
 * Supplies fixed texts for a plug-in: its display name, a one-line description, and the messages
 * used when its configuration is set twice, when it is used before initialization, or when it
 * fails to start.
 */
namespace Plugins.Manager
{
    /// <summary>Resource strings of the plug-in entry.</summary>
    internal static class TelegramNetIOPlugin
    {
        /// <summary>
        /// As const fields these values are fixed at compile time, so they can also serve as
        /// attribute arguments or switch labels.
        /// </summary>
        public const string TelegramNetIOPlugin_PluginName = "TelegramNetIO";
        public const string TelegramNetIOPlugin_PluginDescription = "Receives alarm telegrams over the network, publishes them on web pages and pushes alarms to mobile accounts.";
        public const string TelegramNetIOPlugin_Exception_ConfigurationAlreadyDefined = "The configuration storage is already defined.";
        public const string TelegramNetIOPlugin_Exception_NotInitialized = "The plug-in is not initialized.";
        public const string TelegramNetIOPlugin_Exception_PluginFatalError = "The plug-in failed to start.";
    }
}
