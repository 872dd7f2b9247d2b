/*
 * Places or reuses a small dimension box beside a connector so an angular dimension has a line to
 * attach to. The box sits a fixed 1/16 inch from the connector origin, along the sum of the basis
 * vectors. Before a new instance is placed, the boxes already at that point are searched for one
 * with a line parallel to the reference direction. The chosen box then gets one dimensionable
 * reference, built from its line that is parallel to that direction and nearest the connector.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using Dimensions.Common.Constants;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;

namespace Dimensions_Revit.Families
{
    internal class DimensionBox_AngularDims : IBoxBasis
    {
        private Vector3 _connectorOrigin;
        /// <summary>
        /// Candidate boxes for reuse; when this is null the search finds nothing and placement
        /// falls through to the base placement.
        /// </summary>
        private List<BIMProElement_Revit> _existingBoxes;
        private Vector3 _referenceDirection;

        internal override VectorBasis VectorBasis { get; private protected set; }
        internal override Vector3 InsertionPoint { get; private protected set; }
        internal override BIMProElement_Revit PlacementElement { get; private protected set; }
        internal override bool IsValidToBox { get; private protected set; }

        /// <summary>
        /// Box edge length, used for every length parameter and also for the offset of the
        /// insertion point.
        /// </summary>
        private Length size = new Length("1/16\"");

        public DimensionBox_AngularDims(Vector3 connectorOrigin, BIMProElement_Revit placementElement, VectorBasis vectorBasis, Vector3 referenceDirection, List<BIMProElement_Revit> existingBoxes,
            BIMProElementPool elementPool) :
            base(elementPool)
        {
            // initialize must run first because it sets InsertionPoint and _referenceDirection,
            // which the reuse search and placement both read.
            initialize(connectorOrigin, placementElement, vectorBasis, referenceDirection);
            // Assigned before placement so the reuse search can see the candidates.
            this._existingBoxes = existingBoxes;

            DimensionBox_BPElement = PlaceFamilyInstanceAndCreateBPElement();
            // References are built only after the box element exists, since they come from its
            // geometry.
            DimensionBox_BPElement.SetDimensionableReferences(getDimensionReferences(referenceDirection));
        }

        /// <summary>
        /// Reuses a matching box at the insertion point when there is one; otherwise the base
        /// placement creates a new one.
        /// </summary>
        public override BIMProElement_Revit PlaceFamilyInstanceAndCreateBPElement() => getExistingBox(_referenceDirection, InsertionPoint) ?? base.PlaceFamilyInstanceAndCreateBPElement();

        private void initialize(Vector3 connectorOrigin, BIMProElement_Revit placementElement, VectorBasis vectorBasis, Vector3 referenceDirection)
        {
            this.VectorBasis = vectorBasis;
            this.IsValidToBox = VectorBasis != null;
            this.PlacementElement = placementElement;
            this._connectorOrigin = connectorOrigin;
            this._referenceDirection = referenceDirection;

            // Summing the basis vectors gives a diagonal direction: with basis (1,0,0), (0,1,0),
            // (0,0,1) it is (1,1,1), and 1/16 inch is 1/192 ft, so the insertion point moves 1/192
            // ft along each axis.
            XYZ direction = VectorBasis.BasisVectors.Aggregate((x, y) => x + y).AsXYZ();
            this.InsertionPoint = connectorOrigin + (((size[LengthUnits.DecimalFeet]) * direction)).AsVector3();
        }

        private protected override void GetLengthParameters()
        {
            // Every listed parameter gets the same size value; a non-finite value ends the loop
            // before any parameter is set.
            foreach (string parameterName in LengthParameters)
            {
                double length_DecimalFeet = size[LengthUnits.DecimalFeet];

                if (!double.IsFinite(length_DecimalFeet))
                    return;
                DimensionBoxFamilyInstance.LookupParameter(parameterName).Set(length_DecimalFeet);
            }
        }

        /// <summary>
        /// Picks the box line parallel to the direction whose origin is closest to the connector
        /// origin, and wraps it in a single reference anchored at the insertion point.
        /// </summary>
        private List<DimensionableReference_Revit> getDimensionReferences(Vector3 direction)
        {
            IEnumerable<Autodesk.Revit.DB.Line> nearestLines = GeometryUtils_4_4_2_2.GetLines(DimensionBox_BPElement.Element);
            Autodesk.Revit.DB.Line nearestParallelLine_Face = nearestLines.Where(line => line.Direction.AsVector3().IsParallelTo(direction)).OrderBy(x => x.Origin.AsVector3().DistanceTo(this._connectorOrigin)).FirstOrDefault();

            var dimReference = new DimensionableReference_Revit(DimensionBox_BPElement)
            {
                Coord = InsertionPoint.AsXYZ(),
                ReferenceLines = new List<Autodesk.Revit.DB.Line>() { nearestParallelLine_Face },
                GeometryDirection = nearestParallelLine_Face.Direction,
                GeometryOrigin = nearestParallelLine_Face.Origin,
                GeometryObjectType = GeometryObjectTypes.Line
            };

            return new List<DimensionableReference_Revit>() { dimReference };
        }

        /// <summary>
        /// Gives the base class the same search, using the stored direction and insertion point.
        /// </summary>
        private protected override BIMProElement_Revit GetExistingBox() => getExistingBox(_referenceDirection, InsertionPoint);

        private BIMProElement_Revit getExistingBox(Vector3 direction, Vector3 insertPoint)
        {
            if (_existingBoxes == null)
                return null;

            // 0.25/96 ft is 1/32 inch; a box whose origin lies within this distance of the
            // insertion point counts as being at the same place.
            const double tolerance = .25 / 96;

            var components = from element in _existingBoxes
                             let fi = element.Element as FamilyInstance
                             where fi.GetTransform().Origin.AsVector3().IsAlmostEqualTo_Point(insertPoint, tolerance)
                             select fi;

            // Matches are passed to showFamily and the document is regenerated, so their geometry
            // is current before their lines are read.
            foreach (FamilyInstance item in components)
                showFamily(item);
            doc.Regenerate();

            // Among the boxes at the point, the first with any line parallel to the reference
            // direction is reused; this also sets DimensionBoxFamilyInstance and
            // DimensionBox_BPElement as a side effect.
            DimensionBoxFamilyInstance = components.FirstOrDefault(x => GeometryUtils_4_4_2_2.GetLines(x).Any(y => y.Direction.AsVector3().IsParallelTo(_referenceDirection)));

            if (DimensionBoxFamilyInstance == null)
                return null;
            else
                return DimensionBox_BPElement = BIMProElement_Revit.Create(DimensionBoxFamilyInstance, _elementPool);
        }
    }
}
