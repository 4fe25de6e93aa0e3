using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using Unity;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.UI;

namespace rad.ReplyAssistant.Core.Tools.Updates
{
    /// <summary>
    /// This class provides functionality for update checking and installation.
    /// </summary>
    public class UpdateManager
    {
        #region private members

        private static readonly Logger logger = 
            LogManager.GetLogger("UpdateManager");

        // Required services.
        private ISettingsService settingsService;

        #endregion

        #region ctor and property

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateManager"/> class.
        /// </summary>
        public UpdateManager()
        {
        }

        /// <summary>
        /// Gets or sets the settings service.
        /// </summary>
        /// <value>The settings service.</value>
        [Dependency]
        public ISettingsService SettingsService
        {
            get { return this.settingsService; }
            set { this.settingsService = value; }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Checks for updates at startup.
        /// </summary>
        public void CheckForUpdateAtStartup()
        {
            // SettingsService is filled by Unity property injection, so this instance must come
            // from the container before any public method is called.
            bool checkForUpdate =
                this.SettingsService.GetSettingValue<bool>(
                    Constants.Setting_PerformUpdateCheckAtStartup);

            if (checkForUpdate)
            {
                // Runs on a pool thread so the network request does not hold up startup.
                ThreadPool.QueueUserWorkItem(
                        new WaitCallback(this.ThredProcCheckForUpdate));
            }
        }

        /// <summary>
        /// Checks for update and displays a window informing about the result.
        /// </summary>
        public void CheckForUpdateExplicit()
        {
            LocString progressDescription = new LocString();
            progressDescription.SetKey("Core.ProgressDescription_CheckForUpdate_ProgressWindow");
            ProgressWindow progress =
                ProgressWindow.ShowWindow((string)progressDescription);
            ThreadPool.QueueUserWorkItem(
                    new WaitCallback(delegate(object state)
                    {
                        AssemblyBuildInfo appInfo =
                            AssemblyBuildInfo.GetBuildInfo(typeof(ApplicationManager));
                        UpdateCheckResult updateCheckResult = this.CheckUpdate(Constants.Url_UpdateCheck.ToString(), "v1",
                            appInfo.BuildVersion);
                        if (progress != null)
                        {
                            // CloseWindow closes the window on its own dispatcher thread.
                            progress.CloseWindow();
                            progress = null;
                        }
                        // Unlike the startup path, the result is always shown, including failures
                        // and versions the user chose to ignore.
                        this.ShowUpdateCheckResult(updateCheckResult);
                    }));
        }

        /// <summary>
        /// Ignores the update.
        /// </summary>
        /// <param name="updateVersion">Version of the update.</param>
        public void IgnoreUpdate(Version updateVersion)
        {
            String ignoredPublicVersions = null;
            ignoredPublicVersions =
                this.SettingsService.GetSettingValue<string>(
                Constants.Setting_PublicVersionsOfIgnoredUpdates);
            // Appends without checking for duplicates. With no stored value, the result starts
            // with the delimiter; the empty entry that produces on splitting never equals a
            // version string.
            ignoredPublicVersions = ignoredPublicVersions + Constants.PublicVersionDelimiter +
                updateVersion.ToString();

            this.SettingsService.SetSettingValue<string>(
                Constants.Setting_PublicVersionsOfIgnoredUpdates, ignoredPublicVersions);
        }

        /// <summary>
        /// Removes the update packages an earlier update left in the user's application data
        /// folder (%APPDATA%\ReplyAssistant\UpdatePackages, beside the log file). A folder that
        /// cannot be removed now is left for the next start.
        /// </summary>
        public void FlushUpdatePackagesAppDataDirectory()
        {
            string updatePackagesDirectory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "ReplyAssistant", "UpdatePackages");
            try
            {
                if (Directory.Exists(updatePackagesDirectory))
                    Directory.Delete(updatePackagesDirectory, true);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                if (UpdateManager.logger.IsWarnEnabled)
                    UpdateManager.logger.Warn("Update packages directory [{0}] not removed: {1}", updatePackagesDirectory, ex);
            }
        }

