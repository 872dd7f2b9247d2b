/*
 * Builds small trapeze, rod, beam and nut inputs with known numbers and checks the geometry the
 * hanger code returns for them. Trapeze tiers give the attachment distance and rod offset for each
 * tier type, upright or inverted. A list of rods shifts a trapeze centre point, and the direction
 * of the shift depends on the transform. Two beam subclasses call the protected clamp calculation
 * with fixed flange edges so that a pipe's clamp point and angle can be checked. The remaining
 * tests cover which side of a beam a point lies on and the volume of a turned hex nut.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.BeamsLogic.TypesLogic;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeModel;
using Xunit;
using static DirectShapeControl.Static.Constants;

namespace BIMPro.Tests.DirectShapeControl
{
    // Where hanger parts go: tier attachment heights and trapeze centring.
    public class HangerGeometryTests
    {
        /// <summary>
        /// Used for both of the first two ChannelSize values of every tier, so the expected sums
        /// below use one depth.
        /// </summary>
        private const double Depth = 0.15;
        private const double Hardware = 0.05;

        /// <summary>
        /// Each call returns a new model, so the upright and inverted tiers in a test share no
        /// state.
        /// </summary>
        private static TrapezeModel Tier(TrapezeHangerTierTypes type, bool inverted) =>
            new TrapezeModel { Type = type, IsInverted = inverted, TierSize = new ChannelSize(Depth, Depth, 0.01) };

        // Distance is how far the attachment sits above the tier; Offset is the rod's clamp offset.
        [Fact]
        public void StrutTierAttachesOnTopOfTheChannel_InvertedOnTheMaterial()
        {
            var thickness = Geometry.Trapeze.TIER_MATERIAL_THICKNESS;

            var upright = Tier(TrapezeHangerTierTypes.Strut, false).GetStrutNutAttachmentPoint(Hardware, false);
            var inverted = Tier(TrapezeHangerTierTypes.Strut, true).GetStrutNutAttachmentPoint(Hardware, false);

            // Upright: distance and offset are both 0.05 + 0.15 = 0.2. Inverted: the distance uses
            // the material thickness instead of the depth, while the offset stays 0.2. Equality is
            // checked to 9 decimal places.
            Assert.Equal(Hardware + Depth, upright.Distance, 9);
            Assert.Equal(Hardware + Depth, upright.Offset, 9);
            Assert.Equal(Hardware + thickness, inverted.Distance, 9);
            Assert.Equal(Hardware + Depth, inverted.Offset, 9);
        }

        [Fact]
        public void DoubleStrutStacksTwoChannels_LAngleWithNutHasNoAttachment()
        {
            var thickness = Geometry.Trapeze.TIER_MATERIAL_THICKNESS;

            var doubleStrut = Tier(TrapezeHangerTierTypes.DoubleStrut, false).GetStrutNutAttachmentPoint(Hardware, false);
            var angleWithNut = Tier(TrapezeHangerTierTypes.LAngle, false).GetStrutNutAttachmentPoint(Hardware, true);

            Assert.Equal(Depth + thickness + Hardware, doubleStrut.Distance, 9);
            // The offset counts both channels: 2 × 0.15 + 0.05 = 0.35.
            Assert.Equal(2 * Depth + Hardware, doubleStrut.Offset, 9);
            // An L angle called with the final flag set gives the zero tuple for both values.
            Assert.Equal((0d, 0d), angleWithNut);
        }

        // The trapeze centre moves by half the difference of the outer rods, mirrored for hangers
        // facing south or east.
        [Fact]
        public void TrapezeCentreShiftsByHalfTheOuterRodDifference()
        {
            // The outer rods differ, with diameters 4 and 2 and a strut only on the first.
            var rods = new List<TrapezeRodModel> { new TrapezeRodModel { Diameter = 4, Strut = 2 }, new TrapezeRodModel { Diameter = 2 } };
            var point = new XYZ(10, 5, 0);

            var facingNorth = rods.ShiftByRodsSettings(point, Transform.Identity);
            var facingSouth = rods.ShiftByRodsSettings(point, Transform.CreateRotation(XYZ.BasisZ, System.Math.PI));

            // The expected points lie 2 from (10, 5, 0) along X, one on each side, so a half-turn
            // about Z reverses the shift.
            Assert.True(facingNorth.IsAlmostEqualTo(new XYZ(8, 5, 0)));
            Assert.True(facingSouth.IsAlmostEqualTo(new XYZ(12, 5, 0)));
        }

        // A pipe running along X under a C beam whose flange edge runs along Y at X = 2.
        private class CBeam : BeamCType
        {
            /// <summary>
            /// The first edge is at Z = 2, which is the height where the clamp point is expected.
            /// </summary>
            public ClampCalculationResult Calculate(ClampCalculationInputData input) =>
                GetClampCalculationInfo(Line.CreateBound(new XYZ(2, -3, 2), new XYZ(2, 3, 2)),
                    Line.CreateBound(new XYZ(2, -3, 0), new XYZ(2, 3, 0)), 0.5, input);
        }

        [Fact]
        public void PipeCrossingACBeamGetsAClampWhereItCrosses()
        {
            var pipe = Line.CreateBound(new XYZ(-5, 0, 1), new XYZ(5, 0, 1));
            // The pipe runs along X at Z = 1 and passes under the edge at X = 2, so the clamp
            // lands straight above that crossing at (2, 0, 2).
            var input = new ClampCalculationInputData(null, new XYZ(0, 0, 1), null, true, Transform.Identity, false, pipe);

            var result = new CBeam().Calculate(input);

            Assert.True(result.IsValid);
            Assert.True(result.ClampAttachmentPoint.IsAlmostEqualTo(new XYZ(2, 0, 2)));
        }

        // T beam flange edges run along Y at X = 2 and X = 3; the pipe ends between them, so
        // only the first edge is crossed within the pipe.
        private class TBeam : BeamTType
        {
            public ClampCalculationResult Calculate(ClampCalculationInputData input) =>
                GetClampCalculationInfo(Line.CreateBound(new XYZ(2, -3, 2), new XYZ(2, 3, 2)),
                    Line.CreateBound(new XYZ(3, -3, 2), new XYZ(3, 3, 2)), 0.5,
                    Line.CreateBound(new XYZ(2.5, -3, 2), new XYZ(2.5, 3, 2)), input);
        }

        [Fact]
        public void PipeEndingUnderATBeamGetsAClampFacingAcrossTheBeam()
        {
            var pipe = Line.CreateBound(new XYZ(-5, 0, 1), new XYZ(2.5, 0, 1));
            var input = new ClampCalculationInputData(null, new XYZ(0, 0, 1), null, true, Transform.Identity, false, pipe);

            var result = new TBeam().Calculate(input);

            Assert.True(result.ClampAttachmentPoint.IsAlmostEqualTo(new XYZ(2, 0, 2)));
            // A cosine of ±1 puts the clamp angle along X, across edges that run along Y.
            Assert.Equal(1, System.Math.Abs(System.Math.Cos(result.ClampAngle)), 6);
        }

        [Fact]
        public void APointNorthOfAnEastwardBeamIsLeftOfItsCentreline()
        {
            var beam = Line.CreateBound(new XYZ(0, 0, 0), new XYZ(10, 0, 0));

            // Looking along +X, +Y is to the left: y = 1 is left of the centreline and y = −1 is
            // not.
            Assert.True(global::DirectShapeControl.Geometry.BeamsLogic.BeamUtils.IsPointLeftOfBeamCenterline(beam, new XYZ(5, 1, 0)));
            Assert.False(global::DirectShapeControl.Geometry.BeamsLogic.BeamUtils.IsPointLeftOfBeamCenterline(beam, new XYZ(5, -1, 0)));
        }

        // A nut on a horizontal rod is turned with its transform and keeps its full height.
        [Fact]
        public void TurnedHexNutIsExtrudedAlongItsOwnAxis()
        {
            // A quarter-turn about X lays the nut's Z axis horizontal.
            var turned = Transform.CreateRotation(XYZ.BasisX, System.Math.PI / 2);

            var nut = (Solid)GeometryUtils.CreateHexNut(turned, XYZ.Zero, 1.0, 0.5);

            // The expected volume is a regular hexagon of side 1 (area 3√3/2) extruded by 0.5.
            Assert.Equal(3 * System.Math.Sqrt(3) / 2 * 0.5, nut.Volume, 6);
        }
    }
}
