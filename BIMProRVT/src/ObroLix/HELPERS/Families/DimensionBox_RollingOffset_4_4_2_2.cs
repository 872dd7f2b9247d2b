/*
 * Builds a dimension box around a rolling offset. The box uses either one straight's own
 * dimensionable references or, through the set constructor, the outermost references of a run's
 * straights, flanges and fittings. Both public constructors chain into the private one, which
 * stores the basis and placement straight and collects the references. It then puts the furthest
 * signed reference distance from the straight's centre in each of the six basis directions into
 * Sizes. While doing so, getLength records which axes had a non-zero reach. getDimensionReferences
 * later keeps only the box lines along those axes that touch a connector of the placement
 * straight.
 */
using ObroLix.Spools;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using BradeLia.Maths;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using ObroLix.HELPERS.Creation;
using Dimensions_Revit;
using ObroLix.HELPERS.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using uLength = BradeLia.Maths.Units.Length;

namespace ObroLix.HELPERS.Families
{
    using Elements = global::Elements;
    internal class DimensionBox_RollingOffset_4_4_2_2 : IBoxBasis_4_4_2_2
    {
        #region Class Variables
        const double tolerance = 0.312500 / 120.000000;
        /// <summary>
        /// Filled by getLength while Sizes is built; a direction parallel to one already recorded
        /// is not added again.
        /// </summary>
        List<XYZ> directionsToDimension = new List<XYZ>();
        #endregion

        #region Settable Public Properties
        internal override VectorBasis_Revit VectorBasis { get; private protected set; }
        internal override XYZ InsertionPoint { get; private protected set; }
        internal override BIMProElement_Revit PlacementElement { get; private protected set; }
        internal override bool IsValidToBox { get; private protected set; }
        #endregion

        #region Public Properties
        internal List<DimensionableReference_4_4_2_2> DimensionableReferences { get; private set; }
        internal bool IncludeFlangesAndFittings { get; }
        /// <summary>
        /// Keyed by the six length parameter names; each value pairs the signed direction with its
        /// measured reach.
        /// </summary>
        internal Dictionary<string, (XYZ basisDirection, double length)> Sizes = new Dictionary<string, (XYZ, double)>();
        #endregion

        #region Constructors
        private DimensionBox_RollingOffset_4_4_2_2(VectorBasis_Revit basis, BIMProElement_Revit straight, Func<List<DimensionableReference_4_4_2_2>> dimensionableReferenceGetter, BIMProElementPool elementPool) : base(elementPool)
        {
            VectorBasis = basis;
            PlacementElement = straight;
            InsertionPoint = straight.CenterXYZ;
            // References are fetched before Sizes is filled, because getLength measures from their
            // coordinates.
            DimensionableReferences = dimensionableReferenceGetter();
            // These calls also fill directionsToDimension, which getDimensionReferences reads
            // after the instance is placed below, so they must come first.
            Sizes.Add(LengthXParameter, getDirectionSizeTuple(VectorBasis.X));
            Sizes.Add(LengthXParameter_Negated, getDirectionSizeTuple(VectorBasis.X.Negate()));
            Sizes.Add(LengthYParameter, getDirectionSizeTuple(VectorBasis.Y));
            Sizes.Add(LengthYParameter_Negated, getDirectionSizeTuple(VectorBasis.Y.Negate()));
            Sizes.Add(LengthZParameter, getDirectionSizeTuple(VectorBasis.Z));
            Sizes.Add(LengthZParameter_Negated, getDirectionSizeTuple(VectorBasis.Z.Negate()));

            DimensionBox_BPElement = PlaceFamilyInstanceAndCreateBPElement();
            DimensionBox_BPElement.SetDimensionableReferences(getDimensionReferences());
        }

        /// <summary>
        /// Extents calculation includes flanges and fittings
        /// </summary>
        /// <param name="basis"></param>
        /// <param name="straightSet"></param>
        /// <param name="elementPool"></param>
        public DimensionBox_RollingOffset_4_4_2_2(
            VectorBasis_Revit basis,
            IEnumerable<BIMProElement_Revit> straightSet,
            BIMProElementPool elementPool) :
            this(basis, straightSet.FirstOrDefault(x => x.IsStraight) ?? straightSet.FirstOrDefault(), () => getFlangesAndFittingsReferences(straightSet), elementPool)
        {
            // The placement straight is the first IsStraight element, or the first element of any
            // kind when none is straight. This assignment runs only after the chained constructor
            // has finished, so the flag is still false while the box is measured and placed.
            IncludeFlangesAndFittings = true;
        }

        /// <summary>
        /// Extents calculation doesnot include flanges and fittings
        /// </summary>
        /// <param name="basis"></param>
        /// <param name="straight"></param>
        /// <param name="elementPool"></param>
        public DimensionBox_RollingOffset_4_4_2_2(VectorBasis_Revit basis, BIMProElement_Revit straight, BIMProElementPool elementPool) :
            this(basis, straight, () => straight.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().ToList(), elementPool)
        {
            // Set after the chained constructor finishes, as in the set constructor.
            IncludeFlangesAndFittings = false;
        }
        #endregion

