/*
 * Builds the external hangermate anchor as solids stacked along local Z from the center. From the
 * bottom these are a socket cylinder, a hex nut, a coupler cylinder and the screw rod, each
 * starting where the one below ends. It also adds the rod axis line, and every piece is mapped
 * through the transform. Screw, hex and coupler sizes come from the hangermate base class; socket
 * sizes come from the resolved catalog entry.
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
    internal class BraterioHangermateExternalBuilder : BraterioHangermateBuilder<BraterioHangermateExternalDimensions>
    {
        public override RodTopHardware RodTopHardware => RodTopHardware.HangermateExternal;

        protected double SocketSize => Dimension.SocketSize.Value;
        protected double SocketRadius => SocketSize / 2.0;
        protected double SocketHeight => Dimension.SocketHeight.Value;

        /// <summary>
        /// The sum of the stacked heights, so the axis line spans from the socket bottom to the rod
        /// tip.
        /// </summary>
        private double FullHeight => ScrewHeight + HexCouplerHeight + HexHeight + SocketHeight;

        public override IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document doc = null)
        {
            // Obtenemos los puntos necesarios
            var origin = center;
            // Example: socket 1.0, hex 0.5 and coupler 0.75 put the nut at Z+1.0, the coupler at
            // Z+1.5 and the rod at Z+2.25 above the center.
            var hexCouplerPoint = origin + BasisZ.Multiply(SocketHeight);
            var rodPoint = hexCouplerPoint + BasisZ.Multiply(HexHeight);
            var rodEndPoint = rodPoint + BasisZ.Multiply(HexCouplerHeight);

            // Creamos la varilla
            var rod = GeometryUtils.CreateCylinder(rodEndPoint, BasisZ, ScrewHeight, ScrewRadius, transform);

            // Creamos el acople
            var hexCoupler = GeometryUtils.CreateCylinder(rodPoint, BasisZ, HexCouplerHeight, HexCouplerRadius, transform);

            // Creamos la tuerca
            var hexagonalPrism = GeometryUtils.CreateHexNut(transform, hexCouplerPoint, HexRadius, HexHeight);

            // Creamos el pasador tubular con un orificio roscado
            var socket = GeometryUtils.CreateCylinder(origin, BasisZ, SocketHeight, SocketRadius, transform);

            // Creamos el eje de la barra roscada
            Line line = Line.CreateBound(center, center + BasisZ.Multiply(FullHeight));

            return new List<GeometryObject>()
            {
                rod,
                hexCoupler,
                hexagonalPrism,
                socket,
                line.CreateTransformed(transform)
            };
        }
    }
}
