/*
 * Builds dimensions for a rolling-offset box. Each reference line of the box element becomes one
 * definition, whose two end points carry long references on that element. The base class then asks
 * the overridden members here for the plane, the element line and the text offset side of each
 * definition. DefineElementLine reads definition.Plane, and DefineTextLineToElementDirection reads
 * both the plane and the element line, so those values must already be set. In 3D views the plane
 * comes from the dimension direction, the box basis and the assembly's vertical axis; in 2D views
 * the view plane is used throughout.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Views;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
	internal class DimensionBuilder_RollingOffset_4_4_2_2 : IDimensionBuilder_4_4_2_2
	{
		/// <summary>
		/// Filled from the first element to dimension when the empty definitions are built, so it
		/// is null until then.
		/// </summary>
		internal BIMProElement_Revit DimensionBox_BPElem;

		/// <summary>
		/// Placement element of the rolling-offset box; its basis X and centre anchor the plane of
		/// vertical dimensions.
		/// </summary>
		internal BIMProElement_Revit Straight => DimensionBox.PlacementElement;

		/// <summary>
		/// Vertical is judged against this basis's Z, which comes from the overall assembly box,
		/// not from global Z.
		/// </summary>
		internal VectorBasis_Revit AssemblyBasis => OverallDimensionBox.VectorBasis;

		internal DimensionBox_Assembly_4_4_2_2 OverallDimensionBox { get; }

		internal DimensionBox_RollingOffset_4_4_2_2 DimensionBox { get; }

		/// <summary>
		/// Nothing here changes this value, so in 2D views only reference lines lying in the sketch
		/// plane produce dimensions.
		/// </summary>
		private bool _coPlanarOnly = true;

		/// <summary>
		/// The box's own element is handed to the base as the single element to dimension, and
		/// buildEmptyDimensionDefinitions reads it back from there.
		/// </summary>
		public DimensionBuilder_RollingOffset_4_4_2_2(DimensionBox_RollingOffset_4_4_2_2 rollingOffsetDimensoinBox, Dimensions.IDimensionRule_4_4_2_2 dimensionOptions, SketchableView_4_4_2_2 sketchableView, DimensionBox_Assembly_4_4_2_2 overallDimensionBox, Autodesk.Revit.DB.Document doc, BIMProElementPool elementPool) : base(new List<BIMProElement_Revit>() { rollingOffsetDimensoinBox.DimensionBox_BPElement }, dimensionOptions, sketchableView, doc, elementPool)
        {
            DimensionBox = rollingOffsetDimensoinBox;
            OverallDimensionBox = overallDimensionBox;
        }
        protected override List<DimensionDefinition_4_4_2_2> buildEmptyDimensionDefinitions()
        {
            DimensionBox_BPElem = _elementsToDimension.FirstOrDefault();

            var emptyDimensions = new List<DimensionDefinition_4_4_2_2>();

            foreach (var bPRef in DimensionBox_BPElem.DimensionableReferences)
            {
                // Only the first line of each reference is measured, and references without a line
                // are skipped.
                var line = ((DimensionableReference_4_4_2_2)bPRef).ReferenceLines.FirstOrDefault();

                if (line == null!) continue;
                // A line running along the view direction would show only as a point, so no
                // dimension is made for it.
                if (line.Direction.IsParallelTo(SketchableView.View.ViewDirection)) continue;
                // With _coPlanarOnly true, every line passes in a 3D view; in other views a line
                // passes only if it is orthogonal to the sketch plane normal within 0.01, that is,
                // if it lies in that plane.
                if (!_coPlanarOnly || _is3dView || line.Direction.IsOrthogonalTo(SketchableView.Plane.Normal, 0.01))
                {
                    DimensionableReference_4_4_2_2[] endReferences = new DimensionableReference_4_4_2_2[]
                    {
                        new DimensionableReference_4_4_2_2
                        {
                            // Endpoints 0 and 1 of the line become the two ends of the definition,
                            // and their references are converted against the box element.
                            Coord = line.GetEndPoint(0),
                            Element = DimensionBox_BPElem,
                            Reference = line.GetEndPointReference(0).ConvertToLongReference(DimensionBox_BPElem.Element)
                        },
                        new DimensionableReference_4_4_2_2
                        {
                            Coord = line.GetEndPoint(1),
                            Element = DimensionBox_BPElem,
                            Reference = line.GetEndPointReference(1).ConvertToLongReference(DimensionBox_BPElem.Element)
                        }
                    };
                    var emptyDimension = new DimensionDefinition_4_4_2_2(DimensionBox_BPElem, endReferences.ToList(), SketchableView) { DimensionBuilder = nameof(DimensionBuilder_Overall_4_4_2_2) };
                    emptyDimensions.Add(emptyDimension);
                }
            }

            return emptyDimensions;
        }

        /// <summary>
        /// Left empty because the end references are already fixed when the definition is built.
        /// </summary>
        protected override void DefineDimensionableReferences(DimensionDefinition_4_4_2_2 definition) { }

        protected override void DefinePlane(DimensionDefinition_4_4_2_2 definition)
        {
            definition.Plane = _is3dView ? get3DPlane(definition) : _viewPlane;
        }

        private Autodesk.Revit.DB.Plane get3DPlane(DimensionDefinition_4_4_2_2 definition)
        {
            var dimDirection = getDimensionDirection(definition);

            if (isVertical(dimDirection))
            {
                // This normal is perpendicular to both the vertical dimension and the straight's X
                // axis, so the plane holds both and the dimension reads alongside the run.
                var normal = dimDirection.CrossProduct(Straight.Basis.X.AsXYZ());
                return BradeLia.Revit.VectorMath.PlaneExtensions.CreateByNormalAndOrigin_Safe(normal, this.Straight.CenterXYZ);
            }

            // The first box basis vector at right angles to the dimension, within 0.001, serves as
            // a fallback axis below.
            var dimXBasis = DimensionBox.VectorBasis.BasisVectors.FirstOrDefault(basisDirection => basisDirection.IsOrthogonalTo(dimDirection, 0.001));

            var dimZBasis = XYZ.BasisZ.GetNearestBasis(DimensionBox.VectorBasis);

            // The box axis nearest global Z is the preferred normal and gives a roughly horizontal
            // plane. When the dimension itself runs along that axis, it cannot be the normal, so
            // the orthogonal X basis is tried instead.
            var firstPassOption = dimDirection.IsParallelTo(dimZBasis, 0.001) ? dimXBasis : dimZBasis;

            // If the candidate is still not orthogonal to the dimension within the tolerance, its
            // cross product with dimXBasis gives a normal that is.
            var planeNormal = firstPassOption.IsOrthogonalTo(dimDirection, 0.0026041666666666665) ? firstPassOption : dimDirection.CrossProduct(dimXBasis);

            // Outside 2D views, once any definition is vertical, each plane passes through this
            // definition's highest reference along view up, or the box centre if there is none.
            // Otherwise the box centre is used.
            var planeOrigin =
                !_is2dView && DimensionDefinitions.Any(x => isVertical(getDimensionDirection(x)))
                ? definition.LeftToRightReferences.SortAlongLine(this._viewDirection_Up, x => x.Coord)
                    .LastOrDefault()?.Coord ?? this.DimensionBox.PlacementElement.CenterXYZ
                : this.DimensionBox.PlacementElement.CenterXYZ;

            return BradeLia.Revit.VectorMath.PlaneExtensions.CreateByNormalAndOrigin_Safe(planeNormal, planeOrigin);

        }

        private bool isVertical(XYZ direction)
        {
            return direction.IsParallelTo(AssemblyBasis.Z);
        }

        protected override void DefineElementLine(DimensionDefinition_4_4_2_2 definition)
        {
            var dimDirection = getDimensionDirection(definition);

            // Vertical dimensions anchor at the highest reference along view up, matching the
            // plane origin from get3DPlane; others anchor at the left reference.
            var point = isVertical(dimDirection)
                ? definition.LeftToRightReferences.SortAlongLine(this._viewDirection_Up, x => x.Coord).Last().Coord
                : definition.LeftReference.Coord;

            var projectedPoint = point.ProjectOnto(definition.Plane);

            // In 2D the direction is first brought into the view plane, so the line lies on the
            // sheet.
            definition.ElementLine = _is3dView
                ? dimDirection.ToLineUnbound(projectedPoint)
                : dimDirection.DirectionInPlane(this._viewPlane).ToLineUnbound(projectedPoint);
        }

        /// <summary>
        /// Left-to-right direction, which isVertical, get3DPlane and DefineElementLine all test.
        /// </summary>
        private static XYZ getDimensionDirection(DimensionDefinition_4_4_2_2 definition)
        {
            return definition.LeftReference.Coord.DirectionTo(definition.RightReference.Coord);
        }

        protected override void DefineTextLineToElementDirection(DimensionDefinition_4_4_2_2 definition)
        {
            // Whichever plane axis is not parallel to the element line becomes the sideways axis.
            var direction = definition.Plane.XVec.IsParallelTo(definition.ElementLine.Direction) ? definition.Plane.YVec : definition.Plane.XVec;

            // Each box reference is measured from the left reference along that axis, both signed
            // and unsigned.
            var allPoints = DimensionBox.DimensionableReferences.Select(
                x => (
                    Element: x.Coord,
                    SignedDistanceFromLeftReference: x.Coord.DistanceTo_Signed(definition.LeftReference.Coord, direction),
                    DistanceFromLeftReference: x.Coord.DistanceTo(definition.LeftReference.Coord, direction)
                ))
                .OrderBy(x => x.DistanceFromLeftReference)
                .ToList();

            var furthest = allPoints.Last();

            // The text goes to the side of the furthest reference. For example, signed distances 1
            // and -3 put -3 last, so the axis is negated. Last needs at least one reference.
            var textLineOffsetDirection = furthest.SignedDistanceFromLeftReference < 0 ? direction.Negate() : direction;

            definition.TextLineOffsetDirection = textLineOffsetDirection;
        }


    }
}