        /// <summary>
        /// Determines whether [is update ignored] [the specified update version].
        /// </summary>
        /// <param name="updateVersion">Update version.</param>
        /// <returns>
        /// <c>True</c> if [is update ignored] [the specified update version]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsUpdateIgnored(Version updateVersion)
        {
            String ignoredPublicVersions = null;
            List<String> ignoredPublicVersionsList = null;
            try
            {
                ignoredPublicVersions =
                    this.SettingsService.GetSettingValue<string>(Constants.
                    Setting_PublicVersionsOfIgnoredUpdates);

                // A null or empty setting means nothing is ignored, so no split is attempted.
                if(!(String.IsNullOrEmpty(ignoredPublicVersions)))
                {
                    ignoredPublicVersionsList =
                        ignoredPublicVersions.Split(new String[] {Constants.PublicVersionDelimiter},
                        StringSplitOptions.None).ToList();
                    return ignoredPublicVersionsList.Contains(updateVersion.ToString());
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                UpdateManager.logger.Error(ex,
                    "Exception while checking if update is ignored [{0}]. ignoredPublicVersions [{1}], ignoredPublicVersionsList [{2}]",
                    updateVersion, ignoredPublicVersions, ignoredPublicVersionsList);
                // Rethrown after logging so callers still see the failure.
                throw;
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Checks the update. The add-in passes Constants.Url_UpdateCheck as updateCheckUrl; it is
        /// put into Constants.Url_UpdateCheck_Query, so any update check address can be given.
        /// </summary>
        /// <param name="updateCheckUrl">The update check URL.</param>
        /// <param name="updateVersion">The update version requested.</param>
        /// <param name="currentVersion">The currently installed version.</param>
        /// <returns>Update info.</returns>
        public UpdateCheckResult CheckUpdate(String updateCheckUrl, String updateVersion,
            Version currentVersion)
        {
            UpdateCheckResult updateCheckResult = new UpdateCheckResult();
            Uri requestUri = null;
            ProductUpdate availableUpdate = null;
            Exception requestException = null;
            try
            {
                requestUri =
                    new Uri(String.Format(Constants.Url_UpdateCheck_Query, updateCheckUrl,
                    updateVersion));
                availableUpdate = this.DoUpdateCheck(requestUri);

                // Only a strictly newer public version counts; an equal or older one, or a null
                // response from the cast below, is reported as no update. Any exception, from a
                // bad URL to a network or XML error, instead sets CheckFailed, leaving
                // IsUpdateAvailable false.
                if (availableUpdate != null &&
                    availableUpdate.PublicVersion > currentVersion)
                {
                    updateCheckResult.AvailableUpdate = availableUpdate;
                    updateCheckResult.IsUpdateAvailable = true;
                }
                else
                    updateCheckResult.IsUpdateAvailable = false;
            }
            catch (Exception ex)
            {
                requestException = ex;
                // Thrown exceptions deliberately ignored,
                // will inform a user the check process failed.
                if (UpdateManager.logger.IsWarnEnabled)
                    UpdateManager.logger.Warn(
                        "An exception occured while requesting update [{0}]", requestException);
                updateCheckResult.CheckFailed = true;
            }
            return updateCheckResult;
        }

        /// <summary>
        /// Does the update check.
        /// </summary>
        /// <param name="requestUri">Request URI.</param>
        /// <returns><see cref="ProductUpdate"/> object.</returns>
        private ProductUpdate DoUpdateCheck(Uri requestUri)
        {
            WebClient webClient = null;
            string xmlResponse = null;
            XmlSerializer xmlSerializer = null;
            StringReader textReader = null;
            webClient = new WebClient();
            try
            {
                // Bypassing the cache ensures a newly published update is seen rather than a
                // stored earlier response.
                webClient.CachePolicy =
                    new HttpRequestCachePolicy(HttpRequestCacheLevel.BypassCache);
                // WebClient uses this encoding only when the response does not name a charset.
                webClient.Encoding = Encoding.UTF8;
                xmlResponse = webClient.DownloadString(requestUri);
                xmlSerializer = new XmlSerializer(typeof(ProductUpdate));
                textReader = new StringReader(xmlResponse);
                // The reader is disposed even if deserialization throws.
                using (textReader)
                {
                    return xmlSerializer.Deserialize(textReader) as ProductUpdate;
                }
            }
            finally
            {
                // Disposes the client on success and failure alike; exceptions still reach
                // CheckUpdate.
                if (webClient != null)
                    webClient.Dispose();
            }
        }

        /// <summary>
        /// Shows the result of the update check in the dispatcher thread.
        /// </summary>
        /// <param name="updateCheckResult">The update check result.</param>
        private void ShowUpdateCheckResult(UpdateCheckResult updateCheckResult)
        {
            Action showUpdateWindowAction = delegate
            {
                rad.ReplyAssistant.Core.UI.UpdateWindow updateWindow =
                    DependencyManager.Container.Resolve<rad.ReplyAssistant.Core.UI.UpdateWindow>();
                updateWindow.UpdateCheckResult = updateCheckResult;
                updateWindow.ShowDialog();
            };

            // BeginInvoke queues the window onto the main dispatcher so it is created on the UI
            // thread; the worker thread does not wait for it to close.
            ApplicationManager.Current.UiDispatcher.BeginInvoke(showUpdateWindowAction);
        }

        private void ThredProcCheckForUpdate(object state)
        {
            AssemblyBuildInfo appInfo       = null;
            UpdateCheckResult appUpdateInfo = null;

            appInfo =
                AssemblyBuildInfo.GetBuildInfo(typeof(ApplicationManager));
            appUpdateInfo = this.CheckUpdate(Constants.Url_UpdateCheck.ToString(), "v1",
                appInfo.BuildVersion);

            if (appUpdateInfo != null)
            {
                // The startup path shows a window only for an available, non-ignored update; a
                // failed check stays silent.
                if (appUpdateInfo.IsUpdateAvailable &&
                !IsUpdateIgnored(appUpdateInfo.AvailableUpdate.PublicVersion))
                {
                    ShowUpdateCheckResult(appUpdateInfo);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// This class contains the results of the
    /// <see cref="UpdateManager.CheckUpdate"/>.
    /// </summary>
    public class UpdateCheckResult
    {
        /// <summary>
        /// Gets or sets the available update.
        /// </summary>
        /// <value>The available update.</value>
        public ProductUpdate AvailableUpdate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [check failed].
        /// </summary>
        /// <value><c>true</c> if [check failed]; otherwise, <c>false</c>.</value>
        public bool CheckFailed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether
        /// [update available].
        /// </summary>
        /// <value><c>true</c> if [update available]; otherwise, <c>false</c>.</value>
        public bool IsUpdateAvailable { get; set; }
    }
}
