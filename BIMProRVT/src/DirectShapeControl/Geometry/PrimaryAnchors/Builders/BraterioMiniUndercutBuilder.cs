/*
 * Builds the mini undercut anchor as one cylinder rising from the center along local Z, using the
 * catalog length and outside diameter. It adds an axis line of the same length, and both are
 * transformed into place. Its offsets come from the catalog ZOffset through the generic base.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions;
using Autodesk.Revit.DB;

using static Autodesk.Revit.DB.XYZ;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
    [Export(typeof(BraterioBuilder))]
    internal class BraterioMiniUndercutBuilder : BraterioBuilder<BraterioMiniUndercutDimensions>
    {
        public override RodTopHardware RodTopHardware => RodTopHardware.MiniUndercut;

        private double Length => Dimension.Length.Value;

        /// <summary>
        /// The radius is half the outside diameter; for example, 0.5 gives 0.25.
        /// </summary>
        private double Diameter => Dimension.DiameterOutside.Value;
        private double Radius => Diameter / 2.0;

        private double ThreadDepth => Dimension.ThreadDepth.Value;

        private double FullHeight => Length;

        public override IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document document = null)
        {
            // Creamos la parte saliente del rod
            var mainCylinder = GeometryUtils.CreateCylinder(center, BasisZ, Length, Radius, transform);

            // Creamos el eje de la barra roscada
            Line line = Line.CreateBound(center, center + BasisZ.Multiply(FullHeight));

            return new List<GeometryObject>()
            {
                mainCylinder,
                line.CreateTransformed(transform)
            };
        }
    }
}
