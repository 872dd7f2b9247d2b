/*
 * Builds a deck-insert anchor in the local frame. A bolt shank rises from center along Z with a
 * bolt head at its top, a rectangular plate is extruded around the shank, and a centerline runs up
 * the axis. The offsets come from the same depths that place the plate, so the rod offset is
 * measured to the plate's underside.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Line = Autodesk.Revit.DB.Line;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
    [Export(typeof(BraterioBuilder))]
    internal class BraterioDeckInsertBuilder : BraterioBuilder<BraterioDeckInsertDimensions>
    {
        #region Properties

        public override RodTopHardware RodTopHardware => RodTopHardware.DeckInsert;

        private double BoltSize => Dimension.BoltDiameter.Value;

        private double BoltRadius => BoltSize * 0.5;

        private double BoltLength => Dimension.BoltLength.Value;

        private double PlateLength => Dimension.InsertPlateLength.Value;

        private double PlateHalfLength => PlateLength * 0.5;

        private double PlateWidth => Dimension.InsertPlateWidth.Value;

        private double PlateHalfWidth => PlateWidth * 0.5;

        private double PlateThickness => Dimension.InsertPlateThickness.Value;

        private double EffectiveDepth => Dimension.EffectiveDepth.Value;

        /// <summary>
        /// The centerline runs one bolt diameter past the shank top; a bolt length of 4 and a size
        /// of 0.5 give 4.5.
        /// </summary>
        private double FullHeight => BoltLength + BoltSize;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Replaces the catalog ZOffset with the embedment depth below the reference point.
        /// </summary>
        public override double GetOffset()
        {
            return -EffectiveDepth;
        }

        /// <summary>
        /// Example: BoltLength 4, EffectiveDepth 1 and PlateThickness 0.25 give -4 + 1 + 0.25 =
        /// -2.75. This is the negative of the plate-bottom height computed in CreateGeometry.
        /// </summary>
        public override double GetRodOffset()
        {
            return -BoltLength + EffectiveDepth + PlateThickness;
        }

        public override IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document document = null)
        {
            var boltCenter = center;
            // Top of the shank, where the bolt head is placed.
            var centerBolt = center + XYZ.BasisZ.Multiply(BoltLength);
            // Plate bottom at BoltLength - (PlateThickness + EffectiveDepth), so the plate top
            // sits EffectiveDepth below the shank top. With the numbers above, the plate spans Z
            // 2.75 to 3.
            var plateCenter = center + XYZ.BasisZ.Multiply(BoltLength - (PlateThickness + EffectiveDepth));

            var directionLength = XYZ.BasisX;
            var directionWidth = XYZ.BasisY;

            // Corners go +X+Y, +X-Y, -X-Y, -X+Y so that each line starts where the last ended; a
            // CurveLoop needs contiguous curves to close.
            var plateFirstPoint = plateCenter + directionLength.Multiply(PlateHalfLength) +
                                  directionWidth.Multiply(PlateHalfWidth);
            var plateSecondPoint = plateCenter + directionLength.Multiply(PlateHalfLength) -
                                   directionWidth.Multiply(PlateHalfWidth);
            var plateThirdPoint = plateCenter - directionLength.Multiply(PlateHalfLength) -
                                  directionWidth.Multiply(PlateHalfWidth);
            var plateFourthPoint = plateCenter - directionLength.Multiply(PlateHalfLength) +
                                   directionWidth.Multiply(PlateHalfWidth);

            var plateCurveLoop = new CurveLoop();

            plateCurveLoop.Append(Line.CreateBound(plateFirstPoint, plateSecondPoint));
            plateCurveLoop.Append(Line.CreateBound(plateSecondPoint, plateThirdPoint));
            plateCurveLoop.Append(Line.CreateBound(plateThirdPoint, plateFourthPoint));
            plateCurveLoop.Append(Line.CreateBound(plateFourthPoint, plateFirstPoint));

            // The extrusion call takes no transform, so the profile is moved into model
            // coordinates first. The bolt and cylinder receive the transform as an argument
            // instead.
            plateCurveLoop.Transform(transform);

            return new List<GeometryObject>
            {
                GeometryUtils.CreateBolt(transform, centerBolt, BoltSize),
                GeometryUtils.CreateCylinder(boltCenter, XYZ.BasisZ, BoltLength, BoltRadius, transform),
                GeometryCreationUtilities.CreateExtrusionGeometry(
                        new List<CurveLoop> {plateCurveLoop}, XYZ.BasisZ, PlateThickness),
                Line.CreateBound(center, center + XYZ.BasisZ.Multiply(FullHeight)).CreateTransformed(transform)
            };
        }

        #endregion Methods
    }
}
