/*
 * Serves as the shared Revit entry point for an add-in product. A concrete subclass supplies the
 * product and the start, shutdown and authentication hooks. OnStartup wires logging, version
 * detection, registry cleanup, authentication and Revit event handlers, then calls OnRevitStart.
 * The UIApplication is not available at startup, so it is captured from the sender of an Idling
 * event, and the environment report waits for it. Settings, families and shared-parameter paths
 * are built on demand from the Revit year, the product's subpaths and, for settings, a folder
 * named in the active project's information.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.UI;
using BradeLia.Common;
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using Analytics = BradeLia.Logging.Analytics;

namespace BradeLia.Revit.Application
{
    public abstract class IMSuiteRevitApp : IExternalApplication, IMSuiteApp
    {
        public abstract BradeLiaProduct Product { get; }

        /// <summary>
        /// Null until an Idling event delivers a UIApplication sender to RunOnce_UiAppSetter;
        /// anything reading it earlier gets null, including the settings override lookup.
        /// </summary>
        internal UIApplication UiApp { get; private set; }
        internal UIControlledApplication UiControlledApp { get; private set; }
        public string RevitVersionNumber { get; private set; }
        /// <summary>
        /// -1 marks the sub-version as unset or unparsable; setSubVersion only parses while it
        /// still holds -1.
        /// </summary>
        public double RevitSubVersionNumber { get; private set; } = -1;
        /// <summary>
        /// Parts are concatenated with no separators added: with year 2024 this gives the
        /// ProgramData folder + InstallSubPath + "2024\Families\", so InstallSubPath needs its own
        /// leading and trailing backslashes for a well-formed path.
        /// </summary>
        public string FamiliesLocation =>
            _installFolder
                + RevitVersionNumber
                + "\\Families\\";
        /// <summary>
        /// Same base as FamiliesLocation, but it ends at the year with no trailing separator.
        /// </summary>
        public string SharedParametersFileLocation =>
            _installFolder
                + RevitVersionNumber;
        private string _settingsRoot => _appDataFolder + Product.SettingsPath;
        private string _appDataFolder =>
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        private string _programDataFolder =>
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private string _installFolder => _programDataFolder + Product.InstallSubPath;
        public string SettingsFileLocation
        {
            get
            {
                // A project-specified folder, when present, replaces the per-year folder entirely;
                // it is re-read from the active document on every access, so the result can change
                // when the user switches documents.
                return _userSpecifiedSettingsPath ?? _settingsRoot + RevitVersionNumber + "\\Settings\\";
            }
        }
        public string SettingsFileLocation_YearAgnostic
        {
            get
            {
                // Uses the same override as SettingsFileLocation, so when a project folder is set
                // both properties return the same path.
                return _userSpecifiedSettingsPath ?? _settingsRoot + "\\Settings\\";
            }
        }

        /// <summary>
        /// UNC path to MSETTINGS root
        /// </summary>
        private string _userSpecifiedSettingsPath => getUserSettingsPathFromProjectInfo();

        private bool _incompatibleAppsInstalled = false;

        public Result OnStartup(UIControlledApplication application)
        {
            using (createEventTracker("IMSuiteRevitApp.OnStartup"))
            {
                // Runs before the try block so that later steps can log; a failure here leaves
                // OnStartup by exception instead of being logged.
                InitializeLogging(application);
                PollyTimeoutBugHandler.Register();
                try
                {
                    // The controlled application must be stored before the Idling handlers are
                    // attached, because the run-once handlers unsubscribe themselves through
                    // UiControlledApp.
                    setUiControlledApp(application);
                    // The year must be known before ProductVersions is set and before any settings
                    // or families path is computed.
                    setVersion(application);
                    setSubVersion(application);

                    //remove any offending items, like an invalid trial
                    global::Data.LegacyHandling.LegacyRegistryCleaner.PurgeRegistry(null);
                    Net.Utilities.PluginRunTime.Instance.SetOwnerApplicationHandle(application?.MainWindowHandle ?? IntPtr.Zero);

                    // Publishes this instance through RevitRunTime so that static callers,
                    // including createEventTracker, can reach the UI application once it is
                    // captured.
                    this.SetRunTimeApp();
                    authenticate();
                    // Set the license information for the product
                    ObroLix.HELPERS.IBradeliaCommand_Revit.ProductVersions = ProductVersion.GetLatestProducts(
                        Assembly.GetExecutingAssembly().GetName().Version, RevitVersionNumber);

                    // Revit raises Idling repeatedly; the first two handlers remove themselves
                    // after succeeding, while token revalidation stays attached for the whole
                    // session.
                    application.Idling += RunOnce_UiAppSetter;
                    application.Idling += RunOnce_BradeLiaAppReporter;
                    application.Idling += RunMany_ReValidateToken;

                    application.ControlledApplication.DocumentOpened += onDocumentOpened;
                    application.ControlledApplication.DocumentClosing += onDocumentClosing;
                    application.ViewActivated += validateTabVisibility;

                    application.ViewActivated += Application_ViewActivated;
                    application.ControlledApplication.DocumentChanged += Application_ModelUpddated;
                    application.ThemeChanged += Application_ThemeChanged;

                    // The subclass result is returned on success; if any step above throws, the
                    // error is logged and Succeeded is returned instead, and handlers attached
                    // before the failure stay attached.
                    return OnRevitStart(application);
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }

                return Result.Succeeded;
            }
        }

        private void Application_ThemeChanged(object sender, Autodesk.Revit.UI.Events.ThemeChangedEventArgs e)
        {
            Ribbon.RibbonBuilder.UpdateTheme();
        }

        /// <summary>
        /// Refreshing the buttons when a view is activated
        /// </summary>
        private void Application_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            Ribbon.RibbonBuilder.RefreshButtons();
        }
        private void Application_ModelUpddated(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs e)
        {
            Ribbon.RibbonBuilder.RefreshButtons();
        }

        private void validateTabVisibility(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            // Re-evaluates tab setup on every view activation, using the document of that view.
            InitializeTabs(e.Document);
        }

        internal abstract void InitializeTabs(Autodesk.Revit.DB.Document doc = null);

        private void onDocumentClosing(object sender, Autodesk.Revit.DB.Events.DocumentClosingEventArgs e)
        {
            // Family documents are skipped, so only project documents produce model analytics and
            // log lines.
            if (e?.Document?.IsFamilyDocument == true)
                return;

            var modelInfo = ModelAnalyzer.GetModelInfo(e.Document, true);
            var networkInfo = NetworkAnalyzer.GetNetworkInfo();

            using ((new Analytics.ResultTracker(new Analytics.LogEventHandler("Model Closed", modelInfo, networkInfo, BradeLiaProducts.ApplicationProduct, "Model Closed"))))
                Log.Instance.Info("ModelInfo:\nModel: " + (modelInfo?.ModelName ?? "?") + "\n" +
$"Model: {(modelInfo?.FileSize_MB ?? 0)}\n" +
"Revit Build: " + (modelInfo?.RevitVersionBuild ?? "?") + "\n");
        }
        /// <summary>
        /// Mirrors onDocumentClosing, using the opening event names.
        /// </summary>
        private void onDocumentOpened(object sender, Autodesk.Revit.DB.Events.DocumentOpenedEventArgs e)
        {
            if (e?.Document?.IsFamilyDocument == true)
                return;

            var modelInfo = ModelAnalyzer.GetModelInfo(e.Document, true);
            var networkInfo = NetworkAnalyzer.GetNetworkInfo();

            using ((new Analytics.ResultTracker(new Analytics.LogEventHandler("Model Opened", modelInfo, networkInfo, BradeLiaProducts.ApplicationProduct, "Model Open"))))
                Log.Instance.Info("ModelInfo:\nModel: " + (modelInfo?.ModelName ?? "?") + "\n" +
$"Model: {(modelInfo?.FileSize_MB ?? 0)}\n" +
"Revit Build: " + (modelInfo?.RevitVersionBuild ?? "?") + "\n");
        }


        private void authenticate()
        {
            // A fresh LoginDataModel is created only to read its URL override for the startup
            // authentication call.
            var loginDataModel = new UI.Extensions.LoginDataModel();

            BradeLiaFabRestClient.Instance.OnStartUpAuthenticate(loginDataModel.UrlOverride);
            // Connects the REST client's sign-in and sign-out events to the subclass hooks.
            BradeLiaFabRestClient.Instance.Authenticated += OnAuthenticated;
            BradeLiaFabRestClient.Instance.DeAuthenticated += OnDeAuthenticated;
        }

        /// <summary>
        /// Runs on every idle for the whole session; each call builds a new LoginDataModel and asks
        /// the client to revalidate the token, logging any exception so that a failure does not
        /// escape into Revit's idle loop.
        /// </summary>
        private void RunMany_ReValidateToken(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            using (createEventTracker("ReValidateToken"))
            {
                try
                {
                    var loginDataModel = new UI.Extensions.LoginDataModel();
                    BradeLiaFabRestClient.Instance.ReValidateToken(loginDataModel.UrlOverride);
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
            }
        }
        private protected void RunOnce_UiAppSetter(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            using (createEventTracker("uiAppSetter"))
            {
                try
                {
                    // Guards against repeat calls that arrive before the handler has been removed.
                    if (UiApp != null)
                        return;

                    if (!(sender is UIApplication uiApplication))
                        return;

                    UiApp = uiApplication;

                    // Unsubscribes only after UiApp is stored; a sender that is not a
                    // UIApplication leaves the handler attached, so it tries again on the next
                    // idle.
                    UiControlledApp.Idling -= RunOnce_UiAppSetter;
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
            }
        }

        private protected void RunOnce_BradeLiaAppReporter(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            // Builds a map of loaded external-application type names sorted by name; a duplicate
            // name keeps the first entry, and an item that throws is skipped without stopping the
            // rest.
            Dictionary<string, Analytics.DataDog.ApplicationInfo> _getApplicationInfos(Autodesk.Revit.UI.ExternalApplicationArray externalApplicationArray)
            {
                Dictionary<string, Analytics.DataDog.ApplicationInfo> outColl = new Dictionary<string, Analytics.DataDog.ApplicationInfo>();
                try
                {
                    foreach (var application in externalApplicationArray.OfType<IExternalApplication>()
                        .Select(p => p.GetType())
                        .Where(p => !string.IsNullOrWhiteSpace(p?.FullName))
                        .OrderBy(p => p.FullName ?? string.Empty).ToList())
                    {
                        try
                        {
                            var applicationInfo = new Analytics.DataDog.ApplicationInfo
                            {
                                FullName = application?.FullName ?? string.Empty
                            };
                            var key = application?.FullName;
                            if (!string.IsNullOrWhiteSpace(key) && !outColl.ContainsKey(key))
                                outColl.Add(key, applicationInfo);
                        }
                        catch (Exception)
                        {
                            //continue on!
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
                return outColl;
            }

            Dictionary<string, Analytics.DataDog.AssemblyInfo> _getAssemblyInfos()
            {
                Dictionary<string, Analytics.DataDog.AssemblyInfo> outCollection = new Dictionary<string, Analytics.DataDog.AssemblyInfo>();

                try
                {
                    // Dynamic assemblies are excluded because reading Location on them throws, and
                    // they have no file to report.
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()
                        .Where(p => !p.IsDynamic).ToList())
                    {
                        try
                        {
                            var assemblyInfo = new Analytics.DataDog.AssemblyInfo
                            {
                                FullName = assembly.FullName,
                                Location = assembly.Location
                            };
                            // Keyed by simple name, so when two versions of one assembly are
                            // loaded, only the first in GetAssemblies order is kept.
                            var key = assembly.GetName()?.Name ?? string.Empty;
                            if (!string.IsNullOrWhiteSpace(key) && !outCollection.ContainsKey(key))
                                outCollection.Add(key, assemblyInfo);
                        }
                        catch (Exception)
                        {
                            //continue on!
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
                return outCollection;
            }

            // Returns on each idle until RunOnce_UiAppSetter has captured the UIApplication.
            if (UiApp == null)
                return;

            using (createEventTracker("bradeliaAppReporter"))
            {
                try
                {
                    new Analytics.DataDog.EnvironmentInfoEvent(
                        new Analytics.DataDog.EnvironmentInfo
                        {
                            UiApp_ActiveAddInId = new Analytics.DataDog.AddInIdInfo
                            {
                                Name = UiApp.ActiveAddInId.GetAddInName(),
                                Guid = UiApp.ActiveAddInId.GetGUID().ToString()
                            },
                            UiApp_LoadedApplications = _getApplicationInfos(UiApp.LoadedApplications),
                            App_AllUsersAddinsLocation = UiApp.Application.AllUsersAddinsLocation,
                            App_CurrentUserAddinsLocation = UiApp.Application.CurrentUserAddinsLocation,
                            App_CurrentUsersAddinsDataFolderPath = UiApp.Application.CurrentUsersAddinsDataFolderPath,
                            App_RecordingJournalFilename = UiApp.Application.RecordingJournalFilename,
                            CurrentDomain_Assemblies = _getAssemblyInfos()
                        }
                        )?.Post();

                    // Reached only if building and posting the event did not throw; otherwise the
                    // handler stays attached and the report is retried on the next idle.
                    UiControlledApp.Idling -= RunOnce_BradeLiaAppReporter;
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }

            }
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // Test to see if we have compatibility issues.
            if (_incompatibleAppsInstalled)
                return Result.Succeeded;

            // Pairs with the Register call made in OnStartup.
            PollyTimeoutBugHandler.Unregister();

            try
            {
                // An exception from the subclass shutdown is logged and reported as Succeeded.
                return OnRevitShutdown(application);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return Result.Succeeded;
            }
        }

        /// <summary>
        /// Gets the owner settings location, if it's set and stored in the project information
        /// if it's not set, returns null
        /// </summary>
        private string getUserSettingsPathFromProjectInfo()
        {
            // Returns null before the UIApplication is captured or when no document is active.
            if (UiApp?.ActiveUIDocument?.Document == null)
                return null;

            var projInfo = UiApp.ActiveUIDocument.Document.ProjectInformation;
            if (projInfo == null)
                return null;

            // The folder comes from the model-settings shared parameter found by its Guid; a blank
            // value or a folder that does not exist is treated as unset.
            var projInfoParamId = PropertyData.PropDefs.BIMPro.m_model_settings.Guid;
            var settingsPath = projInfo.get_Parameter(projInfoParamId)?.AsString();

            if (string.IsNullOrWhiteSpace(settingsPath) || !System.IO.Directory.Exists(settingsPath))
            {
                // When BIMAndHWUser returns true, the parameter is read again and returned only if
                // it names an existing folder; that value is returned as read, without the
                // trailing backslash added below.
                if (Ribbon.RibbonBuilder.BIMAndHWUser())
                {
                    var altPath = projInfo.get_Parameter(PropertyData.PropDefs.BIMPro.m_model_settings.Guid)?.AsString();
                    return
                        !string.IsNullOrWhiteSpace(altPath)
                        && System.IO.Directory.Exists(altPath)
                        ? altPath
                        : null;
                }
                return null;
            }

            // Ensures a trailing backslash, so "X:\Settings" becomes "X:\Settings\" and callers
            // can append file names directly.
            if (!settingsPath.EndsWith("\\"))
                settingsPath += "\\";

            return settingsPath;
        }

        private Analytics.ResultTracker createEventTracker(string eventHandlerName)
        {
            // The active document title is null until the UIApplication is captured at an idle, so
            // startup trackers carry no document title.
            return new Analytics.ResultTracker(new Analytics.LogEventHandler(eventHandlerName, RevitRunTime.UiApp?.ActiveUIDocument?.Document?.Title, Log.ApplicationYear, BradeLiaProducts.ApplicationProduct, "Event Handler"));
        }

        private void setSubVersion(UIControlledApplication application)
        {
            if (RevitSubVersionNumber == -1)
            {

                var revitSubVersion = application?.ControlledApplication?.SubVersionNumber;

                var version = getMatchVersion(revitSubVersion);

                // A sub-version with no digits-dot-digits match leaves the value at -1 and logs
                // the raw text.
                if (!version.Success)
                {
                    RevitSubVersionNumber = -1;
                    Log.Instance.Error("Could not parse version: " + application?.ControlledApplication?.SubVersionNumber);
                    return;
                }

                // This takes the first "digits.digits" match. For example, "2024.2.0" gives
                // 2024.2. double.Parse uses the invariant culture, so the dot is always read as
                // the decimal separator.
                RevitSubVersionNumber = double.Parse(version.Value, System.Globalization.CultureInfo.InvariantCulture);
                Log.Instance.Info("Revit SubVersion Set: " + version.Value);
            }
        }

        private void setVersion(UIControlledApplication application)
        {
            if (string.IsNullOrWhiteSpace(RevitVersionNumber))
            {
                var revitVersion = application.ControlledApplication.VersionName;
                // Keeps the last four characters, so a version name ending in "2024" gives "2024";
                // only the first call sets it, because later calls see a non-empty value.
                RevitVersionNumber = revitVersion.Substring(revitVersion.Length - 4);

                Log.Instance.Info($"Revit Version Set: " + RevitVersionNumber + " | Full version " + revitVersion);
            }
        }

        private void setUiControlledApp(UIControlledApplication application)
        {
            if (UiControlledApp == null)
            {
                Log.Instance.Info("Setting UiControlledApp");
                UiControlledApp = application;
            }
        }

        private System.Text.RegularExpressions.Match getMatchVersion(string versionNumber)
        {
            // A string with no dot never matches, so Success is false and setSubVersion keeps -1.
            return System.Text.RegularExpressions.Regex.Match(versionNumber, @"\b[0-9]*\.[0-9]*\b");
        }

        private void InitializeLogging(UIControlledApplication application)
        {
            // sets the NLog variables for log

            var revitVersion = application.ControlledApplication.VersionName;

            // Applies the same last-four-characters rule as setVersion, but separately, because
            // logging is set up before setVersion runs; a name shorter than four characters makes
            // Substring throw.
            var version = getVersionFromVersionName(revitVersion);

            initializeLog(version);
        }

        private string getVersionFromVersionName(string versionName)
        {
            // revit version number name is always 4 characters at the end of the string.
            return versionName.Substring(versionName.Length - 4);
        }

        private void initializeLog(string version)
        {
            // Sets the current product first; the log is then initialized with the product's
            // install subpath and the Revit year.
            BradeLiaProducts.SetAsCurrentApplicationProduct(product: Product);
            Log.Instance.Initialize(Product.InstallSubPath, version);
        }

        /// <summary>
        /// Subclass hooks: OnRevitStart supplies the startup result after the shared wiring,
        /// OnRevitShutdown supplies the shutdown result, and the two authentication handlers
        /// receive the REST client's events.
        /// </summary>
        private protected abstract Result OnRevitStart(UIControlledApplication uiControlApp);
        private protected abstract Result OnRevitShutdown(UIControlledApplication application);
        private protected abstract void OnDeAuthenticated(object sender, EventArgs e);
        private protected abstract void OnAuthenticated(object sender, BradeLiaAuthArgs e);
    }
}
