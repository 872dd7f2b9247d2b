/*
 * Builds an internal hangermate anchor as a stack of three cylinders along Z from center: socket,
 * hex coupler, then screw, plus a centerline. Unlike the external variant there is no hex nut, and
 * the coupler width follows the socket.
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
    internal class BraterioHangermateInternalBuilder : BraterioHangermateBuilder<BraterioHangermateInternalDimensions>
    {
        #region Properties

        public override RodTopHardware RodTopHardware => RodTopHardware.HangermateInternal;

        protected double SocketSize => Dimension.SocketSize.Value;

        protected double SocketRadius => SocketSize * 0.5;

        protected double SocketHeight => Dimension.SocketHeight.Value;

        /// <summary>
        /// The coupler is 10% wider than the socket; socket size 2 gives radius 1 and coupler
        /// radius 1.1.
        /// </summary>
        protected override double HexCouplerRadius => SocketRadius * 1.1;

        /// <summary>
        /// There is no hex term because this stack has no hex nut.
        /// </summary>
        private double FullHeight => ScrewHeight + HexCouplerHeight + SocketHeight;

        #endregion Properties

        #region Methods

        public override IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document doc = null)
        {
            // The coupler sits directly on the socket, and the screw sits on the coupler.
            var hexCouplerCenter = center + XYZ.BasisZ.Multiply(SocketHeight);
            var centerScrew = hexCouplerCenter + XYZ.BasisZ.Multiply(HexCouplerHeight);

            return new List<GeometryObject>
            {
                GeometryUtils.CreateCylinder(centerScrew, XYZ.BasisZ, ScrewHeight, ScrewRadius, transform),
                GeometryUtils.CreateCylinder(hexCouplerCenter, XYZ.BasisZ, HexCouplerHeight, HexCouplerRadius, transform),
                GeometryUtils.CreateCylinder(center, XYZ.BasisZ, SocketHeight, SocketRadius, transform),
                Line.CreateBound(center, center + XYZ.BasisZ.Multiply(FullHeight)).CreateTransformed(transform)
            };
        }

        #endregion Methods
    }
}
