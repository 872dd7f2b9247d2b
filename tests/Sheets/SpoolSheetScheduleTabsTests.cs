using Autodesk.Revit.DB;
using ObroLix.Spools.Views;
using ViewFrames.Schedules;
using ViewFrames_Revit.Sheets;
using Xunit;

namespace BIMPro.Tests.Sheets
{
    // The DIY spool sheet dialog's Electrical and Other schedule tabs edit the spool sheet settings
    // that are saved and that the sheets are built from.
    public class SpoolSheetScheduleTabsTests
    {
        [Fact]
        public void ScheduleTabEditsReachTheSpoolSheetSettings()
        {
            var settings = new SpoolSheetSettings();
            var view = new SpoolSheetSettingsView_4_4_2_2(settings, new Document("Spools.rvt"));

            view.ConduitSchedule.Kick90.PlaceOnSheet = true;
            view.OtherTab.ScheduleDefinitions.Add(new OtherScheduleDefinition { Name = "Hangers" });
            view.OtherTab.ScheduleDefinitions[0].ViewTemplateName = "Hanger Schedule";

            Assert.True(settings.ConduitScheduleSettings.PlaceOnSheet());
            var other = Assert.Single(settings.OtherTabSettings.OtherScheduleDefinitions);
            Assert.Equal("Hanger Schedule", other.ViewTemplateName);
            Assert.False(view.OtherTab.ScheduleDefinitions[0].HasErrors);
        }
    }
}
