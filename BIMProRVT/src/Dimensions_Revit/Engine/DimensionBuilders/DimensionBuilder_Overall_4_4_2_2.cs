/*
 * Builds overall edge-to-edge dimensions from the reference lines of a dimension box, one
 * definition per accepted line. buildEmptyDimensionDefinitions treats the first element as the box
 * and ranks its lines by length. It then filters them by view direction, by view plane and by the
 * rule's IncludeX, IncludeY and IncludeZ flags, turning the two end references of each kept line
 * into a definition. DefinePlane uses the view plane, or in 3D views a plane built from the box
 * basis around the dimension direction, and the element line spans the box coordinates sorted on
 * X. DefineTextLineToElementDirection needs the plane and element line already set.
 */
using Dimensions;
using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;
using Elements;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Views;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
    internal class DimensionBuilder_Overall_4_4_2_2 : IDimensionBuilder_4_4_2_2
    {
        /// <summary>
        /// Falls back to a new default rule when the base rule is of another type, so the Include
        /// flags are always readable.
        /// </summary>
        public DimensionRule_OverallEdgeToEdge_4_4_2_2 Rule => base.Rule as DimensionRule_OverallEdgeToEdge_4_4_2_2 ?? new();
        internal BIMProElement_Revit DimensionBox_BPElem { get; private set; }
        internal DimensionBox_Assembly_4_4_2_2 DimensionBox { get; }

        /// <summary>
        /// Never changed in this class, so the coplanar filter always applies outside 3D views.
        /// </summary>
        private bool _coPlanarOnly = true;  // Filter out DimBox lines normal to the view plane.

        public DimensionBuilder_Overall_4_4_2_2(IEnumerable<BIMProElement_Revit> elementsToDimension, IDimensionRule_4_4_2_2 rule,
            SketchableView_4_4_2_2 sketchableView, DimensionBox_Assembly_4_4_2_2 dimensionBox, Autodesk.Revit.DB.Document doc,
            BIMProElementPool elementPool)
            : base(elementsToDimension, rule, sketchableView, doc, elementPool)
        {
            DimensionBox = dimensionBox;
        }

        protected override List<DimensionDefinition_4_4_2_2> buildEmptyDimensionDefinitions()
        {
            // Only the first element is used as the box, and an empty set gives an empty list.
            DimensionBox_BPElem = _elementsToDimension.FirstOrDefault();

            List<DimensionDefinition_4_4_2_2> result = [];
            if (DimensionBox_BPElem == null)
                return result;

            // Indexes are assigned after sorting by length and before any filtering, so index 0 is
            // the longest line, 1 the second and 2 the third, and the Include flags act on that
            // length rank. Example: lines of 3, 8 and 5 ft get indexes 2, 0 and 1.
            var lines = DimensionBox_BPElem.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>()
                .SelectMany(x => x.ReferenceLines)
                .OrderByDescending(x => x.Length)
                .Select((line, index) => (line, index));
            foreach ((Autodesk.Revit.DB.Line line, int axis) in lines)
            {
                if (line == null) continue;
                // The tolerance is 1 degree in radians; a line running along the view direction
                // would show as a point, so it is skipped.
                if (line.Direction.IsParallelTo(SketchableView.View.ViewDirection, 0.017453292519943295)) continue;
                // In 3D views every remaining line passes; otherwise the line must be orthogonal
                // to the view plane normal within 0.01.
                if (!_coPlanarOnly || _is3dView
                        || line.Direction.IsOrthogonalTo(SketchableView.Plane.Normal, 0.01))
                {
                    if (axis == 0 && !Rule.IncludeX)
                        continue;
                    if (axis == 1 && !Rule.IncludeY)
                        continue;
                    if (axis == 2 && !Rule.IncludeZ)
                        continue;
                    // Each end reference is converted to a long reference against the box element,
                    // and the definition holds just these two ends.
                    DimensionableReference_4_4_2_2 start = new()
                    {
                        Coord = line.GetEndPoint(0),
                        Element = DimensionBox_BPElem,
                        Reference = line.GetEndPointReference(0).ConvertToLongReference(DimensionBox_BPElem.Element)
                    };
                    DimensionableReference_4_4_2_2 end = new()
                    {
                        Coord = line.GetEndPoint(1),
                        Element = DimensionBox_BPElem,
                        Reference = line.GetEndPointReference(1).ConvertToLongReference(DimensionBox_BPElem.Element)
                    };
                    DimensionDefinition_4_4_2_2 dd = new(DimensionBox_BPElem, [start, end], SketchableView)
                    {
                        DimensionBuilder = nameof(DimensionBuilder_Overall_4_4_2_2)
                    };
                    result.Add(dd);
                }
            }
            return result;
        }

        protected override void DefineDimensionableReferences(DimensionDefinition_4_4_2_2 definition)
        {
            // Nothung to do.
        }

        protected override void DefinePlane(DimensionDefinition_4_4_2_2 definition)
        {
            definition.Plane = _is3dView ? get3DPlane(definition) : _viewPlane;
        }

        private Autodesk.Revit.DB.Plane get3DPlane(DimensionDefinition_4_4_2_2 definition)
        {
            // The dimension direction runs from the left reference coordinate to the right one.
            Autodesk.Revit.DB.XYZ dimDirection = getDimensionDirection(definition);
            // The plane normal should be orthogonal to the dimension direction,
            // And not parallel to the global Z Axis (otherwise the plane is horizontal)
            Autodesk.Revit.DB.XYZ basisMinusDim = DimensionBox.VectorBasis.BasisVectors
                .FirstOrDefault(basisDirection => basisDirection.IsOrthogonalTo(dimDirection, 0.001));
            // basisMinusDim is the first box basis vector orthogonal to the dimension, and
            // globalZMinusDim is the box basis vector that GetNearestBasis returns for global Z.
            // When the dimension runs along globalZMinusDim, basisMinusDim becomes the candidate
            // normal instead.
            Autodesk.Revit.DB.XYZ globalZMinusDim = Autodesk.Revit.DB.XYZ.BasisZ.GetNearestBasis(DimensionBox.VectorBasis);
            Autodesk.Revit.DB.XYZ bestGuess = dimDirection.IsParallelTo(globalZMinusDim, 0.001) ? basisMinusDim : globalZMinusDim;
            // A candidate that is not orthogonal to the dimension is replaced by the dimension
            // crossed with basisMinusDim, and the plane passes through the placement element's
            // centre.
            Autodesk.Revit.DB.XYZ normal = bestGuess.IsOrthogonalTo(dimDirection, 0.0026041666666666665) ? bestGuess : dimDirection.CrossProduct(basisMinusDim);
            return BradeLia.Revit.VectorMath.PlaneExtensions.CreateByNormalAndOrigin_Safe(normal, DimensionBox.PlacementElement.CenterXYZ, false);
        }

        protected override void DefineElementLine(DimensionDefinition_4_4_2_2 definition)
        {
            // A bound line from the first to the last box coordinate sorted on X; Revit throws if
            // those points are closer than its short curve tolerance.
            definition.ElementLine = Autodesk.Revit.DB.Line.CreateBound(DimensionBox.CoordsSortedOnX.First(), DimensionBox.CoordsSortedOnX.Last());
        }

        private static Autodesk.Revit.DB.XYZ getDimensionDirection(DimensionDefinition_4_4_2_2 definition)
        {
            return definition.LeftReference.Coord.DirectionTo(definition.RightReference.Coord);
        }

        protected override void DefineTextLineToElementDirection(DimensionDefinition_4_4_2_2 definition)
        {
            // Same rule as in the oLet builder: offset along plane Y when plane X is within 1
            // degree of the element line, otherwise along plane X.
            Autodesk.Revit.DB.XYZ dir = definition.Plane.XVec.IsParallelTo(definition.ElementLine.Direction, 0.017453292519943295)
                ? definition.Plane.YVec : definition.Plane.XVec;
            definition.TextLineOffsetDirection = dir;
        }
    }
}