        /// <summary>
        /// Returns the first and last reference after sorting along the first element's X axis, so
        /// the box spans the run end to end. An empty set gives an empty list, and a single
        /// surviving reference appears as both ends.
        /// </summary>
        private static List<DimensionableReference_4_4_2_2> getFlangesAndFittingsReferences(IEnumerable<BIMProElement_Revit> straightSet)
        {
            var referenceElement = straightSet.FirstOrDefault();
            if (referenceElement is null) return new List<DimensionableReference_4_4_2_2>();
            // Couplings, joints, hangers and elements without a form type are dropped before their
            // references are gathered.
            var formTypesToExclude = Elements.FormTypes.CouplingFormTypes.Union(Elements.FormTypes.JointFormTypes).Union(new List<FormType>() { FormType.None, FormType.Hanger });
            var sortedReferences = straightSet
                .Where(x => !formTypesToExclude.Contains(x.FormType))
                .SelectMany(x => x.DimensionableReferences)
                .OfType<DimensionableReference_4_4_2_2>()
                .SortAlongLine(referenceElement.Basis.X.AsXYZ(), x => x.Coord)
                .ToList();

            return new List<DimensionableReference_4_4_2_2>()
            {
                sortedReferences.OfType<DimensionableReference_4_4_2_2>().FirstOrDefault(),
                sortedReferences.OfType<DimensionableReference_4_4_2_2>().LastOrDefault()
            };
        }

        private (XYZ basisDirection, double length) getDirectionSizeTuple(XYZ basisDirection)
        {
            return (basisDirection, getLength(basisDirection));
        }

        /// <summary>
        /// Measures the furthest signed distance from the insertion point to the reference
        /// coordinates along the direction. Only a non-zero result marks the axis for dimensioning.
        /// A zero result falls back to the placement straight's own geometry extents and is
        /// returned without recording the axis.
        /// </summary>
        private double getLength(XYZ direction)
        {
            var length = InsertionPoint.GetFurthestDistanceTo_Signed(direction, DimensionableReferences.Select(x => x.Coord));
            if (length != 0)
            {
                if (!directionsToDimension.Any(x => x.IsParallelTo(direction))) directionsToDimension.Add(direction);
                return length;
            }
            return InsertionPoint.GetFurthestDistanceTo_Signed(direction, PlacementElement.GetGeometryExtents());
        }

        #region Private Methods
        private protected override void GetLengthParameters()
        {
            // Keys are the parameter names added in the constructor, so each lookup targets one of
            // the six length parameters.
            foreach (var p in Sizes.Keys)
            {
                (XYZ basisDirection, double length) = Sizes[p];
                if (!length.IsValid()) return;
                DimensionBoxFamilyInstance.LookupParameter(p).Set(length);
            }
        }

        private List<DimensionableReference_4_4_2_2> getDimensionReferences()
        {
            var boxLines = GeometryUtils_4_4_2_2.GetLines(DimensionBoxFamilyInstance).Where(x => x.Visibility == Visibility.Visible);
            // Half an inch converted to decimal feet: the distance within which a box line end
            // counts as touching a connector.
            var tolerance = new uLength("0.5''")[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            // A line qualifies when either of its end points lies within tolerance of any
            // connector of the placement straight.
            Func<Line, bool> isNearElementEndConnector = line =>
                PlacementElement.ConnectorDatas_Revit.Any(con => line.GetEndPoint(0).IsAlmostEqualTo(con.CoordinateXYZ, tolerance)) ||
                PlacementElement.ConnectorDatas_Revit.Any(con => line.GetEndPoint(1).IsAlmostEqualTo(con.CoordinateXYZ, tolerance));

            // Gives one candidate per recorded direction: the first visible box line parallel to
            // it that touches a connector, or null when there is none.
            var boxDimensionLines = directionsToDimension.Select(dimensionDirection => boxLines.FirstOrDefault(boxLine => boxLine.Direction.IsParallelTo(dimensionDirection) && isNearElementEndConnector(boxLine)));
            // A line must be longer than twice the connector tolerance plus a small margin, so
            // sides shorter than the end-matching slack are not dimensioned.
            double lengthTolerance = tolerance * 2 + (1d / 192d);
            var references = boxDimensionLines.Where(x => x != null && x.Length > lengthTolerance).Select(x => new DimensionableReference_4_4_2_2() { Element = DimensionBox_BPElement, ReferenceLines = new List<Line>() { x } }).ToList();

            // The family is hidden after its lines have been read; the references keep the
            // collected lines.
            hideFamily();
            return references;
        }

        /// <summary>
        /// Returns null for every rolling-offset box.
        /// </summary>
        private protected override BIMProElement_Revit GetExistingBox()
        {
            return null;
        }
        #endregion
    }
}
