/*
 * Builds an external hangermate anchor as a vertical stack from center upward: socket cylinder,
 * hex nut, hex coupler cylinder, then screw cylinder, plus a centerline over the full stack.
 * Screw, hex and coupler sizes come from the base class; socket sizes come from this builder's
 * dimension record.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.PrimaryAnchors.Builders.Base;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions.Hangermates;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Line = Autodesk.Revit.DB.Line;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
    [Export(typeof(BraterioBuilder))]
    internal class BraterioHangermateExternalBuilder : BraterioHangermateBuilder<BraterioHangermateExternalDimensions>
    {
        #region Properties

        public override RodTopHardware RodTopHardware => RodTopHardware.HangermateExternal;

        protected double SocketSize => Dimension.SocketSize.Value;

        protected double SocketRadius => SocketSize * 0.5;

        protected double SocketHeight => Dimension.SocketHeight.Value;

        /// <summary>
        /// The sum of all four stacked heights, so the centerline ends at the top of the screw.
        /// </summary>
        private double FullHeight => ScrewHeight + HexCouplerHeight + HexHeight + SocketHeight;

        #endregion Properties

        #region Methods

        public override IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document doc = null)
        {
            // Each part starts where the one below ends. Example: SocketHeight 1, HexHeight 0.5
            // and HexCouplerHeight 0.75 put the hex at Z 1, the coupler at 1.5 and the screw at
            // 2.25.
            var socketCenter = center;
            var hexCenter = socketCenter + XYZ.BasisZ.Multiply(SocketHeight);
            var hexCouplerCenter = hexCenter + XYZ.BasisZ.Multiply(HexHeight);
            var centerScrew = hexCouplerCenter + XYZ.BasisZ.Multiply(HexCouplerHeight);

            return new List<GeometryObject>
            {
                GeometryUtils.CreateCylinder(centerScrew, XYZ.BasisZ, ScrewHeight, ScrewRadius, transform),
                GeometryUtils.CreateCylinder(hexCouplerCenter, XYZ.BasisZ, HexCouplerHeight, HexCouplerRadius, transform),
                GeometryUtils.CreateHexNut(transform, hexCenter, HexRadius, HexHeight),
                GeometryUtils.CreateCylinder(socketCenter, XYZ.BasisZ, SocketHeight, SocketRadius, transform),
                Line.CreateBound(center, center + XYZ.BasisZ.Multiply(FullHeight)).CreateTransformed(transform)
            };
        }

        #endregion Methods
    }
}
