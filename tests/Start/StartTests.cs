using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BP.Commands.Spools;
using ObroLix.HELPERS.Application;
using Xunit;

namespace BIMPro.Tests.Start
{
    // The host's part, as example/ does it: start the plug-in through its one application class, then run
    // a ribbon command through IExternalCommand.Execute.
    public class StartTests
    {
        [Fact]
        public void StartUpBuildsTheBIMProTabAndACommandRunWithoutSignInFails()
        {
            var application = new Autodesk.Revit.ApplicationServices.Application { VersionName = "CAD host 2024", VersionNumber = "2024", SubVersionNumber = "2024.2" };
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = "Modify", Name = "Modify", Title = "Modify" });
            var uiControlledApplication = new UIControlledApplication(new ControlledApplication(application)) { ActiveAddInId = new AddInId(Guid.NewGuid()) };
            var plugin = new BIMProRVT();

            Assert.Equal(Result.Succeeded, plugin.OnStartup(uiControlledApplication));

            // The panels come in the order of BIMProRibbonBuilder's list, and with no sign-in none is shown.
            var panelOrder = new List<string>
            {
                "Resources", "Project", "Spools", "New BRADELIA BIM Hangers", "Hangers", "New Clash Detection", "New Field Points",
                "Productivity Tools", "Data Tools", "Annotation", "ITM Hangers", "Legacy Points", "Utilities"
            };
            var panels = uiControlledApplication.GetRibbonPanels("BIMPro");
            Assert.NotEmpty(panels);
            Assert.Equal(panelOrder.Where(name => panels.Any(panel => panel.Name == name)), panels.Select(panel => panel.Name));
            Assert.All(panels, panel => Assert.False(panel.Visible, panel.Name));
            Assert.Contains(panels.SelectMany(panel => panel.GetItems()).OfType<PushButton>(), button => button.ClassName == typeof(RunCreateSpool).FullName);

            uiControlledApplication.RaiseIdling(new UIApplication(application));
            string message = string.Empty;
            Assert.Equal(Result.Failed, new RunCreateSpool().Execute(new ExternalCommandData(), ref message, new ElementSet()));

            Assert.Equal(Result.Succeeded, plugin.OnShutdown(uiControlledApplication));
        }
    }
}
