using System.Collections.Generic;
using System.ComponentModel.Composition;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions;
using static Autodesk.Revit.DB.XYZ;
using Autodesk.Revit.DB;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
    /// <summary>
    /// Exported so the manager discovers it through MEF; RodTopHardware is the key it is registered
    /// under.
    /// </summary>
    [Export(typeof(BraterioBuilder))]
    internal class BraterioDeckInsertBuilder : BraterioBuilder<BraterioDeckInsertDimensions>
    {
        public override RodTopHardware RodTopHardware => RodTopHardware.DeckInsert;

        private double BoltSize => Dimension.BoltDiameter.Value;
        private double BoltRadius => BoltSize / 2.0;
        private double BoltLength => Dimension.BoltLength.Value;

        private double PlateLength => Dimension.InsertPlateLength.Value;
        private double PlateHalfLength => PlateLength / 2.0;
        private double PlateWidth => Dimension.InsertPlateWidth.Value;
        private double PlateHalfWidth => PlateWidth / 2.0;
        private double PlateThickness => Dimension.InsertPlateThickness.Value;

        private double EffectiveDepth => Dimension.EffectiveDepth.Value;

        /// <summary>
        /// Axis length adds one bolt diameter above the bolt length, presumably for the bolt head.
        /// </summary>
        private double FullHeight => BoltLength + BoltSize;

        // El offset es simplemente la profundidad efectiva en negativo
        // porque la cota de origen está colocada en la cara del hormigón
        public override double GetOffset() => -EffectiveDepth;

        // El offset de la barra se calcula restando la longitud del tornillo más el grosor de la placa en positivo
        public override double GetRodOffset() => -BoltLength + EffectiveDepth + PlateThickness;

        public override IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document document = null)
        {
            // Obtenemos los puntos necesarios
            var bottomBoltPoint = center;
            var topBoltPoint = center + BasisZ.Multiply(BoltLength);
            // Plate sits below the bolt top by plate thickness plus effective depth; e.g.
            // BoltLength 4, EffectiveDepth 1.5, PlateThickness 0.25 puts the plate base at 2.25
            // above center.
            var centerPlatePoint = center + BasisZ.Multiply(BoltLength - (PlateThickness + EffectiveDepth));

            var x1 = BasisX;
            var y1 = BasisY;

            var topRightVertex = centerPlatePoint + x1.Multiply(PlateHalfLength) + y1.Multiply(PlateHalfWidth);
            var bottomRightVertex = centerPlatePoint + x1.Multiply(PlateHalfLength) - y1.Multiply(PlateHalfWidth);
            var bottomLeftVertex = centerPlatePoint - x1.Multiply(PlateHalfLength) - y1.Multiply(PlateHalfWidth);
            var topLeftVertex = centerPlatePoint - x1.Multiply(PlateHalfLength) + y1.Multiply(PlateHalfWidth);

            // Creamos el perfil de la base
            var curveLoop = new CurveLoop();
            curveLoop.Append(Line.CreateBound(topRightVertex, bottomRightVertex));
            curveLoop.Append(Line.CreateBound(bottomRightVertex, bottomLeftVertex));
            curveLoop.Append(Line.CreateBound(bottomLeftVertex, topLeftVertex));
            curveLoop.Append(Line.CreateBound(topLeftVertex, topRightVertex));
            // The profile is transformed before extrusion, yet extruded along untransformed
            // BasisZ, so the plate direction follows world Z rather than the transform.
            curveLoop.Transform(transform);

            // Creamos el tornillo
            var bolt = GeometryUtils.CreateBolt(transform, topBoltPoint, BoltSize);

            // Creamos el cilindro que queda de la plancha que queda a la vista
            var rod = GeometryUtils.CreateCylinder(bottomBoltPoint, BasisZ, BoltLength, BoltRadius, transform);

            // Creamos la base de la placa con una altura del grosor de la placa
            var solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { curveLoop }, BasisZ, PlateThickness);

            // Creamos el eje de la barra roscada
            Line line = Line.CreateBound(center, center + BasisZ.Multiply(FullHeight));

            return new List<GeometryObject>()
            {
                bolt,
                rod,
                solid,
                line.CreateTransformed(transform)
            };
        }
    }
}
