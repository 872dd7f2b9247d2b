/*
 * Checks that a coordinate system built from a name, a base point and an angle maps model points
 * into its displayed frame and back again, and that two systems compare equal on their name alone.
 * The first constructor argument is null in every test, so the transforms and the equality check
 * must work without it.
 */
using System;
using FieldPoints.PointManager.Revit;
using Xunit;
using Point = BradeLia.Maths.Geometry.Point;

namespace BIMPro.Tests.FieldPoints
{
    // Point coordinates are shown in a chosen coordinate system: rotated by its angle to north and
    // moved by its base point; an edit typed in that system is taken back the other way.
    public class PointCoordinateSystemTests
    {
        [Fact]
        public void APointIsTurnedByTheAngleToNorthThenMovedByTheBasePoint()
        {
            var system = new PointManagerCoordinateSystem_Revit(null, "Survey Point", new Point(10, 20, 5), Math.PI / 2);

            // A quarter turn takes (1, 0, 2) to (0, 1, 2), and adding the base point (10, 20, 5)
            // gives (10, 21, 7). Z is only shifted here, not turned.
            Point shown = system.GetTransformedPoint(new Point(1, 0, 2));

            Assert.Equal(10, shown.X, 9);
            Assert.Equal(21, shown.Y, 9);
            Assert.Equal(7, shown.Z, 9);
        }

        [Fact]
        public void ATransformedPointComesBackUnchanged()
        {
            // A non-right angle and mixed-sign base coordinates mean the round trip tests the real
            // inverse rotation, not a special case.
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
            // b differs from a in both base point and angle yet must equal it, while c matches a
            // in everything but the name and must not.
            var b = new PointManagerCoordinateSystem_Revit(null, PointManagerCoordinateSystem_Revit.ProjectBasePoint, new Point(1, 1, 1), 1);
            var c = new PointManagerCoordinateSystem_Revit(null, PointManagerCoordinateSystem_Revit.ModelOriginPoint, new Point(0, 0, 0), 0);

            Assert.Equal(a, b);
            Assert.NotEqual(a, c);
        }
    }
}
