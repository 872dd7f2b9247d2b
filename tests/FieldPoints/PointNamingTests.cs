using System;
using FieldPoints.PointManager;
using FieldPoints.PointManager.Revit;
using Xunit;
using Point = BradeLia.Maths.Geometry.Point;

namespace BIMPro.Tests.FieldPoints
{
    // Renumbering reads a point name as prefix, separator and number, and continues the numbering
    // of the names already in use; hanger points get ids made from the hanger's unique id.
    public class PointNamingTests
    {
        [Fact]
        public void APointNameSplitsIntoPrefixSeparatorAndNumber()
        {
            "FP-012".GetNamePrefixSuffix(out string prefix, out int number);

            Assert.Equal("FP", prefix);
            Assert.Equal(12, number);
            Assert.Equal("FP-", "FP-012".GetNamePrefixWithSeparator());
            Assert.Equal("FP", PointManagerHelper.GetNamePrefix("FP-012"));
        }

        [Fact]
        public void ANameWithoutNumberCountsAsZeroAndNoNameHasNoParts()
        {
            "Layout-".GetNamePrefixSuffix(out string prefix, out int number);
            Assert.Equal("Layout", prefix);
            Assert.Equal(0, number);

            string.Empty.GetNamePrefixSuffix(out prefix, out number);
            Assert.Equal(string.Empty, prefix);
            Assert.Equal(0, number);
            Assert.False(PointManagerHelper.HasMatch(null));
            Assert.Equal(string.Empty, ((string)null).GetNamePrefixWithSeparator());
        }

        [Fact]
        public void TheNumberKeepsTheWidthOfTheNameItFollows()
        {
            Assert.Equal(4, PointManagerHelper.GetSuffixPrecedingZeros("FP-0007"));
            // Without a number to copy, three digits are used.
            Assert.Equal(3, PointManagerHelper.GetSuffixPrecedingZeros("FP-"));
            Assert.Equal(3, PointManagerHelper.GetSuffixPrecedingZeros(null));
        }

        [Fact]
        public void AHangerPointIdIsRepeatableAndDiffersByPoint()
        {
            const string hanger = "5e1c2a54-7f4b-4a55-9a43-6c5bb2d3b0a1-0004a1b2";

            string first = PointManagerHelper.GenerateItemGuid(hanger, 1);

            Assert.Equal(first, PointManagerHelper.GenerateItemGuid(hanger, 1));
            Assert.NotEqual(first, PointManagerHelper.GenerateItemGuid(hanger, 2));
            Assert.NotEqual(first, PointManagerHelper.GenerateItemGuid(hanger + "x", 1));
            Assert.True(Guid.TryParse(first, out _));
        }
    }

    // Point coordinates are shown in a chosen coordinate system: rotated by its angle to north and
    // moved by its base point; an edit typed in that system is taken back the other way.
    public class PointCoordinateSystemTests
    {
        [Fact]
        public void APointIsTurnedByTheAngleToNorthThenMovedByTheBasePoint()
        {
            var system = new PointManagerCoordinateSystem_Revit(null, "Survey Point", new Point(10, 20, 5), Math.PI / 2);

            Point shown = system.GetTransformedPoint(new Point(1, 0, 2));

            Assert.Equal(10, shown.X, 9);
            Assert.Equal(21, shown.Y, 9);
            Assert.Equal(7, shown.Z, 9);
        }

        [Fact]
        public void ATransformedPointComesBackUnchanged()
        {
            var system = new PointManagerCoordinateSystem_Revit(null, "Survey Point", new Point(-3.5, 12.25, 100), 0.3);
            var model = new Point(4.2, -7.9, 11.1);

            Point back = system.GetUnTransformedPoint(system.GetTransformedPoint(model));

            Assert.Equal(model.X, back.X, 9);
            Assert.Equal(model.Y, back.Y, 9);
            Assert.Equal(model.Z, back.Z, 9);
        }

        [Fact]
        public void CoordinateSystemsAreTheSameWhenTheirNamesAre()
        {
            var a = new PointManagerCoordinateSystem_Revit(null, PointManagerCoordinateSystem_Revit.ProjectBasePoint, new Point(0, 0, 0), 0);
            var b = new PointManagerCoordinateSystem_Revit(null, PointManagerCoordinateSystem_Revit.ProjectBasePoint, new Point(1, 1, 1), 1);
            var c = new PointManagerCoordinateSystem_Revit(null, PointManagerCoordinateSystem_Revit.ModelOriginPoint, new Point(0, 0, 0), 0);

            Assert.Equal(a, b);
            Assert.NotEqual(a, c);
        }
    }
}
