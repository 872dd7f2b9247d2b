using ViewFrames.Schedules;
using Xunit;

namespace BIMPro.Tests.Sheets
{
    // A spool sheet gets conduit-bend schedules only when one of the six bend types is marked
    // for the sheet; each bend's schedule is matched by its template name and shown under its title.
    public class ConduitScheduleSettingsTests
    {
        [Fact]
        public void ConduitSchedulesGoOnTheSheetWhenAnyBendIsMarked()
        {
            var settings = new ConduitScheduleSettings();
            Assert.False(settings.PlaceOnSheet());

            settings.ThreePointSaddle.PlaceOnSheet = true;
            Assert.True(settings.PlaceOnSheet());
        }

        [Fact]
        public void ScheduleNamesFollowTheBendOrderAndEditedTitles()
        {
            var settings = new ConduitScheduleSettings();
            settings.Offset.ScheduleTitle = "Offsets";

            Assert.Equal(new[] { "Angled Bend", "4-Point Saddle", "Kick 90", "Offsets", "Stub 90", "3-Point Saddle" },
                settings.ConduitScheduleNames());
            // The template name the sheet matches bends by stays the bend's own name.
            Assert.Equal("Offset", settings.Offset.TemplateName);
        }
    }
}
