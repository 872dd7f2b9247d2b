using Autodesk.Revit.DB;
using ViewFrames_Revit.Sheets;
using Xunit;

namespace BIMPro.Tests.Sheets
{
    // A spool sheet read back from the model finds its schedules by the names they were made with.
    public class SpoolSheetScheduleReadingTests
    {
        private readonly Document doc = new Document("Spool sheets.rvt");
        private readonly ViewSheet sheet;

        public SpoolSheetScheduleReadingTests()
        {
            sheet = ViewSheet.Create(doc, ElementId.InvalidElementId);
        }

        // A schedule placed on the sheet; the placed instance bears the schedule's name, as in the host.
        private ScheduleSheetInstance place(string scheduleName)
        {
            var schedule = doc.AddElement(new ViewSchedule { Name = scheduleName });
            var instance = ScheduleSheetInstance.Create(doc, sheet.Id, schedule.Id, XYZ.Zero);
            instance.Name = scheduleName;
            return instance;
        }

        // A spool of hangers only gets the hanger BOM, with no main or non-fab BOM beside it.
        [Fact]
        public void TheHangerBillOfMaterialsIsReadWithoutTheOtherBillsOfMaterials()
        {
            var hangerBom = place("Bill Of Materials - Hangers");
            var spoolSheet = new SpoolSheet(sheet, null);

            SpoolSheet.ReadBillOfMaterials(sheet, spoolSheet);

            Assert.Null(spoolSheet.BomSchedule);
            Assert.Null(spoolSheet.SecondBomSchedule);
            Assert.Same(hangerBom, spoolSheet.HangerBomSchedule?.ScheduleInstance);
        }

        [Fact]
        public void TheMainCutListIsNotTakenForTheNonFabCutList()
        {
            var nonFabCutList = place("Cut List - Non Fab Parts");
            var cutList = place("Cut List");
            var spoolSheet = new SpoolSheet(sheet, null);

            SpoolSheet.ReadCutList(sheet, spoolSheet);

            Assert.Same(cutList, spoolSheet.CutListSchedule.ScheduleInstance);
            Assert.Same(nonFabCutList, spoolSheet.SecondCutListSchedule.ScheduleInstance);
        }
    }
}
