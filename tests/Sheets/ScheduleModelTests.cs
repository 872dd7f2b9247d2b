using ViewFrames_Revit.Schedules;
using Xunit;

namespace BIMPro.Tests.Sheets
{
    // The spool sheet's record of its tables: a table whose schedule view was never made is
    // recorded with no name and no template.
    public class ScheduleModelTests
    {
        [Fact]
        public void TableWithoutScheduleViewIsRecordedWithoutNameOrTemplate()
        {
            var bom = new BomScheduleModel(new BOMSchedule());
            var joints = new JointScheduleModel(new JointSchedule());
            var cutList = new CutListScheduleModel(new CutListSchedule());
            var hangerBom = new HangerBomScheduleModel(new HangerBOMSchedule());

            Assert.Null(bom.ScheduleName);
            Assert.Equal("<None>", bom.ViewTemplateName);
            Assert.Null(joints.ScheduleName);
            Assert.Equal("<None>", joints.ViewTemplateName);
            Assert.Null(cutList.ScheduleName);
            Assert.Equal("<None>", cutList.ViewTemplateName);
            Assert.Null(hangerBom.ScheduleName);
            Assert.Equal("<None>", hangerBom.ViewTemplateName);
        }
    }
}
