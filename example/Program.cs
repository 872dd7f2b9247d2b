// The CAD host's part, played against the host stand-in (stubs/): load the plug-in's application class, start it,
// raise the host's first events, run one command through IExternalCommand.Execute and shut the plug-in down.
using System;
using System.IO;
using System.Linq;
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

        private static int Main(string[] args)
        {
            string commandName = args.FirstOrDefault() ?? "RunCreateSpool";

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
            printRibbon(uiControlledApplication);
            Console.WriteLine("Dockable panes:");
            foreach (DockablePane pane in DockablePane.Registered)
                Console.WriteLine($"  {pane.Title} ({pane.Id.Guid}){(pane.IsShown() ? string.Empty : " hidden")}");
            Console.WriteLine("Updaters:");
            foreach (IUpdater updater in HostProgram.RegisteredUpdaters)
                Console.WriteLine($"  {updater.GetUpdaterName()} ({updater.GetType().FullName})");

            // The first idle tick hands the add-in the UIApplication; then a model is opened and becomes the active one.
            uiControlledApplication.RaiseIdling(uiApplication);
            var document = new Document(Path.Combine(Path.GetTempPath(), "Example model.rvt"));
            application.RaiseDocumentOpened(document);
            uiApplication.ActiveUIDocument = new UIDocument(document);
            Console.WriteLine($"DocumentOpened: {document.Title}");

            // The command, named by its class as the ribbon's buttons name it.
            Type commandType = typeof(BIMProRVT).Assembly.GetTypes()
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

            Console.WriteLine($"OnShutdown: {plugin.OnShutdown(uiControlledApplication)}");
            Console.WriteLine($"Log: {BradeLia.Logging.Log.ActiveLogFilePathName}");
            return exitCode;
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
