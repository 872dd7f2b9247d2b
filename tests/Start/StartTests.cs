using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BP.Commands.Spools;
using BradeLia.Fab.Authentication;
using ObroLix.HELPERS.Application;
using Xunit;

// The host runs an add-in's code on one thread, and the plug-in keeps static state (the command stack, the ribbon):
// the tests run one at a time, as the host would run them.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BIMPro.Tests.Start
{
    // The host's part, as example/ does it: start the plug-in through its one application class, raise the
    // host's first events, run a ribbon command through IExternalCommand.Execute and shut the plug-in down.
    public class StartTests
    {
        [Fact]
        public void StartUpSucceedsAndACommandRunWithoutSignInFails()
        {
            // The sign-in server is a setting: it points at this machine, where nothing answers.
            Environment.SetEnvironmentVariable("BRADELIA_API_URL_PRODUCTION", "http://localhost:50001/");
            var application = new Autodesk.Revit.ApplicationServices.Application { VersionName = "CAD host 2024", VersionNumber = "2024", SubVersionNumber = "2024.2" };
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = "Modify", Name = "Modify", Title = "Modify" });
            var uiControlledApplication = new UIControlledApplication(new ControlledApplication(application)) { ActiveAddInId = new AddInId(Guid.NewGuid()) };
            var uiApplication = new UIApplication(application);
            var plugin = new BIMProRVT();

            Assert.Equal(Result.Succeeded, plugin.OnStartup(uiControlledApplication));
            application.RaiseApplicationInitialized();
            uiControlledApplication.RaiseIdling(uiApplication);
            var document = new Document(Path.Combine(Path.GetTempPath(), "Start test model.rvt"));
            application.RaiseDocumentOpened(document);
            uiApplication.ActiveUIDocument = new UIDocument(document);

            string message = string.Empty;
            Assert.Equal(Result.Failed, new RunCreateSpool().Execute(new ExternalCommandData { Application = uiApplication }, ref message, new ElementSet()));
            Assert.False(BradeLiaFabRestClient.Instance.TokenFile.Exists);

            Assert.Equal(Result.Succeeded, plugin.OnShutdown(uiControlledApplication));
        }
    }
}
