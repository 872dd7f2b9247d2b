/*
 * Builds the internal hangermate anchor like the external one, but without a hex nut. A socket
 * cylinder sits at the center, a coupler cylinder above it and the screw rod on top. The axis line
 * is added as well, and all pieces are transformed into place.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DirectShapeControl.Geometry.PrimaryAnchors.Builders.Base;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions.Hangermates;
using Autodesk.Revit.DB;
using static Autodesk.Revit.DB.XYZ;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
    [Export(typeof(BraterioBuilder))]
    internal class BraterioHangermateInternalBuilder : BraterioHangermateBuilder<BraterioHangermateInternalDimensions>
    {
        public override RodTopHardware RodTopHardware => RodTopHardware.HangermateInternal;

        protected double SocketSize => Dimension.SocketSize.Value;
        protected double SocketRadius => SocketSize / 2.0;
        protected double SocketHeight => Dimension.SocketHeight.Value;

        /// <summary>
        /// The coupler is 10% wider than the socket. For example, socket size 0.5 gives socket
        /// radius 0.25 and coupler radius 0.275.
        /// </summary>
        protected override double HexCouplerRadius => SocketRadius * 1.1;

        /// <summary>
        /// There is no hex height term, since this stack has no nut.
        /// </summary>
        private double FullHeight => ScrewHeight + HexCouplerHeight + SocketHeight;

        public override IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document doc = null)
        {
            // Obtenemos los puntos necesarios
            var hexCouplerPoint = center + BasisZ.Multiply(SocketHeight);
            // The rod starts at SocketHeight plus HexCouplerHeight above the center.
            var rodPoint = hexCouplerPoint + BasisZ.Multiply(HexCouplerHeight);

            // Creamos la varilla
            var rod = GeometryUtils.CreateCylinder(rodPoint, BasisZ, ScrewHeight, ScrewRadius, transform);

            // Creamos el acople
            var hexCoupler = GeometryUtils.CreateCylinder(hexCouplerPoint, BasisZ, HexCouplerHeight, HexCouplerRadius, transform);

            // Creamos el pasador tubular con un orificio roscado
            var socket = GeometryUtils.CreateCylinder(center, BasisZ, SocketHeight, SocketRadius, transform);

            // Creamos el eje de la barra roscada
            Line line = Line.CreateBound(center, center + BasisZ.Multiply(FullHeight));

            return new List<GeometryObject>()
            {
                rod,
                hexCoupler,
                socket,
                line.CreateTransformed(transform),
            };
        }
    }
}
