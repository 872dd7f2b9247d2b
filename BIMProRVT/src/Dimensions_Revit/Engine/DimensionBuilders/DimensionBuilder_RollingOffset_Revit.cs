/*
 * Builds Revit dimensions for a rolling-offset part of an assembly. It takes the first Revit
 * element being dimensioned and filters its reference lines against the view; each line that
 * passes becomes one definition whose two references are that line's end points. Per definition,
 * the text-line step reads the Plane set by DefinePlane, and the offset step reads both Plane and
 * TextLine, so those values must already be set. A dimension parallel to the assembly's Z axis
 * counts as vertical: its plane is built from the straight element's X axis, and its text sits at
 * its highest end point.
 */
using Autodesk.Revit.DB;
using Creation;
using Dimensions;
using Dimensions.Common.Constants;
using Dimensions.Engine.DimensionBuilders;
using Dimensions_Revit.Families;
using Elements;
using BradeLia.Common.Interfaces;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;
using ViewFrames;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
    internal class DimensionBuilder_RollingOffset_Revit : IDimensionBuilder_RollingOffset
    {
        /// <summary>
        /// Set by buildEmptyDimensionDefinitions to the first Revit element among those to
        /// dimension; every definition is built from its references.
        /// </summary>
        internal ObroLix.HELPERS.BIMProElement_Revit DimensionBox_BPElem;
        internal ObroLix.HELPERS.BIMProElement_Revit Straight => DimensionBox.PlacementElement;
        /// <summary>
        /// The Z axis of this basis decides which dimension directions count as vertical.
        /// </summary>
        internal VectorBasis AssemblyBasis => OverallDimensionBox.VectorBasis;

        internal DimensionBox_Assembly OverallDimensionBox { get; }
        internal DimensionBox_RollingOffset DimensionBox { get; }

        /// <summary>
        /// When true, views that are not 3D skip reference lines that do not lie in the view plane.
        /// </summary>
        private bool _coPlanarOnly = true;

        /// <summary>
        /// Keeps both dimension boxes; the other arguments go to the base builder.
        /// </summary>
        public DimensionBuilder_RollingOffset_Revit(IEnumerable<BIMProElement> elementsToDimension, DimensionBox_RollingOffset rollingOffsetDimensoinBox, IDimensionRule dimensionOptions, SketchableView sketchableView, DimensionBox_Assembly overallDimensionBox, ObjectPool<BradeLia.Data.ITraversable> elementPool) : base(elementsToDimension, dimensionOptions, sketchableView, elementPool)
        {
            DimensionBox = rollingOffsetDimensoinBox;
            OverallDimensionBox = overallDimensionBox;
        }

        protected override List<DimensionDefinition> buildEmptyDimensionDefinitions()
        {
            DimensionBox_BPElem = _elementsToDimension.OfType<ObroLix.HELPERS.BIMProElement_Revit>().FirstOrDefault();
            List<DimensionDefinition_Revit> definitions = new List<DimensionDefinition_Revit>();
            // Each reference yields at most one definition.
            foreach (IDimensionableReference reference in DimensionBox_BPElem.DimensionableReferences)
            {
                // Only the first reference line is used, and references without a line are
                // skipped.
                Line line = ((DimensionableReference_Revit)reference).ReferenceLines.FirstOrDefault();
                if (line == null) { continue; }
                // A line along the view direction projects to a point and has no visible length to
                // dimension.
                if(SketchableView.ViewDirection.IsParallelTo(line.Direction.AsVector3())) { continue; }
                // A line lies in the view plane when its direction is orthogonal to the plane
                // normal.
                if (_coPlanarOnly && !_is3dView && !SketchableView.Plane.Normal.IsOrthogonalTo(line.Direction.AsVector3())) { continue; }
                // The left reference is end 0 and the right is end 1, so getDimensionDirection
                // runs from end 0 toward end 1.
                DimensionableReference_Revit leftRef = new DimensionableReference_Revit(DimensionBox_BPElem)
                {
                    Coord = line.GetEndPoint(0),
                    GeometryObjectType = Dimensions.Common.Constants.GeometryObjectTypes.LineEnd0,
                    GeometryDirection = line.Direction,
                    GeometryOrigin = line.Origin
                };
                DimensionableReference_Revit rightRef = new DimensionableReference_Revit(DimensionBox_BPElem)
                {
                    Coord = line.GetEndPoint(1),
                    GeometryObjectType = Dimensions.Common.Constants.GeometryObjectTypes.LineEnd1,
                    GeometryDirection = line.Direction,
                    GeometryOrigin = line.Origin
                };
                DimensionDefinition_Revit definition = new DimensionDefinition_Revit(DimensionBox_BPElem, new List<DimensionableReference_Revit>() { leftRef, rightRef }, SketchableView) { DimensionBuilder = "DimensionBuilder_Overall_Revit" };
                definitions.Add(definition);
            }
            return definitions.OfType<DimensionDefinition>().ToList();
        }

        protected override void DefinePlane(DimensionDefinition definition)
        {
            // 3D views get a separate plane for each definition, and other views all use the view
            // plane.
            definition.Plane = _is3dView ? get3DPlane(definition as DimensionDefinition_Revit).AsNumericsPlane() : _viewPlane;
        }

        private Plane get3DPlane(DimensionDefinition_Revit definition)
        {
            XYZ dimDirection = getDimensionDirection(definition);

            // The normal is the dimension direction crossed with the straight's X axis, so the
            // plane holds both and passes through the straight's center.
            if (isVertical(dimDirection))
            {
                return PlaneExtensions.CreateByNormalAndOrigin_Safe(dimDirection.CrossProduct(Straight.Basis.X.AsXYZ()), Straight.CenterXYZ);
            }

            // First axis of the rolling-offset box that is orthogonal to the dimension within
            // 0.001, or null when there is none.
            XYZ basisZedNearHorizontal = DimensionBox.VectorBasis.BasisVectors.Select(p => p.AsXYZ()).FirstOrDefault(basisDirection => basisDirection.IsOrthogonalTo(dimDirection, 0.001));
            XYZ normal = XyzExtensions.GetNearestBasis(XYZ.BasisZ, DimensionBox.VectorBasis);
            // The box axis nearest global Z is preferred as the normal, unless the dimension runs
            // along it.
            XYZ rightNormal = dimDirection.IsParallelTo(normal, 0.001) ? basisZedNearHorizontal : normal;
            // If the chosen normal is still not orthogonal within this looser tolerance, the cross
            // product is used, which is orthogonal to the dimension by construction.
            XYZ planeNormal = rightNormal.IsOrthogonalTo(dimDirection, 0.0026041666666666665) ? rightNormal : dimDirection.CrossProduct(basisZedNearHorizontal);
            // Outside 2D views, once any definition is vertical, the plane passes through this
            // definition's end point farthest along the view's up direction, or through the
            // placement element's center if there is none.
            XYZ planeOrigin = !_is2dView && DimensionDefinitions.Any(x => isVertical(getDimensionDirection(x as DimensionDefinition_Revit)))
                ? definition.LeftToRightReferences.SortAlongLine(_viewDirection_Up.AsXYZ(), x => x.Coord).LastOrDefault()?.Coord ?? DimensionBox.PlacementElement.CenterXYZ
                : DimensionBox.PlacementElement.CenterXYZ;
            return PlaneExtensions.CreateByNormalAndOrigin_Safe(planeNormal, planeOrigin);
        }

        private bool isVertical(XYZ direction)
        {
            // Either sense of the assembly Z axis counts.
            return direction.IsParallelTo(AssemblyBasis.Z.AsXYZ());
        }

        protected override void DefineTextLine(DimensionDefinition definition)
        {
            DefineTextLine(definition as DimensionDefinition_Revit);
        }

        protected void DefineTextLine(DimensionDefinition_Revit definition)
        {
            XYZ dimensionDirection = getDimensionDirection(definition);
            // Text is anchored at the highest end for vertical dimensions and at the left
            // reference otherwise, then projected so it lies in the plane.
            XYZ point = (isVertical(dimensionDirection) ? definition.LeftToRightReferences.SortAlongLine(_viewDirection_Up.AsXYZ(), x => x.Coord).Last() : definition.LeftReference).Coord.ProjectOnto(definition.Plane);
            // In 2D views the direction is first projected into the view plane.
            definition.TextLine = _is3dView ? dimensionDirection.ToLineUnbound(point) : dimensionDirection.DirectionInPlane(_viewPlane.AsRevitPlane()).ToLineUnbound(point);
        }

        private static XYZ getDimensionDirection(DimensionDefinition_Revit definition)
        {
            return definition.LeftReference.Coord.DirectionTo(definition.RightReference.Coord);
        }

        protected override void DefineTextLineToElementDirection(DimensionDefinition definition)
        {
            DefineTextLineToElementDirection(definition as DimensionDefinition_Revit);
        }

        protected void DefineTextLineToElementDirection(DimensionDefinition_Revit definition)
        {
            // Takes whichever plane axis is not parallel to the text line, so the offset runs
            // across the text.
            XYZ basisDirection = definition.Plane.XVec.IsParallelTo(definition.TextLine.Direction) ? definition.Plane.YVec : definition.Plane.XVec;
            // The box reference farthest from the left reference along that axis sets the sign,
            // and the offset points to its side: a signed distance of -3 gives the negated axis.
            XYZ offsetDirection = DimensionBox.DimensionableReferences.Select(x => new { Coord = x.Coord, DistanceToLeft = x.Coord.DistanceTo_Signed(definition.LeftReference.Coord, basisDirection), DistanceToLeftUnsigned = x.Coord.DistanceTo(definition.LeftReference.Coord, basisDirection) }).ToList().OrderBy(x => x.DistanceToLeftUnsigned).Last().DistanceToLeft < 0 ? basisDirection.Negate() : basisDirection;
            definition.TextLineOffsetDirection = offsetDirection;
        }

        /// <summary>
        /// References are already set when the definitions are built.
        /// </summary>
        protected override void DefineDimensionableReferences(DimensionDefinition definition) { return; }

    }
}
