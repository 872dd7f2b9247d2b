/*
 * Builds a small hidden box that gives a dimension a line to attach to near a connector, reusing a
 * box already at the same spot when one exists. The constructor's order matters: initialize sets
 * the insertion point, the box is then found or placed, and only then are its lines read to build
 * the reference. The box sits 1/16" from the connector along the sum of the basis vectors.
 * Existing boxes are matched by transform origin and by having a line parallel to the reference
 * direction. Each box is hidden once its reference is taken and shown again when it is reused.
 */
using Autodesk.Revit.DB;
using BradeLia.Maths;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS.Creation;
using Dimensions_Revit;
using Autodesk.Revit.DB.Structure;
using BradeLia.Maths.Units;
using ObroLix.HELPERS.Extensions;

namespace ObroLix.HELPERS.Families
{
    /// <summary>
    /// Box used as the end piece of an angular dimension. It exposes one reference, the box line
    /// parallel to the reference direction.
    /// </summary>
    class DimensionBox_AngularDims_4_4_2_2 : IBoxBasis_4_4_2_2
    {
        private XYZ _connectorOrigin;
        private List<BIMProElement_Revit> _existingBoxes;
        private XYZ _referenceDirection;
        internal override VectorBasis_Revit VectorBasis { get; private protected set; }
        internal override XYZ InsertionPoint { get; private protected set; }
        internal override BIMProElement_Revit PlacementElement { get; private protected set; }
        internal override bool IsValidToBox { get; private protected set; }
        /// <summary>
        /// Offset along each basis axis and the value written to every length parameter: 1/16 inch,
        /// which is about 0.0052 decimal feet.
        /// </summary>
        private Length size = new Length("1/16\"");
        public DimensionBox_AngularDims_4_4_2_2(XYZ connectorOrigin, BIMProElement_Revit placementElement, VectorBasis_Revit vectorBasis, XYZ referenceDirection, List<BIMProElement_Revit> existingBoxes, BIMProElementPool elementPool) : base(elementPool)
        {
            initialize(connectorOrigin, placementElement, vectorBasis, referenceDirection);
            _existingBoxes = existingBoxes;
            // The existing box list must be stored before this call, because the existing-box
            // lookup reads it.
            DimensionBox_BPElement = PlaceFamilyInstanceAndCreateBPElement();
            // The box element has to exist first, since the reference is built from its geometry.
            DimensionBox_BPElement.SetDimensionableReferences(getDimensionReferences(referenceDirection));
        }

        public override BIMProElement_Revit PlaceFamilyInstanceAndCreateBPElement()
        {
            // This check runs before base placement, so a matching box at the same point is reused
            // instead of placing a duplicate.
            var existingBox = getExistingBox(_referenceDirection, InsertionPoint);
            if (existingBox != null)
                return existingBox;

            return base.PlaceFamilyInstanceAndCreateBPElement();
        }

        void initialize(XYZ connectorOrigin, BIMProElement_Revit placementElement, VectorBasis_Revit vectorBasis, XYZ referenceDirection)
        {
            VectorBasis = vectorBasis;
            IsValidToBox = VectorBasis != null;
            PlacementElement = placementElement;
            _connectorOrigin = connectorOrigin;
            _referenceDirection = referenceDirection;

            // Sums every basis vector into a diagonal offset. For example, the unit axes sum to
            // (1,1,1), so with the 1/16" size the insertion point is the connector plus about
            // (0.0052, 0.0052, 0.0052) feet.
            var insertShiftVector = VectorBasis.BasisVectors.Aggregate((x, y) => x + y);
            InsertionPoint = connectorOrigin + (size[LengthUnits.DecimalFeet] * insertShiftVector);
        }


        private protected override void GetLengthParameters()
        {

            // Every length parameter gets the same size. If the size is not valid, no further
            // parameters are set.
            foreach (var p in LengthParameters)
            {
                var value = size[LengthUnits.DecimalFeet];
                if (!value.IsValid())
                    return;

                DimensionBoxFamilyInstance.LookupParameter(p).Set(value);
            }
        }

        private List<DimensionableReference_4_4_2_2> getDimensionReferences(XYZ direction)
        {
            var lines = GeometryUtils_4_4_2_2.GetLines(DimensionBox_BPElement.Element);

            // Candidate lines run parallel to the requested direction. The one whose origin is
            // nearest the connector is taken as the dimension end.
            var orderedParralelLines = lines
                .Where(line => line.Direction.IsParallelTo(direction))
                .OrderBy(x => x.Origin.DistanceTo(_connectorOrigin));

            var bestMatch = orderedParralelLines.FirstOrDefault();

            var endPiece = new DimensionableReference_4_4_2_2
            {
                Coord = InsertionPoint,
                ReferenceLines = new List<Line>() { bestMatch },
                Reference = bestMatch.Reference.ConvertToLongReference(DimensionBox_BPElement.Element),
                GeometryObject = bestMatch,
                Element = DimensionBox_BPElement
            };

            // The box is hidden only after its reference is taken, so it does not show in the
            // model.
            hideFamily();
            return new List<DimensionableReference_4_4_2_2>() { endPiece };
        }

        private protected override BIMProElement_Revit GetExistingBox()
        {
            return getExistingBox(_referenceDirection, InsertionPoint);
        }


        private BIMProElement_Revit getExistingBox(XYZ direction, XYZ insertPoint)
        {
            if (_existingBoxes == null)
                return null;

            // A box counts as being at the point only when its transform origin is almost equal to
            // the insertion point. Entries that are not family instances become null here.
            var boxes = _existingBoxes
                .Select(x => x.Element as FamilyInstance)
                .Where(x=>x.GetTransform().Origin.IsAlmostEqualTo(insertPoint));

            // Every box at the point is made visible, whether or not it matches later, and the
            // document is regenerated before any of their lines are read.
            foreach (var box in boxes)
                showFamily(box);

            doc.Regenerate();

            // Among the co-located boxes, the first one with any line parallel to the reference
            // direction wins. It becomes the current family instance.
            DimensionBoxFamilyInstance = boxes
                .FirstOrDefault(x => GeometryUtils_4_4_2_2
                                        .GetLines(x)
                                        .Any(y => y.Direction.IsParallelTo(_referenceDirection)));

            if (DimensionBoxFamilyInstance == null)
                return null;

            // Sets the shared box element as well as returning it. This lets the constructor and
            // the base placement path see the reused box.
            return DimensionBox_BPElement = BIMProElement_Revit.Create(DimensionBoxFamilyInstance, _elementPool);
        }
    }
}
