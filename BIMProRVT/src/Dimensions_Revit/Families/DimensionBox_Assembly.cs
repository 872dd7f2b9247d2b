/*
 * Builds one dimension box that encloses the elements of an assembly and is aligned to the
 * assembly basis. The box is anchored at the center of a straight that runs along the assembly X
 * axis. The geometry extents of all elements are sorted by signed distance along each axis, and
 * the two ends of each sorted list give the box's reach in the positive and negative directions.
 * These six lengths become family parameters, each held at or above a small minimum, and visible
 * box lines along each axis become dimension references. No existing box is ever reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using Dimensions.Common.Constants;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.Spools;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;

namespace Dimensions_Revit.Families
{
    internal class DimensionBox_Assembly : IBoxBasis
    {
        /// <summary>
        /// 0.25/96 ft, which is 1/32 inch: the smallest length written to a parameter, and the
        /// total below which an axis counts as empty.
        /// </summary>
        private const double tolerance = .25 / 96;

        /// <summary>
        /// Distances from the insertion point to the two ends of the X-sorted extents, measured
        /// with the X axis; Y and Z below follow the same pattern, and each is recomputed on every
        /// access.
        /// </summary>
        public double LengthX => InsertionPoint.DistanceTo(CoordsSortedOnX.Last(), VectorBasis.X);
        public double LengthX_Negate => InsertionPoint.DistanceTo(CoordsSortedOnX.First(), VectorBasis.X);

        public double LengthY => InsertionPoint.DistanceTo(CoordsSortedOnY.Last(), VectorBasis.Y);
        public double LengthY_Negate => InsertionPoint.DistanceTo(CoordsSortedOnY.First(), VectorBasis.Y);

        public double LengthZ => InsertionPoint.DistanceTo(CoordsSortedOnZ.Last(), VectorBasis.Z);
        public double LengthZ_Negate => InsertionPoint.DistanceTo(CoordsSortedOnZ.First(), VectorBasis.Z);

        /// <summary>
        /// Filled only in the constructor, once a placement straight has been found; otherwise they
        /// are left unassigned.
        /// </summary>
        public List<Vector3> CoordsSortedOnX { get; set; }
        public List<Vector3> CoordsSortedOnY { get; set; }
        public List<Vector3> CoordsSortedOnZ { get; set; }

        public AssemblyElementSet AssemblyElementSet { get; }

        internal override VectorBasis VectorBasis { get; private protected set; }
        internal override Vector3 InsertionPoint { get; private protected set; }
        internal override BIMProElement_Revit PlacementElement { get; private protected set; }
        internal override bool IsValidToBox { get; private protected set; }

        private IEnumerable<BIMProElement_Revit> elements => AssemblyElementSet.Elements;
        private IEnumerable<BIMProElement_Revit> straights => elements.Where(x => x.IsStraight);


        public DimensionBox_Assembly(AssemblyElementSet assemblyElementSet, BIMProElementPool elementPool) : base(elementPool)
        {
            this.AssemblyElementSet = assemblyElementSet;

            // An assembly with no straights gets no box, because each later step needs a straight
            // for placement.
            IsValidToBox = AssemblyElementSet.Straights.Any();
            if (!IsValidToBox)
                return;

            VectorBasis = AssemblyElementSet.Basis;

            // The placement straight must run within 0.1 degree (in radians) of the assembly X
            // axis; if none does, there is no box.
            PlacementElement = straights.FirstOrDefault(x => x.Basis.X.IsParallelTo(AssemblyElementSet.Basis.X, 0.0017453292519943296));
            IsValidToBox = PlacementElement != null;
            if (!IsValidToBox)
                return;

            // The center of the placement straight is the origin from which all six lengths are
            // measured.
            InsertionPoint = PlacementElement.CenterXYZ.AsVector3();

            // Extents are gathered over every element, not only straights, so non-straight
            // elements also widen the box.
            IEnumerable<Vector3> minMax = elements.GetGeometryExtents_Vector3();

            // Each list orders the same extent points by signed distance from the insertion point
            // along one axis; only its first and last entries are used.
            CoordsSortedOnX = VectorSorting.SortPointsByDistanceTo_Signed(InsertionPoint, AssemblyElementSet.Basis.X, minMax);
            CoordsSortedOnY = VectorSorting.SortPointsByDistanceTo_Signed(InsertionPoint, AssemblyElementSet.Basis.Y, minMax);
            CoordsSortedOnZ = VectorSorting.SortPointsByDistanceTo_Signed(InsertionPoint, AssemblyElementSet.Basis.Z, minMax);

            // Placement comes before references because getDimensionReferences reads the placed
            // family instance's lines.
            DimensionBox_BPElement = PlaceFamilyInstanceAndCreateBPElement();
            DimensionBox_BPElement.SetDimensionableReferences(getDimensionReferences());
        }

        private protected override void GetLengthParameters()
        {
            setParameterValuesForGivenDirection(LengthXParameter, LengthX, LengthXParameter_Negated, LengthX_Negate, tolerance);
            setParameterValuesForGivenDirection(LengthYParameter, LengthY, LengthYParameter_Negated, LengthY_Negate, tolerance);
            setParameterValuesForGivenDirection(LengthZParameter, LengthZ, LengthZParameter_Negated, LengthZ_Negate, tolerance);
        }

        /// <summary>
        /// Writes the pair of lengths for one axis. Example: 0.001 and 0.001 ft sum to 0.002, which
        /// is below about 0.0026, so both become the tolerance; 0.5 and 0 become 0.5 and the
        /// tolerance, so no parameter is ever set below the tolerance.
        /// </summary>
        private void setParameterValuesForGivenDirection(string length_ParameterName, double length, string lengthNegated_ParameterName, double length_Negated, double tolerance)
        {
            // Only the positive length is tested; when it is not finite, neither parameter
            // changes.
            if (!double.IsFinite(length))
                return;

            bool isNullBox = (length + length_Negated) < tolerance;

            Parameter xLengthPositive = DimensionBoxFamilyInstance.LookupParameter(length_ParameterName);
            Parameter xLengthNegated = DimensionBoxFamilyInstance.LookupParameter(lengthNegated_ParameterName);

            xLengthPositive.Set(isNullBox ? tolerance : Math.Max(length, tolerance));
            xLengthNegated.Set(isNullBox ? tolerance : Math.Max(length_Negated, tolerance));
        }

        private List<DimensionableReference_Revit> getDimensionReferences()
        {
            // Hidden lines are skipped; for each axis, the first visible line within one degree of
            // it is used.
            IEnumerable<Autodesk.Revit.DB.Line> lines = GeometryUtils_4_4_2_2.GetLines(DimensionBoxFamilyInstance).Where(x => x.Visibility == Visibility.Visible);

            Autodesk.Revit.DB.Line xLine = lines.FirstOrDefault(line => line.Direction.IsParallelTo(VectorBasis.X.AsXYZ(), BradeLia.Maths.Constants.OneDegree_Radians));
            Autodesk.Revit.DB.Line yLine = lines.FirstOrDefault(line => line.Direction.IsParallelTo(VectorBasis.Y.AsXYZ(), BradeLia.Maths.Constants.OneDegree_Radians));
            Autodesk.Revit.DB.Line zLine = lines.FirstOrDefault(line => line.Direction.IsParallelTo(VectorBasis.Z.AsXYZ(), BradeLia.Maths.Constants.OneDegree_Radians));

            // 1/96 ft is 1/8 inch, four times the tolerance; a line no longer than this gives no
            // reference.
            double length = 1.0 / 96;

            var dimensionableReferences = new List<DimensionableReference_Revit>();

            // Each axis adds at most one reference holding a single line, so the list has zero to
            // three entries.
            if (xLine != null && xLine.Length > length)
            {
                var xLine_DimRef = new DimensionableReference_Revit(DimensionBox_BPElement) { ReferenceLines = new List<Autodesk.Revit.DB.Line>() { xLine } };
                dimensionableReferences.Add(xLine_DimRef);
            }

            if (yLine != null && yLine.Length > length)
            {
                var yLine_DimRef = new DimensionableReference_Revit(DimensionBox_BPElement) { ReferenceLines = new List<Autodesk.Revit.DB.Line>() { yLine } };
                dimensionableReferences.Add(yLine_DimRef);
            }

            if (zLine != null && zLine.Length > length)
            {
                var zLine_DimRef = new DimensionableReference_Revit(DimensionBox_BPElement) { ReferenceLines = new List<Autodesk.Revit.DB.Line>() { zLine } };
                dimensionableReferences.Add(zLine_DimRef);
            }
            return dimensionableReferences;
        }

        /// <summary>
        /// Returning null means no existing box is ever looked for to reuse.
        /// </summary>
        private protected override BIMProElement_Revit GetExistingBox() => null;
    }
}
