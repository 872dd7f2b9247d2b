/*
 * Builds overall edge-to-edge dimensions for a dimension box. The first Revit element in the input
 * supplies reference lines, and each line that passes the view and rule filters becomes a
 * definition with two references, one at each end. In 2D views the plane is the view plane. In 3D
 * views a plane is derived from the box basis so that the dimension direction lies in it. Text
 * lines follow the dimension direction through the placement element's center, and the element
 * line spans the box coordinates with the lowest and highest X.
 */
using Autodesk.Revit.DB;
using Dimensions.DimensionRules;
using Dimensions.Common;
using Dimensions.Engine.DimensionBuilders;
using Dimensions_Revit.Families;
using ObroLix.HELPERS;
using BradeLia.Data;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;
using Elements;
using Constants = Dimensions.Common.Constants;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
    internal class DimensionBuilder_Overall_Revit : IDimensionBuilder_Overall
    {
        /// <summary>
        /// When the base rule is not an edge-to-edge rule, each read returns a new default rule, so
        /// changes made through this property are not kept between reads.
        /// </summary>
        public new DimensionRule_OverallEdgeToEdge Rule => base.Rule as DimensionRule_OverallEdgeToEdge ?? new DimensionRule_OverallEdgeToEdge();
        internal BIMProElement_Revit DimensionBox_BPElem { get; set; }
        internal DimensionBox_Assembly DimensionBox { get; }
        bool _coPlanarOnly = true;

        public DimensionBuilder_Overall_Revit(IEnumerable<BIMProElement> elementsToDimension, Dimensions.IDimensionRule rule, ViewFrames.SketchableView sketchableView, DimensionBox_Assembly dimensionBox, Creation.ObjectPool<ITraversable> elementPool)
            : base(elementsToDimension, rule, sketchableView, elementPool) => DimensionBox = dimensionBox;

        protected override void DefineTextLine(Dimensions.DimensionDefinition definition) { DefineTextLine(definition as DimensionDefinition_Revit); }
        protected override void DefinePlane(Dimensions.DimensionDefinition definition) { DefinePlane(definition as DimensionDefinition_Revit); }

        protected override List<Dimensions.DimensionDefinition> buildEmptyDimensionDefinitions()
        {
            // This element is treated as the dimension box element. With no Revit element in the
            // input, an empty list is returned.
            DimensionBox_BPElem = _elementsToDimension.OfType<BIMProElement_Revit>().FirstOrDefault();

            List<DimensionDefinition_Revit> createdDimensionDefinitions = new List<DimensionDefinition_Revit>();

            if (DimensionBox_BPElem == null)
                return createdDimensionDefinitions.OfType<Dimensions.DimensionDefinition>().ToList();

            // Create a Dimension for each reference line, longest first
            foreach ((Line line, int index) in DimensionBox_BPElem.DimensionableReferences.OfType<DimensionableReference_Revit>().SelectMany(x => x.ReferenceLines)
                    .OrderByDescending(x => x.Length).Select((line, index) => (line, index)))
            {
                // The index is assigned before any filtering and follows length rank, not axis.
                // IncludeX, IncludeY and IncludeZ therefore govern the longest, second-longest and
                // third-longest lines, a skipped line still uses up its index, and lines from the
                // fourth onward are never dropped by the rule.
                if (line == null) continue;

                // Skip GeometryLines that are parallel to the View Direction
                if (line.Direction.IsParallelTo(SketchableView.ViewDirection.AsXYZ(), BradeLia.Maths.Constants.OneDegree_Radians))
                    continue;

                // In 2D views, only add lines lying in the view plane
                if (_coPlanarOnly && (!_is3dView && !line.Direction.IsOrthogonalTo(SketchableView.Plane.Normal.AsXYZ(), 0.01)))
                    continue;

                // Skip GeometryLines based on IncludeXYZ filters from Rule
                if ((index == 0 && !Rule.IncludeX)
                    || (index == 1 && !Rule.IncludeY)
                    || (index == 2 && !Rule.IncludeZ))
                    continue;

                // End 0 becomes the left reference and end 1 the right, so the dimension direction
                // used later runs from end 0 to end 1.
                var leftReference = new DimensionableReference_Revit(DimensionBox_BPElem)
                {
                    Coord = line.GetEndPoint(0),
                    GeometryObjectType = Constants.GeometryObjectTypes.LineEnd0,
                    GeometryDirection = line.Direction,
                    GeometryOrigin = line.Origin
                };

                var rightReference = new DimensionableReference_Revit(DimensionBox_BPElem)
                {
                    Coord = line.GetEndPoint(1),
                    GeometryObjectType = Constants.GeometryObjectTypes.LineEnd1,
                    GeometryDirection = line.Direction,
                    GeometryOrigin = line.Origin
                };
                // Each kept line yields its own definition with exactly two references.
                DimensionDefinition_Revit dimensionDefinition = new DimensionDefinition_Revit(DimensionBox_BPElem, new List<DimensionableReference_Revit>() 
                    { leftReference , rightReference }, SketchableView) { DimensionBuilder = "IDimensionBuilder_Overall" };

                createdDimensionDefinitions.Add(dimensionDefinition);
            }

            return createdDimensionDefinitions.OfType<Dimensions.DimensionDefinition>().ToList();
        }

        private void DefinePlane(DimensionDefinition_Revit definition)
        {
            // 2 Situations, 
            // View is a 3DView and we need to use something other than the ViewDirection to compute a plane, and then text direction ...
            // View is 2D view, we can use view plane and view direction easily

            definition.Plane = _is3dView ? get3DPlane(definition) : _viewPlane.AsRevitPlane();
        }

        /// <summary>
        /// Picks a normal from the box basis so that the dimension lies in the plane. This is
        /// normally the box axis nearest global Z; when the dimension runs along that axis, it is
        /// the first box axis orthogonal to the dimension. For example, on an axis-aligned box a
        /// dimension along (1,0,0) gets normal (0,0,1), a horizontal plane, while a vertical
        /// dimension gets a horizontal box axis, a vertical plane.
        /// </summary>
        private Autodesk.Revit.DB.Plane get3DPlane(Dimensions.DimensionDefinition definition)
        {
            // Compute desired dimension direction
            XYZ dimDirection = getDimensionDirection(definition as DimensionDefinition_Revit);

            // Get DimensionBox Basis that is orthogonal to the desired dimension direction  
            XYZ dbNormal = DimensionBox.VectorBasis.BasisVectors
                    .Select(p => p.AsXYZ())
                    .FirstOrDefault(basisDirection => basisDirection.IsOrthogonalTo(dimDirection, 0.001));

            // Compute a Basis that is orthogonal to the desired dimension direction  
            XYZ nearestOrthogonalDirection = XYZ.BasisZ.GetNearestBasis(DimensionBox.VectorBasis);
            XYZ normalDirection = dimDirection.IsParallelTo(nearestOrthogonalDirection, 0.001) ? dbNormal : nearestOrthogonalDirection;

            // Compute Plane on Normal and Origin
            XYZ normalVector = normalDirection.IsOrthogonalTo(dimDirection, 0.0026041666666666665) ? normalDirection : dimDirection.CrossProduct(dbNormal);
            // When the chosen normal is not orthogonal to the dimension, the cross product of the
            // dimension direction and dbNormal is used instead. The plane always passes through
            // the placement element's center.
            return BradeLia.Revit.VectorMath.PlaneExtensions.CreateByNormalAndOrigin_Safe(normalVector, DimensionBox.PlacementElement.CenterXYZ, false);
        }

        /// <summary>
        /// The text line follows the dimension direction, but the element line is always bound
        /// between the box coordinates with the lowest and highest X, whatever the dimension
        /// direction.
        /// </summary>
        internal void DefineTextLine(DimensionDefinition_Revit definition)
        {
            // Compute desired dimension direction
            XYZ dimDirection = getDimensionDirection(definition);

            // Create text line along dimension direction through placement element center.
            definition.TextLine = dimDirection.ToLineUnbound(DimensionBox.PlacementElement.CenterXYZ);

            // Line.CreateBound throws when these two points are closer than Revit's short-curve
            // tolerance.
            definition.ElementLine = Line.CreateBound(DimensionBox.CoordsSortedOnX.FirstOrDefault().AsXYZ(),
               DimensionBox.CoordsSortedOnX.LastOrDefault().AsXYZ());
        }

        /// <summary>
        /// Runs from the left reference's point to the right one's, so its sign follows the end 0
        /// to end 1 order set when the references were created.
        /// </summary>
        private static XYZ getDimensionDirection(DimensionDefinition_Revit definition) => definition.LeftReference.Coord.DirectionTo(definition.RightReference.Coord);
    }
}
