/*
 * Places a box family instance around a rolling-offset run and builds dimension references from
 * the box's edges. The constructor first measures the box extents from the run's reference points,
 * then places the family, and then picks edges to dimension. Measuring has to come first because
 * it fills both Sizes and directionsToDimension. Placement reads Sizes to set the length
 * parameters. The edge selection reads directionsToDimension after the regenerated box geometry
 * exists. One public constructor takes a whole set and keeps only the outermost references; the
 * other takes a single element and keeps all of its references.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Dimensions_Revit.Families
{
    internal class DimensionBox_RollingOffset : IBoxBasis
    {
        /// <summary>
        /// Filled as a side effect of getLength. It holds each basis direction that actually
        /// reached a reference point. A direction is not added when a parallel one is already
        /// listed.
        /// </summary>
        List<Vector3> directionsToDimension = new List<Vector3>();

        /// <summary>
        /// Keyed by family length parameter name; each entry holds the direction measured and its
        /// signed furthest distance from InsertionPoint.
        /// </summary>
        internal Dictionary<string, (Vector3 dir, double size)> Sizes = new Dictionary<string, (Vector3 dir, double size)>();

        private const double tolerance = 0.0026041666666666665;

        internal override VectorBasis VectorBasis { get; private protected set; }

        internal override Vector3 InsertionPoint { get; private protected set; }

        internal override BIMProElement_Revit PlacementElement { get; private protected set; }

        internal override bool IsValidToBox { get; private protected set; }

        /// <summary>
        /// References of the segments to be crossed by the dimension boxes
        /// (I.E. dimension chains for the box)
        /// </summary>
        internal List<DimensionableReference_Revit> DimensionableReferences { get; private set; }

        internal bool IncludeFlangesAndFittings { get; }

        /// <summary>
        /// The assignments must keep this order. InsertionPoint and DimensionableReferences feed
        /// getLength, and all six Sizes entries must exist before placement writes them to the
        /// family.
        /// </summary>
        private DimensionBox_RollingOffset(VectorBasis basis, BIMProElement_Revit straight, Func<List<DimensionableReference_Revit>> DimensionableReference_RevitGetter, BIMProElementPool elementPool) : base(elementPool)
        {
            VectorBasis = basis;
            PlacementElement = straight;
            // With no placement element the origin is used as the insertion point.
            InsertionPoint = straight == null ? Vector3.Zero : straight.CenterXYZ.AsVector3();
            DimensionableReferences = DimensionableReference_RevitGetter();

            Sizes.Add(LengthXParameter, getDirectionSizeTuple(VectorBasis.X));
            Sizes.Add(LengthXParameter_Negated, getDirectionSizeTuple(VectorFunctions.Negate(VectorBasis.X)));
            Sizes.Add(LengthYParameter, getDirectionSizeTuple(VectorBasis.Y));
            Sizes.Add(LengthYParameter_Negated, getDirectionSizeTuple(VectorFunctions.Negate(VectorBasis.Y)));
            Sizes.Add(LengthZParameter, getDirectionSizeTuple(VectorBasis.Z));
            Sizes.Add(LengthZParameter_Negated, getDirectionSizeTuple(VectorFunctions.Negate(VectorBasis.Z)));

            // Placement is done here rather than by the caller, so the reference lines below are
            // read from the freshly regenerated instance.
            DimensionBox_BPElement = PlaceFamilyInstanceAndCreateBPElement();
            DimensionBox_BPElement.SetDimensionableReferences(getDimensionReferences());
        }

        /// <summary>
        /// Uses the first straight as placement element; if none is straight, the first element of
        /// the set, whose centre is then the insertion point.
        /// </summary>
        public DimensionBox_RollingOffset(VectorBasis basis, IEnumerable<BIMProElement_Revit> straightSet, BIMProElementPool elementPool) : this(basis, straightSet.FirstOrDefault(x => x.IsStraight) ?? straightSet.FirstOrDefault(), () => getFlangesAndFittingsReferences(straightSet), elementPool)
        {
            // Marks that references came from the outermost members of the set rather than from a
            // single element.
            IncludeFlangesAndFittings = true;
        }

        public DimensionBox_RollingOffset(VectorBasis basis, BIMProElement_Revit straight, BIMProElementPool elementPool) : this(basis, straight, () => straight.DimensionableReferences.OfType<DimensionableReference_Revit>().ToList(), elementPool)
        {
            IncludeFlangesAndFittings = false;
        }

        /// <summary>
        /// Returns an empty list for an empty set. Otherwise it returns two entries, the first and
        /// last references after sorting along the first element's X axis, so the box spans the
        /// whole run.
        /// </summary>
        private static List<DimensionableReference_Revit> getFlangesAndFittingsReferences(IEnumerable<BIMProElement_Revit> straightSet)
        {
            var referenceStraight = straightSet.FirstOrDefault();
            if (referenceStraight == null) return new List<DimensionableReference_Revit>();

            // Couplings, joints, hangers and elements without a form type add no references of
            // their own.
            var formTypesToExclude = Elements.FormTypes.CouplingFormTypes.Union(
                Elements.FormTypes.JointFormTypes.Union(
                new List<FormType>() { FormType.None, FormType.Hanger }));

            var refs = memberrefs();
            var sref = refs.SortAlongLine(referenceStraight.Basis.X, x => x.Coord.AsVector3()).ToList();
            var firstLast = new List<DimensionableReference_Revit>() { sref.FirstOrDefault(), sref.LastOrDefault() };

            return firstLast;

            IEnumerable<DimensionableReference_Revit> memberrefs()
            {
                var stm = straightSet.Where(x => !formTypesToExclude.Contains(x.FormType));
                return stm.SelectMany(x => x.DimensionableReferences).OfType<DimensionableReference_Revit>();
            }
        }

        /// <summary>
        /// Pairs a direction with its measured extent for storage in Sizes.
        /// </summary>
        private (Vector3 dir, double size) getDirectionSizeTuple(Vector3 basisDirection)
        {
            return (basisDirection, getLength(basisDirection));
        }

        /// <summary>
        /// Measures the signed furthest distance along the direction to any reference point. A
        /// nonzero result means some reference lies that way, so the direction is recorded for
        /// dimensioning. A zero result falls back to the placement element's geometry extents so
        /// the box still has a size, and that direction is not recorded.
        /// </summary>
        private double getLength(Vector3 direction)
        {
            var retVal = ScalarFunctions.GetFurthestDistanceTo_Signed(
                InsertionPoint, direction, DimensionableReferences.Select(x => x.Coord.AsVector3()));

            if (retVal != 0d)
            {
                if (!directionsToDimension.Any(x => x.IsParallelTo(direction)) ) directionsToDimension.Add(direction);

                return retVal;
            }
            else
            {
                return ScalarFunctions.GetFurthestDistanceTo_Signed(InsertionPoint, direction, PlacementElement.GetGeometryExtents_Vector3());
            }
        }

        /// <summary>
        /// Stops at the first non-finite size and leaves every later parameter in key order unset.
        /// </summary>
        private protected override void GetLengthParameters()
        {
            foreach (var key in Sizes.Keys)
            {
                var (dir, size) = Sizes[key];
                if (!double.IsFinite(size)) return;
                DimensionBoxFamilyInstance.LookupParameter(key).Set(size);
            }
        }

        /// <summary>
        /// For each recorded direction, takes the first visible box edge parallel to it that has an
        /// end within half an inch of a placement element connector. It drops directions with no
        /// match and edges no longer than twice that tolerance plus a small constant, then wraps
        /// each remaining edge as a reference owned by the box element.
        /// </summary>
        private List<DimensionableReference_Revit> getDimensionReferences()
        {
            var boxLines = GeometryUtils_4_4_2_2.GetLines(DimensionBoxFamilyInstance).Where(x => x.Visibility == Visibility.Visible);
            // Half an inch converted to decimal feet, the unit Revit geometry uses.
            var tolerance = new Length("0.5''")[LengthUnits.DecimalFeet];
            System.Func<Line, bool> isNearElementEndConnector = line =>
                PlacementElement.ConnectorDatas_Revit.Any(con => line.GetEndPoint(0).IsAlmostEqualTo(con.CoordinateXYZ, tolerance)) ||
                PlacementElement.ConnectorDatas_Revit.Any(con => line.GetEndPoint(1).IsAlmostEqualTo(con.CoordinateXYZ, tolerance));
            var dimensionReferenceLines = directionsToDimension.Select(
                dimensionDirection => boxLines.FirstOrDefault(
                    boxLine => boxLine.Direction.AsVector3().IsParallelTo(dimensionDirection) && isNearElementEndConnector(boxLine)));

            var lengthTolerance = (tolerance * 2) + 0.005208333333333333;

            return dimensionReferenceLines.Where(x=> x != null && x.Length > lengthTolerance).
                Select(x => new DimensionableReference_Revit(DimensionBox_BPElement) { ReferenceLines = new List<Line>() { x } }).ToList();
        }
        
        /// <summary>
        /// No lookup is made, so every construction places a new box instance.
        /// </summary>
        private protected override BIMProElement_Revit GetExistingBox()
        {
            return null;
        }
    }
}
