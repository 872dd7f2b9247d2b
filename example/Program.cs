// The CAD host's part, played against the host stand-in (stubs/): load the plug-in's application class, start it,
// raise the host's first events, run one command through IExternalCommand.Execute and shut the plug-in down.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS.Application;

namespace Example
{
    internal static class Program
    {
        // The add-in's id, as the host reads it from the add-in's manifest.
        private static readonly Guid addInGuid = new Guid("6C8D2F4A-1B3E-4F5A-9C7D-2E8B0A1F3D5C");

        // The sign-in servers and the analytics services the plug-in posts to are settings read when it loads
        // (BradeLia.Fab.Authentication.ApiUrl, BradeLia.Logging.Analytics.AnalyticsUrl): all point at this machine,
        // where nothing answers.
        private static readonly Dictionary<string, string> serverSettings = new Dictionary<string, string>
        {
            ["BRADELIA_API_URL_PRODUCTION"] = "http://localhost:50001/",
            ["BRADELIA_API_URL_STAGING"] = "http://localhost:50002/",
            ["BRADELIA_API_URL_DEV"] = "http://localhost:50003/",
            ["BRADELIA_DATADOG_EVENTS_URL"] = "http://localhost:50010/api/v1/events",
            ["BRADELIA_DATADOG_LOGS_URL"] = "http://localhost:50010/api/v2/logs",
            ["BRADELIA_MIXPANEL_URL"] = "http://localhost:50011/track",
            ["BRADELIA_CHURNZERO_URL"] = "http://localhost:50012/i"
        };

        private static int Main(string[] args)
        {
            string commandName = args.FirstOrDefault() ?? "RunCreateSpool";
            foreach (KeyValuePair<string, string> setting in serverSettings)
                Environment.SetEnvironmentVariable(setting.Key, setting.Value);

            // The host: its application, its ribbon with the built-in Modify tab, and the objects it hands the add-in.
            var application = new Autodesk.Revit.ApplicationServices.Application
            {
                VersionName = "CAD host 2024",
                VersionNumber = "2024",
                VersionBuild = "24.2.0.0",
                SubVersionNumber = "2024.2"
            };
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = "Modify", Name = "Modify", Title = "Modify" });
            var uiControlledApplication = new UIControlledApplication(new ControlledApplication(application)) { ActiveAddInId = new AddInId(addInGuid) };
            var uiApplication = new UIApplication(application) { ActiveAddInId = new AddInId(addInGuid) };

            var plugin = new BIMProRVT();
            uiApplication.LoadedApplications.Append(plugin);
            Console.WriteLine($"OnStartup: {plugin.OnStartup(uiControlledApplication)}");
            // Once every add-in has started, the host says so.
            application.RaiseApplicationInitialized();
            printRibbon(uiControlledApplication);
            Console.WriteLine("Dockable panes:");
            foreach (DockablePane pane in DockablePane.Registered)
                Console.WriteLine($"  {pane.Title} ({pane.Id.Guid}){(pane.IsShown() ? string.Empty : " hidden")}");
            Console.WriteLine("Updaters:");
            foreach (IUpdater updater in UpdaterRegistry.Registered)
                Console.WriteLine($"  {updater.GetUpdaterName()} ({updater.GetType().FullName})");

            // The first idle tick hands the add-in the UIApplication; then a model is opened and becomes the active one.
            uiControlledApplication.RaiseIdling(uiApplication);
            var document = new Document(Path.Combine(Path.GetTempPath(), "Example model.rvt"));
            application.RaiseDocumentOpened(document);
            uiApplication.ActiveUIDocument = new UIDocument(document);
            Console.WriteLine($"DocumentOpened: {document.Title}");

            // The command, named by its class as the ribbon's buttons name it. Classes built on the Windows desktop
            // runtime (WPF views) do not load where it is missing; the others do.
            Type[] types;
            try
            {
                types = typeof(BIMProRVT).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(type => type != null).ToArray();
            }
            Type commandType = types
                .FirstOrDefault(type => typeof(IExternalCommand).IsAssignableFrom(type) && !type.IsAbstract
                    && (type.Name == commandName || type.FullName == commandName));
            int exitCode = 0;
            if (commandType == null)
            {
                Console.WriteLine($"No command class named {commandName} in {typeof(BIMProRVT).Assembly.GetName().Name}");
                exitCode = 2;
            }
            else
            {
                var command = (IExternalCommand)Activator.CreateInstance(commandType);
                string message = string.Empty;
                Result result = command.Execute(new ExternalCommandData { Application = uiApplication }, ref message, new ElementSet());
                Console.WriteLine($"{commandType.FullName}: {result}{(string.IsNullOrEmpty(message) ? string.Empty : " " + message)}");
            }

            // The plug-in's log is plain text until OnShutdown stores it away, so its errors are shown before.
            printLoggedErrors();
            Console.WriteLine($"OnShutdown: {plugin.OnShutdown(uiControlledApplication)}");
            return exitCode;
        }

        /// <summary>The first line of each error the plug-in has logged so far.</summary>
        private static void printLoggedErrors()
        {
            string logFile = BradeLia.Logging.Log.ActiveLogFilePathName;
            Console.WriteLine($"Log: {logFile}");
            if (logFile == null || !File.Exists(logFile))
                return;
            using (var stream = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Contains("|ERROR|"))
                        Console.WriteLine($"  {line}");
                }
            }
        }

        /// <summary>Every tab, its panels and their buttons; an add-in button shows the command class it runs.</summary>
        private static void printRibbon(UIControlledApplication uiControlledApplication)
        {
            Console.WriteLine("Ribbon:");
            foreach (Autodesk.Windows.RibbonTab tab in Autodesk.Windows.ComponentManager.Ribbon.Tabs)
            {
                Console.WriteLine($"  Tab {tab.Title}");
                var addInPanels = uiControlledApplication.GetRibbonPanels(tab.Name);
                foreach (Autodesk.Windows.RibbonPanel panel in tab.Panels)
                {
                    Console.WriteLine($"    Panel {panel.Source?.Title}{(panel.IsVisible ? string.Empty : " (hidden)")}");
                    RibbonPanel addInPanel = addInPanels.FirstOrDefault(p => p.Name == panel.Source?.Title);
                    if (addInPanel != null)
                    {
                        foreach (RibbonItem item in addInPanel.GetItems())
                            printItem(item, "      ");
                    }
                    else
                    {
                        foreach (Autodesk.Windows.RibbonItem item in panel.Source?.Items ?? Enumerable.Empty<Autodesk.Windows.RibbonItem>())
                            Console.WriteLine($"      {item.Text ?? item.Id}");
                    }
                }
            }
        }

        private static void printItem(RibbonItem item, string indent)
        {
            string state = item.Visible ? string.Empty : " (hidden)";
            switch (item)
            {
                case PushButton pushButton:
                    Console.WriteLine($"{indent}{pushButton.ItemText} -> {pushButton.ClassName}{state}");
                    break;
                case PulldownButton pulldownButton:
                    Console.WriteLine($"{indent}{pulldownButton.ItemText}{state}");
                    foreach (PushButton subButton in pulldownButton.GetItems())
                        printItem(subButton, indent + "  ");
                    break;
                default:
                    Console.WriteLine($"{indent}{item.ItemText}{state}");
                    break;
            }
        }
    }
}
