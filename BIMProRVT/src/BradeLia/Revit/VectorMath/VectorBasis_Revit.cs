/*
 * Adapts a numeric vector basis to Revit by converting its axes and origin to and from XYZ, and
 * derives an upward axis and an outward axis from it. Draw places the axes in a document as model
 * curves. The extension builds a basis for an element, taking the x direction from its first
 * connector (ordered by id) or else from its location line, and the origin from the element's
 * center.
 */
using Autodesk.Revit.DB;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using LogicalFunctions = BradeLia.Maths.Vectors.LogicalFunctions;

namespace BradeLia.Revit.VectorMath
{
    internal partial class VectorBasis_Revit : VectorBasis
    {
        public IEnumerable<XYZ> BasisVectors => _bases.Select(x => x.AsXYZ());
        public new XYZ X => base.X.AsXYZ();
        public new XYZ Y => base.Y.AsXYZ();
        public new XYZ Z => base.Z.AsXYZ();
        /// <summary>
        /// Picks the first non-leading basis vector that is more than 1 degree from parallel to
        /// UpwardDirection.
        /// </summary>
        public XYZ OutwardDirection =>
            base.BasisVectors
                .Skip(1)
                .FirstOrDefault(x =>
                    !LogicalFunctions.IsParallelTo(x, UpwardDirection.AsVector3(), (Angle)"1 deg")).AsXYZ();
        /// <summary>
        /// Each non-leading axis is offered in both signs, so an axis pointing downward still gives
        /// an upward candidate for the comparison with global Z.
        /// </summary>
        public XYZ UpwardDirection =>
            XYZ.BasisZ.GetNearestDirection(
                BasisVectors.Skip(1)
                    .Union(
                        BasisVectors.Skip(1).Select(x => x.Negate())));
        public new XYZ Origin
        {
            get => base.Origin.AsXYZ();
            set => base.Origin = value.AsVector3();
        }

        /// <summary>
        /// These lines pass through the world origin, not through Origin.
        /// </summary>
        public Line LineX => Line.CreateUnbound(XYZ.Zero, X);

        public Line LineY => Line.CreateUnbound(XYZ.Zero, Y);

        public Line LineZ => Line.CreateUnbound(XYZ.Zero, Z);

        /// <summary>
        /// Only the line's direction is used, so the basis has no origin.
        /// </summary>
        internal VectorBasis_Revit(GroupingLine line) : this(line.Direction.AsXYZ(), null)
        {

        }
        internal VectorBasis_Revit(XYZ xDirection, XYZ origin = null) : base(xDirection.AsVector3(), origin?.AsVector3())
        {

        }
        internal VectorBasis_Revit(XYZ xDirection, XYZ yDirection, XYZ zDirection) : base(xDirection.AsVector3(), yDirection.AsVector3(), zDirection.AsVector3())
        {

        }

        public void Draw(Document doc, XYZ origin, bool x = true, bool y = true, bool z = true)
        {
            // Z and X lie in the plane normal to Z, but Z needs the plane normal to Y. Both planes
            // are created even when every flag is false.
            SketchPlane planeXy = SketchPlane.Create(doc, PlaneExtensions.CreateByNormalAndOrigin_Safe(Z, origin));

            SketchPlane planeXz = SketchPlane.Create(doc, PlaneExtensions.CreateByNormalAndOrigin_Safe(Y, origin));

            // The lengths 1, 2 and 3 let the X, Y and Z curves be told apart in the model.
            Line lineX = Line.CreateBound(origin, origin + this.X.Normalize() * 1);
            Line lineY = Line.CreateBound(origin, origin + this.Y.Normalize() * 2);
            Line lineZ = Line.CreateBound(origin, origin + this.Z.Normalize() * 3);
            // Each curve is created in its own try, so a failure on one axis still lets the others
            // be drawn.
            try
            {
                if (x)
                {
                    doc.Create.NewModelCurve(lineX, planeXy);
                }
            }
            catch { }
            try
            {
                if (y)
                {
                    doc.Create.NewModelCurve(lineY, planeXy);
                }
            }
            catch { };
            try
            {
                if (z)
                {
                    doc.Create.NewModelCurve(lineZ, planeXz);
                }
            }
            catch { }
        }
    }
    [Obsolete("reference BIMProElement.getVectorBasis() for revit-agnostic approach")]
    internal static class VectorBasisExtension
    {
        internal static VectorBasis_Revit GetRevitVectorBasis(this BradeLia.Data.ITraversable traversable, Element element)
        {
            Connector con = BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(element).FirstOrDefault();
            if (con != null)
            {

                // The connector's local Z axis becomes this basis's x direction.
                return new VectorBasis_Revit(con.CoordinateSystem.BasisZ, ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetCenter(element, traversable.FormType));
            }
            else
            {
                Line line = BradeLia.Revit.ElementDistillation.ElementLocation.GetLocationCurveLine(element);
                if (line != null)
                {
                    return new VectorBasis_Revit(line.Direction, ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetCenter(element, traversable.FormType));
                }
                // Null is returned when the element has neither a connector nor a location line.
                return null;
            }
        }
    }
}
