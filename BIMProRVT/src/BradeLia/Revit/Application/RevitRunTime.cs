/*
 * Gives static code access to the running add-in instance. OnStartup stores it through the
 * SetRunTimeApp extension, and every other member forwards to it and returns null until then.
 * IsAuthenticated reads the REST client singleton instead.
 */
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using ObroLix.HELPERS;
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using Autodesk;
using BradeLia.Logging;
using RestSharp;
using BradeLia.Logging.Analytics.DataDog;
using BradeLia.Revit.PropertyData;
using BradeLia.UI.Extensions;
using BradeLia.Revit.Ribbon;
using BradeLia.Net.Utilities;
using System.Runtime.CompilerServices;
using global::Data.LegacyHandling;
using Autodesk.Revit.DB;

namespace BradeLia.Revit.Application
{
    internal static class RevitRunTime
    {
        internal static bool IsAuthenticated => BradeLiaFabRestClient.Instance.IsAuthenticated;
        internal static IMSuiteRevitApp BradeLiaApp { get; private set; }

        internal static void SetRunTimeApp(this IMSuiteRevitApp app) => BradeLiaApp = app;

        /// <summary>
        /// Stays null until an Idling event captures the UIApplication, even after SetRunTimeApp
        /// has run.
        /// </summary>
        internal static UIApplication UiApp => BradeLiaApp?.UiApp;
        internal static UIControlledApplication UiControlledApp => BradeLiaApp?.UiControlledApp;

        public static string SettingsFileLocation => BradeLiaApp?.SettingsFileLocation;
        public static string SettingsFileLocation_YearAgnostic => BradeLiaApp?.SettingsFileLocation_YearAgnostic;
    }
}
