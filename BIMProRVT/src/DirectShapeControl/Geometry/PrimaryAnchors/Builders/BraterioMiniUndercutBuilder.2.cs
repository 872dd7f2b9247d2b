/*
 * Builds a mini undercut anchor as one solid cylinder rising from center along Z, using the
 * catalog length and outside diameter. A centerline of the same length is added.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Line = Autodesk.Revit.DB.Line;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
    [Export(typeof(BraterioBuilder))]
    internal class BraterioMiniUndercutBuilder : BraterioBuilder<BraterioMiniUndercutDimensions>
    {
        #region Properties

        public override RodTopHardware RodTopHardware => RodTopHardware.MiniUndercut;

        private double Length => Dimension.Length.Value;

        private double Diameter => Dimension.DiameterOutside.Value;

        private double Radius => Diameter * 0.5;

        private double ThreadDepth => Dimension.ThreadDepth.Value;

        /// <summary>
        /// Equal to Length, so the centerline ends flush with the cylinder top.
        /// </summary>
        private double FullHeight => Length;

        #endregion Properties

        #region Methods

        /// <summary>
        /// The cylinder and the line both get the transform as an argument, so no separate profile
        /// step is needed here.
        /// </summary>
        public override IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document document = null)
        {
            return new List<GeometryObject>
            {
                GeometryUtils.CreateCylinder(center, XYZ.BasisZ, Length, Radius, transform),
                Line.CreateBound(center, center + XYZ.BasisZ.Multiply(FullHeight)).CreateTransformed(transform),
            };
        }

        #endregion Methods
    }
}
