/*
 * Implements the IBosMonPlugin contract: the host and configuration storage are set first, then
 * InitializePlugin creates the AppContext and publishes this instance through a static field.
 * StartPlugin and StopPlugin block the calling thread on the context's async start and stop.
 * Failures in either are shown in an error box rather than thrown. Dispose acts once, clearing the
 * static instance and stopping an initialized plugin while discarding any exception.
 */
using BosMon.Data.Serialization;
using BosMon.Data.Telegrams;
using BosMon.Data.Variables;
using BosMon.Events;
using BosMon.Exceptions;
using BosMon.Gui;
using BosMon.Plugins;
using BosMon.Prefs;
using BosMon.Settings;
using System;
using System.Windows.Forms;
using TelegramsEvents;
namespace TelegramNetIO
{
    public class TelegramNetIOPlugin : IBosMonPlugin, IDisposable
    {
        /// <summary>
        /// Set by InitializePlugin and cleared by _dropPlugin, so GetInstance returns null before
        /// initialization and after the plugin is dropped.
        /// </summary>
        private static TelegramNetIOPlugin INSTANCE;

        private IBosMonHost _pluginHost;
        private IBosMonConfigurationStorage _pluginConfiguration;

        private bool _isPluginInitialized = false;
        private bool _isPluginDisposed = false;
        private bool _isPluginStarted = false;

        /// <summary>
        /// Created in InitializePlugin; StartPlugin and StopPlugin hand their work to it.
        /// </summary>
        private AppContext manager;

        static TelegramNetIOPlugin()
        {
        }

        public static TelegramNetIOPlugin GetInstance()
        {
            return INSTANCE;
        }

        #region Properties -----------------------------------------------------------------------------------------

        public string PluginName
        {
            get
            {
                return Plugins.Manager.TelegramNetIOPlugin.TelegramNetIOPlugin_PluginName;
            }
        }

        public string PluginDescription
        {
            get
            {
                return Plugins.Manager.TelegramNetIOPlugin.TelegramNetIOPlugin_PluginDescription;
            }
        }

        public int PluginVersion
        {
            get
            {
                return 1;
            }
        }

        public PluginType PluginType
        {
            get
            {
                return PluginType.CLIENT;
            }
        }

        public int PluginFlags
        {
            get
            {
                return 0;
            }
        }

        public string[] StartPluginAfter
        {
            get
            {
                return null;
            }
        }

        public IBosMonHost PluginHost
        {
            get
            {
                return _pluginHost;
            }
            // Null is rejected, but unlike ConfigurationStorage the host may be replaced by a
            // later assignment.
            set
            {
                if (value == null)
                    throw new BosMonArgumentNullException();

                _pluginHost = value;
                return;
            }
        }

        public IBosMonConfigurationStorage ConfigurationStorage
        {
            get
            {
                return _pluginConfiguration;
            }
            // Can be assigned only once; a second assignment throws, even with the same object.
            set
            {
                if (value == null)
                    throw new BosMonArgumentNullException();
                if (_pluginConfiguration != null)
                    throw new BosMonInternalException(Plugins.Manager.TelegramNetIOPlugin.TelegramNetIOPlugin_Exception_ConfigurationAlreadyDefined);

                _pluginConfiguration = value;
                return;
            }
        }

        #endregion Properties


        #region Operations -----------------------------------------------------------------------------------------

        #region IBosMonPlugin --------------------------------------------------------------------------------------

        /// <summary>
        /// Needs both PluginHost and ConfigurationStorage set beforehand and may run only once; a
        /// second call throws.
        /// </summary>
        public void InitializePlugin()
        {
            if (_pluginConfiguration == null || _pluginHost == null)
                throw new BosMonArgumentNullException();

            if (_isPluginInitialized)
                throw new BosMonInternalException();

            manager = new AppContext(this);

            _isPluginInitialized = true;

            // Published only after the context exists and the flag is set, so GetInstance does not
            // return this plugin before its manager is created.
            INSTANCE = this;

            return;
        }

        /// <summary>
        /// Throws if InitializePlugin has not run; otherwise waits synchronously for the async
        /// start.
        /// </summary>
        public void StartPlugin()
        {
            if (!_isPluginInitialized)
                throw new BosMonInternalException(Plugins.Manager.TelegramNetIOPlugin.TelegramNetIOPlugin_Exception_NotInitialized);
            // The start is waited for, so a failure at any step of it reaches this handler.
            try
            {
                manager.startPluginAsync().GetAwaiter().GetResult();
            }

            catch (Exception ex)
            {
                // The error is shown rather than rethrown, so StartPlugin returns normally even
                // when the start failed.
                BosMonErrorBox.Show(ex, Plugins.Manager.TelegramNetIOPlugin.TelegramNetIOPlugin_Exception_PluginFatalError);

            }

            return;
        }

        /// <summary>
        /// Same pattern as StartPlugin: requires initialization and shows, rather than throws, any
        /// error from the async stop.
        /// </summary>
        public void StopPlugin()
        {
            if (!_isPluginInitialized)
                throw new BosMonInternalException(Plugins.Manager.TelegramNetIOPlugin.TelegramNetIOPlugin_Exception_NotInitialized);
            try
            {
                manager.stopPluginAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                BosMonErrorBox.Show(ex, Plugins.Manager.TelegramNetIOPlugin.TelegramNetIOPlugin_Exception_PluginFatalError);
            }

            return;
        }

        #endregion IBosMonPlugin


        #region Inner operations ---------------------------------------------------------------------------------------

        /// <summary>
        /// Clears the static instance before stopping, so GetInstance returns null even if
        /// StopPlugin throws; any exception from stopping is dropped.
        /// </summary>
        private void _dropPlugin()
        {
            if (_isPluginInitialized)
            {
                try
                {
                    INSTANCE = null;
                    StopPlugin();
                }
                catch (Exception)
                {
                }

                // Reset after the stop attempt whatever its outcome, so a repeated _dropPlugin
                // call does nothing.
                _isPluginInitialized = false;
            }
        }

        #endregion Inner operations


        #region IDisposable ---------------------------------------------------------------------------------------

        /// <summary>
        /// Repeated calls have no effect, because _dispose checks _isPluginDisposed first.
        /// </summary>
        public void Dispose()
        {
            _dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false nothing is dropped; only the disposed flag is set.
        /// </summary>
        private void _dispose(bool disposing)
        {
            if (!_isPluginDisposed)
            {
                if (disposing)
                {
                    try
                    {
                        _dropPlugin();
                    }
                    catch (Exception)
                    {
                    }
                }

                // Set even if dropping failed, so disposal is attempted at most once.
                _isPluginDisposed = true;
            }
        }

        #endregion IDisposable

        #endregion Operations

    }
}
