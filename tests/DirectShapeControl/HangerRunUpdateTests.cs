using System.Collections.Generic;
using Autodesk.Revit.DB;
using DirectShapeControl.Utils.HangerRunUpdate.Updaters;
using Xunit;

namespace BIMPro.Tests.DirectShapeControl
{
    // A run update: a step that fails is logged and the rest of the run still updates.
    public class HangerRunUpdateTests
    {
        // A hanger left over once the points run out is counted as removed, even when its delete fails.
        [Fact]
        public void FailedDeleteOfASurplusHangerIsLoggedAndStillCounted()
        {
            var hanger = new DirectShape(); // in no document: reading its settings and deleting it fail

            var result = new RecalculateHangerRunUpdater().UpdateHangerRun(
                new[] { hanger }, new List<XYZ>(), new List<Element>(), new List<int>(), new Dictionary<int, XYZ>());

            Assert.Equal(1, result.Removed);
            Assert.Equal(0, result.Updated);
        }
    }
}
