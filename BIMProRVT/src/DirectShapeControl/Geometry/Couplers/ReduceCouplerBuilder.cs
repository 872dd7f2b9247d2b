/*
 * Draws a reducing coupler as two stacked cylinders along Z. The wider body runs from the bottom
 * of the coupler up to NutHeight short of its top, and a NutWidth-wide nut fills the rest.
 * Concrete builders supply the four sizes.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Couplers;

namespace DirectShapeControl.Geometry.Couplers
{
    abstract class ReduceCouplerBuilder<T> : CouplerBuilder<T> where T : Coupler
    {
        /// <summary>
        /// Both nut sizes are in decimal feet; NutHeight is meant to be less than Length so the
        /// body height stays positive.
        /// </summary>
        public abstract double NutHeight { get; }
        public abstract double NutWidth { get; }

        public override IList<GeometryObject> CreateGeometry(Transform transform, XYZ center)
        {
            // For example, Length 1 1/4 in and NutHeight 1/4 in give a 1 in body from center − 5/8
            // in to center + 3/8 in. The nut then runs from center + 3/8 in to center + 5/8 in, so
            // the total length stays Length.
            double nutDiff = Length  - NutHeight;
            return new List<GeometryObject>()
            {
                Geometry.Utils.GeometryUtils.CreateCylinder(center - XYZ.BasisZ.Multiply(Length/2), XYZ.BasisZ, nutDiff, HexDiameter/2, transform),
                Geometry.Utils.GeometryUtils.CreateCylinder(center + XYZ.BasisZ.Multiply(Length/2 - NutHeight), XYZ.BasisZ, NutHeight, NutWidth/2, transform)
            };
        }
    }
}
